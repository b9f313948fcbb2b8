/*
 * Sends parameter dictionaries through SignedApi.SignedApiClient.SendRequest and returns its
 * ApiResult<string> unchanged on success. Each request carries the shared Clock.SyncSession.Token
 * under "secret", plus call-specific fields. No exception escapes the public methods: they come
 * back as result=false with a message in msg. An AggregateException is reduced to its deepest
 * message by CsvErrorInfo and is not logged, while any other exception keeps its own Message and
 * is written to the log.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Zenmetra.Common.Models;

namespace ApiServices
{
    internal class RemoteServiceCaller
    {
        /// <summary>
        /// Logger named after the declaring type, found by reflection; it is written to only by the
        /// general exception handlers below.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);



        /// <summary>
        /// Walks at most four InnerException links and returns the Message of the deepest one
        /// found, ignoring anything further down. For example, with AggregateException -&gt;
        /// HttpRequestException -&gt; WebException and nothing below, the third test fails, so the
        /// WebException message is returned.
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
            // The result is created before the try block so that, if SendRequest throws, the catch
            // blocks have an instance to mark failed and return.
            var ret = new ApiResult<string>();
            try
            {
                // The (string) cast on pipelineId throws InvalidCastException for any non-string
                // argument; the general catch turns that into a failed result. A null argument is
                // stored as a null value.
                var dic = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"secret", Clock.SyncSession.Token },
                    {"pipelineId",(string)pipelineId },
                };

                ret = SignedApi.SignedApiClient.SendRequest("putUpdateDevice", dic);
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
                // Only this handler logs; a failure reported through AggregateException surfaces
                // solely through msg.
                Logger.ErrorFormat("PostWithToken 出错啦 >>> {$ex}", ex);
            }
            return ret;
        }

        internal static ApiResult<string> PostSignedRequest(long outTradeNo, object signSource)
        {
            var ret = new ApiResult<string>();
            try
            {
                var dic = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"secret", Clock.SyncSession.Token },
                    {"outTradeNo", outTradeNo.ToString() },
                    {"sign", StringOperations.TextHelpers.HashString((string)signSource, "").ToLower() },
                };

                ret = SignedApi.SignedApiClient.SendRequest("", dic);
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
        internal static ApiResult<string> PostSignedFormRequest(long outTradeNo, object signSource)
        {
            var ret = new ApiResult<string>();
            try
            {
                // Builds the same three fields as PostSignedRequest; the two calls differ only in
                // the action name passed to SendRequest.
                var dic = new System.Collections.Generic.Dictionary<string, string>
                {
                    {"secret", Clock.SyncSession.Token },
                    {"outTradeNo", outTradeNo.ToString() },
                    {"sign", StringOperations.TextHelpers.HashString((string)signSource, "").ToLower() },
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
                Logger.ErrorFormat("PostSignedFormRequest 出错啦 >>> {$ex}", ex);
            }
            return ret;
        }
    }
}
