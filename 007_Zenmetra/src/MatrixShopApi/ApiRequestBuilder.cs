using System;
using System.Collections.Generic;
using Clock;
using log4net;
using Resources2;
using SignedApi;
using Zenmetra.Common.Models;
using Zenmetra.Utility;

namespace MatrixShopApi
{
    /// <summary>
    /// Matrix-shop calls to the signed vendor backend, built like Api/ApiGateway.ApiRequests2's:
    /// a failed call returns an ApiResult with result false and msg set. Their endpoint paths are
    /// named strings of the hidden table (not in the repository), read through ResourceLookup.
    /// </summary>
    internal static class ApiRequestBuilder
    {
        static readonly ILog log = LogManager.GetLogger(typeof(ApiRequestBuilder));

        /// <summary>
        /// One page of the shop's trades created between the two times.
        /// </summary>
        internal static ApiResult<string> SendTimeRangeRequest(long sessionId, string shopType, DateTime startTime, DateTime endTime, int pageNo, int pageSize)
        {
            return Send(ResourceLookup.GetString(nameof(SendTimeRangeRequest)), new Dictionary<string, string>
            {
                {"sessionId", sessionId.ToString()},
                {"shopType", shopType},
                {"startTime", startTime.Ext_ToTimestamp().ToString()},
                {"endTime", endTime.Ext_ToTimestamp().ToString()},
                {"pageNo", pageNo.ToString()},
                {"pageSize", pageSize.ToString()},
            });
        }

        /// <summary>
        /// The trade with this number, created at createTime.
        /// </summary>
        internal static ApiResult<string> SendTimestampedRequest(long sessionId, string shopType, DateTime createTime, string tradeNo)
        {
            return Send(ResourceLookup.GetString(nameof(SendTimestampedRequest)), new Dictionary<string, string>
            {
                {"sessionId", sessionId.ToString()},
                {"shopType", shopType},
                {"createTime", createTime.Ext_ToTimestamp().ToString()},
                {"tradeNo", tradeNo},
            });
        }

        /// <summary>
        /// Sends the trade's carrier and waybill number.
        /// </summary>
        internal static ApiResult<string> SendEidRequest(long sessionId, DateTime createTime, string tradeNo, string dlyCorp, string dlyBillNo, string shopType)
        {
            return Send(ResourceLookup.GetString(nameof(SendEidRequest)), new Dictionary<string, string>
            {
                {"sessionId", sessionId.ToString()},
                {"createTime", createTime.Ext_ToTimestamp().ToString()},
                {"tradeNo", tradeNo},
                {"dlyCorp", dlyCorp},
                {"dlyBillNo", dlyBillNo},
                {"shopType", shopType},
            });
        }

        static ApiResult<string> Send(string path, Dictionary<string, string> dic)
        {
            ApiResult<string> result = new ApiResult<string>();
            try
            {
                dic.Add("token", SyncSession.Token);
                result = SignedApiClient.SendRequest(path, dic);
            }
            catch (AggregateException aex)
            {
                result.result = false;
                result.msg = aex.GetBaseException().Message;
            }
            catch (Exception ex)
            {
                result.result = false;
                result.msg = ex.Message;
                log.ErrorFormat("{0}: Exception：{1}", path, ex);
            }
            return result;
        }
    }
}
