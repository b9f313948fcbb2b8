using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// The trade's attribute JSON (Top trade.TradeAttr) as DeliveryFormFilter reads it into TradeAttrInfo.
    /// </summary>
    public class TradeAttrModel
    {
        public bool ThreePlTiming { get; set; }
        public long CutoffMinutes { get; set; }
        public DateTime CollectTime { get; set; }
        public DateTime EsDate { get; set; }
        public string DeliveryCps { get; set; }
        public DateTime DeliveryTime { get; set; }
        public DateTime SignTime { get; set; }
        public string ErpHold { get; set; }
        public bool TmallDelivery { get; set; }
        public int EsTime { get; set; }
        public string CnService { get; set; }
        public DateTime SendTime { get; set; }
        public string BuyerTaxNo { get; set; }
    }
}
