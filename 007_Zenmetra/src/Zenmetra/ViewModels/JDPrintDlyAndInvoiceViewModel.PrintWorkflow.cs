/*
 * Runs the print workflow for the owning view model's trades. After a status message and a short
 * pause it checks for cancellation. With more than one trade loaded, it asks the user on the UI
 * thread to confirm a reminder dialog. On confirmation it queues the matching-type trades through
 * BuildTradeQueue, appends the other trades, finds the template for the selected form and invokes
 * PrintEachTrade on the owner window's dispatcher. With one trade or none, it queues TradeInfos
 * and invokes PrintEachTradeAlternate. Both print methods add one PrintMessage per queued trade,
 * call Run and advance fileIndex.
 */
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Dialogs;
using Zenmetra.Common;
using Zenmetra.Controller;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using TemplatePrinting;

namespace Zenmetra.ViewModels
{

    public partial class JDPrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        private sealed partial class PrintClosure
        {
            /// <summary>
            /// 准备打印队列并开始打印
            /// </summary>
            public void RunPrintWorkflow()
            {
                // Any exception in the workflow is logged and swallowed, so the caller always sees
                // a normal return.
                try
                {
                    Owner.StatusMsg = Properties.Resources.StartSend;
                    System.Threading.Thread.Sleep(300);
                    // Checked after the pause, so a cancel requested during it stops the workflow
                    // before any dialog or queue work.
                    if (Owner.isCancelled)
                    {
                        return;
                    }

                    IEnumerable<TradeInfo> otherTrades;
                    if (Owner.TradeInfos.Count > 1)
                    {
                        // The state object carries the closure into the dispatcher call and
                        // carries the user's answer back out.
                        ReminderDialogState dialogState = new ReminderDialogState();
                        dialogState.Parent = this;
                        dialogState.DialogConfirmed = false;
                        if (!Owner.IsStopped)
                        {
                            // Dispatcher.Invoke blocks until the dialog closes, so DialogConfirmed
                            // is set before it is read below. When the task is already stopped the
                            // dialog is skipped and DialogConfirmed stays false.
                            win.Dispatcher.Invoke(new Action(dialogState.ShowReminderDialog));
                        }

                        if (dialogState.DialogConfirmed)
                        {
                            // The predicates are assigned on the first run and reused on later
                            // runs.
                            if (MatchingTypePredicate == null)
                            {
                                MatchingTypePredicate = IsTradeType;
                            }
                            IEnumerable<TradeInfo> matchedTrades = Owner.TradeInfos.Where(MatchingTypePredicate);
                            if (NonMatchingTypePredicate == null)
                            {
                                NonMatchingTypePredicate = IsNotTradeType;
                            }
                            otherTrades = Owner.TradeInfos.Where(NonMatchingTypePredicate);
                            // printedTrades refers to the full TradeInfos list, with both matching
                            // and non-matching trades.
                            Owner.printedTrades = Owner.TradeInfos;
                            // Non-matching trades are appended after whatever BuildTradeQueue
                            // returns for the matched ones. For trades T1 (matching), T2 (other)
                            // and T3 (matching), T2 is enqueued after the queue built from [T1,
                            // T3].
                            Owner.pendingTrades = Owner.BuildTradeQueue(matchedTrades.ToList(), Owner.genPrintNo, 0);
                            foreach (TradeInfo trade in otherTrades)
                            {
                                Owner.pendingTrades.Enqueue(trade);
                            }

                            Owner.TemplateFile = PrintTemplateHelper.FindTemplateFile(Owner.selectedForm.FormName);
                            // Without a template nothing is printed. The error names the file at
                            // the current fileIndex, the task is marked stopped and WorkAvailable
                            // is reset.
                            if (Owner.TemplateFile == null)
                            {
                                MessageBoxHelper.ShowMessage(win, string.Format(Properties.Resources.TemplateNotFound, Owner.FileName[Owner.fileIndex]), Properties.Resources.DO_Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                                Owner.IsStopped = true;
                                Owner.WorkAvailable.Reset();
                                return;
                            }
                            Owner.StatusMsg = Properties.Resources.StartPrint;
                            // Printing runs on the owner window's dispatcher thread, and this call
                            // waits until it returns.
                            Owner.OwnerWindow.Dispatcher.Invoke(new Action(PrintEachTrade));
                        }
                        else
                        {
                            // Declining the reminder marks the task stopped only once. If it is
                            // already stopped, the workflow just pauses for 500 ms.
                            if (!Owner.IsStopped)
                            {
                                Owner.SetSendKDText(Properties.Resources.PrintTaskStopped);
                                Owner.IsStopped = true;
                                Owner.WorkAvailable.Reset();
                            }
                            else
                            {
                                System.Threading.Thread.Sleep(500);
                            }
                        }
                    }
                    else
                    {
                        if (NonMatchingTypeFilter == null)
                        {
                            NonMatchingTypeFilter = IsNotTradeTypeForPrint;
                        }
                        otherTrades = Owner.TradeInfos.Where(NonMatchingTypeFilter);
                        Owner.printedTrades = Owner.TradeInfos;
                        Owner.pendingTrades = Owner.BuildTradeQueue(otherTrades.ToList(), Owner.genPrintNo, 0);
                        foreach (TradeInfo trade in otherTrades)
                        {
                            Owner.pendingTrades.Enqueue(trade);
                        }
                        // The queue printed in this branch holds every trade of TradeInfos in list
                        // order.
                        Owner.pendingTrades = new ConcurrentQueue<TradeInfo>(Owner.TradeInfos);

                        Owner.TemplateFile = PrintTemplateHelper.FindTemplateFile(Owner.selectedForm.FormName);
                        if (Owner.TemplateFile == null)
                        {
                            // This failure path also sets the send text to the stopped message
                            // before marking the task stopped.
                            MessageBoxHelper.ShowMessage(win, string.Format(Properties.Resources.TemplateNotFound, Owner.FileName[Owner.fileIndex]), Properties.Resources.DO_Error, MessageBoxButton.OK, MessageBoxImage.Hand);
                            Owner.SetSendKDText(Properties.Resources.PrintTaskStopped);
                            Owner.IsStopped = true;
                            Owner.WorkAvailable.Reset();
                            return;
                        }
                        Owner.StatusMsg = Properties.Resources.StartPrint;
                        Owner.OwnerWindow.Dispatcher.Invoke(new Action(PrintEachTradeAlternate));
                    }
                }
                catch (Exception e)
                {
                    logger.Error(Properties.Resources.RunSendError, e);
                }
            }

            /// <summary>
            /// Compares Type with the resource string using case-sensitive ordinal equality. A null
            /// Type throws NullReferenceException, which the workflow's catch logs.
            /// </summary>
            private static bool IsTradeType(TradeInfo trade)
            {
                return trade.Type.Equals(Properties.Resources.MatchTradeType);
            }

            /// <summary>
            /// The exact complement of IsTradeType, so each trade lands in only one of the two
            /// groups.
            /// </summary>
            private static bool IsNotTradeType(TradeInfo trade)
            {
                return !trade.Type.Equals(Properties.Resources.MatchTradeType);
            }

            /// <summary>
            /// 记录每个订单的打印信息并执行打印
            /// </summary>
            public void PrintEachTrade()
            {
                System.Threading.Thread.Sleep(500);
                Owner.StatusMsg = Properties.Resources.PreparePrint;
                // Enumerating the queue does not remove trades from it, so every trade is still
                // queued when Run is called.
                foreach (TradeInfo trade in Owner.pendingTrades)
                {
                    PrintMessage message = new PrintMessage();
                    message.TradeNoInfo = string.Format(Properties.Resources.TradeNoInfoFormat, trade.TradeNo);
                    message.PrintInfo = string.Format(Properties.Resources.PrintInfoFormat, trade.GoodsTitle);
                    message.PrintStatus = Properties.Resources.DefaultPrintStatus;
                    message.Status = Properties.Resources.DefaultStatus;
                    message.TradeNo = trade.TradeNo;
                    // One status row per trade, keyed by TradeNo, is added with default status
                    // texts before printing starts.
                    Owner.PrintMessageItem.Add(message);
                    System.Threading.Thread.Sleep(100);
                }
                // Run starts after all rows exist. fileIndex then advances, so the next template
                // error names the next file.
                Owner.Run(win);
                Owner.fileIndex++;
            }

            /// <summary>
            /// Same test as IsNotTradeType, used for the filter in the single-trade branch.
            /// </summary>
            private static bool IsNotTradeTypeForPrint(TradeInfo trade)
            {
                return !trade.Type.Equals(Properties.Resources.MatchTradeType);
            }

            /// <summary>
            /// Same steps as PrintEachTrade, invoked from the branch with one trade or none.
            /// </summary>
            public void PrintEachTradeAlternate()
            {
                System.Threading.Thread.Sleep(500);
                Owner.StatusMsg = Properties.Resources.PreparePrint;
                foreach (TradeInfo trade in Owner.pendingTrades)
                {
                    PrintMessage message = new PrintMessage();
                    message.TradeNoInfo = string.Format(Properties.Resources.TradeNoInfoFormat, trade.TradeNo);
                    message.PrintInfo = string.Format(Properties.Resources.PrintInfoFormat, trade.GoodsTitle);
                    message.PrintStatus = Properties.Resources.DefaultPrintStatus;
                    message.Status = Properties.Resources.DefaultStatus;
                    message.TradeNo = trade.TradeNo;
                    Owner.PrintMessageItem.Add(message);
                    System.Threading.Thread.Sleep(100);
                }
                Owner.Run(win);
                Owner.fileIndex++;
            }

            /// <summary>
            /// Holds the reminder dialog's input and result across the dispatcher call.
            /// </summary>
            private sealed class ReminderDialogState
            {
                public PrintClosure Parent;
                public bool DialogConfirmed;

                /// <summary>
                /// 打印前提醒确认
                /// </summary>
                public void ShowReminderDialog()
                {
                    try
                    {
                        // ShowDialog returns a nullable bool, and only true counts as
                        // confirmation. Closing the dialog any other way gives false.
                        bool? result = new RemindPlaceMD(Parent.Owner.formName).ShowDialog();
                        DialogConfirmed = result == true;
                    }
                    catch (Exception ex)
                    {
                        // On an exception DialogConfirmed keeps its earlier value, so the workflow
                        // treats the reminder as declined.
                        logger.Error(Properties.Resources.RemindinvoiceerroError, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Pairs the view model with a print controller error, so the error text can be applied to
        /// the status later.
        /// </summary>
        private sealed class ErrorContext
        {
            public JDPrintDlyAndInvoiceViewModel ViewModel;
            public Zenmetra.Controller.PrintController.ErrorEventArgs ErrorArgs;

            public void UpdateStatusMsg()
            {
                // Replaces the current status message with the error's message text.
                ViewModel.StatusMsg = ErrorArgs.ErrorMsg;
            }
        }

        private sealed partial class DocumentStatusContext
        {
            /// <summary>
            /// Pairs the view model to update with the document-status event data from the print
            /// controller.
            /// </summary>
            public JDPrintDlyAndInvoiceViewModel Owner;
            public Zenmetra.Controller.PrintController.DocumentStatusEventArgs StatusArgs;
        }
    }
}
