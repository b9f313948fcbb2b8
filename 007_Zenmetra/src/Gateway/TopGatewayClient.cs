/*
 * Wraps a TOP API client so callers can run typed requests synchronously, with at most eight calls
 * in flight per instance. Execute and ExecuteWithSession stamp the request with the current local
 * time and pass it to ExecuteSynchronized. ExecuteSynchronized runs DoGetResponse on a pool task,
 * gated by the shared semaphore, and blocks until it finishes. DoGetResponse calls the client and,
 * outside a yearly date window, posts a signed usage record in the background. SignParameters
 * separately builds an MD5 signature from a parameter map and a secret.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Top.Api.Util;
using Top.Api.Response;
using Top.Api.Request;
using Top.Api;
using System.IO;
using log4net;
using Zenmetra.Models;
using System.Threading.Tasks;
using FastJSON;
using System.Threading;
using System.Web;
using Zenmetra.Utility;
using AppState;
using Resources2;
using TimeAndSigning;

namespace Gateway
{
    /// <summary>
    /// 淘宝客户端 TOP协议SDK
    /// <see cref="http://open.taobao.com/doc2/apiDetail?apiId=13"/>
    /// </summary>
    internal class TopGatewayClient
    {
        private object uploadClient;
        private string format = ResourceLookup.GetString2(97274);
        private bool statusFlag = false;
        private Top.Api.Util.WebUtils webUtils;
        private ITopClient client;
        private IDictionary<string, string> extraParameters;
        private static readonly ILog logger = LogManager.GetLogger(typeof(TopGatewayClient));
        /// <summary>
        /// Shared by every call made through this instance, so no more than eight DoGetResponse
        /// calls run at once; the ninth waits in Wait until a slot is released.
        /// </summary>
        private SemaphoreSlim semaphore = new SemaphoreSlim(8);

        internal TopGatewayClient()
            : base()
        {
            webUtils = new WebUtils();
            // Built once per instance; every request, with or without a session, goes through this
            // client.
            client = new ClusterTopClient((string)ShopSyncService.versionTag, ResourceLookup.GetString2(97286), (string)ShopSyncService.legacyHandle, ResourceLookup.GetString2(97274));
            (client as Top.Api.DefaultTopClient).SetDisableTrace(true);
        }

        internal T Execute<T>(ITopRequest<T> request, TopUseLogParams topUseLogParams) where T : TopResponse
        {
            // A null session sends the request without user authorization; ExecuteWithSession
            // differs only in passing one.
            return ExecuteSynchronized(request, null, DateTime.Now, topUseLogParams);
        }

        internal T ExecuteWithSession<T>(ITopRequest<T> request,string session, TopUseLogParams topUseLogParams) where T : TopResponse
        {
            return ExecuteSynchronized(request, session, DateTime.Now, topUseLogParams);
        }

        internal T ExecuteSynchronized<T>(ITopRequest<T> request, string session,DateTime timestamp, TopUseLogParams topUseLogParams) where T : TopResponse
        {
            // The semaphore field is handed in as the task state and cast back inside, so the
            // lambda uses the same instance-wide gate.
            var responseTask = Task<T>.Factory.StartNew((obj)=>
            {
                SemaphoreSlim semaphore = obj as SemaphoreSlim;
                T rep = default(T);
                // The loop ends after the first successful call through break; an exception from
                // DoGetResponse leaves it through the finally instead, so it never repeats.
                while (true)
                {
                        bool isEntered = false;
                        try
                        {
                            semaphore.Wait();
                            // Set only after Wait returns, so the finally releases only a slot
                            // that was actually taken.
                            isEntered = true;
                            //执行API接口调用
                            rep = DoGetResponse(request, session, timestamp, topUseLogParams);
                            break;
                        }
                        finally
                        {
                            if (isEntered)
                            {
                                semaphore.Release();//释放锁
                                isEntered = false;
                            }
                        }
                }
               
                return rep;
            }, semaphore);
            // Result blocks the calling thread until the task ends; an exception thrown inside
            // reaches the caller wrapped in an AggregateException.
            var response = responseTask.Result;
            return response;
        }

        /// <summary>
        /// 执行API接口调用
        /// </summary>
        /// <param name="request"></param>
        /// <param name="session"></param>
        /// <param name="timestamp"></param>
        /// <param name="topUseLogParams"></param>
        /// <returns></returns>
        private T DoGetResponse<T>(ITopRequest<T> request, string session, DateTime timestamp, TopUseLogParams topUseLogParams) where T : TopResponse
        {
            try
            {
                T rep = client.Execute(request, session, timestamp);

                //11月10日至12月13日期间不上报调用日志
                var apiCallTime = DateTime.Now;
                // Inclusive on both ends: November 9 or December 14 gives false and the record is
                // sent, while November 10 or December 13 gives true and it is skipped.
                var isActivity = (apiCallTime.Month == 11 && apiCallTime.Day >= 10) || (apiCallTime.Month == 12 && apiCallTime.Day <= 13);
                if (!isActivity)
                {
                    // Not awaited, so rep is returned at once, and nothing that happens in this
                    // task reaches the caller.
                    Task.Factory.StartNew(() =>
                    {
                        // The record is sent only when IP and Ati are both non-empty; UserID is
                        // added even if it is null or empty.
                        if (topUseLogParams != null && !string.IsNullOrEmpty(topUseLogParams.UserIP) && !string.IsNullOrEmpty(topUseLogParams.Ati))
                        {
                            try
                            {
                                // Uses the same timestamp that was passed to client.Execute, not
                                // the time of the post, converted to Unix milliseconds.
                                var unixTimestampMs = SignatureHelper.ToUnixTimestampMillis(timestamp);
                                var timeStr = unixTimestampMs.ToString();
                                var requestQuery = Top.Api.Util.WebUtils.BuildQuery(request.GetParameters());
                                requestQuery = string.Format(ResourceLookup.GetString2(216062), requestQuery);
                                var encodedQuery = HttpUtility.UrlEncode(requestQuery, Encoding.UTF8);
                                TopDictionary param = new TopDictionary();
                                param.Add(ResourceLookup.GetString2(187574), topUseLogParams.UserID);
                                param.Add(ResourceLookup.GetString2(187590), topUseLogParams.UserIP);
                                param.Add(ResourceLookup.GetString2(187606), topUseLogParams.Ati);
                                param.Add(ResourceLookup.GetString2(187616), ResourceLookup.GetString2(97286));
                                param.Add(ResourceLookup.GetString2(187638), ResourceLookup.GetString2(187654));
                                param.Add(ResourceLookup.GetString2(187674), ResourceLookup.GetString2(187692));
                                param.Add(ResourceLookup.GetString2(329850), encodedQuery);
                                param.Add(ResourceLookup.GetString2(186914), timeStr);
                                // The signature covers only the entries added before it, so it has
                                // to be the last entry; adding or reordering entries changes what
                                // is signed.
                                param.Add(ResourceLookup.GetString2(187010), SignatureHelper.ComputeSignature(param));
                                var responseBody = webUtils.DoPost(ResourceLookup.GetString2(331904), param);
                            }
                            catch (Exception ex)
                            {
                                // Any failure while building or posting the record is logged as a
                                // warning only.
                                logger.Warn(string.Format(ResourceLookup.GetString2(331976), ex.Message));
                            }
                        }
                    });
                }
               
                return rep;
            }
            catch(Exception ex)
            {
                // Logs the stack trace after a fixed prefix and then rethrows to
                // ExecuteSynchronized.
                var sb = new StringBuilder(ResourceLookup.GetString2(97306)).Append(ex.StackTrace);
                logger.Error(sb.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// 根据返回结果构造API响应实体对象
        /// </summary>
        /// <param name="ErrCode"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private T createApiResponse<T>(string ErrCode, string msg) where T : TopResponse
        {
            // T needs a public parameterless constructor; otherwise Activator throws before any
            // field is set.
            var obj = Activator.CreateInstance<T>();
            obj.ErrCode = ErrCode;
            obj.ErrMsg = msg;
            IDictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add(ResourceLookup.GetString2(97392), ErrCode);
            dict.Add(ResourceLookup.GetString2(97404), msg);
            IDictionary<string, object> dict2 = new Dictionary<string, object>();
            // The code and message are nested under a single outer key, so Body carries the same
            // values as ErrCode and ErrMsg in JSON form.
            dict2.Add(ResourceLookup.GetString2(97414), dict);
            var json = JSON.ToJSON(dict2);
            obj.Body = json;
            return obj;
        }

        /// <summary>
        /// 获得签名
        /// </summary>
        /// <param name="Params"></param>
        /// <param name="AppSecret"></param>
        /// <returns></returns>
        internal string SignParameters(Dictionary<string, string> Params,string AppSecret)
        {
            //STEP1：参数排序 首先对所有请求参数按参数名升序排序
            IDictionary<string, string> sortedParams = new SortedDictionary<string, string>(Params, StringComparer.Ordinal);
            // The sorted copy orders keys by ordinal comparison, so uppercase keys come before
            // lowercase ones, e.g. "B" before "a".
            IEnumerator<KeyValuePair<string, string>> dem = sortedParams.GetEnumerator();
            // The secret wraps the string on both sides: for {b:2, a:1} and secret S the hashed
            // text is "Sa1b2S".
            StringBuilder query = new StringBuilder(AppSecret);
            while(dem.MoveNext())
            {
                string key = dem.Current.Key;
                string value = dem.Current.Value;
                // Entries with an empty key are left out of the signed text; an empty value adds
                // only its key.
                if(!string.IsNullOrEmpty(key))
                {
                    query.Append(key).Append(value);
                }
            }
            query.Append(AppSecret);
            MD5 md5 = MD5.Create();
            byte[] bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(query.ToString()));
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                result.Append(bytes[i].ToString(ResourceLookup.GetString2(97446)));
            }
            // Lowercasing makes the hex digest lowercase whatever casing the per-byte format
            // gives.
            return result.ToString().ToLower();
        }
    }
}
