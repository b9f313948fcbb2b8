/*
 * Maps a JSON trade-list reply onto objects via Newtonsoft: the FXWTrades envelope carries status
 * fields and an info object, whose data array becomes Trades alongside count.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenmetra.ViewModels.Models
{
    #region 返回结果
    public class FXWTradeInfo
    {
        [JsonProperty("data")]
        public List<FXWTrade> Trades { get; set; }
        public int count { get; set; }
    }

    public class FXWTrades
    {
        [JsonProperty("msg")]
        public string Message { get; set; }
        public string msg_code { get; set; }
        public string result { get; set; }
        [JsonProperty("info")]
        public FXWTradeInfo Info { get; set; }
        public long shopex_time { get; set; }
    }
    #endregion
}
