/*
 * Pulls one shop's trades for the FromDate–ToDate window from a remote API and writes them into
 * the local trade and order tables. OnStarting reads the total count, then FetchPage walks every
 * page, turns the page's trade ids into a detail query and pushes the detailed trades onto a
 * concurrent queue. OnStopping drains that queue and hands each trade to CreateOrModify, which
 * deletes, skips, inserts or updates the trade row. CreateOrModify then upserts the trade's order
 * rows through CreateOrModify_Order inside one MySQL transaction. The isEnd flag, set when
 * OnStarting finishes, tells OnStopping that no more trades will arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Collections.Concurrent;
using log4net;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels.Models;
using Newtonsoft.Json;
using Zenmetra.Utility;
using Zenmetra.BLL;
using Zenmetra.Models;
using MySql.Data.MySqlClient;
using Api;
using BindingBase;
using MatrixTradeStatusMapping;
using RegionLookup;
using Resources2;
using Serialization;
using ShopSessions;
using StringOperations;

namespace JxTradeSync
{
    class TradeSyncWorker : ShopSyncBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(TradeSyncWorker));

        /// <summary>
        /// Holds detailed trade records that FetchPage enqueues and OnStopping dequeues; a
        /// ConcurrentQueue keeps enqueue and dequeue consistent if the two sides run on different
        /// threads.
        /// </summary>
        private System.Collections.Concurrent.ConcurrentQueue<FYTrade> idQueue = new System.Collections.Concurrent.ConcurrentQueue<FYTrade>();

        /// <summary>
        /// Page size for the ceiling division in OnStarting; for example a count of 120 gives (120
        /// + 49) / 50 = 3 pages.
        /// </summary>
        private int pageSize = 50;
        /// <summary>
        /// Replaced by the count the API reports in OnStarting; until then, the 200 here is what
        /// the progress messages in OnStopping show.
        /// </summary>
        private int totalCnt = 200;
        /// <summary>
        /// Only ever set to true, in OnStarting's finally block; OnStopping keeps polling the queue
        /// while it is false.
        /// </summary>
        private bool isEnd = false;

        private Zenmetra.BLL.Trade tradeBll = new Zenmetra.BLL.Trade();
        private Zenmetra.BLL.Order orderBll = new Zenmetra.BLL.Order();
        private List<string> orderlist = new List<string>();

        /// <summary>
        /// Incremented only in CreateOrModify's delete branch; OnStopping uses it together with
        /// totalCnt to choose the closing summary message.
        /// </summary>
        private int createTradeCnt = 0;

        /// <summary>
        /// Attempt counter for CreateOrModify's retry; OnStopping resets it to zero before each
        /// trade, and with tryMaxNum at 1 a trade gets one retry, so two attempts in total.
        /// </summary>
        private int tryNum = 0;
        private int tryMaxNum = 1;
        private int errorNum;

        internal List<string> GetPendingIds()
        {
            return orderlist;
        }

        internal void SetPendingIds(List<string> value)
        {
            orderlist = value;
        }

        internal bool IsForceUpdate { get; set; }

        /// <summary>
        /// Every user message, log format and status value that this class compares against comes
        /// from this resource lookup by numeric id.
        /// </summary>
        private static string LookupMessage(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Runs the first query only to learn the total count; the trades themselves are then read
        /// page by page through FetchPage, which starts again at page 1.
        /// </summary>
        protected override void OnStarting()
        {
            ApiResult<string> ret = null;
            FyTradeIdsResponse result = null;
            try
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, LookupMessage(88764)));
                ret = Api.ApiRequests2.QueryByTimeRange(Login.SellerId, FromDate, ToDate, 1);
                if (!ret.result)
                {
                    log.ErrorFormat(LookupMessage(94238), ret.msg);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupMessage(88880) + ret.msg));
                    return;
                }
                if (string.IsNullOrWhiteSpace(ret.data))
                {
                    log.ErrorFormat(LookupMessage(94238), ret.msg);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupMessage(94358)));
                    return;
                }
                result = PayloadDecoder.DeserializePayload<FyTradeIdsResponse>(ret.data);
                // The response's result field must equal the resource success value; any other
                // value ends the run before any page is fetched.
                if (!result.result.Equals(LookupMessage(83422)))
                {
                    log.ErrorFormat(LookupMessage(90742), result.Message);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupMessage(88880) + result.Message));
                    return;
                }
                totalCnt = result.Info.count;
                if (totalCnt > 0)
                {
                    // Ceiling division, so a partial last page is still fetched: 120 trades at 50
                    // a page give 3 pages, and exactly 100 give 2.
                    int pagecnt = (totalCnt + (pageSize - 1)) / pageSize;
                    int page = 1;
                    while (page <= pagecnt)
                    {
                        // FetchPage catches its own errors, so a failed page is reported and the
                        // loop goes on to the next page.
                        FetchPage(FromDate, ToDate, page);
                        page++;
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat(LookupMessage(90896), ex);
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupMessage(88894) + ex.Message));
                return;
            }
            finally
            {
                // Set on every way out, an early return or an exception included; OnStopping
                // waits on this flag.
                isEnd = true;
            }
        }

        /// <summary>
        /// Consumes the queue filled by FetchPage and reports progress, then sends one summary
        /// message once isEnd is set and the queue is empty.
        /// </summary>
        protected override void OnStopping()
        {
            string writeStr = String.Empty;
            FYTrade id;
            int icnt = 1;

            try
            {
                // Keeps going while pages may still be fetched or trades remain, so trades queued
                // just before isEnd is set are still processed.
                while (!isEnd || idQueue.Count != 0)
                {
                    if (idQueue.Count != 0 || errorNum != 0)
                    {
                        // A failed TryDequeue just re-enters the loop, so CreateOrModify never
                        // receives an unset trade from here.
                        if (!idQueue.TryDequeue(out id)) continue;
                        // Resets the retry counter, so one trade's failures do not use up the next
                        // trade's retry.
                        tryNum = 0;
                        CreateOrModify(id);
                        // icnt counts dequeued trades and is shown against totalCnt, for example 3
                        // of 120.
                        string progress = String.Format(LookupMessage(85950), icnt, totalCnt);
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, LookupMessage(85980) + progress));
                        icnt++;
                    }
                    else
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, LookupMessage(85884)));
                        // Waits 1.5 seconds between checks while the queue is empty and OnStarting
                        // has not finished.
                        Thread.Sleep(1500);
                    }
                }
                writeStr = "";
                // Three outcomes: no trades in the window, trades with a zero createTradeCnt, or
                // both counts shown.
                if (totalCnt <= 0)
                {
                    writeStr = LookupMessage(85844);
                }
                else if (createTradeCnt <= 0)
                {
                    writeStr = String.Format(LookupMessage(85806), totalCnt);
                }
                else
                {
                    writeStr = String.Format(LookupMessage(85738), totalCnt, createTradeCnt);
                }
                InvokeShopChanged(new ShopLoginEventArgs(Login, writeStr));
            }
            catch (Exception ex)
            {
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupMessage(85998)));
                log.Error(ex);
            }
        }

        /// <summary>
        /// Syncs one trade into the trade table and its lines into the order table, and runs once
        /// more after a short pause if any step throws.
        /// </summary>
        private void CreateOrModify(FYTrade trade)
        {
            if (trade == null) return;
            bool isNew = false;
            try
            {
                string tidstr = trade.tid.ToString();
                if (string.IsNullOrEmpty(tidstr))
                {
                    log.Error(String.Format(LookupMessage(90984), trade.status));
                    return;
                }

                // This is the existing row for this shop and trade number, or null; it decides
                // between delete, skip, insert and update below.
                TradeInfo info = tradeBll.GetByTradeNo(Login.ShopId, tidstr);
                // Trades whose status or pay_status matches these resource values are removed
                // locally instead of stored, and each one is counted in createTradeCnt.
                if (trade.status == LookupMessage(82842) || trade.pay_status == LookupMessage(83064))
                {
                    createTradeCnt++;
                    if (info != null) tradeBll.Delete(info.TradeId);
                    return;
                }

                if (info == null)
                {
                    isNew = true;
                    info = new TradeInfo() { ShopType = Login.ShopType, ShopIdent = Login.ShopIdent, ShopId = Login.ShopId };
                }
                else
                {
                    // Unless IsForceUpdate is set, a trade whose modified time equals the stored
                    // LastUpdateTime is left unchanged, apart from being made visible again. An
                    // empty modified time compares as MySqlMaxDate, the same value that is written
                    // to LastUpdateTime below.
                    if (!IsForceUpdate)
                    {
                        DateTime tmax = string.IsNullOrEmpty(trade.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.modified);
                        if (info.LastUpdateTime.Equals(tmax))
                        {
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
                info.TradeNo = tidstr;
                info.WuliuId = trade.shipping_tid;//物流单号
                info.BuyerIdent = (trade.buyer_uname == null ? "" : trade.buyer_uname);
                info.BuyerName = (trade.buyer_uname == null ? "" : trade.buyer_uname);
                info.BuyerEmail = (trade.buyer_email == null ? "" : trade.buyer_email);
                info.Type = (trade.trade_type == null ? LookupMessage(82338) : trade.trade_type);
                info.TypeDesc = TradeStatusFormatter.FormatMatrixV2Label(info.Type);
                // PostFee and PayFeePoint start at zero; PostFee is overwritten later from
                // shipping_fee.
                info.PostFee = 0;
                info.PayFeePoint = 0;
                info.TotalCash = Convert.ToDouble(trade.total_trade_fee);
                info.PayFeeTotal = Convert.ToDouble(trade.payed_fee);
                // For this trade type, SellerRecvRefund takes step_paid_fee and falls back to
                // payed_fee when that is empty or zero. For example, step_paid_fee "" with
                // payed_fee "35.5" gives 35.5. Other types always use payed_fee.
                if (info.Type == LookupMessage(91062))
                {
                    info.SellerRecvRefund = String.IsNullOrEmpty(trade.step_paid_fee) ? 0 : Convert.ToDouble(trade.step_paid_fee);
                    if (info.SellerRecvRefund.Equals(0d)) info.SellerRecvRefund = Convert.ToDouble(trade.payed_fee);
                    info.StepStatus = (byte)(int)TradeStatusFormatter.ResolveFyStepStatus(trade);
                }
                else
                {
                    info.SellerRecvRefund = Convert.ToDouble(trade.payed_fee);
                }
                info.State = trade.status;
                info.StateInt = (int)TradeStatusFormatter.ResolveFyTradeStatus(trade);
                info.StateDesc = TradeStatusFormatter.FormatFyTradeLabel(trade);
                // Both remarks are truncated to 255 characters before two resource-defined
                // substrings are removed, so the stored text can end up shorter than 255.
                info.BuyerRemark = TextHelpers.TruncateText(trade.buyer_memo ?? "", 255, true).Replace(LookupMessage(60364), "").Replace(LookupMessage(60370), "");
                info.ReceiverName = trade.receiver_name;
                info.PostFee = Convert.ToDouble(trade.shipping_fee);
                info.ReceiverPhone = trade.receiver_phone;
                info.ReceiverMobile = trade.receiver_mobile;
                // Each missing timestamp is stored as MySqlMaxDate instead of null; non-empty
                // values go through DateTime.Parse, which throws on a bad format and sends the
                // trade to the retry path.
                info.CreateTime = string.IsNullOrEmpty(trade.created) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.created);
                info.PayTime = string.IsNullOrEmpty(trade.pay_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.pay_time);
                info.EndTime = string.IsNullOrEmpty(trade.end_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.end_time);
                info.ConsignTime = string.IsNullOrEmpty(trade.consign_time) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.consign_time);
                info.SellerRemark = TextHelpers.TruncateText(trade.trade_memo, 255, true).Replace(LookupMessage(60364), "").Replace(LookupMessage(60370), "");
                info.TransportType = trade.shipping_type == null ? "" : trade.shipping_type;
                info.InvoiceTitle = trade.invoice_title == null ? "" : trade.invoice_title;
                info.InvoiceContent = "";
                info.ReceiverZip = trade.receiver_zip == null ? "" : trade.receiver_zip;
                info.ReceiverState = RegionResolver.NormalizeRegionCode(trade.receiver_state ?? "");
                info.ReceiverCity = trade.receiver_city == null ? "" : trade.receiver_city;
                info.ReceiverDistrict = trade.receiver_district == null ? "" : trade.receiver_district;
                info.ReceiverAddress = trade.receiver_address == null ? "" : trade.receiver_address;
                info.CodFee = 0;
                info.LastUpdateTime = string.IsNullOrEmpty(trade.modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(trade.modified);
                info.CodStatus = trade.cod_status == null ? "" : trade.cod_status;
                // The region id is looked up from the normalized state plus the city and district,
                // so it must follow the ReceiverState assignment.
                info.RegionId = RegionResolver.ResolveRegionId(info.ReceiverState, info.ReceiverCity, info.ReceiverDistrict);
                // RefundStatus is 1 for either of two pay_status values and 0 for everything else.
                if (trade.pay_status == LookupMessage(83016) || trade.pay_status == LookupMessage(83042))
                {
                    info.RefundStatus = 1;
                }
                else
                {
                    info.RefundStatus = 0;
                }

                string tname = "";
                int tcnt = 0;
                double mcnt = 0;
                // The order lines arrive as a JSON string inside the trade; they are parsed once
                // and used both for the summary fields here and for the order rows written in the
                // transaction.
                FYOrders orders = JsonConvert.DeserializeObject<FYOrders>(trade.orders);
                if (orders != null && orders.order != null)
                {
                    foreach (FYOrder order in orders.order)
                    {
                        // Titles are joined with a resource separator, item counts are summed and
                        // each order's discount_fee is added up.
                        tname += order.title + LookupMessage(74548);
                        tcnt += order.items_num;
                        mcnt += Convert.ToDouble(order.discount_fee);
                    }
                }
                // GoodsMoney is the trade's total_goods_fee; DiscountFee holds the summed
                // discount_fee of the orders.
                info.GoodsMoney = Convert.ToDouble(trade.total_goods_fee);
                if (tname.Length > 0)
                {
                    tname = tname.Substring(0, tname.Length - 1);
                }
                info.GoodsAmount = tcnt;
                info.DiscountFee = mcnt;
                info.GoodsTitle = TextHelpers.TruncateText(tname, 255, true);

                // Extracts the order taker from SellerRemark between OrderPrefix and the last
                // OrderSuffix. For example, the remark "x[abc]y" with prefix "[" and suffix "]"
                // gives start 2 and end 5, so "abc". A missing prefix or suffix, or an end that is
                // not after the start, stores an empty string. When the filter is off, OrderTaker
                // is left untouched.
                if (IsOrderTakerFiltered && (OrderPrefix.Length > 0 || OrderSuffix.Length > 0))
                {
                    int startIndex = 0;
                    int endIndex = info.SellerRemark.Length;
                    if (OrderPrefix.Length > 0)
                    {
                        startIndex = info.SellerRemark.IndexOf(OrderPrefix);
                        if (startIndex > -1)
                        {
                            startIndex += OrderPrefix.Length;
                        }
                    }
                    if (OrderSuffix.Length > 0)
                    {
                        endIndex = info.SellerRemark.LastIndexOf(OrderSuffix);
                    }
                    if (startIndex > -1 && endIndex > -1 && startIndex < endIndex)
                    {
                        info.OrderTaker = info.SellerRemark.Substring(startIndex, endIndex - startIndex);
                        if (!String.IsNullOrEmpty(info.OrderTaker))
                        {
                            info.OrderTaker = TextHelpers.TruncateText(info.OrderTaker, 50, true);
                        }
                    }
                    else
                    {
                        info.OrderTaker = "";
                    }

                }

                // paracash stays empty, so DlyCorp and DlyBillNo are set only when shipping_type
                // is non-empty, and DlyBillNo is then set to the empty string.
                string paracash = "";
                string paraphone = "";
                paracash = "";
                paraphone = (trade.shipping_type == null ? "" : trade.shipping_type);
                // outType is fixed at 206, so new trades get SellerFlag 206, and the zero check on
                // the update path also always picks 206.
                int outType = 206;
                info.ComboInfo = "";
                // The trade row and all of its order rows go into one transaction; Commit runs
                // only after every order row is written, so a throw in between leaves none of them
                // committed.
                using (MySqlTransaction trans = Zenmetra.BLL.DbAccess.GetDbTransaction())
                {
                    try
                    {
                        if (isNew)
                        {
                            if (!(String.IsNullOrEmpty(paracash) && String.IsNullOrEmpty(paraphone)))
                            {
                                info.DlyCorp = paraphone;
                                info.DlyBillNo = paracash;
                            }
                            // New trades matching this state or ship_status start with
                            // DlyBillStatus and ShipBillStatus 2 and ShipStatus 1; others start at
                            // 0. Existing rows keep the values already stored.
                            if (info.State == LookupMessage(82882) || trade.ship_status == LookupMessage(83194))
                            {
                                info.DlyBillStatus = 2;
                                info.ShipBillStatus = 2;
                                info.ShipStatus = 1;

                            }
                            else
                            {
                                info.DlyBillStatus = 0;
                                info.ShipBillStatus = 0;
                                info.ShipStatus = 0;
                            }
                            info.SellerFlag = outType;
                            // The new id is copied back into info so that the order rows below
                            // link to this trade.
                            int rid = tradeBll.Add(info, trans);
                            info.TradeId = rid;
                        }
                        else
                        {
                            info.SellerFlag = (outType == 0 ? info.SellerFlag : outType);
                            if (!(String.IsNullOrEmpty(paracash) && String.IsNullOrEmpty(paraphone)))
                            {
                                info.DlyCorp = paraphone;
                                info.DlyBillNo = paracash;
                            }
                            tradeBll.Update(info, trans);
                        }

                        if (orders != null && orders.order != null)
                        {
                            foreach (FYOrder order in orders.order)
                            {
                                CreateOrModify_Order(order, info.TradeId, trans);
                            }
                        }

                        trans.Commit();
                    }
                    finally
                    {
                        // Closes the connection whether or not Commit ran; the using block
                        // disposes the transaction afterwards.
                        trans.Connection.Close();
                    }
                }
            }
            catch(Exception ex)
            {
                // The first failure (tryNum 1) waits two seconds and calls CreateOrModify again on
                // the same trade. A second failure (tryNum 2) exceeds tryMaxNum, resets the
                // counter and reports the error. Each failure is logged after any retry has
                // returned.
                tryNum++;
                if(tryNum <= tryMaxNum)
                {
                    Thread.Sleep(2000);//重试2秒
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format(LookupMessage(86326), trade.tid, tryNum)));
                    CreateOrModify(trade);//尝试更新
                }
                else
                {
                    tryNum = 0;//重置次数
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format(LookupMessage(86286), trade.tid, ex.Message)));
                }
                log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Upserts the order rows for one order within the caller's transaction, keyed by trade id
        /// and a formatted OrderNo, so a later sync updates rows instead of adding copies.
        /// </summary>
        private void CreateOrModify_Order(FYOrder order, int tradeId, MySqlTransaction tran)
        {
            List<FYOrderItem> items = order.order_items.item;

            // When the order has no item lines, one row is built from the order's own title,
            // price, count and code.
            if (items == null || items.Count <= 0)
            {
                OrderInfo info = new OrderInfo();
                info.TradeId = tradeId;
                info.OriginalName = order.title ?? "";
                info.ItemName = order.title ?? "";
                info.DealPrice = Convert.ToDouble(order.sale_price);
                info.DealCount = order.items_num;
                if (String.IsNullOrEmpty(info.SellCode))
                {
                    info.SellCode = order.OrderCode;
                }
                info.Status = order.status;
                info.ItemCode = order.InternalId.ToString();
                // OrderNo combines the order id, internal id and order code through a resource
                // format. GetBy matches on it together with tradeId inside the same transaction,
                // so rows written earlier in that transaction are found.
                info.OrderNo = String.Format(LookupMessage(89112), order.OrderId, order.InternalId, order.OrderCode);
                info.DiscountFee = Convert.ToDouble(order.discount_fee);
                OrderInfo query = orderBll.GetBy(tradeId, info.OrderNo, tran);
                if (query != null)
                {
                    // Copying the stored OrderId makes Update target the existing row.
                    info.OrderId = query.OrderId;
                    orderBll.Update(info, tran);
                }
                else
                {
                    orderBll.Add(info, tran);
                }
                return;
            }

            // When item lines exist, each item becomes its own row, keyed by order id, item id and
            // item code.
            items.ForEach(item =>
            {
                OrderInfo info = new OrderInfo();
                info.Status = order.status;
                info.ItemCode = item.ItemId.ToString();
                info.OrderNo = String.Format(LookupMessage(89112), order.OrderId, item.ItemId, item.ItemCode);
                info.DiscountFee = Convert.ToDouble(item.discount_fee);
                info.TradeId = tradeId;
                info.OriginalName = item.name ?? "";
                info.ItemName = item.name ?? "";
                info.DealCount = item.num;
                info.StockCode = "";
                info.SellCode = item.ItemCode ?? "";
                info.StockAttr = item.sku_properties ?? "";
                info.DealPrice = Convert.ToDouble(item.price);

                OrderInfo query = orderBll.GetBy(tradeId, info.OrderNo, tran);
                if (query != null)
                {
                    info.OrderId = query.OrderId;
                    orderBll.Update(info, tran);
                }
                else
                {
                    orderBll.Add(info, tran);
                }
            });
        }

        /// <summary>
        /// Fetches one page of trade ids for the window, requests their full details in a single
        /// text query and enqueues every returned trade for OnStopping.
        /// </summary>
        private void FetchPage(DateTime from, DateTime to, int page)
        {
            try
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format(LookupMessage(89138), page)));
                ApiResult<string> ret = Api.ApiRequests2.QueryByTimeRange(Login.SellerId, from, to, page);
                if (!ret.result)
                {
                    log.ErrorFormat(LookupMessage(91500), page, ret.msg);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format(LookupMessage(89298), page, ret.msg)));
                    return;
                }
                if (string.IsNullOrWhiteSpace(ret.data))
                {
                    log.ErrorFormat(LookupMessage(94238), ret.msg);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupMessage(94358)));
                    return;
                }
                FyTradeIdsResponse result = PayloadDecoder.DeserializePayload<FyTradeIdsResponse>(ret.data);
                if (result == null)
                {
                    log.ErrorFormat(LookupMessage(94384), new object[0]);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupMessage(94508)));
                    return;
                }

                // The page's tids are joined with a resource separator into the text that
                // QueryByText takes.
                StringBuilder sb = new System.Text.StringBuilder();
                foreach (FYTrade item in result.Info.Trades)
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(LookupMessage(20680));
                    }
                    sb.Append(item.tid);
                }

                ApiResult<string> ret2 = Api.ApiRequests2.QueryByText(Login.SellerId, sb.ToString());
                if (!ret2.result)
                {
                    log.ErrorFormat(LookupMessage(92156), page, ret2.msg);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format(LookupMessage(89468), page, ret2.msg)));
                    return;
                }
                if (string.IsNullOrWhiteSpace(ret2.data))
                {
                    log.ErrorFormat(LookupMessage(94238), ret2.msg);
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, LookupMessage(94358)));
                    return;
                }
                FyTradeDetailsResponse result2 = PayloadDecoder.DeserializePayload<FyTradeDetailsResponse>(ret2.data);
                // As in OnStarting, any value other than the success value drops the whole page.
                if (!result2.result.Equals(LookupMessage(83422)))
                {
                    log.ErrorFormat(LookupMessage(92156), page, result2.Message);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format(LookupMessage(89468), page, result2.Message)));
                    return;
                }
                if (result2.Items != null && result2.Items.Count > 0)
                {
                    foreach (FYTrade ftrade in result2.Items)
                    {
                        idQueue.Enqueue(ftrade);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors stay inside this page; OnStarting's loop continues with the next page.
                log.ErrorFormat(LookupMessage(92284), page, ex);
                InvokeLoginCallback(new ShopLoginEventArgs(Login, String.Format(LookupMessage(89638), page, ex.Message)));
            }
        }
    }
}
