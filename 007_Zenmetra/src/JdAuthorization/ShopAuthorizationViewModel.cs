/*
 * Drives a shop authorization window: GenerateAuthUrl builds an authorization link carrying a
 * Base64 state token and stores a fresh session key, then OpenUrl launches that link or CopyCode
 * puts it on the clipboard. Login uses the stored session key to fetch the authorized seller
 * session and passes its token to SaveAuthorization. SaveAuthorization either refreshes an
 * existing shop record or creates a new one from the shop, ship address and area lookups, then
 * closes the window with a true DialogResult. Login and SaveAuthorization share the stored
 * LoginInfo and shop ident, and Login needs GenerateAuthUrl to have run first. Paired visibility
 * properties switch the view between its unbound and bound states.
 */
using System;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm;
using log4net;
using Newtonsoft.Json;
using JdSdk.Domain.Seller.ShopSafService;
using JdSdk.Domain.Vender;
using JdSdk.domain.jingdong;
using JdSdk.request.jingdong;
using JdSdk.response.jingdong;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Helper;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using App.JdApi;
using App.ProcessLauncher;
using ApiRequests;
using AppConfigProvider;
using Clock;
using ConfigAccess;
using Dialogs;
using LoginSupport;
using RegionLookup;
using Resources2;
using Serialization;

namespace JdAuthorization
{
    /// <summary>
    /// 开放平台授权视图模型
    /// </summary>
    internal class ShopAuthorizationViewModel : ZenmetraViewModel
    {
        /// <summary>
        ///  获取授权码命令
        /// </summary>
        public DelegateCommand GetAuthCodeCommand { get; set; }


        /// <summary>
        /// 复制授权码命令
        /// </summary>
        public DelegateCommand CopyAuthCodeCommand { get; set; }

        /// <summary>
        /// 返回授权码命令
        /// </summary>
        public DelegateCommand BackAuthCodeCommand { get; set; }

        /// <summary>
        /// Takes the hosting window so that SaveAuthorization can set its DialogResult and close it
        /// once the shop is saved.
        /// </summary>
        public DelegateCommand<Window> LoginCommand { get; set; }
        private DelegateCommand<Window> _cancelCommand;
        private LoginInfo _loginInfo;
        /// <summary>
        /// Backs ShopType, which SaveAuthorization falls back to when no LoginInfo was passed in,
        /// and which a brand-new shop record is built with.
        /// </summary>
        private string _shopType;
        /// <summary>
        /// Set by Login from the decoded seller session's UserId. SaveAuthorization keys every shop
        /// lookup and new record on it.
        /// </summary>
        private string _shopIdent;

        /// <summary>
        /// Wires the commands to their steps, as the other authorization view models do, and starts
        /// on the unbound view. loginInfo is the shop being re-authorized, or null for a new shop.
        /// </summary>
        public ShopAuthorizationViewModel(LoginInfo loginInfo)
        {
            // Stored before anything else. While it stays null, Login skips the same-shop check
            // and SaveAuthorization takes the shop type from the ShopType property.
            SetLoginInfo(loginInfo);
            GetAuthCodeCommand = new DelegateCommand(OpenUrl);
            CopyAuthCodeCommand = new DelegateCommand(CopyCode);
            BackAuthCodeCommand = new DelegateCommand(HiddenBtn);
            LoginCommand = new DelegateCommand<Window>(Login);
            // Lets the open-link control start enabled. Login sets it back to true whenever
            // authorization fails, so the user can try again.
            IsEnabledOpen = true;
            HiddenBtn();
        }

        public DelegateCommand<Window> GetCancelCommand()
        {
            return _cancelCommand;
        }

        public void SetCancelCommand(DelegateCommand<Window> value)
        {
            _cancelCommand = value;
        }

        /// <summary>
        /// 授权视图模型
        /// </summary>
        public LoginInfo GetLoginInfo()
        {
            return _loginInfo;
        }

        public void SetLoginInfo(LoginInfo value)
        {
            _loginInfo = value;
        }

        public string ShopType { get => _shopType; set => _shopType = value; }

        public string GetShopIdent()
        {
            return _shopIdent;
        }

        public void SetShopIdent(string value)
        {
            _shopIdent = value;
        }

        /// <summary>
        /// 授权地址
        /// </summary>
        private string _url;
        /// <summary>
        /// One logger shared by every instance, named after the declaring type.
        /// </summary>
        private readonly static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so all instances share the last address built by GenerateAuthUrl; it is only
        /// read right after being set there.
        /// </summary>
        private static object authorizeUrl;
        /// <summary>
        /// Holds the hint text that Login replaces whenever shop lookup fails or the shop does not
        /// match.
        /// </summary>
        private string _openContent;
        /// <summary>
        /// 授权提示内容
        /// </summary>
        public string OpenContent
        {
            get => _openContent;
            set
            {
                // Raises a change notification only when the value actually changes, so re-setting
                // the same text does not refresh bindings. The other bound properties below follow
                // the same rule.
                if (this._openContent != value)
                {
                    this._openContent = value;
                    this.RaisePropertyChanged("OpenContent");
                }
            }
        }
        /// <summary>
        /// Kept opposite to UnBindingVisibility: HiddenBtn, OpenUrl and CopyCode always set the two
        /// as a pair.
        /// </summary>
        private Visibility _bindingVisibility;
        /// <summary>
        /// 是否可见粘贴板内容（授权码）
        /// </summary>
        public Visibility BindingVisibility
        {
            get => _bindingVisibility;
            set
            {
                if (this._bindingVisibility != value)
                {
                    this._bindingVisibility = value;
                    this.RaisePropertyChanged("BindingVisibility");
                }
            }
        }

        private Visibility _unBindingVisibility;
        /// <summary>
        /// 判断当前是否可见未粘贴板内容
        /// </summary>
        public Visibility UnBindingVisibility
        {
            get => _unBindingVisibility;
            set
            {
                if (this._unBindingVisibility != value)
                {
                    this._unBindingVisibility = value;
                    this.RaisePropertyChanged("UnBindingVisibility");
                }
            }
        }

        private bool _isEnabledOpen;
        /// <summary>
        /// 是否可以打开授权链接
        /// </summary>
        public bool IsEnabledOpen
        {
            get => _isEnabledOpen;
            set
            {
                if (this._isEnabledOpen != value)
                {
                    this._isEnabledOpen = value;
                    this.RaisePropertyChanged("IsEnabledOpen");
                }
            }
        }

        /// <summary>
        /// All resource text in this class goes through this single lookup by numeric id.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// 隐藏btn按钮
        /// </summary>
        private void HiddenBtn()
        {
            // Resets the view to its unbound state. Because UnBindingVisibility is set to Visible
            // just before the check, the title always takes the first message.
            this.BindingVisibility = Visibility.Collapsed;
            this.UnBindingVisibility = Visibility.Visible;
            this.Title = this.UnBindingVisibility == Visibility.Visible
                ? "您还有未绑定的授权"
                : "您已经复制了授权码 。打开授权链接,注意复制账号要与交易单上的账号一致！";
        }

        /// <summary>
        /// 生成授权链接
        /// </summary>
        public void GenerateAuthUrl()
        {
            // Refreshes the shared base address before the state token is built on top of it.
            authorizeUrl = JdAuthHelper.BuildAuthorizeUrl();
            // The "N" format gives 32 hex digits with no hyphens. The same value becomes the
            // session key that Login later sends, tying the callback to this attempt.
            var uid = Guid.NewGuid().ToString("N");
            SyncSession.SetSessionKey(uid);
            // Bundles the new key, the active account's AccountId and the app key. The cast
            // assumes the active account is a Zenmetra.Common.Models.Account.
            var payload = new RequestPayload<string, long, string>(uid, ((Zenmetra.Common.Models.Account)SyncSession.GetActiveAccount()).AccountId, (string)JdAuthHelper.AppKey);
            var str = JsonConvert.SerializeObject(payload);
            var encodeByte = System.Text.Encoding.UTF8.GetBytes(str);
            // Base64 makes the JSON safe to carry as text. Every 3 bytes become 4 characters, so a
            // 60-byte JSON string gives 80 characters.
            var state = Convert.ToBase64String(encodeByte);
            // Fills the resource template with the base address and the state to form the full
            // link that OpenUrl and CopyCode use.
            _url = string.Format(GetResourceString(148464), authorizeUrl, state);
            // Runs OpenUrl right away, so generating the link also shows the notice and tries to
            // launch it.
            GetAuthCodeCommand.Execute(null);
        }

        /// <summary>
        /// 打开授权链接
        /// </summary>
        private void OpenUrl()
        {
            // _url is only set by GenerateAuthUrl, so this error shows if the link was never
            // generated.
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("授权失败，请您重新授权", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // The notice is shown before the launch and stays shown even if the launch then fails.
            MessageBoxHelper.ShowCaptionMessage(GetResourceString(146258), GetResourceString(146364));
            // When the process cannot be started, the view stays unbound, so the user can copy the
            // link instead.
            if (!ShellLauncher.TryStartProcess(_url))
            {
                return;
            }
            BindingVisibility = Visibility.Visible;
            this.UnBindingVisibility = Visibility.Collapsed;
            this.Title = BindingVisibility == Visibility.Visible
                ? "您已经复制了授权码 。打开授权链接,注意复制账号要与交易单上的账号一致！"
                : "您还有未绑定的授权";
        }

        /// <summary>
        /// 复制授权码
        /// </summary>
        private void CopyCode()
        {
            if (string.IsNullOrEmpty(_url))
            {
                MessageBoxHelper.ShowMessage("授权失败，请您重新授权", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Retries the clipboard write up to 10 times, 100 ms apart, because Clipboard.SetText
            // throws when another process holds the clipboard. After ten failures, about one
            // second in all, it returns with no message and the view unchanged.
            for (var i = 0; 10 > i; i++)
            {
                try
                {
                    Clipboard.SetText(_url);
                    MessageBoxHelper.ShowCaptionMessage(GetResourceString(146376), GetResourceString(732));
                    BindingVisibility = Visibility.Visible;
                    this.UnBindingVisibility = Visibility.Collapsed;
                    this.Title = BindingVisibility == Visibility.Visible
                        ? "您已经复制了授权码 。打开授权链接,注意复制账号要与交易单上的账号一致！"
                        : "您还有未绑定的授权";
                    // Leaves on the first success so the confirmation and view switch happen once.
                    return;
                }
                catch
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        private void Login(Window o)
        {
            // A null key means GenerateAuthUrl has not run in this session, so there is nothing to
            // ask the service about.
            if (SyncSession.GetSessionKey() == null)
            {
                MessageBoxHelper.ShowCaptionMessage(GetResourceString(146398), GetResourceString(732));
                return;
            }
            // Sends the key created in GenerateAuthUrl together with the session token to fetch
            // whatever seller session the authorization produced.
            var shopListResult = ApiRequestService.RequestApiV1(SyncSession.GetSessionKey(), SyncSession.Token);
            // A failed call re-enables the link and restores the hint text so the user can
            // authorize again. The code and message are both logged and shown.
            if (!shopListResult.result)
            {
                this.IsEnabledOpen = true;
                this.OpenContent = "请先授权，授权完成后建议至“设置”功能验证是否授权成功。请根据授权码，在复制完成后点开下面的授权链接";
                log.Error(string.Concat(GetResourceString(153646), shopListResult.code, GetResourceString(20680), shopListResult.msg));
                MessageBoxHelper.ShowCaptionMessage(string.Concat(shopListResult.code, GetResourceString(20680), shopListResult.msg), "获取店铺信息异常");
                return;
            }
            // A successful call with blank data is treated like a failure, since there is no
            // seller session to decode.
            if (string.IsNullOrWhiteSpace(shopListResult.data))
            {
                this.IsEnabledOpen = true;
                this.OpenContent = "请先授权，授权完成后建议至“设置”功能验证是否授权成功。请根据授权码，在复制完成后点开下面的授权链接";
                log.Error(GetResourceString(153496));
                MessageBoxHelper.ShowCaptionMessage(GetResourceString(109694), "获取店铺信息异常");
                return;
            }
            var loginInfo = PayloadDecoder.DeserializePayload<SellerSession>(shopListResult.data);
            // The seller's UserId, as text, becomes the shop ident used for every later lookup.
            SetShopIdent(loginInfo.UserId.ToString());
            // When re-authorizing a known shop, a different seller account is rejected, so one
            // shop's record is never overwritten with another's token.
            if (GetLoginInfo() != null && GetShopIdent() != GetLoginInfo().ShopIdent)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(146452), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                this.IsEnabledOpen = true;
                this.OpenContent = "请先授权，授权完成后建议至“设置”功能验证是否授权成功。请根据授权码，在复制完成后点开下面的授权链接";
                return;
            }
            // Hands on the access token and session id from the decoded seller session. Saving and
            // closing the window happen only past all the checks above.
            SaveAuthorization(o, loginInfo.AccessToken, loginInfo.SessionId);
        }

        /// <summary>
        /// 保存当前店铺授权信息
        /// </summary>
        private void SaveAuthorization(Window o, string accessToken, long sessionId)
        {
            // An empty ident stops here without closing the window or showing any message.
            if (GetShopIdent().Length <= 0)
            {
                return;
            }
            // An existing LoginInfo's shop type wins over the ShopType property.
            var shopType = GetLoginInfo() != null ? GetLoginInfo().ShopType : ShopType;
            ShopLoader.ResolveShopDirectory(shopType, GetShopIdent());
            Zenmetra.BLL.Shop shopBll = new Zenmetra.BLL.Shop();
            var shop = (ShopInfo)shopBll.GetBy(shopType, GetShopIdent());
            var isNewShop = false;
            // A live existing record is refreshed in place; a missing or soft-deleted one takes
            // the else branch and is saved as a new shop.
            if (shop != null && !shop.IsDeleted)
            {
                if (GetLoginInfo() == null)
                {
                    // Without a passed-in LoginInfo, the matching entry is taken from the loaded
                    // shop collection by type and ident.
                    SetLoginInfo((LoginInfo)((LoginInfoCollection)ShopLoader.LoadShopCollection())[shop.ShopType, shop.ShopIdent]);
                }
                // Shop details are fetched only when no category is stored yet, so an ordinary
                // re-authorization skips the extra API call.
                if (string.IsNullOrEmpty(shop.ShopCategory))
                {
                    GetLoginInfo().SessionKey = accessToken;
                    var result = (ShopJosResult)JdApiGateway.QueryShop(GetLoginInfo().SessionKey);
                    if (result != null)
                    {
                        GetLoginInfo().SellerId = result.VenderId ?? 0;
                        shop.SellerId = result.VenderId ?? 0;
                        shop.ShopName = result.ShopName;
                        // Missing values fall back to 0 for the seller id, ConstInfo.MySqlMaxDate
                        // for the open time and "" for the category.
                        shop.CreateTime = result.OpenTime ?? ConstInfo.MySqlMaxDate;
                        shop.ShopCategory = result.CategoryMainName ?? "";
                        if (!string.IsNullOrWhiteSpace(result.LogoUrl))
                        {
                            SaveLogoUrl(result.LogoUrl);
                        }
                    }
                }
                // Every re-authorization stores the new session id and the current time, even when
                // the details lookup was skipped.
                shop.SessionId = sessionId;
                shop.RefreshTime = DateTime.Now;
                shopBll.Update(shop);
                if (GetLoginInfo() != null)
                {
                    GetLoginInfo().ApiLicence = shop.ApiLicence;
                    GetLoginInfo().RefreshTime = shop.RefreshTime;
                }
                else
                {
                    // Still no LoginInfo at this point, so one is built from the updated record.
                    SetLoginInfo(new LoginInfo(shop));
                }
                // The new token and session id are set last so they win over any older values
                // copied from the record.
                GetLoginInfo().SessionKey = accessToken;
                GetLoginInfo().SessionId = sessionId;
            }
            else
            {
                isNewShop = true;
                LoginInfo loginInfo;
                if (shop != null)
                {
                    // A soft-deleted record is reused as the starting point, which keeps its
                    // stored fields.
                    loginInfo = new LoginInfo(shop);
                }
                else
                {
                    loginInfo = new LoginInfo { ShopType = ShopType, ShopIdent = GetShopIdent() };
                }
                // Registered as the current login before the API calls that follow use its session
                // key.
                ShopLoader.SetCurrentLogin(loginInfo);
                loginInfo.SessionKey = accessToken;
                var result = (ShopJosResult)JdApiGateway.QueryShop(loginInfo.SessionKey);
                if (result != null)
                {
                    loginInfo.SellerId = result.VenderId ?? 0;
                    loginInfo.ShopName = result.ShopName;
                    loginInfo.CreateTime = result.OpenTime ?? ConstInfo.MySqlMaxDate;
                    loginInfo.ShopCategory = result.CategoryMainName ?? "";
                    if (!string.IsNullOrWhiteSpace(result.LogoUrl))
                    {
                        SaveLogoUrl(result.LogoUrl);
                    }
                }
                var resultshipAddress = JdApiGateway.GetShipAddresses(loginInfo.SessionKey);
                if (resultshipAddress != null && resultshipAddress.Count > 0)
                {
                    // Takes the first address marked default, or the first in the list when none
                    // is. Phone fills both the mobile and phone fields, and missing values become
                    // "".
                    ShipAddressVO shipAddressisDefault = null;
                    foreach (var item in resultshipAddress)
                    {
                        if (item.IsDefault)
                        {
                            shipAddressisDefault = item;
                            break;
                        }
                    }
                    if (shipAddressisDefault == null)
                    {
                        shipAddressisDefault = resultshipAddress[0];
                    }
                    loginInfo.SenderName = shipAddressisDefault.Contact;
                    loginInfo.SenderMobile = shipAddressisDefault.Phone ?? "";
                    loginInfo.SenderPhone = shipAddressisDefault.Phone ?? "";
                    loginInfo.SenderZip = shipAddressisDefault.ZipCode ?? "";
                    loginInfo.ShopAddress = shipAddressisDefault.FullAddress ?? "";
                    loginInfo.RefreshTime = DateTime.Now;
                    // FullAreaId is a comma-separated chain of province, city and county ids. For
                    // "1,72,2819", province 1 is looked up, then city 72 among province 1's
                    // cities, then county 2819 among city 72's counties.
                    if (!string.IsNullOrWhiteSpace(shipAddressisDefault.FullAreaId))
                    {
                        var areaIdList = shipAddressisDefault.FullAreaId.Split(',');
                        long provinceId;
                        // Any id that fails to parse stops the chain at that level, and a county
                        // is looked up only when the city id parsed.
                        if (areaIdList.Length > 0 && long.TryParse(areaIdList[0], out provinceId))
                        {
                            var provinceList = JdApiGateway.GetProvinceAreaList(loginInfo.SessionKey);
                            if (provinceList != null && provinceList.Count > 0)
                            {
                                var province = provinceList.FirstOrDefault(r => r.Id == provinceId);
                                if (province != null)
                                {
                                    // The province name is normalized before it is stored, while
                                    // city and district names are stored as returned.
                                    loginInfo.ShopState = (string)RegionResolver.NormalizeName(province.Name);
                                }
                            }
                            long cityId;
                            if (areaIdList.Length > 1 && long.TryParse(areaIdList[1], out cityId))
                            {
                                var cityList = JdApiGateway.AreaCityGet(provinceId, loginInfo.SessionKey);
                                if (cityList != null && cityList.Count > 0)
                                {
                                    var city = cityList.FirstOrDefault(r => r.Id == cityId);
                                    if (city != null)
                                    {
                                        loginInfo.ShopCity = city.Name;
                                    }
                                }
                                long countyId;
                                if (areaIdList.Length > 2 && long.TryParse(areaIdList[2], out countyId))
                                {
                                    var countyList = JdApiGateway.GetCountyAreaList(cityId, loginInfo.SessionKey);
                                    if (countyList != null && countyList.Count > 0)
                                    {
                                        var district = countyList.FirstOrDefault(r => r.Id == countyId);
                                        if (district != null)
                                        {
                                            loginInfo.ShopDistrict = district.Name;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                loginInfo.SessionId = sessionId;
                // Add returns the new record's id, which ties the LoginInfo to the saved row.
                loginInfo.ShopId = shopBll.Add(loginInfo);
                SetLoginInfo(loginInfo);
                var shopEdit = new ShopEdit(ActionType.Initialize, loginInfo);
                shopEdit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Only a confirmed edit dialog goes on to reload the record and set up provider
                // templates. A cancelled one still reaches the close below.
                if (shopEdit.ShowDialog() == true)
                {
                    var model = (ShopInfo)shopBll.GetBy(loginInfo.ShopType, loginInfo.ShopIdent);
                    // Rebuilt from the stored record so edits made in the dialog are included; the
                    // access token is then carried over onto it.
                    SetLoginInfo(new LoginInfo(model));
                    GetLoginInfo().SessionKey = loginInfo.SessionKey;
                    try
                    {
                        var getAddressRequest = new LdopAlphaProviderSignSuccessInfoGetRequest();
                        getAddressRequest.VenderCode = GetLoginInfo().SellerId.ToString();
                        // Asks the platform which logistics providers this seller has signed with,
                        // using the seller id as vendor code.
                        var getAddressResult = ((JdSdk.DefaultJdClient)JdAuthHelper.GetJdClient()).Execute<LdopAlphaProviderSignSuccessInfoGetResponse>(getAddressRequest, GetLoginInfo().SessionKey);
                        if (getAddressResult.IsError)
                        {
                            log.ErrorFormat(GetResourceString(153818), getAddressResult.ZhErrMsg);
                        }
                        else if (getAddressResult.ResultInfo.Data != null && getAddressResult.ResultInfo.Data.Any())
                        {
                            MessageBoxHelper.ShowCaptionMessage(string.Format(GetResourceString(153914), GetLoginInfo().ShopName, getAddressResult.ResultInfo.Data.Count), GetResourceString(153978));
                            // One template is attempted per signed provider, and the user is then
                            // asked whether to store this shop's id under a config key.
                            getAddressResult.ResultInfo.Data.ForEach(CreateProviderTemplate);
                            if (MessageBoxHelper.ShowMessage(string.Format(GetResourceString(153994), GetLoginInfo().ShopName), GetResourceString(154050), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                AppConfigHelper.SaveConfig(GetResourceString(24094), GetLoginInfo().ShopId.ToString());
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception in this setup is only logged, so the new shop is kept and
                        // the window still closes.
                        log.ErrorFormat(GetResourceString(154070), ex);
                    }
                }
            }
            if (isNewShop)
            {
                // A new shop, confirmed or not, opens the template manager as a non-modal window.
                TemplateManage tm = new TemplateManage();
                tm.Show();
            }
            // WPF only allows DialogResult on a window opened with ShowDialog, so the window
            // passed to LoginCommand must be shown that way.
            o.DialogResult = true;
            o.Close();
        }

        /// <summary>
        /// 保存店铺图标地址
        /// </summary>
        private void SaveLogoUrl(string logoUrl)
        {
            Zenmetra.BLL.AppConfig appConfig = new Zenmetra.BLL.AppConfig();
            // One global entry under the "Framework" key holds the logo address, with ShopId 0, so
            // the last saved shop's logo replaces any earlier one.
            var config = (AppConfigInfo)appConfig.GetByKey("Framework");
            if (config != null)
            {
                // Writes only when the address changed, avoiding a needless update.
                if (!config.CValue.Equals(logoUrl))
                {
                    config.CValue = logoUrl;
                    appConfig.Update(config);
                }
            }
            else
            {
                config = new AppConfigInfo();
                config.CKey = "Framework";
                config.CValue = logoUrl;
                config.ShopId = 0;
                appConfig.Add(config);
            }
        }

        /// <summary>
        /// 按服务商生成面单模板
        /// </summary>
        private static void CreateProviderTemplate(SignSuccessQuery item)
        {
            // A provider code with no matching template name gives a blank result and is skipped.
            var templateName = CNTemplateHelper.ConverterJdTemplateName(item.ProviderCode);
            if (!string.IsNullOrWhiteSpace(templateName))
            {
                CNTemplateHelper.CreateTemplate(templateName, "", MdType.JdDzmd);
            }
        }
    }
}
