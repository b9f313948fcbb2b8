using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interactivity;
using System.Web;
using System.Security.Cryptography;
using Zenmetra.Utility;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using log4net;
using System.Reflection;
using AppState;
using LoginSupport;
using RemoteApi.AuthorizationCalls;
using Serialization;
using Clock;
using Resources2;

namespace MgjLogin
{
    internal class LoginFlow
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        internal static bool ValidateSession(object c)
        {
            // c must cast to both ShopInfo and LoginInfo, or an InvalidCastException is thrown. A
            // non-positive SessionId fails before any remote call.
            if (((ShopInfo)c).SessionId <= 0)
            {
                Log.Info(string.Format(ResourceLookup.GetString2(183038), ((ShopInfo)c).ShopType, ((ShopInfo)c).ShopIdent));
                return false;
            }
            // With no global token, no request is sent, so a shop fails until the token is set.
            if (string.IsNullOrWhiteSpace(SyncSession.Token))
            {
                Log.Info(ResourceLookup.GetString2(183122));
                return false;
            }
            ApiResult<string> responseInfo = ApiCallService.SendSignedRequest(((ShopInfo)c).SessionId, ((ShopInfo)c).ShopIdent);
            if (!responseInfo.result)
            {
                Log.ErrorFormat(ResourceLookup.GetString2(183178) + responseInfo.code, responseInfo.msg);
                return false;
            }
            // The access token is fetched only when SessionKey is empty. An existing key is kept
            // without re-fetching.
            if (string.IsNullOrWhiteSpace(((LoginInfo)c).SessionKey))
            {
                ApiResult<string> resultInfo = ApiCallService.SendSignedBatchRequest(((ShopInfo)c).SessionId, ((ShopInfo)c).ShopIdent);
                if (!resultInfo.result)
                {
                    Log.ErrorFormat(ResourceLookup.GetString2(183272) + resultInfo.code, resultInfo.msg);
                }
                else if (string.IsNullOrWhiteSpace(resultInfo.data))
                {
                    Log.Error(ResourceLookup.GetString2(183368));
                }
                else
                {
                    MogujieAccessTokenInfo jObject = PayloadDecoder.DeserializePayload<MogujieAccessTokenInfo>(resultInfo.data);
                    ((LoginInfo)c).SessionKey = jObject.AccessToken;
                    // The re-run calls ValidateSession again, but SessionKey is now set, so the
                    // batch fetch is skipped and the chain stops.
                    StartBackgroundRefresh(c);
                }
            }
            // Returns true when a key was already present or was just fetched. Fetch failures only
            // log and end here as false.
            return !string.IsNullOrWhiteSpace(((LoginInfo)c).SessionKey);
        }

        internal static Tuple<bool, string> PromptLogin()
        {
            LoginInfo model = null;
            return ShowLoginWindow(ref model, ResourceLookup.GetString2(132876));
        }

        internal static Tuple<bool, string> ShowLoginWindow(ref LoginInfo model, string platform = "MGJ")
        {
            string shopIdent = null;
            Zenmetra.Views.LoginMgjView loginView = new Zenmetra.Views.LoginMgjView(model, platform);
            loginView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // ShowDialog returns bool?, so both null and false count as cancel.
            if (loginView.ShowDialog() != true)
            {
                return Tuple.Create(false, shopIdent);
            }

            shopIdent = loginView.GetViewModel().GetLoginInfo().ShopIdent;
            Zenmetra.BLL.Shop bll = new Zenmetra.BLL.Shop();
            var result = bll.GetBy(platform, shopIdent);
            // The shop must already exist locally and not be deleted. Otherwise this throws after
            // the dialog has closed.
            if (result == null || result.IsDeleted == true)
            {
                throw new Exception("唯品会平台门店系统暂不支持，平台支持唯品会商家直连商城由后台创建门店");
            }
            else
            {
                model = loginView.GetViewModel().GetLoginInfo();
            }
            model.Status = ResourceLookup.GetString2(83588);
            var s = ShopLoader.LoadShopCollection().PushOne(model);
            Zenmetra.MainWindow.Instance.RefreshShopList();
            StartBackgroundRefresh(model);
            return Tuple.Create(true, shopIdent);
        }


        internal static void StartBackgroundRefresh(object c)
        {
            LoginInfo loginInfo = (LoginInfo)c;
            Action newAction = delegate()
            {
                ProcessLoginState(loginInfo);
            };
            // Runs on the thread pool and is not awaited, so the caller returns before validation
            // finishes.
            Task.Factory.StartNew(newAction);
        }

        internal static void ProcessLoginState(object c)
        {
            if (c == null)
            {
                return;
            }
            if (ValidateSession(c))
            {
                // The flag is only set here, never cleared. A failed check still switches modes if
                // an earlier run enabled it.
                ShopSyncService.isSyncEnabled = true;
            }
            if (!ShopSyncService.isSyncEnabled)
            {
                return;
            }
            Zenmetra.Services.TBShopReptile.SwitchFreeAndBusiness(ShopSyncService.isSyncEnabled);
        }
    }
}
