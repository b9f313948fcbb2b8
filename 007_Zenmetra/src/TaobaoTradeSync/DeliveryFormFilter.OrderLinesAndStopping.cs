/*
 * Turns one downloaded Taobao trade order into a local OrderInfo row, keeps the local sku record
 * and order table in step with it, and drives the loop that drains queued trades while reporting
 * progress. FillOrderInfo copies fields from the API order and upserts a TbSkuInfo keyed by the
 * order oid. It then deletes, inserts or updates the local order, depending on the trade status
 * key and on whether a stored row already exists. GetGoodsName feeds the item name from a
 * per-instance cache of goods short names. OnStopping dequeues trades into ProcessTrade until the
 * queue is empty and pageIndex has passed every page URL, sharing tradeQueue, pageIndex, pageCount
 * and failureCount with the code that fills them.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Zenmetra.Models;

namespace TaobaoTradeSync
{
    internal partial class DeliveryFormFilter : BindingBase.ShopSyncBase
    {
        /// <summary>
        /// Needs tradeInfo to carry its local trade id already, since every insert, lookup and
        /// delete below is keyed by it. queueLock and errorState are passed as the first argument
        /// to the sku and order data calls respectively.
        /// </summary>
        private void FillOrderInfo(Top.Api.Domain.Trade trade, Top.Api.Domain.Order order, TradeInfo tradeInfo)
        {
            int tradeId = GetLocalTradeId(tradeInfo);
            OrderInfo orderInfo = new OrderInfo();
            SetOrderInfoTradeId(orderInfo, tradeId);
            OrderFulfillment.TradeSyncViewModel.SetOriginalName(orderInfo, GetOrderTitle(order));
            // An empty goods name falls back to the order title. When the goods row exists, the
            // first call caches it, so the second call is a cache hit. When it does not exist, the
            // empty result picks the title and the second call is never made.
            SetOrderInfoItemName(orderInfo, !AreEqual(GetGoodsName(GetOrderNumIid(order).ToString()), string.Empty)
                ? GetGoodsName(GetOrderNumIid(order).ToString())
                : GetOrderTitle(order));

            double price;
            // TryParse leaves price at 0 when the text does not parse; an empty price takes the
            // explicit 0 branch below.
            double.TryParse((string)App.Orders.TradeFieldAccessors.GetOrderPrice(order), out price);
            OrderFulfillment.TradeSyncViewModel.SetDealPrice(orderInfo, IsEmptyString(App.Orders.TradeFieldAccessors.GetOrderPrice(order)) ? 0d : price);
            OrderFulfillment.TradeSyncViewModel.SetDealCount(orderInfo, (int)GetOrderNum(order));
            // The sku-level outer id is preferred. It falls back to the item-level outer id when
            // the sku id is empty or equals the resource string compared here.
            OrderFulfillment.TradeSyncViewModel.SetStockCode(orderInfo, IsEmptyString(OrderFulfillment.TradeSyncViewModel.GetOuterSkuId(order)) || AreEqual(OrderFulfillment.TradeSyncViewModel.GetOuterSkuId(order), GetResourceString41(158332))
                ? OrderFulfillment.TradeSyncViewModel.GetOuterIid(order)
                : OrderFulfillment.TradeSyncViewModel.GetOuterSkuId(order));
            // Must run after SetStockCode, because the sell code is read back from the stock code
            // just stored.
            OrderFulfillment.TradeSyncViewModel.SetSellCode(orderInfo, OrderFulfillment.TradeSyncViewModel.GetStockCode(orderInfo));
            OrderFulfillment.TradeSyncViewModel.SetItemMeal(orderInfo, OrderFulfillment.TradeSyncViewModel.GetItemMealName(order));
            App.Orders.TradeFieldAccessors.SetOrderStatus(orderInfo, App.Orders.TradeFieldAccessors.GetOrderStatus(order));
            OrderFulfillment.TradeSyncViewModel.SetItemCode(orderInfo, GetOrderNumIid(order).ToString());
            App.Orders.TradeFieldAccessors.SetOrderNo(orderInfo, GetOrderOid(order).ToString());
            OrderFulfillment.TradeSyncViewModel.SetRefundState(orderInfo, GetOrderRefundStatus(order));

            string skuProperties = (string)OrderFulfillment.TradeSyncViewModel.GetSkuPropertiesName(order);
            OrderFulfillment.TradeSyncViewModel.SetStockAttr(orderInfo, skuProperties);

            // The sku record is upserted only for orders with a non-blank sku id. Any exception is
            // logged and swallowed, so a sku failure never stops the order itself from being
            // saved.
            if (!IsBlank(GetSkuId(order)))
            {
                try
                {
                    // Lookup is by order oid, so each order keeps at most one sku row that is
                    // updated in place.
                    TbSkuInfo sku = (TbSkuInfo)GetTbSkuInfo(queueLock, GetOrderOid(order));
                    if (sku != null)
                    {
                        SetTbSkuId(sku, ParseInt64(GetSkuId(order)));
                        UpdateTbSku(queueLock, sku);
                    }
                    else
                    {
                        TbSkuInfo newSku = new TbSkuInfo();
                        SetTbSkuOid(newSku, GetOrderOid(order));
                        SetTbSkuCreateTime(newSku, GetServerTime());
                        SetTbSkuId(newSku, ParseInt64(GetSkuId(order)));
                        AddTbSku(queueLock, newSku);
                    }
                }
                catch (Exception ex)
                {
                    TradeManagement.TradeListViewModel.LogErrorFormat(Logger, GetResourceString41(210276), ex);
                }
            }

            // For this status key the order is removed rather than saved. With IsDownloadMJS set,
            // the remaining orders of the same trade are also removed, except gift rows matched to
            // a promotion.
            if (AreEqual(ObjectUtils.StatusResolver.GetTradeStatusKey(trade, order), GetResourceString41(82870)))
            {
                DeleteOrderBy(errorState, tradeId, GetOrderOid(order).ToString());
                if (!IsDownloadMJS)
                {
                    return;
                }

                // The query text is built from a resource format string with the trade id; a null
                // list ends the method with nothing more deleted.
                List<OrderInfo> orders = ((Zenmetra.BLL.Order)errorState).GetModelList((string)FormatOneArg(GetResourceString41(158458), tradeId));
                if (orders == null)
                {
                    return;
                }

                foreach (OrderInfo existing in orders)
                {
                    bool isGift = false;
                    // A stored order counts as a gift when its order number equals a promotion id,
                    // or equals the MD5 hash of the promotion's gift item name. Promotions without
                    // a gift name are skipped.
                    if (GetPromotionDetailCount(trade.PromotionDetails) > 0)
                    {
                        foreach (Top.Api.Domain.PromotionDetail promotion in trade.PromotionDetails)
                        {
                            if (IsEmptyString(GetPromotionGiftItemName(promotion)))
                            {
                                continue;
                            }
                            if (AreEqual(GetPromotionId(promotion), App.Orders.TradeFieldAccessors.GetOrderNo(existing))
                                || AreEqual(global::StringOperations.TextHelpers.ComputeMd5Hash(GetPromotionGiftItemName(promotion)), App.Orders.TradeFieldAccessors.GetOrderNo(existing)))
                            {
                                isGift = true;
                                break;
                            }
                        }
                    }
                    if (!isGift)
                    {
                        DeleteOrderBy(errorState, tradeId, App.Orders.TradeFieldAccessors.GetOrderNo(existing));
                    }
                }
                return;
            }

            // Discount and adjust fee are set only when their text is non-empty; otherwise
            // OrderInfo keeps its default value.
            double discountFee;
            double.TryParse((string)GetOrderDiscountFee(order), out discountFee);
            if (!IsEmptyString(GetOrderDiscountFee(order)))
            {
                SetDiscountFee2(orderInfo, discountFee);
            }

            double adjustFee;
            double.TryParse(GetAdjustFee(order), out adjustFee);
            if (!IsEmptyString(GetAdjustFee(order)))
            {
                SetAdjustPrice(orderInfo, adjustFee);
            }

            // The picture URL is the pic path plus a resource suffix, or empty when there is no
            // path.
            SetGoodsPicUrl(orderInfo, IsEmptyString(GetPicPath(order)) ? "" : ConcatTwoStrings(GetPicPath(order), GetResourceString41(158524)));

            // The order number set earlier from the oid decides between inserting a new row and
            // updating the stored one.
            OrderInfo stored = (OrderInfo)GetOrderByKey(errorState, tradeId, App.Orders.TradeFieldAccessors.GetOrderNo(orderInfo));
            if (stored == null)
            {
                App.Orders.TradeFieldAccessors.AddOrder(errorState, orderInfo);
                return;
            }

            // When the sku properties changed on a merged trade (merged id above 0), the old and
            // new attributes are recorded in the package catalog before the row is overwritten.
            if (IsNotEqualString(skuProperties, GetStockAttr(stored)) && GetMergedId(tradeInfo) > 0L)
            {
                Packages.PackageCatalog.SavePackageItems(GetMergedId(tradeInfo), GetLocalTradeId(tradeInfo), GetTradeNo(tradeInfo),
                    App.Orders.TradeFieldAccessors.GetOrderId(stored), App.Orders.TradeFieldAccessors.GetOrderNo(stored), GetStockAttr(stored), skuProperties, null);
            }
            // Copying the stored row's id makes UpdateOrder target the existing record instead of
            // a new one.
            App.Orders.TradeFieldAccessors.SetOrderId(orderInfo, App.Orders.TradeFieldAccessors.GetOrderId(stored));
            App.Orders.TradeFieldAccessors.UpdateOrder(errorState, orderInfo);
        }

        /// <summary>
        /// Only hits are cached, keyed by numIid alone, with the shop id taken from Login. A miss
        /// returns an empty string and queries again on the next call.
        /// </summary>
        private string GetGoodsName(string numIid)
        {
            string name;
            if (goodsNameCache.ContainsKey(numIid))
            {
                name = goodsNameCache[numIid].ToString();
            }
            else
            {
                Zenmetra.BLL.Goods goods = new Zenmetra.BLL.Goods();
                GoodsInfo info = (GoodsInfo)GetGoodsModel(goods, GetShopId(Login), numIid);
                if (info == null)
                {
                    name = string.Empty;
                }
                else
                {
                    goodsNameCache.Add(numIid, GetGoodsShortName(info));
                    name = GetGoodsShortName(info);
                }
            }
            return name;
        }

        /// <summary>
        /// Runs until the finish condition holds or an exception escapes. Both catch blocks report
        /// and log, then return, so any error ends the drain loop.
        /// </summary>
        protected override void OnStopping()
        {
            int processed = 0;
            try
            {
                while (true)
                {
                    // Example: with 3 page URLs, the loop ends only once pageIndex reaches 4, the
                    // queue is empty and isEnabled is true.
                    bool finished = isEnabled && tradeQueue.Count == 0 && pageIndex > CountItems(GetPageUrls());
                    if (finished)
                    {
                        string msg = "";
                        // pageCount above 0 gives a summary that includes failureCount when
                        // failures occurred. Otherwise a fixed "nothing found" style message is
                        // sent.
                        if (pageCount > 0L)
                        {
                            if (failureCount > 0)
                            {
                                msg = (string)FormatTemplate(GetResourceString41(85738), pageCount, failureCount);
                            }
                            else
                            {
                                msg = (string)FormatOneArg(GetResourceString41(85806), pageCount);
                            }
                            SetLoginTradeCount(Login, (int)pageCount);
                            SetLoginValue(Login, (int)pageCount);
                        }
                        else
                        {
                            msg = (string)FormatString(GetResourceString41(85844), new object[0]);
                        }
                        InvokeShopChanged(new ShopSessions.ShopLoginEventArgs(Login, msg));
                        break;
                    }

                    // While nothing is counted or queued, a waiting message is sent and the loop
                    // blocks on pauseLock for up to 3000 ms before checking again.
                    if (pageCount == 0L || tradeQueue.Count == 0)
                    {
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, (string)GetResourceString41(210322)));
                        WaitForSignal(pauseLock, 3000, false);
                    }
                    else
                    {
                        string progress = "";
                        // Page progress appears only with more than one URL. pageIndex may already
                        // be one past the last page, so the shown page is capped: with 3 URLs and
                        // pageIndex 4 it shows page 3 of 3.
                        if (CountItems(GetPageUrls()) > 1)
                        {
                            progress = (string)ConcatTwoStrings(progress, FormatTemplate(GetResourceString41(102296),
                                pageIndex <= CountItems(GetPageUrls()) ? pageIndex : pageIndex - 1,
                                CountItems(GetPageUrls())));
                        }
                        // processed + 1 gives a one-based position; for example, after 4 trades
                        // the message shows 5 of pageCount.
                        progress = (string)ConcatTwoStrings(progress, FormatTemplate(GetResourceString41(85950), processed + 1, pageCount));
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, (string)ConcatTwoStrings(GetResourceString41(85980), progress)));
                        SetLoginTradeCount(Login, (int)pageCount);
                        SetLoginValue(Login, processed + 1);

                        Top.Api.Domain.Trade trade;
                        // If the dequeue yields nothing, processed is not incremented and the loop
                        // re-evaluates its conditions. retryCount is reset before each trade is
                        // processed.
                        if (tradeQueue.TryDequeue(out trade))
                        {
                            retryCount = 0;
                            ProcessTrade(trade);
                            processed++;
                        }
                    }
                }
            }
            catch (SecurityException ex)
            {
                InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login,
                    (string)ConcatThreeStrings(GetResourceString41(210344), GetExceptionMessage(ex), GetResourceString41(198686))));
                LogError(Logger, ConcatObjects(GetResourceString41(210362), ex));
                SleepMilliseconds(2000);
            }
            catch (Exception ex)
            {
                InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, (string)GetResourceString41(85998)));
                LogError(Logger, ConcatObjects(GetResourceString41(210362), ex));
            }
        }

        /// <summary>
        /// Ordinal string comparison, so the resulting order follows the text form of each item's
        /// created time.
        /// </summary>
        private static int CompareValues2(object first, object second)
        {
            return CompareStringsOrdinal(GetCreatedTime(first), GetCreatedTime(second));
        }

        /// <summary>
        /// True only when the form type value equals 1.
        /// </summary>
        private static bool HasSingleResult(object item)
        {
            return Zenmetra.ViewModels.ThreePlTradeViewModel.GetFormMdType(item) == 1;
        }

        /// <summary>
        /// Libraries are warmed up before the logger is created, so logger creation runs after that
        /// initialization.
        /// </summary>
        static DeliveryFormFilter()
        {
            InitializeLibraries();
            Logger = App.Dashboard.MainWindowViewModel.GetLogger(AppState.ShopSyncService.GetDeclaringType(App.Dashboard.MainWindowViewModel.GetCurrentMethodInfo()));
        }

        internal static void InitializeLibraries()
        {
            Startup.Initializer.Warmup();
        }

        /// <summary>
        /// Local machine clock, unlike GetServerTime, which reads the sync session's clock.
        /// </summary>
        internal static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Resolves a numeric id to its resource string; callers cast the result to string.
        /// </summary>
        internal static object GetResourceString41(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        internal static object UnwrapValue(object value)
        {
            return ConfigAccess.AppConfigHelper.ReadConfigValue((string)value);
        }

        internal static bool IsEmptyString(object value)
        {
            // Null and empty both count as empty; a non-string argument throws
            // InvalidCastException.
            return string.IsNullOrEmpty((string)value);
        }

        internal static DateTime ParseDateTime(object value)
        {
            // Throws FormatException for text that DateTime.Parse cannot read.
            return DateTime.Parse((string)value);
        }

        internal static DateTime GetServerTime()
        {
            return Clock.SyncSession.GetLocalNow();
        }

        internal static TimeSpan GetTimeDifference(DateTime first, DateTime second)
        {
            return first - second;
        }

        /// <summary>
        /// The argument must be a List&lt;string&gt;; any other type throws InvalidCastException.
        /// </summary>
        internal static int CountItems(object list)
        {
            return ((List<string>)list).Count;
        }

        internal static bool IsBlank(object value)
        {
            // Unlike IsEmptyString, whitespace-only text also counts as blank.
            return string.IsNullOrWhiteSpace((string)value);
        }

        internal static object FormatString(object format, object args)
        {
            // args must be an object array; a mismatched placeholder count throws FormatException.
            return string.Format((string)format, (object[])args);
        }

        internal static object TrimString(object value)
        {
            return ((string)value).Trim();
        }

        internal static bool AreEqual(object first, object second)
        {
            // String equality is ordinal and case-sensitive, and two nulls compare equal.
            return (string)first == (string)second;
        }

        /// <summary>
        /// The request must be a TradesSoldGetRequest; other request types throw
        /// InvalidCastException.
        /// </summary>
        internal static void SetFields(object request, object fields)
        {
            ((Top.Api.Request.TradesSoldGetRequest)request).Fields = (string)fields;
        }

        internal static void SetType(object request, object type)
        {
            ((Top.Api.Request.TradesSoldGetRequest)request).Type = (string)type;
        }
    }
}
