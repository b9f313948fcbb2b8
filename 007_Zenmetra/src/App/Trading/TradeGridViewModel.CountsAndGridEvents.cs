/*
 * Counts trades for left-navigation items and reacts to events on the trade grid. The
 * parameterless RefreshTradeCount zeroes totalTradeCount and hands RefreshNavTradeCounts to a
 * background task. The per-item overload builds a query text from localized fragments chosen by
 * the item's id, asks GetTradeCountBySms for a count, stores it on the item and, for some ids,
 * adds it to the running total. SubscribeGridEvents wires three handlers: one sets
 * SyncDeliveryAddrIsEnabled when a row-cell menu opens, and one appends a second sort key when the
 * grid is sorted on one particular column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;

namespace App.Trading
{
    internal partial class TradeGridViewModel : Zenmetra.ViewModels.ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor
    {
        /// <summary>
        /// Static delegate from a login to its shop id, built on first use inside
        /// RefreshTradeCount(navItem) and reused by every instance after that.
        /// </summary>
        private static System.Func<Zenmetra.ViewModels.LoginInfo, int> shopIdSelector;
        /// <summary>
        /// Running sum of the counts of nav items whose branch sets addToTotal; only the
        /// parameterless RefreshTradeCount sets it back to zero.
        /// </summary>
        private int totalTradeCount;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshTradeCount()
        {
            // The total is cleared before the task starts, so later per-item counts add up from
            // zero instead of from the previous refresh.
            totalTradeCount = 0;
            System.Action refreshAction = new System.Action(RefreshNavTradeCounts);
            // The refresh is queued on the factory from GetTaskFactory, and this method returns
            // without waiting for it.
            TradeManagement.TradeListViewModel.StartTask(Orders.TradeFieldAccessors.GetTaskFactory(), refreshAction);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshTradeCount(Zenmetra.Models.MainLeftNavItem navItem)
        {
            // A null item, or one whose id is 0, gets no count at all, and nothing is logged.
            bool hasNavId = navItem != null && TradeManagement.TradeListViewModel.GetNavItemId(navItem) != 0;
            if (!hasNavId)
            {
                return;
            }
            try
            {
                Zenmetra.ViewModels.LoginInfo selectedShop = (Zenmetra.ViewModels.LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(Dashboard.MainWindowViewModel.GetShopsBinding(GetMainWindow()));
                // The text starts empty; each later step hands the text so far, plus a new
                // fragment, to ResolveBinding and casts the result back to string.
                string text = string.Empty;
                System.Collections.Generic.List<Zenmetra.ViewModels.LoginInfo> selectedShops = ((Zenmetra.ViewModels.ShoplistBindingViewModel)Dashboard.MainWindowViewModel.GetShopsBinding(GetMainWindow())).SelectedShops;
                if (shopIdSelector == null)
                {
                    shopIdSelector = new System.Func<Zenmetra.ViewModels.LoginInfo, int>(GetLoginShopId);
                }
                // Ids come from every shop in SelectedShops, e.g. shops with ids 3 and 7 are
                // joined with the separator text as 3, separator, 7; the shop fragment is only
                // added when a single selected item exists as well.
                int[] fromShops = selectedShops.Select(shopIdSelector).ToArray();
                if (selectedShop != null)
                {
                    text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, FormatString(GetLocalizedText(162982), string.Join((string)GetLocalizedText(20680), fromShops)));
                }

                // Defaults for ids that match no branch: no SMS type, and the count is not added
                // to the total.
                Zenmetra.Models.SMSType smsType = Zenmetra.Models.SMSType.None;
                bool addToTotal = false;
                bool isUnknownNav = navItem == null || TradeManagement.TradeListViewModel.GetNavItemId(navItem) == 0;
                int navId;
                if (!isUnknownNav)
                {
                    navId = TradeManagement.TradeListViewModel.GetNavItemId(navItem);
                    // Ids above 300 go through the if chain for 500, 1200 and 1300; any other id
                    // above 300 keeps only the shop fragment and is not totalled.
                    if (navId > 300)
                    {
                        if (navId == 500)
                        {
                            text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, FormatString(GetLocalizedText(248466), 2));
                            text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                            AppendQueryParts(ref text);
                            addToTotal = true;
                        }
                        else if (navId == 1200)
                        {
                            // This branch assigns text directly instead of passing it through
                            // ResolveBinding, so any shop fragment built above is replaced.
                            text = (string)FormatString(GetLocalizedText(163880), GetLocalizedText(163904));
                            text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(163916));
                            addToTotal = true;
                        }
                        else if (navId == 1300)
                        {
                            text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(248524));
                            text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 1));
                            addToTotal = true;
                        }
                    }
                    else
                    {
                        // Ids up to 300 use the switch; an id not listed, such as 150, leaves the
                        // text as built so far.
                        switch (navId)
                        {
                            // Id 100 builds the same text as 101 and 102, but keeps SMSType.None
                            // and is not added to the total.
                            case 100:
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, FormatString(GetLocalizedText(163114), 1));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                                AppendQueryParts(ref text);
                                break;
                            case 101:
                            case 102:
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, FormatString(GetLocalizedText(163114), 1));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                                AppendQueryParts(ref text);
                                // Only 101 and 102 query with the Remind SMS type.
                                smsType = Zenmetra.Models.SMSType.Remind;
                                addToTotal = true;
                                break;
                            case 200:
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(248408));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(162962));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                                break;
                            case 201:
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(248408));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(162962));
                                // Cases 201, 202 and 203 differ only in the number formatted into
                                // this fragment: 0, 1 and 2.
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, FormatString(GetLocalizedText(248434), 0));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                                addToTotal = true;
                                break;
                            case 202:
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(248408));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(162962));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, FormatString(GetLocalizedText(248434), 1));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                                addToTotal = true;
                                break;
                            case 203:
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(248408));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(162962));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, FormatString(GetLocalizedText(248434), 2));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                                addToTotal = true;
                                break;
                            case 300:
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(163142));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, GetLocalizedText(162962));
                                text = (string)TradeManagement.TradeListViewModel.ResolveBinding(text, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                                addToTotal = true;
                                break;
                        }
                    }
                }

                // Only id 102 sets the flag; 101 sets it to false explicitly, and every other id
                // keeps false.
                bool countFlag = false;
                // The id is read again here because navId was only assigned inside the branch
                // above.
                navId = TradeManagement.TradeListViewModel.GetNavItemId(navItem);
                switch (navId)
                {
                    case 101:
                        countFlag = false;
                        break;
                    case 102:
                        countFlag = true;
                        break;
                }
                // The count comes from the service, queried with the text built above, the flag
                // and the SMS type.
                int tradeCount = GetTradeCountBySms(tradeService, text, countFlag, smsType);
                SetNavItemTradeCount(navItem, tradeCount);
                if (addToTotal)
                {
                    totalTradeCount += tradeCount;
                }
                // Counts above 999 are shown as a fixed localized text instead of digits, so 999
                // shows as 999 and 1000 as that text.
                SetNavItemTradeCountText(navItem, tradeCount > 999 ? GetLocalizedText(248660) : tradeCount.ToString());
            }
            catch (Exception exception)
            {
                // Any failure is logged with a localized message; if it happens before
                // SetNavItemTradeCount, the item keeps whatever count it showed before.
                TradeManagement.TradeListViewModel.LogError(logger, GetLocalizedText(248548), exception);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SubscribeGridEvents()
        {
            // Sorting is hooked on the grid itself, while cell edits and menu opening are hooked
            // on the table view found by FindTradeTableView.
            AddStartSortingHandler(GridTrade, new RoutedEventHandler(OnGridSortChanged));
            TradeManagement.TradeListViewModel.AddCellValueChangedHandler(FindTradeTableView(), new CellValueChangedEventHandler(OnCellValueChanged));
            TradeManagement.TradeListViewModel.AddShowGridMenuHandler(FindTradeTableView(), new GridMenuEventHandler(OnGridMenuOpening));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGridMenuOpening(object sender, GridMenuEventArgs e)
        {
            GridMenuType? menuType = e.MenuType;
            // Menus without a type, or of any type other than RowCell, return without touching
            // SyncDeliveryAddrIsEnabled, so it keeps its last value.
            if (!menuType.HasValue)
            {
                return;
            }
            menuType = e.MenuType;
            if (menuType.Value != GridMenuType.RowCell)
            {
                return;
            }
            if (Zenmetra.MainWindow.GetMainWindowInstance() == null)
            {
                // Without a main window instance the option is turned off.
                SyncDeliveryAddrIsEnabled = false;
                return;
            }
            // The option is also turned off when there is no current shop login or IsTaoBaoShop
            // reports false for it.
            bool notTaoBao = TradeManagement.TradeListViewModel.GetCurrentShopLogin() == null || !Dashboard.MainWindowViewModel.IsTaoBaoShop(TradeManagement.TradeListViewModel.GetCurrentShopLogin());
            if (notTaoBao)
            {
                SyncDeliveryAddrIsEnabled = false;
                return;
            }
            // For a qualifying shop, the option simply follows the sync service's isSyncEnabled
            // flag.
            if (AppState.ShopSyncService.isSyncEnabled)
            {
                SyncDeliveryAddrIsEnabled = true;
            }
            else
            {
                SyncDeliveryAddrIsEnabled = false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnGridSortChanged(object sender, RoutedEventArgs e)
        {
            // Acting only when exactly one sort entry exists keeps this handler from adding a key
            // again: once the extra entry is in, the count is 2 and later sort starts return here.
            if (GetGridSortInfoCount(GetGridSortInfo(GridTrade)) != 1)
            {
                return;
            }
            // The single sort must be on the field whose name equals localized text 248670;
            // sorting on any other column is left as it is.
            if (!TradeManagement.TradeListViewModel.StringEquals(GetGridSortFieldName(((Collection<GridSortInfo>)GetGridSortInfo(GridTrade))[0]), GetLocalizedText(248670)))
            {
                return;
            }
            GridSortInfo currentSort = ((Collection<GridSortInfo>)GetGridSortInfo(GridTrade))[0];
            // The new entry goes in after the column the user clicked, so the clicked column stays
            // the first sort key and the new one only orders rows that tie on it.
            // Both keys share one direction.
            GridSortInfo extraSort = new GridSortInfo((string)GetLocalizedText(20828), GetGridSortOrder(currentSort));
            // Adding to the grid's sort collection is what makes the grid use the second key.
            GetGridSortInfo(GridTrade).Add(extraSort);
        }
    }
}
