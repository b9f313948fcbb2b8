/*
 * Starts the WPF application. The constructor records the assembly version and sets the main
 * thread's culture to zh-CN. OnStartup then calls Init, which sets HTTP defaults and registers
 * both unhandled-exception handlers, before it creates and shows the main window. Because shutdown
 * is explicit, the application ends only when the Closed handler on that window calls Shutdown.
 * Both exception handlers log through the shared Logger and put the cached version string in each
 * entry.
 */
using System.Net;
using System.Windows;
using System;
using System.Threading;
using System.Globalization;
using Zenmetra.Utility;
using DevExpress.Xpf.Core;
using System.Windows.Threading;
using System.Reflection;

namespace ElbeVio
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(typeof(App));
        /// <summary>
        /// Filled once in the constructor and included in every exception log entry, so the log
        /// shows which build produced the error.
        /// </summary>
        private static string ver = "";

        public App()
        {
            ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-CN");
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            Init();

            // With explicit shutdown, closing windows does not end the process by itself;
            // win_Closed provides the exit when the main window closes.
            this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            base.OnStartup(e);
            MainWindow aboutWindow = new MainWindow();
            aboutWindow.WindowState = WindowState.Normal;
            aboutWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            aboutWindow.Closed += new EventHandler(win_Closed);
            aboutWindow.Show();
            App.Current.MainWindow = aboutWindow;
          
        }

        private void win_Closed(object sender, EventArgs e)
        {
            App.Current.Shutdown();
        }


        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Logs only when the runtime is about to terminate the process; notifications for
            // non-fatal exceptions are ignored.
            if (e.IsTerminating)
            {
                string msg = "发生了未处理的异常，程序即将退出！";

                Exception ex = e.ExceptionObject as Exception;
                if (ex != null)
                {
                    msg += "\r\nUnhandledException错误信息：" + ex.Message;
                }
                Logger.ErrorFormat("【CurrentDomain_UnhandledException】{0}, {1}", ver, ex);
            }
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string msg = string.Format("{0},{1},{2}", e.Dispatcher, e.Exception == null ? "" : e.Exception.Source, e.Exception);
            Logger.ErrorFormat("【Current_DispatcherUnhandledException】{0}, {1}", ver, msg);
            // Marking the exception handled keeps the dispatcher running, so the application
            // continues after the error is logged instead of exiting.
            e.Handled = true;
        }

        /// <summary>
        /// 程序初始化工作，主要是为了减少一些配置，因为不会使用配置工具来对程序进行设置
        /// </summary>
        private void Init()
        {
            //不检测跨线程访问错误
            DXGridDataController.DisableThreadingProblemsDetection = true;

            // Lets outgoing HTTP requests send their body at once instead of first waiting for a
            // 100-Continue reply.
            System.Net.ServicePointManager.Expect100Continue = false;
            // Limits concurrent connections per host to four for requests that use
            // ServicePointManager defaults.
            System.Net.ServicePointManager.DefaultConnectionLimit = 4;

            Application.Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

        }
    }
}
