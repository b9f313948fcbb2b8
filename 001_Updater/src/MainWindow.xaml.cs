/*
 * Runs a self-update for a desktop application. On load, a background task reads the local
 * settings, downloads and parses the server's update description, and compares versions. If the
 * server version is newer, it counts the packages to apply, then either updates at once (forced)
 * or waits for the Next button. DoUpdate applies each matching package through Update, which
 * carries out copy, run, download, unzip and service actions, then saves the settings. Worker code
 * and the UI share state through the view model and the _isError, _isNormalFinish, _updateInfo and
 * _locSettingInfo fields. The process exit code records the outcome, and closing after a normal
 * finish may relaunch the main program.
 */
namespace Updater
{
    using Updater.Services;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;

    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.IO;
    using System.Diagnostics;
    using System.Threading;
    using Updater.ViewModel;
    using System.Net;
    using ICSharpCode.SharpZipLib.Zip;
    using System.Reflection;
    using System.Windows.Interop;
    using Zenmetra.Utility;
    using System.Threading.Tasks;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
        /// <summary>
        /// Written to Environment.ExitCode: the error code by SetCheckError and SetStatusError, the
        /// cancel code by btnCancel_Click and when the user refuses to close the main program, and
        /// the success code only by btnFinish_Click.
        /// </summary>
        private const int ExitCodeError = 1;
        private const int ExitCodeCancel = 2;
        private const int ExitCodeSuccess = 4;

        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private LocSettingInfo _locSettingInfo = null;
        private UpdateInfo _updateInfo = null;

        private readonly MainWindowViewModel _viewModel;

        /// <summary>
        /// Count of packages whose ToVersion is above the local version, set in CheckUpgrade;
        /// SetProgressValue divides per-package progress by it so the total bar spans all packages.
        /// </summary>
        private int _totalSteps = 0;
        /// <summary>
        /// Running instance of the main executable found by GetMainProcess; CloseApplication asks
        /// and kills only when this is set.
        /// </summary>
        private Process _mainProcess = null;

        /// <summary>
        /// _isNormalFinish gates the relaunch in MainWindow_Closed; _isError is set by both error
        /// methods and is checked after each package and each download to stop the run, and by
        /// btnNext_Click to jump to the last tab.
        /// </summary>
        private bool _isNormalFinish = false;
        private bool _isError = false;

        /// <summary>
        /// Together these link the download branch of Update, which blocks on the event on a worker
        /// thread, to client_DownloadFileCompleted, which signals it.
        /// </summary>
        private string _tmpfile;
        private AutoResetEvent _autoResetEvent;

        public MainWindow()
        {
            InitializeComponent();

            this.DataContext = new MainWindowViewModel();
            _viewModel = this.DataContext as MainWindowViewModel;

            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            this.MouseLeftButtonDown += new MouseButtonEventHandler(MainWindow_MouseLeftButtonDown);

            // Both progress bars stay hidden until DoUpdate shows them.
            _viewModel.CurrentProgressVisibility = Visibility.Hidden;
            _viewModel.TotalVisibility = Visibility.Collapsed;

            this.Closed += MainWindow_Closed;
        }

        void MainWindow_Closed(object sender, EventArgs e)
        {
            try
            {
                // The main program is relaunched only after a normal finish when the server's
                // FinishedAutorun flag is true; _locSettingInfo is non-null here because
                // _updateInfo is only loaded after the local settings were read.
                if (_isNormalFinish && _updateInfo != null && _updateInfo.General != null
                    && _updateInfo.General.FinishedAutorun.Ext_IsTrue())
                {
                    string exePath = Path.Combine(PathConfig.ApplicationRootPath, _locSettingInfo.LocExeFile);
                    if (File.Exists(exePath))
                    {
                        Process.Start(exePath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Launch failures are only logged, so closing the window still completes.
                Logger.Error("启动程序出错", ex);
            }
        }

        #region 事件处理

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // All buttons stay hidden until CheckUpgrade decides which ones apply.
            _viewModel.BtnCancelVisibility = System.Windows.Visibility.Collapsed;
            _viewModel.BtnNextVisibility = System.Windows.Visibility.Collapsed;
            _viewModel.BtnFinishVisibility = System.Windows.Visibility.Collapsed;

            // The check runs on a thread-pool task so the network download does not freeze the
            // window; CheckUpgrade and DoUpdate then update the view model from that task.
            Action action = CheckUpgrade;
            Task t = Task.Factory.StartNew(action);

        }

        void MainWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        #endregion 事件处理

        #region 方法

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // After an error, Next jumps to tab 2 and swaps itself for Finish.
            if (_isError)
            {
                _viewModel.TabSelectedIndex = 2;
                _viewModel.BtnNextVisibility = System.Windows.Visibility.Collapsed;
                _viewModel.BtnFinishVisibility = System.Windows.Visibility.Visible;
            }
            else if (_viewModel.TabSelectedIndex == 0 && !_updateInfo.General.ForceUpdate.Ext_IsTrue())
            {
                Action action = DoUpdate;
                Task t = Task.Factory.StartNew(action);
            }
            else if (_viewModel.TabSelectedIndex < 2)
            {
                _viewModel.TabSelectedIndex++;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Environment.ExitCode = ExitCodeCancel;
            // Counted as a normal finish, so MainWindow_Closed may still autorun the main program
            // after a cancel.
            _isNormalFinish = true;
            Close();
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            Environment.ExitCode = ExitCodeSuccess;
            Close();
        }

        private void CheckUpgrade()
        {
            // Each failing stage below reports through SetCheckError and returns, leaving only the
            // Finish button.
            _locSettingInfo = LocSettingService.LoadLocSettingInfo();
            if (_locSettingInfo == null)
            {
                SetCheckError("读取本地配置文件出错。");
                return;
            }
            _viewModel.AppName = _locSettingInfo.ApplicationName;
            _viewModel.CheckStatus = "正在检测升级...";

            string uriPath = UpdateService.DownloadVersionXml(_locSettingInfo);
            if (string.IsNullOrEmpty(uriPath))
            {
                SetCheckError("从服务器下载升级配置出错。");
                return;
            }
             _updateInfo = UpdateService.LoadUpdateInfo(uriPath);
            if (_updateInfo == null)
            {
                SetCheckError("读取服务器升级配置出错。");
                return;
            }

            Version locVersion = _locSettingInfo.LocVersion;
            Version serverVersion = new Version(_updateInfo.General.Version);
            // Compared as System.Version, e.g. server 2.1 against local 2.0 means an upgrade is
            // needed, while an equal or lower server version ends with Finish.
            if (serverVersion.CompareTo(locVersion) <= 0)
            {
                _viewModel.CheckStatus = "您使用的版本不需要升级。";
                _viewModel.BtnCancelVisibility = System.Windows.Visibility.Collapsed;
                _viewModel.BtnNextVisibility = System.Windows.Visibility.Collapsed;
                _viewModel.BtnFinishVisibility = System.Windows.Visibility.Visible;
                _isNormalFinish = true;
                return;
            }

            _viewModel.DownlaodUrl = _updateInfo.General.DownlaodUrl;
            _viewModel.CheckStatus = string.Format("检测到新版本 {0} 。", serverVersion);
            // Must run before DoUpdate so CloseApplication knows which process to kill.
            GetMainProcess();

            _totalSteps = 0;
            // The count compares each package's ToVersion: with local 1.0 and packages ending at
            // 1.1 and 1.2, _totalSteps becomes 2.
            foreach (UpdateFileInfo o in _updateInfo.UpdateFiles)
            {
                Version fromVersion = new Version(o.ToVersion);
                if (_locSettingInfo.LocVersion < fromVersion)
                    _totalSteps++;
            }

            // A forced update runs DoUpdate on this same background task and skips the Next
            // button.
            if(_updateInfo.General.ForceUpdate.Ext_IsTrue())
            {
                DoUpdate();
                return;
            }

            _viewModel.BtnCancelVisibility = System.Windows.Visibility.Visible;
            _viewModel.BtnNextVisibility = System.Windows.Visibility.Visible;
            _viewModel.BtnFinishVisibility = System.Windows.Visibility.Collapsed;            
        }

        private void SetCheckError(string errMsg)
        {
            _viewModel.CheckStatus = errMsg;
            _viewModel.BtnCancelVisibility = System.Windows.Visibility.Collapsed;
            _viewModel.BtnNextVisibility = System.Windows.Visibility.Collapsed;
            _viewModel.BtnFinishVisibility = System.Windows.Visibility.Visible;
            Environment.ExitCode = ExitCodeError;
            _isError = true;
            Logger.ErrorFormat("升级失败，错误信息：{0}", errMsg);
        }

        private void DoUpdate()
        {
            // If the user refuses to close the main program, CloseApplication has already closed
            // the window, so this only records the cancel code.
            if (_updateInfo.General.CloseApplication.Ext_IsTrue())
            {
                bool isClosed = CloseApplication();
                if (!isClosed)
                {
                    Environment.ExitCode = ExitCodeCancel;
                    return;
                }
            }

            _viewModel.BtnCancelVisibility = System.Windows.Visibility.Collapsed;
            _viewModel.BtnNextVisibility = System.Windows.Visibility.Collapsed;
            _viewModel.BtnFinishVisibility = System.Windows.Visibility.Collapsed;

            SetStatusText(string.Format("准备升级到新版本 {0}", _updateInfo.General.Version));
            _viewModel.TotalVisibility = System.Windows.Visibility.Visible;
            _viewModel.CurrentProgressVisibility = System.Windows.Visibility.Visible;
            _viewModel.TabSelectedIndex = 1;
            if (_updateInfo != null && _updateInfo.ShowUpdateInfo != null && _updateInfo.ShowUpdateInfo.ShowBeforeUpdate.Ext_IsTrue())
            {
                ShowUpdateDetails();
            }
            List<UpdateFileInfo> updateFiles = _updateInfo.UpdateFiles;
            // Packages are ordered by ComparerUpdateFile; a package applies when the local version
            // lies in [FromVersion, ToVersion), and LocVersion then advances to its ToVersion, so
            // with local 1.0 a 1.0→1.1 package applies and then a 1.1→1.2 package matches,
            // provided the sorted order lists them in that order.
            updateFiles = updateFiles.OrderBy(o => o, new ComparerUpdateFile()).ToList();

            foreach (UpdateFileInfo item in updateFiles )
            {
                Version fromVersion = new Version(item.FromVersion);
                Version toVersion = new Version(item.ToVersion);
                if (_locSettingInfo.LocVersion >= fromVersion && _locSettingInfo.LocVersion < toVersion)
                {
                    Update(item);
                    // A failed package stops the run here, so later packages and the settings save
                    // below are skipped.
                    if (_isError)
                        return;
                    _locSettingInfo.LocVersion = toVersion;
                }
            }

            // 保存Ini
            SetStatusText("正在保存配置...");
            // Settings items from the server are saved only after every applicable package
            // succeeded.
            LocSettingService.SaveToLocSetting(_updateInfo.IniItems);
            
            SetStatusSuccess();
            if (_updateInfo != null && _updateInfo.ShowUpdateInfo != null && _updateInfo.ShowUpdateInfo.ShowAfterUpdate.Ext_IsTrue())
            {
                ShowUpdateDetails();
            }
            _isNormalFinish = !_isError;
        }

        private void Update(UpdateFileInfo entity)
        {
            // Actions run in listed order; the type is matched case-insensitively, and an unknown
            // type does nothing but still advances the bar.
            SetProgressValue(0);
            foreach (ActionInfo action in entity.Actions)
            {
                string type = action.Type ?? "";
                if (type.ToLower() == "copy")
                {
                    string srcfile = PathService.RestoreLocation(action.Location);
                    string destfile = PathService.RestoreLocation(action.Destination);
                    // A missing source file or a destination without a directory skips the action
                    // silently; an existing destination file is overwritten.
                    if (!File.Exists(srcfile))
                        continue;

                    string destdir = Path.GetDirectoryName(destfile);
                    if (string.IsNullOrWhiteSpace(destdir))
                        continue;

                    if (!Directory.Exists(destdir))
                        Directory.CreateDirectory(destdir);

                    SetStatusText(string.Format("正在复制 {0}...", Path.GetFileName(srcfile)));
                    File.Copy(srcfile, destfile, true);
                }
                else if (type.ToLower() == "run")
                {
                    string fileName = Path.GetFileName(PathService.RestoreLocation(action.Location));
                    SetStatusText(string.Format("正在运行 {0}...", fileName));

                    Utils.Run(action);
                }
                else if (type.ToLower() == "download")
                {
                    string fileName = Path.GetFileName(action.Location);
                    SetStatusText(string.Format("正在下载 {0}...", fileName));
                    // A new event per download; DownloadFileAsync returns at once, and WaitOne
                    // blocks this worker thread until the completion handler calls Set.
                    _autoResetEvent = new AutoResetEvent(false);
                    // The file is saved in the update temp folder under the file name taken from
                    // the URL.
                    _tmpfile = Path.Combine(PathConfig.UpdateTempPath, fileName);
                    WebClient client = new WebClient();
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                    client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);
                    client.DownloadFileAsync(new Uri(action.Location), _tmpfile);
                    _autoResetEvent.Reset();
                    _autoResetEvent.WaitOne();
                    if (_isError)
                        return;
                }
                else if (type.ToLower() == "unzip")
                {
                    string file = PathService.RestoreLocation(action.Location);
                    string fileName = Path.GetFileName(file);
                    SetStatusText(string.Format("正在解压 {0}...", fileName));

                    string dest = PathService.RestoreLocation(action.Destination);
                    // Unzip needs an existing destination directory; the archive is deleted only
                    // after a successful extraction, and any failure ends the package with an
                    // error.
                    if (!Directory.Exists(dest))
                    {
                        SetStatusError("解压出错：目标目录不存在！");
                        return;
                    }
                    try
                    {
                        ZipService.UnZipFile(file, dest);
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        SetStatusError(string.Format("解压 {0} 失败：{1}", fileName, ex.Message));
                        Logger.Error(ex.ToString());
                        return;
                    }
                }
                else if (type.ToLower() == "stopservice")
                {
                    ServiceHelper.StopService(action.Location);
                }
                else if (type.ToLower() == "startservice")
                {
                    ServiceHelper.StartService(action.Location);
                }

                // Downloads are skipped here because their bar movement comes from the download
                // callbacks.
                if (type.ToLower() != "download")
                    AddProgressValue(3);
            }
            SetToProgressValue(100);
        }

        void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Download progress fills only the first 80% of the bar, e.g. 50% downloaded shows 40;
            // SetToProgressValue(100) at the end of Update fills the rest.
            SetProgressValue((int)(e.ProgressPercentage * 0.8));
        }

        void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Runs on success and failure; the error status is set before Set, so Update sees
            // _isError as soon as WaitOne returns.
            SetToProgressValue(80);
            if (!string.IsNullOrEmpty(_tmpfile) && File.Exists(_tmpfile))
            {
                SetStatusText("下载完成");
            }
            if (e.Error != null)
                SetStatusError("下载出错！");
            _autoResetEvent.Set();
        }

        /// <summary>
        /// Animates the bar: the loop runs for i from 1 to value minus one, adding one unit each
        /// time with a 50 ms pause.
        /// </summary>
        private void AddProgressValue(int value)
        {
            for (int i = 1; i < value; i++)
            {
                int v = (int)_viewModel.CurrentProgressValue + 1;
                SetProgressValue(v);
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Moves the bar only forward, passing the gap to AddProgressValue; a target at or below
        /// the current value does nothing.
        /// </summary>
        private void SetToProgressValue(int value)
        {            
            if (value > _viewModel.CurrentProgressValue)
            {
                AddProgressValue(value - (int)_viewModel.CurrentProgressValue);
            }
        }

        /// <summary>
        /// The total bar grows only by forward movement divided by the step count, so the reset to
        /// 0 at the start of each package does not lower it; e.g. with 4 steps, moving from 40 to
        /// 60 adds 5 to the total.
        /// </summary>
        private void SetProgressValue(int value)
        {
            double delta = 0;
            if (value > _viewModel.CurrentProgressValue)
                delta = value - _viewModel.CurrentProgressValue;
            _viewModel.CurrentProgressValue = value;
            // Before the server description is loaded, the total bar simply mirrors the current
            // bar.
            if (_updateInfo == null)
            {
                _viewModel.TotalProgressValue = value;
            }
            else
            {
                var steps = _totalSteps > 0 ? _totalSteps : 1;
                _viewModel.TotalProgressValue += delta / steps;
            }
        }

        private void SetStatusSuccess()
        {
            SetStatusText("升级成功");
            // Both bars are forced to 100 regardless of what the animation reached.
            _viewModel.CurrentProgressValue = 100;
            _viewModel.TotalProgressValue = 100;
            _viewModel.BtnCancelVisibility = System.Windows.Visibility.Collapsed;
            _viewModel.BtnNextVisibility = System.Windows.Visibility.Collapsed;
            _viewModel.BtnFinishVisibility = System.Windows.Visibility.Visible;
        }

        private void SetStatusError(string errMsg)
        {
            Environment.ExitCode = ExitCodeError;
            _isError = true;

            SetStatusText(errMsg);
            _viewModel.BtnCancelVisibility = System.Windows.Visibility.Collapsed;
            // Next rather than Finish is shown so the user passes through the _isError branch of
            // btnNext_Click, which moves to tab 2 and then shows Finish.
            _viewModel.BtnNextVisibility = System.Windows.Visibility.Visible;
            _viewModel.BtnFinishVisibility = System.Windows.Visibility.Collapsed;
            Logger.ErrorFormat("升级失败，错误信息：{0}", errMsg);
        }

        private void SetStatusText(string s)
        {
            _viewModel.CurrentStatus = s;
            // The 100 ms pause gives each status message time to be seen.
            Thread.Sleep(100);
        }

        /// <summary>
        /// 显示升级详细
        /// </summary>
        private void ShowUpdateDetails()
        {
            // DoUpdate calls this from a worker thread, so it re-enters itself on the UI thread
            // through Dispatcher.Invoke; because Invoke blocks and the embedded window uses
            // ShowDialog, the update waits until the details are closed. ShowEmbedded chooses
            // between the details window and Utils.OpenUrl, and exceptions are logged, then
            // rethrown.
            if(this.CheckAccess())
            {
                try
                {
                    if(_updateInfo != null && _updateInfo.ShowUpdateInfo != null && !string.IsNullOrWhiteSpace(_updateInfo.ShowUpdateInfo.UpdateInfoUrl))
                    {
                        ShowUpdateInfo info = _updateInfo.ShowUpdateInfo;
                        if(info.ShowEmbedded.Ext_IsTrue())
                        {
                            UpdateDetails win = new UpdateDetails(info.UpdateInfoUrl, info.WinWidth, info.WinHeight);
                            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            win.ShowDialog();
                        }
                        else
                        {
                            Utils.OpenUrl(info.UpdateInfoUrl);
                        }
                    }
                }
                catch(Exception ex)
                {
                    Logger.Error("ShowUpdateDetails:", ex);
                    throw ex;
                }
            }
            else
            {
                this.Dispatcher.Invoke(new Action(ShowUpdateDetails));
            }            
        }

        private void lnkDownload_Click(object sender, RoutedEventArgs e)
        {
            // Opens the server's download link, if one is given.
            if (!string.IsNullOrWhiteSpace(_updateInfo.General.DownlaodUrl))
                Utils.OpenUrl(_updateInfo.General.DownlaodUrl);
        }

        private void GetMainProcess()
        {
            // The process is matched first by executable name without extension, then by full path
            // ignoring case, so a same-named program in another folder is not picked; the first
            // match is kept.
            if (_locSettingInfo == null || string.IsNullOrWhiteSpace(_locSettingInfo.LocExeFile))
                return;

            string exeFilePath = Path.Combine(PathConfig.ApplicationRootPath, _locSettingInfo.LocExeFile);
            string exeName = Path.GetFileNameWithoutExtension(_locSettingInfo.LocExeFile);
            Process[] tmpProcess = Process.GetProcessesByName(exeName);
            foreach (Process process in tmpProcess)
            {
                if (exeFilePath.Equals(process.MainModule.FileName, StringComparison.OrdinalIgnoreCase))
                {
                    _mainProcess = process;
                    break;
                }
            }
        }

        private bool CloseApplication()
        {
            if (_mainProcess != null)
            {
                // MessageBox must run on the UI thread; Dispatcher.Invoke blocks until the user
                // answers, so mb is already set when it is checked below.
                MessageBoxResult mb = MessageBoxResult.Yes;
                var action = new Action(() =>
                {
                    mb = MessageBox.Show("升级程序需要关闭主程序，要立即强制关闭主程序并执行升级请选择“是”，要取消升级请选择“否”？",
                        "提示", MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if(mb == MessageBoxResult.No)
                    {
                        // Answering No closes the updater window, and the method returns false.
                        Close();
                    }
                    return;
                });
                this.Dispatcher.Invoke(action);

                if (mb == MessageBoxResult.No)
                    return false;

                _mainProcess.Kill();

                // After Kill, the 2-second pause gives the process time to exit before the update
                // starts; with no main process found, the method returns true without asking.
                Thread.Sleep(2000);
            }
            return true;
        }
        #endregion 方法
    }
}
