/*
 * Wraps a TOP client so that calls to the platform API pass through a semaphore that admits two at
 * a time. After each successful call it sends a signed usage-log post on a background task, unless
 * today falls in a fixed late-year window. Execute and ExecuteWithSession record the call time and
 * hand off to ExecuteThrottled, which runs QueryTOP on a task and blocks until it has the result.
 * QueryTOP logs API failures and rethrows them. SignParameters builds an MD5 signature from the
 * sorted parameters, and ReturnErrorResponse builds a response object that carries an error code
 * and message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using FastJSON;
using log4net;
using Zenmetra.Utility;
using Top.Api;
using Top.Api.Util;
using System.Web;
using AppState;
using TimeAndSigning;

namespace App.Gateway
{
    /// <summary>
    /// 互联网电商平台API交互实现类
    /// 淘宝开放平台(Taobao Open Platform)，简称TOP
    /// </summary>
    internal class GatewayClient
    {
        internal ITopClient topClient;           //获取http客户端
        private object webUtils;                 //获取web客户端
        private bool showRequestLogFlag;         //是否显示请求日志
        private string authorizeUrl;
        private string hostApi;
        private bool secondaryFlag;
        private bool activeFlag;
        private SemaphoreSlim queryLock;

        IDictionary<string, string> queryDictionary;

        static readonly ILog logger = log4net.LogManager.GetLogger(typeof(GatewayClient));

        /// <summary>
        /// 初始化对象
        /// </summary>
        internal GatewayClient()
        {
            topClient = new ClusterTopClient((string)ShopSyncService.stateTag, "2", (string)ShopSyncService.legacyHandle, "json");//创建一个client客户端
            showRequestLogFlag = false;
            webUtils = new WebUtils();
            (topClient as DefaultTopClient).SetDisableTrace(true);            //实现关闭跟踪器
            authorizeUrl = "json";
            secondaryFlag = false;
            activeFlag = true;

            // Two permits mean at most two QueryTOP calls run at once across all threads that
            // share this instance; any further caller waits in q.Wait until a permit is released.
            queryLock = new SemaphoreSlim(2);
        }

        #region alibaba

        /// <summary>
        /// 执行http请求及响应
        /// </summary>
        /// <typeparam name="T">类型占位符（即流程图中的）用于替代淘宝网api接口中返回值的类型</typeparam>
        /// <param name="request">http请求</param>
        /// <param name="topUseLogParams">日志记录的相关参数</param>
        /// <returns></returns>
        internal T Execute<T>(ITopRequest<T> request, TopUseLogParams topUseLogParams) where T : TopResponse
        {
            // The timestamp is taken here once and reused both for the API request and as the
            // millisecond uuid of the usage log, so both record the same moment.
            return ExecuteThrottled(request, null, DateTime.Now, topUseLogParams);
        }

        /// <summary>
        /// 执行http请求及响应
        /// </summary>
        /// <typeparam name="T">类型占位符（即流程图中的）用于替代淘宝网api接口中返回值的类型</typeparam>
        /// <param name="request">http请求</param>
        /// <param name="session">api的session值</param>
        /// <param name="topUseLogParams">日志记录的相关参数</param>
        /// <returns></returns>
        internal T ExecuteWithSession<T>(ITopRequest<T> request, string session, TopUseLogParams topUseLogParams) where T : TopResponse
        {
            return ExecuteThrottled(request, session, DateTime.Now, topUseLogParams);
        }

        internal T ExecuteThrottled<T>(ITopRequest<T> request, string session, DateTime timestamp, TopUseLogParams topUseLogParams)
             where T : TopResponse
        {
            // The semaphore is passed in as the task state and read back as q. Blocking on
            // task.Result makes the call synchronous for the caller. An exception in QueryTOP
            // faults the task, so task.Result throws an AggregateException that wraps it.
            var task = Task<T>.Factory.StartNew(obj =>
            {
                var q = obj as SemaphoreSlim;
                bool lockTaken = false;

                T qResult = default(T);
                do
                {
                    q.Wait();

                    try
                    {
                        qResult = QueryTOP<T>(request, session, timestamp, topUseLogParams);
                    }
                    finally
                    {
                        // Release sits in finally so that a throwing QueryTOP never keeps a
                        // permit. lockTaken becomes true on the first pass, so the do-while body
                        // runs once.
                        q.Release(); lockTaken = true;
                    }
                } while (!lockTaken);

                return qResult;
            }, queryLock);

            return task.Result;
        }

        private T QueryTOP<T>(ITopRequest<T> request, string session, DateTime timestamp, TopUseLogParams topUseLogParams) where T : TopResponse
        {
            try
            {
                T result = (topClient as DefaultTopClient).Execute(request, session, timestamp);

                var now = DateTime.Now;
                // No usage log is sent in month 11 from day 10 on, or in month 12 up to day 13.
                // For example, month 12 day 14 fails both tests, so the log is sent.
                if (!(now.Month == 11 && now.Day >= 10 || now.Month == 12 && now.Day <= 13))//大促期间不发送调用日志
                {
                    // The log post is fire-and-forget: the API result is returned without waiting
                    // for it, and any error inside is only logged as a warning.
                    Task.Factory.StartNew(() =>
                    {
                        // No log is sent without log parameters, an Ati and a user IP.
                        if (topUseLogParams == null || string.IsNullOrEmpty(topUseLogParams.Ati) || string.IsNullOrEmpty(topUseLogParams.UserIP))
                        {
                            return;
                        }

                        try
                        {
                            // The uuid is the request timestamp in Unix milliseconds, computed by
                            // SignatureHelper.
                            string uuid = SignatureHelper.ToUnixTimestampMillis(timestamp).ToString();

                            // The request's own parameters are turned into a query string and
                            // URL-encoded as UTF-8, so they travel as one form field.
                            var parameter = WebUtils.BuildQuery(request.GetParameters());
                            parameter = string.Format("{0}", parameter);
                            var encodedParameter = System.Web.HttpUtility.UrlEncode(parameter, Encoding.UTF8);

                            var param = new TopDictionary();
                            param.Add("UserId", topUseLogParams.UserID);
                            param.Add("UserIp", topUseLogParams.UserIP);
                            param.Add("Ati", topUseLogParams.Ati);
                            param.Add("SystemId", "2"); //sys
                            param.Add("api", "top");
                            param.Add("Type", "0");
                            param.Add("parameter", encodedParameter);
                            param.Add("top_use_log_uuid", uuid);
                            // The signature is computed over the entries added above, so it has to
                            // be added last; any field added after it would not be covered by the
                            // signature.
                            param.Add("sign_api_param", SignatureHelper.ComputeSignature(param));

                            var resultStr = (webUtils as WebUtils).DoPost("http://apilog.example/TopUseLog", param);
                        }
                        catch (Exception ex)
                        {
                            logger.Warn(string.Format("请求使用url出错:{0}", ex.Message));
                        }
                    });
                }

                return result;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged here. The exception still goes back to the
                // caller, and through ExecuteThrottled it comes out of task.Result.
                StringBuilder errorLogs = (new StringBuilder("调API时出错,堆栈信息如下:")).Append(ex.StackTrace);
                logger.Error(errorLogs.ToString());
                throw ex;
            }
        }

        private T ReturnErrorResponse<T>(string outErrCode, string outErrMsg) where T : TopResponse
        {
            // T must have a public parameterless constructor, because Activator creates it.
            T t = System.Activator.CreateInstance<T>();
            t.ErrCode = outErrCode;
            t.ErrMsg = outErrMsg;

            IDictionary<string, object> dictItem = new Dictionary<string, object>();
            dictItem.Add("outErrCode", outErrCode);
            dictItem.Add("outErrMsg", outErrMsg);

            IDictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("outProcessResult", dictItem);
            // Body becomes JSON of the form
            // {"outProcessResult":{"outErrCode":...,"outErrMsg":...}}, repeating ErrCode and
            // ErrMsg.
            string jsonStr = JSON.ToJSON(dict);

            t.Body = jsonStr;

            return t;
        }

        /// <summary>
        /// 对请求参数加签名
        /// </summary>
        /// <param name="parameters">请求参数数组</param>
        /// <param name="secret">密钥</param>
        /// <returns></returns>
        internal string SignParameters(Dictionary<string, string> parameters, string secret)
        {
            //将字典类parameters根据键排序，然后返回排序完成的字典类（集合）
            IDictionary<string, string> paramsSort = new SortedDictionary<string, string>(parameters, StringComparer.Ordinal);  //指示对字符串使用序号排序规则


            // Keys are ordered by ordinal comparison, so uppercase letters sort before lowercase
            // ones, and the signer must use the same order.
            var dictEnum = paramsSort.GetEnumerator();
            var stringBuilder = new StringBuilder(secret);  //secret:secret密钥

            while (dictEnum.MoveNext())    //MoveNext将遍历数组中的一个一个对象
            {
                var key = dictEnum.Current.Key;
                var value = dictEnum.Current.Value;
                // Empty keys are left out of the signed string. For example, {b:"2", a:"1"} with
                // secret S gives "Sa1b2S" before hashing.
                if (!string.IsNullOrEmpty(key))
                {
                    stringBuilder.Append(key).Append(value);
                }
            }
            stringBuilder.Append(secret);

            //获得一个加密后的字符
            var md = MD5.Create();
            var result = md.ComputeHash(Encoding.UTF8.GetBytes(stringBuilder.ToString()));
            var res = new StringBuilder();
            for (int i = 0; i < result.Length; i++)
            {
                // Each of the 16 hash bytes becomes two uppercase hex digits, and the resulting
                // 32-character string is then lowercased.
                res.Append(result[i].ToString("X2"));
            }
            return res.ToString().ToLower();
        }

        #endregion
    }
}
