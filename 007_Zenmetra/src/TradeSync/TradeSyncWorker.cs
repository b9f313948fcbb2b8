/*
 * Fetches a shop's sold trades for FromDate to ToDate from YLApiService page by page, then saves
 * them and their line items through the Zenmetra.BLL Trade and Order classes. OnStarting runs
 * UpdateShopInfo, which decodes each page, replaces refunded trades with their full detail and
 * queues them, and then sets _taskSuccess. OnStopping drains that queue and calls InsertTrade for
 * each trade. InsertTrade inserts, updates, deletes or skips the stored trade, then writes its
 * lines through AddOrderByTrade in one transaction. The fetch and the save each pause 2 seconds
 * after a failure and retry until failures exceed _maxTaskRetryTime.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using BindingBase;
using log4net;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using RegionLookup;
using Resources2;
using Serialization;
using ShopSessions;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Services.YL;
using StringOperations;
using TradeStatusLookup;

namespace TradeSync
{
    internal class TradeSyncWorker : ShopSyncBase
    {
        /// <summary>
        /// Number of trades requested per page from GetTrdesSoldGetV2.
        /// </summary>
        private const int PageSize = 20;
        private static readonly ILog _logger;
        /// <summary>
        /// UpdateShopInfo fills this queue and OnStopping empties it. OnStopping keeps polling
        /// while _taskSuccess is still false, so a thread-safe queue is used.
        /// </summary>
        private readonly ConcurrentQueue<TradesItem> _tradeQueue = new ConcurrentQueue<TradesItem>();
        private int _processCount;
        /// <summary>
        /// Counts every trade listed by the fetch, including ones later dropped as closed. It is
        /// the total shown in progress and summary messages.
        /// </summary>
        private long _dateBlock;
        /// <summary>
        /// Set in OnStarting once UpdateShopInfo returns, whether the fetch finished or gave up.
        /// OnStopping keeps waiting while it is false.
        /// </summary>
        private bool _taskSuccess;
        private Zenmetra.BLL.Trade _trade = new Zenmetra.BLL.Trade();
        private Zenmetra.BLL.Order _order = new Zenmetra.BLL.Order();
        /// <summary>
        /// Counts trades with status TRADE_CLOSED_BY_TAOBAO that InsertTrade discarded. It is
        /// reported in the final summary.
        /// </summary>
        private int _processNullCount;
        /// <summary>
        /// Consecutive save failures for the current trade. OnStopping resets it before each trade,
        /// so each trade gets its own retry budget.
        /// </summary>
        private int _processExceptionCount;
        /// <summary>
        /// Shared limit: a loop gives up once its failure count goes above 3, which means on the
        /// fourth failure.
        /// </summary>
        private int _maxTaskRetryTime = 3;
        private int _pageNumber;
        private bool _iOnUpdateIng;
        private bool _stopGatherOrder;

        /// <summary>
        /// When true, InsertTrade rewrites an existing trade even if its modified time equals the
        /// stored LastUpdateTime.
        /// </summary>
        internal bool IsForceUpdate
        {
            get { return _stopGatherOrder; }
            set { _stopGatherOrder = value; }
        }

        protected override void OnStarting()
        {
            // The whole fetch runs before _taskSuccess is set, so all pages are queued or
            // abandoned by then.
            UpdateShopInfo();
            _taskSuccess = true;
        }

        private static string LookupString(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Removes the payload encoding and then parses the JSON. NullValueHandling.Ignore leaves
        /// properties at their defaults when the JSON holds null.
        /// </summary>
        private Result DeserializeObjResult(string res)
        {
            string strRes = PayloadDecoder.Decode(res);

            var setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.DeserializeObject<Result>(strRes, setting);
        }

        /// <summary>
        /// Same decoding as DeserializeObjResult, applied to the full-detail response for one
        /// trade.
        /// </summary>
        private FullResult DeserializeObjFullResult(string res)
        {
            string strRes = PayloadDecoder.Decode(res);

            var setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.DeserializeObject<FullResult>(strRes, setting);
        }

        private void UpdateShopInfo()
        {
            bool hasMore = true;
            // Starts at 1 and goes up by one after each page that succeeds. It is sent with
            // PageSize, so it works as the 1-based page index.
            var modified_start_date = 1;

            // Never reset after a successful page, so the retry limit covers failures across the
            // whole fetch, not per page.
            int errorCount = 0;
            while (hasMore)
                try
                {
                    InvokeLoginCallback(new ShopLoginEventArgs(Login,
                        string.Format("Current UpdateShopInfo Step 1: {0}", modified_start_date)));
                    var customerCode = Login.CustomerCode;
                    var startTime = Zenmetra.Utility.Extensions.Ext_ToTimestamp(FromDate).ToString();
                    var endTime = Zenmetra.Utility.Extensions.Ext_ToTimestamp(ToDate).ToString();
                    var res = YLApiService.GetTrdesSoldGetV2(customerCode, startTime, endTime,
                        modified_start_date, PageSize);
                    // A Rsp that does not match throws into the catch below. It counts as one
                    // failure, and the same page is requested again.
                    if (res.Rsp.Equals(LookupString(90620)) == false)
                        throw new Exception(string.Format("Step: 2, CheckFail {0}",
                            res.Data));

                    // A blank Data ends the fetch; the return leaves the loop without processing
                    // anything further.
                    if (string.IsNullOrWhiteSpace(res.Data) == true)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login,
                            string.Format("Current UpdateShopInfo Step 3:当前没数据, 起始时间{0}, {1}", FromDate,
                                ToDate)));
                        hasMore = false;
                        return;
                    }

                    var trdes = DeserializeObjResult(res.Data);
                    // has_next from the decoded page decides whether another page is requested.
                    hasMore = trdes.data.has_next;

                    foreach (var item0 in trdes.data.trades)
                    {
                        _dateBlock++;

                        var item = item0;
                        // When has_refund matches this resource value, the trade is fetched again
                        // in full. The list version is kept unless the detail call's status
                        // matches the expected value.
                        if (item0.has_refund.Equals(LookupString(24776)))
                        {
                            //获取交易详情
                            res = YLApiService.GetTrdesFullInfoGetV2(Login.CustomerCode, item0.tid);

                            var fullRes = DeserializeObjFullResult(res.Data);
                            if (fullRes.status.Equals(LookupString(83422)))
                                item = fullRes.data;
                        }

                        //将抓取正常的订单暂存队列后统一处理
                        _tradeQueue.Enqueue(item);
                    }

                    // Reached only after the whole page is queued. After an exception it is
                    // skipped, so the retry asks for the same page.
                    modified_start_date++;
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Concat("统一交易平台UpdateShopInfo异常:", ex.ToString()));
                    InvokeLoginCallback(new ShopLoginEventArgs(Login,
                        string.Format(LookupString(85662), modified_start_date, ex.Message)));
                    errorCount++;
                    // For example, a fourth failure gives errorCount 4, which is above 3. The
                    // fetch reports through InvokeTradeListHandler and stops, and trades already
                    // queued remain for OnStopping.
                    if (errorCount > _maxTaskRetryTime)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login,
                            string.Format(LookupString(102982), modified_start_date, errorCount)));
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, ex.Message));
                        return;
                    }

                    // Pause before retrying the same page.
                    Thread.Sleep(2000);
                }
        }

        protected override void OnStopping()
        {
            int index = 1;
            try
            {
                while (true)
                {
                    // Draining continues while the fetch has not finished or trades remain queued.
                    bool more = !_taskSuccess || _tradeQueue.Count != 0;
                    if (more == false)
                    {
                        string res = "";
                        // Picks one of three summaries. For example, with no trades fetched the
                        // first is used. With 45 fetched and 0 closed, the second gets 45. With 45
                        // fetched and 3 closed, the third gets 45 and 3.
                        if (_dateBlock <= 0)
                            res = LookupString(85844);
                        else if (_processNullCount <= 0)
                            res = string.Format(LookupString(85806), _dateBlock);
                        else
                            res = string.Format(LookupString(85738), _dateBlock, _processNullCount);

                        InvokeShopChanged(new ShopLoginEventArgs(Login, res));
                        return;
                    }

                    // The queue is empty but the fetch is still running: report waiting and poll
                    // again after 1.5 seconds.
                    if (_tradeQueue.Count == 0 && _pageNumber == 0)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, LookupString(85884)));
                        Thread.Sleep(1500);
                        continue;
                    }

                    TradesItem item;
                    // Loops again without saving when another consumer took the item first.
                    if (!_tradeQueue.TryDequeue(out item))
                        continue;

                    _processExceptionCount = 0;
                    InsertTrade(item);
                    // Progress reads as the running index against _dateBlock, the number of trades
                    // fetched.
                    var message = string.Format(LookupString(85950), index, _dateBlock);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, LookupString(85980) + message));
                    index++;
                }
            }
            catch (Exception ex)
            {
                // Only exceptions that escape InsertTrade land here. Draining stops, and any
                // trades still queued are left unsaved.
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupString(85998)));
                _logger.Error(string.Concat(LookupString(95354), ex));
            }
        }

        private void InsertTrade(TradesItem deItem)
        {
            if (deItem == null) return;
            // The local flag means "insert a new row". This differs from the IsForceUpdate
            // property, which only bypasses the unchanged check.
            var isForceUpdate = false;
            try
            {
                string tradeNo = deItem.tid;
                if (string.IsNullOrEmpty(tradeNo))
                {
                    _logger.Error(string.Format("Current Trade Step 1: {0}", deItem.status));
                    return;
                }

                TradeInfo tradeInfo =
                    _trade.GetByTradeNo(Login.ShopId, tradeNo);

                // Closed trades are not saved. A stored copy is deleted outside any transaction
                // and the trade is counted in _processNullCount.
                if (deItem.status == "TRADE_CLOSED_BY_TAOBAO")
                {
                    _processNullCount++;

                    if (tradeInfo != null)
                        _trade.Delete(tradeInfo.TradeId);

                    return;
                }

                //订单信息
                if (tradeInfo == null)
                {
                    // No stored trade exists, so a new record is built for this shop and later
                    // inserted through _trade.Add.
                    isForceUpdate = true;
                    tradeInfo = new TradeInfo();
                    tradeInfo.ShopType = Login.ShopType;
                    tradeInfo.ShopIdent = Login.ShopIdent;
                    tradeInfo.ShopId = Login.ShopId;
                }
                else
                {
                    if (IsForceUpdate == false)
                    {
                        // A missing modified value is compared as ConstInfo.MySqlMaxDate, the same
                        // value written to LastUpdateTime for it below.
                        var modifyTime =
                            string.IsNullOrEmpty(deItem.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(deItem.modified);
                        // Unchanged trade: only make it visible again if it was hidden, then skip
                        // all other writes, including line items.
                        if (tradeInfo.LastUpdateTime.Equals(modifyTime))
                        {
                            if (!tradeInfo.Visible)
                            {
                                tradeInfo.Visible = true;
                                _trade.Update(tradeInfo);
                            }

                            return;
                        }
                    }

                    isForceUpdate = false;
                }

                // PayTime comes from the first payment only. With no payments, an existing trade
                // keeps its stored PayTime.
                if (deItem.payments != null && deItem.payments.Count > 0)
                {
                    var temp = deItem.payments[0];
                    tradeInfo.PayTime = DateTime.Parse(temp.pay_time);
                }

                tradeInfo.Visible = true;
                tradeInfo.TradeNo = tradeNo;
                tradeInfo.BuyerIdent = deItem.receiver.receiver_name ?? "";
                tradeInfo.BuyerName = deItem.receiver.receiver_name ?? "";
                tradeInfo.Type = deItem.trade_type ?? "B2C";
                tradeInfo.TypeDesc = TradeStatusResolver.NormalizeStatusText(tradeInfo.Type);

                tradeInfo.PostFee = string.IsNullOrEmpty(deItem.shipping_fee) ? 0.00 : double.Parse(deItem.shipping_fee);

                tradeInfo.PayFeePoint = 0.00;
                tradeInfo.TotalCash = string.IsNullOrEmpty(deItem.total_goods_fee) ? 0.00 : Convert.ToDouble(deItem.total_goods_fee);
                tradeInfo.PayFeeTotal =
                    string.IsNullOrEmpty(deItem.total_trade_fee) ? 0.00 : Convert.ToDouble(deItem.total_trade_fee);
                tradeInfo.SellerRecvRefund =
                    string.IsNullOrEmpty(deItem.total_trade_fee) ? 0.00 : Convert.ToDouble(deItem.total_trade_fee);

                tradeInfo.State = deItem.status;
                tradeInfo.StateInt = (int) TradeStatusResolver.ResolveTradesItemStatus(deItem);
                tradeInfo.StateDesc = TradeStatusResolver.GetTradesItemLabel(deItem);
                // The remark is truncated to 255 before two resource strings are removed, so the
                // result can be shorter than 255.
                tradeInfo.BuyerRemark = TextHelpers.TruncateText(deItem.buyer_memo ?? "", 255, true)
                    .Replace(LookupString(60364), "")
                    .Replace(LookupString(60370), "");

                tradeInfo.ReceiverName = deItem.receiver.receiver_name ?? "";
                // Overwrites the PostFee set above with the raw shipping_fee, treating null as 0.
                tradeInfo.PostFee = double.Parse(deItem.shipping_fee ?? "0");
                tradeInfo.ReceiverPhone = deItem.receiver.receiver_phone;
                tradeInfo.ReceiverMobile = deItem.receiver.receiver_mobile;

                tradeInfo.CreateTime = string.IsNullOrEmpty(deItem.created)
                    ? ConstInfo.MySqlMaxDate
                    : DateTime.Parse(deItem.created);
                tradeInfo.EndTime = string.IsNullOrEmpty(deItem.end_time)
                    ? ConstInfo.MySqlMaxDate
                    : DateTime.Parse(deItem.end_time); //交易结束时间
                tradeInfo.ConsignTime = string.IsNullOrEmpty(deItem.consign_time)
                    ? ConstInfo.MySqlMaxDate
                    : DateTime.Parse(deItem.consign_time); //卖家发货时间
                tradeInfo.SellerRemark = deItem.supplier_memo;
                tradeInfo.TransportType = "";
                tradeInfo.InvoiceTitle = "";
                tradeInfo.InvoiceContent = "";
                tradeInfo.ReceiverZip = deItem.receiver.receiver_zip ?? "";
                tradeInfo.ReceiverState =
                    RegionResolver.NormalizeRegionCode(deItem.receiver.receiver_state ?? "");
                tradeInfo.ReceiverCity = deItem.receiver.receiver_city ?? "";
                tradeInfo.ReceiverDistrict = deItem.receiver.receiver_district ?? "";
                tradeInfo.ReceiverAddress = deItem.receiver.receiver_address ?? "";
                tradeInfo.CodFee = 0.00;
                // Storing the source's modified time lets a later pass skip this trade while it
                // stays unchanged.
                tradeInfo.LastUpdateTime = string.IsNullOrEmpty(deItem.modified)
                    ? ConstInfo.MySqlMaxDate
                    : DateTime.Parse(deItem.modified);
                tradeInfo.CodStatus = "";

                // Uses the normalized state code set above together with city and district.
                tradeInfo.RegionId = RegionResolver.ResolveRegionId(tradeInfo.ReceiverState, tradeInfo.ReceiverCity,
                    tradeInfo.ReceiverDistrict);
                // Uses the same has_refund value that triggers the full-detail fetch in
                // UpdateShopInfo.
                tradeInfo.RefundStatus = deItem.has_refund == LookupString(24776) ? 1 : 0;

                var blogs = "";
                int totalCount = 0;
                double totalMoney = 0.00;
                double totalDiscount = 0.00;
                // Sums sale_price times num per line. For example, lines ("10.5", num 2)
                // and ("4", num 1) give GoodsMoney 25 and GoodsAmount 3. DiscountFee is the sum
                // of the lines' adjust_price.
                foreach (var order in deItem.order_items)
                {
                    blogs = blogs + (order.title + LookupString(74548));
                    totalCount += order.num;
                    var tempCash = string.IsNullOrEmpty(order.sale_price)
                        ? 0.00
                        : Convert.ToDouble(order.sale_price);
                    totalMoney += tempCash * order.num;
                    totalDiscount += string.IsNullOrEmpty(order.adjust_price)
                        ? 0.00
                        : Convert.ToDouble(order.adjust_price);
                }

                tradeInfo.GoodsMoney = totalMoney;
                // Removes the final character of the joined titles, which is the end of the
                // separator the loop appended last.
                if (blogs.Length > 0) blogs = blogs.Substring(0, blogs.Length - 1);
                tradeInfo.GoodsAmount = totalCount;
                tradeInfo.DiscountFee = totalDiscount;
                tradeInfo.GoodsTitle = TextHelpers.TruncateText(blogs, 255, true);

                // For example, with prefix "[" and suffix "]", the remark "x[A7]y" gives a start
                // of 1+1=2 and an end of 4, so OrderTaker is "A7". A missing prefix gives -1 and
                // OrderTaker becomes "". An unset prefix starts at 0, and an unset suffix ends at
                // the remark length.
                if (IsOrderTakerFiltered && (OrderPrefix.Length > 0 || OrderSuffix.Length > 0))
                {
                    var sellerRemark = tradeInfo.SellerRemark ?? "";
                    var indexStart = 0;
                    var indexEnd = sellerRemark.Length;
                    if (OrderPrefix.Length > 0)
                    {
                        indexStart = sellerRemark.IndexOf(OrderPrefix);
                        if (indexStart > -1)
                            indexStart += OrderPrefix.Length;
                    }

                    if (OrderSuffix.Length > 0)
                        indexEnd = sellerRemark.LastIndexOf(OrderSuffix);

                    if (indexStart > -1 && indexEnd > -1 && indexStart < indexEnd)
                    {
                        tradeInfo.OrderTaker = sellerRemark.Substring(indexStart,
                            indexEnd - indexStart);
                        if (!string.IsNullOrEmpty(tradeInfo.OrderTaker))
                            tradeInfo.OrderTaker = TextHelpers.TruncateText(tradeInfo.OrderTaker, 50, true);
                    }
                    else
                    {
                        tradeInfo.OrderTaker = "";
                    }
                }

                var shippingCode = "";
                var shippingExpress = "";
                if (deItem.shippings != null && deItem.shippings.Count > 0)
                {
                    // Uses the shipping entry with the greatest modified value. Its company_name
                    // becomes DlyCorp and its logistics_no becomes DlyBillNo.
                    var shipping = deItem.shippings.OrderByDescending(t => t.modified).ToList()[0];
                    shippingCode = shipping.company_name ?? "";
                    shippingExpress = shipping.logistics_no;
                }

                // Fixed at 206, so both the insert branch and the update branch set SellerFlag to
                // 206.
                int status = 206;
                tradeInfo.ComboInfo = "";

                // The trade and all its line items are written on one transaction, and the
                // connection is closed whatever happens.
                using (var conn = DbAccess.GetDbTransaction())
                {
                    try
                    {
                        if (isForceUpdate)
                        {
                            if (!string.IsNullOrEmpty(shippingExpress) || !string.IsNullOrEmpty(shippingCode))
                            {
                                tradeInfo.DlyCorp = shippingCode;
                                tradeInfo.DlyBillNo = shippingExpress;
                            }

                            // Only a buyer-signed trade starts with delivery and shipping statuses
                            // 2, 2 and 1. Every other new trade starts at 0.
                            if (tradeInfo.State == "TRADE_BUYER_SIGNED")
                            {
                                tradeInfo.DlyBillStatus = 2;
                                tradeInfo.ShipBillStatus = 2;
                                tradeInfo.ShipStatus = 1;
                            }
                            else
                            {
                                tradeInfo.DlyBillStatus = 0;
                                tradeInfo.ShipBillStatus = 0;
                                tradeInfo.ShipStatus = 0;
                            }
                            tradeInfo.SellerFlag = status;

                            // Add returns the new id, which AddOrderByTrade needs as the line
                            // items' TradeId.
                            var res = _trade.Add(tradeInfo, conn);
                            tradeInfo.TradeId = res;
                        }
                        else
                        {
                            tradeInfo.SellerFlag = status == 0 ? tradeInfo.SellerFlag : status;
                            // Delivery fields are overwritten only when the source supplies a
                            // carrier or a bill number, so stored values are otherwise kept.
                            if (!string.IsNullOrEmpty(shippingExpress) || !string.IsNullOrEmpty(shippingCode))
                            {
                                tradeInfo.DlyCorp = shippingCode;
                                tradeInfo.DlyBillNo = shippingExpress;
                            }

                            _trade.Update(tradeInfo, conn);
                        }

                        // Runs after the insert or update so that tradeInfo.TradeId is set for
                        // every line.
                        foreach (var item_ord in deItem.order_items)
                            AddOrderByTrade(item_ord, tradeInfo.TradeId, conn);

                        // An exception before this point skips the commit and goes to the outer
                        // catch.
                        conn.Commit();
                    }
                    finally
                    {
                        conn.Connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _processExceptionCount++;
                // For example, the first three failures of a trade sleep and retry. The fourth
                // raises the count to 4, which is above 3, so it reports and gives up on that
                // trade.
                if (_processExceptionCount > _maxTaskRetryTime)
                {
                    _processExceptionCount = 0;
                    InvokeLoginCallback(new ShopLoginEventArgs(Login,
                        string.Format("Current UpdateShopInfo Step 5, 错误超过3次: tid = {0}, {1}", deItem.tid,
                            ex.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login,
                        string.Format("Current UpdateShopInfo Step 5.1, 错误禁止: tid = {0}, {1}", deItem.tid,
                            _processExceptionCount)));
                    // The retry is a recursive call with the same item, and every attempt re-reads
                    // the stored trade.
                    InsertTrade(deItem);
                }

                // Each failed attempt logs here only after its recursive retry returns, so the
                // latest failure is logged first.
                _logger.Error(string.Concat("Current SaveTrade Step 6: ", ex.ToString()));
            }
        }

        /// <summary>
        /// Inserts, updates or deletes one line item, matched by TradeId and OrderNo inside the
        /// caller's transaction.
        /// </summary>
        private void AddOrderByTrade(Order_itemsItem order, int tradeId, MySqlTransaction transaction)
        {
            OrderInfo orderInfo = new OrderInfo();
            orderInfo.TradeId = tradeId;
            orderInfo.OriginalName = order.title ?? "";
            orderInfo.ItemName = order.title ?? "";
            orderInfo.DealPrice = string.IsNullOrEmpty(order.sale_price) ? 0.00 : Convert.ToDouble(order.sale_price);
            orderInfo.DealCount = order.num;
            orderInfo.StockCode = order.sku_id;
            orderInfo.SellCode = order.sku_code;
            if (order.sku_properties != null)
            {
                foreach (var sku_temp in order.sku_properties)
                {
                    // StockAttr starts as the OrderInfo default and grows one pair per property.
                    // For example, (color, red) and (size, M) give ",color:red;,size:M;".
                    orderInfo.StockAttr = orderInfo.StockAttr +
                                          $",{sku_temp.name}:{sku_temp.label};";
                }
            }
            else
            {
                orderInfo.StockAttr = "";
            }

            orderInfo.ItemCode = order.ItemId;
            // OrderNo is built from a resource format using OrderId and ItemId. It is the key used
            // to find an existing line item.
            orderInfo.OrderNo = string.Format(LookupString(86446), order.OrderId, order.ItemId);
            orderInfo.DiscountFee = string.IsNullOrEmpty(order.adjust_price) ? 0.00 : Convert.ToDouble(order.adjust_price);
            OrderInfo orderInfo1 =
                _order.GetBy(tradeId, orderInfo.OrderNo, transaction);

            // A line whose refund_status matches this resource value is removed from storage,
            // without the transaction, and is not re-added.
            if (order.refund_status.Equals(LookupString(103026)))
            {
                if (orderInfo1 != null)
                    _order.Delete(orderInfo1.OrderId);
            }
            else
            {
                if (orderInfo1 == null)
                    _order.Add(orderInfo, transaction);
                else
                {
                    // Reusing the stored OrderId makes Update overwrite the existing row instead
                    // of adding a second one.
                    orderInfo.OrderId = orderInfo1.OrderId;
                    _order.Update(orderInfo, transaction);
                }
            }
        }

        static TradeSyncWorker()
        {
            // The logger is named after the declaring type, TradeSyncWorker.
            _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }
    }
}
