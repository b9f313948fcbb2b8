/*
 * Runs the shop-binding authorization window, in order: request a link, authorize, then log in.
 * RequestAuthCode makes a one-time session key, stores it in SyncSession, builds the authorization
 * URL into _url and opens it through GetAuthCodeCommand. CopyAuthCodeCommand can put the same URL
 * on the clipboard instead. Either success switches the view from the unbound to the bound state,
 * and BackAuthCodeCommand switches it back. Login then sends the stored session key, decodes the
 * returned seller session and checks it against the expected shop. SaveShop refreshes or creates
 * the shop record, updates _loginInfo and closes the window with a true dialog result.
 */
using DevExpress.Mvvm;
using System;
using System.Text;
using System.Windows;
using Models = Zenmetra.Models;
using System.Web;
using Zenmetra.Utility;
using Zenmetra.Models;
using Zenmetra.Views;
using Zenmetra.BLL;
using System.Reflection;
using log4net;
using System.Threading;
using Newtonsoft.Json;
using Zenmetra.Common.Models;
using Clock;
using Dialogs;
using RemoteApi.AuthorizationCalls;
using Serialization;
using LoginSupport;
using App.ProcessLauncher;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 蘑菇街平台登录授权视图模型
    /// </summary>
    class AuthCodeLoginViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 日志记录器
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// URL
        /// </summary>
        private string _url;

        /// <summary>
        /// Bound text that Login clears to an empty string after each failed or mismatched login.
        /// </summary>
        private string _openContent;
        /// <summary>
        /// These two visibilities are always set as an opposite pair: InitAuthCodeContent shows the
        /// unbound elements, and OpenAuthUrl or CopyAuthUrl show the bound ones.
        /// </summary>
        private Visibility _bindingVisibility;
        private Visibility _unBindingVisibility;
        /// <summary>
        /// Set to true in the constructor and again after each failed or mismatched login; this
        /// class never sets it to false.
        /// </summary>
        private bool _isEnabledOpen;
        /// <summary>
        /// Only stored and returned through the accessor pair below; no method in this class
        /// executes it.
        /// </summary>
        private DelegateCommand<Window> _closeWindowCommand;

        public AuthCodeLoginViewModel(LoginInfo loginInfo)
        {
            // A null login info means no shop is expected yet: Login then accepts any seller, and
            // SaveShop takes the shop type from the ShopType property.
            SetLoginInfo(loginInfo);
            GetAuthCodeCommand = new DelegateCommand(OpenAuthUrl);
            CopyAuthCodeCommand = new DelegateCommand(CopyAuthUrl);
            BackAuthCodeCommand = new DelegateCommand(InitAuthCodeContent);
            LoginCommand = new DelegateCommand<Window>(Login);
            IsEnabledOpen = true;
            // Starts in the unbound state so that a link must be requested before the bound
            // elements appear.
            InitAuthCodeContent();
        }

        /// <summary>
        /// 开始授权命令
        /// </summary>
        public DelegateCommand GetAuthCodeCommand { get; set; }

        /// <summary>
        /// 复制授权码命令
        /// </summary>
        public DelegateCommand CopyAuthCodeCommand { get; set; }

        /// <summary>
        /// 重新开始授权命令
        /// </summary>
        public DelegateCommand BackAuthCodeCommand { get; set; }

        /// <summary>
        /// 授权码登录命令
        /// </summary>
        public DelegateCommand<Window> LoginCommand { get; set; }

        public DelegateCommand<Window> GetCloseWindowCommand()
        {
            return _closeWindowCommand;
        }

        public void SetCloseWindowCommand(DelegateCommand<Window> command)
        {
            _closeWindowCommand = command;
        }

        /// <summary>
        /// _shopIdent is filled from the decoded seller nick in Login and then read by SaveShop, so
        /// SaveShop depends on Login having run first.
        /// </summary>
        private LoginInfo _loginInfo;
        private string _shopType;
        private string _shopIdent;

        /// <summary>
        /// 授权登录信息
        /// </summary>
        public LoginInfo GetLoginInfo()
        {
            return _loginInfo;
        }

        public void SetLoginInfo(LoginInfo value)
        {
            _loginInfo = value;
        }

        /// <summary>
        /// 店铺类型
        /// </summary>
        public string ShopType
        {
            get { return _shopType; }
            // Read only by SaveShop, and only when no login info was supplied.
            set { _shopType = value; }
        }

        /// <summary>
        /// 店铺标识
        /// </summary>
        public string GetShopIdent()
        {
            return _shopIdent;
        }

        public void SetShopIdent(string value)
        {
            _shopIdent = value;
        }

        /// <summary>
        /// URL
        /// </summary>
        public string OpenContent
        {
            get
            {
                return _openContent;
            }
            set
            {
                // Notifies only on a real change, so assigning the same value again does not
                // refresh bindings.
                if(_openContent!= value)
                {
                    _openContent = value;
                    RaisePropertyChanged("OpenContent");
                }
            }
        }

        /// <summary>
        /// 与授权码登录绑定的几个UI元素的呈现状态（这些UI元素包括：登录按钮(操作员授权窗口)、登录退出按钮（主窗口登录区）、主窗口市场列表）
        /// </summary>
        public Visibility BindingVisibility
        {
            get { return _bindingVisibility; }
            set
            {
                if (_bindingVisibility != value)
                {
                    _bindingVisibility = value;
                    RaisePropertyChanged("BindingVisibility");
                }
            }
        }

        /// <summary>
        /// 与退出授权码登录绑定的几个UI元素的呈现状态（这些UI元素包括：退出按钮(操作员授权窗口)、登录退出按钮（主窗口登录区）、主窗口市场列表）
        /// </summary>
        public Visibility UnBindingVisibility
        {
            get { return _unBindingVisibility; }
            set
            {
                if (_unBindingVisibility != value)
                {
                    _unBindingVisibility = value;
                    RaisePropertyChanged("UnBindingVisibility");
                }
            }
        }

        /// <summary>
        /// 正式登录按钮是否可用
        /// </summary>
        public bool IsEnabledOpen
        {
            get { return _isEnabledOpen; }
            set
            {
                if(_isEnabledOpen != value)
                {
                    _isEnabledOpen = value;
                    RaisePropertyChanged("IsEnabledOpen");
                }
            }
        }

        /// <summary>
        /// 授权码界面初始化
        /// </summary>
        private void InitAuthCodeContent()
        {
            BindingVisibility = Visibility.Collapsed;
            UnBindingVisibility = Visibility.Visible;
            // UnBindingVisibility was set to Visible on the line above, so the first title is the
            // one applied here.
            if(UnBindingVisibility==Visibility.Visible)
            {
                Title = "2.经营者请点击绑定商户";
            }
            else
            {
                Title = "2.绑定商户";
            }
        }

        /// <summary>
        /// 获取授权码
        /// </summary>
        public void RequestAuthCode()
        {
            // Without the login configuration there is no base URL, so the user is asked to retry
            // later and no session key is created.
            if (SyncSession.GetMogujieLogin() == null)
            {
                MessageBoxHelper.ShowMessage("请稍候再试！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // The "d" format gives a hyphenated 36-character GUID. It is stored as the session key
            // so that Login can later send the same key back.
            string ent = Guid.NewGuid().ToString("d");
            SyncSession.SetSessionKey(ent);
            // The key and the active account id are serialized to JSON and encoded as UTF-8
            // Base64. The result is then URL-encoded, because Base64 may contain '+', '/' and '=';
            // for example "ab+c/=" becomes "ab%2bc%2f%3d".
            var pair = new CodeAccountPair<string, long>(ent, SyncSession.GetActiveAccount().AccountId);
            string param1 = JsonConvert.SerializeObject(pair);
            string param2 = Convert.ToBase64String(Encoding.UTF8.GetBytes(param1));
            string param = HttpUtility.UrlEncode(param2, Encoding.UTF8);

            _url = string.Format("", SyncSession.GetMogujieLogin().LoginUrl, param);
            // Opening runs right away, so the browser starts without a second click.
            GetAuthCodeCommand.Execute(null);
        }

        /// <summary>
        /// 在浏览器中打开授权地址
        /// </summary>
        private void OpenAuthUrl()
        {
            // _url stays null until RequestAuthCode sets it, so opening before a request is
            // refused with a message.
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("登录授权地址配置无效！", "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            MessageBoxHelper.ShowCaptionMessage("", "");
            // If the process cannot start, the view stays unbound, which leaves the copy command
            // as the way forward.
            if (!ShellLauncher.TryStartProcess(_url))
            {
                return;
            }

            // The view switches to the bound state, where the login button is shown for the user
            // to press after authorizing in the browser.
            BindingVisibility = Visibility.Visible;
            UnBindingVisibility = Visibility.Collapsed;
            if (BindingVisibility == Visibility.Visible)
            {
                Title = "2.绑定商户";
            }
            else
            {
                Title = "2.经营者请点击绑定商户";
            }
        }

        /// <summary>
        /// 复制授权地址
        /// </summary>
        private void CopyAuthUrl()
        {
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("登录授权地址配置无效！", "提示", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Clipboard.SetText throws when another process holds the clipboard, so it is retried
            // up to 10 times, 100 ms apart. That blocks the UI thread for about one second at
            // most, and after the tenth failure the method returns silently with the view
            // unchanged.
            int retryCount = 0;
            while (retryCount < 10)
            {
                try
                {
                    System.Windows.Clipboard.SetText(_url);
                    MessageBoxHelper.ShowCaptionMessage("", "");

                    BindingVisibility = Visibility.Visible;
                    UnBindingVisibility = Visibility.Collapsed;
                    if (BindingVisibility == Visibility.Visible)
                    {
                        Title = "2.绑定商户";
                    }
                    else
                    {
                        Title = "2.经营者请点击绑定商户";
                    }
                    return;
                }
                catch
                {
                    Thread.Sleep(100);
                    retryCount++;
                }
            }
        }

        /// <summary>
        /// 登录授权按钮命令操作
        /// </summary>
        /// <param name="obj">当前的窗口</param>
        private void Login(Window obj)
        {
            // This uses the same guard as RequestAuthCode, because the session key exchange needs
            // the login configuration.
            if (SyncSession.GetMogujieLogin() == null)
            {
                MessageBoxHelper.ShowMessage("请稍候再试！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Sends the key that RequestAuthCode stored; if RequestAuthCode never ran, the key in
            // SyncSession is whatever it held before.
            ApiResult<string> result = ApiCallService.SendTextRequest(SyncSession.GetSessionKey());
            if (!result.result)
            {
                // On failure the open button is re-enabled and the content cleared; the code and
                // message are logged and shown, and the window stays open.
                IsEnabledOpen = true;
                OpenContent = "";
                _log.ErrorFormat("", result.code, result.msg);
                MessageBoxHelper.ShowCaptionMessage(string.Concat(result.code, "", result.msg), "");
                return;
            }
            // A blank payload stops here before decoding, so nothing changes and the user can
            // press login again.
            if (string.IsNullOrWhiteSpace(result.data))
            {
                MessageBoxHelper.ShowMessage("", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The payload is decoded into a seller session, whose SellerNick becomes the shop
            // identifier used for matching and saving.
            var session = PayloadDecoder.DeserializePayload<SellerSession>(result.data);
            long userId = session.UserId;
            SetShopIdent(session.SellerNick);

            // The comparison is ordinal and case-sensitive. A different shop is rejected without
            // saving, so one login info cannot be rebound to another seller.
            if (GetLoginInfo() == null || GetShopIdent() == GetLoginInfo().ShopIdent)
            {
                SaveShop(obj, session.AccessToken, session.SessionId, userId);
            }
            else
            {
                MessageBoxHelper.ShowMessage("", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                IsEnabledOpen = true;
                OpenContent = "";
            }
        }

        /// <summary>
        /// 保存授权后的店铺信息
        /// </summary>
        /// <param name="obj">当前的窗口</param>
        /// <param name="accessToken">授权令牌</param>
        /// <param name="sessionId">会话编号</param>
        /// <param name="userId">卖家编号</param>
        private void SaveShop(Window obj, string accessToken, long sessionId, long userId)
        {
            // Returns without closing the window when the decoded nick is empty.
            if (GetShopIdent().Length <= 0)
            {
                return;
            }

            // An expected shop keeps its own type; otherwise the type set on this view model is
            // used.
            string shopType = GetLoginInfo() == null ? ShopType : GetLoginInfo().ShopType;
            ShopLoader.ResolveShopDirectory(shopType, GetShopIdent());

            var shop = new Shop();
            Zenmetra.Models.ShopInfo shopInfo = shop.GetBy(shopType, GetShopIdent());

            // An existing, non-deleted record is refreshed in place. The token is stored
            // DES-encrypted in ApiLicence, while the plain token goes into SessionKey on the login
            // info.
            if (shopInfo != null && !shopInfo.IsDeleted)
            {
                //授权刷新
                shopInfo.SellerId = userId;
                shopInfo.SessionId = sessionId;
                shopInfo.RefreshTime = DateTime.Now;
                shopInfo.ApiLicence = Zenmetra.Utility.Security.EncryptDES(accessToken);
                shop.Update(shopInfo);

                if (GetLoginInfo() == null)
                {
                    // With no login info supplied, the matching entry from the loaded shop
                    // collection is reused, or a new one is built from the record.
                    SetLoginInfo(ShopLoader.LoadShopCollection()[shopInfo.ShopType, shopInfo.ShopIdent] ?? new LoginInfo(shopInfo));
                }
                GetLoginInfo().SellerId = userId;
                GetLoginInfo().ApiLicence = shopInfo.ApiLicence;
                GetLoginInfo().RefreshTime = shopInfo.RefreshTime;
                GetLoginInfo().IsOnline = true;
                GetLoginInfo().SessionKey = accessToken;
                GetLoginInfo().SessionId = sessionId;
            }
            else
            {
                //第一次授权
                LoginInfo loginInfo;
                // This branch covers both a missing record and a deleted one; a deleted record is
                // copied into a new LoginInfo and added again through shop.Add.
                if (shopInfo != null)
                {
                    loginInfo = new LoginInfo(shopInfo);
                }
                else
                {
                    var newLoginInfo = new LoginInfo();
                    newLoginInfo.ShopType = shopType;
                    newLoginInfo.ShopIdent = GetShopIdent();
                    loginInfo = newLoginInfo;
                }

                ShopLoader.SetCurrentLogin(loginInfo);
                loginInfo.SessionKey = accessToken;
                loginInfo.SellerId = userId;
                loginInfo.RefreshTime = DateTime.Now;
                loginInfo.ApiLicence = Zenmetra.Utility.Security.EncryptDES(accessToken);
                loginInfo.SessionId = sessionId;
                // The id returned by shop.Add becomes ShopId, so the edit dialog below receives a
                // login info tied to the stored record.
                loginInfo.ShopId = shop.Add(loginInfo);
                SetLoginInfo(loginInfo);

                var Win = new Views.ShopEdit(ActionType.Initialize, loginInfo);
                Win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // On confirmation the record is read back, possibly as edited, and replaces the
                // login info; the plain token is then copied onto it from the pre-dialog object.
                // On cancel the added record and the earlier login info remain.
                if (Win.ShowDialog() == true)
                {
                    var savedShop = shop.GetBy(loginInfo.ShopType, loginInfo.ShopIdent);
                    SetLoginInfo(new LoginInfo(savedShop));
                    GetLoginInfo().SessionKey = loginInfo.SessionKey;
                }
            }

            // Both branches end here. WPF only allows setting DialogResult on a window shown with
            // ShowDialog, so obj must have been opened that way.
            obj.DialogResult = true;
            obj.Close();
        }
    }
}
