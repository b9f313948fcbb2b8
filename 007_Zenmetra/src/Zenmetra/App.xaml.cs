using System;
using System.Threading.Tasks;
using System.Windows;
using System.Threading;
using Zenmetra.Utility;
using System.Globalization;
using DevExpress.Xpf.Core;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Zenmetra.Views;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using log4net;
using System.Reflection;
using Dialogs;
using Persistence;
using MachineCodeStore;

namespace Zenmetra
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : System.Windows.Application
    {
        private static Mutex mutex;

        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public App()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            string check_update = IniAccess.GetString(SysConfig.UpdaterSettingFile, "UpdaterOptions", "Check_Update", "");
            if (!string.IsNullOrEmpty(check_update) && !check_update.Trim().ToLower().Equals("https://update.example/update.xml"))
            {
                IniAccess.WriteString(SysConfig.UpdaterSettingFile, "UpdaterOptions", "Check_Update", "https://update.example/update.xml");
            }
            bool createdNew;
            mutex = new Mutex(true, Application.ResourceAssembly.GetName().Name + "{9C75718E-1DFA-4815-ACD9-F752EE80A4DC}", out createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                mutex = null;
                ThemeManager.ApplicationThemeName = "DeepBlue";
                MessageBoxHelper.ShowMessage("系统已开始运行，请勿重复启动", "系统提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                Shutdown();
                return;
            }
            try
            {
                string versionFile = IniAccess.GetString(SysConfig.UpdaterSettingFile, "UpdaterOptions", "KeepVersion", "1.0.0.0");
                string url = IniAccess.GetString(SysConfig.UpdaterSettingFile, "UpdaterOptions", "Check_Update", "");
                if (!string.IsNullOrWhiteSpace(url))
                {
                    string versionStr;
                    bool needWarning = false;
                    using (WebClientEx client = new WebClientEx(5 * 1000))
                    {
                        versionStr = client.DownloadString(url);
                    }
                    if (!string.IsNullOrWhiteSpace(versionStr))
                    {
                        bool isChanged = false;
                        Regex reg = new Regex(@"<needupdate.*?>(.+?)</needupdate>", RegexOptions.IgnoreCase);
                        Match match = reg.Match(versionStr);
                        if (match.Success && !string.IsNullOrEmpty(match.Groups[1].Value))
                        {
                            int needUpdate = 0;
                            if (int.TryParse(match.Groups[1].Value, out needUpdate))
                            {
                                if (needUpdate == 0)
                                {
                                    isChanged = true;
                                }
                                else if (needUpdate > 0)
                                {
                                    Random rd = new Random();
                                    int val = rd.Next(needUpdate);
                                    if (val == 1)
                                    {
                                        isChanged = true;
                                    }
                                }
                            }
                        }
                        if (isChanged)
                        {
                            reg = new Regex(@"<version.*?>(.+?)</version>", RegexOptions.IgnoreCase);
                            match = reg.Match(versionStr);
                            if (match.Success && !string.IsNullOrEmpty(match.Groups[1].Value))
                            {
                                string remoteVersionStr = match.Groups[1].Value;
                                Version localVersion = new Version(versionFile);
                                Version remoteVersion = new Version(remoteVersionStr);
                                if (remoteVersion.CompareTo(localVersion) > 0)
                                {
                                    bool isLatest = false;
                                    reg = new Regex(@"<latest.*?>(.+?)</latest>", RegexOptions.IgnoreCase);
                                    match = reg.Match(versionStr);
                                    if (match.Success && !string.IsNullOrEmpty(match.Groups[1].Value))
                                    {
                                        isLatest = match.Groups[1].Value.Equals("yes", StringComparison.OrdinalIgnoreCase);
                                    }
                                    if (isLatest)
                                    {
                                        needWarning = true;
                                    }
                                    else
                                    {
                                        ThemeManager.ApplicationThemeName = "DeepBlue";
                                        if (MessageBoxHelper.ShowMessage($"系统最新版本为【{remoteVersionStr}】，是否现在更新？", "系统提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                        {
                                            needWarning = true;
                                        }
                                        ThemeManager.ApplicationThemeName = null;
                                    }

                                }
                            }
                        }
                    }
                    if (needWarning)
                    {
                        string dirPath = Path.Combine(SysConfig.RootPath, "ZenmetraUpdate.exe");
                        Process.Start(dirPath);
                        Shutdown();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("检测版本失败:{0}", ex.Message);
            }
            CreateSqliteDb();
            base.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Action action = GenerateMachineCode;
            Task.Factory.StartNew(action);
            DateTime curDate = DateTime.Now;
            string dt = curDate.ToString("yyyy-MM-dd");
            IniAccess.WriteString(SysConfig.FXConfigFile, "CGSX", "ExceredDate", dt);
            base.OnStartup(e);
            Init init = new Init();
            bool? showRes = init.ShowDialog();
            if (!(showRes.HasValue && showRes.Value))
            {
                Shutdown();
                return;
            }
            MainWindow wind = new MainWindow();
            wind.WindowState = System.Windows.WindowState.Maximized;
            wind.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            wind.Closed += delegate (object c, EventArgs d)
            {
                Application.Current.Shutdown();
            };
            wind.Show();
            Application.Current.MainWindow = wind;
            return;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (mutex != null)
            {
                mutex.Dispose();
            }
            base.OnExit(e);
        }

        internal static void RestartApplication()
        {
            if (mutex != null)
            {
                mutex.Dispose();
            }
            Application.Current.Shutdown();
            string location = Assembly.GetEntryAssembly().Location;
            Process.Start(location);
        }

        private static void GenerateMachineCode()
        {
            RegistryMachineCode.NewGuidString();
        }

        private void OnDomainUnhandledException(object c, UnhandledExceptionEventArgs d)
        {
            if (!d.IsTerminating)
            {
                return;
            }
            string messageBoxText = "系统出错！";
            Exception ex = d.ExceptionObject as Exception;
            if (ex != null)
            {
                messageBoxText = messageBoxText + "报错信息:" + ex.Message;
            }
            logger.ErrorFormat("全局异常：{0}，异常详情：{1}", StartupHelper.AssemblyVersion, ex);
            MessageBoxHelper.ShowMessage(messageBoxText, "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void OnDispatcherUnhandledException(object c, DispatcherUnhandledExceptionEventArgs d)
        {
            string message = string.Format("系统出错！\n\n报错窗口:{0}\n报错源:{1}\n报错信息:{2}", d.Dispatcher, d.Exception == null ? "" : d.Exception.Source, d.Exception);
            COMException ex = d.Exception as COMException;
            if (ex != null && ex.ErrorCode == -2147221040)
            {
                d.Handled = true;
            }
            logger.ErrorFormat("全局异常：{0}，异常详情：{1}", StartupHelper.AssemblyVersion, message);
            d.Handled = true;
        }

        private void CreateSqliteDb()
        {
            DXGridDataController.DisableThreadingProblemsDetection = true;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 10;
            StartupHelper.RunServiceProcess();
            Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(OnDispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnDomainUnhandledException);
        }
    }
}
