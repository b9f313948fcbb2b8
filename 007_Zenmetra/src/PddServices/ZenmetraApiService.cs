/*
 * Wraps a set of server endpoints as static calls that each build a string-keyed parameter
 * dictionary, post it through SignedApiClient.SendRequest and return an ApiResult whose result
 * flag and msg report the outcome. Most calls read the shared session token from SyncSession.Token
 * at call time, while others take a token argument; several also read the eid from
 * SyncSession.LoadCachedAccountNode or the account from SyncSession.GetActiveAccount. Inside the
 * try blocks an AggregateException becomes its innermost message through GetInnermostMessage, and
 * any other exception is logged through log4net with its message copied into msg. The two trade
 * fetchers also decode and parse the response body into typed trade objects, and a group of item
 * calls retries up to three times when the request throws.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using log4net;
using DevExpress.Xpf.Editors.Helpers;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Top.Api.Response;
using Persistence;
using Clock;
using SignedApi;
using TradeSync4;
using Serialization;
namespace PddServices
{
    /// <summary>
    /// Has no instance state, since every member is static. Each call depends only on its arguments
    /// and on the static SyncSession state read while it runs, so the same call can give different
    /// requests as that state changes.
    /// </summary>
    internal class ZenmetraApiService
    {
        /// <summary>
        /// Declared as object, so each logging site casts it back to log4net's ILog before use. In
        /// a static field initializer the current method's declaring type is this class, so the
        /// logger is named after ZenmetraApiService.
        /// </summary>
        private static readonly object Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Follows the InnerException chain at most four steps and returns the message of the
        /// deepest exception it reaches. For a chain A, B, C where C has no inner exception, the
        /// third test matches and C.Message is returned. For a chain six deep the final else
        /// returns the fifth exception's message, so anything deeper is ignored. The argument is
        /// cast to Exception, so any other type would throw InvalidCastException. Callers here pass
        /// an AggregateException, whose InnerException is its first inner exception, so sibling
        /// inner exceptions never contribute.
        /// </summary>
        private static string GetInnermostMessage(object error)
        {
            var exception = (Exception)error;
            string message;
            if (exception.InnerException == null)
            {
                message = exception.Message;
            }
            else if (exception.InnerException.InnerException == null)
            {
                message = exception.InnerException.Message;
            }
            else if (exception.InnerException.InnerException.InnerException == null)
            {
                message = exception.InnerException.InnerException.Message;
            }
            else if (exception.InnerException.InnerException.InnerException.InnerException == null)
            {
                message = exception.InnerException.InnerException.InnerException.Message;
            }
            else
            {
                message = exception.InnerException.InnerException.InnerException.InnerException.Message;
            }
            return message;
        }
        /// <summary>
        /// Posts the shared session token and the content string to /api/SendMessageApi/send.
        /// content must be a string or null; any other type makes the cast throw
        /// InvalidCastException inside the try, and the general catch turns that into a failed
        /// result logged under SendMessage.
        /// </summary>
        public static ApiResult<string> GetTokenByCode(object content)
        {
            // Starts as an empty result so the catch blocks have an object to mark as failed. When
            // the call completes, it is replaced by the result SendRequest returns, whether that
            // result reports success or failure. The caller must read result and msg, because
            // nothing here inspects them.
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"content", (string)content},
                };
                result = SignedApiClient.SendRequest("/api/SendMessageApi/send", parameters);
            }
            catch (AggregateException aggregateException)
            {
                // An AggregateException is reported by its innermost message and, unlike the
                // general catch below, writes nothing to the log.
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                // The log tag names the server operation, and the exception object goes to log4net
                // with it.
                ILog log = (ILog)Logger;
                log.Error("SendMessage", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts only the caller-supplied token, not the session token, to /api/wxuserapi/delUsers,
        /// and logs failures under delUsers. Casting a null token to string succeeds, so null
        /// travels as a null parameter value rather than failing here.
        /// </summary>
        internal static ApiResult<string> GetOrderList(object token)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                };
                result = SignedApiClient.SendRequest("/api/wxuserapi/delUsers", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("delUsers", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends the caller's token to /api/BindinfoApi/delbinds and returns the server's result
        /// unchanged. A failure is built locally only when the request throws.
        /// </summary>
        internal static ApiResult<string> GetRefundList(object token)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                };
                result = SignedApiClient.SendRequest("/api/BindinfoApi/delbinds", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("delbinds", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the caller's token and the numeric status to /api/TradeApi/updateStatus. The
        /// status is rendered with long.ToString, so a status of 2 is sent as the text 2.
        /// </summary>
        internal static ApiResult<string> GetItemsByPage(object token, long status)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                    {"status", status.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/updateStatus", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("updatestatus", exception);
            }
            return result;
        }
        /// <summary>
        /// Takes no arguments: the session token read from SyncSession.Token is the whole request,
        /// posted to /api/LogisticsCompanyApi/getList. Failures are logged under getlist.
        /// </summary>
        internal static ApiResult<string> GetShopInfo()
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                };
                result = SignedApiClient.SendRequest("/api/LogisticsCompanyApi/getList", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("getlist", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends the same token-only request as GetShopInfo, but to
        /// /api/LogisticsCompanyApi/getUserCompany, logging failures under getusercompany.
        /// </summary>
        internal static ApiResult<string> GetSellerInfo()
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                };
                result = SignedApiClient.SendRequest("/api/LogisticsCompanyApi/getUserCompany", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("getusercompany", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the session token and tid to /api/BindinfoApi/getBindinfoByTid.
        /// </summary>
        internal static ApiResult<string> GetTradeList(object tid)
        {
            // tid must be a string or null. The cast happens inside the try, so a wrong type
            // becomes a failed result logged under getBindinfoByTid rather than an exception for
            // the caller.
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"tid", (string)tid},
                };
                result = SignedApiClient.SendRequest("/api/BindinfoApi/getBindinfoByTid", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("getBindinfoByTid", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the session token and sendModelId to /api/SendModelApi/delete. Failures are
        /// logged under "sendmodel.delete".
        /// </summary>
        internal static ApiResult<string> GetLogisticsList(object sendModelId)
        {
            // Nothing here checks the server's answer. A completed call returns whatever result
            // and msg the server produced, and only a thrown exception is turned into a local
            // failure.
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/delete", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("sendmodel.delete", exception);
            }
            return result;
        }
        /// <summary>
        /// Builds the same request as GetLogisticsList: the session token and sendModelId posted
        /// to /api/SendModelApi/delete, logged under the same tag.
        /// </summary>
        internal static ApiResult<string> GetLogisticsCompanies(object sendModelId)
        {
            // Nothing local tells this method apart from GetLogisticsList. A change made to one of
            // them and not the other makes the two requests differ.
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/delete", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("sendmodel.delete", exception);
            }
            return result;
        }
        /// <summary>
        /// shop must be a ShopInfo. Its SellerIdV2 is stringified as userId and its ShopIdent is
        /// sent as shopId, together with the session token, to /api/SendModelApi/copyTemplate. A
        /// null shop passes the cast, then throws NullReferenceException at the first property
        /// access. A non-ShopInfo shop throws InvalidCastException. Both end as a failed result
        /// logged under sendmodel.copyTemplate.
        /// </summary>
        internal static ApiResult<string> RegisterShop(object shop)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"userId", ((ShopInfo)shop).SellerIdV2.ToString()},
                    {"shopId", ((ShopInfo)shop).ShopIdent},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/copyTemplate", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("sendmodel.copyTemplate", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends a token-only request to /api/SendModelApi/getAll. The server's result passes
        /// straight through on success, and failures are logged under sendmodel.getAll.
        /// </summary>
        internal static ApiResult<string> GetUserInfo()
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/getAll", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("sendmodel.getAll", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the caller's token to /api/SendModelApi/getUserSendModels. GetSubAccountInfo posts
        /// a different parameter set to the same path, and both log failures under
        /// getUserSendModels.
        /// </summary>
        internal static ApiResult<string> GetProductById(object token)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/getUserSendModels", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("getUserSendModels", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends no token. The request carries accountId, the shop id lowercased, and a timestamp
        /// field filled with the string form of StartupHelper.AssemblyVersion, posted to
        /// /api/SendModelApi/getUserSendModels. For shopId ABC the value sent is abc, using
        /// current-culture lowercasing. A null shopId makes ToLower throw NullReferenceException,
        /// which is caught and logged under getUserSendModels.
        /// </summary>
        internal static ApiResult<string> GetSubAccountInfo(long accountId, object shopId)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"accountId", accountId.ToString()},
                    {"shopId", ((string)shopId).ToLower()},
                    {"timestamp", StartupHelper.AssemblyVersion.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/getUserSendModels", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("getUserSendModels", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the caller's token to /api/AreaApi/getUserCnArea without reading any session
        /// state, so it works with whatever token the caller holds.
        /// </summary>
        internal static ApiResult<string> GetItemDetail(object token)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                };
                result = SignedApiClient.SendRequest("/api/AreaApi/getUserCnArea", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("getUserCnArea", exception);
            }
            return result;
        }
        /// <summary>
        /// hasCache is sent as a string, so callers must pass text and not a boolean. A boxed bool
        /// would fail the string cast and give a failed result logged under AreaApi.getInitData.
        /// The request goes to /api/AreaApi/getInitData together with the session token.
        /// </summary>
        internal static ApiResult<string> GetDeliveryTemplate(object hasCache)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"hasCache", (string)hasCache},
                };
                result = SignedApiClient.SendRequest("/api/AreaApi/getInitData", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("AreaApi.getInitData", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the session token and the ids string to /api/SendModelApi/deleteSenders. ids is
        /// forwarded exactly as given, so any joining or formatting of several ids must be done by
        /// the caller.
        /// </summary>
        internal static ApiResult<string> DeleteSenders(object ids, object shop)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"ids", (string)ids},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/deleteSenders", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("SendModelApi.deleteSenders", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the session token and sendModelId to /api/SendModelApi/setDefaultSendModel.
        /// GetStockList below sends the same pair to the matching cancel path.
        /// </summary>
        internal static ApiResult<string> GetSkuList(object shop, object sendModelId)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/setDefaultSendModel", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("SendModelApi.setDefaultSendModel", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends the same parameters as GetSkuList to /api/SendModelApi/cancelDefaultSendModel, and
        /// logs failures under SendModelApi.cancelDefaultSendModel.
        /// </summary>
        internal static ApiResult<string> GetStockList(object shop, object sendModelId)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/cancelDefaultSendModel", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("SendModelApi.cancelDefaultSendModel", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the session token and sendModelId to /api/SendModelApi/incrementUsedTimes. There
        /// is no retry or deduplication, so each call sends one request and calling twice sends
        /// two.
        /// </summary>
        internal static ApiResult<string> GetShopCategories(object shop, object sendModelId)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/incrementUsedTimes", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("SendModelApi.incrementUsedTimes", exception);
            }
            return result;
        }
        /// <summary>
        /// Adds accountId, formatted with long.ToString, to the token and sendModelId pair, and
        /// posts all three to /api/SendModelApi/chooseDefaultSendModel.
        /// </summary>
        internal static ApiResult<string> UpdateItemPrice(object shop, object sendModelId, long accountId)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                    {"accountId", accountId.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/chooseDefaultSendModel", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("SendModelApi.chooseDefaultSendModel", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the session token and sendModelId to /api/SendModelApi/setDefaultPrintModel.
        /// GetPromotionList sends the same pair to the matching cancel path.
        /// </summary>
        internal static ApiResult<string> GetItemPromotion(object shop, object sendModelId)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/setDefaultPrintModel", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("SendModelApi.setDefaultPrintModel", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends the same token and sendModelId pair as GetItemPromotion to
        /// /api/SendModelApi/cancelDefaultPrintModel, logging failures under
        /// SendModelApi.cancelDefaultPrintModel.
        /// </summary>
        internal static ApiResult<string> GetPromotionList(object shop, object sendModelId)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/cancelDefaultPrintModel", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("SendModelApi.cancelDefaultPrintModel", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the session token and the ids string to /api/SendModelApi/deleteSendModels. ids is
        /// forwarded as a single value, so it must already be in the form the server expects.
        /// </summary>
        internal static ApiResult<string> GetCouponList(object shop, object ids)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"ids", (string)ids},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/deleteSendModels", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("deleteSendModels", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends the same token and ids pair as GetCouponList to
        /// /api/SendModelApi/deleteSendGoodsTemplates, logging failures under
        /// deleteSendGoodsTemplates.
        /// </summary>
        internal static ApiResult<string> GetRefundDetail(object shop, object ids)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"ids", (string)ids},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/deleteSendGoodsTemplates", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("deleteSendGoodsTemplates", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends the same token and ids pair to /api/SendModelApi/deletePrintTemplates, logging
        /// failures under deletePrintTemplates.
        /// </summary>
        internal static ApiResult<string> GetAfterSaleList(object shop, object ids)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"ids", (string)ids},
                };
                result = SignedApiClient.SendRequest("/api/SendModelApi/deletePrintTemplates", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("deletePrintTemplates", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts minus and discount as decimal strings, with the session token, to
        /// /api/UserApi/zero. For minus 5 and discount 90, the values sent are the texts 5 and 90.
        /// </summary>
        internal static ApiResult<string> GetOrderRange(long minus, long discount)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"minus", minus.ToString()},
                    {"discount", discount.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/zero", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("api/UserApi/zero", exception);
            }
            return result;
        }
        /// <summary>
        /// This method is public, while the methods around it are internal. It posts sendModelId
        /// with the warning and danger numbers to /api/UserApi/warning. GetTradeByTime and
        /// GetPageData also post to that path, each with a different set of fields.
        /// </summary>
        public static ApiResult<string> UpdateOrderStatus(object sendModelId, long warning, long danger)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                    {"warning", warning.ToString()},
                    {"danger", danger.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/warning", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("api/UserApi/warning", exception);
            }
            return result;
        }
        /// <summary>
        /// Fetches one trade. After a fixed 30 ms pause it checks three prerequisites, posts to
        /// /api/TradeApi/get, decodes the body with PayloadDecoder.Decode and parses it with
        /// SyncSession.TradeResponseParser. A server failure passes its msg through. An empty body
        /// or a null parse gets a fixed message. Only a parsed trade yields result true with data
        /// set.
        /// </summary>
        internal static ApiResult<TradeFullinfoGetResponse> GetTradeFullInfo(object sendModelId, long eid, object extra, object tid)
        {
            // Blocks the calling thread on every call, including calls that go on to fail the
            // checks below.
            Thread.Sleep(30);
            var result = new ApiResult<TradeFullinfoGetResponse>();
            try
            {
                // Read before the checks, so FetchResponseBody runs even when the session key test
                // that follows is about to fail.
                var licenseId = SyncSession.FetchResponseBody();
                // The guards run in order: session key, then tid, then license id. Each throws an
                // exception carrying the same fixed message, which the general catch copies into
                // msg and logs. When the session key is blank, tid and the license id are never
                // examined.
                if (string.IsNullOrWhiteSpace(TradeSyncService.GetSessionKey()))
                {
                    throw new Exception("https://portal.example/login");
                }
                // tid is cast to string here, so a non-string tid fails on this line with
                // InvalidCastException before the whitespace test runs.
                if (string.IsNullOrWhiteSpace((string)tid))
                {
                    throw new Exception("https://portal.example/login");
                }
                if (string.IsNullOrWhiteSpace(licenseId))
                {
                    throw new Exception("https://portal.example/login");
                }
                // GetSessionKey is read again to fill accountFlag. eid is sent in decimal form,
                // and tid is sent as the same string that passed the check above.
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                    {"accountFlag", TradeSyncService.GetSessionKey()},
                    {"licenseId", licenseId},
                    {"tid", (string)tid},
                    {"eid", eid.ToString()},
                };
                var response = SignedApiClient.SendRequest("/api/TradeApi/get", parameters);
                // A false result from the server is passed on with its own msg, and its data is
                // not examined.
                if (response.result == false)
                {
                    result.result = false;
                    result.msg = response.msg;
                    return result;
                }
                // A reply that reports success but has blank data is still treated as a failure,
                // with a fixed message, before any decoding is attempted.
                if (string.IsNullOrWhiteSpace(response.data))
                {
                    result.result = false;
                    result.msg = "TradeApi.get  失败";
                    return result;
                }
                // Decode turns the raw data field into the text the parser reads. An exception
                // from either Decode or Parse lands in the general catch and is logged.
                var tradeJson = PayloadDecoder.Decode(response.data);
                var trade = SyncSession.TradeResponseParser.Parse(tradeJson);
                // Only a null from Parse is handled here. Any non-null object is accepted as the
                // trade.
                if (trade == null)
                {
                    result.result = false;
                    result.msg = "TradeApi.get返回数据解析失败";
                    return result;
                }
                result.result = true;
                result.data = trade;
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("TradeApi.get error", exception);
            }
            return result;
        }
        /// <summary>
        /// Fetches many trades in one request to /api/TradeApi/getBatchFullInfo and splits the
        /// answer into parsed trades and the ids the server listed as not found. The prerequisite
        /// checks mirror GetTradeFullInfo, with licenseKey in place of tid. A single catch handles
        /// every exception, AggregateException included, so msg holds the outer message and the log
        /// entry has an empty message text.
        /// </summary>
        internal static ApiResult<BatchFullInfo> GetBatchFullInfo(object shop, object sendModelId, object sellerIdV2, object extra, object licenseKey)
        {
            var result = new ApiResult<BatchFullInfo>();
            try
            {
                var licenseId = SyncSession.FetchResponseBody();
                if (string.IsNullOrWhiteSpace(TradeSyncService.GetSessionKey()))
                {
                    throw new Exception("https://portal.example/login");
                }
                // licenseKey is both checked here and sent as a parameter. sellerIdV2 is not
                // checked, so a null value goes out as a null parameter.
                if (string.IsNullOrWhiteSpace((string)licenseKey))
                {
                    throw new Exception("https://portal.example/login");
                }
                if (string.IsNullOrWhiteSpace(licenseId))
                {
                    throw new Exception("https://portal.example/login");
                }
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                    {"accountFlag", TradeSyncService.GetSessionKey()},
                    {"licenseId", licenseId},
                    {"licenseKey", (string)licenseKey},
                    {"sellerIdV2", (string)sellerIdV2},
                };
                var response = SignedApiClient.SendRequest("/api/TradeApi/getBatchFullInfo", parameters);
                if (response.result == false)
                {
                    result.result = false;
                    result.msg = response.msg;
                    return result;
                }
                if (string.IsNullOrWhiteSpace(response.data))
                {
                    result.result = false;
                    result.msg = "TradeApi.getBatchFullInfo  失败";
                    return result;
                }
                // The data field is deserialized into a GetBatchFullInfoResponse, which carries
                // NoFindTids as one comma-separated string and a TradeList whose entries are
                // parsed one by one below.
                var batchResponse = PayloadDecoder.DeserializePayload<GetBatchFullInfoResponse>(response.data);
                var nofinds = new List<long>();
                // A blank or missing NoFindTids leaves nofinds empty. Otherwise every
                // comma-separated piece must parse as a long: 101,202 gives 101 and 202. An empty
                // piece, as in 101,,202, makes long.Parse throw, and the outer catch then fails
                // the whole call, even if every trade would have parsed.
                if (!string.IsNullOrWhiteSpace(batchResponse.NoFindTids))
                {
                    var noFindTids = batchResponse.NoFindTids.Split(new char[] { ',' });
                    noFindTids.ForEach(tid => nofinds.Add(long.Parse(tid)));
                }
                var trades = new List<TradeFullinfoGetResponse>();
                // Each entry gets up to two parse attempts separated by a 300 ms pause. An entry
                // that fails both times is logged and skipped, so TradeFullinfoGetResponses can be
                // shorter than TradeList, and only the log shows which entries were dropped. A
                // null returned by Parse is not an exception and is added to the list as it is.
                foreach (var tradeJson in batchResponse.TradeList)
                {
                    try
                    {
                        var trade = SyncSession.TradeResponseParser.Parse(tradeJson);
                        trades.Add(trade);
                    }
                    catch
                    {
                        Thread.Sleep(300);
                        try
                        {
                            var trade = SyncSession.TradeResponseParser.Parse(tradeJson);
                            trades.Add(trade);
                        }
                        catch (Exception ex)
                        {
                            ILog log = (ILog)Logger;
                            // The format string's placeholder receives the raw trade text, with an
                            // empty string used when it is null. The exception is passed as an
                            // extra format argument.
                            log.ErrorFormat("订单{0}", tradeJson ?? "", ex);
                        }
                    }
                }
                // result is set true whenever the request and deserialization succeed, even if
                // every entry in TradeList failed to parse and the trade list is empty.
                result.data = new BatchFullInfo()
                {
                    TradeFullinfoGetResponses = trades,
                    NoFindTids = nofinds,
                };
                result.result = true;
                return result;
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("", exception);
                return result;
            }
        }
        /// <summary>
        /// Posts accountFlag and eid, both cast from object to string, with the session token to
        /// /api/TradeApi/updateEid. It has no AggregateException branch, so such an exception
        /// reaches the general catch, is logged, and puts its outer message into msg instead of the
        /// innermost one.
        /// </summary>
        internal static ApiResult<string> GetSubItemList(object eid, object accountFlag)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountFlag", (string)accountFlag},
                    {"eid", (string)eid},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/updateEid", parameters);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("TradeApi.updateEid", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts to the same /api/UserApi/warning path as UpdateOrderStatus and adds one field:
        /// label is sent as receiver_defined_label. A null label passes the cast and is sent as a
        /// null value.
        /// </summary>
        internal static ApiResult<string> GetTradeByTime(object sendModelId, long warning, long danger, object label)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"sendModelId", (string)sendModelId},
                    {"warning", warning.ToString()},
                    {"danger", danger.ToString()},
                    {"receiver_defined_label", (string)label},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/warning", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("api/UserApi/warning", exception);
            }
            return result;
        }
        /// <summary>
        /// Another /api/UserApi/warning caller. It takes warning and danger as int, sends ignoreTid
        /// instead of sendModelId, and refuses to send anything when the session token is blank.
        /// </summary>
        internal static ApiResult<string> GetPageData(int warning, int danger, object label, long ignoreTid)
        {
            var result = new ApiResult<string>();
            try
            {
                // A blank token returns a failed result with a fixed message, without contacting
                // the server or writing to the log.
                if (string.IsNullOrWhiteSpace(SyncSession.Token))
                {
                    result.result = false;
                    result.msg = "https://portal.example/login";
                    return result;
                }
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"warning", warning.ToString()},
                    {"ignoreTid", ignoreTid.ToString()},
                    {"danger", danger.ToString()},
                    {"receiver_defined_label", (string)label},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/warning", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("api/UserApi/warning", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts one trade record with fifteen fields to /api/TradeApi/updateTrade. Numbers are
        /// rendered in decimal form and sellerType as its underlying int value. The three optional
        /// strings bizOrderId, orderStatusCode and licenseKey are replaced with empty strings when
        /// null. mainOrder and mailNo are cast directly, so a null for either goes out as a null
        /// value.
        /// </summary>
        internal static ApiResult<string> SubmitOrderForm(object accountFlag, object payment, DateTime createTime, int signEmail, int signSms, object mainOrder, SellerType sellerType, object mailNo, long eid, long eidType, int status, object bizOrderId, object orderStatusCode, object licenseKey)
        {
            var result = new ApiResult<string>();
            try
            {
                // payment is text holding an amount. It is parsed with double.Parse under the
                // current culture, multiplied by 100, and converted with Convert.ToInt64, which
                // rounds to the nearest integer instead of truncating. So 12.34 becomes 1234 even
                // when the floating product lands a hair below it. Values outside the long range
                // throw OverflowException, and text that does not parse, or null, throws as well;
                // every such case ends as a failed result logged under updateTrade.
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountFlag", (string)accountFlag},
                    {"payment", Convert.ToInt64(double.Parse((string)payment) * 100).ToString()},
                    {"createTime", createTime.Ext_ToTimestamp().ToString()},
                    {"signEmail", signEmail.ToString()},
                    {"signSms", signSms.ToString()},
                    {"mainOrder", (string)mainOrder},
                    {"sellerType", ((int)sellerType).ToString()},
                    {"mail_no", (string)mailNo},
                    {"eid", eid.ToString()},
                    {"eidType", eidType.ToString()},
                    {"status", status.ToString()},
                    {"biz_order_id", (string)(bizOrderId ?? "")},
                    {"order_status_code", (string)(orderStatusCode ?? "")},
                    {"license_key", (string)(licenseKey ?? "")},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/updateTrade", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("updateTrade", exception);
            }
            return result;
        }
        /// <summary>
        /// Handles payment and createTime the same way as SubmitOrderForm, but posts to
        /// /api/TradeApi/add. It adds accountId and tid, leaves out mail_no and status, and
        /// replaces a null tid with an empty string.
        /// </summary>
        internal static ApiResult<string> SubmitRefundForm(object accountFlag, long accountId, object tid, object payment, DateTime createTime, int signEmail, int signSms, SellerType sellerType, long eid, int eidType, object mainOrder, object bizOrderId, object orderStatusCode, object licenseKey)
        {
            var result = new ApiResult<string>();
            try
            {
                // The parameter order differs from SubmitOrderForm: accountId and tid come early,
                // and eid and eidType come before mainOrder. Code that calls both methods must not
                // reuse an argument order between them. eidType is an int here and a long in
                // SubmitOrderForm.
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountFlag", (string)accountFlag},
                    {"payment", Convert.ToInt64(double.Parse((string)payment) * 100).ToString()},
                    {"createTime", createTime.Ext_ToTimestamp().ToString()},
                    {"signEmail", signEmail.ToString()},
                    {"signSms", signSms.ToString()},
                    {"mainOrder", (string)mainOrder},
                    {"sellerType", ((int)sellerType).ToString()},
                    {"accountId", accountId.ToString()},
                    {"eid", eid.ToString()},
                    {"eidType", eidType.ToString()},
                    {"biz_order_id", (string)(bizOrderId ?? "")},
                    {"order_status_code", (string)(orderStatusCode ?? "")},
                    {"license_key", (string)(licenseKey ?? "")},
                    {"tid", (string)(tid ?? "")},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/add", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("TradeApi.add", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts accountId and the cached account node's eid, with the session token, to
        /// /api/LicenseApi/oneshow.
        /// </summary>
        internal static ApiResult<string> GetAccountSummary(long accountId)
        {
            var result = new ApiResult<string>();
            try
            {
                // With a blank session token, the method logs an error and returns the freshly
                // constructed result untouched, so its fields hold whatever ApiResult initializes
                // them to. No request is sent.
                if (string.IsNullOrWhiteSpace(SyncSession.Token))
                {
                    ILog emptyLog = (ILog)Logger;
                    emptyLog.Error("LicenseApi.oneshow  acc为空");
                    return result;
                }
                // LoadCachedAccountNode is called inside the try. If it returns null, the Eid
                // access throws and the general catch reports the failure, logging it under
                // UserApi.getUserAccount.
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountId", accountId.ToString()},
                    {"eid", SyncSession.LoadCachedAccountNode().Eid.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/LicenseApi/oneshow", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("UserApi.getUserAccount", exception);
            }
            return result;
        }
        /// <summary>
        /// node must be an AccountNode. Its FromNodeId and LicenseId are stringified and sent, with
        /// sellerIdV2 and the cached node's eid, to /api/UserApi/chooseShop. The eid always comes
        /// from the cached node, even when the node passed in is a different one.
        /// </summary>
        internal static ApiResult<string> ChooseShop(object node, object sellerIdV2)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"fromNodeId", ((AccountNode)node).FromNodeId.ToString()},
                    {"licenseId", ((AccountNode)node).LicenseId.ToString()},
                    {"sellerIdV2", (string)sellerIdV2},
                    {"eid", SyncSession.LoadCachedAccountNode().Eid.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/chooseShop", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("chooseShop", exception);
            }
            return result;
        }
        /// <summary>
        /// Extends the ChooseShop request with the isv code and token, the trade and member ids,
        /// and an encrypted username and password. It posts to /api/UserApi/chooseYundaShop and
        /// logs failures under chooseShop.
        /// </summary>
        internal static ApiResult<string> SendEncryptedRequest(object node, long isvCode, object sellerIdV2, object isvToken, object tradeId, object memberId, object userName, object password, object extra)
        {
            var result = new ApiResult<string>();
            try
            {
                // Both credentials are encrypted with two 8-character slices of the session token,
                // characters 0 to 7 and 8 to 15, passed in swapped order for the password. The
                // token must therefore be at least 16 characters long. A shorter token makes
                // Substring throw ArgumentOutOfRangeException, and a null token throws
                // NullReferenceException; both end as failed results. The encrypted text is
                // lowercased here and trimmed when added to the parameters.
                var encryptedUserName = Security.Encrypt((string)userName, SyncSession.Token.Substring(0, 8), SyncSession.Token.Substring(8, 8)).ToLower();
                var encryptedPassword = Security.Encrypt((string)password, SyncSession.Token.Substring(8, 8), SyncSession.Token.Substring(0, 8)).ToLower();
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"fromNodeId", ((AccountNode)node).FromNodeId.ToString()},
                    {"licenseId", ((AccountNode)node).LicenseId.ToString()},
                    {"sellerIdV2", (string)sellerIdV2},
                    {"eid", SyncSession.LoadCachedAccountNode().Eid.ToString()},
                    {"isv_code", isvCode.ToString()},
                    {"isv_token", (string)isvToken},
                    {"trade_id", (string)tradeId},
                    {"username", encryptedUserName.Trim()},
                    {"password", encryptedPassword.Trim()},
                    {"member_id", (string)memberId},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/chooseYundaShop", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("chooseShop", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the session token and the active account's AccountId, read from
        /// SyncSession.GetActiveAccount at call time, to /api/UserApi/syncTrades. If that call
        /// returns null, the property access throws and the general catch logs it under syncTrades.
        /// </summary>
        internal static ApiResult<string> GetAccountStatus()
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountId", SyncSession.GetActiveAccount().AccountId.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/syncTrades", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("syncTrades", exception);
            }
            return result;
        }
        /// <summary>
        /// Same request shape as GetAccountStatus, sent to /api/UserApi/syncZenmetraTrades.
        /// </summary>
        internal static ApiResult<string> GetAccountBalance()
        {
            // The active account is read again on every call, so changing the active account
            // between calls changes which AccountId is sent.
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountId", SyncSession.GetActiveAccount().AccountId.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/syncZenmetraTrades", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("syncZenmetraTrades", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends the node's FromNodeId and LicenseId with the cached node's eid to
        /// /api/UserApi/syncZenmetraTrade. node must be an AccountNode.
        /// </summary>
        internal static ApiResult<string> GetNodeStatus(object node)
        {
            // No sellerIdV2 is sent here, unlike ChooseShop. A null node throws
            // NullReferenceException at the first property access and is reported as a failed
            // result logged under syncZenmetraTrade.
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"fromNodeId", ((AccountNode)node).FromNodeId.ToString()},
                    {"licenseId", ((AccountNode)node).LicenseId.ToString()},
                    {"eid", SyncSession.LoadCachedAccountNode().Eid.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/syncZenmetraTrade", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("syncZenmetraTrade", exception);
            }
            return result;
        }
        /// <summary>
        /// Sends the session token and only the cached node's eid to /api/UserApi/getNewTrade. A
        /// null cached node fails inside the try and is logged under getNewTrade.
        /// </summary>
        internal static ApiResult<string> GetEidInfo()
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"eid", SyncSession.LoadCachedAccountNode().Eid.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/getNewTrade", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("getNewTrade", exception);
            }
            return result;
        }
        /// <summary>
        /// accountId arrives as object and is cast to string, unlike the long accountId used by
        /// most other methods. A boxed number fails the cast and yields a failed result logged
        /// under logout. The request goes to /api/UserApi/logout with the session token.
        /// </summary>
        internal static ApiResult<string> GetShopByCode(object accountId)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountId", (string)accountId},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/logout", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("logout", exception);
            }
            return result;
        }
        /// <summary>
        /// Takes a string accountId, as GetShopByCode does, and posts it with the session token to
        /// /api/UserApi/syncCloud, logging failures under syncCloud.
        /// </summary>
        internal static ApiResult<string> GetShopById(object accountId)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountId", (string)accountId},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/syncCloud", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("syncCloud", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the caller's token, nick, accountId and paging values to /api/ItemApi/getList,
        /// making up to three attempts.
        /// </summary>
        internal static ApiResult<string> RetrySendCreateRecord(object token, object nick, long accountId, int pageNum, int pageSize)
        {
            var result = new ApiResult<string>();
            // Each attempt waits 50 ms first. Only a thrown exception leads to another attempt;
            // any returned result, even one whose result is false, ends the loop through break.
            // For example, if attempts 1 and 2 throw and attempt 3 gets a reply, that reply is
            // returned after about 150 ms of pauses. If all three throw, result holds the last
            // attempt's failure.
            for (var attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    Thread.Sleep(50);
                    var parameters = new Dictionary<string, string>()
                    {
                        {"token", (string)token},
                        {"nick", (string)nick},
                        {"accountId", accountId.ToString()},
                        {"pagenum", pageNum.ToString()},
                        {"pagesize", pageSize.ToString()},
                    };
                    result = SignedApiClient.SendRequest("/api/ItemApi/getList", parameters);
                    break;
                }
                catch (AggregateException aggregateException)
                {
                    result.result = false;
                    result.msg = GetInnermostMessage(aggregateException);
                    continue;
                }
                catch (Exception exception)
                {
                    result.result = false;
                    result.msg = exception.Message;
                    ILog log = (ILog)Logger;
                    // Every failing attempt that is not an AggregateException writes its own log
                    // entry, so three such failures produce three entries under getlist.
                    log.ErrorFormat("getlist", exception);
                    continue;
                }
            }
            return result;
        }
        /// <summary>
        /// Uses the same retry loop as RetrySendCreateRecord and adds a time window: startModified
        /// and endModified are converted by Ext_ToTimestamp and sent as strings. The paging values
        /// go under the lowercase keys pagenum and pagesize, as in the other getList callers.
        /// </summary>
        internal static ApiResult<string> RetryPostRecord(object token, long accountId, object nick, DateTime startModified, DateTime endModified, object extra, int pageNum, int pageSize)
        {
            var result = new ApiResult<string>();
            for (var attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    Thread.Sleep(50);
                    var parameters = new Dictionary<string, string>()
                    {
                        {"token", (string)token},
                        {"accountId", accountId.ToString()},
                        {"nick", (string)nick},
                        {"startModified", startModified.Ext_ToTimestamp().ToString()},
                        {"endModified", endModified.Ext_ToTimestamp().ToString()},
                        {"pagenum", pageNum.ToString()},
                        {"pagesize", pageSize.ToString()},
                    };
                    result = SignedApiClient.SendRequest("/api/ItemApi/getList", parameters);
                    break;
                }
                catch (AggregateException aggregateException)
                {
                    result.result = false;
                    result.msg = GetInnermostMessage(aggregateException);
                    continue;
                }
                catch (Exception exception)
                {
                    result.result = false;
                    result.msg = exception.Message;
                    ILog log = (ILog)Logger;
                    log.ErrorFormat("getlist", exception);
                    continue;
                }
            }
            return result;
        }
        /// <summary>
        /// Posts token, accountId, nick and outerId to /api/ItemApi/delete, retrying up to three
        /// times. An attempt that throws is followed by a fresh send, so the server can receive the
        /// delete request up to three times.
        /// </summary>
        internal static ApiResult<string> RetryPostNotify(object token, long accountId, object nick, object outerId)
        {
            var result = new ApiResult<string>();
            for (var attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    Thread.Sleep(50);
                    var parameters = new Dictionary<string, string>()
                    {
                        {"token", (string)token},
                        {"accountId", accountId.ToString()},
                        {"nick", (string)nick},
                        {"outerId", (string)outerId},
                    };
                    result = SignedApiClient.SendRequest("/api/ItemApi/delete", parameters);
                    break;
                }
                catch (AggregateException aggregateException)
                {
                    result.result = false;
                    result.msg = GetInnermostMessage(aggregateException);
                    continue;
                }
                catch (Exception exception)
                {
                    result.result = false;
                    result.msg = exception.Message;
                    ILog log = (ILog)Logger;
                    log.ErrorFormat("getlist", exception);
                    continue;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the same seven parameters as RetryPostRecord and posts them to the same
        /// /api/ItemApi/getList path with the same retry loop. The signature has no extra argument,
        /// and pageNum and pageSize follow endModified directly.
        /// </summary>
        internal static ApiResult<string> RetryPostLog(object token, long accountId, object nick, DateTime startModified, DateTime endModified, int pageNum, int pageSize)
        {
            var result = new ApiResult<string>();
            for (var attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    Thread.Sleep(50);
                    var parameters = new Dictionary<string, string>()
                    {
                        {"token", (string)token},
                        {"accountId", accountId.ToString()},
                        {"nick", (string)nick},
                        {"startModified", startModified.Ext_ToTimestamp().ToString()},
                        {"endModified", endModified.Ext_ToTimestamp().ToString()},
                        {"pagenum", pageNum.ToString()},
                        {"pagesize", pageSize.ToString()},
                    };
                    result = SignedApiClient.SendRequest("/api/ItemApi/getList", parameters);
                    break;
                }
                catch (AggregateException aggregateException)
                {
                    result.result = false;
                    result.msg = GetInnermostMessage(aggregateException);
                    continue;
                }
                catch (Exception exception)
                {
                    result.result = false;
                    result.msg = exception.Message;
                    ILog log = (ILog)Logger;
                    log.ErrorFormat("getlist", exception);
                    continue;
                }
            }
            return result;
        }
        /// <summary>
        /// Sends the same four parameters as RetryPostNotify and retries the same way, but posts to
        /// /api/ItemApi/getStock and logs failures under getStock.
        /// </summary>
        internal static ApiResult<string> RetryPostTask(object token, long accountId, object nick, object outerId)
        {
            var result = new ApiResult<string>();
            for (var attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    Thread.Sleep(50);
                    var parameters = new Dictionary<string, string>()
                    {
                        {"token", (string)token},
                        {"accountId", accountId.ToString()},
                        {"nick", (string)nick},
                        {"outerId", (string)outerId},
                    };
                    result = SignedApiClient.SendRequest("/api/ItemApi/getStock", parameters);
                    break;
                }
                catch (AggregateException aggregateException)
                {
                    result.result = false;
                    result.msg = GetInnermostMessage(aggregateException);
                    continue;
                }
                catch (Exception exception)
                {
                    result.result = false;
                    result.msg = exception.Message;
                    ILog log = (ILog)Logger;
                    log.ErrorFormat("getStock", exception);
                    continue;
                }
            }
            return result;
        }
        /// <summary>
        /// Waits 50 ms before the try, then makes a single attempt that posts token and accountId
        /// to /api/UserApi/account.getSubList. There is no retry.
        /// </summary>
        internal static ApiResult<string> SendWithDelay(object token, long accountId)
        {
            Thread.Sleep(50);
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                    {"accountId", accountId.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/account.getSubList", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("account.getSubList", exception);
            }
            return result;
        }
        /// <summary>
        /// Retries up to three times a post to /api/ItemApi/query. status, queryUnit and
        /// queryOption are sent as the strings given, so their format is set entirely by the
        /// caller.
        /// </summary>
        internal static ApiResult<string> RetrySendPayload(object token, long accountId, object nick, object status, object queryUnit, object queryOption)
        {
            var result = new ApiResult<string>();
            for (var attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    Thread.Sleep(50);
                    var parameters = new Dictionary<string, string>()
                    {
                        {"token", (string)token},
                        {"accountId", accountId.ToString()},
                        {"nick", (string)nick},
                        {"status", (string)status},
                        {"queryUnit", (string)queryUnit},
                        {"queryOption", (string)queryOption},
                    };
                    result = SignedApiClient.SendRequest("/api/ItemApi/query", parameters);
                    break;
                }
                catch (AggregateException aggregateException)
                {
                    result.result = false;
                    result.msg = GetInnermostMessage(aggregateException);
                    continue;
                }
                catch (Exception exception)
                {
                    result.result = false;
                    result.msg = exception.Message;
                    ILog log = (ILog)Logger;
                    log.ErrorFormat("ItemApi.query", exception);
                    continue;
                }
            }
            return result;
        }
        /// <summary>
        /// Sends the same request to /api/ItemApi/query as RetrySendPayload, with the same retry
        /// behaviour and the same ItemApi.query log tag.
        /// </summary>
        internal static ApiResult<string> RetrySendRefund(object token, long accountId, object nick, object status, object queryUnit, object queryOption)
        {
            var result = new ApiResult<string>();
            for (var attempt = 0; attempt < 3; attempt++)
            {
                try
                {
                    Thread.Sleep(50);
                    var parameters = new Dictionary<string, string>()
                    {
                        {"token", (string)token},
                        {"accountId", accountId.ToString()},
                        {"nick", (string)nick},
                        {"status", (string)status},
                        {"queryUnit", (string)queryUnit},
                        {"queryOption", (string)queryOption},
                    };
                    result = SignedApiClient.SendRequest("/api/ItemApi/query", parameters);
                    break;
                }
                catch (AggregateException aggregateException)
                {
                    result.result = false;
                    result.msg = GetInnermostMessage(aggregateException);
                    continue;
                }
                catch (Exception exception)
                {
                    result.result = false;
                    result.msg = exception.Message;
                    ILog log = (ILog)Logger;
                    log.ErrorFormat("ItemApi.query", exception);
                    continue;
                }
            }
            return result;
        }
        /// <summary>
        /// Posts only the caller's token to /api/UserApi/account.add, with no pause and no retry.
        /// </summary>
        internal static ApiResult<string> GetLogisticsTrace(object token)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/account.add", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("account.add", exception);
            }
            return result;
        }
        /// <summary>
        /// Pauses 50 ms, then posts only the caller's token to /api/UserApi/account.delete.
        /// Failures are logged under UserApi.account.delete.
        /// </summary>
        internal static ApiResult<string> GetTradeRemark(object token)
        {
            Thread.Sleep(50);
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/account.delete", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("UserApi.account.delete", exception);
            }
            return result;
        }
        /// <summary>
        /// subAccountNode must already be a string. It is sent under that key, with the caller's
        /// token, to /api/UserApi/account.queryByToken after the usual 50 ms pause.
        /// </summary>
        internal static ApiResult<string> GetItemImages(object token, object subAccountNode)
        {
            Thread.Sleep(50);
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                    {"subAccountNode", (string)subAccountNode},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/account.queryByToken", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("account.queryByToken", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts token and nick to /api/UserApi/account.checkDisabled after a 50 ms pause, logging
        /// failures under account.checkDisabled.
        /// </summary>
        internal static ApiResult<string> GetItemSkus(object token, object nick)
        {
            Thread.Sleep(50);
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                    {"nick", (string)nick},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/account.checkDisabled", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("account.checkDisabled", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts token, accountId and a sign value to /api/UserApi/account.tryLogin. The sign is
        /// built from a fixed prefix joined to the timestamp with an ampersand, passed to
        /// SignedApiClient.HmacSha256Hex with the argument UTF-8, and lowercased. For timestamp
        /// 1700 the text given to the hash ends in &amp;1700. The timestamp itself is not one of
        /// the posted parameters.
        /// </summary>
        internal static ApiResult<string> GetSignedNumberRequest(object token, long accountId, object shopId, long timestamp)
        {
            Thread.Sleep(50);
            var result = new ApiResult<string>();
            // The sign is computed before the try, so an exception from HmacSha256Hex reaches the
            // caller instead of becoming a failed result.
            var sign = SignedApiClient.HmacSha256Hex(string.Format("YOUR_SIGN_SECRET&{0}", timestamp), "UTF-8").ToLower();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                    {"accountId", accountId.ToString()},
                    {"sign", sign},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/account.tryLogin", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("account.tryLogin", exception);
            }
            return result;
        }
        /// <summary>
        /// Same signed text as GetSignedNumberRequest, sent to /api/UserApi/zenmetra.login.
        /// </summary>
        internal static ApiResult<string> GetSignedBatchRequest(object token, long accountId, object shopId, long timestamp)
        {
            Thread.Sleep(50);
            var result = new ApiResult<string>();
            // The signed text depends only on the timestamp, so this method and
            // GetSignedNumberRequest produce the same sign for the same timestamp.
            var sign = SignedApiClient.HmacSha256Hex(string.Format("YOUR_SIGN_SECRET&{0}", timestamp), "UTF-8").ToLower();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                    {"accountId", accountId.ToString()},
                    {"sign", sign},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/zenmetra.login", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("zenmetra.login", exception);
            }
            return result;
        }
        /// <summary>
        /// Signs the prefix, the timestamp and shopId joined by ampersands, so for timestamp 1700
        /// and shop id s1 the text given to the hash ends in &amp;1700&amp;s1. string.Format writes
        /// a null shopId as an empty string. The request goes to /api/UserApi/account.shopTryLogin,
        /// and the sign is again computed outside the try.
        /// </summary>
        internal static ApiResult<string> GetSignedPageRequest(object token, long accountId, object shopId, long timestamp)
        {
            Thread.Sleep(50);
            var result = new ApiResult<string>();
            var sign = SignedApiClient.HmacSha256Hex(string.Format("YOUR_SIGN_SECRET&{0}&{1}", timestamp, shopId), "UTF-8").ToLower();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                    {"accountId", accountId.ToString()},
                    {"sign", sign},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/account.shopTryLogin", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("account.shopTryLogin", exception);
            }
            return result;
        }
        /// <summary>
        /// Produces the same sign and parameters as GetSignedPageRequest, posted to
        /// /api/UserApi/shopTryLogin and logged under UserApi.shopTryLogin.
        /// </summary>
        internal static ApiResult<string> GetSignedShopRequest(object token, long accountId, object shopId, long timestamp)
        {
            Thread.Sleep(50);
            var result = new ApiResult<string>();
            var sign = SignedApiClient.HmacSha256Hex(string.Format("YOUR_SIGN_SECRET&{0}&{1}", timestamp, shopId), "UTF-8").ToLower();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", (string)token},
                    {"accountId", accountId.ToString()},
                    {"sign", sign},
                };
                result = SignedApiClient.SendRequest("/api/UserApi/shopTryLogin", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.ErrorFormat("UserApi.shopTryLogin", exception);
            }
            return result;
        }
        /// <summary>
        /// Queries /api/TradeApi/query for one page of trades in a time window for a buyer nick.
        /// start and end pass through Ext_ToTimestamp, and page and pageSize go under the keys page
        /// and pagesize. SendTimedRecord builds the same parameters for another path.
        /// </summary>
        internal static ApiResult<string> SendRangeRecord(object extra, DateTime start, DateTime end, object buyerNick, int page, int pageSize, object accountFlag)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountFlag", (string)accountFlag},
                    {"start", start.Ext_ToTimestamp().ToString()},
                    {"end", end.Ext_ToTimestamp().ToString()},
                    {"buyer_nick", (string)buyerNick},
                    {"page", page.ToString()},
                    {"pagesize", pageSize.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/query", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("TradeApi.query", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts accountFlag and accountId with the session token to /api/TradeApi/syncTrade,
        /// logging failures under syncTrade.
        /// </summary>
        internal static ApiResult<string> GetRefundRecord(object extra, long accountId, object accountFlag)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountFlag", (string)accountFlag},
                    {"accountId", accountId.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/syncTrade", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("syncTrade", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts accountFlag, accountId, ids and eid to /api/TradeApi/getTrade. Here eid is taken
        /// as object and cast to string, unlike the long eid of the trade-submission methods, so a
        /// boxed number fails the cast and yields a failed result.
        /// </summary>
        internal static ApiResult<string> SubmitLogisticsUpdate(object eid, object ids, long accountId, object accountFlag)
        {
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountFlag", (string)accountFlag},
                    {"accountId", accountId.ToString()},
                    {"ids", (string)ids},
                    {"eid", (string)eid},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/getTrade", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("getTrade", exception);
            }
            return result;
        }
        /// <summary>
        /// Builds the same request as SendRangeRecord, sent to /api/TradeApi/zenmetra.query.
        /// </summary>
        internal static ApiResult<string> SendTimedRecord(object extra, DateTime start, DateTime end, object buyerNick, int page, int pageSize, object accountFlag)
        {
            // Each bound of the window is converted on its own, and nothing here checks that start
            // comes before end.
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountFlag", (string)accountFlag},
                    {"start", start.Ext_ToTimestamp().ToString()},
                    {"end", end.Ext_ToTimestamp().ToString()},
                    {"buyer_nick", (string)buyerNick},
                    {"page", page.ToString()},
                    {"pagesize", pageSize.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/zenmetra.query", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("zenmetra.query", exception);
            }
            return result;
        }
        /// <summary>
        /// Posts the account flag and account id to /api/TradeApi/zenmetra. Failures are logged
        /// under "syncTrade", the same tag as GetRefundRecord.
        /// </summary>
        internal static ApiResult<string> GetAccountByNumber(object extra, long accountId, object accountFlag)
        {
            // Because the log tag is shared, a syncTrade log entry can come from either this
            // method or GetRefundRecord, and only the logged exception tells them apart.
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountFlag", (string)accountFlag},
                    {"accountId", accountId.ToString()},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/zenmetra", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("syncTrade", exception);
            }
            return result;
        }
        /// <summary>
        /// Builds the same request as SubmitLogisticsUpdate, sent to
        /// /api/TradeApi/zenmetra.getTrade. It shares the "getTrade" log tag.
        /// </summary>
        internal static ApiResult<string> SubmitShipmentUpdate(object eid, object ids, long accountId, object accountFlag)
        {
            // ids is forwarded as one string, so several ids must be joined by the caller before
            // the call, in the same way as for SubmitLogisticsUpdate.
            var result = new ApiResult<string>();
            try
            {
                var parameters = new Dictionary<string, string>()
                {
                    {"token", SyncSession.Token},
                    {"accountFlag", (string)accountFlag},
                    {"accountId", accountId.ToString()},
                    {"ids", (string)ids},
                    {"eid", (string)eid},
                };
                result = SignedApiClient.SendRequest("/api/TradeApi/zenmetra.getTrade", parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = false;
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = false;
                result.msg = exception.Message;
                ILog log = (ILog)Logger;
                log.Error("getTrade", exception);
            }
            return result;
        }
    }
}
