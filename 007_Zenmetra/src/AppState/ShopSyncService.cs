using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace AppState
{
    internal class ShopSyncService
    {
        private static readonly object log;
        private static object shopDal;
        internal static object legacyHandle;
        internal static object retryState;
        internal static bool isInitialized;
        internal static object versionTag;
        internal static object stateTag;
        private static object sharedStore;
        private static object appSettingsCache;
        internal static bool isSyncEnabled;
        internal static bool IsAdvance;

        /// <summary>
        /// Environment is trimmed before the comparisons, so " x " matches "x". The comparisons are
        /// ordinal and case-sensitive. A blank or unrecognised environment falls back to the same
        /// formatted URL built from all four arguments.
        /// </summary>
        internal static string ResolveEndpointUrl(object first, object second, object environment, object fourth)
        {
            if (IsBlank(environment))
            {
                return (string)FormatString(GetString(81108), new object[] { first, second, environment, fourth });
            }
            string value = (string)TrimValue(environment);
            if (AreEqual(value, GetString(206926)))
            {
                return (string)GetString(207120);
            }
            if (AreEqual(value, GetString(206994)))
            {
                return (string)GetString(207134);
            }
            if (AreEqual(value, GetString(207064)))
            {
                return (string)GetString(207196);
            }
            return (string)FormatString(GetString(81108), new object[] { first, second, environment, fourth });
        }

        public static string SignParamsMd5(IDictionary<string, string> parameters, object secret)
        {
            // Keys are re-sorted with ordinal comparison, so uppercase letters sort before
            // lowercase ("B" before "a"). The signature only matches if the other side sorts the
            // same way. A null dictionary throws here.
            IDictionary<string, string> sorted = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            StringBuilder query = new StringBuilder((string)secret);
            foreach (KeyValuePair<string, string> pair in sorted)
            {
                // A pair with an empty key or an empty value adds nothing to the signed string.
                // Example: {"a":"1","b":""} with secret "s" hashes "sa1".
                if (!string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value))
                {
                    query.Append(pair.Key).Append(pair.Value);
                }
            }
            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(query.ToString()));
            StringBuilder result = new StringBuilder();
            for (int index = 0; index < hash.Length; index++)
            {
                // Each hash byte is rendered with the format string from the resource table, so
                // the output length and case come from that format.
                result.Append(hash[index].ToString(Resources2.ResourceLookup.GetString2(97446)));
            }
            return result.ToString();
        }

        /// <summary>
        /// The layout depends on signMethod. The secret is prepended only when signMethod equals
        /// the first resource string. The body goes after the sorted pairs. Then either the secret
        /// keys an HMAC-MD5, or it is appended and the whole string is MD5-hashed.
        /// </summary>
        public static string SignParamsHmac(IDictionary<string, string> parameters, object body, object secret, object signMethod)
        {
            IDictionary<string, string> sorted = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            StringBuilder query = new StringBuilder();
            // The resource string is the receiver of Equals, so a null signMethod just compares
            // false.
            if (Resources2.ResourceLookup.GetString2(318982).Equals((string)signMethod))
            {
                query.Append((string)secret);
            }
            foreach (KeyValuePair<string, string> pair in sorted)
            {
                if (!string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value))
                {
                    query.Append(pair.Key).Append(pair.Value);
                }
            }
            // The body is appended raw after the sorted pairs and before any trailing secret. A
            // null or empty body adds nothing.
            if (!string.IsNullOrEmpty((string)body))
            {
                query.Append((string)body);
            }
            byte[] hash;
            if (Resources2.ResourceLookup.GetString2(318992).Equals((string)signMethod))
            {
                HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes((string)secret));
                hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(query.ToString()));
            }
            else
            {
                // Only the plain MD5 path puts the secret at the end. The HMAC path uses it as the
                // key instead.
                query.Append((string)secret);
                MD5 md5 = MD5.Create();
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(query.ToString()));
            }
            StringBuilder result = new StringBuilder();
            for (int index = 0; index < hash.Length; index++)
            {
                result.Append(hash[index].ToString(Resources2.ResourceLookup.GetString2(97446)));
            }
            return result.ToString();
        }

        internal static string SignParamsWithTimestamp(IDictionary<string, string> parameters, object prefix, object secret, long timestamp)
        {
            IDictionary<string, string> sorted = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);
            StringBuilder query = new StringBuilder((string)prefix);
            foreach (KeyValuePair<string, string> pair in sorted)
            {
                if (!string.IsNullOrEmpty(pair.Key) && !string.IsNullOrEmpty(pair.Value))
                {
                    query.Append(pair.Key).Append(pair.Value);
                }
            }
            query.Append((string)secret);
            // Example: prefix "p", {"b":"2","a":"1"}, secret "s", timestamp 1700 hash
            // "pa1b2s1700".
            query.Append(timestamp);
            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(query.ToString()));
            StringBuilder result = new StringBuilder();
            for (int index = 0; index < hash.Length; index++)
            {
                result.Append(hash[index].ToString(Resources2.ResourceLookup.GetString2(97446)));
            }
            // Only this variant lowercases the final text. The other two return whatever case the
            // byte format produces.
            return result.ToString().ToLower();
        }

        internal static Gateway.TopGatewayClient SharedStore
        {
            get
            {
                if (sharedStore == null)
                {
                    sharedStore = new Gateway.TopGatewayClient();
                }
                return (Gateway.TopGatewayClient)sharedStore;
            }
        }

        internal static Gateway.TopGatewayClient CreateClient() => SharedStore;

        internal static App.Gateway.GatewayClient AppSettingsCache
        {
            get
            {
                if (appSettingsCache == null)
                {
                    appSettingsCache = new App.Gateway.GatewayClient();
                }
                return (App.Gateway.GatewayClient)appSettingsCache;
            }
        }

        /// <summary>
        /// Every exception is logged and swallowed, so callers cannot tell whether the refresh
        /// worked. On a failed result the login is left unchanged.
        /// </summary>
        internal static void RefreshLoginCore(object login)
        {
            try
            {
                Zenmetra.Common.Models.ApiResult<string> result = PddServices.ZenmetraApiService.GetStockList(GetCurrentToken(), GetLoginToken(login));
                if (!IsSuccessful(result))
                {
                    LogErrorFormat(log, GetString(319004), GetResultCode(result), GetResultMessage(result));
                    return;
                }
                Zenmetra.Common.Models.AccessTokenInfo token = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Common.Models.AccessTokenInfo>(result.data);
                // The same object is cast to both LoginInfo and ShopInfo by these setters, so it
                // must be usable as both.
                SetSellerId(login, GetUserId(token));
                SetSessionKey(login, GetAccessToken(token));
                SetShopSessionId(login, GetAccessSessionId(token));
                SetSubUserNick(login, GetSubUserNick(token));
                SetOnlineState(login, true);
                // Only a zero SellerIdV2 is filled in, and only then is the shop written through
                // the DAL. The other fields set above are changed in memory only.
                if (GetSellerIdV2(login) == 0L)
                {
                    SetSellerIdV2(login, GetSellerId(token));
                    UpdateShop(shopDal, login);
                }
            }
            catch (Exception ex)
            {
                LogErrorWithException(log, GetString(319064), ex);
            }
        }

        /// <summary>
        /// Returns false for a null login, a blank login token or a blank current token, before any
        /// backend call is made.
        /// </summary>
        internal static bool TryValidateLogin(object login)
        {
            LoginRiskContext context = new LoginRiskContext();
            context.loginInfo = (Zenmetra.ViewModels.LoginInfo)login;
            if (context.loginInfo == null)
            {
                LogInfo(log, GetString(319114));
                return false;
            }
            if (IsBlank(GetLoginToken(context.loginInfo)))
            {
                LogInfo(log, FormatMessage(GetString(319160), GetShopIdent(context.loginInfo)));
                return false;
            }
            if (IsBlank(GetCurrentToken()))
            {
                LogInfo(log, GetString(319226));
                return false;
            }

            Zenmetra.Common.Models.ApiResult<string> checkResult = PddServices.ZenmetraApiService.GetSkuList(GetCurrentToken(), GetLoginToken(context.loginInfo));
            if (!IsSuccessful(checkResult))
            {
                int checkCode = GetResultCode(checkResult);
                // Codes 3114 and 3121 trigger a token refresh, but this check still returns false.
                if (checkCode == 3114 || checkCode == 3121)
                {
                    RefreshLogin(context.loginInfo);
                }
                LogError(log, ConcatStrings(GetString(319282), GetResultCode(checkResult), GetResultMessage(checkResult)));
                return false;
            }

            // An existing session key means success without fetching a token, starting the trade
            // check or running the risk verification.
            if (!IsBlank(GetSessionKey(context.loginInfo)))
            {
                return true;
            }

            Zenmetra.Common.Models.ApiResult<string> tokenResult = PddServices.ZenmetraApiService.UpdateItemPrice(GetCurrentToken(), GetLoginToken(context.loginInfo), GetShopSessionId(context.loginInfo));
            if (!IsSuccessful(tokenResult))
            {
                int tokenCode = GetResultCode(tokenResult);
                if (tokenCode == 3114 || tokenCode == 3121)
                {
                    RefreshLogin(context.loginInfo);
                }
                LogError(log, ConcatStrings(GetString(319400), GetResultCode(tokenResult), GetResultMessage(tokenResult)));
                // The session key was blank at the check above. The result therefore reflects
                // whether the refresh triggered just before managed to set it.
                return !IsBlank(GetSessionKey(context.loginInfo));
            }
            if (tokenResult.data == null)
            {
                return !IsBlank(GetSessionKey(context.loginInfo));
            }

            Zenmetra.Common.Models.AccessTokenInfo token = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Common.Models.AccessTokenInfo>(tokenResult.data);
            SetSellerId(context.loginInfo, GetUserId(token));
            SetSessionKey(context.loginInfo, GetAccessToken(token));
            SetShopSessionId(context.loginInfo, GetAccessSessionId(token));
            SetSubUserNick(context.loginInfo, GetSubUserNick(token));
            // SellerIdV2 is persisted only the first time it is learned, as in RefreshLoginCore.
            if (GetSellerIdV2(context.loginInfo) == 0L)
            {
                SetSellerIdV2(context.loginInfo, GetSellerId(token));
                UpdateShop(shopDal, context.loginInfo);
            }
            // These run before the risk verification, so they start even if that verification
            // later fails.
            StartTradeCheck(context.loginInfo);
            ValidateSubscription(context.loginInfo);

            try
            {
                // The risk check may open a modal WPF dialog, so it runs on the Init view's
                // dispatcher thread. Invoke blocks this thread until the dialog flow finishes.
                object dispatcher = GetDispatcher(GetInitView());
                Func<bool> verify = new Func<bool>(context.RunRiskVerification);
                object verified = InvokeOnDispatcher(dispatcher, verify, new object[0]);
                return (bool)verified;
            }
            catch (Exception ex)
            {
                // Any failure in the dispatched verification, including the dialog, counts as a
                // failed validation.
                LogErrorWithException(log, GetString(319514), ex);
                return false;
            }
        }

        /// <summary>
        /// Falls back to local DateTime.Now when there is no token, the call fails, the payload is
        /// not a whole number or an exception occurs. Callers cannot tell server time from local
        /// time.
        /// </summary>
        internal static DateTime ServerTime
        {
            get
            {
                if (IsBlank(GetCurrentToken()))
                {
                    LogInfo(log, GetString(319582));
                    return GetNow();
                }
                try
                {
                    Zenmetra.Common.Models.ApiResult<string> result = PddServices.ZenmetraApiService.GetOrderList(GetCurrentToken());
                    if (!IsSuccessful(result))
                    {
                        LogErrorWithException(log, GetString(319642), GetResultMessage(result));
                        return GetNow();
                    }
                    string payload = Serialization.PayloadDecoder.DeserializePayload<string>(result.data);
                    long timestamp;
                    if (long.TryParse(payload, out timestamp))
                    {
                        return ToDateTime(timestamp);
                    }
                    return GetNow();
                }
                catch (Exception ex)
                {
                    LogErrorWithException(log, GetString(319714), ex);
                    return GetNow();
                }
            }
        }

        /// <summary>
        /// Returns the first login whose session key equals the given key, using ordinal,
        /// case-sensitive comparison. A blank key, no match or any exception gives null.
        /// </summary>
        internal static Zenmetra.ViewModels.LoginInfo FindLoginInfo(object sessionKey)
        {
            if (IsBlank(sessionKey))
            {
                return null;
            }
            try
            {
                // The collection is fetched again on every call rather than cached here.
                Zenmetra.ViewModels.LoginInfoCollection logins = (Zenmetra.ViewModels.LoginInfoCollection)GetLoginInfoCollection();
                if (logins != null && GetCount(logins) > 0)
                {
                    IEnumerator<Zenmetra.ViewModels.LoginInfo> enumerator = logins.GetEnumerator();
                    try
                    {
                        while (MoveNextItem(enumerator))
                        {
                            Zenmetra.ViewModels.LoginInfo current = enumerator.Current;
                            if (!IsBlank(GetSessionKey(current)) && MatchesToken(GetSessionKey(current), sessionKey))
                            {
                                return current;
                            }
                        }
                    }
                    finally
                    {
                        // Disposal runs in finally, so it also happens on the early return of a
                        // match.
                        if (enumerator != null)
                        {
                            DisposeResource(enumerator);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogErrorWithException(log, GetString(319792), ex);
            }
            return null;
        }

        static ShopSyncService()
        {
            // GetCurrentMethod is evaluated inside GetCurrentMethodBase, whose declaring type is
            // this class, so the logger is named after ShopSyncService.
            log = GetLogger(GetDeclaringType(GetCurrentMethodBase()));
            shopDal = new Zenmetra.DAL.Shop();
            isInitialized = true;
            versionTag = GetString(319900);
            stateTag = GetString(319980);
            isSyncEnabled = false;
            IsAdvance = false;
        }

        /// <summary>
        /// Null, empty and whitespace-only strings all count as blank. A non-string argument throws
        /// InvalidCastException.
        /// </summary>
        internal static bool IsBlank(object value)
        {
            return string.IsNullOrWhiteSpace((string)value);
        }

        internal static object GetString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        internal static object FormatString(object format, object args)
        {
            return string.Format((string)format, (object[])args);
        }

        internal static object TrimValue(object value)
        {
            return ((string)value).Trim();
        }

        /// <summary>
        /// The string == operator gives ordinal, case-sensitive equality, and two nulls count as
        /// equal.
        /// </summary>
        internal static bool AreEqual(object left, object right)
        {
            return (string)left == (string)right;
        }

        internal static object GetCurrentToken()
        {
            return Clock.SyncSession.Token;
        }

        internal static object GetLoginToken(object login)
        {
            return ((Zenmetra.ViewModels.LoginInfo)login).Token;
        }

        internal static bool IsSuccessful(object result)
        {
            return ((Zenmetra.Common.Models.ApiResult<string>)result).result;
        }

        internal static long GetUserId(object token)
        {
            return ((Zenmetra.Common.Models.AccessTokenInfo)token).UserId;
        }

        internal static void SetSellerId(object shop, long value)
        {
            ((Zenmetra.Models.ShopInfo)shop).SellerId = value;
        }

        internal static object GetAccessToken(object token)
        {
            return ((Zenmetra.Common.Models.AccessTokenInfo)token).AccessToken;
        }

        internal static void SetSessionKey(object login, object value)
        {
            ((Zenmetra.ViewModels.LoginInfo)login).SessionKey = (string)value;
        }

        internal static long GetAccessSessionId(object token)
        {
            return ((Zenmetra.Common.Models.AccessTokenInfo)token).SessionId;
        }

        internal static void SetShopSessionId(object shop, long value)
        {
            ((Zenmetra.Models.ShopInfo)shop).SessionId = value;
        }

        internal static object GetSubUserNick(object token)
        {
            return ((Zenmetra.Common.Models.AccessTokenInfo)token).SubTaobaoUserNick;
        }

        internal static void SetSubUserNick(object login, object value)
        {
            ((Zenmetra.ViewModels.LoginInfo)login).SubTaobaoUserNick = (string)value;
        }

        internal static void SetOnlineState(object login, bool value)
        {
            ((Zenmetra.ViewModels.LoginInfo)login).IsOnline = value;
        }

        internal static long GetSellerIdV2(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).SellerIdV2;
        }

        internal static long GetSellerId(object token)
        {
            return ((Zenmetra.Common.Models.AccessTokenInfo)token).SellerId;
        }

        internal static void SetSellerIdV2(object shop, long value)
        {
            ((Zenmetra.Models.ShopInfo)shop).SellerIdV2 = value;
        }

        internal static void UpdateShop(object dal, object shop)
        {
            ((Zenmetra.DAL.Shop)dal).Update((Zenmetra.Models.ShopInfo)shop);
        }

        internal static int GetResultCode(object result)
        {
            return ((Zenmetra.Common.Models.ApiResult<string>)result).code;
        }

        internal static object GetResultMessage(object result)
        {
            return ((Zenmetra.Common.Models.ApiResult<string>)result).msg;
        }

        internal static void LogErrorFormat(object logger, object format, object first, object second)
        {
            ((log4net.ILog)logger).ErrorFormat((string)format, first, second);
        }

        internal static void LogErrorWithException(object logger, object format, object value)
        {
            ((log4net.ILog)logger).ErrorFormat((string)format, value);
        }

        internal static void LogInfo(object logger, object message)
        {
            ((log4net.ILog)logger).Info(message);
        }

        internal static object GetShopIdent(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopIdent;
        }

        internal static object FormatMessage(object format, object value)
        {
            return string.Format((string)format, value);
        }

        internal static void RefreshLogin(object login)
        {
            RefreshLoginCore(login);
        }

        internal static object ConcatStrings(object first, object second, object third)
        {
            return string.Concat(first, second, third);
        }

        internal static void LogError(object logger, object message)
        {
            ((log4net.ILog)logger).Error(message);
        }

        internal static object GetSessionKey(object login)
        {
            return ((Zenmetra.ViewModels.LoginInfo)login).SessionKey;
        }

        internal static long GetShopSessionId(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).SessionId;
        }

        internal static void StartTradeCheck(object login)
        {
            Zenmetra.Services.TBShopReptile.StartupCheckTrade((Zenmetra.ViewModels.LoginInfo)login);
        }

        internal static void ValidateSubscription(object login)
        {
            Zenmetra.Services.TBShopReptile.ValidateSubscribeAsync((Zenmetra.ViewModels.LoginInfo)login);
        }

        internal static object GetInitView()
        {
            return Zenmetra.Views.Init.GetInstance();
        }

        internal static object GetDispatcher(object view)
        {
            return ((System.Windows.Threading.DispatcherObject)view).Dispatcher;
        }

        internal static object InvokeOnDispatcher(object dispatcher, object method, object args)
        {
            return ((System.Windows.Threading.Dispatcher)dispatcher).Invoke((Delegate)method, (object[])args);
        }

        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        internal static DateTime ToDateTime(long value)
        {
            return Zenmetra.Utility.Extensions.Ext_ToDateTime(value);
        }

        internal static object GetLoginInfoCollection()
        {
            return LoginSupport.ShopLoader.LoadShopCollection();
        }

        internal static int GetCount(object collection)
        {
            return ((Zenmetra.ViewModels.LoginInfoCollection)collection).Count;
        }

        /// <summary>
        /// The left side must not be null. FindLoginInfo ensures this by testing IsBlank first.
        /// </summary>
        internal static bool MatchesToken(object left, object right)
        {
            return ((string)left).Equals((string)right);
        }

        internal static bool MoveNextItem(object enumerator)
        {
            return ((System.Collections.IEnumerator)enumerator).MoveNext();
        }

        internal static void DisposeResource(object resource)
        {
            ((IDisposable)resource).Dispose();
        }

        internal static object GetCurrentMethodBase()
        {
            return System.Reflection.MethodBase.GetCurrentMethod();
        }

        internal static Type GetDeclaringType(object member)
        {
            return ((System.Reflection.MemberInfo)member).DeclaringType;
        }

        internal static object GetLogger(Type type)
        {
            return log4net.LogManager.GetLogger(type);
        }

        private sealed class LoginRiskContext
        {
            public Zenmetra.ViewModels.LoginInfo loginInfo;

            /// <summary>
            /// Passes only when the trade status query succeeds and either the risk score is at
            /// most 0.5 or the user confirms the dialog and the follow-up query also succeeds.
            /// </summary>
            public bool RunRiskVerification()
            {
                Zenmetra.ViewModels.Models.AliResult riskResult = (Zenmetra.ViewModels.Models.AliResult)ConvertResult(loginInfo);
                // The result must equal the resource text exactly. A null result compares false
                // and is treated as failure.
                if (!IsSameValue(GetLocalizedText(83422), GetResultValue(riskResult)))
                {
                    LogErrorMessage(ShopSyncService.log, FormatText(GetLocalizedText(341578), GetErrorMessage(riskResult)));
                    return false;
                }
                // A score of exactly 0.5 still passes without showing the dialog.
                if (GetRiskScore(riskResult) <= 0.5)
                {
                    return true;
                }

                Zenmetra.Savety dialog = new Zenmetra.Savety(loginInfo);
                bool? dialogResult = dialog.ShowDialog();
                // Both false and null (the dialog closed without a result) count as a refusal.
                if (dialogResult != true)
                {
                    return false;
                }

                // After confirmation a different query is made, and its result is checked against
                // the same success text.
                Zenmetra.ViewModels.Models.AliResult verifyResult = (Zenmetra.ViewModels.Models.AliResult)ParseAliResult(loginInfo);
                if (!IsSameValue(GetLocalizedText(83422), GetResultValue(verifyResult)))
                {
                    LogErrorMessage(ShopSyncService.log, FormatText(GetLocalizedText(341554), GetErrorMessage(verifyResult)));
                    return false;
                }
                LogInfoMessage(ShopSyncService.log, GetLocalizedText(341482));
                return true;
            }

            internal static object ConvertResult(object login)
            {
                return TradeSync4.TradeSyncService.QueryTradeStatus(login);
            }

            internal static object GetLocalizedText(int id)
            {
                return Resources2.ResourceLookup.GetString2(id);
            }

            internal static object GetResultValue(object result)
            {
                return ((Zenmetra.ViewModels.Models.AliResult)result).result;
            }

            internal static bool IsSameValue(object left, object right)
            {
                return ((string)left).Equals((string)right);
            }

            internal static double GetRiskScore(object result)
            {
                return ((Zenmetra.ViewModels.Models.AliResult)result).risk;
            }

            internal static object ParseAliResult(object login)
            {
                return TradeSync4.TradeSyncService.QueryAliResult(login);
            }

            internal static void LogInfoMessage(object logger, object message)
            {
                ((log4net.ILog)logger).Info(message);
            }

            internal static object GetErrorMessage(object result)
            {
                return ((Zenmetra.ViewModels.Models.AliResult)result).errMsg;
            }

            internal static object FormatText(object format, object value)
            {
                return string.Format((string)format, value);
            }

            internal static void LogErrorMessage(object logger, object message)
            {
                ((log4net.ILog)logger).Error(message);
            }
        }
    }
}
