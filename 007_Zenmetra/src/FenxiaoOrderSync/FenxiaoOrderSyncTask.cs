/*
 * Downloads distributor purchase orders through Top API requests and saves them as local trades
 * and order lines. OnStarting walks each requested status and splits the FromDate to ToDate range
 * into windows of at most seven days. For each window it asks for a count, then pages through the
 * results, decrypting receivers and appending each order to a shared list under a lock. OnStopping
 * drains that list one order at a time with DoDataOp, which maps the order onto a TradeInfo,
 * deletes closed trades, and writes the trade and its sub-orders through SaveSubOrder in one MySQL
 * transaction. _totalResults, _statusIndex and _isDownloadFinished, set while downloading, decide
 * when the draining loop reports its summary and stops.
 */
using System;
using System.Threading;
using log4net;
using Zenmetra.BLL;
using Zenmetra.Models;
using MySql.Data.MySqlClient;
using Top.Api.Request;
using Top.Api.Response;
using System.Collections.Generic;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace FenxiaoOrderSync
{
    /// <summary>
    /// 分销采购单同步
    /// </summary>
    class FenxiaoOrderSyncTask : BindingBase.ShopSyncBase
    {
        /// <summary>
        /// LOG4NET日志
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// 进出队列
        /// </summary>
        private List<FenxiaoOrdersGetResponse.TopDpOrderDoDomain> _listPurchaseOrders;
        /// <summary>
        /// 每次获取交易笔数
        /// </summary>
        private int _getTradeCountOnce;
        /// <summary>
        /// 交易总数
        /// </summary>
        private long _totalResults;
        /// <summary>
        /// 是否已下载完成
        /// </summary>
        private bool _isDownloadFinished = false;
        private object _shopInfo = null;
        /// <summary>
        /// Held as object and cast to the BLL type at every use. The constructor creates one
        /// instance of each, and every order processed by this task shares it.
        /// </summary>
        private object _tradeBll = null;
        private object _orderBll = null;
        /// <summary>
        /// 要同步的交易状态
        /// </summary>
        private List<string> _statusList;
        /// <summary>
        /// 已关闭的交易数
        /// </summary>
        private int _closedTradeCount;
        private bool _isEnabled;
        /// <summary>
        /// 异常次数
        /// </summary>
        private int _exceptionNum;
        /// <summary>
        /// 允许的异常次数
        /// </summary>
        private int _exceptionTimes;
        /// <summary>
        /// 货品简称缓存集合，防止向数据库查询
        /// </summary>
        private Dictionary<string, string> _dicGoodsRelation;
        private bool _isSyncing;
        /// <summary>
        /// 当前状态索引
        /// </summary>
        private int _statusIndex;
        /// <summary>
        /// 上次统计总数的状态索引
        /// </summary>
        private int _lastCountedIndex;
        /// <summary>
        /// Static and built on first use by GetStatusIndex, so it is shared by all instances. It
        /// maps status strings to the 0–8 indexes that MapTradeStatus and MapStateDescription
        /// switch on.
        /// </summary>
        private static Dictionary<string, int> _statusIndexes;

        /// <summary>
        /// _statusIndex starts at 1 because OnStarting treats it as a 1-based position and reads
        /// GetTradeNoList()[_statusIndex - 1]. With a page size of 100, an order count of 250 takes
        /// three page requests.
        /// </summary>
        internal FenxiaoOrderSyncTask()
        {
            _listPurchaseOrders = new List<FenxiaoOrdersGetResponse.TopDpOrderDoDomain>();
            _getTradeCountOnce = 100;
            _tradeBll = new Zenmetra.BLL.Trade();
            _orderBll = new Zenmetra.BLL.Order();
            _dicGoodsRelation = new Dictionary<string, string>();
            _statusIndex = 1;
        }

        internal bool GetIsEnabled()
        {
            return _isEnabled;
        }

        internal void SetIsEnabled(bool value)
        {
            _isEnabled = value;
        }

        /// <summary>
        /// 是否强制更新货品
        /// </summary>
        internal bool IsForceUpdate { get; set; }
        /// <summary>
        /// 1为进价，0为零售价
        /// </summary>
        internal int PriceUse { get; set; }

        /// <summary>
        /// Returns _statusList, the statuses to sync. OnStarting and OnStopping both read its
        /// Count, so SetTradeNoList must be given a non-null list before the task starts.
        /// </summary>
        internal List<string> GetTradeNoList()
        {
            return _statusList;
        }

        internal void SetTradeNoList(List<string> value)
        {
            _statusList = value;
        }

        /// <summary>
        /// 同步交易数据
        /// </summary>
        protected override void OnStarting()
        {
            // The requested range is copied first because SyncTradesOngoing overwrites FromDate
            // and ToDate while it steps through windows. It restarts from these copies for every
            // status.
            DateTime startDatetime = FromDate;
            DateTime endDatetime = ToDate;
            // An empty status list means one pass with a single fixed status. _statusIndex then
            // stays at 1, which already exceeds Count 0, so OnStopping's completion test can still
            // succeed.
            if (GetTradeNoList().Count == 0)
            {
                SyncTradesOngoing(GetResourceString(103246), startDatetime, endDatetime);
            }
            else
            {
                // Every configured status is passed in order. Advancing _statusIndex after each
                // pass lets OnStopping show which status is being worked on. Once it passes Count,
                // OnStopping knows the last status has been handled.
                while (_statusIndex <= GetTradeNoList().Count)
                {
                    SyncTradesOngoing(GetTradeNoList()[_statusIndex - 1], startDatetime, endDatetime);
                    _statusIndex++;
                }
            }
            // Set only after every status and window has been requested, including ones that ended
            // early on errors. Until then OnStopping keeps waiting on an empty queue instead of
            // finishing.
            _isDownloadFinished = true;
        }

        /// <summary>
        /// 同步交易数据
        /// </summary>
        /// <param name="status">交易状态</param>
        /// <param name="startDatetime">开始日期</param>
        /// <param name="endDatetime">结束日期</param>
        private void SyncTradesOngoing(string status, DateTime startDatetime, DateTime endDatetime)
        {
            // FromDate and ToDate are shared properties. GetTradeToOngoing reads them as the
            // current window, so they must be set before each call.
            FromDate = startDatetime;
            ToDate = endDatetime;
            TimeSpan daySpan = ToDate.Subtract(FromDate);
            // A span with fewer than seven whole days is fetched in one call. For a 16-day span
            // the loop fetches start to +7, +7 to +14, then +14 to +16, because the last window is
            // clipped to endDatetime. A span of exactly 7 days runs the loop once.
            if (daySpan.Days < 7)
            {
                GetTradeToOngoing(status);
                return;
            }
            do
            {
                //按7天分段下载
                ToDate = FromDate.AddDays(7);
                if (ToDate > endDatetime)
                {
                    ToDate = endDatetime;
                }
                GetTradeToOngoing(status);
                FromDate = ToDate;
            }
            while (FromDate < endDatetime);
        }

        private void GetTradeToOngoing(string status)
        {
            // Controls the paging loop below. It stays true only while the last count or page
            // shows more results than the pages fetched so far.
            bool isDateSplit = true;
            TopUseLogParams logParams;
            FenxiaoOrdersGetResponse rep;
            //先查询总数
            try
            {
                // A count-only request with PageSize 1 and PageNo 1 gives TotalResults for this
                // status and window without downloading the list. The result is added to
                // _totalResults.
                FenxiaoOrdersGetRequest countReq = new FenxiaoOrdersGetRequest();
                countReq.Fields = GetResourceString(210910);
                countReq.PageSize = 1;
                countReq.PageNo = 1;
                countReq.TimeType = GetResourceString(210934);
                countReq.StartCreated = FromDate;
                countReq.EndCreated = ToDate;
                countReq.Status = status;

                logParams = new TopUseLogParams();
                logParams.UserID = Login.SubTaobaoUserNick;
                logParams.UserIP = Clock.SyncSession.FetchResponseBody();
                logParams.Ati = TradeSync4.TradeSyncService.GetSessionKey();

                //请求分销
                rep = AppState.ShopSyncService.SharedStore.ExecuteWithSession<FenxiaoOrdersGetResponse>(countReq, Login.SessionKey, logParams);
                // On an API error the window is abandoned after notifying the handler, and nothing
                // is added to _totalResults or the queue.
                if (rep.IsError)
                {
                    InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(88880) + string.Concat(rep.ErrCode, rep.ErrMsg, GetResourceString(143360), rep.SubErrCode, rep.SubErrMsg)));
                    return;
                }
                if (_lastCountedIndex != _statusIndex)
                {
                    _lastCountedIndex = _statusIndex;
                }
                // _totalResults accumulates across every window and status. OnStopping uses this
                // running total both as the progress denominator and to tell whether anything was
                // found.
                _totalResults += rep.TotalResults;
                // A zero count skips the paging loop entirely, so no page request is sent for an
                // empty window.
                if (rep.TotalResults == 0)
                {
                    isDateSplit = false;
                }
            }
            catch (Exception exception)
            {
                Log.Error(GetResourceString(210968) + exception.ToString());
                InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(88880) + exception.Message));
                return;
            }

            // Pages are 1-based. exceptionCount is shared by API errors and thrown exceptions
            // within this window, so the two kinds together count toward the _exceptionTimes
            // limit.
            int pageNoIndex = 1;
            int exceptionCount = 0;
            while (isDateSplit)
            {
                //容错处理
                try
                {
                    //分页搜索分销交易
                    FenxiaoOrdersGetRequest req = new FenxiaoOrdersGetRequest();
                    req.PageSize = _getTradeCountOnce;
                    req.PageNo = pageNoIndex;
                    req.TimeType = GetResourceString(210934);
                    req.StartCreated = FromDate;
                    req.EndCreated = ToDate;
                    req.Status = status;

                    logParams = new TopUseLogParams();
                    logParams.UserID = Login.SubTaobaoUserNick;
                    logParams.UserIP = Clock.SyncSession.FetchResponseBody();
                    logParams.Ati = TradeSync4.TradeSyncService.GetSessionKey();

                    //请求分销
                    rep = AppState.ShopSyncService.SharedStore.ExecuteWithSession<FenxiaoOrdersGetResponse>(req, Login.SessionKey, logParams);
                    if (rep.IsError)
                    {
                        Log.Warn(string.Concat(GetResourceString(211038), rep.ErrCode, rep.ErrMsg, rep.SubErrCode, rep.SubErrMsg));
                        // pageNoIndex is not advanced here, so the same page is requested again
                        // after a pause, until exceptionCount exceeds _exceptionTimes.
                        exceptionCount++;
                        if (exceptionCount > _exceptionTimes)
                        {
                            InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(88880) + string.Concat(rep.ErrCode, rep.ErrMsg, GetResourceString(143360), rep.SubErrCode, rep.SubErrMsg)));
                            return;
                        }
                        Thread.Sleep(1000);
                        continue;
                    }
                    //线程锁,放入队列
                    lock (_listPurchaseOrders)
                    {
                        if (rep.PurchaseOrders != null)
                        {
                            for (int temP = 0; temP < rep.PurchaseOrders.Count; temP++)
                            {
                                FenxiaoOrdersGetResponse.TopDpOrderDoDomain tpd = rep.PurchaseOrders[temP];
                                tpd = TradeDecryption.ReceiverDataDecryptor.DecryptDpOrderReceiver(tpd, Login.SessionKey);
                                _listPurchaseOrders.Add(tpd);
                            }
                        }
                    }

                    // Continues while more results remain than pages fetched. With TotalResults
                    // 250 and page size 100: after page 1, 250 > 100; after page 2, 250 > 200;
                    // after page 3, 250 > 300 is false, so three pages are read.
                    isDateSplit = rep.TotalResults > pageNoIndex * _getTradeCountOnce;
                    pageNoIndex++;
                }
                catch (Exception exception)
                {
                    // A thrown exception does not advance pageNoIndex, so the same page is retried
                    // after a one-second pause. The callback message is formatted with the page
                    // number that failed.
                    Log.Error(GetResourceString(210968) + exception.ToString());
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(102270), pageNoIndex)));
                    exceptionCount++;
                    if (exceptionCount > _exceptionTimes)
                    {
                        //结束
                        InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(88880) + exception.Message));
                        return;
                    }
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// 子线程处理逻辑
        /// </summary>
        protected override void OnStopping()
        {
            // processedCount is local, so the progress numbers restart at 1 each time this method
            // runs.
            FenxiaoOrdersGetResponse.TopDpOrderDoDomain tpo;
            int processedCount = 0;
            try
            {
                while (true)
                {
                    // Each pass handles at most one queued order. The summary is reported only when
                    // downloading has ended, the queue is empty and every status has been passed.
                    if (_isDownloadFinished && _listPurchaseOrders.Count == 0 && _statusIndex > GetTradeNoList().Count)//全部处理完成
                    {
                        _isSyncing = false;
                        string downLoadDateMassage;
                        // The summary chooses among three messages: total with closed count, total
                        // only, or nothing found. _closedTradeCount is increased by DoDataOp for
                        // each closed order it skips.
                        if (_totalResults > 0)
                        {
                            if (_closedTradeCount > 0)
                            {
                                downLoadDateMassage = string.Format(GetResourceString(85738), _totalResults, _closedTradeCount);
                            }
                            else
                            {
                                downLoadDateMassage = string.Format(GetResourceString(85806), _totalResults);
                            }
                        }
                        else
                        {
                            downLoadDateMassage = GetResourceString(85844);
                        }
                        InvokeShopChanged(new ShopSessions.ShopLoginEventArgs(Login, downLoadDateMassage));
                        return;
                    }
                    else if (_totalResults == 0 || _listPurchaseOrders.Count == 0)//队列里为空的情况
                    {
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(85884)));
                        Thread.Sleep(1500);
                    }
                    else
                    {
                        string progressMessage = "";
                        // With more than one status the message also shows which status is
                        // current. Once _statusIndex has moved past Count, it shows Count instead.
                        // For example, with 3 statuses and _statusIndex 4, it displays 3 of 3.
                        if (GetTradeNoList().Count > 1)
                        {
                            progressMessage = progressMessage + string.Format(GetResourceString(102296), _statusIndex <= GetTradeNoList().Count ? _statusIndex : _statusIndex - 1, GetTradeNoList().Count);
                        }
                        progressMessage = progressMessage + string.Format(GetResourceString(85950), processedCount + 1, _totalResults);
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(85980) + progressMessage));
                        // Login.TradeCount and Login.Value carry the same progress as the message.
                        // The cast to int truncates _totalResults if it exceeds int range.
                        Login.TradeCount = (int)_totalResults;
                        Login.Value = processedCount + 1;
                        lock (_listPurchaseOrders)//线程锁
                        {
                            // The front order is processed while the lock is held, so the download
                            // side cannot add orders until DoDataOp returns. _exceptionNum is
                            // reset first, so each order gets its own retry budget.
                            tpo = _listPurchaseOrders[0];
                            _exceptionNum = 0;
                            DoDataOp(tpo);
                            _listPurchaseOrders.Remove(tpo);
                            processedCount++;
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Any exception escaping the loop ends draining for this run. The remaining queued
                // orders are left unprocessed, and an error is reported and logged.
                InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(85998)));
                Log.Error(string.Concat(GetResourceString(211150), err));
            }
        }

        /// <summary>
        /// 处理主函数，线程访问
        /// </summary>
        /// <param name="tpoResult">交易对象</param>
        private void DoDataOp(FenxiaoOrdersGetResponse.TopDpOrderDoDomain tpoResult)
        {
            if (tpoResult == null)
                return;

            bool isNewTrade = false;
            try
            {
                string tradeNo = "";
                // For one trade type, a positive TcOrderId becomes the trade number. Otherwise,
                // and for every other type, FenxiaoId is used. The result is the key looked up in
                // the local trade table.
                if (tpoResult.TradeType == GetResourceString(211212))
                {
                    if (tpoResult.TcOrderId > 0)
                        tradeNo = tpoResult.TcOrderId.ToString();
                    else
                        tradeNo = tpoResult.FenxiaoId.ToString();
                }
                else
                    tradeNo = tpoResult.FenxiaoId.ToString();

                if (string.IsNullOrEmpty(tradeNo))
                {
                    Log.Error(string.Format(GetResourceString(211226), tpoResult.Id));
                    return;
                }

                TradeInfo tradeBll;

                //从数据库里得到交易单，可能没有这笔交易
                tradeBll = ((Zenmetra.BLL.Trade)_tradeBll).GetByTradeNo(Login.ShopId, tradeNo);
                // Orders with either of the two closed statuses are counted and never saved. If a
                // matching local trade exists, it is deleted. When that trade belongs to a merged
                // group, its package item is recorded first with an empty order number.
                if (tpoResult.Status == GetResourceString(82842) || tpoResult.Status == GetResourceString(135370))//用于交易已关闭的记录
                {
                    _closedTradeCount++;
                    if (tradeBll != null)
                    {
                        if (tradeBll.MergedId > 0)
                        {
                            Packages.PackageCatalog.SavePackageItem(tradeBll.MergedId, tradeBll.TradeId, tradeBll.TradeNo, "");
                        }
                        ((Zenmetra.BLL.Trade)_tradeBll).Delete(tradeBll.TradeId);
                    }

                    return;
                }

                // No local trade means a new TradeInfo is created and tagged with the login's
                // shop. That shop identity is set only on creation and kept on later updates.
                if (tradeBll == null)
                {
                    isNewTrade = true;
                    tradeBll = new TradeInfo();
                    tradeBll.ShopType = Login.ShopType;//设置销售平台
                    tradeBll.ShopIdent = Login.ShopIdent;
                    tradeBll.ShopId = Login.ShopId;
                }
                else
                {
                    isNewTrade = false;
                    // For an existing trade not yet flagged, a receiver that differs from the
                    // stored one sets IsNewAddr. It also removes the trade from any merged
                    // package. Once flagged, the comparison is skipped on later syncs.
                    if (!tradeBll.IsNewAddr)
                    {
                        if (!Filtering.TradeMerger.IsSameFenxiaoReceiver(tradeBll, tpoResult))
                        {
                            tradeBll.IsNewAddr = true;
                            if (tradeBll.MergedId > 0)
                            {
                                Packages.PackageCatalog.DeleteOrder(tradeBll.MergedId, tradeBll.TradeId, tradeBll.TradeNo);
                            }
                        }
                    }
                }
                tradeBll.Visible = true;
                tradeBll.TradeNo = tradeNo;
                tradeBll.WuliuId = tpoResult.Id.ToString();
                // BuyerIdent falls back to the distributor's user name when no buyer nick is
                // present. BuyerEmail is filled with the FenxiaoId.
                tradeBll.BuyerIdent = (string.IsNullOrEmpty(tpoResult.BuyerNick) ? tpoResult.DistributorUsername : tpoResult.BuyerNick); //有买家就用买家，否则用分销商
                tradeBll.BuyerName = tpoResult.DistributorUsername; //分销名
                tradeBll.BuyerEmail = tpoResult.FenxiaoId.ToString();
                tradeBll.PostFee = (string.IsNullOrEmpty(tpoResult.PostFee) ? 0 : Convert.ToDouble(tpoResult.PostFee));
                tradeBll.PayFeePoint = 0;
                tradeBll.TotalCash = (string.IsNullOrEmpty(tpoResult.TotalFee) ? 0 : Convert.ToDouble(tpoResult.TotalFee)); //实收
                tradeBll.PayFeeTotal = (string.IsNullOrEmpty(tpoResult.DistributorPayment) ? 0 : Convert.ToDouble(tpoResult.DistributorPayment)); //进货总价
                tradeBll.StateInt = (int)MapTradeStatus(tpoResult);                                            //标准状态
                tradeBll.State = tpoResult.Status.ToString();
                tradeBll.StateDesc = MapStateDescription(tpoResult.Status);
                // Remarks are truncated to 255 characters before two resource strings are removed,
                // so the stored text can end up shorter than 255.
                tradeBll.BuyerRemark = StringOperations.TextHelpers.TruncateText(tpoResult.Memo ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");
                tradeBll.ReceiverName = tpoResult.Receiver.Name; //收货人姓名
                tradeBll.ReceiverPhone = tpoResult.Receiver.Phone;
                tradeBll.ReceiverMobile = tpoResult.Receiver.MobilePhone;
                // Empty timestamps are stored as ConstInfo.MySqlMaxDate rather than null. A
                // non-empty timestamp is parsed with DateTime.Parse.
                tradeBll.CreateTime = (string.IsNullOrEmpty(tpoResult.Created) ? ConstInfo.MySqlMaxDate : DateTime.Parse(tpoResult.Created));
                tradeBll.PayTime = (string.IsNullOrEmpty(tpoResult.PayTime) ? ConstInfo.MySqlMaxDate : DateTime.Parse(tpoResult.PayTime));
                tradeBll.EndTime = (string.IsNullOrEmpty(tpoResult.EndTime) ? ConstInfo.MySqlMaxDate : DateTime.Parse(tpoResult.EndTime));
                tradeBll.ConsignTime = (string.IsNullOrEmpty(tpoResult.ConsignTime) ? ConstInfo.MySqlMaxDate : DateTime.Parse(tpoResult.ConsignTime));
                tradeBll.SellerRemark = StringOperations.TextHelpers.TruncateText(tpoResult.SupplierMemo ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");
                tradeBll.TransportType = tpoResult.Shipping;
                tradeBll.InvoiceTitle = "";
                tradeBll.ReceiverZip = tpoResult.Receiver.Zip; //邮编
                tradeBll.ReceiverState = tpoResult.Receiver.State; //省
                tradeBll.ReceiverCity = tpoResult.Receiver.City; //市
                tradeBll.ReceiverDistrict = tpoResult.Receiver.District; //县
                tradeBll.ReceiverAddress = tpoResult.Receiver.Address; //详细地址
                tradeBll.Type = tpoResult.TradeType; //交易类型
                tradeBll.TypeDesc = (tpoResult.TradeType == GetResourceString(211212)) ? GetResourceString(211314) : GetResourceString(211306); //交易类型描述
                tradeBll.CodFee = 0;                           //货到付款服务费默认为0
                tradeBll.LastUpdateTime = (string.IsNullOrEmpty(tpoResult.Modified) ? ConstInfo.MySqlMaxDate : DateTime.Parse(tpoResult.Modified));
                tradeBll.CodStatus = "";
                // Logistics number and company overwrite stored values only when present, so an
                // existing trade keeps its earlier values when the order carries none.
                if (!string.IsNullOrEmpty(tpoResult.LogisticsId))
                    tradeBll.DlyBillNo = tpoResult.LogisticsId;
                if (!string.IsNullOrEmpty(tpoResult.LogisticsCompanyName))
                    tradeBll.DlyCorp = tpoResult.LogisticsCompanyName;
                tradeBll.CodFee = 0;
                string goodsTitles = "";//商品名称
                int goodsCount = 0; //设置商品总数
                double goodsMoney = 0; //商品金额
                double payMoney = 0; //付款金额
                // Builds the goods title list, total quantity and money totals from the
                // sub-orders. Closed sub-orders are left out of every total. Refund sub-orders are
                // flagged but still counted.
                foreach (FenxiaoOrdersGetResponse.SubOrderDetailDomain tpoChilds in tpoResult.SubPurchaseOrders)
                {
                    //已关闭的子单
                    if (tpoChilds.Status == GetResourceString(82842) || tpoChilds.Status == GetResourceString(135370))
                    {
                        // A closed sub-order of an existing merged trade is recorded in the
                        // package catalog under its own FenxiaoId before being skipped.
                        if (!isNewTrade && tradeBll.MergedId > 0)
                        {
                            Packages.PackageCatalog.SavePackageItem(tradeBll.MergedId, tradeBll.TradeId, tradeBll.TradeNo, tpoChilds.FenxiaoId.ToString());
                        }
                        continue;
                    }
                    //退款的子单
                    if (tpoChilds.Status == GetResourceString(211322) || tpoChilds.Status == GetResourceString(211354))
                    {
                        // RefundStatus is set to 1 by the first refund sub-order found. The
                        // package call is then made at most once per trade per sync, and only if
                        // the trade was not already flagged.
                        if (tradeBll.RefundStatus != 1)
                        {
                            tradeBll.RefundStatus = 1;
                            if (!isNewTrade && tradeBll.MergedId > 0)
                            {
                                Packages.PackageCatalog.SaveOrder(tradeBll.MergedId, tradeBll.TradeId, tradeBll.TradeNo, tpoChilds.FenxiaoId.ToString());
                            }
                        }
                    }
                    // When a local short name exists for the ScItemId it replaces the sub-order
                    // title. That title is then used for both the trade's goods title and the
                    // order line saved later.
                    if (tpoChilds.ScItemId > 0)
                    {
                        tpoChilds.Title = (GetGoodsShortName(tpoChilds.ScItemId.ToString()) != string.Empty) ? GetGoodsShortName(tpoChilds.ScItemId.ToString()) : tpoChilds.Title;
                    }
                    goodsTitles = goodsTitles + tpoChilds.Title + GetResourceString(74548);

                    int num = (int)tpoChilds.Num;
                    goodsCount += num;
                    // PriceUse 1 totals AuctionPrice times quantity against BuyerPayment. Any
                    // other value totals TotalFee against DistributorPayment. For example, with
                    // AuctionPrice 35, quantity 3 and BuyerPayment 90, goodsMoney grows by 105 and
                    // payMoney by 90.
                    if (PriceUse != 1)
                    {
                        goodsMoney += (string.IsNullOrEmpty(tpoChilds.TotalFee) ? 0 : Convert.ToDouble(tpoChilds.TotalFee));
                        payMoney += (string.IsNullOrEmpty(tpoChilds.DistributorPayment) ? 0 : Convert.ToDouble(tpoChilds.DistributorPayment));
                    }
                    else
                    {
                        double price = (string.IsNullOrEmpty(tpoChilds.AuctionPrice) ? 0 : Convert.ToDouble(tpoChilds.AuctionPrice));
                        double buyerPayment = (string.IsNullOrEmpty(tpoChilds.BuyerPayment) ? 0 : Convert.ToDouble(tpoChilds.BuyerPayment));
                        goodsMoney += price * num;
                        payMoney += buyerPayment;
                    }
                }
                tradeBll.GoodsMoney = goodsMoney;
                tradeBll.SellerRecvRefund = payMoney;
                // Strips one trailing character left by the separator appended after each title.
                // An order whose sub-orders are all closed keeps an empty title.
                if (goodsTitles.Length > 0)
                {
                    goodsTitles = goodsTitles.Substring(0, goodsTitles.Length - 1);
                }
                tradeBll.GoodsTitle = goodsTitles;
                tradeBll.GoodsAmount = goodsCount;
                // The discount is the difference of the two totals gathered above. For example,
                // goodsMoney 120 and payMoney 100 give DiscountFee 20.
                tradeBll.DiscountFee = goodsMoney - payMoney;
                tradeBll.GoodsTitle = StringOperations.TextHelpers.TruncateText(tradeBll.GoodsTitle, 255, true);
                //设置交易的卖家标记
                int sellerFlag = (int)(tpoResult.SupplierFlag <= 0 ? 206L : 200L + tpoResult.SupplierFlag);

                //保存交易表
                tradeBll.ComboInfo = "";
                // The receiver fields of the filled TradeInfo pass through the decryptor again
                // before anything is written.
                tradeBll = TradeDecryption.ReceiverDataDecryptor.DecryptTradeInfoReceiver(tradeBll, Login.SessionKey);
                // The trade and all its sub-orders are written in one transaction. If anything
                // throws before Commit, nothing is committed, and the connection is closed either
                // way.
                using (MySqlTransaction conn = DbAccess.GetDbTransaction())
                using (MySqlConnection dbConn = conn.Connection)
                {
                    //判断数据是新增还是更新
                    if (isNewTrade)
                    {
                        // New trades with both a logistics number and a company start with
                        // delivery and shipping bill status 2 and ship status 1. Otherwise all
                        // three start at 0. Existing trades keep their stored values.
                        tradeBll.SellerFlag = sellerFlag;
                        if (!string.IsNullOrEmpty(tpoResult.LogisticsId) && !string.IsNullOrEmpty(tpoResult.LogisticsCompanyName))
                        {
                            tradeBll.DlyBillStatus = 2;
                            tradeBll.ShipBillStatus = 2;
                            tradeBll.ShipStatus = 1;
                        }
                        else
                        {
                            tradeBll.DlyBillStatus = 0;
                            tradeBll.ShipBillStatus = 0;
                            tradeBll.ShipStatus = 0;
                        }

                        // Add returns the new TradeId. It must be assigned before the sub-order
                        // loop, because SaveSubOrder links every order line to it.
                        tradeBll.TradeId = ((Zenmetra.BLL.Trade)_tradeBll).Add(tradeBll, conn);
                    }
                    else
                    {
                        tradeBll.SellerFlag = (sellerFlag == 0) ? tradeBll.SellerFlag : sellerFlag;
                        ((Zenmetra.BLL.Trade)_tradeBll).Update(tradeBll, conn);
                    }
                    // Every sub-order, closed ones included, goes to SaveSubOrder. Closed ones are
                    // deleted there rather than saved.
                    foreach (FenxiaoOrdersGetResponse.SubOrderDetailDomain tpoChilds in tpoResult.SubPurchaseOrders)
                    {
                        SaveSubOrder(tpoResult, tpoChilds, tradeBll.TradeId, conn);
                    }

                    //事物处理
                    conn.Commit();
                    conn.Connection.Close();
                }
                // Runs after the commit, so the operation log is written only for a new trade
                // whose save succeeded and whose IssueStatus is 1.
                if (isNewTrade && tradeBll.IssueStatus == 1)
                {
                    OpLogging.OpLogFacade.LogPrimaryOp(tradeBll.TradeId, GetResourceString(158344));
                }
            }
            catch (Exception err)
            {
                // The whole order is retried by calling DoDataOp again after two seconds, until
                // _exceptionNum exceeds _exceptionTimes. Then the counter resets and a failure
                // message is sent. Each nested attempt logs its own error on the way out.
                _exceptionNum++;
                if (_exceptionNum > _exceptionTimes)
                {
                    _exceptionNum = 0;
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(86286), tpoResult.Id, err.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(86326), tpoResult.Id, _exceptionNum)));
                    DoDataOp(tpoResult);
                }
                Log.Error(GetResourceString(211388) + err.ToString());
            }
        }

        /// <summary>
        /// 保存子订单
        /// </summary>
        private void SaveSubOrder(FenxiaoOrdersGetResponse.TopDpOrderDoDomain tpoResult, FenxiaoOrdersGetResponse.SubOrderDetailDomain tpoChilds, int tradeId, MySqlTransaction conn)
        {
            // Builds one order line and either deletes, updates or inserts it inside the caller's
            // transaction. Lines are matched by trade id and the sub-order's FenxiaoId.
            OrderInfo orderInfo = new OrderInfo();
            orderInfo.TradeId = tradeId;
            orderInfo.OriginalName = tpoChilds.Title;
            double discountFee = 0;
            int num = (int)tpoChilds.Num;
            // Pricing follows the same PriceUse choice as DoDataOp's totals. With PriceUse 1,
            // BuyerPayment 90 and quantity 3, DealPrice is 30 and the discount is 35 × 3 − 90 =
            // 15. A quantity of 0 keeps the full payment as the price instead of dividing.
            if (PriceUse != 1)
            {
                orderInfo.DealPrice = (string.IsNullOrEmpty(tpoChilds.Price) ? 0 : Convert.ToDouble(tpoChilds.Price));
                discountFee = (string.IsNullOrEmpty(tpoChilds.TotalFee) ? 0 : Convert.ToDouble(tpoChilds.TotalFee))
                    - (string.IsNullOrEmpty(tpoChilds.DistributorPayment) ? 0 : Convert.ToDouble(tpoChilds.DistributorPayment));
            }
            else
            {
                double auctionPrice = (string.IsNullOrEmpty(tpoChilds.AuctionPrice) ? 0 : Convert.ToDouble(tpoChilds.AuctionPrice));
                double buyerPayment = (string.IsNullOrEmpty(tpoChilds.BuyerPayment) ? 0 : Convert.ToDouble(tpoChilds.BuyerPayment));
                orderInfo.DealPrice = (num == 0) ? buyerPayment : buyerPayment / num;
                discountFee = auctionPrice * num - buyerPayment;
            }
            orderInfo.ItemName = tpoChilds.Title;
            orderInfo.DealCount = num;
            // Uses the SKU outer id unless it is empty or equals one fixed resource string. In
            // those cases it falls back to the item outer id, and the same code is used as
            // SellCode.
            orderInfo.StockCode = (string.IsNullOrEmpty(tpoChilds.SkuOuterId) || tpoChilds.SkuOuterId == GetResourceString(158332)) ? tpoChilds.ItemOuterId : tpoChilds.SkuOuterId;
            orderInfo.SellCode = orderInfo.StockCode;
            orderInfo.StockAttr = tpoChilds.SkuProperties;
            orderInfo.Status = tpoChilds.Status;
            orderInfo.ItemCode = tpoChilds.ScItemId.ToString();
            orderInfo.OrderNo = tpoChilds.FenxiaoId.ToString();
            orderInfo.RefundState = tpoChilds.Order200Status;
            // Closed sub-orders are removed from the stored lines for this trade, and nothing else
            // is saved for them.
            if (orderInfo.Status == GetResourceString(82842) || orderInfo.Status == GetResourceString(135370))
            {
                //已关闭的子单删除
                ((Zenmetra.BLL.Order)_orderBll).DeleteBy(tradeId, tpoChilds.FenxiaoId.ToString(), conn);
                return;
            }
            orderInfo.DiscountFee = discountFee;
            // An existing line keeps its OrderId and is updated in place. A missing line is added.
            // Syncing the same order twice therefore does not create duplicate lines.
            OrderInfo oldOrder = ((Zenmetra.BLL.Order)_orderBll).GetBy(tradeId, orderInfo.OrderNo, conn);
            if (oldOrder != null)
            {
                orderInfo.OrderId = oldOrder.OrderId;
                ((Zenmetra.BLL.Order)_orderBll).Update(orderInfo, conn);
            }
            else
            {
                ((Zenmetra.BLL.Order)_orderBll).Add(orderInfo, conn);
            }
        }

        /// <summary>
        /// 取货品简称，先查缓存
        /// </summary>
        private string GetGoodsShortName(string scItemId)
        {
            string shortName;
            // Only found short names are cached. A missing goods record or an empty result returns
            // empty and is queried again next time. DoDataOp calls this twice per sub-order, so a
            // found name is read from the cache the second time.
            if (!_dicGoodsRelation.ContainsKey(scItemId))
            {
                long itemId;
                // A non-numeric id returns empty without a query and is not cached.
                if (!long.TryParse(scItemId, out itemId))
                {
                    return string.Empty;
                }
                Zenmetra.BLL.Goods goodsBll = new Zenmetra.BLL.Goods();
                // Takes the first matching goods record's ShortName, and the result is cached even
                // if that short name is empty.
                List<GoodsInfo> goodsList = goodsBll.GetModelList(GetResourceString(190112) + itemId.ToString() + GetResourceString(74514));
                if (goodsList == null || goodsList.Count <= 0)
                {
                    shortName = string.Empty;
                }
                else
                {
                    AddGoodsRelation(scItemId, goodsList[0].ShortName);
                    shortName = goodsList[0].ShortName;
                }
            }
            else
            {
                shortName = _dicGoodsRelation[scItemId].ToString();
            }
            return shortName;
        }

        private void AddGoodsRelation(string scItemId, string shortName)
        {
            // Dictionary.Add throws on a duplicate key. GetGoodsShortName calls this only after
            // ContainsKey returned false.
            _dicGoodsRelation.Add(scItemId, shortName);
        }

        /// <summary>
        /// 把分销单状态转换为标准状态
        /// </summary>
        internal static TradeStatus MapTradeStatus(object order)
        {
            string status = null;
            // The argument is cast to the distributor order type, so any other non-null object
            // throws InvalidCastException. A null order or null status returns Gxp_Unknown.
            if (order != null && ((FenxiaoOrdersGetResponse.TopDpOrderDoDomain)order).Status != null)
            {
                status = ((FenxiaoOrdersGetResponse.TopDpOrderDoDomain)order).Status;
            }
            if (status == null)
            {
                return TradeStatus.Gxp_Unknown;
            }
            // Several source statuses share a standard status: indexes 2, 5, 7 and 8 all give
            // Gxp_WaitBuyerConfirm, and 1 and 6 give Gxp_WaitSellerSend. Index -1 falls through to
            // Gxp_Unknown.
            switch (GetStatusIndex(status))
            {
                case 0:
                    return TradeStatus.Gxp_WaitBuyerPay;
                case 1:
                    return TradeStatus.Gxp_WaitSellerSend;
                case 2:
                    return TradeStatus.Gxp_WaitBuyerConfirm;
                case 3:
                    return TradeStatus.Gxp_TradeFinished;
                case 4:
                    return TradeStatus.Gxp_TradeClosed;
                case 5:
                    return TradeStatus.Gxp_WaitBuyerConfirm;
                case 6:
                    return TradeStatus.Gxp_WaitSellerSend;
                case 7:
                    return TradeStatus.Gxp_WaitBuyerConfirm;
                case 8:
                    return TradeStatus.Gxp_WaitBuyerConfirm;
            }
            return TradeStatus.Gxp_Unknown;
        }

        /// <summary>
        /// 取分销单状态的描述
        /// </summary>
        internal static string MapStateDescription(object status)
        {
            string statusDesc = "";
            // The cast throws for a non-string argument. A null or unknown status returns an empty
            // description.
            string str = (string)status;
            if (str == null)
            {
                return statusDesc;
            }
            switch (GetStatusIndex(str))
            {
                case 0:
                    statusDesc = GetResourceString(211514);
                    break;
                case 1:
                    statusDesc = GetResourceString(211526);
                    break;
                case 2:
                    statusDesc = GetResourceString(211544);
                    break;
                case 3:
                    statusDesc = GetResourceString(82914);
                    break;
                case 4:
                    statusDesc = GetResourceString(82870);
                    break;
                case 5:
                    statusDesc = GetResourceString(211562);
                    break;
                case 6:
                    statusDesc = GetResourceString(211590);
                    break;
                case 7:
                    statusDesc = GetResourceString(211618);
                    break;
                case 8:
                    statusDesc = GetResourceString(211636);
                    break;
            }
            return statusDesc;
        }

        /// <summary>
        /// 取分销单状态的序号，未知状态返回-1
        /// </summary>
        private static int GetStatusIndex(string status)
        {
            // The table is built on first use and then reused. It is assigned only after all nine
            // entries are added, so a partly filled table is never stored.
            if (_statusIndexes == null)
            {
                Dictionary<string, int> indexes = new Dictionary<string, int>(9);
                indexes.Add(GetResourceString(103214), 0);
                indexes.Add(GetResourceString(103246), 1);
                indexes.Add(GetResourceString(103162), 2);
                indexes.Add(GetResourceString(82882), 3);
                indexes.Add(GetResourceString(82842), 4);
                indexes.Add(GetResourceString(134898), 5);
                indexes.Add(GetResourceString(211448), 6);
                indexes.Add(GetResourceString(134968), 7);
                indexes.Add(GetResourceString(135024), 8);
                _statusIndexes = indexes;
            }
            int index;
            // Lookup is an exact string match, so any status text not among the nine entries
            // returns -1.
            if (_statusIndexes.TryGetValue(status, out index))
            {
                return index;
            }
            return -1;
        }

        private static string GetResourceString(int id)
        {
            // Every user-facing message, status string and request field list in this class is
            // resolved through this numeric lookup.
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
