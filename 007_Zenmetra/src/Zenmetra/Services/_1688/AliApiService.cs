/*
 * Wraps remote operations for the 1688 site as static methods that each build a string dictionary
 * of parameters, starting with the current SyncSession.Token, and pass it with an operation name
 * to SignedApiClient.SendRequest. Some operation names and keys are literals; others are fetched
 * at call time from ResourceLookup.GetString2 by number. All methods share one failure pattern:
 * any exception while building parameters or sending is caught, logged, and turned into the
 * method's fresh ApiResult with result set to false and msg holding the exception message. Callers
 * therefore check the result flag rather than catching exceptions.
 */
using log4net;
using System;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Net.Http;
using System.Text;
using Zenmetra.Common.Models;
using System.Collections.Generic;
using Clock;
using Persistence;
using Resources2;
using SignedApi;
using StringOperations;
using TradeSync4;

namespace Zenmetra.Services._1688
{
    public class AliApiService
    {
        /// <summary>
        /// Shared by every method; each catch block logs a method label followed by the exception
        /// through this logger.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(AliApiService));
        #region 授权相关

        /// <summary>
        /// 获取授权链接
        /// </summary>
        /// <returns></returns>
        internal static ApiResult<string> GetLoginUrl()
        {
            // This default instance is what the catch block fills in: if building the dictionary
            // or SendRequest throws, the assignment below never happens, so this object carries
            // the failure.
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },//操作人token
                    { "siteCode", "1688" },//站点编码
                    { "memberID", "1688" },//成员ID
                    { "state", string.Format("{0}{1}", TradeSyncService.GetSessionKey().Substring(0,16), StartupHelper.AssemblyVersion)}
                };

                // On success the returned object replaces the default wholesale, so its flag and
                // message pass back to the caller unchanged.
                result = SignedApiClient.SendRequest("b2b.AliApiLogin.GetLoginUrl", Dic);
            }
            catch (Exception ex)
            {
                // Marks failure on the default result; nothing is rethrown, so the caller sees the
                // exception only through msg and the log.
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat("GetLoginUrl{0}", ex);
            }
            return result;
        }

        /// <summary>
        /// 获取token列表
        /// </summary>
        /// <returns></returns>
        internal static ApiResult<string> GetTokens(object code)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // The cast throws InvalidCastException when code is not a string; that failure is
                // caught below and reported as a failed result.
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },//操作人token
                    { "code", (string)code }
                };
                result = SignedApiClient.SendRequest("b2b.AliApiLogin.GetTokens", Dic);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat("GetTokens{0}", ex);
            }
            return result;
        }
        #endregion
        internal static ApiResult<string> SaveCartItem(object siteCode, object productId, object specId, int quantity)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // The key names for productId, specId and quantity come from the resource table,
                // so the wire names depend on it; quantity is sent as its decimal text, e.g. 3
                // becomes "3".
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { "siteCode", (string)siteCode },
                    { ResourceLookup.GetString2(17910), (string)productId },
                    { ResourceLookup.GetString2(84006), (string)specId },
                    { ResourceLookup.GetString2(84018), quantity.ToString() }
                };
                result = SignedApiClient.SendRequest(ResourceLookup.GetString2(84044), Dic);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat(ResourceLookup.GetString2(84098), ex);
            }
            return result;
        }
        internal static ApiResult<string> SubmitSign(object account, object userName, object password)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // userName and password are formatted into a pattern from the resource table and
                // hashed with a second looked-up argument; only account and the lowercased hash
                // are sent, not the password itself.
                var sign = TextHelpers.HashString(string.Format(ResourceLookup.GetString2(20960), userName, password), ResourceLookup.GetString2(84170));
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { ResourceLookup.GetString2(84238), (string)account },
                    { ResourceLookup.GetString2(84262), sign.ToLower() }
                };
                result = SignedApiClient.SendRequest(ResourceLookup.GetString2(84290), Dic);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat(ResourceLookup.GetString2(84356), ex);
            }
            return result;
        }
        internal static ApiResult<string> SubmitFullSign(object account, object first, object second, object third)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // Same steps as SubmitSign, with the same key numbers and hash argument, but the
                // formatted text covers account plus three values and the request goes to a
                // different operation name.
                var sign = TextHelpers.HashString(string.Format(ResourceLookup.GetString2(74726), account, first, second, third), ResourceLookup.GetString2(84170));
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { ResourceLookup.GetString2(84238), (string)account },
                    { ResourceLookup.GetString2(84262), sign.ToLower() }
                };
                result = SignedApiClient.SendRequest(ResourceLookup.GetString2(84444), Dic);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat(ResourceLookup.GetString2(84504), ex);
            }
            return result;
        }

        /// <summary>
        /// 获取销售订单列表
        /// </summary>
        /// <returns></returns>
        internal static ApiResult<string> GetOrderList(object siteCode, long orderId, long GID, object selectField, int pageIndex, int pageSize)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // orderId and GID are sent as decimal text; pageIndex and pageSize pass through
                // unchecked, so any range rules are left to the receiving side.
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { "siteCode", (string)siteCode },
                    { "GID", GID.ToString() },
                    { "orderId", orderId.ToString() },
                    { "selectField", (string)selectField },
                    { "pageIndex", pageIndex.ToString() },
                    { "pageSize", pageSize.ToString() }
                };

                result = SignedApiClient.SendRequest("b2b.AliApiOrder.GetOrderList", Dic);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat("GetOrderList{0}", ex);
            }
            return result;
        }
        internal static ApiResult<string> GetSiteItem(object siteCode, object productId)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // Reuses key 17910 for productId, the same key SaveCartItem uses, so both requests
                // name the product identically.
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { "siteCode", (string)siteCode },
                    { ResourceLookup.GetString2(17910), (string)productId }
                };
                result = SignedApiClient.SendRequest(ResourceLookup.GetString2(84856), Dic);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat(ResourceLookup.GetString2(84908), ex);
            }
            return result;
        }
        internal static ApiResult<string> SaveContent(object siteCode, object unused, object content, object code, object remark)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // content is encoded to UTF-8 and then Base64, e.g. "hi" becomes "aGk="; code is
                // lowercased, so a null code throws NullReferenceException, which is caught and
                // reported.
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { "siteCode", (string)siteCode },
                    { ResourceLookup.GetString2(84978), Convert.ToBase64String(Encoding.UTF8.GetBytes((string)content)) },
                    { ResourceLookup.GetString2(85002), ((string)code).ToLower() },
                    { ResourceLookup.GetString2(85034), (string)remark }
                };
                result = SignedApiClient.SendRequest(ResourceLookup.GetString2(85052), Dic);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat(ResourceLookup.GetString2(85108), ex);
            }
            return result;
        }
        internal static ApiResult<string> SubmitContent(object siteCode, object content)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // Uses the same content key and the same UTF-8 plus Base64 encoding as
                // SaveContent, but sends no code or remark.
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { "siteCode", (string)siteCode },
                    { ResourceLookup.GetString2(84978), Convert.ToBase64String(Encoding.UTF8.GetBytes((string)content)) }
                };
                result = SignedApiClient.SendRequest(ResourceLookup.GetString2(85182), Dic);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat(ResourceLookup.GetString2(85234), ex);
            }
            return result;
        }
        internal static ApiResult<string> GetByCode(object code)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                // Lowercases code under the same key SaveContent uses, so a code sent there in
                // mixed case and queried here in any case reaches the server in the same form.
                var Dic = new Dictionary<string, string>
                {
                    { "token", SyncSession.Token },
                    { ResourceLookup.GetString2(85002), ((string)code).ToLower() }
                };
                result = SignedApiClient.SendRequest(ResourceLookup.GetString2(85304), Dic);
            }
            catch (Exception ex)
            {
                // A non-string or null code ends up here through the cast or ToLower, yielding a
                // failed result instead of an exception.
                result.result = false;
                result.msg = ex.Message;
                logger.ErrorFormat(ResourceLookup.GetString2(85366), ex);
            }
            return result;
        }
    }
}
