/*
 * Downloads dealer requisition orders from the TOP API and stores them as local trades with order
 * lines. OnStarting runs the download: for each configured status, or once with status 0 when none
 * are set, it splits FromDate–ToDate into windows of at most 29 days and pages through each one,
 * decrypting every order and appending it to _listDealerOrder under a lock. OnStopping drains that
 * list one order at a time through SaveDealDealerOrder, which upserts or deletes the trade and its
 * lines in one transaction. OnStopping only finishes once _isDownloadSuccessed is set, the list is
 * empty and _runStatusPos has passed the status list, so SetOrderStatuses must be called first.
 */
using System;
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Threading;
using Zenmetra.BLL;
using Top.Api.Response;
using Top.Api.Request;
using System.Reflection;
using log4net;
using MySql.Data.MySqlClient;
using BindingBase;
using Gateway;
using AppState;
using TradeSync4;
using Clock;
using Packages;
using TradeDecryption;
using StringOperations;
using ShopSessions;
using OpLogging;
using Resources2;

namespace DealerOrderSync
{
    /// <summary>
    /// 下载代销订单
    /// </summary>
    internal class DealerOrderSyncJob : ShopSyncBase
    {

        /// <summary>
        /// One logger shared by all instances, named after the declaring type.
        /// </summary>
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 代销订单列表
        /// </summary>
        private List<Top.Api.Domain.DealerOrder> _listDealerOrder = new List<Top.Api.Domain.DealerOrder>();

        /// <summary>
        /// 分页大小
        /// </summary>
        private int _pageLength;

        /// <summary>
        /// 查询到的原始订单总数
        /// </summary>
        private long _srcTradeCount = 0;

        /// <summary>
        /// 删除的订单数
        /// </summary>
        private int _actualTradeCount = 0;

        /// <summary>
        /// 是否下载成功
        /// </summary>
        private bool _isDownloadSuccessed;

        /// <summary>
        /// Trade-level data access, used to look up trades by shop and trade number and to add,
        /// update or delete them.
        /// </summary>
        private Trade _tradeBll = new Trade();

        /// <summary>
        /// Order-line data access, used by SaveDealerOrderDetail to find, add, update or delete
        /// lines inside the caller's transaction.
        /// </summary>
        private Order _orderBll = new Order();

        /// <summary>
        /// 要下载的订单状态
        /// </summary>
        private List<long> _dealerStatus;

        /// <summary>
        /// Only stored and returned through GetEnabled and SetEnabled; nothing in the sync path
        /// reads it.
        /// </summary>
        private bool _enabled;

        /// <summary>
        /// 当前保存出错次数
        /// </summary>
        private int _globalRetry;

        /// <summary>
        /// 最大下载错误次数
        /// </summary>
        private int _maxRetryTime;

        /// <summary>
        /// Cache from product id to local short title, filled by GetProductTitleByProductId only
        /// when the goods query finds a row, so ids with no match are queried again on every call.
        /// </summary>
        private Dictionary<string, string> mapTitleByProductId = new Dictionary<string, string>();

        private bool _isRefresh;

        /// <summary>
        /// 正在进行的状态的位置
        /// </summary>
        private int _runStatusPos;

        /// <summary>
        /// Records the status position whose total count was last fetched successfully;
        /// SyncSingleStatus only writes it.
        /// </summary>
        private int _lastStatusPos;

        /// <summary>
        /// The page size of 20 sets how many orders each paged request asks for, and the status
        /// position starts at 1 because it is 1-based: OnStarting reads element _runStatusPos - 1.
        /// </summary>
        internal DealerOrderSyncJob()
        {
            _pageLength = 20;
            _runStatusPos = 1;
        }

        internal bool IsForceUpdate { get; set; }

        internal bool GetEnabled()
        {
            return _enabled;
        }

        internal void SetEnabled(bool value)
        {
            _enabled = value;
        }

        /// <summary>
        /// Returns the list as stored, so it is null until SetOrderStatuses is called; OnStarting
        /// and OnStopping both read its Count.
        /// </summary>
        internal List<long> GetOrderStatuses()
        {
            return _dealerStatus;
        }

        internal void SetOrderStatuses(List<long> statuses)
        {
            _dealerStatus = statuses;
        }

        /// <summary>
        /// Looks up a string by numeric id; the ids stand for API field lists, order status values,
        /// separators and message templates used below.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        protected override void OnStarting()
        {
            // FromDate and ToDate are overwritten window by window inside SyncSingleStatusTrade,
            // so the full range is captured here and passed again for each status.
            DateTime start = FromDate;
            DateTime end = ToDate;
            if (GetOrderStatuses().Count != 0)
            {
                // Advances the shared _runStatusPos instead of a local index, because OnStopping
                // reads it to show progress and to decide it may finish; the loop leaves it at
                // Count + 1.
                while (_runStatusPos <= GetOrderStatuses().Count)
                {
                    SyncSingleStatusTrade(GetOrderStatuses()[_runStatusPos - 1], start, end);
                    _runStatusPos++;
                }
            }
            else
            {
                // With no statuses configured, one pass runs with status 0 over the whole range.
                SyncSingleStatusTrade(0L, start, end);
            }
            // Set only after all statuses and windows have been requested; OnStopping keeps
            // waiting until it sees this flag.
            _isDownloadSuccessed = true;
        }

        /// <summary>
        /// 单一状态同步的流程
        /// </summary>
        /// <param name="status"></param>
        /// <param name="StartTime"></param>
        /// <param name="EndTime"></param>
        private void SyncSingleStatusTrade(long status, DateTime StartTime, DateTime EndTime)
        {
            // Resets the window to the full range, since a previous status left FromDate at the
            // old end date.
            FromDate = StartTime;
            ToDate = EndTime;
            // TimeSpan.Days counts whole days, so a range of 28 days and some hours still goes in
            // a single request.
            if (ToDate.Subtract(FromDate).Days < 29)
            {
                SyncSingleStatus(status);
                return;
            }

            // Splits longer ranges into consecutive windows of 29 days, where each window starts
            // at the previous end. Example: 1 January to 15 March gives 1 Jan–30 Jan, 30 Jan–28
            // Feb, then 28 Feb–15 Mar, where the last end is clipped to EndTime.
            do
            {
                ToDate = FromDate.AddDays(29);
                if (ToDate > EndTime)
                {
                    ToDate = EndTime;
                }
                SyncSingleStatus(status);
                FromDate = ToDate;
            }
            while (FromDate < EndTime);
        }

        /// <summary>
        /// 单一状态订单同步
        /// </summary>
        /// <param name="status"></param>
        private void SyncSingleStatus(long status)
        {

            // First makes a request with a page size of 1, only to learn TotalResults for this
            // status and window, and then pages through the orders with _pageLength per page.
            Top.Api.Request.FenxiaoDealerRequisitionorderGetRequest req = null;
            Top.Api.Response.FenxiaoDealerRequisitionorderGetResponse rsp = null;
            TopUseLogParams tp = null;
            bool hasMore = true;
            try
            {
                req = new Top.Api.Request.FenxiaoDealerRequisitionorderGetRequest();
                // The counting request uses the field list from the resource table, while the
                // paged requests below send an empty field list.
                req.Fields = GetResourceString(211956);
                req.PageSize = 1;
                req.PageNo = 1;
                req.Identity = 1;
                req.StartDate = FromDate;
                req.EndDate = ToDate;
                req.OrderStatus = status;

                tp = new TopUseLogParams();
                tp.UserID = Login.SubTaobaoUserNick;
                tp.UserIP = SyncSession.FetchResponseBody();
                tp.Ati = (string)TradeSyncService.GetSessionKey();

                rsp = ShopSyncService.SharedStore.ExecuteWithSession<Top.Api.Response.FenxiaoDealerRequisitionorderGetResponse>(req, Login.SessionKey, tp);
                // An error on the count request ends this window at once, with no retry, after the
                // error codes and messages are reported.
                if (rsp.IsError)
                {
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, "同步代销订单错误：" + string.Concat(rsp.ErrCode, rsp.ErrMsg, GetResourceString(143360), rsp.SubErrCode, rsp.SubErrMsg)));
                    return;
                }

                if (_lastStatusPos != _runStatusPos)
                {
                    _lastStatusPos = _runStatusPos;
                }
                // Adds to the running total over all statuses and windows, which OnStopping uses
                // as the denominator in progress text and in the final summary.
                _srcTradeCount += rsp.TotalResults;

                // A zero count skips paging completely, so an empty window costs only the one
                // counting request.
                if (rsp.TotalResults == 0)
                {
                    hasMore = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception while counting is logged and reported, and this window is skipped;
                // the caller goes on with the next window or status.
                Log.Error("获取TOP数据:" + ex.ToString());
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, "同步代销订单错误：" + ex.Message));
                return;
            }

            // pageNo is 1-based and advances only after a page was read and queued, so each
            // failure asks for the same page again.
            int pageNo = 1;
            int retry = 0;
            while (hasMore)
            {
                try
                {
                    req = new Top.Api.Request.FenxiaoDealerRequisitionorderGetRequest();
                    req.Fields = "";
                    req.PageSize = _pageLength;
                    req.PageNo = pageNo;
                    req.Identity = 1;
                    req.StartDate = FromDate;
                    req.EndDate = ToDate;
                    req.OrderStatus = status;

                    tp = new TopUseLogParams();
                    tp.UserID = Login.SubTaobaoUserNick;
                    tp.UserIP = SyncSession.FetchResponseBody();
                    tp.Ati = (string)TradeSyncService.GetSessionKey();

                    rsp = ShopSyncService.SharedStore.ExecuteWithSession<Top.Api.Response.FenxiaoDealerRequisitionorderGetResponse>(req, Login.SessionKey, tp);
                    if (rsp.IsError)
                    {
                        Log.Warn(string.Concat("获取API返回有误[ErrorCode=", rsp.ErrCode, rsp.ErrMsg, rsp.SubErrCode, rsp.SubErrMsg));
                        // pageNo is unchanged here, so the same page is requested again. The retry
                        // counter is increased on this path too.
                        if (++retry > _maxRetryTime)
                        {
                            InvokeTradeListHandler(new ShopLoginEventArgs(Login, "同步代销订单错误：" + string.Concat(rsp.ErrCode, rsp.ErrMsg, rsp.SubErrCode, rsp.SubErrMsg)));
                            return;
                        }
                        Thread.Sleep(2000);
                        continue;
                    }

                    // The list is locked while orders are appended because OnStopping removes from
                    // it under the same lock.
                    lock (_listDealerOrder)
                    {
                        for (int i = 0; i < rsp.DealerOrders.Count; i++)
                        {
                            Top.Api.Domain.DealerOrder trade = rsp.DealerOrders[i];
                            // Each order's receiver data is decrypted with the shop session key
                            // before it is queued, so the saving side only sees the decrypted
                            // copy.
                            trade = ReceiverDataDecryptor.DecryptDealerOrderReceiver(trade, Login.SessionKey);
                            _listDealerOrder.Add(trade);
                        }
                    }

                    // Keeps paging while the total is larger than the orders covered so far.
                    // Example: TotalResults 45 with 20 per page gives 45 > 20, then 45 > 40, then
                    // 45 > 60 false, so three pages are read.
                    hasMore = rsp.TotalResults > pageNo * _pageLength;
                    pageNo++;
                }
                catch (Exception ex)
                {
                    Log.Error("获取TOP数据:" + ex.ToString());
                    // The progress callback reports which page failed; the final failure below
                    // goes to the trade-list handler instead.
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format("获取第{0}件交易出错！", pageNo)));

                    // retry is never reset after a successful page, so it counts exceptions and
                    // error responses across the whole window. After _maxRetryTime + 1 of them the
                    // window is abandoned, and orders already queued from earlier pages stay in the
                    // list.
                    if (++retry > _maxRetryTime)
                    {
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, "同步代销订单错误：" + ex.Message));
                        retry = 0;
                        return;
                    }

                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// 下载代销交易单，并保存到数据库
        /// </summary>
        protected override void OnStopping()
        {
            // Counts orders taken from the list, used only for the "n of total" progress text.
            int savedCount = 0;
            try
            {
                // Polls until the download is finished and everything queued has been handled;
                // each pass either saves one order or waits.
                while (true)
                {
                    // All three conditions are needed: the list can be empty briefly while
                    // OnStarting is still between pages or statuses, and the flag alone does not
                    // show that the queue has drained.
                    if (_isDownloadSuccessed && _listDealerOrder.Count == 0 && _runStatusPos > GetOrderStatuses().Count)
                    {
                        _isRefresh = false;
                        string message = "";
                        // Chooses the summary: both the found and the closed counts when some
                        // orders had the status that makes SaveDealDealerOrder delete them, only
                        // the found count otherwise, and a separate message when nothing was
                        // found.
                        if (_srcTradeCount > 0)
                        {
                            if (_actualTradeCount > 0)
                            {
                                message = string.Format(GetResourceString(85738), _srcTradeCount, _actualTradeCount);
                            }
                            else
                            {
                                message = string.Format(GetResourceString(85806), _srcTradeCount);
                            }
                        }
                        else
                        {
                            message = GetResourceString(85844);
                        }
                        InvokeShopChanged(new ShopLoginEventArgs(Login, message));
                        return;
                    }

                    // Nothing to save yet, either because no orders were counted or because the
                    // producer has not queued the next page, so it reports and waits 1.5 seconds
                    // before checking again.
                    if (_srcTradeCount == 0 || _listDealerOrder.Count == 0)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, "没有符合条件的交易！"));
                        Thread.Sleep(1500);
                    }
                    else
                    {
                        string strTemp = "";
                        if (GetOrderStatuses().Count > 1)
                        {
                            // The status part appears only with more than one status. Example:
                            // three statuses, _runStatusPos 2, savedCount 4 and 50 found give
                            // "[2/3]正在处理:[5/50]"; once the position has passed the end at 4 it
                            // shows 3.
                            strTemp = strTemp + string.Format("[{0}/{1}]", (_runStatusPos <= GetOrderStatuses().Count) ? _runStatusPos : _runStatusPos - 1, GetOrderStatuses().Count);
                        }
                        strTemp = strTemp + string.Format("正在处理:[{0}/{1}]", savedCount + 1, _srcTradeCount);
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, GetResourceString(85980) + strTemp));

                        lock (_listDealerOrder)
                        {
                            Top.Api.Domain.DealerOrder deaOrder = _listDealerOrder[0];
                            // The save retry counter is reset for each order, so
                            // SaveDealDealerOrder retries every order up to the same limit.
                            _globalRetry = 0;
                            // Saves the first queued order of each pass and then removes it. The order
                            // is removed even when saving finally fails, because SaveDealDealerOrder
                            // catches its own exceptions.
                            SaveDealDealerOrder(deaOrder);
                            _listDealerOrder.Remove(deaOrder);
                            savedCount++;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception that escapes a save ends the whole drain loop; orders still in the
                // list are not saved and no summary is shown.
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, "同步数据出错！"));
                Log.Error("保存交易:" + ex);
            }
        }

        /// <summary>
        ///  保存交易及订单,将交易信息转化为标准信息保存数据库
        /// </summary>
        /// <param name="dealerOrder"></param>
        private void SaveDealDealerOrder(Top.Api.Domain.DealerOrder dealerOrder)
        {
            // A null entry is ignored, and the caller still removes it from the list and counts
            // it.
            if (dealerOrder == null)
            {
                return;
            }

            bool isNew = false;
            try
            {

                // The dealer order id, as text, is the local trade number, so a trade downloaded
                // again is found here and updated instead of being added twice.
                long tradeId = dealerOrder.DealerOrderId;
                string tradeNo = tradeId.ToString();
                TradeInfo tradeInfo = _tradeBll.GetByTradeNo(Login.ShopId, tradeNo);
                // Orders with this status, the one MapTradeStatus maps to TRADE_CLOSED, are not
                // stored: the local trade is deleted if present, and the order counts toward the
                // summary either way.
                if (dealerOrder.OrderStatus == GetResourceString(82842))
                {
                    _actualTradeCount++;
                    if (tradeInfo != null)
                    {
                        // A trade that is part of a merged package first records its package item
                        // with an empty line id, and is then deleted.
                        if (tradeInfo.MergedId > 0)
                        {
                            PackageCatalog.SavePackageItem(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo, "");
                        }
                        _tradeBll.Delete(tradeInfo.TradeId);
                    }
                    return;
                }

                if (tradeInfo == null)
                {
                    isNew = true;
                    tradeInfo = new TradeInfo();
                    // Shop identity fields are set only for new trades; an existing trade keeps
                    // its shop type and identifier and gets only the shop id again.
                    tradeInfo.ShopType = Login.ShopType;
                    tradeInfo.ShopIdent = Login.ShopIdent;
                    tradeInfo.ShopId = Login.ShopId;
                }
                else
                {
                    isNew = false;
                    tradeInfo.ShopId = Login.ShopId;
                }

                tradeInfo.Visible = true;
                tradeInfo.TradeNo = tradeNo;
                tradeInfo.WuliuId = dealerOrder.DealerOrderId.ToString();
                tradeInfo.BuyerIdent = dealerOrder.ApplierNick;
                tradeInfo.BuyerName = dealerOrder.ApplierNick;

                tradeInfo.PostFee = string.IsNullOrEmpty(dealerOrder.LogisticsFee) ? 0 : Convert.ToDouble(dealerOrder.LogisticsFee);//邮费
                tradeInfo.PayFeePoint = 0;//手续费
                // TotalCash and PayFeeTotal both take TotalPrice, so paid and receivable amounts
                // are always equal for these orders.
                tradeInfo.TotalCash = string.IsNullOrEmpty(dealerOrder.TotalPrice) ? 0 : Convert.ToDouble(dealerOrder.TotalPrice);//实付金额
                tradeInfo.PayFeeTotal = string.IsNullOrEmpty(dealerOrder.TotalPrice) ? 0 : Convert.ToDouble(dealerOrder.TotalPrice);//应收金额

                tradeInfo.StateInt = (int)MapTradeStatus(dealerOrder);
                tradeInfo.State = dealerOrder.OrderStatus.ToString();

                tradeInfo.StateDesc = GetStatusCode(dealerOrder.OrderStatus);
                // The applier's refusal reason becomes the buyer remark: it is cut to 255
                // characters and two resource strings are then removed from it, with the same
                // treatment for the supplier reason below.
                tradeInfo.BuyerRemark = TextHelpers.TruncateText(dealerOrder.RefuseReasonApplier ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");
                tradeInfo.ReceiverName = dealerOrder.Receiver.Name;
                tradeInfo.ReceiverPhone = dealerOrder.Receiver.Phone;
                tradeInfo.ReceiverMobile = dealerOrder.Receiver.MobilePhone;
                // A missing applied or modified time becomes DateTime.MaxValue rather than the
                // current time.
                tradeInfo.CreateTime = string.IsNullOrEmpty(dealerOrder.AppliedTime) ? DateTime.MaxValue : DateTime.Parse(dealerOrder.AppliedTime);
                tradeInfo.SellerRemark = TextHelpers.TruncateText(dealerOrder.RefuseReasonSupplier ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");
                tradeInfo.TransportType = dealerOrder.LogisticsType;

                tradeInfo.InvoiceTitle = "";
                tradeInfo.ReceiverZip = dealerOrder.Receiver.Zip;
                tradeInfo.ReceiverState = dealerOrder.Receiver.State;
                tradeInfo.ReceiverCity = dealerOrder.Receiver.City;
                tradeInfo.ReceiverDistrict = dealerOrder.Receiver.District;
                tradeInfo.ReceiverAddress = dealerOrder.Receiver.Address;
                tradeInfo.Type = "fixed";
                tradeInfo.TypeDesc = "分销代销";
                tradeInfo.CodFee = 0;
                tradeInfo.LastUpdateTime = string.IsNullOrEmpty(dealerOrder.ModifiedTime) ? DateTime.MaxValue : DateTime.Parse(dealerOrder.ModifiedTime);
                tradeInfo.CodStatus = "";
                tradeInfo.CodFee = 0;


                string ids = "";
                int comboCount = 0;

                double sourcePrice = 0; // 原价
                double payPrice = 0;    // 实际成交价

                // This pass builds the trade totals and title only from lines not marked deleted;
                // deleted lines are still passed to SaveDealerOrderDetail later, which removes
                // them.
                foreach (var orderDetail in dealerOrder.DealerOrderDetails)
                {
                    if (orderDetail.IsDeleted)
                    {
                        // On an existing merged trade, each deleted line records its package item
                        // with the line id so the package keeps track of it.
                        if (!isNew && tradeInfo.MergedId > 0)
                        {
                            PackageCatalog.SavePackageItem(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo, orderDetail.DealerDetailId.ToString());
                        }
                        continue;
                    }

                    if (orderDetail.ProductId > 0)
                    {
                        // Prefers the local goods short name when one is found and keeps the API
                        // title otherwise; the lookup is called twice, and the second call hits
                        // the cache whenever the first found a title.
                        orderDetail.ProductTitle = (GetProductTitleByProductId(orderDetail.ProductId.ToString()) == string.Empty) ? orderDetail.ProductTitle : GetProductTitleByProductId(orderDetail.ProductId.ToString());

                    }
                    // Every title is followed by the separator string; the final character of the
                    // joined text is cut off below.
                    ids = ids + orderDetail.ProductTitle + GetResourceString(74548);

                    int count = (int)orderDetail.Quantity;

                    comboCount += count;

                    var price = (orderDetail.OriginalPrice == null || orderDetail.OriginalPrice.Length == 0) ? 0 : Convert.ToDouble(orderDetail.OriginalPrice);
                    var postPrice = (orderDetail.PriceCount == null || orderDetail.PriceCount.Length == 0) ? 0 : Convert.ToDouble(orderDetail.PriceCount);

                    // The list total is original unit price times quantity, while the paid total
                    // adds PriceCount as a line amount. Example: 2 units at 10 with PriceCount 18
                    // plus 1 unit at 5 with PriceCount 5 gives sourcePrice 25, payPrice 23 and
                    // DiscountFee 2.
                    sourcePrice += price * count;
                    payPrice += postPrice;
                }

                tradeInfo.GoodsMoney = sourcePrice;
                tradeInfo.SellerRecvRefund = payPrice;

                if (ids.Length > 0)
                {
                    ids = ids.Substring(0, ids.Length - 1);
                }
                tradeInfo.GoodsTitle = ids;
                tradeInfo.GoodsAmount = comboCount;

                tradeInfo.DiscountFee = sourcePrice - payPrice;

                tradeInfo.GoodsTitle = TextHelpers.TruncateText(tradeInfo.GoodsTitle, 255, true);
                // The flag is always 206 here, so both new and existing trades are saved with 206.
                int sellerFlag = 206;
                tradeInfo.ComboInfo = "";

                // The assembled trade goes through receiver decryption again with the session key
                // before it is written.
                tradeInfo = ReceiverDataDecryptor.DecryptTradeInfoReceiver(tradeInfo, Login.SessionKey);
                MySqlTransaction tran = DbAccess.GetDbTransaction();
                // The connection is taken from the transaction before any work, so the finally
                // block can close it even if Commit is never reached.
                MySqlConnection conn = (tran != null) ? tran.Connection : null;
                try
                {
                    if (isNew)
                    {
                        tradeInfo.SellerFlag = sellerFlag;
                        // New trades that already have one of the statuses mapped to
                        // WAIT_BUYER_CONFIRM_GOODS or TRADE_FINISHED start with the delivery and
                        // shipping bill states at 2 and the ship state at 1; all others start at
                        // 0.
                        if (dealerOrder.OrderStatus == GetResourceString(134712) || dealerOrder.OrderStatus == GetResourceString(82882))
                        {
                            tradeInfo.DlyBillStatus = 2;      // 配货单状态
                            tradeInfo.ShipBillStatus = 2;     // 发货单状态
                            tradeInfo.ShipStatus = 1;         // 发货状态
                        }
                        else
                        {
                            tradeInfo.DlyBillStatus = 0;      // 配货单状态
                            tradeInfo.ShipBillStatus = 0;     // 发货单状态
                            tradeInfo.ShipStatus = 0;         // 发货状态
                        }

                        // Add returns the new id, which is stored on the trade before the lines
                        // are saved because each line is keyed by this trade id.
                        tradeInfo.TradeId = _tradeBll.Add(tradeInfo, tran);
                    }
                    else
                    {
                        tradeInfo.SellerFlag = (sellerFlag == 0) ? tradeInfo.SellerFlag : sellerFlag;
                        _tradeBll.Update(tradeInfo, tran);
                    }

                    // All lines, deleted ones too, are written in the same transaction as the
                    // trade, so the trade and its lines are committed together.
                    foreach (var orderDetail in dealerOrder.DealerOrderDetails)
                    {
                        SaveDealerOrderDetail(dealerOrder, orderDetail, tradeInfo.TradeId, tran);
                    }

                    tran.Commit();
                    tran.Connection.Close();
                }
                finally
                {
                    if (tran != null)
                    {
                        tran.Dispose();
                    }
                    if (conn != null)
                    {
                        conn.Close();
                    }
                }

                // Writes an operation log entry only for a newly added trade whose IssueStatus is
                // 1, and only after the commit succeeded.
                if (isNew && tradeInfo.IssueStatus == 1)
                {
                    OpLogFacade.LogPrimaryOp(tradeInfo.TradeId, "检测到代销单更新，重置发送状态。");
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether parsing, database work or decryption, makes the method call
                // itself again after 2 seconds until the counter passes _maxRetryTime; the caller
                // resets the counter for each order, so the recursion depth is bounded by that
                // limit plus one.
                _globalRetry++;
                if (_globalRetry > _maxRetryTime)
                {
                    // The counter is reset before the failure is reported, and the method then
                    // returns normally, so OnStopping removes the order and moves on.
                    _globalRetry = 0;
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetResourceString(86286), dealerOrder.DealerOrderId, ex.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format(GetResourceString(86326), dealerOrder.DealerOrderId, _globalRetry)));
                    SaveDealDealerOrder(dealerOrder);
                }
                Log.Error("保存交易发生异常：" + ex.ToString());
            }
        }

        /// <summary>
        /// 保存代销订单明细
        /// </summary>
        private void SaveDealerOrderDetail(Top.Api.Domain.DealerOrder dealerOrder, Top.Api.Domain.DealerOrderDetail orderDetail, int tradeId, MySqlTransaction tran)
        {
            // Builds one local order line from an API detail and then deletes, updates or inserts
            // it in the caller's transaction.
            OrderInfo orderInfo = new OrderInfo();
            orderInfo.TradeId = tradeId;
            orderInfo.OriginalName = orderDetail.ProductTitle;

            int count = (int)orderDetail.Quantity;
            var price = string.IsNullOrEmpty(orderDetail.OriginalPrice) ? 0 : Convert.ToDouble(orderDetail.OriginalPrice);
            var postPrice = string.IsNullOrEmpty(orderDetail.PriceCount) ? 0 : Convert.ToDouble(orderDetail.PriceCount);
            orderInfo.DealPrice = string.IsNullOrEmpty(orderDetail.FinalPrice) ? 0 : Convert.ToDouble(orderDetail.FinalPrice);
            // Line discount is list amount minus paid amount. Example: 3 units at 12.5 with
            // PriceCount 35 give 37.5 − 35 = 2.5.
            double discountFee = price * count - postPrice;

            orderInfo.ItemName = orderDetail.ProductTitle;
            orderInfo.DealCount = count;
            orderInfo.StockCode = orderDetail.SkuNumber ?? "";
            orderInfo.SellCode = orderInfo.StockCode;
            orderInfo.StockAttr = orderDetail.SkuSpec;
            orderInfo.Status = dealerOrder.OrderStatus;
            orderInfo.ItemCode = orderDetail.ProductId.ToString();
            orderInfo.OrderNo = orderDetail.DealerDetailId.ToString();
            orderInfo.RefundState = "";

            // A deleted detail removes the matching local line by trade id and detail id; the
            // fields filled above are not used in that case.
            if (orderDetail.IsDeleted)
            {
                _orderBll.DeleteBy(tradeId, orderDetail.DealerDetailId.ToString(), tran);
                return;
            }

            orderInfo.DiscountFee = discountFee;

            // The detail id is the line key within a trade, so a matching line is updated in
            // place, keeping its OrderId, and otherwise a new line is added.
            var orderInfoTemp = _orderBll.GetBy(tradeId, orderInfo.OrderNo, tran);

            if (orderInfoTemp != null)
            {
                orderInfo.OrderId = orderInfoTemp.OrderId;
                _orderBll.Update(orderInfo, tran);
            }
            else
            {
                _orderBll.Add(orderInfo, tran);
            }
        }

        /// <summary>
        /// 转换状态
        /// </summary>
        /// <param name="dealerOrder"></param>
        /// <returns></returns>
        internal static TradeStatus MapTradeStatus(object dealerOrder)
        {
            // The argument is cast directly, so anything other than a DealerOrder throws
            // InvalidCastException, while null falls through to UNSYNCED.
            Top.Api.Domain.DealerOrder order = (Top.Api.Domain.DealerOrder)dealerOrder;
            if (order == null || order.OrderStatus == null)
            {
                return TradeStatus.UNSYNCED;
            }

            string status = order.OrderStatus;
            // Five status values all map to WAIT_BUYER_PAY; any value not listed here also maps to
            // UNSYNCED.
            if (status == GetResourceString(212294)
                || status == GetResourceString(212346)
                || status == GetResourceString(212380)
                || status == GetResourceString(212428)
                || status == GetResourceString(212480))
            {
                return TradeStatus.WAIT_BUYER_PAY;
            }
            if (status == GetResourceString(212522))
            {
                return TradeStatus.WAIT_SELLER_SEND_GOODS;
            }
            if (status == GetResourceString(134712))
            {
                return TradeStatus.WAIT_BUYER_CONFIRM_GOODS;
            }
            if (status == GetResourceString(82882))
            {
                return TradeStatus.TRADE_FINISHED;
            }
            if (status == GetResourceString(82842))
            {
                return TradeStatus.TRADE_CLOSED;
            }
            return TradeStatus.UNSYNCED;
        }

        /// <summary>
        /// 返回订单状态翻译
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        internal static string GetStatusCode(object status)
        {
            // Maps the same nine status values that MapTradeStatus knows to display texts, each
            // taken from the resource table; null or an unknown value gives an empty string.
            string desc = "";
            string key = (string)status;
            if (key == null)
            {
                return desc;
            }

            if (key == GetResourceString(212294))
            {
                desc = GetResourceString(212576);
            }
            else if (key == GetResourceString(212346))
            {
                desc = GetResourceString(212608);
            }
            else if (key == GetResourceString(212380))
            {
                desc = GetResourceString(212640);
            }
            else if (key == GetResourceString(212428))
            {
                desc = GetResourceString(212670);
            }
            else if (key == GetResourceString(212480))
            {
                desc = GetResourceString(212704);
            }
            else if (key == GetResourceString(212522))
            {
                desc = GetResourceString(212738);
            }
            else if (key == GetResourceString(134712))
            {
                desc = GetResourceString(212764);
            }
            else if (key == GetResourceString(82882))
            {
                desc = GetResourceString(212792);
            }
            else if (key == GetResourceString(82842))
            {
                desc = GetResourceString(212816);
            }
            return desc;
        }

        /// <summary>
        /// 根据商品Id获得商品Title
        /// </summary>
        /// <param name="productId"></param>
        private string GetProductTitleByProductId(string productId)
        {
            // Returns string.Empty when nothing is cached and the goods query finds no row, which
            // the caller reads as "keep the API title".
            string productTitle = string.Empty;

            if (!mapTitleByProductId.ContainsKey(productId))
            {
                Zenmetra.BLL.Goods goodsBll = new Zenmetra.BLL.Goods();
                long goodsId;
                // A product id that does not parse leaves goodsId at 0, and the query runs with 0.
                long.TryParse(productId, out goodsId);
                // Finds goods whose proName equals that of the goods row with this id, and takes
                // the short name of the first row returned.
                List<GoodsInfo> glist = goodsBll.GetModelList($"proName in (select proName from goods where GoodsID = {goodsId})");
                if(glist != null && glist.Count > 0)
                {
                    AddProductTitle(productId, glist[0].ShortName);
                    productTitle = glist[0].ShortName;
                }
              
            }
            else
            {
                productTitle = mapTitleByProductId[productId].ToString();
            }

            return productTitle;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key; it is only reached after ContainsKey returned
        /// false for the same id.
        /// </summary>
        private void AddProductTitle(string productId, string title)
        {
            mapTitleByProductId.Add(productId, title);
        }
    }
}
