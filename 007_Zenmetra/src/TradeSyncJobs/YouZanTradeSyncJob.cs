/*
 * Pulls trades for one shop and date range from the YouZan API and stores them, with their order
 * lines, in MySQL. OnStarting first asks the API for the total using a one-record page, then pages
 * through fifty trades per call, pushing each returned trade onto a concurrent queue. It sets the
 * completion flag once paging ends, whether it finished or failed. OnStopping drains that queue
 * through SaveTrade, reports progress against the API total and then posts a summary message.
 * SaveTrade writes a trade and its lines in one MySQL transaction, and SaveOrder updates, adds or
 * removes each line according to its refund state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using BindingBase;
using Clock;
using MySql.Data.MySqlClient;
using PddServices;
using RegionLookup;
using Resources2;
using Serialization;
using ShopSessions;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Services.YouZan;
using Zenmetra.ViewModels;
using StringOperations;
using TradeStatusMapping;

namespace TradeSyncJobs
{
    class YouZanTradeSyncJob : ShopSyncBase
    {
        /// <summary>
        /// Number of trades requested per API page, and the divisor in the loop that decides
        /// whether another page is needed.
        /// </summary>
        const int PageSize = 50;
        static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 从拉取订单信息队列
        /// </summary>
        readonly ConcurrentQueue<YZTrade> DownloadOrderQueue = new ConcurrentQueue<YZTrade>();

        /// <summary>
        /// 待同步订单总数
        /// </summary>
        long _runedCount = 0;

        /// <summary>
        /// 标记订单是否已拉取完毕
        /// </summary>
        bool KillDownloadOrderThread = false;

        readonly Zenmetra.BLL.Trade _tradeBll = new Zenmetra.BLL.Trade();

        readonly Zenmetra.BLL.Order _orderBll = new Zenmetra.BLL.Order();

        /// <summary>
        /// Chooses between the two summary formats in OnStopping: the second format, with this
        /// value as its extra argument, is used only when it is above zero.
        /// </summary>
        int _OnceCount;

        /// <summary>
        /// 订单处理重试次数
        /// </summary>
        int _ReTryCount;

        /// <summary>
        /// 订单处理重试上限
        /// </summary>
        int _ReTryLimit;

        /// <summary>
        /// When this is non-zero, OnStopping keeps retrying the dequeue instead of sleeping while
        /// the queue is empty.
        /// </summary>
        int DownloadOrderThreadLimit;

        internal List<string> TradeIds { get; set; }

        /// <summary>
        /// Picks the source of each order line's SellCode in SaveOrder: when true, outer_sku_id is
        /// used as is; when false, sku_id is the fallback.
        /// </summary>
        public bool AttrIsYzChecked { get; set; }

        protected override void OnStarting()
        {
            // Reset here so a run that returns early (bad seller id, missing session key, zero
            // trades) ends with the "nothing synced" summary.
            _runedCount = 0;
            LoadTrades();
            // Set only after LoadTrades returns, on every exit path, so the drain loop in
            // OnStopping can tell that no more trades will be enqueued.
            KillDownloadOrderThread = true;
        }

        private void LoadTrades()
        {
            // A seller id of zero or less stops the load before any API call and reports the same
            // message through both callbacks.
            if (GetSellerId(Login) <= 0L)
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, GetResourceString(105548)));
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, GetResourceString(105548)));
                return;
            }

            long sellerId = GetSellerId(Login);
            if (string.IsNullOrWhiteSpace(GetSessionKey(Login)))
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, GetResourceString(105616)));
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, GetResourceString(105616)));
                return;
            }

            // A page of size 1 is requested only to read total_results, which is both the progress
            // denominator and the paging limit.
            ApiResult<string> countResult = ZenmetraApiService.RetryPostLog(SyncSession.Token, sellerId, GetSessionKey(Login), FromDate, ToDate, 1, 1);
            if (!countResult.result)
            {
                var msg = string.Format(GetResourceString(95880), countResult.code, countResult.msg);
                InvokeLoginCallback(new ShopLoginEventArgs(Login, msg));
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, msg));
                return;
            }

            // The payload is decoded the same way as each full page further down; a total of zero
            // leaves the queue empty.
            YZTradesResult countTrades = PayloadDecoder.DeserializePayload<YZTradesResult>(countResult.data);
            if (countTrades.response.total_results == 0)
                return;

            bool isMore = true;
            int pageNo = 1;
            _runedCount = countTrades.response.total_results;
            // Paging stops when total_results is not above pageNo × 50. With 120 trades, page 1
            // gives 120 > 50, page 2 gives 120 > 100, and page 3 gives 120 > 150, which is false,
            // so three pages are fetched.
            while (isMore)
            {
                try
                {
                    ApiResult<string> pageResult = ZenmetraApiService.RetryPostLog(SyncSession.Token, sellerId, GetSessionKey(Login), FromDate, ToDate, pageNo, PageSize);
                    if (!pageResult.result)
                    {
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format(GetResourceString(95910), pageResult.code, pageResult.msg)));
                        logger.InfoFormat(GetResourceString(95910), pageResult.code, pageResult.msg);
                        return;
                    }

                    // An empty payload or an empty trade list also ends paging early, even if the
                    // reported total suggests more pages.
                    if (string.IsNullOrEmpty(pageResult.data))
                        return;

                    YZTradesResult pageTrades = PayloadDecoder.DeserializePayload<YZTradesResult>(pageResult.data);
                    if (pageTrades.response.trades == null || pageTrades.response.trades.Count == 0)
                        return;

                    foreach (YZTrade yzTrade in pageTrades.response.trades)
                    {
                        DownloadOrderQueue.Enqueue(yzTrade);
                    }

                    isMore = countTrades.response.total_results > pageNo * PageSize;
                    pageNo++;
                }
                catch (Exception ex)
                {
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format(GetResourceString(95938), ex.Message)));
                    logger.InfoFormat(GetResourceString(95938), ex);
                    return;
                }
            }
        }

        protected override void OnStopping()
        {
            int index = 1;
            try
            {
                // Keeps running until loading has finished and the queue is empty. Trades enqueued
                // before the flag is set are still drained afterwards.
                while (!KillDownloadOrderThread || DownloadOrderQueue.Count != 0)
                {
                    // When the queue is empty, the loop posts a waiting message and sleeps 1.5
                    // seconds, so it does not spin while the loader is still fetching.
                    if (DownloadOrderQueue.Count != 0 || DownloadOrderThreadLimit != 0)
                    {
                        YZTrade yzTrade;
                        if (DownloadOrderQueue.TryDequeue(out yzTrade))
                        {
                            SaveTrade(yzTrade);
                            // index counts only dequeued trades, so the progress reads as "n of
                            // total", with the total taken from the API.
                            var progress = string.Format(GetResourceString(85950), index, _runedCount);
                            InvokeLoginCallback(new ShopLoginEventArgs(Login, GetResourceString(85980) + progress));
                            index++;
                        }
                        continue;
                    }

                    InvokeLoginCallback(new ShopLoginEventArgs(Login, GetResourceString(85884)));
                    Thread.Sleep(1500);
                }

                string msg;
                // The summary depends on the total found: none, a plain count, or a count with
                // _OnceCount added.
                if (_runedCount <= 0L)
                {
                    msg = GetResourceString(85844);
                }
                else if (_OnceCount <= 0)
                {
                    msg = string.Format(GetResourceString(85806), _runedCount);
                }
                else
                {
                    msg = string.Format(GetResourceString(85738), _runedCount, _OnceCount);
                }
                InvokeShopChanged(new ShopLoginEventArgs(Login, msg));
            }
            catch (Exception ex)
            {
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, GetResourceString(85998)));
                logger.Error(GetResourceString(105684) + ex);
            }
        }

        /// <summary>
        /// Saves one API trade. A trade whose status matches resource string 82842 only deletes any
        /// stored copy; any other trade is inserted or updated with its order lines. Failures are
        /// retried by calling this method again.
        /// </summary>
        private void SaveTrade(YZTrade c)
        {
            if (c == null)
                return;

            try
            {
                string tradeNo = c.tid;
                // A trade without a tid is logged and skipped, because the stored record is looked
                // up and matched by this number.
                if (string.IsNullOrEmpty(tradeNo))
                {
                    logger.Error(GetResourceString(105752));
                    return;
                }

                // The lookup is scoped to the current shop, so the same tid stored for another
                // shop counts as a new trade here.
                TradeInfo trade = _tradeBll.GetByTradeNo(GetShopId(Login), tradeNo);
                if (c.status.Equals(GetResourceString(82842)))
                {
                    if (trade != null)
                    {
                        _tradeBll.Delete(trade.TradeId);
                    }
                    return;
                }

                bool isNew;
                if (trade == null)
                {
                    isNew = true;
                    var newTrade = new TradeInfo();
                    newTrade.ShopType = GetShopType(Login);
                    newTrade.ShopIdent = GetShopIdent(Login);
                    newTrade.ShopId = GetShopId(Login);
                    trade = newTrade;
                }
                else
                {
                    isNew = false;
                }

                // Empty date strings map to ConstInfo.MySqlMaxDate instead of a null value.
                // Non-empty strings go through DateTime.Parse, which throws on bad text and sends
                // the trade into the retry path.
                trade.PayTime = string.IsNullOrEmpty(c.pay_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(c.pay_time);
                trade.Visible = true;
                trade.TradeNo = tradeNo;
                // fans_info is dereferenced directly; only the nickname inside it is
                // null-coalesced.
                trade.BuyerIdent = SanitizeNickname(c.fans_info.fans_nickname ?? "");
                trade.BuyerName = c.receiver_name ?? "";
                trade.Type = c.type;
                trade.TypeDesc = TradeCodeMapper.GetRefundReasonText(c.type);
                trade.PostFee = c.post_fee;
                trade.PayFeePoint = 0d;
                trade.TotalCash = c.payment;
                // The buyer's payment fills the total cash, the paid total and SellerRecvRefund
                // alike.
                trade.PayFeeTotal = c.payment;
                trade.SellerRecvRefund = c.payment;
                trade.State = c.status;
                trade.StateInt = (int)TradeCodeMapper.ParseTradeStatus(c.status);
                trade.StateDesc = c.status_str;
                // The remark is cut to 255 characters before two resource-defined substrings are
                // removed, so the stored text can end up shorter than 255.
                trade.BuyerRemark = TextHelpers.TruncateText(c.buyer_message ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");
                trade.ReceiverName = c.receiver_name ?? "";
                trade.ReceiverMobile = c.receiver_mobile ?? "";
                trade.CreateTime = string.IsNullOrEmpty(c.created) ? ConstInfo.MySqlMaxDate : DateTime.Parse(c.created);
                trade.EndTime = ConstInfo.MySqlMaxDate;
                trade.ConsignTime = string.IsNullOrEmpty(c.consign_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(c.consign_time);
                trade.SellerRemark = TextHelpers.TruncateText(c.trade_memo ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");
                trade.TransportType = c.shipping_type;
                trade.InvoiceTitle = "";
                trade.InvoiceContent = "";
                trade.ReceiverZip = "";
                // Receiver state is not null-coalesced, unlike the name and mobile fields above
                // it.
                trade.ReceiverState = c.receiver_state.Replace(GetResourceString(19482), "");
                trade.ReceiverCity = c.receiver_city;
                trade.ReceiverDistrict = c.receiver_district;
                trade.ReceiverAddress = c.receiver_address;
                trade.CodFee = 0d;
                trade.LastUpdateTime = string.IsNullOrEmpty(c.update_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(c.update_time);
                trade.CodStatus = "";
                // The region id is resolved from the cleaned state together with city and
                // district, so it is resolved only after the state has been cleaned.
                trade.RegionId = RegionResolver.ResolveRegionIdFiltered(trade.ReceiverState, trade.ReceiverCity, trade.ReceiverDistrict);
                trade.RefundStatus = (int)TradeCodeMapper.ParseRefundType(c.refund_state);

                string goodsTitle = "";
                int goodsAmount = 0;
                double discountFee = 0d;
                // Each line's title is followed by the separator string, its quantity is added to
                // goodsAmount and its discount to discountFee. Two lines with quantities 2 and 3
                // give a GoodsAmount of 5.
                foreach (YZOrder yzOrder in c.orders)
                {
                    goodsTitle = goodsTitle + (yzOrder.title + GetResourceString(74548));
                    goodsAmount += yzOrder.num;
                    discountFee += yzOrder.discount_fee;
                }

                trade.GoodsMoney = c.total_fee;
                if (goodsTitle.Length > 0)
                {
                    // Drops the last character of the joined titles, the one that follows the
                    // final title.
                    goodsTitle = goodsTitle.Substring(0, goodsTitle.Length - 1);
                }
                trade.GoodsAmount = goodsAmount;
                trade.DiscountFee = discountFee;
                trade.GoodsTitle = TextHelpers.TruncateText(goodsTitle, 255, true);
                trade.OrderTaker = "";
                const int sellerFlag = 206;
                trade.ComboInfo = "";

                using (MySqlTransaction transaction = DbAccess.GetDbTransaction())
                {
                    try
                    {
                        // Mapped state 3 or 5 marks both bills as status 2 and shipping as 1.
                        // Every other state resets all three to 0, including on an update of a
                        // stored trade.
                        if (trade.StateInt == 3 || trade.StateInt == 5)
                        {
                            trade.DlyBillStatus = 2;
                            trade.ShipBillStatus = 2;
                            trade.ShipStatus = 1;
                        }
                        else
                        {
                            trade.DlyBillStatus = 0;
                            trade.ShipBillStatus = 0;
                            trade.ShipStatus = 0;
                        }

                        if (isNew)
                        {
                            trade.SellerFlag = sellerFlag;
                            // The new id from Add is written back to the trade so the order lines
                            // below are linked to it.
                            int tradeId = _tradeBll.Add(trade, transaction);
                            trade.TradeId = tradeId;
                        }
                        else
                        {
                            trade.SellerFlag = sellerFlag;
                            _tradeBll.Update(trade, transaction);
                        }

                        foreach (YZOrder yzOrder in c.orders)
                        {
                            SaveOrder(yzOrder, trade.TradeId, transaction);
                        }

                        // The trade and all of its lines are committed together. If anything
                        // throws before this point, the transaction is not committed and the catch
                        // below handles the failure. The connection is closed in the finally block
                        // either way.
                        transaction.Commit();
                    }
                    finally
                    {
                        transaction.Connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // _ReTryCount is shared across trades and reset only when it goes above
                // _ReTryLimit, so a later trade starts with whatever count earlier failures left
                // behind.
                _ReTryCount++;
                if (_ReTryCount > _ReTryLimit)
                {
                    _ReTryCount = 0;
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetResourceString(86286), c.tid, ex.Message)));
                }
                else
                {
                    // Waits two seconds, reports the attempt number and retries through recursion.
                    // The log call below still runs for each failed attempt, once the nested call
                    // returns.
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetResourceString(86326), c.tid, _ReTryCount)));
                    SaveTrade(c);
                }
                logger.ErrorFormat(GetResourceString(96216), c.tid ?? "", ex);
            }
        }

        private void SaveOrder(YZOrder c, int tradeId, MySqlTransaction transaction)
        {
            var order = new OrderInfo();
            order.TradeId = tradeId;
            order.OriginalName = c.title ?? "";
            order.ItemName = c.title ?? "";
            order.DealPrice = c.price;
            order.DealCount = c.num;
            order.StockCode = c.item_id;
            order.StockAttr = c.sku_properties_name ?? "";
            // Example: with the flag off, an empty or whitespace outer_sku_id falls back to
            // sku_id. With the flag on, it is stored even when it is empty.
            if (!AttrIsYzChecked)
            {
                order.SellCode = string.IsNullOrWhiteSpace(c.outer_sku_id) ? c.sku_id : c.outer_sku_id;
            }
            else
            {
                order.SellCode = c.outer_sku_id;
            }
            order.ItemCode = c.item_id ?? "";
            order.OrderNo = c.oid;
            order.DiscountFee = c.discount_fee;
            order.GoodsPicUrl = c.pic_path;

            // A line is matched by trade id and order number inside the same transaction, so lines
            // added earlier for this trade are visible here.
            OrderInfo existing = _orderBll.GetBy(tradeId, order.OrderNo, transaction);
            if (existing != null)
            {
                // A line whose refund state matches resource 105828 removes the stored line; any
                // other state overwrites it, keeping the stored OrderId.
                if (!c.item_refund_state.Equals(GetResourceString(105828)))
                {
                    order.OrderId = existing.OrderId;
                    _orderBll.Update(order, transaction);
                }
                else
                {
                    _orderBll.Delete(existing.OrderId);
                }
            }
            else if (!c.item_refund_state.Equals(GetResourceString(105828)))
            {
                _orderBll.Add(order, transaction);
            }
        }

        /// <summary>
        /// Replaces each UTF-16 code unit above 50000 with '*'. 'A' (65) is kept, while an emoji
        /// stored as a surrogate pair (each half at 55296 or above) becomes "**".
        /// </summary>
        private string SanitizeNickname(string text)
        {
            var stringBuilder = new StringBuilder();
            foreach (char ch in text)
            {
                stringBuilder.Append(ch <= 50000 ? ch : '*');
            }
            return stringBuilder.ToString();
        }

        private static string GetResourceString(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// The login object is cast to ShopInfo here, while GetSessionKey casts it to LoginInfo;
        /// passing an object of another type throws InvalidCastException.
        /// </summary>
        private static long GetSellerId(object shop)
        {
            return ((ShopInfo)shop).SellerIdV2;
        }

        private static string GetSessionKey(object login)
        {
            return ((LoginInfo)login).SessionKey;
        }

        private static int GetShopId(object shop)
        {
            return ((ShopInfo)shop).ShopId;
        }

        private static string GetShopType(object shop)
        {
            return ((ShopInfo)shop).ShopType;
        }

        private static string GetShopIdent(object shop)
        {
            return ((ShopInfo)shop).ShopIdent;
        }
    }
}
