using System;
using System.Diagnostics;
using System.IO;
using log4net;
using MySql.Data.MySqlClient;
using Zenmetra.Utility;


namespace RepairDb
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("是否选择修复数据库:Y,N");
            var key = Console.ReadLine();
            bool flag = true;
            if (key.ToUpper().Equals("Y"))
            {
                try
                {
                    Console.WriteLine("准备修复数据库...");
                    ServiceHelper.StopService("tdlcrmsv");
                    System.Threading.Thread.Sleep(2000);
                    // Setting innodb_force_recovery before the backup matters because BackUpDb
                    // restarts the database service, so the dump runs with the server started in
                    // forced-recovery mode.
                    RepairMySql.UpdateConfig("1");
                    Console.WriteLine("正在备份数据库...");
                    RepairMySql.BackUpDb();
                    Console.WriteLine("备份数据库完毕...");
                    RepairMySql.DropDatabase();
                    // The recovery key is removed before RestoreDb, whose service restart brings
                    // the server back in normal mode for the reload.
                    RepairMySql.DeleteConfig();
                    Console.WriteLine("正在还原数据库...");
                    RepairMySql.RestoreDb();
                    Console.WriteLine("还原数据库完毕...");
                    // flag is always true here, so the MyISAM repair always follows the restore.
                    if (flag)
                    {
                        Console.WriteLine("正在修复myisam数据表...");
                        RepairMySql.Myisamchk();
                        Console.WriteLine("修复myisam数据表完毕。");
                    }
                    System.Threading.Thread.Sleep(2000);
                }
                catch (Exception ex)
                {
                    // A step that throws ends the repair, and the user is told why.
                    Console.WriteLine("修复数据库失败：{0}", ex.Message);
                }
                finally
                {
                    // The application service is started again whether or not any repair step
                    // threw.
                    ServiceHelper.StartService("tdlcrmsv");
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }
    }


    /// <summary>
    /// Each step looks for its tool and logs and returns if it is missing, so a later step can
    /// still run after an earlier one did nothing.
    /// </summary>
    class RepairMySql
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// DB安装路径
        /// </summary>
        private static string dbPath = Path.Combine(SysConfig.DataRootPath, "db");
        private static string configFile = Path.Combine(dbPath, "my.ini");
        private static string mysqldumpFile = Path.Combine(dbPath, @"bin\mysqldump.exe");
        private static string myisamchkFile = Path.Combine(dbPath, @"bin\myisamchk.exe");
        private static string dbZenmetraPath = Path.Combine(dbPath, @"data\zenmetra");
        private static string mysqlFile = Path.Combine(dbPath, @"bin\mysql.exe");
        private static string pwd = Security.DecryptDES("<encrypted-db-password>", "<des-key>");
        private static string tempPath = Path.GetTempPath();
        private static readonly string _dbServer = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbServer", "127.0.0.1");
        private static readonly string _dbPort = IniAccess.GetString(SysConfig.ServiceConfigFile, "DB", "DbPort", "3318");

        /// <summary>
        /// This writes the key into the mysqld section of my.ini; it has no effect until the
        /// database service restarts.
        /// </summary>
        internal static void UpdateConfig(string value)
        {
            IniAccess.WriteString(configFile, "mysqld", "innodb_force_recovery", value);
        }

        internal static void DeleteConfig()
        {
            IniAccess.DelKey(configFile, "mysqld", "innodb_force_recovery");
        }

        internal static void StartServer()
        {
            try
            {
                ExecuteCommandHelper.ExecCmdSync("net start tdldbsv", true);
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
                ExecuteCommandHelper.ExecCmdSync("net stop tdldbsv /yes", true);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        /// <summary>
        /// The dump goes to zenmetra.sql in the user temp folder, which is the same path RestoreDb
        /// reads back.
        /// </summary>
        internal static void BackUpDb()
        {
            if (!File.Exists(mysqldumpFile))
            {
                Logger.Error(@"缺少mysqldump.exe 文件。");
                return;
            }
            try
            {
                // The restart makes the server pick up the current my.ini before the dump is
                // taken.
                ResetServer();
                // The shell starts in the install folder and the dump path is quoted, so folders
                // whose names hold spaces stay one path.
                string backstr = string.Format(" --opt -uroot --default-character-set=utf8 -p{0} zenmetra >\"{1}\\zenmetra.sql\"", pwd, tempPath);
                var cmd = string.Format("{0} {1}", @"bin\mysqldump.exe", backstr);
                string output;
                if (!ExecuteCommandHelper.StartCmd(dbPath, cmd, Path.GetPathRoot(dbPath), out output))
                    throw new Exception(output);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // A dump that failed is removed, so DropDatabase finds none and keeps the database.
                File.Delete(string.Format(@"{0}\zenmetra.sql", tempPath));
            }

        }

        internal static void Myisamchk()
        {
            if (!File.Exists(myisamchkFile))
            {
                Logger.Error(@"缺少myisamchk.exe 文件。");
                return;
            }

            // Only MyISAM index files in the zenmetra data folder are processed; if none are
            // found, the loop is skipped and the server is still restarted.
            var files = Directory.GetFiles(dbZenmetraPath, "*.myi");

            int i = 0;
            foreach (var file in files)
            {
                var fileName = Path.GetFileNameWithoutExtension(file);
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = "cmd.exe";
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardInput = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.Start();
                    // The shell changes to the install folder first, so the relative
                    // bin\myisamchk.exe path below resolves.
                    p.StandardInput.WriteLine(@"cd /d {0}", dbPath);

                    // -c checks and -r repairs the table named by its .myi file.
                    string repairStr = string.Format(" -c -r \"{0}\\data\\zenmetra\\{1}.myi\"", dbPath, fileName);
                    p.StandardInput.WriteLine("{0} {1}", "bin\\myisamchk.exe", repairStr);

                    p.StandardInput.WriteLine("exit");
                    // The shell's output is read to its end and its exit waited for, so each
                    // repair has ended before the next one and before the restart below.
                    p.StandardError.ReadToEndAsync();
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    p.Close();
                    Console.WriteLine("修复表 {0}...", ++i);
                }
            }
            Console.WriteLine("重启服务...");
            // The restart reloads the tables repaired on disk.
            ResetServer();
            Console.WriteLine("重启服务完成...");
        }

        internal static void DropDatabase()
        {
            // The drop only runs when the dump BackUpDb wrote to the temp folder exists.
            if (!File.Exists(string.Format(@"{0}\zenmetra.sql", tempPath)))
            {
                Logger.Error(@"缺少 zenmetra.sql 文件。");
                return;
            }
            // This connects to the mysql system schema, because zenmetra itself is being dropped.
            string connectionString = string.Format("Server={0};Port={1};Database={2};Uid={3};Pwd={4};Charset={5}", _dbServer, _dbPort, "mysql", "root", pwd, "utf8");
            try
            {
                var cmd = new MySqlCommand();
                using (var conn = new MySqlConnection(connectionString))
                {
                    // Recreating the empty schema is required, because the restore command loads
                    // into an existing zenmetra database.
                    var sqlString = "DROP DATABASE IF EXISTS `zenmetra`;CREATE DATABASE `zenmetra` ";
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = sqlString;
                    cmd.ExecuteNonQuery();
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
            }
        }

        internal static void RestoreDb()
        {
            if (!File.Exists(mysqlFile))
            {
                Logger.Error(@"缺少mysql.exe 文件。");
                return;
            }
            try
            {
                // This restart applies the config with the recovery key already removed.
                ResetServer();
                // As in BackUpDb, the shell starts in the install folder and the dump path is quoted.
                string restoreStr = string.Format("-uroot -p{0} zenmetra <\"{1}\\zenmetra.sql\"", pwd, tempPath);
                string restoreCmd = string.Format("{0} {1}", @"bin\mysql.exe", restoreStr);
                string output;
                // A failed reload throws, so the dump is kept rather than deleted below.
                if (!ExecuteCommandHelper.StartCmd(dbPath, restoreCmd, Path.GetPathRoot(dbPath), out output))
                    throw new Exception(output);
                string deleteFile = string.Format(@"{0}\zenmetra.sql", tempPath);
                if (File.Exists(deleteFile))
                {
                    FileInfo fi = new FileInfo(deleteFile);
                    // A read-only attribute would make File.Delete throw, so it is cleared first.
                    if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                        fi.Attributes = FileAttributes.Normal;
                    File.Delete(deleteFile);
                }
                ResetServer();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // The database is dropped by now, so Main must not report the restore as done.
                throw;
            }

        }

        private static void ResetServer()
        {
            Tuple<bool, bool> result = ServiceHelper.CheckServiceStatus("tdldbsv");
            // Item2 decides whether a stop is issued first; a start is always attempted.
            if (result.Item2)
            {
                StopServer();
            }
            StartServer();
        }
    }
}
