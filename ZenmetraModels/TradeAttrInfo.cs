using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table tradeattr.
    /// </summary>
    public class TradeAttrInfo
    {
        public string CnService { set; get; } = "";
        public DateTime CollectTime { set; get; }
        public long CutoffMinutes { set; get; }
        public string DeliveryCps { set; get; } = "";
        public DateTime DeliveryTime { set; get; }
        public string ErpHold { set; get; } = "";
        public DateTime EsDate { set; get; }
        public int EsTime { set; get; }
        public DateTime SendTime { set; get; }
        public DateTime SignTime { set; get; }
        public bool ThreePlTiming { set; get; }
        public bool TmallDelivery { set; get; }
        public long TradeNo { set; get; }
    }
}
