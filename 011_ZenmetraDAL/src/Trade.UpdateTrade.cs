namespace Zenmetra.DAL
{
    using log4net;
    using MySql.Data.MySqlClient;
    using System;
    using System.Data;
    using System.Text;
    using Zenmetra.Utility;

    /// <summary>
    /// Data access for the Trade table: saves an edited order back into its existing row.
    /// </summary>
    public partial class Trade
    {
        /// <summary>
        /// Overwrites every listed column of the row whose TradeId equals model.TradeId, so the
        /// model must be fully loaded. Any field left at its default is written over the stored
        /// value. A null model throws at the first property read, before the try block, so the
        /// caller gets the exception and no false return.
        /// </summary>
        public bool UpdateTrade(Zenmetra.Models.TradeInfo model)
        {
            // The statement text is fixed, and every value reaches it only through the named
            // parameters.
            StringBuilder builder = new StringBuilder();
            builder.Append("update Trade set ");
            builder.Append("TradeNo=@TradeNo,");
            builder.Append("ShopType=@ShopType,");
            builder.Append("ShopIdent=@ShopIdent,");
            builder.Append("BuyerIdent=@BuyerIdent,");
            builder.Append("BuyerName=@BuyerName,");
            builder.Append("BuyerRemark=@BuyerRemark,");
            builder.Append("ReceiverState=@ReceiverState,");
            builder.Append("ReceiverCity=@ReceiverCity,");
            builder.Append("ReceiverDistrict=@ReceiverDistrict,");
            builder.Append("ReceiverAddress=@ReceiverAddress,");
            builder.Append("ReceiverMobile=@ReceiverMobile,");
            builder.Append("ReceiverName=@ReceiverName,");
            builder.Append("ReceiverPhone=@ReceiverPhone,");
            builder.Append("ReceiverZip=@ReceiverZip,");
            builder.Append("ComboInfo=@ComboInfo,");
            builder.Append("SellerFlag=@SellerFlag,");
            builder.Append("SellerRemark=@SellerRemark,");
            builder.Append("TradeRemark=@TradeRemark,");
            builder.Append("State=@State,");
            builder.Append("StateDesc=@StateDesc,");
            builder.Append("Type=@Type,");
            builder.Append("TypeDesc=@TypeDesc,");
            builder.Append("CreateTime=@CreateTime,");
            builder.Append("LastUpdateTime=@LastUpdateTime,");
            builder.Append("EndTime=@EndTime,");
            builder.Append("PayTime=@PayTime,");
            builder.Append("ConsignTime=@ConsignTime,");
            builder.Append("InvoiceTitle=@InvoiceTitle,");
            builder.Append("InvoiceContent=@InvoiceContent,");
            builder.Append("TransportType=@TransportType,");
            builder.Append("WuliuId=@WuliuId,");
            builder.Append("DiscountFee=@DiscountFee,");
            builder.Append("PayFeePoint=@PayFeePoint,");
            builder.Append("PayFeeTicket=@PayFeeTicket,");
            builder.Append("PayFeeTotal=@PayFeeTotal,");
            builder.Append("PostFee=@PostFee,");
            builder.Append("TotalCash=@TotalCash,");
            builder.Append("SellerRecvRefund=@SellerRecvRefund,");
            builder.Append("BuyerRecvRefund=@BuyerRecvRefund,");
            builder.Append("GoodsAmount=@GoodsAmount,");
            builder.Append("PrintNo=@PrintNo,");
            builder.Append("DlyBillStatus=@DlyBillStatus,");
            builder.Append("ShipBillStatus=@ShipBillStatus,");
            builder.Append("ShipStatus=@ShipStatus,");
            builder.Append("DlyCorpCode=@DlyCorpCode,");
            builder.Append("DlyCorp=@DlyCorp,");
            builder.Append("DlyBillNo=@DlyBillNo,");
            builder.Append("MailnoPosition=@MailnoPosition,");
            builder.Append("PackageCenterCode=@PackageCenterCode,");
            builder.Append("PackageCenterName=@PackageCenterName,");
            builder.Append("RouteCode=@RouteCode,");
            builder.Append("DlyForm=@DlyForm,");
            builder.Append("ColorMark=@ColorMark,");
            builder.Append("GoodsTitle=@GoodsTitle,");
            builder.Append("OrderTaker=@OrderTaker,");
            builder.Append("Visible=@Visible,");
            builder.Append("BuyerEmail=@BuyerEmail,");
            builder.Append("GoodsMoney=@GoodsMoney,");
            builder.Append("RefundStatus=@RefundStatus,");
            // The column names from here on are quoted with backticks. The names above are
            // unquoted, so any new name that clashes with a MySQL keyword needs the same quoting.
            builder.Append("`CodFee`=@CodFee,");
            builder.Append("`Memo1`=@Memo1,");
            builder.Append("`Memo2`=@Memo2,");
            builder.Append("`Source`=@Source,");
            builder.Append("`CodStatus`=@CodStatus,");
            builder.Append("`CodId`=@CodId,");
            builder.Append("`RegionId`=@RegionId,");
            builder.Append("`ShopId`=@ShopId,");
            builder.Append("`StateInt`=@StateInt,");
            builder.Append("`StepStatus`=@StepStatus,");
            builder.Append("`AuditStatus`=@AuditStatus,");
            builder.Append("`DataJson`=@DataJson,");
            builder.Append("`MGJType`=@MGJType,");
            builder.Append("`IsNewAddr`=@IsNewAddr,");
            builder.Append("`CodeTitle`=@CodeTitle,");
            builder.Append("`CodeValue`=@CodeValue,");
            builder.Append("`IsSmart`=@IsSmart,");
            // This is the last SET item, so it has no trailing comma. A column added after it
            // needs a comma inserted here.
            builder.Append("`BuyerTaxNo`=@BuyerTaxNo");
            // The leading space is required because the last SET item ends without one. TradeId
            // only appears in this filter and is never assigned, so the row key stays the same
            // while TradeNo can change.
            builder.Append(" where TradeId=@TradeId ");
            // The order here is the binding order used by the assignments below. TradeId is last
            // because its placeholder sits in the WHERE clause after all SET items.
            MySqlParameter[] paramArray1 = new MySqlParameter[] { 
                new MySqlParameter("@TradeNo", MySqlDbType.String, 100), new MySqlParameter("@ShopType", MySqlDbType.String, 30), new MySqlParameter("@ShopIdent", MySqlDbType.String, 0xff), new MySqlParameter("@BuyerIdent", MySqlDbType.String, 50), new MySqlParameter("@BuyerName", MySqlDbType.String, 50), new MySqlParameter("@BuyerRemark", MySqlDbType.String, 0), new MySqlParameter("@ReceiverState", MySqlDbType.String), new MySqlParameter("@ReceiverCity", MySqlDbType.String), new MySqlParameter("@ReceiverDistrict", MySqlDbType.String), new MySqlParameter("@ReceiverAddress", MySqlDbType.String, 0xff), new MySqlParameter("@ReceiverMobile", MySqlDbType.String, 0xff), new MySqlParameter("@ReceiverName", MySqlDbType.String, 50), new MySqlParameter("@ReceiverPhone", MySqlDbType.String, 50), new MySqlParameter("@ReceiverZip", MySqlDbType.String, 50), new MySqlParameter("@ComboInfo", MySqlDbType.String, 0xff), new MySqlParameter("@SellerFlag", MySqlDbType.Int64, 4), 
                new MySqlParameter("@SellerRemark", MySqlDbType.String, 0), new MySqlParameter("@TradeRemark", MySqlDbType.String, 0), new MySqlParameter("@State", MySqlDbType.String, 50), new MySqlParameter("@StateDesc", MySqlDbType.String, 0xff), new MySqlParameter("@Type", MySqlDbType.String, 50), new MySqlParameter("@TypeDesc", MySqlDbType.String, 100), new MySqlParameter("@CreateTime", MySqlDbType.Datetime), new MySqlParameter("@LastUpdateTime", MySqlDbType.Datetime), new MySqlParameter("@EndTime", MySqlDbType.Datetime), new MySqlParameter("@PayTime", MySqlDbType.Datetime), new MySqlParameter("@ConsignTime", MySqlDbType.Datetime), new MySqlParameter("@InvoiceTitle", MySqlDbType.String, 0xff), new MySqlParameter("@InvoiceContent", MySqlDbType.String, 0), new MySqlParameter("@TransportType", MySqlDbType.String, 50), new MySqlParameter("@WuliuId", MySqlDbType.String, 50), 
                new MySqlParameter("@DiscountFee", MySqlDbType.Double), new MySqlParameter("@PayFeePoint", MySqlDbType.Double), new MySqlParameter("@PayFeeTicket", MySqlDbType.Double), new MySqlParameter("@PayFeeTotal", MySqlDbType.Double), new MySqlParameter("@PostFee", MySqlDbType.Double), new MySqlParameter("@TotalCash", MySqlDbType.Double), new MySqlParameter("@SellerRecvRefund", MySqlDbType.Double), new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Double), new MySqlParameter("@GoodsAmount", MySqlDbType.Int64, 4), new MySqlParameter("@PrintNo", MySqlDbType.String, 0xff), new MySqlParameter("@DlyBillStatus", MySqlDbType.Int64, 4), new MySqlParameter("@ShipBillStatus", MySqlDbType.Int64, 4), new MySqlParameter("@ShipStatus", MySqlDbType.Int64, 4), new MySqlParameter("@DlyCorpCode", MySqlDbType.String, 20), new MySqlParameter("@DlyCorp", MySqlDbType.String, 50), 
                new MySqlParameter("@DlyBillNo", MySqlDbType.String, 50), new MySqlParameter("@MailnoPosition", MySqlDbType.String, 50), new MySqlParameter("@PackageCenterCode", MySqlDbType.String, 50), new MySqlParameter("@PackageCenterName", MySqlDbType.String, 50), new MySqlParameter("@RouteCode", MySqlDbType.String, 50), new MySqlParameter("@DlyForm", MySqlDbType.String, 50), new MySqlParameter("@ColorMark", MySqlDbType.Int64), new MySqlParameter("@GoodsTitle", MySqlDbType.String, 0), new MySqlParameter("@OrderTaker", MySqlDbType.String, 0), new MySqlParameter("@Visible", MySqlDbType.Bit), new MySqlParameter("@BuyerEmail", MySqlDbType.String, 0), new MySqlParameter("@GoodsMoney", MySqlDbType.Double), new MySqlParameter("@RefundStatus", MySqlDbType.Int64), new MySqlParameter("@CodFee", MySqlDbType.Double), 
                new MySqlParameter("@Memo1", MySqlDbType.String, 0), new MySqlParameter("@Memo2", MySqlDbType.String, 0), new MySqlParameter("@Source", MySqlDbType.Int16), new MySqlParameter("@CodStatus", MySqlDbType.String, 0), new MySqlParameter("@CodId", MySqlDbType.String, 0), new MySqlParameter("@RegionId", MySqlDbType.Int64), new MySqlParameter("@ShopId", MySqlDbType.Int32), new MySqlParameter("@StateInt", MySqlDbType.Int32), new MySqlParameter("@StepStatus", MySqlDbType.Byte), new MySqlParameter("@AuditStatus", MySqlDbType.Byte), new MySqlParameter("@DataJson", MySqlDbType.String, 500), new MySqlParameter("@MGJType", MySqlDbType.String, 100), new MySqlParameter("@IsNewAddr", MySqlDbType.Bit), new MySqlParameter("@CodeTitle", MySqlDbType.String, 100), 
                new MySqlParameter("@CodeValue", MySqlDbType.String, 100), new MySqlParameter("@IsSmart", MySqlDbType.Bit), new MySqlParameter("@BuyerTaxNo", MySqlDbType.String, 0x40), new MySqlParameter("@TradeId", MySqlDbType.Int64)
             };
            // Values are assigned by position, so this sequence must follow the parameter array
            // exactly: 77 column values at indexes 0 to 76, then TradeId at index 77. Adding or
            // removing a column means changing the SET text, the array and this list in the same
            // relative order. If only one of them changes, each later value binds to the wrong
            // placeholder.
            int num = 0;
            paramArray1[num++].Value = model.TradeNo;
            paramArray1[num++].Value = model.ShopType;
            paramArray1[num++].Value = model.ShopIdent;
            paramArray1[num++].Value = model.BuyerIdent;
            paramArray1[num++].Value = model.BuyerName;
            // Null strings from here on are stored as empty strings, not NULL. Some string fields
            // skip this and are passed as they are: TradeNo, ShopType, ShopIdent, BuyerIdent,
            // BuyerName, State, Memo1, Memo2 and CodStatus.
            paramArray1[num++].Value = model.BuyerRemark ?? "";
            paramArray1[num++].Value = model.ReceiverState ?? "";
            paramArray1[num++].Value = model.ReceiverCity ?? "";
            paramArray1[num++].Value = model.ReceiverDistrict ?? "";
            paramArray1[num++].Value = model.ReceiverAddress ?? "";
            paramArray1[num++].Value = model.ReceiverMobile ?? "";
            paramArray1[num++].Value = model.ReceiverName ?? "";
            paramArray1[num++].Value = model.ReceiverPhone ?? "";
            paramArray1[num++].Value = model.ReceiverZip ?? "";
            paramArray1[num++].Value = model.ComboInfo ?? "";
            paramArray1[num++].Value = model.SellerFlag;
            paramArray1[num++].Value = model.SellerRemark ?? "";
            paramArray1[num++].Value = model.TradeRemark ?? "";
            paramArray1[num++].Value = model.State;
            paramArray1[num++].Value = model.StateDesc ?? "";
            paramArray1[num++].Value = model.Type ?? "";
            paramArray1[num++].Value = model.TypeDesc ?? "";
            // Date values are bound as DateTime with no null handling, so whatever the model holds
            // is written unchanged.
            paramArray1[num++].Value = model.CreateTime;
            paramArray1[num++].Value = model.LastUpdateTime;
            paramArray1[num++].Value = model.EndTime;
            paramArray1[num++].Value = model.PayTime;
            paramArray1[num++].Value = model.ConsignTime;
            paramArray1[num++].Value = model.InvoiceTitle ?? "";
            paramArray1[num++].Value = model.InvoiceContent ?? "";
            paramArray1[num++].Value = model.TransportType ?? "";
            paramArray1[num++].Value = model.WuliuId ?? "";
            paramArray1[num++].Value = model.DiscountFee;
            paramArray1[num++].Value = model.PayFeePoint;
            paramArray1[num++].Value = model.PayFeeTicket;
            paramArray1[num++].Value = model.PayFeeTotal;
            paramArray1[num++].Value = model.PostFee;
            paramArray1[num++].Value = model.TotalCash;
            paramArray1[num++].Value = model.SellerRecvRefund;
            paramArray1[num++].Value = model.BuyerRecvRefund;
            paramArray1[num++].Value = model.GoodsAmount;
            paramArray1[num++].Value = model.PrintNo ?? "";
            paramArray1[num++].Value = model.DlyBillStatus;
            paramArray1[num++].Value = model.ShipBillStatus;
            paramArray1[num++].Value = model.ShipStatus;
            paramArray1[num++].Value = model.DlyCorpCode ?? "";
            paramArray1[num++].Value = model.DlyCorp ?? "";
            paramArray1[num++].Value = model.DlyBillNo ?? "";
            paramArray1[num++].Value = model.MailnoPosition ?? "";
            paramArray1[num++].Value = model.PackageCenterCode ?? "";
            paramArray1[num++].Value = model.PackageCenterName ?? "";
            paramArray1[num++].Value = model.RouteCode ?? "";
            paramArray1[num++].Value = model.DlyForm ?? "";
            paramArray1[num++].Value = model.ColorMark;
            paramArray1[num++].Value = model.GoodsTitle ?? "";
            paramArray1[num++].Value = model.OrderTaker ?? "";
            paramArray1[num++].Value = model.Visible;
            paramArray1[num++].Value = model.BuyerEmail ?? "";
            paramArray1[num++].Value = model.GoodsMoney;
            paramArray1[num++].Value = model.RefundStatus;
            paramArray1[num++].Value = model.CodFee;
            paramArray1[num++].Value = model.Memo1;
            paramArray1[num++].Value = model.Memo2;
            paramArray1[num++].Value = model.Source;
            paramArray1[num++].Value = model.CodStatus;
            paramArray1[num++].Value = model.CodId ?? "";
            paramArray1[num++].Value = model.RegionId;
            paramArray1[num++].Value = model.ShopId;
            paramArray1[num++].Value = model.StateInt;
            paramArray1[num++].Value = model.StepStatus;
            paramArray1[num++].Value = model.AuditStatus;
            paramArray1[num++].Value = model.DataJson ?? "";
            paramArray1[num++].Value = model.MGJType ?? "";
            paramArray1[num++].Value = model.IsNewAddr;
            paramArray1[num++].Value = model.CodeTitle ?? "";
            paramArray1[num++].Value = model.CodeValue ?? "";
            paramArray1[num++].Value = model.IsSmart;
            paramArray1[num++].Value = model.BuyerTaxNo ?? "";
            // The key goes into the final slot, which matches @TradeId, the last entry in the
            // array.
            paramArray1[num++].Value = model.TradeId;
            try
            {
                // Returns true only when the helper reports more than zero affected rows. A
                // TradeId that matches no row also gives false, the same result as a database
                // error, so the caller cannot tell the two apart.
                return (MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, builder.ToString(), paramArray1) > 0);
            }
            catch (Exception exception)
            {
                // Database errors do not reach the caller. The full exception text, including the
                // stack, goes to the log and the method reports false.
                Logger.Error(exception.ToString());
                return false;
            }
        }
    }
}
