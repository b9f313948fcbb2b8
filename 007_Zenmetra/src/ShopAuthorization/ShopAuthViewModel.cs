/*
 * A view model for a browser-based shop authorization. RequestAuthCode creates a new session key,
 * stores it in SyncSession and builds a login URL in _url whose state argument carries that key
 * and the active account id. The open and copy callbacks hand _url to the shell or the clipboard.
 * LoginCallback then asks the server for the result under the same session key and passes the
 * decoded seller data to SaveShop, which updates or adds the shop record and closes the calling
 * window. RequestAuthCode must therefore run before the other callbacks, because they rely on _url
 * and the stored session key.
 */
using DevExpress.Mvvm;
using log4net;
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using App.ProcessLauncher;
using Clock;
using Dialogs;
using LoginSupport;
using RemoteApi.AuthorizationCalls;
using Resources2;
using Serialization;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace ShopAuthorization
{
    internal class ShopAuthViewModel : ZenmetraViewModel
    {
  
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Holds the login URL built by RequestAuthCode as a string; it stays null until that
        /// method completes.
        /// </summary>
        private object _url;
        private object _openContent;
        private bool _isEnabledOpen = false;
        private LoginInfo _loginInfo;
        private string _shopIdent;
        public DelegateCommand GetAuthCodeCommand { get; set; }
        public DelegateCommand CopyAuthCodeCommand { get; set; }
        public DelegateCommand<Window> LoginCommand { get; set; }
        public LoginInfo GetLoginInfo() { return _loginInfo; }
        public void SetLoginInfo(LoginInfo value) { _loginInfo = value; }
        public string ShopType { get; set; }
        public string GetShopIdent() { return _shopIdent; }
        public void SetShopIdent(string value) { _shopIdent = value; }
        /// <summary>
        /// Both bound properties raise PropertyChanged only when the value actually changes, so
        /// setting the same value twice sends one notification.
        /// </summary>
        public string OpenContent { get => (string)_openContent; set { if (!object.Equals(_openContent, value)) { _openContent = value; RaisePropertyChanged("OpenContent"); } } }
        public bool IsEnabledOpen { get => _isEnabledOpen; set { if (_isEnabledOpen != value) { _isEnabledOpen = value; RaisePropertyChanged("IsEnabledOpen"); } } }

        public void RequestAuthCode()
        {
            if (SyncSession.GetMogujieLogin() == null)
            {
                MessageBoxHelper.ShowMessage("启动失败", "错误", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The "B" format wraps the GUID in braces, for example
            // {0f8fad5b-d9cb-469f-a165-70867728950e}, and this text becomes the key that
            // LoginCallback later sends to the server.
            Guid guid = Guid.NewGuid();
            string session = guid.ToString("B");
            SyncSession.SetSessionKey(session);
            var account = SyncSession.GetActiveAccount();
            var dy = new CodeAccountPair<string, long>(session, account.AccountId);
            // The state is JSON holding the session key and account id, encoded as UTF-8 and then
            // Base64 so it can travel as one URL argument next to the login base URL.
            string jsonStr = JsonConvert.SerializeObject(dy);
            var encode = Encoding.UTF8.GetBytes(jsonStr);
            var stat = Convert.ToBase64String(encode);
            this._url = string.Format(ResourceLookup.GetString2(148464), SyncSession.GetMogujieLogin().LoginUrl, stat);
        }

        private void ReloadBrowserCallback()
        {
            if (SyncSession.GetMogujieLogin() == null)
            {
                MessageBoxHelper.ShowMessage("启动失败", "错误", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            MessageBoxHelper.ShowCaptionMessage(ResourceLookup.GetString2(146258), ResourceLookup.GetString2(146364));
            // The button is disabled only when the process actually starts; if the launch fails,
            // IsEnabledOpen and OpenContent keep their current values.
            if (ShellLauncher.TryStartProcess(this._url))
            {
                IsEnabledOpen = false;
                OpenContent = ResourceLookup.GetString2(198784);
            }
        }

        private void CopyAuthCodeCallback()
        {
            if (SyncSession.GetMogujieLogin() == null)
            {
                MessageBoxHelper.ShowMessage("启动失败", "错误", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            int count = 0;
            // Setting the clipboard throws while another process holds it open, so the copy is
            // tried up to 10 times with 100 ms between failures. That allows about one second in
            // total, and if all attempts fail, no message is shown.
            while (count < 10)
            {
                try
                {
                    Clipboard.SetText((string)this._url);
                    MessageBoxHelper.ShowCaptionMessage(ResourceLookup.GetString2(146376), ResourceLookup.GetString2(732));
                    break;
                }
                catch
                {
                    Thread.Sleep(100);
                }
                count++;
            }
        }

        private void LoginCallback(Window window)
        {
            if (SyncSession.GetMogujieLogin() == null)
            {
                MessageBoxHelper.ShowMessage("启动失败", "错误", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // The server is queried with the session key stored by RequestAuthCode, so it only
            // finds an authorization tied to the most recently generated URL.
            var apiResult = ApiCallService.SendTextRequest(SyncSession.GetSessionKey());
            if (!apiResult.result)
            {
                // On a failed call the open button is re-enabled so the user can start the browser
                // login again.
                IsEnabledOpen = true;
                OpenContent = ResourceLookup.GetString2(133280);
                logger.ErrorFormat(ResourceLookup.GetString2(198804), apiResult.code, apiResult.msg);
                MessageBoxHelper.ShowCaptionMessage(apiResult.code + "/" + apiResult.msg, ResourceLookup.GetString2(146792));
                return;
            }
            if (string.IsNullOrWhiteSpace(apiResult.data))
            {
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(148274), "错误", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            var session = PayloadDecoder.DeserializePayload<SellerSession>(apiResult.data);
            var id = session.UserId;
            SetShopIdent(session.SellerNick);
            // Saving happens when no login is held yet or when the returned seller nick names a
            // different shop. If the nick matches the current shop, only a message is shown and
            // the button is re-enabled.
            if (GetLoginInfo() == null || GetShopIdent() != GetLoginInfo().ShopIdent)
            {
                SaveShop(window, session.AccessToken, session.SessionId, id);
            }
            else
            {
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(146452), ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                IsEnabledOpen = true;
                OpenContent = ResourceLookup.GetString2(133280);
            }
        }

        private void SaveShop(Window window, string accessToken, long sessionId, long sellerId)
        {
            // An empty shop identifier returns early without closing the window.
            if (GetShopIdent().Length <= 0)
            {
                return;
            }

            // The shop type of an existing login takes precedence, and the ShopType property is
            // used only when no login is held.
            string shopType = GetLoginInfo() != null ? GetLoginInfo().ShopType : ShopType;
            ShopLoader.ResolveShopDirectory(shopType, GetShopIdent());
            Shop shop = new Shop();

            //查找shopId是否存在，存在则更新，不存在则添加
            ShopInfo r1 = shop.GetBy(shopType, GetShopIdent());
            // A record marked deleted is handled by the add branch, so that shop is added again
            // instead of updated.
            if (r1 != null && !r1.IsDeleted) //存在则更新
            {
                r1.SellerId = sellerId;
                r1.SessionId = sessionId;
                r1.RefreshTime = DateTime.Now;
                // The stored record keeps only the DES-encrypted token, while the plaintext token
                // goes into the in-memory SessionKey.
                r1.ApiLicence = Security.EncryptDES(accessToken);

                //更新商店信息
                shop.Update(r1);

                if (GetLoginInfo() == null)
                    SetLoginInfo(ShopLoader.LoadShopCollection()[r1.ShopType, r1.ShopIdent] ?? new LoginInfo(r1));
                GetLoginInfo().SellerId = sellerId;
                GetLoginInfo().ApiLicence = r1.ApiLicence;
                GetLoginInfo().RefreshTime = r1.RefreshTime;
                GetLoginInfo().SessionKey = accessToken;
                GetLoginInfo().SessionId = sessionId;
            }
            else//不存在则添加
            {
                LoginInfo li;
                if (r1 != null)
                {
                    li = new LoginInfo(r1);
                }
                else
                {
                    li = new LoginInfo();
                    li.ShopType = shopType;
                    li.ShopIdent = GetShopIdent();
                }
                ShopLoader.SetCurrentLogin(li);
                li.SessionKey = accessToken;
                li.SellerId = sellerId;
                li.RefreshTime = DateTime.Now;
                li.ApiLicence = Security.EncryptDES(accessToken);
                li.SessionId = sessionId;
                //添加到新店
                int shopId1 = shop.Add(li);
                //重置shopId 
                li.ShopId = shopId1;
                SetLoginInfo(li);

                Window shopEdit = new ShopEdit(ActionType.Initialize, li);
                shopEdit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // After the edit dialog is accepted, the login is rebuilt from the stored record,
                // and the plaintext token is copied back onto it.
                if (shopEdit.ShowDialog() == true)
                {
                    ShopInfo r2 = shop.GetBy(li.ShopType, li.ShopIdent);
                    SetLoginInfo(new LoginInfo(r2));
                    GetLoginInfo().SessionKey = li.SessionKey;
                }
            }

            // Both the update and add paths end here, so the calling window closes with
            // DialogResult true even when the edit dialog was cancelled.
            window.DialogResult = true;
            window.Close();
        }
    }

}
