/*
 * Reads and writes rows of the tradehistory MySQL table and converts them to and from
 * TradeHistoryInfo objects. Inserts and updates bind every column through positional arrays of
 * named MySqlParameter objects, and each comes in two forms: one on its own connection from
 * DbAccess.BelrariaConnString, and one on a caller's MySqlTransaction. Single-row reads map
 * through DataRowToModel, while list reads fill models straight from a MySqlDataReader. Filtered
 * queries splice a shop condition and caller SQL text into the WHERE clause. Some methods log
 * failures and return -1, zero, empty or null results; others rethrow or let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using Zenmetra.Utility;
using Zenmetra.Models;
using MySql.Data.MySqlClient;
using System.Text;
using System.Data;
namespace Zenmetra.DAL
{
	/// <summary>
	/// Holds no instance state apart from the shared static logger, so any instance can serve any
	/// caller and the methods can be called in any order. SQL text and parameter arrays are rebuilt
	/// on every call.
	/// </summary>
	public class TradeHistory
	{
        /// <summary>
        /// 根据店铺Id获取交易订单列表
        /// </summary>
        /// <param name="shopId">店铺Id</param>
        /// <returns>交易订单集合</returns>
        public List<TradeHistoryInfo> GetListByShopIdentAndType(int shopId)
        {
            // Delegates with a null filter, so the only restriction is the shop. A positive shopId
            // selects that shop's trades, and zero or a negative value returns every row in the
            // table.
            return this.GetListByShopIdentAndType(shopId, null);
        }
		/// <summary>
		/// Counts the rows whose HisTradeId matches and lets MySqlHelperUtil.Exists judge that
		/// count. Unlike GetModel, it reads only a count, not the row's columns, and it takes no
		/// write lock.
		/// </summary>
		public bool Exists(int HisTradeId)
		{
			StringBuilder strSql=new StringBuilder();
			// count(1) returns one row holding the number of matching rows, which the helper then
			// interprets.
			strSql.Append("select count(1) from tradehistory");
			strSql.Append(" where HisTradeId=@HisTradeId ");
			// The parameter is bound by name, so @HisTradeId here must match the placeholder in
			// the WHERE clause exactly.
			MySql.Data.MySqlClient.MySqlParameter[] parameters = {
					new MySql.Data.MySqlClient.MySqlParameter("@HisTradeId", MySql.Data.MySqlClient.MySqlDbType.Int64,4)			};
			parameters[0].Value = HisTradeId;

			// Runs on its own connection from DbAccess.BelrariaConnString, outside any caller
			// transaction.
			return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString,CommandType.Text, strSql.ToString(),parameters);
		}
        /// <summary>
        /// Looks a trade up by the pair of shop and trade number rather than by HisTradeId. The
        /// same TradeNo under two different shops counts as two different trades.
        /// </summary>
        public bool Exists(int ShopID, string TradeNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from tradehistory");
            // Both conditions are ANDed, so a trade number that exists only under another shop
            // gives false.
            strSql.Append(" where shopID=@ShopID AND TradeNo=@TradeNo");
            MySql.Data.MySqlClient.MySqlParameter[] parameters = {
					new MySql.Data.MySqlClient.MySqlParameter("@ShopId", MySql.Data.MySqlClient.MySqlDbType.Int32),
                    new MySql.Data.MySqlClient.MySqlParameter("@TradeNo",MySql.Data.MySqlClient.MySqlDbType.String,100)			};
            parameters[0].Value = ShopID;
            parameters[1].Value = TradeNo;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString,CommandType.Text, strSql.ToString(), parameters);
        }
		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Add(TradeHistoryInfo model)
		{
			// Inserts one trade, HisTradeId included, on a connection of its own and returns the
			// value of LAST_INSERT_ID() as an int. Any failure, whether a database error or a
			// conversion error, is logged by message only and reported as -1 rather than thrown,
			// so callers must test for -1.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("insert into tradehistory(");
			// The column list and the VALUES list below name the same 62 columns in the same
			// order; the insert pairs columns with values by position, not by name.
			strSql.Append("HisTradeId,MemberID,TradeNo,ShopId,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,BuyerEmail,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,StateInt,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,DlyForm,ColorMark,GoodsTitle,OrderTaker,Visible,RefundStatus,CodFee,Memo1,Memo2)");
			strSql.Append(" values (");
            // Each @name here is resolved against the parameter array by name. Renaming a
            // placeholder without renaming its MySqlParameter leaves it unbound.
            strSql.Append("@HisTradeId,@MemberID,@TradeNo,@ShopId,@ShopType,@ShopIdent,@BuyerIdent,@BuyerName,@BuyerRemark,@BuyerEmail,@ReceiverState,@ReceiverCity,@ReceiverDistrict,@ReceiverAddress,@ReceiverMobile,@ReceiverName,@ReceiverPhone,@ReceiverZip,@ComboInfo,@SellerFlag,@SellerRemark,@TradeRemark,@StateInt,@State,@StateDesc,@Type,@TypeDesc,@CreateTime,@LastUpdateTime,@EndTime,@PayTime,@ConsignTime,@InvoiceTitle,@InvoiceContent,@TransportType,@WuliuId,@DiscountFee,@PayFeePoint,@PayFeeTicket,@PayFeeTotal,@PostFee,@TotalCash,@SellerRecvRefund,@BuyerRecvRefund,@GoodsAmount,@GoodsMoney,@PrintNo,@DlyBillStatus,@ShipBillStatus,@ShipStatus,@DlyCorpCode,@DlyCorp,@DlyBillNo,@DlyForm,@ColorMark,@GoodsTitle,@OrderTaker,@Visible,@RefundStatus,@CodFee,@Memo1,@Memo2)");
			// Declares one parameter per column with its MySQL type and size. The array order must
			// track the assignment block below exactly, because values are filled by a running
			// index, not by name. A new column goes in the same position in the column list, the
			// VALUES list, this array and the assignment block.
			MySql.Data.MySqlClient.MySqlParameter[] parameters = {
					new MySql.Data.MySqlClient.MySqlParameter("@HisTradeId", MySql.Data.MySqlClient.MySqlDbType.Int32),
                    new MySql.Data.MySqlClient.MySqlParameter("@MemberID", MySql.Data.MySqlClient.MySqlDbType.Int32),
					new MySql.Data.MySqlClient.MySqlParameter("@TradeNo", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopId", MySql.Data.MySqlClient.MySqlDbType.Int32),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopType", MySql.Data.MySqlClient.MySqlDbType.String,30),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopIdent", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerIdent", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerName", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerEmail", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverState", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverCity", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverDistrict", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverAddress", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverMobile", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverName", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverPhone", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverZip", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ComboInfo", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerFlag", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@TradeRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@StateInt", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@State", MySql.Data.MySqlClient.MySqlDbType.String,50),
                    new MySql.Data.MySqlClient.MySqlParameter("@StateDesc", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@Type", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@TypeDesc", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@CreateTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@LastUpdateTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@EndTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@PayTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@ConsignTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@InvoiceTitle", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@InvoiceContent", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@TransportType", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@WuliuId", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DiscountFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeePoint", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeeTicket", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeeTotal", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PostFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@TotalCash", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerRecvRefund", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerRecvRefund", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsAmount", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsMoney", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PrintNo", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyBillStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShipBillStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShipStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyCorpCode", MySql.Data.MySqlClient.MySqlDbType.String,20),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyCorp", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyBillNo", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyForm", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ColorMark", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsTitle", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@OrderTaker", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@Visible", MySql.Data.MySqlClient.MySqlDbType.Bit),
					new MySql.Data.MySqlClient.MySqlParameter("@RefundStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@CodFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@Memo1", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@Memo2", MySql.Data.MySqlClient.MySqlDbType.String,255)};
			

            // Only value binding and execution are guarded. The SQL text and parameter array above
            // are built before the try.
            try
            {
			// i walks the array from 0 to 61. For example, the third assignment writes
			// model.TradeNo into parameters[2], which is @TradeNo only because @TradeNo is third
			// in the array.
			int i = 0;
            // HisTradeId is supplied by the caller here, whereas the transactional overload leaves
            // this column out of the insert entirely.
            parameters[i++].Value = model.HisTradeId;
            parameters[i++].Value = model.MemberID;
            parameters[i++].Value = model.TradeNo;
			parameters[i++].Value = model.ShopId;
			parameters[i++].Value = model.ShopType;
			parameters[i++].Value = model.ShopIdent;
			parameters[i++].Value = model.BuyerIdent;
			parameters[i++].Value = model.BuyerName;
			parameters[i++].Value = model.BuyerRemark;
			parameters[i++].Value = model.BuyerEmail;
			parameters[i++].Value = model.ReceiverState;
			parameters[i++].Value = model.ReceiverCity;
			parameters[i++].Value = model.ReceiverDistrict;
			parameters[i++].Value = model.ReceiverAddress;
			parameters[i++].Value = model.ReceiverMobile;
			parameters[i++].Value = model.ReceiverName;
			parameters[i++].Value = model.ReceiverPhone;
			parameters[i++].Value = model.ReceiverZip;
			parameters[i++].Value = model.ComboInfo;
			parameters[i++].Value = model.SellerFlag;
			parameters[i++].Value = model.SellerRemark;
			parameters[i++].Value = model.TradeRemark;
			parameters[i++].Value = model.StateInt;
			parameters[i++].Value = model.State;
			parameters[i++].Value = model.StateDesc;
			parameters[i++].Value = model.Type;
			parameters[i++].Value = model.TypeDesc;
			// The five date columns take the model values as they are; nothing here converts time
			// zones.
			parameters[i++].Value = model.CreateTime;
			parameters[i++].Value = model.LastUpdateTime;
			parameters[i++].Value = model.EndTime;
			parameters[i++].Value = model.PayTime;
			parameters[i++].Value = model.ConsignTime;
			parameters[i++].Value = model.InvoiceTitle;
			parameters[i++].Value = model.InvoiceContent;
			parameters[i++].Value = model.TransportType;
			parameters[i++].Value = model.WuliuId;
			parameters[i++].Value = model.DiscountFee;
			parameters[i++].Value = model.PayFeePoint;
			parameters[i++].Value = model.PayFeeTicket;
			parameters[i++].Value = model.PayFeeTotal;
			parameters[i++].Value = model.PostFee;
			parameters[i++].Value = model.TotalCash;
			parameters[i++].Value = model.SellerRecvRefund;
			parameters[i++].Value = model.BuyerRecvRefund;
			parameters[i++].Value = model.GoodsAmount;
			parameters[i++].Value = model.GoodsMoney;
			parameters[i++].Value = model.PrintNo;
			parameters[i++].Value = model.DlyBillStatus;
			parameters[i++].Value = model.ShipBillStatus;
			parameters[i++].Value = model.ShipStatus;
			parameters[i++].Value = model.DlyCorpCode;
			parameters[i++].Value = model.DlyCorp;
			parameters[i++].Value = model.DlyBillNo;
			parameters[i++].Value = model.DlyForm;
			parameters[i++].Value = model.ColorMark;
			parameters[i++].Value = model.GoodsTitle;
			parameters[i++].Value = model.OrderTaker;
			// Visible is bound to a Bit parameter. When the row is read back, DataRowToModel
			// treats either 1 or true as set.
			parameters[i++].Value = model.Visible;
			parameters[i++].Value = model.RefundStatus;
			parameters[i++].Value = model.CodFee;
			parameters[i++].Value = model.Memo1;
			// After this line i equals 62, the array length. An extra assignment without a
			// matching parameter would throw IndexOutOfRangeException, which the catch below turns
			// into -1.
			parameters[i++].Value = model.Memo2;

            // Appends a second statement to the same command text. The insert and the id query
            // therefore run on the same connection, which LAST_INSERT_ID() needs because MySQL
            // tracks it per connection.
            strSql.Append(";");
            // LAST_INSERT_ID() does not depend on the FROM table. FROM with limit 1 only yields
            // one row, and the table holds at least the row just inserted once the insert
            // succeeds.
            strSql.Append("SELECT LAST_INSERT_ID() FROM `tradehistory` limit 1;");

            // Holds the main-database write lock for the insert and the id read. The lock object
            // is released when the using block exits, including when an exception is thrown.
            using (var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                // The insert statement produces no rows, so the only row in the combined batch
                // comes from the trailing SELECT.
                Object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                // Convert.ToInt32 returns 0 for a null object and throws OverflowException for a
                // value above 2147483647. The exception case ends in the catch below and yields
                // -1.
                return Convert.ToInt32(obj);
            }
            }
            catch (Exception ex)
            {
                // Logs only ex.Message, with no stack trace and no trade number, before turning
                // the failure into -1.
                Logger.Error(ex.Message);
                // -1 cannot collide with a real LAST_INSERT_ID() value, because MySQL returns that
                // value as an unsigned number.
                return -1;
            }
		}
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(TradeHistoryInfo model,MySqlTransaction trans)
        {
            // Inserts one trade inside the caller's transaction and returns LAST_INSERT_ID() for
            // that connection. HisTradeId is left out of the column list, so its value comes from
            // how the schema defines that column. Failures are logged with a TradeHistory(Add)
            // prefix and rethrown; commit and rollback are left to whoever owns trans.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into tradehistory(");
            // Names 61 columns: the same list as the other overload minus HisTradeId. The
            // parameter array and assignments here therefore start at MemberID.
            strSql.Append("MemberID,TradeNo,ShopId,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,BuyerEmail,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,StateInt,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,DlyForm,ColorMark,GoodsTitle,OrderTaker,Visible,RefundStatus,CodFee,Memo1,Memo2)");
            strSql.Append(" values (");
            strSql.Append("@MemberID,@TradeNo,@ShopId,@ShopType,@ShopIdent,@BuyerIdent,@BuyerName,@BuyerRemark,@BuyerEmail,@ReceiverState,@ReceiverCity,@ReceiverDistrict,@ReceiverAddress,@ReceiverMobile,@ReceiverName,@ReceiverPhone,@ReceiverZip,@ComboInfo,@SellerFlag,@SellerRemark,@TradeRemark,@StateInt,@State,@StateDesc,@Type,@TypeDesc,@CreateTime,@LastUpdateTime,@EndTime,@PayTime,@ConsignTime,@InvoiceTitle,@InvoiceContent,@TransportType,@WuliuId,@DiscountFee,@PayFeePoint,@PayFeeTicket,@PayFeeTotal,@PostFee,@TotalCash,@SellerRecvRefund,@BuyerRecvRefund,@GoodsAmount,@GoodsMoney,@PrintNo,@DlyBillStatus,@ShipBillStatus,@ShipStatus,@DlyCorpCode,@DlyCorp,@DlyBillNo,@DlyForm,@ColorMark,@GoodsTitle,@OrderTaker,@Visible,@RefundStatus,@CodFee,@Memo1,@Memo2)");
            // Matches the first overload's array with @HisTradeId removed. The order again has to
            // track the assignment block below.
            MySql.Data.MySqlClient.MySqlParameter[] parameters = {
                    new MySql.Data.MySqlClient.MySqlParameter("@MemberID", MySql.Data.MySqlClient.MySqlDbType.Int32),
					new MySql.Data.MySqlClient.MySqlParameter("@TradeNo", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopId", MySql.Data.MySqlClient.MySqlDbType.Int32),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopType", MySql.Data.MySqlClient.MySqlDbType.String,30),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopIdent", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerIdent", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerName", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerEmail", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverState", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverCity", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverDistrict", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverAddress", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverMobile", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverName", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverPhone", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverZip", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ComboInfo", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerFlag", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@TradeRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@StateInt", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@State", MySql.Data.MySqlClient.MySqlDbType.String,50),
                    new MySql.Data.MySqlClient.MySqlParameter("@StateDesc", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@Type", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@TypeDesc", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@CreateTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@LastUpdateTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@EndTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@PayTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@ConsignTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@InvoiceTitle", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@InvoiceContent", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@TransportType", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@WuliuId", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DiscountFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeePoint", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeeTicket", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeeTotal", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PostFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@TotalCash", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerRecvRefund", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerRecvRefund", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsAmount", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsMoney", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PrintNo", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyBillStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShipBillStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShipStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyCorpCode", MySql.Data.MySqlClient.MySqlDbType.String,20),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyCorp", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyBillNo", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyForm", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ColorMark", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsTitle", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@OrderTaker", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@Visible", MySql.Data.MySqlClient.MySqlDbType.Bit),
					new MySql.Data.MySqlClient.MySqlParameter("@RefundStatus", MySql.Data.MySqlClient.MySqlDbType.Int64),
					new MySql.Data.MySqlClient.MySqlParameter("@CodFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@Memo1", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@Memo2", MySql.Data.MySqlClient.MySqlDbType.String,255)};


            try
            {
                // Index 0 is MemberID here, not HisTradeId. Copying assignment lines between the
                // two overloads without this in mind shifts every value by one position.
                int i = 0;
                parameters[i++].Value = model.MemberID;
                parameters[i++].Value = model.TradeNo;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.ShopType;
                parameters[i++].Value = model.ShopIdent;
                parameters[i++].Value = model.BuyerIdent;
                parameters[i++].Value = model.BuyerName;
                parameters[i++].Value = model.BuyerRemark;
                parameters[i++].Value = model.BuyerEmail;
                parameters[i++].Value = model.ReceiverState;
                parameters[i++].Value = model.ReceiverCity;
                parameters[i++].Value = model.ReceiverDistrict;
                parameters[i++].Value = model.ReceiverAddress;
                parameters[i++].Value = model.ReceiverMobile;
                parameters[i++].Value = model.ReceiverName;
                parameters[i++].Value = model.ReceiverPhone;
                parameters[i++].Value = model.ReceiverZip;
                parameters[i++].Value = model.ComboInfo;
                parameters[i++].Value = model.SellerFlag;
                parameters[i++].Value = model.SellerRemark;
                parameters[i++].Value = model.TradeRemark;
                parameters[i++].Value = model.StateInt;
                parameters[i++].Value = model.State;
                parameters[i++].Value = model.StateDesc;
                parameters[i++].Value = model.Type;
                parameters[i++].Value = model.TypeDesc;
                parameters[i++].Value = model.CreateTime;
                parameters[i++].Value = model.LastUpdateTime;
                parameters[i++].Value = model.EndTime;
                parameters[i++].Value = model.PayTime;
                parameters[i++].Value = model.ConsignTime;
                parameters[i++].Value = model.InvoiceTitle;
                parameters[i++].Value = model.InvoiceContent;
                parameters[i++].Value = model.TransportType;
                parameters[i++].Value = model.WuliuId;
                parameters[i++].Value = model.DiscountFee;
                parameters[i++].Value = model.PayFeePoint;
                parameters[i++].Value = model.PayFeeTicket;
                parameters[i++].Value = model.PayFeeTotal;
                parameters[i++].Value = model.PostFee;
                parameters[i++].Value = model.TotalCash;
                parameters[i++].Value = model.SellerRecvRefund;
                parameters[i++].Value = model.BuyerRecvRefund;
                parameters[i++].Value = model.GoodsAmount;
                parameters[i++].Value = model.GoodsMoney;
                parameters[i++].Value = model.PrintNo;
                parameters[i++].Value = model.DlyBillStatus;
                parameters[i++].Value = model.ShipBillStatus;
                parameters[i++].Value = model.ShipStatus;
                parameters[i++].Value = model.DlyCorpCode;
                parameters[i++].Value = model.DlyCorp;
                parameters[i++].Value = model.DlyBillNo;
                parameters[i++].Value = model.DlyForm;
                parameters[i++].Value = model.ColorMark;
                parameters[i++].Value = model.GoodsTitle;
                parameters[i++].Value = model.OrderTaker;
                parameters[i++].Value = model.Visible;
                parameters[i++].Value = model.RefundStatus;
                parameters[i++].Value = model.CodFee;
                parameters[i++].Value = model.Memo1;
                // Leaves i at 61, the length of this array.
                parameters[i++].Value = model.Memo2;

                strSql.Append(";");
                // Uses the same trailing id query as the other overload. Because it travels in the
                // same command on the transaction's connection, it sees the insert even before the
                // transaction commits.
                strSql.Append("SELECT LAST_INSERT_ID() FROM `tradehistory` limit 1;");

                // Takes the main-database write lock even though the statement runs on the
                // caller's transaction. The lock is held only for this insert, not for the whole
                // transaction.
                using (var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // Runs on the transaction object, so the connection is the one that trans
                    // belongs to.
                    Object obj = MySqlHelperUtil.ExecuteScalar(trans, CommandType.Text, strSql.ToString(), parameters);
                    return Convert.ToInt32(obj);
                }
            }
            catch (Exception ex)
            {
                // Prefixes the message with the class and method name, then rethrows, leaving the
                // transaction outcome to the caller.
                Logger.Error("TradeHistory(Add):"+ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(TradeHistoryInfo model)
        {
            // Overwrites every column of the row identified by model.HisTradeId except HisTradeId
            // and MemberID, on its own connection under the write lock. This is a full replace,
            // not a merge: fields left at their defaults in the model are written as those
            // defaults. A HisTradeId that matches no row changes nothing and raises no error;
            // other failures are logged and rethrown.
            StringBuilder strSql = new StringBuilder();
            // Each column is appended as its own string. Every SET item except the last ends in a
            // comma.
            strSql.Append("update tradehistory set ");
            // The SET list has 60 assignments and MemberID is not among them, so neither Update
            // overload changes a trade's MemberID once it is inserted.
            strSql.Append("TradeNo=@TradeNo,");
            strSql.Append("ShopId=@ShopId,");
            strSql.Append("ShopType=@ShopType,");
            strSql.Append("ShopIdent=@ShopIdent,");
            strSql.Append("BuyerIdent=@BuyerIdent,");
            strSql.Append("BuyerName=@BuyerName,");
            strSql.Append("BuyerRemark=@BuyerRemark,");
            strSql.Append("BuyerEmail=@BuyerEmail,");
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
            strSql.Append("StateInt=@StateInt,");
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
            strSql.Append("GoodsMoney=@GoodsMoney,");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillStatus=@DlyBillStatus,");
            strSql.Append("ShipBillStatus=@ShipBillStatus,");
            strSql.Append("ShipStatus=@ShipStatus,");
            strSql.Append("DlyCorpCode=@DlyCorpCode,");
            strSql.Append("DlyCorp=@DlyCorp,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("DlyForm=@DlyForm,");
            strSql.Append("ColorMark=@ColorMark,");
            strSql.Append("GoodsTitle=@GoodsTitle,");
            strSql.Append("OrderTaker=@OrderTaker,");
            strSql.Append("Visible=@Visible,");
            strSql.Append("RefundStatus=@RefundStatus,");
            strSql.Append("CodFee=@CodFee,");
            strSql.Append("Memo1=@Memo1,");
            // The last SET item has no trailing comma. A new column appended after Memo2 needs a
            // comma added here first, or MySQL rejects the statement.
            strSql.Append("Memo2=@Memo2");
            // The key parameter is bound last, matching its position at the end of the parameter
            // array and of the assignment block.
            strSql.Append(" where HisTradeId=@HisTradeId ");
            // Follows the order of the SET list, with @HisTradeId appended as the 61st entry.
            MySql.Data.MySqlClient.MySqlParameter[] parameters = {
					new MySql.Data.MySqlClient.MySqlParameter("@TradeNo", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopId", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopType", MySql.Data.MySqlClient.MySqlDbType.String,30),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopIdent", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerIdent", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerName", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerEmail", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverState", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverCity", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverDistrict", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverAddress", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverMobile", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverName", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverPhone", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverZip", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ComboInfo", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerFlag", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@TradeRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@StateInt", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@State", MySql.Data.MySqlClient.MySqlDbType.String,50),
                    new MySql.Data.MySqlClient.MySqlParameter("@StateDesc", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@Type", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@TypeDesc", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@CreateTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@LastUpdateTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@EndTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@PayTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@ConsignTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@InvoiceTitle", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@InvoiceContent", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@TransportType", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@WuliuId", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DiscountFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeePoint", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeeTicket", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeeTotal", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PostFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@TotalCash", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerRecvRefund", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerRecvRefund", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsAmount", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsMoney", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PrintNo", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyBillStatus", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShipBillStatus", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShipStatus", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyCorpCode", MySql.Data.MySqlClient.MySqlDbType.String,20),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyCorp", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyBillNo", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyForm", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ColorMark", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsTitle", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@OrderTaker", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@Visible", MySql.Data.MySqlClient.MySqlDbType.Bit),
					new MySql.Data.MySqlClient.MySqlParameter("@RefundStatus", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@CodFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@Memo1", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@Memo2", MySql.Data.MySqlClient.MySqlDbType.String,255),
                    new MySql.Data.MySqlClient.MySqlParameter("@HisTradeId", MySql.Data.MySqlClient.MySqlDbType.Int32,11)
                    };

            try
            {
                // Index 0 is TradeNo and index 60 is HisTradeId. The order mirrors this method's
                // array, not the insert's.
                int i = 0;
                parameters[i++].Value = model.TradeNo;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.ShopType;
                parameters[i++].Value = model.ShopIdent;
                parameters[i++].Value = model.BuyerIdent;
                parameters[i++].Value = model.BuyerName;
                parameters[i++].Value = model.BuyerRemark;
                parameters[i++].Value = model.BuyerEmail;
                parameters[i++].Value = model.ReceiverState;
                parameters[i++].Value = model.ReceiverCity;
                parameters[i++].Value = model.ReceiverDistrict;
                parameters[i++].Value = model.ReceiverAddress;
                parameters[i++].Value = model.ReceiverMobile;
                parameters[i++].Value = model.ReceiverName;
                parameters[i++].Value = model.ReceiverPhone;
                parameters[i++].Value = model.ReceiverZip;
                parameters[i++].Value = model.ComboInfo;
                parameters[i++].Value = model.SellerFlag;
                parameters[i++].Value = model.SellerRemark;
                parameters[i++].Value = model.TradeRemark;
                parameters[i++].Value = model.StateInt;
                parameters[i++].Value = model.State;
                parameters[i++].Value = model.StateDesc;
                parameters[i++].Value = model.Type;
                parameters[i++].Value = model.TypeDesc;
                parameters[i++].Value = model.CreateTime;
                parameters[i++].Value = model.LastUpdateTime;
                parameters[i++].Value = model.EndTime;
                parameters[i++].Value = model.PayTime;
                parameters[i++].Value = model.ConsignTime;
                parameters[i++].Value = model.InvoiceTitle;
                parameters[i++].Value = model.InvoiceContent;
                parameters[i++].Value = model.TransportType;
                parameters[i++].Value = model.WuliuId;
                parameters[i++].Value = model.DiscountFee;
                parameters[i++].Value = model.PayFeePoint;
                parameters[i++].Value = model.PayFeeTicket;
                parameters[i++].Value = model.PayFeeTotal;
                parameters[i++].Value = model.PostFee;
                parameters[i++].Value = model.TotalCash;
                parameters[i++].Value = model.SellerRecvRefund;
                parameters[i++].Value = model.BuyerRecvRefund;
                parameters[i++].Value = model.GoodsAmount;
                parameters[i++].Value = model.GoodsMoney;
                parameters[i++].Value = model.PrintNo;
                parameters[i++].Value = model.DlyBillStatus;
                parameters[i++].Value = model.ShipBillStatus;
                parameters[i++].Value = model.ShipStatus;
                parameters[i++].Value = model.DlyCorpCode;
                parameters[i++].Value = model.DlyCorp;
                parameters[i++].Value = model.DlyBillNo;
                parameters[i++].Value = model.DlyForm;
                parameters[i++].Value = model.ColorMark;
                parameters[i++].Value = model.GoodsTitle;
                parameters[i++].Value = model.OrderTaker;
                parameters[i++].Value = model.Visible;
                parameters[i++].Value = model.RefundStatus;
                parameters[i++].Value = model.CodFee;
                parameters[i++].Value = model.Memo1;
                parameters[i++].Value = model.Memo2;
                // HisTradeId goes into the last slot, @HisTradeId, which selects the row in the
                // WHERE clause.
                parameters[i++].Value = model.HisTradeId;


                // Serialised with other writers through the main-database write lock, which is
                // released on exit from the using block.
                using (var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // The affected-row count is discarded, so callers cannot tell from this method
                    // whether any row matched.
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                // Logs only the message and rethrows, unlike the non-transactional Add, which
                // swallows failures and returns -1.
                Logger.Error(ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(TradeHistoryInfo model,MySqlTransaction trans)
        {
            // Performs the same full-row replace as the other Update, but on the caller's
            // transaction and without taking the write lock. Locking, commit and rollback are left
            // to the code that owns trans. Failures are logged and rethrown.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update tradehistory set ");
            strSql.Append("TradeNo=@TradeNo,");
            strSql.Append("ShopId=@ShopId,");
            strSql.Append("ShopType=@ShopType,");
            strSql.Append("ShopIdent=@ShopIdent,");
            strSql.Append("BuyerIdent=@BuyerIdent,");
            strSql.Append("BuyerName=@BuyerName,");
            strSql.Append("BuyerRemark=@BuyerRemark,");
            strSql.Append("BuyerEmail=@BuyerEmail,");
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
            strSql.Append("StateInt=@StateInt,");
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
            strSql.Append("GoodsMoney=@GoodsMoney,");
            strSql.Append("PrintNo=@PrintNo,");
            strSql.Append("DlyBillStatus=@DlyBillStatus,");
            strSql.Append("ShipBillStatus=@ShipBillStatus,");
            strSql.Append("ShipStatus=@ShipStatus,");
            strSql.Append("DlyCorpCode=@DlyCorpCode,");
            strSql.Append("DlyCorp=@DlyCorp,");
            strSql.Append("DlyBillNo=@DlyBillNo,");
            strSql.Append("DlyForm=@DlyForm,");
            strSql.Append("ColorMark=@ColorMark,");
            strSql.Append("GoodsTitle=@GoodsTitle,");
            strSql.Append("OrderTaker=@OrderTaker,");
            strSql.Append("Visible=@Visible,");
            strSql.Append("RefundStatus=@RefundStatus,");
            strSql.Append("CodFee=@CodFee,");
            strSql.Append("Memo1=@Memo1,");
            strSql.Append("Memo2=@Memo2");
            // The row is selected by HisTradeId alone; TradeNo and ShopId are overwritten like any
            // other column.
            strSql.Append(" where HisTradeId=@HisTradeId ");
            // Holds the same 61 parameters in the same order as the other Update, ending with
            // @HisTradeId.
            MySql.Data.MySqlClient.MySqlParameter[] parameters = {
					new MySql.Data.MySqlClient.MySqlParameter("@TradeNo", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopId", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopType", MySql.Data.MySqlClient.MySqlDbType.String,30),
					new MySql.Data.MySqlClient.MySqlParameter("@ShopIdent", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerIdent", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerName", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerEmail", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverState", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverCity", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverDistrict", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverAddress", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverMobile", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverName", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverPhone", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ReceiverZip", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ComboInfo", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerFlag", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@TradeRemark", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@StateInt", MySql.Data.MySqlClient.MySqlDbType.Int32,11),
					new MySql.Data.MySqlClient.MySqlParameter("@State", MySql.Data.MySqlClient.MySqlDbType.String,50),
                    new MySql.Data.MySqlClient.MySqlParameter("@StateDesc", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@Type", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@TypeDesc", MySql.Data.MySqlClient.MySqlDbType.String,100),
					new MySql.Data.MySqlClient.MySqlParameter("@CreateTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@LastUpdateTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@EndTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@PayTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@ConsignTime", MySql.Data.MySqlClient.MySqlDbType.DateTime),
					new MySql.Data.MySqlClient.MySqlParameter("@InvoiceTitle", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@InvoiceContent", MySql.Data.MySqlClient.MySqlDbType.Text),
					new MySql.Data.MySqlClient.MySqlParameter("@TransportType", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@WuliuId", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DiscountFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeePoint", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeeTicket", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PayFeeTotal", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PostFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@TotalCash", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@SellerRecvRefund", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@BuyerRecvRefund", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsAmount", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsMoney", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@PrintNo", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyBillStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShipBillStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@ShipStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyCorpCode", MySql.Data.MySqlClient.MySqlDbType.String,20),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyCorp", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyBillNo", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@DlyForm", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@ColorMark", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@GoodsTitle", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@OrderTaker", MySql.Data.MySqlClient.MySqlDbType.String,50),
					new MySql.Data.MySqlClient.MySqlParameter("@Visible", MySql.Data.MySqlClient.MySqlDbType.Bit),
					new MySql.Data.MySqlClient.MySqlParameter("@RefundStatus", MySql.Data.MySqlClient.MySqlDbType.Int64,11),
					new MySql.Data.MySqlClient.MySqlParameter("@CodFee", MySql.Data.MySqlClient.MySqlDbType.Double),
					new MySql.Data.MySqlClient.MySqlParameter("@Memo1", MySql.Data.MySqlClient.MySqlDbType.String,255),
					new MySql.Data.MySqlClient.MySqlParameter("@Memo2", MySql.Data.MySqlClient.MySqlDbType.String,255),
                    new MySql.Data.MySqlClient.MySqlParameter("@HisTradeId", MySql.Data.MySqlClient.MySqlDbType.Int32,11)};

            try
            {
                // The index order mirrors the array: TradeNo first, HisTradeId last at index 60.
                int i = 0;
                parameters[i++].Value = model.TradeNo;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.ShopType;
                parameters[i++].Value = model.ShopIdent;
                parameters[i++].Value = model.BuyerIdent;
                parameters[i++].Value = model.BuyerName;
                parameters[i++].Value = model.BuyerRemark;
                parameters[i++].Value = model.BuyerEmail;
                parameters[i++].Value = model.ReceiverState;
                parameters[i++].Value = model.ReceiverCity;
                parameters[i++].Value = model.ReceiverDistrict;
                parameters[i++].Value = model.ReceiverAddress;
                parameters[i++].Value = model.ReceiverMobile;
                parameters[i++].Value = model.ReceiverName;
                parameters[i++].Value = model.ReceiverPhone;
                parameters[i++].Value = model.ReceiverZip;
                parameters[i++].Value = model.ComboInfo;
                parameters[i++].Value = model.SellerFlag;
                parameters[i++].Value = model.SellerRemark;
                parameters[i++].Value = model.TradeRemark;
                parameters[i++].Value = model.StateInt;
                parameters[i++].Value = model.State;
                parameters[i++].Value = model.StateDesc;
                parameters[i++].Value = model.Type;
                parameters[i++].Value = model.TypeDesc;
                parameters[i++].Value = model.CreateTime;
                parameters[i++].Value = model.LastUpdateTime;
                parameters[i++].Value = model.EndTime;
                parameters[i++].Value = model.PayTime;
                parameters[i++].Value = model.ConsignTime;
                parameters[i++].Value = model.InvoiceTitle;
                parameters[i++].Value = model.InvoiceContent;
                parameters[i++].Value = model.TransportType;
                parameters[i++].Value = model.WuliuId;
                parameters[i++].Value = model.DiscountFee;
                parameters[i++].Value = model.PayFeePoint;
                parameters[i++].Value = model.PayFeeTicket;
                parameters[i++].Value = model.PayFeeTotal;
                parameters[i++].Value = model.PostFee;
                parameters[i++].Value = model.TotalCash;
                parameters[i++].Value = model.SellerRecvRefund;
                parameters[i++].Value = model.BuyerRecvRefund;
                parameters[i++].Value = model.GoodsAmount;
                parameters[i++].Value = model.GoodsMoney;
                parameters[i++].Value = model.PrintNo;
                parameters[i++].Value = model.DlyBillStatus;
                parameters[i++].Value = model.ShipBillStatus;
                parameters[i++].Value = model.ShipStatus;
                parameters[i++].Value = model.DlyCorpCode;
                parameters[i++].Value = model.DlyCorp;
                parameters[i++].Value = model.DlyBillNo;
                parameters[i++].Value = model.DlyForm;
                parameters[i++].Value = model.ColorMark;
                parameters[i++].Value = model.GoodsTitle;
                parameters[i++].Value = model.OrderTaker;
                parameters[i++].Value = model.Visible;
                parameters[i++].Value = model.RefundStatus;
                parameters[i++].Value = model.CodFee;
                parameters[i++].Value = model.Memo1;
                parameters[i++].Value = model.Memo2;
                parameters[i++].Value = model.HisTradeId;


                // Runs on trans with no write lock taken in this method, and discards the
                // affected-row count.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);

            }
            catch (Exception ex)
            {
                // Logged without a method prefix, then rethrown to the owner of the transaction.
                Logger.Error(ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public TradeHistoryInfo GetModel(int HisTradeId)
		{
			
			// Fetches the row with the given HisTradeId and maps it through DataRowToModel. It
			// returns null when no row matches. Any database error propagates to the caller,
			// because nothing here catches it.
			StringBuilder strSql=new StringBuilder();
			// Lists all 62 columns explicitly because DataRowToModel indexes each of them by name.
			// The DataRow indexer throws ArgumentException for a column missing from the result.
			strSql.Append("select HisTradeId,MemberID,TradeNo,ShopId,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,BuyerEmail,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,StateInt,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,DlyForm,ColorMark,GoodsTitle,OrderTaker,Visible,RefundStatus,CodFee,Memo1,Memo2 from tradehistory ");
			// HisTradeId is bound as a parameter here, unlike the list methods, which format the
			// shop id into the SQL text.
			strSql.Append(" where HisTradeId=@HisTradeId ");
			MySql.Data.MySqlClient.MySqlParameter[] parameters = {
					new MySql.Data.MySqlClient.MySqlParameter("@HisTradeId", MySql.Data.MySqlClient.MySqlDbType.Int32,11)			};
			parameters[0].Value = HisTradeId;

			TradeHistoryInfo model=new TradeHistoryInfo();
			// Reads on its own connection from DbAccess.BelrariaConnString, without the write
			// lock.
			DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
			// Only the first row is mapped; any further rows with the same HisTradeId would be
			// ignored.
			if(ds.Tables[0].Rows.Count>0)
			{
				return DataRowToModel(ds.Tables[0].Rows[0]);
			}
			else
			{
				// null, not an empty model, signals that the id was not found.
				return null;
			}
		}


		/// <summary>
		/// 得到一个对象实体
		/// </summary>
        public TradeHistoryInfo DataRowToModel(DataRow row)
		{
			// Builds a TradeHistoryInfo from a row that has every tradehistory column by name; a
			// null row yields a model holding only default values. Text columns are copied through
			// ToString, so a database NULL becomes an empty string. Numeric, date and bit columns
			// are parsed only when their text is non-empty and otherwise keep the model's
			// defaults.
			TradeHistoryInfo model=new TradeHistoryInfo();
			if (row != null)
			{
				// A DataRow indexer returns DBNull.Value rather than null for a NULL column, so
				// the != null test passes and the empty-string test is what skips NULL.
				// DBNull.Value.ToString() returns an empty string.
				if(row["HisTradeId"]!=null && row["HisTradeId"].ToString()!="")
				{
					// int.Parse works on the text form. A value like 12345 parses directly, but a
					// number above 2147483647 would throw OverflowException out of this method.
					model.HisTradeId=int.Parse(row["HisTradeId"].ToString());
				}
				if(row["MemberID"]!=null && row["MemberID"].ToString()!="")
				{
					model.MemberID=int.Parse(row["MemberID"].ToString());
				}
				// String columns get only the null check, so a NULL TradeNo is stored as an empty
				// string rather than null.
				if(row["TradeNo"]!=null)
				{
					model.TradeNo=row["TradeNo"].ToString();
				}
				if(row["ShopId"]!=null && row["ShopId"].ToString()!="")
				{
					model.ShopId=int.Parse(row["ShopId"].ToString());
				}
				if(row["ShopType"]!=null)
				{
					model.ShopType=row["ShopType"].ToString();
				}
				if(row["ShopIdent"]!=null)
				{
					model.ShopIdent=row["ShopIdent"].ToString();
				}
				if(row["BuyerIdent"]!=null)
				{
					model.BuyerIdent=row["BuyerIdent"].ToString();
				}
				if(row["BuyerName"]!=null)
				{
					model.BuyerName=row["BuyerName"].ToString();
				}
				if(row["BuyerRemark"]!=null)
				{
					model.BuyerRemark=row["BuyerRemark"].ToString();
				}
				if(row["BuyerEmail"]!=null)
				{
					model.BuyerEmail=row["BuyerEmail"].ToString();
				}
				if(row["ReceiverState"]!=null)
				{
					model.ReceiverState=row["ReceiverState"].ToString();
				}
				if(row["ReceiverCity"]!=null)
				{
					model.ReceiverCity=row["ReceiverCity"].ToString();
				}
				if(row["ReceiverDistrict"]!=null)
				{
					model.ReceiverDistrict=row["ReceiverDistrict"].ToString();
				}
				if(row["ReceiverAddress"]!=null)
				{
					model.ReceiverAddress=row["ReceiverAddress"].ToString();
				}
				if(row["ReceiverMobile"]!=null)
				{
					model.ReceiverMobile=row["ReceiverMobile"].ToString();
				}
				if(row["ReceiverName"]!=null)
				{
					model.ReceiverName=row["ReceiverName"].ToString();
				}
				if(row["ReceiverPhone"]!=null)
				{
					model.ReceiverPhone=row["ReceiverPhone"].ToString();
				}
				if(row["ReceiverZip"]!=null)
				{
					model.ReceiverZip=row["ReceiverZip"].ToString();
				}
				if(row["ComboInfo"]!=null)
				{
					model.ComboInfo=row["ComboInfo"].ToString();
				}
				// SellerFlag is parsed as int, like the status and mark columns further down.
				if(row["SellerFlag"]!=null && row["SellerFlag"].ToString()!="")
				{
					model.SellerFlag=int.Parse(row["SellerFlag"].ToString());
				}
				if(row["SellerRemark"]!=null)
				{
					model.SellerRemark=row["SellerRemark"].ToString();
				}
				if(row["TradeRemark"]!=null)
				{
					model.TradeRemark=row["TradeRemark"].ToString();
				}
				if(row["StateInt"]!=null && row["StateInt"].ToString()!="")
				{
					model.StateInt=int.Parse(row["StateInt"].ToString());
				}
				if(row["State"]!=null)
				{
					model.State=row["State"].ToString();
				}
                if (row["StateDesc"]!=null)
                {
                    model.StateDesc=row["StateDesc"].ToString();
                }
				if(row["Type"]!=null)
				{
					model.Type=row["Type"].ToString();
				}
				if(row["TypeDesc"]!=null)
				{
					model.TypeDesc=row["TypeDesc"].ToString();
				}
				// Dates round-trip through text: DateTime.Parse reads the string that the value's
				// own ToString produced, and both steps use the current culture.
				if(row["CreateTime"]!=null && row["CreateTime"].ToString()!="")
				{
					model.CreateTime=DateTime.Parse(row["CreateTime"].ToString());
				}
				if(row["LastUpdateTime"]!=null && row["LastUpdateTime"].ToString()!="")
				{
					model.LastUpdateTime=DateTime.Parse(row["LastUpdateTime"].ToString());
				}
				if(row["EndTime"]!=null && row["EndTime"].ToString()!="")
				{
					model.EndTime=DateTime.Parse(row["EndTime"].ToString());
				}
				if(row["PayTime"]!=null && row["PayTime"].ToString()!="")
				{
					model.PayTime=DateTime.Parse(row["PayTime"].ToString());
				}
				if(row["ConsignTime"]!=null && row["ConsignTime"].ToString()!="")
				{
					model.ConsignTime=DateTime.Parse(row["ConsignTime"].ToString());
				}
				if(row["InvoiceTitle"]!=null)
				{
					model.InvoiceTitle=row["InvoiceTitle"].ToString();
				}
				if(row["InvoiceContent"]!=null)
				{
					model.InvoiceContent=row["InvoiceContent"].ToString();
				}
				if(row["TransportType"]!=null)
				{
					model.TransportType=row["TransportType"].ToString();
				}
				if(row["WuliuId"]!=null)
				{
					model.WuliuId=row["WuliuId"].ToString();
				}
				// double.Parse also reads the text form under the current culture, the same
				// culture ToString used to format it. For instance, 12.5 prints and parses back as
				// 12.5 in a culture that uses a dot as the decimal separator.
				if(row["DiscountFee"]!=null && row["DiscountFee"].ToString()!="")
				{
					model.DiscountFee=double.Parse(row["DiscountFee"].ToString());
				}
				if(row["PayFeePoint"]!=null && row["PayFeePoint"].ToString()!="")
				{
					model.PayFeePoint=double.Parse(row["PayFeePoint"].ToString());
				}
				if(row["PayFeeTicket"]!=null && row["PayFeeTicket"].ToString()!="")
				{
					model.PayFeeTicket=double.Parse(row["PayFeeTicket"].ToString());
				}
				if(row["PayFeeTotal"]!=null && row["PayFeeTotal"].ToString()!="")
				{
					model.PayFeeTotal=double.Parse(row["PayFeeTotal"].ToString());
				}
				if(row["PostFee"]!=null && row["PostFee"].ToString()!="")
				{
					model.PostFee=double.Parse(row["PostFee"].ToString());
				}
				if(row["TotalCash"]!=null && row["TotalCash"].ToString()!="")
				{
					model.TotalCash=double.Parse(row["TotalCash"].ToString());
				}
				if(row["SellerRecvRefund"]!=null && row["SellerRecvRefund"].ToString()!="")
				{
					model.SellerRecvRefund=double.Parse(row["SellerRecvRefund"].ToString());
				}
				if(row["BuyerRecvRefund"]!=null && row["BuyerRecvRefund"].ToString()!="")
				{
					model.BuyerRecvRefund=double.Parse(row["BuyerRecvRefund"].ToString());
				}
				if(row["GoodsAmount"]!=null && row["GoodsAmount"].ToString()!="")
				{
					// GoodsAmount is parsed as int, while the money columns around it are parsed
					// as double.
					model.GoodsAmount=int.Parse(row["GoodsAmount"].ToString());
				}
				if(row["GoodsMoney"]!=null && row["GoodsMoney"].ToString()!="")
				{
					model.GoodsMoney=double.Parse(row["GoodsMoney"].ToString());
				}
				if(row["PrintNo"]!=null)
				{
					model.PrintNo=row["PrintNo"].ToString();
				}
				if(row["DlyBillStatus"]!=null && row["DlyBillStatus"].ToString()!="")
				{
					model.DlyBillStatus=int.Parse(row["DlyBillStatus"].ToString());
				}
				if(row["ShipBillStatus"]!=null && row["ShipBillStatus"].ToString()!="")
				{
					model.ShipBillStatus=int.Parse(row["ShipBillStatus"].ToString());
				}
				if(row["ShipStatus"]!=null && row["ShipStatus"].ToString()!="")
				{
					model.ShipStatus=int.Parse(row["ShipStatus"].ToString());
				}
				if(row["DlyCorpCode"]!=null)
				{
					model.DlyCorpCode=row["DlyCorpCode"].ToString();
				}
				if(row["DlyCorp"]!=null)
				{
					model.DlyCorp=row["DlyCorp"].ToString();
				}
				if(row["DlyBillNo"]!=null)
				{
					model.DlyBillNo=row["DlyBillNo"].ToString();
				}
				if(row["DlyForm"]!=null)
				{
					model.DlyForm=row["DlyForm"].ToString();
				}
				if(row["ColorMark"]!=null && row["ColorMark"].ToString()!="")
				{
					model.ColorMark=int.Parse(row["ColorMark"].ToString());
				}
				if(row["GoodsTitle"]!=null)
				{
					model.GoodsTitle=row["GoodsTitle"].ToString();
				}
				if(row["OrderTaker"]!=null)
				{
					model.OrderTaker=row["OrderTaker"].ToString();
				}
				// A NULL Visible leaves the model's default untouched; any non-empty value is
				// mapped by the test below.
				if(row["Visible"]!=null && row["Visible"].ToString()!="")
				{
					// Accepts 1, or true in any letter case, as set. "True" lowers to "true" and
					// gives true, while "0", "False" or any other text such as "2" gives false.
					if((row["Visible"].ToString()=="1")||(row["Visible"].ToString().ToLower()=="true"))
					{
						model.Visible=true;
					}
					else
					{
						model.Visible=false;
					}
				}
				if(row["RefundStatus"]!=null && row["RefundStatus"].ToString()!="")
				{
					model.RefundStatus=int.Parse(row["RefundStatus"].ToString());
				}
				if(row["CodFee"]!=null && row["CodFee"].ToString()!="")
				{
					model.CodFee=double.Parse(row["CodFee"].ToString());
				}
				if(row["Memo1"]!=null)
				{
					model.Memo1=row["Memo1"].ToString();
				}
				if(row["Memo2"]!=null)
				{
					model.Memo2=row["Memo2"].ToString();
				}
			}
			// Always returns a model object, never null, even when row was null.
			return model;
		}

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public TradeHistoryInfo DataRowToModelOld(DataRow row)
        {
            // Maps a row that has a TradeId column instead of HisTradeId, copying TradeId into
            // HisTradeId. It never reads MemberID, ShopId or StateInt, so those keep their
            // defaults. Every other column it names must exist in the row, or the DataRow indexer
            // throws. NULL handling and parsing follow DataRowToModel.
            TradeHistoryInfo model = new TradeHistoryInfo();
            if (row != null)
            {
                // The source column is TradeId, and its value lands in HisTradeId, so the returned
                // model's key is whatever numbering the source table used.
                if (row["TradeId"] != null && row["TradeId"].ToString() != "")
                {
                    model.HisTradeId = int.Parse(row["TradeId"].ToString());
                }
                if (row["TradeNo"] != null)
                {
                    model.TradeNo = row["TradeNo"].ToString();
                }
                if (row["ShopType"] != null)
                {
                    model.ShopType = row["ShopType"].ToString();
                }
                if (row["ShopIdent"] != null)
                {
                    model.ShopIdent = row["ShopIdent"].ToString();
                }
                if (row["BuyerIdent"] != null)
                {
                    model.BuyerIdent = row["BuyerIdent"].ToString();
                }
                if (row["BuyerName"] != null)
                {
                    model.BuyerName = row["BuyerName"].ToString();
                }
                if (row["BuyerRemark"] != null)
                {
                    model.BuyerRemark = row["BuyerRemark"].ToString();
                }
                if (row["BuyerEmail"] != null)
                {
                    model.BuyerEmail = row["BuyerEmail"].ToString();
                }
                if (row["ReceiverState"] != null)
                {
                    model.ReceiverState = row["ReceiverState"].ToString();
                }
                if (row["ReceiverCity"] != null)
                {
                    model.ReceiverCity = row["ReceiverCity"].ToString();
                }
                if (row["ReceiverDistrict"] != null)
                {
                    model.ReceiverDistrict = row["ReceiverDistrict"].ToString();
                }
                if (row["ReceiverAddress"] != null)
                {
                    model.ReceiverAddress = row["ReceiverAddress"].ToString();
                }
                if (row["ReceiverMobile"] != null)
                {
                    model.ReceiverMobile = row["ReceiverMobile"].ToString();
                }
                if (row["ReceiverName"] != null)
                {
                    model.ReceiverName = row["ReceiverName"].ToString();
                }
                if (row["ReceiverPhone"] != null)
                {
                    model.ReceiverPhone = row["ReceiverPhone"].ToString();
                }
                if (row["ReceiverZip"] != null)
                {
                    model.ReceiverZip = row["ReceiverZip"].ToString();
                }
                if (row["ComboInfo"] != null)
                {
                    model.ComboInfo = row["ComboInfo"].ToString();
                }
                if (row["SellerFlag"] != null && row["SellerFlag"].ToString() != "")
                {
                    model.SellerFlag = int.Parse(row["SellerFlag"].ToString());
                }
                if (row["SellerRemark"] != null)
                {
                    model.SellerRemark = row["SellerRemark"].ToString();
                }
                if (row["TradeRemark"] != null)
                {
                    model.TradeRemark = row["TradeRemark"].ToString();
                }
                // State is read here, but StateInt is not, unlike in DataRowToModel.
                if (row["State"] != null)
                {
                    model.State = row["State"].ToString();
                }
                if (row["StateDesc"] != null)
                {
                    model.StateDesc = row["StateDesc"].ToString();
                }
                if (row["Type"] != null)
                {
                    model.Type = row["Type"].ToString();
                }
                if (row["TypeDesc"] != null)
                {
                    model.TypeDesc = row["TypeDesc"].ToString();
                }
                // Date and number parsing matches DataRowToModel: skipped on empty text, otherwise
                // parsed under the current culture.
                if (row["CreateTime"] != null && row["CreateTime"].ToString() != "")
                {
                    model.CreateTime = DateTime.Parse(row["CreateTime"].ToString());
                }
                if (row["LastUpdateTime"] != null && row["LastUpdateTime"].ToString() != "")
                {
                    model.LastUpdateTime = DateTime.Parse(row["LastUpdateTime"].ToString());
                }
                if (row["EndTime"] != null && row["EndTime"].ToString() != "")
                {
                    model.EndTime = DateTime.Parse(row["EndTime"].ToString());
                }
                if (row["PayTime"] != null && row["PayTime"].ToString() != "")
                {
                    model.PayTime = DateTime.Parse(row["PayTime"].ToString());
                }
                if (row["ConsignTime"] != null && row["ConsignTime"].ToString() != "")
                {
                    model.ConsignTime = DateTime.Parse(row["ConsignTime"].ToString());
                }
                if (row["InvoiceTitle"] != null)
                {
                    model.InvoiceTitle = row["InvoiceTitle"].ToString();
                }
                if (row["InvoiceContent"] != null)
                {
                    model.InvoiceContent = row["InvoiceContent"].ToString();
                }
                if (row["TransportType"] != null)
                {
                    model.TransportType = row["TransportType"].ToString();
                }
                if (row["WuliuId"] != null)
                {
                    model.WuliuId = row["WuliuId"].ToString();
                }
                if (row["DiscountFee"] != null && row["DiscountFee"].ToString() != "")
                {
                    model.DiscountFee = Double.Parse(row["DiscountFee"].ToString());
                }
                if (row["PayFeePoint"] != null && row["PayFeePoint"].ToString() != "")
                {
                    model.PayFeePoint = Double.Parse(row["PayFeePoint"].ToString());
                }
                if (row["PayFeeTicket"] != null && row["PayFeeTicket"].ToString() != "")
                {
                    model.PayFeeTicket = Double.Parse(row["PayFeeTicket"].ToString());
                }
                if (row["PayFeeTotal"] != null && row["PayFeeTotal"].ToString() != "")
                {
                    model.PayFeeTotal = Double.Parse(row["PayFeeTotal"].ToString());
                }
                if (row["PostFee"] != null && row["PostFee"].ToString() != "")
                {
                    model.PostFee = Double.Parse(row["PostFee"].ToString());
                }
                if (row["TotalCash"] != null && row["TotalCash"].ToString() != "")
                {
                    model.TotalCash = Double.Parse(row["TotalCash"].ToString());
                }
                if (row["SellerRecvRefund"] != null && row["SellerRecvRefund"].ToString() != "")
                {
                    model.SellerRecvRefund = Double.Parse(row["SellerRecvRefund"].ToString());
                }
                if (row["BuyerRecvRefund"] != null && row["BuyerRecvRefund"].ToString() != "")
                {
                    model.BuyerRecvRefund = Double.Parse(row["BuyerRecvRefund"].ToString());
                }
                if (row["GoodsAmount"] != null && row["GoodsAmount"].ToString() != "")
                {
                    model.GoodsAmount = int.Parse(row["GoodsAmount"].ToString());
                }
                if (row["GoodsMoney"] != null && row["GoodsMoney"].ToString() != "")
                {
                    model.GoodsMoney = Double.Parse(row["GoodsMoney"].ToString());
                }
                if (row["PrintNo"] != null)
                {
                    model.PrintNo = row["PrintNo"].ToString();

                }
                if (row["DlyBillStatus"] != null && row["DlyBillStatus"].ToString() != "")
                {
                    model.DlyBillStatus = int.Parse(row["DlyBillStatus"].ToString());
                }
                if (row["ShipBillStatus"] != null && row["ShipBillStatus"].ToString() != "")
                {
                    model.ShipBillStatus = int.Parse(row["ShipBillStatus"].ToString());
                }
                if (row["ShipStatus"] != null && row["ShipStatus"].ToString() != "")
                {
                    model.ShipStatus = int.Parse(row["ShipStatus"].ToString());
                }
                if (row["DlyCorpCode"] != null)
                {
                    model.DlyCorpCode = row["DlyCorpCode"].ToString();
                }
                if (row["DlyCorp"] != null)
                {
                    model.DlyCorp = row["DlyCorp"].ToString();
                }
                if (row["DlyBillNo"] != null)
                {
                    model.DlyBillNo = row["DlyBillNo"].ToString();
                }
                if (row["DlyForm"] != null)
                {
                    model.DlyForm = row["DlyForm"].ToString();
                }
                if (row["ColorMark"] != null && row["ColorMark"].ToString() != "")
                {
                    model.ColorMark = int.Parse(row["ColorMark"].ToString());
                }
                if (row["GoodsTitle"] != null)
                {
                    model.GoodsTitle = row["GoodsTitle"].ToString();
                }
                if (row["OrderTaker"] != null)
                {
                    model.OrderTaker = row["OrderTaker"].ToString();
                }
                if (row["Visible"] != null && row["Visible"].ToString() != "")
                {
                    // Uses the same Visible rule as DataRowToModel: 1, or true in any letter case,
                    // means visible.
                    if ((row["Visible"].ToString() == "1") || (row["Visible"].ToString().ToLower() == "true"))
                    {
                        model.Visible = true;
                    }
                    else
                    {
                        model.Visible = false;
                    }
                }
                if (row["RefundStatus"] != null && row["RefundStatus"].ToString() != "")
                {
                    model.RefundStatus = int.Parse(row["RefundStatus"].ToString());
                }
                if (row["CodFee"] != null && row["CodFee"].ToString() != "")
                {
                    model.CodFee = Double.Parse(row["CodFee"].ToString());
                }
                if (row["Memo1"] != null)
                {
                    model.Memo1 = row["Memo1"].ToString();
                }
                if (row["Memo2"] != null)
                {
                    model.Memo2 = row["Memo2"].ToString();
                }
            }
            // As with DataRowToModel, a null row returns a model holding default values rather
            // than null.
            return model;
        }

		/// <summary>
		/// 获得数据列表
		/// </summary>
        public DataSet GetList(string strWhere)
		{
            // Returns every tradehistory column for the rows matching strWhere as a DataSet, or
            // null after logging the full exception. strWhere is inserted as raw SQL text after
            // WHERE, so it must be a complete condition expression such as ShopId = 3, and it
            // cannot carry bound parameters.
            try
            {
                StringBuilder strSql = new StringBuilder();
                // The column list matches GetModel's, so rows of the returned DataSet can be
                // passed to DataRowToModel.
                strSql.Append("select HisTradeId,MemberID,TradeNo,ShopId,ShopType,ShopIdent,BuyerIdent,BuyerName,BuyerRemark,BuyerEmail,ReceiverState,ReceiverCity,ReceiverDistrict,ReceiverAddress,ReceiverMobile,ReceiverName,ReceiverPhone,ReceiverZip,ComboInfo,SellerFlag,SellerRemark,TradeRemark,StateInt,State,StateDesc,Type,TypeDesc,CreateTime,LastUpdateTime,EndTime,PayTime,ConsignTime,InvoiceTitle,InvoiceContent,TransportType,WuliuId,DiscountFee,PayFeePoint,PayFeeTicket,PayFeeTotal,PostFee,TotalCash,SellerRecvRefund,BuyerRecvRefund,GoodsAmount,GoodsMoney,PrintNo,DlyBillStatus,ShipBillStatus,ShipStatus,DlyCorpCode,DlyCorp,DlyBillNo,DlyForm,ColorMark,GoodsTitle,OrderTaker,Visible,RefundStatus,CodFee,Memo1,Memo2 ");
                strSql.Append(" FROM tradehistory ");
                // A null strWhere throws NullReferenceException at Trim, which the catch turns
                // into a logged null result. An all-blank string omits the WHERE clause and
                // returns the whole table.
                if (strWhere.Trim() != "")
                {
                    // strWhere is concatenated exactly as given, after a space and the WHERE
                    // keyword.
                    strSql.Append(" where " + strWhere);
                }
                // No parameter array is passed, so every value must already be literal text inside
                // strWhere.
                return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // Callers must check for null before reading Tables.
                return null;
            }
		}

        /// <summary>
        /// 根据店铺Id和筛选条件获取交易订单列表
        /// </summary>
        /// <param name="shopId">店铺Id</param>
        /// <param name="filter">筛选条件</param>
        /// <returns>交易订单集合</returns>
        public List<TradeHistoryInfo> GetListByShopIdentAndType(int shopId, string filter)
        {
            // Composes a WHERE condition from an optional shop id and an optional raw SQL filter,
            // then maps each matching row through MySqlHelperUtil getters. For example, shopId 7
            // with filter "StateInt = 2" gives "`ShopId` = 7 AND StateInt = 2". shopId 0 with that
            // filter gives just "StateInt = 2", and shopId 0 with no filter reads the whole table.
            string strCondition = string.Empty;
            // Only positive ids restrict the shop. Because the id is an int, it is formatted into
            // the SQL text directly.
            if (shopId > 0)
                strCondition = string.Format("`ShopId` = {0}", shopId);
            // The filter is appended without surrounding parentheses, so its own operators combine
            // with the shop condition under normal SQL precedence, where AND binds before OR.
            if (!string.IsNullOrEmpty(filter))
            {
                if (!string.IsNullOrEmpty(strCondition))
                    strCondition += " AND " + filter;
                else
                    strCondition = filter;
            }
            // The list is created before the try, so a failure partway through reading returns the
            // rows already added rather than null. An empty list can therefore mean either no
            // match or an early failure.
            List<TradeHistoryInfo> lstInfo = new List<TradeHistoryInfo>();
            TradeHistoryInfo thInfo = null;
            try
            {
                string strSql = string.Empty;
                // select * supplies every column read below, and each value is fetched by name, so
                // the column order in the table does not matter.
                if (string.IsNullOrEmpty(strCondition))
                    strSql = "select * From `TradeHistory`";
                else
                    strSql = "select * From `TradeHistory` where " + strCondition;
                // The reader keeps its connection in use until the using block disposes it; each
                // row is mapped while it is the current row.
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, System.Data.CommandType.Text, strSql))
                {
                    while (dr.Read())
                    {
                        // Creates a fresh model for each row. Reusing one object would make every
                        // list entry the same reference.
                        thInfo = new TradeHistoryInfo();
                        // Each getter takes the column name, so the order of these assignments is
                        // independent of the column order returned by select *.
                        thInfo.BuyerEmail = MySqlHelperUtil.GetString(dr, "BuyerEmail");
                        thInfo.BuyerIdent = MySqlHelperUtil.GetString(dr, "BuyerIdent");
                        thInfo.BuyerName = MySqlHelperUtil.GetString(dr, "BuyerName");
                        thInfo.BuyerRecvRefund = MySqlHelperUtil.GetDouble(dr, "BuyerRecvRefund");
                        thInfo.BuyerRemark = MySqlHelperUtil.GetString(dr, "BuyerRemark");
                        thInfo.ColorMark = MySqlHelperUtil.GetInt(dr, "ColorMark");
                        thInfo.ComboInfo = MySqlHelperUtil.GetString(dr, "ComboInfo");
                        // Date columns go through GetDateTime with DateTime.MinValue as the third
                        // argument; the four other date columns below are read the same way.
                        thInfo.ConsignTime = MySqlHelperUtil.GetDateTime(dr, "ConsignTime", DateTime.MinValue);
                        thInfo.CreateTime = MySqlHelperUtil.GetDateTime(dr, "CreateTime", DateTime.MinValue);
                        thInfo.DiscountFee = MySqlHelperUtil.GetDouble(dr, "DiscountFee");
                        thInfo.DlyBillNo = MySqlHelperUtil.GetString(dr, "DlyBillNo");
                        thInfo.DlyBillStatus = MySqlHelperUtil.GetInt(dr, "DlyBillStatus");
                        thInfo.DlyCorp = MySqlHelperUtil.GetString(dr, "DlyCorp");
                        thInfo.DlyCorpCode = MySqlHelperUtil.GetString(dr, "DlyCorpCode");
                        thInfo.DlyForm = MySqlHelperUtil.GetString(dr, "DlyForm");
                        thInfo.EndTime = MySqlHelperUtil.GetDateTime(dr, "EndTime", DateTime.MinValue);
                        thInfo.GoodsAmount = MySqlHelperUtil.GetInt(dr, "GoodsAmount");
                        thInfo.GoodsMoney = MySqlHelperUtil.GetDouble(dr, "GoodsMoney");
                        thInfo.GoodsTitle = MySqlHelperUtil.GetString(dr, "GoodsTitle");
                        thInfo.InvoiceContent = MySqlHelperUtil.GetString(dr, "InvoiceContent");
                        thInfo.InvoiceTitle = MySqlHelperUtil.GetString(dr, "InvoiceTitle");
                        thInfo.LastUpdateTime = MySqlHelperUtil.GetDateTime(dr, "LastUpdateTime", DateTime.MinValue);
                        thInfo.OrderTaker = MySqlHelperUtil.GetString(dr, "OrderTaker");
                        thInfo.PayFeePoint = MySqlHelperUtil.GetDouble(dr, "PayFeePoint");
                        thInfo.PayFeeTicket = MySqlHelperUtil.GetDouble(dr, "PayFeeTicket");
                        thInfo.PayFeeTotal = MySqlHelperUtil.GetDouble(dr, "PayFeeTotal");
                        thInfo.PayTime = MySqlHelperUtil.GetDateTime(dr, "PayTime", DateTime.MinValue);
                        thInfo.PostFee = MySqlHelperUtil.GetDouble(dr, "PostFee");
                        thInfo.PrintNo = MySqlHelperUtil.GetString(dr, "PrintNo");
                        thInfo.ReceiverAddress = MySqlHelperUtil.GetString(dr, "ReceiverAddress");
                        thInfo.ReceiverCity = MySqlHelperUtil.GetString(dr, "ReceiverCity");
                        thInfo.ReceiverDistrict = MySqlHelperUtil.GetString(dr, "ReceiverDistrict");
                        thInfo.ReceiverMobile = MySqlHelperUtil.GetString(dr, "ReceiverMobile");
                        thInfo.ReceiverName = MySqlHelperUtil.GetString(dr, "ReceiverName");
                        thInfo.ReceiverPhone = MySqlHelperUtil.GetString(dr, "ReceiverPhone");
                        thInfo.ReceiverState = MySqlHelperUtil.GetString(dr, "ReceiverState");
                        thInfo.ReceiverZip = MySqlHelperUtil.GetString(dr, "ReceiverZip");
                        thInfo.RefundStatus = MySqlHelperUtil.GetInt(dr, "RefundStatus");
                        thInfo.SellerFlag = MySqlHelperUtil.GetInt(dr, "SellerFlag");
                        thInfo.SellerRecvRefund = MySqlHelperUtil.GetDouble(dr, "SellerRecvRefund");
                        thInfo.SellerRemark = MySqlHelperUtil.GetString(dr, "SellerRemark");
                        thInfo.ShipBillStatus = MySqlHelperUtil.GetInt(dr, "ShipBillStatus");
                        thInfo.ShipStatus = MySqlHelperUtil.GetInt(dr, "ShipStatus");
                        thInfo.ShopIdent = MySqlHelperUtil.GetString(dr, "ShopIdent");
                        thInfo.ShopType = MySqlHelperUtil.GetString(dr, "ShopType");
                        thInfo.State = MySqlHelperUtil.GetString(dr, "State");
                        thInfo.StateDesc = MySqlHelperUtil.GetString(dr, "StateDesc");
                        thInfo.TotalCash = MySqlHelperUtil.GetDouble(dr, "TotalCash");
                        thInfo.HisTradeId = MySqlHelperUtil.GetInt(dr, "HisTradeId");
                        thInfo.TradeNo = MySqlHelperUtil.GetString(dr, "TradeNo");
                        thInfo.TradeRemark = MySqlHelperUtil.GetString(dr, "TradeRemark");
                        thInfo.TransportType = MySqlHelperUtil.GetString(dr, "TransportType");
                        thInfo.Type = MySqlHelperUtil.GetString(dr, "Type");
                        thInfo.TypeDesc = MySqlHelperUtil.GetString(dr, "TypeDesc");
                        // Visible is the only field in this mapping read with an explicit true
                        // argument to its getter.
                        thInfo.Visible = MySqlHelperUtil.GetBoolean(dr, "Visible", true);
                        thInfo.WuliuId = MySqlHelperUtil.GetString(dr, "WuliuId");
                        thInfo.CodFee = MySqlHelperUtil.GetDouble(dr, "CodFee");
                        thInfo.Memo1 = MySqlHelperUtil.GetString(dr, "Memo1");
                        thInfo.Memo2 = MySqlHelperUtil.GetString(dr, "Memo2");
                        thInfo.ShopId = MySqlHelperUtil.GetInt(dr, "ShopId");
                        thInfo.StateInt = MySqlHelperUtil.GetInt(dr, "StateInt");
                        lstInfo.Add(thInfo);
                    }
                    // Closes the reader explicitly; the using block disposes it afterwards as
                    // well.
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged by message and swallowed, so the caller gets the partial or
                // empty list.
                Logger.Error(ex.Message);
            }
            return lstInfo;
        }
        /// <summary>
        /// 获取买家信息列表DataInfo
        /// </summary>
        /// <param name="shopId">店铺Id</param>
        /// <param name="filter">筛选条件</param>
        /// <returns>交易订单列表</returns>
        public List<TradeHistoryInfo> GetBuyersByShopIdentAndType(int shopId, string filter)
        {
            // Uses the same shop-plus-filter composition as GetListByShopIdentAndType but selects
            // only 16 buyer, receiver and money columns, so every other field of the returned
            // models keeps its default. Rows are not grouped or de-duplicated: a buyer with three
            // matching trades appears three times.
            string strCondition = string.Empty;
            if (shopId > 0)
                strCondition = string.Format("`ShopId` = {0}", shopId);
            if (!string.IsNullOrEmpty(filter))
            {
                if (!string.IsNullOrEmpty(strCondition))
                    strCondition += " AND " + filter;
                else
                    strCondition = filter;
            }
            List<TradeHistoryInfo> lstInfo = new List<TradeHistoryInfo>();
            TradeHistoryInfo thInfo = null;
            try
            {
                string strSql = string.Empty;
                // Both branches share the same column list. A column added to the mapping below
                // must also be added to both select strings.
                if (string.IsNullOrEmpty(strCondition))
                    strSql = "select `BuyerEmail`,`BuyerIdent`,`BuyerName`,`CreateTime`,`EndTime`,`GoodsMoney`,`ReceiverAddress`,`ReceiverCity`,`ReceiverDistrict`,`ReceiverMobile`,`ReceiverName`,`ReceiverState`,`SellerRecvRefund`,`ShopIdent`,`ShopType`,`TotalCash` From `TradeHistory`";
                else
                    strSql = "select `BuyerEmail`,`BuyerIdent`,`BuyerName`,`CreateTime`,`EndTime`,`GoodsMoney`,`ReceiverAddress`,`ReceiverCity`,`ReceiverDistrict`,`ReceiverMobile`,`ReceiverName`,`ReceiverState`,`SellerRecvRefund`,`ShopIdent`,`ShopType`,`TotalCash` From `TradeHistory` where " + strCondition;
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, System.Data.CommandType.Text, strSql))
                {
                    while (dr.Read())
                    {
                        // Each model is filled only from the 16 selected columns.
                        thInfo = new TradeHistoryInfo();
                        thInfo.BuyerEmail = MySqlHelperUtil.GetString(dr, "BuyerEmail");
                        thInfo.BuyerIdent = MySqlHelperUtil.GetString(dr, "BuyerIdent");
                        thInfo.BuyerName = MySqlHelperUtil.GetString(dr, "BuyerName");
                        thInfo.CreateTime = MySqlHelperUtil.GetDateTime(dr, "CreateTime", DateTime.MinValue);
                        thInfo.EndTime = MySqlHelperUtil.GetDateTime(dr, "EndTime", DateTime.MinValue);
                        thInfo.GoodsMoney = MySqlHelperUtil.GetDouble(dr, "GoodsMoney");
                        thInfo.ReceiverAddress = MySqlHelperUtil.GetString(dr, "ReceiverAddress");
                        thInfo.ReceiverCity = MySqlHelperUtil.GetString(dr, "ReceiverCity");
                        thInfo.ReceiverDistrict = MySqlHelperUtil.GetString(dr, "ReceiverDistrict");
                        thInfo.ReceiverMobile = MySqlHelperUtil.GetString(dr, "ReceiverMobile");
                        thInfo.ReceiverName = MySqlHelperUtil.GetString(dr, "ReceiverName");
                        thInfo.ReceiverState = MySqlHelperUtil.GetString(dr, "ReceiverState");
                        thInfo.SellerRecvRefund = MySqlHelperUtil.GetDouble(dr, "SellerRecvRefund");
                        thInfo.ShopIdent = MySqlHelperUtil.GetString(dr, "ShopIdent");
                        thInfo.ShopType = MySqlHelperUtil.GetString(dr, "ShopType");
                        thInfo.TotalCash = MySqlHelperUtil.GetDouble(dr, "TotalCash");
                        lstInfo.Add(thInfo);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // As with the full list, errors are swallowed and the rows read so far are
                // returned.
                Logger.Error(ex.Message);
            }
            return lstInfo;
        }
        /// <summary>
        /// Counts trades for one shop, or for the whole table when shopId is zero or negative. 0 is
        /// returned both when there are no trades and after a logged failure.
        /// </summary>
        public int GetTradeCountByShopIdentAndType(int shopId)
        {
            int totalCount = 0;
            string strCondition = string.Empty;
            if (shopId > 0)
                strCondition = string.Format("`ShopId` = {0}", shopId);
            try
            {
                string strSql = string.Empty;
                // COUNT is aliased TotalCount so the getter below can read it by that name.
                if (string.IsNullOrEmpty(strCondition))
                    strSql = "select COUNT(`HisTradeId`) AS TotalCount From `TradeHistory`";
                else
                    strSql = "SELECT COUNT(`HisTradeId`) AS TotalCount From `TradeHistory` where " + strCondition;
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, System.Data.CommandType.Text, strSql))
                {
                    // An aggregate query without GROUP BY returns exactly one row, so Read
                    // succeeds whenever the query itself runs.
                    if (dr.Read())
                    {
                        totalCount = MySqlHelperUtil.GetInt(dr, "TotalCount");
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
            return totalCount;
        }

        /// <summary>
        /// 获取交易订单信息表
        /// </summary>
        /// <param name="shopId">店铺Id</param>
        /// <returns>交易订单信息表</returns>
        public DataTable GetTradeHistroyDataTable(int shopId)
        {
            // A null condition means only the shop filter, if any, applies.
            return GetTradeHistroyDataTable(shopId, null);
        }

        /// <summary>
        /// 获取满足条件的交易订单信息表
        /// </summary>
        /// <param name="shopId">店铺ID</param>
        /// <param name="strCondition">筛选条件</param>
        /// <returns>交易订单信息表</returns>
        public DataTable GetTradeHistroyDataTable(int shopId, string strCondition)
        {
            // Uses the same filter composition as GetListByShopIdentAndType, here called
            // strFilter. A positive shopId adds `ShopId` = n, and strCondition is ANDed on without
            // parentheses.
            string strFilter = string.Empty;
            if (shopId > 0)
                strFilter = string.Format("`ShopId` = {0}", shopId);
            if (!string.IsNullOrEmpty(strCondition))
            {
                if (!string.IsNullOrEmpty(strFilter))
                    strFilter += " AND " + strCondition;
                else
                    strFilter = strCondition;
            }
            // dtRet starts as an empty DataTable, so a failure returns an empty, unnamed table
            // rather than null.
            string SelectSql; DataTable dtRet = new DataTable();
            try
            {
                // The two branches run the same query apart from the WHERE clause, and both set
                // the same table name.
                if (string.IsNullOrEmpty(strFilter))
                {
                    // Orders newest trades first, by CreateTime descending.
                    SelectSql = "SELECT * FROM `TradeHistory` order by CreateTime desc";
                    dtRet = MySqlHelperUtil.ExecuteDataTable(DbAccess.BelrariaConnString, CommandType.Text, SelectSql);
                    // The table is named TradeHistroy, spelled as in the method name; code that
                    // looks the table up by name must use this exact spelling.
                    dtRet.TableName = "TradeHistroy";
                }
                else
                {
                    // The filter text sits between WHERE and ORDER BY, so it must not carry its
                    // own ORDER BY or LIMIT.
                    SelectSql = "SELECT * FROM `TradeHistory` WHERE " + strFilter + " order by CreateTime desc";
                    dtRet = MySqlHelperUtil.ExecuteDataTable(DbAccess.BelrariaConnString, CommandType.Text, SelectSql);
                    dtRet.TableName = "TradeHistroy";
                }
            }
            catch (Exception ex)
            {
                // The full exception text is logged, and the caller still receives a table.
                Logger.Error(ex.ToString());
            }
            return dtRet;
        }
        /// <summary>
        /// 清除某时间段的历史交易记录
        /// </summary>
        /// <param name="startTime">起始时间</param>
        /// <param name="endTime">结束时间</param>
        public void ClearHistoryTrades(DateTime startTime, DateTime endTime)
        {
            // Deletes trades whose CreateTime lies from startTime inclusive up to endTime
            // exclusive, together with any orderhistory rows linked by HisTradeId, in one
            // statement under the write lock. Failures are logged and swallowed, so the caller
            // cannot tell whether anything was removed.
            try
            {
                // Both bounds are bound as DateTime parameters, so they are compared as dates
                // rather than spliced into the SQL as text.
                MySqlParameter[] mySqlParameter = new MySqlParameter[] { new MySqlParameter("@StartTime", MySqlDbType.DateTime), new MySqlParameter("@EndTime", MySqlDbType.DateTime) };
                mySqlParameter[0].Value = startTime;
                mySqlParameter[1].Value = endTime;
                // The multi-table DELETE removes matching rows from both aliases. The LEFT JOIN
                // lets trades with no order rows be deleted too, which an inner join would skip.
                // With startTime at one midnight and endTime at the next, exactly one day is
                // cleared, and a trade created at the end instant is kept.
                string strSql = "delete a,b from tradehistory a left join orderhistory b on a.HisTradeId=b.HisTradeId where a.CreateTime>=@StartTime and a.CreateTime<@EndTime";
                // The write lock is held for this single delete statement.
                using (var writeLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    // The number of deleted rows is not returned.
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, mySqlParameter);
                }
            }
            catch (Exception ex) { Logger.Error(ex.ToString()); }
        }
        /// <summary>
        /// 获取交易记录表中的历史交易记录数
        /// </summary>
        /// <returns></returns>
        public int GetTradeHistoryCount()
        {
            // Counts every row in tradehistory with no shop filter. Unlike
            // GetTradeCountByShopIdentAndType, a database error propagates to the caller.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from tradehistory");
            // Convert.ToInt32 turns the COUNT result into an int; a count above 2147483647 would
            // throw OverflowException.
            return Convert.ToInt32(MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString()));
        }
        /// <summary>
        /// 获取交易记录表中最早的创建时间
        /// </summary>
        /// <returns></returns>
        public string GetMinCreateDateTime()
        {

            // Returns the earliest CreateTime as text, or an empty string when the table is empty.
            // The text comes from the result object's ToString, so its format depends on the
            // value's type and the current culture. Nothing here catches errors.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select min(CreateTime) from tradehistory");
            Object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
            // MIN over an empty table yields NULL. A null result and a database NULL, whose DBNull
            // ToString is empty, both lead to the empty string.
            if (obj == null || obj.ToString().Length == 0)
            {
                return "";
            }
            else
            {
                return obj.ToString();
            }
        }
        /// <summary>
        /// Creates one log4net logger for the class, once, in the static initializer.
        /// GetCurrentMethod().DeclaringType resolves to TradeHistory, so log entries carry this
        /// class's name.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
