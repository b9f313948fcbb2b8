using System;
using System.Collections.Generic;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table package (+mergedtrade join).
    /// </summary>
    public class PackageInfo
    {
        public string BuyerIdent { set; get; } = "";
        public decimal BuyerRecvRefund { set; get; }
        public string BuyerRemark { set; get; } = "";
        public decimal CodFee { set; get; }
        public string CodStatus { set; get; } = "";
        public DateTime ConsignTime { set; get; }
        public DateTime CreateTime { set; get; }
        public decimal DiscountFee { set; get; }
        public string DlyBillNo { set; get; } = "";
        public byte DlyBillStatus { set; get; }
        public string DlyCorp { set; get; } = "";
        public string DlyCorpCode { set; get; } = "";
        public string DlyForm { set; get; } = "";
        public int GoodsAmount { set; get; }
        public decimal GoodsMoney { set; get; }
        public string GoodsTitle { set; get; } = "";
        public string InvoiceTitle { set; get; } = "";
        public bool IsDelete { set; get; }
        public byte IssueStatus { set; get; }
        public DateTime LastUpdateTime { set; get; }
        public string MailnoPosition { set; get; } = "";
        public string Memo1 { set; get; } = "";
        public string Memo2 { set; get; } = "";
        public long MergedId { set; get; }
        public string PackageCenterCode { set; get; } = "";
        public string PackageCenterName { set; get; } = "";
        public long PackageId { set; get; }
        public List<PackageItemInfo> PackageItems { set; get; }
        public decimal PayFeeTotal { set; get; }
        public decimal PostFee { set; get; }
        public long PrintNo { set; get; }
        public string ReceiverAddress { set; get; } = "";
        public string ReceiverCity { set; get; } = "";
        public string ReceiverDistrict { set; get; } = "";
        public string ReceiverMobile { set; get; } = "";
        public string ReceiverName { set; get; } = "";
        public string ReceiverPhone { set; get; } = "";
        public string ReceiverState { set; get; } = "";
        public string ReceiverZip { set; get; } = "";
        public byte RefundStatus { set; get; }
        public long RegionId { set; get; }
        public decimal SellerRecv { set; get; }
        public string SellerRemark { set; get; } = "";
        public int SendSMSTimes { set; get; }
        public byte ShipBillStatus { set; get; }
        public byte ShipStatus { set; get; }
        public int ShopId { set; get; }
        public string ShopType { set; get; } = "";
        public byte Status { set; get; }
        public decimal TotalCash { set; get; }
        public string Type { set; get; } = "";
        public bool IsError { set; get; }
    }
}
