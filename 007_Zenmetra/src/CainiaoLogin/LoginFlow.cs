/*
 * Checks and completes a shop's Cainiao login, then turns on shop sync when it succeeds. LoginShop
 * shows a modal login window and confirms the chosen shop exists and isn't deleted. It then adds
 * the shop to the shop collection, refreshes the main window's list and starts ApplyShopMode on a
 * background task. ApplyShopMode calls ValidateShop, which needs a seller id and a sync token and
 * makes a signed request. If no session key is held yet, ValidateShop also fetches and stores an
 * access token and schedules ApplyShopMode again. A validated shop sets the shared AppState sync
 * flag.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using Zenmetra.Views;
using Zenmetra.Services;
using Zenmetra;
namespace CainiaoLogin
{
    internal class LoginFlow
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The argument must cast to both ShopInfo and LoginInfo; the result is true only when a
        /// non-blank session key is held after all checks.
        /// </summary>
        internal static bool ValidateShop(object c)
        {
            ShopInfo shop = (ShopInfo)c;
            // A seller id of zero or less fails before any request is made.
            if (shop.SellerId <= 0L)
            {
                Log.Info(string.Format(Resources2.ResourceLookup.GetString2(86464), shop.ShopType, shop.ShopIdent));
                return false;
            }
            if (string.IsNullOrWhiteSpace(Clock.SyncSession.Token))
            {
                Log.Info(Resources2.ResourceLookup.GetString2(86556));
                return false;
            }
            ApiResult<string> result = PurifyApi.ZenmetraPurifyApi.PostSignedRequest(shop.SessionId, shop.SellerId, shop.ShopIdent);
            if (!result.result)
            {
                Log.ErrorFormat(Resources2.ResourceLookup.GetString2(86622), result.code, result.msg);
                return false;
            }
            // Only a blank session key triggers the second request; an existing key goes straight
            // to the final check.
            if (string.IsNullOrWhiteSpace(((LoginInfo)c).SessionKey))
            {
                ApiResult<string> accessResult = PurifyApi.ZenmetraPurifyApi.PostSignedRequestExtended(shop.SessionId, shop.SellerId, shop.ShopIdent);
                if (!accessResult.result)
                {
                    Log.ErrorFormat(Resources2.ResourceLookup.GetString2(86726), accessResult.code, accessResult.msg);
                }
                else if (string.IsNullOrWhiteSpace(accessResult.data))
                {
                    Log.Error(Resources2.ResourceLookup.GetString2(86832));
                }
                else
                {
                    AccessInfo access = Serialization.PayloadDecoder.DeserializePayload<AccessInfo>(accessResult.data);
                    ((LoginInfo)c).SessionKey = access.AccessToken;
                    // Starts another background pass; with a non-blank token now stored, that pass
                    // skips this block.
                    StartBackgroundRefresh(c);
                }
            }
            return !string.IsNullOrWhiteSpace(((LoginInfo)c).SessionKey);
        }

        internal static System.Tuple<bool, string> PromptLogin()
        {
            LoginInfo a = null;
            // Passes a resource string as containerId instead of the "cainiao" default.
            return LoginShop(ref a, Resources2.ResourceLookup.GetString2(86934));
        }

        /// <summary>
        /// 本地明确登录，将调用这里，这里判断授权，成功授权在此处返回授权信息
        /// </summary>
        /// <param name="loginInfo">传入的登录对象</param>
        /// <param name="containerId">从哪个菜单显示的</param>
        internal static System.Tuple<bool, string> LoginShop(ref LoginInfo loginInfo, string containerId = "cainiao")
        {
            string shopIdent = null;
            LoginCainiao window = new LoginCainiao(loginInfo, containerId);
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // A closed or cancelled dialog (false or null) returns false with a null ident.
            if (window.ShowDialog() != true)
            {
                return System.Tuple.Create(false, shopIdent);
            }
            string ident = window.ViewModel.LoginInfo.ShopIdent;
            ShopInfo shop = new Shop().GetBy(containerId, ident);
            // The ref argument is replaced only after the shop is confirmed; a missing or deleted
            // shop throws rather than returning false.
            if (shop != null && !shop.IsDeleted)
            {
                loginInfo = window.ViewModel.LoginInfo;
            }
            else
            {
                throw new Exception(Resources2.ResourceLookup.GetString2(86952));
            }
            shopIdent = ident;
            loginInfo.Status = Resources2.ResourceLookup.GetString2(83588);
            LoginSupport.ShopLoader.LoadShopCollection().PushOne(loginInfo);
            MainWindow.GetCurrentWindow().RefreshShopList();
            StartBackgroundRefresh(loginInfo);
            return System.Tuple.Create(true, shopIdent);
        }

        internal static void StartBackgroundRefresh(object c)
        {
            LoginInfo loginInfo = (LoginInfo)c;
            // The validation requests run on a task, so the caller returns before they finish.
            Task.Factory.StartNew(() => ApplyShopMode(loginInfo));
        }

        internal static void ApplyShopMode(object c)
        {
            if (c == null)
            {
                return;
            }
            // Success only ever sets the flag to true; a failure leaves any value set elsewhere,
            // so the next check can still pass.
            if (ValidateShop(c))
            {
                AppState.ShopSyncService.isSyncEnabled = true;
            }
            if (AppState.ShopSyncService.isSyncEnabled)
            {
                // The flag passed here is always true at this point.
                TBShopReptile.SwitchFreeAndBusiness(AppState.ShopSyncService.isSyncEnabled);
            }
        }
    }
}
