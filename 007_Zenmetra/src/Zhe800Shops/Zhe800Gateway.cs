/*
 * Links shops of this kind to the application: it builds an authorization address, runs a login
 * dialog that registers a shop the Shop business layer knows and that is not deleted, and makes
 * sure an existing shop has a session key. A registered shop's login info is pushed into the
 * shared shop collection and the main window's shop list is refreshed. TryRefreshSession runs its
 * checks in order and stops at the first one that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using log4net;
using Top.Api.Util;

using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using System.Reflection;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using Resources2;
using LoginSupport;
using Serialization;
using Clock;
using UserHelpers;

namespace Zhe800Shops
{
    static class Zhe800Gateway
    {
        /// <summary>
        /// Key, secret, authorization address and redirect address are read from resources once,
        /// when the class is first used; appKey and redirectUri go into the query built below.
        /// </summary>
        private static string appKey = ResourceLookup.GetString2(190668);
        private static string appSecret = ResourceLookup.GetString2(190704);
        private static string authorizeUrl = ResourceLookup.GetString2(190772);
        private static string redirectUri = ResourceLookup.GetString2(190850);
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal static string BuildRequestUrl()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add(ResourceLookup.GetString2(174868), ResourceLookup.GetString2(97392));
            parameters.Add(ResourceLookup.GetString2(174898), appKey);
            parameters.Add(ResourceLookup.GetString2(174920), redirectUri);

            string url = authorizeUrl;
            // The base address is joined to the query with one of two separators, chosen by
            // whether it already contains the first one, so the parameters are not introduced
            // twice.
            if (!url.Contains(ResourceLookup.GetString2(174974)))
            {
                url = url + ResourceLookup.GetString2(174974) + WebUtils.BuildQuery(parameters);
            }
            else
            {
                url = url + ResourceLookup.GetString2(151528) + WebUtils.BuildQuery(parameters);
            }
            return url;
        }

        internal static Tuple<bool, string> BindShop()
        {
            LoginInfo loginInfo = null;
            // Starts with no login info and passes a resource string as the shop type, so the
            // parameter's default value is not used here.
            return ShowLoginDialog(ref loginInfo, ResourceLookup.GetString2(190180));
        }

        internal static Tuple<bool, string> ShowLoginDialog(ref LoginInfo loginInfo, string shopType = "Zhe800")
        {
            string shopIdent = null;
            LoginZhe800V2 window = new LoginZhe800V2(loginInfo, shopType);
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            // ShowDialog returns a nullable bool; anything other than true, including null, counts
            // as a cancel and returns false with a null ident.
            if (window.ShowDialog() != true)
            {
                return Tuple.Create<bool, string>(false, shopIdent);
            }

            string ident = window.GetViewModel().GetLoginInfo().ShopIdent;
            Zenmetra.BLL.Shop shop = new Zenmetra.BLL.Shop();
            ShopInfo shopInfo = shop.GetBy(shopType, ident);
            // Throwing here leaves the caller's loginInfo unchanged, because the ref parameter is
            // assigned only after this check passes.
            if (shopInfo == null || shopInfo.IsDeleted)
            {
                throw new Exception(ResourceLookup.GetString2(190196));
            }
            loginInfo = window.GetViewModel().GetLoginInfo();

            shopIdent = ident;
            loginInfo.Status = ResourceLookup.GetString2(83588);
            ShopLoader.LoadShopCollection().PushOne(loginInfo);
            Zenmetra.MainWindow.GetInstance().RefreshShopList();
            return Tuple.Create<bool, string>(true, shopIdent);
        }

        internal static bool TryRefreshSession(object shop)
        {
            ShopInfo shopInfo = (ShopInfo)shop;
            // The same object is cast to both types, so it must convert to each of them or an
            // InvalidCastException is thrown.
            LoginInfo loginInfo = (LoginInfo)shop;

            if (shopInfo.SessionId <= 0L)
            {
                Log.Info(string.Format(ResourceLookup.GetString2(190216), shopInfo.ShopType, shopInfo.ShopIdent));
                return false;
            }

            if (string.IsNullOrWhiteSpace(SyncSession.Token))
            {
                Log.Info(ResourceLookup.GetString2(190306));
                return false;
            }

            ApiResult<string> checkResult = ApiRequestService.SendSignedRequest(shopInfo.SessionId, shopInfo.ShopIdent);
            if (!checkResult.result)
            {
                Log.ErrorFormat(ResourceLookup.GetString2(190368) + checkResult.code, checkResult.msg);
                return false;
            }

            // A key that is already set is kept, so the method returns true right after a
            // successful check. If the token request fails or returns empty data, only a log entry
            // is written and the blank key makes the result false.
            if (string.IsNullOrWhiteSpace(loginInfo.SessionKey))
            {
                ApiResult<string> tokenResult = ApiRequestService.SendSignedBatchRequest(shopInfo.SessionId, shopInfo.ShopIdent);
                if (tokenResult.result)
                {
                    if (!string.IsNullOrWhiteSpace(tokenResult.data))
                    {
                        Zhe800AccessTokenInfo tokenInfo = PayloadDecoder.DeserializePayload<Zhe800AccessTokenInfo>(tokenResult.data);
                        loginInfo.SessionKey = tokenInfo.AccessToken;
                    }
                    else
                    {
                        Log.Error(ResourceLookup.GetString2(190570));
                    }
                }
                else
                {
                    Log.ErrorFormat(ResourceLookup.GetString2(190468), tokenResult.code, tokenResult.msg);
                }
            }

            return !string.IsNullOrWhiteSpace(loginInfo.SessionKey);
        }
    }
}
