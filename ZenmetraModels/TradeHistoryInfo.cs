using System;
using System.Collections.Generic;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table TradeHistory.
    /// </summary>
    public class TradeHistoryInfo : Selectable
    {
        public string BuyerEmail { set; get; } = "";
        public string BuyerIdent { set; get; } = "";
        public string BuyerName { set; get; } = "";
        public double BuyerRecvRefund { set; get; }
        public string BuyerRemark { set; get; } = "";
        public double CodFee { set; get; }
        public int ColorMark { set; get; }
        public string ComboInfo { set; get; } = "";
        public DateTime ConsignTime { set; get; }
        public DateTime CreateTime { set; get; }
        public double DiscountFee { set; get; }
        public string DlyBillNo { set; get; } = "";
        public int DlyBillStatus { set; get; }
        public string DlyCorp { set; get; } = "";
        public string DlyCorpCode { set; get; } = "";
        public string DlyForm { set; get; } = "";
        public DateTime EndTime { set; get; }
        public int GoodsAmount { set; get; }
        public double GoodsMoney { set; get; }
        public string GoodsTitle { set; get; } = "";
        public int HisTradeId { set; get; }
        public string InvoiceContent { set; get; } = "";
        public string InvoiceTitle { set; get; } = "";
        public DateTime LastUpdateTime { set; get; }
        public int MemberID { set; get; }
        public string Memo1 { set; get; } = "";
        public string Memo2 { set; get; } = "";
        public string OrderTaker { set; get; } = "";
        public double PayFeePoint { set; get; }
        public double PayFeeTicket { set; get; }
        public double PayFeeTotal { set; get; }
        public DateTime PayTime { set; get; }
        public double PostFee { set; get; }
        public string PrintNo { set; get; } = "";
        public string ReceiverAddress { set; get; } = "";
        public string ReceiverCity { set; get; } = "";
        public string ReceiverDistrict { set; get; } = "";
        public string ReceiverMobile { set; get; } = "";
        public string ReceiverName { set; get; } = "";
        public string ReceiverPhone { set; get; } = "";
        public string ReceiverState { set; get; } = "";
        public string ReceiverZip { set; get; } = "";
        public int RefundStatus { set; get; }
        public int SellerFlag { set; get; }
        public double SellerRecvRefund { set; get; }
        public string SellerRemark { set; get; } = "";
        public int ShipBillStatus { set; get; }
        public int ShipStatus { set; get; }
        public int ShopId { set; get; }
        public string ShopIdent { set; get; } = "";
        public string ShopType { set; get; } = "";
        public string State { set; get; } = "";
        public string StateDesc { set; get; } = "";
        public int StateInt { set; get; }
        public double TotalCash { set; get; }
        public string TradeNo { set; get; } = "";
        public string TradeRemark { set; get; } = "";
        public string TransportType { set; get; } = "";
        public string Type { set; get; } = "";
        public string TypeDesc { set; get; } = "";
        public bool Visible { set; get; }
        public string WuliuId { set; get; } = "";

        // Not columns of table TradeHistory: the history and member pages' grids show them.
        public string LastUpdateTimeText { get { return LastUpdateTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string EndTimeText { get { return EndTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string PayTimeText { get { return PayTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string ConsignTimeText { get { return ConsignTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public List<OrderHistoryInfo> OrderList { set; get; }
    }
}
