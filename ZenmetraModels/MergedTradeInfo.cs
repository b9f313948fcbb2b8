using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table MergedTrade.
    /// </summary>
    public class MergedTradeInfo
    {
        public string BuyerIdent { set; get; } = "";
        public DateTime CreateTime { set; get; }
        public string MergedCode { set; get; } = "";
        public long MergedId { set; get; }
        public string ReceiverAddress { set; get; } = "";
        public string ReceiverCity { set; get; } = "";
        public string ReceiverDistrict { set; get; } = "";
        public string ReceiverMobile { set; get; } = "";
        public string ReceiverName { set; get; } = "";
        public string ReceiverPhone { set; get; } = "";
        public string ReceiverState { set; get; } = "";
        public string ReceiverZip { set; get; } = "";
        public long RegionId { set; get; }
        public int ShopId { set; get; }
        public string ShopType { set; get; } = "";
        public byte Status { set; get; }
        public string Type { set; get; } = "";
    }
}
