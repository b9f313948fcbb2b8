/*
 * Runs per-trade printing on background tasks and records each trade's result on shared state.
 * ReadyToPrint starts one task per trade: a trade that already has a bill number gets a built
 * response sent straight to OnPrintEvent, and every other trade goes to printSocket and is
 * recorded in tradesByKey. OnPrintEvent takes both these built responses and those from the print
 * controller, and updates the matching PrintMessage under a lock on PrintMessageItem. The tasks
 * run concurrently, so results can arrive in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using Zenmetra.BLL;
using Zenmetra.Utility;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using System.Collections.Concurrent;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Zenmetra.Controller;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Gma.QrCodeNet.Encoding;
using System.Drawing.Imaging;
using Zenmetra.DAL;
namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 打印京东快递单和发票
    /// </summary>
    public partial class PrintJdDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Hands the work to a new task and returns at once. A response is matched to a
        /// PrintMessage when its requestID equals the TradeNo, and cmd values other than the two
        /// handled are ignored.
        /// </summary>
        private void OnPrintEvent(object sender, Zenmetra.Controller.PrintController.CNPrintEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    if (e.PrintResponse.cmd.Equals("cn_print_response"))
                    {
                        lock (this.PrintMessageItem)
                        {
                            // SingleOrDefault gives null when no message matches, so an unmatched
                            // response changes nothing; it throws if two messages share the
                            // TradeNo.
                            PrintMessage p = this.PrintMessageItem.SingleOrDefault(r => r.TradeNo == e.PrintResponse.requestID);
                            if (p != null)
                            {
                                // A Status of "0" counts as success, so PrintStatus reads "打印成功";
                                // any other value gives "打印失败:" followed by msg.
                                bool isSucess = e.PrintResponse.Status.Equals("0");
                                string status = string.Format("{0}", isSucess ? "打印成功" : "打印失败:" + e.PrintResponse.msg);
                                p.PrintStatus = status;
                                this.StatusMsg = status;
                                p.Status = isSucess ? "打印成功" : "打印失败";
                                // The sleep runs inside the lock, so updates from concurrent
                                // responses are applied at least 100 ms apart.
                                Thread.Sleep(100);
                            }
                        }
                    }
                    else if (e.PrintResponse.cmd.Equals(Constant.Strings.NotFountSendMyDlyNo))
                    {
                        lock (this.PrintMessageItem)
                        {
                            PrintMessage p = this.PrintMessageItem.SingleOrDefault(r => r.TradeNo == e.PrintResponse.requestID);
                            if (p != null)
                            {
                                // For this command Status holds the bill number, not a result
                                // code, so that number becomes the shown message while the item is
                                // marked failed.
                                string status = e.PrintResponse.Status;
                                p.PrintStatus = status;
                                this.StatusMsg = status;
                                p.Status = "打印失败";
                                Thread.Sleep(100);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while handling the response marks the matched item failed and
                    // shows the exception text.
                    lock (this.PrintMessageItem)
                    {
                        PrintMessage p = this.PrintMessageItem.SingleOrDefault(r => r.TradeNo == e.PrintResponse.requestID);
                        if (p != null)
                        {
                            p.PrintStatus = ex.Message;
                            this.StatusMsg = ex.Message;
                            p.Status = "打印失败";
                            Thread.Sleep(100);
                        }
                    }
                    logger.ErrorFormat("preview failed:{0}", ex);
                }
            });
        }

        /// <summary>
        /// Returns once the tasks are started, without waiting for any print to finish.
        /// </summary>
        private void ReadyToPrint(int count, KDPrintTemplate tpl, IList<TradeInfo> tradeInfoItems, Zenmetra.Models.UserDlyFormsInfo userDlyForms)
        {
            foreach (var tradeInfo in tradeInfoItems)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        string itemDlyBillNo = GetDzmdDlyBillNo(tradeInfo);
                        bool hasDlyBillNo = !string.IsNullOrEmpty(itemDlyBillNo);
                        if (hasDlyBillNo)
                        {
                            // Builds a response in the controller's shape so that trades with a
                            // bill number take the same update path in OnPrintEvent.
                            Zenmetra.Controller.PrintController.CNPrintEventArgs de = new Zenmetra.Controller.PrintController.CNPrintEventArgs();
                            Zenmetra.Controller.PrintController.PrintResponse pr = new Zenmetra.Controller.PrintController.PrintResponse();
                            pr.requestID = tradeInfo.TradeNo;
                            pr.cmd = Constant.Strings.NotFountSendMyDlyNo;
                            pr.Status = itemDlyBillNo;
                            de.PrintResponse = pr;
                            // TryAdd keeps the first entry if the TradeNo is already present.
                            this.printResults.TryAdd(tradeInfo.TradeNo, itemDlyBillNo);
                            OnPrintEvent(de.PrintResponse.cmd, de);
                        }
                        else
                        {
                            this.printSocket.Print(tradeInfo, tpl, false, userDlyForms, false);
                            // Records each printed trade by TradeNo; a repeated TradeNo keeps the
                            // first TradeInfo.
                            if (!this.tradesByKey.ContainsKey(tradeInfo.TradeNo))
                            {
                                this.tradesByKey.TryAdd(tradeInfo.TradeNo, tradeInfo);
                                count++;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors here are only logged; the trade's PrintMessage is left unchanged.
                        logger.ErrorFormat(Constant.Strings.ErrorInPrint, ex);
                    }
                });
            }
        }
    }
}
