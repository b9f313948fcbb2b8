using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table tradeexpand.
    /// </summary>
    public class TradeExpandInfo
    {
        public string Content { set; get; } = "";
        public string TradeNo { set; get; } = "";
    }
}
