/*
 * Updates rows of the Trade table through parameterized MySQL statements that are built as fixed
 * text. Update rewrites every column of one row inside the caller's transaction and lets failures
 * escape. UpdatePrintNoForErrMsg and UpdatePrintStatus change only a few delivery-bill columns:
 * they pass DbAccess.BelrariaConnString to the helper instead of a transaction, and they turn
 * failures into a return value rather than an exception. Each method finds its row by TradeId and
 * fills its parameter array by position, so the array order and the assignment order must agree.
 * Exceptions are logged through Logger, and the methods share no other state, so they can be
 * called in any order.
 */
using MySql.Data.MySqlClient;
using System;
using System.Linq;
using System.Text;
using System.Data;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;

namespace Zenmetra.DAL
{
	public partial class Trade
	{
		#region ExtendMethod

		/// <summary>
		/// Writes every column of one Trade row, matched by TradeId, on the caller's connection and
		/// transaction. Commit and rollback belong to the caller. A failure is logged and
		/// rethrown, so the caller learns from this method that the update did not happen.
		/// </summary>
		public void Update(TradeInfo model, MySqlTransaction trans)
		{

			// The SQL text holds only column names and placeholders, and every model value travels
			// as a parameter. Model content therefore never becomes part of the statement text.
			StringBuilder strSql = new StringBuilder();
			// The order of the SET list does not have to match the parameter array, because the
			// command binds values by @name. What must match is the array order and the assignment
			// order further down.
			strSql.Append("update Trade set ");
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
			// From this column on, the names are wrapped in backticks, MySQL's identifier quoting.
			// This lets a column name be used even where it would clash with a keyword, and
			// changes nothing for ordinary names.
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
			// The last assignment has no trailing comma. A column added after it needs a comma
			// appended here, or the statement becomes invalid SQL.
			strSql.Append("`BuyerTaxNo`=@BuyerTaxNo");

			// The leading space keeps WHERE apart from the last assignment. With no other
			// condition, exactly the row or rows carrying this TradeId are rewritten.
			strSql.Append(" where TradeId=@TradeId ");


			// Each entry pairs a placeholder with its declared MySQL type and size. @TradeId comes
			// last because it is used only by the WHERE clause and receives the last assignment
			// below.
			MySqlParameter[] parameters ={ 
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
                        new MySqlParameter("@TradeId", MySqlDbType.Int64)			};
			// i walks the array in declaration order. parameters[0] gets TradeNo, parameters[1]
			// gets ShopType, and so on, until the final increment fills @TradeId. Inserting a
			// parameter into the array without inserting its assignment at the same position
			// shifts every later value onto the wrong placeholder.
			int i = 0;
			parameters[i++].Value = model.TradeNo;
			parameters[i++].Value = model.ShopType;
			parameters[i++].Value = model.ShopIdent;
			parameters[i++].Value = model.BuyerIdent;
			parameters[i++].Value = model.BuyerName;
			// For a null text property, ?? "" writes an empty string instead. TradeNo, ShopType,
			// ShopIdent, BuyerIdent and BuyerName, assigned above without it, are passed exactly
			// as the model holds them.
			parameters[i++].Value = model.BuyerRemark ?? "";
			parameters[i++].Value = model.ReceiverState ?? "";
			parameters[i++].Value = model.ReceiverCity ?? "";
			parameters[i++].Value = model.ReceiverDistrict ?? "";
			parameters[i++].Value = model.ReceiverAddress ?? "";
			parameters[i++].Value = model.ReceiverMobile ?? "";
			parameters[i++].Value = model.ReceiverName ?? "";
			parameters[i++].Value = model.ReceiverPhone ?? "";
			parameters[i++].Value = model.ReceiverZip ?? "";
			parameters[i++].Value = model.ComboInfo ?? "";
			// Numeric, date and flag properties are assigned as they are, without conversion or a
			// fallback value.
			parameters[i++].Value = model.SellerFlag;
			parameters[i++].Value = model.SellerRemark ?? "";
			parameters[i++].Value = model.TradeRemark ?? "";
			parameters[i++].Value = model.State;
			parameters[i++].Value = model.StateDesc ?? "";
			parameters[i++].Value = model.Type ?? "";
			parameters[i++].Value = model.TypeDesc ?? "";
			// The five time columns take the model's values unchanged, so each one overwrites the
			// stored time even if it was not meant to change.
			parameters[i++].Value = model.CreateTime;
			parameters[i++].Value = model.LastUpdateTime;
			parameters[i++].Value = model.EndTime;
			parameters[i++].Value = model.PayTime;
			parameters[i++].Value = model.ConsignTime;
			parameters[i++].Value = model.InvoiceTitle ?? "";
			parameters[i++].Value = model.InvoiceContent ?? "";
			parameters[i++].Value = model.TransportType ?? "";
			parameters[i++].Value = model.WuliuId ?? "";
			parameters[i++].Value = model.DiscountFee;
			parameters[i++].Value = model.PayFeePoint;
			parameters[i++].Value = model.PayFeeTicket;
			parameters[i++].Value = model.PayFeeTotal;
			parameters[i++].Value = model.PostFee;
			parameters[i++].Value = model.TotalCash;
			parameters[i++].Value = model.SellerRecvRefund;
			parameters[i++].Value = model.BuyerRecvRefund;
			parameters[i++].Value = model.GoodsAmount;
			parameters[i++].Value = model.PrintNo ?? "";
			parameters[i++].Value = model.DlyBillStatus;
			parameters[i++].Value = model.ShipBillStatus;
			parameters[i++].Value = model.ShipStatus;
			parameters[i++].Value = model.DlyCorpCode ?? "";
			parameters[i++].Value = model.DlyCorp ?? "";
			parameters[i++].Value = model.DlyBillNo ?? "";
			parameters[i++].Value = model.MailnoPosition ?? "";
			parameters[i++].Value = model.PackageCenterCode ?? "";
			parameters[i++].Value = model.PackageCenterName ?? "";
			parameters[i++].Value = model.RouteCode ?? "";
			parameters[i++].Value = model.DlyForm ?? "";
			parameters[i++].Value = model.ColorMark;
			parameters[i++].Value = model.GoodsTitle ?? "";
			parameters[i++].Value = model.OrderTaker ?? "";
			parameters[i++].Value = model.Visible;
			parameters[i++].Value = model.BuyerEmail ?? "";
			parameters[i++].Value = model.GoodsMoney;
			parameters[i++].Value = model.RefundStatus;
			parameters[i++].Value = model.CodFee;
			// Memo1, Memo2, Source and CodStatus have no empty-string fallback, unlike most text
			// columns around them.
			parameters[i++].Value = model.Memo1;
			parameters[i++].Value = model.Memo2;
			parameters[i++].Value = model.Source;
			parameters[i++].Value = model.CodStatus;
			parameters[i++].Value = model.CodId ?? "";
			parameters[i++].Value = model.RegionId;
			parameters[i++].Value = model.ShopId;
			parameters[i++].Value = model.StateInt;
			parameters[i++].Value = model.StepStatus;
			parameters[i++].Value = model.AuditStatus;
			parameters[i++].Value = model.DataJson ?? "";
			parameters[i++].Value = model.MGJType ?? "";
			parameters[i++].Value = model.IsNewAddr;
			parameters[i++].Value = model.CodeTitle ?? "";
			parameters[i++].Value = model.CodeValue ?? "";
			parameters[i++].Value = model.IsSmart;
			// BuyerTaxNo is assigned without a fallback, so a null tax number reaches the
			// parameter as null.
			parameters[i++].Value = model.BuyerTaxNo;
			// This is the final increment, which fills @TradeId. After it, i equals the array
			// length, which shows the counts of parameters and assignments agree.
			parameters[i++].Value = model.TradeId;
			try
			{
				// The statement runs on the transaction's own connection. The affected-row count
				// is thrown away, so a TradeId that matches no row ends the method normally, with
				// nothing changed and nothing reported.
				MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
				
			}
			catch (Exception ex)
			{
				// The full exception, including the stack trace, goes to the log and is then
				// rethrown.
				Logger.Error(ex.ToString());
				// A bare throw keeps the original stack trace. The transaction is still open at
				// this point, and the caller must roll it back.
				throw;
			   
			}
		}

		/// <summary>
		/// Rewrites only the print number and the delivery-bill routing columns of one Trade row,
		/// and leaves all other columns as they were. It returns an empty string when at least one
		/// row was affected and a message otherwise, so callers test for "" to detect success. It
		/// is not part of any caller's transaction.
		/// </summary>
		public string UpdatePrintNoForErrMsg(TradeInfo model)
		{
			// The WHERE clause is appended with a leading space. This keeps it from running into
			// the DlyForm assignment, which has no trailing comma.
			StringBuilder strSql = new StringBuilder();
			strSql.Append("update Trade set ");
			strSql.Append("PrintNo=@PrintNo,");
			strSql.Append("DlyBillNo=@DlyBillNo,");
			strSql.Append("MailnoPosition=@MailnoPosition,");
			strSql.Append("PackageCenterCode=@PackageCenterCode,");
			strSql.Append("PackageCenterName=@PackageCenterName,");
			strSql.Append("RouteCode=@RouteCode,");
			strSql.Append("DlyForm=@DlyForm");
			strSql.Append(" where TradeId=@TradeId ");



			// There are seven SET values followed by @TradeId, in the same order as the
			// assignments below.
			MySqlParameter[] parameters = { 
									  
			new MySqlParameter("@PrintNo", MySqlDbType.String,255),
			new MySqlParameter("@DlyBillNo", MySqlDbType.String,50),
			new MySqlParameter("@MailnoPosition", MySqlDbType.String,50),
			new MySqlParameter("@PackageCenterCode", MySqlDbType.String,50),
			new MySqlParameter("@PackageCenterName", MySqlDbType.String,50),
			new MySqlParameter("@RouteCode", MySqlDbType.String,50),
			new MySqlParameter("@DlyForm", MySqlDbType.String,50),
			new MySqlParameter("@TradeId", MySqlDbType.Int64)			};
			// Because i is incremented after each use, the eight assignments land on indices 0
			// through 7. Index 7 is @TradeId.
			int i = 0;

			// Every string value here falls back to "" when null, so none of these seven columns
			// receives a null from this method.
			parameters[i++].Value = model.PrintNo ?? "";
			parameters[i++].Value = model.DlyBillNo?? "";
			parameters[i++].Value = model.MailnoPosition ?? "";
			parameters[i++].Value = model.PackageCenterCode ?? "";
			parameters[i++].Value = model.PackageCenterName ?? "";
			parameters[i++].Value = model.RouteCode ?? "";
			parameters[i++].Value = model.DlyForm ?? "";
			parameters[i++].Value = model.TradeId;
			try
			{
				// The helper is given the connection string rather than a transaction, so this
				// update stands alone. A count above zero means the row was found and updated.
				if (MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0)
				{
					// The empty string is the success signal, not an error text.
					return "";
				}
				else
				{
					// When zero rows are affected, a fixed non-empty message is returned, for
					// example when no Trade row has this TradeId. Callers can show it like any
					// other error text.
					return "未知失败 请联系技术人员！";
				}
			}
			catch (Exception ex)
			{
				// The full exception is logged, while only its message is returned to the caller.
				Logger.Error(ex.ToString());
				// The exception does not propagate, so callers see failures only as text. A
				// database error and the zero-row case above both come back as non-empty strings.
				return ex.Message;
			}


		}
		/// <summary>
		/// Writes only DlyBillStatus for one Trade row. It returns true when the statement affects
		/// at least one row and false otherwise.
		/// </summary>
		public bool UpdatePrintStatus(TradeInfo model)
		{

			// Only one column is set, so the rest of the row, including the print and bill
			// numbers, stays as stored.
			StringBuilder strSql = new StringBuilder();
			strSql.Append("update Trade set ");
			strSql.Append(" DlyBillStatus=@DlyBillStatus ");
			
			strSql.Append(" where TradeId=@TradeId ");



			// Here @DlyBillStatus is declared as Int32 and @TradeId as Int64. Their order matches
			// the two assignments that follow.
			MySqlParameter[] parameters = { 
									  
			new MySqlParameter("@DlyBillStatus", MySqlDbType.Int32),
			new MySqlParameter("@TradeId", MySqlDbType.Int64)			};
			// Index 0 receives the status and index 1 receives the row id.
			int i = 0;

			// The status value is copied from the model as it is, with no range check.
			parameters[i++].Value = model.DlyBillStatus;
			parameters[i++].Value = model.TradeId;
			try
			{
				// The comparison turns the helper's affected-row count into the result. For
				// example, a count of 1 gives true and a count of 0 gives false.
				return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters) > 0;
			}
			catch (Exception ex)
			{
				// The exception is written to the log in full, including its stack trace, before
				// it is discarded.
				Logger.Error(ex.ToString());
				// The exception is swallowed, so false can mean either a database error or no
				// matching row. The log is the only place where the two can be told apart.
				return false;

			}


		}

		#endregion
	}
}
