using AppState;
using Clock;
using log4net;
using Resources2;
using Serialization;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Services;
using Zenmetra.Services._1688;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace A1688ShopSession
{
    internal static class ShopSyncHelper
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly Zenmetra.BLL.Shop ShopBll = new Zenmetra.BLL.Shop();

        /// <summary>
        /// 系统登录
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        internal static bool TrySyncShop(object o)
        {

            try
            {
                ShopInfo shop = (ShopInfo)o;

                if (shop.SessionId <= 0)
                {
                    Log.Info(string.Format(ResourceLookup.GetString2(81150), shop.ShopType, shop.ShopIdent));
                    return false;
                }

                if (shop.SellerId <= 0)
                {
                    Log.Info(string.Format(ResourceLookup.GetString2(81238), shop.ShopType, shop.ShopIdent));
                    return false;
                }

                if (string.IsNullOrWhiteSpace(shop.ApiLicence))
                {
                    Log.Info(string.Format(ResourceLookup.GetString2(81324), shop.ShopType, shop.ShopIdent));
                    return false;
                }

                if (string.IsNullOrWhiteSpace(shop.CustomerCode))
                {
                    Log.Info(string.Format(ResourceLookup.GetString2(81414), shop.ShopType, shop.ShopIdent));
                    return false;
                }

                if (string.IsNullOrWhiteSpace(SyncSession.Token))
                {
                    Log.Info(ResourceLookup.GetString2(81508));
                    return false;
                }

                string token = shop.CustomerCode.StartsWith(ResourceLookup.GetString2(81568))
                    ? PayloadDecoder.Decode(shop.CustomerCode.Substring(3))
                    : UtilHelper.StringUnZip(shop.CustomerCode);

                // The decoded value needs at least three comma-separated fields: session key, last
                // refresh time, and expiry timestamp.
                var items = token.Split(',');

                if (items.Length < 3)
                {
                    Log.Info(string.Format(ResourceLookup.GetString2(81578), shop.ShopType, shop.ShopIdent));
                    return false;
                }

                if (string.IsNullOrWhiteSpace(items[0]))
                {
                    Log.Info(string.Format(ResourceLookup.GetString2(81680), shop.ShopType, shop.ShopIdent));
                    return false;
                }

                if (string.IsNullOrWhiteSpace(items[1]) || !DateTime.TryParse(items[1], out DateTime lastTime))
                {
                    Log.Info(string.Format(ResourceLookup.GetString2(81780), shop.ShopType, shop.ShopIdent, items[1]));
                    return false;
                }

                if (string.IsNullOrWhiteSpace(items[2]) || !long.TryParse(items[2], out long expires))
                {
                    Log.Info(string.Format(ResourceLookup.GetString2(81896), shop.ShopType, shop.ShopIdent, items[2]));
                    return false;
                }

                // Rejection happens only if the expiry is more than two hours in the past. With
                // now at 12:00, an expiry at 10:30 still passes and one at 9:30 is rejected.
                if (expires < Extensions.Ext_ToTimestamp(SyncSession.GetLocalNow().AddHours(-2)))
                {
                    //过期
                    Log.Info(string.Format(ResourceLookup.GetString2(82026), shop.ShopType, shop.ShopIdent));
                    return false;
                }

                // A session refreshed within the last hour is reused as is. Anything older is
                // renewed through the API.
                if (lastTime >= SyncSession.GetLocalNow().AddHours(-1))
                {
                    ((LoginInfo)o).SessionKey = items[0];
                }
                else
                {
                    ApiResult<string> result = AliApiService.SubmitSign(shop.SessionId.ToString(), shop.SellerId.ToString(), shop.ApiLicence);
                    if (result.result == false)
                    {
                        Log.Info(string.Format(ResourceLookup.GetString2(82150), shop.ShopType, shop.ShopIdent, result.msg));
                        return false;
                    }

                    // The shop is reloaded from storage, so the update writes the stored record
                    // rather than the object passed in.
                    ShopInfo saved = ShopBll.GetBy(ResourceLookup.GetString2(82236), shop.ShopIdent);

                    var res = PayloadDecoder.DeserializePayload<SellerSession>(result.data);

                    ((LoginInfo)o).SessionKey = res.AccessToken;
                    shop.SessionId = res.SessionId;
                    shop.RefreshTime = SyncSession.GetLocalNow();
                    shop.ApiLicence = res.Token;
                    saved.SessionId = res.SessionId;

                    // The stored session data is rewritten only when ExpiresIn parses. The
                    // original expiry value is kept as the third field.
                    if (long.TryParse(res.ExpiresIn, out long expiresIn))
                    {
                        string payload = string.Format(ResourceLookup.GetString2(82248), res.AccessToken, Extensions.Ext_ToDateTime(expiresIn), expires);
                        saved.CustomerCode = string.Format(ResourceLookup.GetString2(82274), PayloadDecoder.ObfuscateToBase64(payload));
                        ShopBll.Update(saved);
                    }
                }

                // Business mode is switched in the background on both paths and does not delay the
                // result.
                RunLoginAsync(o);
            }
            catch (Exception ee)
            {
                // Any exception, including a failed cast or decode, is logged and rejects the
                // shop.
                Log.ErrorFormat(ResourceLookup.GetString2(82290), ee);
                return false;
            }

            // Success requires a non-blank session key after reuse or renewal.
            return !string.IsNullOrWhiteSpace(((LoginInfo)o).SessionKey);
        }

        internal static bool ValidateApiResult(object o)
        {
            try
            {
                ApiResult<string> result = AliApiService.GetByCode(o);
                if (result.result == false)
                {
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static void RunLoginAsync(object loginInfo)
        {
            LoginInfo li = (LoginInfo)loginInfo;
            Task.Factory.StartNew(() => UpdateBusinessFlag(li));
        }

        internal static void UpdateBusinessFlag(object o)
        {
            if (o == null) return;

            // The flag is set for every shop, so a deleted shop turns it off. Business mode is
            // switched only when it is on.
            ShopSyncService.isSyncEnabled = !((ShopInfo)o).IsDeleted;

            if (ShopSyncService.isSyncEnabled)
            {
                TBShopReptile.SwitchFreeAndBusiness(ShopSyncService.isSyncEnabled);
            }
        }
    }
}
