/*
 * Prints delivery forms group by group: each entry of Owner.FileName names a group of trades in
 * ordersByKey, a print template, and a form in dlyFormsByShop. PrintBatch walks these groups from
 * the current Owner.sentCount, shares its progress through the view model's fields, reports
 * waybill stock for each group's carrier, queues one print message per trade on the window's
 * dispatcher, and then calls Run for that form. Two small closure classes carry a trade or an
 * error event to a method run later. ErrorDispatchContext turns a print error into the status text
 * and a log entry.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Threading;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Controller;
using Zenmetra.Models;
using Zenmetra.Utility;
using log4net;
using System.Threading;
using JdSdk;
using BillNumbering;
using JdSdk.response.jingdong;
using JdSdk.response;
using JdSdk.domain.jingdong;
using System.Linq;
using BarcodeLib;
using System.IO;
using Dialogs;
using Logistics.Carriers;
using TemplatePrinting;

namespace Zenmetra.ViewModels
{
    public partial class PrintJdDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        private sealed partial class BatchPrintContext
        {
            /// <summary>
            /// 按面单逐组打印
            /// </summary>
            public void PrintBatch()
            {
                // Any exception in a group is logged and ends the whole batch, with sentCount left
                // at the group that failed.
                try
                {
                    Owner.StatusMsg = Resources2.ResourceLookup.GetString2(332274);
                    Thread.Sleep(300);
                    // sentCount indexes FileName but is bounded by ordersByKey.Count. With three
                    // keys, groups 0, 1 and 2 are printed, and the loop ends when sentCount
                    // reaches 3.
                    while (Owner.sentCount < Owner.ordersByKey.Count)
                    {
                        // Disposal is checked once per group, so a group already started still
                        // runs to the end.
                        if (Owner.IsDisposed)
                            return;
                        Owner.TradeList = Owner.ordersByKey[Owner.FileName[Owner.sentCount]];
                        string fileName = Owner.FileName[Owner.sentCount];
                        Owner.PendingTrades = Owner.FilterTrades(Owner.TradeList, Owner.genPrintNo, 0);
                        Owner.printTemplateFile = PrintTemplateHelper.FindTemplateFile(fileName);
                        // A missing template stops the whole batch rather than skipping the group,
                        // and sentCount is not advanced past it.
                        if (Owner.printTemplateFile == null)
                        {
                            MessageBoxHelper.ShowMessage(win, string.Format("指定的面单类型{0}不存在，请确认该面单类型已存在。", Owner.FileName[Owner.sentCount]), "", MessageBoxButton.OK, MessageBoxImage.Error);
                            Owner.SetSendKDText("未正确选择面单类型");
                            Owner.isSendingFh = true;
                            Owner.DoneEvent.Reset();
                            return;
                        }
                        // amount stays 0 when no stock entry matches the form's branch code.
                        int amount = 0;
                        Owner.currentUserForm = Owner.dlyFormsByShop[fileName];
                        Owner.StatusMsg = Resources2.ResourceLookup.GetString2(332340);
                        // Waybill stock is queried only for carrier codes that CarrierCache does
                        // not recognise.
                        if (!CarrierCache.IsKnownDeliveryCode(Owner.currentUserForm.DlyCorpTBCode))
                        {
                            JdWaybillGateway gateway = new JdWaybillGateway();
                            LdopAlphaVendorStockQueryResponse response = gateway.QueryVendorStock(Owner.currentUserForm.DlyCorpTBCode);
                            // A missing or non-zero-status response ends the batch and shows the
                            // service message, or the fallback text when there is no DTO.
                            if (response.ResponseDTO == null || response.ResponseDTO.StatusCode != 0)
                            {
                                Owner.StatusMsg = response.ResponseDTO != null ? response.ResponseDTO.StatusMessage : "失败";
                                return;
                            }
                            foreach (WaybillStockDTO stock in response.ResponseDTO.Data)
                            {
                                // The first stock entry whose branch code matches supplies the
                                // amount.
                                if (stock.BranchCode.Equals(Owner.currentUserForm.BranchCode))
                                {
                                    amount = stock.Amount;
                                    break;
                                }
                            }
                            Owner.StatusMsg = "收件人信息For……";
                            DlyCorpInfo corp = DlyCorpService.GetByTBCode(Owner.currentUserForm.DlyCorpTBCode);
                            Owner.DzmdMsg = string.Format(Resources2.ResourceLookup.GetString2(332514), corp.Name, amount);
                        }
                        else
                            Owner.DzmdMsg = "您未设置一个连接地址用于快递查询";
                        Owner.StatusMsg = "完成1";
                        // Each Dispatcher.Invoke waits until BuildPrintMessage returns, including
                        // its 100 ms sleep. Twenty trades therefore hold this loop for at least
                        // two seconds.
                        foreach (TradeInfo trade in Owner.PendingTrades)
                        {
                            PrintMessageContext context = new PrintMessageContext();
                            context.Owner = this;
                            context.Trade = trade;
                            Owner.ownerWindow.Dispatcher.Invoke(new Action(context.BuildPrintMessage), new object[0]);
                        }
                        // Run is called only after every message for the group is queued.
                        // Incrementing sentCount afterwards moves the next pass to the next key.
                        Owner.Run(win, Owner.currentUserForm);
                        ++Owner.sentCount;
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(Resources2.ResourceLookup.GetString2(332624), ex);
                }
            }

            /// <summary>
            /// Carries one trade into the dispatcher callback so that each Invoke builds the
            /// message for its own trade.
            /// </summary>
            private sealed class PrintMessageContext
            {
                public BatchPrintContext Owner;
                public TradeInfo Trade;

                /// <summary>
                /// 添加订单的打印消息
                /// </summary>
                public void BuildPrintMessage()
                {
                    PrintMessage message = new PrintMessage();
                    message.TradeNoInfo = string.Format(Resources2.ResourceLookup.GetString2(332704), Trade.TradeNo);
                    message.PrintInfo = string.Format(Resources2.ResourceLookup.GetString2(332730), Trade.GoodsTitle);
                    message.PrintStatus = "等待中";
                    message.Status = Resources2.ResourceLookup.GetString2(29600);
                    message.TradeNo = Trade.TradeNo;
                    // Owner.Owner is the view model, and its PrintMessageItem collection is
                    // changed here on the window's thread.
                    Owner.Owner.PrintMessageItem.Add(message);
                    Thread.Sleep(100);
                }
            }
        }

        private sealed class ErrorDispatchContext
        {
            public PrintJdDlyAndInvoiceViewModel Owner;
            public Zenmetra.Controller.PrintController.ErrorEventArgs Args;

            /// <summary>
            /// 处理过程状态
            /// </summary>
            public void ReportError()
            {
                string msg;
                // One specific error text is replaced by another resource string, and any other
                // text is shown unchanged. The log always records the original message.
                if (Args.ErrorMsg.Equals(Resources2.ResourceLookup.GetString2(238658)))
                    msg = Resources2.ResourceLookup.GetString2(238778);
                else
                    msg = Args.ErrorMsg;
                Owner.StatusMsg = msg;
                logger.ErrorFormat("打印发货单扫描错误记录：sampleuser，{0}", Args.ErrorMsg);
            }
        }

        private sealed partial class DocumentStatusClosure
        {
            /// <summary>
            /// Holds the view model together with the document status arguments for a later
            /// callback.
            /// </summary>
            public PrintJdDlyAndInvoiceViewModel Owner;
            public Zenmetra.Controller.PrintController.DocumentStatusEventArgs Args;
        }
    }
}
