using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table SMSentTrade.
    /// </summary>
    public class SMSentTradeInfo
    {
        public int SendId { set; get; }
        public int ShopID { set; get; }
        public string TradeNo { set; get; } = "";
    }
}
