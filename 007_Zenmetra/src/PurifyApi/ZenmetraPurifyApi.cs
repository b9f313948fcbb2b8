/*
 * Sends device-update and water-billing requests through SignedApi.SignedApiClient.SendRequest and
 * returns its ApiResult<string>. Each public method builds a string dictionary that always
 * includes the current Clock.SyncSession.Token and passes it with an endpoint name. Both billing
 * methods sign the order with the same hash. Failures are caught inside each method and returned
 * as a result with result false and a message, so callers check the result instead of catching
 * exceptions.
 */
using log4net;
using Zenmetra.Common.Models;

namespace PurifyApi
{
    /// <summary>
    /// 打水专属API
    /// </summary>
    internal class ZenmetraPurifyApi
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);



        /// <summary>
        /// Returns the message of the deepest inner exception, looking at most four levels down.
        /// For example, an AggregateException wrapping A, which wraps B, yields B's message. With
        /// no inner exception, the aggregate's own message is used.
        /// </summary>
        private static string CsvErrorInfo(System.AggregateException ex)
        {
            string errInfo;
            if (ex.InnerException != null)
            {
                if (ex.InnerException.InnerException != null)
                {
                    if (ex.InnerException.InnerException.InnerException != null)
                    {
                        if (ex.InnerException.InnerException.InnerException.InnerException != null)
                            errInfo = ex.InnerException.InnerException.InnerException.InnerException.Message;
                        else
                            errInfo = ex.InnerException.InnerException.InnerException.Message;
                    }
                    else
                        errInfo = ex.InnerException.InnerException.Message;
                }
                else
                    errInfo = ex.InnerException.Message;
            }
            else
            {
                errInfo = ex.Message;
            }
            return errInfo;
        }
        /// <summary>
        /// 更新设备状态
        /// </summary>
        /// <returns></returns>
        internal static ApiResult<string> PostWithToken(object pipelineId)
        {
            // Kept when SendRequest throws, so the catch blocks fill in result and msg on this
            // fresh instance.
            var ret = new ApiResult<string>();
            try
            {
                var dic = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"secret", Clock.SyncSession.Token },
                    {"pipelineId",(string)pipelineId },
                };

                ret = SignedApi.SignedApiClient.SendRequest("putUpdateDevice", dic);
            }
            catch (System.AggregateException ex)
            {
                // Aggregate failures are returned without logging. Only the general catch below
                // writes to the log.
                ret.result = false;
                ret.msg = CsvErrorInfo(ex);
            }
            catch (System.Exception ex)
            {
                ret.result = false;
                ret.msg = ex.Message;
                Logger.ErrorFormat("PostWithToken 出错啦 >>> {$ex}", ex);
            }
            return ret;
        }

        /// <summary>
        /// 取水计费
        /// </summary>
        /// <returns></returns>
        internal static ApiResult<string> PostSignedRequest(long outTradeNo, long time, object pipelineId)
        {
            var ret = new ApiResult<string>();
            try
            {
                var dic = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"secret", Clock.SyncSession.Token },
                    {"outTradeNo", outTradeNo.ToString() },
                    {"sign", StringOperations.TextHelpers.HashString(string.Format("{0}{1}{2}", outTradeNo, time, pipelineId), "").ToLower() },
                };

                // Replaces ret entirely, so the caller sees whatever result the client returns.
                ret = SignedApi.SignedApiClient.SendRequest("pullWaterFee", dic);
            }
            catch (System.AggregateException ex)
            {
                ret.result = false;
                ret.msg = CsvErrorInfo(ex);
            }
            catch (System.Exception ex)
            {
                ret.result = false;
                ret.msg = ex.Message;
                Logger.ErrorFormat("PostSignedRequest 出错啦 >>> {$ex}", ex);
            }
            return ret;
        }

        /// <summary>
        /// 取水计费结果
        /// </summary>
        /// <returns></returns>
        internal static ApiResult<string> PostSignedRequestExtended(long outTradeNo, long time, object pipelineId)
        {
            // Builds the same fields and signature as PostSignedRequest and differs only in the
            // endpoint name. The same outTradeNo, time and pipelineId give the same sign.
            var ret = new ApiResult<string>();
            try
            {
                var dic = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"secret", Clock.SyncSession.Token },
                    {"outTradeNo", outTradeNo.ToString() },
                    {"sign", StringOperations.TextHelpers.HashString(string.Format("{0}{1}{2}", outTradeNo, time, pipelineId), "").ToLower() },
                };

                ret = SignedApi.SignedApiClient.SendRequest("isPayCompleted", dic);
            }
            catch (System.AggregateException ex)
            {
                ret.result = false;
                ret.msg = CsvErrorInfo(ex);
            }
            catch (System.Exception ex)
            {
                ret.result = false;
                ret.msg = ex.Message;
                Logger.ErrorFormat("PostSignedRequestExtended 出错啦 >>> {$ex}", ex);
            }
            return ret;
        }
    }
}
