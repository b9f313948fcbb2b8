using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table PackageItem / v_PackageItem.
    /// </summary>
    public class PackageItemInfo
    {
        public decimal AdjustPrice { set; get; }
        public string BuyerRemark { set; get; } = "";
        public int DealCount { set; get; }
        public decimal DealPrice { set; get; }
        public decimal DiscountFee { set; get; }
        public string GoodsId { set; get; } = "";
        public string GoodsName { set; get; } = "";
        public long ItemId { set; get; }
        public long OrderId { set; get; }
        public string OriginalName { set; get; } = "";
        public long PackageId { set; get; }
        public string RefundState { set; get; } = "";
        public string RefundStateDesc { set; get; } = "";
        public string SellCode { set; get; } = "";
        public string SellerRemark { set; get; } = "";
        public string StockAttr { set; get; } = "";
        public string StockCode { set; get; } = "";
        public long TradeId { set; get; }
        public string TradeNo { set; get; } = "";
    }
}
