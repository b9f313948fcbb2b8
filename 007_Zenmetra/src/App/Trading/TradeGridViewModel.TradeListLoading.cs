/*
 * Builds a trade query from the selected shops, the deleted-state filter and the selected left
 * navigation item, loads and prepares the matching trades, and trims a trade collection by
 * receiver area. ApplyNavItemVisibility resets the checked filters and toolbar visibility for a
 * navigation item. LoadTradeList passes each clause through ResolveBinding, hands the finished
 * string to tradeService.GetModelList and gives the result to PrepareTradeList, which fills
 * NoFilterTradeList and empties OrderList and OpLogList. FilterTrades then removes trades in place
 * through ApplyReceiverFilters, which can first drop trades by state through ExcludeGroupedTrades.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Persistence;
using Resources2;

namespace App.Trading
{
    partial class TradeGridViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor
    {
        /// <summary>
        /// 根据菜单X层级 显示按钮
        /// </summary>
        internal void ApplyNavItemVisibility(MainLeftNavItem c)
        {
            // The navigation id chosen here is the same one LoadTradeList switches on, so ids 203,
            // 300, 500 and 1300 both pick query clauses there and turn buttons on here.
            int d = TradeManagement.TradeListViewModel.GetNavItemId(c);
            ClearValueTextItems(CheckedFilterList);
            // Every toggle is hidden first so buttons from the previous navigation item never stay
            // on; only the switch below turns any back on, and the unaudit, audit and all-paid
            // buttons stay hidden for every id.
            UnauditVisibility = Visibility.Collapsed;
            AuditVisibility = Visibility.Collapsed;
            AllPaidTradeVisibility = Visibility.Collapsed;
            CreatePackageVisibility = Visibility.Collapsed;
            IssueStatusVisible = false;
            IgnoreIssueVisibility = Visibility.Collapsed;
            // Example: id 300 shows only the create-package button, 1300 sets IssueStatusVisible
            // and shows the ignore-issue button, and any other id leaves all of them hidden.
            switch (d)
            {
                case 203:
                case 300:
                case 500:
                    CreatePackageVisibility = Visibility.Visible;
                    break;
                case 1300:
                    IssueStatusVisible = true;
                    IgnoreIssueVisibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Each clause is joined onto the current where string by ResolveBinding, so clause order
        /// follows call order; any exception, including one from the service, is logged with logger
        /// and leaves NoFilterTradeList as it was.
        /// </summary>
        private void LoadTradeList()
        {
            try
            {
                // The shop binding is read twice from the main window: once for the single
                // selected item, used only as a presence check, and once for SelectedShops, whose
                // ids go into the clause.
                var selectedShop = (LoginInfo)WaybillQuery.WaybillQueryViewModel.GetShoplistSelectedItem(Dashboard.MainWindowViewModel.GetShopsBinding(GetMainWindow()));
                var where = string.Empty;
                List<LoginInfo> selectedShops = ((ShoplistBindingViewModel)Dashboard.MainWindowViewModel.GetShopsBinding(GetMainWindow())).SelectedShops;
                int[] shopIds = selectedShops.Select(GetSelectedShopId).ToArray();
                // The shop clause is added only when an item is selected; its ids are joined with
                // a localized separator, so ids 3 and 7 become 3, the separator, then 7 inside the
                // formatted clause.
                if (selectedShop != null)
                {
                    where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, FormatString(GetLocalizedText(162982), string.Join((string)GetLocalizedText(20680), shopIds)));
                }
                // Exactly one of two deleted-state clauses is always appended, chosen by
                // IsDeletedFilterOn.
                if (!IsDeletedFilterOn())
                {
                    where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(163044));
                }
                else
                {
                    where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(163016));
                }

                MainLeftNavItem navItem = (MainLeftNavItem)TradeManagement.TradeListViewModel.GetSelectedLeftNavItem(GetMainWindow());
                // A null navigation item or one with id 0 skips the switch, so the query then
                // carries only the shop and deleted-state clauses.
                if (navItem != null && TradeManagement.TradeListViewModel.GetNavItemId(navItem) != 0)
                {
                    int navId = TradeManagement.TradeListViewModel.GetNavItemId(navItem);
                    switch (navId)
                    {
                        // Ids 100 to 102 share one branch; AppendQueryParts puts its two clauses
                        // between the formatted clause and the trailing ConcatObjects clause.
                        case 100:
                        case 101:
                        case 102:
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, FormatString(GetLocalizedText(163114), 1));
                            AppendQueryParts(ref where);
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                            break;
                        // Ids 200 to 203 share the same first two clauses and the same trailing
                        // ConcatObjects clause with 0; 201, 202 and 203 also add the 248434 clause
                        // formatted with 0, 1 and 2, which 200 leaves out.
                        case 200:
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(248408));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(162962));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                            break;
                        case 201:
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(248408));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(162962));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, FormatString(GetLocalizedText(248434), 0));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                            break;
                        case 202:
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(248408));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(162962));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, FormatString(GetLocalizedText(248434), 1));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                            break;
                        case 203:
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(248408));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(162962));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, FormatString(GetLocalizedText(248434), 2));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                            break;
                        // Id 300 follows the shape of 200 but starts with a different clause.
                        case 300:
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(163142));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(162962));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                            break;
                        // Unlike 100 to 102, id 500 adds the AppendQueryParts clauses after the
                        // trailing ConcatObjects clause.
                        case 500:
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, FormatString(GetLocalizedText(248466), 2));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 0));
                            AppendQueryParts(ref where);
                            break;
                        // Id 1200 replaces where outright instead of appending, so the shop and
                        // deleted-state clauses built above are dropped; the deleted-state choice
                        // is then rebuilt below.
                        case 1200:
                            where = (string)FormatString(GetLocalizedText(163880), GetLocalizedText(163904));
                            if (!IsDeletedFilterOn())
                            {
                                where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(163044));
                            }
                            else
                            {
                                where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(163016));
                            }
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(163916));
                            break;
                        // Id 1300 is the only branch that passes 1 rather than 0 to ConcatObjects.
                        case 1300:
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, GetLocalizedText(248524));
                            where = (string)TradeManagement.TradeListViewModel.ResolveBinding(where, Reporting.ApiWrappers.ConcatObjects(GetLocalizedText(248380), 1));
                            break;
                        // An unlisted id returns before any query, so the current list and detail
                        // collections stay as they were and nothing is logged.
                        default:
                            return;
                    }
                }
                // Apart from the where string, the arguments are fixed: false, an empty string and
                // the default SMSType.
                var trades = tradeService.GetModelList(where, false, "", default(SMSType));
                PrepareTradeList(trades);
            }
            catch (Exception x)
            {
                TradeManagement.TradeListViewModel.LogError(logger, GetLocalizedText(248548), x);
            }
        }

        /// <summary>
        /// Appends two clauses in a fixed order to the caller's string through ref; the second of
        /// them, 162962, is also appended directly by the cases for ids 200 to 300.
        /// </summary>
        private void AppendQueryParts(ref string query)
        {
            query = (string)TradeManagement.TradeListViewModel.ResolveBinding(query, GetLocalizedText(162902));
            query = (string)TradeManagement.TradeListViewModel.ResolveBinding(query, GetLocalizedText(162962));
        }

        private void PrepareTradeList(List<TradeInfo> tradeList)
        {
            for (var index = 0; index < tradeList.Count; index++)
            {
                var trade = tradeList[index];
                // ColorMark is reset to 201 on every loaded trade, whatever the service returned.
                trade.ColorMark = 201;
                if (ShopTypeInfo.IsTaoBao(trade.ShopType))
                {
                    // Only trades whose shop type passes ShopTypeInfo.IsTaoBao get IMImage set;
                    // others keep the value they were loaded with.
                    trade.IMImage = ResourceLookup.GetString2(248624);
                }
                // IsBlack is worked out per trade from the trade and its BuyerIdent.
                trade.IsBlack = StartupHelper.CheckShopFlag(trade, trade.BuyerIdent);
            }

            // Merging runs even on an empty list, while delivery forms and post fees are only
            // worked out when at least one trade was loaded.
            MergeSameBuyerOrders(tradeList);
            if (tradeList.Count > 0)
            {
                // AssignDeliveryForms returns a list that replaces the local one, so
                // SetTotalPostFeeByBuyer and NoFilterTradeList both use that returned list.
                tradeList = AssignDeliveryForms(tradeList);
                SetTotalPostFeeByBuyer(tradeList);
            }

            // The detail collections are replaced with empty ones so orders and operation logs
            // from an earlier selection do not remain.
            OrderList = new ObservableCollection<Zenmetra.Models.OrderInfo>();
            OpLogList = new ObservableCollection<OpLogInfo>();
            // NoFilterTradeList gets a new collection that copies the list's items, so later
            // removals from it do not change the loaded list.
            NoFilterTradeList = new ObservableCollection<TradeInfo>(tradeList);
        }

        /// <summary>
        /// Removes trades from the given collection in place, so the caller keeps the same instance
        /// with fewer items.
        /// </summary>
        private void FilterTrades(ObservableCollection<TradeInfo> trades)
        {
            ApplyReceiverFilters(trades);
        }


        #region --#根据按钮切换数据--


        /// <summary>
        /// Makes the same clearing call that ApplyNavItemVisibility makes first.
        /// </summary>
        private void ClearCheckedFilters()
        {
            ClearValueTextItems(CheckedFilterList);
        }

        /// <summary>
        /// 切换按钮
        /// </summary>
        private void SwitchTradeView()
        {
            switch (this.selectedButton)
            {
                #region --#ButtonId.AllTrade--
                case ButtonId.AllTrade:
                    break;
                #endregion

                #region  --ButtonId.MergedTrade--
                case ButtonId.MergedTrade:
                    break;
                #endregion

                #region  --ButtonId.SplitTrade--
                case ButtonId.SplitTrade:
                    break;
                #endregion

                #region  --ButtonId.SuspendedTrade--
                case ButtonId.SuspendedTrade:
                    break;
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// Runs up to three passes in order: optional state-based exclusion, a province-prefix keep
        /// filter, then an address filter that keeps or drops matches depending on 反选IsChecked; all
        /// passes remove from one collection, so a trade removed early is never tested later.
        /// </summary>
        private void ApplyReceiverFilters(ObservableCollection<TradeInfo> List)
        {
            if (IsAllPaidFilterOn())
            {
                // ExcludeGroupedTrades removes from this same collection and returns it when it is
                // not null, so the caller sees those removals too.
                List = ExcludeGroupedTrades(List);

            }

            //--地名筛选
            if (SelectedStateNameFilters != null && SelectedStateNameFilters.Count > 0)
            {
                int count = List.Count;
                // Walking from the last index down lets RemoveAt run without shifting items that
                // have not been visited yet.
                for (int index = count - 1; index >= 0; index--)
                {
                    bool notMatched = true;
                    var trade = List[index];
                    foreach (var name in SelectedStateNameFilters)
                    {
                        // A trade stays if its ReceiverState starts with any selected name; with
                        // the filter He, states Hebei and Henan stay and Shanxi is removed.
                        if (trade.ReceiverState.StartsWith(name))
                        {
                            notMatched = false;
                            break;
                        }
                    }
                    if (notMatched)
                    {
                        List.RemoveAt(index);
                    }
                }
            }

            // When 反选IsChecked is false a trade is kept only if it matches some selected name; the
            // other branch uses the same match test but removes the matching trades instead.
            if (反选IsChecked == false)
            {
                if (SelectedXianXiangCunFilters != null && SelectedXianXiangCunFilters.Count > 0)
                {
                    int count = List.Count;
                    for (int index = count - 1; index >= 0; index--)
                    {
                        bool notMatched = true;
                        var trade = List[index];
                        foreach (var name in SelectedXianXiangCunFilters)
                        {
                            // For the name equal to resource 19488 the district is checked first;
                            // if the district does not contain it, the address test below still
                            // runs for that same name.
                            if (name.Equals(ResourceLookup.GetString2(19488)))
                            {
                                if (trade.ReceiverDistrict.Contains(ResourceLookup.GetString2(19488)))
                                {
                                    notMatched = false;
                                    break;
                                }
                            }
                            // Any other name matches when it appears anywhere in ReceiverAddress,
                            // not only as a prefix.
                            if (trade.ReceiverAddress.Contains(name))
                            {
                                notMatched = false;
                                break;
                            }

                        }
                        if (notMatched)
                        {
                            List.RemoveAt(index);
                        }


                    }
                }
            }
            else
            {
                if (SelectedXianXiangCunFilters != null && SelectedXianXiangCunFilters.Count > 0)
                {
                    int count = List.Count;
                    for (var index = count - 1; index >= 0; index--)
                    {
                        // 五位 becomes true when the trade matches; with filter X, an address
                        // containing X is removed in this mode, while the keep mode above would
                        // keep it.
                        bool 五位 = false;
                        var trade = List[index];
                        foreach (var name in SelectedXianXiangCunFilters)
                        {
                            if (name.Equals(ResourceLookup.GetString2(19488)))
                            {
                                if (trade.ReceiverDistrict.Contains(ResourceLookup.GetString2(19488)))
                                {
                                    五位 = true;
                                    break;
                                }
                            }
                            if (trade.ReceiverAddress.Contains(name))
                            {
                                五位 = true;
                                break;
                            }

                        }
                        if (五位)
                        {
                            List.RemoveAt(index);
                        }


                    }
                }


            }
        }

        /// <summary>
        /// Returns a new empty collection for null input; otherwise removes trades from the given
        /// collection and returns that same instance.
        /// </summary>
        private ObservableCollection<TradeInfo> ExcludeGroupedTrades(ObservableCollection<TradeInfo> List)
        {
            if (List == null)
            {
                return new ObservableCollection<TradeInfo>();
            }

            // Dict groups trades whose StateInt is not 2 and dict groups those whose StateInt is
            // 2, both keyed by ShopId concatenated with BuyerIdent.
            Dictionary<string, List<TradeInfo>> Dict = new Dictionary<string, List<TradeInfo>>();
            Dictionary<string, List<TradeInfo>> dict = new Dictionary<string, List<TradeInfo>>();
            List<TradeInfo> group = null;
            string key = string.Empty;
            foreach (var item in List)
            {
                key = string.Concat(item.ShopId, item.BuyerIdent);
                if (item.StateInt != 2)
                {
                    if (Dict.ContainsKey(key))
                    {
                        Dict[key].Add(item);
                    }
                    else
                    {
                        group = new List<TradeInfo>();
                        group.Add(item);
                        Dict.Add(key, group);
                    }
                }
                else
                {
                    if (dict.ContainsKey(key))
                    {
                        dict[key].Add(item);
                    }
                    else
                    {
                        group = new List<TradeInfo>();
                        group.Add(item);
                        dict.Add(key, group);
                    }
                }
            }

            // For each key that has a trade not in state 2, its state-2 trades and its other
            // trades are all removed; only state-2 trades whose key has no other trade remain.
            // Example: shop 5 buyer b with states 2 and 1 loses both, while shop 6 buyer c with a
            // single state-2 trade keeps it. Enumeration runs over the dictionaries, not List, so
            // removing from List does not disturb it.
            foreach (var dict1 in Dict)
            {
                if (dict.ContainsKey(dict1.Key))
                {
                    foreach (var tradeInfo in dict[dict1.Key])
                    {
                        List.Remove(tradeInfo);

                    }
                }
                foreach (var tradeInfo in Dict[dict1.Key])
                {
                    List.Remove(tradeInfo);
                }
            }
            return List;
        }
    }
}
