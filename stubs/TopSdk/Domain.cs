// Stand-in for the domain types of Taobao's TOP SDK (TopSdk.dll): only the types and members the project uses.
using System.Collections.Generic;

namespace Top.Api.Domain
{
    public class AddressResult
    {
        public string Addr { get; set; } public string City { get; set; } public string ContactName { get; set; } public string Country { get; set; } public bool GetDef { get; set; }
        public string MobilePhone { get; set; } public string Phone { get; set; } public string Province { get; set; } public string ZipCode { get; set; }
    }
    public class Area { public long Id { get; set; } public string Name { get; set; } public long ParentId { get; set; } public long Type { get; set; } public string Zip { get; set; } }
    public class Receiver
    {
        public string Address { get; set; } public string CardId { get; set; } public string City { get; set; } public string District { get; set; } public string MobilePhone { get; set; }
        public string Name { get; set; } public string Phone { get; set; } public string State { get; set; } public string Zip { get; set; }
    }
    public class DealerOrder
    {
        public string AppliedTime { get; set; } public string ApplierNick { get; set; } public List<DealerOrderDetail> DealerOrderDetails { get; set; } public long DealerOrderId { get; set; }
        public string LogisticsFee { get; set; } public string LogisticsType { get; set; } public string ModifiedTime { get; set; } public string OrderStatus { get; set; } public Receiver Receiver { get; set; }
        public string RefuseReasonApplier { get; set; } public string RefuseReasonSupplier { get; set; } public string TotalPrice { get; set; }
    }
    public class DealerOrderDetail
    {
        public long DealerDetailId { get; set; } public string FinalPrice { get; set; } public bool IsDeleted { get; set; } public string OriginalPrice { get; set; } public string PriceCount { get; set; }
        public long ProductId { get; set; } public string ProductTitle { get; set; } public long Quantity { get; set; } public string SkuNumber { get; set; } public string SkuSpec { get; set; }
    }
    public class InvoiceResult
    {
        public string AntiFakeCode { get; set; } public string BizErrorMsg { get; set; } public string Ciphertext { get; set; } public string DeviceNo { get; set; } public string FilePath { get; set; }
        public string InvoiceAmount { get; set; } public string InvoiceCode { get; set; } public string InvoiceDate { get; set; } public string InvoiceNo { get; set; } public string PayeeRegisterNo { get; set; }
        public string QrCode { get; set; } public string SerialNo { get; set; } public string Status { get; set; }
    }
    public class Item { public string ApproveStatus { get; set; } public long NumIid { get; set; } public string OuterId { get; set; } public string PicUrl { get; set; } public string Title { get; set; } }
    public class LogisticsCompany { public string Code { get; set; } public long Id { get; set; } public string Name { get; set; } public string RegMailNo { get; set; } }
    public class LogisticsPartner { public string CoverRemark { get; set; } public PartnerDetail Partner { get; set; } public string UncoverRemark { get; set; } }
    public class Order
    {
        public string AdjustFee { get; set; } public string DiscountFee { get; set; } public string ItemMealName { get; set; } public long Num { get; set; } public long NumIid { get; set; } public long Oid { get; set; }
        public string OuterIid { get; set; } public string OuterSkuId { get; set; } public string PicPath { get; set; } public string Price { get; set; } public string RefundStatus { get; set; }
        public string SkuId { get; set; } public string SkuPropertiesName { get; set; } public string Status { get; set; } public string Title { get; set; }
    }
    public class PartnerDetail
    {
        public string AccountNo { get; set; } public string CompanyCode { get; set; } public long CompanyId { get; set; } public string CompanyName { get; set; } public string FullName { get; set; }
        public string WangwangId { get; set; }
    }
    public class PromotionDetail
    {
        public string DiscountFee { get; set; } public string GiftItemId { get; set; } public string GiftItemName { get; set; } public string GiftItemNum { get; set; } public string PromotionId { get; set; }
        public string PromotionName { get; set; }
    }
    public class Refund { public long Oid { get; set; } public string OrderStatus { get; set; } public string Status { get; set; } public long Tid { get; set; } }
    public class Shipping { public string Created { get; set; } public bool IsSuccess { get; set; } }
    public class Shop { public long Cid { get; set; } public string Created { get; set; } public string PicPath { get; set; } public long Sid { get; set; } public string Title { get; set; } }
    public class ShopCat { public long Cid { get; set; } public string Name { get; set; } }
    public class Trade
    {
        public string AdjustFee { get; set; } public string AreaId { get; set; } public string BuyerEmail { get; set; } public string BuyerMemo { get; set; } public string BuyerMessage { get; set; }
        public string BuyerNick { get; set; } public string CodFee { get; set; } public string CodStatus { get; set; } public string ConsignTime { get; set; } public string Created { get; set; }
        public string DiscountFee { get; set; } public string EndTime { get; set; } public string InvoiceName { get; set; } public string Modified { get; set; } public List<Order> Orders { get; set; }
        public string PayTime { get; set; } public string Payment { get; set; } public long PointFee { get; set; } public string PostFee { get; set; } public string Promotion { get; set; }
        public List<PromotionDetail> PromotionDetails { get; set; } public long RealPointFee { get; set; } public string ReceiverAddress { get; set; } public string ReceiverCity { get; set; }
        public string ReceiverDistrict { get; set; } public string ReceiverMobile { get; set; } public string ReceiverName { get; set; } public string ReceiverPhone { get; set; } public string ReceiverState { get; set; }
        public string ReceiverZip { get; set; } public long SellerFlag { get; set; } public string SellerMemo { get; set; } public string ShippingType { get; set; } public string Status { get; set; }
        public string StepPaidFee { get; set; } public string StepTradeStatus { get; set; } public long Tid { get; set; } public string Title { get; set; } public string TotalFee { get; set; }
        public string TradeAttr { get; set; } public string Type { get; set; }
    }
    public class User { public bool Liangpin { get; set; } public string Type { get; set; } }
    public class WaybillDetailQueryInfo
    {
        public string ConsigneeName { get; set; } public string ConsigneePhone { get; set; } public string CpCode { get; set; } public string CreateTime { get; set; } public string LastPrintTime { get; set; }
        public string PickupTime { get; set; } public long PrintCount { get; set; } public long RealUserId { get; set; } public string SendName { get; set; } public string SendPhone { get; set; } public string ShippingBranchCode { get; set; }
        public string ShortAddress { get; set; } public string SignTime { get; set; } public long Status { get; set; } public List<string> TradeOrderList { get; set; } public string WaybillCode { get; set; }
    }
}
