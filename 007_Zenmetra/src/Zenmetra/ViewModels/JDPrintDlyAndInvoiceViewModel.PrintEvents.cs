/*
 * Drives JD thermal waybill printing from a background thread and sends each printer callback back
 * to the owner window's dispatcher. StartPrintWorker starts a thread that runs a closure's
 * workflow. Run drains pendingTrades: on each pass it builds a template printer, subscribes this
 * class's handlers to it and dispatches the dequeued trade. Each event handler wraps its args and
 * this view model in a small context object and invokes that object's method through the
 * dispatcher. The worker and the UI side share pendingTrades, IsStopped, isCancelled,
 * WorkAvailable, PrintJob and model.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Windows;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpf.Printing;
using log4net;
using Newtonsoft.Json.Linq;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Controller;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using Thread = System.Threading.Thread;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 京东热敏打印
    /// </summary>
    public partial class JDPrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// When CountTrades reports zero trades, no thread is created and the closure's workflow
        /// never runs.
        /// </summary>
        private void StartPrintWorker(Window c)
        {
            var closure = new PrintClosure();
            closure.win = c;
            closure.Owner = this;
            if (CountTrades(TradeInfos) != 0)
            {
                var thread = new Thread(new ThreadStart(closure.RunPrintWorkflow));
                PrintDlyAndInvoiceViewModel.SetThreadBackground(thread, true);
                PrintDlyAndInvoiceViewModel.StartThread(thread);
            }
        }

        /// <summary>
        /// Callers off the UI thread only schedule the closure and return at once. The captured
        /// text lets the deferred call do the same formatting into BtnCancelSendKDText that the
        /// direct path does below.
        /// </summary>
        public void SetSendKDText(object text)
        {
            var closure = new SendKdTextClosure();
            closure.text = text;
            closure.ViewModel = this;
            if (!PrintDlyAndInvoiceViewModelV2.HasDispatcherAccess(OwnerWindow))
            {
                PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), new Action(closure.InvokeSendKdText), new object[0]);
                return;
            }

            BtnCancelSendKDText = (string)FormatSingle(LoadResourceText(20818), closure.text);
        }

        #region 执行
        /// <summary>
        /// 执行
        /// </summary>
        private void Run(Window win)
        {

            #region 热敏电子面单
            // One counter object is shared by every PrintTaskContext created in the loop, so all
            // dispatched ProcessTrade calls update the same count.
            var counter = new CountingClosure();
            counter.ViewModel = this;
            // ii counts trades actually dequeued and dispatched, and it drives the throttle pause
            // further down.
            var ii = 0;
            counter.count = 0;
            // The queue is checked only at the top of each pass, so the loop ends as soon as the
            // queue is empty or cancellation breaks it.
            while (pendingTrades.Count > 0)
            {
                try
                {
                    var task = new PrintTaskContext();
                    task.Counter = counter;

                    // While stopped, the worker blocks on WorkAvailable. The catch block sets
                    // IsStopped and resets this event, so after a failure the next pass waits
                    // until the event is signalled again.
                    if (IsStopped)
                    {
                        PrintDlyAndInvoiceViewModelV2.WaitForSignal(WorkAvailable);
                    }

                    // The template is reloaded from file and a new printer is built on every pass,
                    // and each new printer gets its own handler subscriptions.
                    model = (KDPrintTemplate)PrintDlyAndInvoiceViewModel.LoadTemplateFromFile(PrintDlyAndInvoiceViewModel.GetTemplateFilename(TemplateFile));
                    PrintJob = new JdTemplatePrinting.TemplatePrinter(model, TID, DZMD_TID);
                    PrintJob.PagePrinted += OnPrintProgress;
                    PrintJob.PrintEnded += OnJdPrintCompleted;
                    PrintJob.PageSettingsQueried += OnJdPrintEvent;
                    PrintJob.PrintFailed += OnJdPrintError;

                    // TryDequeue writes straight into the task's tradeInfo field, so ProcessTrade
                    // sees the trade that was just taken.
                    if (pendingTrades.TryDequeue(out task.tradeInfo))
                    {
                        var action = new Action(task.ProcessTrade);
                        PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), action, new object[0]);
                        ii++;
                    }
                    else
                    {
                        // The queue can be emptied between the Count check and the dequeue; in
                        // that case the loop waits 500 ms and checks again.
                        GoodsShortNameViewModel.SleepThread(500);
                    }
                }
                catch (Exception e)
                {
                    // Any exception in the pass resets the status text, stops the worker and shows
                    // the message. The loop itself keeps going and waits on WorkAvailable.
                    SetSendKDText("发送热敏10\n(待发：0)");
                    IsStopped = true;
                    PrintDlyAndInvoiceViewModel.ResetEvent(WorkAvailable);
                    ShowMessageBoxWithOptions(win, CnPrintContext.GetExceptionMessage(e), LoadResourceText(129454));
                }

                // Trace: after the 5th and 10th dispatched trades the worker pauses one second.
                // While ii stays at a multiple of 5 (including 0) and nothing is dequeued, each
                // pass pauses again.
                if (ii % 5 == 0)
                {
                    GoodsShortNameViewModel.SleepThread(1000);
                }

                // Cancellation is checked only at the end of a pass, so a trade dequeued in that
                // pass has already been dispatched.
                if (isCancelled)
                {
                    break;
                }
            }
            #endregion

        }
        #endregion

        #region 事件
        /// <summary>
        /// Runs on whatever thread raises the event. It only captures the args and this view model,
        /// and leaves all status handling to the context's method on the dispatcher.
        /// </summary>
        private void OnPrintError(object o, Zenmetra.Controller.PrintController.ErrorEventArgs args)
        {
            var context = new ErrorContext();
            context.ErrorArgs = args;
            context.ViewModel = this;
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), new Action(context.UpdateStatusMsg), new object[0]);
        }

        /// <summary>
        /// Same pattern as the error handler: document status args are handed to
        /// HandleDocumentStatus on the UI thread.
        /// </summary>
        private void OnDocumentStatus(object o, Zenmetra.Controller.PrintController.DocumentStatusEventArgs args)
        {
            var context = new DocumentStatusContext();
            context.StatusArgs = args;
            context.Owner = this;
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), new Action(context.HandleDocumentStatus), new object[0]);
        }

        /// <summary>
        /// Print result args are handed to CnPrintContext.HandlePrintResult on the UI thread.
        /// </summary>
        private void OnCnPrint(object o, Zenmetra.Controller.PrintController.CNPrintEventArgs args)
        {
            var context = new CnPrintContext();
            context.PrintEventArgs = args;
            context.Owner = this;
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), new Action(context.HandlePrintResult), new object[0]);
        }

        /// <summary>
        /// 自动打印订单的错误监听
        /// </summary>
        private void OnJdPrintError(object o, Zenmetra.Controller.PrintController.JDPrintErrEventArgs args)
        {
            // Subscribed to each printer's PrintFailed in Run; the failure args reach
            // UpdatePrintStatus on the dispatcher.
            var context = new JdPrintErrContext();
            context.ErrorArgs = args;
            context.ViewModel = this;
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), new Action(context.UpdatePrintStatus), new object[0]);
        }

        /// <summary>
        /// Subscribed to PageSettingsQueried on each printer built in Run.
        /// </summary>
        private void OnJdPrintEvent(object o, Zenmetra.Controller.PrintController.JDPrintEventArgs args)
        {
            var context = new JdPrintEventContext();
            context.EventArgs = args;
            context.ViewModel = this;
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), new Action(context.UpdatePrintEventStatus), new object[0]);
        }

        /// <summary>
        /// Subscribed to PrintEnded; the completion flow runs through the dispatcher.
        /// </summary>
        private void OnJdPrintCompleted(object o, Zenmetra.Controller.PrintController.JDPrintEventArgs args)
        {
            var context = new JdPrintCompletedContext();
            context.PrintArgs = args;
            context.ViewModel = this;
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), new Action(context.RunPrintFlow), new object[0]);
        }

        /// <summary>
        /// Subscribed to PagePrinted, so RunFallbackFlow is scheduled once per page event.
        /// </summary>
        private void OnPrintProgress(object o, Zenmetra.Controller.PrintController.JDPrintEventArgs args)
        {
            var worker = new FallbackPrintWorker();
            worker.PrintArgs = args;
            worker.ViewModel = this;
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), new Action(worker.RunFallbackFlow), new object[0]);
        }
        #endregion

        #region 打印通知
        /// <summary>
        /// 打印通知
        /// </summary>
        public void PrintingNotice(TradeInfo row)
        {
            ThreadStart saveTradePrintNo;
            var context = new PrintingNoticeContext();
            context.row = row;
            context.ViewModel = this;
            // If dispatching SaveTradePrintNo throws, a failure context holding the original
            // context and the exception is dispatched instead. An exception from that second
            // dispatch goes back to the caller.
            try
            {
                saveTradePrintNo = new ThreadStart(context.SaveTradePrintNo);
                PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), saveTradePrintNo, new object[0]);
            }
            catch (Exception e)
            {
                var failure = new PrintFailureContext();
                failure.ParentSaver = context;
                failure.Failure = e;
                saveTradePrintNo = new ThreadStart(failure.HandleSendError);
                PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), saveTradePrintNo, new object[0]);
            }
        }
        #endregion

        #region 打印完毕通知

        /// <summary>
        /// 打印完毕通知
        /// </summary>
        public void PrintEndNotice(CNMyTemplate dly)
        {
            // Schedules ProcessTradeQueue on the owner window's dispatcher; the template argument
            // is not read here.
            var threadStart = new ThreadStart(ProcessTradeQueue);

            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(OwnerWindow), threadStart, new object[0]);
        }
        #endregion


        #region 合单
        /// <summary>
        /// 合单
        /// </summary>
        private bool MatchBillNoInGroup(TradeInfo itemTrade, string itemDlyBillNo)
        {
            // Keeps only the trades in the item's group that match the given bill number, folds
            // them with JoinBillNos starting from an empty string, and drops the first character
            // of the joined text before formatting it with the bill number.
            var helpers = new BillHelpers();
            helpers.itemDlyBillNo = itemDlyBillNo;
            var group = tradesByGroup[ThreePlTradeViewModel.GetTradeId(itemTrade)].Where(helpers.MatchesBillNo);
            // The join delegate is created once and cached in JoinBillNos, so later calls reuse
            // it.
            if (JoinBillNos == null)
            {
                JoinBillNos = new Func<string, TradeInfo, string>(BuildTradeKey);
            }
            var result = group.Aggregate(string.Empty, JoinBillNos);
            var billNos = (string)FormatPair(LoadResourceText(129466), helpers.itemDlyBillNo, PrintDlyAndInvoiceViewModel.SubstringFrom(result, 1));

            // The result is whatever TradeHasDlyBillNo reports for the view model's trade field
            // and the formatted bill number string.
            return TradeHasDlyBillNo(trade, billNos);
        }
        #endregion

        /// <summary>
        /// Looks up localized text by numeric id. It is internal static so code in this assembly
        /// can call it without a view model instance.
        /// </summary>
        internal static string LoadResourceText(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
