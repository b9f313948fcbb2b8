/*
 * Imports the trades a shop placed within a date range and saves them to the database. OnStarting
 * asks the remote API for the trade count, then walks every page: it fetches that page's trade
 * ids, fetches their details in a single call and pushes the detail objects onto a concurrent
 * queue. OnStopping drains that queue, maps each trade into a TradeInfo row and its order lines,
 * and writes them in one MySQL transaction per trade. OnStopping's loop ends only after OnStarting
 * has set startFinished and the queue is empty. It then reports a summary built from totalCount
 * and skippedCount.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels.Models;
using BindingBase;
using MatrixTradeStatusMapping;
using RegionLookup;
using RemoteApi.Client;
using Resources2;
using Serialization;
using ShopSessions;
using StringOperations;

namespace OrderImport
{
    /// <summary>
    /// Per-shop order importer. It fills queue, totalCount and startFinished while starting and
    /// reads them while stopping, so one instance serves one import run.
    /// </summary>
    internal class JdOrderState : ShopSyncBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Filled by CheckNewTrades and drained by OnStopping. ConcurrentQueue lets the two sides
        /// use it without locks.
        /// </summary>
        private ConcurrentQueue<FYTrade> queue = new ConcurrentQueue<FYTrade>();
        /// <summary>
        /// Divisor for the page count in OnStarting. It is not passed to the API calls here.
        /// </summary>
        private int pageSize;
        /// <summary>
        /// Count taken from the first API response. It sets the number of pages, serves as the
        /// denominator of the progress text and picks the summary message.
        /// </summary>
        private int totalCount;
        /// <summary>
        /// OnStopping's loop keeps waiting until this is true, even while the queue is empty.
        /// </summary>
        private bool startFinished = false;
        private Zenmetra.BLL.Trade tradeBll = new Zenmetra.BLL.Trade();
        private Zenmetra.BLL.Order orderBll = new Zenmetra.BLL.Order();
        /// <summary>
        /// Counts trades dropped by the status check in DoEachLogic. It only picks between the two
        /// non-empty summary messages.
        /// </summary>
        private int skippedCount;
        /// <summary>
        /// Number of failed attempts for the trade in progress. OnStopping resets it before each
        /// dequeued trade, so failures of one trade do not use up another's attempts.
        /// </summary>
        private int retryCount;
        /// <summary>
        /// A failing trade is tried up to retryLimit + 1 times before DoEachLogic gives up on it.
        /// </summary>
        private int retryLimit;
        /// <summary>
        /// Read only by OnStopping. A nonzero value sends the loop to the dequeue branch even when
        /// the queue is empty, so it skips the sleep.
        /// </summary>
        private int pendingFetches;

        internal JdOrderState()
        {
            pageSize = 20;
        }

        internal List<string> ShippedCorpCodes { get; set; }

        /// <summary>
        /// When true, an existing trade is rewritten even if its stored LastUpdateTime matches the
        /// trade's modified time.
        /// </summary>
        internal bool IsForceUpdate { get; set; }

        #region 重载

        protected override void OnStarting()
        {
            try
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, "开始抓取订单..."));

                // Page 1 is requested here only to read the total count and check the response.
                // CheckNewTrades requests page 1 again later to get its trades.
                ApiResult<string> tradeIdsResult = ApiCalls.QueryByTimeRange(Login.SellerId, FromDate, ToDate, 1);
                if (!tradeIdsResult.result)
                {
                    log.ErrorFormat(ResourceLookup.GetString2(99924), tradeIdsResult.code, tradeIdsResult.msg);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format("取订单失败，原因：{0},{1}", tradeIdsResult.code, tradeIdsResult.msg)));
                    return;
                }

                if (string.IsNullOrWhiteSpace(tradeIdsResult.data))
                {
                    log.Error(ResourceLookup.GetString2(100022));
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, ResourceLookup.GetString2(90596)));
                    return;
                }

                // The payload comes back encoded and must be decoded before any check. The error
                // check below looks for the text "msg_code" in the decoded string, so an error
                // body is caught before it is parsed as a success response.
                string data = PayloadDecoder.Decode(tradeIdsResult.data);
                if (data.Contains("msg_code"))
                {
                    var errRet = JsonConvert.DeserializeObject<FyErrorResponse>(data);
                    log.ErrorFormat(ResourceLookup.GetString2(100116), errRet.Message);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format("{0},{1}", errRet.msg_code, errRet.Message)));
                    return;
                }

                var result = JsonConvert.DeserializeObject<FyTradeIdsResponse>(data);

                // The reply must carry the expected result value before its count is trusted.
                // Otherwise the run stops here with nothing queued.
                if (!result.result.Equals(ResourceLookup.GetString2(83422)))
                {
                    log.ErrorFormat(ResourceLookup.GetString2(100198), result.Message);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, "取订单订单编号列表的数据有错。" + result.Message));
                    return;
                }

                totalCount = result.Info.count;
                if (totalCount > 0)
                {
                    // Ceiling division. For example, totalCount 45 with pageSize 20 gives (45 +
                    // 19) / 20 = 3 pages, so pages 1 to 3 are fetched. Pages are fetched one after
                    // another in this loop, and a page that fails inside CheckNewTrades does not
                    // stop the later pages.
                    int pageCount = (totalCount + (pageSize - 1)) / pageSize;
                    for (int page = 1; page <= pageCount; page++)
                    {
                        CheckNewTrades(FromDate, ToDate, page);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception thrown before or during paging lands here. Trades already queued by
                // earlier pages stay in the queue and are still imported by OnStopping.
                log.ErrorFormat(ResourceLookup.GetString2(100358), ex);
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, ResourceLookup.GetString2(88894) + ex.Message));
                return;
            }
            finally
            {
                // Set on every way out, an early return or an exception included, so OnStopping
                // ends once the queue is drained.
                startFinished = true;
            }
        }

        protected override void OnStopping()
        {
            FYTrade t;
            string msg;
            // One-based count of dequeued trades, shown against totalCount. A trade whose import
            // gave up after retries is still counted.
            int current = 1;
            try
            {
                // Runs while starting is unfinished or trades remain. This way trades enqueued
                // after a moment when the queue was empty are still processed.
                while (!startFinished || queue.Count != 0)
                {
                    if (queue.Count != 0 || pendingFetches != 0)
                    {
                        // TryDequeue can fail when the queue is empty and pendingFetches is
                        // nonzero. The loop then just goes around again.
                        if (queue.TryDequeue(out t))
                        {
                            retryCount = 0;
                            DoEachLogic(t);
                            string progress = string.Format("总共 {0}:{1}", current, totalCount);
                            InvokeLoginCallback(new ShopLoginEventArgs(Login, ResourceLookup.GetString2(85980) + progress));
                            current++;
                        }
                    }
                    else
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, "等待导入订单..."));
                        // Sleeps 1.5 seconds so an empty queue does not keep the loop busy while
                        // pages are still being fetched.
                        Thread.Sleep(1500);
                    }
                }

                // The summary has three cases: nothing found, everything imported, or found with
                // some skipped. The last case passes both totalCount and skippedCount to the
                // format string.
                if (totalCount <= 0)
                {
                    msg = ResourceLookup.GetString2(85844);
                }
                else if (skippedCount <= 0)
                {
                    msg = string.Format(ResourceLookup.GetString2(85806), totalCount);
                }
                else
                {
                    msg = string.Format(ResourceLookup.GetString2(85738), totalCount, skippedCount);
                }
                InvokeShopChanged(new ShopLoginEventArgs(Login, msg));
            }
            catch (Exception ex)
            {
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, ResourceLookup.GetString2(85998)));
                log.Error(ex);
            }
        }
        #endregion

        #region 逻辑重载

        /// <summary>
        /// Maps one API trade onto a TradeInfo row and saves it with its order lines. A trade with
        /// the matching status values is deleted instead, and an unchanged one is left alone. On an
        /// exception it sleeps and calls itself again. The recursive call re-reads the stored
        /// record, so it starts from the database state, not from the half-filled object.
        /// </summary>
        private void DoEachLogic(FYTrade trade)
        {
            if (trade == null)
            {
                return;
            }
            // Chooses between Add and Update below. It is set only when no stored record exists
            // for this shop and trade number.
            bool isNew = false;
            try
            {
                string tradeNo = trade.tid.ToString();
                if (string.IsNullOrEmpty(tradeNo))
                {
                    log.Error(string.Format(ResourceLookup.GetString2(100448), trade.status));
                    return;
                }

                var record = tradeBll.GetByTradeNo(Login.ShopId, tradeNo);

                // A trade that matches either status value is not imported. Any copy stored by an
                // earlier run is deleted, so the table follows the remote state.
                if (trade.status == ResourceLookup.GetString2(82842) || trade.pay_status == ResourceLookup.GetString2(83064))
                {
                    skippedCount++;
                    if (record != null)
                    {
                        tradeBll.Delete(record.TradeId);
                    }
                    return;
                }

                if (record == null)
                {
                    isNew = true;
                    record = new TradeInfo();
                    record.ShopType = Login.ShopType;
                    record.ShopIdent = Login.ShopIdent;
                    record.ShopId = Login.ShopId;
                }
                else if (this.IsForceUpdate == false)
                {
                    // An empty modified time maps to MySqlMaxDate, and LastUpdateTime is written
                    // the same way further down. So a trade with no modified time matches its
                    // stored copy on the next run and is skipped, unless IsForceUpdate is set.
                    DateTime modified = string.IsNullOrEmpty(trade.modified) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.modified);
                    if (record.LastUpdateTime.Equals(modified))
                    {
                        // An unchanged trade is only made visible again if it had been hidden. No
                        // other field is written.
                        if (record.Visible == false)
                        {
                            record.Visible = true;
                            tradeBll.Update(record);
                        }
                        return;
                    }
                }

                record.Visible = true;
                record.TradeNo = tradeNo;
                record.WuliuId = trade.shipping_tid;
                record.BuyerIdent = trade.buyer_uname ?? "";
                record.BuyerName = trade.buyer_uname ?? "";
                record.BuyerEmail = trade.buyer_email ?? "";
                record.Type = trade.trade_type ?? "0";
                // TypeDesc is derived from Type after the "0" default is applied, so a trade
                // without trade_type still gets a label.
                record.TypeDesc = TradeStatusFormatter.FormatMatrixV2Label(record.Type);
                record.PostFee = 0d;
                record.PayFeePoint = 0d;
                record.TotalCash = Convert.ToDouble(trade.total_trade_fee);
                record.PayFeeTotal = Convert.ToDouble(trade.payed_fee);
                // For this trade type, the amount the seller received is the step-paid fee,
                // falling back to payed_fee. For example, step_paid_fee "" gives 0, so payed_fee
                // "58.00" is stored as 58. Only this type gets a StepStatus.
                if (record.Type == ResourceLookup.GetString2(91062))
                {
                    record.SellerRecvRefund = string.IsNullOrEmpty(trade.step_paid_fee) ? 0d : Convert.ToDouble(trade.step_paid_fee);
                    if (record.SellerRecvRefund.Equals(0d))
                    {
                        record.SellerRecvRefund = Convert.ToDouble(trade.payed_fee);
                    }
                    record.StepStatus = (byte)TradeStatusFormatter.ResolveFyStepStatus(trade);
                }
                else
                {
                    record.SellerRecvRefund = Convert.ToDouble(trade.payed_fee);
                }
                record.State = trade.status;
                record.StateInt = (int)TradeStatusFormatter.ResolveFyTradeStatus(trade);
                record.StateDesc = TradeStatusFormatter.FormatFyTradeLabel(trade);
                // The text is cut to 255 characters first and double quotes are removed after
                // that. The stored remark can therefore be shorter than 255 characters.
                record.BuyerRemark = TextHelpers.TruncateText(trade.buyer_memo ?? "", 255, true).Replace("\"", "").Replace("\"", "");
                record.ReceiverName = trade.receiver_name;
                record.PostFee = Convert.ToDouble(trade.shipping_fee);
                record.ReceiverPhone = trade.receiver_phone;
                record.ReceiverMobile = trade.receiver_mobile;
                // Every timestamp uses the same rule: empty means MySqlMaxDate, otherwise
                // DateTime.Parse. Text that cannot be parsed throws, which sends the trade into
                // the retry path.
                record.CreateTime = string.IsNullOrEmpty(trade.created) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.created);
                record.PayTime = string.IsNullOrEmpty(trade.pay_time) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.pay_time);
                record.EndTime = string.IsNullOrEmpty(trade.end_time) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.end_time);
                record.ConsignTime = string.IsNullOrEmpty(trade.consign_time) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.consign_time);
                record.SellerRemark = TextHelpers.TruncateText(trade.trade_memo, 255, true).Replace("\"", "").Replace("\"", "");
                record.TransportType = trade.shipping_type ?? "";
                record.InvoiceTitle = trade.invoice_title ?? "";
                record.InvoiceContent = "";
                record.ReceiverZip = trade.receiver_zip ?? "";
                // The state is normalised before it is stored, and RegionId below is resolved from
                // this normalised value together with the raw city and district.
                record.ReceiverState = RegionResolver.NormalizeRegionCode(trade.receiver_state ?? "");
                record.ReceiverCity = trade.receiver_city ?? "";
                record.ReceiverDistrict = trade.receiver_district ?? "";
                record.ReceiverAddress = trade.receiver_address ?? "";
                record.CodFee = 0d;
                record.LastUpdateTime = string.IsNullOrEmpty(trade.modified) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.modified);
                record.CodStatus = trade.cod_status ?? "";
                record.RegionId = RegionResolver.ResolveRegionId(record.ReceiverState, record.ReceiverCity, record.ReceiverDistrict);
                // RefundStatus is a 0/1 flag: 1 when pay_status equals either of the two values, 0
                // otherwise.
                if (trade.pay_status == ResourceLookup.GetString2(83016) || trade.pay_status == ResourceLookup.GetString2(83042))
                {
                    record.RefundStatus = 1;
                }
                else
                {
                    record.RefundStatus = 0;
                }

                //商品明细，拼接字段
                string GoodsTitle = "";
                int GoodsAmount = 0;
                double DiscountFee = 0d;
                // trade.orders holds a JSON string with the order lines. It is parsed once here
                // and used both for the summary fields below and for SaveOrder inside the
                // transaction.
                var orders = JsonConvert.DeserializeObject<FYOrders>(trade.orders);
                if (orders != null && orders.order != null)
                {
                    foreach (var item in orders.order)
                    {
                        // Titles are joined with a trailing comma that is stripped after the loop.
                        // For example, titles "A" and "B" give "A,B," and then "A,B".
                        GoodsTitle += item.title + ",";
                        GoodsAmount += item.items_num;
                        DiscountFee += Convert.ToDouble(item.discount_fee);
                    }
                }

                // GoodsMoney comes from the trade-level total, while GoodsAmount and DiscountFee
                // are summed from the order lines.
                record.GoodsMoney = Convert.ToDouble(trade.total_goods_fee);
                if (GoodsTitle.Length > 0)
                {
                    GoodsTitle = GoodsTitle.Substring(0, GoodsTitle.Length - 1);
                }
                record.GoodsAmount = GoodsAmount;
                record.DiscountFee = DiscountFee;
                record.GoodsTitle = TextHelpers.TruncateText(GoodsTitle, 255, true);

                // Pulls the order taker out of the seller remark, between the first prefix and the
                // last suffix. For example, remark "note[ab]x" with prefix "[" and suffix "]"
                // gives start 4 + 1 = 5 and end 7, so the result is "ab". If a required marker is
                // missing, or the markers are out of order, the result is "". When this block is
                // skipped, an existing record keeps its OrderTaker.
                if (IsOrderTakerFiltered && (OrderPrefix.Length > 0 || OrderSuffix.Length > 0))
                {
                    int start = 0;
                    // Without a suffix the taker runs to the end of the remark. Without a prefix
                    // it starts at index 0.
                    int end = record.SellerRemark.Length;
                    if (OrderPrefix.Length > 0)
                    {
                        start = record.SellerRemark.IndexOf(OrderPrefix);
                        if (start > -1)
                        {
                            start += OrderPrefix.Length;
                        }
                    }
                    if (OrderSuffix.Length > 0)
                    {
                        end = record.SellerRemark.LastIndexOf(OrderSuffix);
                    }
                    if (start > -1 && end > -1 && start < end)
                    {
                        record.OrderTaker = record.SellerRemark.Substring(start, end - start);
                        if (!string.IsNullOrEmpty(record.OrderTaker))
                        {
                            record.OrderTaker = TextHelpers.TruncateText(record.OrderTaker, 50, true);
                        }
                    }
                    else
                    {
                        record.OrderTaker = "";
                    }
                }

                string dlyBillNo = "";
                // dlyBillNo stays empty, so the courier fields below are written only when
                // shipping_type is non-empty.
                string dlyCorp = trade.shipping_type ?? "";
                int sellerFlag = 206;
                record.ComboInfo = "";

                // The trade row and all its order lines are written in one transaction. Add has to
                // run first because it returns the TradeId that the order lines are keyed on.
                MySql.Data.MySqlClient.MySqlTransaction trans = Zenmetra.BLL.DbAccess.GetDbTransaction();
                try
                {
                    try
                    {
                        if (isNew)
                        {
                            // The courier fields are copied only when at least one of them has
                            // text. Otherwise the values already on the record are kept.
                            if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                            {
                                record.DlyCorp = dlyCorp;
                                record.DlyBillNo = dlyBillNo;
                            }
                            // Only new trades get their delivery and ship statuses set from the
                            // trade state. Updates keep the statuses already stored, so values the
                            // system changed after import are not overwritten.
                            if (record.State == ResourceLookup.GetString2(82882) || trade.ship_status == ResourceLookup.GetString2(83194))
                            {
                                record.DlyBillStatus = 2;
                                record.ShipBillStatus = 2;
                                record.ShipStatus = 1;
                            }
                            else
                            {
                                record.DlyBillStatus = 0;
                                record.ShipBillStatus = 0;
                                record.ShipStatus = 0;
                            }
                            record.SellerFlag = sellerFlag;
                            record.TradeId = tradeBll.Add(record, trans);
                        }
                        else
                        {
                            // The stored flag is kept only when sellerFlag is 0. With the value
                            // set above, it is replaced on every update.
                            record.SellerFlag = (sellerFlag == 0) ? record.SellerFlag : sellerFlag;
                            if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                            {
                                record.DlyCorp = dlyCorp;
                                record.DlyBillNo = dlyBillNo;
                            }
                            tradeBll.Update(record, trans);
                        }

                        if (orders != null && orders.order != null)
                        {
                            foreach (var order in orders.order)
                            {
                                SaveOrder(order, record.TradeId, trans);
                            }
                        }
                        // The commit comes only after every order line is saved. A failure in any
                        // line means nothing from this trade is committed.
                        trans.Commit();
                    }
                    finally
                    {
                        // The connection is closed whether the commit ran or not. The transaction
                        // is then disposed in the outer finally block.
                        trans.Connection.Close();
                    }
                }
                finally
                {
                    if (trans != null)
                    {
                        trans.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                this.retryCount++;
                // When the attempts run out, the counter is reset and the failure is only
                // reported, so OnStopping moves on to the next trade. Each level of the recursion
                // logs its own exception after any deeper attempt returns.
                if (this.retryCount > retryLimit)
                {
                    this.retryCount = 0;
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format("导入订单{0}处理遇到未知错误{1}", trade.tid, ex.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format("重做导入订单{0}处理遇到未知错误，共({1})次", trade.tid, this.retryCount)));
                    this.DoEachLogic(trade);
                }
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Saves the lines of one order inside the caller's transaction. An order without item
        /// entries becomes a single line built from the order itself. An order with items gives one
        /// line per item. A line is matched on trade id plus OrderNo, so importing the same trade
        /// again updates the existing rows and adds no duplicates.
        /// </summary>
        private void SaveOrder(FYOrder order, int tradeId, MySqlTransaction trans)
        {
            List<FYOrderItem> items = order.order_items.item;
            if (items == null || items.Count <= 0)
            {
                var ord = new OrderInfo();
                ord.TradeId = tradeId;
                ord.OriginalName = order.title ?? "";
                ord.ItemName = order.title ?? "";
                ord.DealPrice = Convert.ToDouble(order.sale_price);
                ord.DealCount = order.items_num;
                if (string.IsNullOrEmpty(ord.SellCode))
                {
                    ord.SellCode = order.OrderCode;
                }
                ord.Status = order.status;
                ord.ItemCode = order.InternalId.ToString();
                // The order-level OrderNo is built from the order id, the internal id and the
                // order code. The item path uses the same format with the item id and item code,
                // so lines from both paths share one key pattern.
                ord.OrderNo = string.Format(ResourceLookup.GetString2(89112), order.OrderId, order.InternalId, order.OrderCode);
                ord.DiscountFee = Convert.ToDouble(order.discount_fee);
                var orderExist = orderBll.GetBy(tradeId, ord.OrderNo, trans);
                if (orderExist == null)
                {
                    orderBll.Add(ord, trans);
                }
                else
                {
                    // The stored OrderId is copied across so that Update targets the existing row.
                    // The remaining fields come from the new data.
                    ord.OrderId = orderExist.OrderId;
                    orderBll.Update(ord, trans);
                }
                return;
            }

            // Each item becomes its own line. Price, count and name come from the item, while the
            // status comes from the parent order.
            items.ForEach(item =>
            {
                var ord = new OrderInfo();
                ord.Status = order.status;
                ord.ItemCode = item.ItemId.ToString();
                ord.OrderNo = string.Format(ResourceLookup.GetString2(89112), order.OrderId, item.ItemId, item.ItemCode);
                ord.DiscountFee = Convert.ToDouble(item.discount_fee);
                ord.TradeId = tradeId;
                ord.OriginalName = item.name ?? "";
                ord.ItemName = item.name ?? "";
                ord.DealCount = item.num;
                ord.StockCode = "";
                ord.SellCode = item.ItemCode ?? "";
                ord.StockAttr = item.sku_properties ?? "";
                ord.DealPrice = Convert.ToDouble(item.price);
                var orderExist = orderBll.GetBy(tradeId, ord.OrderNo, trans);
                if (orderExist == null)
                {
                    orderBll.Add(ord, trans);
                }
                else
                {
                    ord.OrderId = orderExist.OrderId;
                    orderBll.Update(ord, trans);
                }
            });
        }

        /// <summary>
        /// Fetches one page of trades and queues their details. First it gets the page's trade ids,
        /// then all of their details in one call. Each failed check reports and returns with
        /// nothing queued for this page. All exceptions are caught here, so the page loop in
        /// OnStarting continues with the next page.
        /// </summary>
        private void CheckNewTrades(DateTime fromtime, DateTime endTime, int page)
        {
            try
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(89138), page)));

                var tradeIdsResult = ApiCalls.QueryByTimeRange(Login.SellerId, fromtime, endTime, page);

                if (!tradeIdsResult.result)
                {
                    log.ErrorFormat(ResourceLookup.GetString2(100528), page, tradeIdsResult.code, tradeIdsResult.msg);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(91228), page, tradeIdsResult.code, tradeIdsResult.msg)));
                    return;
                }

                if (string.IsNullOrWhiteSpace(tradeIdsResult.data))
                {
                    log.Error(ResourceLookup.GetString2(100662));
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, ResourceLookup.GetString2(90596)));
                    return;
                }

                string data = PayloadDecoder.Decode(tradeIdsResult.data);
                if (data.Contains("msg_code"))
                {
                    var errRet = JsonConvert.DeserializeObject<FyErrorResponse>(data);
                    log.ErrorFormat(ResourceLookup.GetString2(100782), errRet.Message);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format("{0},{1}", errRet.msg_code, errRet.Message)));
                    return;
                }

                var result = JsonConvert.DeserializeObject<FyTradeIdsResponse>(data);

                if (!result.result.Equals(ResourceLookup.GetString2(83422)))
                {
                    log.ErrorFormat(ResourceLookup.GetString2(100890), page, result.Message);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(89298), page, result.Message)));
                    return;
                }

                // The ids are joined with commas for the detail query. For example, ids 101, 102
                // and 103 give "101,102,103".
                StringBuilder sbTids = new StringBuilder();
                foreach (var trade in result.Info.Trades)
                {
                    if (sbTids.Length > 0)
                    {
                        sbTids.Append(",");
                    }
                    sbTids.Append(trade.tid);
                }
                var detailResult = ApiCalls.QueryByKey(Login.SellerId, sbTids.ToString());
                if (!detailResult.result)
                {
                    log.ErrorFormat(ResourceLookup.GetString2(101016), page, detailResult.code, detailResult.msg);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(91760), page, detailResult.code, detailResult.msg)));
                    return;
                }
                if (string.IsNullOrWhiteSpace(detailResult.data))
                {
                    log.ErrorFormat(ResourceLookup.GetString2(101154), page);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(91944), page)));
                    return;
                }

                string detailData = PayloadDecoder.Decode(detailResult.data);
                // The same "msg_code" text check used for the id list is applied here to the
                // decoded detail payload before it is parsed.
                if (detailData.Contains("msg_code"))
                {
                    var errRet = JsonConvert.DeserializeObject<FyErrorResponse>(detailData);
                    log.ErrorFormat(ResourceLookup.GetString2(101288), page, errRet);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(92116), page, errRet)));
                    return;
                }

                var detailRet = JsonConvert.DeserializeObject<FyTradeDetailsResponse>(detailData);
                if (!detailRet.result.Equals(ResourceLookup.GetString2(83422)))
                {
                    log.ErrorFormat(ResourceLookup.GetString2(101420), page, detailRet.Message);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(89468), page, detailRet.Message)));
                    return;
                }
                // Only trades the detail call actually returned are queued. A trade listed by id
                // but missing from the details is not imported.
                if (detailRet.Items != null && detailRet.Items.Count > 0)
                {
                    foreach (var t in detailRet.Items)
                    {
                        queue.Enqueue(t);
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat(ResourceLookup.GetString2(101550), page, ex);
                InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(ResourceLookup.GetString2(89638), page, ex.Message)));
            }
        }
        #endregion
    }
}
