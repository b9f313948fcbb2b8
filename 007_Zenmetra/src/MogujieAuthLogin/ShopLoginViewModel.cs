/*
 * Drives a shop authorization flow behind a login window. GetAuthCode builds an authorization URL
 * that carries an encoded state. OpenAuthUrl opens that URL, or CopyAuthUrl puts it on the
 * clipboard. CheckResult later asks the remote service for the outcome under the same session key.
 * Because the session key stored in SyncSession and the _url field carry state between these
 * steps, GetAuthCode has to run first. A valid result goes to AddShop, which updates or creates
 * the shop record, keeps LoginInfo in step with it and closes the window.
 */
using System;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows;
using ApiServices;
using App.ProcessLauncher;
using Clock;
using DevExpress.Mvvm;
using Dialogs;
using log4net;
using LoginSupport;
using Newtonsoft.Json;
using Serialization;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Properties;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace MogujieAuthLogin
{
    class ShopLoginViewModel : ZenmetraViewModel
    {
        static readonly ILog Logger;

        static ShopLoginViewModel()
        {
            // The logger is named after the declaring type, found by reflection, so its output is
            // grouped under this class.
            Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// Holds the built authorization URL as an object and is cast to string when read; until
        /// GetAuthCode runs it is null, which OpenAuthUrl and CopyAuthUrl report as a timeout.
        /// </summary>
        object _url;

        string _openContent;

        Visibility _bindingVisibility;

        Visibility _unbindingVisibility;

        bool _isEnabledOpen;

        /// <summary>
        /// 店铺授权命令
        /// </summary>
        public DelegateCommand GetAuthCodeCommand { get; set; }

        /// <summary>
        /// 复制授权链接命令
        /// </summary>
        public DelegateCommand CopyAuthCodeCommand { get; set; }

        /// <summary>
        /// 返回前一层
        /// </summary>
        public DelegateCommand BackAuthCodeCommand { get; set; }

        public DelegateCommand<Window> LoginCommand { get; set; }

        public DelegateCommand<Window> CloseCommand { get; set; }

        public LoginInfo LoginInfo { get; set; }

        public string ShopType { get; set; }

        public string SelectedShopType { get; set; }

        /// <summary>
        /// 显示的virl
        /// </summary>
        public string OpenContent
        {
            get { return _openContent; }
            set
            {
                // Each setter raises PropertyChanged only when the value really changes, so
                // assigning the same value again does not refresh the view.
                if (_openContent != value)
                {
                    _openContent = value;
                    RaisePropertyChanged("OpenContent");
                }
            }
        }

        /// <summary>
        /// 显示按钮组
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
        /// 显示按钮组
        /// </summary>
        public Visibility UnBindingVisibility
        {
            get { return _unbindingVisibility; }
            set
            {
                if (_unbindingVisibility != value)
                {
                    _unbindingVisibility = value;
                    RaisePropertyChanged("UnBindingVisibility");
                }
            }
        }

        /// <summary>
        /// 是否可以绑定
        /// </summary>
        public bool IsEnabledOpen
        {
            get { return _isEnabledOpen; }
            set
            {
                if (_isEnabledOpen != value)
                {
                    _isEnabledOpen = value;
                    RaisePropertyChanged("IsEnabledOpen");
                }
            }
        }

        /// <summary>
        /// 重置展示区
        /// </summary>
        void ResetShow()
        {
            // Returns the view to its first state: the binding group collapsed, the unbinding
            // group shown and the title set to the binding section.
            BindingVisibility = Visibility.Collapsed;
            UnBindingVisibility = Visibility.Visible;
            if (UnBindingVisibility == Visibility.Visible)
            {
                Title = Resources.BindingSection;
            }
            else
            {
                Title = Resources.UnbindingSection;
            }
        }

        /// <summary>
        /// 1,获取授权链接
        /// </summary>
        public void GetAuthCode()
        {
            // A previous login is required because its LoginUrl is the base of the authorization
            // link.
            if (SyncSession.GetPreviousMogujieLogin() == null)
            {
                MessageBoxHelper.ShowMessage(Resources.LoginRequired, Resources.Hint, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A fresh key per request is stored in SyncSession so that CheckResult can later query
            // the result with exactly this key.
            string sessionKey = Guid.NewGuid().ToString(Resources.GuidFormat);
            SyncSession.SetSessionKey(sessionKey);
            CodeAccountPair<string, long> pair = new CodeAccountPair<string, long>(sessionKey, SyncSession.GetActiveAccount().AccountId);
            string json = JsonConvert.SerializeObject(pair);
            // The pair is serialized to JSON, encoded as UTF-8 Base64 and then URL-encoded,
            // because Base64 can contain '+', '/' and '='; for example, a trailing "==" becomes
            // "%3d%3d" in the query string.
            string state = HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)), Encoding.UTF8);
            _url = string.Format(Resources.AuthUrlFormat, SyncSession.GetPreviousMogujieLogin().LoginUrl, state);
            // The command is run only after _url is assigned, so whatever it is bound to already
            // sees the new link.
            GetAuthCodeCommand.Execute(null);
        }

        /// <summary>
        /// 2,打开授权链接
        /// </summary>
        void OpenAuthUrl()
        {
            if (string.IsNullOrEmpty((string)_url))
            {
                MessageBoxHelper.ShowMessage(Resources.AuthorizationTimeout, Resources.Hint, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            MessageBoxHelper.ShowCaptionMessage(Resources.OpenAuthLinkTip, Resources.OpenAuthLinkTitle);
            // If the process cannot be started, the button groups and title stay as they were.
            if (!ShellLauncher.TryStartProcess(_url))
            {
                return;
            }

            // After the link is opened, the binding group replaces the unbinding group and the
            // title switches to the unbinding section.
            BindingVisibility = Visibility.Visible;
            UnBindingVisibility = Visibility.Collapsed;
            Title = BindingVisibility == Visibility.Visible ? Resources.UnbindingSection : Resources.BindingSection;
        }

        /// <summary>
        /// 复制授权链接
        /// </summary>
        void CopyAuthUrl()
        {
            if (string.IsNullOrEmpty((string)_url))
            {
                MessageBoxHelper.ShowMessage(Resources.AuthorizationTimeout, Resources.Hint, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Setting clipboard text can throw while another process holds the clipboard, so it is
            // tried up to 10 times, 100 ms apart (about one second). If every attempt fails, the
            // method returns without a message.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetText((string)_url);
                    MessageBoxHelper.ShowCaptionMessage(Resources.AuthorizationSuccess, "");
                    BindingVisibility = Visibility.Visible;
                    UnBindingVisibility = Visibility.Collapsed;
                    // This mirrors OpenAuthUrl: once the link is copied, the view switches to the
                    // binding group.
                    if (BindingVisibility == Visibility.Visible)
                    {
                        Title = Resources.UnbindingSection;
                    }
                    else
                    {
                        Title = Resources.BindingSection;
                    }
                    return;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// 3,获取授权店铺信息
        /// </summary>
        /// <param name="c">登录窗口</param>
        void CheckResult(Window c)
        {
            if (SyncSession.GetMogujieLogin() == null)
            {
                MessageBoxHelper.ShowMessage(Resources.LoginRequired, Resources.Hint, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Uses the session key set by GetAuthCode; if GetAuthCode never ran in this session,
            // the service is asked about whatever key SyncSession currently holds.
            ApiResult<string> result = RemoteServiceCaller.PostWithToken(SyncSession.GetSessionKey());
            if (!result.result)
            {
                // On a failed call, the open action is enabled again and the service's code and
                // message are both logged and shown.
                IsEnabledOpen = true;
                OpenContent = "因网络原因延时较长请耐心等待.....";
                Logger.ErrorFormat("{0}:{1}", result.code, result.msg);
                MessageBoxHelper.ShowCaptionMessage(result.code + ":" + result.msg, "");
                return;
            }

            if (String.IsNullOrWhiteSpace(result.data))
            {
                MessageBoxHelper.ShowMessage(Resources.AuthorizationInfoEmpty, Resources.Hint, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // The decoded payload supplies the seller's user id, nick, access token and session
            // id; the nick becomes the shop identity used by AddShop.
            SellerSession session = PayloadDecoder.DeserializePayload<SellerSession>(result.data);
            long sellerAccoundId = session.UserId;
            SelectedShopType = session.SellerNick;
            // With no LoginInfo this is a new shop and any nick is accepted; for an existing shop,
            // the authorized nick must equal its ShopIdent, otherwise a different shop was
            // authorized and the user is told it failed.
            if (LoginInfo == null || SelectedShopType == LoginInfo.ShopIdent)
            {
                AddShop(c, session.AccessToken, session.SessionId, sellerAccoundId);
            }
            else
            {
                MessageBoxHelper.ShowMessage("获取授权信息失败", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                IsEnabledOpen = true;
                OpenContent = "因网络原因延时较长请耐心等待.....";
            }
        }

        /// <summary>
        /// 保存授权店铺
        /// </summary>
        /// <param name="c">登录窗口</param>
        /// <param name="token">卖家Token</param>
        /// <param name="sessionid">api seesionkey</param>
        /// <param name="accoundId">accoundid</param>
        void AddShop(Window c, string token, long sessionid, long accoundId)
        {
            // An empty shop identity ends the method without closing the window.
            if (SelectedShopType.Length <= 0)
            {
                return;
            }

            // The existing login's shop type wins; ShopType is used only when authorizing a new
            // shop.
            string shopType = LoginInfo != null ? LoginInfo.ShopType : ShopType;
            ShopLoader.ResolveShopDirectory(shopType, SelectedShopType);
            Zenmetra.BLL.Shop shop = new Zenmetra.BLL.Shop();
            ShopInfo si = shop.GetBy(shopType, SelectedShopType);
            // A live record is refreshed in place. The token is stored DES-encrypted as
            // ApiLicence, while LoginInfo.SessionKey keeps the plain token.
            if (si != null && !si.IsDeleted)
            {
                si.SellerId = accoundId;
                si.SessionId = sessionid;
                si.RefreshTime = DateTime.Now;
                si.ApiLicence = Zenmetra.Utility.Security.EncryptDES(token);
                shop.Update(si);

                if (LoginInfo == null)
                {
                    // Prefers the instance already in the loaded shop collection so that other
                    // holders of it see the new values; it falls back to wrapping the record.
                    LoginInfo = ShopLoader.LoadShopCollection()[si.ShopType, si.ShopIdent] ?? new LoginInfo(si);
                }
                LoginInfo.SellerId = accoundId;
                LoginInfo.ApiLicence = si.ApiLicence;
                LoginInfo.RefreshTime = si.RefreshTime;
                LoginInfo.IsOnline = true;
                LoginInfo.SessionKey = token;
                LoginInfo.SessionId = sessionid;
            }
            else
            {
                // A deleted record or no record at all leads to a new row: the LoginInfo is built
                // from the old record or from type and identity, and becomes the current login
                // before it is filled in and added.
                LoginInfo info;
                if (si != null)
                {
                    info = new LoginInfo(si);
                }
                else
                {
                    info = new LoginInfo();
                    info.ShopType = shopType;
                    info.ShopIdent = SelectedShopType;
                }

                ShopLoader.SetCurrentLogin(info);
                info.SessionKey = token;
                info.SellerId = accoundId;
                info.RefreshTime = DateTime.Now;
                info.ApiLicence = Zenmetra.Utility.Security.EncryptDES(token);
                info.SessionId = sessionid;
                // Add returns the new row's id, which is kept on the LoginInfo.
                info.ShopId = shop.Add(info);
                LoginInfo = info;

                ShopEdit shopEdit = new ShopEdit(ActionType.Initialize, info);
                shopEdit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // The shop settings dialog opens in Initialize mode. Only when it is confirmed is
                // LoginInfo rebuilt from the saved row, and the plain token is copied over because
                // the rebuilt object comes from the stored record.
                bool? shopResult = shopEdit.ShowDialog();
                if (shopResult == true)
                {
                    ShopInfo saved = shop.GetBy(info.ShopType, info.ShopIdent);
                    LoginInfo = new LoginInfo(saved);
                    LoginInfo.SessionKey = info.SessionKey;
                }
            }

            // Both branches end here, so the login window closes with a true result even if the
            // settings dialog was cancelled.
            c.DialogResult = true;
            c.Close();
        }
    }
}
