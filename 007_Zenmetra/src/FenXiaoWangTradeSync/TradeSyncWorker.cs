/*
 * Pulls trades changed between FromDate and ToDate from a shop API and stores them as trade and
 * order records in MySQL. OnStarting reads the total count, then LoadData walks the pages,
 * requests full details in batches of up to 50 trade numbers and puts the results on a concurrent
 * queue. OnStopping drains that queue and hands each trade to DownloadTrade. DownloadTrade skips,
 * deletes, inserts or updates the trade record and saves its order lines through SaveOrder in one
 * transaction. Progress goes out through the base class callbacks, and TotalCount and skipCount
 * feed the final summary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace FenXiaoWangTradeSync
{
    internal class TradeSyncWorker : BindingBase.ShopSyncBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(TradeSyncWorker));

        /// <summary>
        /// Handoff between producer and consumer: LoadData enqueues detailed trades while
        /// OnStarting runs and OnStopping dequeues them, so both sides touch it from the concurrent
        /// queue without a lock.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentQueue<Zenmetra.ViewModels.Models.FXWTrade> tradeQueue = new System.Collections.Concurrent.ConcurrentQueue<Zenmetra.ViewModels.Models.FXWTrade>();
        /// <summary>
        /// With a page size of 1 the page count in OnStarting equals TotalCount; a count of 3 gives
        /// (3 + 0) / 1 = 3 calls to LoadData.
        /// </summary>
        int page_size = 1;
        /// <summary>
        /// Count from the first list request; it is also the denominator of the progress text and
        /// the basis of the final summary.
        /// </summary>
        int TotalCount = 0;
        /// <summary>
        /// OnStopping ends only once this is true and the queue is empty.
        /// </summary>
        Boolean IsInited = false;
        Zenmetra.BLL.Trade tradeBll = new Zenmetra.BLL.Trade();
        Zenmetra.BLL.Order orderBll = new Zenmetra.BLL.Order();
        List<string> pendingTradeNos = null;
        /// <summary>
        /// Trades that DownloadTrade left out or removed because of their status; a nonzero value
        /// switches the summary to the format that includes it.
        /// </summary>
        int skipCount;
        /// <summary>
        /// Retry counter for the trade being downloaded; OnStopping resets it before each trade and
        /// the recursive retry in DownloadTrade raises it.
        /// </summary>
        int retryTime;
        /// <summary>
        /// At 0 the first failure already exceeds the limit, so a failing trade is reported at once
        /// and not retried.
        /// </summary>
        int maxRetry = 0;
        int pendingLoads = 0;
        Boolean isForceUpdate = false;

        internal List<string> PendingTradeNos
        {
            get { return pendingTradeNos; }
            set { pendingTradeNos = value; }
        }

        /// <summary>
        /// When true, DownloadTrade rewrites an existing trade even if its modified time equals the
        /// stored LastUpdateTime.
        /// </summary>
        internal Boolean IsForceUpdate
        {
            get { return isForceUpdate; }
            set { isForceUpdate = value; }
        }

        /// <summary>
        /// Returns the resource text for a numeric id; the messages, format strings and status
        /// values this class compares against are all read through it.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        protected override void OnStarting()
        {
            Zenmetra.Common.Models.ApiResult<String> result = null;
            Zenmetra.ViewModels.Models.FXWTrades ts = null;
            try
            {
                InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(88764)));
                //获取订单列表
                result = ApiGateway.ApiRequests2.SendTimeRangeRequest(Login.ShopUrl, Login.SessionId, FromDate, ToDate, 1);
                // This first request reads page 1 only to learn the total count; LoadData requests
                // page 1 again when it walks the pages.
                if (!result.result)
                {
                    log.ErrorFormat(GetResourceString(88790), result.msg);
                    InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(88880) + result.msg));
                    return;
                }
                //解析订单列表结果
                ts = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.ViewModels.Models.FXWTrades>(result.data);
                // The API can answer at transport level yet report failure in its payload, so
                // result must equal the success text before Info is read.
                if (!ts.result.Equals(GetResourceString(83422)))
                {
                    log.ErrorFormat(GetResourceString(88790), ts.Message);
                    InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(88880) + ts.Message));
                    return;
                }
                // Reset before reading, so a missing Info leaves zero, no pages are loaded and
                // OnStopping reports the no-trades message.
                TotalCount = 0;
                if (ts.Info != null)
                    TotalCount = ts.Info.count;
                if (TotalCount > 0)
                {
                    //计算页数
                    int totalPage = (TotalCount + (page_size - 1)) / page_size;
                    // Pages are fetched one after another on this thread; LoadData catches its own
                    // errors, so one failed page does not stop the later ones.
                    for (int pageNo = 1; pageNo <= totalPage; pageNo++)
                    {
                        LoadData(FromDate, ToDate, pageNo);
                    }
                }
            }
            catch (Exception ex)
            {
                // The finally block still sets IsInited after this, so OnStopping finishes with
                // whatever was already queued.
                log.ErrorFormat(GetResourceString(88790), ex);
                InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(88894) + ex.Message));
                return;
            }
            finally
            {
                // Set on every way out, an early return or an exception included. OnStopping
                // keeps looping while this is false.
                IsInited = true;
            }
        }

        protected override void OnStopping()
        {
            // One-based position of the trade being processed, shown against TotalCount in the
            // progress text.
            int index = 1;
            try
            {
                // Runs until OnStarting has finished loading and the queue is drained, so it can
                // work while pages are still being queued.
                while (!IsInited || tradeQueue.Count != 0)
                {
                    if (tradeQueue.Count != 0 || pendingLoads != 0)
                    {
                        Zenmetra.ViewModels.Models.FXWTrade trade;
                        // If nothing is dequeued the loop tests its condition again without
                        // sleeping.
                        if (!tradeQueue.TryDequeue(out trade))
                            continue;
                        // Each trade starts with a fresh retry count; the recursive retries in
                        // DownloadTrade count up from here.
                        retryTime = 0;
                        DownloadTrade(trade);
                        string progress = string.Format(GetResourceString(85950), index, TotalCount);
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(85980) + progress));
                        index++;
                    }
                    else
                    {
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(85884)));
                        // Waits while OnStarting may still be queuing; the 1.5 second sleep keeps
                        // the loop from spinning.
                        Thread.Sleep(1500);
                    }
                }

                // The summary has three cases: no trades, all processed, or processed with skipped
                // trades; TotalCount 10 with skipCount 2 uses the two-argument format.
                string msg = "";
                if (TotalCount <= 0)
                {
                    msg = GetResourceString(85844);
                }
                else if (skipCount <= 0)
                {
                    msg = string.Format(GetResourceString(85806), TotalCount);
                }
                else
                {
                    msg = string.Format(GetResourceString(85738), TotalCount, skipCount);
                }
                InvokeShopChanged(new ShopSessions.ShopLoginEventArgs(Login, msg));
            }
            catch (Exception ex)
            {
                // An error here ends processing of the rest of the queue; it is reported and
                // logged, not rethrown.
                InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(85998)));
                log.Error(string.Concat(GetResourceString(88910), ex));
            }
        }

        /// <summary>
        /// 下载单笔交易
        /// </summary>
        /// <param name="trade"></param>
        private void DownloadTrade(Zenmetra.ViewModels.Models.FXWTrade trade)
        {
            if (trade == null)
                return;
            bool isNew = false;
            try
            {
                string tradeNo = trade.tid;
                // Without a trade number there is no key for lookup or storage, so the trade is
                // logged with its status and dropped.
                if (string.IsNullOrEmpty(tradeNo))
                {
                    log.Error(string.Format(GetResourceString(88972), trade.status));
                    return;
                }
                // The stored trade, if any, is found by shop and trade number; it decides between
                // skip, delete, insert and update below.
                Zenmetra.Models.TradeInfo info = tradeBll.GetByTradeNo(Login.ShopId, tradeNo);
                // Trades whose status or pay status match these resource values are counted in
                // skipCount and not kept, and an existing record for them is deleted.
                if (trade.status == GetResourceString(82842) || trade.pay_status == GetResourceString(83064))
                {
                    skipCount++;
                    if (info != null)
                    {
                        tradeBll.Delete(info.TradeId);
                    }
                    return;
                }
                // A new record starts with only the shop identity; the shared mapping below fills
                // the rest for new and existing trades alike.
                if (info == null)
                {
                    isNew = true;
                    Zenmetra.Models.TradeInfo newInfo = new Zenmetra.Models.TradeInfo();
                    //店铺信息
                    newInfo.ShopType = Login.ShopType;
                    newInfo.ShopIdent = Login.ShopIdent;
                    newInfo.ShopId = Login.ShopId;
                    info = newInfo;
                }
                else
                {
                    if (!IsForceUpdate)
                    {
                        // An empty modified time maps to MySqlMaxDate, the same value
                        // LastUpdateTime receives below, so two empty times compare equal and the
                        // trade counts as unchanged.
                        DateTime modified = string.IsNullOrEmpty(trade.modified) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.modified);
                        //判断订单是否需要更新
                        if (info.LastUpdateTime.Equals(modified))
                        {
                            // An unchanged trade is not rewritten, but a hidden record is made
                            // visible again.
                            if (!info.Visible)
                            {
                                info.Visible = true;
                                tradeBll.Update(info);
                            }
                            return;
                        }
                    }
                    isNew = false;
                }
                info.Visible = true;
                info.TradeNo = tradeNo;
                //交易物流编号
                info.WuliuId = trade.shipping_tid;
                //买家信息
                info.BuyerIdent = trade.buyer_uname ?? "";
                info.BuyerName = trade.buyer_uname ?? "";
                info.BuyerEmail = trade.buyer_email ?? "";
                //交易基本信息
                info.Type = GetResourceString(82338);
                info.TypeDesc = MatrixTradeStatusMapping.TradeStatusFormatter.FormatMatrixV2Label(info.Type);
                // PostFee is set to zero here and replaced by shipping_fee further down.
                info.PostFee = 0;
                info.PayFeePoint = 0;
                // A conversion failure in these fee fields throws into the catch block at the end,
                // which handles retries.
                info.TotalCash = System.Convert.ToDouble(trade.total_trade_fee);
                info.PayFeeTotal = System.Convert.ToDouble(trade.payed_fee);
                info.SellerRecvRefund = System.Convert.ToDouble(trade.payed_fee);
                info.State = trade.status;
                info.StateInt = (int)MatrixTradeStatusMapping.TradeStatusFormatter.ResolveFxwTradeStatus(trade.status);
                info.StateDesc = MatrixTradeStatusMapping.TradeStatusFormatter.FormatFxwTradeLabel(trade.status);
                // The memo is cut to 255 characters, then two resource-defined substrings are
                // removed from it.
                info.BuyerRemark = StringOperations.TextHelpers.TruncateText(trade.buyer_memo ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");
                //物流信息
                info.ReceiverName = trade.receiver_name;
                info.PostFee = System.Convert.ToDouble(trade.shipping_fee);
                info.ReceiverPhone = trade.receiver_phone;
                info.ReceiverMobile = trade.receiver_mobile;
                //订单时间
                info.CreateTime = (string.IsNullOrEmpty(trade.created)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.created);
                info.PayTime = (string.IsNullOrEmpty(trade.pay_time)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.pay_time);
                info.EndTime = Zenmetra.Models.ConstInfo.MySqlMaxDate;
                info.ConsignTime = Zenmetra.Models.ConstInfo.MySqlMaxDate;
                //备注
                info.SellerRemark = StringOperations.TextHelpers.TruncateText(trade.trade_memo, 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");
                info.TransportType = trade.shipping_type ?? "";
                //发票抬头
                info.InvoiceTitle = trade.invoice_title ?? "";
                info.InvoiceContent = "";
                //收货人信息
                info.ReceiverZip = trade.receiver_zip ?? "";
                info.ReceiverState = RegionLookup.RegionResolver.NormalizeRegionCode(trade.receiver_state ?? "");
                info.ReceiverCity = trade.receiver_city ?? "";
                info.ReceiverDistrict = trade.receiver_district ?? "";
                info.ReceiverAddress = trade.receiver_address ?? "";
                info.CodFee = 0;
                //交易更新时间
                info.LastUpdateTime = (string.IsNullOrEmpty(trade.modified)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.modified);
                info.CodStatus = "";
                // RegionId is derived from the normalized state plus city and district, so the
                // state has to be normalized first.
                info.RegionId = RegionLookup.RegionResolver.ResolveRegionId(info.ReceiverState, info.ReceiverCity, info.ReceiverDistrict);
                // Either of these two pay statuses marks the trade as refunded; any other value,
                // null included, gives unrefunded.
                if (trade.pay_status == GetResourceString(83016) || trade.pay_status == GetResourceString(83042))
                {
                    info.RefundStatus = (int)Zenmetra.Models.RefundStatus.REFUND_SUCCSESS;
                }
                else
                {
                    info.RefundStatus = (int)Zenmetra.Models.RefundStatus.UNREFUND;
                }

                // goodsTitle and DiscountFee keep these initial values, so GoodsMoney, DiscountFee
                // and GoodsTitle are written as 0, 0 and empty.
                string goodsTitle = "";
                int goodsAmount = 0;
                double DiscountFee = 0;

                // The order lines arrive as a JSON string inside the trade; they are parsed here
                // but saved only after the trade has a TradeId.
                var orders = Newtonsoft.Json.JsonConvert.DeserializeObject<Zenmetra.ViewModels.Models.FXWOrders>(trade.orders);

                info.GoodsMoney = DiscountFee;

                // GoodsAmount is assigned only when orders_number parses as an integer; otherwise
                // the record keeps its existing value.
                if (int.TryParse(trade.orders_number, out goodsAmount))
                    info.GoodsAmount = goodsAmount;

                info.DiscountFee = DiscountFee;

                info.GoodsTitle = StringOperations.TextHelpers.TruncateText(goodsTitle, 255, true);

                // The order taker is cut from the seller remark between the first prefix and the
                // last suffix. For remark "ab[Tom]cd" with prefix "[" and suffix "]", IndexOf
                // gives 2, plus 1 is 3; LastIndexOf gives 6; Substring(3, 3) is "Tom". An empty
                // prefix starts at 0 and an empty suffix ends at the remark's length.
                if (IsOrderTakerFiltered && (OrderPrefix.Length > 0 || OrderSuffix.Length > 0))
                {
                    int iIndex = 0;
                    int iLength = info.SellerRemark.Length;
                    if (OrderPrefix.Length > 0)
                    {
                        iIndex = info.SellerRemark.IndexOf(OrderPrefix);
                        if (iIndex > -1)
                        {
                            iIndex = iIndex + OrderPrefix.Length;
                        }
                    }
                    if (OrderSuffix.Length > 0)
                    {
                        // iLength holds an end position, not a length; the substring length is
                        // iLength - iIndex.
                        iLength = info.SellerRemark.LastIndexOf(OrderSuffix);
                    }
                    // When a marker is missing or the two are out of order, the order taker is set
                    // to empty.
                    if (iIndex > -1 && iLength > -1 && iIndex < iLength)
                    {
                        info.OrderTaker = info.SellerRemark.Substring(iIndex, iLength - iIndex);
                        if (!string.IsNullOrEmpty(info.OrderTaker))
                        {
                            info.OrderTaker = StringOperations.TextHelpers.TruncateText(info.OrderTaker, 50, true);
                        }
                    }
                    else
                    {
                        info.OrderTaker = "";
                    }
                }

                // DlyBillNo stays empty here, so the delivery fields below are set only when the
                // trade has a shipping type.
                string DlyBillNo = "";
                string DlyCorpCode = trade.shipping_type ?? "";
                int sellerFlag = 206;

                info.ComboInfo = "";

                MySql.Data.MySqlClient.MySqlConnection connection = null;
                // The trade row and all its order rows are written in one transaction, so a
                // failure in any SaveOrder leaves nothing committed for this trade.
                MySql.Data.MySqlClient.MySqlTransaction trans = Zenmetra.BLL.DbAccess.GetDbTransaction();
                try
                {
                    connection = trans.Connection;
                    try
                    {
                        if (isNew)
                        {
                            if (!string.IsNullOrEmpty(DlyBillNo) || !string.IsNullOrEmpty(DlyCorpCode))
                            {
                                info.DlyCorp = DlyCorpCode;
                                info.DlyBillNo = DlyBillNo;
                            }

                            // Trades in the shipped state, by either status field, are marked for
                            // delivery and shipping sync; others start with no sync needed.
                            if (info.State == GetResourceString(82882) || trade.ship_status == GetResourceString(83194))
                            {
                                info.DlyBillStatus = (int)Zenmetra.Models.EDlyBillSynState.MUST_SYN;
                                info.ShipBillStatus = (int)Zenmetra.Models.EDlyBillSynState.MUST_SYN;
                                info.ShipStatus = (int)Zenmetra.Models.EShipSynState.MUST_SYN_SHIP;
                            }
                            else
                            {
                                info.DlyBillStatus = (int)Zenmetra.Models.EDlyBillSynState.NONE;
                                info.ShipBillStatus = (int)Zenmetra.Models.EDlyBillSynState.NONE;
                                info.ShipStatus = (int)Zenmetra.Models.EShipSynState.NONE;
                            }
                            info.SellerFlag = sellerFlag;
                            // Add returns the new id, which has to be stored before SaveOrder
                            // links order rows to it.
                            var rn = tradeBll.Add(info, trans);
                            info.TradeId = rn;
                        }
                        else
                        {
                            // A zero flag would keep the stored value; with sellerFlag at 206 the
                            // stored flag is replaced.
                            info.SellerFlag = sellerFlag == 0 ? info.SellerFlag : sellerFlag;
                            if (!string.IsNullOrEmpty(DlyBillNo) || !string.IsNullOrEmpty(DlyCorpCode))
                            {
                                info.DlyCorp = DlyCorpCode;
                                info.DlyBillNo = DlyBillNo;
                            }
                            tradeBll.Update(info, trans);
                        }

                        if (orders != null && orders.order != null)
                        {
                            foreach (Zenmetra.ViewModels.Models.FXWOrder item in orders.order)
                            {
                                SaveOrder(item, info.TradeId, trans);
                            }
                        }
                        // Commit happens only after every order line is saved; the finally blocks
                        // then close the connection and dispose the transaction whether or not it
                        // was reached.
                        trans.Commit();
                    }
                    finally
                    {
                        connection.Close();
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
                // With maxRetry at 0 the first failure gives retryTime 1, which exceeds the limit:
                // the counter resets and the failure is reported. Otherwise the code waits 2
                // seconds and calls itself again, and each nested attempt logs its own error after
                // it returns.
                retryTime++;
                if (retryTime > maxRetry)
                {
                    retryTime = 0;
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(86286), trade.tid, ex.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(86326), trade.tid, retryTime)));
                    DownloadTrade(trade); //重新下载
                }
                //记录错误和堆栈信息
                log.Error(GetResourceString(89052) + ex.ToString());
            }
        }

        private void SaveOrder(Zenmetra.ViewModels.Models.FXWOrder item, int tradeId, MySql.Data.MySqlClient.MySqlTransaction trans)
        {
            // order_items must be present; an order with no items writes nothing.
            List<Zenmetra.ViewModels.Models.FXWOrderItem> orderItems = item.order_items.Items;
            if (orderItems == null || orderItems.Count <= 0)
                return;
            foreach (Zenmetra.ViewModels.Models.FXWOrderItem orderItem in orderItems)
            {
                //订单信息
                Zenmetra.Models.OrderInfo order = new Zenmetra.Models.OrderInfo();
                order.TradeId = tradeId;
                order.OriginalName = orderItem.Name ?? "";
                order.ItemName = orderItem.Name ?? "";
                // The unit price divides this item's total_item_fee by the order-level items_num.
                order.DealPrice = System.Convert.ToDouble(orderItem.total_item_fee / item.items_num);
                order.DealCount = orderItem.Quantity;
                order.StockCode = "";
                order.SellCode = orderItem.BatchNo;
                order.StockAttr = orderItem.sku_properties ?? "";
                order.Status = orderItem.item_status;
                order.ItemCode = orderItem.ItemId ?? "";
                // OrderNo joins order id, item id and SKU properties through a resource format,
                // and it is the key used to find an existing line within the trade.
                order.OrderNo = String.Format(GetResourceString(89112), item.OrderId, orderItem.ItemId, orderItem.sku_properties);
                order.DiscountFee = 0;

                // The lookup runs in the same transaction as the writes; a match keeps its OrderId
                // and is updated, so a rerun updates a line with the same OrderNo instead of
                // adding one.
                Zenmetra.Models.OrderInfo existing = orderBll.GetBy(tradeId, order.OrderNo, trans);
                if (existing != null)
                {
                    order.OrderId = existing.OrderId;
                    orderBll.Update(order, trans);
                }
                else
                {
                    //添加新记录
                    orderBll.Add(order, trans);
                }
            }
        }

        /// <summary>
        /// 获取交易列表
        /// </summary>
        /// <param name="modifiedBegin">交易更新开始时间</param>
        /// <param name="modifiedEnd">交易更新结束时间</param>
        /// <param name="pageNo">页码</param>
        private void LoadData(DateTime modifiedBegin, DateTime modifiedEnd, int pageNo)
        {
            try
            {
                InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(89138), pageNo)));
                Zenmetra.Common.Models.ApiResult<string> result = ApiGateway.ApiRequests2.SendTimeRangeRequest(Login.ShopUrl, Login.SessionId, modifiedBegin, modifiedEnd, pageNo);
                if (!result.result)
                {
                    log.ErrorFormat(GetResourceString(89172), pageNo, result.msg);
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(89298), pageNo, result.msg)));
                    return;
                }

                var trades = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.ViewModels.Models.FXWTrades>(result.data);
                if (!trades.result.Equals(GetResourceString(83422)))
                {
                    log.ErrorFormat(GetResourceString(89172), pageNo, trades.Message);
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(89298), pageNo, trades.Message)));
                    return;
                }

                // Trade numbers from the page are sent in batches of 50. For 120 trades, 120 % 50
                // is 20, so 120 / 50 + 1 = 3 batches of 50, 50 and 20. Fewer than 50, zero
                // included, gives one batch.
                int count = trades.Info.Trades.Count;
                int totalBatch = (count % 50 == 0) ? count / 50 : count / 50 + 1;
                if (count < 50) totalBatch = 1;
                for (int i = 0; i < totalBatch; i++)
                {
                    var curTrade = trades.Info.Trades.Skip(i * 50).Take(50);
                    StringBuilder builder = new StringBuilder();
                    foreach (Zenmetra.ViewModels.Models.FXWTrade item in curTrade)
                    {
                        // Numbers are joined with a resource-defined separator, with none before
                        // the first.
                        if (builder.Length > 0)
                            builder.Append(GetResourceString(20680));
                        builder.Append(item.tid);
                    }

                    // The list entries are used only for their tid; the trades queued for
                    // DownloadTrade come from this keyed detail request.
                    Zenmetra.Common.Models.ApiResult<string> detail = ApiGateway.ApiRequests2.SendKeyedRequest(Login.ShopUrl, Login.SessionId, builder.ToString());
                    // A failed batch ends the whole page, so the later batches of this page are
                    // not requested.
                    if (!detail.result)
                    {
                        log.ErrorFormat(GetResourceString(89338), pageNo, detail.msg);
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(89468), pageNo, detail.msg)));
                        return;
                    }
                    Zenmetra.ViewModels.Models.FXWTrades fxwtrades = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.ViewModels.Models.FXWTrades>(detail.data);
                    if (!fxwtrades.result.Equals(GetResourceString(83422)))
                    {
                        log.ErrorFormat(GetResourceString(89338), pageNo, fxwtrades.Message);
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(89468), pageNo, fxwtrades.Message)));
                        return;
                    }
                    // An empty detail result skips only this batch.
                    if (fxwtrades.Info == null || fxwtrades.Info.Trades == null || fxwtrades.Info.Trades.Count <= 0)
                    {
                        continue;
                    }
                    foreach (Zenmetra.ViewModels.Models.FXWTrade item in fxwtrades.Info.Trades)
                    {
                        // Queued trades are open to OnStopping's loop at once, before the
                        // remaining pages load.
                        tradeQueue.Enqueue(item);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and not rethrown, so OnStarting goes on to the next page.
                log.ErrorFormat(GetResourceString(89512), pageNo, ex);
                InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(89638), pageNo, ex.Message)));
            }
        }
    }
}
