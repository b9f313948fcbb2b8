/*
 * Backs a WPF login window. It checks that a user name and password were entered, posts them to an
 * authorization client and decodes the returned payload into a token. A token with a usable
 * enterprise id leads down one of two paths. If no live shop record exists, a new one is created
 * and a modal shop-edit dialog follows; otherwise the existing record is refreshed. Both paths
 * leave LoginInfo filled and close the window with DialogResult true. Field validation runs
 * through the IDataErrorInfo indexer, which also recomputes IsValidate whenever the binding engine
 * queries a column.
 */
using System;
using System.ComponentModel;
using Zenmetra.BLL;
using Zenmetra.Models;
using DevExpress.Mvvm;
using System.Windows;
using Zenmetra.Views;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;
using log4net;
using ApiClientSupport;
using Serialization;
using Dialogs;
using LoginSupport;
using Clock;
using App.ProcessLauncher;

namespace Zenmetra.ViewModels
{
    public class LoginWHDViewModel : ZenmetraViewModel, IDataErrorInfo
    {
        /// <summary>
        /// Logger keyed to the declaring type through reflection; written to only on failed or
        /// exceptional login attempts.
        /// </summary>
        private static readonly ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set to a new GUID string on construction and again on each bind-info query.
        /// </summary>
        private string m_securityKey;
        private bool isValidate;
        private string  userName;
        private string  passWord;

        public LoginWHDViewModel()
        {
           
            // In the designer the constructor returns early, so commands stay null and no GUID is
            // created; only runtime instances get working commands.
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject())) return;

            m_securityKey = Guid.NewGuid().ToString();
            ToUriCommand = new DelegateCommand(doToURI);
            // The window argument the command passes in is ignored; the lambda just calls
            // queryBindInfo.
            QueryBindInfoCommand = new DelegateCommand<System.Windows.Window>(w => queryBindInfo());
        } 

        /// <summary>
        /// Filled by SaveCommandExecute after a successful login; on the existing-shop path a value
        /// already present is updated in place rather than replaced.
        /// </summary>
        public LoginInfo LoginInfo { get; set; }

        #region
        public DelegateCommand ToUriCommand
        {
            get;
            set;
        }

        public DelegateCommand<System.Windows.Window>  QueryBindInfoCommand
        {
            get;
            set;
        }
        #endregion

        #region IDataErrorInfo 成员
       
        /// <summary>
        /// The object-level error is always null, so only per-property messages from the indexer
        /// are reported.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                // Notification fires only on a real change, so reassigning the same text does not
                // trigger revalidation.
                if (userName != value)
                {
                    this.userName = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        public string PassWord
        {
            get
            {
                return passWord;
            }
            set
            {
                if (passWord != value)
                {
                    this.passWord = value;
                    RaisePropertyChanged("PassWord"); 
                }
            }
        }
        /// <summary>
        /// WPF queries this per bound property; it returns a message for an empty UserName or
        /// PassWord and null otherwise.
        /// </summary>
        public string this[string columnName]
        {
            get
            {

                // Whichever column is asked about, IsValidate is recomputed from both fields
                // before returning, so typing the second field flips it to true during that
                // field's own check.
                string result = null;

                if (columnName == "UserName")
                {
                    if (string.IsNullOrEmpty(UserName))
                    {
                       
                        result = "请输入用户名";
                    }
                       
                }

               

                if (columnName == "PassWord")
                {
                    if (string.IsNullOrEmpty(PassWord))
                        result = "请输入密码";
                    
                }

                //_** Update the IsValidate property here **_
                this.IsValidate = !string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(PassWord);
                return result;
            }
        }

        /// <summary>
        /// True only when both fields are non-empty; it is set as a side effect of the indexer, not
        /// computed in this getter.
        /// </summary>
        public bool IsValidate
        {
            get
            {
                return isValidate;
            }
            set
            {
                if (isValidate != value)
                {
                    this.isValidate = value;
                    this.RaisePropertyChanged("IsValidate");
                }
            }
        }

        #endregion

        #region
        private void doToURI()
        {
            // Starts a process for the string looked up by resource key; the outcome of the
            // attempt is not checked here.
            ShellLauncher.TryStartProcess(Resources2.ResourceLookup.GetString2(146922));
        }

        private void queryBindInfo()
        {
            m_securityKey = Guid.NewGuid().ToString();
            // The not-yet-available notice appears only when no cached account node loads; with a
            // cached node nothing visible happens.
            if (null == SyncSession.LoadCachedAccountNode())
                MessageBoxHelper.ShowMessage("该功能暂时没有开放！");
               
        }
        #endregion

        /// <summary>
        /// 保存命令的执行
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            //窗体loading,显示加载窗体
            ProgressWindow pw = new ProgressWindow("正在登陆中请稍候....");
            // The progress window is closed in each branch and again in finally, so every return
            // or exception still dismisses it.
            try
            {
                pw.Show();

                // The result flag, code and msg describe a failed call; data carries the
                // serialized token payload.
                ApiResult<string> apiResult = AuthClient.PostEncrypted(UserName, PassWord);

                if (!apiResult.result)
                {
                    //不成功
                    pw.Close(); 
                    MessageBoxHelper.ShowMessage(string.Format("错误({0}) 错误信息：{1}", apiResult.code, apiResult.msg));
                    log.Error(string.Format("错误({0}) 错误信息：{1}", apiResult.code, apiResult.msg));
                    return;
                }

                // A successful call with blank data is also treated as failure, since there is
                // nothing to decode.
                if (string.IsNullOrWhiteSpace(apiResult.data)) { pw.Close(); MessageBoxHelper.ShowMessage(string.Format("登陆Url不能为空,请重试")); log.Error(string.Format("登陆Url不能为空,请重试")); return; }

                OmniToken token = PayloadDecoder.DeserializePayload<OmniToken>(apiResult.data);

                if (token != null && !string.IsNullOrEmpty(token.access_token) && !string.IsNullOrEmpty(token.data.eid))
                {
                    // Short ids are rejected before parsing; for example "12345" shows the
                    // enterprise-info error and returns.
                    if (token.data.eid.Length < 10) { pw.Close(); MessageBoxHelper.ShowMessage("获取企业信息失败,请联系客服确认授权"); return; }

                    // The resource prefix joined with shopexid, under fixed shop type "1", keys
                    // every later lookup, add and update.
                    string shopId = Resources2.ResourceLookup.GetString2(147420) + token.data.shopexid;
                    string shopType = "1";
                    ShopLoader.ResolveShopDirectory(shopType, shopId);
                    pw.Close();

                    Shop shopBLL = new Shop();

                    ShopInfo srvModel = shopBLL.GetBy(shopType, shopId) as ShopInfo;

                    // A missing or soft-deleted record takes the create path; a live record takes
                    // the update path.
                    if (srvModel ==null || srvModel.IsDeleted  )
                    {
                        LoginInfo loginInfo;
                        if (srvModel == null)
                        {
                            loginInfo = new LoginInfo();
                            loginInfo.ShopType = shopType;
                            loginInfo.ShopIdent = shopId;
                        }
                        else
                        {
                            // A deleted record still seeds its field values into the new
                            // LoginInfo.
                            loginInfo = new LoginInfo(srvModel);
                        }
                        ShopLoader.SetCurrentLogin(loginInfo);
                        // The session key is a 32-character GUID with dashes removed; its
                        // DES-encrypted form becomes ApiLicence.
                        loginInfo.SessionKey = Guid.NewGuid().ToString().Replace("-", "");
                        // long.Parse throws on a non-numeric eid, which lands in the catch block
                        // and shows the retry message.
                        loginInfo.SellerId = long.Parse(token.data.eid);
                        loginInfo.RefreshTime = DateTime.Now;
                        loginInfo.ApiLicence = Zenmetra.Utility.Security.EncryptDES(loginInfo.SessionKey);
                        loginInfo.SessionId = 0;
                       
                        // Add returns the new row's id, copied into ShopId so the edit dialog
                        // works on the stored record.
                        int ID = shopBLL.Add(loginInfo);

                        loginInfo.ShopId = ID;

                        this.LoginInfo = loginInfo;

                        ShopEdit shopEditView = new ShopEdit(ActionType.Initialize,loginInfo);
                        shopEditView.WindowStartupLocation = WindowStartupLocation.CenterScreen;  
                        bool? result = shopEditView.ShowDialog();

                        // Only a confirmed dialog reloads the shop from storage; the reloaded
                        // model lacks the in-memory session key, so it is copied over.
                        if (result == true)
                        {
                           
                            ShopInfo freshModel = shopBLL.GetBy(loginInfo.ShopType, loginInfo.ShopIdent) as  ShopInfo;
                            this.LoginInfo = new LoginInfo(freshModel);
                            this.LoginInfo.SessionKey = loginInfo.SessionKey;

                        }


                    }
                    else {

                        srvModel.SellerId = long.Parse(token.data.eid);
                        srvModel.SessionId = 0;
                        srvModel.RefreshTime = DateTime.Now;
                        // The existing record gets a licence encrypted from its own fresh GUID,
                        // unrelated to the SessionKey assigned below.
                        srvModel.ApiLicence = Zenmetra.Utility.Security.EncryptDES(Guid.NewGuid().ToString().Replace("-", ""));
                        shopBLL.Update(srvModel);
                        // An existing LoginInfo is kept, and only its licence, refresh time and
                        // session fields are overwritten.
                        if (null == this.LoginInfo) { this.LoginInfo = new LoginInfo(srvModel); }
                        this.LoginInfo.ApiLicence = srvModel.ApiLicence;
                        this.LoginInfo.RefreshTime = srvModel.RefreshTime;
                        this.LoginInfo.SessionKey = Guid.NewGuid().ToString().Replace("-", "");
                        this.LoginInfo.SessionId = 0;

                    }

                    // Both shop paths reach this point, including when the edit dialog was
                    // cancelled, so the caller of ShowDialog sees true.
                    win.DialogResult = true;
                    win.Close();

                }
                else 
                {
                    pw.Close();
                    // Reached when the token is null or its access_token or eid is empty.
                    MessageBoxHelper.ShowMessage("获取授权信息失败");  
                }


            }
            catch (Exception ex) {
                pw.Close();
                // Any exception, such as a parse or service failure, shows a generic retry message
                // and logs the details.
                MessageBoxHelper.ShowMessage("出现异常请重试");
                log.Error("登陆API出现异常", ex);
            }
            finally
            {
                pw.Close();
            }

        }

        /// <summary>
        /// 关闭命令的执行
        /// </summary>
        protected override void CloseCommandExecute(Window win)
        {
            // Closes without setting DialogResult, so a ShowDialog caller does not get true.
            win.Close();
        }


    }
}
