/*
 * Reads and writes rows of the MySQL Goods table and maps them to GoodsInfo objects. It also
 * copies a good's ShortName into the ItemName of matching Order rows. Single-row writes run on a
 * connection built from DbAccess.BelrariaConnString, inside the disposable scope returned by
 * DbAccess.GetMySqlWriteLock_MainDB. The overloads that take a MySqlTransaction skip that scope
 * and leave commit to the caller. UpdateAndAdd composes those overloads. The list methods open one
 * connection, hold the write-lock scope for the whole run and commit in chunks of 500 items, so
 * earlier chunks stay committed if a later one fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Text;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
    public class Goods
    {
        /// <summary>
        /// Shared log4net logger named after the declaring type. Every catch block in the class
        /// writes to it before it either rethrows or returns false.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int GoodId)
        {
            // Counts rows with the given GoodId. The count query and its parameter go to
            // MySqlHelperUtil.Exists, which turns the result into the bool returned here.
            var strSql = new StringBuilder();
            strSql.Append("select count(1) from Goods");
            strSql.Append(" where GoodId=@GoodId");
            var parameters = new[]{
					new MySqlParameter("@GoodId", MySqlDbType.Int32)			};
            parameters[0].Value = GoodId;
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }

        /// <summary>
        /// 是否存在该商品
        /// </summary>
        public bool Exists(int ShopId, string itemCode)
        {
            // Looks up a good by the pair of shop and item code, the same pair that the Update
            // methods and GetModel(int, string) use as their key. ItemCode is sent as a string
            // parameter of size 50.
            var strSql = new StringBuilder();
            strSql.Append("select count(1) from Goods");
            strSql.Append(" where ShopId=@ShopId AND ItemCode=@ItemCode");
            var parameters = new[]{
					new MySqlParameter("@ShopId", MySqlDbType.Int32),
                    new MySqlParameter("@ItemCode", MySqlDbType.String,50)		};
            parameters[0].Value = ShopId;
            parameters[1].Value = itemCode;
            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }

        /// <summary>
        /// Checks ItemCode alone, so a code stored under any shop counts as present. The query runs
        /// through the caller's transaction, so the caller must pass an open one and decides when
        /// to commit it.
        /// </summary>
        public bool Exists(string itemcode, MySqlTransaction trns)
        {
            var sql = new StringBuilder();
            sql.Append("select count(1) from Goods");
            sql.Append(" where ItemCode=@ItemCode");
            var parameters = new[]{
                new MySqlParameter("@ItemCode", MySqlDbType.String,50)
            };
            parameters[0].Value = itemcode;
            return MySqlHelperUtil.Exists(trns, CommandType.Text, sql.ToString(), parameters);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(GoodsInfo model)
        {
            try
            {
                // Inserts one row built from the model. GoodId is not in the column list, so its
                // value is left for the table to fill.
                var strSql = new StringBuilder();
                strSql.Append("insert into Goods(");
                strSql.Append("ShopId,ItemCode,SellCode,StockCode,OriginalName,ShortName,PicUrl,State)");
                strSql.Append(" values (");
                strSql.Append("@ShopId,@ItemCode,@SellCode,@StockCode,@OriginalName,@ShortName,@PicUrl,@State)");
                // The assignments below use an index i that goes up by one after each value, so a
                // value lands by its place in this array, not by its name. Reordering either list
                // without the other shifts every value into the wrong column.
                var parameters = new[]{
					new MySqlParameter("@ShopId", MySqlDbType.Int32),
					new MySqlParameter("@ItemCode", MySqlDbType.String,50),
					new MySqlParameter("@SellCode", MySqlDbType.String,50),
					new MySqlParameter("@StockCode", MySqlDbType.String,50),
					new MySqlParameter("@OriginalName", MySqlDbType.String,0),
					new MySqlParameter("@ShortName", MySqlDbType.String,255),
					new MySqlParameter("@PicUrl", MySqlDbType.String,255),
					new MySqlParameter("@State", MySqlDbType.Int32)};
                int i = 0;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.ItemCode;
                parameters[i++].Value = model.SellCode;
                parameters[i++].Value = model.StockCode;
                parameters[i++].Value = model.OriginalName;
                parameters[i++].Value = model.ShortName;
                parameters[i++].Value = model.PicUrl;
                parameters[i++].Value = model.State;
                // The insert runs only while the write-lock scope is held, and that scope is
                // released when the using block ends, even on an exception.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including the stack, and then rethrows, so the
                // caller still sees the failure.
                Logger.Error(ex.ToString());
                throw ex;
            }
        }
        /// <summary>
        /// Performs the same insert as Add(GoodsInfo) but on the caller's transaction and without
        /// taking the write lock. UpdateAndAdd calls it while already holding that lock, and commit
        /// or rollback stays with the caller.
        /// </summary>
        public void Add(GoodsInfo model, MySqlTransaction trans)
        {
            try
            {
                var strSql = new StringBuilder();
                strSql.Append("insert into Goods(");
                strSql.Append("ShopId,ItemCode,SellCode,StockCode,OriginalName,ShortName,PicUrl,State)");
                strSql.Append(" values (");
                strSql.Append("@ShopId,@ItemCode,@SellCode,@StockCode,@OriginalName,@ShortName,@PicUrl,@State)");
                var parameters = new[]{
					new MySqlParameter("@ShopId", MySqlDbType.Int32),
					new MySqlParameter("@ItemCode", MySqlDbType.String,50),
					new MySqlParameter("@SellCode", MySqlDbType.String,50),
					new MySqlParameter("@StockCode", MySqlDbType.String,50),
					new MySqlParameter("@OriginalName", MySqlDbType.String,0),
					new MySqlParameter("@ShortName", MySqlDbType.String,255),
					new MySqlParameter("@PicUrl", MySqlDbType.String,255),
					new MySqlParameter("@State", MySqlDbType.Int32)};
                int i = 0;
                parameters[i++].Value = model.ShopId;
                parameters[i++].Value = model.ItemCode;
                parameters[i++].Value = model.SellCode;
                parameters[i++].Value = model.StockCode;
                parameters[i++].Value = model.OriginalName;
                parameters[i++].Value = model.ShortName;
                parameters[i++].Value = model.PicUrl;
                parameters[i++].Value = model.State;
                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public void Update(GoodsInfo model)
        {
            // Overwrites SellCode, StockCode, OriginalName, ShortName, PicUrl and State of the row
            // matching ItemCode and ShopId. The key columns and GoodId are left unchanged. If no
            // row matches, the table stays as it was and no error is raised.
            var strSql = new StringBuilder();
            strSql.Append("update Goods set ");
            strSql.Append("SellCode=@SellCode,");
            strSql.Append("StockCode=@StockCode,");
            strSql.Append("OriginalName=@OriginalName,");
            strSql.Append("ShortName=@ShortName,");
            strSql.Append("PicUrl=@PicUrl,");
            strSql.Append("State=@State");
            strSql.Append(" where ItemCode=@ItemCode and ShopId=@ShopId ");
            // The two key parameters come last in this array so that their places match the WHERE
            // clause and the positional assignments that follow.
            var parameters = new[]{
					new MySqlParameter("@SellCode", MySqlDbType.String,50),
					new MySqlParameter("@StockCode", MySqlDbType.String,50),
					new MySqlParameter("@OriginalName", MySqlDbType.String,0),
					new MySqlParameter("@ShortName", MySqlDbType.String,255),
					new MySqlParameter("@PicUrl", MySqlDbType.String,255),
					new MySqlParameter("@State", MySqlDbType.Int32),
					new MySqlParameter("@ItemCode", MySqlDbType.String,50),
                    new MySqlParameter("@ShopId", MySqlDbType.Int32)};
            try
            {
                int i = 0;
                parameters[i++].Value = model.SellCode;
                parameters[i++].Value = model.StockCode;
                parameters[i++].Value = model.OriginalName;
                parameters[i++].Value = model.ShortName;
                parameters[i++].Value = model.PicUrl;
                parameters[i++].Value = model.State;
                parameters[i++].Value = model.ItemCode;
                parameters[i++].Value = model.ShopId;
                // The update runs inside the same write-lock scope that Add and Delete use.
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Inserts goods that are not yet stored and updates those that are, in chunks of 500 on
        /// one connection, each chunk in its own transaction. For example, 1234 goods give chunks
        /// of 500, 500 and 234, and i moves 0, 500, 1000, 1234. An empty list begins no
        /// transaction.
        /// </summary>
        public void UpdateAndAdd(List<GoodsInfo> GoodsList)
        {
            var total = GoodsList.Count;
            var CommitCount = 500;
            int Count;
            var i = 0;
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlTransaction trans = null;
                    using (var con = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        con.Open();
                        while (i < total)
                        {
                            Count = CommitCount;
                            // Shrinks the last chunk so that GetRange stays inside the list. With
                            // i = 1000 and total = 1234, Count becomes 1234 - 1000 = 234.
                            if (i + CommitCount > total)
                                Count = total - i;
                            var dValueShow = GoodsList.GetRange(i, Count);
                            // Each chunk gets a fresh ReadCommitted transaction on the shared
                            // connection.
                            trans = con.BeginTransaction(IsolationLevel.ReadCommitted);
                            foreach (var model in dValueShow)
                            {
                                // GetModel opens its own connection with DbAccess.BelrariaConnString
                                // rather than using trans.
                                var good = GetModel(model.ShopId, model.ItemCode);
                                // For an existing good, only SellCode, StockCode, ShortName and
                                // PicUrl come from the input. Because good is the row read back
                                // from the table, its OriginalName and State keep their stored
                                // values when Update writes every column.
                                if (good != null)
                                {
                                    good.SellCode = model.SellCode;
                                    good.StockCode = model.StockCode;
                                    good.ShortName = model.ShortName;
                                    good.PicUrl = model.PicUrl;
                                    this.Update(good, trans);
                                }
                                else
                                {
                                    // A good that is not found is inserted with every field from
                                    // the input, including OriginalName and State.
                                    Add(model, trans);
                                }
                            }
                            // Commits after each chunk. If an exception occurs in the third chunk,
                            // the first 1000 goods are already committed while the current chunk
                            // is never committed.
                            trans.Commit();
                            i = i + Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Updates every good in the list by ItemCode and ShopId, taking all six value columns from
        /// the input without checking whether the row exists. It uses the same 500-item chunking
        /// and per-chunk transactions as UpdateAndAdd.
        /// </summary>
        public void Update(List<GoodsInfo> GoodsList)
        {
            var total = GoodsList.Count;
            var CommitCount = 500;
            int Count;
            var i = 0;
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlTransaction trans = null;
                    using (var con = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        con.Open();
                        while (i < total)
                        {
                            Count = CommitCount;
                            if (i + CommitCount > total)
                                Count = total - i;
                            var dValueShow = GoodsList.GetRange(i, Count);
                            trans = con.BeginTransaction(IsolationLevel.ReadCommitted);
                            foreach (var model in dValueShow)
                            {
                                // The SQL text and parameter array are rebuilt for each item, with
                                // the same positional order as Update(GoodsInfo).
                                var strSql = new StringBuilder();
                                strSql.Append("update Goods set ");
                                strSql.Append("SellCode=@SellCode,");
                                strSql.Append("StockCode=@StockCode,");
                                strSql.Append("OriginalName=@OriginalName,");
                                strSql.Append("ShortName=@ShortName,");
                                strSql.Append("PicUrl=@PicUrl,");
                                strSql.Append("State=@State");
                                strSql.Append(" where ItemCode=@ItemCode and ShopId=@ShopId ");
                                var parameters = new[]{
					new MySqlParameter("@SellCode", MySqlDbType.String,50),
					new MySqlParameter("@StockCode", MySqlDbType.String,50),
					new MySqlParameter("@OriginalName", MySqlDbType.String,0),
					new MySqlParameter("@ShortName", MySqlDbType.String,255),
					new MySqlParameter("@PicUrl", MySqlDbType.String,255),
					new MySqlParameter("@State", MySqlDbType.Int32),
					new MySqlParameter("@ItemCode", MySqlDbType.String,50),
                    new MySqlParameter("@ShopId", MySqlDbType.Int32)};
                                int k = 0;
                                parameters[k++].Value = model.SellCode;
                                parameters[k++].Value = model.StockCode;
                                parameters[k++].Value = model.OriginalName;
                                parameters[k++].Value = model.ShortName;
                                parameters[k++].Value = model.PicUrl;
                                parameters[k++].Value = model.State;
                                parameters[k++].Value = model.ItemCode;
                                parameters[k++].Value = model.ShopId;
                                int rows = MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
                            }
                            trans.Commit();
                            i = i + Count;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }
        /// <summary>
        /// Updates one good on the caller's transaction without taking the write lock. UpdateAndAdd
        /// relies on this so that the updates join its chunk transaction while it holds the lock
        /// itself.
        /// </summary>
        public void Update(GoodsInfo model, MySqlTransaction trans)
        {
            var strSql = new StringBuilder();
            strSql.Append("update Goods set ");
            strSql.Append("SellCode=@SellCode,");
            strSql.Append("StockCode=@StockCode,");
            strSql.Append("OriginalName=@OriginalName,");
            strSql.Append("ShortName=@ShortName,");
            strSql.Append("PicUrl=@PicUrl,");
            strSql.Append("State=@State");
            strSql.Append(" where ItemCode=@ItemCode and ShopId=@ShopId ");
            var parameters = new[]{
					new MySqlParameter("@SellCode", MySqlDbType.String,50),
					new MySqlParameter("@StockCode", MySqlDbType.String,50),
					new MySqlParameter("@OriginalName", MySqlDbType.String,0),
					new MySqlParameter("@ShortName", MySqlDbType.String,255),
					new MySqlParameter("@PicUrl", MySqlDbType.String,255),
					new MySqlParameter("@State", MySqlDbType.Int32),
					new MySqlParameter("@ItemCode", MySqlDbType.String,50),
                    new MySqlParameter("@ShopId", MySqlDbType.Int32)};
            try
            {
                int i = 0;
                parameters[i++].Value = model.SellCode;
                parameters[i++].Value = model.StockCode;
                parameters[i++].Value = model.OriginalName;
                parameters[i++].Value = model.ShortName;
                parameters[i++].Value = model.PicUrl;
                parameters[i++].Value = model.State;
                parameters[i++].Value = model.ItemCode;
                parameters[i++].Value = model.ShopId;
                int rows = MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
            }
            catch (Exception ex)
            {
                // Unlike the other catch blocks, this one logs only the message text and not the
                // stack before rethrowing.
                Logger.Error(ex.Message);
                throw ex;
            }
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int GoodId)
        {

            // Deletes by GoodId and reports true when at least one row was removed. It returns
            // false when no row had that id.
            var strSql = new StringBuilder();
            strSql.Append("delete from Goods ");
            strSql.Append(" where GoodId=@GoodId");
            var parameters = new[]{
					new MySqlParameter("@GoodId", MySqlDbType.Int32)			};
            parameters[0].Value = GoodId;
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                if (rows > 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 批量删除数据
        /// </summary>
        public bool DeleteList(string IDlist)
        {
            // Splits the comma-separated input and keeps only entries that parse as integers,
            // rendering each from the parsed value. A null input is treated as empty. For example,
            // "3, x,7," yields 3 and 7, giving "where GoodId in (3,7)".
            var ids = new List<string>();
            foreach (var id in (IDlist ?? "").Split(','))
            {
                int value;
                if (int.TryParse(id.Trim(), out value))
                    ids.Add(value.ToString());
            }
            // When no entry parses, the method returns false without sending any query.
            if (ids.Count == 0)
                return false;
            var strSql = new StringBuilder();
            strSql.Append("delete from Goods ");
            strSql.Append(" where GoodId in (" + string.Join(",", ids) + ")  ");
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                // Runs without parameters because the id list is already in the SQL text. The
                // result is true when any row was deleted.
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
                if (rows > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Deletes each good by its GoodId, starting a transaction at every multiple of 500 and
        /// committing the previous one first. With 1200 goods, commits happen before items 500 and
        /// 1000 and once more after the loop for the last 200. An empty list leaves trans null, so
        /// the final commit is skipped and true is returned.
        /// </summary>
        public bool Delete(List<GoodsInfo> goods)
        {
            const int commitCount = 500;
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlTransaction trans = null;
                    using (var con = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        con.Open();
                        for (int i = 0; i < goods.Count; i++)
                        {
                            // Commits the finished chunk before the next one begins. The i > 0
                            // test stops a commit before the first transaction exists.
                            if (i > 0 && i % commitCount == 0)
                            {
                                trans.Commit();
                            }
                            if (i % commitCount == 0)
                            {
                                trans = con.BeginTransaction();
                            }
                            // The GoodId value is appended straight into the SQL text, and each
                            // statement joins the chunk transaction currently open.
                            MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, "Delete from Goods where `GoodId` = " + goods[i].GoodId);
                        }
                        if (trans != null)
                            trans.Commit();
                    }
                }
                // Reached only when every chunk has been committed.
                return true;
            }
            catch (Exception e)
            {
                // Any exception is logged and reported as false instead of being rethrown. Chunks
                // committed before the failure stay deleted.
                Logger.Error(e.Message);
                return false;
            }
        }

        #endregion  BasicMethod
        #region  ExtensionMethod

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public GoodsInfo GetModel(int GoodId)
        {

            // Loads the row with the given GoodId into a new GoodsInfo, or returns null when there
            // is no such row. A column whose value converts to an empty string, which includes a
            // database NULL, leaves that property at its GoodsInfo default.
            var strSql = new StringBuilder();
            strSql.Append("select GoodId,ShopId,ItemCode,SellCode,StockCode,OriginalName,ShortName,PicUrl,State from Goods ");
            strSql.Append(" where GoodId=@GoodId");
            var parameters = new[]{
					new MySqlParameter("@GoodId", MySqlDbType.Int32)			};
            parameters[0].Value = GoodId;

            // The model is created before the query but is returned only when a row came back.
            var model = new GoodsInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // Only the first row is mapped, even if more than one row matches.
            if (ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows[0]["GoodId"] != null && ds.Tables[0].Rows[0]["GoodId"].ToString() != "")
                {
                    model.GoodId = int.Parse(ds.Tables[0].Rows[0]["GoodId"].ToString());
                }
                // ShopId is converted by MySqlHelperUtil.GetInt instead of the empty-string check
                // used for the other columns.
                model.ShopId = MySqlHelperUtil.GetInt(ds.Tables[0].Rows[0], "ShopId");
                if (ds.Tables[0].Rows[0]["ItemCode"] != null && ds.Tables[0].Rows[0]["ItemCode"].ToString() != "")
                {
                    model.ItemCode = ds.Tables[0].Rows[0]["ItemCode"].ToString();
                }
                if (ds.Tables[0].Rows[0]["SellCode"] != null && ds.Tables[0].Rows[0]["SellCode"].ToString() != "")
                {
                    model.SellCode = ds.Tables[0].Rows[0]["SellCode"].ToString();
                }
                if (ds.Tables[0].Rows[0]["StockCode"] != null && ds.Tables[0].Rows[0]["StockCode"].ToString() != "")
                {
                    model.StockCode = ds.Tables[0].Rows[0]["StockCode"].ToString();
                }
                if (ds.Tables[0].Rows[0]["OriginalName"] != null && ds.Tables[0].Rows[0]["OriginalName"].ToString() != "")
                {
                    model.OriginalName = ds.Tables[0].Rows[0]["OriginalName"].ToString();
                }
                if (ds.Tables[0].Rows[0]["ShortName"] != null && ds.Tables[0].Rows[0]["ShortName"].ToString() != "")
                {
                    model.ShortName = ds.Tables[0].Rows[0]["ShortName"].ToString();
                }
                if (ds.Tables[0].Rows[0]["PicUrl"] != null && ds.Tables[0].Rows[0]["PicUrl"].ToString() != "")
                {
                    model.PicUrl = ds.Tables[0].Rows[0]["PicUrl"].ToString();
                }
                if (ds.Tables[0].Rows[0]["State"] != null && ds.Tables[0].Rows[0]["State"].ToString() != "")
                {
                    // State must hold an integer when it is not empty, because int.Parse throws on
                    // any other text.
                    model.State = int.Parse(ds.Tables[0].Rows[0]["State"].ToString());
                }
                return model;
            }
            return null;
        }
        public GoodsInfo GetModel(int shopID, string itemCode)
        {

            // Uses the same mapping as GetModel(int), keyed by shop and item code. UpdateAndAdd
            // calls it to choose between insert and update, and it returns null when no row
            // matches.
            var strSql = new StringBuilder();
            strSql.Append("select GoodId,ShopID,ItemCode,SellCode,StockCode,OriginalName,ShortName,PicUrl,State from Goods ");
            strSql.Append(" where ShopID=@ShopID AND ItemCode=@ItemCode");
            var parameters = new[]{
					new MySqlParameter("@ShopID", MySqlDbType.Int32),
                    new MySqlParameter("@ItemCode", MySqlDbType.String,50)		};
            parameters[0].Value = shopID;
            parameters[1].Value = itemCode;

            GoodsInfo model = null;
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            // The model is created only when a row exists, so a miss returns null without
            // allocating one.
            if (ds.Tables[0].Rows.Count > 0)
            {
                model = new GoodsInfo();
                if (ds.Tables[0].Rows[0]["GoodId"] != null && ds.Tables[0].Rows[0]["GoodId"].ToString() != "")
                {
                    model.GoodId = int.Parse(ds.Tables[0].Rows[0]["GoodId"].ToString());
                }
                model.ShopId = MySqlHelperUtil.GetInt(ds.Tables[0].Rows[0], "ShopId");
                if (ds.Tables[0].Rows[0]["ItemCode"] != null && ds.Tables[0].Rows[0]["ItemCode"].ToString() != "")
                {
                    model.ItemCode = ds.Tables[0].Rows[0]["ItemCode"].ToString();
                }
                if (ds.Tables[0].Rows[0]["SellCode"] != null && ds.Tables[0].Rows[0]["SellCode"].ToString() != "")
                {
                    model.SellCode = ds.Tables[0].Rows[0]["SellCode"].ToString();
                }
                if (ds.Tables[0].Rows[0]["StockCode"] != null && ds.Tables[0].Rows[0]["StockCode"].ToString() != "")
                {
                    model.StockCode = ds.Tables[0].Rows[0]["StockCode"].ToString();
                }
                if (ds.Tables[0].Rows[0]["OriginalName"] != null && ds.Tables[0].Rows[0]["OriginalName"].ToString() != "")
                {
                    model.OriginalName = ds.Tables[0].Rows[0]["OriginalName"].ToString();
                }
                if (ds.Tables[0].Rows[0]["ShortName"] != null && ds.Tables[0].Rows[0]["ShortName"].ToString() != "")
                {
                    model.ShortName = ds.Tables[0].Rows[0]["ShortName"].ToString();
                }
                if (ds.Tables[0].Rows[0]["PicUrl"] != null && ds.Tables[0].Rows[0]["PicUrl"].ToString() != "")
                {
                    model.PicUrl = ds.Tables[0].Rows[0]["PicUrl"].ToString();
                }
                if (ds.Tables[0].Rows[0]["State"] != null && ds.Tables[0].Rows[0]["State"].ToString() != "")
                {
                    model.State = int.Parse(ds.Tables[0].Rows[0]["State"].ToString());
                }
                return model;
            }
            return null;
        }
        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // Returns Goods rows ordered by ShopID. strWhere is appended unchanged after " where "
            // and must not be null, because Trim is called on it. A blank or whitespace-only
            // condition returns every row.
            var strSql = new StringBuilder();
            strSql.Append("select GoodId,ShopID,ItemCode,SellCode,StockCode,OriginalName,ShortName,PicUrl,State ");
            strSql.Append(" FROM Goods ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            strSql.Append(" Order by ShopID ");
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }

        /// <summary>
        /// 更新进行中交易订单的商品简称
        /// </summary>
        public bool UpdateShortNameInTrade(List<GoodsInfo> goodsList)
        {
            // For each good, finds the Order rows whose Trade has the good's ShopId and whose
            // ItemCode matches, then sets their ItemName to the good's ShortName. All goods share
            // one transaction, committed only after the last one. Any exception is logged and
            // returns false before the commit is reached.
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (var conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        var cmd = conn.CreateCommand();

                        using (var tran = conn.BeginTransaction())
                        {
                            cmd.Transaction = tran;
                            foreach (GoodsInfo goodsInfo in goodsList)
                            {
                                //获取订单ID集合
                                string sqlGetOrderList = "SELECT A.`TradeId`, A.`OrderId` FROM `Order` A \r\n" +
                                                             "INNER JOIN Trade B ON A.TradeId = B.TradeId\r\n" +
                                                             "WHERE B.`ShopId`=@ShopId AND A.`ItemCode` = @ItemCode";
                                MySqlParameter[] parameters = new[]
                                {new MySqlParameter("@ShopId", MySqlDbType.Int32),
                                new MySqlParameter("@ItemCode", MySqlDbType.String,50)};
                                parameters[0].Value = goodsInfo.ShopId;
                                parameters[1].Value = goodsInfo.ItemCode;

                                // Order ids are copied into a list and the reader is closed before
                                // any update runs, because the connection cannot run another
                                // command while this reader is still open on it.
                                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(tran, CommandType.Text, sqlGetOrderList, parameters))
                                {
                                    var orderIdList = new List<long>();
                                    while (dr.Read())
                                    {
                                        orderIdList.Add(MySqlHelperUtil.GetInt64(dr, "OrderId"));
                                    }
                                    dr.Close();

                                    foreach (long orderId in orderIdList)
                                    {
                                        // Each order is updated singly by OrderId, with the good's
                                        // ShortName as the new ItemName.
                                        var sqlUpdateOrder = "UPDATE `Order` SET `ItemName` = @ItemName WHERE `OrderId`=@OrderId";
                                        var para = new[]
                                        {new MySqlParameter("@ItemName", MySqlDbType.String,0),
                                        new MySqlParameter("@OrderId", MySqlDbType.Int64)
                                        };
                                        para[0].Value = goodsInfo.ShortName;
                                        para[1].Value = orderId;
                                        MySqlHelperUtil.ExecuteNonQuery(tran, CommandType.Text, sqlUpdateOrder, para);
                                    }
                                }
                            }
                            // The single commit covers the updates for every good in the list, so
                            // a failure on any good leaves all of them uncommitted.
                            tran.Commit();
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                return false;
            }
        }

        /// <summary>
        /// 更新进行中交易订单的商品简称
        /// </summary>
        public bool UpdateShortNameInTrade(GoodsInfo goodsInfo)
        {
            // Performs the same order-name update as the list overload, for one good, in its own
            // transaction under the write lock. It returns true after the commit and false after
            // logging any exception.
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();
                        MySqlCommand cmd = conn.CreateCommand();

                        using (MySqlTransaction tran = conn.BeginTransaction())
                        {
                            cmd.Transaction = tran;
                            //获取订单ID集合
                            string sqlGetOrderList = "SELECT A.`TradeId`, A.`OrderId` FROM `Order` A \r\n" +
                                                     "INNER JOIN Trade B ON A.TradeId = B.TradeId\r\n" +
                                                     "WHERE B.`ShopId`=@ShopId AND A.`ItemCode` = @ItemCode";
                            MySqlParameter[] parameters = new[]
                            {new MySqlParameter("@ShopId", MySqlDbType.Int32),
                            new MySqlParameter("@ItemCode", MySqlDbType.String,50)};
                            parameters[0].Value = goodsInfo.ShopId;
                            parameters[1].Value = goodsInfo.ItemCode;

                            // The matching order ids are read in full and the reader is closed
                            // before the updates, for the same reason as in the list overload.
                            using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(tran, CommandType.Text, sqlGetOrderList, parameters))
                            {
                                List<long> orderIdList = new List<long>();
                                long orderId;
                                while (dr.Read())
                                {
                                    orderId = MySqlHelperUtil.GetInt64(dr, "OrderId");
                                    orderIdList.Add(orderId);
                                }
                                dr.Close();

                                foreach (var id in orderIdList)
                                {
                                    orderId = id;
                                    var sqlUpdateOrder = "UPDATE `Order` SET `ItemName` = @ItemName WHERE `OrderId`=@OrderId";
                                    var para = new[]
                                    {new MySqlParameter("@ItemName", MySqlDbType.String,0),
                                     new MySqlParameter("@OrderId", MySqlDbType.Int64)
                                    };
                                    para[0].Value = goodsInfo.ShortName;
                                    para[1].Value = orderId;
                                    MySqlHelperUtil.ExecuteNonQuery(tran, CommandType.Text, sqlUpdateOrder, para);
                                }
                            }
                            // The commit happens inside the transaction's using block, so true is
                            // returned only after every matching order has been updated.
                            tran.Commit();
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                return false;
            }
        }
        #endregion  ExtensionMethod
    }
}
