/*
 * Part of the print-and-invoice view model that runs waybill printing. InitializePrintController
 * wires a WebSocketController's events to handlers that each wrap their arguments in a small state
 * object and run it on the owner window's dispatcher, and may start a background thread for the
 * waybill batch. Run drains the pendingTrades queue, printing each trade on the UI thread. It
 * pauses through the shared hasError flag and completionSignal handle, which ResetPrintState and
 * the error path toggle. BuildDlyBillNo requests a bill number from one of two waybill printers,
 * and ConfirmPrintRemind with HandleClose decides which selected trades print before the window
 * closes.
 */
namespace Zenmetra.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using Zenmetra.BLL;
    using Zenmetra.Controller.PrintController;
    using Zenmetra.Models;

    public partial class PrintDlyAndInvoiceViewModelV2 : ZenmetraViewModel
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializePrintController(Window c)
        {
            // The context gets the window passed in, but the event handlers below marshal through
            // ownerWindow, which must already be set before the socket raises any event.
            PrintContext context = new PrintContext();
            context.window = c;
            context.ViewModel = this;
            printSocket = new WebSocketController();
            printSocket.PrintEvent += new EventHandler<Zenmetra.Controller.PrintController.CNPrintEventArgs>(OnPrintEvent);
            printSocket.PrintDocumentStatusEvent += new EventHandler<Zenmetra.Controller.PrintController.DocumentStatusEventArgs>(OnDocumentStatus);
            printSocket.ErrorEvent += new EventHandler<Zenmetra.Controller.PrintController.ErrorEventArgs>(OnPrintError);
            // The worker starts only when fOrders has entries; the event subscriptions above are
            // made either way. IsBackground keeps the thread from holding the process open after
            // the window closes.
            if (fOrders.Count != 0)
            {
                ThreadStart workerStart = new ThreadStart(context.PrintAllWaybills);
                Thread workerThread = new Thread(workerStart);
                workerThread.IsBackground = true;
                workerThread.Start();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPrintError(object c, Zenmetra.Controller.PrintController.ErrorEventArgs d)
        {
            // Socket events can arrive off the UI thread. Dispatcher.Invoke blocks the raising
            // thread until HandleError has run on the owner window's thread.
            ErrorHandlerState errorState = new ErrorHandlerState();
            errorState.Args = d;
            errorState.ViewModel = this;
            ownerWindow.Dispatcher.Invoke(new Action(errorState.HandleError));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDocumentStatus(object c, Zenmetra.Controller.PrintController.DocumentStatusEventArgs d)
        {
            DocumentStatusHandler statusHandler = new DocumentStatusHandler();
            statusHandler.Args = d;
            statusHandler.ViewModel = this;
            ownerWindow.Dispatcher.Invoke(new Action(statusHandler.HandleStatus));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPrintEvent(object c, Zenmetra.Controller.PrintController.CNPrintEventArgs d)
        {
            PrintEventState eventState = new PrintEventState();
            eventState.PrintEventArgs = d;
            eventState.ViewModel = this;
            ownerWindow.Dispatcher.Invoke(new Action(eventState.RunPrintWorkflow));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetSendKDText(object text)
        {
            // From a worker thread the call is re-posted to the UI thread through ApplyText. On
            // the UI thread the caption is built directly, so SetSendKDText("取消打印") yields "取消操作
            // 取消打印", the value ResetPrintState checks for.
            SendKdTextState textState = new SendKdTextState();
            textState.text = text;
            textState.ViewModel = this;
            if (ownerWindow.Dispatcher.CheckAccess() == false)
            {
                ownerWindow.Dispatcher.Invoke(new Action(textState.ApplyText));
                return;
            }
            BtnCancelSendKDText = "取消操作 " + textState.text;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Run(Window win, UserDlyFormsInfo userDlyForms)
        {
            // batchState.count starts at zero, but Run counts with its own local variable, and
            // only that local drives the throttling below.
            BatchPrintState batchState = new BatchPrintState();
            batchState.userDlyForms = userDlyForms;
            batchState.ViewModel = this;
            batchState.Template = KDPrintTemplate.LoadFromFile(printTemplateFile.Filename);
            int count = 0;
            batchState.count = 0;
            while (pendingTrades.Count > 0)
            {
                try
                {
                    PrintTradeJob job = new PrintTradeJob();
                    job.BatchState = batchState;
                    // After a failure, the loop blocks here until ResetPrintState calls Set on
                    // completionSignal. While it waits, isCancelled cannot end the loop.
                    if (hasError)
                        completionSignal.WaitOne();
                    // A failed dequeue means another consumer emptied the queue after the Count
                    // check. The loop sleeps and re-tests Count instead of printing.
                    if (!pendingTrades.TryDequeue(out job.tradeInfo))
                    {
                        Thread.Sleep(500);
                    }
                    else
                    {
                        // For the two shop types read from resources, ReportStatus is started
                        // asynchronously and not awaited. PrintTrade then runs synchronously on
                        // the UI thread, so trades print one at a time in queue order.
                        if (job.tradeInfo.ShopType == (string)GetResourceString(92730) || job.tradeInfo.ShopType == (string)GetResourceString(130740))
                            new Action(job.ReportStatus).BeginInvoke(null, null);
                        ownerWindow.Dispatcher.Invoke(new Action(job.PrintTrade));
                        count++;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from one trade puts the batch into the waiting state: hasError
                    // is set and the signal is reset, so the next iteration blocks before
                    // dequeuing.
                    SetSendKDText("等待发件人取消打印操作");
                    hasError = true;
                    completionSignal.Reset();
                    MessageBox.Show(win, ex.Message, (string)GetResourceString(129454));
                }
                // The loop pauses 500 ms whenever the printed count is a multiple of five. After
                // the 5th, 10th, … trade it pauses, and it also pauses while the count is still 0,
                // as after an empty dequeue.
                if (count % 5 == 0)
                    Thread.Sleep(500);
                if (isCancelled)
                    break;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool HasPrintedBillNo(TradeInfo c, string d)
        {
            // The bill number is captured in a state object so Matches can filter this trade's
            // form entries against it.
            BillNoState billNoState = new BillNoState();
            billNoState.itemDlyBillNo = d;
            // With a string.Empty seed and no matching entries, Aggregate returns an empty string,
            // and Substring(1) below then throws. The first character of the joined list is always
            // dropped.
            string outTradeNo = tradesByForm[c.TradeId].Where(billNoState.Matches).Aggregate(string.Empty, FormatTradeLabel);
            // Only the bill number goes through EscapeSqlLiteral; the IN list is inserted as built
            // by FormatTradeLabel.
            string sql = string.Format("WHERE delivery_bill_no NOT IN ('{0}') AND out_trade_no IN({1})", EscapeSqlLiteral(billNoState.itemDlyBillNo), outTradeNo.Substring(1));
            return trade.ExistsDlyBillNo(sql);
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Backslashes are doubled first, then single quotes, so O'Neil becomes O''Neil. A null
            // value is returned as null.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string BuildDlyBillNo(TradeInfo tradeInfo)
        {
            try
            {
                UserDlyFormsInfo userForms = userFormsByBillNo[tradeInfo.DlyForm];
                string result = "";
                // Only forms with MdType 1 request a bill number; any other form, or a form
                // missing from the lookup result, returns the empty string.
                if (userForms != null && userForms.MdType == 1)
                {
                    // A trade already shipped, or with StateInt 3, 5 or 105, is skipped only when
                    // it already has a DlyBillNo.
                    if ((tradeInfo.ShipStatus == 1 || tradeInfo.StateInt == 3 || tradeInfo.StateInt == 5 || tradeInfo.StateInt == 105) && !string.IsNullOrEmpty(tradeInfo.DlyBillNo))
                        return result;
                    CainiaoWaybillApi.WaybillPrinter galdaNoer = new CainiaoWaybillApi.WaybillPrinter();
                    WaybillPrinting.WaybillPrinter tmsPrinter = new WaybillPrinting.WaybillPrinter();
                    List<TradeInfo> formTrades = tradesByForm[tradeInfo.TradeId];
                    // isGarrorenOrder chooses the TMS printer; otherwise the Cainiao API is called
                    // with includeDetails.
                    result = isGarrorenOrder ? tmsPrinter.PrintWaybill(tradeInfo, formTrades, userForms) : galdaNoer.ApplyCainiaoWaybillByForm(tradeInfo, formTrades, userForms, includeDetails);
                    // A merged trade joins its trade numbers with '#'. Each part found copies the
                    // bill number, mail-number position and package-centre fields from the merged
                    // trade; parts not found are skipped.
                    string[] tradeNos = tradeInfo.TradeNo.Split('#');
                    foreach (TradeInfo partTrade in tradeNos.Select(FindTradeByNo).Where(IsNotNull))
                    {
                        partTrade.DlyBillNo = tradeInfo.DlyBillNo;
                        partTrade.MailnoPosition = tradeInfo.MailnoPosition;
                        partTrade.PackageCenterCode = tradeInfo.PackageCenterCode;
                        partTrade.PackageCenterName = tradeInfo.PackageCenterName;
                    }
                }
                return result;
            }
            catch (Exception c)
            {
                Log.Error("TradeInfo-order" + c.Message);
                // On failure the exception message is returned in place of a bill result, so
                // callers get a string either way.
                return c.Message;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResetPrintState()
        {
            // ResetPrintState toggles. If the caption already shows the cancel-print text, it
            // switches to waiting and blocks Run; otherwise it sets that caption, clears hasError
            // and releases Run's WaitOne.
            if (BtnCancelSendKDText == "取消操作 取消打印")
            {
                SetSendKDText("等待发件人取消打印操作");
                hasError = true;
                completionSignal.Reset();
                return;
            }
            try
            {
                SetSendKDText("取消打印");
                hasError = false;
                completionSignal.Set();
            }
            catch
            {
                SetSendKDText("等待发件人取消打印操作");
                hasError = true;
                completionSignal.Reset();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleClose(Window c)
        {
            // When the user declines or nothing is printable, nothing changes and the window stays
            // open.
            if (!ConfirmPrintRemind(allSelectedTrades))
                return;
            SendFHEnabled = false;
            isPrintBusy = true;
            // Every selected trade is reported through NotifyTradeClosed, but only when hander is
            // set.
            if (hander != null)
                allSelectedTrades.ForEach(NotifyTradeClosed);
            if (!isGarrorenMode)
                c.Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ConfirmPrintRemind(List<TradeInfo> c)
        {
            if (isInitialized == false)
                isInitialized = true;
            var tradesByShop = DeliveryBills.DeliveryBillBuilder.GroupTradesByShop(c);
            if (tradesByShop == null)
                return false;
            // Configs and bill settings are reloaded on every call, so the dialog and report
            // printers see current values.
            appConfigs = appConfigService.GetModelList(null);
            var billSettings = new DeliveryBillSetting().GetList();
            if (DeliveryBills.DeliveryBillBuilder.HasMixedPageSizes(tradesByShop, billSettings))
            {
                // With mixed page sizes the user picks trades in a modal dialog. Only a non-empty
                // selection returns true.
                var UserOperation = new Zenmetra.Views.PrintRemaind(tradesByShop, appConfigs, billSettings, false);
                UserOperation.ShowDialog();
                printableTrades = UserOperation.ViewModel.hasPrintList;
                if (printableTrades != null && printableTrades.Count > 0)
                    return true;
            }
            else
            {
                // One ShopGroup instance is passed to every group printer, so changes
                // ExecuteReport makes to it carry into later groups. Each group is run
                // synchronously on the main window's dispatcher.
                ShopGroup shopGroup = new ShopGroup();
                shopGroup.key = string.Empty;
                shopGroup.tmp = null;
                shopGroup.shopInfo = null;
                foreach (var u in tradesByShop)
                {
                    ReportGroupPrinter groupPrinter = new ReportGroupPrinter();
                    groupPrinter.Group = shopGroup;
                    groupPrinter.Owner = this;
                    groupPrinter.templist = u;
                    ThreadStart printGroup = new ThreadStart(groupPrinter.ExecuteReport);
                    MainWindow.GetCurrentWindow().Dispatcher.Invoke(printGroup);
                }
                // Without mixed page sizes every trade passed in becomes printable, and the result
                // is true even when no group exists.
                printableTrades = c;
                return true;
            }
            return false;
        }
    }
}
