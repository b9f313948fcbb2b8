// Stand-in for the responses of Taobao's TOP SDK (TopSdk.dll): only the responses and members the project reads.
using System.Collections.Generic;
using Top.Api.Domain;

namespace Top.Api.Response
{
    public class AlibabaEinvoiceApplyGetResponse : TopResponse
    {
        public List<ApplyDomain> ApplyList { get; set; } public bool IsSuccess { get; set; }
        public class ApplyDomain
        {
            public long BusinessType { get; set; } public string InvoiceAmount { get; set; } public List<object> InvoiceItems { get; set; } public long InvoiceKind { get; set; } public string InvoiceType { get; set; }
            public string Memo { get; set; } public string PayerName { get; set; } public string PayerRegisterNo { get; set; } public string PlatformCode { get; set; } public string PlatformTid { get; set; }
            public long Status { get; set; } public string SumPrice { get; set; } public string SumTax { get; set; } public string TriggerStatus { get; set; }
        }
    }
    public class AlibabaEinvoiceCreateResultGetResponse : TopResponse { public List<InvoiceResult> InvoiceResultList { get; set; } }
    public class AlibabaEinvoiceCreatereqResponse : TopResponse { public bool IsSuccess { get; set; } }
    public class AlibabaEinvoiceSerialnoGenerateResponse : TopResponse { public string SerialNo { get; set; } }
    public class AreasGetResponse : TopResponse { public List<Area> Areas { get; set; } }
    public class CainiaoCloudprintCustomaresGetResponse : TopResponse
    {
        public CloudPrintBaseResultDomain<CustomAreaResultDomain> Result { get; set; }
        public class CustomAreaResultDomain { public long CustomAreaId { get; set; } public string CustomAreaUrl { get; set; } public List<KeyResultDomain> Keys { get; set; } }
        public class KeyResultDomain { public string KeyName { get; set; } }
    }
    public class CloudPrintBaseResultDomain<T> { public List<T> Datas { get; set; } public string ErrorCode { get; set; } public string ErrorMessage { get; set; } public bool Success { get; set; } }
    public class CainiaoCloudprintMystdtemplatesGetResponse : TopResponse
    {
        public CloudPrintBaseResultDomain<UserTemplateResultDomain> Result { get; set; }
        public class UserTemplateResultDomain { public string CpCode { get; set; } public List<UserTemplateDoDomain> UserStdTemplates { get; set; } }
        public class UserTemplateDoDomain { public long UserStdTemplateId { get; set; } public string UserStdTemplateName { get; set; } public string UserStdTemplateUrl { get; set; } }
    }
    public class CainiaoCloudprintStdtemplatesGetResponse : TopResponse
    {
        public CloudPrintBaseResultDomain<StandardTemplateResultDomain> Result { get; set; }
        public class StandardTemplateResultDomain { public string CpCode { get; set; } public List<StandardTemplateDoDomain> StandardTemplates { get; set; } }
        public class StandardTemplateDoDomain { public long StandardTemplateId { get; set; } public string StandardTemplateName { get; set; } public string StandardTemplateUrl { get; set; } }
    }
    public class CainiaoLogisticsIntelliGetResponse : TopResponse
    {
        public IntelliLogisticsResultDomain IntelliLogisticsResult { get; set; }
        public class IntelliLogisticsResultDomain { public string CpCode { get; set; } }
    }
    public class CainiaoSmartdeliveryCocpsIQueryResponse : TopResponse { }
    public class CainiaoSmartdeliveryIGetResponse : TopResponse
    {
        public List<SmartDeliveryResponseWrapperDomain> SmartDeliveryResponseWrapperList { get; set; }
        public class SmartDeliveryResponseWrapperDomain
        {
            public string ErrorMessage { get; set; } public SmartDeliveryResponseDomain SmartDeliveryResponse { get; set; } public List<SubErrorInfoDomain> SubErrorInfoList { get; set; } public string Success { get; set; }
        }
        public class SmartDeliveryResponseDomain { public SmartDeliveryCpInfoDomain SmartDeliveryCpInfo { get; set; } public WaybillCloudPrintInfoDomain WaybillCloudPrintInfo { get; set; } }
        public class SmartDeliveryCpInfoDomain { public string CpCode { get; set; } }
        public class WaybillCloudPrintInfoDomain { public string PrintData { get; set; } }
        public class SubErrorInfoDomain { public string ErrorMessage { get; set; } }
    }
    public class CainiaoSmartdeliveryIssubscribeIQueryResponse : TopResponse { }
    public class CainiaoSmartdeliveryStrategyIQueryResponse : TopResponse { }
    public class CainiaoSmartdeliveryStrategyIUpdateResponse : TopResponse { }
    public class CainiaoSmartdeliveryStrategyWarehouseIQueryResponse : TopResponse
    {
        public List<DeliveryStrategyInfoDomain> DeliveryStrategyInfoList { get; set; }
        public class DeliveryStrategyInfoDomain { public long WarehouseId { get; set; } }
    }
    public class CainiaoWaybillIiCancelResponse : TopResponse { public bool CancelResult { get; set; } }
    public class CainiaoWaybillIiGetResponse : TopResponse
    {
        public List<WaybillCloudPrintResponseDomain> Modules { get; set; }
        public class WaybillCloudPrintResponseDomain { public string PrintData { get; set; } public string WaybillCode { get; set; } }
    }
    public class CainiaoWaybillIiSearchResponse : TopResponse
    {
        public List<WaybillApplySubscriptionInfoDomain> WaybillApplySubscriptionCols { get; set; }
        public class AddressDtoDomain { public string City { get; set; } public string Detail { get; set; } public string District { get; set; } public string Province { get; set; } }
        public class WaybillApplySubscriptionInfoDomain { public List<WaybillBranchAccountDomain> BranchAccountCols { get; set; } public long CpType { get; set; } }
        public class WaybillBranchAccountDomain
        {
            public long AllocatedQuantity { get; set; } public string BranchCode { get; set; } public long CancelQuantity { get; set; } public long Quantity { get; set; } public List<AddressDtoDomain> ShippAddressCols { get; set; }
        }
    }
    public class CainiaoWaybillIiUpdateResponse : TopResponse { public string PrintData { get; set; } public string WaybillCode { get; set; } }
    public class FenxiaoDealerRequisitionorderGetResponse : TopResponse { public List<DealerOrder> DealerOrders { get; set; } public long TotalResults { get; set; } }
    public class FenxiaoDealerRequisitionorderQueryResponse : TopResponse { public List<DealerOrder> DealerOrders { get; set; } }
    public class FenxiaoOrdersGetResponse : TopResponse
    {
        public List<TopDpOrderDoDomain> PurchaseOrders { get; set; } public long TotalResults { get; set; }
        public class SubOrderDetailDomain
        {
            public string AuctionPrice { get; set; } public string BuyerPayment { get; set; } public string DistributorPayment { get; set; } public long FenxiaoId { get; set; } public string ItemOuterId { get; set; }
            public long Num { get; set; } public string Order200Status { get; set; } public string Price { get; set; } public long ScItemId { get; set; } public string SkuOuterId { get; set; }
            public string SkuProperties { get; set; } public string Status { get; set; } public string Title { get; set; } public string TotalFee { get; set; }
        }
        public class TopDpOrderDoDomain
        {
            public string BuyerNick { get; set; } public string ConsignTime { get; set; } public string Created { get; set; } public string DistributorPayment { get; set; } public string DistributorUsername { get; set; }
            public string EndTime { get; set; } public long FenxiaoId { get; set; } public long Id { get; set; } public string LogisticsCompanyName { get; set; } public string LogisticsId { get; set; }
            public string Memo { get; set; } public string Modified { get; set; } public string PayTime { get; set; } public string PostFee { get; set; } public TopReceiverDoDomain Receiver { get; set; }
            public string Shipping { get; set; } public string Status { get; set; } public List<SubOrderDetailDomain> SubPurchaseOrders { get; set; } public long SupplierFlag { get; set; }
            public string SupplierMemo { get; set; } public long TcOrderId { get; set; } public string TotalFee { get; set; } public string TradeType { get; set; }
        }
        public class TopReceiverDoDomain
        {
            public string Address { get; set; } public string City { get; set; } public string District { get; set; } public string MobilePhone { get; set; } public string Name { get; set; }
            public string Phone { get; set; } public string State { get; set; } public string Zip { get; set; }
        }
    }
    public class ItemSellerGetResponse : TopResponse { public Item Item { get; set; } }
    public class ItemsInventoryGetResponse : TopResponse { public List<Item> Items { get; set; } public long TotalResults { get; set; } }
    public class ItemsOnsaleGetResponse : TopResponse { public List<Item> Items { get; set; } public long TotalResults { get; set; } }
    public class LogisticsAddressSearchResponse : TopResponse { public List<AddressResult> Addresses { get; set; } }
    public class LogisticsCompaniesGetResponse : TopResponse { public List<LogisticsCompany> LogisticsCompanies { get; set; } }
    public class LogisticsConsignResendResponse : TopResponse { public Shipping Shipping { get; set; } }
    public class LogisticsDummySendResponse : TopResponse { public Shipping Shipping { get; set; } }
    public class LogisticsOfflineSendResponse : TopResponse { public Shipping Shipping { get; set; } }
    public class LogisticsOnlineSendResponse : TopResponse { public Shipping Shipping { get; set; } }
    public class LogisticsPartnersGetResponse : TopResponse { public List<LogisticsPartner> LogisticsPartners { get; set; } }
    public class MaPackcodeCreateResponse : TopResponse { public string Qrcodeurl { get; set; } }
    public class QimenEventProduceResponse : TopResponse { public bool IsSuccess { get; set; } }
    public class QimenTradeUserAddResponse : TopResponse { }
    public class RefundsReceiveGetResponse : TopResponse { public List<Refund> Refunds { get; set; } public long TotalResults { get; set; } }
    public class ShopGetResponse : TopResponse { public Shop Shop { get; set; } }
    public class ShopcatsListGetResponse : TopResponse { public List<ShopCat> ShopCats { get; set; } }
    public class TmcMessageProduceResponse : TopResponse { public bool IsSuccess { get; set; } }
    public class TopSecretGetResponse : TopResponse { }
    public class TradeGetResponse : TopResponse { public Trade Trade { get; set; } }
    public class TradeMemoUpdateResponse : TopResponse { }
    public class TradeReceivetimeDelayResponse : TopResponse { }
    public class TradeShippingaddressUpdateResponse : TopResponse { public Trade Trade { get; set; } }
    public class TradesSoldGetResponse : TopResponse { public bool HasNext { get; set; } public long TotalResults { get; set; } public List<Trade> Trades { get; set; } }
    public class UserSellerGetResponse : TopResponse { public User User { get; set; } }
    public class WlbWaybillICancelResponse : TopResponse { public bool CancelResult { get; set; } }
    public class WlbWaybillIPrintResponse : TopResponse { }
    public class WlbWaybillIQuerydetailResponse : TopResponse
    {
        public List<string> ErrorCodes { get; set; } public bool QuerySuccess { get; set; } public List<WaybillDetailQueryInfo> WaybillDetails { get; set; }
    }
}
