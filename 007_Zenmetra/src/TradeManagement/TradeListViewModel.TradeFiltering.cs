/*
 * Prepares a loaded list of trades for display and narrows a trade collection through a chain of
 * user-selected filters. LoadTrades stamps per-trade display flags, runs the non-empty list
 * through delivery-form, post-fee and duplicate-receiver steps, and stores a copy as
 * NoFilterTradeList. FilterTradeList edits the collection it is given in place, in a fixed order:
 * the conflict exclusion when ResolveAllPaidChecked holds, then the state prefix filter, then the
 * address filter (normal or inverted by 反选IsChecked), then the buyer repeat-count filter.
 * RefreshTradeCount hands RefreshShopTrades to StartTask instead of calling it directly.
 */
namespace TradeManagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Zenmetra.Models;
    using Zenmetra.ViewModels;
    using Zenmetra.ViewModels.ButtonCommands;
    using Zenmetra.ViewModels.MainWindowEvents;
    using Zenmetra.ViewModels.NavigationEvents;
    using Persistence;
    using Resources2;
    using Zenmetra.ViewModels.TradeEditing;
    using ReportExport;

    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor, IReportExporter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadTrades(List<TradeInfo> tradeInfos)
        {
            // Each trade gets ColorMark 201, an IMImage only for shop types accepted by the
            // ShopTypeInfo check, and IsBlack from StartupHelper.CheckShopFlag with the trade and
            // its BuyerIdent.
            for (int i = 0; i < tradeInfos.Count; i++)
            {
                var item = tradeInfos[i];
                item.ColorMark = 201;
                if (ShopTypeInfo.IsTaoBao(item.ShopType))
                {
                    item.IMImage = ResourceLookup.GetString2(248624);
                }
                item.IsBlack = StartupHelper.CheckShopFlag(item, item.BuyerIdent);
            }

            if (tradeInfos.Count > 0)
            {
                // ApplyDeliveryForms may return a different list, so the later steps and
                // NoFilterTradeList use its result. This whole block is skipped for an empty list.
                tradeInfos = ApplyDeliveryForms(tradeInfos);
                AssignTotalPostFee(tradeInfos);
                MarkDuplicateReceivers(tradeInfos);
            }
            
            // Order and print-record lists restart empty on every load, so they hold nothing from
            // earlier trades.
            OrderList = new ObservableCollection<OrderInfo>();
            TradePrintRecordList = new ObservableCollection<PrintRecordsInfo>();
            // The ObservableCollection constructor copies the list's elements into a new
            // collection, so later changes to the list's membership do not change
            // NoFilterTradeList.
            NoFilterTradeList = new ObservableCollection<TradeInfo>(tradeInfos);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyFilters(ObservableCollection<TradeInfo> tempOperation)
        {
            FilterTradeList(tempOperation);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshCheckedFilters()
        {
            ClearValueItems(CheckedFilterList);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FilterTradeList(ObservableCollection<TradeInfo> tempOperation)
        {
            // ExcludeConflictingTrades removes items from the same instance it returns, except on
            // null input, so the caller's collection is edited here too.
            if (ResolveAllPaidChecked())
            {
                tempOperation = ExcludeConflictingTrades(tempOperation);
            }

            if (SelectedStateNameFilters != null && SelectedStateNameFilters.Count > 0)
            {
                // Each removal loop walks backward so that RemoveAt(i) shifts only items already
                // visited. For example, with three items, removing index 2 leaves indices 0 and 1
                // still to check unchanged.
                for (int i = tempOperation.Count - 1; i >= 0; i--)
                {
                    // A trade is kept only if its ReceiverState starts with at least one selected
                    // filter. Otherwise it is removed.
                    var item = true;
                    var dataSetExtension = tempOperation[i];
                    foreach (var tempItem in SelectedStateNameFilters)
                    {
                        if (dataSetExtension.ReceiverState.StartsWith(tempItem))
                        {
                            item = false;
                            break;
                        }
                    }

                    if (item)
                    {
                        tempOperation.RemoveAt(i);
                    }
                }
            }

            // 反选IsChecked picks between two opposite address filters. When false, trades matching
            // no selected entry are removed. When true, trades matching any entry are removed.
            if (!(反选IsChecked))
            {
                if (SelectedXianXiangCunFilters != null && SelectedXianXiangCunFilters.Count > 0)
                {
                    for (int i = tempOperation.Count - 1; i >= 0; i--)
                    {
                        var data = true;
                        var dataSetExtension = tempOperation[i];
                        foreach (var tempItem in SelectedXianXiangCunFilters)
                        {
                            // One special entry from ResourceLookup also matches on
                            // ReceiverDistrict. Every entry, including that one, is also checked
                            // against ReceiverAddress.
                            if (tempItem.Equals(ResourceLookup.GetString2(19488)))
                            {
                                if (dataSetExtension.ReceiverDistrict.Contains(ResourceLookup.GetString2(19488)))
                                {
                                    data = false;
                                    break;
                                }
                            }
                            if (dataSetExtension.ReceiverAddress.Contains(tempItem))
                            {
                                data = false;
                                break;
                            }
                        }
                        if (data)
                        {
                            tempOperation.RemoveAt(i);
                        }
                    }
                }
            }

            if (反选IsChecked)
            {
                if (SelectedXianXiangCunFilters != null && SelectedXianXiangCunFilters.Count > 0)
                {
                    for (int i = tempOperation.Count - 1; i >= 0; i--)
                    {
                        var item = false;
                        var dataSetExtension = tempOperation[i];
                        foreach (var tempItem in SelectedXianXiangCunFilters)
                        {
                            if (tempItem.Equals(ResourceLookup.GetString2(19488)))
                            {
                                if (dataSetExtension.ReceiverDistrict.Contains(ResourceLookup.GetString2(19488)))
                                {
                                    item = true;
                                    break;
                                }
                            }
                            if (dataSetExtension.ReceiverAddress.Contains(tempItem))
                            {
                                item = true;
                                break;
                            }
                        }
                        if (item)
                        {
                            tempOperation.RemoveAt(i);
                        }
                    }
                }
            }

            // Index 0 skips this filter. Index 1 keeps single-trade keys and index 2 keeps repeat
            // keys.
            if (UseTimesTypeSelectedIndex > 0)
            {
                HashSet<string> uniqueUserIds = new HashSet<string>();
                HashSet<string> repeatUserIds = new HashSet<string>();

                var list = tempOperation.ToList();
                // Trades are grouped by BuyerIdentOf, and each group is projected by
                // CountTradesByShop into a Key and a Value. A Value of 1 puts the Key in
                // uniqueUserIds, a Value above 1 puts it in repeatUserIds, and any other value
                // puts it in neither set.
                var groupList = list.GroupBy(BuyerIdentOf).Select(CountTradesByShop);

                foreach (var groupItem in groupList)
                {
                    if (groupItem.Value == 1)
                    {
                        uniqueUserIds.Add(groupItem.Key);
                    }
                    else if (groupItem.Value > 1)
                    {
                        repeatUserIds.Add(groupItem.Key);
                    }
                }
                // 只显示唯一买家
                if (UseTimesTypeSelectedIndex == 1 && uniqueUserIds.Count > 0)
                {
                    for (int i = tempOperation.Count - 1; i >= 0; i--)
                    {
                        var item = tempOperation[i];
                        if (!(uniqueUserIds.Contains(item.BuyerIdent)))
                        {
                            tempOperation.RemoveAt(i);
                        }
                    }
                }

                // 只显示重复买家
                if (UseTimesTypeSelectedIndex == 2 && repeatUserIds.Count > 0)
                {
                    for (int i = tempOperation.Count - 1; i >= 0; i--)
                    {
                        var item = tempOperation[i];
                        if (!(repeatUserIds.Contains(item.BuyerIdent)))
                        {
                            tempOperation.RemoveAt(i);
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ObservableCollection<TradeInfo> ExcludeConflictingTrades(ObservableCollection<TradeInfo> tempOperation)
        {
            // Null input returns a new empty collection instead of throwing.
            if (tempOperation == null)
            {
                return new ObservableCollection<TradeInfo>();
            }

            Dictionary<string, List<TradeInfo>> hebingnan = new Dictionary<string, List<TradeInfo>>();
            Dictionary<string, List<TradeInfo>> hebingyi = new Dictionary<string, List<TradeInfo>>();

            List<TradeInfo> item = null;
            string key = string.Empty;
            foreach (var dataSetExtension in tempOperation)
            {
                // Trades are paired by ShopId followed by BuyerIdent. A trade whose StateInt is 2
                // or 6 goes into hebingyi, and any other trade goes into hebingnan.
                key = string.Concat(dataSetExtension.ShopId, dataSetExtension.BuyerIdent);
                if (!(dataSetExtension.StateInt == 2) && !(dataSetExtension.StateInt == 6))
                {
                    if (hebingnan.ContainsKey(key))
                    {
                        hebingnan[key].Add(dataSetExtension);
                    }
                    else
                    {
                        item = new List<TradeInfo>();
                        item.Add(dataSetExtension);
                        hebingnan.Add(key, item);
                    }
                }
                else
                {
                    if (hebingyi.ContainsKey(key))
                    {
                        hebingyi[key].Add(dataSetExtension);
                    }
                    else
                    {
                        item = new List<TradeInfo>();
                        item.Add(dataSetExtension);
                        hebingyi.Add(key, item);
                    }
                }
            }

            // For each key in hebingnan, its trades are removed, along with any hebingyi trades
            // under the same key. What survives is only the StateInt 2 or 6 trades whose key has
            // no trade in another state. For example, a key with one state-2 trade and one state-1
            // trade loses both, while a key with only a state-6 trade keeps it.
            foreach (var dataSetExtension in hebingnan)
            {
                if (hebingyi.ContainsKey(dataSetExtension.Key))
                {
                    foreach (var textBox in hebingyi[dataSetExtension.Key])
                    {
                        tempOperation.Remove(textBox);
                    }
                }
                foreach (var ex in hebingnan[dataSetExtension.Key])
                {
                    tempOperation.Remove(ex);
                }
            }

            return tempOperation;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshTradeCount()
        {
            // RefreshShopTrades is wrapped in an Action and passed to StartTask together with the
            // factory from GetTaskFactory, rather than being run on this call.
            Action doAction = new Action(RefreshShopTrades);
            StartTask(GetTaskFactory(), doAction);
        }
    }
}
