/*
 * Maps one order line of a platform trade into a stored order row within a MySQL transaction the
 * caller supplies, and reports progress and completion of a background search worker.
 * SaveOrderDetails fills an OrderInfo from the Order, taking the item name from
 * ResolveCachedGoodsField, which caches short names in the shared pageCache. Depending on the
 * trade's status key, it either deletes the order row and any gift rows no longer tied to a
 * promotion, or inserts or updates the row through the shared currentOrder. The two worker
 * handlers only set the bound PValue and Text properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MySql.Data.MySqlClient;
using Zenmetra.Models;
using Top.Api.Domain;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 根据淘宝交易单号查询交易的视图模型
    /// </summary>
    public partial class SearchTradeForTradeNoViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Runs once for the type, so the shared logger is set before any instance uses it.
        /// </summary>
        static SearchTradeForTradeNoViewModel()
        {
            logger = log4net.LogManager.GetLogger
                (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// 根据商品编号获取商品名称，结果会被缓存
        /// </summary>
        /// <param name="num_iid"></param>
        /// <returns></returns>
        private string ResolveCachedGoodsField(string num_iid)
        {
            string goodsName;
            // A found short name is cached, but a missing goods record is not, so each later call
            // for that id queries the store again and returns an empty string.
            if (pageCache.ContainsKey(num_iid))
            {
                goodsName = pageCache[num_iid].ToString();
            }
            else
            {
                Zenmetra.BLL.Goods goods = new Zenmetra.BLL.Goods();
                GoodsInfo goodsInfo = goods.GetModel(SelectShopItem.ShopId, num_iid);
                if (goodsInfo != null)
                {
                    pageCache.Add(num_iid, goodsInfo.ShortName);
                    goodsName = goodsInfo.ShortName;
                }
                else
                {
                    goodsName = string.Empty;
                }
            }
            return goodsName;
        }

        /// <summary>
        /// 保存订单信息
        /// </summary>
        /// <param name="trade"></param>
        /// <param name="item"></param>
        /// <param name="zenmetraTrade"></param>
        /// <param name="mySqlTransaction"></param>
        private void SaveOrderDetails(Trade trade, Order item, TradeInfo zenmetraTrade, MySqlTransaction mySqlTransaction)
        {
            int trade_id = zenmetraTrade.TradeId;
            OrderInfo orderInfo = new OrderInfo();
            orderInfo.TradeId = trade_id;
            orderInfo.OriginalName = item.Title;
            // When the name is found, the second call is answered from pageCache; an empty result
            // falls back to the raw title.
            orderInfo.ItemName = ResolveCachedGoodsField(item.NumIid.ToString()) != string.Empty
                ? ResolveCachedGoodsField(item.NumIid.ToString())
                : item.Title;
            orderInfo.DealPrice = string.IsNullOrEmpty(item.Price) ? 0d : Convert.ToDouble(item.Price);
            orderInfo.DealCount = (int)item.Num;
            // Uses the SKU outer id unless it is empty or equals the resource value, in which case
            // the item's outer id is used.
            orderInfo.StockCode = string.IsNullOrEmpty(item.OuterSkuId) || item.OuterSkuId == Resources2.ResourceLookup.GetString2(158332)
                ? item.OuterIid
                : item.OuterSkuId;
            orderInfo.SellCode = orderInfo.StockCode;
            orderInfo.ItemMeal = item.ItemMealName;
            orderInfo.Status = item.Status;
            orderInfo.ItemCode = item.NumIid.ToString();
            orderInfo.OrderNo = item.Oid.ToString();
            orderInfo.RefundState = item.RefundStatus;
            string skuPropertiesName = item.SkuPropertiesName;
            orderInfo.StockAttr = skuPropertiesName;

            // For this status key the order is removed instead of saved, and the method returns
            // without any insert or update.
            if (ObjectUtils.StatusResolver.GetTradeStatusKey(trade, item) == Resources2.ResourceLookup.GetString2(82870))
            {
                currentOrder.DeleteBy(trade_id, item.Oid.ToString(), mySqlTransaction);

                //删除不再属于任何促销的赠品订单
                List<OrderInfo> orderInfos = currentOrder.GetModelList(string.Format(Resources2.ResourceLookup.GetString2(158458), trade_id));
                // The order row has already been deleted at this point, so a null list only skips
                // the gift cleanup.
                if (orderInfos == null)
                    return;
                // A listed row survives if any promotion with a gift name has a PromotionId equal
                // to its OrderNo, or an MD5 of the gift name equal to it; with no promotion
                // details, every listed row is deleted.
                foreach (var giftOrder in orderInfos)
                {
                    bool isIn = false;
                    if (trade.PromotionDetails != null && trade.PromotionDetails.Count > 0)
                    {
                        foreach (var promotionDetail in trade.PromotionDetails)
                        {
                            if (string.IsNullOrEmpty(promotionDetail.GiftItemName))
                                continue;
                            if (promotionDetail.PromotionId == giftOrder.OrderNo
                                || (string)global::StringOperations.TextHelpers.ComputeMd5Hash(promotionDetail.GiftItemName) == giftOrder.OrderNo)
                            {
                                isIn = true;
                                break;
                            }
                        }
                    }

                    if (!isIn)
                        currentOrder.DeleteBy(trade_id, giftOrder.OrderNo, mySqlTransaction);
                }
                return;
            }

            // An empty fee string leaves the OrderInfo default in place.
            if (!string.IsNullOrEmpty(item.DiscountFee))
                orderInfo.DiscountFee = Convert.ToDouble(item.DiscountFee);
            if (!string.IsNullOrEmpty(item.AdjustFee))
                orderInfo.AdjustPrice = Convert.ToDouble(item.AdjustFee);
            // The resource suffix is appended only when a picture path exists; otherwise the URL
            // is empty.
            orderInfo.GoodsPicUrl = string.IsNullOrEmpty(item.PicPath) ? "" : item.PicPath + Resources2.ResourceLookup.GetString2(158524);

            OrderInfo oldOrderInfo = currentOrder.GetBy(trade_id, orderInfo.OrderNo, mySqlTransaction);
            if (oldOrderInfo == null)
            {
                currentOrder.Add(orderInfo, mySqlTransaction);
                return;
            }

            // The old StockAttr is passed on before Update overwrites it, and only for trades
            // whose MergedId is above zero.
            if (skuPropertiesName != oldOrderInfo.StockAttr && zenmetraTrade.MergedId > 0)
            {
                Packages.PackageCatalog.SavePackageItems(zenmetraTrade.MergedId, zenmetraTrade.TradeId, zenmetraTrade.TradeNo,
                    oldOrderInfo.OrderId, oldOrderInfo.OrderNo, oldOrderInfo.StockAttr, skuPropertiesName, null);
            }
            // Keeping the stored OrderId makes the update replace the existing row instead of
            // creating another.
            orderInfo.OrderId = oldOrderInfo.OrderId;
            currentOrder.Update(orderInfo, mySqlTransaction);
        }


        /// <summary>
        /// 遍历查询订单进度条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Adds one to the reported percentage, so a report of 0 shows as 1; UserState must be
            // non-null or ToString throws.
            PValue = e.ProgressPercentage + 1;
            Text = e.UserState.ToString();
        }

        /// <summary>
        /// 遍历查询订单结束
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Summarises page counters and the count of collected responses; e.Error and
            // e.Cancelled are not examined.
            Text = string.Format("查询进度{0}/{1},成功{2}条", currentPage, pageOffset, _tradeFullinfoGetResponses.Count);
        }
    }
}
