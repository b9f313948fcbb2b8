/*
 * Handles print-status callbacks raised by the print websocket sender and updates this view
 * model's state for each trade. A callback's documentID is matched to a trade in tradesByKey and
 * then to its entry in PrintMessageItem, whose status text is updated while the list is locked. On
 * success, every delivery record in the trade's group is marked printed, shown on screen through
 * hander, and queued with DeliverySyncWorker. Once the success counter reaches the number of trade
 * groups, the dialog either shows its send controls or closes along with the socket. Failures are
 * kept in printResults, and any exception is logged.
 */
using Newtonsoft.Json;
using Zenmetra.BLL;
using Zenmetra.Controller.PrintController;
using Zenmetra.Models;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public partial class PrintJdDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 打印状态事件回调
        /// </summary>
        private void WebSender_PrintDocumentStatusHandle(object c, DocumentStatusEventArgs e)
        {
            try
            {
                // Callbacks with any other cmd, or with a taskStatus other than Success, are
                // ignored. A null field here throws, and the catch below logs it.
                if (e.DocumentStatusResponse.cmd.Equals("printDocumentStatus") && e.DocumentStatusResponse.taskStatus.Equals("Success"))
                {
                    // Only the first printStatus entry is read. An empty array throws and is
                    // logged.
                    var tradeNo = e.DocumentStatusResponse.printStatus[0].documentID;//获取打印单号
                    TradeInfo trade;
                    // A documentID that is not in tradesByKey leaves all state unchanged.
                    if (tradesByKey.TryGetValue(tradeNo, out trade))
                    {
                        //更新消息提示框
                        lock (PrintMessageItem)
                        {
                            // SingleOrDefault throws if two messages share the same TradeNo, which
                            // ends this callback in the catch block.
                            var msg = PrintMessageItem.SingleOrDefault(i => i.TradeNo == tradeNo);
                            if (msg != null)
                            {
                                var flag = e.DocumentStatusResponse.printStatus[0].status.Equals("Success");
                                msg.Status = flag ? "PrintingProgressBar" : "Printing";
                                msg.PrintStatus = string.Format(ZenmetraGlobal.GetResourceString("Param.Namebill"), flag ? "打印成功！" : e.DocumentStatusResponse.printStatus[0].msg);
                                // This repeats the success test from flag and produces only a
                                // short success or failure phrase for the status bar.
                                StatusMsg = string.Format(ZenmetraGlobal.GetResourceString("Debug.Tbtipprintpolymslip"), tradeNo, e.DocumentStatusResponse.printStatus[0].status.Equals("Success") ? "打印成功！" : "打印失败");
                                //为了效果可以看到单号
                                Thread.Sleep(100);
                                // The sleeps below run while PrintMessageItem is locked, so other
                                // callbacks wait on the lock.
                                if (flag)
                                {
                                    var list = TradeGroups[trade.TradeId];
                                    if (list != null)
                                    {
                                        foreach (var d in list)
                                        {
                                            // Each record's carrier name and code come from
                                            // dlyFormsByShop, keyed by that record's DlyForm.
                                            var info = dlyFormsByShop[d.DlyForm];
                                            d.DlyBillStatus = 1;
                                            d.DlyCorp = info.DlyCorpName;
                                            d.DlyCorpCode = info.DlyCorpTBCode;
                                            d.CodeTitle = trade.CodeTitle;
                                            // Null CodeValue and RouteCode become empty strings;
                                            // CodeTitle is copied as is.
                                            d.CodeValue = trade.CodeValue ?? "";
                                            d.RouteCode = trade.RouteCode ?? "";
                                            StatusMsg = string.Format(ZenmetraGlobal.GetResourceString("Debug.TbprintingmslipNo"), trade.TradeNo);
                                            //为了更新打印界面展示用物流单打印状态
                                            if (hander != null) hander(d, 0);
                                            CallForwarder.DeliverySyncWorker.AddPrintRecords(d, "", false);
                                        }
                                    }
                                    StatusMsg = string.Format(ZenmetraGlobal.GetResourceString("Debug.TradeNosheetcostlogistics"), trade.TradeNo);
                                    // failedCount goes up once per successful callback. Two
                                    // success callbacks for the same trade add two.
                                    this.failedCount += 1;
                                    // For example, with 3 trade groups, the third success triggers
                                    // the completion branch.
                                    if (this.failedCount == TradeGroups.Keys.Count)
                                    {
                                        // When isGarroren is set, the dialog stays open and its
                                        // close and send controls are enabled. Otherwise it waits
                                        // 500 ms, closes with DialogResult true, and closes
                                        // printSocket.
                                        if (this.isGarroren)
                                        {
                                            CloseVisibility = Visibility.Visible;
                                            SendFHVisibility = Visibility.Visible;
                                            SendFHEnabled = true;
                                        }
                                        else
                                        {
                                            Thread.Sleep(500);
                                            ownerWindow.DialogResult = true;
                                            if (printSocket != null)
                                                //关闭websocket
                                                printSocket.Close();
                                        }
                                    }
                                }
                                else
                                {
                                    //打印失败的时候把打印失败的单号记录下来
                                    if (!printResults.ContainsKey(tradeNo))
                                    {
                                        // Only the first failure message for each trade number is
                                        // kept; later failures for that trade are ignored.
                                        printResults.TryAdd(tradeNo, e.DocumentStatusResponse.printStatus[0].msg);
                                    }
                                }
                                // The summary shows successes, recorded failures and total trade
                                // groups, in that order.
                                StatusInfo = string.Format(ZenmetraGlobal.GetResourceString("Debug.tbhasprintedissue"),this.failedCount, printResults.Count, TradeGroups.Keys.Count);
                            }
                        }
                    }
                }
            }catch(Exception x)
            {
                // Exceptions are logged and swallowed, so updates made before the failure stay in
                // place.
                logger.ErrorFormat(ZenmetraGlobal.GetResourceString("Debug.PrintDocumentStatusHandle"), x);
            }

        }
    }
}
