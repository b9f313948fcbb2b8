/*
 * Builds the client objects and login flow for an online shop API: it lazily creates and caches
 * one API client and one OAuth helper from the app key and secret, assembles the authorization
 * URL, and checks the expiry of access tokens. LoginWithShop shows a login dialog, checks the
 * chosen shop in the local store, registers the login in the shop collection and refreshes the
 * main window. LoadAccessTokenInfo fills in a missing session key through two server requests.
 * Both paths end in RunInBackground, which applies the shop's sync mode on a worker task.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using ApiRequests;
using AppState;
using Clock;
using LoginSupport;
using Resources2;
using Serialization;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace AppConfigProvider
{
    internal static class JdAuthHelper
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        internal static readonly object AppKey = ResourceLookup.GetString2(175394);
        internal static readonly object AppSecret = ResourceLookup.GetString2(175462);
        /// <summary>
        /// Cached as object and cast on each use; stays null until GetJdClient first runs, then
        /// holds the same instance for the process.
        /// </summary>
        private static object jdClient;
        private static object oauth;

        internal static JdSdk.DefaultJdClient GetJdClient()
        {
            if (jdClient == null)
            {
                // The validation callback is a process-wide setting, so it is assigned once, just
                // before the first client is created, and then affects every later HTTPS call in
                // the process.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(HttpSimulation.ValidateServerCertificate);
                jdClient = new JdSdk.DefaultJdClient(ResourceLookup.GetString2(174568), (string) AppKey, (string) AppSecret);
                ((JdSdk.DefaultJdClient) jdClient).SetDisableTrace(true);
            }
            return (JdSdk.DefaultJdClient) jdClient;
        }

        internal static JdSdk.OAuth GetOAuth()
        {
            if (oauth == null)
            {
                oauth = new JdSdk.OAuth((string) AppKey, (string) AppSecret, ResourceLookup.GetString2(174654));
                ((JdSdk.OAuth) oauth).AuthorizeUrl = ResourceLookup.GetString2(174724);
                ((JdSdk.OAuth) oauth).AccessTokenUrl = ResourceLookup.GetString2(174800);
            }
            return (JdSdk.OAuth) oauth;
        }

        /// <summary>
        /// Query parameters come from the cached OAuth helper's key and callback URL. If the base
        /// URL lacks one marker string, that marker is added before the query; otherwise a
        /// different separator is used. This keeps a single joining token between the base URL and
        /// the parameters.
        /// </summary>
        internal static string BuildAuthorizeUrl()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(ResourceLookup.GetString2(174868), ResourceLookup.GetString2(97392));
            parameters.Add(ResourceLookup.GetString2(174898), (string) GetOAuth().AppKey);
            parameters.Add(ResourceLookup.GetString2(174920), (string) GetOAuth().CallbackUrl);
            parameters.Add(ResourceLookup.GetString2(174948), ResourceLookup.GetString2(174962));
            string url = ResourceLookup.GetString2(174724);
            if (!url.Contains(ResourceLookup.GetString2(174974)))
            {
                url = string.Concat(url, ResourceLookup.GetString2(174974), JdSdk.WebUtils.BuildQuery((IDictionary<string, string>) parameters));
            }
            else
            {
                url = string.Concat(url, ResourceLookup.GetString2(151528), JdSdk.WebUtils.BuildQuery((IDictionary<string, string>) parameters));
            }
            return url;
        }

        internal static JdSdk.AccessToken FetchAccessToken(object c)
        {
            return GetOAuth().GetAccessTokenByAuthorizationCode((string) c);
        }

        /// <summary>
        /// A token is valid when CreateTime plus ExpiresIn, read as milliseconds, is later than the
        /// local time and its token string is not empty. For example, created at 10:00 with
        /// ExpiresIn 3,600,000 gives 11:00, so at 10:30 the token is valid. A null argument returns
        /// false.
        /// </summary>
        internal static bool IsTokenValid(object c)
        {
            if (c == null)
            {
                return false;
            }
            JdSdk.AccessToken token = (JdSdk.AccessToken) c;
            DateTime time = token.CreateTime;
            if (time.AddMilliseconds((double) token.ExpiresIn) > DateTime.Now)
            {
                return !string.IsNullOrEmpty(token.Token);
            }
            return false;
        }

        /// <summary>
        /// Returns false early if the shop has no positive session id, the sync token is blank, or
        /// the first timed request fails. Otherwise it returns whether a session key is present at
        /// the end. A blank key is fetched by the V2 request, decoded and stored, and then the
        /// background mode step is started. A failed or empty V2 reply is only logged, so the
        /// result stays false.
        /// </summary>
        internal static bool LoadAccessTokenInfo(object c)
        {
            Zenmetra.Models.ShopInfo shop = (Zenmetra.Models.ShopInfo) c;
            if (shop.SessionId <= 0L)
            {
                Logger.Info(string.Format(ResourceLookup.GetString2(174980), shop.ShopType, shop.ShopIdent));
                return false;
            }
            if (string.IsNullOrWhiteSpace((string) SyncSession.Token))
            {
                Logger.Info(ResourceLookup.GetString2(175062));
                return false;
            }
            Zenmetra.Common.Models.ApiResult<string> result = ApiRequestService.RequestTimedApi(shop.SessionId, SyncSession.Token, shop.ShopIdent);
            if (!result.result)
            {
                Logger.Error(string.Concat(new object[] { ResourceLookup.GetString2(175116), result.code, ResourceLookup.GetString2(20680), result.msg }));
                return false;
            }
            if (string.IsNullOrWhiteSpace(((LoginInfo) c).SessionKey))
            {
                Zenmetra.Common.Models.ApiResult<string> tokenResult = ApiRequestService.RequestTimedApiV2(shop.SessionId, SyncSession.Token, shop.ShopIdent);
                if (!tokenResult.result)
                {
                    Logger.ErrorFormat(ResourceLookup.GetString2(175194), tokenResult.code, tokenResult.msg);
                }
                else if (string.IsNullOrWhiteSpace(tokenResult.data))
                {
                    Logger.Error(ResourceLookup.GetString2(175288));
                }
                else
                {
                    Zenmetra.Common.Models.JDAccessTokenInfo tokenInfo = PayloadDecoder.DeserializePayload<Zenmetra.Common.Models.JDAccessTokenInfo>(tokenResult.data);
                    ((LoginInfo) c).SessionKey = (string) tokenInfo.AccessToken;
                    RunInBackground(c);
                }
            }
            return !string.IsNullOrWhiteSpace(((LoginInfo) c).SessionKey);
        }

        internal static Tuple<bool, string> LoginJd()
        {
            LoginInfo c = null;
            Tuple<bool, string> result = LoginWithShop(ref c, ResourceLookup.GetString2(92722));
            return result;
        }

        /// <summary>
        /// The result is (false, null) if the dialog is not confirmed. It throws if the chosen shop
        /// is not in the local store under type d or is marked deleted. On success c is replaced by
        /// the dialog's login info, which is added to the shop collection before the shop list is
        /// refreshed.
        /// </summary>
        internal static Tuple<bool, string> LoginWithShop(ref LoginInfo c, string d = "JD")
        {
            string shopId = null;
            LoginJDV2 loginWindow = new LoginJDV2(c, d);
            loginWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            bool? nullable = loginWindow.ShowDialog();
            if (nullable != true)
            {
                return Tuple.Create<bool, string>(false, shopId);
            }
            string ident = loginWindow.ViewModel.GetLoginInfo().ShopIdent;
            Zenmetra.BLL.Shop shop = new Zenmetra.BLL.Shop();
            Zenmetra.Models.ShopInfo info = shop.GetBy(d, ident);
            if (info == null || info.IsDeleted)
            {
                throw new Exception(ResourceLookup.GetString2(175378));
            }
            c = loginWindow.ViewModel.GetLoginInfo();
            shopId = ident;
            c.Status = ResourceLookup.GetString2(83588);
            ShopLoader.LoadShopCollection().PushOne(c);
            Zenmetra.MainWindow.GetInstance().RefreshShopList();
            RunInBackground(c);
            return Tuple.Create<bool, string>(true, shopId);
        }

        /// <summary>
        /// The task is started and not awaited, so callers return before ApplyShopMode runs.
        /// </summary>
        internal static void RunInBackground(object c)
        {
            LoginInfo loginInfo = (LoginInfo) c;
            Task.Factory.StartNew(new Action(() => ApplyShopMode(loginInfo)));
        }

        /// <summary>
        /// Sets the shared sync flag from the shop's deleted state. The mode switch runs only when
        /// the flag is true, and then always receives true. A null argument leaves the flag
        /// unchanged.
        /// </summary>
        internal static void ApplyShopMode(object c)
        {
            if (c == null)
            {
                return;
            }
            ShopSyncService.isSyncEnabled = !((Zenmetra.Models.ShopInfo) c).IsDeleted;
            if (ShopSyncService.isSyncEnabled)
            {
                Zenmetra.Services.TBShopReptile.SwitchFreeAndBusiness(ShopSyncService.isSyncEnabled);
            }
        }
    }
}
