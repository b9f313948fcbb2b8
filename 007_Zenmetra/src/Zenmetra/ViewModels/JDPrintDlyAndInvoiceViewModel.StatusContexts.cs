/*
 * Takes status callbacks from print jobs and writes each outcome back onto the owning view model's
 * shared state. DocumentStatusContext takes a document-status response. It finds the trade from
 * the first status entry's document ID and updates that trade's PrintMessage row and the progress
 * text. On success it records the print and advances pageIndex, and on failure it stores the
 * message in fileMap. CnPrintContext takes a print response whose cmd matches one of two resource
 * strings and updates the matching row. Both contexts hold a lock on Owner.PrintMessageItem while
 * they change rows, and their Owner and event-args fields must be set before their handlers run.
 */
using System.Collections.Concurrent;
using Zenmetra.ViewModels;
using Zenmetra.Controller.PrintController;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Threading;
using Timer = System.Timers.Timer;
using Zenmetra.Models;
using System.Drawing.Printing;
using Zenmetra.BLL;


namespace Zenmetra.ViewModels
{
    /// <summary>
    //-------物流面单与发票信息打印有关的逻辑
    /// </summary>
    public partial class JDPrintDlyAndInvoiceViewModel
    {
        private sealed partial class DocumentStatusContext
        {
            public void HandleDocumentStatus()
            {
                try
                {
                    if (StatusArgs.DocumentStatusResponse.cmd.Equals("printDocumentStatus"))
                    {
                        var rep = StatusArgs.DocumentStatusResponse;
                        // Only the first printStatus entry is read. An empty array throws here,
                        // and the catch below logs it.
                        string tradeNo = rep.printStatus[0].documentID;
                        Zenmetra.Models.TradeInfo trads;
                        // A document ID that is not in tradesByKey is ignored, and no row or
                        // counter changes.
                        if (Owner.tradesByKey.TryGetValue(tradeNo, out trads))
                        {
                            lock (Owner.PrintMessageItem)
                            {
                                // SingleOrDefault throws if two rows share the trade number, and
                                // that exception also ends in the catch block.
                                var printMessage = Owner.PrintMessageItem.SingleOrDefault(r => r.TradeNo.Equals(tradeNo));
                                if (printMessage != null)
                                {
                                    // The compare is ordinal and case-sensitive, so any status
                                    // other than exactly "SUCCESS" is treated as a failure.
                                    var success = rep.printStatus[0].status.Equals("SUCCESS");
                                    printMessage.Status = success ? "成功" : "异常";
                                    printMessage.PrintStatus = string.Format(Resources2.ResourceLookup.GetString2(20818), success ? "成功" : rep.printStatus[0].msg);
                                    Owner.StatusMsg = string.Format("交易号：{0}的打印状态为：{1}", tradeNo, success ? "成功" : "异常");
                                    Thread.Sleep(100);
                                    if (success)
                                    {
                                        // The indexer throws if the trade's ID has no group, which
                                        // skips the print-number update and the callback.
                                        var currentPrintTrads = Owner.tradesByGroup[trads.TradeId];
                                        Owner.StatusMsg = string.Format(Resources2.ResourceLookup.GetString2(332914), trads.TradeNo);
                                        JDPrintDlyAndInvoiceViewModel.trade.UpdatePrintNo(currentPrintTrads);
                                        if (Owner.hander != null)
                                        {
                                            // The optional callback receives the whole group for
                                            // the trade, with 0 as its second argument.
                                            Owner.hander(currentPrintTrads, 0);
                                        }
                                        Owner.StatusMsg = string.Format(Resources2.ResourceLookup.GetString2(332948), trads.TradeNo);
                                        // pageIndex grows by one for each successful callback,
                                        // including repeats for the same trade.
                                        Owner.pageIndex++;
                                    }
                                    else if (!Owner.fileMap.ContainsKey(tradeNo))
                                    {
                                        Owner.fileMap.TryAdd(tradeNo, rep.printStatus[0].msg);
                                    }
                                    // For example, 3 successes, 1 failed trade and 10 groups give
                                    // "进度：3,打印数量：1,共计：10". The middle figure is fileMap.Count.
                                    Owner.StatusInfo = string.Format("进度：{0},打印数量：{1},共计：{2}", Owner.pageIndex, Owner.fileMap.Count, Owner.tradesByGroup.Keys.Count);
                                }
                                Thread.Sleep(300);
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // The exception is logged and not rethrown, so a row may be left partly
                    // updated.
                    logger.ErrorFormat("打印回调处理函数异常： e={0}", err);
                }
            }
        }

        private sealed partial class CnPrintContext
        {
            /// <summary>
            /// Owner and PrintEventArgs must both be assigned before HandlePrintResult is called.
            /// </summary>
            public JDPrintDlyAndInvoiceViewModel Owner;
            public CNPrintEventArgs PrintEventArgs;

            public void HandlePrintResult()
            {
                try
                {
                    // The cmd is compared with two resource strings in turn, and a response
                    // matching neither is ignored.
                    if (PrintEventArgs.PrintResponse.cmd.Equals(Resources2.ResourceLookup.GetString2(20420)))
                    {
                        lock (Owner.PrintMessageItem)
                        {
                            var printMessage = Owner.PrintMessageItem.SingleOrDefault(MatchesPrintMessage);
                            if (printMessage != null)
                            {
                                var rep = PrintEventArgs.PrintResponse;
                                bool status_c = rep.Status.Equals("SUCCESS");
                                // On success the text is built with "成功". On failure it uses a
                                // second resource string followed by the response's msg.
                                string msg = string.Format(Resources2.ResourceLookup.GetString2(333158), status_c ? "成功" : Resources2.ResourceLookup.GetString2(333184) + PrintEventArgs.PrintResponse.msg);
                                printMessage.PrintStatus = msg;
                                Owner.StatusMsg = msg;
                                printMessage.Status = status_c ? "成功" : "异常";
                                Thread.Sleep(100);
                            }
                        }
                    }
                    else if (PrintEventArgs.PrintResponse.cmd.Equals(Resources2.ResourceLookup.GetString2(333198)))
                    {
                        lock (Owner.PrintMessageItem)
                        {
                            var printMessage = Owner.PrintMessageItem.SingleOrDefault(MatchesPrintMessageOnRetry);
                            if (printMessage != null)
                            {
                                // In this branch the response's Status text itself becomes the
                                // message, and the row is always marked "异常".
                                string msg = PrintEventArgs.PrintResponse.Status;
                                printMessage.PrintStatus = msg;
                                Owner.StatusMsg = msg;
                                printMessage.Status = "异常";
                                Thread.Sleep(100);
                            }
                        }
                    }
                }
                catch (Exception err)
                {
                    // An exception from either branch marks the matching row as failed, using the
                    // exception's message, before it is logged.
                    lock (Owner.PrintMessageItem)
                    {
                        var printMessage = Owner.PrintMessageItem.SingleOrDefault(MatchesPrintMessageFallback);
                        if (printMessage != null)
                        {
                            printMessage.PrintStatus = err.Message;
                            Owner.StatusMsg = err.Message;
                            printMessage.Status = "异常";
                            Thread.Sleep(100);
                        }
                    }
                    logger.ErrorFormat("打印回调处理函数异常： e={0}", err);
                }
            }

            /// <summary>
            /// All three predicates match a row whose TradeNo equals GetRequestId of the current
            /// response, so they select the same row.
            /// </summary>
            public bool MatchesPrintMessage(PrintMessage r)
            {
                return r.TradeNo.Equals(GetRequestId(PrintEventArgs.PrintResponse));
            }

            public bool MatchesPrintMessageOnRetry(PrintMessage r)
            {
                return r.TradeNo.Equals(GetRequestId(PrintEventArgs.PrintResponse));
            }

            public bool MatchesPrintMessageFallback(PrintMessage r)
            {
                return r.TradeNo.Equals(GetRequestId(PrintEventArgs.PrintResponse));
            }
        }

    }
}
