/*
 * Prints delivery bills for the selected trades and tracks the state of sending them.
 * PrintCommandExecute calls PrintTradesWithDialog, which groups the trades by shop. If page sizes
 * are mixed, it hands the groups to a PrintRemaind dialog; otherwise it runs one GroupEntryClosure
 * per group on the main window's dispatcher. It then reports the result in TxtMsg and passes
 * PrintedTrades to hander with 1. ChangeKDStatus, SendKdAndSignal and RequestCancel share
 * SendCompleteSignal, SendFailed and the send-button text. WindowClosing hands the trades of
 * groups that have an entry in BillTexts to hander with 0.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Runs once for the type, so Logger and the three BLL objects are shared by every
        /// instance.
        /// </summary>
        static PrintDlyAndInvoiceViewModel()
        {
            Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            TradeBll = new Trade();
            DlyBillNoBll = new DzmdDlyBillNo();
            UserDlyFormsBll = new UserDlyForms();
        }

        #region Methods
        /// <summary>
        /// 状态切换
        /// </summary>
        public void ChangeKDStatus(TradeInfo row, bool printCancel)
        {
            // The closure carries the row and this view model, so PrintRow can run later on the
            // print view's dispatcher.
            var alm = new PrintRowClosure();
            alm.row = row;
            alm.viewModel = this;
            // A cancelled print dispatches nothing: it marks the send as failed, resets the
            // signal, lowers PendingSendCount by one and shows text 129442.
            if (printCancel)
            {
                SendFailed = true;
                ResetEvent(SendCompleteSignal);
                PendingSendCount--;
                SetSendKDText(GetResourceString(129442));
                return;
            }
            try
            {
                ThreadStart ths = new ThreadStart(alm.PrintRow);
                InvokeOnDispatcher(GetDispatcher(LoadPrintView()), ths, new object[0]);
            }
            catch (Exception ex)
            {
                // An exception thrown by the dispatch call is shown through ErrorDisplayClosure,
                // on the same print view dispatcher.
                var errorDisplay = new ErrorDisplayClosure();
                errorDisplay.printContext = alm;
                errorDisplay.exception = ex;
                ThreadStart start = new ThreadStart(errorDisplay.ShowError);
                InvokeOnDispatcher(GetDispatcher(LoadPrintView()), start, new object[0]);
            }
        }

        private void SendKdAndSignal()
        {
            // Works as a toggle on the button text. The first call switches the text to 129410 and
            // sets the signal. A second call sees 129410 and takes the failed branch, which shows
            // 129442 and resets the signal.
            if (!StringEquals(BtnCancelSendKDText, GetResourceString(129410)))
            {
                try
                {
                    SetSendKDText(GetResourceString(129410));
                    SendFailed = false;
                    SetEvent(SendCompleteSignal);
                }
                catch
                {
                    SetSendKDText(GetResourceString(129442));
                    SendFailed = true;
                    ResetEvent(SendCompleteSignal);
                }
            }
            else
            {
                SetSendKDText(GetResourceString(129442));
                SendFailed = true;
                ResetEvent(SendCompleteSignal);
            }
        }

        private void PrintCommandExecute(Window win)
        {
            // Nothing below runs when no trades were printed or the grouping returned null.
            if (!PrintTradesWithDialog(SelectedTrades))
            {
                return;
            }
            SendFHEnabled = false;
            IsPrinted = true;
            // The dialog path can print only some trades. For example, 3 of 5 printed appends
            // message 291626, and equal counts append 291574.
            if (GetTradeListCount(PrintedTrades) != GetTradeListCount(SelectedTrades))
            {
                SetEditorText(TxtMsg, ConcatText(GetEditorText(TxtMsg), GetResourceString(291626)));
            }
            else
            {
                SetEditorText(TxtMsg, ConcatText(GetEditorText(TxtMsg), GetResourceString(291574)));
            }
            if (IsBusy)
            {
                SetEditorText(TxtMsg, ConcatText(GetEditorText(TxtMsg), GetResourceString(291682)));
            }
            FocusElement(TxtMsg);
            // Puts the caret after the last character, so the newest message is visible.
            SetSelectionStart(TxtMsg, GetTextLength(GetEditorText(TxtMsg)));
            if (hander != null)
            {
                hander.Invoke(PrintedTrades, 1);
            }
            // The window stays open while IsBusy is true.
            if (!IsBusy)
            {
                CloseWindow(win);
            }
        }

        private bool PrintTradesWithDialog(List<TradeInfo> dataList)
        {
            if (!IsInitialized)
            {
                IsInitialized = true;
            }
            var dictTrade = DeliveryBills.DeliveryBillBuilder.GroupTradesByShop(dataList);
            // A null grouping returns false and leaves PrintedTrades unchanged.
            if (dictTrade == null)
            {
                return false;
            }
            // AppConfigs is reloaded on every call, before the dialog or the group closures use
            // it.
            AppConfigs = appCfgBLL.GetModelList(null);
            List<DeliveryBillSettingInfo> preSettings = new Zenmetra.BLL.DeliveryBillSetting().GetList();
            if (DeliveryBills.DeliveryBillBuilder.HasMixedPageSizes(dictTrade, preSettings))
            {
                // The modal dialog decides what gets printed; the result is true only if its
                // hasPrintList is non-empty.
                var remind = new PrintRemaind(dictTrade, AppConfigs, preSettings, false);
                remind.ShowDialog();
                PrintedTrades = remind.ViewModel.hasPrintList;
                if (PrintedTrades != null && PrintedTrades.Count > 0)
                {
                    return true;
                }
                return false;
            }
            // Every group closure gets this one PrintContext, so what one group stores in it is
            // seen by the next.
            var context = new PrintContext();
            context.key = string.Empty;
            context.tmp = null;
            context.shopInfo = null;
            foreach (var templist in dictTrade)
            {
                var entry = new GroupEntryClosure();
                entry.Batch = context;
                entry.Owner = this;
                entry.templist = templist;
                ThreadStart ths = new ThreadStart(entry.RunPrint);
                // Dispatcher.Invoke is synchronous, so the groups print one at a time in
                // dictionary order.
                MainWindow.GetInstance().Dispatcher.Invoke(ths, new object[0]);
            }
            // On this path PrintedTrades is the whole input list, so PrintCommandExecute finds the
            // counts equal.
            PrintedTrades = dataList;
            return true;
        }

        protected override void CloseCommandExecute(Window win)
        {
            // Only a reprint that has already printed closes here; every other case just shows
            // messages.
            if (IsPrinted && reprint)
            {
                CloseWindow(win);
                return;
            }
            // When not a reprint, not designed and not printed, both messages are shown, one after
            // the other.
            if (!reprint && !_printDesigned)
            {
                ShowMessageBox(GetResourceString(129650));
            }
            if (!IsPrinted)
            {
                ShowMessageBox(GetResourceString(129694));
            }
        }

        private void RequestCancel()
        {
            IsCancelRequested = true;
            // The flag is set before the wait handle is closed.
            CloseWaitHandle(SendCompleteSignal);
        }

        private ConcurrentQueue<TradeInfo> BuildTradeQueue(List<TradeInfo> dataList, bool merge, int mode)
        {
            var queue = new ConcurrentQueue<TradeInfo>();
            // MergeTrades also fills tradesByGroup through its out parameter, and WindowClosing
            // reads it later.
            List<TradeInfo> merged = Filtering.TradeMerger.MergeTrades(dataList, merge, mode, AppConfigs, IncludeInvoices, out tradesByGroup);
            foreach (var trade in merged)
            {
                queue.Enqueue(trade);
            }
            return queue;
        }

        public void WindowClosing(Window win, CancelEventArgs e)
        {
            // In a reprint, closing goes ahead without a prompt when not busy or already printed.
            if (reprint)
            {
                if (!IsBusy || IsPrinted)
                {
                    return;
                }
                // Answering OK cancels the close, so the window stays open.
                if (ShowMessageWithOptions(GetResourceString(129694), GetResourceString(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    SetCancel(e, true);
                }
                return;
            }
            // Outside a reprint the user is always asked, and OK keeps the window open.
            if (ShowMessageWithOptions(GetResourceString(129650), GetResourceString(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                SetCancel(e, true);
                return;
            }
            // With no queued trades, no bill texts, or no groups, there is nothing to hand back.
            if (GetTradeQueueCount(_queueTrade) <= 0 || GetDictionaryCount(BillTexts) <= 0 || tradesByGroup == null || GetGroupedTradeCount(tradesByGroup) <= 0)
            {
                return;
            }
            List<TradeInfo> list = new List<TradeInfo>();
            foreach (int key in BillTexts.Keys)
            {
                //实质取出已经打印打成功的订单
                if (tradesByGroup.ContainsKey(key))
                {
                    list.AddRange(tradesByGroup[key]);
                }
            }
            // Falls back to an empty template name when m_KdFile is null.
            string templateName = m_KdFile != null ? (string)GetTemplateName(m_KdFile) : "";
            foreach (var trade in list)
            {
                // Each trade is stamped with the template name and bill status 1 before the list
                // goes to hander with 0.
                SetDlyForm(trade, templateName);
                SetDlyBillStatus(trade, 1);
            }
            if (this.hander == null)
            {
                return;
            }
            this.hander.Invoke(list, 0);
        }

        private static string GetStringProperty(object text, object trade)
        {
            // Joins the text, resource 20680 and the trade's id.
            return (string)ConcatThree(text, GetResourceString(20680), GetTradeId(trade));
        }

        private static string SelectTradeNo(object trade)
        {
            return (string)GetTradeNo(trade);
        }

        private TradeInfo FindTradeByNo(string tradeNo)
        {
            // Returns the first selected trade whose number matches, or null when none does.
            var filter = new TradeNoFilter();
            filter.tradeNo = tradeNo;
            return SelectedTrades.FirstOrDefault(filter.MatchesTradeNo);
        }

        private static bool IsNotNull(object value)
        {
            return value != null;
        }

        internal static string GetResourceString(int id)
        {
            // Looks up localized text by numeric id; the many ids above all resolve through here.
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// The casts throw InvalidCastException if target is not this view model or the name is not
        /// a string.
        /// </summary>
        internal static void RaisePropertyChangedOn(object target, object propertyName)
        {
            ((PrintDlyAndInvoiceViewModel)target).RaisePropertyChanged((string)propertyName);
        }

        internal static bool IsTextDifferent(object first, object second)
        {
            // Compares the string values, so two nulls count as equal.
            return (string)first != (string)second;
        }

        internal static void SetTitle(object viewModel, object title)
        {
            ((ZenmetraViewModel)viewModel).Title = (string)title;
        }

        internal static int GetCount(object dictTrade)
        {
            // Expects the shop grouping dictionary; any other type fails the cast.
            return ((Dictionary<string, List<TradeInfo>>)dictTrade).Count;
        }
        #endregion
    }
}
