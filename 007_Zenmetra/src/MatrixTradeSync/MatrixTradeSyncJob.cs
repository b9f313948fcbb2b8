/*
 * Downloads trades from a shop API one day at a time, cleans the buyer names and queues each trade
 * for storage. Then it writes each trade and its orders to MySQL. OnStarting is the producer: it
 * pages through the API for every day from FromDate to ToDate, fills a concurrent queue, and
 * finally sets mIsFinishPrepareData. OnStopping is the consumer: it keeps dequeuing and passing
 * trades to SaveData until that flag is set and the queue is empty. SaveData inserts, updates,
 * deletes or skips each trade and saves its orders through SaveOrder inside one transaction,
 * retrying on failure. Progress and results are reported through the base class callbacks.
 */
using System;
using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Threading;

using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.ViewModels.Models;
using Zenmetra.Common.Models;
using Newtonsoft.Json;
using log4net;
using MySql.Data.MySqlClient;
using BindingBase;
using MatrixShopApi;
using MatrixTradeStatusMapping;
using RegionLookup;
using Resources2;
using Serialization;
using ShopSessions;
using StringOperations;

namespace MatrixTradeSync
{
    internal class MatrixTradeSyncJob : ShopSyncBase
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Queue shared by the two phases: DoPrepareData enqueues cleaned trades and OnStopping
        /// dequeues them for SaveData.
        /// </summary>
        private ConcurrentQueue<MatrixTradesV2> mMatrixTradeCquery;
        private int mMaxSyncTradeNumber;

        /// <summary>
        /// Counts trades enqueued, not trades saved; OnStopping shows it in progress messages and
        /// in the final summary.
        /// </summary>
        private long mTotalTradeCount;
        /// <summary>
        /// Set only after every day has been downloaded; until then OnStopping keeps polling even
        /// when the queue is empty.
        /// </summary>
        private bool mIsFinishPrepareData;
        private Zenmetra.BLL.Trade mTradeBLL = new Zenmetra.BLL.Trade();
        private Zenmetra.BLL.Order mOrderBLL = new Zenmetra.BLL.Order();
        private List<string> errLog;
        /// <summary>
        /// Incremented only in SaveData's delete branch, so the summary's order figure counts
        /// trades that took that branch.
        /// </summary>
        private int mTotalOrderCount;
        /// <summary>
        /// Despite its name, this holds the TradeCount of the latest list response; it ends the
        /// page loop and tells OnStopping whether any data has been announced yet.
        /// </summary>
        private int mTotalPreparedPages;
        /// <summary>
        /// Retry limit shared by page downloads in DoPrepareData and trade saves in SaveData.
        /// </summary>
        private int mRetryOrderTimes;
        /// <summary>
        /// Per-trade save attempt counter; OnStopping resets it before each trade and SaveData
        /// resets it after giving up.
        /// </summary>
        private int mSaveDataRetryTimes;
        private bool mIsAppendRemark;
        private bool mForceUpdate;

        internal MatrixTradeSyncJob()
        {
            mMatrixTradeCquery = new ConcurrentQueue<MatrixTradesV2>();
        }

        #region Public interface

        internal List<string> ShopIds
        {
            // Backed by the errLog field.
            get { return errLog; }
            set { errLog = value; }
        }

        /// <summary>
        /// When true, SaveData rewrites an existing trade even if its stored LastUpdateTime equals
        /// the incoming modified time.
        /// </summary>
        internal bool IsForceUpdate
        {
            get { return mForceUpdate; }
            set { mForceUpdate = value; }
        }

        #endregion

        #region Protected type methods
        protected override void OnStarting()
        {
            DateTime startTime = FromDate;
            DateTime endTime = ToDate;
            TimeSpan cost = endTime - startTime;
            // Only whole days count, so a range of 2 days 12 hours gives 2.
            int days = cost.Days;

            // The bound is inclusive, so days + 1 calls run. For example, FromDate Jan 1 and
            // ToDate Jan 3 12:00 give days = 2 and fetch Jan 1, Jan 2 and Jan 3. Each call still
            // asks for the range from its own start through ToDate.
            for (int i = 0; days >= i; i++)
            {
                DoPrepareData(startTime);
                startTime = startTime.AddDays(1);
            }

            // Raised only after the loop, so OnStopping cannot finish while days remain to be
            // fetched.
            mIsFinishPrepareData = true;
        }

        /// <summary>
        /// Pages through the trades for one start date. It cleans each trade and enqueues it, and
        /// it returns when the response reports no trades, when enough trades have been fetched, or
        /// when retries run out.
        /// </summary>
        private void DoPrepareData(DateTime start_time)
        {
            bool hasMore = true;
            int fetchedCount = 0;
            int pageNo = 1;
            int retryTimes = 0;
            // The default label comes from a resource string; only the month number is compared
            // below, so the same month in another year also keeps the default.
            string monthText = ResourceLookup.GetString2(94870);

            if (start_time.Month != DateTime.Now.Month)
            {
                monthText = start_time.Month.ToString();
            }

            // hasMore turns false only once fetchedCount reaches the reported total; errors throw
            // into the catch below and repeat the same page.
            while (hasMore)
            {
                try
                {
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format("开始下载淘宝天猫数据 时间 {0} 日", monthText, start_time.Day)));

                    #region 下载数据

                    // Requests page pageNo with 20 trades per page, for the span from start_time
                    // up to ToDate.
                    ApiResult<string> resStr = ApiRequestBuilder.SendTimeRangeRequest(
                        Login.SessionId,
                        Login.ShopType,
                        start_time,
                        ToDate,
                        pageNo,
                        20);

                    if (!resStr.result)
                    {
                        string errMsg = String.Format("子线程获取交易列表错误 code={0} msg={1}", resStr.code, resStr.msg);

                        throw new Exception(errMsg);
                    }
                    else if (string.IsNullOrWhiteSpace(resStr.data))
                    {
                        throw new Exception("返回空！");
                    }

                    // A null result from decoding and deserializing is treated like a failed
                    // request and goes to the retry logic.
                    MatrixTradeListResponse res = ParseTradeList(resStr.data);
                    if (res == null)
                    {
                        string errMsg = String.Format("子线程获取交易列表,反序列化失败 data={0}");
                        throw new Exception(errMsg);
                    }
                    else
                    {
                        // Zero trades ends this day at once without touching mTotalPreparedPages,
                        // so the field keeps any earlier day's value.
                        if (res.TradeCount == 0)
                        {
                            InvokeLoginCallback(new ShopLoginEventArgs(Login,
                                String.Format("子线程获取交易列表,空数据 无交易 date={0} 日", monthText, start_time.Day)));
                            return;
                        }
                        else
                        {
                            mTotalPreparedPages = res.TradeCount;
                        }
                    }

                    foreach (MatrixTrade trade in res.TradeList)
                    {
                        // Trades without a detail payload are skipped but still count toward
                        // fetchedCount.
                        if (string.IsNullOrEmpty(trade.App))
                        {
                            fetchedCount++;
                            continue;
                        }

                        // Each trade's App field carries the full trade as JSON; a result that
                        // deserializes to null aborts the page and triggers a retry.
                        MatrixTradesV2 tradeObj = JsonConvert.DeserializeObject<MatrixTradesV2>(trade.App);

                        if (tradeObj == null)
                        {
                            string errMsg = String.Format("反序列化息交易详串错误！");
                            throw new Exception(errMsg);
                        }

                        StringBuilder nameBuilder = new StringBuilder();

                        string name = tradeObj.buyer_name ?? "";
                        // Each character is tested on its own against the resource pattern.
                        // Matching characters are kept, and every other character is replaced by
                        // the resource string. A missing name becomes an empty string.
                        for (int index = 0; index < name.Length; index++)
                        {
                            char ch = name[index];
                            if (Regex.IsMatch(ch.ToString(), ResourceLookup.GetString2(95154)))
                            {
                                nameBuilder.Append(ch.ToString());
                            }
                            else
                            {
                                nameBuilder.Append(ResourceLookup.GetString2(19002));
                            }
                        }
                        tradeObj.buyer_name = nameBuilder.ToString();
                        nameBuilder.Clear();

                        // buyer_uname gets the same per-character cleaning as buyer_name; SaveData
                        // later copies this cleaned value into both BuyerIdent and BuyerName.
                        name = tradeObj.buyer_uname ?? "";
                        for (int index = 0; index < name.Length; index++)
                        {
                            char ch = name[index];
                            if (Regex.IsMatch(ch.ToString(), ResourceLookup.GetString2(95154)))
                            {
                                nameBuilder.Append(ch.ToString());
                            }
                            else
                            {
                                nameBuilder.Append(ResourceLookup.GetString2(19002));
                            }
                        }
                        tradeObj.buyer_uname = nameBuilder.ToString();

                        // Only trades with a detail payload are counted here and enqueued, while
                        // skipped ones raise fetchedCount alone.
                        mTotalTradeCount++;
                        fetchedCount++;
                        mMatrixTradeCquery.Enqueue(tradeObj);
                    }
                    #endregion

                    // Example: TradeCount 45 with 20 per page stops after page 3, when
                    // fetchedCount reaches 45. Trades enqueued before a mid-page failure stay
                    // queued and counted, and the retried page sends them again.
                    if (fetchedCount >= mTotalPreparedPages)
                    {
                        hasMore = false;
                    }
                    // Reached only after a page succeeds, so a failed page is requested again with
                    // the same number.
                    pageNo++;
                }
                catch (Exception ex)
                {
                    log.Error(ResourceLookup.GetString2(95636) + ex.ToString());
                    InvokeLoginCallback(new ShopLoginEventArgs(Login,
                        String.Format(ResourceLookup.GetString2(85662), pageNo, ex.Message)));

                    // A successful page does not reset retryTimes, so failures add up across all
                    // pages of the day. Once they pass mRetryOrderTimes, the day is abandoned and
                    // the error goes to the trade list handler.
                    retryTimes++;
                    if (retryTimes > mRetryOrderTimes)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login,
                           String.Format("交易数据获取失败! 时间 ={0} 日 异常 = {1} 超过最大重试次数", monthText, start_time.Day)));
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, ex.Message));
                        retryTimes = 0;
                        return;
                    }

                    // Waits two seconds before the same page is requested again.
                    Thread.Sleep(2000);
                }
            }
        }

        private MatrixTradeListResponse ParseTradeList(string data)
        {
            // The raw response is decoded first; nulls in the JSON are ignored, so they leave the
            // response object's defaults in place.
            string json = PayloadDecoder.Decode(data);
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.DeserializeObject<MatrixTradeListResponse>(json, settings);
        }

        /// <summary>
        /// Consumer loop: saves queued trades one by one until preparation has finished and the
        /// queue is drained, then reports a summary. Any exception escaping SaveData ends the loop
        /// and skips the summary.
        /// </summary>
        protected override void OnStopping()
        {
            int savedIndex = 1;
            try
            {
                // Keeps running while either condition holds, so it waits for late trades even
                // after the queue briefly empties.
                while (!mIsFinishPrepareData || mMatrixTradeCquery.Count != 0)
                {
                    MatrixTradesV2 matrixTradesV2;

                    // With an empty queue and no reported total, it shows a waiting message and
                    // pauses 1.5 seconds. With an empty queue and a nonzero total, TryDequeue
                    // fails and the loop checks again without pausing.
                    if (mMatrixTradeCquery.Count == 0 && mTotalPreparedPages == 0)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, "没数据可以保存,请稍候..."));
                        Thread.Sleep(1500);
                        continue;
                    }

                    if (!mMatrixTradeCquery.TryDequeue(out matrixTradesV2))
                    {
                        continue;
                    }
                    else
                    {
                        // Resetting here gives every trade its own full retry budget in SaveData.
                        mSaveDataRetryTimes = 0;
                        SaveData(matrixTradesV2);
                        // savedIndex is a running count starting at 1, shown next to
                        // mTotalTradeCount rather than as a real percentage.
                        string msg = String.Format("保存交易完成百分比 {0}％ dataCount {1}", savedIndex, mTotalTradeCount);
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, ResourceLookup.GetString2(85980) + msg));
                        savedIndex++;
                    }
                }

                string summary = "";
                // Three outcomes: no trades queued, trades but no delete-branch hits, or both
                // counts shown.
                if (mTotalTradeCount <= 0)
                {
                    summary = ResourceLookup.GetString2(85844);
                }
                else if (mTotalOrderCount <= 0)
                {
                    summary = String.Format(ResourceLookup.GetString2(85806), mTotalTradeCount);
                }
                else
                {
                    summary = String.Format(ResourceLookup.GetString2(85738), mTotalTradeCount, mTotalOrderCount);
                }
                InvokeShopChanged(new ShopLoginEventArgs(Login, summary));
            }
            catch (Exception e)
            {
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, "保存交易出错 请联系开发人员!!"));
                log.Error(e);
            }

        }

        /// <summary>
        /// Stores one trade. Trades with certain status values are deleted, unchanged trades are
        /// skipped unless forced, and all others are inserted or updated with their orders in one
        /// transaction. On any exception it calls itself again, up to mRetryOrderTimes extra
        /// attempts.
        /// </summary>
        private void SaveData(MatrixTradesV2 data)
        {
            if (data == null)
            {
                return;
            }

            bool isSaveTrade = false;

            try
            {
                string tradeNo = data.tid.ToString();

                // An empty trade number cannot be looked up or stored, so the trade is logged with
                // its status and dropped.
                if (string.IsNullOrEmpty(tradeNo))
                {
                    log.Error(String.Format(ResourceLookup.GetString2(95434), data.status));
                    return;
                }

                // Looked up by shop id and trade number, which decides below between insert,
                // update, delete or skip.
                TradeInfo trade = mTradeBLL.GetByTradeNo(Login.ShopId, tradeNo);

                // Trades whose status or pay status equals these resource values are never stored,
                // and any stored copy is deleted.
                if (data.status == ResourceLookup.GetString2(82842) || data.pay_status == ResourceLookup.GetString2(83064))
                {
                    mTotalOrderCount++;
                    if (trade != null)
                    {
                        mTradeBLL.Delete(trade.TradeId);
                    }
                    return;
                }

                // A new trade gets its shop identity here; isSaveTrade selects Add rather than
                // Update inside the transaction.
                if (trade == null)
                {
                    isSaveTrade = true;
                    trade = new TradeInfo();
                    trade.ShopType = Login.ShopType;
                    trade.ShopIdent = Login.ShopIdent;
                    trade.ShopId = Login.ShopId;
                }
                else
                {
                    if (!this.IsForceUpdate)
                    {
                        // An empty modified value maps to ConstInfo.MySqlMaxDate, the same value
                        // stored in LastUpdateTime below, so two empty values also count as
                        // unchanged.
                        DateTime compareModifiedTime = string.IsNullOrEmpty(data.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(data.modified);
                        if (trade.LastUpdateTime.Equals(compareModifiedTime))
                        {
                            // Even an unchanged trade is made visible again if it was hidden, and
                            // then it returns without touching its orders.
                            if (!trade.Visible)
                            {
                                trade.Visible = true;
                                mTradeBLL.Update(trade);
                            }
                            return;
                        }
                    }
                    isSaveTrade = false;
                }

                trade.Visible = true;
                trade.TradeNo = tradeNo;
                trade.WuliuId = data.shipping_tid;
                // BuyerIdent and BuyerName both come from the cleaned buyer_uname.
                trade.BuyerIdent = data.buyer_uname ?? "";
                trade.BuyerName = data.buyer_uname ?? "";
                trade.BuyerEmail = data.receiver_email ?? "";
                trade.Type = ResourceLookup.GetString2(82338);
                trade.TypeDesc = TradeStatusFormatter.FormatMatrixV2Label(trade.Type);
                trade.PostFee = 0;
                trade.PayFeePoint = 0;
                trade.TotalCash = data.total_trade_fee;
                trade.PayFeeTotal = data.payed_fee;
                trade.SellerRecvRefund = data.payed_fee;
                trade.State = data.status;
                trade.StateInt = (int)TradeStatusFormatter.ResolveMatrixV2TradeStatus(data);
                trade.StateDesc = TradeStatusFormatter.FormatMatrixV2Summary(data);
                // Buyer and seller remarks are both built from trade_memo, cut to 255 characters,
                // with two resource strings removed.
                trade.BuyerRemark = TextHelpers.TruncateText(data.trade_memo ?? "", 255, true).Replace(ResourceLookup.GetString2(60364), "").Replace(ResourceLookup.GetString2(60370), "");
                trade.ReceiverName = data.receiver_name;
                trade.PostFee = data.shipping_fee;
                trade.ReceiverPhone = data.receiver_phone;
                trade.ReceiverMobile = data.receiver_mobile;
                trade.CreateTime = string.IsNullOrEmpty(data.created) ? ConstInfo.MySqlMaxDate : DateTime.Parse(data.created);
                trade.PayTime = string.IsNullOrEmpty(data.pay_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(data.pay_time);
                // EndTime, ConsignTime and LastUpdateTime all come from the modified time.
                // LastUpdateTime is what the unchanged check above compares against next time.
                trade.EndTime = string.IsNullOrEmpty(data.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(data.modified);
                trade.ConsignTime = string.IsNullOrEmpty(data.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(data.modified);
                trade.SellerRemark = TextHelpers.TruncateText(data.trade_memo, 255, true).Replace(ResourceLookup.GetString2(60364), "").Replace(ResourceLookup.GetString2(60370), "");
                trade.TransportType = data.shipping_type ?? "";
                trade.InvoiceTitle = data.invoice_title ?? "";
                trade.InvoiceContent = data.invoice_desc ?? "";
                trade.ReceiverZip = data.receiver_zip ?? "";
                trade.ReceiverState = RegionResolver.NormalizeRegionCode(data.receiver_state ?? "");
                trade.ReceiverCity = data.receiver_city ?? "";
                trade.ReceiverDistrict = data.receiver_district ?? "";
                trade.ReceiverAddress = data.receiver_address ?? "";
                trade.CodFee = 0;
                trade.LastUpdateTime = string.IsNullOrEmpty(data.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(data.modified);
                trade.CodStatus = "";
                // The region id is resolved from the normalized state plus the raw city and
                // district.
                trade.RegionId = RegionResolver.ResolveRegionId(trade.ReceiverState, trade.ReceiverCity, trade.ReceiverDistrict);

                // RefundStatus is 1 when the pay status matches either of two resource values,
                // otherwise 0.
                if (data.pay_status == ResourceLookup.GetString2(83016) || data.pay_status == ResourceLookup.GetString2(83042))
                {
                    trade.RefundStatus = 1;
                }
                else
                {
                    trade.RefundStatus = 0;
                }

                string goodsTitle = "";
                int goodsAmount = 0;
                double discountFee = 0;

                // Builds one title from every order with a separator after each title, and sums
                // item counts and discounts across orders.
                foreach (MatrixOrderV2 orderData in data.orders.order)
                {

                    goodsTitle += orderData.title + ResourceLookup.GetString2(74548);

                    goodsAmount += orderData.items_num;

                    discountFee += orderData.discount_fee;

                }

                trade.GoodsMoney = data.total_goods_fee;

                if (!string.IsNullOrEmpty(goodsTitle))
                {
                    // Removes one trailing character, the end of the last separator.
                    goodsTitle = goodsTitle.Substring(0, goodsTitle.Length - 1);
                }

                trade.GoodsAmount = goodsAmount;
                trade.DiscountFee = discountFee;
                trade.GoodsTitle = TextHelpers.TruncateText(goodsTitle, 255, true);

                // OrderTaker is changed only when filtering is on and a prefix or suffix is set;
                // otherwise an updated trade keeps its stored OrderTaker.
                if (this.IsOrderTakerFiltered && (this.OrderPrefix.Length > 0 || this.OrderSuffix.Length > 0))
                {
                    int splitIndex = 0;
                    // Without a prefix the slice starts at 0, and without a suffix it runs to the
                    // end of the remark.
                    int lastIndex = trade.SellerRemark.Length;
                    if (this.OrderPrefix.Length > 0)
                    {
                        splitIndex = trade.SellerRemark.IndexOf(this.OrderPrefix);
                        if (splitIndex > -1)
                        {
                            splitIndex += this.OrderPrefix.Length;
                        }
                    }
                    if (this.OrderSuffix.Length > 0)
                    {
                        lastIndex = trade.SellerRemark.LastIndexOf(this.OrderSuffix);
                    }
                    // Example: remark "note[Ann]x" with prefix "[" and suffix "]" gives start 5
                    // and end 8, so OrderTaker is "Ann". With only the prefix set, the end is 10
                    // and the result is "Ann]x". A missing marker gives -1 and an empty
                    // OrderTaker.
                    if (splitIndex > -1 && lastIndex > -1 && splitIndex < lastIndex)
                    {
                        trade.OrderTaker = trade.SellerRemark.Substring(splitIndex, lastIndex - splitIndex);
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

                string dlyCorp = "";
                string dlyBillNo = "";
                dlyBillNo = "";
                // The courier field comes from shipping_type while the bill number stays empty, so
                // the delivery fields below are set whenever shipping_type is not empty.
                dlyCorp = data.shipping_type ?? "";
                int sellerFlag = 206;
                trade.ComboInfo = "";

                MySqlConnection conn = null;
                // The trade row and all its order rows are written through this one transaction;
                // conn is kept so the finally block can close it.
                using (MySqlTransaction tran = Zenmetra.BLL.DbAccess.GetDbTransaction())
                {
                    conn = tran.Connection;
                    try
                    {

                        if (isSaveTrade)
                        {

                            if (!string.IsNullOrEmpty(dlyBillNo) || !string.IsNullOrEmpty(dlyCorp))
                            {
                                trade.DlyCorp = dlyCorp;
                                trade.DlyBillNo = dlyBillNo;
                            }

                            // Only new trades get shipping statuses: 2/2/1 when the state or ship
                            // status matches the resource values, otherwise all 0. Updates keep
                            // the stored values.
                            if (trade.State == ResourceLookup.GetString2(82882) || data.ship_status == ResourceLookup.GetString2(83194))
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
                            // Add returns the new TradeId, and SaveOrder needs it below to link
                            // the orders.
                            trade.TradeId = this.mTradeBLL.Add(trade, tran);

                        }
                        else
                        {

                            // The stored flag is kept only when sellerFlag is 0; otherwise it is
                            // overwritten.
                            trade.SellerFlag = sellerFlag == 0 ? trade.SellerFlag : sellerFlag;

                            if (!string.IsNullOrEmpty(dlyBillNo) || !string.IsNullOrEmpty(dlyCorp))
                            {
                                trade.DlyCorp = dlyCorp;
                                trade.DlyBillNo = dlyBillNo;
                            }

                            this.mTradeBLL.Update(trade, tran);

                        }


                        // Save the related order to database.
                        foreach (MatrixOrderV2 order in data.orders.order)
                        {
                            SaveOrder(order, trade.TradeId, tran);
                        }

                        // Commit runs only after the trade and every order have been written, so
                        // any exception before it skips the commit.
                        tran.Commit();
                    }
                    finally
                    {
                        // The connection is closed whether or not the commit was reached.
                        conn.Close();
                    }
                }
            }
            catch (Exception exx)
            {
                this.mSaveDataRetryTimes++;
                // Example with a limit of 2: the first and second failures retry and the third
                // gives up, so there are at most limit + 1 attempts per trade.
                if (this.mSaveDataRetryTimes <= this.mRetryOrderTimes)
                {
                    System.Threading.Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format("交易详 失败,重试中... 异常:", data.tid, mSaveDataRetryTimes)));
                    // The retry repeats the whole method, including the lookup, so a trade stored
                    // by an earlier attempt is found and updated. Each failed attempt logs its
                    // exception after the nested call returns.
                    SaveData(data);
                }
                else
                {
                    mSaveDataRetryTimes = 0;
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format("交易详 失败---异常: ", data.tid, exx.Message)));
                }
                log.Error(ResourceLookup.GetString2(95520) + exx.ToString());
            }
        }

        /// <summary>
        /// For a positive value, returns the digit count minus one, since the cast truncates the
        /// logarithm: 9 gives 0, 10 gives 1, 123 gives 2.
        /// </summary>
        private static int GetExponent(long value)
        {
            return (int)Math.Log10(value);
        }

        /// <summary>
        /// Builds an order row from the API order and its first order item, then updates or adds it
        /// by trade id and the computed OrderNo within the caller's transaction.
        /// </summary>
        private void SaveOrder(MatrixOrderV2 order, int tradeId, MySqlTransaction tran)
        {
            OrderInfo ordr = new OrderInfo();

            ordr.TradeId = tradeId;
            ordr.OriginalName = order.title ?? "";
            ordr.ItemName = order.title ?? "";
            ordr.DealPrice = order.price;
            ordr.DealCount = order.items_num;

            long oid = Convert.ToInt64(order.oid);
            long skuId = 0;

            List<OrderItemV2> orderItems = order.order_items.order_item;

            if (orderItems != null && orderItems.Count > 0)
            {
                // Only the first order item supplies the SKU, seller code, attributes and status;
                // any further items are ignored.
                OrderItemV2 orderItem = orderItems[0];

                ordr.StockCode = orderItem.sku_id;
                skuId = Convert.ToInt64(orderItem.sku_id);
                ordr.SellCode = orderItem.bn;

                // sku_properties may be null, a plain string, or a collection of key/value pairs,
                // and each form is handled separately.
                if (orderItem.sku_properties == null)
                {
                    ordr.StockAttr = "";
                }
                else if (orderItem.sku_properties is string)
                {
                    ordr.StockAttr = orderItem.sku_properties;
                }
                else
                {
                    // Pairs are appended as Key:Value with no separator, so {color: red, size: L}
                    // gives "color:redsize:L".
                    foreach (dynamic kvp in orderItem.sku_properties)
                    {
                        ordr.StockAttr += string.Format("{0}:{1}", kvp.Key, kvp.Value);
                    }
                }

                ordr.Status = orderItem.status;
            }

            ordr.ItemCode = order.iid.ToString();
            // OrderNo combines the order id and the SKU id: oid is scaled by 10 to the power of
            // its own digit count minus one, and then skuId is added. For example, oid 123 gives
            // exponent 2, so 100 * 123 + 45 = 12345 for SKU 45. With no order items, skuId stays 0
            // and the result is just 12300. The number is worked out without a long's limit, so an
            // order id of ten or more digits does not wrap.
            ordr.OrderNo = ((System.Numerics.BigInteger)Math.Pow(10d, GetExponent(order.oid)) * oid + skuId).ToString();
            ordr.DiscountFee = order.discount_fee;

            // OrderNo includes the SKU id, so the same order id with a different first SKU does
            // not match and is added as a new row.
            OrderInfo orderInfo = this.mOrderBLL.GetBy(tradeId, ordr.OrderNo, tran);

            if (orderInfo != null)
            {
                ordr.OrderId = orderInfo.OrderId;
                this.mOrderBLL.Update(ordr, tran);
            }
            else
            {
                this.mOrderBLL.Add(ordr, tran);
            }
        }

        #endregion
    }
}
