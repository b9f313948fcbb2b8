/*
 * Backs a cloud login dialog. The bound user name and password are checked through IDataErrorInfo.
 * The save command sends them to the auth service, decodes the returned token, checks the account
 * id and its service end date, and stores the token in config. IsValidate is recomputed by the
 * error indexer on every lookup, so the view can enable or disable its controls from it. A
 * successful login starts the account's node task and closes the dialog with a true result; each
 * failure shows a message box or tip window and leaves the dialog open.
 */
using DevExpress.Mvvm;
using System;
using System.ComponentModel;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Common;
using Zenmetra.Localization;
using System.Net.Sockets;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;
using Zenmetra.Views;
using Zenmetra;
using Newtonsoft.Json;
using App.ProcessLauncher;
using ConfigAccess;
using ApiClientSupport;
using Serialization;
using Dialogs;
using AccountSession;
using Clock;

namespace Zenmetra.ViewModels
{
    public class LoginCloudViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private bool _isValidate;
        private string _userName;
        private string _passWord;

        public LoginCloudViewModel()
        {
            // The web-link command is built once here and the getter-based binding reads it later.
            ToUriCommand = new DelegateCommand(ToUriExecute);
        }

        /// <summary>
        /// 跳转浏览器地址
        /// </summary>
        public DelegateCommand ToUriCommand { get; set; }
        /// <summary>
        /// IDataErrorInfo实现
        /// </summary>
        public string Error
        {
            // Returning null means there is no object-level error, so only the per-property
            // messages from the indexer reach the view.
            get { return null; }
        }

        /// <summary>
        /// IDataErrorInfo实现
        /// </summary>
        public string this[string columnName]
        {
            // Returns the localized tip only when the named property is empty; any other column
            // name yields null.
            get
            {
                string result = null;

                if (columnName == "UserName")
                {
                    bool tempFlag = !string.IsNullOrEmpty(UserName);
                    if (!tempFlag)
                    {
                        result = ZenmetraLoclization.Instance["LOGIN_VALIDATION_FAIL_TIP"];
                    }
                }
                else if (columnName == "PassWord")
                {
                    bool tempFlag = !string.IsNullOrEmpty(PassWord);
                    if (!tempFlag)
                    {
                        result = ZenmetraLoclization.Instance["LOGIN_VALIDATION_FAIL_TIP"];
                    }
                }

                // This recomputes the flag as a side effect of every lookup. For example, with
                // UserName "a" and PassWord "", a lookup for "UserName" returns null but still
                // sets IsValidate to false.
                IsValidate = !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(PassWord);

                return result;
            }
        }

        public bool IsValidate
        {
            get
            {
                return _isValidate;
            }
            set
            {
                // This guard raises change notifications only on a real change, which keeps
                // bindings from refreshing without need.
                if (_isValidate != value)
                {
                    _isValidate = value;
                    RaisePropertyChanged("IsValidate");
                }
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        public string PassWord
        {
            get
            {
                return _passWord;
            }
            set
            {
                if (_passWord != value)
                {
                    _passWord = value;
                    RaisePropertyChanged("PassWord");
                }
            }
        }

        private void ToUriExecute()
        {
            // Opens a fixed web address through the shell launcher.
            ShellLauncher.TryStartProcess("http://www.pelretro.com");
        }

        protected override void SaveCommandExecute(Window win)
        {
            ProgressWindow progressWin = new ProgressWindow(ZenmetraLoclization.Instance["LOGIN_PROGRESS_NOTICE"]);
            try
            {
                // The fields are checked again here because the indexer only reports errors and
                // does not block the command. This return happens before the progress window is
                // shown.
                if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(PassWord))
                {
                    MessageBoxHelper.ShowMessage(ZenmetraLoclization.Instance["USERNAME_PASSWORD_Validator"]);
                    return;
                }
                progressWin.Show();

                // When result.result is false, the service's code and msg are shown to the user
                // and logged.
                ApiResult<string> result = AuthClient.PostEncrypted(UserName, PassWord);

                if (!result.result)
                {
                    progressWin.Close();
                    MessageBoxHelper.ShowMessage(string.Format(ZenmetraLoclization.Instance["LOGIN_CODE"], result.code, result.msg));
                    log.Error(string.Format("登陆云平台返回：code：{0} msg: {1}", result.code, result.msg));
                    return;
                }
                if (string.IsNullOrWhiteSpace(result.data))
                {
                    progressWin.Close();
                    MessageBoxHelper.ShowMessage(string.Format(ZenmetraLoclization.Instance["LOGIN_FAIL_MSG"], ZenmetraLoclization.Instance["USER_INFO_INVALID"]));
                    log.Error(string.Format("登陆云平台返回：FAIL:{0}", ZenmetraLoclization.Instance["USER_INFO_INVALID"]));
                    return;
                }
                // If the decoded token has a null data member, reading eid throws and the catch
                // block handles it.
                OmniToken tt = PayloadDecoder.DeserializePayload<OmniToken>(result.data);
                if (tt == null || string.IsNullOrEmpty(tt.access_token) || string.IsNullOrEmpty(tt.data.eid))
                {
                    progressWin.Close();
                    MessageBoxHelper.ShowMessage(ZenmetraLoclization.Instance["COMPANY_INFO_ACQUIRE_FAIL"]);
                    return;
                }

                long eid = 0;
                // Ids shorter than ten characters are rejected, so "123456789" fails while
                // "1234567890" goes on.
                if (tt.data.eid.Length < 10)
                {
                    progressWin.Close();
                    MessageBoxHelper.ShowMessage(ZenmetraLoclization.Instance["USER_CODE_NOTVALIDATE"]);
                    return;
                }
                // The parse result is not checked, so a non-numeric eid leaves eid at 0, and the
                // comparison below then treats it as a different account unless the cached Eid is
                // also 0.
                long.TryParse(tt.data.eid, out eid);
                //如果以前有账户，判断审请的账户是不是和当前账户是同一个账户，如果不是，则清空当前记录
                AccountNode tempTee = SyncSession.LoadCachedAccountNode();
                if (tempTee != null)
                {
                    // Switching accounts blanks the CurrentMatId and CurrentMatIndex settings, so
                    // values saved under the previous account are not carried over.
                    if (tempTee.Eid != eid)
                    {
                        //清空数据
                        AppConfigHelper.SaveConfig("CurrentMatId", "");
                        AppConfigHelper.SaveConfig("CurrentMatIndex", "");
                    }
                }
                
                //验证日期
                bool hasPass = !(AuthClient.GetServiceEndTime(tt.data.eid) < SyncSession.GetLocalNow());
                // Login passes when the date from GetServiceEndTime on the eid equals or follows local
                // now. On this return the finally block closes the progress window.
                if (!hasPass)
                {
                    MatrixVersionTip tt1 = new MatrixVersionTip("");
                    tt1.Show();
                    return;
                }

                // The node task is given the eid string as it came from the token, before the
                // token is stored.
                AccountSessionManager.StartNodeTask(tt.data.eid);
                // This pushes the stored expiry 23 hours past the server's value. For example, an
                // expiry of 10:00 becomes 09:00 the next day and is written back as a timestamp.
                DateTime dt = tt.expires_in.Ext_ToDateTime().AddHours(23);
                tt.expires_in = dt.Ext_ToTimestamp();

                string ss = JsonConvert.SerializeObject(tt);
                // The token is kept as compressed JSON under "OmniToken", so readers must unzip
                // it before deserializing.
                AppConfigHelper.SaveConfig("OmniToken", UtilHelper.StringZip(ss));

                // Setting DialogResult to true lets the caller of ShowDialog see that the login
                // succeeded; in WPF this setter throws if the window was not opened with
                // ShowDialog.
                win.DialogResult = true;
                win.Close();
            }
            catch (Exception ex)
            {
                // Exceptions from the service call, token decoding or config writes all end up
                // here as one generic failure message, and the full exception is logged.
                progressWin.Close();
                MessageBoxHelper.ShowMessage(ZenmetraLoclization.Instance["LOGIN_FAIL_TIP"]);
                log.Error(System.Reflection.MethodBase.GetCurrentMethod(), ex);
            }
            finally
            {
                progressWin.Close();
            }
        }

        protected override void CloseCommandExecute(Window win)
        {
            // Closes the window without setting DialogResult, so the caller does not see a
            // successful login.
            win.Close();
        }
    }
}
