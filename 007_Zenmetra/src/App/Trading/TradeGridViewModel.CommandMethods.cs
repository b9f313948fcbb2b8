/*
 * Command handlers for the trade grid. The area filter reset clears both region selection lists
 * and the region checkboxes, reloads the trade list and closes the filter popup. Row navigation
 * moves the grid focus and keeps the grid selection in step with it. The print, pick-table, memo,
 * export and packaging commands each read the checked rows of GridTrade, check those rows and the
 * shop login, then open a window or dialog. RefundTrade hands its work to GridTrade's dispatcher
 * when it is called from another thread. The methods share the view model's filter lists, checkbox
 * flags, SelectedTrade and TradeList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace App.Trading
{
    internal partial class TradeGridViewModel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshAreaFilterState()
        {
            // Order matters here. SyncRegionChecks runs its own empty check while
            // SelectedXianXiangCunFilters still holds entries, and only then does
            // ResetRegionChecks clear that list, so the flag is worked out again below once both
            // lists are cleared.
            SyncRegionChecks();
            ResetRegionChecks();
            RefreshTradeList();

            AreaFilterIsOpen = false;

            // The filter button shows as checked only when either selection list still has an
            // entry after the clears and the reload above.
            var isEmpty = SelectedXianXiangCunFilters.Count() <= 0
                && SelectedStateNameFilters.Count() <= 0;
            AreaFilterIsChecked = !isEmpty;
        }

        /// <summary>
        /// 设置镇、村、乡、县
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetRegionChecks()
        {
            ClearStringList(SelectedXianXiangCunFilters);
            县IsChecked = false;
            乡IsChecked = false;
            村IsChecked = false;
            镇IsChecked = false;
            反选IsChecked = false;
        }

        /// <summary>
        /// 设置省市区
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncRegionChecks()
        {
            ClearStringList(SelectedStateNameFilters);
            #region 全部单选框设置成False
            {
                港澳台IsChecked = false;
                东北IsChecked = false;
                华北IsChecked = false;
                华东IsChecked = false;
                华中IsChecked = false;
                江浙沪IsChecked = false;
                华南IsChecked = false;
                西北IsChecked = false;
                西南IsChecked = false;
            }
            #endregion
            #region 省市区过滤器[按省市区做筛选]
            {
                // Each AreaInfo entry is unchecked through the shared list view model, so the
                // popup's items are unchecked as well as the list being cleared.
                foreach (var selectedArea in AreaInfo)
                {
                    TradeManagement.TradeListViewModel.SetCheckBoxChecked(selectedArea, false);
                }
            }
            #endregion

            // Only SelectedStateNameFilters has been cleared at this point. When
            // RefreshAreaFilterState is the caller, the other list may still hold entries, so this
            // flag can come out true until that caller sets it again.
            var emptyState = SelectedStateNameFilters.Count() <= 0;
            var emptyArea = SelectedXianXiangCunFilters.Count() <= 0;
            if (emptyArea && emptyState)
            {
                AreaFilterIsChecked = false;
                return;
            }
            AreaFilterIsChecked = true;//不为空则为选中状态
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Dev 14.2.5 改用TableView.FormatConditions实现")]
        public void LegacyFormatConditionsA()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Dev 14.2.5 改用TableView.FormatConditions实现")]
        public void LegacyFormatConditionsB()
        {
        }

        /// <summary>
        /// 上一行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Zenmetra.Models.TradeInfo MovePrevRow()
        {
            // The focused handle is read before the move so the old row is unselected, then read
            // again after it so the new focused row is selected. SelectedTrade is returned as it
            // stands after these calls.
            UnselectGridItem(GridTrade, GetFocusedRowHandle(FindTradeTableView()));
            MovePrevGridRow(FindTradeTableView());
            SelectGridItem(GridTrade, GetFocusedRowHandle(FindTradeTableView()));
            return SelectedTrade;
        }

        /// <summary>
        /// 下一行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Zenmetra.Models.TradeInfo MoveNextRow()
        {
            // Same three steps as MovePrevRow, moving forward instead.
            UnselectGridItem(GridTrade, GetFocusedRowHandle(FindTradeTableView()));
            MoveNextGridRow(FindTradeTableView());
            SelectGridItem(GridTrade, GetFocusedRowHandle(FindTradeTableView()));
            return SelectedTrade;
        }

        /// <summary>
        /// 获取当前行和可视行数
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Tuple<int, int> GetFocusedRowAndCount()
        {
            var focusedRowHandle = 0;
            var visibleRowCount = 0;
            // Item1 is the focused row handle of the trade table view and Item2 is the grid's
            // visible row count. The zero starting values are always overwritten.
            focusedRowHandle = FindTradeTableView().FocusedRowHandle;
            visibleRowCount = GridTrade.VisibleRowCount;
            return Tuple.Create(focusedRowHandle, visibleRowCount);
        }

        /// <summary>
        /// 导出发货单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PrintPickDocument()
        {
            // When shop sync is off, the version tip is shown instead and no document is
            // opened.
            if (!AppState.ShopSyncService.isSyncEnabled)
            {
                global::VersionNotices.VersionTipLauncher.ShowVersionTip();
                return;
            }

            // Ext_GetSelectedChecked gives the checked rows of GridTrade. A null or empty result
            // stops the command with a message.
            var rows = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
            if (rows == null || GetListCount(rows) == 0)
            {
                ShowMessageBox(GetLocalizedText(247078));
                return;
            }

            // The login is looked up in the loaded shop collection by the first row's shop type
            // and shop ident only, so all rows are printed under that one shop's login.
            var loginInfo = (Zenmetra.ViewModels.LoginInfo)Orders.TradeFieldAccessors.GetLoginInfo(TradeManagement.TradeListViewModel.LoadShopCollection(), GetTradeShopType(rows[0]), Orders.TradeFieldAccessors.GetTradeShopIdent(rows[0]));
            if (loginInfo == null)
            {
                ShowMessageBox(GetLocalizedText(247102));
                return;
            }

            // The statistic is tracked right after ShowWindow is called with the new document
            // window.
            var exportSaveDialog = new Zenmetra.PickDocument(rows, loginInfo);
            ShowWindow(exportSaveDialog);
            TradeManagement.TradeListViewModel.TrackStatistic(Zenmetra.ViewModels.Models.StatisticEnums.汇总表);
        }

        /// <summary>
        /// 导出配货单
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenPickTable()
        {
            // Same sync gate as PrintPickDocument.
            if (!AppState.ShopSyncService.isSyncEnabled)
            {
                global::VersionNotices.VersionTipLauncher.ShowVersionTip();
                return;
            }

            var rows = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
            if (rows != null && GetListCount(rows) > 0)
            {
                // Trades in TradeList that share shop, certificate and flag group with a checked
                // row, but are not checked themselves, are offered to the user. OK appends them to
                // rows; Cancel keeps only the checked set.
                var newRow = FilterSelectedTrades(rows);
                if (newRow != null && GetListCount(newRow) > 0)
                {
                    // The localized text is formatted with the number of extra trades found, so
                    // finding 3 fills 3 into that text.
                    var message = (string)FormatString(GetLocalizedText(247126), GetListCount(newRow));
                    if (ShowMessageBox(message, GetLocalizedText(247222), MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
                        rows.AddRange(newRow);
                }
            }

            // This is reached whatever happened above, including when rows is null or empty. The
            // table opens through ShowDialog and the statistic is tracked after that call returns.
            Zenmetra.PickTable documentList = new Zenmetra.PickTable(rows);
            documentList.ShowDialog();
            TradeManagement.TradeListViewModel.TrackStatistic(Zenmetra.ViewModels.Models.StatisticEnums.配货单);
        }

        /// <summary>
        /// Collects trades from TradeList that match a selected row on ShopNick, Ucertificate and
        /// IsFlagGroup but are not selected. For example, with A selected (nick X, cert 1) and
        /// TradeList holding A, B (X, 1) and C (X, 2), the result is [B].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Zenmetra.Models.TradeInfo> FilterSelectedTrades(List<Zenmetra.Models.TradeInfo> selectedRows)
        {
            var selRows = selectedRows;
            var newRow = new List<Zenmetra.Models.TradeInfo>();
            List<Zenmetra.Models.TradeInfo> resultRow = null;
            for (int i = 0; i < selRows.Count; i++)
            {
                resultRow = TradeList.Where(p => p.ShopNick == selRows[i].ShopNick && p.Ucertificate == selRows[i].Ucertificate && p.IsFlagGroup == selRows[i].IsFlagGroup).ToList();
                if (resultRow.Count > 0)
                {
                    foreach (var g in resultRow)
                    {
                        // Both checks use Contains, so a trade matched by several selected rows is
                        // added once, and a trade that is already selected is never added.
                        if (!newRow.Contains(g) && !selRows.Contains(g))
                            newRow.Add(g);
                    }
                }
            }
            return newRow;
        }

        /// <summary>
        /// 批量修改备注
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FlagMemoSave()
        {
            // The shop comes from the main window's shop list selection, not from the checked
            // rows.
            var loginInfo = (Zenmetra.ViewModels.LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(Dashboard.MainWindowViewModel.GetShopsBinding(GetMainWindow()));
            if (loginInfo == null)
            {
                Dashboard.MainWindowViewModel.ShowConfirmDialog(GetLocalizedText(247234), GetLocalizedText(732));
                return;
            }

            // Only shops that pass this shop-type check go on; any other shop gets a notice.
            if (!WaybillQuery.WaybillQueryViewModel.IsTaoBaoShop(loginInfo))
            {
                Dashboard.MainWindowViewModel.ShowConfirmDialog(GetLocalizedText(247288), GetLocalizedText(732));
                return;
            }

            if (!Zenmetra.ViewModels.ThreePlTradeViewModel.IsLoginOnline(loginInfo))
            {
                string webCookies;
                // When the shop is not logged in, a login is attempted. It can replace loginInfo
                // through ref, and the command stops without a message if the login fails or the
                // shop ident differs from the returned cookie string.
                var flag = Zenmetra.Services.TBShopReptile.LoginTaoBao(ref loginInfo, out webCookies, (string)GetLocalizedText(92730));
                if (flag == false || IsStringNotEqual(GetShopInfoIdent(loginInfo), webCookies))
                {
                    return;
                }
            }

            var rows = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
            if (rows == null || GetListCount(rows) == 0)
            {
                Dashboard.MainWindowViewModel.ShowConfirmDialog(GetLocalizedText(247308), GetLocalizedText(732));
                return;
            }

            // The memo dialog opens through ShowDialog and is given the shop login together with
            // all checked rows.
            Zenmetra.FlagMemoSave documentSave = new Zenmetra.FlagMemoSave(loginInfo, rows);
            documentSave.ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ValidateSelectedTrade()
        {
            // Does nothing without a selected trade or for a shop type the check rejects.
            // Otherwise the buyer ident is handed to DispatchLoad.
            if (SelectedTrade == null)
                return;

            if (!TradeManagement.TradeListViewModel.IsTaoBaoShopType(GetTradeShopType(SelectedTrade)))
                return;

            DispatchLoad(GetTradeBuyerIdent(SelectedTrade));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefundTrade(Zenmetra.Models.TradeInfo trade, bool isRefund)
        {
            Action replaceTradeAction = null;
            try
            {
                // Off GridTrade's dispatcher thread, ReplaceTrade is passed to
                // BeginDispatcherInvoke with that dispatcher and an empty argument array. On that
                // thread, ReplaceTrade runs at once.
                if (!DispatcherCheckAccess(GridTrade))
                {
                    if (replaceTradeAction == null)
                    {
                        replaceTradeAction = delegate
                        {
                            ReplaceTrade(trade, isRefund);
                        };
                    }

                    TradeManagement.TradeListViewModel.BeginDispatcherInvoke(Orders.TradeFieldAccessors.GetDispatcher(GridTrade), replaceTradeAction, new object[0]);
                }
                else
                {
                    ReplaceTrade(trade, isRefund);
                }
            }
            catch (Exception ex)
            {
                // Exceptions caught here are logged at debug level with the localized prefix and
                // are not rethrown.
                Reporting.ApiWrappers.LogDebug(logger, ConcatStrings(GetLocalizedText(247364), ex.ToString()));
            }
        }

        // Rebuilt from its name and callers; the trade list page's version is empty too.
        public void OnMainWinShown()
        {
        }

        // Rebuilt from its name and callers (as the trade list page does): the buttons follow the menu item, then the list reloads.
        public void LeftNavItemChange()
        {
            // Nothing is applied when the main window has no selected left-nav item.
            Zenmetra.Models.MainLeftNavItem item = (Zenmetra.Models.MainLeftNavItem)TradeManagement.TradeListViewModel.GetSelectedLeftNavItem(GetMainWindow());
            if (item == null)
                return;
            ApplyNavItemVisibility(item);
            RefreshLoginState();
        }

        // Rebuilt from its name and callers (as the trade list page does): a selected shop reloads the list and the counts.
        public void ShopListChange()
        {
            // With no shop selected nothing happens. Otherwise the login state is refreshed before
            // the trade-count refresh command runs.
            if (WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(Dashboard.MainWindowViewModel.GetShopsBinding(GetMainWindow())) == null)
                return;
            RefreshLoginState();
            ButtonMenuItemClickCommand.Execute(Zenmetra.ViewModels.ButtonId.RefreshTradeCount);
        }

        // Rebuilt from its name and callers (as the member page's ContactIM): opens the buyer's contact link.
        private void DispatchLoad(string buyerIdent)
        {
            // The ident is passed to OpenUrl unchanged, with no checks.
            ProcessLauncher.ShellLauncher.OpenUrl(buyerIdent);
        }

        // Rebuilt from its name and callers (as the trade list page's LookTradeItem handler): opens the trade's page for its shop type.
        private void CopyTradeText()
        {
            if (SelectedTrade == null)
                return;
            string s = string.Empty;
            string shopType = GetTradeShopType(SelectedTrade);
            // The shop type is compared with localized names, and each match builds its own
            // address from the trade number. A type that matches none leaves s empty, and s is
            // still passed on.
            if (shopType == (string)GetLocalizedText(130740))
                s = string.Format((string)GetLocalizedText(247732), GetTradeNo(SelectedTrade));
            else if (shopType == (string)GetLocalizedText(92730))
                s = string.Concat(GetLocalizedText(247874), GetTradeNo(SelectedTrade), GetLocalizedText(248022));
            else if (shopType == (string)GetLocalizedText(92722))
                s = string.Concat(GetLocalizedText(269542), GetTradeNo(SelectedTrade));
            try
            {
                // Any exception from starting the process is shown in a message box instead of
                // being thrown.
                TradeManagement.TradeListViewModel.StartProcess(s);
            }
            catch (Exception e)
            {
                ShowMessageBox(e.Message, GetLocalizedText(110746), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        // Rebuilt from its name and callers (as the trade list page's ExportBuyerID handler): the checked trades' buyer ids, each once, comma-joined into the chosen file.
        private void ExportBuyerIDCommandExecute()
        {
            List<Zenmetra.Models.TradeInfo> trades = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
            if (trades.Count == 0)
            {
                ShowMessageBox("请勾选要导出的快递单再进行操作", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "Excel Files (*.xls)|*.xls";
            dialog.FileName = (string)GetLocalizedText(248108);
            if (dialog.ShowDialog() != true)
                return;
            // Each distinct buyer ident is written followed by a comma, so idents a, b, a give
            // "a,b,". The text replaces any file already at the chosen path.
            System.IO.File.WriteAllText(dialog.FileName, string.Concat(trades.Select(t => t.BuyerIdent).Distinct().Select(b => b + ",")));
        }

        // Rebuilt from its name and callers: the checked trades are packaged by PackageJob on a task behind a wait window.
        private void CreatePackage()
        {
            // The selection holds the view model and the checked trades, and the job holds the
            // selection, so ProcessPackaging can reach both through Owner.
            PackageSelection selection = new PackageSelection();
            selection.Owner = this;
            selection.tradeList = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
            if (selection.tradeList == null || GetListCount(selection.tradeList) == 0)
            {
                ShowMessageBox(GetLocalizedText(247308), GetLocalizedText(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            PackageJob job = new PackageJob();
            job.Owner = selection;
            job.waitWin = new Zenmetra.Views.ProgressWindow(string.Empty);
            // The wait window is shown before the task starts, so it is up while ProcessPackaging
            // runs on a pool thread.
            ShowWindow(job.waitWin);
            System.Threading.Tasks.Task.Factory.StartNew(job.ProcessPackaging);
        }
    }
}
