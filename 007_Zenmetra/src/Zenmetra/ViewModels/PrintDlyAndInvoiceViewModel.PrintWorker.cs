/*
 * Prints a batch of grouped orders one group at a time and keeps small state objects whose
 * parameterless methods act on one text or trade. PrintTemplates uses PendingSendCount both as the
 * index into FileName and as the progress counter. For each group it looks up a template, builds
 * the trade queue and calls Run. SendKDTextState passes a stored text to SetSendKDText.
 * PrintLoopState reports print and send events for one trade. NoticeState records a bill text once
 * per trade id and updates print numbers for that trade's group.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.Printing;
using Dialogs;
using log4net;
using LoginSupport;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using TemplatePrinting;
using TradeTraceQueue;

namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        private sealed partial class PrintWorker
        {
            public void PrintTemplates()
            {
                try
                {
                    // The counter only rises after Run returns, so a cancel, a missing template or
                    // an exception leaves it pointing at the unfinished group.
                    while (ViewModel.PendingSendCount < ViewModel._mdOrders.Count)
                    {
                        if (ViewModel.IsCancelRequested)
                        {
                            return;
                        }
                        string fileName = ViewModel.FileName[ViewModel.PendingSendCount];
                        // With a single group IsCainiao is not recomputed, so the value already
                        // set on the view model decides the template path.
                        if (ViewModel._mdOrders.Count > 1)
                        {
                            ViewModel.IsCainiao = Regex.IsMatch(fileName, Resources2.ResourceLookup.GetString2(42286));
                        }
                        // CurrentTrades and _queueTrade are set on the view model before Run,
                        // which reads them from there rather than through arguments.
                        ViewModel.CurrentTrades = ViewModel._mdOrders[fileName];
                        ViewModel._queueTrade = ViewModel.BuildTradeQueue(ViewModel.CurrentTrades, ViewModel.genPrintNo, 0);
                        bool hasTemplate;
                        // One path checks the template by name and stores that name in
                        // CurrentTemplateName. The other resolves a template file into m_KdFile,
                        // where null means not found.
                        if (ViewModel.IsCainiao)
                        {
                            hasTemplate = CNTemplateHelper.ContainsTemplate(fileName);
                            ViewModel.CurrentTemplateName = fileName;
                        }
                        else
                        {
                            ViewModel.m_KdFile = PrintTemplateHelper.FindTemplateFile(fileName);
                            hasTemplate = ViewModel.m_KdFile != null;
                        }
                        // A missing template stops the whole batch. It clears the status text,
                        // flags the failure and resets the completion signal before returning.
                        if (!hasTemplate)
                        {
                            MessageBoxHelper.ShowMessage(win, "类型模板文件，类型：" + fileName, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                            ViewModel.SetSendKDText("");
                            ViewModel.SendFailed = true;
                            ViewModel.SendCompleteSignal.Reset();
                            return;
                        }
                        string sellerId;
                        // Only the IsCainiao path passes the logged-in seller id to Run. The other
                        // path passes an empty string.
                        if (ViewModel.IsCainiao)
                        {
                            sellerId = ShopLoader.GetLoginInfo().SellerId.ToString();
                        }
                        else
                        {
                            sellerId = "";
                        }
                        ViewModel.Run(win, sellerId);
                        ViewModel.PendingSendCount++;
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and the batch is marked as failed, so the loop stops at
                    // the failing file.
                    Logger.Error("调用王强打印方法失败", ex);
                    ViewModel.SendFailed = true;
                }
            }
        }

        /// <summary>
        /// Carries the view model and a text so that the parameterless ApplyText can forward the
        /// text to SetSendKDText.
        /// </summary>
        private sealed class SendKDTextState
        {
            public PrintDlyAndInvoiceViewModel ViewModel;
            public object text;

            public void ApplyText()
            {
                ViewModel.SetSendKDText(text);
            }
        }

        private sealed class PrintLoopState
        {
            public TradeInfo tradeInfo;

            public void ReportTradeStatus()
            {
                try
                {
                    DateTime createTime = tradeInfo.CreateTime;
                    long time;
                    // If parsing fails, time stays 0 because TryParse sets its out value to zero
                    // on failure, and that 0 is sent in both events.
                    long.TryParse(createTime.ToString(Resources2.ResourceLookup.GetString2(332222)), out time);
                    LoginInfo login = ShopLoader.LoadShopCollection().Get(tradeInfo.ShopId);
                    // Two events go out in order, Print then Send, with the same timestamp and the
                    // session key of the trade's shop. A failure in either is only logged.
                    TradeSyncWorker.SendEventProduce(QiMenStatus.Print, tradeInfo.TradeNo, QiMenPlatform.Taobao, time, tradeInfo.BuyerIdent, login.SessionKey);
                    TradeSyncWorker.SendEventProduce(QiMenStatus.Send, tradeInfo.TradeNo, QiMenPlatform.Taobao, time, tradeInfo.BuyerIdent, login.SessionKey);
                }
                catch (Exception e)
                {
                    Logger.ErrorFormat(Resources2.ResourceLookup.GetString2(332240), e);
                }
            }
        }

        private sealed partial class NoticeState
        {
            public PrintDlyAndInvoiceViewModel ViewModel;
            public TradeInfo row;

            public void UpdateTradePrintState()
            {
                try
                {
                    ViewModel.TxtMsg.Text = ViewModel.TxtMsg.Text + string.Format("正在将标记退款的订单上传至奇门,{0},{1}", row.TradeNo, row.GoodsTitle);
                    ViewModel.TxtMsg.Focus();
                    ViewModel.TxtMsg.SelectionStart = ViewModel.TxtMsg.Text.Length;
                    // The cursor is moved to the end of TxtMsg first. A trade id that is already
                    // in BillTexts then returns early, so the first stored text is kept.
                    if (ViewModel.BillTexts.ContainsKey(GetTradeId(row)))
                    {
                        return;
                    }
                    ViewModel.BillTexts.Add(GetTradeId(row), (string)ResolveValue(row));
                    // Print numbers are updated only when tradesByGroup has a group for this trade
                    // id. The update covers every trade in that group.
                    if (!ViewModel.tradesByGroup.ContainsKey(GetTradeId(row)))
                    {
                        return;
                    }
                    List<TradeInfo> list = ViewModel.tradesByGroup[GetTradeId(row)];
                    PrintDlyAndInvoiceViewModel.TradeBll.UpdatePrintNo(list);
                }
                catch (Exception exception)
                {
                    // The error is logged and then rethrown, so the caller still sees the failure.
                    LogError(Logger, "扫描后打印顺丰热敏单失败", exception);
                    throw;
                }
            }
        }
    }
}
