/*
 * Handles a cell edit in the trade grid and reacts according to which column changed. It builds a
 * TradeEditState holding the edited trade and the rows the edit applies to. It then branches: one
 * column copies a delivery form, with its corp name and code, to those rows. Another writes bill
 * numbers, deriving each other row's number from the entered one and the gap between print
 * numbers. Nine further columns refresh colour marks. Finally the edited trade is saved on a
 * background task, and two columns re-check trades that share a shop buyer, setting error tags on
 * mismatches.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace TradeManagement {
    internal partial class TradeListViewModel : ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleCellValueChanged(object sender, CellValueChangedEventArgs e) {
            // A fresh state for each call, because the background tasks and the two matcher
            // objects below read it after this method moves on.
            TradeEditState state = new TradeEditState();
            // An invalid row handle returns before lastCellKey is set, so the same change can
            // still be handled later.
            if (!GridTrade.IsValidRowHandle(e.RowHandle)) {
                return;
            }

            // The key joins column, value and row, so a repeat of the last handled change for the
            // same cell and value returns here. Setting lastCellKey before anything else means
            // an early return further down still counts as handled.
            string cellKey = string.Concat(e.Column.FieldName, e.Value, string.Concat(GetResourceText(158284), e.RowHandle, GetResourceText(158290)));
            if ((string)lastCellKey == cellKey) {
                return;
            }

            lastCellKey = cellKey;
            state.trade = GridTrade.GetRow(e.RowHandle) as TradeInfo;
            // lastCellKey is already set at this point, so a row that is not a TradeInfo still
            // counts as handled.
            if (state.trade == null) {
                return;
            }

            // An edit on a row that is not selected applies to that row alone; otherwise it
            // applies to every row that Ext_GetSelectedChecked returns.
            if (!IsSelected(state.trade)) {
                state.tradeList = new List<TradeInfo>();
                state.tradeList.Add(state.trade);
            } else {
                state.tradeList = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            }

            if (e.Column.FieldName == (string)GetResourceText(70080)) {
                if (state.tradeList.Count > 0) {
                    string formName = e.Value != null ? e.Value.ToString() : string.Empty;
                    UserDlyFormsInfo dlyForm = (UserDlyFormsInfo)GetDlyFormByName(userDlyFormsService, formName);
                    // When no form matches the name, the corp fields are left unchanged.
                    if (dlyForm != null) {
                        SetTradeDlyCorp(state.trade, GetUserDlyCorpName(dlyForm));
                        SetTradeDlyCorpCode(state.trade, GetUserDlyCorpTbCode(dlyForm));
                    }

                    // The bulk copy runs only for more than one row while cellEditPending is set.
                    // The loop also covers the edited trade, and the whole list is then saved in
                    // the background.
                    if (state.tradeList.Count > 1 && cellEditPending) {
                        for (int k = 0; k < state.tradeList.Count; k++) {
                            SetDlyForm(state.tradeList[k], formName);
                            if (dlyForm != null) {
                                SetTradeDlyCorp(state.tradeList[k], GetUserDlyCorpName(dlyForm));
                                SetTradeDlyCorpCode(state.tradeList[k], GetUserDlyCorpTbCode(dlyForm));
                            }
                        }

                        Task.Factory.StartNew(new Action(state.UpdateTradeList));
                    }
                }
            } else if (e.Column.FieldName == (string)GetResourceText(19352)) {
                // When ThinkNoText equals this resource value, the bill-number branch does
                // nothing, but the save and the checks further down still run.
                if (ThinkNoText != (string)GetResourceText(270898)) {
                    string billNo = string.Empty;
                    if (e.Value != null) {
                        billNo = (string)ToHalfWidth(e.Value.ToString());
                    }

                    if (!string.IsNullOrEmpty(billNo)) {
                        billNo = billNo.Trim();
                    }

                    // With a single row, the number is saved synchronously. The return skips the
                    // background save and the buyer and address checks below.
                    if (state.tradeList.Count == 1) {
                        SetTradeDlyBillNo(state.tradeList[0], ToHalfWidth(billNo));
                        tradeService.Update(state.tradeList);
                        return;
                    }

                    // firstForm takes the first non-empty form, and later rows are compared with
                    // it. For example, forms "", "A", "" give firstForm "A" at the second row, and
                    // the third row's "" differs, so mixedForms is true.
                    string firstForm = string.Empty;
                    bool mixedForms = false;
                    try {
                        foreach (TradeInfo item in state.tradeList) {
                            string itemForm = string.IsNullOrEmpty((string)GetDlyForm(item)) ? "" : (string)GetDlyForm(item);
                            if (string.IsNullOrEmpty(firstForm)) {
                                firstForm = itemForm;
                            } else if (firstForm != itemForm) {
                                mixedForms = true;
                                break;
                            }
                        }
                    } catch {
                        return;
                    }

                    // Cancel on the mixed-forms prompt re-saves the edited trade and stops; OK
                    // goes on.
                    if (mixedForms && MessageBox.Show((string)GetResourceText(270910), (string)GetResourceText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel) {
                        UpdateTrade(tradeService, state.trade);
                        return;
                    }

                    // The dialog starts from the last chosen ThinkNoText; any result other than
                    // true stops with nothing saved.
                    DlyBillNoRemind remind = new DlyBillNoRemind(ThinkNoText);
                    remind.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    if (remind.ShowDialog() != true) {
                        return;
                    }

                    TradeInfo current = state.trade;
                    // The edited trade gets the number before its print number is checked, so a
                    // trade with no usable print number keeps the new value in memory only.
                    SetTradeDlyBillNo(current, billNo);
                    string currentPrintNo = GetTradePrintNo(current);
                    if (string.IsNullOrEmpty(currentPrintNo) || currentPrintNo == (string)GetResourceText(19572)) {
                        ShowMessage(string.Format((string)GetResourceText(271004), GetTradeNo(current)));
                        return;
                    }

                    string thinkNo = (string)GetThinkNoText(GetDlyBillNoRemindViewModel(remind));
                    // Outside the mode named by resource 29250, a valid sequential code is
                    // confirmed with Yes/No, and anything but Yes turns sequential off. In that
                    // mode, a code that is not sequential stops with a warning, so sequential is
                    // true whenever that mode gets past this point.
                    bool sequential = IsValidDocumentCode(billNo);
                    if (thinkNo != (string)GetResourceText(29250)) {
                        if (sequential && MessageBox.Show((string)GetResourceText(271080), (string)GetResourceText(732), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) {
                            sequential = false;
                        }
                    } else if (!sequential) {
                        MessageBox.Show((string)GetResourceText(271182), (string)GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    // This mode only accepts a 12-character number that also passes ContainsDigit.
                    if (thinkNo == (string)GetResourceText(41996) && !(billNo.Length == 12 && ContainsDigit(billNo))) {
                        MessageBox.Show((string)GetResourceText(271246), (string)GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    LoadingWait loading = new LoadingWait((string)GetResourceText(271306));
                    loading.Show();
                    // Rows are skipped when they are the edited trade (matched by id), when they
                    // lack a usable print number, or when their form has MdType 1.
                    foreach (TradeInfo other in state.tradeList) {
                        string otherPrintNo = GetTradePrintNo(other);
                        if (GetTradeId(current) == GetTradeId(other) || string.IsNullOrEmpty(otherPrintNo) || otherPrintNo == (string)GetResourceText(19572)) {
                            continue;
                        }

                        if (!string.IsNullOrEmpty((string)GetDlyForm(other))) {
                            UserDlyFormsInfo otherForm = (UserDlyFormsInfo)GetDlyFormByName(userDlyFormsService, GetDlyForm(other));
                            if (otherForm != null && GetDlyFormMdType(otherForm) == 1) {
                                continue;
                            }
                        }

                        string nextBillNo;
                        // The offset is the other row's print number minus the edited row's. For
                        // example, print numbers 100 and 103 give 3. The branch at resource 271332
                        // reverses it, so the same pair gives -3.
                        if (sequential) {
                            nextBillNo = (string)FormatSequence(billNo, (int)(ToInt64Value(GetTradePrintNo(other)) - ToInt64Value(GetTradePrintNo(current))));
                        } else if (thinkNo == (string)GetResourceText(41858)) {
                            nextBillNo = (string)PadOrTruncate(billNo, ToInt64Value(GetTradePrintNo(other)) - ToInt64Value(GetTradePrintNo(current)));
                        } else if (thinkNo == (string)GetResourceText(41996)) {
                            nextBillNo = (string)StepCode(billNo, ToInt64Value(GetTradePrintNo(other)) - ToInt64Value(GetTradePrintNo(current)));
                        } else if (thinkNo == (string)GetResourceText(263220)) {
                            nextBillNo = (string)FormatValue(billNo, ToInt64Value(GetTradePrintNo(other)) - ToInt64Value(GetTradePrintNo(current)), false);
                        } else if (thinkNo == (string)GetResourceText(271332)) {
                            nextBillNo = (string)FormatValue(billNo, ToInt64Value(GetTradePrintNo(current)) - ToInt64Value(GetTradePrintNo(other)), false);
                        } else {
                            nextBillNo = (string)FormatValue(billNo, ToInt64Value(GetTradePrintNo(other)) - ToInt64Value(GetTradePrintNo(current)), true);
                        }

                        // An empty result leaves that row's existing bill number unchanged.
                        if (!string.IsNullOrEmpty(nextBillNo)) {
                            SetTradeDlyBillNo(other, nextBillNo);
                        }
                    }

                    if (loading != null) {
                        loading.Close();
                    }

                    // All rows are saved in the background. ThinkNoText keeps the chosen mode for
                    // the next dialog, and execution then falls through to the single-trade save
                    // below.
                    Task.Factory.StartNew(new Action(state.PersistTradeList));
                    ThinkNoText = thinkNo;
                }
            } else {
                // Two of these nine names (indexes 3 and 4) are also the columns whose buyer and
                // address checks run after the save.
                string[] fields = new string[9];
                fields[0] = (string)GetResourceText(18744);
                fields[1] = (string)GetResourceText(18774);
                fields[2] = (string)GetResourceText(18802);
                fields[3] = (string)GetResourceText(18838);
                fields[4] = (string)GetResourceText(18716);
                fields[5] = (string)GetResourceText(191846);
                fields[6] = (string)GetResourceText(18902);
                fields[7] = (string)GetResourceText(18872);
                fields[8] = (string)GetResourceText(228060);
                List<string> fieldList = new List<string>(fields);
                if (fieldList.Contains(e.Column.FieldName)) {
                    RefreshRelatedColorMarks(state.trade);
                }
            }

            // The save is skipped only when the column is both ReadOnly and has AllowEditing set
            // to False; either setting alone does not stop it.
            if (!(e.Column.ReadOnly && e.Column.AllowEditing == DefaultBoolean.False) && state.trade != null) {
                Task.Factory.StartNew(new Action(state.UpdateTrade));
            }

            if (e.Column.FieldName == (string)GetResourceText(18716)) {
                ShopBuyerMatcher buyerMatcher = new ShopBuyerMatcher();
                buyerMatcher.TradeListContext = state;
                buyerMatcher.row = GridTrade.GetRow(e.RowHandle) as TradeInfo;
                if (!string.IsNullOrEmpty(GetTradeReceiverName(buyerMatcher.row))) {
                    // IsSameShopBuyer reads the row and state stored on the matcher, so both are
                    // set before filtering TradeList.
                    List<TradeInfo> sameBuyer = TradeList.Where(buyerMatcher.IsSameShopBuyer).ToList();
                    // With one match or none, tag C keeps its previous value. If the first match
                    // is the edited row itself, the names are equal and the tag is cleared.
                    if (sameBuyer.Count > 1) {
                        TradeInfo first = sameBuyer[0];
                        if (GetTradeReceiverName(buyerMatcher.row) != GetTradeReceiverName(first)) {
                            SetErrorTagC(buyerMatcher.row, true);
                        } else {
                            SetErrorTagC(buyerMatcher.row, false);
                        }
                    }
                }
            }

            // Every column except this one ends the handler here, so the address check runs only
            // for its own column.
            if (e.Column.FieldName != (string)GetResourceText(18838)) {
                return;
            }

            ShopBuyerAddressMatcher addressMatcher = new ShopBuyerAddressMatcher();
            addressMatcher.TradeListContext = state;
            addressMatcher.row = GridTrade.GetRow(e.RowHandle) as TradeInfo;
            if (string.IsNullOrEmpty((string)GetReceiverAddress(addressMatcher.row))) {
                return;
            }

            List<TradeInfo> sameAddress = TradeList.Where(addressMatcher.MatchesShopBuyerAddress).ToList();
            // With one match or none, tag A keeps its previous value; otherwise it is set when
            // this row's address differs from the first match's.
            if (sameAddress.Count <= 1) {
                return;
            }

            TradeInfo firstTrade = sameAddress[0];
            if ((string)GetReceiverAddress(addressMatcher.row) != (string)GetReceiverAddress(firstTrade)) {
                SetErrorTagA(addressMatcher.row, true);
            } else {
                SetErrorTagA(addressMatcher.row, false);
            }
        }
    }
}
