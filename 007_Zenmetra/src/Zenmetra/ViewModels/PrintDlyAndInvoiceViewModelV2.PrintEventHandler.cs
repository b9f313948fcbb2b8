/*
 * Handles print-result events by matching each response to a queued PrintMessage through its trade
 * number and recording the outcome. HandlerPrintEvent works on a thread-pool task and locks the
 * shared PrintMessageItem collection while it updates the matched item's PrintStatus and Status
 * and the view model's StatusMsg. SetMessage passes text to SetSendKDText on the WPF UI thread.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Native;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports.UI;

using Gma.QrCodeNet.Encoding;

using log4net;

using Newtonsoft.Json;

using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Controller.PrintController;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModelV2 : ZenmetraViewModel
    {
        /// <summary>
        /// Returns at once, because the work runs inside Task.Run, so the caller never waits for
        /// the lookup or the pauses under the lock.
        /// </summary>
        private void HandlerPrintEvent(CNPrintEventArgs e)
        {
            Task.Run(() =>
            {
                PrintMessage printMessage = null;
                bool IsTrue;
                try
                {
                    string msg;
                    // Only two command values, read from the resource lookup, lead to any update;
                    // a response with any other command changes nothing.
                    if (e.PrintResponse.cmd.Equals(Resources2.ResourceLookup.GetString2(20420)))
                    {
                        lock (PrintMessageItem)
                        {
                            // The response's requestID is matched against TradeNo; with no match
                            // the task ends and nothing is changed.
                            printMessage = PrintMessageItem.SingleOrDefault(r => r.TradeNo.Equals(e.PrintResponse.requestID));
                            if (printMessage == null)
                            {
                                return;
                            }

                            IsTrue = e.PrintResponse.Status.Equals("SUCCESS");
                            // Only an exact, case-sensitive "SUCCESS" counts as success; for
                            // example, status "FAILED" with msg "paper out" gives "打印没有反应,paper
                            // out".
                            msg = IsTrue ? "SUCCESS" : "打印没有反应" + "," + e.PrintResponse.msg;
                            printMessage.PrintStatus = msg;
                            this.StatusMsg = msg;
                            printMessage.Status = "进行打印";
                            Thread.Sleep(100);
                        }
                    }
                    else
                    {
                        IsTrue = e.PrintResponse.cmd.Equals(Resources2.ResourceLookup.GetString2(333198));
                        if (IsTrue)
                        {
                            lock (PrintMessageItem)
                            {
                                printMessage = PrintMessageItem.SingleOrDefault(r => r.TradeNo.Equals(e.PrintResponse.requestID));
                                if (printMessage == null)
                                {
                                    return;
                                }

                                // For this command the raw status text is stored as it is, without
                                // the success test used above.
                                msg = e.PrintResponse.Status;
                                printMessage.PrintStatus = msg;
                                this.StatusMsg = msg;
                                printMessage.Status = "进行打印";
                                Thread.Sleep(100);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On any exception, its message becomes the print status of the matched item
                    // when one exists, and the error is logged either way.
                    lock (PrintMessageItem)
                    {
                        printMessage = PrintMessageItem.SingleOrDefault(r => r.TradeNo.Equals(e.PrintResponse.requestID));
                        if (printMessage != null)
                        {
                            printMessage.PrintStatus = ex.Message;
                            this.StatusMsg = ex.Message;
                            printMessage.Status = "进行打印";
                            Thread.Sleep(100);
                        }
                    }
                    Log.ErrorFormat("调用过程出错{0}", ex);
                }
            });
        }

        private void SetMessage(string text)
        {
            // Invoke blocks the calling thread until the UI thread has run the delegate.
            Application.Current.Dispatcher.Invoke(delegate { this.SetSendKDText(text); });
        }
    }
}
