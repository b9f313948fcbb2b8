/*
 * Builds the trade filter tree for the selected shop and manages the area filter popup for the
 * trade list. LoadFilterTree fetches a flat list of TradeFilterInfo records, creates a default
 * root when the shop has none, and turns the list into PropertyNodeItem nodes by matching each
 * ParentId to a parent's GroupId through the recursive AddChildNodes. Context-menu actions work on
 * lastPropertyNode, open dialogs or delete a filter, then reload and refresh. The area methods
 * rebuild TradeList from NoFilterTradeList, reapply filters, and set AreaFilterIsChecked from
 * whether any selection remains.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace TradeManagement
{
    partial class TradeListViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Copies the event args and this view model into a FilterChangedScope, starts its
        /// OnFilterChanged as a task and returns without waiting for it.
        /// </summary>
        private void OnSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            FilterChangedScope scope = new FilterChangedScope();
            scope.ChangedArgs = e;
            scope.Owner = this;
            Task.Factory.StartNew(new Action(scope.OnFilterChanged));
        }
        /// <summary>
        /// Builds a subtree depth-first by scanning the whole list for items whose ParentId equals
        /// the parent's GroupId and recursing into each match. For example, under a parent with
        /// GroupId 5, every item with ParentId 5 becomes its child, then that child's own children
        /// are found.
        /// </summary>
        public void AddChildNodes(List<TradeFilterInfo> filters, PropertyNodeItem parentNode)
        {
            foreach (var item in filters)
            {
                // The parent node's Tag must hold a TradeFilterInfo, or this cast throws.
                TradeFilterInfo tradeFilterInfo = (TradeFilterInfo)parentNode.Tag;
                if (item.ParentId == tradeFilterInfo.GroupId)
                {
                    PropertyNodeItem propertyNodeItem = new PropertyNodeItem();
                    propertyNodeItem.DisplayName = item.GroupName;
                    propertyNodeItem.Tag = item;
                    propertyNodeItem.Parent = parentNode;
                    propertyNodeItem.ToolTipText = item.Desc;
                    // Leaf filters and group filters get different icons.
                    propertyNodeItem.Icon = item.IsLeafNode ? Resources2.ResourceLookup.GetString2(266022) : Resources2.ResourceLookup.GetString2(265962);
                    parentNode.Children.Add(propertyNodeItem);
                    AddChildNodes(filters, propertyNodeItem);
                }
            }
        }
        public void LoadFilterTree()
        {
            // Without a selected shop the existing LabelTreeNodes is left as it was.
            if (GetSelectedShop(GetShopsBinding(GetMainViewModel())) == null)
            {
                return;
            }
            // A new collection replaces the old one, so a reload does not append to nodes from a
            // previous load.
            LabelTreeNodes = new ObservableCollection<PropertyNodeItem>();
            // Filters are fetched with a resource text formatted with the selected shop's id.
            List<TradeFilterInfo> list = ((TradeFilter)tradeFilterService).Get((string)FormatWithArg(GetResourceText(143452), GetShopId(GetSelectedShop(GetShopsBinding(GetMainViewModel())))));
            // A shop with no filters gets one read-only, non-leaf filter with ParentId 0, which is
            // saved and added so the list is not empty.
            if (list.Count == 0)
            {
                TradeFilterInfo tradeFilterInfo = new TradeFilterInfo();
                tradeFilterInfo.ParentId = 0;
                SetFilterIsReadOnly(tradeFilterInfo, true);
                tradeFilterInfo.GroupName = (string)GetResourceText(256288);
                tradeFilterInfo.IsLeafNode = false;
                tradeFilterInfo.ShopId = GetShopId(GetSelectedShop(GetShopsBinding(GetMainViewModel())));
                App.Dashboard.MainWindowViewModel.SetFilterSql(tradeFilterInfo, "");
                tradeFilterInfo.Desc = (string)GetResourceText(266074);
                // The id returned by the save becomes GroupId, so filters created under this root
                // can point to it through ParentId.
                tradeFilterInfo.GroupId = global::App.Dashboard.MainWindowViewModel.AddTradeFilter(tradeFilterService, tradeFilterInfo);
                list.Add(tradeFilterInfo);
            }
            // Only filters passing IsTopLevelFilter become roots. Any filter not reachable from
            // one of them through ParentId links is not shown.
            foreach (TradeFilterInfo item in list.Where(IsTopLevelFilter))
            {
                PropertyNodeItem propertyNodeItem = new PropertyNodeItem();
                propertyNodeItem.DisplayName = item.GroupName;
                propertyNodeItem.Parent = null;
                propertyNodeItem.Tag = item;
                propertyNodeItem.ToolTipText = item.Desc;
                propertyNodeItem.Icon = item.IsLeafNode ? (string)GetResourceText(266022) : (string)GetResourceText(265962);
                AddChildNodes(list, propertyNodeItem);
                LabelTreeNodes.Add(propertyNodeItem);
            }
        }
        /// <summary>
        /// Does nothing unless the tree and a last-clicked node both exist, and closes the filter
        /// popup before acting.
        /// </summary>
        private void ExecuteMenuCommand(TradeFilterMenu menu)
        {
            if (GetTradeTree() != null && lastPropertyNode != null)
            {
                TradeFilterIsOpen = false;
                switch (menu)
                {
                    case TradeFilterMenu.AddChildrenItem:
                        {
                            // The as-cast makes a tag that is not a TradeFilterInfo end the
                            // command quietly.
                            var item = App.Dashboard.MainWindowViewModel.GetNodeTag(lastPropertyNode) as TradeFilterInfo;
                            if (item == null)
                            {
                                return;
                            }
                            // ShowDialog blocks until the dialog closes, so the refresh sees
                            // anything it saved.
                            new AddNewTradeGroup(item,
                                (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel())), AddNewGroupType.Lock).ShowDialog();
                            RefreshTradeFilters(GetMainViewModel());
                        }
                        break;
                    case TradeFilterMenu.DeleteItem:
                        {
                            var item2 = (TradeFilterInfo)App.Dashboard.MainWindowViewModel.GetNodeTag(lastPropertyNode);
                            // Filters at level 0 or with ParentId 0, such as the default root,
                            // cannot be deleted; a message is shown instead.
                            if (App.Dashboard.MainWindowViewModel.GetFilterLevel(item2) == 0 || item2.ParentId == 0)
                            {
                                ShowMessage(GetResourceText(254670));
                                return;
                            }

                            if (ShowMessageWithButtons(
                                       GetResourceText(254690), GetResourceText(134202), MessageBoxButton.YesNo,
                                       MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                // After deleting, the tree is reloaded and then the trade filters
                                // refreshed, so both reflect the removal.
                                global::App.Dashboard.MainWindowViewModel.DeleteTradeFilter(tradeFilterService, item2.GroupId);
                                LoadFilterTree();
                                RefreshTradeFilters(GetMainViewModel());
                            }
                        }
                        break;
                    case TradeFilterMenu.CheckTheCondition:
                        {
                            var item = (TradeFilterInfo)App.Dashboard.MainWindowViewModel.GetNodeTag(lastPropertyNode);
                            // Conditions can be viewed only for leaf filters; group filters get a
                            // message instead.
                            if (IsFilterLeafNode(item))
                            {
                                new AddLabelTrade(item,
                                    (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel())), true).ShowDialog();
                            }
                            else
                            {
                                ShowMessage(GetResourceText(254652));
                            }
                        }
                        break;
                }
            }
        }
        private void UpdateAreaFilters()
        {
            // 按区域
            List<Zenmetra.ViewModels.Models.CheckBoxData> allProvinceNames = new List<Zenmetra.ViewModels.Models.CheckBoxData>();
            // The loop works on a copy of AreaInfo.
            allProvinceNames.AddRange(AreaInfo);
            // Selections are rebuilt from scratch from the current checkbox states.
            ClearStringList(SelectedStateNameFilters);

            foreach (var item in allProvinceNames)
            {
                if (IsCheckBoxChecked(item))
                {
                    SelectedStateNameFilters.Add((string)GetCheckBoxContent(item));
                }
            }

            // 乡镇村按过滤
            ClearStringList(SelectedXianXiangCunFilters);

            // Each checked flag adds one resource text, so this list holds zero to four entries.
            if (县IsChecked)
            {
                SelectedXianXiangCunFilters.Add((string)GetResourceText(19488));
            }

            if (乡IsChecked)
            {
                SelectedXianXiangCunFilters.Add((string)GetResourceText(247060));
            }

            if (村IsChecked)
            {
                SelectedXianXiangCunFilters.Add((string)GetResourceText(247066));
            }

            if (镇IsChecked)
            {
                SelectedXianXiangCunFilters.Add((string)GetResourceText(247072));
            }

            // Starting from the unfiltered list keeps earlier filtering from stacking before
            // ApplyFilters runs on the fresh copy.
            TradeList = new ObservableCollection<TradeInfo>(NoFilterTradeList);
            ApplyFilters(TradeList);

            // The area filter shows as active when either selection list has at least one entry.
            if (GetStringListCount(SelectedStateNameFilters) <= 0 && GetStringListCount(SelectedXianXiangCunFilters) <= 0)
            {
                AreaFilterIsChecked = false;
            }
            else
            {
                AreaFilterIsChecked = true;
            }
            AreaFilterIsOpen = false;
        }
        /// <summary>
        /// Clears every area and region selection, then rebuilds TradeList from the unfiltered list
        /// and recomputes the active flag.
        /// </summary>
        private void RefreshAreaFilterState()
        {
            UncheckAreaNodes();
            // Runs after UncheckAreaNodes, whose own flag check still sees the region list before
            // it is cleared here; the check below then sees both lists cleared.
            UncheckRegionFlags();
            TradeList = new ObservableCollection<TradeInfo>(NoFilterTradeList);
            ApplyFilters(TradeList);
            AreaFilterIsOpen = false;
            if (GetStringListCount(SelectedStateNameFilters) <= 0 && GetStringListCount(SelectedXianXiangCunFilters) <= 0)
            {
                AreaFilterIsChecked = false;
            }
            else
            {
                AreaFilterIsChecked = true;
            }
        }
        private void UncheckRegionFlags()
        {
            ClearStringList(SelectedXianXiangCunFilters);
            县IsChecked = false;
            乡IsChecked = false;
            村IsChecked = false;
            镇IsChecked = false;

            // 反选IsChecked is reset together with the region flags.
            反选IsChecked = false;
        }
        private void UncheckAreaNodes()
        {
            ClearStringList(SelectedStateNameFilters);
            江浙沪IsChecked = false;
            华东IsChecked = false;
            华北IsChecked = false;
            华中IsChecked = false;
            华南IsChecked = false;
            东北IsChecked = false;
            西北IsChecked = false;
            西南IsChecked = false;
            港澳台IsChecked = false;
            // The AreaInfo checkboxes are unchecked one by one, apart from the named group flags
            // above.
            foreach (var item in AreaInfo)
            {
                SetCheckBoxChecked(item, false);
            }
            // SelectedXianXiangCunFilters is not cleared here, so the flag stays true while region
            // selections remain.
            if (GetStringListCount(SelectedStateNameFilters) <= 0 && GetStringListCount(SelectedXianXiangCunFilters) <= 0)
            {
                AreaFilterIsChecked = false;
            }
            else
            {
                AreaFilterIsChecked = true;
            }
        }
        private void ToggleBuyTimesFilter()
        {
            // Each call flips the popup between open and closed.
            BuyTimesFilterIsOpen = !BuyTimesFilterIsOpen;
        }
    }
}
