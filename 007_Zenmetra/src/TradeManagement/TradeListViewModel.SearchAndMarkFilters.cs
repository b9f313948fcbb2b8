/*
 * Keeps the trade list view model's data and grid filters in line with user actions and incoming
 * trade changes. A changed trade is matched against TradeList by shop and trade number, then
 * either removed or has its state and refund flag updated in place. The advanced search dialog
 * yields a condition string that a SearchDialogContext loads on a background task. Area check
 * boxes are rebuilt into AreaInfo from the region lookup. The three filter handlers share one
 * pattern: they read GridTrade's active filter string, then replace, append or strip their own
 * clause and write the result back to the grid.
 */
namespace TradeManagement
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using Zenmetra.Models;
    using Zenmetra.ViewModels.Models;

    internal partial class TradeListViewModel
    {
        /// <summary>
        /// Updates or removes the matching trade in the trade list.
        /// </summary>
        /// <param name="trade">The changed trade.</param>
        /// <param name="isRefund">Whether the matching trade gets the refund status.</param>
        private void UpsertTrade(TradeInfo trade, bool isRefund) {
            // The filter's shop id and trade number become the predicate that finds the row
            // already in the list; the state description is read here, before any early return.
            ShopTradeFilter filter = new ShopTradeFilter();
            filter.shopId = GetTradeShopId(trade);
            filter.tradeNo = (string)GetTradeNo(trade);
            string stateDesc = GetTradeStateDesc(trade);

            ObservableCollection<TradeInfo> trades = TradeList;
            // With a null or empty list nothing happens, and a trade not already in the list is
            // not added.
            bool hasTrades = trades != null && GetTradeListCount(trades) != 0;
            if (!hasTrades) {
                return;
            }

            // Only the first match is changed; any later row with the same shop and trade number
            // stays as it is.
            TradeInfo existing = trades.FirstOrDefault(filter.MatchesShopAndTradeNo);
            if (existing == null) {
                return;
            }

            // When the row already in the list has state value 4, it is removed, and the incoming
            // trade's state and refund flag are not applied.
            if (GetTradeStateInt(existing) == 4) {
                trades.Remove(existing);
                return;
            }

            // State, description and integer state are copied together, and only when the integer
            // states differ; a changed description with the same integer state leaves the row
            // untouched.
            if (GetTradeStateInt(existing) != GetTradeStateInt(trade)) {
                SetTradeState(existing, GetTradeState(trade));
                SetTradeStateDesc(existing, stateDesc);
                SetTradeStateInt(existing, GetTradeStateInt(trade));
            }

            // The refund flag is set apart from any state change and is never cleared here.
            if (isRefund) {
                SetRefundStatus(existing, 1);
            }
        }

        /// <summary>
        /// The advanced search
        /// </summary>
        private void AdvancedSearch() {
            // The context carries this page and, once the dialog is accepted, the condition that
            // LoadTrades uses.
            SearchDialogContext context = new SearchDialogContext();
            context.Page = this;

            Zenmetra.AdvancedSearch dialog = new Zenmetra.AdvancedSearch();
            SetStartupLocation(dialog, WindowStartupLocation.CenterScreen);

            // ShowDialog returns a nullable bool, so both null and false count as a cancel and
            // nothing is loaded.
            bool? result = dialog.ShowDialog();
            if (!result.GetValueOrDefault()) {
                return;
            }

            context.filterCondition = (string)GetAdvancedSearchFilter(dialog);
            // A non-blank condition starts the load on the task factory and records a statistic; a
            // blank one only refreshes the statistics.
            if (!IsBlankText(context.filterCondition)) {
                StartTask(GetTaskFactory(), new Action(context.LoadTrades));
                TrackStatistic(StatisticEnums.高级查询);
            }
            else {
                RefreshTradeStatistics();
            }
        }

        #region Tab 4

        /// <summary>
        /// The import dly bill no
        /// </summary>
        private void ImportDlyBillNo() {
            Zenmetra.Views.ImportDlyBillNo c = new Zenmetra.Views.ImportDlyBillNo();

            ShowWindow(c);
        }

        /// <summary>
        /// Loads the drop areas.
        /// </summary>
        private void LoadAreaInfo() {
            Zenmetra.BLL.Region region = new Zenmetra.BLL.Region();
            // AreaInfo is replaced by a new collection on each call, so earlier check states are
            // lost; every region starts unchecked, with its id as a string for the value.
            System.Collections.Generic.List<RegionInfo> regions = region.GetByType(2);

            AreaInfo = new ObservableCollection<CheckBoxData>();

            foreach (RegionInfo regionInfo in regions) {
                object text = BuildRegionLabel(GetRegionName(regionInfo));
                long id = GetRegionInfoId(regionInfo);

                AreaInfo.Add(new CheckBoxData((string)text, false, id.ToString(), (string)GetRegionName(regionInfo), (string)GetResourceText(114832)));
            }
        }
        #endregion

        #region 列自定义过滤

        /// <summary>
        /// Combobox1s the selection changed.
        /// </summary>
        /// <param name="selectedItem">The selected item.</param>
        private void UpdateColorFilter(object selectedItem) {
            // A selected item of any other type makes this cast throw.
            Zenmetra.ViewModels.ImageComboBoxItem item = (Zenmetra.ViewModels.ImageComboBoxItem)selectedItem;
            string value = GetValueItemValue(item).ToString();

            // The displayed colour is the item's image text with two resource strings removed.
            SelectedColor = (string)ReplaceText(ReplaceText(GetImageComboItemImage(item), GetResourceText(1158), ""), GetResourceText(247450), "");

            string filter = "";
            string pattern = (string)GetResourceText(247466);
            string condition = (string)ConcatStrings(GetResourceText(247534), value);
            DevExpress.Xpf.Core.CriteriaOperatorInfo filterInfo = (DevExpress.Xpf.Core.CriteriaOperatorInfo)GetActiveFilterInfo(GridTrade);
            // hasFilter is true only when the grid has an active filter whose string is not blank.
            bool hasFilter = filterInfo != null && !IsBlankText(GetCriteriaFilterString(filterInfo));

            // For a value other than the resource sentinel, a clause that matches the pattern is
            // swapped for the new condition, otherwise the condition is appended after the
            // resource joiner, and with no filter it stands alone.
            if (!StringEquals(value, GetResourceText(269204))) {
                if (hasFilter) {
                    if (RegexIsMatch(GetCriteriaFilterString(filterInfo), pattern)) {
                        filter = (string)RegexReplace(GetCriteriaFilterString(filterInfo), pattern, condition);
                    }
                    else {
                        filter = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatThreeStrings(GetCriteriaFilterString(filterInfo), GetResourceText(81016), condition);
                    }
                }
                else {
                    filter = condition;
                }
            }
            else if (hasFilter) {
                // Picking the sentinel turns the clause into placeholder text, then two
                // case-insensitive replacements remove it, first by the joiner-aware resource
                // pattern and then the bare placeholder.
                filter = (string)RegexReplace(GetCriteriaFilterString(filterInfo), pattern, GetResourceText(247572));
                filter = (string)RegexReplaceWithOptions(filter, GetResourceText(247582), "", RegexOptions.IgnoreCase);
                filter = (string)RegexReplaceWithOptions(filter, GetResourceText(247572), "", RegexOptions.IgnoreCase);
            }

            // The string is always written back; picking the sentinel with no active filter writes
            // an empty string.
            SetGridFilterString(GridTrade, filter);
        }

        /// <summary>
        /// Combobox1xes the selection changed.
        /// </summary>
        /// <param name="selectedItem">The selected item.</param>
        private void UpdateSellerFilter(object selectedItem) {
            // Same clause logic as the colour filter, with its own pattern and condition, and the
            // flag shown is the item's text unchanged.
            Zenmetra.ViewModels.ImageComboBoxItem item = (Zenmetra.ViewModels.ImageComboBoxItem)selectedItem;
            string value = GetValueItemValue(item).ToString();

            SelectedSellerFlag = (string)GetValueItemText(item);

            string filter = "";
            string pattern = (string)GetResourceText(247602);
            string condition = (string)ConcatStrings(GetResourceText(247672), value);
            DevExpress.Xpf.Core.CriteriaOperatorInfo filterInfo = (DevExpress.Xpf.Core.CriteriaOperatorInfo)GetActiveFilterInfo(GridTrade);
            bool hasFilter = filterInfo != null && !IsBlankText(GetCriteriaFilterString(filterInfo));

            // The sentinel here is a different resource string from the one the colour and
            // delivery filters use.
            if (!StringEquals(value, GetResourceText(247562))) {
                if (hasFilter) {
                    if (RegexIsMatch(GetCriteriaFilterString(filterInfo), pattern)) {
                        filter = (string)RegexReplace(GetCriteriaFilterString(filterInfo), pattern, condition);
                    }
                    else {
                        filter = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatThreeStrings(GetCriteriaFilterString(filterInfo), GetResourceText(81016), condition);
                    }
                }
                else {
                    filter = condition;
                }
            }
            else if (hasFilter) {
                filter = (string)RegexReplace(GetCriteriaFilterString(filterInfo), pattern, GetResourceText(247572));
                filter = (string)RegexReplaceWithOptions(filter, GetResourceText(247582), "", RegexOptions.IgnoreCase);
                filter = (string)RegexReplaceWithOptions(filter, GetResourceText(247572), "", RegexOptions.IgnoreCase);
            }

            SetGridFilterString(GridTrade, filter);
        }

        /// <summary>
        /// Combobox1_47s the selection changed.
        /// </summary>
        /// <param name="selectedItem">The selected item.</param>
        private void UpdateDlyInfoFilter(object selectedItem) {
            // Same steps as the other two handlers, with its own pattern and condition, and the
            // same sentinel as the colour filter.
            Zenmetra.ViewModels.ImageComboBoxItem item = (Zenmetra.ViewModels.ImageComboBoxItem)selectedItem;
            string value = GetValueItemValue(item).ToString();

            SelectedDlyInfo = (string)GetValueItemText(item);

            string filter = "";
            string pattern = (string)GetResourceText(269214);
            string condition = (string)ConcatStrings(GetResourceText(269290), value);
            DevExpress.Xpf.Core.CriteriaOperatorInfo filterInfo = (DevExpress.Xpf.Core.CriteriaOperatorInfo)GetActiveFilterInfo(GridTrade);
            bool hasFilter = filterInfo != null && !IsBlankText(GetCriteriaFilterString(filterInfo));

            // With the sentinel and no active filter, filter stays empty and the grid gets an
            // empty filter string.
            if (!StringEquals(value, GetResourceText(269204))) {
                if (hasFilter) {
                    if (RegexIsMatch(GetCriteriaFilterString(filterInfo), pattern)) {
                        filter = (string)RegexReplace(GetCriteriaFilterString(filterInfo), pattern, condition);
                    }
                    else {
                        filter = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatThreeStrings(GetCriteriaFilterString(filterInfo), GetResourceText(81016), condition);
                    }
                }
                else {
                    filter = condition;
                }
            }
            else if (hasFilter) {
                filter = (string)RegexReplace(GetCriteriaFilterString(filterInfo), pattern, GetResourceText(247572));
                filter = (string)RegexReplaceWithOptions(filter, GetResourceText(247582), "", RegexOptions.IgnoreCase);
                filter = (string)RegexReplaceWithOptions(filter, GetResourceText(247572), "", RegexOptions.IgnoreCase);
            }

            SetGridFilterString(GridTrade, filter);
        }
        #endregion
    }
}
