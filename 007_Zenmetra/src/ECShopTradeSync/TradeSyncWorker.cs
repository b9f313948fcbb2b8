/*
 * Downloads shop trades from a remote API one day at a time and stores them in local trade and
 * order tables. OnStarting walks each day from FromDate to ToDate through UpdateOrders.
 * UpdateOrders pages through the API, cleans buyer names and pushes each deserialized trade onto a
 * shared ConcurrentQueue, then sets updateAll when it is done. OnStopping drains that queue until
 * updateAll is set and the queue is empty, and hands each trade to SaveTrade. SaveTrade inserts,
 * updates or deletes the matching TradeInfo and writes its order lines through SaveOrder inside
 * one MySQL transaction. Counters shared by both sides (totalNumber, skippedCount, getTotalCount)
 * drive the progress messages and the final summary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MatrixShopApi;
using BindingBase;
using log4net;
using MatrixTradeStatusMapping;
using Microsoft.CSharp.RuntimeBinder;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using RegionLookup;
using Resources2;
using Serialization;
using ShopSessions;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.ViewModels.Models;
using StringOperations;

namespace ECShopTradeSync
{
    internal class TradeSyncWorker : ShopSyncBase
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Hand-off point between UpdateOrders, which enqueues, and OnStopping, which dequeues and
        /// saves. The concurrent type lets both sides use it without a lock.
        /// </summary>
        private ConcurrentQueue<MatrixEcshopTrades> queue;
        private int threadNumber;
        /// <summary>
        /// Number of trades enqueued across all days. OnStopping uses it as the progress
        /// denominator and in the summary, where a value of zero or less selects a separate
        /// message.
        /// </summary>
        private long totalNumber;
        /// <summary>
        /// Set only after OnStarting has processed every day. OnStopping keeps waiting while it is
        /// false.
        /// </summary>
        private bool updateAll;
        private Zenmetra.BLL.Trade tradeBll;
        private Zenmetra.BLL.Order orderBll;
        private List<string> sellerNicks;
        /// <summary>
        /// Trades dropped by SaveTrade's status check. A nonzero value switches the summary to the
        /// format that also reports this count.
        /// </summary>
        private int skippedCount;
        /// <summary>
        /// Consecutive save failures of the current trade. OnStopping resets it before each trade,
        /// and SaveTrade retries while it stays within retryAllCount.
        /// </summary>
        private int failCount;
        /// <summary>
        /// Shared limit for both page downloads and trade saves. A failure counter must exceed it
        /// before the attempt is abandoned.
        /// </summary>
        private int retryAllCount;
        /// <summary>
        /// TradeCount from the most recent page. The paging stop test and OnStopping's wait branch
        /// both read it.
        /// </summary>
        private int getTotalCount;
        private bool isCheckErr;

        /// <summary>
        /// Creates the queue and the two BLL objects once, so every save in the run reuses them.
        /// </summary>
        internal TradeSyncWorker()
        {
            queue = new ConcurrentQueue<MatrixEcshopTrades>();
            tradeBll = new Zenmetra.BLL.Trade();
            orderBll = new Zenmetra.BLL.Order();
        }

        internal List<string> GetShopCodes()
        {
            return sellerNicks;
        }

        internal void SetShopCodes(List<string> value)
        {
            sellerNicks = value;
        }

        /// <summary>
        /// 强行增量
        /// </summary>
        internal bool IsForceUpdate { get; set; }

        protected override void OnStarting()
        {
            var startTime = FromDate;
            var endTime = ToDate;
            // Days truncates to whole days, and the loop below is inclusive. FromDate the 1st at
            // 10:00 and ToDate the 3rd at 09:00 span 47 hours, so days is 1 and UpdateOrders runs
            // for the 1st and the 2nd.
            int days = (endTime - startTime).Days;

            for (int i = 0; days >= i; i++)
            {
                UpdateOrders(startTime);
                startTime = startTime.AddDays(1);
            }

            // Raised only after the last day's paging returns, which tells OnStopping that nothing
            // more will be enqueued.
            updateAll = true;
        }

        /// <summary>
        /// Any exception thrown while handling a page lands in the catch block, including those
        /// thrown for a failed result, empty data or an unparsable payload. The catch block
        /// refetches the same page, because page only advances after a full successful pass.
        /// </summary>
        private void UpdateOrders(DateTime day)
        {
            bool hasMore = true;
            int loadedCount = 0;
            int page = 1;
            // retry is not reset after a successful page, so failures add up across all pages of
            // this day.
            int retry = 0;
            // Progress messages use a resource label for days in the current month and the month
            // number otherwise.
            string monthText = GetText(94870);
            if (day.Month != DateTime.Now.Month)
            {
                monthText = day.Month.ToString();
            }

            while (hasMore)
            {
                try
                {
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(94876), monthText, day.Day)));
                    // Page size is fixed at 20. The requested range runs from this day to ToDate.
                    ApiResult<string> response = ApiRequestBuilder.SendTimeRangeRequest(Login.SessionId, Login.ShopType, day, ToDate, page, 20);

                    if (!response.result)
                    {
                        string msg = string.Format(GetText(94918), response.code, response.msg);
                        throw new Exception(msg);
                    }

                    if (string.IsNullOrWhiteSpace(response.data))
                    {
                        throw new Exception(GetText(94972));
                    }

                    MatrixTradeListResponse list = ParseTradeList(response.data);
                    if (list == null)
                    {
                        string msg = GetText(95006);
                        throw new Exception(msg);
                    }

                    // A zero total ends this day's paging at once, on the first page or on any
                    // later one.
                    if (list.TradeCount == 0)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(95058), monthText, day.Day)));
                        return;
                    }

                    // Overwritten on every page, so the stop check below compares against the
                    // latest reported total.
                    getTotalCount = list.TradeCount;
                    foreach (MatrixTrade trade in list.TradeList)
                    {
                        // Trades without an App JSON payload still count toward loadedCount, so
                        // paging can reach the total, but nothing is queued for them.
                        if (string.IsNullOrEmpty(trade.App))
                        {
                            loadedCount++;
                            continue;
                        }

                        var settings = new JsonSerializerSettings();
                        settings.NullValueHandling = NullValueHandling.Ignore;
                        // With NullValueHandling.Ignore, properties whose JSON value is null keep
                        // their default values.
                        MatrixEcshopTrades item = JsonConvert.DeserializeObject<MatrixEcshopTrades>(trade.App, settings);
                        if (item == null)
                        {
                            string msg = string.Format(GetText(95094), new object[0]);
                            throw new Exception(msg);
                        }

                        // Each character of buyer_name that fails the resource pattern is replaced
                        // by a resource string, and matching characters are kept. A null name
                        // becomes empty. The pattern is tested against one single-character string
                        // at a time.
                        StringBuilder builder = new StringBuilder();
                        string text = item.buyer_name ?? "";
                        for (int index = 0; index < text.Length; index++)
                        {
                            char ch = text[index];
                            if (!Regex.IsMatch(ch.ToString(), GetText(95154)))
                            {
                                builder.Append(GetText(19002));
                            }
                            else
                            {
                                builder.Append(ch.ToString());
                            }
                        }
                        item.buyer_name = builder.ToString();

                        // Applies the same per-character filter to buyer_uname, reusing the
                        // cleared builder.
                        builder.Clear();
                        text = item.buyer_uname ?? "";
                        for (int index = 0; index < text.Length; index++)
                        {
                            char ch = text[index];
                            if (!Regex.IsMatch(ch.ToString(), GetText(95154)))
                            {
                                builder.Append(GetText(19002));
                            }
                            else
                            {
                                builder.Append(ch.ToString());
                            }
                        }
                        item.buyer_uname = builder.ToString();

                        // A trade counts in totalNumber and loadedCount only after it passes the
                        // null check and the name cleaning.
                        totalNumber++;
                        loadedCount++;
                        queue.Enqueue(item);
                    }

                    // Trades that were enqueued and trades skipped for having no App payload count
                    // toward loadedCount. Paging stops once that count reaches the total reported
                    // by the latest page.
                    if (loadedCount >= getTotalCount)
                    {
                        hasMore = false;
                    }
                    page++;
                }
                catch (Exception ex)
                {
                    // Each failure is logged in full and reported with the page number that
                    // failed.
                    log.Error(string.Concat(GetText(95222), ex.ToString()));
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(85662), page, ex.Message)));

                    retry++;
                    // Once retry passes retryAllCount, this day is given up. Progress is reported,
                    // the error goes to the trade list handler, and the remaining pages of the day
                    // are not fetched. OnStarting then continues with the next day.
                    if (retry > retryAllCount)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(95322), monthText, day.Day)));
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, ex.Message));
                        retry = 0;
                        return;
                    }
                    // Pauses two seconds before the loop refetches the same page.
                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// The raw response data goes through PayloadDecoder before JSON parsing. A null result
        /// makes UpdateOrders throw and retry the page.
        /// </summary>
        private MatrixTradeListResponse ParseTradeList(string data)
        {
            string json = PayloadDecoder.Decode(data);
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.DeserializeObject<MatrixTradeListResponse>(json, settings);
        }

        /// <summary>
        /// Saves queued trades one by one, then posts a summary through InvokeShopChanged. An
        /// exception that escapes SaveTrade's own handling ends the loop and is reported and
        /// logged, and no summary is sent.
        /// </summary>
        protected override void OnStopping()
        {
            int index = 1;
            try
            {
                // The loop exits only when OnStarting has finished and no trade remains, so trades
                // enqueued late are still saved.
                while (!updateAll || queue.Count != 0)
                {
                    // If the queue is empty and getTotalCount is still 0, no page has reported
                    // trades yet, so the loop posts a waiting message and sleeps 1.5 s. Once any
                    // page has reported a total, the loop retries the dequeue without sleeping.
                    if (queue.Count != 0 || getTotalCount != 0)
                    {
                        MatrixEcshopTrades trade;
                        // TryDequeue fails when the queue is empty under the getTotalCount branch.
                        // continue then re-tests the loop condition.
                        if (!queue.TryDequeue(out trade))
                        {
                            continue;
                        }

                        // Gives each trade a fresh retry budget in SaveTrade.
                        failCount = 0;
                        SaveTrade(trade);
                        // index is the 1-based count of trades handed to SaveTrade, including any
                        // that SaveTrade skipped or failed. It is shown against totalNumber.
                        string progress = string.Format(GetText(85950), index, totalNumber);
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Concat(GetText(85980), progress)));
                        index++;
                    }
                    else
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, GetText(85884)));
                        Thread.Sleep(1500);
                    }
                }

                string message = "";
                // A totalNumber of 0 gives a fixed message. 12 trades with no skips formats 12,
                // and 12 trades with 3 skipped formats both 12 and 3.
                if (totalNumber <= 0)
                {
                    message = GetText(85844);
                }
                else if (skippedCount <= 0)
                {
                    message = string.Format(GetText(85806), totalNumber);
                }
                else
                {
                    message = string.Format(GetText(85738), totalNumber, skippedCount);
                }

                InvokeShopChanged(new ShopLoginEventArgs(Login, message));
            }
            catch (Exception ex)
            {
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, GetText(85998)));
                log.Error(string.Concat(GetText(95354), ex));
            }
        }

        /// <summary>
        /// Returns early for a null item, an empty tid, a skip status or an unchanged modified
        /// time. Otherwise it maps every field and writes the trade and its orders in one
        /// transaction. Failures are retried by calling this method again.
        /// </summary>
        private void SaveTrade(MatrixEcshopTrades item)
        {
            if (item == null)
            {
                return;
            }

            bool isNew = false;
            try
            {
                string tid = item.tid;
                if (string.IsNullOrEmpty(tid))
                {
                    log.Error(string.Format(GetText(95434), item.status));
                    return;
                }

                // The lookup is by shop and trade number, so a repeated tid updates the same row
                // instead of adding a new one.
                TradeInfo trade = tradeBll.GetByTradeNo(Login.ShopId, tid);
                // A trade whose status or pay_status equals one of these resource values is
                // counted as skipped. Its stored row, if there is one, is deleted, and that
                // happens outside any transaction.
                if (item.status == GetText(82842) || item.pay_status == GetText(83064))
                {
                    skippedCount++;
                    if (trade != null)
                    {
                        tradeBll.Delete(trade.TradeId);
                    }
                    return;
                }

                // New rows get their shop identity fields only here. Existing rows keep theirs.
                if (trade == null)
                {
                    isNew = true;
                    trade = new TradeInfo();
                    trade.ShopType = Login.ShopType;
                    trade.ShopIdent = Login.ShopIdent;
                    trade.ShopId = Login.ShopId;
                }
                else
                {
                    // Unless IsForceUpdate is set, an existing trade is treated as unchanged when
                    // its stored LastUpdateTime equals the parsed modified time. It is then only
                    // made visible again if needed, and its orders are not touched. An empty
                    // modified maps to MySqlMaxDate in both places, so such trades match from the
                    // second save on.
                    if (!IsForceUpdate)
                    {
                        DateTime modified = string.IsNullOrEmpty(item.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.modified);
                        if (trade.LastUpdateTime.Equals(modified))
                        {
                            if (!trade.Visible)
                            {
                                trade.Visible = true;
                                tradeBll.Update(trade);
                            }
                            return;
                        }
                    }
                    isNew = false;
                }

                trade.Visible = true;
                trade.TradeNo = tid;
                trade.WuliuId = item.shipping_tid;
                trade.BuyerIdent = item.buyer_uname ?? "";
                trade.BuyerName = item.buyer_uname ?? "";
                trade.BuyerEmail = item.buyer_email ?? "";
                trade.Type = item.trade_type ?? GetText(82338);
                trade.TypeDesc = TradeStatusFormatter.FormatMatrixV2Label(trade.Type);
                // PostFee is zeroed here and then replaced further down by the parsed
                // shipping_fee.
                trade.PostFee = 0d;
                trade.PayFeePoint = 0d;
                trade.TotalCash = string.IsNullOrEmpty(item.total_trade_fee) ? 0d : Convert.ToDouble(item.total_trade_fee);
                trade.PayFeeTotal = string.IsNullOrEmpty(item.payed_fee) ? 0d : Convert.ToDouble(item.payed_fee);
                // For this trade type, SellerRecvRefund prefers step_paid_fee and falls back to
                // payed_fee when the first yields 0. For example, an empty step_paid_fee with
                // payed_fee 50 gives 50. StepStatus is set only for this type.
                if (trade.Type == GetText(91062))
                {
                    trade.SellerRecvRefund = string.IsNullOrEmpty(item.step_paid_fee) ? 0d : Convert.ToDouble(item.step_paid_fee);
                    if (trade.SellerRecvRefund.Equals(0d))
                    {
                        trade.SellerRecvRefund = string.IsNullOrEmpty(item.payed_fee) ? 0d : Convert.ToDouble(item.payed_fee);
                    }
                    trade.StepStatus = (byte)TradeStatusFormatter.ResolveEcshopStepStatus(item);
                }
                else
                {
                    trade.SellerRecvRefund = string.IsNullOrEmpty(item.payed_fee) ? 0d : Convert.ToDouble(item.payed_fee);
                }
                trade.State = item.status;
                trade.StateInt = (int)TradeStatusFormatter.ResolveEcshopTradeStatus(item);
                trade.StateDesc = TradeStatusFormatter.FormatEcshopTradeLabel(item);
                // The memo is truncated to 255 characters before two resource substrings are
                // removed, so the stored text can end up shorter than 255.
                trade.BuyerRemark = TextHelpers.TruncateText(item.buyer_memo ?? "", 255, true).Replace(GetText(60364), "").Replace(GetText(60370), "");
                trade.ReceiverName = item.receiver_name;
                // double.Parse throws on a non-numeric shipping_fee, which sends the trade into
                // the retry path of the catch block.
                trade.PostFee = double.Parse(item.shipping_fee ?? GetText(19572));
                trade.ReceiverPhone = item.receiver_phone;
                trade.ReceiverMobile = item.receiver_mobile;
                trade.CreateTime = string.IsNullOrEmpty(item.created) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.created);
                trade.PayTime = string.IsNullOrEmpty(item.pay_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.pay_time);
                trade.EndTime = string.IsNullOrEmpty(item.end_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.end_time);
                trade.ConsignTime = string.IsNullOrEmpty(item.consign_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.consign_time);
                trade.SellerRemark = TextHelpers.TruncateText(item.trade_memo, 255, true).Replace(GetText(60364), "").Replace(GetText(60370), "");
                trade.TransportType = item.shipping_type ?? "";
                trade.InvoiceTitle = item.invoice_title ?? "";
                trade.InvoiceContent = item.invoice_desc ?? "";
                trade.ReceiverZip = item.receiver_zip ?? "";
                // The state is normalized first, because ResolveRegionId below uses it together
                // with city and district.
                trade.ReceiverState = RegionResolver.NormalizeRegionCode(item.receiver_state ?? "");
                trade.ReceiverCity = item.receiver_city ?? "";
                trade.ReceiverDistrict = item.receiver_district ?? "";
                trade.ReceiverAddress = item.receiver_address ?? "";
                trade.CodFee = 0d;
                trade.LastUpdateTime = string.IsNullOrEmpty(item.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.modified);
                trade.CodStatus = item.cod_status ?? "";
                trade.RegionId = RegionResolver.ResolveRegionId(trade.ReceiverState, trade.ReceiverCity, trade.ReceiverDistrict);
                // RefundStatus becomes 1 when pay_status equals either of two resource values and
                // 0 otherwise.
                if (item.pay_status == GetText(83016) || item.pay_status == GetText(83042))
                {
                    trade.RefundStatus = 1;
                }
                else
                {
                    trade.RefundStatus = 0;
                }

                // One pass over the order lines collects the titles joined by a resource
                // separator, the summed items_num and the summed discount_fee.
                string titles = "";
                int goodsAmount = 0;
                double discountFee = 0d;
                foreach (MatrixEcshopOrder order in item.orders.order)
                {
                    titles = titles + (order.title + GetText(74548));
                    goodsAmount += order.items_num;
                    discountFee += string.IsNullOrEmpty(order.discount_fee) ? 0d : Convert.ToDouble(order.discount_fee);
                }

                // GoodsMoney is the trade's total_goods_fee; DiscountFee holds the summed discount of
                // the order lines.
                trade.GoodsMoney = string.IsNullOrEmpty(item.total_goods_fee) ? 0d : Convert.ToDouble(item.total_goods_fee);
                if (titles.Length > 0)
                {
                    // Drops the last character, so a one-character separator does not trail the
                    // joined titles.
                    titles = titles.Substring(0, titles.Length - 1);
                }
                trade.GoodsAmount = goodsAmount;
                trade.DiscountFee = discountFee;
                trade.GoodsTitle = TextHelpers.TruncateText(titles, 255, true);

                // Takes the order taker from the seller remark: the text after the first
                // OrderPrefix and before the last OrderSuffix. With prefix '[', suffix ']' and
                // remark 'x[Ann]y', start is 1+1=2 and end is 5, giving 'Ann'. A prefix or suffix
                // that is not found, or a suffix before the prefix, stores an empty string. With
                // only a suffix set, the text starts at index 0. When filtering is off, OrderTaker
                // keeps its existing value.
                if (IsOrderTakerFiltered && (OrderPrefix.Length > 0 || OrderSuffix.Length > 0))
                {
                    int start = 0;
                    int end = trade.SellerRemark.Length;
                    if (OrderPrefix.Length > 0)
                    {
                        start = trade.SellerRemark.IndexOf(OrderPrefix);
                        if (start > -1)
                        {
                            start += OrderPrefix.Length;
                        }
                    }
                    if (OrderSuffix.Length > 0)
                    {
                        end = trade.SellerRemark.LastIndexOf(OrderSuffix);
                    }
                    if (start > -1 && end > -1 && start < end)
                    {
                        trade.OrderTaker = trade.SellerRemark.Substring(start, end - start);
                        if (!string.IsNullOrEmpty(trade.OrderTaker))
                        {
                            trade.OrderTaker = TextHelpers.TruncateText(trade.OrderTaker, 50, true);
                        }
                    }
                    else
                    {
                        trade.OrderTaker = "";
                    }
                }

                // dlyBillNo stays empty, so the carrier fields below are written only when
                // shipping_type is non-empty. 206 is the seller flag that both branches apply.
                string dlyBillNo = "";
                string dlyCorp = item.shipping_type ?? "";
                int sellerFlag = 206;
                trade.ComboInfo = "";

                // The trade row and all its order rows share this transaction. A throw before
                // Commit leaves nothing committed, and the connection is closed in finally either
                // way.
                using (MySqlTransaction transaction = Zenmetra.BLL.DbAccess.GetDbTransaction())
                {
                    try
                    {
                        if (isNew)
                        {
                            if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                            {
                                trade.DlyCorp = dlyCorp;
                                trade.DlyBillNo = dlyBillNo;
                            }
                            // Shipping statuses are set only for new trades. A state or
                            // ship_status that matches the resource values gives 2, 2 and 1;
                            // otherwise all three are 0. Updates keep the stored values.
                            if (trade.State == GetText(82882) || item.ship_status == GetText(83194))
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
                            trade.SellerFlag = sellerFlag;
                            // The new id must be stored on trade before SaveOrder runs, because
                            // every order row is keyed by trade.TradeId.
                            int tradeId = tradeBll.Add(trade, transaction);
                            trade.TradeId = tradeId;
                        }
                        else
                        {
                            trade.SellerFlag = sellerFlag == 0 ? trade.SellerFlag : sellerFlag;
                            if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                            {
                                trade.DlyCorp = dlyCorp;
                                trade.DlyBillNo = dlyBillNo;
                            }
                            tradeBll.Update(trade, transaction);
                        }

                        foreach (MatrixEcshopOrder order in item.orders.order)
                        {
                            SaveOrder(order, trade, transaction);
                        }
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
                // Retries the whole save after two seconds, by recursion, until failCount exceeds
                // retryAllCount. It then reports the trade as failed and resets the counter. Each
                // failure is logged after the nested retry returns, so the innermost failure is
                // logged first.
                failCount++;
                if (failCount > retryAllCount)
                {
                    failCount = 0;
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(86286), item.tid, ex.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(86326), item.tid, failCount)));
                    SaveTrade(item);
                }
                log.Error(string.Concat(GetText(95520), ex.ToString()));
            }
        }

        /// <summary>
        /// Writes one order line of a trade inside the caller's transaction. Only the first entry
        /// of order_items supplies the stock code, sell code and stock attributes.
        /// </summary>
        private void SaveOrder(MatrixEcshopOrder item, TradeInfo trade, MySqlTransaction transaction)
        {
            OrderInfo order = new OrderInfo();
            order.TradeId = trade.TradeId;
            order.OriginalName = item.title ?? "";
            order.ItemName = item.title ?? "";
            order.DealPrice = string.IsNullOrEmpty(item.sale_price) ? 0d : Convert.ToDouble(item.sale_price);
            order.DealCount = item.items_num;

            List<MatrixOrderItem> items = item.order_items.item;
            if (!(items == null || items.Count <= 0))
            {
                MatrixOrderItem first = items[0];
                order.StockCode = first.sku_id.ToString();
                order.SellCode = first.bn;

                // A resource-named method is called on the dynamic sku_properties and a
                // resource-named member of the result is compared with a resource value. On a
                // match, the value is enumerated and two members of each element are formatted and
                // appended to StockAttr. Otherwise the value itself is assigned.
                dynamic properties = first.sku_properties;
                if (properties == null)
                {
                    order.StockAttr = "";
                }
                else
                {
                    dynamic kind = GetDynamicMember(InvokeDynamicMember((object)properties, GetText(95586)), GetText(62848));
                    if (kind == GetText(95604))
                    {
                        foreach (object property in properties)
                        {
                            order.StockAttr += InvokeStringMethod(GetText(95620), GetText(42562), GetDynamicMember(property, GetText(24788)), GetDynamicMember(property, GetText(25088)));
                        }
                    }
                    else
                    {
                        order.StockAttr = properties;
                    }
                }
            }

            // First removes any row keyed by a number built from oid and iid. The row saved next
            // is keyed by a number built with the same format from the trade number and orders_bn.
            // A second lookup then chooses between an update that reuses the found OrderId and an
            // insert.
            string orderNo = string.Format(GetText(86446), item.oid, item.iid);
            OrderInfo existing = orderBll.GetBy(trade.TradeId, orderNo, transaction);
            if (existing != null)
            {
                orderBll.DeleteBy(trade.TradeId, orderNo);
            }

            order.Status = item.status;
            order.ItemCode = item.iid.ToString();
            order.OrderNo = string.Format(GetText(86446), trade.TradeNo, item.orders_bn);
            order.DiscountFee = string.IsNullOrEmpty(item.discount_fee) ? 0d : Convert.ToDouble(item.discount_fee);

            OrderInfo saved = orderBll.GetBy(trade.TradeId, order.OrderNo, transaction);
            if (saved != null)
            {
                order.OrderId = saved.OrderId;
                orderBll.Update(order, transaction);
            }
            else
            {
                orderBll.Add(order, transaction);
            }
        }

        /// <summary>
        /// Messages, regex patterns and comparison values in this class come from this lookup by
        /// numeric id.
        /// </summary>
        private static string GetText(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Reads a property or field by name through the C# runtime binder. A new CallSite is built
        /// on each call.
        /// </summary>
        private static object GetDynamicMember(object target, string name)
        {
            var site = CallSite<Func<CallSite, object, object>>.Create(Binder.GetMember(CSharpBinderFlags.None, name, typeof(TradeSyncWorker), new[]
            {
                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
            }));
            return site.Target(site, target);
        }

        /// <summary>
        /// Calls a parameterless instance method by name on target, bound at runtime.
        /// </summary>
        private static object InvokeDynamicMember(object target, string name)
        {
            var site = CallSite<Func<CallSite, object, object>>.Create(Binder.InvokeMember(CSharpBinderFlags.None, name, null, typeof(TradeSyncWorker), new[]
            {
                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
            }));
            return site.Target(site, target);
        }

        /// <summary>
        /// Calls the static method name on System.String, with format passed as a constant string
        /// and two runtime-bound arguments. SaveOrder uses it to build each StockAttr fragment.
        /// </summary>
        private static object InvokeStringMethod(string name, string format, object first, object second)
        {
            var site = CallSite<Func<CallSite, Type, string, object, object, object>>.Create(Binder.InvokeMember(CSharpBinderFlags.None, name, null, typeof(TradeSyncWorker), new[]
            {
                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType | CSharpArgumentInfoFlags.IsStaticType, null),
                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType | CSharpArgumentInfoFlags.Constant, null),
                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
            }));
            return site.Target(site, typeof(string), format, first, second);
        }
    }
}
