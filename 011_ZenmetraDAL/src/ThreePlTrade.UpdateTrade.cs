/*
 * Writes one trade back to the MySQL Trade table, overwriting every listed column from a
 * ThreePlTradeInfo model and finding the row by its TradeNo. UpdateTrade builds one UPDATE
 * statement as text. It pairs each named placeholder with a typed MySqlParameter that holds the
 * model's value, then passes both to MySqlHelperUtil.ExecuteNonQuery against
 * DbAccess.BelrariaConnString. The outcome becomes a bool: true when a positive row count comes
 * back, false when none does or when an exception is thrown and logged. Nothing is shared between
 * calls, since each call builds its own SQL text and parameter array.
 */
using System;
using System.Text;
using System.Linq;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using System.Data;
using MySql.Data.MySqlClient;

namespace Zenmetra.DAL
{
    public partial class ThreePlTrade
    {
        #region 从干牛接口获取的交易信息

        /// <summary>
        /// 更新交易基本信息
        /// </summary>
        /// <param name="model">交易实体类</param>
        /// <returns>true or false</returns>
        public bool UpdateTrade(ThreePlTradeInfo model)
        {
            // The statement is built only from constant fragments and all model data goes through
            // parameters, so the SQL text is the same on every call.
            StringBuilder strSql = new StringBuilder();
            // Every column named below is assigned on each call. A caller that wants to change one
            // field must still pass a model with all other fields filled in, or those columns are
            // overwritten with whatever the unset properties hold.
            strSql.Append("update Trade set ");
            // TradeNo is set here and also used in the WHERE clause, with the same @TradeNo
            // parameter in both places. The row's key is therefore written back unchanged, so this
            // method cannot change a trade's number, only find a row by it.
            strSql.Append("TradeNo=@TradeNo,");
            strSql.Append("ShopType=@ShopType,");
            strSql.Append("ShopIdent=@ShopIdent,");
            strSql.Append("BuyerIdent=@BuyerIdent,");
            strSql.Append("BuyerName=@BuyerName,");
            strSql.Append("BuyerRemark=@BuyerRemark,");
            strSql.Append("ReceiverState=@ReceiverState,");
            strSql.Append("ReceiverCity=@ReceiverCity,");
            strSql.Append("ReceiverDistrict=@ReceiverDistrict,");
            strSql.Append("ReceiverAddress=@ReceiverAddress,");
            strSql.Append("ReceiverMobile=@ReceiverMobile,");
            strSql.Append("ReceiverName=@ReceiverName,");
            strSql.Append("ReceiverPhone=@ReceiverPhone,");
            strSql.Append("ReceiverZip=@ReceiverZip,");
            strSql.Append("ComboInfo=@ComboInfo,");
            strSql.Append("SellerFlag=@SellerFlag,");
            strSql.Append("SellerRemark=@SellerRemark,");
            strSql.Append("TradeRemark=@TradeRemark,");
            strSql.Append("State=@State,");
            strSql.Append("StateDesc=@StateDesc,");
            strSql.Append("Type=@Type,");
            strSql.Append("TypeDesc=@TypeDesc,");
            // The five time columns from here through ConsignTime are bound as
            // MySqlDbType.DateTime straight from the model, with no conversion in this method.
            strSql.Append("CreateTime=@CreateTime,");
            strSql.Append("LastUpdateTime=@LastUpdateTime,");
            strSql.Append("EndTime=@EndTime,");
            strSql.Append("PayTime=@PayTime,");
            strSql.Append("ConsignTime=@ConsignTime,");
            strSql.Append("InvoiceTitle=@InvoiceTitle,");
            strSql.Append("InvoiceContent=@InvoiceContent,");
            strSql.Append("TransportType=@TransportType,");
            strSql.Append("WuliuId=@WuliuId,");
            // Amounts from here through BuyerRecvRefund, and later GoodsMoney and CodFee, are
            // bound as MySqlDbType.Double, so they pass through binary floating point rather than
            // an exact decimal type.
            strSql.Append("DiscountFee=@DiscountFee,");
            strSql.Append("PayFeePoint=@PayFeePoint,");
            strSql.Append("PayFeeTicket=@PayFeeTicket,");
            strSql.Append("PayFeeTotal=@PayFeeTotal,");
            strSql.Append("PostFee=@PostFee,");
            strSql.Append("TotalCash=@TotalCash,");
            strSql.Append("SellerRecvRefund=@SellerRecvRefund,");
            strSql.Append("BuyerRecvRefund=@BuyerRecvRefund,");
            strSql.Append("GoodsAmount=@GoodsAmount,");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillStatus=@DlyBillStatus,");
            strSql.Append("ShipBillStatus=@ShipBillStatus,");
            strSql.Append("ShipStatus=@ShipStatus,");
            strSql.Append("DlyCorpCode=@DlyCorpCode,");
            strSql.Append("DlyCorp=@DlyCorp,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("MailnoPosition=@MailnoPosition,");
            strSql.Append("PackageCenterCode=@PackageCenterCode,");
            strSql.Append("PackageCenterName=@PackageCenterName,");
            strSql.Append("RouteCode=@RouteCode,");
            strSql.Append("DlyForm=@DlyForm,");
            strSql.Append("ColorMark=@ColorMark,");
            strSql.Append("GoodsTitle=@GoodsTitle,");
            strSql.Append("OrderTaker=@OrderTaker,");
            strSql.Append("Visible=@Visible,");
            strSql.Append("BuyerEmail=@BuyerEmail,");
            strSql.Append("GoodsMoney=@GoodsMoney,");
            strSql.Append("RefundStatus=@RefundStatus,");
            // From here on, column names are wrapped in backticks, which is MySQL's identifier
            // quoting and lets a column name be used even if it is a keyword. A new column can be
            // written either quoted or bare, as long as it is not a keyword.
            strSql.Append("`CodFee`=@CodFee,");
            strSql.Append("`Memo1`=@Memo1,");
            strSql.Append("`Memo2`=@Memo2,");
            strSql.Append("`Source`=@Source,");
            strSql.Append("`CodStatus`=@CodStatus,");
            strSql.Append("`CodId`=@CodId,");
            strSql.Append("`RegionId`=@RegionId,");
            strSql.Append("`ShopId`=@ShopId,");
            // StateInt is written next to the string State and StateDesc columns, each taken from
            // the model as it is; nothing in this method keeps them consistent with each other.
            strSql.Append("`StateInt`=@StateInt,");
            strSql.Append("`StepStatus`=@StepStatus,");
            strSql.Append("`AuditStatus`=@AuditStatus,");
            strSql.Append("`DataJson`=@DataJson,");
            strSql.Append("`MGJType`=@MGJType,");
            strSql.Append("`IsNewAddr`=@IsNewAddr,");
            strSql.Append("`CodeTitle`=@CodeTitle,");
            strSql.Append("`CodeValue`=@CodeValue,");
            strSql.Append("`IsSmart`=@IsSmart,");
            // This is the last assignment, so it has no trailing comma. If a column is added after
            // it, a comma must be added here and the new fragment becomes the one without a comma,
            // or MySQL rejects the statement.
            strSql.Append("`BuyerTaxNo`=@BuyerTaxNo");
            // The leading space is required because the previous fragment ends in a placeholder
            // name. Without it the text would read "@BuyerTaxNowhere", which MySQL would not parse
            // as the intended placeholder followed by a WHERE clause. Every row whose TradeNo
            // equals the model's is updated; if several rows share it, all of them change.
            strSql.Append(" where TradeNo=@TradeNo ");
            // Parameters are matched to the SQL by name, not by position, so this array need not
            // follow the column order, but every @name in the statement needs an entry here. The
            // number after the type is the parameter's Size, and 0 is used on several free-text
            // columns.
            MySqlParameter[] parameters ={
				new MySqlParameter("@TradeNo", MySqlDbType.String,100){Value = model.TradeNo},
				new MySqlParameter("@ShopType", MySqlDbType.String,30){Value = model.ShopType},
				new MySqlParameter("@ShopIdent", MySqlDbType.String,255){Value = model.ShopIdent},
				new MySqlParameter("@BuyerIdent", MySqlDbType.String,50){Value = model.BuyerIdent},
				new MySqlParameter("@BuyerName", MySqlDbType.String,50){Value = model.BuyerName},
				new MySqlParameter("@BuyerRemark", MySqlDbType.String,0){Value = model.BuyerRemark},
				new MySqlParameter("@ReceiverState", MySqlDbType.String){Value = model.ReceiverState},
				new MySqlParameter("@ReceiverCity", MySqlDbType.String){Value = model.ReceiverCity},
				new MySqlParameter("@ReceiverDistrict", MySqlDbType.String){Value = model.ReceiverDistrict},
				new MySqlParameter("@ReceiverAddress", MySqlDbType.String,255){Value = model.ReceiverAddress},
				new MySqlParameter("@ReceiverMobile", MySqlDbType.String,255){Value = model.ReceiverMobile},
				new MySqlParameter("@ReceiverName", MySqlDbType.String,50){Value = model.ReceiverName},
				new MySqlParameter("@ReceiverPhone", MySqlDbType.String,50){Value = model.ReceiverPhone},
				new MySqlParameter("@ReceiverZip", MySqlDbType.String,50){Value = model.ReceiverZip},
				new MySqlParameter("@ComboInfo", MySqlDbType.String,255){Value = model.ComboInfo},
				new MySqlParameter("@SellerFlag", MySqlDbType.Int64,4){Value = model.SellerFlag},
				new MySqlParameter("@SellerRemark", MySqlDbType.String,0){Value = model.SellerRemark},
				new MySqlParameter("@TradeRemark", MySqlDbType.String,0){Value = model.TradeRemark},
				new MySqlParameter("@State", MySqlDbType.String,50){Value = model.State},
                new MySqlParameter("@StateDesc", MySqlDbType.String,255){Value = model.StateDesc},
				new MySqlParameter("@Type", MySqlDbType.String,50){Value = model.Type},
				new MySqlParameter("@TypeDesc", MySqlDbType.String,100){Value = model.TypeDesc},
                new MySqlParameter("@CreateTime", MySqlDbType.DateTime){Value = model.CreateTime},
				new MySqlParameter("@LastUpdateTime", MySqlDbType.DateTime){Value = model.LastUpdateTime},
				new MySqlParameter("@EndTime", MySqlDbType.DateTime){Value = model.EndTime},
				new MySqlParameter("@PayTime", MySqlDbType.DateTime){Value = model.PayTime},
				new MySqlParameter("@ConsignTime", MySqlDbType.DateTime){Value = model.ConsignTime},
				new MySqlParameter("@InvoiceTitle", MySqlDbType.String,255){Value = model.InvoiceTitle},
				new MySqlParameter("@InvoiceContent", MySqlDbType.String,0){Value = model.InvoiceContent},
				new MySqlParameter("@TransportType", MySqlDbType.String,50){Value = model.TransportType},
				new MySqlParameter("@WuliuId", MySqlDbType.String,50){Value = model.WuliuId},
				new MySqlParameter("@DiscountFee", MySqlDbType.Double){Value = model.DiscountFee},
				new MySqlParameter("@PayFeePoint", MySqlDbType.Double){Value = model.PayFeePoint},
				new MySqlParameter("@PayFeeTicket", MySqlDbType.Double){Value = model.PayFeeTicket},
				new MySqlParameter("@PayFeeTotal", MySqlDbType.Double){Value = model.PayFeeTotal},
				new MySqlParameter("@PostFee", MySqlDbType.Double){Value = model.PostFee},
				new MySqlParameter("@TotalCash", MySqlDbType.Double){Value = model.TotalCash},
				new MySqlParameter("@SellerRecvRefund", MySqlDbType.Double){Value = model.SellerRecvRefund},
				new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Double){Value = model.BuyerRecvRefund},
				new MySqlParameter("@GoodsAmount", MySqlDbType.Int64,4){Value = model.GoodsAmount},
				new MySqlParameter("@PrintNo", MySqlDbType.String,255){Value = model.PrintNo},
				new MySqlParameter("@DlyBillStatus", MySqlDbType.Int64,4){Value = model.DlyBillStatus},
				new MySqlParameter("@ShipBillStatus", MySqlDbType.Int64,4){Value = model.ShipBillStatus},
				new MySqlParameter("@ShipStatus", MySqlDbType.Int64,4){Value = model.ShipStatus},
				new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20){Value = model.DlyCorpCode},
				new MySqlParameter("@DlyCorp", MySqlDbType.String,50){Value = model.DlyCorp},
				new MySqlParameter("@DlyBillNo", MySqlDbType.String,50){Value = model.DlyBillNo},
				new MySqlParameter("@MailnoPosition", MySqlDbType.String,50){Value = model.MailnoPosition},
				new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50){Value = model.PackageCenterCode},
				new MySqlParameter("@PackageCenterName", MySqlDbType.String,50){Value = model.PackageCenterName},
				new MySqlParameter("@RouteCode", MySqlDbType.String,50){Value = model.RouteCode},
				new MySqlParameter("@DlyForm", MySqlDbType.String,50){Value = model.DlyForm},
				new MySqlParameter("@ColorMark", MySqlDbType.Int64){Value = model.ColorMark},
				new MySqlParameter("@GoodsTitle", MySqlDbType.String,0){Value = model.GoodsTitle},
				new MySqlParameter("@OrderTaker", MySqlDbType.String,0){Value = model.OrderTaker},
				new MySqlParameter("@Visible", MySqlDbType.Bit){Value = model.Visible},
				new MySqlParameter("@BuyerEmail", MySqlDbType.String,0){Value = model.BuyerEmail},
				new MySqlParameter("@GoodsMoney", MySqlDbType.Double){Value = model.GoodsMoney},
				new MySqlParameter("@RefundStatus", MySqlDbType.Int64){Value = model.RefundStatus},
				new MySqlParameter("@CodFee", MySqlDbType.Double){Value = model.CodFee},
				new MySqlParameter("@Memo1", MySqlDbType.String,0){Value = model.Memo1},
				new MySqlParameter("@Memo2", MySqlDbType.String,0){Value = model.Memo2},
				new MySqlParameter("@Source", MySqlDbType.Int16){Value = model.Source},
				new MySqlParameter("@CodStatus", MySqlDbType.String,0){Value = model.CodStatus},
				new MySqlParameter("@CodId", MySqlDbType.String,0){Value = model.CodId},
				new MySqlParameter("@RegionId", MySqlDbType.Int64){Value = model.RegionId},
				new MySqlParameter("@ShopId", MySqlDbType.Int32){Value = model.ShopId},
				new MySqlParameter("@StateInt", MySqlDbType.Int32){Value = model.StateInt},
				new MySqlParameter("@StepStatus", MySqlDbType.Byte){Value = model.StepStatus},
				new MySqlParameter("@AuditStatus", MySqlDbType.Byte){Value = model.AuditStatus},
				new MySqlParameter("@DataJson", MySqlDbType.String,500){Value = model.DataJson},
				new MySqlParameter("@MGJType", MySqlDbType.String,100){Value = model.MGJType},
				new MySqlParameter("@IsNewAddr", MySqlDbType.Bit){Value = model.IsNewAddr},
				new MySqlParameter("@CodeTitle", MySqlDbType.String,100){Value = model.CodeTitle},
                new MySqlParameter("@CodeValue", MySqlDbType.String,100){Value = model.CodeValue},
				new MySqlParameter("@IsSmart", MySqlDbType.Bit){Value = model.IsSmart},
                new MySqlParameter("@BuyerTaxNo", MySqlDbType.String,64){Value = model.BuyerTaxNo}};
            // Any exception thrown by the call inside this block is caught below, so database
            // errors do not reach the caller as exceptions.
            try
            {
                // This runs against the BelrariaConnString database as a single statement, with no
                // explicit transaction.
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                // rows is the count ExecuteNonQuery returns for the UPDATE. Any positive count,
                // such as 1 for a single matching trade, yields true.
                if (rows > 0)
                {
                    // True only reports that a positive count came back. It is not a check that
                    // any column value actually changed.
                    return true;
                }
                else
                {
                    // A count of zero, for example when no row has this TradeNo, ends here with no
                    // error and no log entry, so the caller gets the same false as for a failure.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, goes to the log because the
                // caller only receives false and cannot see the cause.
                Logger.Error(ex.ToString());
                // Returning false here makes a database error look the same as a missing trade to
                // the caller; code that must tell them apart has to consult the log.
                return false;
            }
        }
        #endregion
    }
}
