/*
 * Pulls PDD trades for one shop login over the FromDate–ToDate window from a remote API and writes
 * them into the local trade and order tables. OnStarting walks OrderIds, and for each entry
 * GetList checks the login, requests one record to learn the total count, then pages through the
 * results and enqueues every trade into a shared concurrent queue. OnStopping drains that queue,
 * handing each trade to DoInsertDb, which maps it onto a TradeInfo and adds or updates it with its
 * item rows in one database transaction. The _process flag, set once OnStarting has walked every
 * entry, tells the draining loop that no more trades will arrive, so it can report a summary and
 * return. Progress and errors are reported through the login, trade-list and shop-changed
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using Zenmetra.Models;
using Zenmetra.Services.PDD;
using Zenmetra.Common.Models;
using AddressParsing;
using BindingBase;
using Clock;
using PddServices;
using RegionLookup;
using Resources2;
using Serialization;
using ShopSessions;
using StringOperations;

namespace PddTradeSync
{
    /// <summary>
    /// 接受订单类变动的订单拉取
    /// </summary>
    internal class PddTradeSyncWorker : ShopSyncBase
    {
        const int PageSize = 50;
        private static readonly log4net.ILog LogHelper = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Hands trades from the paging code in GetList to the draining loop in OnStopping; a
        /// concurrent queue lets the two sides run on different threads.
        /// </summary>
        private readonly ConcurrentQueue<PDDTrade> tradeQueue = new ConcurrentQueue<PDDTrade>();
        private int pageindex = 1;//起始页
        /// <summary>
        /// Number of trades enqueued across every GetList call; it is reset in OnStarting and used
        /// as the denominator in progress and summary messages.
        /// </summary>
        private long _totalCount = 0;
        /// <summary>
        /// Set to true only after OnStarting has processed every entry, so OnStopping can tell a
        /// temporarily empty queue from a finished one.
        /// </summary>
        private bool _process = false;
        private Zenmetra.BLL.Trade tradeBll = new Zenmetra.BLL.Trade();
        private Zenmetra.BLL.Order orderBll = new Zenmetra.BLL.Order();
        private int _handledCount = 0;
        /// <summary>
        /// Consecutive failure count for DoInsertDb; compared against _db_retry_max and reset to 0
        /// once that limit is passed.
        /// </summary>
        private int _db_retry = 0;
        /// <summary>
        /// One-based position in OrderIds; it is not reset in OnStarting, so a later call continues
        /// from where the previous one stopped.
        /// </summary>
        private int _tokenIndex = 1;
        /// <summary>
        /// With the value 0, the first failure makes _db_retry 1, which is already greater than 0,
        /// so the failure is reported and no retry is made.
        /// </summary>
        private int _db_retry_max = 0;
        private int _changeOpt = 0;
        private bool _changeOptWait = false;

        List<string> _orderIds = null;
        internal List<string> OrderIds
        {
            get { return _orderIds; }
            set { _orderIds = value; }
        }
        /// <summary>
        /// Caches goods short names by goods id for the lifetime of the worker; only successful
        /// lookups are stored.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> dicGoodsTitles = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Producer side: OrderIds must be set before this runs, otherwise reading its Count
        /// throws.
        /// </summary>
        protected override void OnStarting()
        {
            _totalCount = 0;
            while (_tokenIndex <= OrderIds.Count)
            {
                GetList(OrderIds[_tokenIndex - 1]);
                _tokenIndex++;
            }
            _process = true;
        }

        /// <summary>
        /// 订单列表并推送
        /// </summary>
        private void GetList(string orderId)
        {
            // Any value whose lowercase form differs from one resource string is replaced by
            // another resource string, so only that one value reaches the API unchanged.
            if (orderId.ToLower() != GetText(95728))
            {
                orderId = GetText(95738);
            }
            // A missing seller id or session key is reported through both callbacks and ends the
            // call without any API request.
            if (Login.SellerId <= 0)
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, GetText(95744)));
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, GetText(95744)));
                return;
            }
            long sellerId = Login.SellerId;
            if (string.IsNullOrWhiteSpace(Login.SessionKey))
            {
                InvokeLoginCallback(new ShopLoginEventArgs(Login, GetText(95810)));
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, GetText(95810)));
                return;
            }
            // Asks for page 1 with a page size of 1 only to read total_count, which then drives
            // how many full pages are requested.
            var firstResult = ZenmetraApiService.RetryPostRecord(SyncSession.Token, sellerId, Login.SessionKey, FromDate, ToDate, orderId, 1, 1);
            if (!firstResult.result)
            {
                string message = string.Format(GetText(95880), firstResult.code, firstResult.msg);
                InvokeLoginCallback(new ShopLoginEventArgs(Login, message));
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, message));
                return;
            }
            var firstPage = PayloadDecoder.DeserializePayload<PDDTrades>(firstResult.data);
            // A total of 0 means nothing is enqueued and no paging request is made.
            if (firstPage.total_count == 0)
            {
                return;
            }
            bool hasMore = true;
            int pageIndex = 1;
            try
            {
                // Paging stops on an API failure, on empty data, or on a page with no trades,
                // whichever comes first.
                while (hasMore)
                {
                    var api_method_result = ZenmetraApiService.RetryPostRecord(SyncSession.Token, sellerId, Login.SessionKey, FromDate, ToDate, orderId, pageIndex, PageSize);
                    if (api_method_result.result == false)
                    {
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format(GetText(95910), api_method_result.code, api_method_result.msg)));
                        LogHelper.InfoFormat(GetText(95910), api_method_result.code, api_method_result.msg);
                        break;
                    }
                    if (string.IsNullOrEmpty(api_method_result.data))
                    {
                        break;
                    }
                    var payload = PayloadDecoder.DeserializePayload<PDDTrades>(api_method_result.data);
                    if (payload.trade_info == null || payload.trade_info.Count == 0)
                    {
                        break;
                    }
                    foreach (PDDTrade trade in payload.trade_info)
                    {
                        _totalCount++;
                        this.tradeQueue.Enqueue(trade);
                    }
                    // Uses the total from the first probe, not the current page: with total 120
                    // and PageSize 50, page 1 gives 120 > 50, page 2 gives 120 > 100, and page 3
                    // gives 120 > 150, which is false, so three pages are read.
                    hasMore = firstPage.total_count > pageIndex * PageSize;
                    pageIndex++;
                }
            }
            catch (Exception ex)
            {
                // An exception abandons the remaining pages, but trades already enqueued stay in
                // the queue and are still written.
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format(GetText(95938), ex.Message)));
                LogHelper.InfoFormat(GetText(95938), ex);
            }
        }

        /// <summary>
        /// 处理订单入库
        /// </summary>
        protected override void OnStopping()
        {
            string process = "";
            PDDTrade trade = null;
            int i = 1;
            try
            {
                // Consumer loop: it returns only when the producer has finished and the queue is
                // empty, or when an exception ends it.
                while (true)
                {
                    if (this._process && this.tradeQueue.Count == 0)
                    {
                        // Picks one of three summary messages depending on whether any trades were
                        // enqueued and whether _handledCount is positive.
                        if (this._totalCount <= 0)
                        {
                            process = GetText(85844);
                        }
                        else if (this._handledCount <= 0)
                        {
                            process = string.Format(GetText(85806), this._totalCount);
                        }
                        else
                        {
                            process = string.Format(GetText(85738), this._totalCount, this._handledCount);
                        }
                        InvokeShopChanged(new ShopLoginEventArgs(Login, process));
                        return;
                    }
                    // A non-zero _changeOpt keeps the loop on the dequeue branch even while the
                    // queue is empty, instead of taking the waiting branch.
                    if (this.tradeQueue.Count != 0 || this._changeOpt != 0)
                    {
                        if (this.tradeQueue.TryDequeue(out trade))
                        {
                            DoInsertDb(trade);
                            // Progress shows the running position i against _totalCount, which can
                            // still grow while GetList is adding pages.
                            process = string.Format(GetText(85950), i, this._totalCount);
                            InvokeLoginCallback(new ShopLoginEventArgs(Login, GetText(85980) + process));
                            i++;
                        }
                    }
                    else
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, GetText(85884)));
                        // Waits 1.5 seconds when the queue is empty but the producer has not
                        // finished yet.
                        Thread.Sleep(1500);
                    }
                }
            }
            catch (Exception ex)
            {
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, GetText(85998)));
                LogHelper.Error(GetText(95960) + ex);
            }
        }

        /// <summary>
        /// 当前线程进行入库处理
        /// </summary>
        /// <param name="trade"></param>
        private void DoInsertDb(PDDTrade trade)
        {
            // Writes one trade and its items; a null trade or an empty order_sn is skipped without
            // touching the database.
            if (trade == null)
            {
                return;
            }
            try
            {
                string tradeNo = trade.order_sn;
                if (string.IsNullOrEmpty(tradeNo))
                {
                    LogHelper.Error(GetText(96022));
                    return;
                }
                bool re;
                TradeInfo tradeInfo = tradeBll.GetByTradeNo(Login.ShopId, tradeNo);
                if (tradeInfo == null)
                {
                    re = true;
                    tradeInfo = new TradeInfo();
                    tradeInfo.ShopType = Login.ShopType;
                    tradeInfo.ShopIdent = Login.ShopIdent;
                    tradeInfo.ShopId = Login.ShopId;
                }
                else if (tradeInfo.LastUpdateTime > DateTime.Parse(trade.updated_at))
                {
                    LogHelper.InfoFormat(GetText(96092), trade.order_sn);
                    return;
                }
                else
                {
                    re = false;
                }
                // Empty date strings map to MySqlMaxDate rather than null; the same rule applies
                // to the create, consign and last-update times below.
                tradeInfo.PayTime = string.IsNullOrEmpty(trade.confirm_time) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.confirm_time);

                tradeInfo.Visible = true;
                tradeInfo.TradeNo = tradeNo;

                tradeInfo.BuyerIdent = trade.receiver_name ?? "";
                tradeInfo.BuyerName = trade.receiver_name ?? "";
                tradeInfo.Type = "";
                tradeInfo.TypeDesc = "";
                tradeInfo.PostFee = trade.postage; //邮费
                tradeInfo.PayFeePoint = 0.0d;
                tradeInfo.TotalCash = trade.pay_amount; //实付金额
                tradeInfo.PayFeeTotal = trade.pay_amount;
                tradeInfo.SellerRecvRefund = trade.pay_amount;
                tradeInfo.State = trade.order_status.ToString();
                tradeInfo.StateInt = (int)AddressSplitter.GetTradeStatus(trade.order_status.ToString(), trade.refund_status.ToString());
                tradeInfo.StateDesc = AddressSplitter.ExtractDetail(trade.order_status.ToString());
                tradeInfo.BuyerRemark = "";
                tradeInfo.ReceiverName = trade.receiver_name ?? "";
                // Numbers that pass IsValidAltFormat are stored as the mobile number with the
                // phone left empty; all other values go the other way.
                if (TextHelpers.IsValidAltFormat(trade.receiver_phone ?? ""))
                {
                    tradeInfo.ReceiverPhone = "";
                    tradeInfo.ReceiverMobile = trade.receiver_phone ?? "";
                }
                else
                {
                    tradeInfo.ReceiverPhone = trade.receiver_phone ?? "";
                    tradeInfo.ReceiverMobile = "";
                }
                tradeInfo.CreateTime = string.IsNullOrEmpty(trade.created_time) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.created_time);
                tradeInfo.EndTime = Zenmetra.Models.ConstInfo.MySqlMaxDate;
                tradeInfo.ConsignTime = string.IsNullOrEmpty(trade.shipping_time) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.shipping_time);
                tradeInfo.SellerRemark = TextHelpers.TruncateText(trade.remark ?? "", 255, true).Replace(GetText(60364), "").Replace(GetText(60370), "");
                tradeInfo.TransportType = "";
                tradeInfo.InvoiceTitle = "";
                tradeInfo.InvoiceContent = "";

                tradeInfo.ReceiverZip = "";
                // Five resource strings are stripped from the province before the address is split
                // into state, city, district and detail.
                trade.province = trade.province.Replace(GetText(80902), "").Replace(GetText(96172), "").Replace(GetText(96186), "").Replace(GetText(96202), "").Replace(GetText(80908), "");
                Tuple<string, string, string, string> addr = AddressSplitter.SplitAddress(trade.province, trade.city, trade.town, trade.address);
                tradeInfo.ReceiverState = addr.Item1;
                tradeInfo.ReceiverCity = addr.Item2;
                tradeInfo.ReceiverDistrict = addr.Item3;
                tradeInfo.ReceiverAddress = addr.Item4;
                tradeInfo.CodFee = 0.0f;
                tradeInfo.LastUpdateTime = string.IsNullOrEmpty(trade.updated_at) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.updated_at);
                tradeInfo.CodStatus = "";
                tradeInfo.RegionId = RegionResolver.ResolveRegionIdFiltered(tradeInfo.ReceiverState, tradeInfo.ReceiverCity, tradeInfo.ReceiverDistrict);
                tradeInfo.RefundStatus = (int)AddressSplitter.GetRefundType(trade.refund_status.ToString());
                string goodsName = "";
                int goodsCount = 0;
                double goodsMoney = 0;
                // Joins the item titles with a separator and sums the money: items at 9.5 × 2 and
                // 3 × 1 give a GoodsMoney of 22 and a GoodsAmount of 3.
                foreach (PDDOrder currentOrderLoop in trade.item_list)
                {
                    if (goodsName.Length > 0)
                    {
                        goodsName += GetText(74548);
                    }
                    string goodsTitleLoop = GetGoodsTitleByAlias(currentOrderLoop.goods_id);
                    goodsName += goodsTitleLoop;
                    goodsCount += currentOrderLoop.goods_count;
                    goodsMoney += currentOrderLoop.goods_price * currentOrderLoop.goods_count;
                }
                tradeInfo.GoodsMoney = goodsMoney;
                // An empty title on the last item leaves a trailing separator, for example "A" +
                // separator; that separator is cut here, leaving "A".
                if (goodsName.Length > 0 && goodsName.EndsWith(GetText(74548), StringComparison.Ordinal))
                {
                    goodsName = goodsName.Substring(0, goodsName.Length - GetText(74548).Length);
                }
                tradeInfo.GoodsAmount = goodsCount;
                tradeInfo.DiscountFee = trade.discount_amount;
                tradeInfo.GoodsTitle = TextHelpers.TruncateText(goodsName, 255, true);
                tradeInfo.OrderTaker = "";
                string dlyBillNo = "";
                string dlyCorp = "";
                // Constant seller flag; because it is non-zero, both the insert and the update
                // branch below set SellerFlag to 206.
                var tradeStatusState = 206;
                tradeInfo.ComboInfo = "";
                var tmpConnV = Zenmetra.BLL.DbAccess.GetDbTransaction();
                try
                {
                    try
                    {
                        // Both values are empty strings here, so the condition is false and any
                        // stored courier and bill number are kept.
                        if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                        {
                            tradeInfo.DlyCorp = dlyCorp;
                            tradeInfo.DlyBillNo = dlyBillNo;
                        }
                        // State codes 3 and 5 mark delivery and shipping as done; every other
                        // state resets these statuses to 0.
                        if (tradeInfo.StateInt == 3 || tradeInfo.StateInt == 5)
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
                        if (re)
                        {
                            tradeInfo.SellerFlag = tradeStatusState;
                            // New rows take the id returned by Add; existing rows keep the TradeId
                            // read by GetByTradeNo, and the item rows below are linked to it.
                            tradeInfo.TradeId = tradeBll.Add(tradeInfo, tmpConnV);
                        }
                        else
                        {
                            tradeInfo.SellerFlag = (tradeStatusState == 0) ? tradeInfo.SellerFlag : tradeStatusState;
                            tradeBll.Update(tradeInfo, tmpConnV);
                        }
                        foreach (PDDOrder currentOrderLoop in trade.item_list)
                        {
                            InsertOrder(currentOrderLoop, tradeInfo.TradeId, tmpConnV);
                        }
                        // The trade row and all its item rows are committed together; an exception
                        // before this point skips the commit, and the connection is still closed
                        // and disposed.
                        tmpConnV.Commit();
                    }
                    finally
                    {
                        tmpConnV.Connection.Close();
                    }
                }
                finally
                {
                    if (tmpConnV != null)
                    {
                        tmpConnV.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // Retry works by recursion after a 2-second pause; the failure is logged once per
                // failed attempt, including after a retry that itself failed.
                _db_retry += 1;
                if (_db_retry > _db_retry_max)
                {
                    _db_retry = 0;
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(86286), trade.order_sn, e.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetText(86326), trade.order_sn, _db_retry)));
                    DoInsertDb(trade);
                }
                LogHelper.ErrorFormat(GetText(96216), trade.order_sn ?? "", e);
            }
        }

        /// <summary>
        /// 从缓存获取订单标题
        /// </summary>
        /// <param name="alias"></param>
        private string GetGoodsTitleByAlias(string alias)
        {
            // Misses are not cached, so an unknown goods id is looked up in the database again
            // every time it appears.
            string title = "";
            // ConcurrentDictionary throws on a null key, so a null goods_id raises here and the
            // exception is caught in DoInsertDb.
            if (dicGoodsTitles.ContainsKey(alias))
            {
                title = dicGoodsTitles[alias];
            }
            else
            {
                var goodInfo = new Zenmetra.BLL.Goods().GetModel(Login.ShopId, alias);
                if (goodInfo == null)
                {
                    title = string.Empty;
                }
                else
                {
                    dicGoodsTitles.TryAdd(alias, goodInfo.ShortName);
                    title = goodInfo.ShortName;
                }
            }
            return title;
        }

        /// <summary>
        /// 处理子订单入库
        /// </summary>
        /// <param name="o"></param>
        /// <param name="tradeId"></param>
        private void InsertOrder(PDDOrder o, int tradeId, MySql.Data.MySqlClient.MySqlTransaction conn)
        {
            OrderInfo orderInfo = new OrderInfo();
            orderInfo.TradeId = tradeId;
            string goodName = GetGoodsTitleByAlias(o.goods_id);
            orderInfo.OriginalName = o.goods_name ?? "";
            // Prefers the cached short name and falls back to the platform goods name when the
            // cache returns an empty value.
            orderInfo.ItemName = string.IsNullOrWhiteSpace(goodName) ? o.goods_name : goodName;
            orderInfo.DealPrice = o.goods_price;
            orderInfo.DealCount = o.goods_count;
            orderInfo.StockCode = o.sku_id;
            orderInfo.StockAttr = o.goods_spec ?? "";
            // Uses outer_goods_id when it is present, otherwise outer_id.
            orderInfo.SellCode = string.IsNullOrWhiteSpace(o.outer_goods_id) ? o.outer_id : o.outer_goods_id;
            orderInfo.ItemCode = o.goods_id ?? "";
            // The item number is built from the trade id, goods id and sku id, so re-syncing the
            // same item updates its row instead of adding a duplicate.
            orderInfo.OrderNo = string.Format(GetText(89112), tradeId, o.goods_id, o.sku_id);
            // Looked up inside the same transaction, so rows written earlier in this trade's
            // transaction are visible to the check.
            var isHistory = orderBll.GetBy(tradeId, orderInfo.OrderNo, conn);

            if (isHistory == null)
            {
                orderBll.Add(orderInfo, conn);
            }
            else
            {
                orderInfo.OrderId = isHistory.OrderId;
                orderBll.Update(orderInfo, conn);
            }
        }

        /// <summary>
        /// Resolves a numeric resource id to its text; every message, separator and filter string
        /// in this class comes from here.
        /// </summary>
        private static string GetText(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
