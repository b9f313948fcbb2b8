/*
 * Reads and writes the threepltrade table of the MySQL database reached through
 * DbAccess.BelrariaConnString, with every statement run through MySqlHelperUtil. The Exists
 * overloads and their variants each send one SELECT and turn its result into a boolean. They look
 * for any row, a row with a given TradeNo, a TradeNo and ShopId pair, a finished order with Source
 * 0, rows matching a caller-supplied WHERE fragment, or rows with a non-empty PrintNo created
 * within a number of days. Add binds all 88 columns of one model and inserts it while holding
 * _objLock and then the main-database write lock from DbAccess, so inserts through this class run
 * one at a time.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;

namespace Zenmetra.DAL
{
	/// <summary>
	/// 待物流宝订单表
	/// </summary>
	public partial class ThreePlTrade
	{
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists()
        {
            // Any failure, such as a lost connection, an error in the query or a value that cannot
            // be converted, is swallowed and reported as "no row". A caller cannot tell an empty
            // table from a database fault.
            try
            {
                // LIMIT 1 stops the search at the first row found, so the cost does not grow with
                // the table. The table is not sorted, so which row's TradeNo comes back is up to
                // the server.
                string strSql = "SELECT `TradeNo` FROM threepltrade limit 1;";
                object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql);
                // A null scalar, as with an empty result set, gives false. Otherwise the fetched
                // TradeNo must be positive. If the only row scanned had TradeNo 0, the result is
                // false even though the table has a row. A DBNull TradeNo makes Convert.ToInt64
                // throw, which the catch below turns into false.
                return obj == null ? false : Convert.ToInt64(obj) > 0;
            }
            catch
            {
                // This is the shared fallback for every exception raised in the try block above.
                // Nothing is logged here, unlike in Add.
                return false;
            }

        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public  bool Exists(long tradeNoi)
        {
            // Counts rows whose TradeNo equals the argument. The value goes in as a bound
            // parameter, so it is never pasted into the SQL text.
            StringBuilder strSql=new StringBuilder();
            strSql.Append("select count(1) from threepltrade");
            // The placeholder @TradeNo must match the name of the parameter created below, because
            // the connector binds by name.
            strSql.Append(" where tradeNo=@TradeNo ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeNo", MySqlDbType.Int64)			};
            // The value is typed as Int64, which matches the long argument, so no conversion
            // happens on the client.
            parameters[0].Value = tradeNoi;

            // The true or false decision on the count is left to MySqlHelperUtil.Exists. Unlike
            // the parameterless overload, this method has no try/catch, so database errors reach
            // the caller.
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(long TradeNo,int shopId)
        {
            // Narrows the TradeNo check to a single shop. The same trade number under another
            // ShopId does not count as a match.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from threepltrade");
            // Both conditions are joined with AND, so a row matches only when TradeNo and ShopId
            // are both equal to the arguments.
            strSql.Append(" where TradeNo=@TradeNo and ShopId=@shopId");
            MySqlParameter[] parameters = {
                    new MySqlParameter("@TradeNo", MySqlDbType.Int64),
                    new MySqlParameter("@ShopId", MySqlDbType.Int32)
            };
            // The values are set by array position: index 0 is the trade number and index 1 is the
            // shop id, in the order the array was built above.
            parameters[0].Value = TradeNo;
            parameters[1].Value = shopId;
            // There is no exception handling here either, so connection or SQL errors propagate
            // out of this method.
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }

        /// <summary>
        /// 是否存在已完成的订单(状态TRADE_FINISHED或DS_DEAL_END_NORMAL)
        /// </summary>
        public  bool ExistsFinished()
        {
            // As in the parameterless Exists, any exception gives false, so a query failure looks
            // the same as "no finished order".
            try
            {
                // A row qualifies when its State is one of the two finished codes and its Source
                // column is 0. Rows from any other Source are ignored even when they are finished.
                // LIMIT 1 ends the scan at the first match.
                string strSql = "SELECT `TradeNo` FROM threepltrade WHERE (`State` = 'TRADE_FINISHED' OR `State` = 'DS_DEAL_END_NORMAL') AND `Source` = 0 limit 1;";
                object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql);
                // The result is read through the returned TradeNo. A null result, or a TradeNo of
                // 0 or below, counts as no finished order.
                return obj == null ? false : Convert.ToInt64(obj) > 0;
            }
            catch
            {
                // Exceptions, including a DBNull TradeNo that fails conversion, land here and are
                // turned into false without logging.
                return false;
            }
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool ExistsDlyBillNo(string strWhere)
        {
            // Counts rows using a condition supplied as raw SQL text by the caller. The method
            // name points at DlyBillNo, but whatever condition the caller writes is what gets
            // checked.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from threepltrade");
            // Trim() is called on strWhere, so a null argument throws NullReferenceException. A
            // blank or whitespace-only string skips the WHERE clause, and then any row in the
            // table makes the count non-zero.
            if (strWhere.Trim() != "")
            {
                // The fragment is added as it stands. Quoting and escaping of any values in it are
                // left to the caller, and a syntax error in it surfaces when the query runs.
                strSql.Append(" where " + strWhere);
            }

            // No parameters are passed, because everything needed is already in the SQL text built
            // above.
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }

        /// <summary>
        /// 是否存在已出库的记录包括已关闭、已拦截(根据出库时间指定天数内)
        /// </summary>
        public bool ExistsPrintedTradeByDays(int day)
        {
            //获取指定天数内的记录包括已关闭、已拦截
            string Format = "yyyy-MM-dd HH:mm:ss";
            // DateTime.Now is local server time, so the window is measured against the clock of
            // the machine running this code, not the database clock.
            DateTime startDate = DateTime.Now;
            
            // Moves the window start back by day whole days. If the current time is T, day = 3
            // gives T minus 72 hours. day = 0 gives T itself, which leaves only rows stamped at or
            // after this moment, and a negative day moves the start into the future.
            startDate = startDate.AddDays(-day);
            // The format writes a 24-hour timestamp without fractional seconds, in the form the
            // server can compare against a DATETIME column. Sub-second precision of the start is
            // dropped, which rounds the bound down to the second.
            string startTime = startDate.ToString(Format);            
            // The start time is inlined as a quoted literal, which is possible because it comes
            // from a DateTime and not from caller text. Only rows with a non-empty PrintNo are
            // counted, and in SQL a NULL PrintNo also fails the <> '' test. The filter is on
            // createTime, not on an outbound time.
            string strSql = string.Format("select count(0) from threepltrade where createTime>='{0}' and PrintNo<>''", startTime);
            // No exception handling here, so connection or SQL errors reach the caller.
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql);
        }
        #endregion  BasicMethod

        #region  ExtensionMethod

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public  bool Add( ThreePlTradeInfo model)
        {
            // The class lock is taken before the try, so it is held while the command is built,
            // executed and logged on failure. It is released on every exit path, including the
            // early returns inside.
            lock (_objLock)
            {
                // Every exception inside, whether from a null model, a bad value or the database,
                // is logged and turned into a false return. A caller gets no exception from this
                // method.
                try
                {
                    StringBuilder strSql=new StringBuilder();
                    strSql.Append("insert into threepltrade(");
                    // This column list is the contract for the whole method. Its order must line
                    // up with the placeholder list and with the parameter array indices assigned
                    // below. Adding or removing a column means changing all four places together.
                    strSql.Append("TradeNo,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,ShopId,StateInt,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,ShopIdent,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,BuyerIdent,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,BuyerName,DlyBillNo,DlyForm,ColorMark,GoodsTitle,OrderTaker,Visible,RefundStatus,CodFee,CodStatus,Memo1,BuyerRemark,Memo2,Source,CodId,RegionId,IsDelete,StepStatus,AuditStatus,IssueStatus,IsNewAddr,MailnoPosition,BuyerEmail,PackageCenterCode,PackageCenterName,RouteCode,DataJson,CodeValue,CodeTitle,BuyerTaxNo,CutoffMinutes,ThreePlTiming,CollectTime,ReceiverState,EsDate,DeliveryCps,DeliveryTime,SignTime,ErpHold,TmallDelivery,EsTime,CnService,SendTime,ReceiverCity");
                    strSql.Append(") values (");
                    // Each @name here is matched by name to a MySqlParameter in the array below. A
                    // placeholder with no parameter of the same name makes the insert fail and
                    // return false.
                    strSql.Append("@TradeNo,@ReceiverDistrict,@ReceiverAddress,@ReceiverMobile,@ReceiverName,@ReceiverPhone,@ReceiverZip,@ComboInfo,@SellerFlag,@SellerRemark,@TradeRemark,@ShopId,@StateInt,@State,@StateDesc,@Type,@TypeDesc,@CreateTime,@LastUpdateTime,@EndTime,@PayTime,@ConsignTime,@ShopIdent,@InvoiceTitle,@InvoiceContent,@TransportType,@WuliuId,@DiscountFee,@PayFeePoint,@PayFeeTicket,@PayFeeTotal,@PostFee,@TotalCash,@BuyerIdent,@SellerRecvRefund,@BuyerRecvRefund,@GoodsAmount,@GoodsMoney,@PrintNo,@DlyBillStatus,@ShipBillStatus,@ShipStatus,@DlyCorpCode,@DlyCorp,@BuyerName,@DlyBillNo,@DlyForm,@ColorMark,@GoodsTitle,@OrderTaker,@Visible,@RefundStatus,@CodFee,@CodStatus,@Memo1,@BuyerRemark,@Memo2,@Source,@CodId,@RegionId,@IsDelete,@StepStatus,@AuditStatus,@IssueStatus,@IsNewAddr,@MailnoPosition,@BuyerEmail,@PackageCenterCode,@PackageCenterName,@RouteCode,@DataJson,@CodeValue,@CodeTitle,@BuyerTaxNo,@CutoffMinutes,@ThreePlTiming,@CollectTime,@ReceiverState,@EsDate,@DeliveryCps,@DeliveryTime,@SignTime,@ErpHold,@TmallDelivery,@EsTime,@CnService,@SendTime,@ReceiverCity");
                    strSql.Append(") ");

                    // The array position of each parameter is what the parameters[i].Value
                    // assignments below rely on. Index 0 is TradeNo and index 87 is ReceiverCity,
                    // 88 entries in all, in the same order as the column list.
                    MySqlParameter[] parameters ={
                            new MySqlParameter("@TradeNo", MySqlDbType.Int64,20),
                            new MySqlParameter("@ReceiverDistrict", MySqlDbType.VarChar,50),
                            new MySqlParameter("@ReceiverAddress", MySqlDbType.VarChar,255),
                            new MySqlParameter("@ReceiverMobile", MySqlDbType.VarChar,255),
                            new MySqlParameter("@ReceiverName", MySqlDbType.VarChar,50),
                            new MySqlParameter("@ReceiverPhone", MySqlDbType.VarChar,50),
                            new MySqlParameter("@ReceiverZip", MySqlDbType.VarChar,50),
                            new MySqlParameter("@ComboInfo", MySqlDbType.VarChar,255),
                            new MySqlParameter("@SellerFlag", MySqlDbType.Int32,11),
                            new MySqlParameter("@SellerRemark", MySqlDbType.VarChar,1000),
                            new MySqlParameter("@TradeRemark", MySqlDbType.VarChar,1000),
                            new MySqlParameter("@ShopId", MySqlDbType.Int32,11),
                            new MySqlParameter("@StateInt", MySqlDbType.Int32,11),
                            new MySqlParameter("@State", MySqlDbType.VarChar,50),
                            new MySqlParameter("@StateDesc", MySqlDbType.VarChar,255),
                            new MySqlParameter("@Type", MySqlDbType.VarChar,50),
                            new MySqlParameter("@TypeDesc", MySqlDbType.VarChar,100),
                            new MySqlParameter("@CreateTime", MySqlDbType.DateTime),
                            new MySqlParameter("@LastUpdateTime", MySqlDbType.DateTime),
                            new MySqlParameter("@EndTime", MySqlDbType.DateTime),
                            new MySqlParameter("@PayTime", MySqlDbType.DateTime),
                            new MySqlParameter("@ConsignTime", MySqlDbType.DateTime),
                            new MySqlParameter("@ShopIdent", MySqlDbType.VarChar,255),
                            new MySqlParameter("@InvoiceTitle", MySqlDbType.VarChar,255),
                            new MySqlParameter("@InvoiceContent", MySqlDbType.VarChar,300),
                            new MySqlParameter("@TransportType", MySqlDbType.VarChar,50),
                            new MySqlParameter("@WuliuId", MySqlDbType.VarChar,50),
                            new MySqlParameter("@DiscountFee", MySqlDbType.Float),
                            new MySqlParameter("@PayFeePoint", MySqlDbType.Float),
                            new MySqlParameter("@PayFeeTicket", MySqlDbType.Float),
                            new MySqlParameter("@PayFeeTotal", MySqlDbType.Float),
                            new MySqlParameter("@PostFee", MySqlDbType.Float),
                            new MySqlParameter("@TotalCash", MySqlDbType.Float),
                            new MySqlParameter("@BuyerIdent", MySqlDbType.VarChar,50),
                            new MySqlParameter("@SellerRecvRefund", MySqlDbType.Float),
                            new MySqlParameter("@BuyerRecvRefund", MySqlDbType.Float),
                            new MySqlParameter("@GoodsAmount", MySqlDbType.Int32,11),
                            new MySqlParameter("@GoodsMoney", MySqlDbType.Float),
                            new MySqlParameter("@PrintNo", MySqlDbType.VarChar,255),
                            new MySqlParameter("@DlyBillStatus", MySqlDbType.Int32,11),
                            new MySqlParameter("@ShipBillStatus", MySqlDbType.Int32,11),
                            new MySqlParameter("@ShipStatus", MySqlDbType.Int32,11),
                            new MySqlParameter("@DlyCorpCode", MySqlDbType.VarChar,20),
                            new MySqlParameter("@DlyCorp", MySqlDbType.VarChar,50),
                            new MySqlParameter("@BuyerName", MySqlDbType.VarChar,50),
                            new MySqlParameter("@DlyBillNo", MySqlDbType.VarChar,50),
                            new MySqlParameter("@DlyForm", MySqlDbType.VarChar,50),
                            new MySqlParameter("@ColorMark", MySqlDbType.Int32,11),
                            new MySqlParameter("@GoodsTitle", MySqlDbType.VarChar, 255),
                            new MySqlParameter("@OrderTaker", MySqlDbType.VarChar,50),
                            new MySqlParameter("@Visible", MySqlDbType.Bit),
                            new MySqlParameter("@RefundStatus", MySqlDbType.Int32,11),
                            new MySqlParameter("@CodFee", MySqlDbType.Float),
                            new MySqlParameter("@CodStatus", MySqlDbType.VarChar,50),
                            new MySqlParameter("@Memo1", MySqlDbType.VarChar,255),
                            new MySqlParameter("@BuyerRemark", MySqlDbType.VarChar,1000),
                            new MySqlParameter("@Memo2", MySqlDbType.VarChar,255),
                            new MySqlParameter("@Source", MySqlDbType.Int32,11),
                            new MySqlParameter("@CodId", MySqlDbType.VarChar,50),
                            new MySqlParameter("@RegionId", MySqlDbType.Int32,11),
                            new MySqlParameter("@IsDelete", MySqlDbType.Bit),
                            new MySqlParameter("@StepStatus", MySqlDbType.Byte),
                            new MySqlParameter("@AuditStatus", MySqlDbType.Byte),
                            new MySqlParameter("@IssueStatus", MySqlDbType.Byte),
                            new MySqlParameter("@IsNewAddr", MySqlDbType.Bit),
                            new MySqlParameter("@MailnoPosition", MySqlDbType.VarChar,50),
                            new MySqlParameter("@BuyerEmail", MySqlDbType.VarChar,100),
                            new MySqlParameter("@PackageCenterCode", MySqlDbType.VarChar,50),
                            new MySqlParameter("@PackageCenterName", MySqlDbType.VarChar,50),
                            new MySqlParameter("@RouteCode", MySqlDbType.VarChar,50),
                            new MySqlParameter("@DataJson", MySqlDbType.VarChar,500),
                            new MySqlParameter("@CodeValue", MySqlDbType.VarChar,100),
                            new MySqlParameter("@CodeTitle", MySqlDbType.VarChar,100),
                            new MySqlParameter("@BuyerTaxNo", MySqlDbType.VarChar,64),
                            new MySqlParameter("@CutoffMinutes", MySqlDbType.Int64,20),
                            new MySqlParameter("@ThreePlTiming", MySqlDbType.Bit),
                            new MySqlParameter("@CollectTime", MySqlDbType.DateTime),
                            new MySqlParameter("@ReceiverState", MySqlDbType.VarChar,50),
                            new MySqlParameter("@EsDate", MySqlDbType.DateTime),
                            new MySqlParameter("@DeliveryCps", MySqlDbType.VarChar,100),
                            new MySqlParameter("@DeliveryTime", MySqlDbType.DateTime),
                            new MySqlParameter("@SignTime", MySqlDbType.DateTime),
                            new MySqlParameter("@ErpHold", MySqlDbType.VarChar,50),
                            new MySqlParameter("@TmallDelivery", MySqlDbType.Bit),
                            new MySqlParameter("@EsTime", MySqlDbType.Int32,11),
                            new MySqlParameter("@CnService", MySqlDbType.VarChar,100),
                            new MySqlParameter("@SendTime", MySqlDbType.DateTime),
                            new MySqlParameter("@ReceiverCity", MySqlDbType.VarChar,50)};


                    // Values are assigned by index rather than by name. Inserting a new parameter
                    // in the middle of the array shifts every later index and silently writes
                    // values into the wrong columns.
                    parameters[0].Value = model.TradeNo;
                    parameters[1].Value = model.ReceiverDistrict;
                    parameters[2].Value = model.ReceiverAddress;
                    parameters[3].Value = model.ReceiverMobile;
                    parameters[4].Value = model.ReceiverName;
                    // Most string fields are coalesced from null to an empty string, so the row
                    // stores '' instead of NULL. ReceiverDistrict, ReceiverAddress, ReceiverMobile
                    // and ReceiverName above are passed through as they are, with no such
                    // replacement.
                    parameters[5].Value = model.ReceiverPhone == null ? "" : model.ReceiverPhone;
                    parameters[6].Value = model.ReceiverZip == null ? "" : model.ReceiverZip;
                    parameters[7].Value = model.ComboInfo == null ? "" : model.ComboInfo;
                    parameters[8].Value = model.SellerFlag;
                    parameters[9].Value = model.SellerRemark == null ? "" : model.SellerRemark;
                    parameters[10].Value = model.TradeRemark == null ? "" : model.TradeRemark;
                    parameters[11].Value = model.ShopId;
                    parameters[12].Value = model.StateInt;
                    parameters[13].Value = model.State == null ? "" : model.State;
                    parameters[14].Value = model.StateDesc == null ? "" : model.StateDesc;
                    parameters[15].Value = model.Type == null ? "" : model.Type;
                    parameters[16].Value = model.TypeDesc == null ? "" : model.TypeDesc;
                    // The DateTime fields are passed exactly as they are on the model, with no
                    // defaulting, so whatever value the model holds is what gets stored.
                    parameters[17].Value = model.CreateTime;
                    parameters[18].Value = model.LastUpdateTime;
                    parameters[19].Value = model.EndTime;
                    parameters[20].Value = model.PayTime;
                    parameters[21].Value = model.ConsignTime;
                    parameters[22].Value = model.ShopIdent == null ? "" : model.ShopIdent;
                    parameters[23].Value = model.InvoiceTitle == null ? "" : model.InvoiceTitle;
                    parameters[24].Value = model.InvoiceContent == null ? "" : model.InvoiceContent;
                    parameters[25].Value = model.TransportType == null ? "" : model.TransportType;
                    parameters[26].Value = model.WuliuId == null ? "" : model.WuliuId;
                    // The fee fields are bound as MySqlDbType.Float, whatever numeric type they
                    // have on the model.
                    parameters[27].Value = model.DiscountFee;
                    parameters[28].Value = model.PayFeePoint;
                    parameters[29].Value = model.PayFeeTicket;
                    parameters[30].Value = model.PayFeeTotal;
                    parameters[31].Value = model.PostFee;
                    parameters[32].Value = model.TotalCash;
                    parameters[33].Value = model.BuyerIdent == null ? "" : model.BuyerIdent;
                    parameters[34].Value = model.SellerRecvRefund;
                    parameters[35].Value = model.BuyerRecvRefund;
                    parameters[36].Value = model.GoodsAmount;
                    parameters[37].Value = model.GoodsMoney;
                    parameters[38].Value = model.PrintNo == null ? "" : model.PrintNo;
                    parameters[39].Value = model.DlyBillStatus;
                    parameters[40].Value = model.ShipBillStatus;
                    parameters[41].Value = model.ShipStatus;
                    parameters[42].Value = model.DlyCorpCode == null ? "" : model.DlyCorpCode;
                    parameters[43].Value = model.DlyCorp == null ? "" : model.DlyCorp;
                    parameters[44].Value = model.BuyerName == null ? "" : model.BuyerName;
                    parameters[45].Value = model.DlyBillNo == null ? "" : model.DlyBillNo;
                    parameters[46].Value = model.DlyForm == null ? "" : model.DlyForm;
                    parameters[47].Value = model.ColorMark;
                    parameters[48].Value = model.GoodsTitle == null ? "" : model.GoodsTitle;
                    parameters[49].Value = model.OrderTaker == null ? "" : model.OrderTaker;
                    // Visible, like IsDelete, IsNewAddr, ThreePlTiming and TmallDelivery, is bound
                    // as Bit. StepStatus, AuditStatus and IssueStatus are bound as Byte.
                    parameters[50].Value = model.Visible;
                    parameters[51].Value = model.RefundStatus;
                    parameters[52].Value = model.CodFee;
                    parameters[53].Value = model.CodStatus == null ? "" : model.CodStatus;
                    parameters[54].Value = model.Memo1 == null ? "" : model.Memo1;
                    parameters[55].Value = model.BuyerRemark == null ? "" : model.BuyerRemark;
                    parameters[56].Value = model.Memo2 == null ? "" : model.Memo2;
                    parameters[57].Value = model.Source;
                    parameters[58].Value = model.CodId == null ? "" : model.CodId;
                    parameters[59].Value = model.RegionId;
                    parameters[60].Value = model.IsDelete;
                    parameters[61].Value = model.StepStatus;
                    parameters[62].Value = model.AuditStatus;
                    parameters[63].Value = model.IssueStatus;
                    parameters[64].Value = model.IsNewAddr;
                    parameters[65].Value = model.MailnoPosition == null ? "" : model.MailnoPosition;
                    parameters[66].Value = model.BuyerEmail == null ? "" : model.BuyerEmail;
                    parameters[67].Value = model.PackageCenterCode == null ? "" : model.PackageCenterCode;
                    parameters[68].Value = model.PackageCenterName == null ? "" : model.PackageCenterName;
                    parameters[69].Value = model.RouteCode == null ? "" : model.RouteCode;
                    parameters[70].Value = model.DataJson == null ? "" : model.DataJson;
                    parameters[71].Value = model.CodeValue == null ? "" : model.CodeValue;
                    parameters[72].Value = model.CodeTitle == null ? "" : model.CodeTitle;
                    parameters[73].Value = model.BuyerTaxNo == null ? "" : model.BuyerTaxNo;
                    parameters[74].Value = model.CutoffMinutes;
                    parameters[75].Value = model.ThreePlTiming;
                    parameters[76].Value = model.CollectTime;
                    // From ReceiverState onward, the string fields ReceiverState, DeliveryCps,
                    // ErpHold, CnService and ReceiverCity get no null-to-empty replacement. Those
                    // columns receive whatever the model holds.
                    parameters[77].Value = model.ReceiverState;
                    parameters[78].Value = model.EsDate;
                    parameters[79].Value = model.DeliveryCps;
                    parameters[80].Value = model.DeliveryTime;
                    parameters[81].Value = model.SignTime;
                    parameters[82].Value = model.ErpHold;
                    parameters[83].Value = model.TmallDelivery;
                    parameters[84].Value = model.EsTime;
                    parameters[85].Value = model.CnService;
                    parameters[86].Value = model.SendTime;
                    parameters[87].Value = model.ReceiverCity;
                    // The write lock from DbAccess is held only around the execution of the
                    // insert, inside the _objLock section. The using block releases it even when
                    // ExecuteNonQuery throws, before the catch below runs.
                    using (DbAccess.GetMySqlWriteLock_MainDB())
                    {
                        object obj = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                        // The affected-row count comes back as an object and is converted here.
                        // For a single-row INSERT it is expected to be 1 on success.
                        int rows = Convert.ToInt32(obj);

                        // A count of 0 gives false without logging. A duplicate key or another
                        // constraint violation would instead come out of ExecuteNonQuery as an
                        // exception.
                        return rows > 0;
                    }
                }
                catch (Exception e)
                {
                    // Only the exception text is logged; the model values are not included. The
                    // false return that follows matches the zero-rows case, so callers cannot tell
                    // a failed insert from one that affected no rows.
                    Logger.Error(e.ToString());
                    return false;
                }
            }
        }
        #endregion  ExtensionMethod

    }
}
