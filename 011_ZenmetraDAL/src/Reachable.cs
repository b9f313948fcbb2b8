/*
 * Records reachability entries between a source ID and a target ID, with remarks and company
 * details. Rows can be inserted one at a time, returning the new key, or as a batch in one
 * transaction. Rows can also be pruned by age in UpdateTime and fetched by a source and target
 * pair. Every call uses DbAccess.ReachableConnString. The static _objLock serializes the two Add
 * overloads across all instances in the process, while Delete and GetBy run without it. Single Add
 * reports failure as -1, batch Add only logs errors, and Delete and GetBy log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Models;


namespace Zenmetra.DAL
{
    public class Reachable
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public Reachable()
        { }
        #region  BasicMethod

        /// <summary>
        /// Static, so one lock covers every Reachable instance in the process, not just one object.
        /// </summary>
        static object _objLock = new object();

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public long Add(ReachableInfo model)
        {
            // The whole build and execute step, including the key read-back, runs under the lock,
            // so two single or batch inserts from this process never overlap.
            lock (_objLock)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into Reachable(");
                strSql.Append("SourceId,TargetId,UpdateTime,CoverRemark,UncoverRemark,AccountNo,CompanyCode,CompanyId,CompanyName,FullName,RegMailNo,WangwangId)");
                strSql.Append(" values (");
                strSql.Append("@SourceId,@TargetId,@UpdateTime,@CoverRemark,@UncoverRemark,@AccountNo,@CompanyCode,@CompanyId,@CompanyName,@FullName,@RegMailNo,@WangwangId)");
                MySqlParameter[] parameters = {
					new MySqlParameter("@SourceId", MySqlDbType.Int64),
					new MySqlParameter("@TargetId", MySqlDbType.Int64),
					new MySqlParameter("@UpdateTime", MySqlDbType.DateTime),
					new MySqlParameter("@CoverRemark", MySqlDbType.String),
					new MySqlParameter("@UncoverRemark", MySqlDbType.String),
					new MySqlParameter("@AccountNo", MySqlDbType.String),
					new MySqlParameter("@CompanyCode", MySqlDbType.String),
					new MySqlParameter("@CompanyId", MySqlDbType.Int64),
					new MySqlParameter("@CompanyName", MySqlDbType.String),
					new MySqlParameter("@FullName", MySqlDbType.String),
					new MySqlParameter("@RegMailNo", MySqlDbType.String),
					new MySqlParameter("@WangwangId", MySqlDbType.String)};
                // Values are assigned by a running index, so their order must match the parameter
                // array above exactly; adding a column means changing both in the same position.
                int i = 0;
                parameters[i++].Value = model.SourceId;
                parameters[i++].Value = model.TargetId;
                parameters[i++].Value = model.UpdateTime;
                // Null strings are stored as empty strings, so these text columns never receive
                // NULL from this method.
                parameters[i++].Value = model.CoverRemark ?? "";
                parameters[i++].Value = model.UncoverRemark ?? "";
                parameters[i++].Value = model.AccountNo ?? "";
                parameters[i++].Value = model.CompanyCode ?? "";
                parameters[i++].Value = model.CompanyId;
                parameters[i++].Value = model.CompanyName ?? "";
                parameters[i++].Value = model.FullName ?? "";
                parameters[i++].Value = model.RegMailNo ?? "";
                parameters[i++].Value = model.WangwangId ?? "";

                try
                {
                    // The insert and a SELECT LAST_INSERT_ID() are sent as one command text, so
                    // the key is read back on the same connection that did the insert.
                    strSql.Append(";");
                    strSql.Append("SELECT LAST_INSERT_ID() FROM `Shop` limit 1;");
                    object obj = MySqlHelperUtil.ExecuteScalar(DbAccess.ReachableConnString, CommandType.Text, strSql.ToString(), parameters);
                    // Convert.ToInt64 turns the scalar into the new ReachableId.
                    return Convert.ToInt64(obj);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                    // -1 marks failure. The error is logged but not rethrown, so callers must
                    // check for it.
                    return -1;
                }
            }
        }

        /// <summary>
        /// 批量增加数据，使用事务处理，增加调用端效率。
        /// </summary>
        public void Add(List<ReachableInfo> list)
        {
            lock (_objLock)
            {
                // The SQL text is built once and reused for every row; only the parameter values
                // change per model.
                System.Text.StringBuilder strSql = new System.Text.StringBuilder();
                strSql.Append("insert into Reachable(");
                strSql.Append("SourceId,TargetId,UpdateTime,CoverRemark,UncoverRemark,AccountNo,CompanyCode,CompanyId,CompanyName,FullName,RegMailNo,WangwangId)");
                strSql.Append(" values (");
                strSql.Append("@SourceId,@TargetId,@UpdateTime,@CoverRemark,@UncoverRemark,@AccountNo,@CompanyCode,@CompanyId,@CompanyName,@FullName,@RegMailNo,@WangwangId)");

                try
                {
                    // One connection and one transaction cover the whole list, so either all rows
                    // are committed or, if any insert throws, Commit is skipped and the using
                    // blocks dispose the uncommitted transaction.
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.ReachableConnString))
                    {
                        conn.Open();
                        using (MySqlTransaction trans = conn.BeginTransaction())
                        {
                            foreach (ReachableInfo model in list)
                            {
                                // A new parameter array is made for each row, so no parameter
                                // object is shared between commands.
                                MySqlParameter[] parameters = {
					                new MySqlParameter("@SourceId", MySqlDbType.Int64),
					                new MySqlParameter("@TargetId", MySqlDbType.Int64),
					                new MySqlParameter("@UpdateTime", MySqlDbType.DateTime),
					                new MySqlParameter("@CoverRemark", MySqlDbType.String),
					                new MySqlParameter("@UncoverRemark", MySqlDbType.String),
					                new MySqlParameter("@AccountNo", MySqlDbType.String),
					                new MySqlParameter("@CompanyCode", MySqlDbType.String),
					                new MySqlParameter("@CompanyId", MySqlDbType.Int64),
					                new MySqlParameter("@CompanyName", MySqlDbType.String),
					                new MySqlParameter("@FullName", MySqlDbType.String),
					                new MySqlParameter("@RegMailNo", MySqlDbType.String),
					                new MySqlParameter("@WangwangId", MySqlDbType.String)};
                                int i = 0;
                                parameters[i++].Value = model.SourceId;
                                parameters[i++].Value = model.TargetId;
                                parameters[i++].Value = model.UpdateTime;
                                parameters[i++].Value = model.CoverRemark ?? "";
                                parameters[i++].Value = model.UncoverRemark ?? "";
                                parameters[i++].Value = model.AccountNo ?? "";
                                parameters[i++].Value = model.CompanyCode ?? "";
                                parameters[i++].Value = model.CompanyId;
                                parameters[i++].Value = model.CompanyName ?? "";
                                parameters[i++].Value = model.FullName ?? "";
                                parameters[i++].Value = model.RegMailNo ?? "";
                                parameters[i++].Value = model.WangwangId ?? "";

                                // ExecuteScalar is called for each row and its result is dropped;
                                // unlike the single Add, no key is read back.
                                MySqlHelperUtil.ExecuteScalar(trans, CommandType.Text, strSql.ToString(), parameters);
                            }
                            // An empty list opens and commits an empty transaction and inserts
                            // nothing.
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so a caller cannot tell a failed batch
                    // from a stored one.
                    Logger.Error(ex.ToString());
                }
            }
        }

        public void Delete(int days)
        {
            try
            {
                // 0 deletes nothing. A positive count is made negative so both 7 and -7 mean "7
                // days back".
                if (days == 0) return;
                else if (days > 0)
                    days = days * -1;

                // Example: days = 7, run on the 10th, gives midnight of the 3rd. Rows updated
                // before that midnight are deleted; rows from the 3rd itself are kept.
                DateTime date = DateTime.Today.AddDays(days);

                string strSql = "delete from `Reachable` where `UpdateTime` < @UpdateTime";

                MySqlParameter[] parameters = { 
                                              new MySqlParameter("@UpdateTime", MySqlDbType.DateTime)
                                          };
                parameters[0].Value = date;

                // Delete does not take _objLock, so it can run at the same time as an Add from
                // this process.
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.ReachableConnString, CommandType.Text, strSql, parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Returns every row for the exact source and target pair, not just the first one.
        /// </summary>
        public List<ReachableInfo> GetBy(long sourceId, long targetId)
        {
            List<ReachableInfo> list = new List<ReachableInfo>();
            ReachableInfo model = null;

            MySqlParameter[] parameters = { 
                                              new MySqlParameter("@SourceId", MySqlDbType.Int64),
                                              new MySqlParameter("@TargetId", MySqlDbType.Int64)
                                          };
            parameters[0].Value = sourceId;
            parameters[1].Value = targetId;

            try
            {
                // There is no ORDER BY, so the order of the returned rows is not fixed by this
                // query.
                string strSql = "SELECT ReachableId,SourceId,TargetId,UpdateTime,CoverRemark,UncoverRemark,AccountNo,CompanyCode,CompanyId,CompanyName,FullName,RegMailNo,WangwangId FROM `Reachable` WHERE `SourceId` = @SourceId AND `TargetId` = @TargetId";

                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.ReachableConnString, CommandType.Text, strSql, parameters))
                {
                    while (reader.Read())
                    {
                        // A new model is created for each row before it is added, so list entries
                        // never share an object.
                        model = new ReachableInfo();
                        model.ReachableId = MySqlHelperUtil.GetInt64(reader, "ReachableId");
                        model.SourceId = MySqlHelperUtil.GetInt64(reader, "SourceId");
                        model.TargetId = MySqlHelperUtil.GetInt64(reader, "TargetId");
                        model.UpdateTime = MySqlHelperUtil.GetDateTime(reader, "UpdateTime", DateTime.MinValue);
                        model.CoverRemark = MySqlHelperUtil.GetString(reader, "CoverRemark");
                        model.UncoverRemark = MySqlHelperUtil.GetString(reader, "UncoverRemark");
                        model.AccountNo = MySqlHelperUtil.GetString(reader, "AccountNo");
                        model.CompanyCode = MySqlHelperUtil.GetString(reader, "CompanyCode");
                        model.CompanyId = MySqlHelperUtil.GetInt64(reader, "CompanyId");
                        model.CompanyName = MySqlHelperUtil.GetString(reader, "CompanyName");
                        model.FullName = MySqlHelperUtil.GetString(reader, "FullName");
                        model.RegMailNo = MySqlHelperUtil.GetString(reader, "RegMailNo");
                        model.WangwangId = MySqlHelperUtil.GetString(reader, "WangwangId");
                        list.Add(model);
                    }
                    reader.Close();
                }

                // No match gives an empty list, not null; on error the exception is logged and
                // rethrown.
                return list;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }

        #endregion  BasicMethod
    }
}
