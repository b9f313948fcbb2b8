/*
 * Moves completed trades into history tables, backs up the MySQL database and data folders, and
 * prunes old records. RunCarryOver is the main entry: it carries over trades not yet flagged as
 * carried over, runs Backupdb, then clears old operate, bill-number, logistics and print records
 * at most once per calendar day, tracked by a date in the config ini. RunCleanTradesV2 separately
 * copies completed trades that ended over seven days ago into history and cleans them, in batches.
 * Each trade moves in its own MySQL transaction. All helpers share the static BLL instances and
 * the paths built from the registry install location.
 */
using log4net;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.Service
{
    public class CarryOver
    {
        readonly static ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Data-access helpers are created once at type initialization and shared by every static
        /// method below.
        /// </summary>
        readonly static HisMember bllhisMember = new HisMember();
        readonly static Trade bllTrade = new Trade();
        readonly static TradeHistory bllTradeHistory = new TradeHistory();
        readonly static Order bllOrder = new Order();
        readonly static OrderHistory bllOrderHistory = new OrderHistory();
        readonly static HisMemberSystemRank bllHisMemberSystemRank = new HisMemberSystemRank();
        readonly static DzmdDlyBillNo bllDzmdDlyBillNo = new DzmdDlyBillNo();
        readonly static Package bllPackage = new Package();
        readonly static CheckLog bllCheckLog = new CheckLog();
        readonly static SMSent bllSMSent = new SMSent();
        readonly static SmartwlTrades bllSmartwlTrades = new SmartwlTrades();
        readonly static PrintRecords bllPrintRecords = new PrintRecords();
        readonly static DlyOperateRecords bllDlyOperateRecords = new DlyOperateRecords();   
        /// <summary>
        /// Loaded by CarryOverTradeList and read by SaveToHistory when updating each member's rank;
        /// it stays empty until a run finds trades to carry over. The cleanup methods load their
        /// own local copy instead.
        /// </summary>
        private static List<HisMemberSystemRankInfo> _hisMemberSystemRankInfoList = new List<HisMemberSystemRankInfo>();
        /// <summary>
        /// Re-entry flag for RunCarryOver; it is set at the start and cleared only at the method's
        /// normal end.
        /// </summary>
        private static bool _isProcessing = false;
        /// <summary>
        /// Registry.GetValue returns null when the key is missing and the default "" when the value
        /// is missing. Either case makes sysPath fall back to SysConfig.DataRootPath; otherwise
        /// sysPath is InstallLocation\data. Static fields initialize in declaration order, so the
        /// paths below build on this one.
        /// </summary>
        private static object install = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Zenmetra", "InstallLocation", "");
        private static string sysPath = install == null || String.IsNullOrEmpty(install.ToString()) ? SysConfig.DataRootPath : Path.Combine(install.ToString(), "data");
        private static string dbPathTemp = Path.Combine(sysPath, "db");
        /// <summary>
        /// Backupdb checks that this file exists before doing anything else and returns if it does
        /// not.
        /// </summary>
        private static string mysqldumpFile = Path.Combine(dbPathTemp, @"bin\mysqldump.exe");//默认数据库备份工具目录
        /// <summary>
        /// Passed to mysqldump on the command line through -p.
        /// </summary>
        private static string pwd = DAL.DbAccess.Pwd;
        /// <summary>
        /// Relative folder with a trailing backslash. Backupdb joins it to a drive root, giving
        /// "&lt;drive&gt;:\zenmetraBackupDb\".
        /// </summary>
        private static string savePath = @"zenmetraBackupDb\";
        private static string server = DAL.DbAccess.DBServer;
        private static string port = DAL.DbAccess.DBPort;
        /// <summary>
        /// Root of sysPath's drive, such as "C:\" for a sysPath on C:, handed to StartCmd together
        /// with the dump command.
        /// </summary>
        private static string drive = Path.GetPathRoot(sysPath);
        /// <summary>
        /// The bin folder holding mysqldump.exe, with a trailing backslash, passed as StartCmd's
        /// first argument.
        /// </summary>
        private static string mySqlexe = Path.Combine(dbPathTemp, @"bin\");

        #region 每天备份一次数据
        /// <summary>
        /// 删除指定目录文件(保留最近三天的数据)
        /// </summary>
        /// <param name="path"></param>
        private static void DeleteFiles(string path)
        {
            try
            {
                foreach (string file in Directory.GetFiles(path))
                {
                    // Reverses Backupdb's naming: # becomes -, @ becomes a space and $ becomes :,
                    // so a stem written as yyyy#MM#dd@HH$mm$ss parses as yyyy-MM-dd HH:mm:ss. The
                    // .sql dump and its .zip share this stem. A file name that does not parse
                    // throws, and the rethrow ends the whole backup.
                    var fileName = Path.GetFileNameWithoutExtension(file).Replace("#", "-").Replace("@", " ").Replace("$", ":");
                    // Keeps only the calendar day by formatting and reparsing, so midnight of the
                    // backup day is compared with now minus three days.
                    var date = Convert.ToDateTime(Convert.ToDateTime(fileName).ToString("yyyy-MM-dd"));
                    // Run at 10:00 on day D, the cutoff is 10:00 on D-3. A file from D-3 compares
                    // as 00:00 on D-3 and is deleted, while one from D-2 is kept, so files from
                    // D-2, D-1 and D survive.
                    if (date < DateTime.Now.AddDays(-3))
                    {
                        File.Delete(file);
                        Logger.InfoFormat("删除前3天备份数据库文件{0}成功", path);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("【DeleteFiles】{0}", ex);
                // Logged and rethrown, so Backupdb's catch ends the run before any dump is taken.
                throw ex;
            }
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="path"></param>
        private static void DeleteFile(string path)
        {
            try
            {
                // Removes only the files directly in path and does not enter subfolders. That is
                // what the non-recursive Directory.Delete in DeleteDirectory needs; a folder that
                // still holds subfolders would make that delete throw.
                foreach (string file in Directory.GetFiles(path))
                {
                    File.Delete(file);
                }

            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("【DeleteFile】{0}", ex);
                throw ex;
            }
        }

        /// <summary>
        /// 删除指定目录文件(保留最近三天的数据)
        /// </summary>
        /// <param name="path"></param>
        private static void DeleteDirectory(string path)
        {
            try
            {
                DirectoryInfo parentFile = new DirectoryInfo(path);
                // Applies the same name parsing and three-day rule as DeleteFiles to the per-run
                // folders Backupdb creates beside each dump. A folder whose name is not such a
                // timestamp throws and ends the backup.
                foreach (DirectoryInfo directory in parentFile.GetDirectories())
                {
                    var fileName = Path.GetFileNameWithoutExtension(directory.FullName).Replace("#", "-").Replace("@", " ").Replace("$", ":");
                    var date = Convert.ToDateTime(Convert.ToDateTime(fileName).ToString("yyyy-MM-dd"));
                    if (date < DateTime.Now.AddDays(-3))
                    {
                        DeleteFile(directory.FullName);
                        // Non-recursive, so it succeeds only after DeleteFile has emptied the
                        // folder.
                        Directory.Delete(directory.FullName);
                        Logger.InfoFormat("删除前3天备份文件{0}成功", path);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("【DeleteDirectory】{0}", ex);
                throw ex;
            }
        }
        /// <summary>
        /// 备份数据库
        /// </summary>
        public static void Backupdb()
        {
            try
            {
                // Without the dump tool nothing is created or deleted; the method logs the
                // expected path and returns.
                if (!File.Exists(mysqldumpFile))
                {
                    Logger.ErrorFormat("缺少mysqldump.exe 文件。 输出注册表路径为：{0}", mysqldumpFile);
                    return;
                }
                DriveInfo[] driverList = DriveInfo.GetDrives();
                string sourceDisk = string.Empty;
                // The scan runs from the last drive backwards, so the backup goes to the last
                // fixed drive in the list. With no fixed drive, sourceDisk stays empty and
                // Path.Combine leaves the relative "zenmetraBackupDb\".
                for (int i = driverList.Length - 1; i >= 0; --i)
                {
                    if (driverList[i].DriveType == DriveType.Fixed)
                    {
                        sourceDisk = driverList[i].Name;
                        break;
                    }
                }
                var path = Path.Combine(sourceDisk, savePath);
                // Timestamp stem shared by the .sql dump, its .zip and the per-run folder. It uses
                // #, @ and $ where a date would have -, space and :, because : cannot appear in a
                // Windows file name; DeleteFiles reverses the mapping.
                var dbFileName = DateTime.Now.ToString("yyyy#MM#dd@HH$mm$ss");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                var bakFolder = Path.Combine(path, dbFileName);
                //删除
                DeleteDirectory(path);
                DeleteFiles(path);
                DirectoryInfo backupFolder = new DirectoryInfo(path);
                // Matches any zip whose name starts with today's date, so once today's dump has
                // been compressed, later calls on the same day stop here. A day whose compression
                // failed has no zip, and the next call tries again.
                FileInfo[] files = backupFolder.GetFiles(DateTime.Now.ToString("yyyy#MM#dd") + "*.zip");
                if (files.Length > 0)
                {
                    return;
                }
                // Same path as bakFolder. The data-folder zips go into this folder, while the
                // dump's .sql and .zip sit beside it in path.
                var saveFilePath = Path.Combine(path, dbFileName);
                if (!Directory.Exists(saveFilePath))
                {
                    Directory.CreateDirectory(saveFilePath);
                }

                Logger.Info("--开始备份数据--");
                // The user root and the database name zenmetra are fixed; only host, port and
                // password come from DbAccess. Output goes to bakFolder + ".sql", the file
                // compressed below.
                string command = string.Format(@"mysqldump.exe  --opt -uroot -h{0} --default-character-set=utf8 -P{1} -p{2} zenmetra >{3}.sql", server, port, pwd, bakFolder);
                string msg = string.Empty;

                // StartCmd receives the bin folder, the command and the drive root. The msg it
                // returns is not inspected; success shows only through the compression below.
                ExecuteCommandHelper.StartCmd(mySqlexe, command, drive, out msg);
                // The .sql stays next to its .zip until DeleteFiles removes it after three days.
                if (GZIPHelper.GZipFile(Path.Combine(path, dbFileName + ".sql"), Path.Combine(path, dbFileName + ".zip")))
                {
                    Logger.InfoFormat("从数据源{1}压缩到{0} 成功 ", Path.Combine(path, dbFileName + ".zip"),
                        Path.Combine(path, dbFileName + ".sql"));
                }
                // Each top-level folder under sysPath except db, setting and users (compared
                // case-insensitively) is compressed into its own zip inside the run folder. For
                // example, a folder named logs becomes logs.zip there.
                foreach (var folder in Directory.GetDirectories(sysPath))
                {
                    var folderName = Path.GetFileNameWithoutExtension(folder);
                    if (!folderName.ToLower().Equals("db") && !folderName.ToLower().Equals("setting") && !folderName.ToLower().Equals("users"))
                    {
                        string folderZip = Path.Combine(saveFilePath, folderName + ".zip");
                        bool success = GZIPHelper.CompressDirectory(folder, folderZip, 9, 1024);
                        // FileInfo.Length throws if the zip was not written, and the outer catch
                        // then logs a failed backup.
                        var fileInfo = new FileInfo(folderZip);
                        Logger.InfoFormat("压缩文件{0}{1}  大小{2}", folder, success ? "成功" : "失败", FileHelper.HumanReadableFilesize(fileInfo.Length));
                    }
                }
                Logger.Info("--备份数据完成--");
            }
            catch (Exception e)
            {
                // Every failure, including rethrows from the delete helpers, is logged and
                // swallowed, so RunCarryOver goes on to its cleanup.
                Logger.ErrorFormat("备份失败[Backupdb]:{0}", e);
            }
        }

        #endregion

        #region 清理之前的DlyOperateRecords
        /// <summary>
        /// 将unix时间戳(秒）转为本地时间
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static DateTime Ext_ToDateTime(long seconds) 
        {
            // The epoch is created without a kind and converted as UTC to local clock time, so the
            // result is a local time. In a UTC+8 zone, 0 seconds maps to 08:00 local on the epoch
            // day.
            return TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddSeconds(seconds);
        }
        /// <summary>
        /// 将DateTime转为uinx时间戳(秒)
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static long Ext_ToTimestamp(DateTime dt)
        {
            //back to unix timestamp
            DateTime unixTimeBase = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Inverse of Ext_ToDateTime: a local dt minus the epoch in local time gives seconds
            // since the epoch. The cast drops fractional seconds.
            return (long)(dt - unixTimeBase).TotalSeconds;
        }
        /// <summary>
        /// 清理之前的DlyOperateRecords
        /// </summary>
        private static void ClearDlyOperate()
        {
            // Cutoff is now minus 15 days as a seconds timestamp. Count and removal receive the
            // same value, so the logged total is the count taken before removal.
            long timestamp = Ext_ToTimestamp(DateTime.Now.AddDays(-15));
            int total = bllDlyOperateRecords.GetDlyOperateRecordCount(timestamp);
            // No delete is issued when nothing is older than the cutoff. No try block here, so
            // exceptions reach RunCarryOver.
            if (total > 0) {
                Logger.InfoFormat("开始清理DlyOperateRecord数据");
                if (bllDlyOperateRecords.RemoveDlyOperateRecord(timestamp))
                {
                    Logger.InfoFormat("清理成功 共清理了{0}数据", total);
                }
            }
        }
        #endregion

        #region 执行任务
        /// <summary>
        /// 执行任务
        /// </summary>
        public static void RunCleanTradesV2()
        {
            // Main calls this after RunCarryOver for the seven-day batch cleanup.
            CleanTradesV2(); // 清理订单信息
        }
        /// <summary>
        /// 执行任务
        /// </summary>
        public static void RunCarryOver()
        {
            // Returns at once while an earlier call is still flagged as running; the flag is
            // static and spans every caller in the process.
            if (_isProcessing)
            {
                return;
            }
            _isProcessing = true;
            // Carry-over runs before the backup, so the dump already holds the trades just flagged
            // as carried over.
            CarryOverTradeList(); //结转订单信息
            Backupdb();

            // The last cleanup date is kept as yyyy-MM-dd text in the config ini. An empty or
            // different value means today's cleanup has not run.
            string cleanTradesTime = IniAccess.GetString(SysConfig.FXConfigFile, "setting", "CleanTradesTime", "");
            string current = DateTime.Now.ToString("yyyy-MM-dd");
            // If the ini holds yesterday's date, the block runs and writes today's; a second call
            // on the same day skips it.
            if (!cleanTradesTime.Equals(current))
            {
                // 主数据库服务
                ClearDlyOperate();//清理之前的DlyOperateRecord
                StartupDbSrv();
                Logger.Info("开始清理数据！");
                CleanDzmdDlyBillNo(); // 清理面单打印表
                CleanSmartwlTrades(); // 清理智选物流Trades表
                ClearPrintRecords();
                // 写最后清理时间
                IniAccess.WriteString(SysConfig.FXConfigFile, "setting", "CleanTradesTime", current);
                Logger.Info("清理数据完毕！");
            }
            _isProcessing = false;
        }

        /// <summary>
        /// 确保主数据库服务启动
        /// </summary>
        public static void StartupDbSrv()
        {
            Tuple<bool, bool> install = ServiceHelper.CheckServiceStatus("tdldbsv");
            // When either flag CheckServiceStatus returns for tdldbsv is false, InstallDb.exe is
            // launched hidden with the argument inas.
            if (!install.Item1 || !install.Item2)
            {
                var info = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = Path.Combine(SysConfig.RootPath, "InstallDb.exe"),
                    Arguments = "inas"
                };
                var proc = Process.Start(info);
                // Blocks until the installer exits, so the cleanup steps that follow in
                // RunCarryOver start only afterwards.
                proc.WaitForExit();
            }
        }
        #endregion

        #region 结转订单数据
        internal static void CarryOverTradeList()
        {
            try
            {
                Logger.Info("开始结转订单数据！");
                // Selects trades with IsCarryOver=0 whose StateInt is the Completed value. The
                // rank list is loaded only when there is something to carry over, because
                // SaveToHistory reads the static copy.
                var list = bllTrade.GetTradeList(string.Format("IsCarryOver=0 and StateInt={0}", (int)EnumTradeStatus.Completed));
                if (list.Count > 0)
                {
                    _hisMemberSystemRankInfoList = bllHisMemberSystemRank.GetModelList("");
                    SaveToHistory(list);
                }
                Logger.Info("结转订单数据完毕！");
            }
            catch (Exception e)
            {
                // Outer errors rethrown by SaveToHistory end up here as a log entry, and
                // RunCarryOver continues with the backup.
                Logger.Error("订单数据结转出错：" + e.ToString());
            }
        }
        #endregion

        #region 清理结转后的交易信息
        private static void CleanTradesV2()
        {
            try
            {
                // Handles trades whose EndTime is more than seven days ago. Expired check logs and
                // SMS are deleted afterwards, even when the batch loop stopped at its limit.
                DateTime endTime = DateTime.Now.AddDays(-7);
                CarryOverCleanTradesV2(endTime);
                bllCheckLog.DeleteExpireLog();
                bllSMSent.DeleteExpireSMS();
            }
            catch (Exception ex)
            {
                Logger.Error("CleanTrades:" + ex.Message);
            }
        }
        private static void CleanTrades()
        {
            try
            {
                // Walks from the oldest CreateTime to seven days ago in one-day windows. With the
                // oldest trade at T and the end at T+2.5 days, the windows are [T,T+1), [T+1,T+2)
                // and [T+2,T+2.5), the last clipped to endTime.
                var minCreateTime = bllTrade.GetMinCreateTime();
                DateTime endTime = DateTime.Now.AddDays(-7);
                // When nothing is older than endTime, only the log and SMS cleanup runs.
                if (minCreateTime < endTime)
                {
                    DateTime startTime = minCreateTime;
                    DateTime nextTime = minCreateTime.AddDays(1);

                    while (true)
                    {
                        if (nextTime > endTime)
                        {
                            nextTime = endTime;
                            CarryOverCleanTrades(startTime, nextTime);
                            break;
                        }
                        else
                        {
                            CarryOverCleanTrades(startTime, nextTime);
                            startTime = nextTime;
                            nextTime = nextTime.AddDays(1);
                        }
                    }
                }
                bllCheckLog.DeleteExpireLog();
                bllSMSent.DeleteExpireSMS();
            }
            catch (Exception ex)
            {
                Logger.Error("CleanTrades:" + ex.Message);
            }
        }
        private static void CarryOverCleanTrades(DateTime startTime, DateTime endTime)
        {
            try
            {
                // Half-open bounds at second precision, so a trade on a window edge belongs to
                // exactly one window.
                var list = bllTrade.GetTradeList(string.Format("`CreateTime` >= '{0}' and `CreateTime` < '{1}'"
                                                            , startTime.ToString("yyyy-MM-dd HH:mm:ss")
                                                            , endTime.ToString("yyyy-MM-dd HH:mm:ss")));
                if (list.Count > 0)
                {
                    var hisMemberSystemRankInfoList = bllHisMemberSystemRank.GetModelList("");
                    foreach (var tradeInfo in list)
                    {
                        // A completed trade that is neither carried over nor in history moves in
                        // one transaction. The member is saved first for its MemberId, and the
                        // history trade is saved for the id its orders need. Then the rank is
                        // updated, the live trade is cleaned and the transaction commits.
                        if (!tradeInfo.IsCarryOver && tradeInfo.StateInt == (int)EnumTradeStatus.Completed)// 未结转 且状态为完成
                        {
                            var isexist = bllTradeHistory.Exists(tradeInfo.ShopId, tradeInfo.TradeNo);
                            if (!isexist)
                            {
                                MySqlTransaction tran = null;
                                using (MySqlConnection cn = new MySqlConnection(Zenmetra.BLL.DbAccess.GetConnectionString()))
                                {
                                    try
                                    {
                                        cn.Open();
                                        tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                                        HisMemberInfo hisMemberInfo = bllhisMember.SaveHisMember(tradeInfo, tran);
                                        int tradeId = bllTradeHistory.SaveTradeToHistory(tradeInfo, hisMemberInfo.MemberId, tran);
                                        bllOrderHistory.SaveOrderToHistory(tradeInfo, tradeId, tran);
                                        bllhisMember.UpdateRank(hisMemberInfo, hisMemberSystemRankInfoList, tran);               
                                        bllTrade.CleanTrades(tran, tradeInfo);
                                        tran.Commit();
                                    }
                                    catch (Exception error)
                                    {
                                        // The error is swallowed after rollback, so the trade
                                        // stays and a later window or run picks it up.
                                        if (tran != null)
                                        {
                                            tran.Rollback();
                                        }
                                    }
                                    finally
                                    {
                                        if (tran != null)
                                        {
                                            tran.Dispose();
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Already in history, so only the live copy is cleaned.
                                bllTrade.CleanTrades(tradeInfo);
                            }
                        }
                        else
                        {
                            // Every other trade in the window, whether already carried over or not
                            // completed, is cleaned without being copied to history.
                            bllTrade.CleanTrades(tradeInfo);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CarryOverCleanTrades:" + ex.Message);
            }
        }
        private static void CarryOverCleanTradesV3(DateTime endTime)
        {
            while (true)
            {
                var list = bllTrade.GetTradeList(string.Format("`EndTime` <= '{0}'  limit 500 "
                                                            , endTime.ToString("yyyy-MM-dd HH:mm:ss")));
            }

        }
        private static void CarryOverCleanTradesV2(DateTime endTime)
        {
            try
            {
                int totalCount = 0;
                while (true)
                {
                    // Fetches at most 500 completed rows ended by endTime per pass; rows the pass
                    // skipped would come back on every fetch. The loop ends on an empty fetch or
                    // once 10000 trades are counted. The limit is checked only here, so a pass
                    // starting at 9999 can bring the total to 10499.
                    var list = bllTrade.GetTradeList(string.Format(" StateInt=5 and `EndTime` <= '{0}' limit 500 ", endTime.ToString("yyyy-MM-dd HH:mm:ss")));
                    if (list.Count==0|| totalCount>=10000)
                    {
                        break;
                    }
                    // Each batch of up to 500 trades waits five minutes before it is handled.
                    System.Threading.Thread.Sleep(TimeSpan.FromMinutes(5));
                    if (list.Count>0)
                    {
                        var hisMemberSystemRankInfoList = bllHisMemberSystemRank.GetModelList("");
                        foreach (var tradeInfo in list)
                        {
                            // Rows ended after endTime are left as they are and do not add to
                            // totalCount. A carried-over row is already in history and is cleaned.
                            if (tradeInfo.EndTime <= endTime)
                            {
                                var isexist = bllTradeHistory.Exists(tradeInfo.ShopId, tradeInfo.TradeNo);
                                if (!isexist)
                                {
                                    MySqlTransaction tran = null;
                                    using (MySqlConnection cn = new MySqlConnection(Zenmetra.BLL.DbAccess.GetConnectionString()))
                                    {
                                        try
                                        {
                                            cn.Open();
                                            tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                                            HisMemberInfo hisMemberInfo = bllhisMember.SaveHisMember(tradeInfo, tran);
                                            int tradeId = bllTradeHistory.SaveTradeToHistory(tradeInfo, hisMemberInfo.MemberId, tran);
                                            bllOrderHistory.SaveOrderToHistory(tradeInfo, tradeId,  tran);
                                            bllhisMember.UpdateRank(hisMemberInfo,  hisMemberSystemRankInfoList, tran);
                                            // Unlike SaveToHistory, the live trade is cleaned
                                            // inside the transaction rather than flagged with
                                            // IsCarryOver, so the history insert and the clean
                                            // commit or roll back together.
                                            bllTrade.CleanTrades(tran, tradeInfo);
                                            tran.Commit();
                                            // Counted only after commit. A rolled-back trade is
                                            // not counted and stays in the table, so it is fetched
                                            // again.
                                            totalCount += 1;
                                        }
                                        catch (Exception error)
                                        {
                                            if (tran != null)
                                            {
                                                tran.Rollback();
                                            }
                                        }
                                        finally
                                        {
                                            if (tran != null)
                                            {
                                                tran.Dispose();
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    bllTrade.CleanTrades(tradeInfo);
                                    // A trade already in history is cleaned outside any
                                    // transaction and still counts toward the 10000 limit.
                                    totalCount += 1;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("CarryOverCleanTrades:" + ex.Message);
            }
        }
        #endregion

        #region 清理码单
        /// <summary>
        /// 清理码单
        /// </summary>
        private static void CleanDzmdDlyBillNo()
        {
            //清理打印码单
            string sdate = System.DateTime.Now.AddDays(-90).ToString("yyyy-MM-dd HH:mm:ss");
            // Bill numbers older than 90 days before now, time of day included, are passed as
            // yyyy-MM-dd HH:mm:ss text.
            bllDzmdDlyBillNo.CleanDzmdDlyBillNo(sdate);
        }
        #endregion

        #region 清理包裹
        /// <summary>
        /// 清理包裹
        /// </summary>
        private static void CleanPackage()
        {
            bllPackage.CleanPackage();
        }
        /// <summary>
        /// 同步包裹状态，修改主体包裹状态包裹异常
        /// </summary>
        private static void SyncPackageSuccStatus()
        {
            bllPackage.SyncPackageSuccStatus();
        }
        #endregion

        #region 备份结转订单

        private static void SaveToHistory(List<TradeInfo> tradelist)
        {

            try
            {
                foreach (var trade in tradelist)
                { 
                    // Existence is checked by ShopId and TradeNo outside the transaction. A trade
                    // already in history is skipped without setting IsCarryOver, so the next
                    // CarryOverTradeList selects it again.
                    var isexist = bllTradeHistory.Exists(trade.ShopId, trade.TradeNo);
                    if (!isexist)
                    {
                        MySqlTransaction tran = null;
                        using (MySqlConnection cn = new MySqlConnection(Zenmetra.BLL.DbAccess.GetConnectionString()))
                        {
                            try
                            {
                                cn.Open();
                                
                                tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                                // The member is saved first because the history trade needs its
                                // MemberId, and the orders need the returned tradeId.
                                HisMemberInfo hisMemberInfo = bllhisMember.SaveHisMember(trade, tran);
                                int tradeId = bllTradeHistory.SaveTradeToHistory(trade, hisMemberInfo.MemberId, tran);
                                // The IsCarryOver flag is set in the same transaction as the
                                // history insert, so a committed trade is not selected again; the
                                // live row is left in place.
                                bllTrade.UpdateTradeIsCarryOver(trade, tran);
                                bllOrderHistory.SaveOrderToHistory(trade, tradeId, tran);
                                // Reads the static rank list loaded by CarryOverTradeList; without
                                // that load the list is empty.
                                bllhisMember.UpdateRank(hisMemberInfo, _hisMemberSystemRankInfoList, tran);
                                tran.Commit();
                            }
                            catch (Exception error)
                            {
                                // Rolled back and swallowed, and the loop moves on to the next
                                // trade.
                                if (tran != null)
                                {
                                    tran.Rollback();
                                }
                            }
                            finally
                            {
                                if (tran != null)
                                {
                                    tran.Dispose();
                                }
                                if (cn.State != System.Data.ConnectionState.Closed)
                                {
                                    cn.Close();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToString());
                // Rethrown to CarryOverTradeList, which logs it and returns.
                throw ex;
            }
        }
        #endregion

        #region 清理智选物流订单
        /// <summary>
        /// 清理智选物流订单
        /// </summary>
        private static void CleanSmartwlTrades()
        {
            try
            {
                // Returns the number of trades removed, which is logged. Errors are logged and not
                // rethrown, so RunCarryOver goes on to ClearPrintRecords.
                var cnt = bllSmartwlTrades.DeleteHasSubmit();
                Logger.InfoFormat("【CleanSmartwlTrades】本次清理订单：{0}个。", cnt);

            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("【CleanSmartwlTrades】出错：{0}", ex);
            }
        }
        #endregion

        #region 清理打印表数据
        /// <summary>
        /// 清理10天数据
        /// </summary>
        private static void ClearPrintRecords()
        {
            try
            {
                // Cutoff is ten days before now, time of day included; the returned count is
                // logged.
                DateTime sdate = System.DateTime.Now.AddDays(-10);
                var cnt = bllPrintRecords.DeleteList(sdate);
                Logger.InfoFormat("【ClearPrintRecords】本次清理订单：{0}个。", cnt);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("【ClearPrintRecords】出错：{0}", ex);
            }
        }
        #endregion

    }


}
