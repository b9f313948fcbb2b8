/*
 * Restores a chosen backup: at startup the window lists the backup archives found in a folder on a
 * fixed drive, and the restore button runs a fixed chain of steps on a thread-pool task. The chain
 * unpacks the selected dump archive to a .sql file, drops and recreates the database, and imports
 * the dump with the mysql client. It then stops a Windows service, unpacks the per-folder archives
 * over the data directory, and restarts the service. Each step hands its UI work to the Dispatcher
 * and then sleeps, so the steps run one after another while AddText shows progress. Every step
 * reads back the selected combo-box item, and unZipSucceeded carries the unpack result from the UI
 * thread to the task.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Zenmetra.DAL;
using Zenmetra.Utility;

namespace BackupDb
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 变量
        /// <summary>
        /// Read once at type initialisation; GetValue gives null when the key is absent and the
        /// supplied default when the value is missing. In either case movePath falls back to
        /// SysConfig.DataRootPath instead of the install folder's data subfolder, and dbPath, the
        /// mysql paths and drive are all derived from movePath.
        /// </summary>
        private static object install = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Zenmetra", "InstallLocation", "");
        /// <summary>
        /// 作为备份原始路径的最后一个/，相当于d：备份则为d:/备份/x 和原始路径的d:/备份匹配可得到文件存放备份数据的路径x
        /// 直接从设置中获取路径 教育版的路径不从注册表中读取
        /// </summary>
        private static string movePath = install == null || string.IsNullOrEmpty(install.ToString()) ? SysConfig.DataRootPath : Path.Combine(install.ToString(), "data");
        /// <summary>
        /// 数据库物理路径
        /// </summary>
        private static string dbPath = Path.Combine(movePath, "db");
        /// <summary>
        /// mysqldump可执行文件物理路径
        /// </summary>
        private static string mysqldumpFile = @dbPath + "\\bin\\mysqldump.exe";

        /// <summary>
        /// 解密后的数据库密码
        /// </summary>
        private static string pwd = Security.DecryptDES("ENCRYPTED_DB_PASSWORD", "DES_KEY");

        /// <summary>
        /// Init joins this to a drive root such as "D:\" ("/" under Mono), which gives
        /// "D:\zenmetraBackupDb\", the folder the service's daily backup writes to.
        /// </summary>
        private static string directoryName = @"zenmetraBackupDb\";

        /// <summary>
        /// 数据库运行物理路径
        /// </summary>
        private static string mysqlFile = Path.Combine(dbPath, "bin\\mysql.exe");

        /// <summary>
        /// 日志存储
        /// </summary>
        private static readonly ILog Logger = log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 解压文件的目录
        /// </summary>
        private static string savePath = "zenmetraBackupDb\\";

        /// <summary>
        /// 运行ip地址
        /// </summary>
        private static string server = DbAccess.DBServer;
        /// <summary>
        /// 端口号
        /// </summary>
        private static string port = DbAccess.DBPort;

        /// <summary>
        /// 盘符路径
        /// </summary>
        private static string drive = Path.GetPathRoot(movePath);
        /// <summary>
        /// MySql目录路径
        /// </summary>
        private static string mySqlexe = Path.Combine(dbPath, "bin\\");
        /// <summary>
        /// 数据包是否解压成功
        /// </summary>
        private bool unZipSucceeded;
        #endregion

        /// <summary>
        /// Init must follow InitializeComponent because it fills ComboBox, which exists only once
        /// the XAML is loaded.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Init();
        }

        #region 消息
        /// <summary>
        /// 消息操作记录
        /// </summary>
        /// <param name="text"></param>
        private void AddText(string text)
        {
            // The trailing "......" marker from the previous call is removed first, so only the
            // newest line carries it as the step in progress.
            this.message.Text = this.message.Text.Replace("......", "");
            // The final success message is the only text appended without the marker, which ends
            // the log.
            if (!"还原成功".Equals(text))
            {
                this.message.Text += text + "\r\n......";
            }
            else
            {
                this.message.Text += text + "\r\n";
            }
            this.message.Focus();
            // Six is the length of the "......" marker, so the caret lands just before it; focus
            // is given first so the caret position takes effect in the box.
            this.message.SelectionStart = this.message.Text.Length - 6;
        }
        #endregion
        #region 初始化

        /// <summary>
        /// Fills the restore list from the backup folder; any exception, such as the folder not
        /// existing, is logged and reported, and whatever was added before it stays in the list.
        /// </summary>
        private void Init()
        {
            try
            {
                DriveInfo[] drives = DriveInfo.GetDrives();
                string driver = string.Empty;
                // Scanning from the end means the last fixed disk in the list wins; with no fixed
                // disk, driver stays empty and GetFiles gets the relative path zenmetraBackupDb\.
                for (int i = drives.Length - 1; i >= 0; i--)
                {
                    if (drives[i].DriveType == DriveType.Fixed)
                    {
                        driver = drives[i].Name;
                        break;
                    }
                }
                string[] dirNames = Directory.GetFiles(driver + directoryName);//获取备份位置
                foreach (var dir in dirNames)
                {

                    // The .sql file is the unpacked dump left beside an archive and is not a
                    // backup point; every other file is offered.
                    if (!Path.GetExtension(dir).Equals(".sql"))
                    {
                        // Backup names encode the timestamp with '#' for '-', '@' for a space and
                        // '$' for ':', so a name of the form yyyy#MM#dd@HH$mm$ss becomes
                        // yyyy-MM-dd HH:mm:ss for DateTime.Parse; a name that does not parse
                        // throws into the catch.
                        var name = Path.GetFileNameWithoutExtension(dir).Replace("#", "-").Replace("@", " ").Replace("$", ":");
                        // Items are anonymous objects; the restore steps read them back through
                        // dynamic as DBDate and Path.
                        this.ComboBox.Items.Add(new { DBDate = DateTime.Parse(name).ToString("yyyy年MM月dd日HH时mm分"), Path = dir });
                    }
                }
                if (dirNames.Length > 0)
                {
                    // The first listed backup is preselected.
                    this.ComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("【还原界面 Init】 {0}", ex);
                MessageBox.Show("初始化失败,您可能没有备份文件");
            }
        }
        #endregion
        #region 处理文件
        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="sourcePath">源文件夹名 带绝对路径</param>
        /// <param name="toPath">指定的目标路径 带绝对路径</param>
        private void CopyTo(string sourcePath, string toPath)
        {
            try
            {
                // Creating the target first lets each recursive call build its own level of the
                // tree.
                if (!Directory.Exists(toPath))
                {
                    Directory.CreateDirectory(toPath);
                }
                //获取要复制的文件夹中的文件 fileName文件名，包含扩展名，不带路径  
                foreach (string filePath in Directory.GetFiles(sourcePath))
                {
                    var fileName = Path.GetFileName(filePath);
                    // Overwrite is on so restored files replace current data files of the same
                    // name; deleting the source afterwards makes this a move.
                    File.Copy(filePath, Path.Combine(toPath, fileName), true);
                    File.Delete(filePath);//删除原文件
                }
                foreach (string subDir in Directory.GetDirectories(sourcePath))
                {
                    // Each subfolder goes under the same name inside toPath, keeping the relative
                    // layout.
                    CopyTo(subDir, Path.Combine(toPath, Path.GetFileName(subDir)));
                }
            }
            catch (IOException ex)
            {
                Logger.ErrorFormat("【还原界面 CopyTo】 {0}", ex);
                // Only IOException is logged here; it is rethrown so the caller's catch reports
                // the failure.
                throw ex;
            }

        }
        /// <summary>
        /// 把文件夹名转换为中文
        /// </summary>
        /// <param name="dirName"></param>
        /// <returns></returns>
        private string ConvertToDirectoryName(string dirName)
        {
            // The lookup is case-sensitive, so "Pic" gets its label while "pic" falls through and
            // is shown unchanged.
            Dictionary<string, string> dirNames = new Dictionary<string, string>() { 
                {"bpic","快递单背景图"},
                {"CaiNiaoCustomerTemplate","菜鸟模板文件"},
                {"Col","数据XML文件"},
                {"dly","快递单物流XML文件"},
                {"ImportTemplate","导入规则文件"},
                {"Pic","快递单物流Logo图片"},
                {"Report","发货单模板文件"},
                {"template","快递单单模板文件"},
                {"CaiNiao","菜鸟组件"},
                {"executeSql","数据库执行文件"},
                {"HotPrintTemplate","热敏打印模板文件"},
                {"JdTemplate","京东模板文件"},
                {"script","脚本文件"}
            };
            // Any other folder (the backup holds every data folder) keeps its own name.
            return dirNames.ContainsKey(dirName) ? dirNames[dirName] : dirName;
        }
        /// <summary>
        /// 将解压出来的文件覆盖原始文件
        /// </summary>
        private void CopyToData()
        {
            // Runs synchronously on the UI thread so the selected item can be read; the
            // per-archive work is queued with BeginInvoke, so it runs after this delegate returns
            // and ahead of later Normal-priority Invokes such as StartServerTask's.
            this.Dispatcher.Invoke((ThreadStart)(() =>
            {
                try
                {
                    dynamic strPaths = this.ComboBox.SelectedItem;
                    // Cuts the full archive path at its first dot: for D:\zenmetraBackupDb\X.ext
                    // this gives D:\zenmetraBackupDb\X, the folder holding one archive per data
                    // folder.
                    string sqlPath = strPaths.Path.ToString().Substring(0, strPaths.Path.ToString().IndexOf("."));
                    string[] dirNames = Directory.GetFiles(sqlPath);//获取备份位置

                    for (int i = 0; i < dirNames.Length; i++)
                    {
                        // A per-iteration local, so each queued delegate captures its own file
                        // rather than the shared loop counter.
                        var dir = dirNames[i];
                        this.Dispatcher.BeginInvoke((ThreadStart)(() =>
                        {

                            // For example an archive named Pic.ext unpacks into sqlPath\Pic and is
                            // then moved into movePath\Pic.
                            var path = Path.GetFileNameWithoutExtension(dir);
                            var fromPath = Path.Combine(sqlPath, path);
                            if (GZIPHelper.Extract(dir, fromPath, 1024))
                            {
                                CopyTo(fromPath, Path.Combine(movePath, path));
                            }
                            // The unpack folder is removed with any remaining subfolders, if it
                            // was created.
                            if (Directory.Exists(fromPath))
                            {
                                Directory.Delete(fromPath, true);
                            }
                            AddText(string.Format("还原{0}成功", ConvertToDirectoryName(path)));
                        }), DispatcherPriority.Normal);
                    }
                }
                catch (Exception ex)
                {
                    AddText(string.Format("还原文件失败:{0}", ex.Message));
                    Logger.ErrorFormat("【MainWindow.CopyToData】 还原界面 CopyToData：{0}", ex);
                }
            }), DispatcherPriority.Normal);
            // A short pause on the background task before it moves on to the next step.
            Thread.Sleep(100);
        }
        #endregion

        #region 开始任务
        private void StartTask()
        {
            // Invoke blocks the background task until the message is written, since ComboBox and
            // message belong to the UI thread.
            this.Dispatcher.Invoke((ThreadStart)(() =>
            {
                dynamic strPaths = this.ComboBox.SelectedItem;
                AddText(string.Format("开始还原{0}的数据", strPaths.DBDate));
            }), DispatcherPriority.Normal);
            Thread.Sleep(500);
        }
        #endregion
        #region 停止服务
        private void StopServerTask(Task t)
        {
            this.Dispatcher.Invoke((ThreadStart)(() =>
            {
                AddText(string.Format("开始停止淘打会员服务"));
            }), DispatcherPriority.Normal);
            Thread.Sleep(500);
            // The stop command is queued with BeginInvoke, so this method returns without waiting
            // for it; the next step's Invoke is queued behind it at the same priority and so runs
            // after it.
            this.Dispatcher.BeginInvoke((ThreadStart)(() =>
            {
                try
                {
                    // /yes answers the confirmation that net stop asks when other services depend
                    // on this one.
                    ExecuteCommandHelper.ExecCmdSync("net stop tdlcrmsv /yes", true);
                    AddText("淘打会员服务服务已停止");
                }
                catch (Exception ex)
                {
                    AddText(string.Format("停止淘打会员服务失败:{0}", ex.Message));
                    Logger.ErrorFormat("【还原界面 StopServerTask】 {0}", ex);
                }
            }), DispatcherPriority.Normal);
            Thread.Sleep(500);
        }
        #endregion
        #region 清理原始数据库
        private void ClearDbTask(Task t)
        {
            this.Dispatcher.Invoke((ThreadStart)(() =>
            {
                // The connection string comes from DbAccess; the statement below needs no database
                // selected because it drops and recreates zenmetra itself.
                var constr = DbAccess.BelrariaConnString;
                try
                {
                    MySql.Data.MySqlClient.MySqlCommand cmd = new MySql.Data.MySqlClient.MySqlCommand();
                    using (MySql.Data.MySqlClient.MySqlConnection cn = new MySql.Data.MySqlClient.MySqlConnection(constr))
                    {
                        // The existing database is removed and recreated empty, so the import
                        // starts from a clean schema. This runs after the dump is unpacked.
                        string cmdText = "DROP DATABASE IF EXISTS `zenmetra`;CREATE DATABASE `zenmetra` ";
                        cn.Open();
                        cmd.Connection = cn;
                        cmd.CommandText = cmdText;
                        cmd.ExecuteNonQuery();
                        cn.Close();
                        AddText("清理原数据库成功");
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is only reported; the chain goes on and RestoreDbTask still
                    // runs.
                    AddText(string.Format("清理原数据库失败:{0}", ex.Message));
                    Logger.ErrorFormat("【还原界面 ClearDbTask】 {0}", ex);
                }
            }), DispatcherPriority.Normal);
            Thread.Sleep(500);
        }
        #endregion
        #region 解压缩 
        private void UnZipTask(Task t)
        {
            this.Dispatcher.Invoke((ThreadStart)(() =>
            {
                try
                {
                    dynamic strPaths = this.ComboBox.SelectedItem;
                    string sqlPath = strPaths.Path.ToString().Substring(0, strPaths.Path.ToString().IndexOf("."));
                    // The dump unpacks beside the archive under the same base name plus .sql, the
                    // name RestoreDbTask imports and later deletes and Init skips.
                    string fileName = sqlPath + ".sql";//解压文件的名称
                    AddText("开始解压缩数据包");
                    //开始解压
                    GZIPHelper.UnGzipFile(strPaths.Path, fileName);
                    // Written on the UI thread inside Invoke; the task in Button_Click reads it
                    // only after Invoke returns.
                    unZipSucceeded = true;
                }
                catch (Exception ex)
                {
                    unZipSucceeded = false;
                    AddText(string.Format("解压缩数据包失败:{0}", ex.Message));
                    Logger.ErrorFormat("【还原界面 UnZipTask】 {0}", ex);
                }
            }), DispatcherPriority.Normal);
            Thread.Sleep(500);
            // Queued without waiting, so this message is added whether or not unpacking succeeded.
            this.Dispatcher.BeginInvoke((ThreadStart)(() =>
            {
                AddText("解压缩完成");
            }), DispatcherPriority.Normal);
        }
        #endregion
        #region 还原数据库
        private void RestoreDbTask(Task t)
        {
            this.Dispatcher.Invoke((ThreadStart)(() =>
            {
                try
                {
                    dynamic strPaths = this.ComboBox.SelectedItem;
                    string sqlPath = strPaths.Path.ToString().Substring(0, strPaths.Path.ToString().IndexOf(".")); //解压文件的名称
                    //开始还原数据库
                    //示例  C:\Zenmetra\db\bin\mysql.exe -uroot  --default-character-set=utf8 -P3306 -p****** zenmetra < D:/Download/1.sql
                    string command = string.Format("mysql.exe -uroot -h{0} --default-character-set=utf8 -P{1} -p{2} zenmetra <\"{3}.sql\"", server, port, pwd, sqlPath);
                    // The import reads sqlPath.sql through the < redirect, with server and port
                    // from DbAccess and the password from the decrypted pwd field.
                    var cmdResult = "";
                    // A failed import (mysql exits non-zero) goes to the catch below with its output.
                    if (!ExecuteCommandHelper.StartCmd(mySqlexe, command, drive, out cmdResult))
                        throw new Exception(cmdResult);
                    Logger.ErrorFormat("错误日志{0}", cmdResult);
                    AddText("还原数据库成功");

                    // The dump is deleted only after a successful import; when StartCmd fails the
                    // throw skips this, and the .sql file stays where Init ignores it.
                    string file = string.Format("{0}.sql", sqlPath);
                    if (File.Exists(file))
                    {
                        FileInfo fi = new FileInfo(file);
                        // The read-only attribute is cleared first because File.Delete refuses
                        // read-only files.
                        if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                              fi.Attributes = FileAttributes.Normal;
                        File.Delete(file);
                    }
                }
                catch (Exception ex)
                {
                    AddText(string.Format("还原数据库失败:{0}", ex.Message));
                    Logger.ErrorFormat("【还原界面 RestoreDbTask】 {0}", ex);
                }
            }), DispatcherPriority.Normal);
        }
        #endregion

        #region 启动服务
        private void StartServerTask(Task t)
        {
            this.Dispatcher.Invoke((ThreadStart)(() =>
            {
                try
                {
                    ExecuteCommandHelper.ExecCmdSync("net start tdlcrmsv", true);
                    AddText(string.Format("淘打会员服务已开启"));
                }
                catch (Exception ex)
                {
                    AddText(string.Format("淘打会员服务已开启失败:{0}", ex.Message));
                    Logger.ErrorFormat("【还原界面 StartServerTask】 {0}", ex);
                }
            }), DispatcherPriority.Normal);
            Thread.Sleep(500);
            // The final message is added without the "......" marker, as AddText arranges for this
            // text.
            this.Dispatcher.Invoke((ThreadStart)(() =>
            {
                AddText("还原成功");
            }), DispatcherPriority.Normal);
            Thread.Sleep(500);
            // No leaves the window open; Yes starts the program from the registry install folder
            // and then closes this window on the UI thread.
            if (MessageBox.Show("还原成功是否重新打开淘打 ？Y/N", "操作提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            System.Diagnostics.Process.Start(Path.Combine(install.ToString(), "zenmetra.exe"));
            this.Dispatcher.Invoke((ThreadStart)(() =>
            {
                Close();
            }), DispatcherPriority.Normal);
        }
        #endregion
        /// <summary>
        /// 还原事件
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the first process found with this name is killed.
                var processes = System.Diagnostics.Process.GetProcessesByName("Zenmetra");
                if (processes.Length > 0)
                {
                    if (MessageBox.Show("启动数据还原必须关闭淘打 是否关闭淘打 ？Y/N", "操作提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }
                    processes[0].Kill();
                }
                // SelectedItem is null when Init found no backups.
                dynamic strPaths = this.ComboBox.SelectedItem;
                if (strPaths == null)
                {
                    MessageBox.Show("请选择一个还原的时间 或您还未有备份文件", "错误提示");
                    return;
                }
                // RestoreDbTask runs mysql.exe from movePath\db\bin, so restoring is refused when
                // it is not there.
                if (!File.Exists(mysqlFile))
                {
                    MessageBox.Show("您的数据库文件安装不正确 请重新安装淘打或者联系技术人员", "错误提示");
                    return;
                }
                // The steps must run in this order: unpack, recreate the database, import, stop
                // the service, copy files, then restart the service. Each step blocks on the UI
                // thread before the next one starts.
                Task.Factory.StartNew(() =>
                {
                    // Each step takes a Task parameter but is passed null; they are plain
                    // sequential calls, not continuations.
                    StartTask(); //开始还原
                    //线程之间需要等待完成顺序
                    UnZipTask(null);//解压缩
                    // Stopping here leaves the database and data files untouched when the dump
                    // could not be unpacked.
                    if (!unZipSucceeded)
                    {
                        return;
                    }
                    ClearDbTask(null);//清除数据
                    RestoreDbTask(null);//还原数据
                    StopServerTask(null);
                    CopyToData();//复制文件
                    StartServerTask(null);

                });
            }catch{
                // Covers the checks and the process kill; the steps report their own errors
                // through their catch blocks.
                MessageBox.Show("还原失败 请联系淘打技术人员！");
            }
        }

    }
}
