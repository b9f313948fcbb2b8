using log4net;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading;
using BindingBase;
using Integration;
using MatrixTradeStatusMapping;
using RegionLookup;
using Resources2;
using Serialization;
using ShopSessions;
using StringOperations;

using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.ViewModels.Models;


namespace TradeSync
{
    /// <summary>
    /// OnStarting fetches trade IDs page by page and queues their details. OnStopping drains the
    /// queue and saves each trade with its lines.
    /// </summary>
    internal class FyTradeSyncWorker : ShopSyncBase
    {

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region "Private Fields"

        private ConcurrentQueue<FYTrade> tradesNeedGetOrders;
        private int pageSize = 1;
        private int totalCount = 0;
        private bool getNextIdsSuccess = false;

        private Zenmetra.BLL.Trade tradeService;
        private Zenmetra.BLL.Order orderService;

        private List<string> errorTidList;

        /// <summary>
        /// This counts closed trades seen in this run. It selects the wording of the final message.
        /// </summary>
        private int deletedTradeCount = 0;

        /// <summary>
        /// This is the attempt counter for the trade currently being saved.
        /// </summary>
        private int retryCount;

        /// <summary>
        /// 每次重试的最大次数，之后停止重试获取这个订单详情
        /// </summary>
        private int retryCountLiimt;

        private int noResultRetryCount;

        private bool noResultRetryFlag;

        /// <summary>
        /// 是否强制更新订单，哪怕订单没有更新
        /// </summary>
        private bool isForceUpdate;

        #endregion

        internal FyTradeSyncWorker()
        {
            tradesNeedGetOrders = new ConcurrentQueue<FYTrade>();
            tradeService = new Zenmetra.BLL.Trade();
            orderService = new Zenmetra.BLL.Order();
            retryCountLiimt = 3;
        }

        #region "Properties"

        internal List<string> GetMessages()
        {
            return errorTidList;
        }

        internal void SetMessages(List<string> messages)
        {
            errorTidList = messages;
        }

        internal bool IsForceUpdate
        {
            get { return isForceUpdate; }
            set { isForceUpdate = value; }
        }

        #endregion

        #region "ShopSyncBase members"

        protected override void OnStarting()
        {
            try
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, LookupText(88764)));

                // Page 1 is requested here only to read the total count. The loop below requests
                // page 1 again to get its IDs.
                ApiResult<string> result = ApiClient.QueryStatistics(Login.SellerId, FromDate, ToDate, 1);

                if (!result.result)
                {
                    log.ErrorFormat(LookupText(90380), result.code, result.msg);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format(LookupText(90476), result.code, result.msg)));
                    return;
                }

                if (string.IsNullOrWhiteSpace(result.data))
                {
                    log.Error(LookupText(90504));
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupText(90596)));
                    return;
                }

                string temp = PayloadDecoder.Decode(result.data);
                // Error responses have a different shape from success responses, so they are
                // detected by substring before the typed parse.
                if (temp.Contains("\"success\":false"))
                {
                    FyErrorResponse ioer = Newtonsoft.Json.JsonConvert.DeserializeObject<FyErrorResponse>(temp);
                    log.ErrorFormat(LookupText(90632), ioer.Message);

                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format(LookupText(90712), ioer.msg_code, ioer.Message)));
                    return;
                }

                FyTradeIdsResponse ior = Newtonsoft.Json.JsonConvert.DeserializeObject<FyTradeIdsResponse>(temp);

                // result is compared as the string "true".
                if (!ior.result.Equals("true"))
                {
                    log.ErrorFormat(LookupText(90742), ior.Message);

                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupText(88880) + ior.Message));

                    return;
                }

                this.totalCount = ior.Info.count;

                if (totalCount > 0)
                {
                    // This is ceiling division. With pageSize 1 the page count equals totalCount:
                    // 7 trades give 7 pages. With a size of 20, 7 trades would give (7 + 19) / 20
                    // = 1 page.
                    int pageCount = (totalCount + (pageSize - 1)) / pageSize;

                    for (int index = 1; index <= pageCount; index++)
                    {
                        this.GetTidsForPageIndex(FromDate, ToDate, index);
                    }
                }
            }
            catch (Exception e)
            {
                log.ErrorFormat(LookupText(90896), e);
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupText(88894) + e.Message));
                return;
            }
            finally
            {
                // Set on every way out, an early return or an exception included. OnStopping keeps
                // waiting until it is true.
                this.getNextIdsSuccess = true;
            }
        }

        /// <summary>
        /// 循环读取订单详情
        /// </summary>
        protected override void OnStopping()
        {
            // This starts at 1 and is incremented after each save, so the progress text shows the
            // 1-based position of the trade just saved, out of totalCount.
            int orderDetailsCount = 1;

            try
            {
                while (true)
                {
                    // The loop ends only when all ID pages have been requested and the queue has
                    // been fully drained. Both conditions are needed, because trades enter the
                    // queue while pages are still being fetched.
                    bool isPending = !getNextIdsSuccess || tradesNeedGetOrders.Count != 0;
                    if (!isPending)
                    {
                        string message;
                        // There are three outcomes: nothing found, trades synced with none closed,
                        // or trades synced with some closed.
                        if (totalCount <= 0)
                        {
                            message = LookupText(85844);
                        }
                        else if (deletedTradeCount <= 0)
                        {
                            message = string.Format(LookupText(85806), totalCount);
                        }
                        else
                        {
                            message = string.Format(LookupText(85738), totalCount, deletedTradeCount);
                        }

                        InvokeShopChanged(new ShopLoginEventArgs(Login, message));
                        return;
                    }

                    // Trades are still being queued, so this waits 1.5 s and checks again instead
                    // of finishing.
                    if (tradesNeedGetOrders.Count == 0 && noResultRetryCount == 0)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, LookupText(85884)));
                        Thread.Sleep(1500);
                        continue;
                    }

                    FYTrade trade;
                    if (tradesNeedGetOrders.TryDequeue(out trade))
                    {
                        // Each trade starts with a fresh retry budget.
                        retryCount = 0;

                        this.SaveTradeAndOrder(trade);

                        string progress = string.Format(LookupText(85950), orderDetailsCount, totalCount);
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, LookupText(85980) + progress));

                        orderDetailsCount++;
                    }
                }
            }
            catch (Exception e)
            {
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupText(85998)));
                log.Error(e);
            }
        }

        #endregion


        #region "Thread Methods"

        /// <summary>
        /// 分页获取订单号列表
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="pageIndex"></param>
        private void GetTidsForPageIndex(DateTime from, DateTime to, int pageIndex)
        {
            try
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(89138), pageIndex)));

                ApiResult<string> result = ApiClient.QueryStatistics(Login.SellerId, from, to, pageIndex);

                if (!result.result)
                {
                    log.ErrorFormat(LookupText(91096), pageIndex, result.code, result.msg);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(91228), pageIndex, result.code, result.msg)));

                    // A failed page is skipped and the remaining pages are still requested.
                    // Progress is still measured against totalCount, so the counter may not reach
                    // it.
                    return;
                }

                if (string.IsNullOrWhiteSpace(result.data))
                {
                    log.Error(LookupText(91276));
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupText(90596)));
                    return;
                }
                string temp = PayloadDecoder.Decode(result.data);

                if (temp.Contains("\"success\":false"))
                {
                    FyErrorResponse ioer = Newtonsoft.Json.JsonConvert.DeserializeObject<FyErrorResponse>(temp);
                    log.ErrorFormat(LookupText(91394), ioer.Message);

                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format(LookupText(90712), ioer.msg_code, ioer.Message)));
                    return;
                }
                FyTradeIdsResponse ior = Newtonsoft.Json.JsonConvert.DeserializeObject<FyTradeIdsResponse>(temp);

                if (!ior.result.Equals("true"))
                {
                    log.ErrorFormat(LookupText(91500), pageIndex, ior.Message);

                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(89298), pageIndex, ior.Message)));

                    return;
                }

                StringBuilder tids = new StringBuilder();
                foreach (FYTrade trade in ior.Info.Trades)
                {
                    if (tids.Length > 0)
                    {
                        tids.Append(LookupText(20680));
                    }
                    tids.Append(trade.tid);
                }

                // One detail request covers every trade ID on the page.
                ApiResult<string> detailResult = ApiClient.QueryByKey(Login.SellerId, tids.ToString());
                if (!detailResult.result)
                {
                    log.ErrorFormat(LookupText(91624), pageIndex, detailResult.code, detailResult.msg);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(91760), pageIndex, detailResult.code, detailResult.msg)));
                    return;
                }

                if (string.IsNullOrWhiteSpace(detailResult.data))
                {
                    log.ErrorFormat(LookupText(91812), pageIndex);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(91944), pageIndex)));
                    return;
                }

                string tradeDetailsJson = PayloadDecoder.Decode(detailResult.data);
                if (tradeDetailsJson.Contains("\"success\":false"))
                {
                    FyErrorResponse ioer = Newtonsoft.Json.JsonConvert.DeserializeObject<FyErrorResponse>(tradeDetailsJson);
                    log.ErrorFormat(LookupText(91986), pageIndex, ioer);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(92116), pageIndex, ioer)));
                    return;
                }

                FyTradeDetailsResponse trader1 = Newtonsoft.Json.JsonConvert.DeserializeObject<FyTradeDetailsResponse>(tradeDetailsJson);

                if (!trader1.result.Equals("true"))
                {
                    log.ErrorFormat(LookupText(92156), pageIndex, trader1.Message);

                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(89468), pageIndex, trader1.Message)));

                    return;
                }

                // A page with no detail items queues nothing.
                if (trader1.Items != null && trader1.Items.Count > 0)
                {
                    foreach (FYTrade trade in trader1.Items)
                    {
                        this.tradesNeedGetOrders.Enqueue(trade);
                    }
                }

            }
            catch (Exception ex)
            {
                log.ErrorFormat(LookupText(92284), pageIndex, ex);
                InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(89638), pageIndex, ex.Message)));
            }
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// 保存订单详情和保存订单
        /// </summary>
        /// <param name="trade"></param>
        private void SaveTradeAndOrder(FYTrade trade)
        {
            if (trade == null)
            {
                return;
            }

            bool isNew = false;
            try
            {
                string tradeNo = trade.tid.ToString();
                if (string.IsNullOrEmpty(tradeNo))
                {
                    log.Error(string.Format(LookupText(90984), trade.status));
                    return;
                }

                TradeInfo tradeInfo = tradeService.GetByTradeNo(Login.ShopId, tradeNo);

                // Closed trades are handled before any mapping. The count goes up even when no
                // local row exists, so deletedTradeCount counts closed trades seen, not rows
                // deleted.
                if (trade.status == LookupText(82842) || trade.pay_status == LookupText(83064))
                {
                    deletedTradeCount++;
                    if (tradeInfo != null)
                    {
                        tradeService.Delete(tradeInfo.TradeId);
                    }
                    return;
                }

                if (tradeInfo == null)
                {
                    isNew = true;
                    tradeInfo = new TradeInfo();
                    tradeInfo.ShopType = Login.ShopType;
                    tradeInfo.ShopIdent = Login.ShopIdent;
                    tradeInfo.ShopId = Login.ShopId;
                }
                else
                {
                    if (!IsForceUpdate)
                    {
                        // A missing modified time maps to MySqlMaxDate, the same value stored on
                        // earlier syncs. Two syncs without a modified time therefore compare
                        // equal, and the trade is skipped.
                        DateTime lastUpdateTime = string.IsNullOrEmpty(trade.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.modified);

                        if (tradeInfo.LastUpdateTime.Equals(lastUpdateTime)) //如果日期相同
                        {
                            // An unchanged trade is not rewritten. It is only made visible again
                            // if it had been hidden.
                            if (!tradeInfo.Visible)
                            {
                                tradeInfo.Visible = true;
                                tradeService.Update(tradeInfo);
                            }
                            return;
                        }
                    }
                    isNew = false;
                }


                tradeInfo.Visible = true;
                tradeInfo.TradeNo = tradeNo;
                tradeInfo.WuliuId = trade.shipping_tid;
                tradeInfo.BuyerIdent = trade.buyer_uname ?? "";
                tradeInfo.BuyerName = trade.buyer_uname ?? "";
                tradeInfo.BuyerEmail = trade.buyer_email ?? "";
                tradeInfo.Type = trade.trade_type ?? "fixed";
                tradeInfo.TypeDesc = TradeStatusFormatter.FormatMatrixV2Label(tradeInfo.Type);
                tradeInfo.PostFee = 0;
                tradeInfo.PayFeePoint = 0;
                tradeInfo.TotalCash = Convert.ToDouble(trade.total_trade_fee);
                tradeInfo.PayFeeTotal = Convert.ToDouble(trade.payed_fee);
                // For this trade type, the received amount is step_paid_fee, and payed_fee is used
                // when that is empty or zero. Example: step_paid_fee "0" and payed_fee "50" give
                // 50.
                if (tradeInfo.Type == LookupText(91062))
                {
                    tradeInfo.SellerRecvRefund = string.IsNullOrEmpty(trade.step_paid_fee) ? 0.0 : Convert.ToDouble(trade.step_paid_fee);
                    if (tradeInfo.SellerRecvRefund.Equals(0.0))
                    {
                        tradeInfo.SellerRecvRefund = Convert.ToDouble(trade.payed_fee);
                    }
                    tradeInfo.StepStatus = (byte)TradeStatusFormatter.ResolveFyStepStatus(trade);
                }
                else
                {
                    tradeInfo.SellerRecvRefund = Convert.ToDouble(trade.payed_fee);
                }
                tradeInfo.State = trade.status;
                tradeInfo.StateInt = (int)TradeStatusFormatter.ResolveFyTradeStatus(trade);
                tradeInfo.StateDesc = TradeStatusFormatter.FormatFyTradeLabel(trade);
                // The removals run after truncation, so the stored remark can be shorter than 255
                // characters.
                tradeInfo.BuyerRemark = TextHelpers.TruncateText(trade.buyer_memo ?? "", 255, true).Replace(LookupText(60364), "").Replace(LookupText(60370), "");
                tradeInfo.ReceiverName = trade.receiver_name;
                tradeInfo.PostFee = Convert.ToDouble(trade.shipping_fee);
                tradeInfo.ReceiverPhone = trade.receiver_phone;
                tradeInfo.ReceiverMobile = trade.receiver_mobile;
                // A missing timestamp is stored as MySqlMaxDate rather than null. Unparseable text
                // makes DateTime.Parse throw, which sends the whole trade into the retry path.
                tradeInfo.CreateTime = string.IsNullOrEmpty(trade.created) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.created);
                tradeInfo.PayTime = string.IsNullOrEmpty(trade.pay_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.pay_time);
                tradeInfo.EndTime = string.IsNullOrEmpty(trade.end_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.end_time);
                tradeInfo.ConsignTime = string.IsNullOrEmpty(trade.consign_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.consign_time);
                tradeInfo.SellerRemark = TextHelpers.TruncateText(trade.trade_memo, 255, true).Replace(LookupText(60364), "").Replace(LookupText(60370), "");
                tradeInfo.TransportType = trade.shipping_type ?? "";
                tradeInfo.InvoiceTitle = trade.invoice_title ?? "";
                tradeInfo.InvoiceContent = "";
                tradeInfo.ReceiverZip = trade.receiver_zip ?? "";
                tradeInfo.ReceiverState = RegionResolver.NormalizeRegionCode(trade.receiver_state ?? "");
                tradeInfo.ReceiverCity = trade.receiver_city ?? "";
                tradeInfo.ReceiverDistrict = trade.receiver_district ?? "";
                // The region prefix is built from the normalized state plus city and district,
                // then removed from the full address so the address does not repeat it. If the
                // text does not match exactly, the address is kept whole.
                string regionText = string.Format(LookupText(91074), tradeInfo.ReceiverState, tradeInfo.ReceiverCity, tradeInfo.ReceiverDistrict);
                string receiverAddress = trade.receiver_address ?? "";
                tradeInfo.ReceiverAddress = receiverAddress.Replace(regionText, "");
                tradeInfo.CodFee = 0;
                tradeInfo.LastUpdateTime = string.IsNullOrEmpty(trade.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.modified);
                tradeInfo.CodStatus = trade.cod_status ?? "";
                // This must come after the three receiver region fields are assigned.
                tradeInfo.RegionId = RegionResolver.ResolveRegionId(tradeInfo.ReceiverState, tradeInfo.ReceiverCity, tradeInfo.ReceiverDistrict);

                if (trade.pay_status == LookupText(83016) || trade.pay_status == LookupText(83042))
                {
                    tradeInfo.RefundStatus = 1;
                }
                else
                {
                    tradeInfo.RefundStatus = 0;
                }

                string goodsTitles = "";
                int productCount = 0;
                double discountFee = 0;

                // A null result, or no order list, leaves the totals at zero and saves no lines.
                FYOrders orders = Newtonsoft.Json.JsonConvert.DeserializeObject<FYOrders>(trade.orders);

                if (orders != null && orders.order != null)
                {
                    foreach (FYOrder order in orders.order)
                    {
                        goodsTitles = goodsTitles + order.title + LookupText(74548);

                        productCount = productCount + order.items_num;

                        discountFee += Convert.ToDouble(order.discount_fee);
                    }
                }
                tradeInfo.GoodsMoney = Convert.ToDouble(trade.total_goods_fee);

                if (goodsTitles.Length > 0)
                {
                    // This drops the last character, which is the trailing separator. It removes
                    // the separator fully only when the separator is one character long.
                    goodsTitles = goodsTitles.Substring(0, goodsTitles.Length - 1);
                }

                tradeInfo.GoodsAmount = productCount;
                tradeInfo.DiscountFee = discountFee;
                tradeInfo.GoodsTitle = TextHelpers.TruncateText(goodsTitles, 255, true);

                if (IsOrderTakerFiltered && (OrderPrefix.Length > 0 || OrderSuffix.Length > 0))
                {
                    // The taker is the text between the end of the first prefix and the last
                    // suffix. An empty prefix starts at 0, and an empty suffix ends at the remark
                    // length. Example: "abc[Tom]xyz" with "[" and "]" gives start 4 and end 7, so
                    // "Tom".
                    int returnIndex = 0;
                    int tradeIndex = tradeInfo.SellerRemark.Length;
                    if (OrderPrefix.Length > 0)
                    {
                        returnIndex = tradeInfo.SellerRemark.IndexOf(OrderPrefix);
                        if (returnIndex > -1)
                            returnIndex += OrderPrefix.Length;
                    }
                    if (OrderSuffix.Length > 0)
                        tradeIndex = tradeInfo.SellerRemark.LastIndexOf(OrderSuffix);

                    // A prefix that is not found, or a suffix at or before the start, clears the
                    // taker.
                    if (returnIndex > -1 && tradeIndex > -1 && tradeIndex > returnIndex)
                    {
                        tradeInfo.OrderTaker = tradeInfo.SellerRemark.Substring(returnIndex, tradeIndex - returnIndex);
                        if (!string.IsNullOrEmpty(tradeInfo.OrderTaker))
                        {
                            tradeInfo.OrderTaker = TextHelpers.TruncateText(tradeInfo.OrderTaker, 50, true);
                        }
                    }
                    else
                        tradeInfo.OrderTaker = "";
                }

                string dlyBillNo = "";
                string dlyCorp = trade.shipping_type ?? "";
                int sellerFlag = 206;

                tradeInfo.ComboInfo = "";

                // The trade row and all its item lines share one transaction. Commit is the last
                // step, so a failure in any line leaves nothing committed for this trade.
                MySqlTransaction tran = DbAccess.GetDbTransaction();
                try
                {
                    try
                    {
                        if (isNew)
                        {
                            // Carrier fields are copied only when at least one of them is
                            // non-empty, so an existing carrier is not blanked.
                            if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                            {
                                tradeInfo.DlyCorp = dlyCorp;
                                tradeInfo.DlyBillNo = dlyBillNo;
                            }

                            // Shipping statuses are set only for new trades. Updates leave the
                            // stored shipping state untouched.
                            if (tradeInfo.State == LookupText(82882) || trade.ship_status == LookupText(83194))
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

                            tradeInfo.SellerFlag = sellerFlag;
                            // Add returns the new key, and SaveOrder below needs it as the lines'
                            // TradeId. This is why lines are saved only after the trade.
                            int tradeId = tradeService.Add(tradeInfo, tran);
                            tradeInfo.TradeId = tradeId;
                        }
                        else
                        {
                            // A zero flag would keep the stored flag. Any other value overwrites
                            // it.
                            tradeInfo.SellerFlag = sellerFlag == 0 ? tradeInfo.SellerFlag : sellerFlag;

                            if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                            {
                                tradeInfo.DlyCorp = dlyCorp;
                                tradeInfo.DlyBillNo = dlyBillNo;
                            }

                            tradeService.Update(tradeInfo, tran);
                        }

                        if (orders != null && orders.order != null)
                        {
                            foreach (FYOrder order in orders.order)
                            {
                                this.SaveOrder(order, tradeInfo.TradeId, tran);
                            }
                        }

                        tran.Commit();
                    }
                    finally
                    {
                        // The connection is closed whether or not Commit was reached.
                        tran.Connection.Close();
                    }
                }
                finally
                {
                    if (tran != null)
                    {
                        tran.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // The retry budget is per trade: retryCount is reset before each dequeue. With
                // retryCountLiimt = 3, failures 1 to 3 sleep 2 s and retry, and the 4th failure
                // gives up, so there are at most 4 attempts.
                retryCount++;
                if (retryCount > retryCountLiimt)
                {
                    retryCount = 0;
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(86286), trade.tid, e.Message)));
                }
                else
                {
                    System.Threading.Thread.Sleep((2 * 1000));
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(LookupText(86326), trade.tid, retryCount)));
                    // The retry is a recursive call, so its depth is bounded by retryCountLiimt.
                    // Nothing was committed by the failed attempt, so the retry rebuilds the trade
                    // from scratch.
                    this.SaveTradeAndOrder(trade);
                }

                // This runs after the recursive retry returns, so the failures of one trade are
                // logged innermost first.
                log.Error(e.ToString());
            }
        }

        private void SaveOrder(FYOrder order, int tradeId, MySqlTransaction tran)
        {
            List<FYOrderItem> items = order.order_items.item;

            // An order with item lines is stored as one row per item, and the order-level row is
            // not written. Without items, the order itself becomes a single row.
            if (items != null && items.Count > 0)
            {
                items.ForEach(item => this.SaveOrderItem(order, item, tradeId, tran));
                return;
            }

            OrderInfo orderInfo = new OrderInfo();
            orderInfo.TradeId = tradeId;
            orderInfo.OriginalName = order.title ?? "";
            orderInfo.ItemName = order.title ?? "";//宝贝名称
            orderInfo.DealPrice = Convert.ToDouble(order.sale_price);
            orderInfo.DealCount = order.items_num;

            if (string.IsNullOrEmpty(orderInfo.SellCode))
            {
                orderInfo.SellCode = order.OrderCode;
            }

            orderInfo.Status = order.status;
            orderInfo.ItemCode = order.InternalId.ToString();
            // OrderNo is the key used to find an existing row within the trade. Two lines with the
            // same key collapse into one row, and the later one wins.
            orderInfo.OrderNo = string.Format(LookupText(89112), order.OrderId, order.InternalId, order.OrderCode);
            orderInfo.DiscountFee = Convert.ToDouble(order.discount_fee);

            // The lookup runs inside the open transaction, so rows added earlier for the same
            // trade are found. Lines are only added or updated here: a line that disappears from
            // the trade stays in the database.
            OrderInfo orderInfoDb = orderService.GetBy(tradeId, orderInfo.OrderNo, tran);

            if (orderInfoDb != null)
            {
                orderInfo.OrderId = orderInfoDb.OrderId;
                orderService.Update(orderInfo, tran);
            }
            else
            {
                orderService.Add(orderInfo, tran);
            }
        }

        private void SaveOrderItem(FYOrder order, FYOrderItem item, int tradeId, MySqlTransaction tran)
        {
            OrderInfo orderInfo = new OrderInfo();
            orderInfo.Status = order.status;
            orderInfo.ItemCode = item.ItemId.ToString();
            // The key takes the same form as the order-level key, but uses the item's id and code.
            orderInfo.OrderNo = string.Format(LookupText(89112), order.OrderId, item.ItemId, item.ItemCode);
            orderInfo.DiscountFee = Convert.ToDouble(item.discount_fee);
            orderInfo.TradeId = tradeId;
            orderInfo.OriginalName = item.name ?? "";
            orderInfo.ItemName = item.name ?? "";//宝贝名称
            orderInfo.DealCount = item.num;
            orderInfo.StockCode = "";
            orderInfo.SellCode = item.ItemCode ?? "";
            orderInfo.StockAttr = item.sku_properties ?? "";
            orderInfo.DealPrice = Convert.ToDouble(item.price);

            OrderInfo orderInfoDb = orderService.GetBy(tradeId, orderInfo.OrderNo, tran);

            if (orderInfoDb != null)
            {
                orderInfo.OrderId = orderInfoDb.OrderId;
                orderService.Update(orderInfo, tran);
            }
            else
            {
                orderService.Add(orderInfo, tran);
            }
        }

        /// <summary>
        /// Both the status values compared against and all message formats come from this id-based
        /// lookup.
        /// </summary>
        private static string LookupText(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        #endregion

    }
}
