/*
 * Logs a user into a shop through a modal dialog, registers the chosen shop in the loaded shop
 * collection, and then finishes the session in the background. LoginToShop shows the dialog,
 * requires the shop to exist and not be deleted, and hands the result to QueueSessionUpdate, which
 * runs ProcessLoginSession on a task. That task calls TrySyncShop, which needs a positive session
 * id, a non-blank SyncSession.Token and a successful signed request, and fetches an access token
 * when SessionKey is blank. A successful sync sets the shared ShopSyncService.isSyncEnabled flag,
 * which then switches TBShopReptile.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using log4net;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Services;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using ApiServices;
using AppState;
using Clock;
using LoginSupport;
using Resources2;
using Serialization;

namespace ShopLogin
{
    internal class LoginFlow
    {
        #region
        
        static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        
        /// <summary>
        /// Returns true only when the shop ends with a non-blank SessionKey; each earlier check
        /// logs and returns false. The same object is cast to both ShopInfo and LoginInfo, so
        /// callers must pass an object that is both.
        /// </summary>
        internal static bool TrySyncShop(object shopObj)
        {
            var shop = (ShopInfo)shopObj;
            if (shop.SessionId <= 0)
            {
                log.Info(string.Format(ResourceLookup.GetString2(102728), shop.ShopType, shop.ShopIdent));
                return false;
            }

            if (string.IsNullOrWhiteSpace(SyncSession.Token))
            {
                log.Info(ResourceLookup.GetString2(86556));
                return false;
            }

            ApiResult<string> signResult = RemoteServiceCaller.PostSignedRequest(shop.SessionId, shop.ShopIdent);
            if (!signResult.result)
            {
                log.ErrorFormat(ResourceLookup.GetString2(86622), signResult.code, signResult.msg);
                return false;
            }

            var loginInfo = (LoginInfo)shopObj;
            if (string.IsNullOrWhiteSpace(loginInfo.SessionKey))
            {
                ApiResult<string> tokenResult = RemoteServiceCaller.PostSignedFormRequest(shop.SessionId, shop.ShopIdent);
                if (!tokenResult.result)
                {
                    log.ErrorFormat(ResourceLookup.GetString2(86726), tokenResult.code, tokenResult.msg);
                }
                else if (string.IsNullOrWhiteSpace(tokenResult.data))
                {
                    log.Error(ResourceLookup.GetString2(86832));
                }
                else
                {
                    XiaoDianAccessTokenInfo tokenInfo = PayloadDecoder.DeserializePayload<XiaoDianAccessTokenInfo>(tokenResult.data);
                    loginInfo.SessionKey = tokenInfo.AccessToken;
                    // Queueing re-enters TrySyncShop on a task; because SessionKey is now set,
                    // that pass skips this token branch.
                    QueueSessionUpdate(loginInfo);
                }
            }

            return !string.IsNullOrWhiteSpace(loginInfo.SessionKey);
        }

        
        internal static Tuple<bool,string> PromptLogin()
        {
            LoginInfo info = null;
            var data = LoginToShop(ref info, ResourceLookup.GetString2(102822));
            return data;
        }

        
        /// <summary>
        /// On cancel returns (false, null); on success replaces loginInfo through the ref parameter
        /// with the dialog's data and returns (true, ShopIdent). Throws when no matching shop
        /// exists or it is marked deleted.
        /// </summary>
        internal static Tuple<bool,string> LoginToShop(ref LoginInfo loginInfo, string type = "xiaodian" )
        {
            string shopIndentValue = null;
            var account = new LoginMgjView(loginInfo, type);
            account.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            var dialogResult = account.ShowDialog();
            if (dialogResult != true)
            {
                return Tuple.Create(false, shopIndentValue);
            }

            #region
            string shopIndent = account.GetViewModel().GetLoginInfo().ShopIdent;

            var shopBll = new Shop();
            var isExist = shopBll.GetBy(type, shopIndent);
            if (isExist != null && !isExist.IsDeleted)
            {
                loginInfo = account.GetViewModel().GetLoginInfo();
            }
            else
            {
                throw new Exception(ResourceLookup.GetString2(86952));
            }
            shopIndentValue = shopIndent;
            #endregion

            loginInfo.Status = ResourceLookup.GetString2(83588);
            var yn = ShopLoader.LoadShopCollection()
                              .PushOne(loginInfo);

            MainWindow.GetInstance().RefreshShopList();
            QueueSessionUpdate(loginInfo);
            return Tuple.Create(true, shopIndentValue);
        }

        
        internal static void QueueSessionUpdate(object shopObj)
        {
            {
                var loginInfo = (LoginInfo)shopObj;

                Action sessionUpdate = () => ProcessLoginSession(loginInfo);
                // The task is not awaited, so the caller, for example the dialog flow, returns
                // before the sync finishes.
                Task.Factory.StartNew(sessionUpdate);
            }
        }

        
        internal static void ProcessLoginSession(object shopObj)
        {
            if (shopObj != null)
            {
                if (LoginFlow.TrySyncShop(shopObj))
                {
                    ShopSyncService.isSyncEnabled = true;
                }

                // This method never clears the flag, so a success from an earlier call still
                // triggers the switch when this shop's sync fails.
                if (ShopSyncService.isSyncEnabled)
                {
                    TBShopReptile.SwitchFreeAndBusiness(ShopSyncService.isSyncEnabled);
                }
            }
        }
        #endregion
    }
}
