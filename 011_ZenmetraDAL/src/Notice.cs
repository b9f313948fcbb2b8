/*
 * Reads and writes rows of the Notice table through parameterized MySQL commands against
 * DbAccess.BelrariaConnString. Each row is keyed by the triple of notice type, account and message
 * id. Add inserts a notice and returns the LAST_INSERT_ID() value, Update changes only the
 * IsReader flag, and Exists and IsReader look up one row by the triple. GetNoticeInfos lists an
 * account's unexpired notices of one type. Every method except Exists runs its command inside a
 * using block on DbAccess.GetMySqlWriteLock_MainDB() and catches exceptions instead of letting
 * them propagate.
 */
namespace Zenmetra.DAL
{
    using log4net;
    using MySql.Data.MySqlClient;
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text;
    using Zenmetra.Models;
    using Zenmetra.Utility;
    using System.Linq;
    /// <summary>
    /// 数据访问类:Notice
    /// </summary>
    public class Notice
    {
        #region 公用

        /// <summary>
        /// One log4net logger for the class, named after the declaring type. Update, GetNoticeInfos
        /// and Add write exception messages to it, while IsReader discards its exception without
        /// logging.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Counts rows that match all three keys, using MySqlHelperUtil.Exists. Unlike the other
        /// methods, it takes no lock and catches nothing, so a database error reaches the caller.
        /// </summary>
        public bool Exists(string noticeType, string account, long msgId)
        {
            StringBuilder strSql = new StringBuilder();
			strSql.Append("select count(1) from `Notice`");
            strSql.Append(" where NoticeType=@NoticeType ");
            strSql.Append(" and Account=@Account and MsgId=@MsgId");

			MySqlParameter[] parameters = {
					new MySqlParameter("@NoticeType", MySqlDbType.String,50),
					new MySqlParameter("@Account", MySqlDbType.String,50),
					new MySqlParameter("@MsgId", MySqlDbType.Int64)
			};
            parameters[0].Value = noticeType;
            parameters[1].Value = account;
            parameters[2].Value = msgId;

            return MySqlHelperUtil.Exists(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
        }

        // 是否已读
        public bool IsReader(string noticeType, string account, long msgId)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select IsReader from `Notice`");
            strSql.Append(" where NoticeType=@NoticeType ");
            strSql.Append(" and Account=@Account and MsgId=@MsgId");
            // The selected value is converted with Convert.ToBoolean. Any exception, whether from
            // the query or the conversion, makes the method report the notice as already read.
            try
            {
                MySqlParameter[] parameters = {
					new MySqlParameter("@NoticeType", MySqlDbType.String,50),
					new MySqlParameter("@Account", MySqlDbType.String,50),
					new MySqlParameter("@MsgId", MySqlDbType.Int64)
			    };
                parameters[0].Value = noticeType;
                parameters[1].Value = account;
                parameters[2].Value = msgId;
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    return Convert.ToBoolean(MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters));
                }
            }
            catch(Exception e)
            {
                return true;
            }
        }


        /// <summary>
        /// 更新记录
        /// </summary>
        public void Update(NoticeInfo model)
        {
            // Only IsReader is written, and the row is found by the three key columns. A null type
            // or account is sent as an empty string. A failed update is logged but not reported,
            // so the caller cannot tell whether any row changed.
            StringBuilder strSql = new StringBuilder();
            strSql.Append(" update `Notice` set IsReader=@IsReader where NoticeType=@NoticeType ");
			strSql.Append(" and Account=@Account and MsgId=@MsgId ");

			MySqlParameter[] parameters = {
					new MySqlParameter("@NoticeType", MySqlDbType.String,50),
					new MySqlParameter("@Account", MySqlDbType.String,50),
					new MySqlParameter("@MsgId", MySqlDbType.Int64),
					new MySqlParameter("@IsReader", MySqlDbType.Bit)
			};
            try
            {
                parameters[0].Value = model.NoticeType ?? "";
                parameters[1].Value = model.Account ?? "";
                parameters[2].Value = model.MsgId;
                parameters[3].Value = model.IsReader;

                strSql.Append(";");
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
            }
        }
        #endregion

        public List<NoticeInfo> GetNoticeInfos(string noticeType, string account)
        {
            // Keeps only notices whose ExpireTime is at or after the current local time, so
            // expired rows are filtered in SQL. The parameter array lists the parameters in a
            // different order from the SQL text; this works because MySQL parameters bind by name.
            var strSql = "SELECT * FROM notice WHERE Account=@Account AND NoticeType = @NoticeType and ExpireTime >= @ExpireTime";

            MySqlParameter[] parameters = {
					new MySqlParameter("@NoticeType", MySqlDbType.String,50),
                    new MySqlParameter("@ExpireTime", MySqlDbType.DateTime),
					new MySqlParameter("@Account", MySqlDbType.String,50)

			};
            var noticeInfos = new List<NoticeInfo>();
            try
            {
                parameters[0].Value = noticeType ?? "";
                parameters[1].Value = DateTime.Now;
                parameters[2].Value = account;
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    using (var reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql, parameters))
                    while (reader.Read())
                    {
                        // Account is taken from the argument, and IsReader is false on every
                        // returned item. The IsReader column is not read here, even though SELECT
                        // * fetches it.
                        var noticeInfo = new NoticeInfo();
                        noticeInfo.Account = account;
                        noticeInfo.ExpireTime = Convert.ToDateTime(reader["ExpireTime"]);
                        noticeInfo.IsReader = false;
                        noticeInfo.MsgId = Convert.ToInt64(reader["MsgId"]);
                        noticeInfo.NoticeType = reader["NoticeType"].ToString();
                        noticeInfo.MsgJson = reader["MsgJson"].ToString();
                        noticeInfos.Add(noticeInfo);
                    }
                }
            }
            catch (Exception e)
            {
                // After logging, the rows read before the failure are still returned. An empty
                // list can therefore mean no notices or a failed query.
                Logger.Error(e.Message);
            }
            return noticeInfos;
        }

        /// <summary>
        /// Inserts one notice and returns the LAST_INSERT_ID() result converted to int, or -1 when
        /// anything throws. Null strings are stored as empty strings.
        /// </summary>
        public int Add(NoticeInfo model)
        {
            StringBuilder strSql = new StringBuilder();
			strSql.Append(" insert into " + "`Notice`");
			strSql.Append(" (NoticeType,Account,MsgId,MsgJson,IsReader,ExpireTime)");
			strSql.Append(" values(@NoticeType,@Account,@MsgId,@MsgJson,@IsReader,@ExpireTime)");

			MySqlParameter[] parameters = {
					new MySqlParameter("@NoticeType", MySqlDbType.String,50),
					new MySqlParameter("@Account", MySqlDbType.String,50),
					new MySqlParameter("@MsgId", MySqlDbType.Int64),
					new MySqlParameter("@MsgJson", MySqlDbType.String,4000),
					new MySqlParameter("@IsReader", MySqlDbType.Bit),
					new MySqlParameter("@ExpireTime", MySqlDbType.DateTime)};

            try
            {
                parameters[0].Value = model.NoticeType ?? "";
                parameters[1].Value = model.Account ?? "";
                parameters[2].Value = model.MsgId;
                parameters[3].Value = model.MsgJson ?? "";
                parameters[4].Value = model.IsReader;
                parameters[5].Value = model.ExpireTime;

                strSql.Append(";");
                // The SELECT is appended to the same command text so that it runs on the insert's
                // connection, which LAST_INSERT_ID() requires because that value is per
                // connection. The limit 1 reduces the result to a single row.
                strSql.Append(" SELECT LAST_INSERT_ID() FROM `Notice` limit 1;");
                using (DbAccess.GetMySqlWriteLock_MainDB())
                {
                    var result = MySqlHelperUtil.ExecuteScalar(DbAccess.BelrariaConnString, CommandType.Text, strSql.ToString(), parameters);
                    return Convert.ToInt32(result);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                return -1;
            }
        }
    }
}
