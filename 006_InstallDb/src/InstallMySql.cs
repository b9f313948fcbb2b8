/*
 * Installs, starts, stops and removes a Windows service named tdldbsv that runs the mysqld.exe
 * kept under the data root's db folder. InstallServer first rewrites the paths in my.ini through
 * UpdateConfig, then has mysqld register itself with that defaults file. UninstallServer stops a
 * running service before removing it. Service state comes from ServiceHelper.CheckServiceStatus,
 * read here as Item1 = installed and Item2 = running. The public actions catch and log their own
 * errors, but the status check in InstallAndStart is not wrapped.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;

namespace InstallDb
{
    internal class InstallMySql
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// All paths hang off SysConfig.DataRootPath, so a root of D:\app gives D:\app\db\my.ini
        /// and D:\app\db\bin\mysqld.exe.
        /// </summary>
        private static string dbPath = Path.Combine(SysConfig.DataRootPath, @"db");
        private static string configFile = Path.Combine(dbPath, "my.ini");
        private static string mysqldFile = Path.Combine(dbPath, @"bin\mysqld.exe");
        /// <summary>
        /// Decrypted once when the class loads, and read only by IsDbRunning.
        /// </summary>
        private static string pwd = Security.DecryptDES("<encrypted-db-password>", "<des-key>");
        
        private static readonly string _dbServer = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbServer", "127.0.0.1");
        private static readonly string _dbPort = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbPort", "3318");

        /// <summary>
        /// Both decisions use one status snapshot taken before installing, so a service that was
        /// just installed still counts as not running and is then started.
        /// </summary>
        internal static void InstallAndStart()
        {
            var status = ServiceHelper.CheckServiceStatus("tdldbsv");
            var isInstalled = status.Item1;
            if (!isInstalled)
            {
                InstallServer();
            }
            var isRunning = status.Item2;
            if (!isRunning)
            {
                StartServer();
            }
        }

        /// <summary>
        /// Writes basedir, datadir and tmpdir with forward slashes, so D:\app\db becomes D:/app/db.
        /// The tmp folder is created first so the directory named in tmpdir exists.
        /// </summary>
        private static void UpdateConfig()
        {
            IniAccess.WriteString(configFile, "mysqld", "basedir", dbPath.Replace("\\", "/"));
            var dataPath = Path.Combine(dbPath, "data");
            IniAccess.WriteString(configFile, "mysqld", "datadir", dataPath.Replace("\\", "/"));
            var tempPath = Path.Combine(dataPath, "tmp");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            IniAccess.WriteString(configFile, "mysqld", "tmpdir", tempPath.Replace("\\", "/"));
        }
        /// <summary>
        /// Returns false when mysqld.exe is absent or any step throws. Otherwise it returns true
        /// once the process exits, whatever its exit code.
        /// </summary>
        internal static bool InstallServer()
        {
            try
            {
                if (!File.Exists(mysqldFile))
                {
                    throw new Exception("缺少数据服务程序。");
                }
                UpdateConfig();
                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processInfo.FileName = mysqldFile;
                // The config path is quoted so that a path containing spaces stays a single
                // argument.
                processInfo.Arguments = string.Format("install tdldbsv --defaults-file=\"{0}\"", configFile);
                Process process = Process.Start(processInfo);
                process.WaitForExit();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Ends quietly if mysqld.exe is missing (after logging) or the service is not registered.
        /// </summary>
        internal static void UninstallServer()
        {
            try
            {
                if (!File.Exists(mysqldFile))
                {
                    Logger.Error("缺少 mysqld.exe 文件。");
                    return;
                }
                var status = ServiceHelper.CheckServiceStatus("tdldbsv");
                var isInstalled = status.Item1;
                if (!isInstalled)
                {
                    return;
                }
                var isRunning = status.Item2;
                if (isRunning)
                {
                    StopServer();
                }
                var processInfo = new ProcessStartInfo();
                processInfo.WindowStyle = ProcessWindowStyle.Hidden;
                processInfo.FileName = mysqldFile;
                processInfo.Arguments = "remove tdldbsv";
                var process = Process.Start(processInfo);
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Installs first if needed, ignoring InstallServer's result, then starts the service
        /// synchronously through net start.
        /// </summary>
        internal static void StartServer()
        {
            try
            {
                var status = ServiceHelper.CheckServiceStatus("tdldbsv");
                var isInstalled = status.Item1;
                if (!isInstalled)
                {
                    InstallServer();
                }

                ExecuteCommandHelper.ExecCmdSync("net start tdldbsv");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        internal static void StopServer()
        {
            try
            {

                // The /yes switch answers net's confirmation prompt, such as when dependent
                // services must also stop.
                ExecuteCommandHelper.ExecCmdSync("net stop tdldbsv /yes");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Treats the database as running only if a connection opens to the mysql schema as root.
        /// Any failure, including a missing mysqld.exe, yields false.
        /// </summary>
        private static bool IsDbRunning()
        {
            if (!File.Exists(mysqldFile))
            {
                return false;
            }
            var connectionString = string.Format("Server={0};Port={1};Database={2};Uid={3};Pwd={4};Charset={5}", _dbServer,_dbPort, "mysql", "root", pwd,"utf8");

            try
            {
                using (var _connection = new MySqlConnection(connectionString))
                {
                    _connection.Open();
                    _connection.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
