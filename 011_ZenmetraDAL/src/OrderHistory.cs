/*
 * Reads and writes rows of the MySQL orderhistory table, converting each row to an
 * OrderHistoryInfo and back. Reads go straight to the DbAccess.BelrariaConnString connection
 * string. The writes that take no transaction argument run while holding the disposable lock from
 * DbAccess.GetMySqlWriteLock_MainDB. The overloads that take a MySqlTransaction run on the
 * caller's transaction without that lock. Insert and update share the same seventeen data columns,
 * and their positional parameter arrays must stay in the same order as the value assignments,
 * while failures are handled differently per method: logged and turned into a default, logged and
 * rethrown, or passed through untouched.
 */
using System;
using System.Data;
using System.Reflection;
using System.Text;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
    /// <summary>
    /// The class holds no instance fields, so each method depends only on its arguments and the
    /// static DbAccess settings, and instances can be created freely or shared.
    /// </summary>
    public class OrderHistory
    {
        /// <summary>
        /// One logger is shared by the whole class and named after the declaring type, found by
        /// reflection when the type initializes; every catch block here writes only the exception
        /// message to it, not the stack trace.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns every orderhistory row whose HisTradeId equals the argument, one
        /// OrderHistoryInfo per row in the order the reader yields them; no match gives an empty
        /// list, never null.
        /// </summary>
        public System.Collections.Generic.List<OrderHistoryInfo> GetTradeDetailsByTradeId(int HisTradeId)
        {
            // The id is an int, so formatting it into the text yields only digits and an optional
            // minus sign, for example 42 gives "... where `HisTradeId` = 42"; select * means the
            // mapping below depends on column names, not positions.
            string sql = string.Format("select * From `OrderHistory` where `HisTradeId` = {0}", HisTradeId);
            var orderhistorys = new System.Collections.Generic.List<OrderHistoryInfo>();
            // The variable is reused across loop passes, but a new instance is assigned on each
            // pass before being added, so list entries do not share state.
            OrderHistoryInfo model = null;
            try
            {
                // The using block disposes the reader even if a mapping step throws; the outer
                // catch then logs and returns whatever was collected up to that point.
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql))
                {
                    while (dr.Read())
                    {
                        // A fresh object per row is required; reusing one instance would leave
                        // every list entry pointing at the values of the last row read.
                        model = new OrderHistoryInfo();

                        // Each column is read by name through the MySqlHelperUtil getters, so what
                        // a field holds when the column is NULL depends on those helpers.
                        model.AdjustPrice = MySqlHelperUtil.GetDouble(dr, "AdjustPrice");
                        model.DealCount = MySqlHelperUtil.GetInt(dr, "DealCount");
                        model.DealPrice = MySqlHelperUtil.GetDouble(dr, "DealPrice");
                        model.DiscountFee = MySqlHelperUtil.GetDouble(dr, "DiscountFee");
                        model.GoodsPicUrl = MySqlHelperUtil.GetString(dr, "GoodsPicUrl");
                        model.ItemCode = MySqlHelperUtil.GetString(dr, "ItemCode");
                        model.ItemMeal = MySqlHelperUtil.GetString(dr, "ItemMeal");
                        model.ItemName = MySqlHelperUtil.GetString(dr, "ItemName");
                        model.OrderId = MySqlHelperUtil.GetInt(dr, "OrderId");
                        model.OrderNo = MySqlHelperUtil.GetString(dr, "OrderNo");
                        model.OriginalName = MySqlHelperUtil.GetString(dr, "OriginalName");
                        model.RefundState = MySqlHelperUtil.GetString(dr, "RefundState");
                        model.RefundStateDesc = MySqlHelperUtil.GetString(dr, "RefundStateDesc");
                        model.SellCode = MySqlHelperUtil.GetString(dr, "SellCode");
                        model.Status = MySqlHelperUtil.GetString(dr, "Status");
                        model.StockAttr = MySqlHelperUtil.GetString(dr, "StockAttr");
                        model.StockCode = MySqlHelperUtil.GetString(dr, "StockCode");
                        // Because of the where filter, this value equals the method argument on
                        // every row returned.
                        model.HisTradeId = MySqlHelperUtil.GetInt(dr, "HisTradeId");
                        orderhistorys.Add(model);
                    }
                    // The reader is closed explicitly here, before the using block disposes it on
                    // exit.
                    dr.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failure midway returns the rows
                // added before it and a connection failure returns an empty list; callers cannot
                // tell an error from a trade with no rows.
                Logger.Error(ex.Message);
            }
            return orderhistorys;
        }


        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int OrderId)
        {
            // Counts rows with the given OrderId through a parameterized query, and
            // MySqlHelperUtil.Exists turns the count query into the boolean result.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from orderhistory");
            strSql.Append(" where OrderId=@OrderId ");
            // Declared as Int64 with size 4 while the argument is an int; the int value widens to
            // the 64-bit type when sent.
            MySqlParameter[] parameters = {
					new MySqlParameter("@OrderId", MySqlDbType.Int64,4)			};
            parameters[0].Value = OrderId;

            // This is a read, so no write lock is taken; nothing is caught here, so database
            // errors reach the caller.
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Add(OrderHistoryInfo model)
        {
            // Inserts one row without a caller transaction and returns the new OrderId, or -1 if
            // anything fails; OrderId is absent from the column list, so the table generates it.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into orderhistory(");
            strSql.Append(
                "HisTradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,OriginalName,ItemMeal,Status)");
            strSql.Append(" values (");
            strSql.Append(
                "@HisTradeId,@OrderNo,@ItemCode,@SellCode,@StockCode,@StockAttr,@ItemName,@GoodsPicUrl,@DealPrice,@AdjustPrice,@DiscountFee,@DealCount,@RefundState,@RefundStateDesc,@OriginalName,@ItemMeal,@Status)");
            // The assignments below fill values by position with a running index, so each
            // assignment must sit at the same index as its parameter here; a new column needs an
            // entry in the column list, the values list, this array and the assignments.
            var parameters = new[]
                {
					new MySqlParameter("@HisTradeId", MySqlDbType.Int64),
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
					new MySqlParameter("@DealCount", MySqlDbType.Int32,11),
					new MySqlParameter("@RefundState", MySqlDbType.String,50),
					new MySqlParameter("@RefundStateDesc", MySqlDbType.String,100),
					new MySqlParameter("@OriginalName", MySqlDbType.Text),
					new MySqlParameter("@ItemMeal", MySqlDbType.String,255),
					new MySqlParameter("@Status", MySqlDbType.String,50)};
            try
            {
                // Running index: after the seventeenth assignment i equals 17, the array length,
                // and one assignment too many would throw IndexOutOfRangeException inside the try
                // and end in -1.
                int i = 0;
                parameters[i++].Value = model.HisTradeId;
                parameters[i++].Value = model.OrderNo;
                parameters[i++].Value = model.ItemCode;
                parameters[i++].Value = model.SellCode;
                parameters[i++].Value = model.StockCode;
                parameters[i++].Value = model.StockAttr;
                parameters[i++].Value = model.ItemName;
                parameters[i++].Value = model.GoodsPicUrl;
                parameters[i++].Value = model.DealPrice;
                parameters[i++].Value = model.AdjustPrice;
                parameters[i++].Value = model.DiscountFee;
                parameters[i++].Value = model.DealCount;
                parameters[i++].Value = model.RefundState;
                parameters[i++].Value = model.RefundStateDesc;
                parameters[i++].Value = model.OriginalName;
                parameters[i++].Value = model.ItemMeal;
                parameters[i++].Value = model.Status;

                // The second statement runs in the same command on the same connection, so
                // LAST_INSERT_ID returns the key generated by this insert; the FROM with limit 1
                // yields a single row since the table has just gained one.
                strSql.Append(";");
                strSql.Append("SELECT LAST_INSERT_ID() FROM `orderhistory` limit 1;");

                // The write lock is held only while the statement runs and is released when the
                // using block ends, including when the call throws.
                using (MySqlWriteLock mysqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    var id =
                       MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    // Convert.ToInt32 turns the scalar into an int: a 64-bit 57 becomes 57, a null
                    // result becomes 0, and a value above int.MaxValue throws, which the catch
                    // below turns into -1.
                    return Convert.ToInt32(id);
                }
            }
            catch (Exception ex)
            {
                    // Any failure, such as a constraint violation or a conversion error, is logged
                    // and reported as -1 instead of thrown, so callers must test the result before
                    // using it as an id.
                    Logger.Error(ex.Message);
                    return -1;
            }
        }

        /// <summary>
        /// Runs the same insert on the caller's transaction; it takes no write lock, returns no id,
        /// and whether the row persists depends on the caller's commit or rollback.
        /// </summary>
        public void Add(OrderHistoryInfo model, MySqlTransaction trans)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into orderhistory(");
            strSql.Append(
                "HisTradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,OriginalName,ItemMeal,Status)");
            strSql.Append(" values (");
            strSql.Append(
                "@HisTradeId,@OrderNo,@ItemCode,@SellCode,@StockCode,@StockAttr,@ItemName,@GoodsPicUrl,@DealPrice,@AdjustPrice,@DiscountFee,@DealCount,@RefundState,@RefundStateDesc,@OriginalName,@ItemMeal,@Status)");
            var parameters = new[]
                {
					new MySqlParameter("@HisTradeId", MySqlDbType.Int64),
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
					new MySqlParameter("@DealCount", MySqlDbType.Int32,11),
					new MySqlParameter("@RefundState", MySqlDbType.String,50),
					new MySqlParameter("@RefundStateDesc", MySqlDbType.String,100),
					new MySqlParameter("@OriginalName", MySqlDbType.Text),
					new MySqlParameter("@ItemMeal", MySqlDbType.String,255),
					new MySqlParameter("@Status", MySqlDbType.String,50)};
            try
            {
                int i = 0;
                parameters[i++].Value = model.HisTradeId;
                parameters[i++].Value = model.OrderNo;
                parameters[i++].Value = model.ItemCode;
                parameters[i++].Value = model.SellCode;
                parameters[i++].Value = model.StockCode;
                parameters[i++].Value = model.StockAttr;
                parameters[i++].Value = model.ItemName;
                parameters[i++].Value = model.GoodsPicUrl;
                parameters[i++].Value = model.DealPrice;
                parameters[i++].Value = model.AdjustPrice;
                parameters[i++].Value = model.DiscountFee;
                parameters[i++].Value = model.DealCount;
                parameters[i++].Value = model.RefundState;
                parameters[i++].Value = model.RefundStateDesc;
                parameters[i++].Value = model.OriginalName;
                parameters[i++].Value = model.ItemMeal;
                parameters[i++].Value = model.Status;
                // The helper runs the statement on the transaction passed in, so it sees and joins
                // the caller's earlier uncommitted changes.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // The prefix tells this overload apart in the log; the exception is then rethrown
                // so the caller can roll back the transaction.
                Logger.Error("Orderhistory(Add):" + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(OrderHistoryInfo model)
        {
            // Overwrites all seventeen data columns of the row whose OrderId equals model.OrderId,
            // so every property must hold its intended value, not just the changed ones; an
            // OrderId that matches no row updates nothing and raises no error.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update orderhistory set ");
            strSql.Append("HisTradeId=@HisTradeId,");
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
            // OrderId is the eighteenth and last parameter and appears only in the where clause;
            // the assignments below must follow this array's order.
            MySqlParameter[] parameters = {new MySqlParameter("@HisTradeId", MySqlDbType.Int64),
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
					new MySqlParameter("@DealCount", MySqlDbType.Int32,11),
					new MySqlParameter("@RefundState", MySqlDbType.String,50),
					new MySqlParameter("@RefundStateDesc", MySqlDbType.String,100),
					new MySqlParameter("@OriginalName", MySqlDbType.Text),
					new MySqlParameter("@ItemMeal", MySqlDbType.String,255),
					new MySqlParameter("@Status", MySqlDbType.String,50),
					new MySqlParameter("@OrderId", MySqlDbType.Int64)};
            try
            {
                int i = 0;
                parameters[i++].Value = model.HisTradeId;
                parameters[i++].Value = model.OrderNo;
                parameters[i++].Value = model.ItemCode;
                parameters[i++].Value = model.SellCode;
                parameters[i++].Value = model.StockCode;
                parameters[i++].Value = model.StockAttr;
                parameters[i++].Value = model.ItemName;
                parameters[i++].Value = model.GoodsPicUrl;
                parameters[i++].Value = model.DealPrice;
                parameters[i++].Value = model.AdjustPrice;
                parameters[i++].Value = model.DiscountFee;
                parameters[i++].Value = model.DealCount;
                parameters[i++].Value = model.RefundState;
                parameters[i++].Value = model.RefundStateDesc;
                parameters[i++].Value = model.OriginalName;
                parameters[i++].Value = model.ItemMeal;
                parameters[i++].Value = model.Status;
                // After this assignment i equals 18, the array length, so every parameter has a
                // value.
                parameters[i++].Value = model.OrderId;
                // The lock covers only the statement and is released when the using block exits,
                // even on failure.
                using (MySqlWriteLock mysqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                // Unlike the Add overload without a transaction, which returns -1, this update
                // logs the message and rethrows to the caller.
                Logger.Error(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Transaction variant of the update: same statement and parameters, no write lock, and the
        /// caller owns the commit or rollback.
        /// </summary>
        public void Update(OrderHistoryInfo model, MySqlTransaction trans)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update orderhistory set ");
            strSql.Append("HisTradeId=@HisTradeId,");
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
					new MySqlParameter("@HisTradeId", MySqlDbType.Int64),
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
					new MySqlParameter("@DealCount", MySqlDbType.Int32,11),
					new MySqlParameter("@RefundState", MySqlDbType.String,50),
					new MySqlParameter("@RefundStateDesc", MySqlDbType.String,100),
					new MySqlParameter("@OriginalName", MySqlDbType.Text),
					new MySqlParameter("@ItemMeal", MySqlDbType.String,255),
					new MySqlParameter("@Status", MySqlDbType.String,50),
					new MySqlParameter("@OrderId", MySqlDbType.Int64)};
            try
            {
                int i = 0;
                parameters[i++].Value = model.HisTradeId;
                parameters[i++].Value = model.OrderNo;
                parameters[i++].Value = model.ItemCode;
                parameters[i++].Value = model.SellCode;
                parameters[i++].Value = model.StockCode;
                parameters[i++].Value = model.StockAttr;
                parameters[i++].Value = model.ItemName;
                parameters[i++].Value = model.GoodsPicUrl;
                parameters[i++].Value = model.DealPrice;
                parameters[i++].Value = model.AdjustPrice;
                parameters[i++].Value = model.DiscountFee;
                parameters[i++].Value = model.DealCount;
                parameters[i++].Value = model.RefundState;
                parameters[i++].Value = model.RefundStateDesc;
                parameters[i++].Value = model.OriginalName;
                parameters[i++].Value = model.ItemMeal;
                parameters[i++].Value = model.Status;
                parameters[i++].Value = model.OrderId;
                // Executes on the caller's transaction; no row count is returned, so a missing
                // OrderId goes unnoticed.
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // The message is logged and the exception rethrown so the surrounding transaction
                // can be rolled back.
                Logger.Error(ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public void Delete(int OrderId)
        {
            // Removes the row with the given OrderId; with no catch here, database errors reach
            // the caller, and an id that matches no row deletes nothing without error.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from orderhistory ");
            strSql.Append(" where OrderId=@OrderId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@OrderId", MySqlDbType.Int64,4)			};
            parameters[0].Value = OrderId;

            // Deletes take the same write lock as the non-transaction insert and update, held only
            // for this one statement.
            using (MySqlWriteLock mysqlWriteLock = DbAccess.GetMySqlWriteLock_MainDB())
            {
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            }
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public OrderHistoryInfo GetModel(long OrderId)
        {
            // Names every column explicitly so the result carries exactly the names DataRowToModel
            // reads, including HisTradeId.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(
                "select OrderId,HisTradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,OriginalName,ItemMeal,Status from orderhistory ");
            strSql.Append(" where OrderId=@OrderId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@OrderId", MySqlDbType.Int64)			};
            parameters[0].Value = OrderId;

            var model = new OrderHistoryInfo();
            // The code reads Tables[0] directly, so it relies on the helper returning a dataset
            // that holds the result table.
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Only the first row is mapped even if several match; no match returns null, so
            // callers must check for null.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return DataRowToModel(ds.Tables[0].Rows[0]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public OrderHistoryInfo DataRowToModelOld(DataRow row)
        {
            // Same mapping as DataRowToModel except that HisTradeId is taken from a column named
            // TradeId, so it suits only rows that have such a column; DataRow's indexer throws
            // ArgumentException for a column name the table lacks.
            var model = new OrderHistoryInfo();
            if (row != null)
            {
                if (row["OrderId"] != null && row["OrderId"].ToString() != "")
                {
                    model.OrderId = int.Parse(row["OrderId"].ToString());
                }
                if (row["TradeId"] != null && row["TradeId"].ToString() != "")
                {
                    model.HisTradeId = int.Parse(row["TradeId"].ToString());
                }
                if (row["OrderNo"] != null)
                {
                    model.OrderNo = row["OrderNo"].ToString();
                }
                if (row["ItemCode"] != null)
                {
                    model.ItemCode = row["ItemCode"].ToString();
                }
                if (row["SellCode"] != null)
                {
                    model.SellCode = row["SellCode"].ToString();
                }
                if (row["StockCode"] != null)
                {
                    model.StockCode = row["StockCode"].ToString();
                }
                if (row["StockAttr"] != null)
                {
                    model.StockAttr = row["StockAttr"].ToString();
                }
                if (row["ItemName"] != null)
                {
                    model.ItemName = row["ItemName"].ToString();
                }
                if (row["GoodsPicUrl"] != null)
                {
                    model.GoodsPicUrl = row["GoodsPicUrl"].ToString();
                }
                if (row["DealPrice"] != null && row["DealPrice"].ToString() != "")
                {
                    model.DealPrice = double.Parse(row["DealPrice"].ToString());
                }
                if (row["AdjustPrice"] != null && row["AdjustPrice"].ToString() != "")
                {
                    model.AdjustPrice = double.Parse(row["AdjustPrice"].ToString());
                }
                if (row["DiscountFee"] != null && row["DiscountFee"].ToString() != "")
                {
                    model.DiscountFee = double.Parse(row["DiscountFee"].ToString());
                }
                if (row["DealCount"] != null && row["DealCount"].ToString() != "")
                {
                    model.DealCount = int.Parse(row["DealCount"].ToString());
                }
                if (row["RefundState"] != null)
                {
                    model.RefundState = row["RefundState"].ToString();
                }
                if (row["RefundStateDesc"] != null)
                {
                    model.RefundStateDesc = row["RefundStateDesc"].ToString();
                }
                if (row["OriginalName"] != null)
                {
                    model.OriginalName = row["OriginalName"].ToString();
                }
                if (row["ItemMeal"] != null)
                {
                    model.ItemMeal = row["ItemMeal"].ToString();
                }
                if (row["Status"] != null)
                {
                    model.Status = row["Status"].ToString();
                }
            }
            return model;
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public OrderHistoryInfo DataRowToModel(DataRow row)
        {
            // A null row yields a model with default values, not null.
            var model = new OrderHistoryInfo();
            if (row != null)
            {
                // A SQL NULL arrives as DBNull rather than null, and DBNull.ToString() is "", so
                // the empty-string test is what skips NULL numeric columns and leaves the property
                // at its default.
                if (row["OrderId"] != null && row["OrderId"].ToString() != "")
                {
                    // Parsed from the value's text; an OrderId beyond the int range throws
                    // OverflowException.
                    model.OrderId = int.Parse(row["OrderId"].ToString());
                }
                if (row["HisTradeId"] != null && row["HisTradeId"].ToString() != "")
                {
                    model.HisTradeId = int.Parse(row["HisTradeId"].ToString());
                }
                // String columns are checked only against null, so a NULL value becomes "" rather
                // than null.
                if (row["OrderNo"] != null)
                {
                    model.OrderNo = row["OrderNo"].ToString();
                }
                if (row["ItemCode"] != null)
                {
                    model.ItemCode = row["ItemCode"].ToString();
                }
                if (row["SellCode"] != null)
                {
                    model.SellCode = row["SellCode"].ToString();
                }
                if (row["StockCode"] != null)
                {
                    model.StockCode = row["StockCode"].ToString();
                }
                if (row["StockAttr"] != null)
                {
                    model.StockAttr = row["StockAttr"].ToString();
                }
                if (row["ItemName"] != null)
                {
                    model.ItemName = row["ItemName"].ToString();
                }
                if (row["GoodsPicUrl"] != null)
                {
                    model.GoodsPicUrl = row["GoodsPicUrl"].ToString();
                }
                if (row["DealPrice"] != null && row["DealPrice"].ToString() != "")
                {
                    // The price goes through its text form, for example a stored 12.50 becomes the
                    // text "12.50" and then the double 12.5.
                    model.DealPrice = double.Parse(row["DealPrice"].ToString());
                }
                if (row["AdjustPrice"] != null && row["AdjustPrice"].ToString() != "")
                {
                    model.AdjustPrice = double.Parse(row["AdjustPrice"].ToString());
                }
                if (row["DiscountFee"] != null && row["DiscountFee"].ToString() != "")
                {
                    model.DiscountFee = double.Parse(row["DiscountFee"].ToString());
                }
                if (row["DealCount"] != null && row["DealCount"].ToString() != "")
                {
                    // An empty or NULL count is skipped; otherwise text that int.Parse cannot read
                    // throws and stops the mapping of the whole row.
                    model.DealCount = int.Parse(row["DealCount"].ToString());
                }
                if (row["RefundState"] != null)
                {
                    model.RefundState = row["RefundState"].ToString();
                }
                if (row["RefundStateDesc"] != null)
                {
                    model.RefundStateDesc = row["RefundStateDesc"].ToString();
                }
                if (row["OriginalName"] != null)
                {
                    model.OriginalName = row["OriginalName"].ToString();
                }
                if (row["ItemMeal"] != null)
                {
                    model.ItemMeal = row["ItemMeal"].ToString();
                }
                if (row["Status"] != null)
                {
                    model.Status = row["Status"].ToString();
                }
            }
            // Columns absent from the select list would make the indexer throw, so every column
            // read here must appear in the query that produced the row.
            return model;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // strWhere is appended as raw SQL after " where ", so it must be a complete condition
            // without that keyword: "HisTradeId = 42" gives "... FROM orderhistory  where
            // HisTradeId = 42".
            StringBuilder strSql = new StringBuilder();
            strSql.Append(
                "select OrderId,HisTradeId,OrderNo,ItemCode,SellCode,StockCode,StockAttr,ItemName,GoodsPicUrl,DealPrice,AdjustPrice,DiscountFee,DealCount,RefundState,RefundStateDesc,OriginalName,ItemMeal,Status ");
            strSql.Append(" FROM orderhistory ");
            // An empty or all-whitespace condition returns every row, while a null one throws
            // NullReferenceException at Trim.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            // The selected column names match those DataRowToModel reads, so each row of the first
            // table can be passed to it directly.
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }
    }
}
