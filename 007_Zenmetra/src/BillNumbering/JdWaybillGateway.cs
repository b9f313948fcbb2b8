/*
 * Creates, unbinds and queries JD waybills for shop trades through the JD SDK client, using the
 * logged-in shop's session key. CreateWaybill checks the sender and receiver data, then builds the
 * sender address from the shop profile. It takes the receiver address from stored expand JSON when
 * the shop type is "b", or from the trade fields otherwise, with area ids resolved through the
 * shared JDArea instance. It then sends the receive request and, on success, makes a second
 * bigshot query to fill package-centre and route fields on the trade. CreateWaybill and
 * UnbindWaybill return an empty string on success and a message otherwise.
 */
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
using Newtonsoft.Json;
using JdSdk.Domain.Order;
using System.Collections.Generic;
using System.Linq;
using JdSdk.domain.jingdong;
using JdSdk.response.jingdong;
using JdSdk.request.jingdong;
using System;
using JdSdk;
using ShopManagement;
using RegionLookup;
using Logistics.Carriers;
using AppConfigProvider;
using LoginSupport;
using Resources2;

namespace BillNumbering
{
    internal class JdWaybillGateway
    {
        /// <summary>
        /// Shared by every instance; CreateWaybill and UnbindWaybill log failure details here
        /// before returning the message to the caller.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// One static area-lookup instance serves all id resolution in CreateWaybill, both for
        /// name-to-id lookups (Get) and for parent lookups (GetParent).
        /// </summary>
        private static readonly JDArea JDAreaBLL = new JDArea();
        private static readonly TradeExpand TradeExpandBLL = new TradeExpand();
        /// <summary>
        /// Receiver-side test for municipality-level provinces: when the resolved province id is
        /// one of these four, the district is used as the city and no county is set.
        /// </summary>
        private static readonly long[] MunicipalityProvinceIds = new long[] { 110000, 120000, 310000, 500000 };
        /// <summary>
        /// Null until the first MapRegionAlias call with a non-null name; after that the same
        /// dictionary is reused for the life of the process.
        /// </summary>
        private static Dictionary<string, string> regionAliases;

        /// <summary>
        /// The argument is cast with (string), so a non-string object throws InvalidCastException
        /// rather than falling through. Null and any unmatched value give the same default resource
        /// string; "b" and the value of resource 92730 each select their own platform string.
        /// </summary>
        public static string MapSalePlatform(object shopType)
        {
            var type = (string)shopType;
            if (type == null)
            {
                return ResourceLookup.GetString2(92782);
            }
            if (type == "b")
            {
                return ResourceLookup.GetString2(92746);
            }
            if (type == ResourceLookup.GetString2(92730))
            {
                return ResourceLookup.GetString2(92764);
            }
            return ResourceLookup.GetString2(92782);
        }

        /// <summary>
        /// Returns null for null input and the input itself when no alias exists. The lookup is an
        /// exact, case-sensitive key match. One entry maps a key to itself, so that name comes back
        /// unchanged as well.
        /// </summary>
        public static string MapRegionAlias(object regionName)
        {
            var name = (string)regionName;
            if (name == null)
            {
                return name;
            }
            if (regionAliases == null)
            {
                // Built lazily on first use from 30 resource-string pairs; the capacity argument
                // matches the entry count.
                regionAliases = new Dictionary<string, string>(30)
                {
                    { ResourceLookup.GetString2(92800), ResourceLookup.GetString2(93408) },
                    { ResourceLookup.GetString2(92818), ResourceLookup.GetString2(93418) },
                    { ResourceLookup.GetString2(92836), ResourceLookup.GetString2(93428) },
                    { ResourceLookup.GetString2(92860), ResourceLookup.GetString2(93438) },
                    { ResourceLookup.GetString2(92878), ResourceLookup.GetString2(93448) },
                    { ResourceLookup.GetString2(92896), ResourceLookup.GetString2(93458) },
                    { ResourceLookup.GetString2(92920), ResourceLookup.GetString2(93468) },
                    { ResourceLookup.GetString2(92938), ResourceLookup.GetString2(93478) },
                    { ResourceLookup.GetString2(92956), ResourceLookup.GetString2(93488) },
                    { ResourceLookup.GetString2(92974), ResourceLookup.GetString2(93498) },
                    { ResourceLookup.GetString2(92994), ResourceLookup.GetString2(93508) },
                    { ResourceLookup.GetString2(93014), ResourceLookup.GetString2(93518) },
                    { ResourceLookup.GetString2(93032), ResourceLookup.GetString2(93528) },
                    { ResourceLookup.GetString2(93054), ResourceLookup.GetString2(93542) },
                    { ResourceLookup.GetString2(93076), ResourceLookup.GetString2(93076) },
                    { ResourceLookup.GetString2(93102), ResourceLookup.GetString2(93556) },
                    { ResourceLookup.GetString2(93114), ResourceLookup.GetString2(93582) },
                    { ResourceLookup.GetString2(93138), ResourceLookup.GetString2(93594) },
                    { ResourceLookup.GetString2(93160), ResourceLookup.GetString2(93606) },
                    { ResourceLookup.GetString2(93178), ResourceLookup.GetString2(93616) },
                    { ResourceLookup.GetString2(93200), ResourceLookup.GetString2(93626) },
                    { ResourceLookup.GetString2(93218), ResourceLookup.GetString2(93636) },
                    { ResourceLookup.GetString2(93236), ResourceLookup.GetString2(93646) },
                    { ResourceLookup.GetString2(93260), ResourceLookup.GetString2(93656) },
                    { ResourceLookup.GetString2(93278), ResourceLookup.GetString2(93666) },
                    { ResourceLookup.GetString2(93298), ResourceLookup.GetString2(93676) },
                    { ResourceLookup.GetString2(93320), ResourceLookup.GetString2(93686) },
                    { ResourceLookup.GetString2(93344), ResourceLookup.GetString2(93696) },
                    { ResourceLookup.GetString2(93362), ResourceLookup.GetString2(93706) },
                    { ResourceLookup.GetString2(93384), ResourceLookup.GetString2(93720) }
                };
            }
            string alias;
            return regionAliases.TryGetValue(name, out alias) ? alias : name;
        }

        /// <summary>
        /// Returns "" on success, with tradeInfo.DlyBillNo, PackageCenterCode, PackageCenterName,
        /// MailnoPosition and RouteCode set. On failure it returns a validation message, an API
        /// status message, or an exception message. Note that DlyBillNo is already assigned when
        /// the bigshot query fails, so an error result can still leave a bill number on the trade.
        /// </summary>
        internal string CreateWaybill(TradeInfo tradeInfo, List<TradeInfo> tradeList, UserDlyFormsInfo userDlyForms)
        {
            try
            {
                //获取登录用户信息
                var userInfo = ShopDialogHelper.LoadLoginInfo();

                //验证发件和收件信息
                if (userInfo == null)
                {
                    // The checks run in a fixed order and return on the first failure, so only one
                    // problem is reported per call.
                    return "请登录!";
                }
                if (string.IsNullOrEmpty(userDlyForms.BranchCode))
                {
                    return "请输入营业网点账号后再登陆！";
                }
                if (string.IsNullOrWhiteSpace(tradeInfo.ReceiverState))
                {
                    return "收件人省份不能为空!";
                }
                if (string.IsNullOrEmpty(tradeInfo.ReceiverMobile) && string.IsNullOrEmpty(tradeInfo.ReceiverPhone))
                {
                    return "收件人手机和固话不能同时为空!";
                }
                if (string.IsNullOrEmpty(tradeInfo.ReceiverName))
                {
                    return "收件人姓名不能为空!";
                }
                if (string.IsNullOrEmpty(tradeInfo.ReceiverAddress))
                {
                    return "收件地址不能为空";
                }

                // Only the first '#'-separated segment is used, as the key for the TradeExpand
                // lookup below; for "123#456" that key is "123". A null TradeNo throws here and
                // ends in the catch block.
                var tradeNoArr = tradeInfo.TradeNo.Split('#');
                if (tradeNoArr.Length == 0)
                {
                    return "交易单号不能为空!";
                }
                var request = new LdopAlphaWaybillReceiveRequest();
                request.Content = new JdSdk.request.jingdong.Content();
                var req = request;
                req.Content.WayBillType = 1;
                req.Content.WayBillCount = 1;
                // The provider id is derived from the mapped carrier code, not from the raw
                // DlyCorpTBCode, so both depend on CarrierCache knowing that code.
                req.Content.ProviderCode = CarrierCache.LookupCarrierCode(userDlyForms.DlyCorpTBCode);
                req.Content.ProviderId = CarrierCache.FindProviderId(req.Content.ProviderCode);
                logger.InfoFormat("K1JpGPj0gb:{0},YpHdFlqUEb:{1}",req.Content.ProviderCode,req.Content.ProviderId);
                // The same branch code goes into exactly one of two fields depending on the
                // carrier; the other field is left unset.
                if (CarrierCache.IsKnownDeliveryCode(userDlyForms.DlyCorpTBCode))//结算部联网点
                {
                    req.Content.SettlementCode = userDlyForms.BranchCode;
                }
                else
                {
                    req.Content.BranchCode = userDlyForms.BranchCode;
                }
                req.Content.SalePlatform = MapSalePlatform(tradeInfo.ShopType);
                // Removes every "a", not just a prefix, and keeps any '#' segments, so "a123#456"
                // becomes "123#456".
                req.Content.PlatformOrderNo = tradeInfo.TradeNo.Replace("a", "");
                req.Content.VendorCode = userInfo.SellerId.ToString();
                req.Content.VendorName = userInfo.ShopIdent;
                req.Content.VendorOrderCode = "";
                // The sender province is resolved to a label first, and that label is both looked
                // up for the id and compared against npArr below.
                var State = RegionResolver.LookupRegionLabel(userInfo.ShopState);
                int Province = JDAreaBLL.Get(State);

                int City;
                int Country = 0;
                var npArr = new String[] { "北京", "重庆", "上海", "天津" };
                // For the four names in npArr the shop district is looked up as the city. The
                // county id then comes from that area's parent, and stays 0 when no parent is
                // found. CityName below still uses ShopCity in both branches.
                if (!npArr.Contains(State))  //城市不是直辖市
                {
                    City = JDAreaBLL.Get(userInfo.ShopCity);
                    Country = JDAreaBLL.Get(userInfo.ShopDistrict);
                }
                else
                {
                    City = JDAreaBLL.Get(userInfo.ShopDistrict);
                    var Parent = JDAreaBLL.GetParent(City);
                    if (Parent != null)
                    {
                        Country = Parent.AreaId;
                    }
                }

                req.Content.FormAddress = new WaybillAddress()
                {
                    ProvinceId = Province,
                    ProvinceName = State,
                    CityId = City,
                    CityName = userInfo.ShopCity,
                    CountryId = Country,
                    CountryName = userInfo.ShopDistrict,//对应区县可以切换到镇/村（四级目录）
                    Address = userInfo.ShopAddress,
                    Contact = userInfo.SenderName,
                    Phone = string.IsNullOrWhiteSpace(userInfo.SenderPhone) ? userInfo.SenderMobile : userInfo.SenderPhone,
                    Mobile = userInfo.SenderMobile,
                    CountrysideId = 0,
                    CountrysideName = ""
                };
                // Looked up for every shop type, but only the "b" branch requires it to exist.
                TradeExpandInfo tExpand = TradeExpandBLL.Get(tradeNoArr[0]);
                JdAddress tAddress;
                if ("b".Equals(tradeInfo.ShopType))
                {
                    if (tExpand == null)
                    {
                        // The single "!" and double "!!" variants tell apart a missing expand
                        // record and JSON that failed to yield ConsigneeInfo.
                        return "收件人有误!";
                    }
                    tAddress = JsonConvert.DeserializeObject<JdAddress>(tExpand.Content);
                    if (tradeInfo.ShopType.Equals("b") && (tAddress == null || tAddress.ConsigneeInfo == null))
                    {
                        return "收件人有误!!";
                    }
                }
                else
                {
                    tAddress = new JdAddress
                    {
                        ConsigneeInfo = new JdPopUserInfo()
                    };

                    // Receiver area ids are resolved by name through JDArea. An unmatched name
                    // yields whatever Get returns for it, and that value is not checked.
                    tAddress.ConsigneeInfo.Province = RegionResolver.LookupRegionLabel(tradeInfo.ReceiverState);
                    tAddress.ConsigneeInfo.ProvinceId = JDAreaBLL.Get(tAddress.ConsigneeInfo.Province);

                    if (MunicipalityProvinceIds.Contains(tAddress.ConsigneeInfo.ProvinceId))
                    {
                        // County and CountyId are left at their defaults in this branch, so
                        // ToAddress gets the default county values for municipalities.
                        tAddress.ConsigneeInfo.CityId = JDAreaBLL.Get(tradeInfo.ReceiverDistrict);
                        tAddress.ConsigneeInfo.City = tradeInfo.ReceiverDistrict;
                    }
                    else
                    {
                        // The display name goes through MapRegionAlias, but the id is looked up
                        // with the raw ReceiverCity, so the two can differ when an alias exists.
                        tAddress.ConsigneeInfo.City = MapRegionAlias(tradeInfo.ReceiverCity);
                        tAddress.ConsigneeInfo.CityId = JDAreaBLL.Get(tradeInfo.ReceiverCity);
                        tAddress.ConsigneeInfo.County = tradeInfo.ReceiverDistrict;
                        tAddress.ConsigneeInfo.CountyId = JDAreaBLL.Get(tradeInfo.ReceiverDistrict);
                    }
                    tAddress.ConsigneeInfo.FullAddress = tradeInfo.ReceiverAddress;
                    tAddress.ConsigneeInfo.Mobile = tradeInfo.ReceiverMobile;
                    tAddress.ConsigneeInfo.Fullname = tradeInfo.ReceiverName;
                    tAddress.ConsigneeInfo.Telephone = tradeInfo.ReceiverPhone;
                }
                JdPopUserInfo tConsigneeInfo = tAddress.ConsigneeInfo;

                req.Content.ToAddress = new WaybillAddress()
                {
                    ProvinceId = tConsigneeInfo.ProvinceId,
                    ProvinceName = tConsigneeInfo.Province,
                    CityId = tConsigneeInfo.CityId,
                    CityName = tConsigneeInfo.City,
                    CountryId = tConsigneeInfo.CountyId,
                    CountryName = tConsigneeInfo.County,//对应区县可以切换到镇/村（四级目录）
                    Address = tConsigneeInfo.FullAddress,
                    Contact = tConsigneeInfo.Fullname,
                    Phone = tConsigneeInfo.Telephone,
                    Mobile = tConsigneeInfo.Mobile,
                    CountrysideName = ""
                };
                req.Content.Weight = 0;
                req.Content.Volume = 0;
                req.Content.PromiseTimeType = 0;
                req.Content.PayType = 0;
                // Sums GoodsMoney over the whole tradeList, not just tradeInfo; for example, two
                // trades of 10.5 and 4.5 give 15. A null list throws and ends in the catch block.
                var dd = tradeList.Sum(p => p.GoodsMoney);
                req.Content.GoodsMoney = Convert.ToDecimal(dd);
                req.Content.ShouIdPayMoney = 0;
                req.Content.NeedGuarantee = false;
                req.Content.GuaranteeMoney = 0;
                req.Content.ReceiveTimeType = 0;
                // A status code of 0 means success; any other code returns the response's
                // StatusMessage without a bigshot query.
                var response = JdAuthHelper.GetJdClient().Execute(req, userInfo.SessionKey);
                if (response.StatusCode == 0)
                {
                    // Only the first code is used, matching WayBillCount = 1 above; the code is
                    // written to the trade before the follow-up query.
                    tradeInfo.DlyBillNo = response.Data.WaybillCodeList[0];
                    // The bigshot query reuses the provider code and id from the receive request,
                    // so both calls target the same carrier.
                    var bigshotRequest = new LdopAlphaVendorBigshotQueryRequest();
                    bigshotRequest.WaybillCode = tradeInfo.DlyBillNo;
                    bigshotRequest.ProviderCode = req.Content.ProviderCode;
                    bigshotRequest.ProviderId = req.Content.ProviderId;
                    var bigshotResponse = JdAuthHelper.GetJdClient().Execute(bigshotRequest, userInfo.SessionKey);
                    if (bigshotResponse.ResponseDTO != null && bigshotResponse.ResponseDTO.StatusCode == 0 && bigshotResponse.ResponseDTO.Data != null)
                    {
                        tradeInfo.PackageCenterCode = bigshotResponse.ResponseDTO.Data.GatherCenterCode;
                        tradeInfo.MailnoPosition = bigshotResponse.ResponseDTO.Data.BigShotName;
                        tradeInfo.PackageCenterName = bigshotResponse.ResponseDTO.Data.GatherCenterName;
                        // RouteCode joins the second and third section codes when both are
                        // non-blank: "12" and "34" give "1234". When only one is present, that one
                        // is used, and when both are blank the result is "".
                        if (!string.IsNullOrWhiteSpace(bigshotResponse.ResponseDTO.Data.SencondSectionCode) && !string.IsNullOrWhiteSpace(bigshotResponse.ResponseDTO.Data.ThirdSectionCode))
                        {
                            tradeInfo.RouteCode = string.Format("{0}{1}", bigshotResponse.ResponseDTO.Data.SencondSectionCode, bigshotResponse.ResponseDTO.Data.ThirdSectionCode);
                        }
                        else if (string.IsNullOrWhiteSpace(bigshotResponse.ResponseDTO.Data.SencondSectionCode) && !string.IsNullOrWhiteSpace(bigshotResponse.ResponseDTO.Data.ThirdSectionCode))
                        {
                            tradeInfo.RouteCode = string.Format("{0}", bigshotResponse.ResponseDTO.Data.ThirdSectionCode);
                        }
                        else if (string.IsNullOrWhiteSpace(bigshotResponse.ResponseDTO.Data.SencondSectionCode) && string.IsNullOrWhiteSpace(bigshotResponse.ResponseDTO.Data.ThirdSectionCode))
                        {
                            tradeInfo.RouteCode = "";
                        }
                        else
                        {
                            tradeInfo.RouteCode = string.Format("{0}", bigshotResponse.ResponseDTO.Data.SencondSectionCode);
                        }
                        return "";
                    }
                    else if (bigshotResponse.ResponseDTO == null)
                    {
                        // A null ResponseDTO returns a fixed string instead of a status message.
                        return "xVkULVfv7Q";
                    }
                    else
                    {
                        return bigshotResponse.ResponseDTO.StatusMessage;
                    }
                }
                else
                {
                    return response.StatusMessage;
                }
            }
            catch (Exception ex)
            {
                // Every exception, including null data, failed casts and SDK errors, is turned
                // into its message text. Callers cannot tell it apart from an API message except
                // by content.
                logger.Error("B9DjkfRoEB" + ex.Message);
                return ex.Message;
            }
        }

        /// <summary>
        /// Unlike CreateWaybill, this uses the passed loginInfo's session key instead of loading
        /// the login itself. It returns "" only when ResponseDTO is present with status 0.
        /// </summary>
        internal string UnbindWaybill(string wayBillCode, string tradeNo, string dlyCorpTbCode, LoginInfo loginInfo)
        {
            string RutnValue;
            try
            {
                var providerCode = CarrierCache.LookupCarrierCode(dlyCorpTbCode);
                var request = new LdopAlphaWaybillUnbindRequest();
                request.WayBillCode = wayBillCode;
                request.ProviderCode = providerCode;
                request.ProviderId = CarrierCache.FindProviderId(providerCode);
                var response = JdAuthHelper.GetJdClient().Execute(request, loginInfo.SessionKey);
                if (response.ResponseDTO != null && response.ResponseDTO.StatusCode == 0)
                {
                    RutnValue = "";
                }
                else
                {
                    // Both failure paths use the same resource format string with the waybill
                    // code. They fill the second placeholder from StatusMessage when ResponseDTO
                    // exists and from the outer ErrMsg when it does not.
                    string message;
                    if (response.ResponseDTO != null)
                    {
                        message = string.Format(ResourceLookup.GetString2(94124), wayBillCode, response.ResponseDTO.StatusMessage);
                    }
                    else
                    {
                        message = string.Format(ResourceLookup.GetString2(94124), wayBillCode, response.ErrMsg);
                    }
                    logger.Error(message);
                    RutnValue = message;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and their message returned, matching CreateWaybill's
                // contract of "" for success.
                logger.Error(string.Concat("FA8mnFtfgX", ex.Message));
                RutnValue = ex.Message;
            }

            return RutnValue;
        }

        /// <summary>
        /// Uses ShopLoader.DefaultLogin for both the vendor code and the session key. It has no
        /// try/catch, so any exception reaches the caller, and the raw SDK response is returned
        /// without status checks.
        /// </summary>
        internal LdopAlphaVendorStockQueryResponse QueryVendorStock(string dlyCorpTbCode)
        {
            var loginInfo = ShopLoader.DefaultLogin;
            var request = new LdopAlphaVendorStockQueryRequest();
            request.VendorCode = loginInfo.SellerId.ToString();
            request.ProviderCode = CarrierCache.LookupCarrierCode(dlyCorpTbCode);
            var result = JdAuthHelper.GetJdClient().Execute(request, loginInfo.SessionKey);
            return result;
        }
    }
}
