/*
 * Writes the editable columns of one Trade row back to MySQL from a TradeInfo, picking the row by
 * TradeId. Update builds one UPDATE statement with the columns in a fixed order. It then creates a
 * typed MySqlParameter array and fills its values by position with a running index, so the SET
 * list, the parameter array and the assignments must stay in step. Many string fields are turned
 * from null into empty strings before binding. The statement runs against
 * DbAccess.BelrariaConnString while the object returned by DbAccess.GetMySqlWriteLock_MainDB is
 * held, and failures go to Logger before being rethrown.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;

namespace Zenmetra.DAL
{
    public partial class Trade
    {
        /// <summary>
        /// 更新
        /// </summary>
        public void Update(TradeInfo model)
        {
            // The SQL text is made only from fixed fragments; every model value reaches the
            // database through a named parameter and is never concatenated into the statement.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update Trade set ");
            // Each SET fragment ends with a comma except the last one (BuyerTaxNo), because the
            // where clause follows it directly; adding a column after BuyerTaxNo means moving that
            // comma, or the statement will not parse.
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
            strSql.Append("CreateTime=@CreateTime,");
            strSql.Append("LastUpdateTime=@LastUpdateTime,");
            strSql.Append("EndTime=@EndTime,");
            strSql.Append("PayTime=@PayTime,");
            strSql.Append("ConsignTime=@ConsignTime,");
            strSql.Append("InvoiceTitle=@InvoiceTitle,");
            strSql.Append("InvoiceContent=@InvoiceContent,");
            strSql.Append("TransportType=@TransportType,");
            strSql.Append("WuliuId=@WuliuId,");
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
            // From here on, column names are wrapped in backticks, which is MySQL identifier
            // quoting; quoted and unquoted forms name the same column, so both styles can be mixed
            // in one SET list.
            strSql.Append("`CodFee`=@CodFee,");
            strSql.Append("`Memo1`=@Memo1,");
            strSql.Append("`Memo2`=@Memo2,");
            strSql.Append("`Source`=@Source,");
            strSql.Append("`CodStatus`=@CodStatus,");
            strSql.Append("`CodId`=@CodId,");
            strSql.Append("`RegionId`=@RegionId,");
            strSql.Append("`ShopId`=@ShopId,");
            strSql.Append("`StateInt`=@StateInt,");
            strSql.Append("`StepStatus`=@StepStatus,");
            strSql.Append("`AuditStatus`=@AuditStatus,");
            strSql.Append("`DataJson`=@DataJson,");
            strSql.Append("`MGJType`=@MGJType,");
            strSql.Append("`IsNewAddr`=@IsNewAddr,");
            strSql.Append("`CodeTitle`=@CodeTitle,");
            strSql.Append("`CodeValue`=@CodeValue,");
            strSql.Append("`IsSmart`=@IsSmart,");
            strSql.Append("`BuyerTaxNo`=@BuyerTaxNo");
            // The leading space keeps this clause apart from the BuyerTaxNo fragment. Only the row
            // whose TradeId matches is changed; if no row matches, nothing in the table changes,
            // and this method reads no affected-row count to tell the caller.
            strSql.Append(" where TradeId=@TradeId ");
            // MySQL binds these by name, so their order against the SET list does not matter to
            // the statement. It does matter for the value assignments below, which go by array
            // position; there are 78 entries, 77 SET columns plus TradeId last.
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.String,100),
					new MySqlParameter("@ShopType", MySqlDbType.String,30),
					new MySqlParameter("@ShopIdent", MySqlDbType.String,255),
					new MySqlParameter("@BuyerIdent", MySqlDbType.String,50),
					new MySqlParameter("@BuyerName", MySqlDbType.String,50),
					new MySqlParameter("@BuyerRemark", MySqlDbType.String,0),
					new MySqlParameter("@ReceiverState", MySqlDbType.String),
					new MySqlParameter("@ReceiverCity", MySqlDbType.String),
					new MySqlParameter("@ReceiverDistrict", MySqlDbType.String),
					new MySqlParameter("@ReceiverAddress", MySqlDbType.String,255),
					new MySqlParameter("@ReceiverMobile", MySqlDbType.String,255),
					new MySqlParameter("@ReceiverName", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverPhone", MySqlDbType.String,50),
					new MySqlParameter("@ReceiverZip", MySqlDbType.String,50),
					new MySqlParameter("@ComboInfo", MySqlDbType.String,255),
					new MySqlParameter("@SellerFlag", MySqlDbType.Int64,4),
					new MySqlParameter("@SellerRemark", MySqlDbType.String,0),
					new MySqlParameter("@TradeRemark", MySqlDbType.String,0),
					new MySqlParameter("@State", MySqlDbType.String,50),
					new MySqlParameter("@StateDesc", MySqlDbType.String,255),
					new MySqlParameter("@Type", MySqlDbType.String,50),
					new MySqlParameter("@TypeDesc", MySqlDbType.String,100),
					new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
					new MySqlParameter("@LastUpdateTime", MySqlDbType.DateTime),
					new MySqlParameter("@EndTime", MySqlDbType.DateTime),
					new MySqlParameter("@PayTime", MySqlDbType.DateTime),
					new MySqlParameter("@ConsignTime", MySqlDbType.DateTime),
					new MySqlParameter("@InvoiceTitle", MySqlDbType.String,255),
					new MySqlParameter("@InvoiceContent", MySqlDbType.String,0),
					new MySqlParameter("@TransportType", MySqlDbType.String,50),
					new MySqlParameter("@WuliuId", MySqlDbType.String,50),
					new MySqlParameter("@DiscountFee", MySqlDbType.Double),
					new MySqlParameter("@PayFeePoint", MySqlDbType.Double),
					new MySqlParameter("@PayFeeTicket", MySqlDbType.Double),
					new MySqlParameter("@PayFeeTotal", MySqlDbType.Double),
					new MySqlParameter("@PostFee", MySqlDbType.Double),
					new MySqlParameter("@TotalCash", MySqlDbType.Double),
					new MySqlParameter("@SellerRecvRefund", MySqlDbType.Double),
					new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Double),
					new MySqlParameter("@GoodsAmount", MySqlDbType.Int64,4),
					new MySqlParameter("@PrintNo", MySqlDbType.String,255),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Int64,4),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Int64,4),
					new MySqlParameter("@ShipStatus", MySqlDbType.Int64,4),
					new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20),
					new MySqlParameter("@DlyCorp", MySqlDbType.String,50),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
					new MySqlParameter("@RouteCode", MySqlDbType.String,50),
					new MySqlParameter("@DlyForm", MySqlDbType.String,50),
					new MySqlParameter("@ColorMark", MySqlDbType.Int64),
					new MySqlParameter("@GoodsTitle", MySqlDbType.String,0),
					new MySqlParameter("@OrderTaker", MySqlDbType.String,0),
					new MySqlParameter("@Visible", MySqlDbType.Bit),
					new MySqlParameter("@BuyerEmail", MySqlDbType.String,0),
					new MySqlParameter("@GoodsMoney", MySqlDbType.Double),
					new MySqlParameter("@RefundStatus", MySqlDbType.Int64),
					new MySqlParameter("@CodFee", MySqlDbType.Double),
					new MySqlParameter("@Memo1", MySqlDbType.String,0),
					new MySqlParameter("@Memo2", MySqlDbType.String,0),
					new MySqlParameter("@Source", MySqlDbType.Int16),
					new MySqlParameter("@CodStatus", MySqlDbType.String,0),
					new MySqlParameter("@CodId", MySqlDbType.String,0),
					new MySqlParameter("@RegionId", MySqlDbType.Int64),
					new MySqlParameter("@ShopId", MySqlDbType.Int32),
					new MySqlParameter("@StateInt", MySqlDbType.Int32),
					new MySqlParameter("@StepStatus", MySqlDbType.Byte),
					new MySqlParameter("@AuditStatus", MySqlDbType.Byte),
					new MySqlParameter("@DataJson", MySqlDbType.String,500),
					new MySqlParameter("@MGJType", MySqlDbType.String,100),
					new MySqlParameter("@IsNewAddr", MySqlDbType.Bit),
					new MySqlParameter("@CodeTitle", MySqlDbType.String,100),
					new MySqlParameter("@CodeValue", MySqlDbType.String,100),
					new MySqlParameter("@IsSmart", MySqlDbType.Bit),
					new MySqlParameter("@BuyerTaxNo", MySqlDbType.String,64),
					new MySqlParameter("@TradeId", MySqlDbType.Int64)};
            // index walks the array once and ends at 78, the array length. A missing assignment
            // shifts every later value onto the wrong parameter: for example, dropping the
            // ShopType line would put ShopIdent into @ShopType and ShopIdent's own slot would get
            // BuyerIdent. One assignment too many throws IndexOutOfRangeException.
            int index = 0;
            // The first five strings are bound with no empty-string fallback, unlike most strings
            // below, so a null here is handed to the driver unchanged.
            parameters[index++].Value = model.TradeNo;
            parameters[index++].Value = model.ShopType;
            parameters[index++].Value = model.ShopIdent;
            parameters[index++].Value = model.BuyerIdent;
            parameters[index++].Value = model.BuyerName;
            // The `?? ""` fallback makes a null model string reach the column as an empty string
            // instead of as a null value.
            parameters[index++].Value = model.BuyerRemark ?? "";
            parameters[index++].Value = model.ReceiverState ?? "";
            parameters[index++].Value = model.ReceiverCity ?? "";
            parameters[index++].Value = model.ReceiverDistrict ?? "";
            parameters[index++].Value = model.ReceiverAddress ?? "";
            parameters[index++].Value = model.ReceiverMobile ?? "";
            parameters[index++].Value = model.ReceiverName ?? "";
            parameters[index++].Value = model.ReceiverPhone ?? "";
            parameters[index++].Value = model.ReceiverZip ?? "";
            parameters[index++].Value = model.ComboInfo ?? "";
            parameters[index++].Value = model.SellerFlag;
            parameters[index++].Value = model.SellerRemark ?? "";
            parameters[index++].Value = model.TradeRemark ?? "";
            // State is bound as it is, while StateDesc, Type and TypeDesc just below fall back to
            // an empty string.
            parameters[index++].Value = model.State;
            parameters[index++].Value = model.StateDesc ?? "";
            parameters[index++].Value = model.Type ?? "";
            parameters[index++].Value = model.TypeDesc ?? "";
            // The five time values are passed straight to the DateTime-typed parameters, with no
            // substitution of any kind.
            parameters[index++].Value = model.CreateTime;
            parameters[index++].Value = model.LastUpdateTime;
            parameters[index++].Value = model.EndTime;
            parameters[index++].Value = model.PayTime;
            parameters[index++].Value = model.ConsignTime;
            parameters[index++].Value = model.InvoiceTitle ?? "";
            parameters[index++].Value = model.InvoiceContent ?? "";
            parameters[index++].Value = model.TransportType ?? "";
            parameters[index++].Value = model.WuliuId ?? "";
            // The money fields go directly to Double-typed parameters; no rounding or conversion
            // happens here.
            parameters[index++].Value = model.DiscountFee;
            parameters[index++].Value = model.PayFeePoint;
            parameters[index++].Value = model.PayFeeTicket;
            parameters[index++].Value = model.PayFeeTotal;
            parameters[index++].Value = model.PostFee;
            parameters[index++].Value = model.TotalCash;
            parameters[index++].Value = model.SellerRecvRefund;
            parameters[index++].Value = model.BuyerRecvRefund;
            parameters[index++].Value = model.GoodsAmount;
            parameters[index++].Value = model.PrintNo ?? "";
            parameters[index++].Value = model.DlyBillStatus;
            parameters[index++].Value = model.ShipBillStatus;
            parameters[index++].Value = model.ShipStatus;
            parameters[index++].Value = model.DlyCorpCode ?? "";
            parameters[index++].Value = model.DlyCorp ?? "";
            parameters[index++].Value = model.DlyBillNo ?? "";
            parameters[index++].Value = model.MailnoPosition ?? "";
            parameters[index++].Value = model.PackageCenterCode ?? "";
            parameters[index++].Value = model.PackageCenterName ?? "";
            parameters[index++].Value = model.RouteCode ?? "";
            parameters[index++].Value = model.DlyForm ?? "";
            parameters[index++].Value = model.ColorMark;
            parameters[index++].Value = model.GoodsTitle ?? "";
            parameters[index++].Value = model.OrderTaker ?? "";
            parameters[index++].Value = model.Visible;
            parameters[index++].Value = model.BuyerEmail ?? "";
            parameters[index++].Value = model.GoodsMoney;
            parameters[index++].Value = model.RefundStatus;
            parameters[index++].Value = model.CodFee;
            // Memo1, Memo2 and CodStatus (three lines on) are bound without the empty-string
            // fallback that CodId and the other strings around them use.
            parameters[index++].Value = model.Memo1;
            parameters[index++].Value = model.Memo2;
            parameters[index++].Value = model.Source;
            parameters[index++].Value = model.CodStatus;
            parameters[index++].Value = model.CodId ?? "";
            parameters[index++].Value = model.RegionId;
            parameters[index++].Value = model.ShopId;
            parameters[index++].Value = model.StateInt;
            parameters[index++].Value = model.StepStatus;
            parameters[index++].Value = model.AuditStatus;
            parameters[index++].Value = model.DataJson ?? "";
            parameters[index++].Value = model.MGJType ?? "";
            parameters[index++].Value = model.IsNewAddr;
            parameters[index++].Value = model.CodeTitle ?? "";
            parameters[index++].Value = model.CodeValue ?? "";
            parameters[index++].Value = model.IsSmart;
            parameters[index++].Value = model.BuyerTaxNo ?? "";
            // TradeId is the last parameter and feeds only the where clause, so it selects the row
            // and is never written as a new value.
            parameters[index++].Value = model.TradeId;
            // Only taking the lock and running the statement are inside the try. Exceptions raised
            // while building the SQL or filling the parameters above are therefore not logged
            // here.
            try
            {
                // The using block disposes the returned object when the block exits, including on
                // an exception. Because the catch sits outside the using, disposal happens before
                // the error is logged and rethrown.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // The statement is run as plain text with the parameter array built above; any
                    // value the helper returns is ignored.
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and then rethrown, so the caller learns that the update did
                // not take effect.
                Logger.Error(ex.ToString());
                // A bare `throw;` rethrows the same exception with its original stack trace,
                // unlike `throw ex;`, which would reset the trace to this line.
                throw;
            }
        }
    }
}
