/*
 * Reads and writes rows of the SMSent table in MySQL, using the MySqlHelperUtil helpers and the
 * DbAccess.BelrariaConnString connection string. Each method that changes data runs inside the
 * disposable returned by DbAccess.GetMySqlWriteLock_MainDB(), held until its statement finishes.
 * The read methods run without that lock. The list queries attach a ShopID by joining SMSent to
 * PromotionLogs and BuyerGroup, or to the SMSentTrade or SMSentPackage link tables, and they split
 * rows on whether GroupLogId is -1. The SendId that Add returns is the key those link rows carry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;

namespace Zenmetra.DAL
{
    /// <summary>
    /// 数据访问类:SMSent
    /// </summary>
    public class SMSent
    {
        /// <summary>
        /// A single logger shared by all instances, named after the declaring type, which is found
        /// by reflection when the type loads.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public SMSent()
        { }
        #region  BasicMethod

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int SendId)
        {
            // Counts the rows with this SendId, and MySqlHelperUtil.Exists turns the count into a
            // bool. It only reads, so no write lock is taken.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from SMSent");
            strSql.Append(" where SendId=@SendId ");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SendId", MySqlDbType.Int64,4)			};
            parameters[0].Value = SendId;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public void Add(List<SMSentInfo> list)
        {
            // Inserts every model on one connection opened here and in one transaction, so nothing
            // is committed unless every insert succeeds. The write lock is held for the whole
            // batch. An empty list opens and commits an empty transaction. Any exception is logged
            // by message only and rethrown to the caller.
            try
            {
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                    {
                        conn.Open();

                        // Each insert below passes this transaction to ExecuteNonQuery instead of
                        // a connection string, so it joins the transaction.
                        MySqlTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);

                        foreach (var model in list)
                        {
                            // 定义SQL命令文本
                            StringBuilder strSql = new StringBuilder();
                            // SendId is left out of the column list so the database assigns it, as
                            // the single-row Add reads back through LAST_INSERT_ID.
                            strSql.Append("insert into SMSent(");
                            strSql.Append("Type,RecName,RecMobile,Content,SMSTemplateId,`SendTime`,`GroupLogId`)");
                            strSql.Append(" values (");
                            strSql.Append("@Type,@RecName,@RecMobile,@Content,@SMSTemplateId,@SendTime,@GroupLogId)");
                            MySqlParameter[] parameters =
                            {
                                    new MySqlParameter("@Type", MySqlDbType.Int64),
                                    new MySqlParameter("@RecName", MySqlDbType.String,50),
                                    new MySqlParameter("@RecMobile", MySqlDbType.String,50),
                                    new MySqlParameter("@Content", MySqlDbType.String,255),
                                    new MySqlParameter("@SMSTemplateId", MySqlDbType.Int64),
                                    new MySqlParameter("@SendTime", MySqlDbType.DateTime),
                                    new MySqlParameter("@GroupLogId", MySqlDbType.Int64)
                            };

                            // Values must follow the parameter array order, from index 0 for Type
                            // to index 6 for GroupLogId.
                            parameters[0].Value = model.Type;
                            parameters[1].Value = model.RecName;
                            parameters[2].Value = model.RecMobile;
                            parameters[3].Value = model.Content;
                            parameters[4].Value = model.SMSTemplateId;
                            parameters[5].Value = model.SendTime;
                            parameters[6].Value = model.GroupLogId;

                            MySqlHelperUtil.ExecuteNonQuery(tran, CommandType.Text, strSql.ToString(), parameters);
                        }

                        // Commit happens only after the loop. If an insert throws, control jumps
                        // to the catch without committing, and disposing the connection drops the
                        // open transaction.
                        tran.Commit();
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Inserts one row and returns its new SendId. If anything throws, the error is logged and
        /// swallowed and the method returns -1, so callers must check for -1.
        /// </summary>
        public long Add(Zenmetra.Models.SMSentInfo model)
        {
            long SendId = -1;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into SMSent(");
            strSql.Append("Type,RecName,RecMobile,Content,SMSTemplateId,`SendTime`,`GroupLogId`)");
            strSql.Append(" values (");
            strSql.Append("@Type,@RecName,@RecMobile,@Content,@SMSTemplateId,@SendTime,@GroupLogId)");
            MySqlParameter[] parameters = {
					new MySqlParameter("@Type", MySqlDbType.Int64),
					new MySqlParameter("@RecName", MySqlDbType.String,50),
					new MySqlParameter("@RecMobile", MySqlDbType.String,50),
					new MySqlParameter("@Content", MySqlDbType.String,255),
					new MySqlParameter("@SMSTemplateId", MySqlDbType.Int64),
                    new MySqlParameter("@SendTime",MySqlDbType.DateTime),new MySqlParameter("@GroupLogId",MySqlDbType.Int64)};
            parameters[0].Value = model.Type;
            parameters[1].Value = model.RecName;
            parameters[2].Value = model.RecMobile;
            parameters[3].Value = model.Content;
            parameters[4].Value = model.SMSTemplateId;
            parameters[5].Value = model.SendTime;
            parameters[6].Value = model.GroupLogId;
            try
            {
                // The id query goes into the same command text so it runs on the same connection
                // as the insert; LAST_INSERT_ID() is per connection. Selecting it FROM SMSent
                // would repeat the value once per table row, so limit 1 keeps a single row.
                strSql.Append(";");
                strSql.Append("SELECT LAST_INSERT_ID() FROM `SMSent` limit 1;");
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    // The INSERT yields no result set, so the scalar is the id from the SELECT
                    // that follows it.
                    SendId = Convert.ToInt64(obj);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
            return SendId;
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(Zenmetra.Models.SMSentInfo model)
        {
            // Overwrites every column except SendId on the row matching model.SendId. Returns true
            // when the helper reports at least one affected row and false when no row matched.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update SMSent set ");
            strSql.Append("Type=@Type,");
            strSql.Append("RecName=@RecName,");
            strSql.Append("RecMobile=@RecMobile,");
            strSql.Append("Content=@Content,");
            strSql.Append("SMSTemplateId=@SMSTemplateId,");
            strSql.Append("SendTime = @SendTime,");
            strSql.Append("GroupLogId = @GroupLogId");
            strSql.Append(" where SendId=@SendId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@Type", MySqlDbType.Int64),
					new MySqlParameter("@RecName", MySqlDbType.String,50),
					new MySqlParameter("@RecMobile", MySqlDbType.String,50),
					new MySqlParameter("@Content", MySqlDbType.String,255),
					new MySqlParameter("@SMSTemplateId", MySqlDbType.Int64,4),
                    new MySqlParameter("@SendTime",MySqlDbType.DateTime),new MySqlParameter("@GroupLogId",MySqlDbType.Int64),
					new MySqlParameter("@SendId", MySqlDbType.Int64)};
            // Index 7 is @SendId, which is used only in the WHERE clause.
            parameters[0].Value = model.Type;
            parameters[1].Value = model.RecName;
            parameters[2].Value = model.RecMobile;
            parameters[3].Value = model.Content;
            parameters[4].Value = model.SMSTemplateId;
            parameters[5].Value = model.SendTime;
            parameters[6].Value = model.GroupLogId;
            parameters[7].Value = model.SendId;

            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                if (rows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int SendId)
        {

            // Deletes the row with this SendId under the write lock and returns true when a row
            // was removed. SMSentTrade and SMSentPackage rows for the same id are not touched.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from SMSent ");
            strSql.Append(" where SendId=@SendId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SendId", MySqlDbType.Int64,4)			};
            parameters[0].Value = SendId;

            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                if (rows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        public bool DeleteList(string SendIdlist)
        {
            // Splits the comma-separated list, drops empty entries and trims each id. Each id is
            // bound as its own numbered parameter rather than written into the SQL. For "3, 7,,9"
            // the clause becomes SendId in (@SendId0,@SendId1,@SendId2). A null list is treated as
            // an empty string.
            string[] ids = (SendIdlist ?? "").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            List<string> names = new List<string>();
            List<MySqlParameter> parameters = new List<MySqlParameter>();
            for (int i = 0; i < ids.Length; i++)
            {
                names.Add("@SendId" + i);
                parameters.Add(new MySqlParameter("@SendId" + i, ids[i].Trim()));
            }

            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from SMSent ");
            strSql.Append(" where SendId in (" + string.Join(",", names) + ")  ");
            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                // True if at least one of the listed rows was deleted, false if none matched.
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters.ToArray());
                if (rows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        /// Returns the SMSent rows of one Type, newest SendTime first, each tagged with a ShopID
        /// found through a join. The inner joins drop any message that has no matching rows on the
        /// other side. Errors are logged with their full text and rethrown.
        /// </summary>
        public List<SMSentInfo> GetByType(int type)
        {
            List<SMSentInfo> list = new List<SMSentInfo>();
            SMSentInfo model = null;

            MySqlParameter[] parameters = {
					new MySqlParameter("@Type", MySqlDbType.Int64)};
            parameters[0].Value = type;

            try
            {
                string sql;
                // Type 5 rows reach a shop through GroupLogId: PromotionLogs.LogId gives GroupId,
                // and BuyerGroup gives the ShopID for it. Rows whose GroupLogId is -1 are left
                // out.
                if (type == 5)
                {
                    sql =
                        @"SELECT A.`SendId`,A.`Type`,A.`RecName`,A.`RecMobile`,A.`Content`,A.`SMSTemplateId`,A.`SendTime`,A.`GroupLogId`, B.`ShopID` FROM `SMSent` A
INNER JOIN `PromotionLogs` P ON A.`GroupLogId` = P.`LogId` 
INNER JOIN `BuyerGroup` B ON P.`GroupId` = B.`GroupId`
WHERE `Type` = @Type AND A.`GroupLogId` <> -1
ORDER BY A.`SendTime` DESC";
                }
                else
                {
                    // Every other type requires GroupLogId -1 and takes ShopID from SMSentTrade.
                    // Because of the DISTINCT on SendId and ShopID, a message linked to three
                    // trades of one shop gives one row, while a message linked to two shops gives
                    // two.
                    sql =
                        @"SELECT A.`SendId`,A.`Type`,A.`RecName`,A.`RecMobile`,A.`Content`,A.`SMSTemplateId`,A.`SendTime`,A.`GroupLogId`, B.`ShopID` FROM `SMSent` A
INNER JOIN (SELECT DISTINCT `SendId`,`ShopID` FROM `SMSentTrade`) B ON A.`SendId` = B.`SendId`
WHERE `Type` = @Type AND A.`GroupLogId` = -1
ORDER BY A.`SendTime` DESC";
                }

                // Disposed by the using block. SendTime falls back to DateTime.MinValue, and
                // ShopID is read as a string into ShopIdent.
                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    while (dr.Read())
                    {
                        model = new SMSentInfo();

                        model.SendId = MySqlHelperUtil.GetInt(dr, "SendId");
                        model.Type = MySqlHelperUtil.GetInt(dr, "Type");
                        model.RecName = MySqlHelperUtil.GetString(dr, "RecName");
                        model.RecMobile = MySqlHelperUtil.GetString(dr, "RecMobile");
                        model.Content = MySqlHelperUtil.GetString(dr, "Content");
                        model.SMSTemplateId = MySqlHelperUtil.GetInt(dr, "SMSTemplateId");
                        model.SendTime = MySqlHelperUtil.GetDateTime(dr, "SendTime", DateTime.MinValue);
                        model.ShopIdent = MySqlHelperUtil.GetString(dr, "ShopID");
                        model.GroupLogId = MySqlHelperUtil.GetInt64(dr, "GroupLogId");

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
        /// Works like the non-5 branch of GetByType but joins SMSentPackage. It returns rows of the
        /// given type with GroupLogId -1 that have package links, one per distinct SendId and
        /// ShopID pair, newest first.
        /// </summary>
        public List<SMSentInfo> GetByPackageType(int type)
        {
            List<SMSentInfo> list = new List<SMSentInfo>();
            SMSentInfo model = null;

            MySqlParameter[] parameters = {
					new MySqlParameter("@Type", MySqlDbType.Int64)};
            parameters[0].Value = type;

            try
            {
                string sql = @"SELECT A.`SendId`,A.`Type`,A.`RecName`,A.`RecMobile`,A.`Content`,A.`SMSTemplateId`,A.`SendTime`,A.`GroupLogId`, B.`ShopID` FROM `SMSent` A
INNER JOIN (SELECT DISTINCT `SendId`,`ShopID` FROM `SMSentPackage`) B ON A.`SendId` = B.`SendId`
WHERE `Type` = @Type AND A.`GroupLogId` = -1
ORDER BY A.`SendTime` DESC";

                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    while (dr.Read())
                    {
                        model = new SMSentInfo();

                        model.SendId = MySqlHelperUtil.GetInt(dr, "SendId");
                        model.Type = MySqlHelperUtil.GetInt(dr, "Type");
                        model.RecName = MySqlHelperUtil.GetString(dr, "RecName");
                        model.RecMobile = MySqlHelperUtil.GetString(dr, "RecMobile");
                        model.Content = MySqlHelperUtil.GetString(dr, "Content");
                        model.SMSTemplateId = MySqlHelperUtil.GetInt(dr, "SMSTemplateId");
                        model.SendTime = MySqlHelperUtil.GetDateTime(dr, "SendTime", DateTime.MinValue);
                        model.ShopIdent = MySqlHelperUtil.GetString(dr, "ShopID");
                        model.GroupLogId = MySqlHelperUtil.GetInt64(dr, "GroupLogId");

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
        /// Returns type 5 rows whose GroupLogId is not -1 and whose SendTime is after the cutoff.
        /// No shop is joined, so ShopIdent stays unset.
        /// </summary>
        public List<SMSentInfo> GetByHours(int hours)
        {
            List<SMSentInfo> list = new List<SMSentInfo>();
            SMSentInfo model = null;

            MySqlParameter[] parameters = {
					new MySqlParameter("@SendTime", MySqlDbType.DateTime)};
            // The cutoff is local now minus hours. For hours = 24 at 10:00 it is 10:00 the
            // previous day. A negative value moves the cutoff into the future.
            parameters[0].Value = DateTime.Now.AddHours(-1 * hours);

            try
            {
                // The type 5 is a constant formatted into the text, while the cutoff is bound
                // through @SendTime.
                string sql = string.Format(@"SELECT `SendId`,`Type`,`RecName`,`RecMobile`,`Content`,`SMSTemplateId`,`SendTime`,`GroupLogId` FROM `SMSent`
                WHERE `Type` = {0} AND `SendTime` > @SendTime AND `GroupLogId` <> -1", 5);

                using (MySqlDataReader dr = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters))
                {
                    while (dr.Read())
                    {
                        model = new SMSentInfo();

                        model.SendId = MySqlHelperUtil.GetInt(dr, "SendId");
                        model.Type = MySqlHelperUtil.GetInt(dr, "Type");
                        model.RecName = MySqlHelperUtil.GetString(dr, "RecName");
                        model.RecMobile = MySqlHelperUtil.GetString(dr, "RecMobile");
                        model.Content = MySqlHelperUtil.GetString(dr, "Content");
                        model.SMSTemplateId = MySqlHelperUtil.GetInt(dr, "SMSTemplateId");
                        model.SendTime = MySqlHelperUtil.GetDateTime(dr, "SendTime", DateTime.MinValue);
                        model.GroupLogId = MySqlHelperUtil.GetInt64(dr, "GroupLogId");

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
        /// 得到一个对象实体
        /// </summary>
        public Zenmetra.Models.SMSentInfo GetModel(int SendId)
        {

            // Loads the row with this SendId into a new SMSentInfo, or returns null when no row
            // matches.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SendId,Type,RecName,RecMobile,Content,SMSTemplateId,`SendTime`,`GroupLogId` from SMSent ");
            strSql.Append(" where SendId=@SendId");
            MySqlParameter[] parameters = {
					new MySqlParameter("@SendId", MySqlDbType.Int64)			};
            parameters[0].Value = SendId;

            Zenmetra.Models.SMSentInfo model = new Zenmetra.Models.SMSentInfo();
            DataSet ds = MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
            if (ds.Tables[0].Rows.Count > 0)
            {
                // A DBNull column turns into an empty string, so these checks keep the model's
                // default value for null ids, types and template ids instead of passing "" to
                // int.Parse.
                if (ds.Tables[0].Rows[0]["SendId"].ToString() != "")
                {
                    model.SendId = int.Parse(ds.Tables[0].Rows[0]["SendId"].ToString());
                }
                if (ds.Tables[0].Rows[0]["Type"].ToString() != "")
                {
                    model.Type = int.Parse(ds.Tables[0].Rows[0]["Type"].ToString());
                }
                // String columns are copied through ToString, so a database NULL becomes an empty
                // string here rather than null.
                model.RecName = ds.Tables[0].Rows[0]["RecName"].ToString();
                model.RecMobile = ds.Tables[0].Rows[0]["RecMobile"].ToString();
                model.Content = ds.Tables[0].Rows[0]["Content"].ToString();
                if (ds.Tables[0].Rows[0]["SMSTemplateId"].ToString() != "")
                {
                    model.SMSTemplateId = int.Parse(ds.Tables[0].Rows[0]["SMSTemplateId"].ToString());
                }
                model.SendTime = MySqlHelperUtil.GetDateTime(ds.Tables[0].Rows[0], "SendTime", DateTime.MinValue);
                model.GroupLogId = MySqlHelperUtil.GetInt64(ds.Tables[0].Rows[0], "GroupLogId");

                return model;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            // Returns all SMSent columns, filtered by strWhere when it is not blank. The text is
            // appended to the SQL exactly as written, so callers pass a complete condition. A null
            // strWhere throws on Trim.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select SendId,Type,RecName,RecMobile,Content,SMSTemplateId, `SendTime`,`GroupLogId` ");
            strSql.Append(" FROM SMSent ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return MySqlHelperUtil.ExecuteDataset(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString());
        }
        #endregion  BasicMethod
        #region  ExtensionMethod

        /// <summary>
        /// 清理短信记录
        /// </summary>
        /// <returns></returns>
        public bool DeleteExpireSMS()
        {
            // Multi-table delete: each SMSent row older than the cutoff is removed together with
            // its SMSentTrade rows. The LEFT JOIN keeps messages that have no trade rows in the
            // delete. SMSentPackage rows are not removed.
            string sql = @"DELETE S,ST FROM `SMSent` S LEFT JOIN `SMSentTrade` ST ON S.SendId=ST.SendId WHERE SendTime < @SendTime";
            MySqlParameter[] parameters =
            {
                new MySqlParameter("@SendTime", MySqlDbType.DateTime)
            };

            // The cutoff is 20 days before local now; run at noon, it removes rows sent before
            // noon 20 days earlier. The method returns true when the affected count, which covers
            // both tables, is above zero.
            parameters[0].Value = DateTime.Now.AddDays(-20);

            using (DbAccess.GetMySqlWriteLock_MainDB())
            {
                int rows = MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql, parameters);
                if (rows > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 得到最大短信发送时间
        /// </summary>
        /// <returns></returns>
        public string GetMaxSendTime()
        {
            // Returns the latest SendTime as the text of the scalar's ToString, or an empty string
            // when the helper returns null.
            string sql = @"select Max(SendTime) as SendTime from smsent";
            object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, sql);
            if (obj != null)
            {
                return obj.ToString();
            }
            return "";
        }
        #endregion  ExtensionMethod
    }
}
