/*
 * Runs a two-stage Taobao shop login in a WPF window. Init asks a remote service for login data,
 * stores its token as the SyncSession app key, wraps token, secret and a timestamp into a Base64
 * state, and opens the resulting authorization URL in a browser. The paired visibility properties
 * switch the view between the shop-login panel and the authorization panel. Login then exchanges
 * the app key for a seller session, checks the seller nick against the expected shop and hands off
 * to LoadShop. LoadShop updates or creates the stored shop record, stamps the session credentials
 * on LoginInfo and closes the window with a true DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Services;
using Zenmetra.Views;
using Zenmetra.Helper;
using Newtonsoft.Json;
using log4net;
using Top.Api.Domain;
using Top.Api.Response;
using Top.Api.Request;
using App.ProcessLauncher;
using AppState;
using Clock;
using ConfigAccess;
using Dialogs;
using Gateway;
using LoginSupport;
using MachineCodeStore;
using Persistence;
using PddServices;
using Serialization;
using TradeSync4;
using CainiaoWaybillApi;

namespace Zenmetra.ViewModels {
    public class LoginTaoBaoV2ViewModel : ZenmetraViewModel {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Properties
        /// <summary>
        /// Authorization URL assigned only by Init; GetAuthCode and CopyAuthCode refuse to run
        /// while it is null or empty.
        /// </summary>
        private string _url;
        /// <summary>
        /// Set to the re-authorize caption after every failed Login attempt; like the other
        /// properties here, it raises PropertyChanged only when the value actually changes.
        /// </summary>
        private string openContent;
        public string OpenContent {
            get { return openContent; }
            set {
                if (openContent != value) {
                    openContent = value;
                    RaisePropertyChanged("OpenContent");
                }
            }
        }
        /// <summary>
        /// BindingVisibility and UnBindingVisibility are always set as an opposite pair.
        /// BindingVisibility Visible means the authorization panel is showing.
        /// </summary>
        private Visibility _BindingVisibility;

        public Visibility BindingVisibility {
            get { return _BindingVisibility; }
            set {
                if (_BindingVisibility != value) {
                    _BindingVisibility = value;
                    RaisePropertyChanged("BindingVisibility");
                }
            }
        }
        private Visibility _UnBindingVisibility;

        public Visibility UnBindingVisibility {
            get { return _UnBindingVisibility; }
            set {
                if (_UnBindingVisibility != value) {
                    _UnBindingVisibility = value;
                    RaisePropertyChanged("UnBindingVisibility");
                }
            }
        }
        /// <summary>
        /// Cleared while Login is waiting on the session request. Each failure path sets it back to
        /// true; the success path leaves it false because the window closes.
        /// </summary>
        private bool _isEnabledOpen;

        public bool IsEnabledOpen {
            get { return _isEnabledOpen; }
            set {
                if (_isEnabledOpen != value) {
                    _isEnabledOpen = value;
                    RaisePropertyChanged("IsEnabledOpen");
                }
            }
        }
        private string ShopName;
        /// <summary>
        /// Created anew on each Login call and closed on both outcomes of the session request.
        /// </summary>
        private ProgressWindow progressWindow;
        /// <summary>
        /// May be null, meaning no particular shop is expected. LoadShop fills it in from the
        /// stored record or from a newly created one.
        /// </summary>
        private LoginInfo _loginInfo;
        public DevExpress.Mvvm.DelegateCommand GetAuthCodeCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand CopyAuthCodeCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand BackAuthCodeCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand<Window> LoginCommand { get; set; }
        public DevExpress.Mvvm.DelegateCommand< Window> WindowCloseCommand { get; set; }
        public LoginInfo LoginInfo
        {
            get { return _loginInfo; }
            set { _loginInfo = value; }
        }
        /// <summary>
        /// Used as the shop type only when LoginInfo is null, that is, when a shop is being logged
        /// in without a prior record.
        /// </summary>
        public string ShopType { get; set; }
        public string SellerNick { get; set; }
        /// <summary>
        /// Taken from the seller session in Login; LoadShop uses it as the user id in the Top call
        /// log parameters and on a newly created login.
        /// </summary>
        private string SubUserNick { get; set; }
        #endregion

        /// <summary>
        /// A null loginInfo is accepted. BackAuthCode is called last so the window opens on the
        /// shop-login panel.
        /// </summary>
        public LoginTaoBaoV2ViewModel(LoginInfo loginInfo) {
            LoginInfo = loginInfo;
            GetAuthCodeCommand = new DevExpress.Mvvm.DelegateCommand(GetAuthCode);
            CopyAuthCodeCommand = new DevExpress.Mvvm.DelegateCommand(CopyAuthCode);
            BackAuthCodeCommand = new DevExpress.Mvvm.DelegateCommand(BackAuthCode);
            LoginCommand = new DevExpress.Mvvm.DelegateCommand<Window>(Login);
            IsEnabledOpen = true;
            BackAuthCode();
        }
        #region CommandMethod
        /// <summary>
        /// Returns the view to the shop-login panel. UnBindingVisibility has just been made
        /// Visible, so the title always becomes the shop-login text.
        /// </summary>
        private void BackAuthCode() {
            BindingVisibility = Visibility.Collapsed;
            UnBindingVisibility = Visibility.Visible;
            Title = UnBindingVisibility == Visibility.Visible ? "登录淘宝店铺" : "获取淘宝授权";
        }

        /// <summary>
        /// Must run before any of the commands do anything useful: it sets the SyncSession app key
        /// that Login requires and the _url that GetAuthCode and CopyAuthCode require. Every
        /// exception is logged and swallowed, so a failed Init leaves both unset.
        /// </summary>
        public void Init() {
            try {
                string machineCode = RegistryMachineCode.NewGuidString();
                ApiResult<string> response = ZenmetraApiService.GetDeliveryTemplate(machineCode);
                // A failed request shows the service message and stops before any state is set.
                if (!response.result) {
                    MessageBoxHelper.ShowMessage(string.Format("初始化失败，[{0}]", response.msg), "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                var loginInfo = PayloadDecoder.DeserializePayload<TaobaoLoginInfo>(response.data);
                // Stores the token where Login later checks it; Login treats a null app key as "no
                // authorization yet".
                SyncSession.SetAppKey(loginInfo.Token);
                // The state carries exactly three keys: the token, a secret made by joining the
                // session key with the assembly version, and the current local time as a
                // timestamp.
                string state = JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "Token", loginInfo.Token },
                    { "Secret", string.Format("{0}{1}", TradeSyncService.GetSessionKey(), StartupHelper.AssemblyVersion) },
                    { "Expire", Zenmetra.Utility.Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow()) }
                });
                // The state JSON travels as Base64 of its UTF-8 bytes; for example, the JSON text
                // {} would encode to e30=.
                string _state = Convert.ToBase64String(Encoding.UTF8.GetBytes(state));
                try {
                    // Decodes the state straight back into TopCallbackState to confirm it parses;
                    // a null result shows an error and stops Init.
                    TopCallbackState result = JsonConvert.DeserializeObject<TopCallbackState>(Encoding.UTF8.GetString(Convert.FromBase64String(_state)));
                    if (result == null) {
                        MessageBoxHelper.ShowMessage("解析连接失败", "", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                } catch (Exception ex) {
                    MessageBoxHelper.ShowMessage("解析连接失败", "", MessageBoxButton.OK, MessageBoxImage.Error);
                    log.ErrorFormat("解析连接失败{0}", ex.Message);
                }
                _url = string.Format("{0}pages/base/login?state={1}", loginInfo.LoginUrl, _state);
                // A URL containing that marker text, or an empty state, is logged and reported,
                // and the browser is not opened.
                if (_url.Contains("sws.example") || string.IsNullOrWhiteSpace(_state)) {
                    log.ErrorFormat("打开未登录的淘宝失败[LoginUrl:{0}]", loginInfo.LoginUrl);
                    MessageBoxHelper.ShowMessage(string.Format("打开未登录的淘宝失败，[{0}]", _url), "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Runs GetAuthCode immediately, so a successful Init opens the browser without the
                // user pressing anything.
                GetAuthCodeCommand.Execute(null);
            } catch (Exception ex) {
                log.ErrorFormat("{0}异常", ex);
            }
        }
        /// <summary>
        /// 获取授权码
        /// </summary>
        private void GetAuthCode() {
            // Opens the authorization URL in the default browser after telling the user which shop
            // to log in to.
            if (string.IsNullOrEmpty(_url)) {
                MessageBoxHelper.ShowMessage("请打开已登录的淘宝", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            string message = "请在浏览器中完成淘宝授权";
            // When a particular shop is expected, the prompt names it so the user logs in to the
            // right account.
            if (LoginInfo != null) {
                message = string.Format("请在浏览器中登录店铺[{0}]完成授权", LoginInfo.ShopName);
            }
            MessageBoxHelper.ShowCaptionMessage(message, "提示");
            // If the process cannot be started, the panels stay as they are and the user can retry
            // or copy the URL instead.
            if (!ShellLauncher.TryStartProcess(_url)) {
                return;
            }
            // Switches to the authorization panel; the title resolves to the authorization text
            // because BindingVisibility was just made Visible.
            BindingVisibility = Visibility.Visible;
            UnBindingVisibility = Visibility.Collapsed;
            Title = BindingVisibility == Visibility.Visible ? "获取淘宝授权" : "登录淘宝店铺";
        }

        /// <summary>
        /// Copies the authorization URL for manual pasting. The clipboard can be held by another
        /// process, so each failed attempt waits 100 ms and retries, up to 10 attempts (about one
        /// second). If all 10 fail, nothing is shown and the panels do not change.
        /// </summary>
        private void CopyAuthCode() {
            if (string.IsNullOrEmpty(_url)) {
                MessageBoxHelper.ShowMessage("请打开已登录的淘宝", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            for (int i = 0; i < 10; i++) {
                try {
                    // The "UnicodeText" format name places the URL as plain Unicode text.
                    Clipboard.SetData("UnicodeText", _url);
                    MessageBoxHelper.ShowCaptionMessage("授权地址已复制到剪贴板", "");
                    BindingVisibility = Visibility.Visible;
                    UnBindingVisibility = Visibility.Collapsed;
                    Title = BindingVisibility == Visibility.Visible ? "获取淘宝授权" : "登录淘宝店铺";
                    return;
                } catch {
                    Thread.Sleep(100);
                }
            }
        }
        /// <summary>
        /// 登录
        /// </summary>
        private void Login(Window c) {
            // Exchanges the app key from Init for a seller session. A mismatched seller or a
            // failed request re-enables the button and changes its caption to re-authorize.
            // Exceptions from LoadShop are caught here, logged and shown.
            if (SyncSession.GetAppKey() == null) {
                MessageBoxHelper.ShowCaptionMessage("尚未获取授权信息", "");
                return;
            }
            IsEnabledOpen = false;
            progressWindow = new ProgressWindow("正在加载数据...");
            progressWindow.Show();
            // The payload of this request is decoded below as a SellerSession.
            ApiResult<string> response = ZenmetraApiService.GetItemImages(SyncSession.Token, SyncSession.GetAppKey());
            if (!response.result) {
                progressWindow.Close();
                IsEnabledOpen = true;
                OpenContent = "重新授权";
                log.Error("获取登录信息失败:" + response.code + response.msg);
                MessageBoxHelper.ShowCaptionMessage(response.code + response.msg, "错误");
                return;
            }
            SellerSession session = PayloadDecoder.DeserializePayload<SellerSession>(response.data);
            progressWindow.Close();
            long userId = session.UserId;
            SellerNick = session.SellerNick;
            SubUserNick = session.SubTaobaoUserNick;
            // Accepts the session when no shop is expected, or when the seller nick equals the
            // expected ShopIdent. For example, if "shopA" is expected but the browser was logged
            // in as "shopB", the user gets the warning below and must authorize again.
            if (LoginInfo == null || SellerNick == LoginInfo.ShopIdent) {
                try {
                    LoadShop(c, session.AccessToken, session.SessionId, userId, session.Token);
                } catch (Exception ex) {
                    log.InfoFormat("登录({0})异常{1}", SellerNick, ex);
                    IsEnabledOpen = true;
                    OpenContent = "重新授权";
                    MessageBoxHelper.ShowCaptionMessage(ex.Message, "错误");
                }
                return;
            }
            MessageBoxHelper.ShowMessage("请打开已登录的淘宝", "", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            IsEnabledOpen = true;
            OpenContent = "重新授权";
        }

        /// <summary>
        /// Completes a login after the session is accepted. It decrypts the app keys, refreshes or
        /// creates the stored shop, copies the session credentials onto LoginInfo, warns about
        /// other shops authorized by the same seller, checks the account version and then closes
        /// the window. Exceptions that escape reach Login's catch.
        /// </summary>
        private void LoadShop(Window c, string accessToken, long sessionId, long userId, string token) {
            if (string.IsNullOrWhiteSpace(SellerNick)) {
                MessageBoxHelper.ShowCaptionMessage("未获取到卖家昵称", "错误");
                return;
            }
            string shopType = LoginInfo != null ? LoginInfo.ShopType : this.ShopType;
            // Called with the resolved shop type and seller nick before any key or record lookup.
            ShopLoader.ResolveShopDirectory(shopType, SellerNick);
            // The payload of this request is decoded below as the TaobaoKey holding AppKey,
            // AppSecret and UpdateTime.
            ApiResult<string> keyResult = ZenmetraApiService.GetAfterSaleList(SyncSession.Token, token);
            if (!keyResult.result) {
                MessageBoxHelper.ShowCaptionMessage(keyResult.code + keyResult.msg, "错误");
                return;
            }
            TaobaoKey taobaoKey = PayloadDecoder.DeserializePayload<TaobaoKey>(keyResult.data);
            // AppSecret is decrypted with the first 8 characters of the token and the next 8. A
            // token shorter than 16 characters makes Substring throw, and Login's catch around
            // LoadShop logs that and shows its message.
            taobaoKey.AppSecret = Security.Decrypt(taobaoKey.AppSecret, SyncSession.Token.Substring(0, 8), SyncSession.Token.Substring(8, 8));
            Zenmetra.BLL.Shop shopBll = new Zenmetra.BLL.Shop();
            // Looks up the stored shop by type and seller nick. A missing record or one marked
            // deleted takes the new-shop branch.
            ShopInfo shopInfo = shopBll.GetBy(shopType, SellerNick);
            // Shared log parameters passed with every Top API call below.
            TopUseLogParams logParams = new TopUseLogParams();
            logParams.UserID = SubUserNick;
            logParams.UserIP = SyncSession.FetchResponseBody();
            logParams.Ati = TradeSyncService.GetSessionKey();
            bool isNewShop = false;
            if (shopInfo != null && !shopInfo.IsDeleted) {
                // Without an expected shop, the login is taken from the loaded shop collection by
                // the record's type and ident.
                if (LoginInfo == null) {
                    LoginInfo = ShopLoader.LoadShopCollection()[shopInfo.ShopType, shopInfo.ShopIdent];
                }
                // Shop details are refreshed only while the category is empty. A failure here is
                // only logged and the login continues. If no category matches, it stays empty, so
                // the next login tries again.
                if (string.IsNullOrEmpty(shopInfo.ShopCategory)) {
                    try {
                        LoginInfo.SessionKey = accessToken;
                        // A seller id that is already set is kept; only an unset id (0) is filled,
                        // and only with a positive session id.
                        if (LoginInfo.SellerId == 0L && userId > 0L) {
                            LoginInfo.SellerId = userId;
                        }
                        Top.Api.Domain.Shop shop = (Top.Api.Domain.Shop)TBShopReptile.GetTaoBaoShopInfo(LoginInfo.ShopIdent, taobaoKey.AppKey, taobaoKey.AppSecret, taobaoKey.UpdateTime);
                        if (shop != null) {
                            // An empty creation date becomes DateTime.MinValue on this path.
                            shopInfo.CreateTime = string.IsNullOrEmpty(shop.Created) ? DateTime.MinValue : Convert.ToDateTime(shop.Created);
                            long cid = shop.Cid;
                            ShopcatsListGetRequest catsRequest = new ShopcatsListGetRequest();
                            catsRequest.Fields = "cid,name";
                            // Fetches the shop category list and keeps the name of the first entry
                            // whose Cid equals the shop's Cid.
                            ShopcatsListGetResponse catsResponse = ShopSyncService.SharedStore.Execute<ShopcatsListGetResponse>(catsRequest, logParams);
                            if (!catsResponse.IsError) {
                                foreach (ShopCat cat in catsResponse.ShopCats) {
                                    if (cat.Cid == cid) {
                                        shopInfo.ShopCategory = cat.Name;
                                        break;
                                    }
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(shop.PicPath)) {
                                string logoUrl = "https://logo.taobao.com/shop-logo" + shop.PicPath;
                                Zenmetra.BLL.AppConfig appConfig = new Zenmetra.BLL.AppConfig();
                                // There is a single global ShopLogo entry with ShopId 0. It is
                                // added if missing and rewritten only when the URL differs, so the
                                // most recently refreshed shop's logo wins.
                                AppConfigInfo config = appConfig.GetByKey("ShopLogo");
                                if (config == null) {
                                    config = new AppConfigInfo();
                                    config.CKey = "ShopLogo";
                                    config.CValue = logoUrl;
                                    config.ShopId = 0;
                                    appConfig.Add(config);
                                } else if (!config.CValue.Equals(logoUrl)) {
                                    config.CValue = logoUrl;
                                    appConfig.Update(config);
                                }
                            }
                        }
                    } catch (Exception ex) {
                        log.Error("刷新店铺信息异常:" + ex);
                    }
                }
                // Session details are stamped on the in-memory login, when there is one, and on
                // the stored record before the update.
                if (LoginInfo != null) {
                    LoginInfo.SellerId = userId;
                    LoginInfo.IsOnline = true;
                }
                shopInfo.SellerId = userId;
                shopInfo.SessionId = sessionId;
                shopInfo.RefreshTime = DateTime.Now;
                // Stores the session token DES-encrypted; the plain token is placed on
                // LoginInfo.Token near the end of LoadShop.
                shopInfo.ApiLicence = Security.EncryptDES(token);
                shopBll.Update(shopInfo);
                // Keeps the in-memory login in step with the updated record, or builds one from
                // that record when no login exists yet.
                if (LoginInfo != null) {
                    LoginInfo.ApiLicence = shopInfo.ApiLicence;
                    LoginInfo.RefreshTime = shopInfo.RefreshTime;
                } else {
                    LoginInfo = new LoginInfo(shopInfo);
                    LoginInfo.IsOnline = true;
                }
            } else {
                // New-shop path. A deleted record is reused as the template for the login;
                // otherwise a login is built from the shop type property and the seller nick.
                isNewShop = true;
                LoginInfo login;
                if (shopInfo != null) {
                    login = new LoginInfo(shopInfo);
                } else {
                    login = new LoginInfo();
                    login.ShopType = this.ShopType;
                    login.ShopIdent = SellerNick;
                }
                // The login is registered as the current login before the Top calls below are
                // made.
                ShopLoader.SetCurrentLogin(login);
                login.SessionKey = accessToken;
                login.SubTaobaoUserNick = SubUserNick;
                // Unlike the existing-shop refresh, this fetch has no local try, so a failure here
                // ends LoadShop and reaches Login's catch.
                Top.Api.Domain.Shop shop = (Top.Api.Domain.Shop)TBShopReptile.GetTaoBaoShopInfo(login.ShopIdent, taobaoKey.AppKey, taobaoKey.AppSecret, taobaoKey.UpdateTime);
                if (shop != null) {
                    login.SellerId = userId;
                    login.ShopUrl = string.Format("https://shop{0}.taobao.com", shop.Sid);
                    login.ShopName = shop.Title;
                    // An empty creation date becomes ConstInfo.MySqlMaxDate on this path.
                    login.CreateTime = string.IsNullOrEmpty(shop.Created) ? ConstInfo.MySqlMaxDate : Convert.ToDateTime(shop.Created);
                    long cid = shop.Cid;
                    ShopcatsListGetRequest catsRequest = new ShopcatsListGetRequest();
                    catsRequest.Fields = "cid,name";
                    ShopcatsListGetResponse catsResponse = ShopSyncService.SharedStore.Execute<ShopcatsListGetResponse>(catsRequest, logParams);
                    if (!catsResponse.IsError) {
                        foreach (ShopCat cat in catsResponse.ShopCats) {
                            if (cat.Cid == cid) {
                                login.ShopCategory = cat.Name;
                                break;
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(shop.PicPath)) {
                        string logoUrl = "https://logo.taobao.com/shop-logo" + shop.PicPath;
                        Zenmetra.BLL.AppConfig appConfig = new Zenmetra.BLL.AppConfig();
                        AppConfigInfo config = appConfig.GetByKey("ShopLogo");
                        if (config == null) {
                            config = new AppConfigInfo();
                            config.CKey = "ShopLogo";
                            config.CValue = logoUrl;
                            config.ShopId = 0;
                            appConfig.Add(config);
                        } else if (!config.CValue.Equals(logoUrl)) {
                            config.CValue = logoUrl;
                            appConfig.Update(config);
                        }
                    }
                }
                LogisticsAddressSearchRequest addressRequest = new LogisticsAddressSearchRequest();
                // Looks up the seller's addresses with the session key. An error or an empty list
                // leaves the sender fields and RefreshTime as the login already had them.
                LogisticsAddressSearchResponse addressResponse = ShopSyncService.SharedStore.ExecuteWithSession<LogisticsAddressSearchResponse>(addressRequest, login.SessionKey, logParams);
                if (!addressResponse.IsError) {
                    List<AddressResult> addresses = addressResponse.Addresses;
                    if (addresses != null && addresses.Count > 0) {
                        AddressResult address = null;
                        foreach (AddressResult item in addresses) {
                            // The default address is preferred; without one, the first address in
                            // the list is used.
                            if (item.GetDef) {
                                address = item;
                                break;
                            }
                        }
                        if (address == null) {
                            address = addresses[0];
                        }
                        login.SenderName = address.ContactName;
                        login.SenderMobile = address.MobilePhone ?? "";
                        login.SenderPhone = address.Phone ?? "";
                        login.SenderZip = address.ZipCode ?? "";
                        login.ShopState = address.Province ?? "";
                        login.ShopCity = address.City ?? "";
                        login.ShopDistrict = address.Country ?? "";
                        login.ShopAddress = address.Addr ?? "";
                        login.RefreshTime = DateTime.Now;
                    }
                }
                login.ApiLicence = Security.EncryptDES(token);
                login.SessionId = sessionId;
                // Add returns the new record's id, which becomes the login's ShopId.
                login.ShopId = shopBll.Add(login);
                LoginInfo = login;
                // Opens the shop editor for initial setup. Only when the user confirms is the
                // saved record reloaded and LoginInfo rebuilt from it, keeping the session key.
                ShopEdit shopEdit = new ShopEdit(ActionType.Initialize, login);
                shopEdit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                if (shopEdit.ShowDialog() == true) {
                    ShopInfo savedShop = shopBll.GetBy(login.ShopType, login.ShopIdent);
                    LoginInfo = new LoginInfo(savedShop);
                    LoginInfo.SessionKey = login.SessionKey;
                    WaybillPrinter waybillPrinter = new WaybillPrinter();
                    string[] cpCodes = new string[] {
                        "CP01", "CP02", "CP03", "CP04", "CP05", "CP06",
                        "CP07", "CP08", "CP09", "CP10", "CP11", "CP12",
                        "CP13", "CP14", "CP15", "CP16", "CP17", "CP18"
                    };
                    // Queries each code in the fixed list for waybill subscriptions and keeps the
                    // codes that return at least one, in list order. For example, if only CP03 and
                    // CP10 return entries, the list is [CP03, CP10] and the message reports 2.
                    List<string> subscribedCodes = cpCodes
                        .Select(cpCode => new
                        {
                            dlyCrop = cpCode,
                            waybillApplySubscriptionInfo = waybillPrinter.GetWaybillSubscriptionsForLogin(cpCode, LoginInfo)
                        })
                        .Where(item => item.waybillApplySubscriptionInfo != null && item.waybillApplySubscriptionInfo.Count > 0)
                        .Select(item => item.dlyCrop)
                        .ToList();
                    if (subscribedCodes.Count > 0) {
                        MessageBoxHelper.ShowCaptionMessage(string.Format("店铺[{0}]已开通{1}个电子面单服务", LoginInfo.ShopName, subscribedCodes.Count), "提示");
                        subscribedCodes.ForEach(cpCode => {
                            // A template is created only for codes that the converter maps to a
                            // non-blank name.
                            string templateName = CNTemplateHelper.ConverterTemplateName(cpCode);
                            if (!string.IsNullOrWhiteSpace(templateName)) {
                                CNTemplateHelper.CreateTemplate(templateName, "", MdType.DzMd);
                            }
                        });
                        // The default-shop prompt appears only when at least one subscription was
                        // found.
                        if (MessageBoxHelper.ShowMessage(string.Format("是否将店铺[{0}]设为默认店铺？", LoginInfo.ShopName), "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                            AppConfigHelper.SaveConfig("DefaultShopId", LoginInfo.ShopId.ToString());
                        }
                    }
                }
                // Adds the login to the loaded collection. If the editor was cancelled, this is
                // the login as first added, not a reloaded one.
                ShopLoader.LoadShopCollection().PushOne(LoginInfo);
            }
            // Called before the token and keys below are copied onto LoginInfo.
            TradeSyncService.StartLoginCall(LoginInfo);
            LoginInfo.Token = token;
            LoginInfo.SessionKey = accessToken;
            LoginInfo.SessionId = sessionId;
            LoginInfo.AppKey = taobaoKey.AppKey;
            LoginInfo.AppSecret = taobaoKey.AppSecret;
            LoginInfo.UpdateTime = taobaoKey.UpdateTime;
            log.InfoFormat("AppKey:{0},ShopIdent:{1}", LoginInfo.AppKey, LoginInfo.ShopIdent);
            try {
                StringBuilder sb = new StringBuilder();
                // Looks for other Taobao logins that share this seller id, skipping the current
                // ShopId. For example, two other such shops produce a two-line list that is
                // logged, and one "repeat authorization" notice is shown. Errors here are only
                // logged.
                List<LoginInfo> loginList = ShopLoader.LoadShopCollection().GetListBySellerId(LoginInfo.SellerId);
                IEnumerable<LoginInfo> taobaoLogins = loginList.Where(l => l.IsTaoBao);
                if (taobaoLogins != null && taobaoLogins.Count() > 0) {
                    foreach (LoginInfo _login in taobaoLogins) {
                        if (LoginInfo.ShopId == _login.ShopId) continue;
                        if (sb.Length <= 0) {
                            sb.Append("已授权店铺:");
                        }
                        sb.AppendFormat("\r\n{0}[{1}]", Zenmetra.Models.ShopTypeInfo.ShopType2Cn(_login.ShopType), _login.ShopIdent);
                    }
                }
                if (sb.Length > 0) {
                    log.ErrorFormat("重复授权账户\r\n{0}", sb);
                    MessageBoxHelper.ShowCaptionMessage("重复授权", "该账户已授权，原授权失效");
                }
            } catch (Exception ex) {
                log.ErrorFormat("重复授权检查异常{0}", ex);
            }
            try {
                // The version lookup is optional: a failed request is logged and an exception is
                // caught and logged.
                ApiResult<string> versionResult = ZenmetraApiService.GetPromotionList(SyncSession.Token, LoginInfo.Token);
                if (!versionResult.result) {
                    log.Error(string.Format("获取版本信息失败[{0}]{1}", LoginInfo.ShopIdent, versionResult.code + versionResult.msg));
                    return;
                }
                TaobaoUserVersion version = PayloadDecoder.DeserializePayload<TaobaoUserVersion>(versionResult.data);
                // A missing payload or a version below 1 leaves IsAdvance unchanged.
                if (version == null || version.Version < 1) {
                    return;
                }
                // IsAdvance is true only for version exactly 15 whose ExpireTime is later than the
                // current local timestamp. Version 15 with an expiry already passed gives false.
                LoginInfo.IsAdvance = version.Version == 15 && version.ExpireTime > Zenmetra.Utility.Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow());
                if (LoginInfo.IsAdvance) {
                    // The shared ShopSyncService flag is set only when IsAdvance is true; nothing
                    // here clears it.
                    ShopSyncService.IsAdvance = LoginInfo.IsAdvance;
                    LoginInfo.ExprieTime = version.ExpireTime;
                    LoginInfo.CustomService = "";
                }
            } catch (Exception ex) {
                log.ErrorFormat("获取版本信息异常{0}", ex);
            }
            // Only a newly created shop opens the template manager after login.
            if (isNewShop) {
                TemplateManage templateManage = new TemplateManage();
                templateManage.Show();
            }
            // Setting DialogResult requires the window to have been opened with ShowDialog; WPF
            // throws otherwise. A true result tells the caller the login succeeded.
            c.DialogResult = true;
            c.Close();
        }
        #endregion
    }
}
