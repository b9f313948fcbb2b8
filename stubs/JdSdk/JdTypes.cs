// Stand-in for the requests, responses and domain types of JD's open-platform SDK (JdSdk.dll): only the
// types and members the project uses.
using System;
using System.Collections.Generic;
using JdSdk.Domain.Delivery;
using JdSdk.Domain.Order;
using JdSdk.Domain.Seller.ShopSafService;
using JdSdk.Domain.Vender;
using JdSdk.Domain.Ware;
using JdSdk.domain.jingdong;
using JdSdk.Response.Address;

namespace JdSdk.Domain.Order
{
    public class CouponDetail { public string CouponPrice { get; set; } public string SkuId { get; set; } }
    public class JdPopItemInfo { public string ItemTotal { get; set; } public string JdPrice { get; set; } public string OuterSkuId { get; set; } public string SkuId { get; set; } public string SkuName { get; set; } public string WareId { get; set; } }
    public class JdPopUserInfo
    {
        public string City { get; set; } public int CityId { get; set; } public string County { get; set; } public int CountyId { get; set; } public string FullAddress { get; set; }
        public string Fullname { get; set; } public string Mobile { get; set; } public string Province { get; set; } public int ProvinceId { get; set; } public string Telephone { get; set; }
    }
    public class JdPopOrderSearchInfo
    {
        public JdPopUserInfo ConsigneeInfo { get; set; } public List<CouponDetail> CouponDetailList { get; set; } public string InvoiceCode { get; set; } public List<JdPopItemInfo> ItemInfoList { get; set; }
        public string LogisticsId { get; set; } public string Modified { get; set; } public string OrderEndTime { get; set; } public string OrderId { get; set; } public string OrderPayment { get; set; }
        public string OrderRemark { get; set; } public string OrderStartTime { get; set; } public string OrderState { get; set; } public string OrderTotalPrice { get; set; } public string PayType { get; set; }
        public string PaymentConfirmTime { get; set; } public string Pin { get; set; } public string SellerDiscount { get; set; } public string StoreOrder { get; set; } public string VenderRemark { get; set; } public string Waybill { get; set; }
    }
    public class OrderSearchInfo { public string OrderState { get; set; } }
    public class OrderInfo { public string LogisticsId { get; set; } public string OrderState { get; set; } public string Waybill { get; set; } }
    public class OrderDetailInfo { public OrderInfo OrderInfo { get; set; } }
    public class OrderListResult { public List<JdPopOrderSearchInfo> OrderInfoList { get; set; } public int? OrderTotal { get; set; } }
    public class OrderPrintDataWare { public string JdPrice { get; set; } public string Num { get; set; } public string ProduceNo { get; set; } public string WareId { get; set; } public string WareName { get; set; } }
    public class OrderPrintData
    {
        public string CodTimeName { get; set; } public string Freight { get; set; } public string InvoiceContent { get; set; } public string InvoiceTitle { get; set; } public string OutBoundDate { get; set; }
        public List<OrderPrintDataWare> WList { get; set; }
    }
}

namespace JdSdk.Domain.Ware
{
    public class Sku { public string ColorValue { get; set; } public string SizeValue { get; set; } public long SkuId { get; set; } }
    public class Ware { public string Logo { get; set; } public List<Sku> Skus { get; set; } public string Title { get; set; } public long WareId { get; set; } public string WareStatus { get; set; } }
}

namespace JdSdk.Domain.Delivery
{
    public class LogisticsCompany { public long LogisticsId { get; set; } public string LogisticsName { get; set; } public int Sequence { get; set; } }
    public class LogisticsCompanies { public List<LogisticsCompany> LogisticsList { get; set; } }
    public class VenderDeliveryAllCompany { }
    public static class OrderInfoJosService
    {
        public class GetResultInfoDTO { public string Code { get; set; } public List<string> DeliveryIdList { get; set; } public string Message { get; set; } }
        public class SendResultInfoDTO { public string Code { get; set; } public string Message { get; set; } }
    }
}

namespace JdSdk.Domain.Vender
{
    public class ShipAddressVO { public string Contact { get; set; } public string FullAddress { get; set; } public string FullAreaId { get; set; } public bool IsDefault { get; set; } public string Phone { get; set; } public string ZipCode { get; set; } }
    public class ShipAddressResult { public List<ShipAddressVO> ShipAddressList { get; set; } }
}

namespace JdSdk.Domain.Seller.ShopSafService
{
    public class ShopJosResult { public string CategoryMainName { get; set; } public string LogoUrl { get; set; } public DateTime? OpenTime { get; set; } public string ShopName { get; set; } public long? VenderId { get; set; } }
}

namespace JdSdk.domain.jingdong
{
    public class WaybillAddress
    {
        public string Address { get; set; } public int CityId { get; set; } public string CityName { get; set; } public string Contact { get; set; } public int CountryId { get; set; } public string CountryName { get; set; }
        public int CountrysideId { get; set; } public string CountrysideName { get; set; } public string Mobile { get; set; } public string Phone { get; set; } public int ProvinceId { get; set; } public string ProvinceName { get; set; }
    }
    public class WaybillStockDTO { public int Amount { get; set; } public string BranchCode { get; set; } }
    public class BigShotDTO { public string BigShotName { get; set; } public string GatherCenterCode { get; set; } public string GatherCenterName { get; set; } public string SencondSectionCode { get; set; } public string ThirdSectionCode { get; set; } }
    public class WaybillResultInfoDTO { public List<string> WaybillCodeList { get; set; } }
    public class SignSuccessQuery { public string ProviderCode { get; set; } }
    public class SignSuccessResultInfo { public List<SignSuccessQuery> Data { get; set; } }
    public class ResponseDTO<T> { public int StatusCode { get; set; } public string StatusMessage { get; set; } public T Data { get; set; } }
}

namespace JdSdk.request.jingdong
{
    public class Content
    {
        public string BranchCode { get; set; } public WaybillAddress FormAddress { get; set; } public decimal GoodsMoney { get; set; } public decimal GuaranteeMoney { get; set; } public bool NeedGuarantee { get; set; }
        public int PayType { get; set; } public string PlatformOrderNo { get; set; } public int PromiseTimeType { get; set; } public string ProviderCode { get; set; } public int ProviderId { get; set; }
        public int ReceiveTimeType { get; set; } public string SalePlatform { get; set; } public string SettlementCode { get; set; } public decimal ShouIdPayMoney { get; set; } public WaybillAddress ToAddress { get; set; }
        public string VendorCode { get; set; } public string VendorName { get; set; } public string VendorOrderCode { get; set; } public decimal Volume { get; set; } public int WayBillCount { get; set; }
        public int WayBillType { get; set; } public decimal Weight { get; set; }
    }
    public class LdopAlphaProviderSignSuccessInfoGetRequest : IJdRequest<response.jingdong.LdopAlphaProviderSignSuccessInfoGetResponse> { public string VenderCode { get; set; } }
    public class LdopAlphaVendorBigshotQueryRequest : IJdRequest<response.jingdong.LdopAlphaVendorBigshotQueryResponse> { public string ProviderCode { get; set; } public int ProviderId { get; set; } public string WaybillCode { get; set; } }
    public class LdopAlphaVendorStockQueryRequest : IJdRequest<response.jingdong.LdopAlphaVendorStockQueryResponse> { public string ProviderCode { get; set; } public string VendorCode { get; set; } }
    public class LdopAlphaWaybillReceiveRequest : IJdRequest<response.jingdong.LdopAlphaWaybillReceiveResponse> { public Content Content { get; set; } }
    public class LdopAlphaWaybillUnbindRequest : IJdRequest<response.jingdong.LdopAlphaWaybillUnbindResponse> { public string ProviderCode { get; set; } public int ProviderId { get; set; } public string WayBillCode { get; set; } }
}

namespace JdSdk.response.jingdong
{
    public class LdopAlphaProviderSignSuccessInfoGetResponse : JdResponse { public SignSuccessResultInfo ResultInfo { get; set; } }
    public class LdopAlphaVendorBigshotQueryResponse : JdResponse { public ResponseDTO<BigShotDTO> ResponseDTO { get; set; } }
    public class LdopAlphaVendorStockQueryResponse : JdResponse { public ResponseDTO<List<WaybillStockDTO>> ResponseDTO { get; set; } }
    public class LdopAlphaWaybillReceiveResponse : JdResponse { public int StatusCode { get; set; } public string StatusMessage { get; set; } public WaybillResultInfoDTO Data { get; set; } }
    public class LdopAlphaWaybillUnbindResponse : JdResponse { public ResponseDTO<object> ResponseDTO { get; set; } }
}

namespace JdSdk.Request.Address
{
    public class AreaProvinceGetRequest : IJdRequest<Response.Address.AreaProvinceGetResponse> { }
    public class AreaCityGetRequest : IJdRequest<Response.Address.AreaCityGetResponse> { public long ParentId { get; set; } }
    public class AreaCountyGetRequest : IJdRequest<Response.Address.AreaCountyGetResponse> { public long ParentId { get; set; } }
    public class AreaTownGetRequest : IJdRequest<Response.Address.AreaTownGetResponse> { public long ParentId { get; set; } }
}

namespace JdSdk.Response.Address
{
    public class Area { public int Id { get; set; } public string Name { get; set; } }
    public class AreaProvinceGetResponse : JdResponse { public List<Area> ProvinceAreas { get; set; } }
    public class AreaCityGetResponse : JdResponse { public List<Area> cityAreas { get; set; } }
    public class AreaCountyGetResponse : JdResponse { public List<Area> CountyAreas { get; set; } }
    public class AreaTownGetResponse : JdResponse { public List<Area> TownAreas { get; set; } }
}

namespace JdSdk.Request.Delivery
{
    public class DeliveryLogisticsGetRequest : IJdRequest<Response.Delivery.DeliveryLogisticsGetResponse> { }
    public class EtmsRangeCheckRequest : IJdRequest<Response.delivery.EtmsRangeCheckResponse>
    {
        public string customerCode { get; set; } public int goodsType { get; set; } public string orderId { get; set; } public string receiveAddress { get; set; } public int receiverCityId { get; set; }
        public int receiverCountyId { get; set; } public int receiverProvinceId { get; set; } public int senderCityId { get; set; } public int senderCountyId { get; set; } public int senderProvinceId { get; set; }
    }
    public class EtmsWaybillSendRequest : IJdRequest<Response.Delivery.EtmsWaybillSendResponse>
    {
        public string City { get; set; } public string County { get; set; } public string CustomerCode { get; set; } public string DeliveryId { get; set; } public int PackageCount { get; set; } public string Province { get; set; }
        public string ReceiveAddress { get; set; } public string ReceiveMobile { get; set; } public string ReceiveName { get; set; } public string ReceiveTel { get; set; } public string SalePlat { get; set; }
        public string SenderAddress { get; set; } public string SenderMobile { get; set; } public string SenderName { get; set; } public string SenderTel { get; set; } public string ThrOrderId { get; set; }
        public double Vloumn { get; set; } public double Weight { get; set; }
    }
    public class EtmsWaybillcodeGetRequest : IJdRequest<Response.Delivery.EtmsWaybillcodeGetResponse> { public string customerCode { get; set; } public int orderType { get; set; } public string preNum { get; set; } }
    public class VenderAllDeliveryCompanyRequest : IJdRequest<Response.Delivery.VenderAllDeliveryCompanyResponse> { public string Fields { get; set; } }
}

namespace JdSdk.Response.Delivery
{
    public class DeliveryLogisticsGetResponse : JdResponse { public LogisticsCompanies LogisticsCompanies { get; set; } }
    public class EtmsWaybillSendResponse : JdResponse { public OrderInfoJosService.SendResultInfoDTO ResultInfo { get; set; } }
    public class EtmsWaybillcodeGetResponse : JdResponse { public OrderInfoJosService.GetResultInfoDTO ResultInfo { get; set; } }
    public class VenderAllDeliveryCompanyResponse : JdResponse { public VenderDeliveryAllCompany[] DeliveryAllCompany { get; set; } }
}

namespace JdSdk.Response.delivery
{
    public class ResultInfo
    {
        public int ResultCode { get; set; } public string ResultMessage { get; set; } public int SiteId { get; set; } public string SiteName { get; set; } public string Road { get; set; }
        public int SourceSortCenterId { get; set; } public string SourceSortCenterName { get; set; } public string OriginalCrossCode { get; set; } public string OriginalTabletrolleyCode { get; set; }
        public int TargetSortCenterId { get; set; } public string TargetSortCenterName { get; set; } public string DestinationCrossCode { get; set; } public string DestinationTabletrolleyCode { get; set; }
        public int Aging { get; set; } public string AgingName { get; set; }
    }
    public class EtmsRangeCheckResponse : JdResponse { public ResultInfo resultInfo { get; set; } }
}

namespace JdSdk.Request.Order
{
    public class JdPopOrderSearchRequest : IJdRequest<Response.Order.JdPopOrderSearchResponse>
    {
        public string DateType { get; set; } public string EndDate { get; set; } public string OptionalFields { get; set; } public string OrderState { get; set; } public string Page { get; set; }
        public string PageSize { get; set; } public string StartDate { get; set; }
    }
    public class OrderGetRequest : IJdRequest<Response.Order.OrderGetResponse> { public string OptionalFields { get; set; } public string OrderId { get; set; } }
    public class OrderPrintDataGetRequest : IJdRequest<Response.Order.OrderPrintDataGetResponse> { public string OrderId { get; set; } }
    public class OrderSopOutstorageRequest : IJdRequest<Response.Order.OrderSopOutstorageResponse> { public string LogisticsId { get; set; } public string OrderId { get; set; } public string Waybill { get; set; } }
    public class OrderSopWaybillUpdateRequest : IJdRequest<Response.Order.OrderSopWaybillUpdateResponse> { public string LogisticsId { get; set; } public string OrderId { get; set; } public string Waybill { get; set; } }
    public class OrderVenderRemarkUpdateRequest : IJdRequest<Response.Order.OrderVenderRemarkUpdateResponse>
    {
        public string Flag { get; set; } public string OrderId { get; set; } public string Remark { get; set; } public string TradeNo { get; set; }
    }
}

namespace JdSdk.Response.Order
{
    public class JdPopOrderSearchResponse : JdResponse { public OrderListResult OrderListResult { get; set; } }
    public class OrderGetResponse : JdResponse { public OrderDetailInfo OrderDetailInfo { get; set; } }
    public class OrderPrintDataGetResponse : JdResponse { public OrderPrintData ApiOrderPrintData { get; set; } }
    public class OrderSopOutstorageResponse : JdResponse { }
    public class OrderSopWaybillUpdateResponse : JdResponse { }
    public class OrderVenderRemarkUpdateResponse : JdResponse { public string Modified { get; set; } }
}

namespace JdSdk.Request.Seller
{
    public class SellerVenderInfoGetRequest : IJdRequest<Response.Seller.SellerVenderInfoGetResponse> { }
    public class VenderShopQueryRequest : IJdRequest<Response.Seller.VenderShopQueryResponse> { }
}

namespace JdSdk.Response.Seller
{
    public class VenderInfoResult { }
    public class SellerVenderInfoGetResponse : JdResponse { public VenderInfoResult VenderInfoResult { get; set; } }
    public class VenderShopQueryResponse : JdResponse { public ShopJosResult ShopJosResult { get; set; } }
}

namespace JdSdk.Request.Sku
{
    public class OrderVenderRemarkQueryByOrderIdRequest : IJdRequest<Response.Sku.OrderVenderRemarkQueryByOrderIdResponse> { public long OrderId { get; set; } }
}

namespace JdSdk.Response.Sku
{
    public class VenderRemark { public int? Flag { get; set; } }
    public class ApiJosResult { public bool? Success { get; set; } }
    public class VenderRemarkQueryResult { public ApiJosResult ApiJosResult { get; set; } public VenderRemark VenderRemark { get; set; } }
    public class OrderVenderRemarkQueryByOrderIdResponse : JdResponse { public VenderRemarkQueryResult VenderRemarkQueryResult { get; set; } }
}

namespace JdSdk.Request.Vender
{
    public class VenderShipAddressQueryRequest : IJdRequest<Response.Vender.VenderShipAddressQueryResponse> { }
}

namespace JdSdk.Response.Vender
{
    public class VenderShipAddressQueryResponse : JdResponse { public ShipAddressResult ShipAddressResult { get; set; } }
}

namespace JdSdk.Request.Ware
{
    public class WareGetRequest : IJdRequest<Response.Ware.WareGetResponse> { public string Fields { get; set; } public string WareId { get; set; } }
    public class WareListingGetRequest : IJdRequest<Response.Ware.WareListingGetResponse> { public string PageIndex { get; set; } public string PageSize { get; set; } }
    public class WareDelistingGetRequest : IJdRequest<Response.Ware.WareDelistingGetResponse> { public string PageIndex { get; set; } public string PageSize { get; set; } }
}

namespace JdSdk.Response.Ware
{
    public class WareGetResponse : JdResponse { public Domain.Ware.Ware Ware { get; set; } }
    public class WareListingGetResponse : JdResponse { public int Total { get; set; } public List<Domain.Ware.Ware> WareInfos { get; set; } }
    public class WareDelistingGetResponse : JdResponse { public int Total { get; set; } public List<Domain.Ware.Ware> WareInfos { get; set; } }
}
