/*
 * Tracks print results for a batch of trades and updates the dialog from print-controller
 * callbacks. BuildMessages adds one PrintMessage per trade, and HandleStatus later finds it by
 * trade number. A completed document status updates that message under a lock on PrintMessageItem.
 * On success, every trade in the same form group gets its delivery fields and is passed to hander;
 * on failure, the error text is saved in pendingFileMap. Once the success count equals the number
 * of form groups, the batch ends: either the send step is shown or the dialog closes and
 * printSocket is shut.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using DevExpress.XtraPrinting.BarCode.Native;
using log4net;
using Zenmetra.Controller;
using Zenmetra.Models;
using Zenmetra.Properties;

namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModelV2 : ZenmetraViewModel
    {
        /// <summary>
        /// Trims both sides, then compares them ordinally and case-sensitively, so " A1 " matches
        /// "A1". A null argument throws.
        /// </summary>
        private static bool MatchesTradeNo(string tradeNo, string value)
        {
            return tradeNo.Trim().Equals(value.Trim());
        }

        /// <summary>
        /// The TradeNo stored here is the key HandleStatus uses later to find this message.
        /// </summary>
        private void BuildMessages(TradeInfo tradeInfo)
        {
            var message = new PrintMessage();
            message.TradeNoInfo = string.Format(Resources2.ResourceLookup.GetString2(332704), tradeInfo.TradeNo);
            message.PrintInfo = string.Format(Resources2.ResourceLookup.GetString2(332730), tradeInfo.GoodsTitle);
            message.PrintStatus = Resources2.ResourceLookup.GetString2(332758);
            message.Status = Resources2.ResourceLookup.GetString2(29600);
            message.TradeNo = tradeInfo.TradeNo;
            PrintMessageItem.Add(message);
        }

        private void HandleStatus(Zenmetra.Controller.PrintController.DocumentStatusEventArgs e)
        {
            try
            {
                // Only document-status events whose taskStatus equals the expected resource value
                // go on; all other events are dropped.
                if (e.DocumentStatusResponse.cmd != "OnDocumentStatusEvent" || e.DocumentStatusResponse.taskStatus != Resources2.ResourceLookup.GetString2(332846))
                {
                    return;
                }
                TradeInfo tradeInfo;
                // Only the first printStatus entry is read, and its documentID serves as the trade
                // key.
                var tradeNo = e.DocumentStatusResponse.printStatus[0].documentID;
                if (tradesByKey.TryGetValue(tradeNo, out tradeInfo))
                {

                    PrintMessage message;
                    //查询对应编号的的订单消息的打印消息
                    lock (PrintMessageItem)
                    {
                        // SingleOrDefault throws if two messages share a TradeNo; the outer catch
                        // logs that exception.
                        message = PrintMessageItem.SingleOrDefault(it => it.TradeNo == tradeNo);
                        //更新相应的消息的打印状态
                        if (message == null) return;
                        bool success = e.DocumentStatusResponse.printStatus[0].status == "success";
                        message.Status = success ? "打印任务已完成" : "打印失败";
                        message.PrintStatus = string.Format(Resources2.ResourceLookup.GetString2(20818), success ? "成功" : e.DocumentStatusResponse.printStatus[0].msg);
                        StatusMsg = string.Format("收到订单{0}的打印状态信息:{1}", tradeNo, success ? "成功" : "失败");
                        Thread.Sleep(100);
                        if(success)
                        {
                            //打印成功后变更配送方式和物流公司
                            List<TradeInfo> tradeList = tradesByForm[tradeInfo.TradeId];
                            if (tradeList != null)
                            {
                                foreach (var item in tradeList)
                                {
                                    // DlyForm is used here as the key for the sender form. It is
                                    // cleared only after hander runs, so hander still sees it.
                                    var sendInfo = userFormsByBillNo[item.DlyForm];
                                    item.DlyBillStatus = 1;
                                    item.DlyCorp = sendInfo.DlyCorpName;
                                    item.DlyCorpCode = sendInfo.DlyCorpTBCode;

                                    // The code title and value come from the reporting trade; a
                                    // null CodeValue is stored as an empty string.
                                    item.CodeTitle = tradeInfo.CodeTitle;
                                    item.CodeValue = tradeInfo.CodeValue ?? "";
                                    StatusMsg = string.Format("订单{0}已经完成打印,订单具体详情会在客户端查看。", tradeInfo.TradeNo);

                                    if (hander != null)
                                        hander(item,0);
                                    item.DlyForm = "";
                                }
                            }
                            StatusMsg = string.Format("批次订单{0}处理完成.", tradeInfo.TradeNo);

                            // Counts one per success event, compared against the number of form
                            // groups. With 3 groups, the third success ends the batch.
                            retryCount += 1;
                            if (retryCount == tradesByForm.Keys.Count)
                            {
                                // Garroren mode leaves the dialog open and enables the send step;
                                // otherwise the dialog closes and the print socket is shut.
                                if (isGarrorenMode)
                                {
                                    CloseVisibility = Visibility.Visible;
                                    SendFHVisibility = Visibility.Visible;
                                    SendFHEnabled = true;
                                }
                                else
                                {
                                    Thread.Sleep(500);
                                    // Setting DialogResult closes the dialog opened with
                                    // ShowDialog.
                                    ownerWindow.DialogResult = true;
                                    if(printSocket!=null)
                                        printSocket.Close();
                                }


                            }
                         
                        }
                        else
                        {
                            // Only the first failure message per trade is kept.
                            if (!pendingFileMap.ContainsKey(tradeNo))
                                pendingFileMap.TryAdd(tradeNo, e.DocumentStatusResponse.printStatus[0].msg);
                            
                        }
                        // Shows the success count, the failure count and the total number of
                        // groups.
                        StatusInfo = string.Format(Resources2.ResourceLookup.GetString2(332976), retryCount, pendingFileMap.Count, tradesByForm.Keys.Count);
                    }


                }

            }
            catch (Exception ex)
            {
                // All exceptions are logged here and not rethrown, so the callback never fails out
                // to the controller.
                Log.ErrorFormat(Resources2.ResourceLookup.GetString2(334760), ex);
            }
        }
        private void HandleError(Zenmetra.Controller.PrintController.ErrorEventArgs e)
        {
            // One known error text is replaced with a different resource message; any other error
            // is shown unchanged.
            StatusMsg = e.ErrorMsg.Equals(Resources2.ResourceLookup.GetString2(238658)) ? Resources2.ResourceLookup.GetString2(238778) : e.ErrorMsg;
            Log.ErrorFormat(Resources2.ResourceLookup.GetString2(332774), e.ErrorMsg);
        }
    }
}
