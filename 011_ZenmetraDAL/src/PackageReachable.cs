/*
 * Stores and reads reachability results between a source id and a target id in the
 * packagereachable table, using the DbAccess.ReachableConnString database. GetBy returns the rows
 * for one source/target pair, Add inserts a batch inside a single transaction under a process-wide
 * lock, and Delete purges rows older than a number of days. The methods share only the connection
 * string and logger, and each opens its own connection.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using log4net;
using System.Reflection;
using Zenmetra.Models;

namespace Zenmetra.DAL
{
    public class PackageReachable
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns every row recorded for the exact source/target pair, or an empty list when there
        /// are none. UpdateTime is read with DateTime.MinValue passed as the fallback value.
        /// </summary>
        public List<PackageReachableInfo> GetBy(long sourceId, long targetId)
        {
            List<PackageReachableInfo> list = new List<PackageReachableInfo>();
            PackageReachableInfo item = null;

            MySqlParameter[] parameters = {		
					new MySqlParameter("@SourceId", MySqlDbType.Int64),	
					new MySqlParameter("@TargetId", MySqlDbType.Int64)};
            parameters[0].Value = sourceId;
            parameters[1].Value = targetId;
            try
            {
                string sql = "SELECT ReachableId,SourceId,TargetId," +
                    "UpdateTime,CorpId,PartnerId,Reachable,ServiceType,ErrorCode" +
                    " FROM packagereachable WHERE `SourceId` = @SourceId AND `TargetId` = @TargetId";

                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.ReachableConnString,
                    CommandType.Text, sql,
                    parameters))
                {
                    while (reader.Read())
                    {
                        item = new PackageReachableInfo();
                        item.ReachableId = MySqlHelperUtil.GetInt(reader, "ReachableId");
                        item.SourceId = MySqlHelperUtil.GetInt64(reader, "SourceId");
                        item.TargetId = MySqlHelperUtil.GetInt64(reader, "TargetId");
                        item.UpdateTime = MySqlHelperUtil.GetDateTime(reader, "UpdateTime", DateTime.MinValue);
                        item.CorpId = MySqlHelperUtil.GetInt(reader, "CorpId");
                        item.PartnerId = MySqlHelperUtil.GetInt64(reader, "PartnerId");
                        item.Reachable = MySqlHelperUtil.GetInt(reader, "Reachable");
                        item.ServiceType = MySqlHelperUtil.GetInt64(reader, "ServiceType");
                        item.ErrorCode = MySqlHelperUtil.GetString(reader, "ErrorCode");
                        list.Add(item);
                    }

                    reader.Close();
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
        /// Static, so Add calls from every instance in the process run one at a time.
        /// </summary>
        private static object _objLock = new object();
        /// <summary>
        /// Inserts the whole list in one transaction on a dedicated connection. Commit happens only
        /// after every row has executed, so a failure part-way disposes the uncommitted transaction
        /// and none of the batch remains. Exceptions are logged here and the method then returns
        /// normally.
        /// </summary>
        public void Add(List<PackageReachableInfo> list)
        {
            lock (_objLock)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into packagereachable(");
                strSql.Append("SourceId,TargetId,UpdateTime,CorpId,PartnerId,Reachable,ServiceType,ErrorCode)");
                strSql.Append(" values (");
                strSql.Append("@SourceId,@TargetId,@UpdateTime,@CorpId,@PartnerId,@Reachable,@ServiceType,@ErrorCode)");
                try
                {
                    using (MySqlConnection conn = new MySqlConnection(DbAccess.ReachableConnString))
                    {
                        conn.Open();
                        using (MySqlTransaction trans = conn.BeginTransaction())
                        {
                            // An empty list still opens a connection and commits an empty
                            // transaction.
                            foreach (var model in list)
                            {
                                MySqlParameter[] parameters = {
					            new MySqlParameter("@SourceId", MySqlDbType.Int64),
					            new MySqlParameter("@TargetId", MySqlDbType.Int64),
					            new MySqlParameter("@UpdateTime", MySqlDbType.DateTime),
					            new MySqlParameter("@CorpId", MySqlDbType.Int32),
					            new MySqlParameter("@PartnerId", MySqlDbType.Int64),
					            new MySqlParameter("@Reachable", MySqlDbType.Int32),
					            new MySqlParameter("@ServiceType", MySqlDbType.Int64),
					            new MySqlParameter("@ErrorCode", MySqlDbType.VarChar,200)};
                                parameters[0].Value = model.SourceId;
                                parameters[1].Value = model.TargetId;
                                parameters[2].Value = model.UpdateTime;
                                parameters[3].Value = model.CorpId;
                                parameters[4].Value = model.PartnerId;
                                parameters[5].Value = model.Reachable;
                                parameters[6].Value = model.ServiceType;
                                parameters[7].Value = model.ErrorCode;

                                MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, strSql.ToString(), parameters);
                            }
                            trans.Commit();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.ToString());
                }
            }
        }

        public void Delete(int days)
        {
            try
            {
                // Zero deletes nothing. Otherwise the sign of days is ignored: 7 and -7 both
                // delete rows whose UpdateTime is earlier than today's midnight minus seven days.
                if (days == 0) return;
                if (days > 0)
                    days *= -1;
                // DateTime.Today is midnight local time, so the cutoff falls on a day boundary and
                // rows from the cutoff day itself are kept.
                DateTime dtDel = DateTime.Today.AddDays(days);
                string strSql = "delete from `packagereachable` where `UpdateTime` < @UpdateTime";

                MySqlParameter[] parameters = {		
					new MySqlParameter("@UpdateTime", MySqlDbType.DateTime)};
                parameters[0].Value = dtDel;

                MySqlHelperUtil.ExecuteNonQuery(DbAccess.ReachableConnString,
                    CommandType.Text, strSql,
                    parameters);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                throw ex;
            }
        }
    }
}
