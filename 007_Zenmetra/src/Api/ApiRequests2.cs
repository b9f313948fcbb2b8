/*
 * Three static calls each build a string map holding the current SyncSession.Token, the user id
 * and call-specific values, send it through SignedApiClient.SendRequest to a fixed ApiUris
 * endpoint, and return the ApiResult<string>. No exception leaves these methods. A failure instead
 * yields a result with result set to false and msg set to the error text. Only non-aggregate
 * exceptions are logged.
 */
using System;
using System.Collections.Generic;

using Clock;
using SignedApi;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Api
{
    internal class ApiRequests2
    {
        /// <summary>
        /// One logger is shared by all three request methods.
        /// </summary>
        private static readonly log4net.ILog _Logger = log4net.LogManager.GetLogger(typeof(ApiRequests2));
        #region 查询系统信息

        /// <summary>
        /// 查询系统信息
        /// </summary>
        public static ApiResult<string> QueryByTimeRange(long userId, DateTime start, DateTime end, int isred)
        {
            // If building the map or sending throws, SendRequest never assigns, so the catch
            // blocks fill in and return this fresh instance.
            var result = new ApiResult<string>();

            try
            {
                var paramsMap = new Dictionary<string, string>()
                {
                    { "token",SyncSession.Token },
                    { "userId", userId.ToString() },
                    { "start",start.Ext_ToTimestamp().ToString() },
                    { "end",end.Ext_ToTimestamp().ToString() },
                    {"isred",isred.ToString()}
                };

                result = SignedApiClient.SendRequest(ApiUris.queryinformationCount, paramsMap);
            }
            catch (AggregateException ex)
            {
                // Aggregate failures are reported by the message of a nested inner exception and
                // are not written to the log.
                result.result = false;
                result.msg = GetInnermostMessage(ex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;

                _Logger.ErrorFormat("ApiCaller.list()查询消息：异常->{0}", ex);
            }

            return result;
        }

        #endregion

        #region 查询消息

        /// <summary>
        /// 查询消息
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="id">String 类型  list中传入输出null     detail 传入需要的id</param>
        public static ApiResult<string> QueryByText(long userId, object id)
        {
            var result = new ApiResult<string>();

            try
            {
                var paramsMap = new Dictionary<string, string>()
                {
                    { "token",SyncSession.Token },
                    { "userId", userId.ToString() },
                    { "id",(string)id},


                };

                result = SignedApiClient.SendRequest(ApiUris.information, paramsMap);
            }
            catch (AggregateException ex)
            {
                result.result = false;
                result.msg = GetInnermostMessage(ex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;

                _Logger.ErrorFormat("ApiCaller.list()查询消息：异常->{0}", ex);
            }

            return result;
        }

        #endregion

        #region 批量阅读消息

        /// <summary>
        /// 批量阅读消息
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="start">开始节点</param>
        /// <param name="end">结束节点</param>
        /// <param name="id">String类型 ids中传入输出null     取一条的话传入需要的id</param> 
        public static ApiResult<string> QueryWithFilters(long userId, long start, object end, object id)
        {
            var result = new ApiResult<string>();

            try
            {
                var paramsMap = new Dictionary<string, string>()
                {
                    { "token",SyncSession.Token },
                    { "userId", userId.ToString() },
                    { "start",start.ToString()},
                    { "end",(string)end},
                    { "ids",(string)id},

                };

                result = SignedApiClient.SendRequest(ApiUris.informationRead, paramsMap);
            }
            catch (AggregateException ex)
            {
                result.result = false;
                result.msg = GetInnermostMessage(ex);
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;

                _Logger.ErrorFormat("ApiCaller.list()查询消息：异常->{0}", ex);
            }

            return result;
        }

        #endregion

        private static string GetInnermostMessage(Exception ex)
        {
            var inner = ex;
            // Descends at most four levels. For example, an AggregateException wrapping an
            // IOException that wraps a SocketException returns the SocketException message after
            // two steps. It stops early when no inner exception remains.
            for (int depth = 0; depth < 4 && inner.InnerException != null; depth++)
            {
                inner = inner.InnerException;
            }
            return inner.Message;
        }
    } 
}
