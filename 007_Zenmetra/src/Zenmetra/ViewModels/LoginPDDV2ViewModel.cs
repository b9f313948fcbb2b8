/*
 * Drives a login window that authorizes a shop account through a browser and then saves the
 * returned seller credentials to the local shop record. Init asks the server for a login address,
 * creates a new app key in SyncSession, and embeds a Base64 JSON state in the URL that GetAuthCode
 * opens or CopyAuthCode copies. LoginTaobao later uses that same app key to fetch the seller
 * session, checks that the seller matches the expected shop, and hands it to UpdateSeller.
 * UpdateSeller updates or creates the shop and closes the owning window. Init must run before the
 * copy, open or login commands do anything useful.
 */
using System;
using System.Text;
using System.Threading;
using System.Windows;
using App.ProcessLauncher;
using Clock;
using DevExpress.Mvvm;
using Dialogs;
using LoginSupport;
using MachineCodeStore;
using Newtonsoft.Json;
using PddServices;
using Persistence;
using Resources2;
using Serialization;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using TradeSync4;

namespace Zenmetra.ViewModels
{
    public class LoginPDDV2ViewModel : ZenmetraViewModel
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Authorization address built by Init; while it is null or empty, GetAuthCode and
        /// CopyAuthCode only show a warning.
        /// </summary>
        private string _url;
        private string _openContent;
        private Visibility _bindingVisibility;
        private Visibility _unBindingVisibility;
        private bool _isEnabledOpen;
        private string ShopName;
        private ProgressWindow _progressWindow;

        public DelegateCommand GetAuthCodeCommand { get; set; }
        public DelegateCommand CopyAuthCodeCommand { get; set; }
        public DelegateCommand BackAuthCodeCommand { get; set; }
        public DelegateCommand<Window> LoginCommand { get; set; }
        public DelegateCommand<Window> WindowCloseCommand { get; set; }
        public LoginInfo LoginInfo { get; set; }

        public string ShopType { get; set; }
        public string SellerNick { get; set; }

        /// <summary>
        /// Sub-account nick from the seller session; a newly created shop uses it as both its name
        /// and its sub-user nick.
        /// </summary>
        private string SubUserNick { get; set; }

        /// <summary>
        /// BackAuthCode runs last so the window opens in the unbound view. Before it runs, both
        /// visibility fields hold the enum default, Visible.
        /// </summary>
        public LoginPDDV2ViewModel(LoginInfo loginInfo, string shopType)
        {
            LoginInfo = loginInfo;
            ShopType = shopType;
            GetAuthCodeCommand = new DelegateCommand(GetAuthCode);
            CopyAuthCodeCommand = new DelegateCommand(CopyAuthCode);
            BackAuthCodeCommand = new DelegateCommand(BackAuthCode);
            LoginCommand = new DelegateCommand<Window>(LoginTaobao);
            IsEnabledOpen = true;
            BackAuthCode();
        }

        /// <summary>
        /// Like the other bindable properties below, the setter raises PropertyChanged only when
        /// the value actually changes, so assigning the same value again does not notify the view.
        /// </summary>
        public string OpenContent
        {
            get { return _openContent; }
            set
            {
                if (_openContent != value)
                {
                    _openContent = value;
                    this.RaisePropertyChanged(nameof(OpenContent));
                }
            }
        }
        /// <summary>
        /// BindingVisibility and UnBindingVisibility are switched together as opposites by every
        /// method in this class that sets them.
        /// </summary>
        public Visibility BindingVisibility
        {
            get { return _bindingVisibility; }
            set
            {
                if (_bindingVisibility != value)
                {
                    _bindingVisibility = value;
                    this.RaisePropertyChanged(nameof(BindingVisibility));
                }
            }
        }

        public Visibility UnBindingVisibility
        {
            get { return _unBindingVisibility; }
            set
            {
                if (_unBindingVisibility != value)
                {
                    _unBindingVisibility = value;
                    this.RaisePropertyChanged(nameof(UnBindingVisibility));
                }
            }
        }

        public bool IsEnabledOpen
        {
            get { return _isEnabledOpen; }
            set
            {
                if (_isEnabledOpen != value)
                {
                    _isEnabledOpen = value;
                    this.RaisePropertyChanged(nameof(IsEnabledOpen));
                }
            }
        }

        private static string GetResourceText(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Resets the window to the unbound view. Because UnBindingVisibility was made Visible just
        /// before the check, the first branch runs and the title takes resource text 145842.
        /// </summary>
        private void BackAuthCode()
        {
            BindingVisibility = Visibility.Collapsed;
            UnBindingVisibility = Visibility.Visible;
            if (UnBindingVisibility == Visibility.Visible)
            {
                this.Title = GetResourceText(145842);
            }
            else
            {
                this.Title = GetResourceText(145852);
            }
        }

        /// <summary>
        /// The outer catch only logs, so any failure here leaves _url unset and the window in the
        /// unbound view.
        /// </summary>
        public void Init()
        {
            try
            {
                var obj = RegistryMachineCode.NewGuidString();
                //获取授权地址
                var ret = ZenmetraApiService.GetTradeRemark(SyncSession.Token);
                if (!ret.result)
                {
                    MessageBoxHelper.ShowMessage(string.Format(GetResourceText(148494), ret.msg), "警告", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                var loginInfo = PayloadDecoder.DeserializePayload<TaobaoLoginInfo>(ret.data);
                // The new key is stored in SyncSession and later read back by LoginTaobao, so it
                // must be the same value that goes into the state code below.
                SyncSession.SetAppKey(Guid.NewGuid().ToString(GetResourceText(20746)).ToLower());
                TopCallbackState stateInfo = new TopCallbackState();
                stateInfo.StateCode = SyncSession.GetAppKey();
                stateInfo.AccountId = SyncSession.GetActiveAccount().AccountId;
                stateInfo.UniquelyIdentified = string.Format(GetResourceText(83692), TradeSyncService.GetSessionKey(), StartupHelper.AssemblyVersion);
                stateInfo.AuthTime = Zenmetra.Utility.Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow());

                // The state is serialized to JSON, then its UTF-8 bytes are Base64-encoded. For
                // example, the 3 bytes "abc" become the 4 characters "YWJj", which can be carried
                // safely in the URL.
                var stateCode = JsonConvert.SerializeObject(stateInfo);
                var a = Convert.ToBase64String(Encoding.UTF8.GetBytes(stateCode));

                // Round-trips the encoded state to confirm it decodes back into a
                // TopCallbackState. A null result shows a message and stops, but an exception is
                // only reported, and execution continues to build the URL.
                try
                {
                    var authStateObj = JsonConvert.DeserializeObject<TopCallbackState>(Encoding.UTF8.GetString(Convert.FromBase64String(a)));
                    //需要校验code的正确性
                    if (authStateObj == null)
                    {
                        MessageBoxHelper.ShowMessage("校验失败", "兼容代码出错了", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage("校验失败", "兼容代码出错了", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Logger.ErrorFormat("随机码校验失败了: url:{0} loginInfo:{1} a:{2}", stateCode, a, ex.Message);
                }
                _url = string.Format(GetResourceText(148464), loginInfo.LoginUrl, a);
                if (string.IsNullOrWhiteSpace(a))
                {
                    Logger.ErrorFormat("SellerNick:{0}", _url);
                    MessageBoxHelper.ShowMessage(string.Format("请输入正确的昵称", _url), "警告", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // Executing the command runs GetAuthCode, so a successful Init immediately opens
                // the address in the browser.
                GetAuthCodeCommand.Execute(null);
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(GetResourceText(149234), ex);
            }
        }

        /// <summary>
        /// 获取授权信息
        /// </summary>
        private void GetAuthCode()
        {
            // Needs the _url set by Init; without it, nothing is launched.
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("没有得到服务器的授权地址", "警告", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            var str = GetResourceText(146258);
            if (this.LoginInfo != null)
            {
                // When a target shop is known, the prompt includes its shop name instead of the
                // generic resource text.
                str = string.Format("复制授权地址 给管理员进行授权 {0}", this.LoginInfo.ShopName);
            }
            MessageBoxHelper.ShowCaptionMessage(str, "提示");
            // If the process cannot be started, the method returns and the view stays unbound.
            if (!ShellLauncher.TryStartProcess(_url))
            {
                return;
            }
            BindingVisibility = Visibility.Visible;
            UnBindingVisibility = Visibility.Collapsed;
            this.Title = BindingVisibility == Visibility.Visible ? GetResourceText(145852) : GetResourceText(145842);
        }

        /// <summary>
        /// Tries to copy the address up to 10 times, sleeping 100 ms after each exception. For
        /// example, if the clipboard throws three times, the fourth attempt succeeds after about
        /// 300 ms. If all 10 attempts fail, the loop ends silently after about 1 second with the
        /// view unchanged.
        /// </summary>
        private void CopyAuthCode()
        {
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("没有得到服务器的授权地址", "警告", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            int counter = 0;
            while (counter < 10)
            {
                try
                {
                    //复制到电脑的剪切板
                    Clipboard.SetData(DataFormats.Text, _url);
                    MessageBoxHelper.ShowCaptionMessage("授权地址已复制到剪切板", "提示");
                    BindingVisibility = Visibility.Visible;
                    UnBindingVisibility = Visibility.Collapsed;
                    this.Title = BindingVisibility == Visibility.Visible ? GetResourceText(145852) : GetResourceText(145842);
                    break;
                }
                catch
                {
                    Thread.Sleep(100);
                }
                counter++;
            }
        }

        /// <summary>
        /// Requires the app key set by Init. The progress window is shown while the server call
        /// runs and is closed on both the failure path and the success path.
        /// </summary>
        private void LoginTaobao(Window window)
        {
            if (SyncSession.GetAppKey() == null)
            {
                MessageBoxHelper.ShowCaptionMessage(GetResourceText(146398), "提示");
                return;
            }
            // Disables the open action while the login is in progress. It is enabled again only on
            // failure or on a seller mismatch; on success the window closes.
            IsEnabledOpen = false;
            _progressWindow = new ProgressWindow("正在尝试获取授权店铺");
            _progressWindow.Show();
            var ret = ZenmetraApiService.GetItemSkus(SyncSession.Token, SyncSession.GetAppKey());
            if (!ret.result)
            {
                _progressWindow.Close();
                IsEnabledOpen = true;
                OpenContent = GetResourceText(133280);
                Logger.Error(string.Concat(GetResourceText(149428), ret.code, ret.msg));
                MessageBoxHelper.ShowCaptionMessage(string.Concat(ret.code, ret.msg), "警告");
                return;
            }
            var sellerSession = PayloadDecoder.DeserializePayload<SellerSession>(ret.data);
            _progressWindow.Close();
            SellerNick = sellerSession.SellerNick;
            SubUserNick = sellerSession.SubTaobaoUserNick;
            // With no expected shop, any seller is accepted. Otherwise the returned seller nick
            // must equal the shop's ShopIdent.
            if (this.LoginInfo == null || SellerNick == this.LoginInfo.ShopIdent)
            {
                try
                {
                    // Exceptions from UpdateSeller are logged at Info level and the method
                    // returns, leaving IsEnabledOpen false.
                    UpdateSeller(window, sellerSession.Token, sellerSession.SessionId, sellerSession.ExpiresIn, sellerSession.UserId);
                }
                catch (Exception ex)
                {
                    Logger.InfoFormat("授权失败：{0} \r\n {1}", this.SellerNick, ex);
                }
                return;
            }
            // Seller mismatch: warns the user and resets the button so another login attempt can
            // be made.
            MessageBoxHelper.ShowMessage(GetResourceText(146452), "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            IsEnabledOpen = true;
            OpenContent = GetResourceText(133280);
        }

        /// <summary>
        /// Saves the new seller credentials. A shop record that exists and is not deleted is
        /// updated in place. Otherwise a new record is added and the ShopEdit dialog is shown. In
        /// both cases the window passed in is closed with DialogResult true, including when
        /// ShopEdit is cancelled.
        /// </summary>
        private void UpdateSeller(Window _window, string token, long sessionId, string expiresIn, long userId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.SellerNick))
                {
                    MessageBoxHelper.ShowCaptionMessage("授权失败，请联系技术人员解决", "警告");
                    return;
                }
                // The shop type of the existing login wins over the one passed to the constructor,
                // and the same value is used for the directory and the lookup.
                var shopType = this.LoginInfo == null ? this.ShopType : this.LoginInfo.ShopType;
                ShopLoader.ResolveShopDirectory(shopType, this.SellerNick);
                Zenmetra.BLL.Shop ShopBll = new BLL.Shop();
                ShopInfo info = ShopBll.GetBy(shopType, this.SellerNick);
                if (info != null && !info.IsDeleted)
                {
                    info.SellerId = userId;
                    info.SellerIdV2 = userId;
                    info.SessionId = sessionId;
                    info.RefreshTime = DateTime.Now;
                    // The token is stored DES-encrypted on the record and copied as-is to
                    // LoginInfo.ApiLicence below.
                    info.ApiLicence = Security.EncryptDES(token);
                    ShopBll.Update(info);
                    if (this.LoginInfo == null)
                    {
                        this.LoginInfo = new LoginInfo(info);
                    }
                    this.LoginInfo.ApiLicence = info.ApiLicence;
                    this.LoginInfo.RefreshTime = info.RefreshTime;
                    // The session key is AES-encrypted hex built from the formatted user id and
                    // seller nick, with the token and the SyncSession token as the other two
                    // inputs.
                    this.LoginInfo.SessionKey = Security.AesEncryptHex(string.Format(GetResourceText(96748), userId, this.SellerNick), token, SyncSession.Token);
                    this.LoginInfo.SessionId = sessionId;
                    this.LoginInfo.SellerId = userId;
                    this.LoginInfo.SellerIdV2 = userId;
                    this.LoginInfo.IsOnline = true;
                }
                else
                {
                    // Reached when no record exists or the existing one is deleted. A deleted
                    // record seeds the new login with its old data, while a missing one starts
                    // from just the shop type and seller nick.
                    LoginInfo shopLogin;
                    if (info != null)
                    {
                        shopLogin = new LoginInfo(info);
                    }
                    else
                    {
                        shopLogin = new LoginInfo();
                        shopLogin.ShopType = this.ShopType;
                        shopLogin.ShopIdent = this.SellerNick;
                    }
                    ShopLoader.SetCurrentLogin(shopLogin);
                    shopLogin.ApiLicence = Security.EncryptDES(token);
                    shopLogin.SubTaobaoUserNick = SubUserNick;
                    shopLogin.ShopName = SubUserNick;
                    // expiresIn is parsed with DateTime.Parse. If the text is not a valid date, it
                    // throws, the outer catch logs the error, and the window stays open.
                    shopLogin.ExprieTime = Zenmetra.Utility.Extensions.Ext_ToTimestamp(DateTime.Parse(expiresIn));
                    shopLogin.SellerId = userId;
                    shopLogin.SellerIdV2 = userId;
                    shopLogin.SessionId = sessionId;
                    // Add returns the new shop id, which is stored on the login before ShopEdit
                    // receives it.
                    shopLogin.ShopId = ShopBll.Add(shopLogin);
                    this.LoginInfo = shopLogin;

                    var shopEdit = new ShopEdit(ActionType.Initialize, shopLogin);
                    shopEdit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    var dialogResult = shopEdit.ShowDialog();
                    // Only a confirmed dialog reloads the saved shop and marks the login online.
                    // If the dialog is cancelled, LoginInfo stays as the freshly added shopLogin.
                    if (dialogResult == true)
                    {
                        var savedShop = ShopBll.GetBy(shopLogin.ShopType, shopLogin.ShopIdent);
                        this.LoginInfo = new LoginInfo(savedShop);
                        this.LoginInfo.SessionKey = Security.AesEncryptHex(string.Format(GetResourceText(96748), userId, this.SellerNick), token, SyncSession.Token);
                        this.LoginInfo.SellerId = userId;
                        this.LoginInfo.SellerIdV2 = userId;
                        this.LoginInfo.IsOnline = true;
                    }
                }
                _window.DialogResult = true;
                _window.Close();
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat(GetResourceText(149570), ex);
            }
        }
    }
}
