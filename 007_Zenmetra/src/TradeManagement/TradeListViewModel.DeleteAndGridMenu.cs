/*
 * Handles the trade list's delete, restore, edit and permanent-remove actions, grid context-menu
 * commands and filter toggle buttons. Delete-style actions share one flow: read checked or
 * highlighted rows from GridTrade, stop with a message when none are found, ask for confirmation
 * with the row count, set a wait message for large batches, then run the chosen batch action
 * through the task factory. ResolveDeletedChecked() picks between restoring and virtually
 * deleting, and OnFilterButtonClick changes the delete labels that go with that choice. Row
 * selection feeds LoadSelectedTradeDetails, which rebuilds the order and print-record lists.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;

namespace TradeManagement
{
    partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        #region 显示的按键方法

        /// <summary>
        /// Acts on checked rows: when ResolveDeletedChecked() is true the checked trades are
        /// restored with RevertDeletedTrades, otherwise they are virtually deleted with
        /// VirtualDeleteTrades.
        /// </summary>
        private void DeleteOrRestoreCheckedTrades()
        {
            Action exeAction = null;
            var selection = new CheckedBatchSelection();
            selection.Owner = this;
            selection.tradeList = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            // A null or empty selection shows an information message matching the current mode and
            // starts no task.
            if (selection.tradeList == null || CountTrades(selection.tradeList) <= 0)
            {
                ShowMessageWithButtons(ResolveDeletedChecked() ? GetResourceText(246764) : GetResourceText(246738), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            var state = new BatchState();
            state.Context = selection;
            state.processCount = CountTrades(selection.tradeList);
            if (ResolveDeletedChecked())
            {
                var result = ShowMessageWithButtons(FormatWithArg(GetResourceText(246502), CountTrades(selection.tradeList)), GetResourceText(732), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
                // The comparison is strict: 101 trades set the wait message, 100 do not.
                if (state.processCount > 100)
                {
                    SetWaitMessage(GetMainViewModel(), GetResourceText(264490));
                }
                exeAction = state.RevertDeletedTrades;
            }
            else
            {
                var result = ShowMessageWithButtons(FormatWithArg(GetResourceText(246560), CountTrades(selection.tradeList)), GetResourceText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                if (result != MessageBoxResult.OK)
                {
                    return;
                }
                if (state.processCount > 100)
                {
                    SetWaitMessage(GetMainViewModel(), GetResourceText(264512));
                }
                exeAction = state.VirtualDeleteTrades;
            }

            // Only reached after OK was confirmed, so exeAction is always assigned here; any wait
            // message is already set before the task starts.
            StartTask(GetTaskFactory(), exeAction);
        }

        /// <summary>
        /// DeleteHighlightTradeCommand: as DeleteOrRestoreCheckedTrades, over the highlighted rows.
        /// </summary>
        private void DeleteOrRestoreHighlightedTrades()
        {
            Action exeAction = null;
            var selection = new BatchSelection();
            selection.Owner = this;
            selection.tradeList = GridTrade.Ext_GetSelectedHighlight<TradeInfo>();
            if (selection.tradeList == null || CountTrades(selection.tradeList) <= 0)
            {
                ShowMessageWithButtons(ResolveDeletedChecked() ? GetResourceText(246712) : GetResourceText(246686), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The count is stored once and reused in the confirmation text below.
            var state = new BatchProgress();
            state.Context = selection;
            state.processCount = CountTrades(selection.tradeList);
            if (ResolveDeletedChecked())
            {
                if (ShowMessageWithButtons(FormatWithArg(GetResourceText(246502), state.processCount), GetResourceText(732), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                    return;
                if (state.processCount > 100)
                    SetWaitMessage(GetMainViewModel(), GetResourceText(264490));
                exeAction = state.RevertDeletedTrades;
            }
            else
            {
                if (ShowMessageWithButtons(FormatWithArg(GetResourceText(246560), state.processCount), GetResourceText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                    return;
                if (state.processCount > 100)
                    SetWaitMessage(GetMainViewModel(), GetResourceText(264512));
                exeAction = state.VirtualDeleteTrades;
            }
            StartTask(GetTaskFactory(), exeAction);
        }

        /// <summary>
        /// EditTradeCommand: several highlighted trades open the batch editor, one opens the editor.
        /// </summary>
        private void EditSelectedTrades()
        {
            var highlightTradeList = GridTrade.Ext_GetSelectedHighlight<TradeInfo>();
            // Zero highlighted rows return quietly, with no message.
            if (highlightTradeList.Count == 0)
                return;
            // Both editors open as modal dialogs; with exactly one row, element 0 goes to the
            // single-trade editor.
            if (highlightTradeList.Count > 1)
                new Zenmetra.Views.BatchEditTrade(highlightTradeList).ShowDialog();
            else
                new Zenmetra.Views.EditTrade(highlightTradeList[0]).ShowDialog();
        }

        /// <summary>
        /// SelectedTradeChangedCommand: reloads the item and print-record lists of SelectedTrade.
        /// </summary>
        private void LoadSelectedTradeDetails()
        {
            try
            {
                // Without a selected trade both lists are replaced with empty collections, so no
                // stale details stay bound.
                if (SelectedTrade == null)
                {
                    OrderList = new System.Collections.ObjectModel.ObservableCollection<OrderInfo>();
                    TradePrintRecordList = new System.Collections.ObjectModel.ObservableCollection<PrintRecordsInfo>();
                    return;
                }
                // Orders are fetched by TradeId but print records by TradeNo, through a cast of
                // printRecordService to the concrete PrintRecords type.
                OrderList = new System.Collections.ObjectModel.ObservableCollection<OrderInfo>(orderService.GetModelList(SelectedTrade.TradeId));
                TradePrintRecordList = new System.Collections.ObjectModel.ObservableCollection<PrintRecordsInfo>(((Zenmetra.BLL.PrintRecords)printRecordService).GetModelByTradeNo(SelectedTrade.TradeNo));
            }
            catch (Exception ex) { logger.Error(ex.Message, ex); }
        }

        /// <summary>
        /// Permanently removes checked rows with no restore branch; unlike the other delete paths,
        /// it confirms before building the batch object that runs the work.
        /// </summary>
        private void CompletelyRemoveCheckedTrades()
        {
            Action exeAction = null;
            var tradeList = new BatchSelectionState();
            tradeList.Owner = this;
            tradeList.tradeList = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            // A null or empty checked set shows an information message and stops.
            if (tradeList.tradeList == null || CountTrades(tradeList.tradeList) <= 0)
            {
                ShowMessageWithButtons((string)GetResourceText(165898), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            var result = ShowMessageWithButtons(FormatWithArg(GetResourceText(165708), CountTrades(tradeList.tradeList)), GetResourceText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (result != MessageBoxResult.OK)
            {
                return;
            }

            var scope = new BatchDeleteScope();
            scope.Scope = tradeList;
            scope.processCount = CountTrades(tradeList.tradeList);
            // Same strict threshold as the other batches: the wait message appears only above 100
            // trades.
            if (scope.processCount > 100)
            {
                SetWaitMessage(GetMainViewModel(), GetResourceText(165872));
            }

            exeAction = scope.DeleteSelectedTrades;
            StartTask(GetTaskFactory(), exeAction);
        }

        #endregion

        #region 菜单事件

        /// <summary>
        /// Maps each context-menu id to a grid helper acting on GridTrade; ids not listed fall
        /// through and do nothing.
        /// </summary>
        private void HandleGridMenuCommand(GridViewMenuId level)
        {
            switch (level)
            {
                case GridViewMenuId.SelectAll:
                    SelectAllRows(GridTrade);
                    break;
                case GridViewMenuId.UnSelectAll:
                    UncheckAllRows(GridTrade);
                    break;
                case GridViewMenuId.SelectHighlight:
                    SelectHighlightedRows(GridTrade);
                    break;
                case GridViewMenuId.UnSelectHighlight:
                    UnselectHighlightedRows(GridTrade);
                    break;

                // Inverts the state of the highlighted rows, as the helper's name indicates.
                case GridViewMenuId.AntielectionhHighlighted:
                    InvertHighlightedRows(GridTrade);
                    break;
            }

        }

        private void OnFilterButtonClick(ToggleButton tg)
        {
            // Buttons without a tag are ignored, so activeButton keeps its last value.
            if (GetElementTag(tg) == null)
            {
                return;
            }
            // The tag is cast straight to ButtonId, so every tagged filter button must carry a
            // ButtonId value.
            activeButton = (ButtonId)GetElementTag(tg);
            // Only the suspended-trade toggle switches modes: when checked, the permanent-remove
            // button becomes visible and both delete captions take their alternate resource texts;
            // when unchecked, the button collapses and the captions revert.
            if (activeButton == ButtonId.SuspendedTrade)
            {
                var temp = tg.IsChecked == true;
                CompletelyRemoveVisibility = temp ? Visibility.Visible : Visibility.Collapsed;
                DeleteHighlightText = (string)GetResourceText(temp ? 247018 : 246380);
                DeleteCheckedText = (string)GetResourceText(temp ? 247030 : 246392);
                // The captions are set both on this view model and on the main view model so the
                // two displays stay in step.
                SetDeleteHighlightText(GetMainViewModel(), GetResourceText(temp ? 247018 : 246380));
                SetDeleteCheckedText(GetMainViewModel(), GetResourceText(temp ? 247030 : 246392));
            }

            // The all, suspended and all-paid buttons go through CheckLoginInfo; every other
            // button filters the TradeList already held here with ApplyFilters.
            if (activeButton != ButtonId.AllTrade && activeButton != ButtonId.SuspendedTrade && activeButton != ButtonId.AllPaidTrade)
            {
                ApplyFilters(TradeList);
            }
            else
            {
                CheckLoginInfo();
            }
        }

        #endregion
    }
}
