/*
 * Signs a shop in through a modal login window and refreshes a shop's session state against a
 * remote API. SyncShop checks the seller id, session id, shop identifier, shared session token and
 * API licence. It then makes a signed batch request and stores an AES-hex session key on the shop
 * object. Only when no expiry is recorded yet does it make a signed number request, whose payload
 * supplies that expiry. ShowLoginDialog opens the window, confirms the chosen shop exists and is
 * not deleted, adds it to the loaded shop collection and refreshes the main window's list.
 */
using log4net;
using System;
using System.Windows;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;

namespace Zenmetra.Services.YouZan
{
    public class YZApi
    {
        /// <summary>
        /// Created in the static constructor after EnsureInitialized and keyed by the declaring
        /// type of that constructor, which is YZApi.
        /// </summary>
        static readonly ILog log;

        internal static Tuple<bool, string> StartLogin()
        {
            LoginInfo info = null;
            // Starts from a null LoginInfo so the dialog opens without prefilled details; only the
            // success flag and shop identifier come back to the caller.
            return ShowLoginDialog(ref info, Resources2.ResourceLookup.GetString2(106276));
        }

        /// <summary>
        /// Logs the reason and returns false as soon as a prerequisite is missing or a call fails;
        /// the catch keeps any exception from escaping. The argument must pass both the ShopInfo
        /// casts used for reading and the LoginInfo casts used for writing, otherwise the cast
        /// exception is logged and false returned.
        /// </summary>
        internal static bool SyncShop(object c)
        {
            try
            {
                // Zero or negative seller ids count as missing; session ids are checked the same
                // way next.
                if (GetSellerId(c) <= 0L)
                {
                    LogInfo(log, FormatString(GetMessage(106284), GetShopType(c), GetShopIdent(c)));
                    return false;
                }
                if (GetSessionId(c) <= 0L)
                {
                    LogInfo(log, FormatString(GetMessage(106368), GetShopType(c), GetShopIdent(c)));
                    return false;
                }
                if (IsNullOrBlank(GetShopIdent(c)))
                {
                    LogInfo(log, GetMessage(106450));
                    return false;
                }
                // The token comes from the shared sync session rather than the shop, so every
                // shop's sync depends on that one value.
                if (IsNullOrBlank(GetToken()))
                {
                    LogInfo(log, GetMessage(106512));
                    return false;
                }
                if (IsNullOrBlank(GetApiLicence(c)))
                {
                    LogInfo(log, GetMessage(106566));
                    return false;
                }

                // Only the success of this signed batch request is checked; its data is not read
                // afterwards.
                ApiResult<string> batchResult = PddServices.ZenmetraApiService.GetSignedBatchRequest(GetToken(), GetSessionId(c), GetShopIdent(c), GetSellerId(c));
                if (!IsApiSuccess(batchResult))
                {
                    LogInfo(log, FormatArgs(GetMessage(106630), new object[] { GetShopType(c), GetShopIdent(c), GetApiCode(batchResult), GetApiMessage(batchResult) }));
                    return false;
                }

                // The stored licence is DES-decrypted and passed, with the session token, to
                // AES-encrypt a string formatted from the seller id and shop identifier; the hex
                // result becomes the session key.
                string licenceKey = (string)DecryptDes(GetApiLicence(c));
                SetSessionKey(c, AesEncryptHex(FormatString(GetMessage(96748), GetSellerId(c), GetShopIdent(c)), licenceKey, GetToken()));

                // A nonzero stored expiry means one was already fetched, so the second request is
                // skipped and success is reported with only the session key refreshed.
                if (GetExpireTime(c) != 0L)
                {
                    return true;
                }

                ApiResult<string> numberResult = PddServices.ZenmetraApiService.GetSignedNumberRequest(GetToken(), GetSessionId(c), GetShopIdent(c), GetSellerId(c));
                if (!IsApiSuccess(numberResult))
                {
                    LogErrorFormat(log, GetMessage(106720), GetApiCode(numberResult), GetApiMessage(numberResult));
                    return false;
                }

                // ExpiresIn arrives as text and must parse as a long: "7200" gives 7200, while a
                // null session or non-numeric text logs an error and returns false.
                SellerSession session = Serialization.PayloadDecoder.DeserializePayload<SellerSession>(numberResult.data);
                long expiresIn;
                if (session == null || !long.TryParse((string)GetExpiresIn(session), out expiresIn))
                {
                    LogErrorArgs(log, GetMessage(96810), new object[0]);
                    return false;
                }

                // The parsed value is stored as given, without adding the current time.
                SetExpireTime(c, expiresIn);
                return true;
            }
            catch (Exception ex)
            {
                LogError(log, GetMessage(106762), ex);
                return false;
            }
        }

        /// <summary>
        /// Returns (false, null) when the dialog does not end with a true result. It throws when
        /// the selected shop is missing or deleted. On success it replaces the caller's LoginInfo
        /// through the ref parameter. d is the shop type key used both for the window and for the
        /// shop lookup.
        /// </summary>
        internal static Tuple<bool, string> ShowLoginDialog(ref LoginInfo c, string d = "yz")
        {
            string sellerId = null;

            var ccwLogin = new Views.LoginYouZan(c, d);
            //设置登录窗体居中显示
            ccwLogin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            if (ccwLogin.ShowDialog() != true)
                return Tuple.Create(false, sellerId);

            string shopIdent = ccwLogin.ViewModel.LoginInfo.ShopIdent;

            //  获取详细店铺信息
            var shopApi = new Zenmetra.BLL.Shop();
            var shop = shopApi.GetBy(d, shopIdent);
            // For a null shop the comparison becomes null != false, which is true, so a missing
            // shop throws just like a deleted one; only IsDeleted == false continues.
            if (shop?.IsDeleted != false)
            {
                throw new Exception(Resources2.ResourceLookup.GetString2(106804));
            }

            // The caller's reference is replaced only after the shop check passes, so a thrown
            // error leaves it unchanged.
            c = ccwLogin.ViewModel.LoginInfo;

            sellerId = shopIdent;
            c.Status = Resources2.ResourceLookup.GetString2(83588);

            // The status is set before the push so the stored entry carries it, and the main list
            // is refreshed afterwards to show the shop.
            var succss_flag = LoginSupport.ShopLoader.LoadShopCollection().PushOne(c);

            MainWindow.GetInstance().RefreshShopList();

            return Tuple.Create(true, sellerId);
        }

        public YZApi()
        {
            EnsureInitialized();
        }

        /// <summary>
        /// Warmup runs before the logger is created, and the instance constructor repeats it.
        /// </summary>
        static YZApi()
        {
            EnsureInitialized();
            log = (ILog)GetLogger(GetDeclaringType(GetCurrentMethod()));
        }

        internal static long GetSellerId(object c)
        {
            return ((ShopInfo)c).SellerIdV2;
        }
        internal static object GetMessage(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }
        internal static object GetShopType(object c)
        {
            return ((ShopInfo)c).ShopType;
        }
        internal static object GetShopIdent(object c)
        {
            return ((ShopInfo)c).ShopIdent;
        }
        internal static object FormatString(object c, object d, object e)
        {
            return string.Format((string)c, d, e);
        }
        internal static void LogInfo(object c, object d)
        {
            ((ILog)c).Info(d);
        }
        internal static long GetSessionId(object c)
        {
            return ((ShopInfo)c).SessionId;
        }
        /// <summary>
        /// Null, empty and whitespace-only strings all count as blank; a non-string argument throws
        /// a cast exception.
        /// </summary>
        internal static bool IsNullOrBlank(object c)
        {
            return string.IsNullOrWhiteSpace((string)c);
        }
        internal static object GetToken()
        {
            return Clock.SyncSession.Token;
        }
        internal static object GetApiLicence(object c)
        {
            return ((ShopInfo)c).ApiLicence;
        }
        internal static bool IsApiSuccess(object c)
        {
            return ((ApiResult<string>)c).result;
        }
        internal static int GetApiCode(object c)
        {
            return ((ApiResult<string>)c).code;
        }
        internal static object GetApiMessage(object c)
        {
            return ((ApiResult<string>)c).msg;
        }
        internal static object FormatArgs(object c, object d)
        {
            return string.Format((string)c, (object[])d);
        }
        internal static object DecryptDes(object c)
        {
            return Security.DecryptDES((string)c);
        }
        internal static object AesEncryptHex(object c, object d, object e)
        {
            return Security.AesEncryptHex((string)c, (string)d, (string)e);
        }
        internal static void SetSessionKey(object c, object d)
        {
            ((LoginInfo)c).SessionKey = (string)d;
        }
        /// <summary>
        /// Zero means no expiry has been recorded, which is what makes SyncShop fetch one.
        /// </summary>
        internal static long GetExpireTime(object c)
        {
            return ((LoginInfo)c).ExprieTime;
        }
        internal static void LogErrorFormat(object c, object d, object e, object g)
        {
            ((ILog)c).ErrorFormat((string)d, e, g);
        }
        internal static object GetExpiresIn(object c)
        {
            return ((SellerSession)c).ExpiresIn;
        }
        internal static void LogErrorArgs(object c, object d, object e)
        {
            ((ILog)c).ErrorFormat((string)d, (object[])e);
        }
        internal static void SetExpireTime(object c, long value)
        {
            ((LoginInfo)c).ExprieTime = value;
        }
        internal static void LogError(object c, object d, object e)
        {
            ((ILog)c).ErrorFormat((string)d, e);
        }
        internal static bool AlwaysTrue()
        {
            return true;
        }
        internal static bool AlwaysFalse()
        {
            return false;
        }
        internal static void EnsureInitialized()
        {
            Startup.Initializer.Warmup();
        }
        internal static object GetCurrentMethod()
        {
            return System.Reflection.MethodBase.GetCurrentMethod();
        }
        internal static Type GetDeclaringType(object c)
        {
            return ((System.Reflection.MemberInfo)c).DeclaringType;
        }
        internal static object GetLogger(Type c)
        {
            return LogManager.GetLogger(c);
        }
    }
}
