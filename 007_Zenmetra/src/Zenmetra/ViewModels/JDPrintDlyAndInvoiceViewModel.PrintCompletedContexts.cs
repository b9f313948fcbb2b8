/*
 * Nested helper classes of the view model that react to print events for trade records. The two
 * print contexts find the PrintMessage entry whose TradeNo matches the event's trade, write
 * localized result text to that entry and to StatusMsg, and, on the main path, pass the outcome to
 * ChangeKDStatus. PrintingNoticeContext records a group key once per TradeId, updates print
 * numbers for the trades grouped under that id and hands them to the hander delegate.
 * PrintFailureContext stops work and shows the failure. Each context reads only the fields its
 * creator sets, so ViewModel, PrintArgs or row, ParentSaver and Failure must be assigned before
 * its method runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Zenmetra.ViewModels {
    public partial class JDPrintDlyAndInvoiceViewModel : ZenmetraViewModel {
        private sealed partial class JdPrintEventContext {
            /// <summary>
            /// Each static helper in JdPrintEventContext casts its object arguments to the expected
            /// type and forwards one operation, so an argument of another type throws
            /// InvalidCastException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsDisabledFlag() {
                return false;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int c) {
                return Resources2.ResourceLookup.GetString2(c);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsEventError(object c) {
                return ((Zenmetra.Controller.PrintController.JDPrintEventArgs)c).IsErr;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object FormatMessage(object c, object d) {
                // string.Format puts d into the {0} slot of c; a null format string throws
                // ArgumentNullException.
                return string.Format((string)c, d);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetPrintStatus(object c, object d) {
                ((PrintMessage)c).PrintStatus = (string)d;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void SetStatus(object c, object d) {
                ((PrintMessage)c).Status = (string)d;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void Pause(int c) {
                // Blocks the calling thread for c milliseconds.
                System.Threading.Thread.Sleep(c);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetExceptionMessage(object c) {
                return ((System.Exception)c).Message;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetMessageTradeNo(object c) {
                return ((PrintMessage)c).TradeNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetEventTradeInfo(object c) {
                return ((Zenmetra.Controller.PrintController.JDPrintEventArgs)c).TradeInfo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetInfoTradeNo(object c) {
                return ((Zenmetra.Models.TradeInfo)c).TradeNo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsSameText(object c, object d) {
                // string.Equals compares ordinally; a null c throws NullReferenceException.
                return ((string)c).Equals((string)d);
            }
        }
        /// <summary>
        /// Holds closure state: MatchesTradeInfo and MatchesTradeInfoSingle read PrintArgs, so
        /// PrintArgs and ViewModel must be set before RunPrintFlow.
        /// </summary>
        private sealed class JdPrintCompletedContext {
            public JDPrintDlyAndInvoiceViewModel ViewModel;
            public Zenmetra.Controller.PrintController.JDPrintEventArgs PrintArgs;

            public void RunPrintFlow() {
                try {
                    // Any exits early when nothing matches. SingleOrDefault then throws
                    // InvalidOperationException if two entries share the trade number, and the
                    // catch below turns that into StatusMsg text.
                    if (!ViewModel.PrintMessageItem.Any(MatchesTradeInfo)) {
                        return;
                    }
                    PrintMessage message = ViewModel.PrintMessageItem.SingleOrDefault(MatchesTradeInfoSingle);
                    if (message == null) {
                        return;
                    }
                    // The resource text works as a format string, and the error or success text is
                    // substituted into it. The same result is written both to the entry and to the
                    // view model.
                    string status = string.Format(GetResourceText(334430), PrintArgs.IsErr ? GetResourceText(112006) : GetResourceText(114824));
                    message.PrintStatus = status;
                    ViewModel.StatusMsg = status;
                    // Status takes one of two resource texts, chosen by IsErr.
                    message.Status = PrintArgs.IsErr ? GetResourceText(29408) : GetResourceText(29448);
                    // Blocks the current thread for 100 ms between updating the entry and calling
                    // ChangeKDStatus.
                    Thread.Sleep(100);
                    // Called for both outcomes; the error flag tells ChangeKDStatus which one
                    // happened.
                    ViewModel.ChangeKDStatus(PrintArgs.TradeInfo, PrintArgs.IsErr);
                } catch (Exception ex) {
                    // Any exception, including one from ChangeKDStatus, ends up as StatusMsg text
                    // and is not rethrown.
                    ViewModel.StatusMsg = ex.Message;
                }
            }
            public bool MatchesTradeInfo(PrintMessage r) {
                // An entry whose TradeNo is null throws NullReferenceException here, which
                // RunPrintFlow's catch reports.
                return r.TradeNo.Equals(PrintArgs.TradeInfo.TradeNo);
            }
            public bool MatchesTradeInfoSingle(PrintMessage r) {
                return r.TradeNo.Equals(PrintArgs.TradeInfo.TradeNo);
            }
            internal static string GetResourceText(int c) {
                return Resources2.ResourceLookup.GetString2(c);
            }
        }
        /// <summary>
        /// Same matching and status steps as JdPrintCompletedContext, but with a different format
        /// resource and success status text. It does not call ChangeKDStatus.
        /// </summary>
        private sealed class FallbackPrintWorker {
            public JDPrintDlyAndInvoiceViewModel ViewModel;
            public Zenmetra.Controller.PrintController.JDPrintEventArgs PrintArgs;

            public void RunFallbackFlow() {
                try {
                    if (!ViewModel.PrintMessageItem.Any(MatchesTradeInfo)) {
                        return;
                    }
                    PrintMessage message = ViewModel.PrintMessageItem.SingleOrDefault(MatchesTradeInfoSingle);
                    if (message == null) {
                        return;
                    }
                    string status = string.Format(GetResourceText(334444), PrintArgs.IsErr ? GetResourceText(112006) : GetResourceText(114824));
                    message.PrintStatus = status;
                    ViewModel.StatusMsg = status;
                    message.Status = PrintArgs.IsErr ? GetResourceText(29408) : GetResourceText(141766);
                    Thread.Sleep(100);
                } catch (Exception ex) {
                    ViewModel.StatusMsg = ex.Message;
                }
            }
            public bool MatchesTradeInfo(PrintMessage r) {
                return r.TradeNo.Equals(PrintArgs.TradeInfo.TradeNo);
            }
            public bool MatchesTradeInfoSingle(PrintMessage r) {
                return r.TradeNo.Equals(PrintArgs.TradeInfo.TradeNo);
            }
            internal static string GetResourceText(int c) {
                return Resources2.ResourceLookup.GetString2(c);
            }
        }
        private sealed class PrintingNoticeContext {
            public JDPrintDlyAndInvoiceViewModel ViewModel;
            public Zenmetra.Models.TradeInfo row;

            /// <summary>
            /// indexedNames guards the work to once per TradeId. The key is added before
            /// tradesByGroup is checked, so a repeat call for the same id returns at once even if
            /// no group existed the first time.
            /// </summary>
            public void SaveTradePrintNo() {
                try {
                    if (ViewModel.indexedNames.ContainsKey(row.TradeId)) {
                        return;
                    }
                    ViewModel.indexedNames.Add(row.TradeId, Filtering.TradeMerger.BuildGroupKey(row));
                    if (!ViewModel.tradesByGroup.ContainsKey(row.TradeId)) {
                        return;
                    }
                    List<Zenmetra.Models.TradeInfo> trades = ViewModel.tradesByGroup[row.TradeId];
                    // Print numbers are updated on the whole group list through the static trade
                    // field.
                    JDPrintDlyAndInvoiceViewModel.trade.UpdatePrintNo(trades);
                    if (ViewModel.hander == null) {
                        return;
                    }
                    trades.ForEach(IgnoreTradeInfo);
                    // The delegate receives the updated list and 0 only when hander is set.
                    ViewModel.hander.Invoke(trades, 0);
                } catch (Exception ex) {
                    // Logs the failure, then `throw;` rethrows with the original stack trace.
                    JDPrintDlyAndInvoiceViewModel.logger.Error(GetLogText(139792), ex);
                    throw;
                }
            }
            private static void IgnoreTradeInfo(Zenmetra.Models.TradeInfo r) {
            }
            internal static string GetLogText(int c) {
                return Resources2.ResourceLookup.GetString2(c);
            }
        }
        /// <summary>
        /// Reaches the view model only through ParentSaver, so ParentSaver and its ViewModel must
        /// be non-null.
        /// </summary>
        private sealed class PrintFailureContext {
            public JDPrintDlyAndInvoiceViewModel.PrintingNoticeContext ParentSaver;
            public System.Exception Failure;

            public void HandleSendError() {
                // State changes happen in this order: send text, IsStopped, WorkAvailable reset,
                // then the message. A null Failure throws only at the last step, after the first
                // three changes are already applied.
                ParentSaver.ViewModel.SetSendKDText(GetResourceText(129442));
                ParentSaver.ViewModel.IsStopped = true;
                ParentSaver.ViewModel.WorkAvailable.Reset();
                ParentSaver.ViewModel.StatusMsg = Failure.Message;
            }
            internal static string GetResourceText(int c) {
                return Resources2.ResourceLookup.GetString2(c);
            }
        }
        private sealed partial class BillHelpers {
            public string itemDlyBillNo;

            /// <summary>
            /// True when the bill number from GetBillNo for this trade equals itemDlyBillNo, as
            /// judged by AreStringsEqual.
            /// </summary>
            public bool MatchesBillNo(Zenmetra.Models.TradeInfo stritem) {
                return DeliveryBillSettingViewModel.AreStringsEqual(GetBillNo(stritem), itemDlyBillNo);
            }
        }
    }
}
