/*
 * A login dialog view model that has a logged-in account pick a shop by platform code, opens the
 * returned authorization URL in the browser, and then completes the login from the state carried
 * in that URL. GetAuthCode has to run before Login, because it stores both the URL and the
 * callback state parsed from it. Login uses that state to fetch a seller session, and SearchShop
 * then updates or creates the local shop record and closes the owning window with a true
 * DialogResult. Every command first checks for a cached account node, reports failures through
 * message boxes and writes server errors and exceptions to the log.
 */
using App.ProcessLauncher;
using Clock;
using DevExpress.Mvvm;
using Dialogs;
using log4net;
using LoginSupport;
using Newtonsoft.Json;
using PddServices;
using Serialization;
using System;
using System.Reflection;
using System.Windows;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public class LoginMatrixViewModel : ZenmetraViewModel
    {
        #region Private Member
        private static readonly ILog Loger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Authorization URL decoded from the ChooseShop response; CopyAuthCode puts it on the
        /// clipboard.
        /// </summary>
        private string _url;
        /// <summary>
        /// Parsed from the state parameter of _url when the URL is fetched; Login stops with a
        /// prompt while this is null.
        /// </summary>
        private Common.Models.TopCallbackState _topCallbackState;
        /// <summary>
        /// The constructor replaces this initial value with platformCode; it is sent to ChooseShop
        /// and is the shop type when LoginInfo is null.
        /// </summary>
        private string _token = "YOUR_API_TOKEN";
        private System.Collections.Generic.Dictionary<string, string> _paramsPair;
        private string _imageSource;
        private string _openContent;
        private bool _isEnabledOpen;
        private LoginInfo _loginInfo;
        #endregion
        /// <summary>
        /// loginInfo may be null; SearchShop then takes the shop type from platformCode and fills
        /// LoginInfo itself. The open button starts enabled.
        /// </summary>
        public LoginMatrixViewModel(string platformCode, LoginInfo loginInfo)
        {
            _token = platformCode;
            LoginInfo = loginInfo;
            GetAuthCodeCommand = new DelegateCommand(OnGetAuthCode);
            CopyAuthCodeCommand = new DelegateCommand(CopyAuthCode);
            LoginCommand = new DelegateCommand<Window>(Login);
            SearchBindingInfoCommand = new DelegateCommand<Window>(SearchBindingInfo);
            IsEnabledOpen = true;
        }
        #region Public Property
        /// <summary>
        /// Raises no change notification; callers read it after the dialog closes to get the
        /// logged-in shop.
        /// </summary>
        public LoginInfo LoginInfo
        {
            get { return _loginInfo; }
            set
            {
                _loginInfo = value;
            }
        }

        public DelegateCommand GetAuthCodeCommand { get; set; }
        public DelegateCommand CopyAuthCodeCommand { get; set; }
        public DelegateCommand<Window> LoginCommand { get; set; }
        public DelegateCommand<Window> SearchBindingInfoCommand { get; set; }
        public string ImageSource
        {
            get { return _imageSource; }
            set
            {
                if (_imageSource != value)
                {
                    _imageSource = value;
                    RaisePropertyChanged("ImageSource");
                }
            }
        }
        public string OpenContent
        {
            get { return _openContent; }
            set
            {
                if (_openContent != value)
                {
                    _openContent = value;
                    RaisePropertyChanged("OpenContent");
                }
            }
        }

        /// <summary>
        /// Set to false once a browser page has been opened, and nothing in this class sets it back
        /// to true.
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
        #endregion
        #region Private Methods
        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
        /// <summary>
        /// Returns null for an empty URL, a URL with no query, or one with no state value.
        /// Otherwise the state value is read as Base64 text of UTF-8 JSON and deserialized into a
        /// callback state.
        /// </summary>
        private Common.Models.TopCallbackState GetCallbackState(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            #region 处理Url部分获取StateCode的值
            // The URL is decoded as a whole before parsing, so an encoded state value is restored
            // first.
            var uri = new Uri(Utility.HttpSimulation.UrlDecode(url));

            var query = uri.Query;

            if (string.IsNullOrEmpty(query))
            {
                return null;
            }

            string stateCode = string.Empty;

            // The query keeps its leading '?', so the first pair reads like "?state=abc".
            // Regex.IsMatch finds the text anywhere in the pair, which still lets such a pair
            // match.
            string[] pairs = query.Split(new char[] { '&' });

            foreach (var pair in pairs)
            {
                // The first pair that contains "state=" wins, and the lookbehind takes everything
                // after it, so "state=abc" gives "abc".
                if (System.Text.RegularExpressions.Regex.IsMatch(pair, "state="))
                {
                    var matchs = System.Text.RegularExpressions.Regex.Match(pair, @"(?<=(state=))[.\s\S]*");

                    stateCode = matchs.Value;
                    break;
                }
            }

            #endregion

            if (!string.IsNullOrEmpty(stateCode))
            {
                // A value that is not valid Base64 or JSON throws here and ends in the caller's
                // catch block.
                var callbackStr = System.Convert.FromBase64String(stateCode);

                var json = System.Text.Encoding.UTF8.GetString(callbackStr);

                var jsonObj = JsonConvert.DeserializeObject<Common.Models.TopCallbackState>(json);

                return jsonObj;
            }

            return null;
        }
        /// <summary>
        /// Asks the server for an authorization URL for the current account and platform code. It
        /// stores the URL and its parsed state, and after a notice opens the URL in the default
        /// browser.
        /// </summary>
        private void GetAuthCode()
        {
            if (SyncSession.LoadCachedAccountNode() == null)
            {
                MessageBoxHelper.ShowMessage("当前未登录，请先登录。");
                return;
            }

            try
            {
                var optInfo = ZenmetraApiService.ChooseShop(SyncSession.LoadCachedAccountNode(), _token);

                if (optInfo.result)
                {
                    if (string.IsNullOrWhiteSpace(optInfo.data))
                    {
                        MessageBoxHelper.ShowMessage("获取授权信息二维码时发生错误，请联系《淘大狸》作者。", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // The response data is a serialized payload and not the URL itself, so it is
                    // decoded first.
                    _url = PayloadDecoder.DeserializePayload<string>(optInfo.data);
                    // The state is parsed before the URL is validated, so _topCallbackState may be
                    // set even when the error branch below runs.
                    _topCallbackState = GetCallbackState(_url);
                    if (string.IsNullOrEmpty(_url) || !IsWebUrl(_url))
                    {
                        MessageBoxHelper.ShowMessage("获取授权信息二维码时发生错误，请联系《淘大狸》作者。", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        MessageBoxHelper.ShowCaptionMessage("即将在浏览器中打开授权页面，请完成授权后再登录。", "提示");

                        // The button is disabled and its caption changed only when the process
                        // actually started.
                        if (ShellLauncher.TryStartProcess(_url))
                        {
                            IsEnabledOpen = false;
                            OpenContent = "已打开授权页面";
                        }
                    }
                }
                else
                {
                    string errMsg = string.Format("获取授权信息二维码时发生错误，错误代码：{0}，错误信息：{1}", optInfo.code, optInfo.msg);
                    MessageBoxHelper.ShowMessage(errMsg, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    Loger.Error(string.Format("获取授权信息二维码时发生错误：{0}", errMsg));
                }
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowMessage("获取授权信息二维码时发生错误，详情请查看日志文件。", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                Loger.Error("获取授权信息二维码时发生错误" + System.Environment.NewLine, e);
            }
        }
        private void OnGetAuthCode()
        {
            GetAuthCode();
        }
        /// <summary>
        /// Fetches the URL first when none is stored yet, then copies it to the clipboard.
        /// </summary>
        private void CopyAuthCode()
        {
            if (string.IsNullOrEmpty(_url))
            {
                GetAuthCode();
            }

            // Clipboard.SetText can throw, so up to 10 tries are made 100 ms apart. If every try
            // fails, the method returns with no message.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetText(_url);
                    MessageBoxHelper.ShowCaptionMessage("复制授权地址完成，可以发给买家或从浏览器打开。", "淘大狸");
                    return;
                }
                catch
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }
        /// <summary>
        /// Exchanges the stored callback state code for a seller session and hands it to
        /// SearchShop, which closes the window on success.
        /// </summary>
        private void Login(Window window)
        {
            if (SyncSession.LoadCachedAccountNode() == null)
            {
                MessageBoxHelper.ShowMessage("当前未登录，请先登录。");
                return;
            }

            // Set only by GetAuthCode, so that command must have run in this dialog first.
            if (_topCallbackState == null)
            {
                MessageBoxHelper.ShowCaptionMessage("请扫描授权信息二维码", "淘大狸");
                return;
            }

            Common.Models.SellerSession sellerSession = null;

            try
            {
                // The server matches the state code to the shop the user just authorized in the
                // browser.
                var json = ZenmetraApiService.GetShopByCode(_topCallbackState.StateCode);

                if (!json.result)
                {
                    string errMsg = string.Format("登录失败，错误代码：{0}，错误信息：{1}", json.code, json.msg);
                    MessageBoxHelper.ShowMessage(errMsg, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    Loger.Error(string.Format("登录失败：{0}", errMsg));
                    return;
                }

                if (string.IsNullOrWhiteSpace(json.data))
                {
                    MessageBoxHelper.ShowMessage("登录失败请重新登录。");
                    return;
                }

                sellerSession = PayloadDecoder.DeserializePayload<Common.Models.SellerSession>(json.data);

                SearchShop(window, sellerSession);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(string.Format("登录失败，详情请查看日志文件。{0}", ex.Message));
                Loger.ErrorFormat("登录失败：{0}", ex);
            }
        }
        /// <summary>
        /// Fetches the binding-info page URL for the current account node and opens it in the
        /// browser. It checks the result flag, empty data, an empty decoded URL and a non-web URL
        /// in that order.
        /// </summary>
        private void SearchBindingInfo(Window window)
        {
            if (SyncSession.LoadCachedAccountNode() == null)
            {
                MessageBoxHelper.ShowMessage("请先登录后再查询绑定信息。");
                return;
            }

            try
            {
                var bindingInfo = ZenmetraApiService.GetNodeStatus(SyncSession.LoadCachedAccountNode());

                if (!bindingInfo.result)
                {
                    string errMsg = string.Format("查询绑定信息失败，错误代码：{0}，错误信息：{1}", bindingInfo.code, bindingInfo.msg);
                    MessageBoxHelper.ShowMessage(errMsg, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    Loger.Error(string.Format("查询绑定信息失败：{0}", errMsg));
                    return;
                }

                if (string.IsNullOrWhiteSpace(bindingInfo.data))
                {
                    MessageBoxHelper.ShowMessage("查询绑定信息失败，返回数据为空。", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                var bindingUrl = PayloadDecoder.DeserializePayload<string>(bindingInfo.data);

                if (string.IsNullOrEmpty(bindingUrl))
                {
                    MessageBoxHelper.ShowMessage("未查询到绑定信息。");
                    return;
                }

                if (!IsWebUrl(bindingUrl))
                {
                    MessageBoxHelper.ShowMessage("查询绑定信息失败，绑定信息页面地址无效。", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (ShellLauncher.TryStartProcess(bindingUrl))
                {
                    IsEnabledOpen = false;
                    OpenContent = "已打开绑定信息页面";
                }
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowMessage("查询绑定信息失败，详情请查看日志文件。", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
                Loger.ErrorFormat("查询绑定信息失败：{0}", e);
            }
        }
        /// <summary>
        /// Links the seller session to a local shop record. An existing shop that is not deleted
        /// gets fresh credentials. Otherwise a record is added and the shop edit dialog opens to
        /// initialize it. Each path that gets past the null check closes parantWindow with
        /// DialogResult true.
        /// </summary>
        private void SearchShop(Window parantWindow, Common.Models.SellerSession sellerSession)
        {
            if (sellerSession == null)
            {
                return;
            }

            // A LoginInfo given to the constructor fixes the shop type; without one the platform
            // code is used.
            string shopType = this.LoginInfo == null ? _token : this.LoginInfo.ShopType;

            ShopLoader.ResolveShopDirectory(shopType, sellerSession.SellerNick);

            var shop = new BLL.Shop();

            var result = shop.GetBy(shopType, sellerSession.SellerNick);

            // A deleted record is treated like a missing one and goes down the add path below.
            if (result != null && !result.IsDeleted)
            {
                result.SellerId = sellerSession.UserId;
                result.SessionId = sellerSession.SessionId;
                result.RefreshTime = DateTime.Now;
                // The access token is stored DES-encrypted as ApiLicence, and the same encrypted
                // value is copied into LoginInfo below.
                result.ApiLicence = Utility.Security.EncryptDES(sellerSession.AccessToken);

                shop.Update(result);

                if (this.LoginInfo == null)
                {
                    LoginInfoCollection collection = ShopLoader.LoadShopCollection();

                    // The cached collection entry for this shop is reused when present; otherwise
                    // one is built from the updated record.
                    this.LoginInfo = collection[result.ShopType, result.ShopIdent] ?? new LoginInfo(result);
                }

                this.LoginInfo.ApiLicence = result.ApiLicence;
                this.LoginInfo.RefreshTime = result.RefreshTime;
                this.LoginInfo.SessionKey = sellerSession.AccessToken;
                this.LoginInfo.SessionId = sellerSession.SessionId;

                parantWindow.DialogResult = true;
                parantWindow.Close();
                return;
            }

            // A deleted record still provides the starting values, so its stored fields carry over
            // into the new row.
            LoginInfo loginInfo = null;

            if (result != null)
            {
                loginInfo = new LoginInfo(result);
            }
            else
            {
                loginInfo = new LoginInfo()
                {
                    ShopType = shopType,
                    ShopIdent = sellerSession.SellerNick
                };
            }

            // Registered as the current login before its session fields are filled in, and the
            // same instance is filled afterwards.
            ShopLoader.SetCurrentLogin(loginInfo);

            loginInfo.SessionKey = sellerSession.Guid;
            loginInfo.SellerId = sellerSession.UserId;
            loginInfo.RefreshTime = DateTime.Now;
            loginInfo.ApiLicence = Utility.Security.EncryptDES(sellerSession.Guid);
            loginInfo.SessionId = sellerSession.SessionId;

            // The id returned by Add is stored on the LoginInfo so later code can reach the new
            // row.
            int shopId = shop.Add(loginInfo);
            loginInfo.ShopId = shopId;

            this.LoginInfo = loginInfo;

            // Initialize mode lets the user complete the new shop's details before the login
            // finishes.
            ShopEdit buildShopWindow = new ShopEdit(ActionType.Initialize, loginInfo);
            buildShopWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            bool? isOpened = buildShopWindow.ShowDialog();

            // On a true result the shop is reloaded so LoginInfo picks up the edited values,
            // keeping only the session key from the earlier object.
            if (isOpened == true)
            {
                var shopInfo = shop.GetBy(loginInfo.ShopType, loginInfo.ShopIdent);

                this.LoginInfo = new LoginInfo(shopInfo);
                this.LoginInfo.SessionKey = loginInfo.SessionKey;
            }

            // Runs whatever the edit dialog returned, so the login dialog still reports success.
            parantWindow.DialogResult = true;
            parantWindow.Close();
        }
        #endregion
    }
}
