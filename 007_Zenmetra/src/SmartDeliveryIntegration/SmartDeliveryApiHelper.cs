/*
 * Builds smart-delivery requests for the Top API from a shop's details and a login session, sends
 * each through ShopSyncService.SharedStore.ExecuteWithSession, and returns the raw response. Every
 * method fills a request object, usually with a sender address taken from ShopInfo, where the
 * province comes from ShopState and the town is always empty. Three query methods log and rethrow
 * failures; the others let exceptions pass unlogged. SubmitSmartDeliveryBatch does the most work:
 * it merges several trades into one package request, reading order lines and SKU ids from the
 * database and an optional warehouse id from app configuration. The only shared state is the
 * logger and the static data-access helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Top.Api.Request;
using Top.Api.Response;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels.Models;
using Zenmetra.Utility;
using Newtonsoft.Json;
using Zenmetra.ViewModels;
using AppState;
using ConfigAccess;
using LoginSupport;
using StringOperations;
using Clock;
using Resources2;

namespace SmartDeliveryIntegration
{
    /// <summary>
    /// Stateless apart from its static fields, so callers may invoke its methods in any order.
    /// </summary>
    class SmartDeliveryApiHelper
    {
        private static readonly log4net.ILog log
           = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by every call to SubmitSmartDeliveryBatch to load the order lines of the selected
        /// trades.
        /// </summary>
        private static Zenmetra.BLL.Order order = new Zenmetra.BLL.Order();
        /// <summary>
        /// Looks up the SKU record whose SkuId becomes each package item's Code.
        /// </summary>
        private static Zenmetra.DAL.TbSku tbSkuBll = new Zenmetra.DAL.TbSku();
        private static Trade tradebll = new Trade();

        /// <summary>
        /// 查询仓库策略
        /// </summary>
        internal static Top.Api.Response.CainiaoSmartdeliveryStrategyWarehouseIQueryResponse QueryWarehouseStrategy(LoginInfo loginInfo)
        {
            try
            {
                Top.Api.Request.CainiaoSmartdeliveryStrategyWarehouseIQueryRequest req = new Top.Api.Request.CainiaoSmartdeliveryStrategyWarehouseIQueryRequest();
                // The request carries no parameters, so the result depends only on the seller
                // bound to the session key.
                return ShopSyncService.SharedStore.ExecuteWithSession<Top.Api.Response.CainiaoSmartdeliveryStrategyWarehouseIQueryResponse>(req, loginInfo.SessionKey, null);
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown with `throw;`, which keeps the original
                // stack trace for the caller.
                log.ErrorFormat(ResourceLookup.GetString2(98376), ex);
                throw;
            }
        }

        /// <summary>
        /// 确认面单是否可以编辑
        /// </summary>
        internal static Top.Api.Response.CainiaoSmartdeliveryIssubscribeIQueryResponse QuerySubscribeStatus(LoginInfo loginInfo)
        {
            try
            {
                Top.Api.Request.CainiaoSmartdeliveryIssubscribeIQueryRequest req = new Top.Api.Request.CainiaoSmartdeliveryIssubscribeIQueryRequest();
                return ShopSyncService.SharedStore.ExecuteWithSession<Top.Api.Response.CainiaoSmartdeliveryIssubscribeIQueryResponse>(req, loginInfo.SessionKey, null);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("确认面单是否可以编辑方法：", ex);
                throw;
            }
        }

        /// <summary>
        /// 获取物流配置
        /// </summary>
        internal static Top.Api.Response.CainiaoSmartdeliveryStrategyIQueryResponse QueryDeliveryStrategy(LoginInfo loginInfo, Zenmetra.Models.ShopInfo shop)
        {
            try
            {
                // The API is queried per sending address, so the shop's stored address fields are
                // copied into the request.
                Top.Api.Request.CainiaoSmartdeliveryStrategyIQueryRequest req = new Top.Api.Request.CainiaoSmartdeliveryStrategyIQueryRequest();
                Top.Api.Request.CainiaoSmartdeliveryStrategyIQueryRequest.AddressDomain sendAddress = new Top.Api.Request.CainiaoSmartdeliveryStrategyIQueryRequest.AddressDomain();
                sendAddress.City = shop.ShopCity;
                sendAddress.Detail = shop.ShopAddress;
                sendAddress.District = shop.ShopDistrict;
                sendAddress.Province = shop.ShopState;
                sendAddress.Town = "";
                req.SendAddress_ = sendAddress;
                return ShopSyncService.SharedStore.ExecuteWithSession<Top.Api.Response.CainiaoSmartdeliveryStrategyIQueryResponse>(req, loginInfo.SessionKey, null);
            }
            catch (Exception ex)
            {
                log.Error("获取物流配置方法：" + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 修改物流配置
        /// </summary>
        internal static Top.Api.Response.CainiaoSmartdeliveryStrategyIUpdateResponse UpdateDeliveryStrategy(LoginInfo l, Zenmetra.Models.ShopInfo shop)
        {
            // No try/catch here, so any API or network exception reaches the caller without being
            // logged.
            Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest req = new Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest();
            Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest.DeliveryStrategyInfoDomain strategyInfo = new Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest.DeliveryStrategyInfoDomain();
            Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest.AddressDomain sendAddress = new Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest.AddressDomain();
            sendAddress.City = shop.ShopCity;
            sendAddress.Detail = shop.ShopAddress;
            sendAddress.District = shop.ShopDistrict;
            sendAddress.Province = shop.ShopState;
            sendAddress.Town = "";
            strategyInfo.SendAddress = sendAddress;
            List<Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest.CpInfoDomain> cpInfos = new List<Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest.CpInfoDomain>();

            Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest.CpInfoDomain cpInfo = new Top.Api.Request.CainiaoSmartdeliveryStrategyIUpdateRequest.CpInfoDomain();
            // Sends one CP entry with an empty code, an empty template id and status 0, along with
            // fixed buyer-message and seller-memo rule values of 2.
            cpInfo.CpCode = "";
            cpInfo.CloudTemplateId = "";
            cpInfo.Status = 0;
            cpInfos.Add(cpInfo);

            strategyInfo.CocpInfoList = cpInfos;
            strategyInfo.BuyerMessageRule = 2;
            strategyInfo.SellerMemoRule = 2;
            req.DeliveryStrategyInfo_ = strategyInfo;
            return ShopSyncService.SharedStore.ExecuteWithSession<Top.Api.Response.CainiaoSmartdeliveryStrategyIUpdateResponse>(req, l.SessionKey, null);
        }

        /// <summary>
        /// 获取单号
        /// </summary>
        internal static Top.Api.Response.CainiaoSmartdeliveryIGetResponse SubmitSmartDeliveryBatch(LoginInfo loginInfo, List<TradeInfo> tradeList, Zenmetra.Models.ShopInfo shop)
        {
            // Stays null when the config value is blank, missing or not valid JSON, because the
            // catch below swallows any parse error.
            WareHouseModel wareHouseModel = null;
            try
            {
                string warehouseModelStr = AppConfigHelper.ReadConfigValue(ResourceLookup.GetString2(98724));
                if (!string.IsNullOrWhiteSpace(warehouseModelStr))
                {
                    wareHouseModel = JsonConvert.DeserializeObject<WareHouseModel>(warehouseModelStr);
                }
            }
            catch
            {
            }

            Top.Api.Request.CainiaoSmartdeliveryIGetRequest req = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest();
            Top.Api.Request.CainiaoSmartdeliveryIGetRequest.SmartDeliveryBatchRequestDomain batchRequest = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.SmartDeliveryBatchRequestDomain();
            // The seller id for the request comes from the current login via ShopLoader, while the
            // session key used to send it comes from the loginInfo parameter.
            LoginInfo l = ShopLoader.GetLoginInfo();
            Top.Api.Request.CainiaoSmartdeliveryIGetRequest.UserInfoDomain sender = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.UserInfoDomain();
            Top.Api.Request.CainiaoSmartdeliveryIGetRequest.AddressDomain senderAddress = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.AddressDomain();
            senderAddress.City = shop.ShopCity;
            senderAddress.Detail = shop.ShopAddress;
            senderAddress.District = shop.ShopDistrict;
            senderAddress.Province = shop.ShopState;
            senderAddress.Town = "";
            sender.Address = senderAddress;
            sender.Mobile = shop.SenderMobile;
            sender.Name = shop.SenderName;
            sender.Phone = shop.SenderPhone;

            // The configured warehouse is applied only when it belongs to this shop; otherwise
            // WarehouseId is left unset.
            if (wareHouseModel != null && shop.ShopId == wareHouseModel.ShopId)
            {
                sender.WarehouseId = wareHouseModel.WareHouseId;
            }
            batchRequest.Sender = sender;
            List<Top.Api.Request.CainiaoSmartdeliveryIGetRequest.TradeOrderInfoDomain> tradeOrderInfos = new List<Top.Api.Request.CainiaoSmartdeliveryIGetRequest.TradeOrderInfoDomain>();
            Top.Api.Request.CainiaoSmartdeliveryIGetRequest.TradeOrderInfoDomain tradeOrderInfo = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.TradeOrderInfoDomain();
            // The object id is the local time formatted with a format string from resources, so
            // two batches built within the same time unit get the same id.
            tradeOrderInfo.ObjectId = SyncSession.GetLocalNow().ToString(ResourceLookup.GetString2(98750));
            tradeOrderInfo.UserId = l.SellerId;
            Top.Api.Request.CainiaoSmartdeliveryIGetRequest.OrderInfoDomain orderInfo = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.OrderInfoDomain();

            List<Top.Api.Request.CainiaoSmartdeliveryIGetRequest.TradeOrderDomain> tradeOrders = new List<Top.Api.Request.CainiaoSmartdeliveryIGetRequest.TradeOrderDomain>();

            // Collects the trade ids as ",id1,id2" for the SQL IN clause built below.
            string tradeIDs = "";

            // All trades go into one TradeOrderInfo, so the carrier sees them as a single package
            // with one recipient.
            foreach (var item in tradeList)
            {
                Top.Api.Request.CainiaoSmartdeliveryIGetRequest.TradeOrderDomain tradeOrder = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.TradeOrderDomain();
                // The lookup returns the first list entry with the same TradeId, so duplicate
                // trade ids all get the remarks of the earliest entry.
                tradeOrder.BuyerMessage = tradeList.Where(o => o.TradeId == item.TradeId).First().BuyerRemark;//订单备注
                tradeOrder.SellerMemo = tradeList.Where(o => o.TradeId == item.TradeId).First().SellerRemark; //订单备注
                tradeOrder.TradeOrderId = item.TradeNo;//交易单号，第三方订单号
                tradeOrders.Add(tradeOrder);

                tradeIDs += "," + item.TradeId;
            }
            // The channel type is mapped from the shop's own type, not from each trade.
            orderInfo.OrderChannelType = ShopTypeInfo.ShopTypeCode(shop.ShopType);
            //一笔交易包含的订单列表
            orderInfo.TradeOrderList = tradeOrders;
            tradeOrderInfo.OrderInfo = orderInfo;
            Top.Api.Request.CainiaoSmartdeliveryIGetRequest.PackageInfoDomain packageInfo = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.PackageInfoDomain();
            //包裹商品详细信息
            List<Top.Api.Request.CainiaoSmartdeliveryIGetRequest.ItemDomain> packageItems = new List<Top.Api.Request.CainiaoSmartdeliveryIGetRequest.ItemDomain>();
            // Substring(1) drops the leading comma: trade ids 5 and 9 give ",5,9", then "5,9",
            // then " TradeId IN (5,9)". An empty tradeList makes Substring(1) throw
            // ArgumentOutOfRangeException before any request is sent.
            List<OrderInfo> orderinfoList = order.GetModelList(string.Format(" TradeId IN ({0})", tradeIDs.Substring(1)));
            foreach (var item in orderinfoList)
            {
                // The item name is passed through TruncateText with a limit of 40 before it is put
                // into the request.
                string ItemName = TextHelpers.TruncateText(item.ItemName, 40, true);
                int DealCount = item.DealCount;

                // Stays 0 when OrderNo is not a valid long or no SKU record is found, so such
                // items are sent with Code "0".
                long ObjectId = 0;
                try
                {
                    // long.Parse throws FormatException or OverflowException for non-numeric or
                    // oversized order numbers; the catch below logs it and keeps the item.
                    var Is = tbSkuBll.GeTbSkuInfo(long.Parse(item.OrderNo));
                    if (Is != null)
                    {
                        ObjectId = Is.SkuId;
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("OrderCode", ex);

                }

                Top.Api.Request.CainiaoSmartdeliveryIGetRequest.ItemDomain packageItem = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.ItemDomain();
                packageItem.Name = ItemName;
                packageItem.Count = DealCount;
                // One package item is created for each order line returned by the query, so a
                // trade with three lines adds three items.
                packageItem.Code = ObjectId.ToString();

                packageItems.Add(packageItem);
            }
            packageInfo.ItemList = packageItems;
            tradeOrderInfo.PackageInfo = packageInfo;
            Top.Api.Request.CainiaoSmartdeliveryIGetRequest.UserInfoDomain recipient = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.UserInfoDomain();
            Top.Api.Request.CainiaoSmartdeliveryIGetRequest.AddressDomain recipientAddress = new Top.Api.Request.CainiaoSmartdeliveryIGetRequest.AddressDomain();
            // The recipient comes only from the first trade; the receivers of later trades are
            // ignored.
            recipientAddress.City = tradeList.First().ReceiverCity;
            recipientAddress.Detail = tradeList.First().ReceiverAddress;
            recipientAddress.District = tradeList.First().ReceiverDistrict;
            recipientAddress.Province = tradeList.First().ReceiverState;
            recipientAddress.Town = "";
            recipient.Address = recipientAddress;
            recipient.Mobile = tradeList.First().ReceiverMobile;
            recipient.Name = tradeList.First().ReceiverName;
            recipient.Phone = tradeList.First().ReceiverPhone;
            tradeOrderInfo.Recipient = recipient;
            tradeOrderInfos.Add(tradeOrderInfo);

            batchRequest.TradeOrderInfoList = tradeOrderInfos;


            req.SmartDeliveryBatchRequest_ = batchRequest;

            // Sent with the loginInfo parameter's session key; exceptions are not caught here.
            return ShopSyncService.SharedStore.ExecuteWithSession<Top.Api.Response.CainiaoSmartdeliveryIGetResponse>(req, loginInfo.SessionKey, null);
        }


        /// <summary>
        /// 物流公司对应CP
        /// </summary>
        internal static Top.Api.Response.CainiaoSmartdeliveryCocpsIQueryResponse QueryCpInfo(LoginInfo loginInfo, Zenmetra.Models.ShopInfo shop)
        {
            // Queries which carriers serve the shop's sending address; this is the same address
            // the strategy methods send.
            Top.Api.Request.CainiaoSmartdeliveryCocpsIQueryRequest req = new Top.Api.Request.CainiaoSmartdeliveryCocpsIQueryRequest();
            Top.Api.Request.CainiaoSmartdeliveryCocpsIQueryRequest.AddressDomain sendAddress = new Top.Api.Request.CainiaoSmartdeliveryCocpsIQueryRequest.AddressDomain();
            sendAddress.Province = shop.ShopState;
            sendAddress.City = shop.ShopCity;
            sendAddress.District = shop.ShopDistrict;
            sendAddress.Detail = shop.ShopAddress;
            sendAddress.Town = "";
            req.SendAddress_ = sendAddress;

            return ShopSyncService.SharedStore.ExecuteWithSession<Top.Api.Response.CainiaoSmartdeliveryCocpsIQueryResponse>(req, loginInfo.SessionKey, null);
        }
    }
}
