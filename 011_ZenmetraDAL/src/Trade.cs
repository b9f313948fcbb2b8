/*
 * Checks for and inserts rows in the Trade table of the MySQL database reached through
 * DbAccess.BelrariaConnString, as one part of the partial Trade class. Every query goes through
 * MySqlHelperUtil. The Exists variants run a count or a one-row select and report a bool. Add
 * sends an insert and a LAST_INSERT_ID query as one command text and returns the new id. The
 * parameterless checks and Add catch exceptions and fall back to false or -1, while the keyed
 * Exists overloads, the raw-filter check and the date check have no handler of their own. Add is
 * the only member that takes locks: first _objLock, then the main database write lock around the
 * command.
 */
using System;
using System.Text;
using Zenmetra.Utility;
using Zenmetra.Models;
using System.Linq;
using System.Data;
using Zenmetra.Common.Models;
using log4net;
using MySql.Data.MySqlClient;

namespace Zenmetra.DAL
{
    public partial class Trade
    {
        public Trade()
        { }
        /// <summary>
        /// 是否存在记录
        /// </summary>
        public bool Exists()
        {
            // Reads the first TradeId in whatever order the server returns rows. The table counts
            // as non-empty only if a row comes back and its TradeId converts to a positive number,
            // so an empty table yields null and therefore false.
            try
            {
                string sql = "SELECT `TradeId` FROM Trade limit 1;";
                object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sql);
                return obj != null && Convert.ToInt64(obj) > 0;
            }
            catch
            {
                // Any failure, such as a connection error or a TradeId that cannot convert to
                // Int64, is reported as no record rather than thrown, so callers cannot tell an
                // empty table from an unreachable database.
                return false;
            }
        }
        /// <summary>
        /// Counts rows with the given TradeId. The int argument is bound to an Int64 parameter, and
        /// MySqlHelperUtil.Exists decides how the count maps to the returned bool.
        /// </summary>
        public bool Exists(int TradeId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from Trade");
            strSql.Append(" where TradeId=@TradeId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64,4)			};
            parameters[0].Value = TradeId;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }
        /// <summary>
        /// Runs the same count keyed on the trade number string instead of the numeric id. The
        /// value is bound as a parameter, so quotes inside TradeNo need no escaping.
        /// </summary>
        public bool Exists(string TradeNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from Trade");
            strSql.Append(" where TradeNo=@TradeNo ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.String,100)			};
            parameters[0].Value = TradeNo;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }

        /// <summary>
        /// Narrows the TradeNo check to one shop, so the same trade number stored under another
        /// ShopId does not count as a match.
        /// </summary>
        public bool Exists(string TradeNo, int shopId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from Trade");
            strSql.Append(" where TradeNo=@TradeNo and ShopId=@shopId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.String,100),
					new MySqlParameter("@ShopId", MySqlDbType.Int32)			};
            parameters[0].Value = TradeNo;
            parameters[1].Value = shopId;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }
        /// <summary>
        /// 是否存在记录
        /// </summary>
        public bool ExistsFinished()
        {
            try
            {
                // Runs the same probe as Exists(), limited to rows whose State is one of the two
                // literal finished states and whose Source is 0. Rows with any other Source never
                // match, even when finished.
                string sql = "SELECT `TradeId` FROM Trade WHERE (`State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL') AND `Source` = 0 limit 1;";
                object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sql);
                return obj != null && Convert.ToInt64(obj) > 0;
            }
            catch
            {
                // As in Exists(), any error collapses to false.
                return false;
            }
        }
        /// <summary>
        /// The filter is a SQL fragment built by the caller and appended verbatim after where, so
        /// it must be valid MySQL against the Trade table. No parameters are bound.
        /// </summary>
        public bool ExistsDlyBillNo(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from Trade");
            // A null strWhere throws at Trim. An empty or all-whitespace one adds no clause, so
            // the count then spans every row of Trade.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }
        public bool ExistsPrintedTradeByDays(int day)
        {
            string fromDate, sql;
            // The cutoff is local time minus day whole days, formatted to the second. For example,
            // day = 7 gives the instant exactly seven days before now. With day = 0 the cutoff is
            // now, so only rows stamped at or after the current second match.
            fromDate = DateTime.Now.AddDays(-day).ToString("yyyy-MM-dd HH:mm:ss");

            // PrintNo<>'' drops rows with an empty print number, and under SQL comparison rules
            // rows whose PrintNo is NULL are dropped as well. The cutoff is passed as text in the
            // yyyy-MM-dd HH:mm:ss layout, not as a DateTime.
            sql = "select count(0) from trade where createTime>=@FromDate and PrintNo<>''";
            MySqlParameter[] parameters = {
					new MySqlParameter("@FromDate", MySqlDbType.String)			};
            parameters[0].Value = fromDate;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters);
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(TradeInfo model)
        {
            // _objLock lets only one thread at a time build and run an insert here among callers
            // that share that lock object. The database write lock is taken later, nested inside
            // this one.
            lock (_objLock)
            {
                try
                {
                    StringBuilder strSql = new StringBuilder();
                    strSql.Append("insert into Trade(");
                    // The column list, the placeholder list below and the parameters array must
                    // stay aligned. Values are assigned by position further down, so adding or
                    // moving a column means editing all three lists and the assignment sequence at
                    // the same place.
                    strSql.Append("TradeNo,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,MailnoPosition,PackageCenterCode,PackageCenterName,RouteCode,DlyForm,ColorMark,GoodsTitle,OrderTaker, `Visible`, `BuyerEmail`, `GoodsMoney`, `RefundStatus`, `CodFee`, `Memo1`, `Memo2`,`Source`,`CodStatus`,`CodId`,`RegionId`, ShopId, StateInt,StepStatus,AuditStatus,MergedId,IssueStatus,DataJson,MGJType,CodeTitle,CodeValue,IsSmart,BuyerTaxNo)");
                    strSql.Append(" values (");
                    strSql.Append("@TradeNo,@ShopType,@ShopIdent,@BuyerIdent,@BuyerName,@BuyerRemark,@ReceiverState,@ReceiverCity,@ReceiverDistrict,@ReceiverAddress,@ReceiverMobile,@ReceiverName,@ReceiverPhone,@ReceiverZip,@ComboInfo,@SellerFlag,@SellerRemark,@TradeRemark,@State,@StateDesc,@Type,@TypeDesc,@CreateTime,@LastUpdateTime,@EndTime,@PayTime,@ConsignTime,@InvoiceTitle,@InvoiceContent,@TransportType,@WuliuId,@DiscountFee,@PayFeePoint,@PayFeeTicket,@PayFeeTotal,@PostFee,@TotalCash,@SellerRecvRefund,@BuyerRecvRefund,@GoodsAmount,@PrintNo,@DlyBillStatus,@ShipBillStatus,@ShipStatus,@DlyCorpCode,@DlyCorp,@DlyBillNo,@MailnoPosition,@PackageCenterCode,@PackageCenterName,@RouteCode,@DlyForm,@ColorMark,@GoodsTitle,@OrderTaker,@Visible,@BuyerEmail,@GoodsMoney,@RefundStatus,@CodFee,@Memo1,@Memo2,@Source,@CodStatus,@CodId,@RegionId,@ShopId,@StateInt,@StepStatus,@AuditStatus,@MergedId,@IssueStatus,@DataJson,@MGJType,@CodeTitle,@CodeValue,@IsSmart,@BuyerTaxNo)");

                    // Names bind these parameters to the placeholders in the SQL, but each entry's
                    // position in the array is what the assignment block below uses to pick its
                    // model value.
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
                    new MySqlParameter("@ShopId",MySqlDbType.Int32),
					new MySqlParameter("@StateInt",MySqlDbType.Int32),
					new MySqlParameter("@StepStatus",MySqlDbType.Byte),
					new MySqlParameter("@AuditStatus",MySqlDbType.Byte),
					new MySqlParameter("@MergedId",MySqlDbType.Int64),
					new MySqlParameter("@IssueStatus",MySqlDbType.Byte),
                    new MySqlParameter("@DataJson",MySqlDbType.String,500),
                    new MySqlParameter("@MGJType",MySqlDbType.String,100),
                    new MySqlParameter("@CodeTitle",MySqlDbType.String,100),
					new MySqlParameter("@CodeValue",MySqlDbType.String,100),
                    new MySqlParameter("@IsSmart",MySqlDbType.Bit),
                    new MySqlParameter("@BuyerTaxNo",MySqlDbType.String,64)
                                        };
                    // i walks the array in declaration order. A misplaced assignment shifts every
                    // later value onto the wrong parameter, which yields either wrong data in
                    // another column or a type error, not a clear failure at that line.
                    int i = 0;
                    parameters[i++].Value = model.TradeNo;
                    parameters[i++].Value = model.ShopType;
                    parameters[i++].Value = model.ShopIdent;
                    parameters[i++].Value = model.BuyerIdent;
                    parameters[i++].Value = model.BuyerName;
                    // Optional text fields are coalesced to empty strings, so those columns
                    // receive '' rather than NULL. The identifying fields above and State are
                    // passed through exactly as the model holds them.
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
                    parameters[i++].Value = model.SellerFlag;
                    parameters[i++].Value = model.SellerRemark ?? "";
                    parameters[i++].Value = model.TradeRemark ?? "";
                    parameters[i++].Value = model.State;
                    parameters[i++].Value = model.StateDesc ?? "";
                    parameters[i++].Value = model.Type ?? "";
                    parameters[i++].Value = model.TypeDesc ?? "";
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
                    parameters[i++].Value = model.Memo1 ?? "";
                    parameters[i++].Value = model.Memo2 ?? "";
                    parameters[i++].Value = model.Source;
                    parameters[i++].Value = model.CodStatus;
                    parameters[i++].Value = model.CodId ?? "";
                    parameters[i++].Value = model.RegionId;
                    parameters[i++].Value = model.ShopId;
                    parameters[i++].Value = model.StateInt;
                    parameters[i++].Value = model.StepStatus;
                    parameters[i++].Value = model.AuditStatus;
                    parameters[i++].Value = model.MergedId;
                    parameters[i++].Value = model.IssueStatus;
                    parameters[i++].Value = model.DataJson ?? "";
                    parameters[i++].Value = model.MGJType ?? "";
                    parameters[i++].Value = model.CodeTitle ?? "";
                    parameters[i++].Value = model.CodeValue ?? "";
                    parameters[i++].Value = model.IsSmart;
                    parameters[i++].Value = model.BuyerTaxNo ?? "";
                    // The id query is appended to the same command text so that it runs on the
                    // same connection as the insert. LAST_INSERT_ID needs this because MySQL
                    // tracks that value per connection.
                    strSql.Append(";");
                    // FROM Trade limit 1 makes the select return a single row, and the table has
                    // at least one row once the insert has succeeded. ExecuteScalar yields the id
                    // from that row because the insert statement produces no result set of its
                    // own.
                    strSql.Append("SELECT LAST_INSERT_ID() FROM Trade limit 1;");

                    // The object returned for the main database write lock is held while the
                    // command runs and the result is converted. The using block disposes it on
                    // exit, including when an exception unwinds to the catch below.
                    using (DbAccess.GetMySqlWriteLock_MainDB())
                    {
                        object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                        // If the returned id is larger than int.MaxValue (2147483647),
                        // Convert.ToInt32 throws OverflowException, and the catch turns that into
                        // -1 even though the row was inserted.
                        return Convert.ToInt32(obj);
                    }
                }
                catch (Exception ex)
                {
                    // Logs the full exception text, stack trace included, before reporting
                    // failure.
                    Logger.Error(ex.ToString());
                    // -1 is the failure value, and callers must test for it to tell it apart from
                    // an id returned on success.
                    return -1;
                }
            }
        }
    }
}
