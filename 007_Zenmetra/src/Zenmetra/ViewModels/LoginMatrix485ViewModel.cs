/*
 * Runs a WPF dialog that binds a Matrix485 shop. On construction it asks the cached account node
 * for its status and keeps the decoded payload, which QueryBindInfo later opens if it is a web
 * URI. The save command checks the certificate text, the shop URL and a stored cloud token. It
 * then calls the platform twice and writes or updates the local shop record. Form fields are
 * validated through IDataErrorInfo, and a successful save leaves its result in LoginInfo and
 * closes the window with DialogResult true.
 */
using System;
using DevExpress.Mvvm;
using Zenmetra.Common.Models;
using WebSocket4Net;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Threading;
using Zenmetra.ViewModels.Models;
using Zenmetra.Views;
using Zenmetra.Utility;
using System.ComponentModel;
using System.IO;
using Microsoft.Win32;
using log4net;
using Zenmetra.Models;
using Zenmetra.BLL;
using System.IO.Ports;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using App.ProcessLauncher;
using ConfigAccess;
using LoginSupport;
using Serialization;
using Dialogs;
using PddServices;
using Clock;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Each string and bool property below raises change notification only when its value actually
    /// differs.
    /// </summary>
    public class LoginMatrix485ViewModel : ZenmetraViewModel,IDataErrorInfo
    {
        /// <summary>
        /// Set once per instance in ShowShopName; passed to the encrypted request and then to
        /// GetShopByCode, so both calls carry the same value.
        /// </summary>
        private string _guid = null;
        /// <summary>
        /// Decoded node-status payload; QueryBindInfo launches it only if it parses as an absolute
        /// http or https URI.
        /// </summary>
        private string _sessionkey = null;

        private string _username;
        private string _password;
        private bool _isValidate = false;
        private string _cretificate;
        /// <summary>
        /// Holds the entire text of the chosen .cer file, not its path; stays null until
        /// ShowCertPathBetter reads a file.
        /// </summary>
        private string _certpath;
        private string _shopUrl;

        public LoginMatrix485ViewModel()
        {
            // The commands are wired before ShowShopName, so they exist even when that call shows
            // an error and returns early.
            ToUriCommand = new DelegateCommand(ToUri);
            OpenFileCommand = new DelegateCommand(ShowCertPathBetter);
            QueryBindInfoCommand = new DelegateCommand<Window>(QueryBindInfo);
            // Can show message boxes from inside the constructor when no node is cached or the
            // status call fails.
            ShowShopName();
        }

        /// <summary>
        /// Filled by SaveCommandExecute on success; this setter raises no change notification.
        /// </summary>
        private LoginInfo _loginInfo;
        public LoginInfo LoginInfo
        {
            get { return _loginInfo; }
            set { _loginInfo = value; }
        }

        public DelegateCommand ToUriCommand
        {
            get;
            set;
        }

        public DelegateCommand OpenFileCommand
        {
            get;
            set;
        }

        public DelegateCommand<Window> QueryBindInfoCommand
        {
            get;
            set;
        }

        #region IDataErrorInfo Members
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// WPF asks this per bound property; the compared names must match the property names
        /// exactly, including the capitalisation of PassWord, and a null result means the field is
        /// valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string errorMsg = null;
                if (columnName == "UserName")
                {
                    if (string.IsNullOrEmpty(UserName))
                        errorMsg = "用户名不能为空";
                }
                else if (columnName == "Certificate")
                {
                    // ShowShopName assigns this same string to Certificate at construction, so the
                    // initial value reports as missing until a file is chosen.
                    if (string.IsNullOrEmpty(Certificate) || Certificate.Equals("192.168.0.104:7004"))
                        errorMsg = "证书文件不能为空";
                }
                else if (columnName == "ShopUrl")
                {
                    if (string.IsNullOrEmpty(ShopUrl))
                        errorMsg = "店铺网址不能为空";
                }
                else if (columnName == "PassWord")
                {
                    if (string.IsNullOrEmpty(PassWord))
                        errorMsg = "密码不能为空";
                }

                // Recomputed on every lookup whatever columnName is, and Certificate is not part
                // of it: UserName "a", PassWord "b" and ShopUrl "x.taobao.com" with no file chosen
                // still give true.
                IsValidate = (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(PassWord) || string.IsNullOrEmpty(ShopUrl)) == false;

                return errorMsg;
            }
        }

        #endregion


        public bool IsValidate
        {
            get { return _isValidate; }
            set 
            {
                if (_isValidate != value)
                {
                    _isValidate = value;
                    RaisePropertyChanged("IsValidate");
                }
            }
        }

        public string UserName
        {
            get { return _username; }
            set
            {
                if (_username != value)
                {
                    _username = value;
                    RaisePropertyChanged("UserName");
                }
            }
        }

        public string Certificate
        {
            get 
            {
                return _cretificate;
            }
            set 
            {
                if (_cretificate != value)
                {
                    _cretificate = value;
                    RaisePropertyChanged("Certificate");
                }
            }
        }

        public string ShopUrl
        { 
            get 
            {
                return _shopUrl; 
            }
            set 
            {
                if (_shopUrl != value)
                {
                    _shopUrl = value;
                    RaisePropertyChanged("ShopUrl");
                }
            }
        }

        public string PassWord
        {
            get { return _password; }
            set 
            {
                if (_password != value)
                {
                    _password = value;
                    RaisePropertyChanged("PassWord");
                }
            }
        }

        private void ShowShopName()
        {
            // Format "N" yields 32 hexadecimal digits with no hyphens.
            _guid = Guid.NewGuid().ToString("N");
            Certificate = "192.168.0.104:7004";
            // With no cached node it returns before any call, leaving _sessionkey null so
            // QueryBindInfo shows only its not-bound message.
            if (SyncSession.LoadCachedAccountNode() == null)
            {
                MessageBoxHelper.ShowMessage("请先登录账户");
                return;
            }
            try
            {
                var rsp = ZenmetraApiService.GetNodeStatus(SyncSession.LoadCachedAccountNode());
                if (rsp.result == false)
                {
                    var msg = string.Format("获取节点状态失败{0}:{1}", rsp.code, rsp.msg);
                    MessageBoxHelper.ShowMessage(msg, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    LOG.Error(string.Format("获取节点状态失败:{0}", msg));
                    return;
                }
                if (string.IsNullOrWhiteSpace(rsp.data))
                {
                    MessageBoxHelper.ShowMessage("节点状态数据为空", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // The decoded string becomes _sessionkey; an empty result only warns, and
                // construction goes on.
                _sessionkey = PayloadDecoder.DeserializePayload<string>(rsp.data);
                if (string.IsNullOrEmpty(_sessionkey))
                {
                    MessageBoxHelper.ShowMessage("未获取到绑定信息");
                }
            }
            catch (Exception e)
            {
                // Any exception from the status call or from decoding is reported as a timeout,
                // whatever its cause.
                MessageBoxHelper.ShowMessage("读取店铺超时,请尝试在教学版中打开", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                LOG.ErrorFormat("读取店铺超时：{0}", e);
            }
        }

        private void ShowCertPathBetter()
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Filter = "证书文件(*.cer)|*.cer";
                if (dialog.ShowDialog() == true)
                {
                    // Certificate gets only the file name without its folder and is set before the
                    // read, so if ReadAllText throws, the name still shows while _certpath keeps
                    // its previous value.
                    Certificate = dialog.SafeFileName;
                    _certpath = File.ReadAllText(dialog.FileName);
                }                    
            }
            catch (IOException ioe)
            {
                LOG.ErrorFormat("加载证书文件错误：{0}", ioe);
            }
            catch (Exception e)
            {
                LOG.ErrorFormat("加载证书文件错误：{0}", e);
            }
            
        }

        private void ToUri()
        {
            ShellLauncher.TryStartProcess("http://help.example/omni/instruction");
        }

        // 授权操作
        static ILog LOG = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Steps run in order and each failure returns early: certificate text, shop URL, cloud
        /// token, eid, encrypted request, shop lookup, then the local record. Any exception ends in
        /// the catch block with a generic failure message.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            var ProgressWindow = new ProgressWindow("正在连接到业务平台");
            try
            {
                ProgressWindow.Show();
                // The regex needs a host:port substring inside the file text; a null _certpath
                // makes IsMatch throw ArgumentNullException, which the catch reports as failure.
                bool ret = Regex.IsMatch(_certpath, "192\\.168\\.\\d{1,3}\\.\\d{1,3}:7004");
                if (!ret)
                {
                    ProgressWindow.Close();
                    MessageBoxHelper.ShowMessage("授权失败");
                    return;
                }
                // Full-width colons become ASCII ones before splitting; this return and some later
                // ones leave the progress window open for the finally block to close.
                var ipString = _certpath.Replace("：", ":").Split(new string[] { ":" }, StringSplitOptions.None);
                if (ipString.Length == 1)
                {
                    MessageBoxHelper.ShowMessage("请授权后重试");
                    return;
                }
                // A substring test: any ShopUrl containing the pattern anywhere passes.
                ret = Regex.IsMatch(ShopUrl, "taobao.com");
                if (!ret)
                {
                    ProgressWindow.Close();
                    MessageBoxHelper.ShowMessage("URL格式不正确");
                    return;
                }
                // 拿到token和eid
                var tokenText = AppConfigHelper.ReadConfigValue("OmniToken");
                // An empty setting opens the cloud login dialog; only an explicit false result
                // aborts, so a null result still re-reads the setting.
                if (string.IsNullOrEmpty(tokenText))
                {
                    ProgressWindow.Close();
                    MessageBoxHelper.ShowMessage("请先登录云平台");
                    LoginCloud loginCloud = new LoginCloud();
                    bool? dialogResult = loginCloud.ShowDialog();
                    if (dialogResult == false)
                    {
                        return;
                    }
                    tokenText = AppConfigHelper.ReadConfigValue("OmniToken");
                }
                // The stored setting is compressed text that is unzipped, then parsed as OmniToken
                // JSON; a null data member makes the eid check throw and end in the catch block.
                var tokenObject = JsonConvert.DeserializeObject<OmniToken>(UtilHelper.StringUnZip(tokenText));
                if (tokenObject == null || string.IsNullOrEmpty(tokenObject.access_token) || string.IsNullOrEmpty(tokenObject.data.eid))
                {
                    ProgressWindow.Close();
                    MessageBoxHelper.ShowMessage("授权信息无效，请重新登录云平台");
                    return;
                }
                // An eid shorter than 10 characters, such as "12345", is rejected; a longer
                // non-numeric eid passes here but makes long.Parse throw below.
                if (tokenObject.data.eid.Length < 10)
                {
                    ProgressWindow.Close();
                    MessageBoxHelper.ShowMessage("当前店铺未经授权");
                    return;
                }
                string url;
                if (ShopUrl.Trim().IndexOf("http") < 0)
                    url = "http://" + ShopUrl.TrimEnd('/');
                else
                    url = ShopUrl.Trim().TrimEnd('/');
                var shopType = "Matrix485";
                // The node is read from the cache again here, and _guid links this request to the
                // GetShopByCode lookup that follows.
                var sessionResult = ZenmetraApiService.SendEncryptedRequest(SyncSession.LoadCachedAccountNode(), long.Parse(tokenObject.data.eid), shopType, _guid, url, _certpath, UserName, PassWord, tokenObject.data.passport_uid);
                if (sessionResult.result == false)
                {
                    ProgressWindow.Close();
                    MessageBoxHelper.ShowMessage(string.Format("第1次调用{0}:{1}", sessionResult.code, sessionResult.msg));
                    LOG.Error(string.Format("第1次调用{0}:{1}", sessionResult.code, sessionResult.msg));
                    return;
                }
                var result = ZenmetraApiService.GetShopByCode(_guid);
                if (result.result == false)
                {
                    ProgressWindow.Close();
                    MessageBoxHelper.ShowMessage(string.Format("第2次调用{0}:{1}", result.code, result.msg));
                    LOG.Error(string.Format("第2次调用{0}:{1}", result.code, result.msg));
                    return;
                }
                if (string.IsNullOrWhiteSpace(result.data))
                {
                    MessageBoxHelper.ShowMessage("平台无响应");
                    return;
                }
                SellerSession session = PayloadDecoder.DeserializePayload<SellerSession>(result.data);
                if (session == null)
                {
                    ProgressWindow.Close();
                    MessageBoxHelper.ShowMessage("平台响应数据格式不正确！");
                    LOG.Error("平台响应数据格式不正确！");
                    return;
                }

                // 入库
                ShopLoader.ResolveShopDirectory(shopType, session.SellerNick);
                // The progress window is closed before the ShopEdit dialog can open;
                // ResolveShopDirectory has already run for this type and seller nick.
                ProgressWindow.Close();
                Shop shop = new Shop();
                ShopInfo shopInfo = shop.GetBy(shopType, session.SellerNick);
                // A missing or deleted record is added as a new row: a deleted one carries its old
                // details through LoginInfo(shopInfo), and a missing one starts with only the type
                // and seller nick.
                if (shopInfo == null || shopInfo.IsDeleted)
                {
                    LoginInfo loginInfo;
                    if (shopInfo == null)
                    {
                        LoginInfo temp = new LoginInfo();
                        temp.ShopType = shopType;
                        temp.ShopIdent = session.SellerNick;
                        loginInfo = temp;
                    }
                    else
                    {
                        loginInfo = new LoginInfo(shopInfo);
                    }
                    // SetCurrentLogin receives the object before the session fields are filled,
                    // and those later assignments go onto the same instance.
                    ShopLoader.SetCurrentLogin(loginInfo);
                    // New records take SessionKey and the encrypted licence from session.Guid,
                    // while the existing-record branch below uses session.AccessToken.
                    loginInfo.SessionKey = session.Guid;
                    loginInfo.SellerId = session.UserId;
                    loginInfo.RefreshTime = DateTime.Now;
                    loginInfo.ApiLicence = Security.EncryptDES(session.Guid);
                    loginInfo.SessionId = session.SessionId;
                    var id = shop.Add(loginInfo);
                    // Add returns the new row's id, which is copied back before the edit dialog
                    // receives the object.
                    loginInfo.ShopId = id;
                    #region 直接打开修改窗体，并修改主窗体信息
                    this.LoginInfo = loginInfo;
                    ShopEdit win1 = new ShopEdit(ActionType.Initialize, loginInfo);
                    win1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    var resW1 = win1.ShowDialog();
                    // After an accepted edit the record is read again, and the SessionKey from
                    // before the dialog is copied onto the rebuilt LoginInfo; a cancelled edit
                    // keeps the earlier object.
                    if (resW1 == true)
                    {
                        //修改登录需要的数据内容
                        var shopTst = shop.GetBy(loginInfo.ShopType, loginInfo.ShopIdent);
                        this.LoginInfo = new LoginInfo(shopTst);
                        this.LoginInfo.SessionKey = loginInfo.SessionKey;
                    }
                    #endregion
                }
                else
                {
                    // An existing live record is updated in place; LoginInfo is created from it if
                    // absent, otherwise only the four fields below are overwritten.
                    shopInfo.SellerId = session.UserId;
                    shopInfo.SessionId = session.SessionId;
                    shopInfo.RefreshTime = DateTime.Now;
                    shopInfo.ApiLicence = Security.EncryptDES(session.AccessToken);
                    shop.Update(shopInfo);
                    if (this.LoginInfo == null)
                    {
                        this.LoginInfo = new LoginInfo(shopInfo);
                    }
                    this.LoginInfo.ApiLicence = shopInfo.ApiLicence;
                    this.LoginInfo.RefreshTime = shopInfo.RefreshTime;
                    this.LoginInfo.SessionKey = session.AccessToken;
                    this.LoginInfo.SessionId = session.SessionId;
                }
                // Setting DialogResult works only when win was opened with ShowDialog; otherwise
                // WPF throws and the catch reports failure.
                win.DialogResult = true;
                win.Close();
            }
            catch (Exception e)
            {
                ProgressWindow.Close();
                MessageBoxHelper.ShowMessage("授权失败");
                LOG.Error("授权失败，e", e);
            }
            finally
            {
                // Closes the progress window on every path, including early returns that skip
                // their own Close call.
                ProgressWindow.Close();
            }
        }

        protected override void CloseCommandExecute(Window win)
        {
            // Closes without setting DialogResult, unlike a successful save.
            win.Close();
        }


        private void QueryBindInfo(Window win)
        {
            Uri bindUri;
            // Only a non-blank absolute http or https URI is launched; anything else, including a
            // null key after a failed status check, gets the not-bound message.
            if (string.IsNullOrWhiteSpace(_sessionkey) == false
                && Uri.TryCreate(_sessionkey.Trim(), UriKind.Absolute, out bindUri)
                && (bindUri.Scheme == Uri.UriSchemeHttp || bindUri.Scheme == Uri.UriSchemeHttps))
            {
                ShellLauncher.TryStartProcess(bindUri.AbsoluteUri);
            }
            else
            {
                MessageBoxHelper.ShowMessage("设备未成功绑定或已关闭");
            }
        }
    }
}
