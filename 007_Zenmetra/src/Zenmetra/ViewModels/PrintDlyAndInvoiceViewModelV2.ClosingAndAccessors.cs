/*
 * Handles closing the print view model and supplies a set of small static helpers.
 * CloseCommandExecute closes the window only when both isPrintBusy and isAutoInvoice are true.
 * WindowClosing runs as the window closes and hands each stored trade under a form id in formNames
 * back through the hander callback with type 0, while NotifyTradeClosed reports a single trade
 * with type 1. The two queue builders turn a merged trade list into a ConcurrentQueue in list
 * order, and RequestStop raises isCancelled and closes completionSignal. Most remaining members
 * take object arguments, cast each to one concrete type and make one member access or library
 * call, so a wrong argument type fails with InvalidCastException.
 */
using DevExpress.Mvvm;
using Gma.QrCodeNet.Encoding;
using Newtonsoft.Json.Linq;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;
namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModelV2 : ZenmetraViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CloseCommandExecute(Window win)
        {
            // The window closes only when both flags are true; if either is false it stays open
            // and the checks below say which flag blocked it.
            bool canClose = isPrintBusy && isAutoInvoice;
            if (canClose)
            {
                CloseWindow(win);
                return;
            }

            // When both flags are false, both messages appear in turn, this one first.
            if (!isAutoInvoice)
            {
                ShowMessageText(GetResourceString(129650));
            }

            if (!isPrintBusy)
            {
                ShowMessageText(GetResourceString(129694));
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RequestStop()
        {
            // The flag is set before the handle is closed; after Close, any later WaitOne, Set or
            // Reset on completionSignal, including through WaitForSignal, SignalEvent or
            // ResetSignal, throws ObjectDisposedException.
            isCancelled = true;
            completionSignal.Close();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private ConcurrentQueue<TradeInfo> QueueFilteredTrades(List<TradeInfo> trades, bool option, int mode)
        {
            ConcurrentQueue<TradeInfo> queue = new ConcurrentQueue<TradeInfo>();
            // MergeGroupedTrades does the merging and also reads appConfigs, regenerateOldMode and
            // tradesByForm from instance state, so those must be set before this runs; this method
            // differs from QueueUnfilteredTrades only in which merge it calls.
            List<TradeInfo> merged = Filtering.TradeMerger.MergeGroupedTrades(trades, option, mode, appConfigs, regenerateOldMode, tradesByForm);
            // Enqueuing in list order makes the first merged trade the first one dequeued.
            foreach (TradeInfo item in merged)
            {
                queue.Enqueue(item);
            }

            return queue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ConcurrentQueue<TradeInfo> QueueUnfilteredTrades(List<TradeInfo> trades, bool option, int mode)
        {
            ConcurrentQueue<TradeInfo> queue = new ConcurrentQueue<TradeInfo>();
            // MergeTradesPerTrade takes the same inputs as the grouped merge; only the merge rule
            // differs.
            List<TradeInfo> merged = Filtering.TradeMerger.MergeTradesPerTrade(trades, option, mode, appConfigs, regenerateOldMode, tradesByForm);
            foreach (TradeInfo item in merged)
            {
                queue.Enqueue(item);
            }

            return queue;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WindowClosing(Window win, CancelEventArgs e)
        {
            bool isEmpty;
            // Nothing is handed back when there are no pending trades, no form names, no trade
            // map, or an empty map; the null test comes before the Count read so a null map does
            // not throw.
            if (pendingTrades.Count <= 0 || formNames.Count <= 0 || tradesByForm == null)
            {
                isEmpty = true;
            }
            else
            {
                isEmpty = tradesByForm.Count <= 0;
            }

            if (isEmpty)
            {
                // Neither this return nor the path below sets e.Cancel, so this handler never
                // stops the window from closing.
                return;
            }

            List<TradeInfo> trades = new List<TradeInfo>();
            // Trades are gathered in formNames key order, and form ids absent from tradesByForm
            // are skipped; for example, keys 3 and 5 with a map holding 3 (two trades) and 7 yield
            // just those two trades, and the trades under 7 are never reported.
            foreach (int formId in formNames.Keys)
            {
                if (tradesByForm.ContainsKey(formId))
                {
                    trades.AddRange(tradesByForm[formId]);
                }
            }

            string dlyForm = "";
            foreach (TradeInfo item in trades)
            {
                // Each gathered trade has DlyForm cleared and DlyBillStatus set to 1 before the
                // callback sees it; with no hander attached, the trades are still changed but
                // nobody is notified.
                item.DlyForm = dlyForm;
                item.DlyBillStatus = 1;
                if (hander != null)
                {
                    // Type 0 marks this bulk hand-back on close; NotifyTradeClosed sends type 1
                    // for a single trade.
                    hander(item, 0);
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string FormatTradeLabel(object prefix, object tradeInfo)
        {
            // Joins the prefix, a resource text and the numeric TradeId; ConcatThree uses
            // string.Concat over objects, so the int is turned into text and a null prefix counts
            // as empty.
            return (string)ConcatThree(prefix, GetResourceString(20680), GetTradeId(tradeInfo));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private TradeInfo FindTradeByNo(string tradeNo)
        {
            // Matching is left to TradeNoFilter.Matches with the captured trade number;
            // FirstOrDefault returns the first match in selectedTrades order, or null when none
            // match.
            PrintDlyAndInvoiceViewModelV2.TradeNoFilter filter = new PrintDlyAndInvoiceViewModelV2.TradeNoFilter();
            filter.tradeNo = tradeNo;
            return selectedTrades.FirstOrDefault(filter.Matches);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsNotNull(object value)
        {
            return value != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotifyTradeClosed(TradeInfo tradeInfo)
        {
            // Unlike WindowClosing, this calls the handler without a null check.
            hander(tradeInfo, 1);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static PrintDlyAndInvoiceViewModelV2()
        {
            // Runs once, before the type is first used; the logger is named after this class, and
            // the three business objects are static, so all instances of the view model share
            // them.
            Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
            dlyCorp = new Zenmetra.BLL.DlyCorp();
            trade = new Trade();
            userDlyFormsBll = new UserDlyForms();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsStringNotEqual(object left, object right)
        {
            // The string operator compares contents and accepts nulls, so two nulls count as equal
            // and a null left side does not throw.
            return (string)left != (string)right;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceString(int id)
        {
            // Each resource text used in this class is fetched through this lookup by numeric id.
            return Resources2.ResourceLookup.GetString2(id);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RaisePropertyChangedCall(object viewModel, object propertyName)
        {
            ((BindableBase)viewModel).RaisePropertyChanged((string)propertyName);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTitle(object viewModel, object title)
        {
            ((ZenmetraViewModel)viewModel).Title = (string)title;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetDictionaryCount(object dictionary)
        {
            // Each count helper casts to one exact dictionary type: this one needs string keys
            // with trade lists, GetFormNameCount int-to-string and GetTradesByFormCount
            // int-to-trade-list.
            return ((Dictionary<string, List<TradeInfo>>)dictionary).Count;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetThreadBackground(object thread, bool isBackground)
        {
            ((Thread)thread).IsBackground = isBackground;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartThread(object thread)
        {
            ((Thread)thread).Start();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDispatcher(object dispatcherObject)
        {
            return ((DispatcherObject)dispatcherObject).Dispatcher;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeOnDispatcher(object dispatcher, object method, object args)
        {
            // Dispatcher.Invoke runs the delegate on the dispatcher's thread and blocks the caller
            // until it returns, then passes back its result; args must be an object array.
            return ((Dispatcher)dispatcher).Invoke((Delegate)method, (object[])args);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasDispatcherAccess(object dispatcherObject)
        {
            // CheckAccess is true only on the thread that owns the object, which tells a caller
            // whether it may touch the object directly or must go through InvokeOnDispatcher.
            return ((DispatcherObject)dispatcherObject).CheckAccess();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatString(object format, object arg)
        {
            // string.Format throws FormatException if the format names an argument index beyond
            // the one given here, such as {1}.
            return string.Format((string)format, arg);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTemplateFilename(object templateFile)
        {
            return ((KDPrintTemplateFile)templateFile).Filename;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadPrintTemplate(object fileName)
        {
            // A KDPrintTemplateFile's Filename, read through GetTemplateFilename, can be passed
            // here to load that template.
            return KDPrintTemplate.LoadFromFile((string)fileName);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool WaitForSignal(object waitHandle)
        {
            // WaitOne has no timeout, so the caller blocks until another thread signals the
            // handle, for example through SignalEvent.
            return ((WaitHandle)waitHandle).WaitOne();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopType(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).ShopType;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsStringEqual(object left, object right)
        {
            // Equals is called on the left value, so a null left throws NullReferenceException,
            // while a null right simply gives false.
            return ((string)left).Equals((string)right);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeAction(object action, object callback, object state)
        {
            // BeginInvoke starts the action on a thread-pool thread and returns an IAsyncResult at
            // once; the callback, if one is given, runs when the action ends.
            return ((Action)action).BeginInvoke((AsyncCallback)callback, state);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SleepThread(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ResetSignal(object waitHandle)
        {
            // Reset returns the event to unsignaled so the next WaitForSignal blocks again; Reset
            // and Set both return true on success.
            return ((EventWaitHandle)waitHandle).Reset();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessageBox(object message, object caption, object button)
        {
            return Dialogs.MessageBoxHelper.ShowMessage(message, caption, button);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetQueueCount(object queue)
        {
            return ((ConcurrentQueue<TradeInfo>)queue).Count;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTradeId(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).TradeId;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringFrom(object text, int startIndex)
        {
            // Substring keeps the text from startIndex to the end: "ABC" with 1 gives "BC", a
            // start equal to the length gives no characters, and a larger start throws
            // ArgumentOutOfRangeException.
            return ((string)text).Substring(startIndex);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatStringWithArgs(object format, object arg0, object arg1)
        {
            return string.Format((string)format, arg0, arg1);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TradeExistsDlyBillNo(object tradeBll, object dlyBillNo)
        {
            // Asks the Trade business object whether the given DlyBillNo is already present; the
            // lookup itself happens inside Trade.
            return ((Trade)tradeBll).ExistsDlyBillNo((string)dlyBillNo);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDlyForm(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).DlyForm;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetMdType(object dlyForm)
        {
            return ((UserDlyFormsInfo)dlyForm).MdType;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetShipStatus(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).ShipStatus;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStateInt(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).StateInt;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDlyBillNo(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).DlyBillNo;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyString(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTradeNo(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).TradeNo;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitString(object text, object separators)
        {
            // Split breaks at any one of the separator characters and keeps empty pieces: "a,,b"
            // split on ',' gives three parts, the middle one empty.
            return ((string)text).Split((char[])separators);
        }


        /// <summary>
        /// The setters cast value to string, so a non-string value throws InvalidCastException
        /// while null is stored as null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDlyBillNo(object tradeInfo, object value)
        {
            ((TradeInfo)tradeInfo).DlyBillNo = (string)value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMailnoPosition(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).MailnoPosition;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMailnoPosition(object tradeInfo, object value)
        {
            ((TradeInfo)tradeInfo).MailnoPosition = (string)value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPackageCenterCode(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).PackageCenterCode;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPackageCenterCode(object tradeInfo, object value)
        {
            ((TradeInfo)tradeInfo).PackageCenterCode = (string)value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPackageCenterName(object tradeInfo)
        {
            return ((TradeInfo)tradeInfo).PackageCenterName;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPackageCenterName(object tradeInfo, object value)
        {
            ((TradeInfo)tradeInfo).PackageCenterName = (string)value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNextEnumerator(object enumerator)
        {
            // Together with DisposeEnumerator, this lets a caller walk an enumerator held only as
            // object.
            return ((IEnumerator)enumerator).MoveNext();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeEnumerator(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second)
        {
            // string.Concat treats a null string as empty, so a single null part still returns the
            // other part.
            return string.Concat((string)first, (string)second);
        }


        /// <summary>
        /// log4net's Error takes the message as an object and records it at error level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogError(object logger, object message)
        {
            ((ILog)logger).Error(message);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SignalEvent(object waitHandle)
        {
            return ((EventWaitHandle)waitHandle).Set();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseWindow(object window)
        {
            ((Window)window).Close();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessageText(object message)
        {
            // Unlike ShowMessageBox, this passes only the message and uses the helper's
            // one-argument overload.
            return Dialogs.MessageBoxHelper.ShowMessage(message);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseWaitHandle(object waitHandle)
        {
            ((WaitHandle)waitHandle).Close();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetFormNameCount(object dictionary)
        {
            return ((Dictionary<int, string>)dictionary).Count;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTradesByFormCount(object dictionary)
        {
            return ((Dictionary<int, List<TradeInfo>>)dictionary).Count;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDlyForm(object tradeInfo, object value)
        {
            ((TradeInfo)tradeInfo).DlyForm = (string)value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDlyBillStatus(object tradeInfo, int status)
        {
            ((TradeInfo)tradeInfo).DlyBillStatus = status;
        }


        /// <summary>
        /// Calls a ClosePrintDlyAndInvoiceV2EventHandler with a trade and a type code; in this
        /// file, WindowClosing uses 0 and NotifyTradeClosed uses 1 for that code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeCloseHandler(object handler, object tradeInfo, int type)
        {
            ((ClosePrintDlyAndInvoiceV2EventHandler)handler).Invoke((TradeInfo)tradeInfo, type);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThree(object first, object second, object third)
        {
            // The object overload of string.Concat calls ToString on each argument and treats null
            // as empty, so a number such as a TradeId can be passed directly.
            return string.Concat(first, second, third);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentMethodBase()
        {
            // GetCurrentMethod reports the method it is written in, so this returns this helper's
            // own MethodBase rather than the caller's; NoInlining keeps the helper as its own
            // frame.
            return MethodBase.GetCurrentMethod();
        }
    }
}
