/*
 * Wraps three remote "serial" endpoints as static helpers. Each helper pauses briefly, rejects a
 * non-positive shop ID, builds a string dictionary that starts with the shared SyncSession token,
 * and passes it to SignedApiClient.SendRequest. Failures are not thrown to the caller: any
 * exception becomes an ApiResult with result false and a message. GetInnermostMessage supplies the
 * message when the failure is an AggregateException.
 */
using RemoteApi.Client;
using log4net;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using Clock;
using SignedApi;

namespace RemoteApi.Client
{
    class ApiCalls
    {
        static readonly ILog log = LogManager.GetLogger(typeof(ApiCalls));
        /// <summary>
        /// Walks down the InnerException chain at most four levels and returns that exception's
        /// message. For example, an AggregateException wrapping five nested exceptions yields the
        /// fourth inner one's message. A null argument yields an empty string.
        /// </summary>
        static string GetInnermostMessage(
            Exception exception)
        {
            int depth = 0;
            // The depth cap bounds the walk even on very long chains.
            while (depth < 4 &&
                exception != null &&
                exception.InnerException != null)
            {
                exception = exception.InnerException;
                depth++;
            }

            string message = (exception == null) ?
                ("")
                : (exception.Message);
            return message;
        }
        #region 业务
        /// <summary>
        /// 推送菜鸟物流信息发货通知接口
        /// </summary>
        internal static ApiResult<string> QueryByTimeRange(
            long shopMemberid,
            DateTime startTime,
            DateTime endTime,
            int status)
        {
            // Blocks the calling thread for 30 ms before every call, so back-to-back calls from
            // one thread are spaced at least that far apart.
            Thread.Sleep(30);
            var result = new ApiResult<string>();
            // Zero or negative shop IDs return a failed result before the token is read or any
            // request is built.
            if (!(shopMemberid > 0))
            {
                result.result = (false);
                result.msg = ("门店ID参数不正确");

                return result;
            }


            try
            {
                // Both timestamps go through the same Ext_ToTimestamp conversion, so start and end
                // share one format.
                var parameters = new Dictionary<string, string>
                {
                    { ("sessionKey"), SyncSession.Token },
                    { ("shopId"), shopMemberid.ToString() },
                    {
                        ("startTime"), Zenmetra.Utility.Extensions.Ext_ToTimestamp(startTime).ToString()
                    },
                    { ("endTime"), Zenmetra.Utility.Extensions.Ext_ToTimestamp(endTime).ToString() },
                    { ("status"), status.ToString() }
                };

                // The returned ApiResult replaces the local one entirely, so success or failure
                // comes from SendRequest.
                result = SignedApiClient.SendRequest(("serial/query"), parameters);
            }
            catch (AggregateException aggregateException)
            {
                // Unwrapping gives the underlying cause rather than the aggregate's generic text.
                // This branch sets only the message and does not log.
                result.result = (false);
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = (false);
                result.msg = (exception.Message);

                // Only non-aggregate exceptions reach the log, with the full exception object.
                log.ErrorFormat(("调用菜鸟物流通知接口异常:{0}"), exception);
            }
            return result;
        }

        /// <summary>
        /// 配菜
        /// </summary>
        /// <param name="serials">配菜物流信息</param>
        internal static ApiResult<string> QueryByKey(
            long shopMemberid,
            object serials)
        {
            Thread.Sleep(30);
            var result = new ApiResult<string>();
            if (!(shopMemberid > 0))
            {
                result.result = (false);
                result.msg = ("门店ID参数不正确");

                return result;
            }


            try
            {
                // The object arguments are cast to string. A non-string value makes the cast
                // throw, and the general catch below turns that into a failed result.
                var parameters = new Dictionary<string, string>
                {
                    { ("sessionKey"), SyncSession.Token },
                    { ("shopId"), shopMemberid.ToString() },
                    { ("serials"), (string)serials }
                };

                // This call sends only the serials payload, plus session and shop, to
                // serial/pickup.
                result = SignedApiClient.SendRequest(("serial/pickup"), parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = (false);
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = (false);
                result.msg = (exception.Message);

                log.ErrorFormat(("调用物流配菜接口异常:{0}"), exception);
            }
            return result;
        }

        /// <summary>
        /// 揽件
        /// </summary>
        internal static ApiResult<string> QueryWithFilters(
            long shopMemberid,
            long sysShopMemberid,
            object tradeId,
            object pickInfo)
        {
            Thread.Sleep(30);
            var result = new ApiResult<string>();
            if (!(shopMemberid > 0))
            {
                result.result = (false);
                result.msg = ("门店ID参数不正确");

                return result;
            }


            try
            {
                // This call sends both shop IDs, a trade ID and pick info. sysShopMemberid is sent
                // as-is, with no positivity check.
                var parameters = new Dictionary<string, string>
                {
                    { ("sessionKey"), SyncSession.Token },
                    { ("shopId"), shopMemberid.ToString() },
                    { ("sysShopId"), sysShopMemberid.ToString() },
                    { ("tradeId"), (string)tradeId },
                    { ("pickInfo"), (string)pickInfo }
                };

                // This posts to the same endpoint as QueryByKey, but with a different parameter
                // set.
                result = SignedApiClient.SendRequest(("serial/pickup"), parameters);
            }
            catch (AggregateException aggregateException)
            {
                result.result = (false);
                result.msg = GetInnermostMessage(aggregateException);
            }
            catch (Exception exception)
            {
                result.result = (false);
                result.msg = (exception.Message);

                log.ErrorFormat(("调用物流配菜接口异常:{0}"), exception);
            }
            return result;
        }
        #endregion
    }
}
