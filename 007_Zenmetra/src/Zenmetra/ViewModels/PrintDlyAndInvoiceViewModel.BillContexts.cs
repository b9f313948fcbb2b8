/*
 * Small context classes carry captured state for the print-and-send flow of this view model, and
 * each exposes a callback that reads or writes the view model's fields. After a courier is chosen,
 * AssignDlyCorpToTrades stamps the current trades with the form and courier, invokes the
 * registered handler and decides whether the print run has finished. The bill-number save methods
 * record a trade's delivery bill number unless it is already stored or the trade has StateInt 3 or
 * ShipStatus 1. Save failures are logged and not rethrown. NoticeState has static accessors that
 * cast object arguments to trades and loggers, and NoticeErrorState turns a send exception into UI
 * state and a message box.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zenmetra.Models;
using Dialogs;
using Filtering;
using LoginSupport;
using Resources2;

namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        private sealed partial class NoticeState
        {
            /// <summary>
            /// The cast has no type check, so any argument that is not a TradeInfo throws
            /// InvalidCastException.
            /// </summary>
            internal static int GetTradeId(object trade)
            {
                return ((TradeInfo)trade).TradeId;
            }

            /// <summary>
            /// Returns the group key from TradeMerger.BuildGroupKey, boxed as object.
            /// </summary>
            internal static object ResolveValue(object trade)
            {
                return TradeMerger.BuildGroupKey(trade);
            }

            /// <summary>
            /// logger must be a log4net ILog and exception an Exception or null, since casting null
            /// succeeds; message is passed through unchanged.
            /// </summary>
            internal static void LogError(object logger, object message, object exception)
            {
                ((log4net.ILog)logger).Error(message, (Exception)exception);
            }
        }

        /// <summary>
        /// Holds the exception from a failed send, together with the NoticeState through which the
        /// view model is reached.
        /// </summary>
        private sealed class NoticeErrorState
        {
            public NoticeState TradeAccessors;
            public Exception Error3;

            /// <summary>
            /// The status text, SendFailed flag and SendCompleteSignal reset are all set before the
            /// message box is shown, so they are already in place while it is open.
            /// </summary>
            public void HandleSendError()
            {
                TradeAccessors.ViewModel.SetSendKDText(ResourceLookup.GetString2(129442));
                TradeAccessors.ViewModel.SendFailed = true;
                TradeAccessors.ViewModel.SendCompleteSignal.Reset();
                MessageBoxHelper.ShowMessage(Views.PrintDlyAndInvoice.GetInstance(), Error3.Message);
            }
        }

        /// <summary>
        /// Pairs the view model with the courier chosen for the current batch.
        /// </summary>
        private sealed class DlyCorpAssignContext
        {
            public PrintDlyAndInvoiceViewModel ViewModel;
            public DlyCorpInfo DlyCorp;

            public void AssignDlyCorpToTrades()
            {
                try
                {
                    // Trades are stamped only once no queued trades remain; otherwise the method
                    // does nothing.
                    if (ViewModel._queueTrade.Count == 0)
                    {
                        ViewModel.BillTexts.Clear();
                        foreach (var item in ViewModel.CurrentTrades)
                        {
                            // A Cainiao template is named by CurrentTemplateName, the others by the
                            // template file.
                            item.DlyForm = ViewModel.IsCainiao ? ViewModel.CurrentTemplateName : ViewModel.m_KdFile.Name;
                            // A null courier name or code becomes an empty string, so these trade
                            // fields are never null.
                            item.DlyCorp = DlyCorp.Name ?? "";
                            item.DlyCorpCode = DlyCorp.TBCode ?? "";
                            item.DlyBillStatus = 1;
                        }
                        if (ViewModel.hander != null)
                            ViewModel.hander.Invoke(ViewModel.CurrentTrades, 0);
                        // The run ends when PendingSendCount equals one less than _mdOrders.Count.
                        // For example, with 5 orders it ends when PendingSendCount is 4.
                        if (ViewModel.PendingSendCount == ViewModel._mdOrders.Count - 1)
                        {
                            ViewModel.PrintFinished = true;
                            // While busy, the window stays open with cancel disabled and shipping
                            // and closing enabled; otherwise it closes at once.
                            if (ViewModel.IsBusy)
                            {
                                ViewModel.CancelSendKDEnabled = false;
                                ViewModel.SendFHEnabled = true;
                                ViewModel.CloseEnabled = true;
                            }
                            else
                                Views.PrintDlyAndInvoice.GetInstance().Close();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    PrintDlyAndInvoiceViewModel.Logger.Error("AssignDlyCorpToTrades", ex);
                    // The error is logged first and then rethrown, so the caller still sees the
                    // failure.
                    throw;
                }
            }
        }

        private sealed class BillNoFilter
        {
            public string itemDlyBillNo;

            /// <summary>
            /// Uses string equality, so two null bill numbers also match.
            /// </summary>
            public bool MatchesBillNo(TradeInfo stritem)
            {
                return stritem.DlyBillNo == itemDlyBillNo;
            }
        }

        private sealed class TradeContext
        {
            public PrintDlyAndInvoiceViewModel Owner;
            public TradeInfo tradeInfo;
        }

        private sealed class DlyBillSaveContext
        {
            public TradeContext Trade;
            public UserDlyFormsInfo currentDlyFormsInfo;

            public void SaveDlyBillInfo()
            {
                try
                {
                    // Exists is evaluated first; the StateInt and ShipStatus checks only run when
                    // it returns false.
                    bool known = PrintDlyAndInvoiceViewModel.DlyBillNoBll.Exists(Trade.tradeInfo.DlyBillNo)
                        || Trade.tradeInfo.StateInt == 3
                        || Trade.tradeInfo.ShipStatus == 1;
                    if (!known)
                    {
                        DzmdDlyBillNoInfo dzmdDlyBillNoInfo = new DzmdDlyBillNoInfo();
                        dzmdDlyBillNoInfo.DlyBillNo = Trade.tradeInfo.DlyBillNo;
                        dzmdDlyBillNoInfo.TBCode = currentDlyFormsInfo.DlyCorpTBCode;
                        dzmdDlyBillNoInfo.ShopId = ShopLoader.GetLoginInfo().ShopId;
                        dzmdDlyBillNoInfo.CreateTime = DateTime.Now;
                        PrintDlyAndInvoiceViewModel.DlyBillNoBll.Add(dzmdDlyBillNoInfo);
                    }
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed, so it does not propagate to the caller.
                    PrintDlyAndInvoiceViewModel.Logger.Error(ResourceLookup.GetString2(340510), ex);
                }
            }

            /// <summary>
            /// Produces the same outcome as SaveDlyBillInfo, with the same checks split into
            /// separate steps and evaluated in the same order.
            /// </summary>
            public void SaveDlyBillInfoRetry()
            {
                try
                {
                    bool alreadySaved = PrintDlyAndInvoiceViewModel.DlyBillNoBll.Exists(Trade.tradeInfo.DlyBillNo);
                    if (!alreadySaved)
                        alreadySaved = Trade.tradeInfo.StateInt == 3 || Trade.tradeInfo.ShipStatus == 1;
                    if (alreadySaved)
                        return;

                    DzmdDlyBillNoInfo billNoInfo = new DzmdDlyBillNoInfo();
                    billNoInfo.DlyBillNo = Trade.tradeInfo.DlyBillNo;
                    billNoInfo.TBCode = currentDlyFormsInfo.DlyCorpTBCode;
                    billNoInfo.ShopId = ShopLoader.GetLoginInfo().ShopId;
                    billNoInfo.CreateTime = DateTime.Now;
                    PrintDlyAndInvoiceViewModel.DlyBillNoBll.Add(billNoInfo);
                }
                catch (Exception ex)
                {
                    PrintDlyAndInvoiceViewModel.Logger.Error(ResourceLookup.GetString2(340510), ex);
                }
            }
        }

        private sealed class BillPrintContext
        {
            public DlyBillSaveContext SaveContext;
            public TradeContext TradeHolder;
            public List<string> lstDlyBillNo;

            /// <summary>
            /// lstDlyBillNo must be assigned before this predicate runs, otherwise Contains throws
            /// NullReferenceException.
            /// </summary>
            public bool IsNotInBillList(TradeInfo item)
            {
                return !lstDlyBillNo.Contains(item.DlyBillNo);
            }
        }

        private sealed partial class BillBatchContext
        {
            public BillPrintContext Filter;
            public DlyBillSaveContext SaveContext;
            public TradeContext Trade;
            public string dlyBillNo;
            public IEnumerable<TradeInfo> temptradeList;
        }
    }
}
