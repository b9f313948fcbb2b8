using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table Order.
    /// </summary>
    public class OrderInfo
    {
        public double AdjustPrice { set; get; }
        public int DealCount { set; get; }
        public double DealPrice { set; get; }
        public double DiscountFee { set; get; }
        public string GoodsPicUrl { set; get; } = "";
        public string ItemCode { set; get; } = "";
        public string ItemMeal { set; get; } = "";
        public string ItemName { set; get; } = "";
        public int OrderId { set; get; }
        public string OrderNo { set; get; } = "";
        public string OriginalName { set; get; } = "";
        public string RefundState { set; get; } = "";
        public string RefundStateDesc { set; get; } = "";
        public string SellCode { set; get; } = "";
        public string Status { set; get; } = "";
        public string StockAttr { set; get; } = "";
        public string StockCode { set; get; } = "";
        public int TradeId { set; get; }
        public string outerPlatProductNum { set; get; } = "";
        public string HandMark { set; get; } = "";
    }
}
