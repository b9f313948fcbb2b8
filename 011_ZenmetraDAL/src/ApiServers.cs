/*
 * Keeps the ApiServers table as a list of server ID and address pairs. Reset replaces the whole
 * table in one transaction, and GetAll reads every row back into model objects. Both open their
 * own connections from DbAccess.BelrariaConnString, and no state is shared between calls beyond
 * the static logger.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;
using Zenmetra.Common.Models;

namespace Zenmetra.DAL
{
    /// <summary>
    /// 数据访问类:ApiServers
    /// </summary>
    public class ApiServers
    {
        /// <summary>
        /// 全局错误日志
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ApiServers()
        { }

        /// <summary>
        /// 重置
        /// </summary>
        /// <returns></returns>
        public bool Reset(List<Zenmetra.Common.Models.ApiServers> list)
        {
            // Any exception reaches the catch below before Commit runs, so the delete and the
            // inserts are never committed together with a partial list; the caller sees only
            // false.
            try
            {
                using (MySqlConnection conn = new MySqlConnection(DbAccess.BelrariaConnString))
                {
                    conn.Open();
                    MySqlTransaction trans = conn.BeginTransaction();

                    // The table is emptied first, inside the same transaction, so the rows left
                    // afterwards are exactly those in the list. An empty list leaves the table
                    // empty and still returns true.
                    string del = "DELETE FROM `ApiServers`";
                    MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, del);
                    foreach (Zenmetra.Common.Models.ApiServers model in list)
                    {
                        // A fresh parameter array is built for each model, so no value from one
                        // insert carries over to the next.
                        MySqlParameter[] parameters ={
					                new MySqlParameter("@ServerId", MySqlDbType.Int32),
					                new MySqlParameter("@ServerAddress", MySqlDbType.String,50)
			    	    };

                        parameters[0].Value = model.ServerId;
                        parameters[1].Value = model.ServerAddress;
                        string insert = "INSERT INTO `ApiServers` (`ServerId`, `ServerAddress`) VALUES (@ServerId, @ServerAddress)";

                        MySqlHelperUtil.ExecuteNonQuery(trans, CommandType.Text, insert, parameters);
                    }

                    trans.Commit();

                    return true;
                }

            }
            catch (Exception ex)
            {
                // Only the message is logged here, not the stack trace; GetAll logs the full
                // exception.
                Logger.Error(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 获取所有
        /// </summary>
        /// <returns></returns>
        public List<Zenmetra.Common.Models.ApiServers> GetAll()
        {
            // The list is created before the query, so a table with no rows yields an empty list
            // rather than null.
            List<Zenmetra.Common.Models.ApiServers> list = new List<Zenmetra.Common.Models.ApiServers>();

            try
            {
                // There is no ORDER BY, so rows come back in whatever order MySQL returns them.
                string strSql = "SELECT `ServerId`,`ServerAddress` FROM `ApiServers`";
                using (MySqlDataReader reader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, strSql))
                {
                    while (reader.Read())
                    {
                        Zenmetra.Common.Models.ApiServers model = new Zenmetra.Common.Models.ApiServers();
                        model.ServerId = MySqlHelperUtil.GetInt(reader, "ServerId");
                        model.ServerAddress = MySqlHelperUtil.GetString(reader, "ServerAddress");
                        list.Add(model);
                    }
                    reader.Close();
                }

                return list;
            }
            catch (Exception ex)
            {
                // Read errors are logged and then rethrown, unlike Reset, which turns errors into
                // a false return.
                Logger.Error(ex.ToString());
                throw ex;
            }
        }
    }
}
