/*
 * Runs a login dialog. It checks that a user name and password were entered, posts them to an
 * authentication client, and turns the returned token into a stored shop record and a LoginInfo.
 * The indexer checks each bound field and recomputes IsValidate, which the view can bind to.
 * SaveCommandExecute shows a progress window and decodes the payload. It then either creates a new
 * shop and opens an edit dialog for it, or refreshes an existing shop, and finally closes the
 * login window with DialogResult true. Each failure path closes the progress window and shows a
 * message rather than letting the exception escape.
 */
using System;
using System.Linq;
using System.ComponentModel;

using log4net;
using Newtonsoft.Json;
using DevExpress.Mvvm;

using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels.Models;
using ApiClientSupport;
using Serialization;
using Dialogs;
using LoginSupport;
using Clock;
using App.ProcessLauncher;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Implements IDataErrorInfo, so WPF bindings that request validation call the indexer once for
    /// each bound property name.
    /// </summary>
    public class LoginMatrixJxViewModel : ZenmetraViewModel, System.ComponentModel.IDataErrorInfo
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds a random GUID rendered as 32 hex digits, set once when the object is constructed.
        /// </summary>
        private string mark;
        private LoginInfo loginInfo;

        /// <summary>
        /// Stays null until SaveCommandExecute succeeds; callers should read it after the login
        /// window returns true.
        /// </summary>
        public LoginInfo LoginInfo
        {
            get
            {
                return this.loginInfo;
            }
            set
            {
                this.loginInfo = value;
            }
        }

        public DevExpress.Mvvm.DelegateCommand ToUriCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand<System.Windows.Window> QueryBindInfoCommand { get; set; }

        /// <summary>
        /// Always null, so only per-property errors from the indexer are reported.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// Returns a message only for an empty UserName or PassWord. Whichever column is asked for,
        /// it also recomputes IsValidate from both fields. For example, with UserName "a" and
        /// PassWord empty, asking for "UserName" returns null but still sets IsValidate to false.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case "UserName":
                        if (string.IsNullOrEmpty(this.UserName))
                        {
                            result = "用户名不能为空";
                        }
                        break;
                    case "PassWord":
                        if (string.IsNullOrEmpty(this.PassWord))
                        {
                            result = "密码不能为空";
                        }
                        break;
                }
                this.IsValidate = (!string.IsNullOrEmpty(this.UserName) && !string.IsNullOrEmpty(this.PassWord));

                return result;
            }
        }

        private bool isValidate;

        public bool IsValidate
        {
            get
            {
                return this.isValidate;
            }
            set
            {
                // The equality guard skips PropertyChanged when the value is unchanged, so a
                // repeat validation pass does not notify again.
                if (this.isValidate == value)
                {
                    return;
                }
                this.isValidate = value;
                this.RaisePropertyChanged("IsValidate");
            }
        }

        private string userName;

        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                if (this.userName == value)
                {
                    return;
                }
                this.userName = value;
                this.RaisePropertyChanged("UserName");
            }
        }

        private string passWord;

        public string PassWord
        {
            get
            {
                return this.passWord;
            }
            set
            {
                if (this.passWord == value)
                {
                    return;
                }
                this.passWord = value;
                this.RaisePropertyChanged("PassWord");
            }
        }

        public LoginMatrixJxViewModel()
        {
            this.ToUriCommand = new DevExpress.Mvvm.DelegateCommand(this.OpenApplyPage);
            this.CreateMark();
        }

        /// <summary>
        /// The account check only warns the user; construction continues even if no cached account
        /// node is found.
        /// </summary>
        private void CreateMark()
        {
            Guid guid = Guid.NewGuid();
            this.mark = guid.ToString("N");
            if (null == SyncSession.LoadCachedAccountNode())
            {
                MessageBoxHelper.ShowMessage("未能获取当前账户信息");
            }
        }

        private void OpenApplyPage()
        {
            ShellLauncher.TryStartProcess("http://apply.example/");
        }

        /// <summary>
        /// Success requires four things in order: a true result, non-blank data, a token with an
        /// access token and an eid, and an eid of at least 10 characters.
        /// </summary>
        protected override void SaveCommandExecute(System.Windows.Window win)
        {
            // Created outside the try block so that the catch and finally blocks can close it.
            Zenmetra.Views.ProgressWindow w = new Views.ProgressWindow("登录请求已发出，请等待授权结果..");
            try
            {
                w.Show();
                ApiResult<string> ret = AuthClient.PostEncrypted(this.UserName, this.PassWord);
                if (!ret.result)
                {
                    w.Close();
                    MessageBoxHelper.ShowMessage(string.Format("访问失败,错误代码{0}，请确认您的登录账户和密码", ret.code, ret.msg));
                    log.Error(string.Format("访问失败,错误代码{0}，请确认您的登录账户和密码", ret.code, ret.msg));
                    return;
                }
                // Blank data means the shop has not completed authorization, even when the call
                // itself succeeded.
                if (!string.IsNullOrWhiteSpace(ret.data))
                {
                    OmniToken token = PayloadDecoder.DeserializePayload<OmniToken>(ret.data);
                    if (null != token && !string.IsNullOrEmpty(token.access_token) && !string.IsNullOrEmpty(token.data.eid))
                    {
                        // An eid of 10 or more characters still goes through long.Parse below;
                        // non-numeric text throws there and ends in the catch block.
                        if (token.data.eid.Length < 10)
                        {
                            w.Close();
                            MessageBoxHelper.ShowMessage("登录失败.用户授权码长度小于10");
                        }
                        else
                        {
                            // The prefixed shopexid and appSecret together form the key pair used
                            // to look up the shop and resolve its directory.
                            string appkey = string.Concat("Atmall:", token.data.shopexid);
                            string appSecret = "YOUR_APP_SECRET";

                            ShopLoader.ResolveShopDirectory(appSecret, appkey);

                            w.Close();
                            Zenmetra.BLL.Shop sbll = new Zenmetra.BLL.Shop();
                            ShopInfo existing = sbll.GetBy(appSecret, appkey);

                            // A record flagged deleted is treated like a missing one. In that case
                            // the LoginInfo is built from the old record, so its other fields
                            // carry over.
                            if (null == existing || existing.IsDeleted) //系统中无此店铺，初始化请求
                            {
                                LoginInfo info = null == existing ? new LoginInfo() { ShopType = appSecret, ShopIdent = appkey } : new LoginInfo(existing);
                                ShopLoader.SetCurrentLogin(info);

                                // The license stored here is the DES encryption of this same
                                // session key.
                                info.SessionKey = Guid.NewGuid().ToString("N").Replace("-", "");
                                info.SellerId = long.Parse(token.data.eid);
                                info.RefreshTime = System.DateTime.Now;
                                info.ApiLicence = Security.EncryptDES(info.SessionKey);
                                info.SessionId = 0L;
                                // Add returns the new row id, which becomes ShopId.
                                int id = sbll.Add(info);
                                info.ShopId = id;

                                this.LoginInfo = info;

                                Zenmetra.Views.ShopEdit dlg = new Zenmetra.Views.ShopEdit(ActionType.Initialize, info);
                                dlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                                // On confirmation, the shop is reloaded from the store so the
                                // dialog's edits show up, and the generated SessionKey is copied
                                // onto the reloaded object.
                                bool? retdlg = dlg.ShowDialog();
                                if (retdlg.GetValueOrDefault() && retdlg.HasValue)
                                {
                                    ShopInfo shop = sbll.GetBy(info.ShopType, info.ShopIdent);
                                    this.LoginInfo = new LoginInfo(shop);
                                    this.LoginInfo.SessionKey = info.SessionKey;
                                }
                            }
                            else //系统中有此店铺，更新
                            {
                                // Unlike the new-shop path, the license here is encrypted from its
                                // own fresh GUID, not from the SessionKey generated below.
                                existing.SellerId = long.Parse(token.data.eid);
                                existing.SessionId = 0;
                                existing.RefreshTime = System.DateTime.Now;
                                existing.ApiLicence = Security.EncryptDES(Guid.NewGuid().ToString("N").Replace("-", ""));
                                sbll.Update(existing);

                                // A LoginInfo left from an earlier attempt is reused and only its
                                // session fields are overwritten.
                                if (null == this.LoginInfo)
                                {
                                    this.LoginInfo = new LoginInfo(existing);
                                }
                                this.LoginInfo.ApiLicence = existing.ApiLicence;
                                this.LoginInfo.RefreshTime = existing.RefreshTime;
                                this.LoginInfo.SessionKey = Guid.NewGuid().ToString("N").Replace("-", "");
                                this.LoginInfo.SessionId = 0;
                            }

                            //关闭登录窗体
                            win.DialogResult = true;

                            win.Close();

                        }

                    }
                    else
                    {
                        w.Close();
                        MessageBoxHelper.ShowMessage("指定店铺未完成“授权”确认");
                    }
                }
                else
                {
                    w.Close();
                    MessageBoxHelper.ShowMessage("指定店铺未完成“授权”确认");
                    log.Error("指定店铺未完成“授权”确认");
                }
            }
            catch (System.Exception e)
            {
                w.Close();
                MessageBoxHelper.ShowMessage(string.Format("执行本店铺登录授权过程中发生错误"));
                log.Error(string.Format("执行本店铺登录授权过程中发生错误"), e);
            }
            finally
            {
                // Runs on every path, including success, so the progress window is closed even
                // when an earlier Close call was skipped.
                w.Close();
            }
        }

        /// <summary>
        /// Closes the window without setting DialogResult, so ShowDialog returns false to the
        /// caller.
        /// </summary>
        protected override void CloseCommandExecute(System.Windows.Window win)
        {
            win.Close();
        }
    }
}
