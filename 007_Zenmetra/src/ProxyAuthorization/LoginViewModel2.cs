/*
 * Runs an authorization-code login for a shop and saves the resulting shop record.
 * GenerateAuthCode makes a fresh session key and stores it in SyncSession. It packs that key, the
 * active account id and the app key into a base64 JSON request on ProxyUrl. The user opens or
 * copies that URL, then Login asks ApiRequestService for the result tied to the session key and
 * decodes a SellerSession from it. SaveShop either refreshes an existing, non-deleted shop record
 * or builds and adds a new one from shop and address queries, then closes the window with a true
 * DialogResult. The steps share _url, _loginInfo, _userIdText and SyncSession, so GenerateAuthCode
 * must run before opening, copying or logging in.
 */
using DevExpress.Mvvm;
using JdSdk.Domain.Seller.ShopSafService;
using JdSdk.Domain.Vender;
using JdSdk.Response.Address;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using ApiRequests;
using App.JdApi;
using App.ProcessLauncher;
using AppConfigProvider;
using Clock;
using Dialogs;
using LoginSupport;
using RegionLookup;
using Resources2;
using Serialization;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace ProxyAuthorization
{
    class LoginViewModel2 : ZenmetraViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static string ProxyUrl;
        /// <summary>
        /// Authorization URL built by GenerateAuthCode; until then it is null and CopyAuthCode
        /// returns without doing anything.
        /// </summary>
        object _url;

        #region 获取授权码
        object _openContent;
        bool _isEnabledOpen = false;
        /// <summary>
        /// Shop selected before login, or null; when null, Login accepts whatever user id comes
        /// back and SaveShop fills this field in.
        /// </summary>
        LoginInfo _loginInfo;
        /// <summary>
        /// Seller user id from the decoded session, used by SaveShop as the shop ident when looking
        /// up or creating the shop record.
        /// </summary>
        string _userIdText;

        public DelegateCommand GetAuthCodeCommand { get; set; }

        public DelegateCommand CopyAuthCodeCommand { get; set; }

        public DelegateCommand<Window> LoginCommand { get; set; }

        public DelegateCommand OpenSubscribeUrlCommand { get; set; }

        public LoginInfo GetCurrentLoginInfo()
        {
            return _loginInfo;
        }

        public void SetCurrentLoginInfo(LoginInfo loginInfo)
        {
            _loginInfo = loginInfo;
        }

        /// <summary>
        /// Shop type used only when no current LoginInfo exists; otherwise SaveShop takes the type
        /// from that LoginInfo.
        /// </summary>
        public string ShopType { get; set; }

        public string GetUserIdText()
        {
            return _userIdText;
        }

        public void SetUserIdText(string userIdText)
        {
            _userIdText = userIdText;
        }

        public string OpenContent
        {
            get
            {
                return (string)_openContent;
            }
            set
            {
                if ((string)_openContent != value)
                {
                    _openContent = value;
                    RaisePropertyChanged("OpenContent");
                }
            }
        }

        public bool IsEnabledOpen
        {
            get
            {
                return _isEnabledOpen;
            }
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
        /// Guid format "N" gives 32 hex digits with no hyphens. That value becomes the session key
        /// Login later checks, so running this again replaces any earlier pending authorization.
        /// The payload goes through JSON, then UTF-8 bytes, then base64, and is placed after "req="
        /// in the URL.
        /// </summary>
        public void GenerateAuthCode()
        {
            var guid = Guid.NewGuid();
            var content = guid.ToString("N");
            SyncSession.SetSessionKey(content);
            var param = new RequestPayload<string, long, string>(content, SyncSession.GetActiveAccount().AccountId, (string)JdAuthHelper.AppKey);
            string jsonStr = JsonConvert.SerializeObject(param);
            string basestr = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonStr));
            _url = string.Format("{0}/#page=auth&req={1}", ProxyUrl, basestr);
        }

        /// <summary>
        /// The message box is shown before the launch. The button is disabled and relabeled only if
        /// the process actually starts; on failure the button keeps its current state.
        /// </summary>
        private void OpenAuthorizeUrl()
        {
            MessageBoxHelper.ShowCaptionMessage(ResourceLookup.GetString2(146258), ResourceLookup.GetString2(146364));
            if (!ShellLauncher.TryStartProcess(_url))
            {
                return;
            }
            IsEnabledOpen = false;
            OpenContent = ResourceLookup.GetString2(198784);
        }

        private void CopyAuthCode()
        {
            if (string.IsNullOrEmpty((string)_url))
            {
                return;
            }
            // Clipboard.SetText can throw while another process holds the clipboard. It retries up
            // to 10 times, 100 ms apart (about one second in total), and gives up silently if
            // every attempt fails.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    Clipboard.SetText((string)_url);
                    MessageBoxHelper.ShowCaptionMessage("授权码已复制。", "提示");
                    return;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }
        }

        private void Login(Window window)
        {
            // A null session key means GenerateAuthCode has not run, so there is nothing to ask
            // the service about.
            if (SyncSession.GetSessionKey() == null)
            {
                MessageBoxHelper.ShowCaptionMessage("请获取授权码。", "提示");
                return;
            }

            ApiResult<string> code = ApiRequestService.RequestApiV1(SyncSession.GetSessionKey(), SyncSession.Token);
            // On a failed call or empty data, the open button is re-enabled and relabeled so the
            // user can start a new authorization.
            if (!code.result)
            {
                IsEnabledOpen = true;
                OpenContent = "重新授权";
                log.Error("获取授权码失败：code = " + code.code + ",msg = " + code.msg);
                MessageBoxHelper.ShowCaptionMessage(code.code + ",msg = " + code.msg, ResourceLookup.GetString2(146792));
                return;
            }

            if (string.IsNullOrWhiteSpace(code.data))
            {
                IsEnabledOpen = true;
                OpenContent = "重新授权";
                log.Error(ResourceLookup.GetString2(153496));
                MessageBoxHelper.ShowCaptionMessage(ResourceLookup.GetString2(109694), ResourceLookup.GetString2(146792));
                return;
            }

            var session = PayloadDecoder.DeserializePayload<SellerSession>(code.data);
            SetUserIdText(session.UserId.ToString());

            LoginInfo current = GetCurrentLoginInfo();
            // Accepts the result when no shop was preselected or when the returned user id matches
            // the preselected shop's ident. A different account leaves the stored shop untouched
            // and asks the user to authorize again.
            if (current == null || GetUserIdText() == current.ShopIdent)
            {
                SaveShop(window, session.AccessToken, session.SessionId);
            }
            else
            {
                MessageBoxHelper.ShowMessage("授权失败,请重新授权。", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                IsEnabledOpen = true;
                OpenContent = "重新授权";
            }
        }

        private void SaveShop(Window window, string accessToken, long sessionId)
        {
            // An empty user id stops here, leaving the window open.
            if (GetUserIdText().Length <= 0)
            {
                return;
            }

            string shopType = GetCurrentLoginInfo() == null ? ShopType : GetCurrentLoginInfo().ShopType;
            ShopLoader.ResolveShopDirectory(shopType, GetUserIdText());

            Shop shop = new Shop();
            // Looks up the record by type and ident; the result may be null or marked deleted.
            ShopInfo shopForUpdate = shop.GetBy(shopType, GetUserIdText());

            // The existing live shop is updated in place; the else branch creates a new record.
            if (shopForUpdate != null && !shopForUpdate.IsDeleted)
            {
                if (GetCurrentLoginInfo() == null)
                {
                    // With no preselected shop, the in-memory login is taken from the loaded
                    // collection, indexed by type and ident.
                    SetCurrentLoginInfo(ShopLoader.LoadShopCollection()[shopForUpdate.ShopType, shopForUpdate.ShopIdent]);
                }

                // Shop details are fetched only while the category is still empty, so a record
                // that was filled once skips the extra API call.
                if (string.IsNullOrEmpty(shopForUpdate.ShopCategory))
                {
                    if (GetCurrentLoginInfo() != null)
                    {
                        GetCurrentLoginInfo().SessionKey = accessToken;
                    }
                    // A null response leaves the stored name, seller id and dates unchanged.
                    ShopJosResult response = JdApiGateway.QueryShop(accessToken);
                    if (response != null)
                    {
                        if (GetCurrentLoginInfo() != null)
                        {
                            GetCurrentLoginInfo().SellerId = response.VenderId ?? 0L;
                        }
                        shopForUpdate.SellerId = response.VenderId ?? 0L;
                        shopForUpdate.ShopName = response.ShopName;
                        // A missing open time is stored as ConstInfo.MySqlMaxDate, and a missing
                        // vendor id as 0.
                        shopForUpdate.CreateTime = response.OpenTime ?? ConstInfo.MySqlMaxDate;
                        shopForUpdate.ShopCategory = response.CategoryMainName ?? "";
                        if (!string.IsNullOrWhiteSpace(response.LogoUrl))
                        {
                            SaveLogoUrl(response.LogoUrl);
                        }
                    }
                }

                // Session id and refresh time are written on every login to an existing shop,
                // whether or not details were fetched.
                shopForUpdate.SessionId = sessionId;
                shopForUpdate.RefreshTime = DateTime.Now;
                shop.Update(shopForUpdate);

                if (GetCurrentLoginInfo() != null)
                {
                    GetCurrentLoginInfo().ApiLicence = shopForUpdate.ApiLicence;
                    GetCurrentLoginInfo().RefreshTime = shopForUpdate.RefreshTime;
                }
                else
                {
                    SetCurrentLoginInfo(new LoginInfo(shopForUpdate));
                }
                // The in-memory login always carries the new token and session id, including when
                // it was just built from the record.
                GetCurrentLoginInfo().SessionKey = accessToken;
                GetCurrentLoginInfo().SessionId = sessionId;
            }
            else
            {
                // A deleted record still supplies its fields to the new LoginInfo, but shop.Add
                // below stores it as a new row.
                LoginInfo loginInfo;
                if (shopForUpdate != null)
                {
                    loginInfo = new LoginInfo(shopForUpdate);
                }
                else
                {
                    loginInfo = new LoginInfo();
                    loginInfo.ShopType = shopType;
                    loginInfo.ShopIdent = GetUserIdText();
                }
                ShopLoader.SetCurrentLogin(loginInfo);
                loginInfo.SessionKey = accessToken;

                ShopJosResult response = JdApiGateway.QueryShop(loginInfo.SessionKey);
                if (response != null)
                {
                    loginInfo.SellerId = response.VenderId ?? 0L;
                    loginInfo.ShopName = response.ShopName;
                    loginInfo.CreateTime = response.OpenTime ?? ConstInfo.MySqlMaxDate;
                    loginInfo.ShopCategory = response.CategoryMainName ?? "";
                    if (!string.IsNullOrWhiteSpace(response.LogoUrl))
                    {
                        SaveLogoUrl(response.LogoUrl);
                    }
                }

                List<ShipAddressVO> addresses = JdApiGateway.GetShipAddresses(loginInfo.SessionKey);
                if (addresses != null && addresses.Count > 0)
                {
                    // Uses the default address if one exists, otherwise the first. For example,
                    // with addresses A (not default) and B (default), B is chosen.
                    ShipAddressVO address = addresses.FirstOrDefault(o => o.IsDefault) ?? addresses[0];
                    loginInfo.SenderName = address.Contact;
                    // The same Phone value fills both the mobile and the phone fields.
                    loginInfo.SenderMobile = address.Phone ?? "";
                    loginInfo.SenderPhone = address.Phone ?? "";
                    loginInfo.SenderZip = address.ZipCode ?? "";
                    loginInfo.ShopAddress = address.FullAddress ?? "";
                    loginInfo.RefreshTime = DateTime.Now;
                    if (!string.IsNullOrWhiteSpace(address.FullAreaId))
                    {
                        SetShopRegion(loginInfo, address.FullAreaId);
                    }
                }

                loginInfo.SessionId = sessionId;
                // shop.Add returns the new row's id, which is kept on the LoginInfo.
                loginInfo.ShopId = shop.Add(loginInfo);
                SetCurrentLoginInfo(loginInfo);

                // Opens the shop editor in Initialize mode. If it returns true, the saved row is
                // reloaded, replaces the current login and keeps the session key.
                var @in = new ShopEdit(ActionType.Initialize, loginInfo);
                @in.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                var ss = @in.ShowDialog();
                if (ss == true)
                {
                    ShopInfo shopinfo = shop.GetBy(loginInfo.ShopType, loginInfo.ShopIdent);
                    SetCurrentLoginInfo(new LoginInfo(shopinfo));
                    GetCurrentLoginInfo().SessionKey = loginInfo.SessionKey;
                }
            }

            // Both branches end here, so a caller waiting on ShowDialog receives true after any
            // save.
            window.DialogResult = true;
            window.Close();
        }

        /// <summary>
        /// fullAreaId is a comma-separated list of province, city and county ids. For "1,72,2799",
        /// province 1 is looked up first, then the cities of 1 are searched for 72, then the
        /// counties of 72 are searched for 2799. A missing or unparsable id ends the walk at that
        /// level. An empty or unmatched province or city list skips only that name, and the next
        /// level is still queried.
        /// </summary>
        private void SetShopRegion(LoginInfo loginInfo, string fullAreaId)
        {
            string[] array = fullAreaId.Split(',');

            long provinceId;
            if (array.Length <= 0 || !long.TryParse(array[0], out provinceId))
            {
                return;
            }
            List<Area> provinces = JdApiGateway.GetProvinceAreaList(loginInfo.SessionKey);
            if (provinces != null && provinces.Count > 0)
            {
                Area province = provinces.FirstOrDefault(o => o.Id == provinceId);
                if (province != null)
                {
                    // Only the province name goes through NormalizeName; city and district names
                    // are stored as returned.
                    loginInfo.ShopState = RegionResolver.NormalizeName(province.Name);
                }
            }

            long cityId;
            if (array.Length <= 1 || !long.TryParse(array[1], out cityId))
            {
                return;
            }
            List<Area> cities = JdApiGateway.AreaCityGet(provinceId, loginInfo.SessionKey);
            if (cities != null && cities.Count > 0)
            {
                Area city = cities.FirstOrDefault(o => o.Id == cityId);
                if (city != null)
                {
                    loginInfo.ShopCity = city.Name;
                }
            }

            long countyId;
            if (array.Length <= 2 || !long.TryParse(array[2], out countyId))
            {
                return;
            }
            List<Area> counties = JdApiGateway.GetCountyAreaList(cityId, loginInfo.SessionKey);
            if (counties == null || counties.Count <= 0)
            {
                return;
            }
            Area county = counties.FirstOrDefault(o => o.Id == countyId);
            if (county != null)
            {
                loginInfo.ShopDistrict = county.Name;
            }
        }

        /// <summary>
        /// Keeps a single logo URL in app config under a resource-named key with ShopId 0. It
        /// writes only when the value differs and creates the entry if it is absent.
        /// </summary>
        private void SaveLogoUrl(string logoUrl)
        {
            AppConfig appConfig = new AppConfig();
            AppConfigInfo config = appConfig.GetByKey(ResourceLookup.GetString2(153786));
            if (config != null)
            {
                if (config.CValue.Equals(logoUrl))
                {
                    return;
                }
                config.CValue = logoUrl;
                appConfig.Update(config);
            }
            else
            {
                config = new AppConfigInfo();
                config.CKey = ResourceLookup.GetString2(153786);
                config.CValue = logoUrl;
                config.ShopId = 0;
                appConfig.Add(config);
            }
        }

        /// <summary>
        /// Launches a URL from the resources; a failed launch is ignored.
        /// </summary>
        private void OpenSubscribeUrl()
        {
            ShellLauncher.TryStartProcess(ResourceLookup.GetString2(243982));
        }

        #endregion 获取授权码
    }
}
