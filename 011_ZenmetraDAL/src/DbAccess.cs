/*
 * Supplies the MySQL connection settings for the data classes. Server and port come from the DB
 * section of the service config file, with local defaults, and the password is decrypted in code.
 * One connection string is built on first use and cached, and the region and reachable connection
 * strings return that same string. The class also hands out the object the data classes wrap
 * around writes, and offers two probes that open and close a connection to report whether the
 * database can be reached.
 */
using System;
using System.Text;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;

namespace Zenmetra.DAL
{
    public static class DbAccess
    {
        private static readonly string _dbServer = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbServer", "127.0.0.1");
        /// <summary>
        /// 数据库IP
        /// </summary>
        public static readonly string DBServer = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbServer", "127.0.0.1");
        /// <summary>
        /// 数据库端口
        /// </summary>
        public static readonly string DBPort = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbPort", "3318");
        /// <summary>
        /// 数据库访问密码
        /// </summary>
        public static readonly string Pwd = Utility.Security.DecryptDES("<encrypted-db-password>", "<des-key>");
        private static readonly string _dbPort = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbPort", "3318");


        private static string _tppConnString;

        /// <summary>
        /// Built on first read and then cached for the life of the process. It targets the zenmetra
        /// database with the utf8 charset.
        /// </summary>
        public static string BelrariaConnString
        {
            get
            {
                // The string is built only while the cache is still null, so config changes made
                // after the first read do not reach it.
                if (_tppConnString == null)
                {
                    var pwd = Security.DecryptDES("<encrypted-db-password>", "<des-key>");
                    // Database name, user and charset are fixed in the code; only the server and
                    // port come from configuration.
                    _tppConnString = string.Format("Server={0};Port={1};Database={2};Uid={3};Pwd={4};Charset={5}", _dbServer
                                                 , _dbPort, "zenmetra", "root", pwd, "utf8");
                }
                return _tppConnString;
            }
        }

        /// <summary>
        /// This is an alias of BelrariaConnString, so region data uses the same database.
        /// </summary>
        public static string RegionConnString
        {
            get { return BelrariaConnString; }
        }


        /// <summary>
        /// This is also an alias of BelrariaConnString.
        /// </summary>
        public static string ReachableConnString
        {
            get { return BelrariaConnString; }
        }
        public static MySqlWriteLock GetMySqlWriteLock_MainDB()
        {
            return new MySqlWriteLock();
        }
        /// <summary>
        /// Returns (true, empty string) when a connection opens, or (false, the full exception
        /// text) when it fails.
        /// </summary>
        public static Tuple<bool, string> TestConnectDb()
        {
            try
            {
                using (var mysqlConnect = new MySqlConnection(BelrariaConnString))
                {
                    mysqlConnect.Open();
                    mysqlConnect.Close();
                }
                return Tuple.Create(true, string.Empty);
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, ex.ToString());
            }
        }
        /// <summary>
        /// Uses the same open-and-close probe as TestConnectDb but drops the exception detail and
        /// returns only the outcome.
        /// </summary>
        public static bool IsDbRunning()
        {
            try
            {
                using (var mysqlConnect = new MySqlConnection(BelrariaConnString))
                {
                    mysqlConnect.Open();
                    mysqlConnect.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }


        }
    }

    /// <summary>
    /// 数据库访问锁资源管理
    /// </summary>
    public sealed class MySqlWriteLock : IDisposable
    {
        #region IDisposable Members

        public void Dispose()
        {

        }

        #endregion
    }
}
