/*
 * Reads and writes rows of the MySQL `Order` table and maps them to and from OrderInfo models.
 * Each method builds its SQL text and fills a MySqlParameter array by position. It then passes
 * both to MySqlHelperUtil, together with either the connection string DbAccess.BelrariaConnString
 * or a MySqlTransaction supplied by the caller. Writes that are not transactional, except
 * ClearOrder, run inside a using block around the object returned by
 * DbAccess.GetMySqlWriteLock_MainDB; the transactional overloads leave locking, commit and
 * rollback to the caller. The class keeps no instance state, and the only shared member is the
 * static log4net logger. Most methods log exceptions to it and then either rethrow or return a
 * fallback such as -1 or the list built so far.
 */
using log4net;
using System;
using System.Data;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using System.Collections.Generic;
using Zenmetra.Models;


namespace Zenmetra.DAL
{
    /// <summary>
    /// 数据访问类:Order
    /// </summary>
    public class Order
    {

        /// <summary>
        /// Logger named after the declaring type, found through reflection, so log lines from every
        /// method here carry this class's full name; it is static and shared by all instances.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds no state; every method either opens its own connection through the connection
        /// string or runs on the transaction it is given, so instances can be created freely.
        /// </summary>
        public Order()
        { }
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int OrderId)
        {
            // Counts rows with this OrderId, and MySqlHelperUtil.Exists turns the count into the
            // bool. There is no try/catch here, so connection or SQL errors reach the caller
            // without being logged.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from `Order`");
            strSql.Append(" where OrderId=@OrderId ");
            // The parameter is declared Int64 while OrderId is an int; the int widens without loss
            // when it is assigned below.
            MySqlParameter[] parameters = {
					new MySqlParameter("@OrderId", MySqlDbType.Int64,4)			};
            parameters[0].Value = OrderId;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }


        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string OrderNo)
        {
            // Same check as the OrderId overload but matched on OrderNo; the value is passed as
            // given, with no trimming or null replacement.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from `Order`");
            strSql.Append(" where OrderNo=@OrderNo");
            MySqlParameter[] parameters = {
					new MySqlParameter("@OrderNo", MySqlDbType.String,250)			};
            parameters[0].Value = OrderNo;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(Zenmetra.Models.OrderInfo model)
        {
            // Inserts one row and returns its new OrderId, or -1 on any failure; the statement
            // text gets a second SELECT appended inside the try block before it runs.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into `Order` (");
            strSql.Append("TradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,`OriginalName`,`ItemMeal`,`Status`)");
            strSql.Append(" values (");
            strSql.Append("@TradeId,@OrderNo,@ItemCode,@SellCode,@StockCode,@StockAttr,@ItemName,@GoodsPicUrl,@DealPrice,@AdjustPrice,@DiscountFee,@DealCount,@RefundState,@RefundStateDesc,@OriginalName,@ItemMeal,@Status)");
            // Values are assigned to this array by index, not by name, so the order here must
            // match the column list, the VALUES list and the assignment block below. Adding a
            // column means inserting it at the same position in all four places, or values land in
            // the wrong columns.
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
					new MySqlParameter("@OrderNo", MySqlDbType.String,100),
					new MySqlParameter("@ItemCode", MySqlDbType.String,50),
					new MySqlParameter("@SellCode", MySqlDbType.String,50),
					new MySqlParameter("@StockCode", MySqlDbType.String,50),
					new MySqlParameter("@StockAttr", MySqlDbType.String,255),
					new MySqlParameter("@ItemName", MySqlDbType.String,255),
					new MySqlParameter("@GoodsPicUrl", MySqlDbType.String,255),
					new MySqlParameter("@DealPrice", MySqlDbType.Double),
					new MySqlParameter("@AdjustPrice", MySqlDbType.Double),
					new MySqlParameter("@DiscountFee", MySqlDbType.Double),
					new MySqlParameter("@DealCount", MySqlDbType.Int64,4),
					new MySqlParameter("@RefundState", MySqlDbType.String,50),
					new MySqlParameter("@RefundStateDesc", MySqlDbType.String,100),
                    new MySqlParameter("@OriginalName", MySqlDbType.String),
                    new MySqlParameter("@ItemMeal", MySqlDbType.String),
                    new MySqlParameter("@Status", MySqlDbType.String)};
            try
            {
                // Running index that walks the parameter array in declaration order; each line
                // below consumes exactly one slot, 17 in total.
                Int32 parameterIndex = 0;
                parameters[parameterIndex++].Value = model.TradeId;
                parameters[parameterIndex++].Value = model.OrderNo;
                // Optional text fields fall back to "" so the row stores empty text rather than
                // the null the model held; OrderNo and ItemName, above and below, are passed
                // through unchanged.
                parameters[parameterIndex++].Value = model.ItemCode ?? "";
                parameters[parameterIndex++].Value = model.SellCode ?? "";
                parameters[parameterIndex++].Value = model.StockCode ?? "";
                parameters[parameterIndex++].Value = model.StockAttr ?? "";
                parameters[parameterIndex++].Value = model.ItemName;
                parameters[parameterIndex++].Value = model.GoodsPicUrl ?? "";
                // Prices, fee and count are value fields on the model and are copied directly with
                // no defaulting.
                parameters[parameterIndex++].Value = model.DealPrice;
                parameters[parameterIndex++].Value = model.AdjustPrice;
                parameters[parameterIndex++].Value = model.DiscountFee;
                parameters[parameterIndex++].Value = model.DealCount;
                parameters[parameterIndex++].Value = model.RefundState ?? "";
                parameters[parameterIndex++].Value = model.RefundStateDesc ?? "";
                parameters[parameterIndex++].Value = model.OriginalName ?? "";
                parameters[parameterIndex++].Value = model.ItemMeal ?? "";
                parameters[parameterIndex++].Value = model.Status ?? "";

                // The id query goes into the same command text because LAST_INSERT_ID() is scoped
                // to the connection, so it must run on the connection that did the insert.
                strSql.Append(";");
                // LAST_INSERT_ID() gives the same value on every row the SELECT produces, and
                // LIMIT 1 keeps one of them. For example, if the insert is assigned OrderId 57,
                // the scalar returned is 57. The table holds at least the row just inserted, so a
                // row is always there to select.
                strSql.Append("SELECT LAST_INSERT_ID() FROM `Order` limit 1;");
                // The insert runs while the object from GetMySqlWriteLock_MainDB is held; the
                // using block disposes it as soon as the scalar comes back, including when the
                // call throws.
                using (var mySqlLockObj = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    // The id comes back as a 64-bit value. One above Int32.MaxValue makes
                    // Convert.ToInt32 throw an OverflowException, which the catch below turns into
                    // -1.
                    return Convert.ToInt32(obj);
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, not the stack trace. Callers must test for -1 before
                // treating the result as an OrderId, because a failed insert and a failed id read
                // look the same.
                Logger.Error(ex.Message);
                return -1;
            }
        }
        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(Zenmetra.Models.OrderInfo model, MySqlTransaction trans)
        {
            // Transactional form of Add: the same INSERT runs on the transaction's connection, but
            // no id is read back and no write-lock object is taken, because the caller's
            // transaction governs the connection.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into `Order` (");
            strSql.Append("TradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,`OriginalName`,`ItemMeal`,`Status`)");
            strSql.Append(" values (");
            strSql.Append("@TradeId,@OrderNo,@ItemCode,@SellCode,@StockCode,@StockAttr,@ItemName,@GoodsPicUrl,@DealPrice,@AdjustPrice,@DiscountFee,@DealCount,@RefundState,@RefundStateDesc,@OriginalName,@ItemMeal,@Status)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
					new MySqlParameter("@OrderNo", MySqlDbType.String,100),
					new MySqlParameter("@ItemCode", MySqlDbType.String,50),
					new MySqlParameter("@SellCode", MySqlDbType.String),
					new MySqlParameter("@StockCode", MySqlDbType.String),
					new MySqlParameter("@StockAttr", MySqlDbType.String,255),
					new MySqlParameter("@ItemName", MySqlDbType.String,255),
					new MySqlParameter("@GoodsPicUrl", MySqlDbType.String,255),
					new MySqlParameter("@DealPrice", MySqlDbType.Double),
					new MySqlParameter("@AdjustPrice", MySqlDbType.Double),
					new MySqlParameter("@DiscountFee", MySqlDbType.Double),
					new MySqlParameter("@DealCount", MySqlDbType.Int64,4),
					new MySqlParameter("@RefundState", MySqlDbType.String,50),
					new MySqlParameter("@RefundStateDesc", MySqlDbType.String,100),
                    new MySqlParameter("@OriginalName", MySqlDbType.String),
                    new MySqlParameter("@ItemMeal", MySqlDbType.String),
                    new MySqlParameter("@Status", MySqlDbType.String)};
            try
            {
                Int32 parameterIndex = 0;
                parameters[parameterIndex++].Value = model.TradeId;
                parameters[parameterIndex++].Value = model.OrderNo;
                parameters[parameterIndex++].Value = model.ItemCode ?? "";
                parameters[parameterIndex++].Value = model.SellCode ?? "";
                parameters[parameterIndex++].Value = model.StockCode ?? "";
                parameters[parameterIndex++].Value = model.StockAttr ?? "";
                parameters[parameterIndex++].Value = model.ItemName;
                parameters[parameterIndex++].Value = model.GoodsPicUrl ?? "";
                parameters[parameterIndex++].Value = model.DealPrice;
                parameters[parameterIndex++].Value = model.AdjustPrice;
                parameters[parameterIndex++].Value = model.DiscountFee;
                parameters[parameterIndex++].Value = model.DealCount;
                parameters[parameterIndex++].Value = model.RefundState ?? "";
                parameters[parameterIndex++].Value = model.RefundStateDesc ?? "";
                parameters[parameterIndex++].Value = model.OriginalName ?? "";
                parameters[parameterIndex++].Value = model.ItemMeal ?? "";
                parameters[parameterIndex++].Value = model.Status ?? "";

                // Runs inside the caller's transaction, so the row is only kept if the caller
                // commits; a later rollback removes it.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // Logs and rethrows so the caller can roll back the transaction; unlike the other
                // Add, no -1 is returned.
                Logger.Error(ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Zenmetra.Models.OrderInfo model)
        {
            // Overwrites every column of the row with this OrderId from the model, so the model
            // must be fully populated. A model from GetStockAttrByTradeIds, which fills only
            // TradeId, SellCode and StockAttr, would store "" or 0 in all other columns. No row
            // matching OrderId is not an error; nothing is changed.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update `Order` set ");
            strSql.Append("TradeId=@TradeId,");
            strSql.Append("OrderNo=@OrderNo,");
            strSql.Append("ItemCode=@ItemCode,");
            strSql.Append("SellCode=@SellCode,");
            strSql.Append("StockCode=@StockCode,");
            strSql.Append("StockAttr=@StockAttr,");
            strSql.Append("ItemName=@ItemName,");
            strSql.Append("GoodsPicUrl=@GoodsPicUrl,");
            strSql.Append("DealPrice=@DealPrice,");
            strSql.Append("AdjustPrice=@AdjustPrice,");
            strSql.Append("DiscountFee=@DiscountFee,");
            strSql.Append("DealCount=@DealCount,");
            strSql.Append("RefundState=@RefundState,");
            strSql.Append("RefundStateDesc=@RefundStateDesc,");
            strSql.Append("OriginalName=@OriginalName,");
            strSql.Append("ItemMeal=@ItemMeal,");
            strSql.Append("Status=@Status");
            strSql.Append(" where OrderId=@OrderId ");
            // OrderId is the last parameter because it feeds the WHERE clause after all SET
            // values; its assignment is likewise the last one below.
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
					new MySqlParameter("@OrderNo", MySqlDbType.String,100),
					new MySqlParameter("@ItemCode", MySqlDbType.String,50),
					new MySqlParameter("@SellCode", MySqlDbType.String,50),
					new MySqlParameter("@StockCode", MySqlDbType.String,50),
					new MySqlParameter("@StockAttr", MySqlDbType.String,255),
					new MySqlParameter("@ItemName", MySqlDbType.String,255),
					new MySqlParameter("@GoodsPicUrl", MySqlDbType.String,255),
					new MySqlParameter("@DealPrice", MySqlDbType.Double),
					new MySqlParameter("@AdjustPrice", MySqlDbType.Double),
					new MySqlParameter("@DiscountFee", MySqlDbType.Double),
					new MySqlParameter("@DealCount", MySqlDbType.Int64,4),
					new MySqlParameter("@RefundState", MySqlDbType.String,50),
					new MySqlParameter("@RefundStateDesc", MySqlDbType.String,100),
                    new MySqlParameter("@OriginalName", MySqlDbType.String),
                    new MySqlParameter("@ItemMeal", MySqlDbType.String),
                    new MySqlParameter("@Status", MySqlDbType.String),
					new MySqlParameter("@OrderId", MySqlDbType.Int64)};
            try
            {
                Int32 parameterIndex = 0;
                // Same positional assignment as in Add, with OrderId appended as the eighteenth
                // value.
                parameters[parameterIndex++].Value = model.TradeId;
                parameters[parameterIndex++].Value = model.OrderNo;
                parameters[parameterIndex++].Value = model.ItemCode ?? "";
                parameters[parameterIndex++].Value = model.SellCode ?? "";
                parameters[parameterIndex++].Value = model.StockCode ?? "";
                parameters[parameterIndex++].Value = model.StockAttr ?? "";
                parameters[parameterIndex++].Value = model.ItemName;
                parameters[parameterIndex++].Value = model.GoodsPicUrl ?? "";
                parameters[parameterIndex++].Value = model.DealPrice;
                parameters[parameterIndex++].Value = model.AdjustPrice;
                parameters[parameterIndex++].Value = model.DiscountFee;
                parameters[parameterIndex++].Value = model.DealCount;
                parameters[parameterIndex++].Value = model.RefundState ?? "";
                parameters[parameterIndex++].Value = model.RefundStateDesc ?? "";
                parameters[parameterIndex++].Value = model.OriginalName ?? "";
                parameters[parameterIndex++].Value = model.ItemMeal ?? "";
                parameters[parameterIndex++].Value = model.Status ?? "";
                parameters[parameterIndex++].Value = model.OrderId;

                // The UPDATE runs while the write-lock object is held; it is disposed at the end
                // of the using block whether or not the statement succeeds.
                using (var mySqlLockObj = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                // Logs only the message and rethrows, so failures reach the caller.
                Logger.Error(ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(Zenmetra.Models.OrderInfo model, MySqlTransaction trans)
        {
            // Transactional form of Update: identical statement and parameter order, run on the
            // caller's transaction without taking the write-lock object.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update `Order` set ");
            strSql.Append("TradeId=@TradeId,");
            strSql.Append("OrderNo=@OrderNo,");
            strSql.Append("ItemCode=@ItemCode,");
            strSql.Append("SellCode=@SellCode,");
            strSql.Append("StockCode=@StockCode,");
            strSql.Append("StockAttr=@StockAttr,");
            strSql.Append("ItemName=@ItemName,");
            strSql.Append("GoodsPicUrl=@GoodsPicUrl,");
            strSql.Append("DealPrice=@DealPrice,");
            strSql.Append("AdjustPrice=@AdjustPrice,");
            strSql.Append("DiscountFee=@DiscountFee,");
            strSql.Append("DealCount=@DealCount,");
            strSql.Append("RefundState=@RefundState,");
            strSql.Append("RefundStateDesc=@RefundStateDesc,");
            strSql.Append("OriginalName=@OriginalName,");
            strSql.Append("ItemMeal=@ItemMeal,");
            strSql.Append("Status=@Status");
            strSql.Append(" where OrderId=@OrderId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
					new MySqlParameter("@OrderNo", MySqlDbType.String,100),
					new MySqlParameter("@ItemCode", MySqlDbType.String,50),
					new MySqlParameter("@SellCode", MySqlDbType.String,50),
					new MySqlParameter("@StockCode", MySqlDbType.String,50),
					new MySqlParameter("@StockAttr", MySqlDbType.String,255),
					new MySqlParameter("@ItemName", MySqlDbType.String,255),
					new MySqlParameter("@GoodsPicUrl", MySqlDbType.String,255),
					new MySqlParameter("@DealPrice", MySqlDbType.Double),
					new MySqlParameter("@AdjustPrice", MySqlDbType.Double),
					new MySqlParameter("@DiscountFee", MySqlDbType.Double),
					new MySqlParameter("@DealCount", MySqlDbType.Int64,4),
					new MySqlParameter("@RefundState", MySqlDbType.String,50),
					new MySqlParameter("@RefundStateDesc", MySqlDbType.String,100),
                    new MySqlParameter("@OriginalName", MySqlDbType.String),
                    new MySqlParameter("@ItemMeal", MySqlDbType.String),
                    new MySqlParameter("@Status", MySqlDbType.String),
					new MySqlParameter("@OrderId", MySqlDbType.Int64)};
            try
            {
                Int32 parameterIndex = 0;
                parameters[parameterIndex++].Value = model.TradeId;
                parameters[parameterIndex++].Value = model.OrderNo;
                parameters[parameterIndex++].Value = model.ItemCode ?? "";
                parameters[parameterIndex++].Value = model.SellCode ?? "";
                parameters[parameterIndex++].Value = model.StockCode ?? "";
                parameters[parameterIndex++].Value = model.StockAttr ?? "";
                parameters[parameterIndex++].Value = model.ItemName;
                parameters[parameterIndex++].Value = model.GoodsPicUrl ?? "";
                parameters[parameterIndex++].Value = model.DealPrice;
                parameters[parameterIndex++].Value = model.AdjustPrice;
                parameters[parameterIndex++].Value = model.DiscountFee;
                parameters[parameterIndex++].Value = model.DealCount;
                parameters[parameterIndex++].Value = model.RefundState ?? "";
                parameters[parameterIndex++].Value = model.RefundStateDesc ?? "";
                parameters[parameterIndex++].Value = model.OriginalName ?? "";
                parameters[parameterIndex++].Value = model.ItemMeal ?? "";
                parameters[parameterIndex++].Value = model.Status ?? "";
                parameters[parameterIndex++].Value = model.OrderId;

                // Executes on the transaction's connection; the change is kept only if the caller
                // commits.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // Rethrows after logging so the caller can roll back.
                Logger.Error(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void DeleteByTradeId(int tradeId)
        {
            try
            {
                // Removes every row of the trade, not just one; a trade with no rows deletes
                // nothing and does not throw.
                string strSql = "DELETE FROM `Order` WHERE `TradeId`=@TradeId ";
                MySqlParameter[] parameters = { new MySqlParameter("@TradeId", MySqlDbType.Int64)};
                // The int trade id widens to the Int64 parameter.
                parameters[0].Value = tradeId;
                // The delete runs while the write-lock object is held, the same pattern as the
                // other writes that are not transactional.
                using (var mySqlLockObj = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameters);
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text, stack trace included, then rethrows.
                Logger.Error(ex.ToString());
                throw ex;
            }
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int OrderId)
        {

            // Deletes at most the one row with this OrderId. This method has no try/catch, so any
            // exception reaches the caller without a log entry.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from `Order` ");
            strSql.Append(" where OrderId=@OrderId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@OrderId", MySqlDbType.Int64,4)			};
            parameters[0].Value = OrderId;
            // The write-lock object is held across the statement and disposed at block exit even
            // if the delete throws.
            using (var mySqlLockObj = DbAccess.GetMySqlWriteLock_MainDB())
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            }
        }

        /// <summary>
        /// Deletes the rows that match both TradeId and OrderNo inside the caller's transaction,
        /// with no write-lock object. This overload takes an int trade id, while the overload
        /// without a transaction takes a long.
        /// </summary>
        public void DeleteBy(int tradeId, string orderNo, MySqlTransaction trans)
        {
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
                    new MySqlParameter("@OrderNo", MySqlDbType.String)
                    };
            parameters[0].Value = tradeId;
            parameters[1].Value = orderNo;
            try
            {
                string strSql = "DELETE FROM `Order` WHERE `TradeId` = @TradeId AND `OrderNo` = @OrderNo";
                // Runs on the transaction's connection; the caller decides whether the deletion is
                // committed.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Same two-key delete without a transaction; it runs on its own connection inside the
        /// write-lock block and takes a long trade id.
        /// </summary>
        public void DeleteBy(long tradeId, string orderNo)
        {
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
                    new MySqlParameter("@OrderNo", MySqlDbType.String)
                    };
            parameters[0].Value = tradeId;
            parameters[1].Value = orderNo;
            try
            {
                string strSql = "DELETE FROM `Order` WHERE `TradeId` = @TradeId AND `OrderNo` = @OrderNo";
                using (var mySqlLockObj = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// 获取子订单
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="orderNo"></param>
        /// <param name="trans"></param>
        public OrderInfo GetBy(long tradeId, string orderNo, MySqlTransaction trans)
        {
            // Starts null and stays null when no row matches, so callers must test for null before
            // use.
            OrderInfo model = null;
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
                    new MySqlParameter("@OrderNo", MySqlDbType.String)
                    };
            parameters[0].Value = tradeId;
            parameters[1].Value = orderNo;
            try
            {
                string strSql = "SELECT OrderId,TradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,`OriginalName`,`ItemMeal`,`Status` FROM `Order` WHERE `TradeId` = @TradeId AND `OrderNo` = @OrderNo";
                // The reader runs on the transaction's connection, so it can see rows the same
                // transaction inserted or changed but has not yet committed.
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(trans, CommandType.Text, strSql.ToString(), parameters))
                {
                    // Reads one row only. If several rows share the same TradeId and OrderNo, the
                    // first one the server returns is mapped and the rest are ignored.
                    if (dr.Read())
                    {
                        model = new OrderInfo();
                        // Ids and count are read with GetInt, prices with GetDouble and text with
                        // GetString, each by column name, so the order of columns in the SELECT
                        // does not matter here.
                        model.OrderId = MySqlHelperUtil.GetInt(dr, "OrderId");
                        model.TradeId = MySqlHelperUtil.GetInt(dr, "TradeId");
                        model.OrderNo = MySqlHelperUtil.GetString(dr, "OrderNo");
                        model.ItemCode = MySqlHelperUtil.GetString(dr, "ItemCode");
                        model.SellCode = MySqlHelperUtil.GetString(dr, "SellCode");
                        model.StockCode = MySqlHelperUtil.GetString(dr, "StockCode");
                        model.StockAttr = MySqlHelperUtil.GetString(dr, "StockAttr");
                        model.ItemName = MySqlHelperUtil.GetString(dr, "ItemName");
                        model.GoodsPicUrl = MySqlHelperUtil.GetString(dr, "GoodsPicUrl");
                        model.DealPrice = MySqlHelperUtil.GetDouble(dr, "DealPrice");
                        model.AdjustPrice = MySqlHelperUtil.GetDouble(dr, "AdjustPrice");
                        model.DiscountFee = MySqlHelperUtil.GetDouble(dr, "DiscountFee");
                        model.DealCount = MySqlHelperUtil.GetInt(dr, "DealCount");
                        model.RefundState = MySqlHelperUtil.GetString(dr, "RefundState");
                        model.RefundStateDesc = MySqlHelperUtil.GetString(dr, "RefundStateDesc");
                        model.OriginalName = MySqlHelperUtil.GetString(dr, "OriginalName");
                        model.ItemMeal = MySqlHelperUtil.GetString(dr, "ItemMeal");
                        model.Status = MySqlHelperUtil.GetString(dr, "Status");
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return model;
        }

        /// <summary>
        /// 获取子订单
        /// </summary>
        /// <param name="tradeId"></param>
        /// <param name="orderNo"></param>
        public OrderInfo GetBy(long tradeId, string orderNo)
        {
            // Same lookup as the transactional overload but on a fresh connection from the
            // connection string, so it sees only committed data.
            OrderInfo model = null;
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
                    new MySqlParameter("@OrderNo", MySqlDbType.String)
                    };
            parameters[0].Value = tradeId;
            parameters[1].Value = orderNo;
            try
            {
                string strSql = "SELECT OrderId,TradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,`OriginalName`,`ItemMeal`,`Status` FROM `Order` WHERE `TradeId` = @TradeId AND `OrderNo` = @OrderNo";
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                    // As with the transactional overload, only the first matching row is mapped,
                    // and null is returned when none matches.
                    if (dr.Read())
                    {
                        model = new OrderInfo();
                        model.OrderId = MySqlHelperUtil.GetInt(dr, "OrderId");
                        model.TradeId = MySqlHelperUtil.GetInt(dr, "TradeId");
                        model.OrderNo = MySqlHelperUtil.GetString(dr, "OrderNo");
                        model.ItemCode = MySqlHelperUtil.GetString(dr, "ItemCode");
                        model.SellCode = MySqlHelperUtil.GetString(dr, "SellCode");
                        model.StockCode = MySqlHelperUtil.GetString(dr, "StockCode");
                        model.StockAttr = MySqlHelperUtil.GetString(dr, "StockAttr");
                        model.ItemName = MySqlHelperUtil.GetString(dr, "ItemName");
                        model.GoodsPicUrl = MySqlHelperUtil.GetString(dr, "GoodsPicUrl");
                        model.DealPrice = MySqlHelperUtil.GetDouble(dr, "DealPrice");
                        model.AdjustPrice = MySqlHelperUtil.GetDouble(dr, "AdjustPrice");
                        model.DiscountFee = MySqlHelperUtil.GetDouble(dr, "DiscountFee");
                        model.DealCount = MySqlHelperUtil.GetInt(dr, "DealCount");
                        model.RefundState = MySqlHelperUtil.GetString(dr, "RefundState");
                        model.RefundStateDesc = MySqlHelperUtil.GetString(dr, "RefundStateDesc");
                        model.OriginalName = MySqlHelperUtil.GetString(dr, "OriginalName");
                        model.ItemMeal = MySqlHelperUtil.GetString(dr, "ItemMeal");
                        model.Status = MySqlHelperUtil.GetString(dr, "Status");
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return model;
        }
        /// <summary>
        /// 获取子订单中的有效订单Id。（主订单Id）
        /// </summary>
        /// <param name="tradeId"></param>
        /// <returns></returns>
        public List<long> GetBy(int tradeId)
        {
            // Collects the OrderNo values of a trade that are numeric and returns them as longs.
            List<long> orderIdList = new List<long>();
            try
            {
                // Only OrderNo is selected; the int trade id is joined straight into the SQL text
                // instead of being passed as a parameter.
                string strSql = string.Concat("SELECT OrderNo FROM `Order` WHERE TradeId = ",tradeId);
                DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql);
                // A null DataSet or one without tables leaves the list empty instead of throwing.
                if (ds != null && ds.Tables.Count > 0)
                {
                    string strValue;
                    foreach (DataRow dr in ds.Tables[0].Select())
                    {
                        // Rows whose OrderNo is DBNull are skipped before ToString, so they do not
                        // add an entry.
                        if (dr["OrderNo"] != null && dr["OrderNo"] != DBNull.Value)
                        {
                            strValue = dr["OrderNo"].ToString();
                            // Keeps only values that Ext_IsNumeric accepts. For example, rows
                            // "1001", "A-7" and "2002" yield [1001, 2002].
                            if (strValue.Ext_IsNumeric())
                            {
                                orderIdList.Add(Convert.ToInt64(strValue));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from Convert.ToInt64 on an accepted value it cannot
                // parse, is logged without being rethrown. The list built up to that point is
                // returned, so a partial list and a complete one look the same.
                Logger.Error(ex.ToString());
            }
            return orderIdList;
        }

        /// <summary>
        /// 获取指定的子订单，现在用API获取订单，所以不用了。
        /// </summary>
        /// <returns></returns>
        [Obsolete("获取指定的子订单，现在用API获取订单，所以不用了。", true)]
        public OrderInfo GetBy(int tradeId, string originalName, string stockAttr)
        {
            // The Obsolete attribute with error set to true makes any call to this overload a
            // compile error; the body still matches rows by TradeId, OriginalName and StockAttr.
            OrderInfo model = null;
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64),
                    new MySqlParameter("@OriginalName", MySqlDbType.String),
                    new MySqlParameter("@StockAttr", MySqlDbType.String),};

            parameters[0].Value = tradeId;
            parameters[1].Value = originalName;
            // A null stockAttr becomes "", which matches rows stored through Add, where a null
            // StockAttr is also written as "".
            parameters[2].Value = (stockAttr == null) ? "" : stockAttr;

            try
            {
                string strSql = "SELECT OrderId,TradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,`OriginalName`,`ItemMeal`,`Status` FROM `Order` WHERE `TradeId` = @TradeId AND `OriginalName` = @OriginalName AND `StockAttr` = @StockAttr";
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                    // Only the first matching row is mapped; null is returned when none matches.
                    if (dr.Read())
                    {
                        model = new OrderInfo();
                        model.OrderId = MySqlHelperUtil.GetInt(dr, "OrderId");
                        model.TradeId = MySqlHelperUtil.GetInt(dr, "TradeId");
                        model.OrderNo = MySqlHelperUtil.GetString(dr, "OrderNo");
                        model.ItemCode = MySqlHelperUtil.GetString(dr, "ItemCode");
                        model.SellCode = MySqlHelperUtil.GetString(dr, "SellCode");
                        model.StockCode = MySqlHelperUtil.GetString(dr, "StockCode");
                        model.StockAttr = MySqlHelperUtil.GetString(dr, "StockAttr");
                        model.ItemName = MySqlHelperUtil.GetString(dr, "ItemName");
                        model.GoodsPicUrl = MySqlHelperUtil.GetString(dr, "GoodsPicUrl");
                        model.DealPrice = MySqlHelperUtil.GetDouble(dr, "DealPrice");
                        model.AdjustPrice = MySqlHelperUtil.GetDouble(dr, "AdjustPrice");
                        model.DiscountFee = MySqlHelperUtil.GetDouble(dr, "DiscountFee");
                        model.DealCount = MySqlHelperUtil.GetInt(dr, "DealCount");
                        model.RefundState = MySqlHelperUtil.GetString(dr, "RefundState");
                        model.RefundStateDesc = MySqlHelperUtil.GetString(dr, "RefundStateDesc");
                        model.OriginalName = MySqlHelperUtil.GetString(dr, "OriginalName");
                        model.ItemMeal = MySqlHelperUtil.GetString(dr, "ItemMeal");
                        model.Status = MySqlHelperUtil.GetString(dr, "Status");
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return model;
        }

        /// <summary>
        /// Returns every row of the trade as a separate OrderInfo, or an empty list when none
        /// match; errors are logged and rethrown.
        /// </summary>
        public List<OrderInfo> GetByTradeId(int tradeId)
        {
            List<OrderInfo> list = new List<OrderInfo>();
            OrderInfo model = null;
            MySqlParameter[] parameters = {
					new MySqlParameter("@TradeId", MySqlDbType.Int64) };

            parameters[0].Value = tradeId;
            try
            {
                string strSql = "SELECT OrderId,TradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,`OriginalName`,`ItemMeal`,`Status` FROM `Order` WHERE `TradeId` = @TradeId";
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters))
                {
                    while (dr.Read())
                    {
                        // A fresh OrderInfo is made on each pass. Reusing one instance would fill
                        // the list with repeated references to a single object holding only the
                        // last row's values.
                        model = new OrderInfo();
                        model.OrderId = MySqlHelperUtil.GetInt(dr, "OrderId");
                        model.TradeId = MySqlHelperUtil.GetInt(dr, "TradeId");
                        model.OrderNo = MySqlHelperUtil.GetString(dr, "OrderNo");
                        model.ItemCode = MySqlHelperUtil.GetString(dr, "ItemCode");
                        model.SellCode = MySqlHelperUtil.GetString(dr, "SellCode");
                        model.StockCode = MySqlHelperUtil.GetString(dr, "StockCode");
                        model.StockAttr = MySqlHelperUtil.GetString(dr, "StockAttr");
                        model.ItemName = MySqlHelperUtil.GetString(dr, "ItemName");
                        model.GoodsPicUrl = MySqlHelperUtil.GetString(dr, "GoodsPicUrl");
                        model.DealPrice = MySqlHelperUtil.GetDouble(dr, "DealPrice");
                        model.AdjustPrice = MySqlHelperUtil.GetDouble(dr, "AdjustPrice");
                        model.DiscountFee = MySqlHelperUtil.GetDouble(dr, "DiscountFee");
                        model.DealCount = MySqlHelperUtil.GetInt(dr, "DealCount");
                        model.RefundState = MySqlHelperUtil.GetString(dr, "RefundState");
                        model.RefundStateDesc = MySqlHelperUtil.GetString(dr, "RefundStateDesc");
                        model.OriginalName = MySqlHelperUtil.GetString(dr, "OriginalName");
                        model.ItemMeal = MySqlHelperUtil.GetString(dr, "ItemMeal");
                        model.Status = MySqlHelperUtil.GetString(dr, "Status");
                        list.Add(model);
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return list;
        }

        /// <summary>
        /// 根据订单编号获取子订单的产品属性信息
        /// </summary>
        public Dictionary<int, List<OrderInfo>> GetStockAttrByTradeIds(string tradeIds)
        {
            // Groups the SellCode and StockAttr of each row under its TradeId, for any number of
            // trades given as one comma-separated string.
            Dictionary<int, List<OrderInfo>> dBList = new Dictionary<int, List<OrderInfo>>();
            OrderInfo model = null;
            try
            {
                List<long> idList = new List<long>();
                // A null input becomes "", whose single empty token fails to parse. Tokens are
                // trimmed and any that are not a valid long are skipped, so "12, x,34," yields
                // [12, 34].
                foreach (string id in (tradeIds ?? "").Split(','))
                {
                    long idValue;
                    if (long.TryParse(id.Trim(), out idValue))
                    {
                        idList.Add(idValue);
                    }
                }
                // With no valid ids the empty dictionary is returned before any query; an IN list
                // with nothing in it would not be valid SQL.
                if (idList.Count == 0)
                {
                    return dBList;
                }
                // Only the parsed long values are joined into the IN list. For [12, 34] the
                // statement ends with `TradeId` in (12,34); repeated ids simply repeat in the
                // list.
                string strSql = string.Format("SELECT TradeId,SellCode,StockAttr FROM `Order` WHERE `TradeId` in ({0})", string.Join(",", idList));
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    while (dr.Read())
                    {
                        model = new OrderInfo();
                        // Only TradeId, SellCode and StockAttr are filled; every other field keeps
                        // its default, so these models must not be passed to Update.
                        model.TradeId = MySqlHelperUtil.GetInt(dr, "TradeId");
                        model.SellCode = MySqlHelperUtil.GetString(dr, "SellCode");
                        model.StockAttr = MySqlHelperUtil.GetString(dr, "StockAttr");
                        // The key is the int TradeId read from the row. Rows of the same trade
                        // append to one list, and a trade with no rows gets no key at all instead
                        // of an empty list.
                        if (dBList.ContainsKey(model.TradeId))
                        {
                            var tempList = dBList[model.TradeId];
                            tempList.Add(model);
                        }
                        else
                        {
                            var tempList = new List<OrderInfo>();
                            tempList.Add(model);
                            dBList.Add(model.TradeId, tempList);
                        }
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
            return dBList;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.OrderInfo GetModel(int OrderId)
        {

            // Loads one row by OrderId through a DataSet instead of a reader; there is no
            // try/catch, so parse and database errors reach the caller unlogged.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select OrderId,TradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,`OriginalName`,`ItemMeal`,`Status` from `Order` ");
            strSql.Append(" where OrderId=@OrderId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@OrderId", MySqlDbType.Int64)			};
            parameters[0].Value = OrderId;

            // The model is created before the query, but it is only returned when a row is found;
            // otherwise null is returned.
            Zenmetra.Models.OrderInfo model = new Zenmetra.Models.OrderInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // DBNull turns into "" through ToString, so this check leaves OrderId at its
                // default when the column is empty.
                if (ds.Tables[0].Rows[0]["OrderId"].ToString() != "")
                {
                    model.OrderId = int.Parse(ds.Tables[0].Rows[0]["OrderId"].ToString());
                }
                // TradeId is parsed without that check: a DBNull TradeId gives "", and
                // int.Parse("") throws a FormatException that propagates from this method.
                model.TradeId = int.Parse(ds.Tables[0].Rows[0]["TradeId"].ToString());
                model.OrderNo = ds.Tables[0].Rows[0]["OrderNo"].ToString();
                model.ItemCode = ds.Tables[0].Rows[0]["ItemCode"].ToString();
                model.SellCode = ds.Tables[0].Rows[0]["SellCode"].ToString();
                model.StockCode = ds.Tables[0].Rows[0]["StockCode"].ToString();
                model.StockAttr = ds.Tables[0].Rows[0]["StockAttr"].ToString();
                model.ItemName = ds.Tables[0].Rows[0]["ItemName"].ToString();
                model.GoodsPicUrl = ds.Tables[0].Rows[0]["GoodsPicUrl"].ToString();
                // The three prices are also converted without a check, so an empty value throws
                // the same way instead of becoming zero.
                model.DealPrice = Convert.ToDouble(ds.Tables[0].Rows[0]["DealPrice"].ToString());
                model.AdjustPrice = Convert.ToDouble(ds.Tables[0].Rows[0]["AdjustPrice"].ToString());
                model.DiscountFee = Convert.ToDouble(ds.Tables[0].Rows[0]["DiscountFee"].ToString());
                // DealCount has the same empty-string check as OrderId and stays at its default
                // when the column is null.
                if (ds.Tables[0].Rows[0]["DealCount"].ToString() != "")
                {
                    model.DealCount = int.Parse(ds.Tables[0].Rows[0]["DealCount"].ToString());
                }
                model.RefundState = ds.Tables[0].Rows[0]["RefundState"].ToString();
                model.RefundStateDesc = ds.Tables[0].Rows[0]["RefundStateDesc"].ToString();
                // The last three text fields use the GetString helper overload that takes a
                // DataRow, while the fields above use plain ToString.
                model.OriginalName = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "OriginalName");
                model.ItemMeal = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "ItemMeal");
                model.Status = MySqlHelperUtil.GetString(ds.Tables[0].Rows[0], "Status");
                return model;
            }
            else
            {
                // No matching row gives null, like the GetBy overloads.
                return null;
            }
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // Returns every column for the rows selected by strWhere, as a DataSet.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select OrderId,TradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,`OriginalName`,`ItemMeal`,`Status` ");
            strSql.Append(" FROM `Order` ");
            // strWhere must not be null, since Trim is called on it first and a null would throw
            // NullReferenceException. An empty or blank string adds no WHERE, so every row is
            // returned.
            if (!string.IsNullOrEmpty(strWhere.Trim()))
            {
                // The condition is appended verbatim as MySQL text; for example "TradeId=5"
                // produces " FROM `Order`  where TradeId=5".
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }


        /// <summary>
        /// 清除订单表的资料
        /// </summary>
        public int ClearOrder()
        {
            // Deletes every row in the table. Unlike the other writes that are not transactional,
            // it takes no write-lock object.
            string strSql = "Delete From `Order`";
            try
            {
                // Returns whatever ExecuteNonQuery reports for the statement.
                return MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
            }
            catch (Exception ex)
            {
                // A failure is logged by message only and reported as -1.
                Logger.Error(ex.Message);
                return -1;
            }
        }

        /// <summary>
        /// 获取商品名称，没有指定数量，则获得所有。
        /// </summary>
        /// <param name="count">商品数量</param>
        /// <returns></returns>
        public string[] GetGoodsTitles(int count)
        {
            // Collects the distinct OriginalName values into an array, either all of them or at
            // most count.
            List<string> list = new List<string>();
            try
            {
                string strSql;
                // Any count below 1, zero and negatives included, selects every distinct name.
                if (count < 1)
                {
                    strSql = "SELECT DISTINCT `OriginalName` FROM `Order`";
                }
                else
                {
                    // LIMIT caps the result, so count 5 gives at most five names; with no ORDER
                    // BY, which names are returned is not fixed by the query.
                    strSql = string.Format("SELECT DISTINCT `OriginalName` FROM `Order` Limit {0}", count);
                }
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    while (dr.Read())
                    {
                        // A name may appear once as null if any rows store a null OriginalName,
                        // depending on what GetString returns for DBNull.
                        list.Add(MySqlHelperUtil.GetString(dr, "OriginalName"));
                    }
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the caller gets the names read before the
                // failure, which may be none.
                Logger.Error(ex.ToString());
            }
            return list.ToArray();
        }

        #endregion  BasicMethod
    }
}
