/*
 * Polls for refunds in rolling time windows and marks the matching local trades as refunded. Each
 * flagged trade gets its order updated, a check-log entry, a refresh of the open order page and,
 * for merged trades, a package-catalog entry. Two fetch paths lead into these flagging steps:
 * SyncRefundsByTime reads a decoded payload from ZenmetraApiService, while SyncReceivedRefunds
 * pages through a Top refunds request and retries on failure. The background loops take one window
 * per pass, call a fetcher once for each ShopNicks entry, and record progress in a per-shop INI
 * file. The static hasChanges flag is reset at the start of each pass and set whenever a trade is
 * flagged; if it is set, the main window's view model is notified once at the end of the pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using App.Dashboard;
using AppState;
using Clock;
using Gateway;
using log4net;
using LoginSupport;
using Newtonsoft.Json;
using ObjectUtils;
using Packages;
using PddServices;
using Resources2;
using Serialization;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using Top.Api.Request;
using Top.Api.Response;
using TradeManagement;
using TradeSync4;

namespace RefundSync
{
    internal class RefundSyncService
    {
        private static readonly ILog log;

        private static Trade tradeBll;

        private static Order orderBll;

        private static CheckLog checkLogBll;

        private static PrintMarksHelper printMarksHelper;

        /// <summary>
        /// Path of the per-shop INI file that holds sync progress, built in the constructor from
        /// the shop key of LoginInfo.
        /// </summary>
        private string iniPath;

        /// <summary>
        /// Page size for the paged refund requests; SyncReceivedRefunds uses it to work out the
        /// page count.
        /// </summary>
        private int pageSize = 80;

        /// <summary>
        /// Checked by StartBackgroundSync before it starts a thread. SyncRecentRefunds sets it
        /// while a pass runs and clears it in its finally block.
        /// </summary>
        private bool isSyncing = false;

        /// <summary>
        /// Checked by RestartSyncThread and set by SyncHistoryRefunds; its finally block clears it.
        /// </summary>
        private bool isHistorySyncing = false;

        private bool isPaused = false;

        /// <summary>
        /// Static, so it is shared by all instances. The flagging steps set it whenever a trade is
        /// marked, and a pass that finds it set notifies the main window's view model and clears
        /// it.
        /// </summary>
        private static bool hasChanges;

        /// <summary>
        /// Number of reruns SyncReceivedRefunds makes after a failure before it passes the
        /// exception on.
        /// </summary>
        private int retryCount = 3;

        /// <summary>
        /// Counts consecutive failures in SyncReceivedRefunds. A successful run resets it to zero,
        /// and so does a final rethrow.
        /// </summary>
        private int failedAttempts = 0;

        private int refreshInterval = 180;

        /// <summary>
        /// Static list whose entries are passed one by one as the status argument to every fetch
        /// call, so each window is fetched once per entry.
        /// </summary>
        private static List<string> shopNicks;

        /// <summary>
        /// First day still to be fetched by SyncHistoryRefunds, three days back from the day the
        /// instance was created. It changes only when a stored history date parses.
        /// </summary>
        private DateTime historyStart = DateTime.Today.AddDays(-3);

        private string dateFormat = GetString(20976);

        private LoginInfo loginInfo;

        static RefundSyncService()
        {
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            tradeBll = new Trade();
            orderBll = new Order();
            checkLogBll = new CheckLog();
            printMarksHelper = new PrintMarksHelper();
            hasChanges = false;
            shopNicks = new List<string>();
        }

        internal static List<string> ShopNicks
        {
            get
            {
                return shopNicks;
            }
            set
            {
                shopNicks = value;
            }
        }

        internal LoginInfo LoginInfo
        {
            get
            {
                return loginInfo;
            }
            set
            {
                loginInfo = value;
            }
        }

        /// <summary>
        /// LoginInfo must be set before iniPath is built, because the shop key comes from it.
        /// </summary>
        internal RefundSyncService(LoginInfo login)
        {
            LoginInfo = login;
            iniPath = Path.Combine(ShopLoader.GetShopKey(LoginInfo), GetString(107834));
            // The status list is static, so only the first instance created fills it. Later
            // instances reuse the same three entries.
            if (ShopNicks.Count == 0)
            {
                ShopNicks.Add(GetString(120670));
                ShopNicks.Add(GetString(157898));
                ShopNicks.Add(GetString(157948));
            }
        }

        /// <summary>
        /// Runs RefundSyncLoop on a background thread, which does not keep the process alive at
        /// exit. No thread is started while isSyncing is true.
        /// </summary>
        internal void StartBackgroundSync()
        {
            if (!isSyncing)
            {
                Thread thread = new Thread(new ThreadStart(RefundSyncLoop));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Runs SyncHistoryRefunds on a background thread unless isHistorySyncing is already true.
        /// </summary>
        internal void RestartSyncThread()
        {
            if (!isHistorySyncing)
            {
                Thread thread = new Thread(new ThreadStart(SyncHistoryRefunds));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Fetches the refunds changed between start and end for one status and flags each matching
        /// trade. Any failure is logged and rethrown, so the caller's progress write is skipped.
        /// </summary>
        private void SyncRefundsByTime(DateTime start, DateTime end, string status)
        {
            try
            {
                // The API takes the window as timestamps produced by Ext_ToTimestamp, not as
                // DateTime values.
                long startStamp = start.Ext_ToTimestamp();
                long endStamp = end.Ext_ToTimestamp();
                ApiResult<string> result = ZenmetraApiService.GetTradeByTime(LoginInfo.Token, startStamp, endStamp, status);
                if (!result.result)
                {
                    // These two result codes are handed to the session error handler before
                    // logging; every failure is then logged and passed to the caller.
                    if (result.code == 3114 || result.code == 3121)
                    {
                        ShopSyncService.RefreshLogin(LoginInfo);
                    }
                    log.ErrorFormat(GetString(212834), string.Concat(result.code, result.msg));
                    throw new Exception(string.Concat(result.code, result.msg));
                }
                // An empty payload or an empty decoded dictionary means no refunds in the window,
                // which counts as success.
                if (string.IsNullOrEmpty(result.data))
                {
                    return;
                }
                // The payload decodes to a map whose values are JSON refund documents. Each value
                // is deserialized on its own, and the keys are not used.
                Dictionary<long, string> refunds = PayloadDecoder.DeserializePayload<Dictionary<long, string>>(result.data);
                if (refunds == null || refunds.Count == 0)
                {
                    return;
                }
                log.InfoFormat(GetString(212936), refunds.Count, start, end);
                foreach (KeyValuePair<long, string> pair in refunds)
                {
                    // An entry that does not deserialize as far as refund_get_response.refund is
                    // skipped silently rather than failing the batch.
                    var refundResult = JsonConvert.DeserializeObject<TDServices.Model.RefundResult>(pair.Value);
                    if (refundResult == null || refundResult.refund_get_response == null || refundResult.refund_get_response.refund == null)
                    {
                        continue;
                    }
                    var refund = refundResult.refund_get_response.refund;
                    string tradeNo = refund.tid.ToString();
                    TradeInfo trade = tradeBll.GetByTradeNo(LoginInfo.ShopId, tradeNo);
                    // A trade is flagged only when it is found for this shop and its RefundStatus
                    // is still 0. A trade already at 1 is skipped, so repeated or overlapping
                    // windows do not add duplicate check-log entries.
                    if (trade == null || trade.RefundStatus != 0)
                    {
                        continue;
                    }
                    // The trade is saved with RefundStatus 1 before the order and log are written,
                    // so a later failure in this iteration still leaves it flagged and skipped on
                    // a retry.
                    trade.RefundStatus = 1;
                    tradeBll.Update(trade);
                    // The order is matched by trade id and the refund's oid. A missing order still
                    // gets a check-log entry, with empty item name and stock attribute.
                    OrderInfo order = orderBll.GetBy(trade.TradeId, refund.oid.ToString());
                    if (order != null)
                    {
                        order.RefundState = refund.status;
                        order.RefundStateDesc = GetString(212988);
                        orderBll.Update(order);
                    }
                    // The log text is built from the resource format with the trade number, item,
                    // stock attribute and the display names of the delivery and shipping bill
                    // statuses.
                    string checkDesc = string.Format(GetString(212998), tradeNo, order == null ? "" : order.ItemName, order == null ? "" : order.StockAttr, printMarksHelper.GetName(trade.DlyBillStatus), printMarksHelper.GetName(trade.ShipBillStatus));
                    CheckLogInfo checkLog = new CheckLogInfo();
                    checkLog.CheckDesc = checkDesc;
                    checkLog.CheckTime = DateTime.Now;
                    checkLog.CheckType = 1;
                    checkLog.DlyBillStatus = trade.DlyBillStatus;
                    checkLog.ShipBillStatus = trade.ShipBillStatus;
                    checkLog.IsRead = false;
                    checkLog.OrderNo = refund.oid.ToString();
                    checkLog.TradeNo = refund.tid.ToString();
                    checkLog.ShopId = LoginInfo.ShopId;
                    // Entries are stored with CheckType 1 and IsRead false.
                    checkLogBll.Add(checkLog);
                    hasChanges = true;
                    // State and StateDesc are set on the in-memory trade after the Update call
                    // above. The description is resolved through StatusResolver from a Top trade
                    // that carries only the refund's order status and an empty type.
                    trade.State = refund.order_status;
                    Top.Api.Domain.Trade topTrade = new Top.Api.Domain.Trade();
                    topTrade.Status = refund.order_status;
                    topTrade.Type = "";
                    trade.StateDesc = StatusResolver.GetTradeStatusKey(topTrade, null);
                    // The order page is refreshed only when one is open; the trade's row is
                    // updated through its view model.
                    if (OrderPageView.CurrentInstance != null)
                    {
                        OrderPageView.CurrentInstance.ViewModel.ExecuteTradeAction(trade, true);
                    }
                    // Only trades with a positive MergedId are recorded in PackageCatalog, under
                    // the merged id.
                    if (trade.MergedId <= 0L)
                    {
                        continue;
                    }
                    PackageCatalog.SaveOrder(trade.MergedId, refund.tid, trade.TradeNo, refund.oid.ToString());
                }
            }
            catch (Exception ex)
            {
                // A failure aborts this status's batch and is passed to the caller, which then
                // keeps its progress before this window.
                log.ErrorFormat(GetString(213100), ex);
                throw;
            }
        }

        /// <summary>
        /// Each pass takes the stored start, fetches one 15-minute window for every status, stores
        /// progress, sleeps five minutes and calls itself again. The pass returns without calling
        /// itself again when the user is offline, when the window is not yet old enough, or after
        /// any exception.
        /// </summary>
        private void RefundSyncLoop()
        {
            try
            {
                // An offline or missing login ends the loop.
                if (LoginInfo == null || !LoginInfo.IsOnline)
                {
                    isSyncing = false;
                    return;
                }
                hasChanges = false;
                // With no stored value, the default is today's midnight in the resource date
                // format.
                string lastTime = IniAccess.GetString(iniPath, GetString(213184), GetString(213224), DateTime.Today.ToString(GetString(20976)));
                DateTime start = DateTime.Parse(lastTime);
                // The window is taken only once start is at least 16 minutes in the past.
                // Otherwise the method returns, which also ends the loop.
                if (SyncSession.GetLocalNow() < start || SyncSession.GetLocalNow() < start.AddMinutes(16))
                {
                    return;
                }
                // Starts older than seven days are moved up to seven days ago plus one minute, so
                // a long gap is not fetched from its beginning.
                if (start < SyncSession.GetLocalNow().AddDays(-7))
                {
                    start = SyncSession.GetLocalNow().AddDays(-7).AddMinutes(1);
                }
                // If now is no more than 31 minutes after start, the pass waits five minutes
                // first. Example: start 10:00 and now 10:20 gives 20 − 16 = 4 minutes ≤ 15, so it
                // sleeps until about 10:25.
                if ((SyncSession.GetLocalNow() - start.AddMinutes(16)).TotalMinutes <= 15)
                {
                    Thread.Sleep(300000);
                }
                // Each call fetches from one minute before start to 15 minutes after it. Example:
                // start 10:00 fetches 09:59–10:15 and stores 10:14, so the next pass fetches
                // 10:13–10:29 and the windows overlap by about two minutes.
                DateTime end = start.AddMinutes(15);
                foreach (string status in ShopNicks)
                {
                    SyncRefundsByTime(start.AddMinutes(-1), end, status);
                }
                // Progress is written only when every status call above got its window; a failed
                // call throws past it to the catch below, so the next start fetches that window again.
                IniAccess.WriteString(iniPath, GetString(213184), GetString(213224), end.AddMinutes(-1).ToString(GetString(20976)));
                // The main window is notified at most once per pass, after all statuses have been
                // fetched.
                if (hasChanges)
                {
                    hasChanges = false;
                    if (Zenmetra.MainWindow.GetInstance() != null)
                    {
                        Zenmetra.MainWindow.GetViewModel().HandleDeactivate();
                    }
                }
                // Five minutes between passes; the next pass runs as a nested call on the same
                // thread.
                Thread.Sleep(300000);
                RefundSyncLoop();
            }
            catch (Exception ex)
            {
                // Any exception, including one passed on by SyncRefundsByTime, is logged here and
                // ends the loop.
                log.Error(GetString(213246) + ex.ToString());
            }
        }

        /// <summary>
        /// Fetches received refunds for one status in pages and flags matching trades with the same
        /// steps as SyncRefundsByTime. It reruns itself after a failure, up to retryCount times.
        /// </summary>
        private void SyncReceivedRefunds(DateTime start, DateTime end, string status)
        {
            // Stays zero when the count request finds no results, so no page is fetched and the
            // run counts as a success.
            long pageCount = 0L;
            try
            {
                try
                {
                    RefundsReceiveGetRequest request = new RefundsReceiveGetRequest();
                    request.Fields = GetString(213332);
                    // A one-item request with UseHasNext false is used only to read TotalResults.
                    request.PageSize = 1L;
                    request.PageNo = 1L;
                    request.StartModified = start;
                    request.EndModified = end;
                    request.Status = status;
                    request.UseHasNext = false;
                    TopUseLogParams logParams = new TopUseLogParams();
                    logParams.UserID = LoginInfo.SubTaobaoUserNick;
                    logParams.UserIP = SyncSession.FetchResponseBody();
                    logParams.Ati = (string)TradeSyncService.GetSessionKey();
                    RefundsReceiveGetResponse response = ShopSyncService.SharedStore.ExecuteWithSession<RefundsReceiveGetResponse>(request, LoginInfo.SessionKey, logParams);
                    if (response.IsError)
                    {
                        log.Error(string.Format(GetString(213364), response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg));
                        throw new Exception(response.ErrMsg);
                    }
                    else if (response.TotalResults > 0L)
                    {
                        // Ceiling division. Example: 170 results with pageSize 80 gives 170 / 80 =
                        // 2 with remainder 10, so 3 pages.
                        pageCount = response.TotalResults / pageSize;
                        if (response.TotalResults % pageSize != 0L)
                        {
                            pageCount++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.ErrorFormat(GetString(213514), ex);
                    throw;
                }
                // Pages are requested from the highest number down to 1. pageCount is both the
                // page number and the number of pages left.
                while (pageCount > 0L)
                {
                    RefundsReceiveGetRequest request = new RefundsReceiveGetRequest();
                    request.Fields = GetString(213598);
                    request.PageSize = pageSize;
                    // Each rerun recounts the pages, so paging starts again from the last page.
                    request.PageNo = pageCount;
                    request.StartModified = start;
                    request.EndModified = end;
                    request.Status = status;
                    request.UseHasNext = true;
                    TopUseLogParams logParams = new TopUseLogParams();
                    logParams.UserID = LoginInfo.SubTaobaoUserNick;
                    logParams.UserIP = SyncSession.FetchResponseBody();
                    logParams.Ati = (string)TradeSyncService.GetSessionKey();
                    RefundsReceiveGetResponse response = ShopSyncService.SharedStore.ExecuteWithSession<RefundsReceiveGetResponse>(request, LoginInfo.SessionKey, logParams);
                    if (response.IsError)
                    {
                        // An error response ends paging as a failure, so the window is not taken
                        // as fetched.
                        throw new Exception(response.ErrMsg);
                    }
                    // Each refund goes through the same filter and writes as in SyncRefundsByTime,
                    // so a trade whose RefundStatus is already non-zero is skipped.
                    foreach (Top.Api.Domain.Refund refund in response.Refunds)
                    {
                        string tradeNo = refund.Tid.ToString();
                        TradeInfo trade = tradeBll.GetByTradeNo(LoginInfo.ShopId, tradeNo);
                        if (trade == null || trade.RefundStatus != 0)
                        {
                            continue;
                        }
                        trade.RefundStatus = 1;
                        tradeBll.Update(trade);
                        OrderInfo order = orderBll.GetBy(trade.TradeId, refund.Oid.ToString());
                        if (order != null)
                        {
                            order.RefundState = refund.Status;
                            order.RefundStateDesc = GetString(212988);
                            orderBll.Update(order);
                        }
                        string checkDesc = string.Format(GetString(212998), tradeNo, order == null ? "" : order.ItemName, order == null ? "" : order.StockAttr, printMarksHelper.GetName(trade.DlyBillStatus), printMarksHelper.GetName(trade.ShipBillStatus));
                        CheckLogInfo checkLog = new CheckLogInfo();
                        checkLog.CheckDesc = checkDesc;
                        checkLog.CheckTime = DateTime.Now;
                        checkLog.CheckType = 1;
                        checkLog.DlyBillStatus = trade.DlyBillStatus;
                        checkLog.ShipBillStatus = trade.ShipBillStatus;
                        checkLog.IsRead = false;
                        checkLog.OrderNo = refund.Oid.ToString();
                        checkLog.TradeNo = refund.Tid.ToString();
                        checkLog.ShopId = LoginInfo.ShopId;
                        checkLogBll.Add(checkLog);
                        hasChanges = true;
                        trade.State = refund.OrderStatus;
                        Top.Api.Domain.Trade topTrade = new Top.Api.Domain.Trade();
                        topTrade.Status = refund.OrderStatus;
                        topTrade.Type = "";
                        trade.StateDesc = StatusResolver.GetTradeStatusKey(topTrade, null);
                        if (OrderPageView.CurrentInstance != null)
                        {
                            OrderPageView.CurrentInstance.ViewModel.ExecuteTradeAction(trade, true);
                        }
                        if (trade.MergedId <= 0L)
                        {
                            continue;
                        }
                        PackageCatalog.SaveOrder(trade.MergedId, refund.Tid, trade.TradeNo, refund.Oid.ToString());
                    }
                    pageCount--;
                }
                // Reached only after every page has been fetched, so a later failure gets the full
                // retryCount reruns.
                failedAttempts = 0;
            }
            catch (Exception ex)
            {
                log.Error(GetString(213938) + ex.ToString());
                // Any exception restarts the whole method, including the count, after three
                // seconds. After retryCount reruns the exception is passed to the caller. Already
                // flagged trades are skipped on the rerun.
                if (failedAttempts >= retryCount)
                {
                    failedAttempts = 0;
                    throw;
                }
                failedAttempts++;
                Thread.Sleep(3000);
                SyncReceivedRefunds(start, end, status);
            }
        }

        /// <summary>
        /// Fetches windows from the stored progress time up to about now for every status, stores
        /// each window's end and calls itself again. Any exception is logged and ends the chain,
        /// and isSyncing is cleared in the finally block.
        /// </summary>
        private void SyncRecentRefunds()
        {
            try
            {
                try
                {
                    if (LoginInfo == null || !LoginInfo.IsOnline)
                    {
                        isSyncing = false;
                        return;
                    }
                    hasChanges = false;
                    isSyncing = true;
                    string lastTime = IniAccess.GetString(iniPath, GetString(213184), GetString(213224), DateTime.Today.ToString(GetString(20976)));
                    DateTime start = DateTime.Parse(lastTime);
                    // The start is never earlier than today's midnight, so time left over from
                    // earlier days is not fetched here.
                    if (start < DateTime.Today)
                    {
                        start = DateTime.Today;
                    }
                    // The window ends no later than 60 seconds before now.
                    DateTime limit = DateTime.Now.AddSeconds(-60);
                    DateTime end;
                    // Each window covers at most two hours. Example: start 08:00 and now 12:00
                    // give a limit of 11:59; since 10:00 is earlier, end is 10:00. Start 11:55
                    // gives end = now minus 60 seconds.
                    if (start.AddHours(2) > limit)
                    {
                        if (start.AddMinutes(10) > limit)
                        {
                            // When less than ten minutes of window remain, the pass sleeps six
                            // minutes before computing end, so the window then covers at least
                            // that wait.
                            Thread.Sleep(360000);
                        }
                        end = DateTime.Now.AddSeconds(-60);
                    }
                    else
                    {
                        end = start.AddHours(2);
                    }
                    foreach (string status in ShopNicks)
                    {
                        SyncReceivedRefunds(start, end, status);
                    }
                    // Uses the same INI key as RefundSyncLoop, so both methods advance the same
                    // progress value. The full end is stored here, without the one-minute step
                    // back.
                    IniAccess.WriteString(iniPath, GetString(213184), GetString(213224), end.ToString(GetString(20976)));
                    if (hasChanges)
                    {
                        hasChanges = false;
                        if (Zenmetra.MainWindow.GetInstance() != null)
                        {
                            Zenmetra.MainWindow.GetViewModel().HandleDeactivate();
                        }
                    }
                    // The next window is fetched at once, without a pause.
                    SyncRecentRefunds();
                }
                catch (Exception ex)
                {
                    log.Error(GetString(214008) + ex.ToString());
                }
            }
            finally
            {
                isSyncing = false;
            }
        }

        /// <summary>
        /// Fetches one whole day per pass, from at most three days back up to yesterday, for every
        /// status. It stores each day's end, waits through UtilHelper.WaitForProcessorFree and
        /// calls itself again until the next day would be today.
        /// </summary>
        private void SyncHistoryRefunds()
        {
            if (LoginInfo == null || !LoginInfo.IsOnline)
            {
                isHistorySyncing = false;
                return;
            }
            isHistorySyncing = true;
            // A separate key from the recent-refund progress. An empty default means a first run
            // keeps the field's initial value.
            string lastTime = IniAccess.GetString(iniPath, GetString(213184), GetString(214088), "");
            DateTime lastDate;
            // Stored dates older than three days ago are raised to three days ago. Example: a
            // stored date five days back restarts at today minus three.
            if (!string.IsNullOrEmpty(lastTime) && DateTime.TryParse(lastTime, out lastDate))
            {
                if (lastDate > DateTime.Today.AddDays(-3))
                {
                    historyStart = lastDate;
                }
                else
                {
                    historyStart = DateTime.Today.AddDays(-3);
                }
            }
            // Stops once the start day reaches today, so today itself is never fetched here.
            if (historyStart >= DateTime.Today)
            {
                return;
            }
            try
            {
                try
                {
                    hasChanges = false;
                    isHistorySyncing = true;
                    DateTime start = historyStart;
                    // Example: historyStart at midnight two days ago fetches that day up to
                    // midnight yesterday, stores that end, and the next call starts there.
                    DateTime end = start.AddDays(1);
                    foreach (string status in ShopNicks)
                    {
                        SyncReceivedRefunds(start, end, status);
                    }
                    if (hasChanges)
                    {
                        hasChanges = false;
                        if (Zenmetra.MainWindow.GetInstance() != null)
                        {
                            Zenmetra.MainWindow.GetViewModel().HandleDeactivate();
                        }
                    }
                    // Progress is written only after all statuses succeed for the day; a failure
                    // skips this write and the same day is fetched on the next run.
                    IniAccess.WriteString(iniPath, GetString(213184), GetString(214088), string.Format(GetString(214108), end));
                    // Waits until UtilHelper.WaitForProcessorFree returns before the next day is
                    // requested.
                    UtilHelper.WaitForProcessorFree(30f, 60, -1);
                    // The next day comes from the stored value on re-entry, not from the
                    // historyStart field in memory.
                    SyncHistoryRefunds();
                }
                catch (Exception ex)
                {
                    log.Error(GetString(214158) + ex.ToString());
                }
            }
            finally
            {
                // Any exception from the day's fetch is logged above; this finally block then
                // clears the flag so RestartSyncThread can start a new run.
                isHistorySyncing = false;
            }
        }

        /// <summary>
        /// Every log format, INI section and key, date format and status entry in this class is
        /// looked up by numeric id through ResourceLookup.
        /// </summary>
        internal static string GetString(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
