/*
 * Writes one trade record back to MySQL by overwriting every listed column of the Trade row whose
 * TradeId matches the given model. UpdateTrade builds a parameterised UPDATE statement, creates a
 * matching array of typed MySqlParameter objects, and fills their values from the model by
 * position. It then runs the statement through MySqlHelperUtil against
 * DbAccess.BelrariaConnString. The method returns whether the reported count was above zero, and
 * it turns any exception into a logged error and a false result.
 */
namespace Zenmetra.DAL
{
    using log4net;
    using MySql.Data.MySqlClient;
    using System;
    using System.Data;
    using System.Text;
    using Zenmetra.Utility;

    public partial class Trade
    {
        /// <summary>
        /// Returns true when the executed UPDATE reports a count above zero, and false when the
        /// count is 0 or any exception is thrown. This is a full-row overwrite, not a partial
        /// patch: all 77 SET columns take the model's current values, so a property left at its
        /// default replaces whatever the row held before. The caller cannot tell a database error
        /// from a zero-count update, because both come back as false.
        /// </summary>
        public bool UpdateTrade(Zenmetra.Models.TradeInfo model)
        {
            // The statement is built from fixed text only, and every value reaches the database
            // through an @-named parameter, so no model data is concatenated into the SQL.
            StringBuilder builder = new StringBuilder();
            builder.Append("update Trade set ");
            // Each SET entry ends in a comma except the last one, so a column added or removed
            // here must keep that pattern. It also needs a parameter at the same relative position
            // in the array below, and a value assignment at the same position in the num sequence.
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
            // Backticks quote the identifier in MySQL, so `CodFee` and an unquoted CodFee name the
            // same column. Quoted and unquoted entries can be mixed freely in one SET list.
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
            // This is the last SET column, so it has no trailing comma; the leading space of the
            // next fragment separates it from WHERE.
            builder.Append("`BuyerTaxNo`=@BuyerTaxNo");
            // TradeId only selects the row and is never itself changed. Its parameter is placed
            // last so that it lines up with the final value assignment.
            builder.Append(" where TradeId=@TradeId ");
            // The 78 parameters are 77 SET columns plus TradeId. The SQL binds them by name, but
            // values are filled by array index, so this array must stay in the same order as the
            // assignments that follow. Hex sizes are plain numbers: 0xff is 255 and 0x40 is 64.
            MySqlParameter[] parameters = new MySqlParameter[] { 
                new MySqlParameter("@TradeNo", MySqlDbType.String, 100), new MySqlParameter("@ShopType", MySqlDbType.String, 30), new MySqlParameter("@ShopIdent", MySqlDbType.String, 0xff), new MySqlParameter("@BuyerIdent", MySqlDbType.String, 50), new MySqlParameter("@BuyerName", MySqlDbType.String, 50), new MySqlParameter("@BuyerRemark", MySqlDbType.String, 0), new MySqlParameter("@ReceiverState", MySqlDbType.String), new MySqlParameter("@ReceiverCity", MySqlDbType.String), new MySqlParameter("@ReceiverDistrict", MySqlDbType.String), new MySqlParameter("@ReceiverAddress", MySqlDbType.String, 0xff), new MySqlParameter("@ReceiverMobile", MySqlDbType.String, 0xff), new MySqlParameter("@ReceiverName", MySqlDbType.String, 50), new MySqlParameter("@ReceiverPhone", MySqlDbType.String, 50), new MySqlParameter("@ReceiverZip", MySqlDbType.String, 50), new MySqlParameter("@ComboInfo", MySqlDbType.String, 0xff), new MySqlParameter("@SellerFlag", MySqlDbType.Int64, 4), 
                new MySqlParameter("@SellerRemark", MySqlDbType.String, 0), new MySqlParameter("@TradeRemark", MySqlDbType.String, 0), new MySqlParameter("@State", MySqlDbType.String, 50), new MySqlParameter("@StateDesc", MySqlDbType.String, 0xff), new MySqlParameter("@Type", MySqlDbType.String, 50), new MySqlParameter("@TypeDesc", MySqlDbType.String, 100), new MySqlParameter("@CreateTime", MySqlDbType.Datetime), new MySqlParameter("@LastUpdateTime", MySqlDbType.Datetime), new MySqlParameter("@EndTime", MySqlDbType.Datetime), new MySqlParameter("@PayTime", MySqlDbType.Datetime), new MySqlParameter("@ConsignTime", MySqlDbType.Datetime), new MySqlParameter("@InvoiceTitle", MySqlDbType.String, 0xff), new MySqlParameter("@InvoiceContent", MySqlDbType.String, 0), new MySqlParameter("@TransportType", MySqlDbType.String, 50), new MySqlParameter("@WuliuId", MySqlDbType.String, 50), 
                new MySqlParameter("@DiscountFee", MySqlDbType.Double), new MySqlParameter("@PayFeePoint", MySqlDbType.Double), new MySqlParameter("@PayFeeTicket", MySqlDbType.Double), new MySqlParameter("@PayFeeTotal", MySqlDbType.Double), new MySqlParameter("@PostFee", MySqlDbType.Double), new MySqlParameter("@TotalCash", MySqlDbType.Double), new MySqlParameter("@SellerRecvRefund", MySqlDbType.Double), new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Double), new MySqlParameter("@GoodsAmount", MySqlDbType.Int64, 4), new MySqlParameter("@PrintNo", MySqlDbType.String, 0xff), new MySqlParameter("@DlyBillStatus", MySqlDbType.Int64, 4), new MySqlParameter("@ShipBillStatus", MySqlDbType.Int64, 4), new MySqlParameter("@ShipStatus", MySqlDbType.Int64, 4), new MySqlParameter("@DlyCorpCode", MySqlDbType.String, 20), new MySqlParameter("@DlyCorp", MySqlDbType.String, 50), 
                new MySqlParameter("@DlyBillNo", MySqlDbType.String, 50), new MySqlParameter("@MailnoPosition", MySqlDbType.String, 50), new MySqlParameter("@PackageCenterCode", MySqlDbType.String, 50), new MySqlParameter("@PackageCenterName", MySqlDbType.String, 50), new MySqlParameter("@RouteCode", MySqlDbType.String, 50), new MySqlParameter("@DlyForm", MySqlDbType.String, 50), new MySqlParameter("@ColorMark", MySqlDbType.Int64), new MySqlParameter("@GoodsTitle", MySqlDbType.String, 0), new MySqlParameter("@OrderTaker", MySqlDbType.String, 0), new MySqlParameter("@Visible", MySqlDbType.Bit), new MySqlParameter("@BuyerEmail", MySqlDbType.String, 0), new MySqlParameter("@GoodsMoney", MySqlDbType.Double), new MySqlParameter("@RefundStatus", MySqlDbType.Int64), new MySqlParameter("@CodFee", MySqlDbType.Double), 
                new MySqlParameter("@Memo1", MySqlDbType.String, 0), new MySqlParameter("@Memo2", MySqlDbType.String, 0), new MySqlParameter("@Source", MySqlDbType.Int16), new MySqlParameter("@CodStatus", MySqlDbType.String, 0), new MySqlParameter("@CodId", MySqlDbType.String, 0), new MySqlParameter("@RegionId", MySqlDbType.Int64), new MySqlParameter("@ShopId", MySqlDbType.Int32), new MySqlParameter("@StateInt", MySqlDbType.Int32), new MySqlParameter("@StepStatus", MySqlDbType.Byte), new MySqlParameter("@AuditStatus", MySqlDbType.Byte), new MySqlParameter("@DataJson", MySqlDbType.String, 500), new MySqlParameter("@MGJType", MySqlDbType.String, 100), new MySqlParameter("@IsNewAddr", MySqlDbType.Bit), new MySqlParameter("@CodeTitle", MySqlDbType.String, 100), 
                new MySqlParameter("@CodeValue", MySqlDbType.String, 100), new MySqlParameter("@IsSmart", MySqlDbType.Bit), new MySqlParameter("@BuyerTaxNo", MySqlDbType.String, 0x40), new MySqlParameter("@TradeId", MySqlDbType.Int64)
             };
            // Running index into parameters: TradeNo fills slot 0 and TradeId fills slot 77,
            // leaving num at 78, which equals the array length. An extra or missing assignment
            // shifts every later value into the wrong parameter. Missing assignments leave later
            // parameters without values, and extra ones index past the end of the array.
            int num = 0;
            // The first five string values (TradeNo through BuyerName) and State are passed as
            // they are, with no null-to-empty substitution, unlike most text fields.
            parameters[num++].Value = model.TradeNo;
            parameters[num++].Value = model.ShopType;
            parameters[num++].Value = model.ShopIdent;
            parameters[num++].Value = model.BuyerIdent;
            parameters[num++].Value = model.BuyerName;
            // `?? ""` writes an empty string instead of a null reference. For these text fields a
            // null model property therefore stores "" rather than relying on how a null parameter
            // value is handled.
            parameters[num++].Value = model.BuyerRemark ?? "";
            parameters[num++].Value = model.ReceiverState ?? "";
            parameters[num++].Value = model.ReceiverCity ?? "";
            parameters[num++].Value = model.ReceiverDistrict ?? "";
            parameters[num++].Value = model.ReceiverAddress ?? "";
            parameters[num++].Value = model.ReceiverMobile ?? "";
            parameters[num++].Value = model.ReceiverName ?? "";
            parameters[num++].Value = model.ReceiverPhone ?? "";
            parameters[num++].Value = model.ReceiverZip ?? "";
            parameters[num++].Value = model.ComboInfo ?? "";
            // Numeric, date and flag properties are assigned directly. Their parameter types
            // (Int64, Double, Datetime, Bit, Byte and so on) were fixed when the array was
            // created.
            parameters[num++].Value = model.SellerFlag;
            parameters[num++].Value = model.SellerRemark ?? "";
            parameters[num++].Value = model.TradeRemark ?? "";
            parameters[num++].Value = model.State;
            parameters[num++].Value = model.StateDesc ?? "";
            parameters[num++].Value = model.Type ?? "";
            parameters[num++].Value = model.TypeDesc ?? "";
            // The five time columns are all overwritten on every call, so a model that was not
            // loaded from the existing row must carry the intended CreateTime too.
            parameters[num++].Value = model.CreateTime;
            parameters[num++].Value = model.LastUpdateTime;
            parameters[num++].Value = model.EndTime;
            parameters[num++].Value = model.PayTime;
            parameters[num++].Value = model.ConsignTime;
            parameters[num++].Value = model.InvoiceTitle ?? "";
            parameters[num++].Value = model.InvoiceContent ?? "";
            parameters[num++].Value = model.TransportType ?? "";
            parameters[num++].Value = model.WuliuId ?? "";
            // The fee and refund amounts are bound as MySqlDbType.Double parameters, in the same
            // order as their SET entries from DiscountFee through BuyerRecvRefund.
            parameters[num++].Value = model.DiscountFee;
            parameters[num++].Value = model.PayFeePoint;
            parameters[num++].Value = model.PayFeeTicket;
            parameters[num++].Value = model.PayFeeTotal;
            parameters[num++].Value = model.PostFee;
            parameters[num++].Value = model.TotalCash;
            parameters[num++].Value = model.SellerRecvRefund;
            parameters[num++].Value = model.BuyerRecvRefund;
            parameters[num++].Value = model.GoodsAmount;
            parameters[num++].Value = model.PrintNo ?? "";
            parameters[num++].Value = model.DlyBillStatus;
            parameters[num++].Value = model.ShipBillStatus;
            parameters[num++].Value = model.ShipStatus;
            parameters[num++].Value = model.DlyCorpCode ?? "";
            parameters[num++].Value = model.DlyCorp ?? "";
            parameters[num++].Value = model.DlyBillNo ?? "";
            parameters[num++].Value = model.MailnoPosition ?? "";
            parameters[num++].Value = model.PackageCenterCode ?? "";
            parameters[num++].Value = model.PackageCenterName ?? "";
            parameters[num++].Value = model.RouteCode ?? "";
            parameters[num++].Value = model.DlyForm ?? "";
            parameters[num++].Value = model.ColorMark;
            parameters[num++].Value = model.GoodsTitle ?? "";
            parameters[num++].Value = model.OrderTaker ?? "";
            parameters[num++].Value = model.Visible;
            parameters[num++].Value = model.BuyerEmail ?? "";
            parameters[num++].Value = model.GoodsMoney;
            parameters[num++].Value = model.RefundStatus;
            parameters[num++].Value = model.CodFee;
            // Memo1, Memo2 and CodStatus are string parameters assigned without `?? ""`, so
            // whatever the model holds, null included, is handed to the parameter unchanged.
            parameters[num++].Value = model.Memo1;
            parameters[num++].Value = model.Memo2;
            // Source, ShopId, StateInt, StepStatus and AuditStatus are declared as Int16, Int32,
            // Int32, Byte and Byte. Their model values go into parameters of those declared types.
            parameters[num++].Value = model.Source;
            parameters[num++].Value = model.CodStatus;
            parameters[num++].Value = model.CodId ?? "";
            parameters[num++].Value = model.RegionId;
            parameters[num++].Value = model.ShopId;
            parameters[num++].Value = model.StateInt;
            parameters[num++].Value = model.StepStatus;
            parameters[num++].Value = model.AuditStatus;
            parameters[num++].Value = model.DataJson ?? "";
            parameters[num++].Value = model.MGJType ?? "";
            parameters[num++].Value = model.IsNewAddr;
            parameters[num++].Value = model.CodeTitle ?? "";
            parameters[num++].Value = model.CodeValue ?? "";
            parameters[num++].Value = model.IsSmart;
            parameters[num++].Value = model.BuyerTaxNo ?? "";
            // The last assignment fills the WHERE parameter at index 77, matching its position at
            // the end of the array.
            parameters[num++].Value = model.TradeId;
            // Only the execution is guarded; building the SQL text and filling the parameters
            // happen outside the try block.
            try
            {
                // The helper runs the statement as CommandType.Text with the full parameter array.
                // Its integer result is compared with 0, so a result of 0 yields false even though
                // no exception occurred.
                return (MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, builder.ToString(), parameters) > 0);
            }
            catch (Exception exception)
            {
                // Logs the full exception text, including the stack trace, because the exception
                // itself is not rethrown to the caller.
                Logger.Error(exception.ToString());
                // Swallows the failure and reports it to the caller the same way as an update that
                // affected nothing.
                return false;
            }
        }
    }
}
