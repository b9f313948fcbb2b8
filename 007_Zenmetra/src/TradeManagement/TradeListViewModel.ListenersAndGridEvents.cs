/*
 * Handles the trade list's filtering, its reaction to navigation and shop changes, and the trade
 * grid's events. Menu and window callbacks mostly forward to existing commands, and navigation
 * changes decide whether trades load, load by a saved filter, or wait for a date range.
 * RegisterGridEvents attaches the grid handlers, and none of them run until it has been called.
 * cbGird_EditValueChanged clears waybill numbers when the delivery form column changes, and uses
 * the shared cellEditPending flag to tell a confirmed multi-row change from a single-row one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using AppState;
using DevExpress.Xpf.Grid;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.Views;
using ReportExport;
using Zenmetra.ViewModels.TradeEditing;

namespace TradeManagement
{
    partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor, ReportExport.IReportExporter
    {

        #region Commands
        /// <summary>
        /// 打开左侧的筛选界面
        /// </summary>
        private void ApplyTradeFilter()
        {
            //根据选择，查找订单并刷新
            ListFilter filter = new ListFilter(ListIdent.MainTradeList);
            // ShowDialog returns a nullable bool, so the filter is applied only when the dialog
            // was confirmed with true and a selected filter exists.
            var r = filter.ShowDialog();
            if (r != null && r == true && GetSelectFilter(GetListFilterViewModel(filter)) != null)
            {
                try
                {
                    // If building or setting the filter string throws, the error is only logged
                    // with the exception text and the method returns.
                    SetGridFilterString(GridTrade, GetListFilterString(GetSelectFilter(GetListFilterViewModel(filter))));
                }
                catch (Exception ex)
                {
                    LogError(logger, Resource.e0016 + ex.ToString());

                    return;
                }
            }
        }
        /// <summary>
        /// 清空当前的筛选条件
        /// 走查询全量数据
        /// </summary>
        private void ClearTradeFilter()
        {
            // An empty filter string removes the grid filter, so every loaded row is shown again.
            SetGridFilterString(GridTrade, string.Empty);
        }

        public void OnMainWinShown()
        {
        }

        /// <summary>
        /// 按筛选条件在后台加载订单
        /// </summary>
        /// <param name="filtertrade"></param>
        private void LoadTradesByFilter(TradeFilterInfo filtertrade)
        {
            // FilterState carries the owner and the filter into the background task, and StartNew
            // returns without waiting for the trades to load.
            FilterState state = new FilterState();
            state.Owner = this;
            state.filtertrade = filtertrade;
            Task.Factory.StartNew(new Action(state.LoadFilteredTrades));
        }
        #endregion

        /// <summary>
        /// 刷新左侧的订单数量
        /// </summary>
        public void LeftNavItemChange()
        {
            // Visibility is updated from the selected item before the null check below.
            ToggleVisibilityBasedOnTag((MainLeftNavItem)GetSelectedLeftNavItem(GetMainViewModel()));
            MainLeftNavItem item = (MainLeftNavItem)GetSelectedLeftNavItem(GetMainViewModel());

            if (item == null)
                return;
            // An item whose tag is a TradeFilterInfo is a saved filter, so it loads trades by that
            // filter and skips the count threshold entirely.
            if (GetNavItemTag(item) is TradeFilterInfo)
            {
                LoadTradesByFilter((TradeFilterInfo)GetNavItemTag(item));
                return;
            }
            // A count of 0 is refreshed first, so an item that has not been counted yet is counted
            // before the threshold test.
            if (GetNavItemTradeCount(item) == 0)
                RefreshTradeCount(item);
            // With a count of 2500 the date picker is hidden and trades load through
            // CheckLoginInfo. With 4000 the picker opens instead, and the lists are left empty
            // until a date range is chosen.
            if (GetNavItemTradeCount(item) <= 3000)
            {
                if (ChooseDateIsOpen)
                    ChooseDateIsOpen = false;
                BtnChooseDateVisibility = Visibility.Collapsed;
                CheckLoginInfo();
            }
            else
            {
                BtnChooseDateVisibility = Visibility.Visible;
                ChooseDateIsOpen = true;
                TradeList = new ObservableCollection<TradeInfo>();
                OrderList = new ObservableCollection<OrderInfo>();
                TradePrintRecordList = new ObservableCollection<PrintRecordsInfo>();
            }
        }

        public void ShopListChange()
        {
            LoginInfo ShopList = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (ShopList != null)
            {
                // The save caption is built by formatting resource r0004 with the current shop's
                // type name.
                FlagMemoSaveCaption = string.Format(Resource.r0004, GetShopTypeName(GetShopType(ShopList)));

                CheckLoginInfo();

                // After a shop switch, the trade counts are refreshed through the same command the
                // button menu uses.
                ButtonMenuItemClickCommand.Execute(ButtonId.RefreshTradeCount);
            }
        }

        public void DeleteHighlightTrade()
        {
            DeleteHighlightTradeCommand.Execute(null);
        }

        public void EditTrade()
        {
            EditTradeCommand.Execute(null);
        }
        public void DeleteCheckedTrade()
        {
            DeleteCheckedTradeCommand.Execute(null);
        }
        public void CheckedTrade(GridViewMenuId c)
        {

            HandleGridMenuCommand(c);
        }

        public void ExportReport()
        {
            // The export window is built on the trade grid view, with null passed as the second
            // argument.
            ExportTrades export = new ExportTrades(GetTradeGridView(), null);
            ShowWindow(export);
        }

        /// <summary>
        /// 订单列表的事件绑定
        /// </summary>
        private void RegisterGridEvents()
        {
            // Passing true for handledEventsToo lets the handler see Return even after the grid
            // has already handled the key.
            GridTrade.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnGridPreviewKeyDown), true);
            GetTradeGridView().ShownEditor += new EditorEventHandler(HandleGridCellEdit);
            GetTradeGridView().CellValueChanged += new CellValueChangedEventHandler(HandleCellValueChanged);
            GetTradeGridView().ShowGridMenu += new GridMenuEventHandler(OnGridMenuShowing);
            // CellValueChanging fires before the new value is committed, which lets the handler
            // cancel the row edit.
            GetTradeGridView().CellValueChanging += new CellValueChangedEventHandler(cbGird_EditValueChanged);
        }


        /// <summary>
        /// 修改物流模板时清空运单号
        /// </summary>
        private void cbGird_EditValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Only the column whose field name equals resource text 70080 is handled, and edits to
            // any other column return at once.
            if (!string.Equals(e.Column.FieldName, (string)GetResourceText(70080)))
                return;

            // The flag is reset on every change and becomes true only after the user confirms a
            // change to several rows.
            cellEditPending = false;

            TradeInfo tradeInfo = null;

            tradeInfo = GridTrade.GetRow(e.RowHandle) as TradeInfo;

            if (tradeInfo == null)
                return;

            List<TradeInfo> cbGridSource = null;

            // If the edited row is selected, the change covers all selected checked rows;
            // otherwise it covers only this row.
            if (IsSelected(tradeInfo))
            {
                cbGridSource = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);//获取多选的订单列表数据
            }
            else
            {
                cbGridSource = new List<TradeInfo>();
                cbGridSource.Add(tradeInfo);
            }

            // The confirmation text differs for an empty new value and a named one. If the user
            // presses Cancel, only the edited row is processed below.
            if (cbGridSource.Count > 1)
            {
                string message = (string)GetResourceText(270458)
                    + (string.IsNullOrEmpty(Convert.ToString(e.Value))
                        ? (string)GetResourceText(270546)
                        : (string)GetResourceText(270534) + e.Value + (string)GetResourceText(270540))
                    + (string)GetResourceText(270560);

                if (MessageBox.Show(message, (string)GetResourceText(270718), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                    cellEditPending = true;
            }

            UserDlyFormsInfo userDlyFType = null;

            // Single-row path: with no waybill number there is nothing to do. If the row's current
            // form has MdType 1, the edit is cancelled; otherwise the waybill number is cleared.
            if (!cellEditPending)
            {
                if (IsNullOrEmptyString(GetTradeDlyBillNo(tradeInfo)))
                    return;

                userDlyFType = (UserDlyFormsInfo)GetDlyFormByName(userDlyFormsService, GetDlyForm(tradeInfo));

                if (userDlyFType != null && GetDlyFormMdType(userDlyFType) == 1)
                {
                    ShowMessageBox((string)GetResourceText(270802), "系统提示");
                    CancelRowEdit(GetTradeGridView());
                    return;
                }

                SetTradeDlyBillNo(tradeInfo, string.Empty);
                return;
            }

            // Multi-row path: rows without a waybill number are skipped. The first row whose form
            // has MdType 1 and differs from the new value stops the loop, but rows before it have
            // already had their numbers cleared.
            foreach (var item in cbGridSource)
            {
                if (IsNullOrEmptyString(GetTradeDlyBillNo(item)))
                    continue;

                userDlyFType = (UserDlyFormsInfo)GetDlyFormByName(userDlyFormsService, GetDlyForm(item));

                if (userDlyFType != null && GetDlyFormMdType(userDlyFType) == 1
                    && !TextEquals(TrimText(GetDlyForm(item)), TrimText(Convert.ToString(e.Value))))
                {
                    ShowMessageBox(string.Format((string)GetResourceText(270738), GetTradeNo(item), GetDlyForm(item)), "系统提示");
                    CancelRowEdit(GetTradeGridView());
                    return;
                }

                // Only MdType 0 clears the number. Rows with an unknown form or any other type
                // keep theirs.
                if (userDlyFType != null && GetDlyFormMdType(userDlyFType) == 0)
                {
                    SetTradeDlyBillNo(item, string.Empty);
                }
            }
        }

        /// <summary>
        /// 订单列表右键菜单
        /// </summary>
        private void OnGridMenuShowing(object sender, GridMenuEventArgs e)
        {
            if (e.MenuType == null)
                return;
            // Only row-cell context menus update the menu state.
            if (e.MenuType.Value != GridMenuType.RowCell)
                return;

            if (GetMainWindow() == null)
            {
                SyncDeliveryAddrIsEnabled = false;
                return;
            }

            // Address sync is enabled only when the current shop is a TaoBao shop and
            // ShopSyncService.isSyncEnabled is true.
            if (GetCurrentShopLogin() == null || !IsShopTaoBao(GetCurrentShopLogin()))
                SyncDeliveryAddrIsEnabled = false;
            else if (ShopSyncService.isSyncEnabled)
                SyncDeliveryAddrIsEnabled = true;
            else
                SyncDeliveryAddrIsEnabled = false;

            var selectedTrades = GridTrade.GetSelectedRowHandles();

            // The edit header uses r0010 when more than one row is selected and r0009 otherwise.
            EditTradeHeader = selectedTrades.Length > 1 ? Resource.r0010 : Resource.r0009;
        }

        private void OnGridPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (GetTradeGridView().ActiveEditor == null)
                return;
            if (e.Key != Key.Return)
                return;

            // Return moves to the next row only while ThinkNoText equals "批量高亮" and an editor is
            // active.
            bool isHighlight = string.Equals(ThinkNoText, "批量高亮");

            if (!isHighlight)
                return;

            // On the last row, the next handle is invalid, so focus stays where it is.
            if (!GridTrade.IsValidRowHandle(GetTradeGridView().FocusedRowHandle + 1))
                return;

            GetTradeGridView().MoveNextRow();
            // The selection is cleared before selecting the newly focused row, so only that row is
            // left selected.
            GridTrade.UnselectAll();
            GridTrade.SelectItem(GetTradeGridView().FocusedRowHandle);
        }
    }

}
