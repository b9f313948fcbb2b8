/*
 * Two shapes of a batch trade result. The JSON-bound one keeps trades as strings and the ids that
 * were not found as one string. BatchFullInfo holds Top.Api trade responses and the ids as a list
 * of longs.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Top.Api.Response;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 批量交易详情
    /// </summary>
    public class GetBatchFullInfoResponse
    {
        /// <summary>
        /// 新增交易
        /// </summary>
        [JsonProperty("trade_list")]
        public List<string> TradeList { set; get; }
        /// <summary>
        /// 被删除交易
        /// </summary>
        [JsonProperty("not_find_tids")]
        public string NoFindTids { set; get; }


    }

    /// <summary>
    /// Its NoFindTids is a list of longs, so it cannot take the string from the type above without
    /// parsing.
    /// </summary>
    public class BatchFullInfo
    {
        /// <summary>
        /// 新增数据交易
        /// </summary>
        public List<TradeFullinfoGetResponse> TradeFullinfoGetResponses { set; get; }
        /// <summary>
        /// 被删除交易
        /// </summary>
        public List<long> NoFindTids { set; get; }
    }
}
