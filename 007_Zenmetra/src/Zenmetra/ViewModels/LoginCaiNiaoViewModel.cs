/*
 * A view model for a shop authorization login window. Init makes a fresh ident and stores it as
 * the SyncSession session key. It packs that ident, a URL and a request time into a URL-encoded
 * Base64 JSON value, appends it to the default login's LoginUrl and opens the result. GetAuthCode
 * opens the built URL and CopyAuthCode puts it on the clipboard; both then switch to the binding
 * panel. LoginAction posts the stored session key, decodes the returned seller session and hands
 * it to SaveShopLogin. SaveShopLogin updates or creates the shop record, sets LoginInfo and closes
 * the window with a true DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using DevExpress.Mvvm;
using Newtonsoft.Json;
using System.Text;
using System.Web;
using Zenmetra.Utility;
using Zenmetra.Views;
using Zenmetra.BLL;
using log4net;
using System.Windows.Controls;
using System.Reflection;
using DevExpress.Xpf.Grid;
using System.Threading;
using Clock;
using TradeSync4;
using Persistence;
using Dialogs;
using App.ProcessLauncher;
using Serialization;
using LoginSupport;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 菜鸟授权登录
    /// </summary>
    public class LoginCaiNiaoViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// The logger is keyed to this class and is used only when the login post returns a failed
        /// result.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The URL is built by Init and stays null until Init gets past its login check.
        /// GetAuthCode and CopyAuthCode refuse to run while it is empty.
        /// </summary>
        private string _url;

        #region 属性

        public DelegateCommand GetAuthCodeCommand { get; set; }
        public DelegateCommand CopyAuthCodeCommand { get; set; }
        public DelegateCommand BackAuthCodeCommand { get; set; }
        /// <summary>
        /// The window is passed in so that SaveShopLogin can set its DialogResult and close it.
        /// </summary>
        public DelegateCommand<Window> LoginCommand { get; set; }
        public DelegateCommand<Window> WindowCloseCommand { get; set; }

        /// <summary>
        /// LoginInfo may be null. In that case any returned seller nick is accepted and the shop
        /// type comes from ShopType. After a save it holds the shop that logged in.
        /// </summary>
        public LoginInfo LoginInfo { get; set; }

        public string ShopType { get; set; }

        /// <summary>
        /// SellerNick is set from the decoded payload in LoginAction, and SaveShopLogin reads it
        /// afterwards.
        /// </summary>
        public string SellerNick { get; set; }


        private string _OpenContent;
        /// <summary>
        /// This class only ever sets IsEnabledOpen to true and OpenContent to the login text, on
        /// the failure paths of LoginAction.
        /// </summary>
        public string OpenContent { get { return _OpenContent; } set { if (_OpenContent != value) { _OpenContent = value; RaisePropertyChanged("OpenContent"); } } }

        private Visibility _BindingVisibility;
        /// <summary>
        /// The binding and unbinding panels are always set to opposite states within this class.
        /// </summary>
        public Visibility BindingVisibility
        {
            get { return _BindingVisibility; }
            set
            {
                if (_BindingVisibility != value)
                {
                    _BindingVisibility = value;
                    RaisePropertyChanged("BindingVisibility");
                }
            }
        }


        private Visibility _UnBindingVisibility;
        public Visibility UnBindingVisibility
        {
            get { return _UnBindingVisibility; }
            set
            {
                if (_UnBindingVisibility != value)
                {
                    _UnBindingVisibility = value;
                    RaisePropertyChanged("UnBindingVisibility");
                }
            }
        }

        private bool _IsEnabledOpen;

        public bool IsEnabledOpen
        {
            get { return _IsEnabledOpen; }
            set
            {
                if (_IsEnabledOpen != value)
                {
                    _IsEnabledOpen = value;
                    RaisePropertyChanged("IsEnabledOpen");
                }
            }
        }

        #endregion
        /// <summary>
        /// 初始化解绑视图
        /// </summary>
        public LoginCaiNiaoViewModel(LoginInfo loginInfo, string shopType)
        {
            LoginInfo = loginInfo;
            ShopType = shopType;
            GetAuthCodeCommand = new DelegateCommand(GetAuthCode);
            CopyAuthCodeCommand = new DelegateCommand(CopyAuthCode);
            // Going back only swaps the panels. The URL and ident stay, so a later open or copy
            // reuses the same session key.
            BackAuthCodeCommand = new DelegateCommand(InitUnBindingView);
            LoginCommand = new DelegateCommand<Window>(LoginAction);
            WindowCloseCommand = new DelegateCommand<Window>(CloseCommandExecute);
            IsEnabledOpen = true;
            InitUnBindingView();
        }

        private void InitUnBindingView()
        {
            BindingVisibility = Visibility.Collapsed;
            UnBindingVisibility = Visibility.Visible;

            // The line above has just made the unbinding panel visible, so the first branch is the
            // one taken here.
            if (UnBindingVisibility == Visibility.Visible)
            {
                this.Title = CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_UnBindingTitle");
            }
            else
            {
                this.Title = CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_BindingTitle");
            }
        }

        public void Init()
        {
            // With no default login, the method shows a warning and returns, leaving the URL and
            // the session key unchanged.
            var user = SyncSession.GetDefaultMogujieLogin();
            if (user == null)
            {

                MessageBoxHelper.ShowMessage(CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_Init_landPlease"), CMLanguageHelper.GetValue("Common_Hint"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            #region GetUrl
            // The "N" format gives 32 hex digits with no hyphens. The same value becomes the
            // session key that LoginAction later posts.
            var ident = Guid.NewGuid().ToString("N");
            #endregion GetUrl
            SyncSession.SetSessionKey(ident);

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("ident", ident);
            // The url entry joins the service session key and the assembly version with no
            // separator between them.
            dic.Add("url", string.Format("{0}{1}", TradeSyncService.GetSessionKey(), StartupHelper.AssemblyVersion));
            dic.Add("RequestTime", Zenmetra.Utility.Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow()));

            var content = JsonConvert.SerializeObject(dic);
            // JSON goes to UTF-8 bytes and then to Base64. Base64 can contain '+', '/' and '='.
            // The URL encoding turns these into "%2b", "%2f" and "%3d".
            var temp = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(content));
            var sign = HttpUtility.UrlEncode(temp, System.Text.Encoding.UTF8);//对base64加密之后的字符串做URLEncoder，得到数据上传的最终值

            // The encoded value is appended directly, so LoginUrl must already end where the
            // parameter value begins.
            _url = string.Format("{0}{1}", user.LoginUrl, sign);
            // The command has no can-execute check, so Init goes straight on to open the
            // authorization URL.
            this.GetAuthCodeCommand.Execute(null);
        }

        /// <summary>
        /// 获取授权码
        /// </summary>
        private void GetAuthCode()
        {
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage(CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_GetAuthCodeHintAgain"), CMLanguageHelper.GetValue("Common_Hint"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            MessageBoxHelper.ShowCaptionMessage(CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_GetAuthCodeOpenText"), CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_GetAuthCodeOpenTitle"));
            // If the launch fails, the window stays on the unbinding panel and its title is
            // unchanged.
            if (!ShellLauncher.TryStartProcess(_url))
            {
                return;
            }

            this.BindingVisibility = Visibility.Visible;
            this.UnBindingVisibility = Visibility.Collapsed;
            this.Title = this.BindingVisibility == Visibility.Visible ? CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_BindingTitle") : CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_UnBindingTitle");
        }

        private void LoginAction(Window window)
        {

            // The default login is checked again because LoginAction can run without Init having
            // succeeded.
            var user = SyncSession.GetDefaultMogujieLogin();
            if (user == null)
            {
                MessageBoxHelper.ShowMessage(CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_Init_landPlease"), CMLanguageHelper.GetValue("Common_Hint"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The post uses the session key stored by Init, which ties this response to the ident
            // in the URL.
            var result = PurifyApi.ZenmetraPurifyApi.PostWithToken(SyncSession.GetSessionKey());

            if (result.result == true)
            {
                // A successful result with blank data shows a hint. It returns without changing
                // the button state.
                if (string.IsNullOrWhiteSpace(result.data))
                {
                    MessageBoxHelper.ShowMessage(CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_LoginActionHintAgain"), CMLanguageHelper.GetValue("Common_Hint"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }

                var d = PayloadDecoder.DeserializePayload<SellerSession>(result.data);
                var userId = d.UserId;
                SellerNick = d.SellerNick;

                // When LoginInfo is given, the returned seller nick must equal its ShopIdent. This
                // keeps a re-login bound to that same shop.
                if (this.LoginInfo == null || SellerNick == this.LoginInfo.ShopIdent)
                {
                    SaveShopLogin(window, d.AccessToken, d.SessionId, userId, d.SubTaobaoUserNick);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_LoginActionHintMismatch"), CMLanguageHelper.GetValue("Common_Hint"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    this.IsEnabledOpen = true;
                    this.OpenContent = CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_Login");
                }
            }
            else
            {
                this.IsEnabledOpen = true;
                this.OpenContent = CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_Login");

                // The format string comes from the language resources, with the result code and
                // message as its arguments.
                Logger.ErrorFormat(CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_LoginAction"), result.code, result.msg);

                MessageBoxHelper.ShowCaptionMessage(result.code + ":" + result.msg, CMLanguageHelper.GetValue("Common_Hint"));
            }
        }

        private void SaveShopLogin(Window window, string accessToken, long sessionId, long userId, string subNick)
        {
            // An empty seller nick returns silently, and the window stays open.
            if (string.IsNullOrEmpty(SellerNick))
            {
                return;
            }

            // The shop type comes from LoginInfo when it is present, and from the ShopType passed
            // to the constructor otherwise.
            var shopType = "";
            if (this.LoginInfo != null)
            {
                shopType = this.LoginInfo.ShopType;
            }
            else
            {
                shopType = ShopType;
            }

            ShopLoader.ResolveShopDirectory(shopType, SellerNick);

            Shop shop = new Shop();

            var shopInfo = shop.GetBy(shopType, SellerNick);
            // Only an existing record that is not deleted is updated in place. A deleted or
            // missing record goes down the add path.
            if (shopInfo != null && !shopInfo.IsDeleted)
            {
                shopInfo.SellerId = userId;
                shopInfo.SessionId = sessionId;
                shopInfo.RefreshTime = DateTime.Now;
                // The stored licence is the DES-encrypted token, while LoginInfo.SessionKey below
                // gets the plain token.
                shopInfo.ApiLicence = Security.EncryptDES(accessToken);
                shop.Update(shopInfo);

                if (this.LoginInfo == null)
                {
                    // The record exists but no LoginInfo was given, so the loaded shop collection
                    // supplies it by type and ident, or the record does when the collection has none.
                    this.LoginInfo = ShopLoader.LoadShopCollection()[shopInfo.ShopType, shopInfo.ShopIdent] ?? new LoginInfo(shopInfo);
                }

                this.LoginInfo.SellerId = userId;
                this.LoginInfo.ApiLicence = shopInfo.ApiLicence;
                this.LoginInfo.RefreshTime = shopInfo.RefreshTime;
                this.LoginInfo.IsOnline = true;
                this.LoginInfo.SessionKey = accessToken;
                this.LoginInfo.SessionId = sessionId;
            }
            else
            {
                LoginInfo info;
                // A deleted record still seeds the new LoginInfo through its constructor.
                // Otherwise only the type and the seller nick are set.
                if (shopInfo != null)
                {
                    info = new LoginInfo(shopInfo);
                }
                else
                {
                    info = new LoginInfo();
                    info.ShopType = shopType;
                    info.ShopIdent = SellerNick;
                }

                ShopLoader.SetCurrentLogin(info);
                info.SessionKey = accessToken;
                info.SellerId = userId;
                info.RefreshTime = DateTime.Now;
                info.ShopName = subNick;
                info.ApiLicence = Security.EncryptDES(accessToken);
                info.SessionId = sessionId;
                // The id returned by Add is stored back on the LoginInfo as ShopId.
                info.ShopId = shop.Add(info);

                this.LoginInfo = info;

                ShopEdit edit = new ShopEdit(ActionType.Initialize, info);
                edit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // If the edit dialog is accepted, the saved record is read again and the plain
                // token is copied onto it. If it is cancelled, LoginInfo keeps the object that was
                // added.
                if (edit.ShowDialog() == true)
                {
                    var saved = shop.GetBy(info.ShopType, info.ShopIdent);
                    this.LoginInfo = new LoginInfo(saved);
                    this.LoginInfo.SessionKey = info.SessionKey;
                }
            }

            // Both branches reach this point, so the window closes with a true result whatever the
            // edit dialog returned.
            window.DialogResult = true;
            window.Close();
        }

        //复制授权码
        private void CopyAuthCode()
        {
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage(CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_GetAuthCodeHintAgain"), CMLanguageHelper.GetValue("Common_Hint"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Clipboard.SetText can throw while another process holds the clipboard. The loop
            // tries up to ten times, 100 ms apart, or about one second in all. If every try fails,
            // no message is shown and the panels stay as they were.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetText(_url);
                    MessageBoxHelper.ShowCaptionMessage(CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_CopyAuthCodeCopyText"), CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_CopyAuthCodeTitle"));
                    this.BindingVisibility = Visibility.Visible;
                    this.UnBindingVisibility = Visibility.Collapsed;
                    this.Title = this.BindingVisibility == Visibility.Visible ? CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_BindingTitle") : CMLanguageHelper.GetValue("LoginCaiNiaoViewModel_UnBindingTitle");

                    break;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
