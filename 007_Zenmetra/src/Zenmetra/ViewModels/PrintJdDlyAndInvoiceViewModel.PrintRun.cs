/*
 * Runs the print job for this view model. It connects a print socket and starts a background batch
 * thread. A worker loop then takes trades off PendingTrades and hands each one to the UI
 * dispatcher, and the isSendingFh flag together with DoneEvent pauses or resumes that loop. Socket
 * callbacks and caption updates reach the owner window's dispatcher through small closure classes
 * that carry the view model and the event arguments. Other members create or look up waybill
 * numbers and copy them onto merged trades, and show the confirmation dialogs that decide which
 * trades get printed.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra.Common;
using Zenmetra.Controller.PrintController;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public partial class PrintJdDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        private void InitializePrinting(Window win)
        {
            // The context carries the window and this view model into PrintBatch, which runs on
            // the thread started below.
            var initializeContext = new BatchPrintContext { win = win, Owner = this };
            printSocket = new WebSocketController();
            // All three handlers are attached before any batch thread is started.
            printSocket.PrintEvent += new EventHandler<CNPrintEventArgs>(OnPrintEvent);
            printSocket.PrintDocumentStatusEvent += new EventHandler<DocumentStatusEventArgs>(OnDocumentStatus);
            printSocket.ErrorEvent += new EventHandler<ErrorEventArgs>(OnPrintError);
            // If there are no order groups, no thread is started, but the socket and its handlers
            // stay subscribed.
            if (CountGroups(ordersByKey) != 0)
            {
                var initializeThread = new Thread(new ThreadStart(initializeContext.PrintBatch));
                SetBackground(initializeThread, true);
                PrintDlyAndInvoiceViewModel.StartThread(initializeThread);
            }
        }

        /// <summary>
        /// Socket events can be raised off the UI thread, so the error and document-status handlers
        /// pass their arguments in a closure and run the work on the window's dispatcher.
        /// </summary>
        void OnPrintError(object sender, ErrorEventArgs e)
        {
            var context = new ErrorDispatchContext { Owner = this, Args = e };
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(ownerWindow), new Action(context.ReportError), new object[0]);
        }

        void OnDocumentStatus(object sender, DocumentStatusEventArgs e)
        {
            var context = new DocumentStatusClosure { Owner = this, Args = e };
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(ownerWindow), new Action(context.ProcessDocumentStatus), new object[0]);
        }

        /// <summary>
        /// Embeds text in the cancel-button waiting caption. Run calls this from its worker thread,
        /// so off the UI thread the update is posted through the dispatcher instead of setting the
        /// bound property directly.
        /// </summary>
        public void SetSendKDText(object text)
        {
            if (ownerWindow.Dispatcher.CheckAccess())
            {
                BtnCancelSendKDText = "停止打印(" + text + "单等待中...)";
            }
            else
            {
                var context = new SendKdTextContext { Owner = this, text = text };
                PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(ownerWindow), new Action(context.InvokeSendKdText), new object[0]);
            }
        }

        /// <summary>
        /// Worker loop that drains PendingTrades. Each dequeued trade is printed and recorded on
        /// the UI thread, while pacing, pausing and disposal are handled here.
        /// </summary>
        private void Run(Window win, UserDlyFormsInfo userDlyForms)
        {
            int count = 0;
            Action callback = null;
            var batchContext = new PrintBatchContext { userDlyForms = userDlyForms, Owner = this };
            // The template is loaded once per run and reaches every queued callback through the
            // shared batchContext.
            batchContext.Template = (KDPrintTemplate)PrintDlyAndInvoiceViewModel.LoadTemplateFromFile(PrintDlyAndInvoiceViewModel.GetTemplateFilename(printTemplateFile));
            batchContext.count = 0;
            while (CountQueue(PendingTrades) > 0)
            {
                try
                {
                    // A new context each iteration ties each dispatched callback to the trade
                    // dequeued in that iteration, never to a later one.
                    var queueContext = new PrintQueueContext { BatchContext = batchContext };
                    if (isSendingFh)
                    {
                        // While paused, by the error handler below or by WaitForPrintCompletion,
                        // the worker blocks on DoneEvent before taking the next trade.
                        PrintDlyAndInvoiceViewModelV2.WaitForSignal(DoneEvent);
                    }
                    if (PendingTrades.TryDequeue(out queueContext.tradeInfo))
                    {
                        callback = new Action(queueContext.PrintTradeAndRecord);
                        PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(ownerWindow), callback, new object[0]);
                        count++;
                    }
                    else
                    {
                        // The queue can be non-empty at the loop check yet empty here, so the loop
                        // backs off instead of spinning.
                        Thread.Sleep(500);
                    }
                }
                catch (Exception ex)
                {
                    // A failure pauses the loop: the caption is reset, isSendingFh is set and
                    // DoneEvent is reset, so the next iteration waits at the top until the loop is
                    // resumed.
                    SetSendKDText(LookupText(129442));
                    isSendingFh = true;
                    PrintDlyAndInvoiceViewModel.ResetEvent(DoneEvent);
                    PrintDlyAndInvoiceViewModelV2.ShowMessageBox(win, GetErrorMessage(ex), LookupText(129454));
                }

                // This throttles after every fifth dispatched trade (count 5, 10, ...). While
                // count is still 0, a failed dequeue sleeps 500 ms here on top of the earlier 500
                // ms.
                if (count % 5 == 0)
                {
                    Thread.Sleep(500);
                }
                // Disposal is checked only at the end of an iteration, so one already-dispatched
                // trade may still print.
                if (IsDisposed)
                {
                    return;
                }
            }
        }

        bool TradeExistsForBill(TradeInfo trade, string dlyBillNo)
        {
            {
                // Joins the ids of merged trades in this trade's group that share dlyBillNo,
                // giving e.g. ",101,102". The seed is empty, so at least one match is required for
                // the Substring below.
                var strDlyBillArr = TradeGroups[ThreePlTradeViewModel.GetTradeId(trade)].Where(a => a.InternalIsSameOrderWith == "Y" && a.DlyBillNo == dlyBillNo).Aggregate(string.Empty, ((a, b) => (a + "," + b.TradeId)));
                // Substring(1) drops the leading comma, giving "101,102" as the second format
                // argument after the bill number.
                string itemDlyBillNo = string.Format((string)LookupText(129466), dlyBillNo, strDlyBillArr.Substring(1));
                return ExistsBillNo(TradeService, itemDlyBillNo);
            }
        }

        /// <summary>
        /// Returns a newly created waybill number, an empty string, or the exception message if
        /// anything throws. In every non-throwing path it copies the trade's bill fields onto the
        /// trades named in its trade number.
        /// </summary>
        private string GetDzmdDlyBillNo(TradeInfo tradeInfo)
        {
            var billContext = new BillNoContext { tradeInfo = tradeInfo, Owner = this };
            try
            {
                var formContext = new BillNoFormContext { TradeContext = billContext };
                // The form info is looked up by the trade's delivery-form key.
                formContext.currentDlyFormsInfo = dlyFormsByShop[(string)PrintDlyAndInvoiceViewModel.GetDlyForm(billContext.tradeInfo)];
                string dly = "";
                // Only forms of MdType 3 create a waybill here. For other forms dly stays empty
                // and only the field copy below runs.
                if (formContext.currentDlyFormsInfo != null && PrintDlyAndInvoiceViewModel.GetMdType(formContext.currentDlyFormsInfo) == 3)
                {
                    // A trade that is shipped or in state 3, 5 or 105 and already has a bill
                    // number returns early with an empty string, which also skips the field copy.
                    if ((PrintDlyAndInvoiceViewModel.GetShipStatus(billContext.tradeInfo) == 1 || PrintDlyAndInvoiceViewModelV2.GetStateInt(billContext.tradeInfo) == 3 || PrintDlyAndInvoiceViewModelV2.GetStateInt(billContext.tradeInfo) == 5 || PrintDlyAndInvoiceViewModelV2.GetStateInt(billContext.tradeInfo) == 105) && !global::App.Dashboard.MainWindowViewModel.IsEmptyText(PrintDlyAndInvoiceViewModel.GetDlyBillNo(billContext.tradeInfo)))
                    {
                        return dly;
                    }
                    var merger = TradeGroups[ThreePlTradeViewModel.GetTradeId(billContext.tradeInfo)];
                    var merge = new BillNumbering.JdWaybillGateway();
                    dly = merge.CreateWaybill(billContext.tradeInfo, merger, formContext.currentDlyFormsInfo);
                    // The print flow starts as an unawaited task, so this method returns without
                    // waiting for it.
                    Task mergeTask = new Task(new Action(formContext.RunPrintFlow));
                    mergeTask.Start();
                }

                // The trade number may list several trades separated by '#'. For example "A1#A2"
                // resolves each part and keeps only those found.
                var strDlyBillArr = ((string)ThreePlTradeViewModel.GetTradeNo(billContext.tradeInfo)).Split('#').Select(FindTradeByNo).Where(IsNotNull);
                foreach (var itemDlyBillNo in strDlyBillArr)
                {
                    PrintDlyAndInvoiceViewModel.SetDlyBillNo(itemDlyBillNo, PrintDlyAndInvoiceViewModel.GetDlyBillNo(billContext.tradeInfo));
                    PrintDlyAndInvoiceViewModel.SetMailnoPosition(itemDlyBillNo, PrintDlyAndInvoiceViewModel.GetMailnoPosition(billContext.tradeInfo));
                    PrintDlyAndInvoiceViewModel.SetPackageCenterCode(itemDlyBillNo, PrintDlyAndInvoiceViewModel.GetPackageCenterCode(billContext.tradeInfo));
                    PrintDlyAndInvoiceViewModel.SetPackageCenterName(itemDlyBillNo, PrintDlyAndInvoiceViewModel.GetPackageCenterName(billContext.tradeInfo));
                }
                return dly;
            }
            catch (Exception ex)
            {
                // The error is logged and its message becomes the return value instead of being
                // rethrown.
                GoodsShortNameViewModel.LogError(logger, PrintDlyAndInvoiceViewModel.ConcatText(LookupText(129548), GetErrorMessage(ex)));
                return GetErrorMessage(ex);
            }
        }

        /// <summary>
        /// Toggles the worker loop. While the caption is not the stopping text, it shows that text,
        /// clears isSendingFh and sets DoneEvent, releasing a waiting Run. Otherwise it restores
        /// the pause state used by Run's error handler.
        /// </summary>
        private void WaitForPrintCompletion()
        {
            if (!TradeManagement.TradeListViewModel.TextEquals(BtnCancelSendKDText, "正在停止打印，请等待.."))
            {
                try
                {
                    SetSendKDText("正在停止打印，请等待..");
                    isSendingFh = false;
                    PrintDlyAndInvoiceViewModel.SetEvent(DoneEvent);
                }
                catch
                {
                    // If releasing fails, the pause state is restored so the caption and flag stay
                    // consistent.
                    SetSendKDText(LookupText(129442));
                    isSendingFh = true;
                    PrintDlyAndInvoiceViewModel.ResetEvent(DoneEvent);
                }
            }
            else
            {
                SetSendKDText(LookupText(129442));
                isSendingFh = true;
                PrintDlyAndInvoiceViewModel.ResetEvent(DoneEvent);
            }
        }

        /// <summary>
        /// Stops here if the user confirmed nothing. selectedTrades are notified only when hander
        /// is set, and the window closes only when not isGarroren.
        /// </summary>
        private void RaiseClosePrint(Window winOrPage)
        {
            if (!ShowPrintRemainderDialog(selectedTrades))
            {
                return;
            }
            // Reached only after confirmation. Sending is disabled and the print marked pending
            // before any trade notification or window close.
            SendFHEnabled = false;
            IsPrintPending = true;
            if (hander != null)
            {
                selectedTrades.ForEach(NotifyTradeUpdated);
            }
            if (!isGarroren)
            {
                CloseWindow(winOrPage);
            }
        }

        /// <summary>
        /// Returns whether printing may proceed and leaves the chosen trades in filteredTrades. A
        /// null grouping returns false without touching filteredTrades.
        /// </summary>
        bool ShowPrintRemainderDialog(List<TradeInfo> waitSendTrade)
        {
            if (!isPrintInProgress)
                isPrintInProgress = true;
            // Trades are grouped by shop so that page sizes can be compared across groups.
            var newTradeList = DeliveryBills.DeliveryBillBuilder.GroupTradesByShop(waitSendTrade);
            if (newTradeList != null)
            {
                appConfigs = appConfigService.GetModelList(null);
                var deliveryBillSettingList = new Zenmetra.BLL.DeliveryBillSetting().GetList();
                // Mixed page sizes need the user to choose in the PrintRemaind dialog. Otherwise
                // one report dialog is shown per shop group.
                if (DeliveryBills.DeliveryBillBuilder.HasMixedPageSizes(newTradeList, deliveryBillSettingList))
                {
                    var printRemaindRemindView = new PrintRemaind(newTradeList, appConfigs, deliveryBillSettingList, false);
                    printRemaindRemindView.ShowDialog();
                    // Only the trades the dialog kept are printed, and an empty or null selection
                    // cancels.
                    filteredTrades = printRemaindRemindView.ViewModel.hasPrintList;
                    if (filteredTrades != null && filteredTrades.Count > 0)
                        return true;
                    else
                        return false;
                }
                else
                {
                    // This single context is shared by every group's dialog in the loop below.
                    var shopContext = new ShopBillContext { key = string.Empty };

                    foreach (var itemNewTrade in newTradeList)
                    {
                        var groupContext = new GroupPrintContext { group = shopContext, owner = this, templist = itemNewTrade };
                        // Invoke is synchronous, so the dialogs run one after another on the main
                        // window's dispatcher.
                        MainWindow.GetInstance().Dispatcher.Invoke(new ThreadStart(groupContext.ShowReportDialog), new object[0]);
                    }
                    // On this path every trade passed in is kept, whatever the group dialogs did.
                    filteredTrades = waitSendTrade;
                    return true;
                }
            }
            return false;
        }

        private sealed partial class BatchPrintContext
        {
            public PrintJdDlyAndInvoiceViewModel Owner;
            public Window win;
        }

        private sealed partial class CnPrintClosure
        {
            public PrintJdDlyAndInvoiceViewModel Owner;
            public CNPrintEventArgs PrintArgs;
        }

        private sealed partial class SendKdTextContext
        {
            public PrintJdDlyAndInvoiceViewModel Owner;
            public object text;
        }

        private sealed class PrintBatchContext
        {
            public PrintJdDlyAndInvoiceViewModel Owner;
            public KDPrintTemplate Template;
            public UserDlyFormsInfo userDlyForms;
            /// <summary>
            /// Set to zero by Run and kept separate from Run's local counter, which paces the loop.
            /// </summary>
            public int count;
        }

        private sealed partial class PrintQueueContext
        {
            /// <summary>
            /// Shared by every queue context of one Run, so all callbacks use the same template and
            /// forms.
            /// </summary>
            public PrintBatchContext BatchContext;
            public TradeInfo tradeInfo;
        }

        private sealed class BillNoContext
        {
            public PrintJdDlyAndInvoiceViewModel Owner;
            public TradeInfo tradeInfo;
        }

        private sealed partial class BillNoFormContext
        {
            /// <summary>
            /// Read by RunPrintFlow, which runs as a task and may outlive GetDzmdDlyBillNo.
            /// </summary>
            public BillNoContext TradeContext;
            public UserDlyFormsInfo currentDlyFormsInfo;
        }
    }
}
