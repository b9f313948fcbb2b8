/*
 * Gives business-layer callers the DAL's connection string, its connection and running checks, and
 * a way to start a transaction, without a direct DAL reference.
 */
using System;
using MySql.Data.MySqlClient;
using Zenmetra.DAL;

namespace Zenmetra.BLL
{
    /// <summary>
    /// 用于BLL访问底层DAL数据库操作
    /// </summary>
    public static class DbAccess
    {
        /// <summary>
        /// 获取连接字符串
        /// </summary>
        public static string GetConnectionString()
        {
            return DAL.DbAccess.BelrariaConnString;
        }

        /// <summary>
        /// 获取数据库事务
        /// </summary>
        public static MySqlTransaction GetDbTransaction()
        {
            // Each call opens a new connection and leaves it open. The caller owns it through the
            // returned transaction and must commit or roll back, then close it.
            var conn = new MySqlConnection(DAL.DbAccess.BelrariaConnString);
            conn.Open();
            return conn.BeginTransaction();
        }

        public static Tuple<bool, string> TestConnectDb()
        {
            return DAL.DbAccess.TestConnectDb();
        }

        /// <summary>
        /// 判断数据库是否启动
        /// </summary>
        public static bool IsDbRunning()
        {
            return DAL.DbAccess.IsDbRunning();
        }
    }
}
