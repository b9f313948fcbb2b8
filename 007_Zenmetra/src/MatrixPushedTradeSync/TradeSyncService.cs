/*
 * Pulls trades that the remote service has pushed for one shop, day by day over a date range, and
 * stores them in MySQL as trade rows with their order rows. OnStarting calls FetchMatrixTrades for
 * each day. FetchMatrixTrades pages through that day's trades, cleans the buyer names and puts
 * each trade on a shared queue. OnStopping takes trades off that queue and hands each one to
 * SaveTrade, and it finishes normally only after OnStarting has set its completion flag and the
 * queue is empty. SaveTrade deletes closed trades and skips unchanged ones unless IsForceUpdate is
 * set; it writes the rest, with their orders through SaveOrder, in one transaction. Messages,
 * patterns and status codes all come from GetText resource ids.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Zenmetra.Models;
using Zenmetra.ViewModels.Models;
using Zenmetra.Common.Models;
using Newtonsoft.Json;
using log4net;
using Microsoft.CSharp.RuntimeBinder;
using MySql.Data.MySqlClient;
using BindingBase;
using ShopSessions;
using Serialization;
using StringOperations;
using RegionLookup;
using MatrixShopApi;
using MatrixTradeStatusMapping;
using Resources2;

namespace MatrixPushedTradeSync
{
    /// <summary>
    /// Builds on ShopSyncBase, which supplies Login (session, shop ids, shop type), FromDate and
    /// ToDate, the order-taker filter settings and the Invoke* callbacks used to report progress
    /// and errors.
    /// </summary>
    internal class TradeSyncService : ShopSyncBase
    {
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Carries trades from FetchMatrixTrades to OnStopping. FetchMatrixTrades enqueues each
        /// trade and OnStopping dequeues it, so trades are saved in the order they were fetched.
        /// </summary>
        private ConcurrentQueue<MatrixTrades> matrix_queue;
        /// <summary>
        /// Goes up by one for each trade that is enqueued, across all days. It is therefore a count
        /// of queued trades, and OnStopping uses it as the progress total and in its final summary.
        /// </summary>
        private long m_maxNotifyTradeId;
        /// <summary>
        /// Set only after OnStarting has fetched every day. Until then, OnStopping treats an empty
        /// queue as "more may come" rather than finished.
        /// </summary>
        private bool m_isPrepareOverForForceUpdate;

        /// <summary>
        /// Both business-logic objects are created once and reused for every trade and order that
        /// this instance saves.
        /// </summary>
        private Zenmetra.BLL.Trade m_trade;
        private Zenmetra.BLL.Order m_order;

        /// <summary>
        /// Stored and returned by reference through GetPendingMessages and SetPendingMessages; no
        /// other member of this class reads it.
        /// </summary>
        private List<string> mWareHouseList;

        internal TradeSyncService()
        {
            matrix_queue = new ConcurrentQueue<MatrixTrades>();
            m_trade = new Zenmetra.BLL.Trade();
            m_order = new Zenmetra.BLL.Order();
        }

        /// <summary>
        /// Returns the same list instance that was last set, or null if none was set.
        /// </summary>
        internal List<string> GetPendingMessages()
        {
            return mWareHouseList;
        }

        internal void SetPendingMessages(List<string> value)
        {
            mWareHouseList = value;
        }

        /// <summary>
        /// Counts trades that SaveTrade treated as closed, whether or not a stored row existed to
        /// delete. OnStopping reports it next to the queued count.
        /// </summary>
        private int m_closedTradeCount;
        /// <summary>
        /// Counts consecutive failed attempts to save the current trade. OnStopping resets it
        /// before each new trade, and SaveTrade's catch block compares it with
        /// m_saveDbMaxExceptionCount.
        /// </summary>
        private int m_saveDbOldExceptionCount;
        /// <summary>
        /// Limit shared by both retry loops: the page retries in FetchMatrixTrades and the save
        /// retries in SaveTrade.
        /// </summary>
        private int m_saveDbMaxExceptionCount;
        /// <summary>
        /// Holds the total trade count reported for the day currently being fetched; each page
        /// overwrites it. It stays zero until some day returns trades, and OnStopping reads that
        /// zero as "nothing to save yet".
        /// </summary>
        private int m_notifyTradeTotalCount;
        private bool m_isForceUpdate;
        /// <summary>
        /// When true, SaveTrade rewrites trades that are already stored even if their modified time
        /// matches the stored LastUpdateTime.
        /// </summary>
        internal bool IsForceUpdate
        {
            get { return m_isForceUpdate; }
            set { m_isForceUpdate = value; }
        }

        /// <summary>
        /// Fetches every calendar day from FromDate through ToDate, inclusive. For example,
        /// FromDate on the 1st and ToDate on the 3rd at the same time of day give ts.Days = 2, so
        /// the loop runs for counts 0, 1 and 2, which is three days. ts.Days drops any partial day.
        /// </summary>
        protected override void OnStarting()
        {
            DateTime current_date = FromDate;
            DateTime end_date = ToDate;
            TimeSpan ts = end_date - current_date;
            int days = ts.Days;
            for (int count = 0; days >= count; count++)
            {
                FetchMatrixTrades(current_date);
                current_date = current_date.AddDays(1);
            }
            // Raised only after the loop, so OnStopping cannot report completion while days are
            // still being fetched.
            m_isPrepareOverForForceUpdate = true;
        }

        /// <summary>
        /// Pages through one day's pushed trades, 20 per request, and enqueues every trade with a
        /// non-empty App payload. Any failure while handling a page is caught below, and the same
        /// page is retried after two seconds. Once the failures on this day exceed
        /// m_saveDbMaxExceptionCount, the method reports through both callbacks and gives up on the
        /// day.
        /// </summary>
        private void FetchMatrixTrades(DateTime current_date)
        {
            bool hasMore = true;
            int fetchedCount = 0;
            int page = 1;
            int exceptionCount = 0;
            // Progress messages use resource text for the current month and the month number for
            // any other month; only the month is compared, not the year.
            string monthText = GetText(94870);
            if (current_date.Month != DateTime.Now.Month)
                monthText = current_date.Month.ToString();

            while (hasMore)
            {
                try
                {
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format("正在从matrix上获取淘宝订单,标准order_id = {0},[date_format:%Y-%m-%d]={1}", monthText, current_date.Day)));
                    // Formatting and re-parsing sets the time to the first and last second of
                    // current_date, so the request covers that whole day.
                    DateTime date = DateTime.Parse(current_date.ToString("yyyy-MM-dd 00:00:00"));
                    DateTime funcDate = DateTime.Parse(current_date.ToString("yyyy-MM-dd 23:59:59"));
                    ApiResult<string> trades = ApiRequestBuilder.SendTimeRangeRequest(Login.SessionId, Login.ShopType, date, funcDate, page, 20);
                    // Each of these three checks throws, so a failed call, an empty payload or an
                    // unparseable payload all reach the catch block and the same page is retried.
                    if (!trades.result)
                    {
                        string recordStamp = string.Format("拉取matrix推送的订单发生系统错误, code:{0},msg:{1}", trades.code, trades.msg);
                        throw new Exception(recordStamp);
                    }
                    if (string.IsNullOrWhiteSpace(trades.data))
                    {
                        throw new Exception("matrix返回的data为空");
                    }
                    MatrixTradeListResponse trade_response = ParseTradeList(trades.data);
                    if (trade_response == null)
                    {
                        string recordStamp = string.Format("拉取matrix推送的订单失败,返回值:{0}", new object[0]);
                        throw new Exception(recordStamp);
                    }
                    // When the day has no trades, the method returns at once without changing
                    // m_notifyTradeTotalCount.
                    if (trade_response.TradeCount == 0)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format("标准order_id = {0},[date_format:%Y-%m-%d]={1} 暂无推送", monthText, current_date.Day)));
                        return;
                    }
                    m_notifyTradeTotalCount = trade_response.TradeCount;
                    foreach (MatrixTrade matrixTrade in trade_response.TradeList)
                    {
                        // A trade with no App payload is still counted as fetched, so that
                        // fetchedCount can reach the day's total and paging ends.
                        if (string.IsNullOrEmpty(matrixTrade.App))
                        {
                            fetchedCount++;
                            continue;
                        }

                        JsonSerializerSettings settings = new JsonSerializerSettings();
                        settings.NullValueHandling = NullValueHandling.Ignore;
                        // The App field holds each trade as its own JSON document; null values are
                        // ignored so that fields missing from it keep their defaults.
                        MatrixTrades item = JsonConvert.DeserializeObject<MatrixTrades>(matrixTrade.App, settings);
                        if (item == null)
                        {
                            string recordStamp = string.Format("处理matrix推送的订单失败,返回值:{0}", new object[0]);
                            throw new Exception(recordStamp);
                        }

                        // Cleans the names one character at a time. A character that matches the
                        // resource pattern is kept, and any other character is replaced by the
                        // replacement text. For example, a two-character name whose second
                        // character fails the pattern becomes its first character followed by the
                        // replacement.
                        string pattern = GetText(95154);
                        string replacement = GetText(19002);
                        StringBuilder buffer = new StringBuilder();
                        if (!string.IsNullOrWhiteSpace(item.buyer_name))
                        {
                            string name = item.buyer_name;
                            for (int index = 0; index < name.Length; index++)
                            {
                                char val = name[index];
                                if (Regex.IsMatch(val.ToString(), pattern))
                                    buffer.Append(val.ToString());
                                else
                                    buffer.Append(replacement);
                            }
                            item.buyer_name = buffer.ToString();
                        }
                        // Emptied here so the cleaned uname does not start with the cleaned
                        // buyer_name.
                        buffer.Clear();
                        if (!string.IsNullOrWhiteSpace(item.buyer_uname))
                        {
                            string uname = item.buyer_uname;
                            for (int index = 0; index < uname.Length; index++)
                            {
                                char val = uname[index];
                                if (Regex.IsMatch(val.ToString(), pattern))
                                    buffer.Append(val.ToString());
                                else
                                    buffer.Append(replacement);
                            }
                            item.buyer_uname = buffer.ToString();
                        }
                        m_maxNotifyTradeId++;
                        fetchedCount++;
                        matrix_queue.Enqueue(item);
                    }
                    // The page number only advances after a page has been processed, so a caught
                    // exception retries the same page. Paging stops once the enqueued and skipped
                    // trades reach the day's total. A total of 45 needs pages 1, 2 and 3 (20 + 20
                    // + 5).
                    if (!(fetchedCount < m_notifyTradeTotalCount))
                        hasMore = false;
                    page++;
                }
                catch (Exception ex)
                {
                    // Logs the full exception and reports the page number with the error message
                    // before deciding whether to retry.
                    logger.Error(GetText(181662) + ex.ToString());
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(85662), page, ex.Message)));
                    // A retry count above the limit ends this day. It is reset to zero first,
                    // although exceptionCount is a local variable that is rebuilt on the next call
                    // anyway.
                    if (++exceptionCount > m_saveDbMaxExceptionCount)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(95322), monthText, current_date.Day)));
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, ex.Message));
                        exceptionCount = 0;
                        return;
                    }
                    // The pause comes before the retry. The page number is not advanced, so the
                    // same page is requested again.
                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// The data field is first passed through PayloadDecoder.Decode and then parsed as JSON,
        /// ignoring null values. A null result makes FetchMatrixTrades throw and retry the page.
        /// </summary>
        private MatrixTradeListResponse ParseTradeList(string data)
        {
            string json = PayloadDecoder.Decode(data);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.DeserializeObject<MatrixTradeListResponse>(json, settings);
        }

        /// <summary>
        /// Saves queued trades one at a time and numbers them from 1 in the progress messages. Any
        /// exception that escapes SaveTrade stops the loop; it is then reported through the
        /// trade-list callback and logged.
        /// </summary>
        protected override void OnStopping()
        {
            int index = 1;
            try
            {
                while (true)
                {
                    // Work remains while fetching is still running or trades are left in the
                    // queue. Only when neither is true is the summary sent and the method
                    // returned.
                    bool busy = !m_isPrepareOverForForceUpdate || matrix_queue.Count != 0;
                    if (!busy)
                    {
                        string message;
                        // Picks one of three summaries: nothing queued; queued trades with none
                        // closed; or queued trades together with the closed count.
                        if (m_maxNotifyTradeId <= 0L)
                            message = GetText(85844);
                        else if (m_closedTradeCount <= 0)
                            message = string.Format(GetText(85806), m_maxNotifyTradeId);
                        else
                            message = string.Format(GetText(85738), m_maxNotifyTradeId, m_closedTradeCount);
                        InvokeShopChanged(new ShopLoginEventArgs(Login, message));
                        return;
                    }

                    // Nothing is queued and no day has reported trades yet, so the method sends a
                    // waiting message and checks again after 1.5 seconds.
                    bool hasWork = matrix_queue.Count != 0 || m_notifyTradeTotalCount != 0;
                    if (!hasWork)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, GetText(85884)));
                        Thread.Sleep(1500);
                        continue;
                    }

                    MatrixTrades trade;
                    // If the dequeue finds nothing, the loop goes straight back to the checks
                    // above without pausing.
                    if (!matrix_queue.TryDequeue(out trade))
                        continue;

                    // Starting at zero for each trade gives every trade its own full set of save
                    // retries.
                    m_saveDbOldExceptionCount = 0;
                    SaveTrade(trade);
                    string progress = string.Format(GetText(85950), index, m_maxNotifyTradeId);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, GetText(85980) + progress));
                    index++;
                }
            }
            catch (Exception ex)
            {
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, GetText(85998)));
                logger.Error(GetText(181662) + ex);
            }
        }

        /// <summary>
        /// Maps one pushed trade onto a TradeInfo row and writes it, with its orders, in a single
        /// transaction. A failure retries the same trade after two seconds by calling SaveTrade
        /// again, until m_saveDbOldExceptionCount exceeds the limit.
        /// </summary>
        private void SaveTrade(MatrixTrades item)
        {
            if (item == null)
                return;

            bool isNew = false;
            try
            {
                string tid = item.tid;
                // Without a trade number there is no key for the database lookup, so the trade is
                // logged with its status and skipped.
                if (string.IsNullOrEmpty(tid))
                {
                    logger.Error(string.Format(GetText(95434), item.status));
                    return;
                }

                // Looks up the stored trade by this shop and trade number; null means the trade
                // has not been seen before.
                TradeInfo trade = m_trade.GetByTradeNo(Login.ShopId, tid);
                // A closed status, or the matching pay status, counts the trade as closed and
                // deletes any stored copy instead of saving it.
                if (item.status == GetText(82842) || item.pay_status == GetText(83064))
                {
                    m_closedTradeCount++;
                    if (trade != null)
                        m_trade.Delete(trade.TradeId);
                    return;
                }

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
                    // If the stored LastUpdateTime equals the pushed modified time, nothing is
                    // rewritten; the only change made is to restore Visible. A missing modified
                    // time becomes ConstInfo.MySqlMaxDate, which is the same value written below,
                    // so two missing times also count as equal.
                    if (!IsForceUpdate)
                    {
                        //mysql与matrix的状态一致,则不进行更新或添加
                        DateTime modified = string.IsNullOrEmpty(item.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.modified);
                        if (trade.LastUpdateTime.Equals(modified))
                        {
                            if (!trade.Visible)
                            {
                                trade.Visible = true;
                                m_trade.Update(trade);
                            }
                            return;
                        }
                    }
                    isNew = false;
                }

                // From here on, every trade is rewritten in full, whether it is new or existing.
                trade.Visible = true;
                trade.TradeNo = tid;
                trade.WuliuId = item.shipping_tid;
                // BuyerIdent and BuyerName both take the buyer_uname value that FetchMatrixTrades
                // cleaned.
                trade.BuyerIdent = item.buyer_uname ?? "";
                trade.BuyerName = item.buyer_uname ?? "";
                trade.BuyerEmail = item.buyer_email ?? "";
                // A missing trade_type falls back to resource text; that text then decides the
                // TypeDesc label and the branch below.
                trade.Type = item.trade_type ?? GetText(82338);
                trade.TypeDesc = TradeStatusFormatter.FormatMatrixV2Label(trade.Type);
                trade.PostFee = 0d;
                trade.PayFeePoint = 0d;
                trade.TotalCash = string.IsNullOrEmpty(item.total_trade_fee) ? 0d : Convert.ToDouble(item.total_trade_fee);
                trade.PayFeeTotal = string.IsNullOrEmpty(item.payed_fee) ? 0d : Convert.ToDouble(item.payed_fee);
                // For this trade type, SellerRecvRefund takes step_paid_fee and falls back to
                // payed_fee when the step amount is missing or zero, and a step status is also
                // worked out. Every other type uses payed_fee directly.
                if (trade.Type == GetText(91062))
                {
                    trade.SellerRecvRefund = string.IsNullOrEmpty(item.step_paid_fee) ? 0d : Convert.ToDouble(item.step_paid_fee);
                    if (trade.SellerRecvRefund.Equals(0d))
                        trade.SellerRecvRefund = string.IsNullOrEmpty(item.payed_fee) ? 0d : Convert.ToDouble(item.payed_fee);
                    trade.StepStatus = (byte)TradeStatusFormatter.ResolveMatrixStepStatus(item);
                }
                else
                {
                    trade.SellerRecvRefund = string.IsNullOrEmpty(item.payed_fee) ? 0d : Convert.ToDouble(item.payed_fee);
                }
                trade.State = item.status;
                trade.StateInt = (int)TradeStatusFormatter.ResolveMatrixTradeStatus(item);
                trade.StateDesc = TradeStatusFormatter.FormatMatrixTradeLabel(item);
                trade.BuyerRemark = TextHelpers.TruncateText(item.buyer_memo ?? "", 255, true).Replace(GetText(60364), "").Replace(GetText(60370), "");
                trade.ReceiverName = item.receiver_name;
                // Replaces the PostFee of zero set above. A shipping_fee that cannot be parsed
                // throws and so goes through the retry path.
                trade.PostFee = double.Parse(item.shipping_fee ?? GetText(19572));
                trade.ReceiverPhone = item.receiver_phone;
                trade.ReceiverMobile = item.receiver_mobile;
                // Missing time fields are stored as ConstInfo.MySqlMaxDate rather than null.
                trade.CreateTime = string.IsNullOrEmpty(item.created) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.created);
                trade.PayTime = string.IsNullOrEmpty(item.pay_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.pay_time);
                trade.EndTime = string.IsNullOrEmpty(item.end_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.end_time);
                trade.ConsignTime = string.IsNullOrEmpty(item.consign_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.consign_time);
                // Both remarks are cut to 255 characters before the two resource substrings are
                // removed, so the stored text can end up shorter than 255.
                trade.SellerRemark = TextHelpers.TruncateText(item.trade_memo, 255, true).Replace(GetText(60364), "").Replace(GetText(60370), "");
                trade.TransportType = item.shipping_type ?? "";
                trade.InvoiceTitle = item.invoice_title ?? "";
                trade.InvoiceContent = item.invoice_desc ?? "";
                trade.ReceiverZip = item.receiver_zip ?? "";
                trade.ReceiverState = RegionResolver.NormalizeRegionCode(item.receiver_state ?? "");
                trade.ReceiverCity = item.receiver_city ?? "";
                trade.ReceiverDistrict = item.receiver_district ?? "";
                trade.ReceiverAddress = item.receiver_address ?? "";
                trade.CodFee = 0d;
                trade.LastUpdateTime = string.IsNullOrEmpty(item.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(item.modified);
                trade.CodStatus = item.cod_status ?? "";
                // The region id is resolved from the normalized state code, not from the raw
                // receiver_state.
                trade.RegionId = RegionResolver.ResolveRegionId(trade.ReceiverState, trade.ReceiverCity, trade.ReceiverDistrict);
                // RefundStatus is 1 for either of the two matching pay statuses and 0 for any
                // other value.
                if (item.pay_status == GetText(83016) || item.pay_status == GetText(83042))
                    trade.RefundStatus = 1;
                else
                    trade.RefundStatus = 0;

                string goodsTitle = "";
                int goodsAmount = 0;
                double discountFee = 0d;
                // Builds the combined goods title and adds up the item counts and the discount
                // fees over all orders.
                foreach (MatrixOrder order in item.orders.order)
                {
                    goodsTitle = goodsTitle + (order.title + GetText(74548));
                    goodsAmount += order.items_num;
                    discountFee += string.IsNullOrEmpty(order.discount_fee) ? 0d : Convert.ToDouble(order.discount_fee);
                }
                trade.GoodsMoney = string.IsNullOrEmpty(item.total_goods_fee) ? 0d : Convert.ToDouble(item.total_goods_fee);
                // Only one character is dropped, so this removes the trailing separator only when
                // the separator is one character long. For example, with separator s, titles A and
                // B give AsBs, and the cut leaves AsB.
                if (goodsTitle.Length > 0)
                    goodsTitle = goodsTitle.Substring(0, goodsTitle.Length - 1);
                trade.GoodsAmount = goodsAmount;
                trade.DiscountFee = discountFee;
                trade.GoodsTitle = TextHelpers.TruncateText(goodsTitle, 255, true);

                // Takes the order taker from SellerRemark, as the text between the first
                // OrderPrefix and the last OrderSuffix. For example, with remark x[Tom]y, prefix [
                // and suffix ], start is 1 + 1 = 2 and end is 5, which gives Tom. When the filter
                // is off, the stored OrderTaker is kept as it was.
                if (IsOrderTakerFiltered && (OrderPrefix.Length > 0 || OrderSuffix.Length > 0))
                {
                    int start = 0;
                    int end = trade.SellerRemark.Length;
                    if (OrderPrefix.Length > 0)
                    {
                        start = trade.SellerRemark.IndexOf(OrderPrefix);
                        if (start > -1)
                            start += OrderPrefix.Length;
                    }
                    if (OrderSuffix.Length > 0)
                        end = trade.SellerRemark.LastIndexOf(OrderSuffix);
                    // A missing prefix gives start = -1, a missing suffix gives end = -1, and a
                    // suffix that comes before the prefix gives start >= end; each of these clears
                    // OrderTaker.
                    if (start > -1 && end > -1 && start < end)
                    {
                        trade.OrderTaker = trade.SellerRemark.Substring(start, end - start);
                        if (!string.IsNullOrEmpty(trade.OrderTaker))
                            trade.OrderTaker = TextHelpers.TruncateText(trade.OrderTaker, 50, true);
                    }
                    else
                    {
                        trade.OrderTaker = "";
                    }
                }

                // dlyBillNo is always empty, so the delivery fields below are set only when
                // shipping_type is present.
                string dlyBillNo = "";
                string dlyCorp = item.shipping_type ?? "";
                int sellerFlag = 206;
                trade.ComboInfo = "";

                // The trade row and all its order rows are written on one transaction, so nothing
                // is committed if anything throws before Commit.
                using (MySqlTransaction tran = Zenmetra.BLL.DbAccess.GetDbTransaction())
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
                            // Only a new trade gets its shipping statuses set here. A trade that
                            // already exists keeps the statuses it has stored.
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
                            // The new id must be put on trade before the order loop, because
                            // SaveOrder links each order to trade.TradeId.
                            int tradeId = m_trade.Add(trade, tran);
                            trade.TradeId = tradeId;
                        }
                        else
                        {
                            // A sellerFlag of zero would keep the stored flag; any other value
                            // replaces it.
                            trade.SellerFlag = sellerFlag == 0 ? trade.SellerFlag : sellerFlag;
                            if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                            {
                                trade.DlyCorp = dlyCorp;
                                trade.DlyBillNo = dlyBillNo;
                            }
                            m_trade.Update(trade, tran);
                        }

                        int orderIndex = 0;
                        // The running index is used by SaveOrder to build an order number for
                        // orders that have no oid.
                        foreach (MatrixOrder order in item.orders.order)
                        {
                            SaveOrder(order, trade.TradeId, tran, orderIndex++, item.tid);
                        }
                        tran.Commit();
                    }
                    finally
                    {
                        // Runs whether the commit succeeds or not, so the connection is closed
                        // before the using block disposes the transaction.
                        tran.Connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Below the limit, the method waits, reports the attempt number and calls itself
                // again with the same item. Above the limit, it reports the failure and resets the
                // counter. Each failed attempt is logged after that.
                m_saveDbOldExceptionCount++;
                if (m_saveDbOldExceptionCount > m_saveDbMaxExceptionCount)
                {
                    m_saveDbOldExceptionCount = 0;
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(86286), item.tid, ex.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(86326), item.tid, m_saveDbOldExceptionCount)));
                    SaveTrade(item);
                }
                logger.Error(GetText(95520) + ex.ToString());
            }
        }

        /// <summary>
        /// Upserts one order row inside the trade's transaction. The order is matched on tradeId
        /// and OrderNo: a match is updated under the existing OrderId, and anything else is
        /// inserted.
        /// </summary>
        private void SaveOrder(MatrixOrder item, int tradeId, MySqlTransaction tran, int index, string tid)
        {
            OrderInfo order = new OrderInfo();
            order.TradeId = tradeId;
            order.OriginalName = item.title ?? "";
            order.ItemName = item.title ?? "";
            order.DealPrice = string.IsNullOrEmpty(item.price) ? 0d : Convert.ToDouble(item.price);
            order.DealCount = item.items_num;

            string orderNo = item.oid ?? "";
            // When oid is blank, the order number is built from the trade number, with two
            // resource substrings removed, and the order's position in the trade.
            if (string.IsNullOrWhiteSpace(item.oid))
            {
                string tradeNo = tid.Replace(GetText(181750), "").Replace(GetText(181756), "");
                orderNo = string.Format(GetText(20960), tradeNo, index);
            }

            // Only the first order item supplies the stock code, sell code and SKU attributes.
            List<MatrixOrderItem> orderItems = item.order_items.order_item;
            if (orderItems != null && orderItems.Count > 0)
            {
                MatrixOrderItem orderItem = orderItems[0];
                order.StockCode = orderItem.sku_id.ToString();
                order.SellCode = orderItem.bn;
                if (orderItem.sku_properties == null)
                {
                    order.StockAttr = "";
                }
                else
                {
                    // sku_properties is bound at run time. A method named by a resource id is
                    // called on it, and one member of the result is compared with resource text.
                    // If they match, each property contributes two of its members, formatted
                    // through a static string method and appended to StockAttr.
                    object kind = GetMemberByName(InvokeMemberByName((object)orderItem.sku_properties, GetText(95586)), GetText(62848));
                    if ((dynamic)kind == GetText(95604))
                    {
                        foreach (object property in orderItem.sku_properties)
                        {
                            order.StockAttr += (dynamic)InvokeStringMethod(GetText(95620), GetText(42562), GetMemberByName(property, GetText(24788)), GetMemberByName(property, GetText(25088)));
                        }
                    }
                    else
                    {
                        // Otherwise, sku_properties is assigned to StockAttr as it is.
                        order.StockAttr = orderItem.sku_properties;
                    }
                }
            }

            order.Status = item.status;
            order.ItemCode = item.iid ?? "";
            order.OrderNo = orderNo;
            order.DiscountFee = string.IsNullOrEmpty(item.discount_fee) ? 0d : Convert.ToDouble(item.discount_fee);

            // The lookup runs on the same transaction, so an order added earlier in this save is
            // already visible to it.
            OrderInfo exist = m_order.GetBy(tradeId, order.OrderNo, tran);
            if (exist != null)
            {
                order.OrderId = exist.OrderId;
                m_order.Update(order, tran);
            }
            else
            {
                m_order.Add(order, tran);
            }
        }

        /// <summary>
        /// Reads a member by name through the C# runtime binder, the same as reading target.name on
        /// a dynamic value. A missing member throws at run time.
        /// </summary>
        private static object GetMemberByName(object target, string name)
        {
            CallSite<Func<CallSite, object, object>> site = CallSite<Func<CallSite, object, object>>.Create(
                Microsoft.CSharp.RuntimeBinder.Binder.GetMember(CSharpBinderFlags.None, name, typeof(TradeSyncService),
                    new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) }));
            return site.Target(site, target);
        }

        /// <summary>
        /// Calls a method with no arguments, chosen by name, on target at run time and returns its
        /// result as object.
        /// </summary>
        private static object InvokeMemberByName(object target, string name)
        {
            CallSite<Func<CallSite, object, object>> site = CallSite<Func<CallSite, object, object>>.Create(
                Microsoft.CSharp.RuntimeBinder.Binder.InvokeMember(CSharpBinderFlags.None, name, null, typeof(TradeSyncService),
                    new[] { CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null) }));
            return site.Target(site, target);
        }

        /// <summary>
        /// Calls a static string method chosen by name. format is passed with its compile-time
        /// string type, and the two values are bound at run time.
        /// </summary>
        private static object InvokeStringMethod(string name, string format, object arg1, object arg2)
        {
            CallSite<Func<CallSite, Type, string, object, object, object>> site = CallSite<Func<CallSite, Type, string, object, object, object>>.Create(
                Microsoft.CSharp.RuntimeBinder.Binder.InvokeMember(CSharpBinderFlags.None, name, null, typeof(TradeSyncService),
                    new[]
                    {
                        CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType | CSharpArgumentInfoFlags.IsStaticType, null),
                        CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType | CSharpArgumentInfoFlags.Constant, null),
                        CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                        CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null)
                    }));
            return site.Target(site, typeof(string), format, arg1, arg2);
        }

        /// <summary>
        /// Fetches resource text by numeric id; every message, pattern, separator and status code
        /// in this class comes through here.
        /// </summary>
        private static string GetText(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
