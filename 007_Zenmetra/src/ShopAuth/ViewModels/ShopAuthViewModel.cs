/*
 * Drives the shop-binding authorization dialog: it builds an authorization link, lets the user
 * open or copy it, and then binds the authorized seller to a shop record. RequestAuthCode creates
 * a session key and stores it in SyncSession. It encodes that key, with the active account id,
 * into the link in _url, then runs GetAuthCodeCommand, which opens the link. Login later sends the
 * same session key to ApiRequestService and decodes the returned seller session. SaveShop then
 * updates or adds the shop and closes the dialog. Open and copy warn while _url is empty, and
 * Login stops while no session key is set.
 */
using App.ProcessLauncher;
using Clock;
using DevExpress.Mvvm;
using Dialogs;
using log4net;
using LoginSupport;
using Newtonsoft.Json;
using Resources2;
using Serialization;
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using UserHelpers;
using Zhe800Shops;

namespace ShopAuth.ViewModels
{
    /// <summary>
    /// 绑定店铺 授权
    /// </summary>
    internal class ShopAuthViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 授权URL
        /// </summary>
        private string _url;

        /// <summary>
        /// Static, so one gateway URL is shared by every instance; RequestAuthCode overwrites it on
        /// each call.
        /// </summary>
        private static object _requestUrl;

        /// <summary>
        /// Stores the given login, which is null when a new shop is being bound. Then wires the
        /// commands and starts in the unbound state with opening enabled.
        /// </summary>
        public ShopAuthViewModel(LoginInfo loginInfo)
        {
            SetLoginInfo(loginInfo);
            GetAuthCodeCommand = new DelegateCommand(OpenBrowser);
            CopyAuthCodeCommand = new DelegateCommand(CopyCode);
            BackAuthCodeCommand = new DelegateCommand(InitBindingShop);
            LoginCommand = new DelegateCommand<Window>(Login);
            IsEnabledOpen = true;
            InitBindingShop();
        }

        #region 属性

        /// <summary>
        /// 获取授权码
        /// </summary>
        public DelegateCommand GetAuthCodeCommand { get; set; }

        /// <summary>
        /// 复制授权码
        /// </summary>
        public DelegateCommand CopyAuthCodeCommand { get; set; }

        /// <summary>
        /// 返回授权码
        /// </summary>
        public DelegateCommand BackAuthCodeCommand { get; set; }

        /// <summary>
        /// 授权
        /// </summary>
        public DelegateCommand<Window> LoginCommand { get; set; }

        private DelegateCommand<Window> _closeCommand;

        public DelegateCommand<Window> GetCloseCommand()
        {
            return _closeCommand;
        }

        public void SetCloseCommand(DelegateCommand<Window> command)
        {
            _closeCommand = command;
        }

        private LoginInfo _loginInfo;

        /// <summary>
        /// 登录信息
        /// </summary>
        public LoginInfo GetLoginInfo()
        {
            return _loginInfo;
        }

        public void SetLoginInfo(LoginInfo value)
        {
            _loginInfo = value;
        }

        private string _shopType;

        /// <summary>
        /// 店铺类型
        /// </summary>
        public string ShopType
        {
            get { return _shopType; }
            set { _shopType = value; }
        }

        private string _shopIdent;

        public string GetShopIdent()
        {
            return _shopIdent;
        }

        public void SetShopIdent(string value)
        {
            _shopIdent = value;
        }

        private string _openContent;

        /// <summary>
        /// Raises change notification only when the value actually changes; the failure paths in
        /// Login reset it to a localized text.
        /// </summary>
        public string OpenContent
        {
            get { return _openContent; }
            set
            {
                if (!Equals(_openContent, value))
                {
                    _openContent = value;
                    this.RaisePropertyChanged("OpenContent");
                }
            }
        }

        private Visibility _bindingVisibility;

        /// <summary>
        /// 绑定的显示状态
        /// </summary>
        public Visibility BindingVisibility
        {
            get { return _bindingVisibility; }
            set
            {
                if (_bindingVisibility != value)
                {
                    _bindingVisibility = value;
                    this.RaisePropertyChanged("BindingVisibility");
                }
            }
        }

        private Visibility _unBindingVisibility;

        public Visibility UnBindingVisibility
        {
            get { return _unBindingVisibility; }
            set
            {
                if (_unBindingVisibility != value)
                {
                    _unBindingVisibility = value;
                    this.RaisePropertyChanged("UnBindingVisibility");
                }
            }
        }

        private bool _isEnabledOpen;

        public bool IsEnabledOpen
        {
            get { return _isEnabledOpen; }
            set
            {
                if (_isEnabledOpen != value)
                {
                    _isEnabledOpen = value;
                    this.RaisePropertyChanged("IsEnabledOpen");
                }
            }
        }

        #endregion

        /// <summary>
        /// 店铺绑定的初始化
        /// </summary>
        private void InitBindingShop()
        {
            this.BindingVisibility = Visibility.Collapsed;
            this.UnBindingVisibility = Visibility.Visible;
            if (UnBindingVisibility == Visibility.Visible)
            {
                this.Title = "重新授权";
            }
            else
            {
                this.Title = "新建店铺授权";
            }
        }

        #region 获取授权码事件

        public void RequestAuthCode()
        {
            _requestUrl = Zhe800Gateway.BuildRequestUrl();
            // A fresh GUID, formatted with a format string taken from the resources, becomes the
            // session key that Login later sends back to the service.
            string sessionKey = Guid.NewGuid().ToString(GetLocalizedText(20746));
            SyncSession.SetSessionKey(sessionKey);
            // Pairs the session key with the id of the active account, which is cast to Account.
            CodeAccountPair<string, long> pair = new CodeAccountPair<string, long>(sessionKey, ((Account)SyncSession.GetActiveAccount()).AccountId);
            string json = JsonConvert.SerializeObject(pair);
            // The pair goes to JSON, then to UTF-8 bytes, then to Base64, so it travels as one
            // text token in the link.
            string code = Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
            this._url = string.Format(GetLocalizedText(148464), _requestUrl, code);
            // Executing the command runs OpenBrowser at once, so the link opens as soon as it is
            // built.
            GetAuthCodeCommand.Execute(null);
        }

        private void OpenBrowser()
        {
            if (!string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowCaptionMessage(GetLocalizedText(146258), GetLocalizedText(146364));
                // The panels switch only if the process started. Because BindingVisibility has
                // just become Visible, the title resolves to "新建店铺授权".
                if (ShellLauncher.TryStartProcess(_url))
                {
                    BindingVisibility = Visibility.Visible;
                    UnBindingVisibility = Visibility.Collapsed;
                    Title = BindingVisibility == Visibility.Visible ? "新建店铺授权" : "重新授权";
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请获取授权码！", "提醒", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion

        #region 复制授权码事件

        private void CopyCode()
        {
            if (!string.IsNullOrEmpty(_url))
            {
                // Any exception inside the try, including one from the message box or the property
                // updates, leads to a 100 ms pause and another try. After 10 failed attempts
                // nothing is shown and the panels stay as they were.
                for (int attempt = 0; attempt < 10; attempt++)
                {
                    try
                    {
                        Clipboard.SetText(_url);
                        MessageBoxHelper.ShowCaptionMessage(GetLocalizedText(146376), GetLocalizedText(732));
                        BindingVisibility = Visibility.Visible;
                        UnBindingVisibility = Visibility.Collapsed;
                        Title = BindingVisibility == Visibility.Visible ? "新建店铺授权" : "重新授权";
                        break;
                    }
                    catch
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请获取授权码！", "提醒", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion

        private void Login(Window window)
        {
            // Without a session key from RequestAuthCode there is nothing to redeem, so only a
            // message is shown.
            if (SyncSession.GetSessionKey() == null)
            {
                MessageBoxHelper.ShowCaptionMessage(GetLocalizedText(146398), GetLocalizedText(732));
                return;
            }
            ApiResult<string> result = ApiRequestService.SendTextRequest(SyncSession.GetSessionKey());
            // On a service failure, opening is re-enabled and OpenContent is reset. The service
            // code and message are logged and shown to the user.
            if (!result.result)
            {
                IsEnabledOpen = true;
                OpenContent = GetLocalizedText(133280);
                log.Error(string.Format(GetLocalizedText(150746), result.code, result.msg));
                MessageBoxHelper.ShowCaptionMessage(result.code + GetLocalizedText(20680) + result.msg, GetLocalizedText(146792));
                return;
            }
            if (!string.IsNullOrWhiteSpace(result.data))
            {
                SellerSession session = PayloadDecoder.DeserializePayload<SellerSession>(result.data);
                SetShopIdent(session.SellerNick);
                // A new binding has no login and accepts any seller. A re-authorization is saved
                // only when the returned seller nick equals the existing ShopIdent: if the login
                // holds "a" and the service returns "b", a warning is shown and nothing is saved.
                if (GetLoginInfo() == null || GetShopIdent() == GetLoginInfo().ShopIdent)
                {
                    // The seller session's access token is passed as the session key and its
                    // session id as the session id.
                    SaveShop(window, session.AccessToken, session.SessionId);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(GetLocalizedText(146452), GetLocalizedText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    IsEnabledOpen = true;
                    OpenContent = GetLocalizedText(133280);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(GetLocalizedText(150718), GetLocalizedText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                IsEnabledOpen = true;
                OpenContent = GetLocalizedText(133280);
            }
        }

        private void SaveShop(Window window, string sessionKey, long sessionId)
        {
            // With an empty seller nick nothing is saved and the window stays open.
            if (GetShopIdent().Length <= 0)
            {
                return;
            }
            // An existing login decides the shop type; for a new binding the ShopType property is
            // used.
            string shopType = GetLoginInfo() == null ? ShopType : GetLoginInfo().ShopType;
            ShopLoader.ResolveShopDirectory(shopType, GetShopIdent());
            Shop shopService = new Shop();
            ShopInfo shop = shopService.GetBy(shopType, GetShopIdent());
            // A live record is refreshed in place. A missing or soft-deleted record goes through
            // the add path below.
            if (shop != null && !shop.IsDeleted)
            {
                if (GetLoginInfo() == null)
                {
                    // For a new binding, the login is looked up in the loaded shop collection by
                    // type and ident.
                    SetLoginInfo(((LoginInfoCollection)ShopLoader.LoadShopCollection())[shop.ShopType, shop.ShopIdent]);
                }
                if (GetLoginInfo() != null)
                {
                    GetLoginInfo().SessionKey = sessionKey;
                }
                shop.SessionId = sessionId;
                shop.RefreshTime = DateTime.Now;
                shopService.Update(shop);
                if (GetLoginInfo() != null)
                {
                    GetLoginInfo().ApiLicence = shop.ApiLicence;
                    GetLoginInfo().RefreshTime = shop.RefreshTime;
                }
                else
                {
                    // If no login was found, one is built from the stored record. In both cases
                    // the new session values and the online flag are set after this.
                    SetLoginInfo(new LoginInfo(shop));
                }
                GetLoginInfo().SessionKey = sessionKey;
                GetLoginInfo().SessionId = sessionId;
                GetLoginInfo().IsOnline = true;
            }
            else
            {
                LoginInfo login;
                // A soft-deleted record is revived from its stored fields. Otherwise a minimal
                // login is built from the resolved shop type and the seller nick.
                if (shop != null)
                {
                    login = new LoginInfo(shop);
                }
                else
                {
                    login = new LoginInfo();
                    login.ShopType = shopType;
                    login.ShopIdent = GetShopIdent();
                }
                // The new login becomes the current one before it is persisted. Add returns the
                // new shop id, which is stored on the login.
                ShopLoader.SetCurrentLogin(login);
                login.SessionKey = sessionKey;
                login.SessionId = sessionId;
                login.ShopId = shopService.Add(login);
                SetLoginInfo(login);

                // The shop editor opens modally in Initialize mode for the newly added shop.
                ShopEdit edit = new ShopEdit(ActionType.Initialize, login);
                edit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                bool? flag = edit.ShowDialog();
                // Only a confirmed edit reloads the record. The rebuilt login gets the session key
                // copied over from the login that was added.
                if (flag == true)
                {
                    ShopInfo saved = shopService.GetBy(login.ShopType, login.ShopIdent);
                    LoginInfo refreshed = new LoginInfo(saved);
                    refreshed.SessionKey = login.SessionKey;
                    SetLoginInfo(refreshed);
                }
            }
            // Both branches end here, so the dialog reports true even when the shop editor was
            // cancelled.
            window.DialogResult = true;
            window.Close();
        }

        /// <summary>
        /// Resolves a numeric resource id to its display text.
        /// </summary>
        private static string GetLocalizedText(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
