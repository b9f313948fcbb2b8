// Stand-in for the requests of Taobao's TOP SDK (TopSdk.dll): only the requests and members the project sets.
using System;
using System.Collections.Generic;
using Top.Api.Response;

namespace Top.Api.Request
{
    public class AddressBase { public string City { get; set; } public string Detail { get; set; } public string District { get; set; } public string Province { get; set; } public string Town { get; set; } }
    public class UserInfoBase { public AddressBase Address { get; set; } public string Mobile { get; set; } public string Name { get; set; } public string Phone { get; set; } }
    public class ItemBase { public long? Count { get; set; } public string Name { get; set; } }

    public class AlibabaEinvoiceApplyGetRequest : BaseTopRequest<AlibabaEinvoiceApplyGetResponse> { public string PlatformTid { get; set; } }
    public class AlibabaEinvoiceCreateResultGetRequest : BaseTopRequest<AlibabaEinvoiceCreateResultGetResponse>
    {
        public string PayeeRegisterNo { get; set; } public string PlatformCode { get; set; } public string PlatformTid { get; set; } public string SerialNo { get; set; }
    }
    public class AlibabaEinvoiceCreatereqRequest : BaseTopRequest<AlibabaEinvoiceCreatereqResponse>
    {
        public long? BusinessType { get; set; } public string InvoiceAmount { get; set; } public List<InvoiceItemDomain> InvoiceItems_ { get; set; } public DateTime? InvoiceTime { get; set; }
        public string InvoiceType { get; set; } public string PayeeAddress { get; set; } public string PayeeName { get; set; } public string PayeeOperator { get; set; } public string PayeeRegisterNo { get; set; }
        public string PayerName { get; set; } public string PayerRegisterNo { get; set; } public string PlatformCode { get; set; } public string PlatformTid { get; set; } public string SerialNo { get; set; }
        public string SumPrice { get; set; } public string SumTax { get; set; }
        public class InvoiceItemDomain { public string Amount { get; set; } public string ItemName { get; set; } public long? RowType { get; set; } public string SumPrice { get; set; } public string Tax { get; set; } public string TaxRate { get; set; } }
    }
    public class AlibabaEinvoiceSerialnoGenerateRequest : BaseTopRequest<AlibabaEinvoiceSerialnoGenerateResponse> { }
    public class AreasGetRequest : BaseTopRequest<AreasGetResponse> { public string Fields { get; set; } }
    public class CainiaoCloudprintCustomaresGetRequest : BaseTopRequest<CainiaoCloudprintCustomaresGetResponse> { public long? TemplateId { get; set; } }
    public class CainiaoCloudprintMystdtemplatesGetRequest : BaseTopRequest<CainiaoCloudprintMystdtemplatesGetResponse> { }
    public class CainiaoCloudprintStdtemplatesGetRequest : BaseTopRequest<CainiaoCloudprintStdtemplatesGetResponse> { }
    public class CainiaoLogisticsIntelliGetRequest : BaseTopRequest<CainiaoLogisticsIntelliGetResponse>
    {
        public IntelliLogisticsParamDomain IntelliLogisticsParam_ { get; set; }
        public class IntelliLogisticsParamDomain
        {
            public string FromCity { get; set; } public string FromDetailAddress { get; set; } public string FromDistrict { get; set; } public string FromProv { get; set; } public long? OrderId { get; set; }
            public long? SellerId { get; set; } public string ToCity { get; set; } public string ToDetailAddress { get; set; } public string ToDistrict { get; set; } public string ToProv { get; set; }
        }
    }
    public class CainiaoSmartdeliveryCocpsIQueryRequest : BaseTopRequest<CainiaoSmartdeliveryCocpsIQueryResponse>
    {
        public AddressDomain SendAddress_ { get; set; }
        public class AddressDomain : AddressBase { }
    }
    public class CainiaoSmartdeliveryIGetRequest : BaseTopRequest<CainiaoSmartdeliveryIGetResponse>
    {
        public SmartDeliveryBatchRequestDomain SmartDeliveryBatchRequest_ { get; set; }
        public class AddressDomain : AddressBase { }
        public class ItemDomain : ItemBase { public string Code { get; set; } }
        public class OrderInfoDomain { public string OrderChannelType { get; set; } public List<TradeOrderDomain> TradeOrderList { get; set; } }
        public class PackageInfoDomain { public List<ItemDomain> ItemList { get; set; } }
        public class SmartDeliveryBatchRequestDomain { public UserInfoDomain Sender { get; set; } public List<TradeOrderInfoDomain> TradeOrderInfoList { get; set; } }
        public class TradeOrderDomain { public string BuyerMessage { get; set; } public string SellerMemo { get; set; } public string TradeOrderId { get; set; } }
        public class TradeOrderInfoDomain { public string ObjectId { get; set; } public OrderInfoDomain OrderInfo { get; set; } public PackageInfoDomain PackageInfo { get; set; } public UserInfoDomain Recipient { get; set; } public long? UserId { get; set; } }
        public class UserInfoDomain : UserInfoBase { public long? WarehouseId { get; set; } }
    }
    public class CainiaoSmartdeliveryIssubscribeIQueryRequest : BaseTopRequest<CainiaoSmartdeliveryIssubscribeIQueryResponse> { }
    public class CainiaoSmartdeliveryStrategyIQueryRequest : BaseTopRequest<CainiaoSmartdeliveryStrategyIQueryResponse>
    {
        public AddressDomain SendAddress_ { get; set; }
        public class AddressDomain : AddressBase { }
    }
    public class CainiaoSmartdeliveryStrategyIUpdateRequest : BaseTopRequest<CainiaoSmartdeliveryStrategyIUpdateResponse>
    {
        public DeliveryStrategyInfoDomain DeliveryStrategyInfo_ { get; set; }
        public class AddressDomain : AddressBase { }
        public class CpInfoDomain { public string CloudTemplateId { get; set; } public string CpCode { get; set; } public long? Status { get; set; } }
        public class DeliveryStrategyInfoDomain { public long? BuyerMessageRule { get; set; } public List<CpInfoDomain> CocpInfoList { get; set; } public long? SellerMemoRule { get; set; } public AddressDomain SendAddress { get; set; } }
    }
    public class CainiaoSmartdeliveryStrategyWarehouseIQueryRequest : BaseTopRequest<CainiaoSmartdeliveryStrategyWarehouseIQueryResponse> { }
    public class CainiaoWaybillIiCancelRequest : BaseTopRequest<CainiaoWaybillIiCancelResponse> { public string CpCode { get; set; } public string WaybillCode { get; set; } }
    public class CainiaoWaybillIiGetRequest : BaseTopRequest<CainiaoWaybillIiGetResponse>
    {
        public WaybillCloudPrintApplyNewRequestDomain ParamWaybillCloudPrintApplyNewRequest_ { get; set; }
        public class AddressDtoDomain : AddressBase { }
        public class ItemDomain : ItemBase { }
        public class OrderInfoDtoDomain { public string OrderChannelsType { get; set; } public List<string> TradeOrderList { get; set; } }
        public class PackageInfoDtoDomain { public List<ItemDomain> Items { get; set; } }
        public class TradeOrderInfoDtoDomain
        {
            public string LogisticsServices { get; set; } public string ObjectId { get; set; } public OrderInfoDtoDomain OrderInfo { get; set; } public PackageInfoDtoDomain PackageInfo { get; set; }
            public UserInfoDtoDomain Recipient { get; set; } public string TemplateUrl { get; set; } public long? UserId { get; set; }
        }
        public class UserInfoDtoDomain : UserInfoBase { }
        public class WaybillCloudPrintApplyNewRequestDomain
        {
            public string CpCode { get; set; } public string ProductCode { get; set; } public UserInfoDtoDomain Sender { get; set; } public bool? ThreePlTiming { get; set; } public List<TradeOrderInfoDtoDomain> TradeOrderInfoDtos { get; set; }
        }
    }
    public class CainiaoWaybillIiSearchRequest : BaseTopRequest<CainiaoWaybillIiSearchResponse> { public string CpCode { get; set; } }
    public class CainiaoWaybillIiUpdateRequest : BaseTopRequest<CainiaoWaybillIiUpdateResponse>
    {
        public WaybillCloudPrintUpdateRequestDomain ParamWaybillCloudPrintUpdateRequest_ { get; set; }
        public class AddressDtoDomain : AddressBase { }
        public class ItemDomain : ItemBase { }
        public class PackageInfoDtoDomain { public List<ItemDomain> Items { get; set; } }
        public class UserInfoDtoDomain : UserInfoBase { }
        public class WaybillCloudPrintUpdateRequestDomain
        {
            public string CpCode { get; set; } public string LogisticsServices { get; set; } public string ObjectId { get; set; } public PackageInfoDtoDomain PackageInfo { get; set; }
            public UserInfoDtoDomain Recipient { get; set; } public UserInfoDtoDomain Sender { get; set; } public string TemplateUrl { get; set; } public string WaybillCode { get; set; }
        }
    }
    public class FenxiaoDealerRequisitionorderGetRequest : BaseTopRequest<FenxiaoDealerRequisitionorderGetResponse>
    {
        public DateTime? EndDate { get; set; } public string Fields { get; set; } public long? Identity { get; set; } public long? OrderStatus { get; set; } public long? PageNo { get; set; } public long? PageSize { get; set; } public DateTime? StartDate { get; set; }
    }
    public class FenxiaoDealerRequisitionorderQueryRequest : BaseTopRequest<FenxiaoDealerRequisitionorderQueryResponse> { public string DealerOrderIds { get; set; } public string Fields { get; set; } }
    public class FenxiaoOrdersGetRequest : BaseTopRequest<FenxiaoOrdersGetResponse>
    {
        public DateTime? EndCreated { get; set; } public string Fields { get; set; } public long? PageNo { get; set; } public long? PageSize { get; set; } public long? PurchaseOrderId { get; set; }
        public DateTime? StartCreated { get; set; } public string Status { get; set; } public string TimeType { get; set; }
    }
    public class ItemSellerGetRequest : BaseTopRequest<ItemSellerGetResponse> { public string Fields { get; set; } public long? NumIid { get; set; } }
    public class ItemsInventoryGetRequest : BaseTopRequest<ItemsInventoryGetResponse> { public string Fields { get; set; } public string OrderBy { get; set; } public long? PageNo { get; set; } public long? PageSize { get; set; } }
    public class ItemsOnsaleGetRequest : BaseTopRequest<ItemsOnsaleGetResponse> { public string Fields { get; set; } public string OrderBy { get; set; } public long? PageNo { get; set; } public long? PageSize { get; set; } }
    public class LogisticsAddressSearchRequest : BaseTopRequest<LogisticsAddressSearchResponse> { }
    public class LogisticsCompaniesGetRequest : BaseTopRequest<LogisticsCompaniesGetResponse> { public string Fields { get; set; } public bool? IsRecommended { get; set; } public string OrderMode { get; set; } }
    public class LogisticsConsignResendRequest : BaseTopRequest<LogisticsConsignResendResponse> { public string CompanyCode { get; set; } public string OutSid { get; set; } public long? Tid { get; set; } }
    public class LogisticsDummySendRequest : BaseTopRequest<LogisticsDummySendResponse> { public long? Tid { get; set; } }
    public class LogisticsOfflineSendRequest : BaseTopRequest<LogisticsOfflineSendResponse> { public string CompanyCode { get; set; } public string OutSid { get; set; } public long? Tid { get; set; } }
    public class LogisticsOnlineSendRequest : BaseTopRequest<LogisticsOnlineSendResponse> { public string CompanyCode { get; set; } public string OutSid { get; set; } public long? Tid { get; set; } }
    public class LogisticsPartnersGetRequest : BaseTopRequest<LogisticsPartnersGetResponse>
    {
        public bool? IsNeedCarriage { get; set; } public string ServiceType { get; set; } public string SourceId { get; set; } public string TargetId { get; set; }
    }
    public class MaPackcodeCreateRequest : BaseTopRequest<MaPackcodeCreateResponse> { }
    public class QimenEventProduceRequest : BaseTopRequest<QimenEventProduceResponse>
    {
        public long? Create { get; set; } public string Ext { get; set; } public string Nick { get; set; } public string Platform { get; set; } public string Status { get; set; } public string Tid { get; set; }
    }
    public class QimenTradeUserAddRequest : BaseTopRequest<QimenTradeUserAddResponse> { public string Memo { get; set; } }
    public class RefundsReceiveGetRequest : BaseTopRequest<RefundsReceiveGetResponse>
    {
        public DateTime? EndModified { get; set; } public string Fields { get; set; } public long? PageNo { get; set; } public long? PageSize { get; set; } public DateTime? StartModified { get; set; } public string Status { get; set; } public bool? UseHasNext { get; set; }
    }
    public class ShopGetRequest : BaseTopRequest<ShopGetResponse> { public string Fields { get; set; } public string Nick { get; set; } }
    public class ShopcatsListGetRequest : BaseTopRequest<ShopcatsListGetResponse> { public string Fields { get; set; } }
    public class TmcMessageProduceRequest : BaseTopRequest<TmcMessageProduceResponse> { public string Content { get; set; } public string Topic { get; set; } }
    public class TopSecretGetRequest : BaseTopRequest<TopSecretGetResponse> { public string RandomNum { get; set; } public long? SecretVersion { get; set; } }
    public class TradeFullinfoGetRequest : BaseTopRequest<TradeFullinfoGetResponse> { public string Fields { get; set; } public long? Tid { get; set; } }
    public class TradeGetRequest : BaseTopRequest<TradeGetResponse> { public string Fields { get; set; } public long? Tid { get; set; } }
    public class TradeMemoUpdateRequest : BaseTopRequest<TradeMemoUpdateResponse> { public long? Flag { get; set; } public string Memo { get; set; } public long? Tid { get; set; } }
    public class TradeReceivetimeDelayRequest : BaseTopRequest<TradeReceivetimeDelayResponse> { public long? Days { get; set; } public long? Tid { get; set; } }
    public class TradeShippingaddressUpdateRequest : BaseTopRequest<TradeShippingaddressUpdateResponse>
    {
        public string ReceiverAddress { get; set; } public string ReceiverCity { get; set; } public string ReceiverDistrict { get; set; } public string ReceiverMobile { get; set; } public string ReceiverName { get; set; }
        public string ReceiverPhone { get; set; } public string ReceiverState { get; set; } public string ReceiverZip { get; set; } public long? Tid { get; set; }
    }
    public class TradesSoldGetRequest : BaseTopRequest<TradesSoldGetResponse>
    {
        public string BuyerNick { get; set; } public DateTime? EndCreated { get; set; } public string Fields { get; set; } public long? PageNo { get; set; } public long? PageSize { get; set; } public string RateStatus { get; set; }
        public DateTime? StartCreated { get; set; } public string Status { get; set; } public string Type { get; set; } public bool? UseHasNext { get; set; }
    }
    public class UserSellerGetRequest : BaseTopRequest<UserSellerGetResponse> { public string Fields { get; set; } }
    public class WlbWaybillICancelRequest : BaseTopRequest<WlbWaybillICancelResponse> { public string WaybillApplyCancelRequest { get; set; } }
    public class WlbWaybillIPrintRequest : BaseTopRequest<WlbWaybillIPrintResponse> { public string WaybillApplyPrintCheckRequest { get; set; } }
    public class WlbWaybillIQuerydetailRequest : BaseTopRequest<WlbWaybillIQuerydetailResponse> { public string WaybillDetailQueryRequest { get; set; } }
}
