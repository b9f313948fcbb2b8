/*
 * Checks whether the stored account token and the cached service subscription are still usable,
 * fetches service information from a signed API when no cached copy exists, and runs per-platform
 * shop login dialogs. The token and the service model are both kept in app configuration as
 * compressed JSON, and the service model is also held in a static field that GetServiceEndTime
 * fills and BeOverdue and IsServiceExpired read. A confirmed login dialog goes through
 * CompleteLogin, which checks that the shop exists locally, adds the login to the shop collection,
 * refreshes the main window's shop list and starts a background authorization refresh that can
 * turn shop sync on.
 */
namespace ApiClientSupport
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using Newtonsoft.Json;
    using Zenmetra;
    using Zenmetra.Utility;
    using Zenmetra.Views;
    using AppState;
    using ConfigAccess;
    using LoginSupport;
    using SignedApi;
    using Serialization;
    using StringOperations;
    using Clock;
    using Resources2;

    internal class AuthClient
    {
        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Last service model read from config or from the API; null until GetServiceEndTime
        /// succeeds, and shared by every caller of this class.
        /// </summary>
        private static Zenmetra.ViewModels.Models.MatrixBeOverdueModel beOverdueCache;

        // Signed in to the cloud account: a stored token that HasValidToken accepts.
        internal static bool IsLoggedIn() => HasValidToken;

        /// <summary>
        /// Returns the HasValidToken result; when it is true it also sets the sync flag and passes
        /// that flag to SwitchFreeAndBusiness, so RefreshLoginState gets that side effect from this
        /// call.
        /// </summary>
        internal static bool RefreshAuthorization(object loginInfo)
        {
            bool authorized = HasValidToken;
            if (authorized)
            {
                ShopSyncService.isSyncEnabled = true;
                Zenmetra.Services.TBShopReptile.SwitchFreeAndBusiness(ShopSyncService.isSyncEnabled);
            }
            return authorized;
        }

        internal static bool HasValidToken
        {
            get
            {
                // An empty or missing config value means no sign-in; a non-empty value is a
                // compressed JSON token.
                string tokenText = (string)AppConfigHelper.ReadConfigValue(ResourceLookup.GetString2(107880));
                Zenmetra.ViewModels.Models.OmniToken token = null;
                if (string.IsNullOrEmpty(tokenText))
                {
                    return false;
                }
                token = JsonConvert.DeserializeObject<Zenmetra.ViewModels.Models.OmniToken>(UtilHelper.StringUnZip(tokenText));
                if (token == null || string.IsNullOrEmpty(token.access_token))
                {
                    return false;
                }
                // The token counts as expired 120 seconds early: if Ext_ToDateTime turns
                // expires_in into 12:00:00, any local time from 11:58:00 on returns false.
                if (!(SyncSession.GetLocalNow() < Zenmetra.Utility.Extensions.Ext_ToDateTime(token.expires_in).AddSeconds(-120d)))
                {
                    return false;
                }
                // A token that is present and unexpired still fails when its data carries no eid.
                return !string.IsNullOrEmpty(token.data.eid);
            }
        }

        internal static bool IsServiceExpired
        {
            get
            {
                // With no cached account node there is nothing to check, so the service is
                // reported as not expired.
                if (SyncSession.LoadCachedAccountNode() == null)
                {
                    return false;
                }
                long eid = ((Zenmetra.Models.AccountNode)SyncSession.LoadCachedAccountNode()).Eid;
                // When nothing can be loaded, GetServiceEndTime returns a time one day in the
                // past, so this property then reports expired.
                return GetServiceEndTime(eid.ToString()) < SyncSession.GetLocalNow();
            }
        }

        internal static Zenmetra.ViewModels.Models.MatrixBeOverdueModel BeOverdue
        {
            get
            {
                if (SyncSession.LoadCachedAccountNode() == null)
                {
                    return null;
                }
                // The returned end time is discarded; the call is made only to fill
                // beOverdueCache, which may still be null afterwards.
                if (beOverdueCache == null)
                {
                    long eid = ((Zenmetra.Models.AccountNode)SyncSession.LoadCachedAccountNode()).Eid;
                    GetServiceEndTime(eid.ToString());
                }
                return beOverdueCache;
            }
        }

        internal static DateTime GetServiceEndTime(object eid)
        {
            // A non-empty value here is the compressed service model saved by an earlier
            // successful request.
            string cachedText = (string)AppConfigHelper.ReadConfigValue(ResourceLookup.GetString2(185474));
            try
            {
                if (!string.IsNullOrEmpty(cachedText))
                {
                    beOverdueCache = JsonConvert.DeserializeObject<Zenmetra.ViewModels.Models.MatrixBeOverdueModel>(UtilHelper.StringUnZip(cachedText.Trim()));
                    DateTime endTime = Convert.ToDateTime(beOverdueCache.data.service_end_time);
                    // A stored end time ten or more minutes in the past forces a fresh request:
                    // with end 09:00 and now 09:15, 09:00 <= 09:05, so the config is cleared and
                    // the recursive call, finding it empty, takes the request branch.
                    if (endTime <= SyncSession.GetLocalNow().AddMinutes(-10d))
                    {
                        AppConfigHelper.SaveConfig(ResourceLookup.GetString2(185474), "");
                        return GetServiceEndTime(eid);
                    }
                }
                else
                {
                    // No usable cached copy, so the service info is requested for this eid.
                    Zenmetra.Common.Models.ApiResult<string> result = RequestServiceInfo(eid);
                    if (!result.result)
                    {
                        log.ErrorFormat(ResourceLookup.GetString2(185496), result.code, result.msg);
                    }
                    else if (string.IsNullOrWhiteSpace(result.data))
                    {
                        log.Error(ResourceLookup.GetString2(185586));
                    }
                    else
                    {
                        // The API payload is decoded before deserializing, while the config copy
                        // above is unzipped instead.
                        string json = (string)PayloadDecoder.Decode(result.data);
                        beOverdueCache = JsonConvert.DeserializeObject<Zenmetra.ViewModels.Models.MatrixBeOverdueModel>(json);
                        // A model with this status is logged and not saved to config, though the
                        // static cache still holds it.
                        if (beOverdueCache.status.Equals(ResourceLookup.GetString2(20640)))
                        {
                            log.ErrorFormat(ResourceLookup.GetString2(185654), beOverdueCache.code, beOverdueCache.status);
                        }
                        else if (beOverdueCache != null)
                        {
                            // beOverdueDate is derived first so the saved JSON includes it; the
                            // next call then reads this copy from config instead of calling the
                            // API.
                            ApplyOverdueDate(beOverdueCache.data);
                            AppConfigHelper.SaveConfig(ResourceLookup.GetString2(185474), UtilHelper.StringZip(JsonConvert.SerializeObject(beOverdueCache)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is only logged; the method then answers from whatever beOverdueCache
                // holds.
                log.ErrorFormat(ResourceLookup.GetString2(185734), ex.Message);
            }
            if (beOverdueCache == null)
            {
                // No model at all yields yesterday, which callers comparing against now treat as
                // expired.
                return SyncSession.GetLocalNow().AddDays(-1d);
            }
            return DateTime.Parse(beOverdueCache.data.service_end_time);
        }

        private static void ApplyOverdueDate(Zenmetra.ViewModels.Models.MatrixBeOverdueData data)
        {
            // Days counts whole days only: 10 days left gives now plus 3 days, while 2 days 20
            // hours left gives Days 2 and so the real end time.
            TimeSpan remaining = Convert.ToDateTime(data.service_end_time) - SyncSession.GetLocalNow();
            data.beOverdueDate = remaining.Days >= 3 ? SyncSession.GetLocalNow().AddDays(3d) : Convert.ToDateTime(data.service_end_time);
        }

        private static string GetInnermostMessage(Exception ex)
        {
            Exception current = ex;
            // Walks down at most four InnerException levels and returns the message of the deepest
            // one reached, so exceptions wrapped inside an AggregateException surface their own
            // message.
            for (int depth = 0; depth < 4 && current.InnerException != null; depth++)
            {
                current = current.InnerException;
            }
            return current.Message;
        }

        internal static Zenmetra.Common.Models.ApiResult<string> RequestServiceInfo(object eid)
        {
            // Failures are returned as result false with a message instead of being thrown; only
            // non-aggregate exceptions are logged.
            Zenmetra.Common.Models.ApiResult<string> result = new Zenmetra.Common.Models.ApiResult<string>();
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    {ResourceLookup.GetString2(83598), SyncSession.Token},
                    {ResourceLookup.GetString2(92448), (string)eid }
                };
                result = SignedApiClient.SendRequest(ResourceLookup.GetString2(185806), parameters);
            }
            catch (AggregateException ex)
            {
                result.result = false;
                result.msg = GetInnermostMessage(ex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                log.Error(ResourceLookup.GetString2(185858), ex);
            }
            return result;
        }

        internal static Zenmetra.Common.Models.ApiResult<string> PostEncrypted(object first, object second)
        {
            Zenmetra.Common.Models.ApiResult<string> result = new Zenmetra.Common.Models.ApiResult<string>();
            try
            {
                string token = SyncSession.Token;
                // Both values are AES-encrypted to lowercase hex using the session token and its
                // reverse, passed in opposite order for each value.
                string firstCipher = Zenmetra.Utility.Security.AesEncryptHex((string)first, token, TextHelpers.ReverseString(token)).ToLower();
                string secondCipher = Zenmetra.Utility.Security.AesEncryptHex((string)second, TextHelpers.ReverseString(token), token).ToLower();
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    {ResourceLookup.GetString2(83598), token},
                    {ResourceLookup.GetString2(185916), firstCipher},
                    {ResourceLookup.GetString2(185930), secondCipher}
                };
                // The token is sent in clear next to the two ciphertexts, matching the parameter
                // layout RequestServiceInfo uses.
                result = SignedApiClient.SendRequest(ResourceLookup.GetString2(185944), parameters);
            }
            catch (AggregateException ex)
            {
                result.result = false;
                result.msg = GetInnermostMessage(ex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                log.Error(ResourceLookup.GetString2(185982), ex);
            }
            return result;
        }

        internal static Tuple<bool, string> ShowLogin(object platform)
        {
            Zenmetra.ViewModels.LoginInfo loginInfo = null;
            // Starts from a null login; the filled LoginInfo stays local and only the flag and
            // shop ident are returned.
            Tuple<bool, string> result = ShowLoginDialog(ref loginInfo, platform);
            return result;
        }

        /// <summary>
        /// 弹出登陆窗口
        /// </summary>
        /// <param name="loginInfo"></param>
        /// <param name="platform"></param>
        /// <returns>第一个参数： 登陆成功标志。
        /// 第二个参数：当前登陆的店铺ID（成功的才返回）</returns>
        internal static Tuple<bool, string> ShowLoginDialog(ref Zenmetra.ViewModels.LoginInfo loginInfo, object platform)
        {
            // The code is matched in order against resource strings, each selecting its own dialog
            // type; each branch passes the dialog's result, a delegate that reads its view model
            // after it closes, and a message id used when the shop is missing.
            string platformCode = (string)platform;
            if (platformCode.Equals(ResourceLookup.GetString2(147432)))
            {
                LoginMatrixWHD dialog = new LoginMatrixWHD();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return CompleteLogin(ref loginInfo, platform, dialog.ShowDialog(), () => dialog.GetLoginViewModel().LoginInfo, 186046);
            }
            if (platformCode.Equals(ResourceLookup.GetString2(160048)))
            {
                LoginMatrixFX dialog = new LoginMatrixFX();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return CompleteLogin(ref loginInfo, platform, dialog.ShowDialog(), () => dialog.GetViewModel().LoginInfo, 186060);
            }
            if (platformCode.Equals(ResourceLookup.GetString2(148006)))
            {
                LoginMatrixJx dialog = new LoginMatrixJx();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return CompleteLogin(ref loginInfo, platform, dialog.ShowDialog(), () => dialog.GetViewModel().LoginInfo, 186082);
            }
            if (platformCode.Equals(ResourceLookup.GetString2(149688)))
            {
                LoginYL dialog = new LoginYL();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return CompleteLogin(ref loginInfo, platform, dialog.ShowDialog(), () => dialog.GetViewModel().LoginInfo, 186102);
            }
            if (platformCode.Equals(ResourceLookup.GetString2(152838)))
            {
                LoginMatrixEcshop dialog = new LoginMatrixEcshop();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return CompleteLogin(ref loginInfo, platform, dialog.ShowDialog(), () => dialog.ViewModel.LoginInfo, 186114);
            }
            if (platformCode.Equals(ResourceLookup.GetString2(151764)))
            {
                LoginMatrix485 dialog = new LoginMatrix485();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return CompleteLogin(ref loginInfo, platform, dialog.ShowDialog(), () => dialog.ViewModel.LoginInfo, 186134);
            }
            if (platformCode.Equals(ResourceLookup.GetString2(150586)))
            {
                LoginFenXiaoWang dialog = new LoginFenXiaoWang();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return CompleteLogin(ref loginInfo, platform, dialog.ShowDialog(), () => dialog.GetViewModel().loginInfo, 186160);
            }
            if (platformCode.Equals(ResourceLookup.GetString2(97192)))
            {
                LoginPDDV2 dialog = new LoginPDDV2(null, ResourceLookup.GetString2(97192));
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                return CompleteLogin(ref loginInfo, platform, dialog.ShowDialog(), () => dialog.ViewModel.LoginInfo, 186174);
            }
            // Any unmatched platform code falls back to the generic dialog, which gets the
            // lowercased code and the current loginInfo.
            LoginMatrix matrixDialog = new LoginMatrix(platformCode.ToLower(), loginInfo);
            matrixDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            return CompleteLogin(ref loginInfo, platform, matrixDialog.ShowDialog(), () => matrixDialog.GetViewModel().LoginInfo, 186188);
        }

        private static Tuple<bool, string> CompleteLogin(ref Zenmetra.ViewModels.LoginInfo loginInfo, object platform, bool? dialogResult, Func<Zenmetra.ViewModels.LoginInfo> readLoginInfo, int shopMissingMessageId)
        {
            // Cancelled or closed dialogs (false or null) return false with no shop ident.
            if (dialogResult != true)
            {
                return Tuple.Create<bool, string>(false, null);
            }
            if (readLoginInfo() == null || string.IsNullOrWhiteSpace(readLoginInfo().ShopIdent))
            {
                return Tuple.Create<bool, string>(false, null);
            }
            string shopIdent = readLoginInfo().ShopIdent;
            Zenmetra.BLL.Shop shop = new Zenmetra.BLL.Shop();
            // The shop must already exist locally for this platform and ident; a missing or
            // deleted shop throws with the message given by shopMissingMessageId, which the dialog
            // caller must handle.
            Zenmetra.Models.ShopInfo shopInfo = shop.GetBy((string)platform, shopIdent);
            if (shopInfo == null || shopInfo.IsDeleted)
            {
                throw new Exception(ResourceLookup.GetString2(shopMissingMessageId));
            }
            // The ref argument is assigned only here, so on every failure path the caller's
            // variable is left unchanged.
            loginInfo = readLoginInfo();
            loginInfo.Status = ResourceLookup.GetString2(83588);
            // The login is added to the collection before the main window list is refreshed, so
            // the refresh sees the new shop; the token check then runs off the UI thread.
            ShopLoader.LoadShopCollection().PushOne(loginInfo);
            MainWindow.Instance.RefreshShopList();
            StartLoginRefresh(loginInfo);
            return Tuple.Create<bool, string>(true, shopIdent);
        }

        /// <summary>
        /// 异步启动登陆判断刷新Token
        /// </summary>
        /// <param name="loginInfo"></param>
        internal static void StartLoginRefresh(object loginInfo)
        {
            // The argument must be a LoginInfo or the cast throws; the task is not awaited, so
            // exceptions from the refresh stay inside the task.
            Zenmetra.ViewModels.LoginInfo info = (Zenmetra.ViewModels.LoginInfo)loginInfo;
            Action refresh = () => RefreshLoginState(info);
            Task.Factory.StartNew(refresh);
        }

        internal static void RefreshLoginState(object loginInfo)
        {
            // A null login skips the authorization check entirely.
            if (loginInfo == null)
            {
                return;
            }
            bool authorized = RefreshAuthorization(loginInfo);
            if (authorized)
            {
                ShopSyncService.isSyncEnabled = true;
            }
            // If sync was already enabled earlier, the switch is still invoked here even when the
            // token check fails.
            if (ShopSyncService.isSyncEnabled)
            {
                Zenmetra.Services.TBShopReptile.SwitchFreeAndBusiness(ShopSyncService.isSyncEnabled);
            }
        }
    }
}
