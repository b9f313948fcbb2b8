/*
 * Drives the waybill print run: PrintingNotice queues trades on the print view's dispatcher
 * thread, and Run drains that queue. For each trade, Run first prepares a Cainiao waybill number
 * through GetDzmdDlyBillNo and then hands the trade to ProcessTrade. GetDzmdDlyBillNo works over
 * the trade's group in tradesByGroup and uses IsDlyBillNoUsed to find group bill numbers to
 * cancel. It then applies, reuses or updates a waybill and copies the result to the sub-trades.
 * Run and its failure path share SendFailed and SendCompleteSignal, so after a failure the loop
 * blocks until that signal is set again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using log4net;
using Newtonsoft.Json.Linq;
using LabelPrinting;
using Zenmetra.BLL;
using Zenmetra.Controller;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using CainiaoWaybillApi;

namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Run(Window win, string sellerId)
        {
            // Counts trades that got through GetDzmdDlyBillNo and ProcessTrade without an
            // exception; it is used only for the pause every five trades.
            int num = 0;
            while (_queueTrade.Count > 0)
            {
                try
                {
                    TradeInfo tradeInfo;
                    // The template and printer are rebuilt on every pass, so each trade gets a
                    // fresh LabelPrinter with ChangeKDStatus attached to that new instance only.
                    printTemplate = (KDPrintTemplate)LoadTemplateFromFile(GetTemplateFilename(m_KdFile));
                    printController =
                        new LabelPrinter(printTemplate, printCopies, invoiceCopies);
                    this.printController.printEndHandler +=
                        new Controller.PrintController.NoticePrintEndEventHandle(ChangeKDStatus);

                    // If the dequeue fails even though Count was above zero, the loop sleeps 500
                    // ms and rechecks Count, skipping the pause, cancel and failure checks below.
                    if (!_queueTrade.TryDequeue(out tradeInfo))
                    {
                        Thread.Sleep(500);
                        continue;
                    }
                    string shopType = (string)GetShopType(tradeInfo);
                    if (shopType == GetResourceString(92730) || shopType == GetResourceString(130740))
                    {
                        // ReportTradeStatus runs through delegate BeginInvoke without being
                        // awaited, so a slow report does not hold up printing.
                        Action completedMethod = () => ReportTradeStatus(tradeInfo);
                        completedMethod.BeginInvoke(null, null);
                    }
                    // The bill number must be settled before ProcessTrade prints; an exception
                    // from either call skips num++ and lands in the catch.
                    GetDzmdDlyBillNo(win, tradeInfo);
                    ProcessTrade(printController, tradeInfo);
                    num++;
                }
                catch (Exception ex)
                {
                    // Setting SendFailed and resetting the signal makes the loop block at WaitOne
                    // after the message box closes.
                    SetSendKDText("打印出错");
                    this.SendFailed = true;
                    SendCompleteSignal.Reset();
                    Dialogs.MessageBoxHelper.ShowMessage(win, GetExceptionMessage(ex), "打印运单");
                }
                // Pauses 1 s whenever num is a multiple of 5: after the 5th and 10th successes,
                // but also while num is still 0, as when the first trade fails.
                if ((num % 5) == 0)
                {
                    Thread.Sleep(1000);
                }
                // Cancellation is checked only between trades, so a trade already in progress runs
                // to the end.
                if (IsCancelRequested)
                {
                    return;
                }
                if (SendFailed)
                {
                    // SendFailed is not cleared here, so every later pass waits on the signal as
                    // well.
                    SendCompleteSignal.WaitOne();
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PrintingNotice(TradeInfo row)
        {
            try
            {
                ((DispatcherObject)LoadPrintView()).Dispatcher.Invoke(new ThreadStart(() =>
                {
                    // Invoke blocks the caller until the dispatcher thread has enqueued the row.
                    _queueTrade.Enqueue(row);
                }), new object[0]);
            }
            catch (Exception ex)
            {
                ((DispatcherObject)LoadPrintView()).Dispatcher.Invoke(new ThreadStart(() =>
                {
                    ShowMessageBox("在通知打印状态时出错: " + ex.Message);
                }), new object[0]);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PrintEndNotice(DlyCorpInfo dly)
        {
            ((DispatcherObject)LoadPrintView()).Dispatcher.Invoke(new ThreadStart(() =>
            {
                // The delivery-company assignment runs on the view's dispatcher thread, and the
                // caller waits for it.
                new DlyCorpAssignContext { ViewModel = this, DlyCorp = dly }.AssignDlyCorpToTrades();
            }), new object[0]);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsDlyBillNoUsed(TradeInfo trade, string dlyBillNo)
        {
            // Collects the group trades whose non-blank DlyBillNo equals dlyBillNo and folds them
            // with GetStringProperty, starting from an empty string.
            string invoiceContents = this.tradesByGroup[GetTradeId(trade)]
                .Where(p => !string.IsNullOrWhiteSpace(p.DlyBillNo) &&
                    p.DlyBillNo == dlyBillNo)
                .Aggregate(string.Empty, GetStringProperty);
            // Substring(1) needs a non-empty aggregate. If no group trade has DlyBillNo equal to
            // dlyBillNo, it throws ArgumentOutOfRangeException.
            string condition = string.Format(GetResourceString(129466), dlyBillNo, invoiceContents.Substring(1));
            // Returns what BillNoExists reports for the formatted condition against TradeBll.
            return BillNoExists(TradeBll, condition);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetDzmdDlyBillNo(Window win, TradeInfo tradeInfo)
        {
            try
            {
                // Only trades whose delivery form in the cache has MdType 1 go on.
                UserDlyFormsInfo currentDlyFormsInfo =
                    this.dlyFormsCache[(string)GetDlyForm(tradeInfo)];
                if (currentDlyFormsInfo == null || GetMdType(currentDlyFormsInfo) != 1)
                {
                    return;
                }
                // Returns when the trade already has a bill number and either ShipStatus is 1 or
                // State is 3, 5 or 105. It goes on when the bill number is empty, or when the
                // trade is neither shipped nor in those states.
                if (!((GetShipStatus(tradeInfo) != 1 && GetState(tradeInfo) != 3 &&
                    GetState(tradeInfo) != 5 && GetState(tradeInfo) != 105) ||
                    string.IsNullOrEmpty((string)GetDlyBillNo(tradeInfo))))
                {
                    return;
                }
                List<string> lstDlyBillNo = new List<string>();
                List<TradeInfo> DzmdDlyBillNoTrades = new List<TradeInfo>();
                UserDlyFormsInfo itemDlyForm;
                bool flag = false;
                // The Where filter runs lazily, so numbers added to lstDlyBillNo during the loop
                // filter later trades and each bill number is examined once. Example: t1 "A", t2
                // "A", t3 "": t1 is examined, t2 is skipped, t3 sets flag.
                foreach (TradeInfo info3 in this.tradesByGroup[GetTradeId(tradeInfo)]
                    .Where(p => !lstDlyBillNo.Contains((string)GetDlyBillNo(p))))
                {
                    string dzmdPlBillNo = (string)GetDlyBillNo(info3);
                    if (string.IsNullOrEmpty(dzmdPlBillNo))
                    {
                        flag = true;
                        continue;
                    }
                    // Falls back to the Cainiao template forms when the name lookup finds nothing.
                    // Bill numbers on forms without MdType 1 are ignored.
                    itemDlyForm = (UserDlyFormsInfo)GetDlyByName(UserDlyFormsBll, GetDlyForm(info3));
                    if (itemDlyForm == null)
                    {
                        itemDlyForm = (UserDlyFormsInfo)GetCnTemplateForms(GetDlyForm(info3));
                    }
                    if (itemDlyForm == null || GetMdType(itemDlyForm) != 1)
                    {
                        continue;
                    }
                    lstDlyBillNo.Add(dzmdPlBillNo);
                    // Only bill numbers that IsDlyBillNoUsed reports as unused go into
                    // DzmdDlyBillNoTrades, one trade per number.
                    if (!IsDlyBillNoUsed(tradeInfo, dzmdPlBillNo))
                    {
                        DzmdDlyBillNoTrades.Add(info3);
                    }
                }
                bool IsUpdateSendFormStatus = (DzmdDlyBillNoTrades.Count > 0) && flag;
                string err;
                WaybillPrinter util = new WaybillPrinter();
                bool isNeedConvergePrint = false;
                // Converges when the group mixes trades without a number and an unused number, or
                // holds two or more unused numbers. In the t1/t3 example, DzmdDlyBillNoTrades is
                // [t1] and flag is true, so it converges.
                if (IsUpdateSendFormStatus || (DzmdDlyBillNoTrades.Count > 1))
                {
                    isNeedConvergePrint = true;
                    foreach (TradeInfo info4 in DzmdDlyBillNoTrades)
                    {
                        string dlyBillNo = (string)GetDlyBillNo(info4);
                        // The matching trades are collected here, so the DeleteAndClearBills task
                        // works on bill numbers as they are here, not as they are when it runs.
                        IEnumerable<TradeInfo> temptradeList = this.tradesByGroup[GetTradeId(tradeInfo)]
                            .Where(p => (string)GetDlyBillNo(p) == dlyBillNo).ToList();
                        List<string> tids = temptradeList.Select(p => SelectTradeNo(p)).ToList();
                        // tradeInfo's bill number is overwritten on each pass, so it holds the
                        // last cancelled number when ApplyCainiaoWaybillByForm runs.
                        SetDlyBillNo(tradeInfo, dlyBillNo);
                        Logger.Info(string.Format(GetResourceString(290878), dlyBillNo, GetTradeNo(info4)));
                        // The cancel call is synchronous, while the delete-and-clear work runs in
                        // a background task that is not awaited.
                        util.CancelCainiaoWaybill(dlyBillNo, tids,
                            (string)GetDlyCorpTbCode(currentDlyFormsInfo), (LoginInfo)GetSharedContext());
                        Logger.Info(string.Format(GetResourceString(291048), dlyBillNo, GetTradeNo(info4)));
                        new Task(() =>
                        {
                            new BillBatchContext { SaveContext = new DlyBillSaveContext { currentDlyFormsInfo = currentDlyFormsInfo }, dlyBillNo = dlyBillNo, temptradeList = temptradeList }.DeleteAndClearBills();
                        })
                        .Start();
                    }
                }
                List<TradeInfo> groupTrades = this.tradesByGroup[GetTradeId(tradeInfo)];
                if (isNeedConvergePrint)
                {
                    // Applies one waybill for the whole group. A returned error text becomes an
                    // exception, which the catch below rethrows to Run.
                    err = util.ApplyCainiaoWaybillByForm(tradeInfo, groupTrades, currentDlyFormsInfo, false);
                    if (!string.IsNullOrEmpty(err))
                    {
                        throw new Exception(err);
                    }
                    new Task(() =>
                    {
                        new DlyBillSaveContext { Trade = new TradeContext { Owner = this, tradeInfo = tradeInfo }, currentDlyFormsInfo = currentDlyFormsInfo }.SaveDlyBillInfo();
                    })
                    .Start();
                }
                else if (DzmdDlyBillNoTrades.Count > 0)
                {
                    // A single unused number is kept. A match score of 0 falls back to the seller
                    // id, and UpdateCainiaoWaybill runs only when MatchDlyForm fails.
                    string id = (string)GetDlyBillNo(DzmdDlyBillNoTrades[0]);
                    LoginInfo loginInfo =
                        (LoginInfo)GetSharedContext();
                    long num = 0L;
                    num = ComputeMatchScore(id, GetDlyCorpTbCode(currentDlyFormsInfo), loginInfo);
                    if (num == 0L)
                    {
                        num = GetSellerId(loginInfo);
                    }
                    if (!MatchDlyForm(util, tradeInfo, currentDlyFormsInfo, num))
                    {
                        Logger.Info("开始调用会掉方法修改子订单排货状态 子订单号=" + id);
                        util.UpdateCainiaoWaybill(tradeInfo, groupTrades, currentDlyFormsInfo);
                        Logger.Info("调用返回方法修改子订单排货状态 子订单号=" + id);
                    }
                }
                else
                {
                    // With no unused number, a new waybill is applied and saved through the retry
                    // variant in the background.
                    err = util.ApplyCainiaoWaybillByForm(tradeInfo, groupTrades, currentDlyFormsInfo, false);
                    if (!string.IsNullOrEmpty(err))
                    {
                        throw new Exception(err);
                    }
                    new Task(() =>
                    {
                        new DlyBillSaveContext { Trade = new TradeContext { Owner = this, tradeInfo = tradeInfo }, currentDlyFormsInfo = currentDlyFormsInfo }.SaveDlyBillInfoRetry();
                    })
                    .Start();
                }
                List<TradeInfo> lst = new List<TradeInfo>();
                // The trade number can join several sub-trade numbers with '#'. Each one
                // FindTradeByNo resolves receives the bill number, mail-number position and
                // package-centre code and name.
                string[] subTids = ((string)GetTradeNo(tradeInfo)).Split(new char[] { '#' });
                foreach (TradeInfo info5 in subTids.Select(p => FindTradeByNo(p)).Where(IsNotNull))
                {
                    SetDlyBillNo(info5, GetDlyBillNo(tradeInfo));
                    SetMailnoPosition(info5, GetMailnoPosition(tradeInfo));
                    SetPackageCenterCode(info5, GetPackageCenterCode(tradeInfo));
                    SetPackageCenterName(info5, GetPackageCenterName(tradeInfo));
                    lst.Add(info5);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown, so Run's catch shows it and sets
                // SendFailed.
                Logger.Error("打印行出错回调 错误信息=" + GetExceptionMessage(ex));
                throw ex;
            }
        }
    }
}
