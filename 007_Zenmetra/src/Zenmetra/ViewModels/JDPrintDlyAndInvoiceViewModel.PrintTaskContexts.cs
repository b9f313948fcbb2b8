/*
 * Nested helper classes of the view model carry per-trade state into print callbacks and update
 * the on-screen print messages. PrintTaskContext fills a trade's routing fields from resource
 * strings, hands the trade to the print job and records it once by trade number, counting new
 * entries in a shared CountingClosure. JdPrintErrContext and JdPrintEventContext each find the
 * PrintMessage whose TradeNo matches their event's trade, then write a status line to it and to
 * StatusMsg. CnPrintContext offers static helpers that take object arguments and cast them to the
 * concrete type, so a wrong type throws InvalidCastException.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Controller.PrintController;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public partial class JDPrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        private sealed partial class CnPrintContext
        {
            internal static void SetPrintStatus(object message, object status)
            {
                ((PrintMessage)message).PrintStatus = (string)status;
            }

            internal static void SetStatus(object message, object status)
            {
                ((PrintMessage)message).Status = (string)status;
            }

            internal static void Pause(int milliseconds)
            {
                Thread.Sleep(milliseconds);
            }

            /// <summary>
            /// Monitor.Exit throws SynchronizationLockException unless the calling thread currently
            /// holds the lock on locker, so each call must pair with an earlier Monitor.Enter on
            /// the same object.
            /// </summary>
            internal static void ReleaseLock(object locker)
            {
                Monitor.Exit(locker);
            }

            internal static object GetExceptionMessage(object ex)
            {
                return ((Exception)ex).Message;
            }

            /// <summary>
            /// arg fills placeholder {0} of format; the exception or value passed is rendered into
            /// that slot.
            /// </summary>
            internal static void LogErrorFormat(object log, object format, object arg)
            {
                ((ILog)log).ErrorFormat((string)format, arg);
            }

            internal static object GetTradeNo(object message)
            {
                return ((PrintMessage)message).TradeNo;
            }

            internal static object GetRequestId(object response)
            {
                return ((Response)response).requestID;
            }
        }

        /// <summary>
        /// Holds the view model and text so InvokeSendKdText can serve as a parameterless delegate
        /// that forwards text to SetSendKDText.
        /// </summary>
        private sealed class SendKdTextClosure
        {
            public JDPrintDlyAndInvoiceViewModel ViewModel;
            public object text;

            public void InvokeSendKdText()
            {
                ViewModel.SetSendKDText(text);
            }
        }

        /// <summary>
        /// Shared by PrintTaskContext instances through their Counter field; count tallies only
        /// trades newly added to tradesByKey.
        /// </summary>
        private sealed class CountingClosure
        {
            public int count;
            public JDPrintDlyAndInvoiceViewModel ViewModel;
        }

        private sealed class PrintTaskContext
        {
            public CountingClosure Counter;
            public TradeInfo tradeInfo;

            public void ProcessTrade()
            {
                try
                {
                    // Every routing field is overwritten with a fixed resource string before
                    // printing, replacing whatever values the trade carried.
                    tradeInfo.DlyBillNo = Resources2.ResourceLookup.GetString2(334182);
                    tradeInfo.TargetSortCenterName = Resources2.ResourceLookup.GetString2(19602);
                    tradeInfo.SourcetSortCenterName = Resources2.ResourceLookup.GetString2(19584);
                    tradeInfo.OriginalCrossCode = Resources2.ResourceLookup.GetString2(334214);
                    tradeInfo.DestinationCrossCode = Resources2.ResourceLookup.GetString2(334230);
                    tradeInfo.SiteName = Resources2.ResourceLookup.GetString2(334250);
                    tradeInfo.Road = Resources2.ResourceLookup.GetString2(19572);

                    Counter.ViewModel.PrintJob.PrintTrade(tradeInfo);
                    // A trade is registered and counted only the first time its TradeNo appears;
                    // printing the same TradeNo again still prints but leaves count unchanged, and
                    // TryAdd returns false without overwriting if the key was added in between.
                    if (!Counter.ViewModel.tradesByKey.ContainsKey(tradeInfo.TradeNo))
                    {
                        Counter.ViewModel.tradesByKey.TryAdd(tradeInfo.TradeNo, tradeInfo);
                        Counter.count++;
                    }
                }
                catch (System.Exception ex)
                {
                    // Any failure in printing or registering is logged with the exception and
                    // swallowed, so the caller carries on.
                    logger.ErrorFormat(Resources2.ResourceLookup.GetString2(334268), ex);
                }
            }
        }

        private sealed class JdPrintErrContext
        {
            public JDPrintDlyAndInvoiceViewModel ViewModel;
            public JDPrintErrEventArgs ErrorArgs;

            public void UpdatePrintStatus()
            {
                try
                {
                    // Any returns early when no message matches; SingleOrDefault then throws
                    // InvalidOperationException if several messages share the TradeNo, which the
                    // catch turns into StatusMsg.
                    if (!ViewModel.PrintMessageItem.Any(MatchesErrorTradeNo))
                        return;

                    PrintMessage pm = ViewModel.PrintMessageItem.SingleOrDefault(FindsErrorTradeNo);
                    if (pm == null)
                        return;

                    // The resource template receives the trade number as {0} and the error text as
                    // {1}.
                    string status = string.Format(Resources2.ResourceLookup.GetString2(334362), ErrorArgs.TradeInfo.TradeNo, ErrorArgs.ErrMessage);
                    pm.PrintStatus = status;
                    ViewModel.StatusMsg = status;
                    pm.Status = Resources2.ResourceLookup.GetString2(29408);
                    // Blocks the calling thread for 100 ms after each update.
                    System.Threading.Thread.Sleep(100);
                }
                catch (System.Exception ex)
                {
                    ViewModel.StatusMsg = ex.Message;
                }
            }

            public bool MatchesErrorTradeNo(PrintMessage pm)
            {
                // A message with a null TradeNo throws NullReferenceException here, which ends the
                // lookup in the catch of UpdatePrintStatus.
                return pm.TradeNo.Equals(ErrorArgs.TradeInfo.TradeNo);
            }

            public bool FindsErrorTradeNo(PrintMessage pm)
            {
                return pm.TradeNo.Equals(ErrorArgs.TradeInfo.TradeNo);
            }
        }

        private sealed partial class JdPrintEventContext
        {
            public JDPrintDlyAndInvoiceViewModel ViewModel;
            public JDPrintEventArgs EventArgs;

            public void UpdatePrintEventStatus()
            {
                try
                {
                    if (!ViewModel.PrintMessageItem.Any(MatchesEventTradeNo))
                        return;

                    PrintMessage pm = ViewModel.PrintMessageItem.SingleOrDefault(FindsEventTradeNo);
                    if (pm == null)
                        return;

                    // IsEventError selects one of two resource strings for the status text, and
                    // the same check, negated, picks the matching Status value below.
                    string status = (string)FormatMessage(GetResourceString(334398), IsEventError(EventArgs) ? GetResourceString(112006) : GetResourceString(114824));
                    SetPrintStatus(pm, status);
                    ViewModel.StatusMsg = status;
                    SetStatus(pm, !IsEventError(EventArgs) ? GetResourceString(141720) : GetResourceString(29408));
                    Pause(100);
                }
                catch (System.Exception ex)
                {
                    ViewModel.StatusMsg = (string)GetExceptionMessage(ex);
                }
            }

            /// <summary>
            /// Same test as FindsEventTradeNo; one serves Any and the other SingleOrDefault.
            /// </summary>
            public bool MatchesEventTradeNo(PrintMessage pm)
            {
                return IsSameText(GetMessageTradeNo(pm), GetInfoTradeNo(GetEventTradeInfo(EventArgs)));
            }

            public bool FindsEventTradeNo(PrintMessage pm)
            {
                return IsSameText(GetMessageTradeNo(pm), GetInfoTradeNo(GetEventTradeInfo(EventArgs)));
            }
        }
    }
}
