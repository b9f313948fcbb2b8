/*
 * Keeps one shop's local trade and order records in step with a remote trade API. Start launches a
 * background thread running SyncLoop, which picks a start time (the saved config value, or the
 * earliest local trade) and waits until a one-hour window is fully in the past. It then asks
 * TradeAddCore for the trades changed in that window, saves the window end and recurses to the
 * next hour. Each changed trade goes through ProcessTrade (ProcessTradeChange offers the same path
 * for a supplied Trade): fetch full info, decrypt the receiver data, then count it as new, close
 * it, or sync its orders and update the trade. All instances share the static business-logic
 * objects and the refund-state set; each instance holds its own LoginInfo.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using log4net;
using Top.Api.Domain;
using Top.Api.Response;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using App.Dashboard;
using AppState;
using Clock;
using ConfigAccess;
using Filtering;
using ObjectUtils;
using Packages;
using PddServices;
using Resources2;
using Serialization;
using TradeDecryption;
using TradeManagement;

namespace TaobaoChangedTradeSync
{
    internal class TradeSyncWorker
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These business-logic objects are static, so every worker instance, whatever its login,
        /// uses the same instances.
        /// </summary>
        static Zenmetra.BLL.Trade tradeBll = new Zenmetra.BLL.Trade();
        static Zenmetra.BLL.Order orderBll = new Zenmetra.BLL.Order();
        static Zenmetra.BLL.CheckLog checkLogBll = new Zenmetra.BLL.CheckLog();
        static Zenmetra.ViewModels.PrintMarksHelper printMarksHelper = new Zenmetra.ViewModels.PrintMarksHelper();
        /// <summary>
        /// Static and shared by all workers; the constructor fills it, and only when it is still
        /// empty. An order whose RefundStatus is in this set counts as refunded in SyncOrder and in
        /// the hasRefunded checks.
        /// </summary>
        static HashSet<string> refundStateRefunded = new HashSet<string>();

        int reDoHour = 80;
        bool threadRun = false;
        /// <summary>
        /// In seconds. SyncLoop waits until a window's end is more than this many seconds in the
        /// past before querying it.
        /// </summary>
        int apiCheckInterval = 180;
        string timeFormat = GetResourceString(20976);
        /// <summary>
        /// Upper bound for TradeAddCore's attempt counter. The counter starts at 1 and the guard
        /// rejects 3, so at most two API attempts are made per window.
        /// </summary>
        int reTryCount = 3;
        DateTime orderLastFullinfoTime = DateTime.Today.AddDays(-5);
        /// <summary>
        /// The shop this worker syncs. Every API call, config key, check log and new-trade count is
        /// scoped to it, and TradeAddCore and ProcessTrade may set its IsOnline flag to false.
        /// </summary>
        LoginInfo currentLogin;

        internal LoginInfo GetCurrentLogin()
        {
            return currentLogin;
        }

        internal void SetCurrentLogin(LoginInfo value)
        {
            currentLogin = value;
        }

        internal TradeSyncWorker(LoginInfo loginInfo)
        {
            SetCurrentLogin(loginInfo);
            // Only the first worker fills the shared set, so creating more workers does not add
            // entries again.
            if (refundStateRefunded.Count == 0)
            {
                refundStateRefunded.Add(GetResourceString(120670));
                refundStateRefunded.Add(GetResourceString(157898));
                refundStateRefunded.Add(GetResourceString(157948));
            }
        }

        /// <summary>
        /// threadRun is set and cleared only inside SyncLoop, so this check skips only while a loop
        /// has marked itself running.
        /// </summary>
        internal void Start()
        {
            if (threadRun)
                return;

            Thread thread = new Thread(SyncLoop);
            thread.IsBackground = true;
            thread.Start();
        }

        void SyncLoop()
        {
            // Each pass, including every recursive one, starts with a five-minute pause before
            // anything else.
            Thread.Sleep(TimeSpan.FromMinutes(5));

            // threadRun is set only after this check, so Start can start a new loop after the
            // loop ends here.
            if (GetCurrentLogin() == null || !GetCurrentLogin().IsOnline)//用户退出或离线时结束线程
            {
                threadRun = false;
                return;
            }

            threadRun = true;
            while (!GetCurrentLogin().IsOnline)
                Thread.Sleep(180000);

            // The saved value is the end of the last window that synced without error, stored per
            // shop with the key read below.
            string lastTime = AppConfigHelper.GetConfigValueForShop(GetResourceString(214236), GetCurrentLogin());
            log.InfoFormat(GetResourceString(214268), lastTime);

            DateTime beginTime;
            // A saved time that does not parse falls back to today minus five days, and so does
            // one more than six days old. Otherwise sync resumes one second after it.
            if (!string.IsNullOrWhiteSpace(lastTime))
            {
                if (!DateTime.TryParse(lastTime, out beginTime))
                    beginTime = DateTime.Today.AddDays(-5);
                else if (beginTime.AddDays(6) < SyncSession.GetLocalNow())
                    beginTime = DateTime.Today.AddDays(-5);
                else
                    beginTime = beginTime.AddSeconds(1);
            }
            else
            {
                // With no saved time there is no start point until at least one local trade
                // exists, so this polls every five minutes.
                while (!tradeBll.Exists())
                    Thread.Sleep(300000);

                // The earliest local trade's creation time becomes the start, unless it is over
                // six days old; then the same five-days-ago fallback applies.
                DateTime minCreateTime = tradeBll.GetMinCreateTime();
                if (minCreateTime.AddDays(6) < SyncSession.GetLocalNow())
                    beginTime = DateTime.Today.AddDays(-5);
                else
                    beginTime = minCreateTime;
            }

            // Waits until a full hour after beginTime has passed, checking every five minutes.
            while (beginTime.AddHours(1) > SyncSession.GetLocalNow())
                Thread.Sleep(300000);

            DateTime endTime = beginTime.AddHours(1);

            // Example: beginTime 10:00 gives endTime 11:00, and with the 180-second margin the
            // query waits until local time is after 11:03.
            while (endTime.AddSeconds(apiCheckInterval) >= SyncSession.GetLocalNow())
                Thread.Sleep(50000);

            try
            {
                // On failure the saved time is left unchanged, so a later run starts from the same
                // window. threadRun is cleared so Start can start a new loop.
                if (!TradeAddCore(beginTime, endTime, 1))
                {
                    threadRun = false;
                    return;
                }

                // The end time is saved only after the window succeeded. The next pass adds one
                // second to it and recurses for the following hour.
                AppConfigHelper.SetConfigValue(GetResourceString(214236), endTime.ToString(timeFormat), GetCurrentLogin());
                Thread.Sleep(3000);
                SyncLoop();
            }
            catch (Exception ex)
            {
                // An exception thrown while processing stops the loop without saving, so a later
                // Start resumes from the last saved window.
                log.ErrorFormat(GetResourceString(214292), ex);
                threadRun = false;
            }
        }

        /// <summary>
        /// 从服务器获取时间段内变更的订单并同步到本地
        /// </summary>
        /// <param name="beginTime">开始时间</param>
        /// <param name="endTime">结束时间</param>
        /// <param name="isSpan">当前重试次数</param>
        /// <returns></returns>
        bool TradeAddCore(DateTime beginTime, DateTime endTime, int isSpan = 1)
        {
            // Trace with reTryCount 3: attempt 1 fails and retries as 2, attempt 2 fails and
            // retries as 3, and 3 returns false here without calling the API.
            if (beginTime > endTime || isSpan >= reTryCount)
                return false;

            // Requires a session token and an online login that has a ShopIdent. Once the error
            // path below marks the login offline, the retry stops here.
            if (string.IsNullOrEmpty(SyncSession.Token) || GetCurrentLogin() == null || string.IsNullOrEmpty(GetCurrentLogin().ShopIdent) || !GetCurrentLogin().IsOnline)//店铺未授权或店铺离线或应用授权为空
                return false;

            try
            {
                // Both bounds are sent as timestamps. On success, data holds a serialized map from
                // trade id to its modified time.
                ApiResult<string> result = ZenmetraApiService.UpdateOrderStatus(GetCurrentLogin().Token, beginTime.Ext_ToTimestamp(), endTime.Ext_ToTimestamp());

                if (result.result)
                {
                    Dictionary<long, DateTime> dir = PayloadDecoder.DeserializePayload<Dictionary<long, DateTime>>(result.data);

                    if (dir != null && dir.Count > 0)
                    {
                        log.InfoFormat(GetResourceString(214360), dir.Count);
                        foreach (var item in dir.Keys)
                        {
                            ProcessTrade(item, dir[item]);
                            // The trades are processed one at a time, with a short pause between
                            // API calls. A trade that fails inside ProcessTrade is logged there
                            // and does not stop the rest.
                            Thread.Sleep(100);
                        }
                    }
                    return true;
                }

                // Some error messages mark the login offline. Codes 3114 and 3121 also refresh the
                // login through ShopSyncService. Only the first four characters of the token are
                // logged.
                if (result.msg.Contains(GetResourceString(260)) || result.msg.Contains(GetResourceString(286)))
                {
                    if (result.msg.Contains(GetResourceString(214390)))
                    {
                        GetCurrentLogin().IsOnline = false;
                        if (result.code == 3114 || result.code == 3121)//授权过期要删除
                            ShopSyncService.RefreshLogin(GetCurrentLogin());

                        log.InfoFormat(GetResourceString(214400), MaskSecret(GetCurrentLogin().Token), GetCurrentLogin().ShopIdent);
                    }
                    else
                    {
                        GetCurrentLogin().IsOnline = false;
                        log.InfoFormat(GetResourceString(214556), MaskSecret(GetCurrentLogin().Token), result.msg);
                    }
                }

                // Every unsuccessful result ends up here. It is caught just below, so a failed
                // call is logged and retried like any other exception.
                throw new Exception(string.Format(GetResourceString(214698), result.code + result.msg, beginTime, endTime));
            }
            catch (Exception ex)
            {
                log.Error(GetResourceString(214770) + ex);
                // Reached only while isSpan is below reTryCount. The recursive call's own guard
                // ends the chain.
                if (isSpan < reTryCount)
                {
                    Thread.Sleep(3000);
                    return TradeAddCore(beginTime, endTime, isSpan + 1);
                }
                return false;
            }
        }

        /// <summary>
        /// 问题订单进行修正处理
        /// </summary>
        /// <param name="tradeid"></param>
        /// <param name="modifiedTime"></param>
        internal void ProcessTrade(long tradeid, DateTime modifiedTime)
        {
            Trade trade;
            try
            {
                // Without a login or session token the trade is skipped silently. Every failure up
                // to decryption is logged and returns, leaving local data untouched.
                if (GetCurrentLogin() == null || string.IsNullOrEmpty(SyncSession.Token))
                    return;

                ApiResult<TradeFullinfoGetResponse> apiResult = ZenmetraApiService.GetTradeFullInfo(GetCurrentLogin().Token, tradeid, modifiedTime.ToString(), GetCurrentLogin().SubTaobaoUserNick);

                if (apiResult.result == false)
                {
                    log.Error(string.Format(GetResourceString(214834), apiResult.msg));
                    // Error messages matching the listed texts are logged with a masked token.
                    // Codes 3114 and 3121 also refresh the login. Unlike TradeAddCore, this path
                    // does not change IsOnline.
                    if (apiResult.msg.Contains(GetResourceString(260)) || apiResult.msg.Contains(GetResourceString(286)) || apiResult.msg.Contains(GetResourceString(81142)))
                    {
                        if (apiResult.code == 3114 || apiResult.code == 3121)
                            ShopSyncService.RefreshLogin(GetCurrentLogin());

                        log.InfoFormat(GetResourceString(214916), MaskSecret(GetCurrentLogin().Token), GetCurrentLogin().ShopIdent);
                    }
                    return;
                }

                TradeFullinfoGetResponse response = apiResult.data;

                if (response.IsError)
                {
                    string error = string.Format(GetResourceString(215276), response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg);
                    log.Error(GetResourceString(215202) + error);
                    return;
                }

                trade = response.Trade;

                if (trade == null)
                {
                    log.Error(GetResourceString(215202) + string.Format(GetResourceString(215092), tradeid));
                    return;
                }

                // Receiver fields are decrypted with the login's SessionKey before any comparison,
                // so UpdateLocalTrade compares and stores the decrypted values.
                trade = ReceiverDataDecryptor.DecryptTradeReceiver(trade, GetCurrentLogin().SessionKey);
            }
            catch (Exception ex)
            {
                log.Error(GetResourceString(215382) + ex);
                return;
            }

            string tradeNo = trade.Tid.ToString();
            TradeInfo tradeInfo = tradeBll.GetByTradeNo(GetCurrentLogin().ShopId, tradeNo);

            // A trade with no local record is never inserted here. It can only raise the login's
            // new-trade count.
            if (tradeInfo == null)
            {
                CountNewTrade(trade);
                return;
            }

            // A trade in any of these three statuses removes the whole local trade. Its orders are
            // not synced individually.
            if (trade.Status == GetResourceString(82842) || trade.Status == GetResourceString(135370) || trade.Status == GetResourceString(211932))
            {
                string desc = string.Format(GetResourceString(215458), tradeNo, printMarksHelper.GetName(tradeInfo.DlyBillStatus), printMarksHelper.GetName(tradeInfo.ShipBillStatus));
                log.Info(desc);
                CloseLocalTrade(trade, tradeInfo, tradeNo, desc);
                return;
            }

            // Computed from the remote orders only. UpdateLocalTrade uses it to raise or clear the
            // trade-level refund flag.
            bool hasRefunded = trade.Orders.Exists(o => refundStateRefunded.Contains(o.RefundStatus));

            foreach (Order order in trade.Orders)
            {
                // Each order is synced inside its own try, so one failing order is logged and the
                // others, plus the trade update, still run.
                try
                {
                    SyncOrder(order, trade, tradeInfo, tradeNo);
                }
                catch (Exception ex)
                {
                    log.ErrorFormat(GetResourceString(214834), ex);
                }
            }

            UpdateLocalTrade(trade, tradeInfo, hasRefunded);
        }

        internal void ProcessTradeChange(Trade trade)
        {
            try
            {
                if (trade == null || GetCurrentLogin() == null || string.IsNullOrEmpty(SyncSession.Token) || !GetCurrentLogin().IsOnline)
                    return;

                // Uses the supplied trade's Created value as the time argument, where ProcessTrade
                // passes the modified time. The response's trade replaces the supplied one.
                ApiResult<TradeFullinfoGetResponse> apiResult = ZenmetraApiService.GetTradeFullInfo(GetCurrentLogin().Token, trade.Tid, trade.Created, GetCurrentLogin().SubTaobaoUserNick);

                if (apiResult.result == false)
                {
                    log.Error(string.Format(GetResourceString(215674), apiResult.msg));
                    if (apiResult.msg.Contains(GetResourceString(260)) || apiResult.msg.Contains(GetResourceString(286)))
                        log.InfoFormat(GetResourceString(215752), MaskSecret(GetCurrentLogin().Token), GetCurrentLogin().ShopIdent);
                    return;
                }

                TradeFullinfoGetResponse response = apiResult.data;

                if (response.IsError)
                {
                    string error = string.Format(GetResourceString(215276), response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg);
                    log.Error(GetResourceString(215920) + error);
                    return;
                }

                trade = response.Trade;
                trade = ReceiverDataDecryptor.DecryptTradeReceiver(trade, GetCurrentLogin().SessionKey);
            }
            catch (Exception ex)
            {
                log.Error(GetResourceString(215990) + ex);
                return;
            }

            string tradeNo = trade.Tid.ToString();
            TradeInfo tradeInfo = tradeBll.GetByTradeNo(GetCurrentLogin().ShopId, tradeNo);

            if (tradeInfo == null)
            {
                CountNewTrade(trade);
                return;
            }

            // An empty Modified becomes DateTime.MinValue, so any local LastUpdateTime later than
            // that makes the trade be skipped. A non-empty value that does not parse throws.
            DateTime modified = string.IsNullOrEmpty(trade.Modified) ? DateTime.MinValue : DateTime.Parse(trade.Modified);
            if (tradeInfo.LastUpdateTime > modified)
                return;

            // Only two closing statuses are checked here. ProcessTrade checks a third as well.
            if (trade.Status == GetResourceString(82842) || trade.Status == GetResourceString(135370))
            {
                string desc = string.Format(GetResourceString(215458), tradeNo, printMarksHelper.GetName(tradeInfo.DlyBillStatus), printMarksHelper.GetName(tradeInfo.ShipBillStatus));
                CloseLocalTrade(trade, tradeInfo, tradeNo, desc);
                return;
            }

            bool hasRefunded = trade.Orders.Exists(o => refundStateRefunded.Contains(o.RefundStatus));

            // There is no try per order here, so an exception from SyncOrder leaves this method
            // before UpdateLocalTrade runs.
            foreach (Order order in trade.Orders)
            {
                SyncOrder(order, trade, tradeInfo, tradeNo);
            }

            UpdateLocalTrade(trade, tradeInfo, hasRefunded);
        }

        void SyncOrder(Order order, Trade trade, TradeInfo tradeInfo, string tradeNo)
        {
            string oid = order.Oid.ToString();
            string statusKey = StatusResolver.GetTradeStatusKey(trade, order);
            string title = order.Title ?? "";
            string skuName = order.SkuPropertiesName ?? "";
            // Orders are matched by the local TradeId and the remote Oid. A remote order with no
            // local row is ignored, not added.
            OrderInfo orderInfo = orderBll.GetBy(tradeInfo.TradeId, oid);

            if (orderInfo == null)
                return;

            // A matching refund status or either closing status deletes the local order. A type-0
            // check log is written first, and merged trades also get a package-item record for the
            // Oid.
            if (order.RefundStatus == GetResourceString(120766) || order.Status == GetResourceString(82842) || order.Status == GetResourceString(135370))
            {
                string desc = string.Format(GetResourceString(215558), tradeNo, title, skuName, statusKey, printMarksHelper.GetName(tradeInfo.DlyBillStatus), printMarksHelper.GetName(tradeInfo.ShipBillStatus));
                SaveCheckLog(desc, 0, tradeInfo, oid, tradeNo);
                orderBll.Delete(orderInfo.OrderId);

                if (tradeInfo.MergedId > 0)
                    PackageCatalog.SavePackageItem(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo, oid);

                RefreshMainWindow();
                return;
            }

            // Refunded orders keep their row but take the new refund state. Only the first move
            // from an empty state writes a type-1 check log.
            if (refundStateRefunded.Contains(order.RefundStatus))
            {
                if (orderInfo.RefundState == order.RefundStatus)
                    return;

                if (string.IsNullOrEmpty(orderInfo.RefundState))
                {
                    string desc = string.Format(GetResourceString(212998), tradeNo, orderInfo.ItemName, orderInfo.StockAttr, printMarksHelper.GetName(tradeInfo.DlyBillStatus), printMarksHelper.GetName(tradeInfo.ShipBillStatus));
                    SaveCheckLog(desc, 1, tradeInfo, oid, tradeNo);
                }

                orderInfo.RefundState = order.RefundStatus;
                orderInfo.RefundStateDesc = GetResourceString(212988);
                orderBll.Update(orderInfo);

                // The package update is skipped when the trade's refund flag is already 1.
                if (tradeInfo.RefundStatus != 1 && tradeInfo.MergedId > 0)
                    PackageCatalog.SaveOrder(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo, oid);
                return;
            }

            bool changed = false;

            // The package is updated while orderInfo.StockAttr still holds the old value, so both
            // the old and new sku names reach SavePackageItems.
            if (skuName != orderInfo.StockAttr)
            {
                if (tradeInfo.MergedId > 0)
                    PackageCatalog.SavePackageItems(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo, orderInfo.OrderId, orderInfo.OrderNo, orderInfo.StockAttr, skuName, null);

                orderInfo.StockAttr = skuName;
                changed = true;
            }

            // Any other refund-state change is copied with an empty description. The row is
            // written only if the sku or the refund state changed.
            if (orderInfo.RefundState != order.RefundStatus)
            {
                orderInfo.RefundState = order.RefundStatus;
                orderInfo.RefundStateDesc = "";
                changed = true;
            }

            if (changed)
                orderBll.Update(orderInfo);
        }

        void CloseLocalTrade(Trade trade, TradeInfo tradeInfo, string tradeNo, string desc)
        {
            // The check log uses an empty order number to mark a trade-level entry. The local
            // trade row is deleted before its in-memory copy is updated.
            SaveCheckLog(desc, 0, tradeInfo, "", tradeNo);
            tradeBll.Delete(tradeInfo.TradeId);

            // These fields are set on the in-memory copy only, so the order page's
            // ExecuteTradeAction receives the remote state. The deleted row is not written again
            // here.
            tradeInfo.StateInt = (int)StatusResolver.ResolveTradeStatus(trade);
            tradeInfo.State = trade.Status;
            tradeInfo.StateDesc = StatusResolver.GetTradeStatusKey(trade, null);

            if (tradeInfo.MergedId > 0)
                PackageCatalog.SavePackageItem(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo, "");

            if (OrderPageView.CurrentInstance != null)
                GetOrderPageModel().ExecuteTradeAction(tradeInfo, false);

            RefreshMainWindow();
        }

        void UpdateLocalTrade(Trade trade, TradeInfo tradeInfo, bool hasRefunded)
        {
            // Once IsNewAddr is true it stays true here. A receiver change on a merged trade also
            // removes the trade from its package.
            if (!tradeInfo.IsNewAddr && !TradeMerger.IsSameReceiver(tradeInfo, trade))
            {
                tradeInfo.IsNewAddr = true;
                if (tradeInfo.MergedId > 0)
                    PackageCatalog.DeleteOrder(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo);
            }

            // Compared before State is overwritten, so the order page is notified only on a real
            // status change.
            bool stateChanged = tradeInfo.State != trade.Status;
            tradeInfo.State = trade.Status;
            tradeInfo.StateDesc = StatusResolver.GetTradeStatusKey(trade, null);
            tradeInfo.StateInt = (int)StatusResolver.ResolveTradeStatus(trade);
            // Empty remote dates are stored as ConstInfo.MySqlMaxDate instead of null.
            tradeInfo.PayTime = ToDateOrMax(trade.PayTime);
            tradeInfo.EndTime = ToDateOrMax(trade.EndTime);
            tradeInfo.ConsignTime = ToDateOrMax(trade.ConsignTime);
            tradeInfo.ReceiverName = trade.ReceiverName;
            tradeInfo.ReceiverPhone = trade.ReceiverPhone;
            tradeInfo.ReceiverMobile = trade.ReceiverMobile;
            tradeInfo.ReceiverZip = trade.ReceiverZip;
            tradeInfo.ReceiverState = trade.ReceiverState;
            tradeInfo.ReceiverCity = trade.ReceiverCity;
            tradeInfo.ReceiverDistrict = trade.ReceiverDistrict;
            tradeInfo.ReceiverAddress = trade.ReceiverAddress;

            if (stateChanged && OrderPageView.CurrentInstance != null)
                GetOrderPageModel().ExecuteTradeAction(tradeInfo, false);

            // A 0 to 1 change of the refund flag notifies the order page and the main window. A 1
            // to 0 change only updates the flag, with no notification.
            if (hasRefunded)
            {
                if (tradeInfo.RefundStatus == 0)
                {
                    tradeInfo.RefundStatus = 1;

                    if (OrderPageView.CurrentInstance != null)
                        GetOrderPageModel().ExecuteTradeAction(tradeInfo, true);

                    if (Zenmetra.MainWindow.GetCurrentWindow() != null)
                        GetMainViewModel().HandleDeactivate();
                }
            }
            else if (tradeInfo.RefundStatus == 1)
            {
                tradeInfo.RefundStatus = 0;
            }

            // A single Update writes every field set above. The short pause spaces out writes when
            // many trades are processed in a row.
            tradeBll.Update(tradeInfo);
            Thread.Sleep(150);
        }

        void CountNewTrade(Trade trade)
        {
            DateTime created;
            // Only trades in one status with a parseable Created time count. Any other trade is
            // ignored.
            if (trade.Status != GetResourceString(103246) || !DateTime.TryParse(trade.Created, out created))
                return;

            // Only trades created after the login's LastDownloadTrade raise NewTradeCount, on the
            // LoginInfo object this worker shares.
            if (created > GetCurrentLogin().LastDownloadTrade)
            {
                LoginInfo login = GetCurrentLogin();
                login.NewTradeCount++;
            }
        }

        void SaveCheckLog(string desc, int checkType, TradeInfo tradeInfo, string orderNo, string tradeNo)
        {
            CheckLogInfo checkLog = new CheckLogInfo();
            checkLog.CheckDesc = desc;
            // Uses the machine clock, DateTime.Now, not SyncSession.GetLocalNow as the sync
            // windows do.
            checkLog.CheckTime = DateTime.Now;
            checkLog.CheckType = checkType;
            checkLog.DlyBillStatus = tradeInfo.DlyBillStatus;
            checkLog.ShipBillStatus = tradeInfo.ShipBillStatus;
            checkLog.IsRead = false;
            // Empty for trade-level logs written by CloseLocalTrade, and the order's Oid for
            // order-level ones.
            checkLog.OrderNo = orderNo;
            checkLog.ShopId = GetCurrentLogin().ShopId;
            checkLog.TradeNo = tradeNo;
            checkLogBll.Add(checkLog);
        }

        static DateTime ToDateOrMax(string value)
        {
            // DateTime.Parse throws on a non-empty value it cannot read. In ProcessTrade that
            // exception is outside any try.
            return string.IsNullOrEmpty(value) ? ConstInfo.MySqlMaxDate : DateTime.Parse(value);
        }

        static TradeListViewModel GetOrderPageModel()
        {
            // Every caller checks OrderPageView.CurrentInstance for null before calling this.
            return OrderPageView.CurrentInstance.ViewModel;
        }

        static MainWindowViewModel GetMainViewModel()
        {
            return Zenmetra.MainWindow.GetCurrentViewModel();
        }

        static void RefreshMainWindow()
        {
            if (Zenmetra.MainWindow.GetCurrentWindow() != null)
                GetMainViewModel().HandleInitialize();
        }

        static string MaskSecret(string value)
        {
            // Keeps the first four characters: "abcdef12" becomes "abcd****". Null, empty, or four
            // characters or fewer give "****".
            if (string.IsNullOrEmpty(value) || value.Length <= 4)
                return "****";
            return value.Substring(0, 4) + "****";
        }

        static string GetResourceString(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
