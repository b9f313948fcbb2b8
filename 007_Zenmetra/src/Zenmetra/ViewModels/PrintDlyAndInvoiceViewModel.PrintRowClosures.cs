/*
 * Holds the per-row closures a print run uses. Each print callback appends a progress line to the
 * dialog's message box and records its trade's group key once. When the trade queue is empty it
 * stamps the current trades with courier and template data and may finish or close the dialog.
 * Companion classes find orders by bill or trade number, delete a bill number and clear it from
 * the related trades, and report a send failure.
 */
namespace Zenmetra.ViewModels {
    using Zenmetra.Models;
    using System;
    using System.Collections.Generic;
    using DevExpress.Xpf.Editors;
    using Zenmetra.BLL;
    using Zenmetra.Views;
    using Dialogs;
    using Filtering;
    using OpLogging;

    public partial class PrintDlyAndInvoiceViewModel : ZenmetraViewModel {

        private sealed partial class BillBatchContext {

            public bool MatchesBillNo(TradeInfo o) {
                // Ordinal Equals on DlyBillNo; an order whose number is null simply does not match.
                return string.Equals(o.DlyBillNo, dlyBillNo);
            }

            public void DeleteAndClearBills() {
                // Any exception stops the loop and is only logged, not rethrown, so trades after
                // the failing one keep their bill number.
                try {
                    #region 删除面单资源
                    // The bill resource is deleted before the local trades are cleared.
                    DlyBillNoBll.Delete(SaveContext.currentDlyFormsInfo.DlyCorpTBCode, dlyBillNo);
                    #endregion

                    #region 更新到本地数据库
                    foreach (var item in temptradeList) {

                        // An empty string, not null, is saved, so MatchesBillNo no longer pairs
                        // the trade with this bill.
                        item.DlyBillNo = string.Empty;
                        TradeBll.Update(item);
                        OpLogFacade.LogPrimaryOp(item.TradeId, string.Format(Resources2.ResourceLookup.GetString2(340626), dlyBillNo));
                    }
                    #endregion
                }
                catch (Exception ex) {
                    Logger.Error(Resources2.ResourceLookup.GetString2(340746), ex);
                }
            }
        }

        private sealed class TradeNoFilter {
            public string tradeNo;

            public bool MatchesTradeNo(TradeInfo o) {
                // Unlike MatchesBillNo, this throws when the order's TradeNo is null.
                return o.TradeNo.Equals(tradeNo);
            }
        }

        private sealed class PrintRowClosure {
            public PrintDlyAndInvoiceViewModel viewModel;
            public TradeInfo row;

            public void PrintRow() {
                try {

                    // Moving focus and the caret to the end after appending keeps the newest
                    // progress line in view.
                    viewModel.TxtMsg.Text = viewModel.TxtMsg.Text + string.Format(Resources2.ResourceLookup.GetString2(340218), row.TradeNo, row.GoodsTitle);
                    viewModel.TxtMsg.Focus();
                    viewModel.TxtMsg.SelectionStart = viewModel.TxtMsg.Text.Length;

                    // Keying BillTexts by TradeId means a repeated callback for the same trade
                    // neither re-adds it nor updates its group's print numbers again.
                    if (!viewModel.BillTexts.ContainsKey(row.TradeId)) {
                        viewModel.BillTexts.Add(row.TradeId, TradeMerger.BuildGroupKey(row));

                        if (viewModel.tradesByGroup.ContainsKey(row.TradeId)) {
                            var templist = viewModel.tradesByGroup[row.TradeId];
                            TradeBll.UpdatePrintNo(templist);
                        }
                    }

                    // The finishing steps run only once the trade queue has drained.
                    if (viewModel._queueTrade.Count == 0) {
                        viewModel.BillTexts.Clear();

                        // Cainiao prints record the current template name; other prints record the
                        // name of the file in m_KdFile.
                        var dlyForm = viewModel.IsCainiao ? viewModel.CurrentTemplateName : viewModel.m_KdFile.Name;

                        foreach (var t in viewModel.CurrentTrades) {
                            t.DlyCorp = row.DlyCorp ?? "";
                            t.DlyCorpCode = row.DlyCorpCode ?? "";
                            t.DlyForm = dlyForm;
                            t.DlyBillStatus = 1;
                        }


                        if (viewModel.hander != null) viewModel.hander(viewModel.CurrentTrades, 0);
                        // With five entries in _mdOrders, the run counts as finished when
                        // PendingSendCount is 4.
                        if (viewModel.PendingSendCount == viewModel._mdOrders.Count - 1) {
                            viewModel.PrintFinished = true;
                            // While busy, the dialog stays open and only its buttons change;
                            // otherwise it closes at once.
                            if (viewModel.IsBusy) {

                                viewModel.CancelSendKDEnabled = false;
                                viewModel.SendFHEnabled = true;
                                viewModel.CloseEnabled = true;
                            }
                            else
                                PrintDlyAndInvoice.GetInstance().Close();
                        }
                    }


                }
                catch (Exception ex) {
                    Logger.Error(Resources2.ResourceLookup.GetString2(340856), ex);
                    // The exception is rethrown after logging, so the caller still sees the
                    // failure.
                    throw;
                }
            }
        }

        private sealed class ErrorDisplayClosure {
            public PrintRowClosure printContext;
            public Exception exception;

            public void ShowError() {
                printContext.viewModel.SetSendKDText(Resources2.ResourceLookup.GetString2(129442));
                printContext.viewModel.SendFailed = true;
                // Resetting the signal makes anything waiting on SendCompleteSignal block again.
                printContext.viewModel.SendCompleteSignal.Reset();
                MessageBoxHelper.ShowMessage(PrintDlyAndInvoice.GetInstance(), exception.Message);
            }
        }

        private sealed class PrintContext {
            public string key;
            public List<TradeInfo> tmp;
            public ShopInfo shopInfo;
        }

        private sealed partial class GroupEntryClosure {
            public PrintContext Batch;
            public KeyValuePair<string, List<TradeInfo>> templist;
            public PrintDlyAndInvoiceViewModel Owner;
        }
    }
}
