/*
 * View model for the login window. Init sets the window title and version text from the assembly
 * version. The start command launches an update executable from a folder read from the registry.
 * The save command checks the server through a status call, runs the update tool and checks again
 * if the server is not ready, then tests the database. The window gets a true dialog result and
 * closes only when every check passes; otherwise a message box is shown and the window stays open.
 */
using System;
using Zenmetra.Models;
using Zenmetra.Utility;
using DevExpress.Mvvm;
using System.Windows;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using Persistence;
using Dialogs;
namespace Zenmetra.ViewModels
{
    public class LoginViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 最小化按钮命令
        /// </summary>
        public virtual DelegateCommand<Window> MinCommand
        { get; protected set; }

        /// <summary>
        /// 用户登录按钮命令
        /// </summary>
        public virtual DelegateCommand StartCommand
        { get; protected set; }

        /// <summary>
        /// 版本信息
        /// </summary>
        public string Ver
        {
            get
            {
                return ver;
            }
            set
            {
                if (ver != value)
                {
                    ver = value;
                    this.RaisePropertyChanged("Ver");
                }
            }
        }

        public void StartCommandExecute() {
            try {
                string STORE = "";
                // The folder comes from the RtHome value under the JavaSoft key of the local
                // machine hive.
                object JavaSoftOrgPath = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\JavaSoft", "RtHome", null);
                // GetValue gives null when the key or its value is absent, so the root path is used.
                if (JavaSoftOrgPath != null)
                {
                    STORE = JavaSoftOrgPath.ToString();
                }
                else {
                    STORE = SysConfig.RootPath;
                }
                
               string updatePath = Path.Combine(STORE, "Zenmetra.Update.exe");
                Process.Start(updatePath);
            }
            catch (Exception) {

                throw;
            }
        }

        // The program's name, as in the main window's title.
        private const string zenmetraLogo = "Zenmetra";
        string ver = String.Empty;
        /// <summary>
        /// Call this before showing the window so that Title and Ver are filled.
        /// </summary>
        public void Init() {
            {//处理版本号问题
                Version v = StartupHelper.AssemblyVersion;
                if (v.Build != 0 || v.Revision != 0)
                {
                    Title = String.Format(zenmetraLogo + " - {0}", v.ToString());
                }
                else
                {
                    Title = String.Format(zenmetraLogo + " - {0}.{1}", v.Major, v.Minor);
                }
                Ver = String.Format("V{0}", v.ToString());
            }
        }

        void MinCommandExecute(Window win) {
            win.WindowState = WindowState.Minimized;
        }

        protected override void SaveCommandExecute(Window win)
        {
            // Item1 tells whether the status call got an answer, and Item2 is the readiness the
            // server reported. The tool runs when either one is false.
            var checkServerRet = ServiceHelper.CheckServiceStatus("api/ServerTime");
            {
                //服务器不可用时拉起升级工具，完成后重新检查服务器
                bool bReady = false;
                if (checkServerRet.Item1)
                {
                    bReady = checkServerRet.Item2;
                }
                if (!bReady) {
                    ProcessStartInfo proc = new ProcessStartInfo();
                    proc.WindowStyle = ProcessWindowStyle.Hidden;
                    proc.FileName = Path.Combine(SysConfig.RootPath, "ZenmetraUpdate.exe"); //执行拉起升级工具
                    proc.Arguments = "Manual";
                    // This waits on the UI thread until the update tool exits, so the window does
                    // not respond while the tool runs.
                    Process p = Process.Start(proc);
                    p.WaitForExit();

                    Thread.Sleep(1500); //升级后多等会，服务器可能需要重启

                    // The second result replaces the first, so the checks below use only the state
                    // after the update.
                    checkServerRet = ServiceHelper.CheckServiceStatus("api/ServerTime");
                }
            }
            {
                // An unreachable server and a server that answered "not ready" show different
                // messages, and both stop the login.
                if (!checkServerRet.Item1)
                {
                    MessageBoxHelper.ShowMessage("服务器未连接,请稍后再试!", "提示", MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    return;
                }
                bool bServer = checkServerRet.Item2;
                if (!bServer)
                {
                    MessageBoxHelper.ShowMessage("服务器未连接,暂时仅允许登录!", "提示", MessageBoxButton.OK,
                          MessageBoxImage.Error);
                    return;
                }
                bool bConn = false;
                // The database is tried only after the server checks pass. Item2 supplies the
                // detail for the error text.
                var testConnRet = BLL.DbAccess.TestConnectDb();
                bConn = testConnRet.Item1;
                if (!bConn)
                {
                    MessageBoxHelper.ShowMessage(String.Format("数据库未连接:{0},请稍后再试!",testConnRet.Item2), "提示", MessageBoxButton.OK,
                              MessageBoxImage.Error);
                    return;
                }
                // A true dialog result tells the caller of ShowDialog that the login can go on.
                win.DialogResult = true;
            }

            win.Close();
        }
    }
}
