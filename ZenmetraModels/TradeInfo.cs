using System;
using System.Collections.Generic;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table Trade.
    /// </summary>
    public class TradeInfo : Selectable
    {
        public byte AuditStatus { set; get; }
        public string BuyerEmail { set; get; } = "";
        public string BuyerIdent { set; get; } = "";
        public string BuyerName { set; get; } = "";
        public double BuyerRecvRefund { set; get; }
        public string BuyerRemark { set; get; } = "";
        public string BuyerTaxNo { set; get; } = "";
        public double CodFee { set; get; }
        public string CodId { set; get; } = "";
        public string CodStatus { set; get; } = "";
        public string CodeTitle { set; get; } = "";
        public string CodeValue { set; get; } = "";
        public int ColorMark { set; get; }
        public string ComboInfo { set; get; } = "";
        public DateTime ConsignTime { set; get; }
        public DateTime CreateTime { set; get; }
        public string DataJson { set; get; } = "";
        public double DiscountFee { set; get; }
        public string DlyBillNo { set; get; } = "";
        public int DlyBillStatus { set; get; }
        public string DlyCorp { set; get; } = "";
        public string DlyCorpCode { set; get; } = "";
        public string DlyForm { set; get; } = "";
        public DateTime EndTime { set; get; }
        public int GoodsAmount { set; get; }
        public string GoodsAttr { set; get; } = "";
        public double GoodsMoney { set; get; }
        public string GoodsSellCode { set; get; } = "";
        public string GoodsTitle { set; get; } = "";
        public string InvoiceContent { set; get; } = "";
        public string InvoiceTitle { set; get; } = "";
        public bool IsCarryOver { set; get; }
        public bool IsNewAddr { set; get; }
        public bool IsSmart { set; get; }
        public byte IssueStatus { set; get; }
        public DateTime LastUpdateTime { set; get; }
        public string MGJType { set; get; } = "";
        public string MailnoPosition { set; get; } = "";
        public string Memo1 { set; get; } = "";
        public string Memo2 { set; get; } = "";
        public long MergedId { set; get; }
        public string OrderTaker { set; get; } = "";
        public List<OrderInfo> Orders { set; get; }
        public string PackageCenterCode { set; get; } = "";
        public string PackageCenterName { set; get; } = "";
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
        public long RegionId { set; get; }
        public string RouteCode { set; get; } = "";
        public int SellerFlag { set; get; }
        public double SellerRecvRefund { set; get; }
        public string SellerRemark { set; get; } = "";
        public int SendSMSTimes { set; get; }
        public int ShipBillStatus { set; get; }
        public int ShipStatus { set; get; }
        public int ShopId { set; get; }
        public string ShopIdent { set; get; } = "";
        public string ShopType { set; get; } = "";
        public short Source { set; get; }
        public string State { set; get; } = "";
        public string StateDesc { set; get; } = "";
        public int StateInt { set; get; }
        public byte StepStatus { set; get; }
        public double TotalCash { set; get; }
        public int TradeId { set; get; }
        public string TradeNo { set; get; } = "";
        public string TradeRemark { set; get; } = "";
        public string TransportType { set; get; } = "";
        public string Type { set; get; } = "";
        public string TypeDesc { set; get; } = "";
        public bool Visible { set; get; }
        public string WuliuId { set; get; } = "";

        // Not columns of table Trade: filled and read by the program's views, printing and imports.
        public string OrderGoodsDesc { set; get; } = "";
        public string CreateTimeText { get { return CreateTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string PayTimeText { get { return PayTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string LastUpdateTimeText { get { return LastUpdateTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string EndTimeText { get { return EndTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string ConsignTimeText { get { return ConsignTime.ToString("yyyy-MM-dd HH:mm:ss"); } }
        public string ShopTypeText { get { return ShopTypeInfo.ShopType2Cn(ShopType); } }
        public double TotalPostFee { set; get; }
        public DzmdDlyBillNoInfo DzmdDlyBillNoInfo { set; get; }
        public string ShippingBranchCode { set; get; } = "";
        public string ShippingBranchName { set; get; } = "";
        public string SVC_COD { set; get; } = "";
        public string SVC_INSURE { set; get; } = "";
        public string SVC_PRIOR_DELIVERY { set; get; } = "";
        public string SVC_RECEIVER_PAY { set; get; } = "";
        public string SVC_VIP { set; get; } = "";
        public string SVCPROMISEDELIVERY { set; get; } = "";
        public string PROMISEDELIVERY { set; get; } = "";
        public string TIMED_DELIVERY { set; get; } = "";
        public string PAYMENT_TYPE { set; get; } = "";
        public string DELIVERY_HEAVY { set; get; } = "";
        public int SiteId { set; get; }
        public string SiteName { set; get; } = "";
        public string Road { set; get; } = "";
        public int SourceSortCenterId { set; get; }
        public string SourcetSortCenterName { set; get; } = "";
        public string OriginalCrossCode { set; get; } = "";
        public string OriginalTabletrolleyCode { set; get; } = "";
        public int TargetSortCenterId { set; get; }
        public string TargetSortCenterName { set; get; } = "";
        public string DestinationCrossCode { set; get; } = "";
        public string DestinationTabletrolleyCode { set; get; } = "";
        public int Aging { set; get; }
        public string AgingName { set; get; } = "";
        public int EsTime { set; get; }
        public string InternalIsSameOrderWith { set; get; } = "";
        public string IMImage { set; get; } = "";
        public bool IsBlack { set; get; }
        public bool IsErro { set; get; }
        public bool IsErroTagA { set; get; }
        public bool IsErroTagC { set; get; }
        public bool IsHasError { set; get; }
        public string ShopNick { set; get; } = "";
        public string Ucertificate { set; get; } = "";
        public bool IsFlagGroup { set; get; }
        public string platformUserID { set; get; } = "";
        public int srcPlatformID { set; get; }
        public string orderTime { set; get; } = "";
        public double FreightTotal { set; get; }
        public double FreightActual { set; get; }
        public int IsEhaisoping { set; get; }
        public int weight { set; get; }
        public string noteInfo { set; get; } = "";

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
