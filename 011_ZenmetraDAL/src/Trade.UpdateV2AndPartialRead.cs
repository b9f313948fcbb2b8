/*
 * Stores and reads rows of the MySQL Trade table for a partial Trade data-access class. UpdateV2
 * rewrites nearly every column of one row, matched by TradeId, through a named-parameter statement
 * held under a main-database write lock. UpdateTradeMergedId changes only MergedId and runs inside
 * a transaction the caller supplies. GetPartialByTradeId loads six columns for one row into a
 * sparsely filled TradeInfo. All three log failures through the shared Logger and rethrow, and the
 * two methods that open their own connections use DbAccess.BelrariaConnString.
 */
using System;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;

namespace Zenmetra.DAL
{
    public partial class Trade
    {
        #region UPDATE
        /// <summary>
        /// Overwrites every listed column of the row whose TradeId equals model.TradeId with the
        /// model's current values, so the model must hold the full row. Passing a sparsely filled
        /// TradeInfo, such as one from GetPartialByTradeId, would replace the unloaded columns with
        /// empty strings or the model's default values.
        /// </summary>
        public void UpdateV2(TradeInfo model)
        {
            // The SET list is fixed text, and each column is bound to a named parameter, so no
            // model value is placed in the SQL string itself.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update Trade set ");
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
            // The backticks are MySQL identifier quoting; the quoted and unquoted columns behave
            // the same here, since none of these names needs quoting to parse.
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
            // This column has no trailing comma because it is the last one in the SET list; a
            // column added after it must also add the comma here.
            strSql.Append("`BuyerTaxNo`=@BuyerTaxNo");
            // If no row has this TradeId, the UPDATE changes nothing, and MySQL raises no error
            // for it.
            strSql.Append(" where TradeId=@TradeId ");
            // The SQL binds parameters by name, but the SetParams block below fills values by
            // array position, so this declaration order must stay in step with that block. There
            // are 77 parameters: 76 for the SET columns and @TradeId last, at index 76.
            MySqlParameter[] parameters = {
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
					new MySqlParameter("@DiscountFee",MySqlDbType.Double),
					new MySqlParameter("@PayFeePoint",MySqlDbType.Double),
					new MySqlParameter("@PayFeeTicket",MySqlDbType.Double),
					new MySqlParameter("@PayFeeTotal",MySqlDbType.Double),
					new MySqlParameter("@PostFee",MySqlDbType.Double),
					new MySqlParameter("@TotalCash",MySqlDbType.Double),
					new MySqlParameter("@SellerRecvRefund",MySqlDbType.Double),
					new MySqlParameter("@BuyerRecvRefund",MySqlDbType.Double),
                    new MySqlParameter("@GoodsAmount", MySqlDbType.Int64,4),
					new MySqlParameter("@PrintNo", MySqlDbType.String,255),
					new MySqlParameter("@DlyBillStatus", MySqlDbType.Int64,4),
					new MySqlParameter("@ShipBillStatus", MySqlDbType.Int64,4),
					new MySqlParameter("@ShipStatus", MySqlDbType.Int64,4),
					new MySqlParameter("@DlyCorpCode", MySqlDbType.String,20),
					new MySqlParameter("@DlyCorp", MySqlDbType.String,50),
					new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
					new MySqlParameter("@MailnoPosition", MySqlDbType.String, 50),
					new MySqlParameter("@PackageCenterCode", MySqlDbType.String, 50),
					new MySqlParameter("@PackageCenterName", MySqlDbType.String, 50),
					new MySqlParameter("@RouteCode", MySqlDbType.String, 50),					
					new MySqlParameter("@DlyForm", MySqlDbType.String, 50),
					new MySqlParameter("@ColorMark",MySqlDbType.Int64),
					new MySqlParameter("@GoodsTitle",MySqlDbType.String,0),
					new MySqlParameter("@OrderTaker",MySqlDbType.String,0),
					new MySqlParameter("@Visible",MySqlDbType.Bit),
					new MySqlParameter("@BuyerEmail",MySqlDbType.String,0),
					new MySqlParameter("@GoodsMoney",MySqlDbType.Double),
					new MySqlParameter("@RefundStatus",MySqlDbType.Int64),
					new MySqlParameter("@CodFee",MySqlDbType.Double),
					new MySqlParameter("@Memo1",MySqlDbType.String,0),
					new MySqlParameter("@Memo2",MySqlDbType.String,0),
					new MySqlParameter("@Source",MySqlDbType.Int16),
					new MySqlParameter("@CodStatus",MySqlDbType.String,0),
					new MySqlParameter("@CodId",MySqlDbType.String,0),
					new MySqlParameter("@RegionId",MySqlDbType.Int64),
					new MySqlParameter("@ShopId", MySqlDbType.Int32),
					new MySqlParameter("@StateInt", MySqlDbType.Int32),
					new MySqlParameter("@StepStatus", MySqlDbType.Byte),
					new MySqlParameter("@AuditStatus", MySqlDbType.Byte),
					new MySqlParameter("@DataJson", MySqlDbType.String, 500),
					new MySqlParameter("@MGJType", MySqlDbType.String, 100),
					new MySqlParameter("@IsNewAddr", MySqlDbType.Bit),
					new MySqlParameter("@CodeTitle", MySqlDbType.String, 100),
					new MySqlParameter("@CodeValue", MySqlDbType.String, 100),
					new MySqlParameter("@IsSmart",MySqlDbType.Bit),
					new MySqlParameter("@BuyerTaxNo",MySqlDbType.String,64),
					new MySqlParameter("@TradeId", MySqlDbType.Int64)};
            #region SetParams
            // The counter walks the array from index 0 (@ShopType) to index 76 (@TradeId) and ends
            // at 77. Inserting a parameter above without adding a matching assignment at the same
            // position would shift every later value onto the wrong column.
            int i = 0;
            parameters[i++].Value = model.ShopType;
            parameters[i++].Value = model.ShopIdent;
            parameters[i++].Value = model.BuyerIdent;
            parameters[i++].Value = model.BuyerName;
            // Nullable text fields are sent as empty strings, so these columns receive "" rather
            // than NULL when the model leaves them unset.
            parameters[i++].Value = model.BuyerRemark == null ? "" : model.BuyerRemark;
            parameters[i++].Value = model.ReceiverState == null ? "" : model.ReceiverState;
            parameters[i++].Value = model.ReceiverCity == null ? "" : model.ReceiverCity;
            parameters[i++].Value = model.ReceiverDistrict == null ? "" : model.ReceiverDistrict;
            parameters[i++].Value = model.ReceiverAddress == null ? "" : model.ReceiverAddress;
            parameters[i++].Value = model.ReceiverMobile == null ? "" : model.ReceiverMobile;
            parameters[i++].Value = model.ReceiverName == null ? "" : model.ReceiverName;
            parameters[i++].Value = model.ReceiverPhone == null ? "" : model.ReceiverPhone;
            parameters[i++].Value = model.ReceiverZip == null ? "" : model.ReceiverZip;
            parameters[i++].Value = model.ComboInfo == null ? "" : model.ComboInfo;
            parameters[i++].Value = model.SellerFlag;
            parameters[i++].Value = model.SellerRemark == null ? "" : model.SellerRemark;
            parameters[i++].Value = model.TradeRemark == null ? "" : model.TradeRemark;
            // State, like ShopType, ShopIdent, BuyerIdent, BuyerName, Memo1, Memo2 and CodStatus,
            // is passed through with no empty-string substitution, so a null reaches the parameter
            // unchanged.
            parameters[i++].Value = model.State;
            parameters[i++].Value = model.StateDesc == null ? "" : model.StateDesc;
            parameters[i++].Value = (model.Type == null ? "" : model.Type);
            parameters[i++].Value = model.TypeDesc == null ? "" : model.TypeDesc;
            // The five DateTime fields are assigned directly, with no null handling.
            parameters[i++].Value = model.CreateTime;
            parameters[i++].Value = model.LastUpdateTime;
            parameters[i++].Value = model.EndTime;
            parameters[i++].Value = model.PayTime;
            parameters[i++].Value = model.ConsignTime;
            parameters[i++].Value = model.InvoiceTitle == null ? "" : model.InvoiceTitle;
            parameters[i++].Value = model.InvoiceContent == null ? "" : model.InvoiceContent;
            parameters[i++].Value = model.TransportType == null ? "" : model.TransportType;
            parameters[i++].Value = model.WuliuId == null ? "" : model.WuliuId;
            parameters[i++].Value = model.DiscountFee;
            parameters[i++].Value = model.PayFeePoint;
            parameters[i++].Value = model.PayFeeTicket;
            parameters[i++].Value = model.PayFeeTotal;
            parameters[i++].Value = model.PostFee;
            parameters[i++].Value = model.TotalCash;
            parameters[i++].Value = model.SellerRecvRefund;
            parameters[i++].Value = model.BuyerRecvRefund;
            parameters[i++].Value = model.GoodsAmount;
            parameters[i++].Value = model.PrintNo == null ? "" : model.PrintNo;
            parameters[i++].Value = model.DlyBillStatus;
            parameters[i++].Value = model.ShipBillStatus;
            parameters[i++].Value = model.ShipStatus;
            parameters[i++].Value = model.DlyCorpCode == null ? "" : model.DlyCorpCode;
            parameters[i++].Value = model.DlyCorp == null ? "" : model.DlyCorp;
            parameters[i++].Value = model.DlyBillNo == null ? "" : model.DlyBillNo;
            parameters[i++].Value = model.MailnoPosition == null ? "" : model.MailnoPosition;
            parameters[i++].Value = model.PackageCenterCode == null ? "" : model.PackageCenterCode;
            parameters[i++].Value = model.PackageCenterName == null ? "" : model.PackageCenterName;
            parameters[i++].Value = model.RouteCode == null ? "" : model.RouteCode;
            parameters[i++].Value = model.DlyForm == null ? "" : model.DlyForm;
            parameters[i++].Value = model.ColorMark;
            parameters[i++].Value = model.GoodsTitle == null ? "" : model.GoodsTitle;
            parameters[i++].Value = model.OrderTaker == null ? "" : model.OrderTaker;
            parameters[i++].Value = model.Visible;
            parameters[i++].Value = model.BuyerEmail == null ? "" : model.BuyerEmail;
            parameters[i++].Value = model.GoodsMoney;
            parameters[i++].Value = model.RefundStatus;
            parameters[i++].Value = model.CodFee;
            parameters[i++].Value = model.Memo1;
            parameters[i++].Value = model.Memo2;
            parameters[i++].Value = model.Source;
            parameters[i++].Value = model.CodStatus;
            parameters[i++].Value = (model.CodId == null ? "" : model.CodId);
            parameters[i++].Value = model.RegionId;
            parameters[i++].Value = model.ShopId;
            parameters[i++].Value = model.StateInt;
            parameters[i++].Value = model.StepStatus;
            parameters[i++].Value = model.AuditStatus;
            parameters[i++].Value = model.DataJson == null ? "" : model.DataJson;
            parameters[i++].Value = model.MGJType == null ? "" : model.MGJType;
            parameters[i++].Value = model.IsNewAddr;
            parameters[i++].Value = model.CodeTitle == null ? "" : model.CodeTitle;
            parameters[i++].Value = model.CodeValue == null ? "" : model.CodeValue;
            parameters[i++].Value = model.IsSmart;
            parameters[i++].Value = model.BuyerTaxNo == null ? "" : model.BuyerTaxNo;
            // TradeId is the last value and feeds only the WHERE clause, not the SET list.
            parameters[i++].Value = model.TradeId;
            #endregion
            // Errors from running the statement are logged and then rethrown, so the caller can
            // tell a failed update from a successful one. Errors while filling the parameters,
            // such as a null model, happen before this block and do propagate.
            try
            {
                // The object returned for the write lock is disposed when this block ends, so it
                // covers only the single statement.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // Runs against the connection string rather than a caller's transaction, so
                    // this update is not part of any transaction the caller may have open.
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw;
            }
        }
        /// <summary>
        /// Changes only MergedId for one row, through the caller's transaction. The change is
        /// committed or rolled back together with the caller's other work on that transaction, and
        /// the caller must pass a transaction that is still open.
        /// </summary>
        public void UpdateTradeMergedId(TradeInfo model, MySqlTransaction trans)
        {
            // Both values are formatted straight into the SQL text instead of being bound as
            // parameters, so the statement depends on how MergedId and TradeId render as strings.
            string strSql = string.Format("update Trade set MergedId={0} where TradeId={1}", model.MergedId, model.TradeId);
            try
            {
                // The helper receives the transaction, not a connection string, which ties the
                // statement to the transaction's connection.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql);
            }
            catch (Exception ex)
            {
                // As in UpdateV2, the error is rethrown after logging, so the caller sees the
                // failure and can decide on its transaction.
                Logger.Error(ex.ToString());
                throw ex;
            }
        }
        #endregion

        #region GetPartialByTradeId
        /// <summary>
        /// Returns a TradeInfo holding only TradeId, TradeNo, BuyerRemark, SellerRemark, StateInt,
        /// ShopId and IsNewAddr. Every other field keeps its default, so the result should not be
        /// handed to UpdateV2. It returns null when no row matches.
        /// </summary>
        public TradeInfo GetPartialByTradeId(long tradeId)
        {
            // Starting at null is what gives the caller null for a TradeId that has no row.
            TradeInfo model = null;

            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64)};
            // The id is bound as an Int64 parameter rather than formatted into the query text.
            parameters[0].Value = tradeId;
            try
            {
                // Only these six columns are fetched, which keeps the read small for callers that
                // need remarks, state, shop and the address flag.
                string sqlStr = "SELECT TradeNo,BuyerRemark,SellerRemark,StateInt,ShopId,IsNewAddr FROM `Trade` WHERE `TradeId` = @TradeId";
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sqlStr, parameters))
                {
                    // Reads only the first row. TradeId is used as a single-row key here, so any
                    // further rows would be ignored.
                    if (reader.Read())
                    {
                        model = new TradeInfo();
                        // TradeId is taken from the argument, not from the result set, because the
                        // SELECT does not return that column.
                        model.TradeId = (int)tradeId;
                        // Values are read by column name through MySqlHelperUtil, so the order of
                        // columns in the SELECT does not matter to these assignments.
                        model.TradeNo = MySqlHelperUtil.GetString(reader, "TradeNo");
                        model.BuyerRemark = MySqlHelperUtil.GetString(reader, "BuyerRemark");
                        model.SellerRemark = MySqlHelperUtil.GetString(reader, "SellerRemark");
                        model.StateInt = MySqlHelperUtil.GetInt(reader, "StateInt");
                        model.ShopId = MySqlHelperUtil.GetInt(reader, "ShopId");
                        model.IsNewAddr = MySqlHelperUtil.GetBoolean(reader, "IsNewAddr", false);
                    }
                    // The reader is closed explicitly and then disposed again by the using block.
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // A failure to query or read is logged and rethrown, so the caller never gets a
                // partly filled model from a failed read.
                throw ex;
            }

            // This is either the filled partial model or null when the query returned no row.
            return model;
        }
        #endregion
    }
}
