// Stand-in for Cainiao's LINK SDK (Pac.Api): request/response objects with the members the project uses,
// and a client that can't reach the LINK platform here, so every Send answers with an error response.
using System.Collections.Generic;
using Pac.Api.Dataobject.Response.TMS_WAYBILL_SUBSCRIPTION_QUERY;

namespace Pac.Api
{
    public abstract class ResponseDataObject
    {
        public bool? Success { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
    }

    public interface RequestDataObject<T> where T : ResponseDataObject, new() { }

    public interface IPacClient
    {
        T Send<T>(RequestDataObject<T> request, string token) where T : ResponseDataObject, new();
    }

    public class DefaultPacClient : IPacClient
    {
        public DefaultPacClient(string url, string appKey, string secretKey) { }

        public T Send<T>(RequestDataObject<T> request, string token) where T : ResponseDataObject, new()
        {
            return new T { Success = false, ErrorCode = "LINK_UNREACHABLE", ErrorMsg = "The Cainiao LINK platform is not reachable here." };
        }
    }
}

namespace Pac.Api.Dataobject.Request.TMS_WAYBILL_GET
{
    public class UserInfoDto { public AddressDto address { get; set; } public string mobile { get; set; } public string name { get; set; } public string phone { get; set; } }
    public class Item { public int? count { get; set; } public string name { get; set; } }
    public class OrderInfoDto { public string orderChannelsType { get; set; } public List<string> tradeOrderList { get; set; } }
    public class PackageInfoDto { public List<Item> items { get; set; } }
    public class TradeOrderInfoDto
    {
        public string logisticsServices { get; set; } public string objectId { get; set; } public OrderInfoDto orderInfo { get; set; } public PackageInfoDto packageInfo { get; set; }
        public UserInfoDto recipient { get; set; } public string templateUrl { get; set; }
    }
    public class TmsWaybillGetRequest : RequestDataObject<Response.TMS_WAYBILL_GET.TmsWaybillGetResponse>
    {
        public string cpCode { get; set; } public bool? dmsSorting { get; set; } public UserInfoDto sender { get; set; } public List<TradeOrderInfoDto> tradeOrderInfoDtos { get; set; }
    }
}

namespace Pac.Api.Dataobject.Response.TMS_WAYBILL_GET
{
    public class WaybillCloudPrintResponse { public string printData { get; set; } public string waybillCode { get; set; } }
    public class TmsWaybillGetResponse : ResponseDataObject { public List<WaybillCloudPrintResponse> waybillCloudPrintResponseList { get; set; } }
}

namespace Pac.Api.Dataobject.Request.TMS_WAYBILL_SUBSCRIPTION_QUERY
{
    public class TmsWaybillSubscriptionQueryRequest : RequestDataObject<Response.TMS_WAYBILL_SUBSCRIPTION_QUERY.TmsWaybillSubscriptionQueryResponse> { public string cpCode { get; set; } }
}

namespace Pac.Api.Dataobject.Response.TMS_WAYBILL_SUBSCRIPTION_QUERY
{
    public class AddressDto { public string city { get; set; } public string detail { get; set; } public string district { get; set; } public string province { get; set; } public string town { get; set; } }
    public class WaybillBranchAccount
    {
        public long? allocatedQuantity { get; set; } public string branchCode { get; set; } public long? cancelQuantity { get; set; } public long? quantity { get; set; } public List<AddressDto> shippAddressCols { get; set; }
    }
    public class WaybillApplySubscriptionInfo { public List<WaybillBranchAccount> branchAccountCols { get; set; } }
    public class TmsWaybillSubscriptionQueryResponse : ResponseDataObject { public List<WaybillApplySubscriptionInfo> waybillApplySubscriptionCols { get; set; } }
}

namespace Pac.Api.Dataobject.Request.TMS_WAYBILL_DISCARD
{
    public class TmsWaybillDiscardRequest : RequestDataObject<Response.TMS_WAYBILL_DISCARD.TmsWaybillDiscardResponse> { public string cpCode { get; set; } public string waybillCode { get; set; } }
}

namespace Pac.Api.Dataobject.Response.TMS_WAYBILL_DISCARD
{
    public class TmsWaybillDiscardResponse : ResponseDataObject { }
}
