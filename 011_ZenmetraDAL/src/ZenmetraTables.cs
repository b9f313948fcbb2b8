/*
 * Inspects and alters the schema of the MySQL database named zenmetra through INFORMATION_SCHEMA
 * queries and DDL run on the shared connection string. Table and column names placed in SQL text
 * pass through QuoteIdentifier inside backticks, while GetTableFileds binds its table name as a
 * parameter. Errors are reported differently: GetBelrariaTables rethrows, CreateTableField and
 * ConnectionTable return the message (an empty string on success), and GetTableFileds returns null
 * with the message in errMsg.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
    public class ZenmetraTables

    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 获取ZENMETRA数据库所有表格
        /// </summary>
        /// <returns></returns>
        public List<string> GetBelrariaTables()
        {
            try
            {
                List<string> list = new List<string>();
                // The schema name is fixed in the query, so only tables of the zenmetra database
                // are listed.
                string sql = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_SCHEMA = 'zenmetra'";
                MySqlDataReader oMysqlDataReader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql);

                while (oMysqlDataReader.Read())
                {
                    list.Add(oMysqlDataReader["TABLE_NAME"].ToString());
                }
                oMysqlDataReader.Close();

                return list;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 为表格创建一个字段
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="clumn"></param>
        /// <returns></returns>
        public string CreateTableField(string tableName, InitColumn clumn)
        {
            try
            {
                // Names are quoted and the description is escaped for the single-quoted COMMENT,
                // while FieldType and DefaultValue are inserted exactly as given. A null FieldDesc
                // becomes an empty comment.
                string sql = string.Format("ALTER TABLE `{0}` ADD COLUMN `{1}` {2} NOT NULL DEFAULT  {3} COMMENT '{4}';", QuoteIdentifier(tableName), QuoteIdentifier(clumn.FieldName), clumn.FieldType, clumn.DefaultValue, MySqlHelper.EscapeString(clumn.FieldDesc ?? ""));
                MySqlHelperUtil.ExecuteNonQuery(DbAccess.BelrariaConnString, CommandType.Text, sql);
                return "";
            }
            catch (Exception e)
            {
                // Places the table name in brackets before the message; for example, table
                // "orders" and message "X" give "【orders】X".
                return string.Format("【{1}】{0}", e.Message, tableName);
            }
        }

        /// <summary>
        /// 获取表格所有字段
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public List<string> GetTableFileds(string tableName, out string errMsg)
        {
            try
            {
                List<string> list = new List<string>();
                // Lists column names for one table of zenmetra; an unknown table gives an empty
                // list with errMsg set to "".
                string sql = " select COLUMN_NAME from information_schema.`COLUMNS` where TABLE_SCHEMA='zenmetra' and TABLE_NAME=@TableName;";
                MySqlParameter[] oparams = {
                    new MySqlParameter("@TableName", MySqlDbType.VarChar){ Value=tableName }
                };
                MySqlDataReader oMysqlDataReader = MySqlHelperUtil.ExecuteReader(DbAccess.BelrariaConnString, CommandType.Text, sql, oparams);

                while (oMysqlDataReader.Read())
                {
                    list.Add(oMysqlDataReader["COLUMN_NAME"].ToString());
                }
                oMysqlDataReader.Close();
                errMsg = "";
                return list;
            }
            catch (Exception e)
            {
                // On failure the list is null and errMsg holds the exception message.
                errMsg = e.Message;
                return null;
            }
        }

        /// <summary>
        /// 测试表格是否要可以连接
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public string ConnectionTable(string tableName)
        {
            try
            {
                // A probe that reads at most one row; success only shows the table exists and can
                // be read on this connection.
                string sql = string.Format(" select  * from `{0}` LIMIT 1", QuoteIdentifier(tableName));
                MySqlHelperUtil.ExecuteDataTable(DbAccess.BelrariaConnString, CommandType.Text, sql);
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Doubles each backtick so a name can sit inside backtick quotes, so "a`b" becomes "a``b".
        /// A null name becomes "".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return (name ?? "").Replace("`", "``");
        }
    }
}
