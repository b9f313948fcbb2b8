/*
 * Wraps calls to the JD SDK for waybills, delivery range checks, seller and shop data, area
 * lookups, order remarks and print data, ware details and order shipment. Every method builds one
 * SDK request and runs it through the client from AppConfigProvider.JdAuthHelper.GetJdClient(),
 * passing a session key or access token, then turns the response into a plain value. On an error
 * response most methods log it and return null; the area methods return a JDApiResult marked as an
 * error, and the shipment methods return an ApiResult whose first argument is true. Exceptions,
 * including failed casts of the object parameters, are caught, logged and mapped the same way.
 */
using JdSdk.Domain.Order;
using JdSdk.Domain.Seller.ShopSafService;
using JdSdk.Domain.Ware;
using JdSdk.Request.Order;
using JdSdk.Request.Ware;
using JdSdk.Response.Order;
using JdSdk.Response.Ware;
using System;
using System.Collections.Generic;

namespace App.JdApi
{
    /// <summary>
    /// Static gateway whose only shared state is the logger and one JDArea lookup. Callers pass
    /// loosely typed object arguments, and each method casts them to the concrete types it needs.
    /// </summary>
    class JdApiGateway
    {
        /// <summary>
        /// Logger named after this class; every error path and catch block in the gateway writes to
        /// it.
        /// </summary>
        static readonly log4net.ILog LOG = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// One instance shared by all calls. Only CheckDeliveryRange uses it, to turn province,
        /// city and county names into the ids the range-check request expects.
        /// </summary>
        static Zenmetra.BLL.JDArea JDArea = new Zenmetra.BLL.JDArea();//京东地址接口
        #region 物流相关接口

        internal static JdSdk.Domain.Delivery.OrderInfoJosService.SendResultInfoDTO SendWaybill(object shopInfo, object tradeInfo, object salePlat)
        {
            try
            {
                // shopInfo is cast twice: here to ShopInfo for the shop and sender fields, and at
                // the Execute call to LoginInfo for the session key. The object passed must
                // satisfy both casts; otherwise the InvalidCastException is caught and null is
                // returned.
                var shop = (Zenmetra.Models.ShopInfo)shopInfo;
                var trade = (Zenmetra.Models.TradeInfo)tradeInfo;
                JdSdk.Domain.Delivery.OrderInfoJosService.SendResultInfoDTO response = new JdSdk.Domain.Delivery.OrderInfoJosService.SendResultInfoDTO();
                // Unlike the other failure paths, a missing shop or customer code returns a
                // non-null DTO with a message and an empty Code. Callers therefore have to inspect
                // Message as well as test for null.
                if (shop == null || string.IsNullOrEmpty(shop.CustomerCode))
                {
                    response.Message = "京东面单获取失败";
                    response.Code = "";
                    return response;
                }
                JdSdk.Request.Delivery.EtmsWaybillSendRequest request = new JdSdk.Request.Delivery.EtmsWaybillSendRequest();
                // A null trade throws on this first dereference and ends in the catch, which
                // returns null.
                request.City = trade.ReceiverCity;
                request.County = trade.ReceiverDistrict;
                request.CustomerCode = shop.CustomerCode;
                request.DeliveryId = trade.DlyBillNo;
                request.Province = trade.ReceiverState;
                // The package count is one per order line: a trade with 3 entries in Orders is
                // sent with PackageCount 3.
                request.PackageCount = trade.Orders.Count;
                // Volume and weight are always sent as zero, whatever the trade contains.
                request.Vloumn = 0;
                request.Weight = 0;
                request.ReceiveAddress = trade.ReceiverAddress;
                request.ReceiveMobile = trade.ReceiverMobile;
                request.ReceiveName = trade.ReceiverName;
                request.ReceiveTel = trade.ReceiverPhone;

                // salePlat must be a string; any other type throws here and is turned into null by
                // the catch.
                request.SalePlat = (string)salePlat;
                request.ThrOrderId = trade.TradeNo;
                //发件人姓名
                request.SenderName = shop.SenderName;
                request.SenderAddress = shop.ShopAddress;
                request.SenderTel = shop.SenderPhone;
                request.SenderMobile = shop.SenderMobile;

                // The session key is read through the LoginInfo cast of the same shopInfo object
                // that was cast to ShopInfo above.
                var data = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.Delivery.EtmsWaybillSendResponse>(request, ((Zenmetra.ViewModels.LoginInfo)shopInfo).SessionKey);
                // An error response is only logged. Execution falls through and returns whatever
                // ResultInfo the response holds, so a non-null return does not by itself mean
                // success.
                if (data.IsError)
                {
                    LOG.ErrorFormat("京东面单获取失败;ErrCode:{0},ErrMessage:{1}", data.ErrCode, data.ZhErrMsg);
                }

                return data.ResultInfo;
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("获取京东面单错误：交易单:{0}", ex));
                return null;
            }
        }
        //获取运单号
        internal static JdSdk.Domain.Delivery.OrderInfoJosService.GetResultInfoDTO GetWaybillCode(object shopInfo, int preNum)
        {
            try
            {
                var shop = (Zenmetra.Models.ShopInfo)shopInfo;
                // A missing shop or customer code returns null without logging, unlike
                // SendWaybill's message-bearing DTO.
                if (shop == null || string.IsNullOrEmpty(shop.CustomerCode))
                {
                    return null;
                }
                var request = new JdSdk.Request.Delivery.EtmsWaybillcodeGetRequest();
                request.customerCode = shop.CustomerCode;
                // A preNum of 0 becomes an empty string, and any other value becomes its decimal
                // text: 5 gives "5", -1 gives "-1".
                request.preNum = preNum == 0 ? "" : preNum.ToString();
                request.orderType = 0;
                // As in SendWaybill, the session key comes from casting shopInfo to LoginInfo, so
                // the argument must also be a LoginInfo.
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.Delivery.EtmsWaybillcodeGetResponse>(request, ((Zenmetra.ViewModels.LoginInfo)shopInfo).SessionKey);
                if (!response.IsError)
                {
                    return response.ResultInfo;
                }
                else
                {
                    LOG.ErrorFormat("京东获取运单号失败;ErrCode:{0},ErrMessage:{1}", response.ErrCode, response.ZhErrMsg);
                    return null;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("获取京东运单号失败;错误信息:{0}", ex));
                return null;
            }
        }
        /// <summary>
        /// Parameters come trade first and shop second, the reverse of SendWaybill. All six area
        /// names are mapped to ids through the shared JDArea instance before the range check is
        /// sent.
        /// </summary>
        internal static JdSdk.Response.delivery.ResultInfo CheckDeliveryRange(object tradeInfo, object shopInfo)
        {
            try
            {
                var trade = (Zenmetra.Models.TradeInfo)tradeInfo;
                var shop = (Zenmetra.Models.ShopInfo)shopInfo;
                if (shop == null || string.IsNullOrEmpty(shop.CustomerCode))
                {
                    return null;
                }
                JdSdk.Request.Delivery.EtmsRangeCheckRequest request = new JdSdk.Request.Delivery.EtmsRangeCheckRequest();
                request.customerCode = shop.CustomerCode;
                // Sender city and county go to JDArea unchanged. Both province names pass through
                // BuildRegionLabel, and only the receiver city passes through StripRegionSuffix,
                // so sender and receiver names are normalised differently before lookup.
                request.senderCityId = JDArea.Get(shop.ShopCity);
                request.senderCountyId = JDArea.Get(shop.ShopDistrict);
                request.senderProvinceId = JDArea.Get(RegionLookup.RegionResolver.BuildRegionLabel(shop.ShopState));
                request.receiverCityId = JDArea.Get(RegionLookup.RegionResolver.StripRegionSuffix(trade.ReceiverCity));
                request.receiverCountyId = JDArea.Get(trade.ReceiverDistrict);
                request.receiverProvinceId = JDArea.Get(RegionLookup.RegionResolver.BuildRegionLabel(trade.ReceiverState));
                // goodsType is always sent as 1, and the trade number travels as orderId.
                request.goodsType = 1;
                request.receiveAddress = trade.ReceiverAddress;
                request.orderId = trade.TradeNo;
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.delivery.EtmsRangeCheckResponse>(request, ((Zenmetra.ViewModels.LoginInfo)shopInfo).SessionKey);
                if (!response.IsError)
                {
                    return response.resultInfo;

                }
                else
                {
                    // The error is logged as code and message only, and the method returns null.
                    LOG.Error(string.Format("ErrCode:{0},ErrMessage:{1}", response.ErrCode, response.ZhErrMsg));
                    return null;
                }

            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("京东判定配送范围价格:{0}", ex));
                return null;
            }
        }

        #endregion

        #region 商家相关接口
        /// <summary>
        /// 京东JOS服务查询商家信息接口
        /// </summary>
        internal static JdSdk.Response.Seller.VenderInfoResult GetVenderInfo(object accessToken)
        {
            try
            {
                JdSdk.Request.Seller.SellerVenderInfoGetRequest request = new JdSdk.Request.Seller.SellerVenderInfoGetRequest();
                // No request fields are set; the access token, cast to string, is the only input
                // to this call.
                var result = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.Seller.SellerVenderInfoGetResponse>(request, (string)accessToken);
                if (!result.IsError)
                {
                    return result.VenderInfoResult;
                }
                else
                {
                    // This logs ErrMsg, whereas the delivery methods log ZhErrMsg.
                    LOG.ErrorFormat("VenderId:{0},Err:{1}", result.ErrCode, result.ErrMsg);
                    return null;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex.ToString());
                return null;
            }

        }


        /// <summary>
        /// 京东JOS服务查询店铺信息
        /// </summary>
        internal static JdSdk.Domain.Seller.ShopSafService.ShopJosResult QueryShop(object accessToken)
        {
            try
            {
                JdSdk.Request.Seller.VenderShopQueryRequest request = new JdSdk.Request.Seller.VenderShopQueryRequest();
                // This follows the same pattern as GetVenderInfo, returning ShopJosResult on
                // success and null on an error response or exception.
                var result = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.Seller.VenderShopQueryResponse>(request, (string)accessToken);
                if (!result.IsError)
                {
                    return result.ShopJosResult;
                }
                else
                {
                    LOG.ErrorFormat("VenderId:{0},Err:{1}", result.ErrCode, result.ErrMsg);
                    return null;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex.ToString());
                return null;
            }
        }
        #endregion

        #region 地址类接口
        /// <summary>
        /// 京东JOS服务商家可发货发货单位地址信息查询服务接口.
        /// </summary>
        internal static List<JdSdk.Domain.Vender.ShipAddressVO> GetShipAddresses(object sessionKey)
        {
            try
            {
                JdSdk.Request.Vender.VenderShipAddressQueryRequest request = new JdSdk.Request.Vender.VenderShipAddressQueryRequest();
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, (string)sessionKey);
                if (!response.IsError)
                {
                    // A successful response whose ShipAddressResult is null throws here, and the
                    // catch turns that into null.
                    return response.ShipAddressResult.ShipAddressList;
                }
                else
                {
                    LOG.ErrorFormat("京东JOS服务商家可发货发货单位地址信息查询服务报错;ErrCode:{0};ErrMessage{1}", response.ErrCode, response.ErrMsg);
                    return null;
                }
            }
            catch (Exception ex)
            {

                // The whole exception, stack trace included, is written through the format
                // placeholder.
                LOG.ErrorFormat("京东JOS服务商家可发货发货单位地址信息查询服务报错;e:{0}", ex);
                return null;
            }
        }
        /// <summary>
        /// 根据镇的信息获取镇的集合
        /// </summary>
        /// <param name="accesstoken">accesstoken</param>
        /// <param name="parentID">父ID</param>
        /// <returns></returns>
        internal static Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>> GetTownAreas(object accesstoken, int parentID)
        {
            // The result is created before the try, so the error branch and the catch both return
            // it. Callers always get a non-null JDApiResult and must read IsError instead of
            // testing for null.
            Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>> result = new Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>>();
            try
            {
                JdSdk.Request.Address.AreaTownGetRequest request = new JdSdk.Request.Address.AreaTownGetRequest();
                request.ParentId = parentID;
                var jdResult = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, (string)accesstoken);
                // IsError mirrors the SDK flag. On error the result's ErrMsg takes ZhErrMsg, while
                // the log records ErrCode and ErrMsg.
                result.IsError = jdResult.IsError;
                if (result.IsError)
                {
                    LOG.Error(string.Format("code:{0},desc:{1}", jdResult.ErrCode, jdResult.ErrMsg));
                    result.ErrMsg = jdResult.ZhErrMsg;
                    return result;
                }
                // On success ErrMsg is reset to empty and Data holds TownAreas; Data stays unset
                // on both failure paths.
                result.ErrMsg = "";
                result.Data = jdResult.TownAreas;
                return result;
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("错误：{0}", ex));
                // The catch sets IsError itself because the line copying the SDK flag may not have
                // run before the exception.
                result.IsError = true;
                result.ErrMsg = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// 根据区的信息获取区的集合
        /// </summary>
        /// <param name="accesstoken">accesstoken</param>
        /// <param name="parentID">父ID</param>
        /// <returns></returns>
        internal static Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>> GetCountyAreas(object accesstoken, int parentID)
        {
            // Same shape as GetTownAreas: parentID is sent as ParentId, and on success Data
            // receives CountyAreas.
            Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>> result = new Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>>();
            try
            {
                JdSdk.Request.Address.AreaCountyGetRequest request = new JdSdk.Request.Address.AreaCountyGetRequest();
                request.ParentId = parentID;
                var jdResult = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, (string)accesstoken);
                result.IsError = jdResult.IsError;
                if (result.IsError)
                {
                    LOG.Error(string.Format("code:{0},desc:{1}", jdResult.ErrCode, jdResult.ErrMsg));
                    result.ErrMsg = jdResult.ZhErrMsg;
                    return result;
                }
                result.ErrMsg = "";
                result.Data = jdResult.CountyAreas;
                return result;
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("错误：{0}", ex));
                result.IsError = true;
                result.ErrMsg = ex.Message;
                return result;
            }
        }
        /// <summary>
        /// 根据市的信息获取市的集合
        /// </summary>
        /// <param name="accesstoken">accesstoken</param>
        /// <param name="parentID">父ID</param>
        /// <returns></returns>
        internal static Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>> GetCityAreas(object accesstoken, int parentID)
        {
            // Same shape again: parentID is sent as ParentId, and on success Data receives
            // cityAreas.
            Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>> result = new Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>>();
            try
            {
                JdSdk.Request.Address.AreaCityGetRequest request = new JdSdk.Request.Address.AreaCityGetRequest();
                request.ParentId = parentID;
                var jdResult = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, (string)accesstoken);
                result.IsError = jdResult.IsError;
                if (result.IsError)
                {
                    LOG.Error(string.Format("code:{0},desc:{1}", jdResult.ErrCode, jdResult.ErrMsg));
                    result.ErrMsg = jdResult.ZhErrMsg;
                    return result;
                }
                result.ErrMsg = "";
                result.Data = jdResult.cityAreas;
                return result;
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("错误：{0}", ex));
                result.IsError = true;
                result.ErrMsg = ex.Message;
                return result;
            }
        }

        internal static Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>> GetProvinceAreas(object accesstoken)
        {
            // Top level of the JDApiResult area lookups: no ParentId is sent, and the result
            // follows the same IsError, ErrMsg and Data rules as its siblings.
            Zenmetra.ViewModels.JDApiResult<List<JdSdk.Response.Address.Area>> result = new Zenmetra.ViewModels.JDApiResult< List<JdSdk.Response.Address.Area>>();
            try
            {
                JdSdk.Request.Address.AreaProvinceGetRequest request = new JdSdk.Request.Address.AreaProvinceGetRequest();
                var jdResult = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, (string)accesstoken);
                result.IsError = jdResult.IsError;
                if (jdResult.IsError)
                {
                    LOG.Error(string.Format("code:{0},desc:{1}", jdResult.ErrCode, jdResult.ErrMsg));
                    result.ErrMsg = jdResult.ZhErrMsg;
                    return result;
                }
                result.ErrMsg = "";
                result.Data = jdResult.ProvinceAreas;
                return result;
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("错误：{0}", ex));
                result.IsError = true;
                result.ErrMsg = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// List-returning variant of GetProvinceAreas. It returns null on an error response or
        /// exception instead of a result wrapper, and hands back the SDK's list without copying it.
        /// </summary>
        internal static List<JdSdk.Response.Address.Area> GetProvinceAreaList(object accesstoken)
        {
            try
            {
                JdSdk.Request.Address.AreaProvinceGetRequest request = new JdSdk.Request.Address.AreaProvinceGetRequest();
                var result = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, (string)accesstoken);
                if (!result.IsError)
                {
                    return result.ProvinceAreas;
                }
                else
                {

                    LOG.Error(string.Format("code:{0},desc:{1}", result.ErrCode, result.ErrMsg));
                    return null;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("错误：{0}", ex.ToString()));
                return null;
            }
        }

        /// <summary>
        /// Takes the parent id first and the token second, the reverse of the JDApiResult methods;
        /// country is sent as ParentId.
        /// </summary>
        internal static List<JdSdk.Response.Address.Area> AreaCityGet(long country, object accesstoken)
        {
            try
            {
                JdSdk.Request.Address.AreaCityGetRequest request = new JdSdk.Request.Address.AreaCityGetRequest();
                request.ParentId = country;
                var result = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, (string)accesstoken);
                if (!result.IsError)
                {
                    // Copies cityAreas into a new list. If the response carries a null list, the
                    // List constructor throws ArgumentNullException and the catch returns null.
                    return new List<JdSdk.Response.Address.Area>(result.cityAreas);
                }
                else
                {
                    LOG.Error(string.Format("code:{0},desc:{1}", result.ErrCode, result.ErrMsg));
                    return null;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("错误：{0}", ex.ToString()));
                return null;
            }
        }

        /// <summary>
        /// Parameter order matches AreaCityGet: city is sent as ParentId for the county lookup.
        /// </summary>
        internal static List<JdSdk.Response.Address.Area> GetCountyAreaList(long city, object accesstoken)
        {
            try
            {
                JdSdk.Request.Address.AreaCountyGetRequest request = new JdSdk.Request.Address.AreaCountyGetRequest();
                request.ParentId = city;
                var result = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, (string)accesstoken);
                if (!result.IsError)
                {
                    // This copies CountyAreas the same way, so a null list from a successful
                    // response also ends in the catch and returns null.
                    return new List<JdSdk.Response.Address.Area>(result.CountyAreas);
                }
                else
                {
                    LOG.Error(string.Format("code:{0},desc:{1}", result.ErrCode, result.ErrMsg));
                    return null;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("错误：{0}", ex.ToString()));
                return null;
            }
        }
        #endregion

        #region 订单相关

        /// <summary>
        /// 打印单
        /// </summary>
        /// <param name="orderID"> 订单号 </param>
        /// <param name="sessionKey"> 请求参数 </param>
        /// <returns></returns>
        internal static JdSdk.Domain.Order.OrderPrintData GetOrderPrintData(object orderID, object sessionKey)
        {
            try
            {
                var request = new JdSdk.Request.Order.OrderPrintDataGetRequest();
                // orderID must be a string; a boxed number fails this cast and the method returns
                // null.
                request.OrderId = (string)orderID;
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.Order.OrderPrintDataGetResponse>(request, (string)sessionKey);
                if (response.IsError)
                {
                    LOG.ErrorFormat("ErrCode:{0};ErrMessage:{1}", response.ErrCode, response.ErrMsg);
                    return null;
                }
                return response.ApiOrderPrintData;
            }
            catch (Exception ex)
            {

                LOG.ErrorFormat("京东获取订单打印数据失败;e:{0}", ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// Unlike the other order methods, this one takes orderID as a long, so no cast is needed
        /// for it.
        /// </summary>
        internal static JdSdk.Response.Sku.VenderRemark GetOrderVenderRemark(long orderID, object accessToken)
        {
            try
            {
                var request = new JdSdk.Request.Sku.OrderVenderRemarkQueryByOrderIdRequest();
                request.OrderId = orderID;
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.Sku.OrderVenderRemarkQueryByOrderIdResponse>(request, (string)accessToken);
                // Two checks apply. The SDK error flag is checked first and logged. Then
                // ApiJosResult.Success is checked, and anything other than true returns null
                // without logging.
                if (response.IsError)
                {
                    LOG.ErrorFormat("ErrCode:{0};ErrMessage:{1}", response.ErrCode, response.ErrMsg);
                    return null;
                }
                // A null VenderRemarkQueryResult or ApiJosResult throws on the next line, and the
                // catch returns null.
                var result = response.VenderRemarkQueryResult;
                if (result.ApiJosResult.Success == true)
                {
                    return result.VenderRemark;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {

                LOG.ErrorFormat("京东获取商家备注信息失败;e:{0}", ex.ToString());
                return null;
            }
        }
        /// <summary>
        /// 修改订单备注信息
        /// </summary>
        /// <param name="tradeID">修改的交易号</param>
        /// <param name="orderID">订单号</param>
        /// <param name="remark">备注信息</param>
        /// <param name="flag">旗标</param>
        /// <param name="sessionKey">会话ID</param>
        internal static Tuple<bool, string> UpdateOrderVenderRemark(object sessionKey, object orderID, object remark, int flag, string tradeID = null)
        {
            try
            {
                // The result is (true, "") on success and (false, message) otherwise. This is the
                // opposite polarity from ApiResult in SopOutstorage, where true marks an error.
                var request = new JdSdk.Request.Order.OrderVenderRemarkUpdateRequest();
                request.OrderId = (string)orderID;
                request.Remark = (string)remark;
                // flag is sent as its decimal text, for example 1 becomes "1".
                request.Flag = flag.ToString();
                // TradeNo is left unset on the request when no tradeID is supplied.
                if (tradeID != null)
                {
                    request.TradeNo = tradeID;
                }
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute(request, (string)sessionKey);
                if (response.IsError)
                {
                    LOG.Error(string.Format("ErrCode:{0};ErrMessage:{1}", response.ErrCode, response.ErrMsg));
                    return Tuple.Create<bool, string>(false, string.Format("ErrCode:{0};ErrMessage:{1}", response.ErrCode, response.ErrMsg));
                }
                // A response without an error flag still counts as a failure unless Modified holds
                // non-blank text.
                if (string.IsNullOrWhiteSpace(response.Modified))
                {
                    return Tuple.Create<bool, string>(false, "修改时间为空");
                }
                return Tuple.Create<bool, string>(true, "");
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("投递订单备注错误：e:{0}", ex.ToString()));
                // The caller receives only the exception message; the full exception goes to the
                // log.
                return Tuple.Create<bool, string>(false, ex.Message);
            }
        }

        /// <summary>
        /// 京东JOS服务获取所有配送公司、快递品牌信息
        /// </summary>
        internal static JdSdk.Domain.Delivery.LogisticsCompanies GetLogisticsCompanies(object sessionKey)
        {
            try
            {
                var request = new JdSdk.Request.Delivery.DeliveryLogisticsGetRequest();
                // The result is returned as is, or null when the response is flagged as an error
                // or the call throws.
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.Delivery.DeliveryLogisticsGetResponse>(request, (string)sessionKey);
                if (response.IsError)
                {
                    LOG.Error(string.Format("ErrCode:{0},ErrMessage:{1}", response.ErrCode, response.ErrMsg));
                    return null;
                }
                return response.LogisticsCompanies;
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("ErrMessage:{0}", ex.ToString()));
                return null;
            }
        }

        /// <summary>
        /// 京东JOS服务获取所有配送公司信息
        /// </summary>
        internal static JdSdk.Domain.Delivery.VenderDeliveryAllCompany[] GetVenderDeliveryCompanies(object sessionKey)
        {
            try
            {
                var request = new JdSdk.Request.Delivery.VenderAllDeliveryCompanyRequest();
                // Fields names blockadeStatus, so the request asks for that field of each delivery
                // company.
                request.Fields = "blockadeStatus";
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.Delivery.VenderAllDeliveryCompanyResponse>(request, (string)sessionKey);
                if (response.IsError)
                {
                    LOG.Error(string.Format("ErrCode:{0},ErrMessage:{1}", response.ErrCode, response.ErrMsg));
                    return null;
                }
                return response.DeliveryAllCompany;
            }
            catch (Exception ex)
            {
                LOG.Error(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// 单个订单信息获取
        /// </summary>
        /// <param name="property">属性</param>
        internal static JdSdk.Domain.Order.OrderInfo GetOrderInfo(object orderID, object sessionKey, string property = "ALL")
        {
            // "ALL" is expanded to a fixed list of nine optional fields. Any other value, null
            // included, is sent unchanged as OptionalFields.
            if (property == "ALL")
            {
                property = "deliveryOrder,vender,spId,ageVerify,receiptInfo,projectId,projectName,timeRangeName,returnOrder";
            }

            try
            {
                var request = new JdSdk.Request.Order.OrderGetRequest();
                request.OrderId = (string)orderID;
                request.OptionalFields = property;
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<JdSdk.Response.Order.OrderGetResponse>(request, (string)sessionKey);
                if (response.IsError)
                {
                    LOG.ErrorFormat("ErrCode:{0},ErrMessage:{1}", response.ErrCode, response.ErrMsg);
                    return null;
                }
                // A null OrderDetailInfo throws here, and the catch returns null.
                return response.OrderDetailInfo.OrderInfo;
            }
            catch (Exception ex)
            {
                LOG.ErrorFormat("ErrMessage:{0}", ex.ToString());
                return null;
            }
        }
        #endregion

        /// <summary>
        /// 获取商品
        /// </summary>
        internal static JdSdk.Domain.Ware.Ware GetWareInfo(object wareID, object sessionKey, object fields)
        {
            try
            {
                var request = new WareGetRequest();
                // wareID and fields must both be strings; fields is passed straight through as the
                // request's Fields value.
                request.WareId = (string)wareID;
                request.Fields = (string)fields;
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<WareGetResponse>(request, (string)sessionKey);
                if (response.IsError)
                {
                    LOG.ErrorFormat("ErrCode:{0},ErrMessage:{1}", response.ErrCode, response.ErrMsg);
                    return null;
                }
                return response.Ware;
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("ErrMessage:{0}", ex));
                return null;
            }
        }

        /// <summary>
        /// 订单出库发货
        /// </summary>
        internal static Zenmetra.ViewModels.ApiResult SopOutstorage(object orderID, object logisticsID, object deliveryID, object sessionKey)
        {
            try
            {
                var request = new OrderSopOutstorageRequest();
                request.OrderId = (string)orderID;
                request.LogisticsId = (string)logisticsID;
                request.Waybill = (string)deliveryID;
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<OrderSopOutstorageResponse>(request, (string)sessionKey);
                // The first ApiResult argument is true on failure. An error response gives (true,
                // ErrMsg), success gives (false, null), and an exception gives (true, ex.Message).
                if (response.IsError)
                {
                    LOG.Error(string.Format("ErrCode:{0},ErrMessage:{1}", response.ErrCode, response.ErrMsg));
                    return new Zenmetra.ViewModels.ApiResult(true, response.ErrMsg);
                }
                return new Zenmetra.ViewModels.ApiResult(false, null);
            }
            catch (Exception ex)
            {
                LOG.Error(ex.ToString());
                return new Zenmetra.ViewModels.ApiResult(true, ex.Message);
            }

        }

        /// <summary>
        /// 修改物流信息
        /// </summary>
        internal static Zenmetra.ViewModels.ApiResult OrderSopWaybillUpdate(object orderID, object logisticsID, object deliveryID, object sessionKey)
        {
            try
            {
                // This uses the same three request fields and the same result convention as
                // SopOutstorage, sent as an OrderSopWaybillUpdateRequest; deliveryID goes out as
                // Waybill.
                var request = new OrderSopWaybillUpdateRequest();
                request.OrderId = (string)orderID;
                request.LogisticsId = (string)logisticsID;
                request.Waybill = (string)deliveryID;
                var response = AppConfigProvider.JdAuthHelper.GetJdClient().Execute<OrderSopWaybillUpdateResponse>(request, (string)sessionKey);
                if (!response.IsError)
                {
                    return new Zenmetra.ViewModels.ApiResult(false, null);

                }
                LOG.Error(string.Format("ErrCode:{0},ErrMessage:{1}", response.ErrCode, response.ErrMsg));
                return new Zenmetra.ViewModels.ApiResult(true, response.ErrMsg);
            }
            catch (Exception ex)
            {
                LOG.Error(ex.ToString());
                return new Zenmetra.ViewModels.ApiResult(true, ex.Message);
            }

        }

    }
}
