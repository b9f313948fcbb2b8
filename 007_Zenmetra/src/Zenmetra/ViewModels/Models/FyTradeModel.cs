/*
 * Deserialization targets for trade replies: FyTradeIdsResponse nests info as a count plus a data
 * array of FYTrade, FYTradeInfo has that same shape, and FyTradeDetailsResponse takes info
 * directly as the array.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenmetra.ViewModels.Models
{
    #region 返回结果
    public class FyTradeIdsResponse
    {
        /// <summary>
        /// Lower-case properties without an attribute bind by their own names.
        /// </summary>
        public string result { get; set; }
        [JsonProperty("msg")]
        public string Message { get; set; }
        public long shopex_time { get; set; }
        [JsonProperty("info")]
        public FyTradeIdsInfo Info { get; set; }
    }

    /// <summary>
    /// 返回结果
    /// </summary>
    public class FYTradeInfo
    {
        public int count { get; set; }
        [JsonProperty("data")]
        public List<FYTrade> Trades { get; set; }
    }

    public class FyTradeDetailsResponse
    {
        public string result { get; set; }
        [JsonProperty("msg")]
        public string Message { get; set; }
        public long shopex_time { get; set; }
        /// <summary>
        /// Unlike the ids reply, info here is the trade array itself, with no count wrapper.
        /// </summary>
        [JsonProperty("info")]
        public List<FYTrade> Items { get; set; }
    }

    public class FyTradeIdsInfo
    {
        public int count { get; set; }
        [JsonProperty("data")]
        public List<FYTrade> Trades { get; set; }
    }
    #endregion
}
