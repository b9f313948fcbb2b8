/*
 * Static one-line bridges for the print view model's other code. Each bridge takes its arguments
 * as object, casts them to the concrete type it needs and forwards to a single framework, library
 * or model member: a call, or a property get or set. It returns that member's result, if there is
 * one. Every bridge is marked NoInlining, so the JIT keeps each one as its own call frame. The
 * casts are the only checks: a wrong runtime type throws InvalidCastException, while null passes
 * any reference cast and then succeeds or fails according to the member called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Threading;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Helper;
using Zenmetra.Models;
using System.Windows;
using System.Collections;
using System.Threading.Tasks;
using System.Windows.Threading;
using Zenmetra.Views;
using Newtonsoft.Json;

namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object UnwrapValue(object key)
        {
            // Reads the configuration value stored under the key through the app config helper;
            // the key must be a string or null, and anything else fails the cast.
            return ConfigAccess.AppConfigHelper.ReadConfigValue((string)key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyText(object text)
        {
            // True for null as well as for an empty string, so a missing value and a blank one
            // look the same here; a non-string argument throws instead of returning false.
            return string.IsNullOrEmpty((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ParseInt(object text)
        {
            // Convert.ToInt32 turns null into 0 rather than throwing, so ParseInt(null) is 0 and
            // ParseInt("15") is 15; non-numeric text throws FormatException and a value beyond the
            // int range throws OverflowException.
            return System.Convert.ToInt32((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBridgedValue(object key, object value)
        {
            // Both arguments are cast to string, so a boxed int such as 3 fails the cast and has
            // to be passed as "3".
            ConfigAccess.AppConfigHelper.SaveConfig((string)key, (string)value);
        }

        /// <summary>
        /// Background threads do not keep the process alive, so a thread flagged true here ends
        /// when the last foreground thread exits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetThreadBackground(object thread, bool isBackground)
        {
            ((System.Threading.Thread)thread).IsBackground = isBackground;
        }

        /// <summary>
        /// A thread can be started only once; a second Start on the same thread throws
        /// ThreadStateException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartThread(object thread)
        {
            ((System.Threading.Thread)thread).Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadPrintView()
        {
            // Returns the result of the view's static GetInstance, exposed only as object.
            return Zenmetra.Views.PrintDlyAndInvoice.GetInstance();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckDispatcherAccess(object dispatcherObject)
        {
            // CheckAccess is true only when the current thread owns the object's dispatcher; false
            // means UI work has to be marshalled, for example through GetDispatcher and
            // InvokeOnDispatcher.
            return ((System.Windows.Threading.DispatcherObject)dispatcherObject).CheckAccess();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object format, object arg)
        {
            // Fills only {0}, so a format using {1} or higher throws FormatException; for example
            // "Trade {0}" with 7 gives "Trade 7".
            return string.Format((string)format, arg);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDispatcher(object dispatcherObject)
        {
            return ((System.Windows.Threading.DispatcherObject)dispatcherObject).Dispatcher;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeOnDispatcher(object dispatcher, object method, object args)
        {
            // Dispatcher.Invoke runs the delegate synchronously on the dispatcher's thread and
            // blocks the caller until it returns; args must be an object array matching the
            // delegate's parameters, and the delegate's return value comes back.
            return ((System.Windows.Threading.Dispatcher)dispatcher).Invoke((System.Delegate)method, (object[])args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTemplateFilename(object templateFile)
        {
            // The Filename read here is the kind of string LoadTemplateFromFile takes to produce a
            // KDPrintTemplate.
            return ((KDPrintTemplateFile)templateFile).Filename;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadTemplateFromFile(object fileName)
        {
            return KDPrintTemplate.LoadFromFile((string)fileName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombineDelegates(object first, object second)
        {
            // Delegate.Combine returns the other delegate when one is null and null when both are;
            // combining delegates of different types throws ArgumentException.
            return System.Delegate.Combine((System.Delegate)first, (System.Delegate)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopType(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ShopType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object first, object second)
        {
            // string.Equals is ordinal and case-sensitive here; a null first argument throws
            // NullReferenceException, while a null second one just gives false.
            return ((string)first).Equals((string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object BeginInvokeAction(object action, object callback, object state)
        {
            // Hands the callback and state to the action's BeginInvoke and returns the
            // IAsyncResult it produces.
            return ((System.Action)action).BeginInvoke((System.AsyncCallback)callback, state);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ProcessTrade(object printer, object trade)
        {
            ((LabelPrinting.LabelPrinter)printer).PrintTrade((Zenmetra.Models.TradeInfo)trade);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SleepThread(int milliseconds)
        {
            // Blocks the calling thread for the given number of milliseconds; 0 only gives up the
            // rest of the time slice, -1 waits forever, and any other negative value throws.
            System.Threading.Thread.Sleep(milliseconds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ResetEvent(object waitHandle)
        {
            // Reset puts the event into the non-signalled state, so a later WaitForHandle blocks
            // until SetEvent; it returns true on success.
            return ((System.Threading.EventWaitHandle)waitHandle).Reset();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object exception)
        {
            // Only the message text comes back, without the inner exception or the stack trace.
            return ((System.Exception)exception).Message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Windows.MessageBoxResult ShowMessageWithOwner(object owner, object message, object caption)
        {
            return Dialogs.MessageBoxHelper.ShowMessage(owner, message, caption);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool WaitForHandle(object waitHandle)
        {
            // WaitOne without a timeout blocks for as long as it takes until the handle is
            // signalled, for example by SetEvent on the same event.
            return ((System.Threading.WaitHandle)waitHandle).WaitOne();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTradeQueueCount(object queue)
        {
            // ConcurrentQueue.Count is a point-in-time value; other threads may enqueue or dequeue
            // right after it is read.
            return ((System.Collections.Concurrent.ConcurrentQueue<Zenmetra.Models.TradeInfo>)queue).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTradeId(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).TradeId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringFrom(object text, int startIndex)
        {
            // Keeps everything from startIndex on, so ("AB123", 2) gives "123"; a startIndex equal
            // to the length gives an empty string, and a larger or negative one throws
            // ArgumentOutOfRangeException.
            return ((string)text).Substring(startIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatTemplate(object format, object arg0, object arg1)
        {
            // Fills {0} and {1}; for example "{0}-{1}" with 5 and "X" gives "5-X".
            return string.Format((string)format, arg0, arg1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool BillNoExists(object trade, object billNo)
        {
            // The first argument here is the BLL Trade object, not the TradeInfo model the other
            // trade bridges take; the result is whatever ExistsDlyBillNo reports for the bill
            // number.
            return ((Zenmetra.BLL.Trade)trade).ExistsDlyBillNo((string)billNo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDlyForm(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).DlyForm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetMdType(object dlyForm)
        {
            // Takes a UserDlyFormsInfo, not a TradeInfo, and reads its MdType.
            return ((Zenmetra.Models.UserDlyFormsInfo)dlyForm).MdType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetShipStatus(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ShipStatus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetState(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).StateInt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDlyBillNo(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).DlyBillNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDlyByName(object userDlyForms, object name)
        {
            // The first argument is the BLL UserDlyForms object, which does the lookup by name.
            return ((Zenmetra.BLL.UserDlyForms)userDlyForms).GetDlyByName((string)name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCnTemplateForms(object templateName)
        {
            return Zenmetra.Helper.CNTemplateHelper.GetDlyFormsInfoToCNTemplate((string)templateName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AdvanceEnumerator(object enumerator)
        {
            // MoveNext has to be called before the first Current is read; false means the
            // enumerator has passed the end, and a disposable enumerator can then go to
            // DisposeObject.
            return ((System.Collections.IEnumerator)enumerator).MoveNext();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object disposable)
        {
            ((System.IDisposable)disposable).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTradeListCount(object trades)
        {
            // Counts a List<TradeInfo> only; any other collection, even one holding the same
            // items, fails the cast.
            return ((System.Collections.Generic.List<Zenmetra.Models.TradeInfo>)trades).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDlyBillNo(object trade, object billNo)
        {
            ((Zenmetra.Models.TradeInfo)trade).DlyBillNo = (string)billNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTradeNo(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).TradeNo;
        }

        /// <summary>
        /// The log must be a log4net ILog, such as one from GetLogger; whether the message is
        /// written depends on the level configured for that logger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogInfo(object log, object message)
        {
            ((log4net.ILog)log).Info(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDlyCorpTbCode(object dlyForm)
        {
            return ((Zenmetra.Models.UserDlyFormsInfo)dlyForm).DlyCorpTBCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSharedContext()
        {
            // Returns the shop loader's login info as object.
            return LoginSupport.ShopLoader.GetLoginInfo();
        }

        /// <summary>
        /// Task.Start works only on a task that was created but not started; starting a running,
        /// finished or already-scheduled task throws InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartTask(object task)
        {
            ((System.Threading.Tasks.Task)task).Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long ComputeMatchScore(object first, object second, object third)
        {
            // The three arguments reach the waybill printer's static GetRealUserId uncast, and its
            // long result is returned.
            return CainiaoWaybillApi.WaybillPrinter.GetRealUserId(first, second, third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetSellerId(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).SellerId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MatchDlyForm(object printer, object trade, object dlyForm, long userId)
        {
            // Calls PrintWlbWaybill on the waybill printer with the trade, the form and the user
            // id, and returns its bool; the id can come from ComputeMatchScore or GetSellerId.
            return ((CainiaoWaybillApi.WaybillPrinter)printer).PrintWlbWaybill((Zenmetra.Models.TradeInfo)trade, (Zenmetra.Models.UserDlyFormsInfo)dlyForm, userId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitText(object text, object separators)
        {
            // Split keeps empty entries, so "a,,b" split on ',' gives "a", "" and "b"; a null or
            // empty separator array splits on whitespace.
            return ((string)text).Split((char[])separators);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMailnoPosition(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).MailnoPosition;
        }

        /// <summary>
        /// This setter and the PackageCenterCode and PackageCenterName setters below take only a
        /// string or null; any other type fails the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMailnoPosition(object trade, object position)
        {
            ((Zenmetra.Models.TradeInfo)trade).MailnoPosition = (string)position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPackageCenterCode(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).PackageCenterCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPackageCenterCode(object trade, object code)
        {
            ((Zenmetra.Models.TradeInfo)trade).PackageCenterCode = (string)code;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPackageCenterName(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).PackageCenterName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPackageCenterName(object trade, object name)
        {
            ((Zenmetra.Models.TradeInfo)trade).PackageCenterName = (string)name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatText(object first, object second)
        {
            // Null is treated as empty here, so (null, "x") gives "x".
            return string.Concat((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogError(object log, object message)
        {
            ((log4net.ILog)log).Error(message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SetEvent(object waitHandle)
        {
            // Set signals the event and releases a thread blocked in WaitForHandle; an auto-reset
            // event lets one waiter through, and a manual-reset one stays open until ResetEvent.
            return ((System.Threading.EventWaitHandle)waitHandle).Set();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEditorText(object editor)
        {
            // Reading accepts any DevExpress TextEditBase, while SetSelectionStart below needs the
            // narrower TextEdit.
            return ((DevExpress.Xpf.Editors.TextEditBase)editor).Text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetEditorText(object editor, object text)
        {
            ((DevExpress.Xpf.Editors.TextEditBase)editor).Text = (string)text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FocusElement(object element)
        {
            // Focus returns false when the element cannot take keyboard focus, for example when it
            // is hidden or disabled.
            return ((System.Windows.UIElement)element).Focus();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTextLength(object text)
        {
            // A null string throws NullReferenceException rather than giving 0; passing this
            // length to SetSelectionStart puts the caret after the last character.
            return ((string)text).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSelectionStart(object editor, int start)
        {
            ((DevExpress.Xpf.Editors.TextEdit)editor).SelectionStart = start;
        }

        /// <summary>
        /// Window.Close first raises Closing, where a handler can keep the window open through
        /// SetCancel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseWindow(object window)
        {
            ((System.Windows.Window)window).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Windows.MessageBoxResult ShowMessageBox(object message)
        {
            return Dialogs.MessageBoxHelper.ShowMessage(message);
        }

        /// <summary>
        /// Close releases the handle; any later ResetEvent, SetEvent or WaitForHandle on it throws
        /// ObjectDisposedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseWaitHandle(object waitHandle)
        {
            ((System.Threading.WaitHandle)waitHandle).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Windows.MessageBoxResult ShowMessageWithOptions(object message, object caption, System.Windows.MessageBoxButton buttons, System.Windows.MessageBoxImage icon)
        {
            return Dialogs.MessageBoxHelper.ShowMessage(message, caption, buttons, icon);
        }

        /// <summary>
        /// Setting Cancel to true in a Closing handler keeps the window open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCancel(object eventArgs, bool cancel)
        {
            ((System.ComponentModel.CancelEventArgs)eventArgs).Cancel = cancel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetDictionaryCount(object dictionary)
        {
            // Both count bridges cast to one exact generic dictionary type, so a dictionary with
            // other key or value types throws InvalidCastException.
            return ((System.Collections.Generic.Dictionary<int, string>)dictionary).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetGroupedTradeCount(object dictionary)
        {
            return ((System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Zenmetra.Models.TradeInfo>>)dictionary).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTemplateName(object templateFile)
        {
            return ((KDPrintTemplateFile)templateFile).Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDlyForm(object trade, object dlyForm)
        {
            ((Zenmetra.Models.TradeInfo)trade).DlyForm = (string)dlyForm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDlyBillStatus(object trade, int status)
        {
            ((Zenmetra.Models.TradeInfo)trade).DlyBillStatus = status;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThree(object first, object second, object third)
        {
            // The object overload turns each argument into text and treats null as empty, so ("A",
            // null, 5) gives "A5".
            return string.Concat(first, second, third);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResetSession()
        {
            // Calls Startup.Initializer.Warmup and returns nothing.
            Startup.Initializer.Warmup();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentMethod()
        {
            // GetCurrentMethod runs inside this bridge, and NoInlining keeps the bridge a real
            // frame, so the result is this bridge's own MethodBase, not the caller's;
            // GetDeclaringType on it then gives PrintDlyAndInvoiceViewModel.
            return System.Reflection.MethodBase.GetCurrentMethod();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Type GetDeclaringType(object member)
        {
            // Chained as GetLogger(GetDeclaringType(GetCurrentMethod())), this yields a log4net
            // logger named after the view model type.
            return ((System.Reflection.MemberInfo)member).DeclaringType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLogger(System.Type type)
        {
            // log4net names the logger after the type's full name and returns the same logger
            // instance for repeated calls with that type.
            return log4net.LogManager.GetLogger(type);
        }

        private sealed partial class PrintWorker
        {
            /// <summary>
            /// Public field with no initializer, so it stays null until a view model is assigned to
            /// it.
            /// </summary>
            public PrintDlyAndInvoiceViewModel ViewModel;
            /// <summary>
            /// Window reference, also null until assigned; as a DispatcherObject it fits
            /// CheckDispatcherAccess, GetDispatcher and CloseWindow.
            /// </summary>
            public System.Windows.Window win;
        }
    }
}
