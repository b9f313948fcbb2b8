/*
 * Keeps the trade list and trade grid in step with user actions: syncing one trade's state into
 * the list, running an advanced search, loading region checkboxes, narrowing the grid by color or
 * seller flag, and selecting trades that share a field with the current one. The color and seller
 * filters rebuild GridTrade.FilterString by adding, swapping or stripping one regex-matched
 * clause, so other clauses in the filter survive. ReportSameType reads one field from
 * SelectedTrade and passes it, keyed by a localized column name, to FindTradesByField, which marks
 * each matching entry in TradeList as selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DevExpress.Xpf.Core;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;


namespace App.Trading
{
    internal partial class TradeGridViewModel
    {
        #region hidden functions

        private void ReplaceTrade(TradeInfo selectedTrade, bool close = false)
        {
            // The description is taken from the incoming trade before any guard, so the text
            // copied onto the list entry below is the new one.
            string stateDesc = GetTradeStateDesc(selectedTrade);
            ObservableCollection<TradeInfo> edit = TradeList;
            if (edit == null || edit.Count == 0)
            {
                return;
            }

            // A list entry matches only when both ShopId and TradeNo agree; if several match, only
            // the first is updated.
            TradeInfo info = edit.FirstOrDefault(o => o.ShopId == selectedTrade.ShopId
            && o.TradeNo == selectedTrade.TradeNo);
            if (info == null)
            {
                return;
            }

            // State 4 is read from the list entry, not the incoming trade, and removal returns at
            // once, so the close flag is not applied to a removed entry.
            if (GetTradeStateInt(info) == 4)
            {
                edit.Remove(info);
                return;
            }

            // The state, its description and its integer form are written together only when the
            // integers differ, which keeps the three fields consistent on the entry.
            if (GetTradeStateInt(info) != GetTradeStateInt(selectedTrade))
            {
                Orders.TradeFieldAccessors.SetTradeState(info, Orders.TradeFieldAccessors.GetTradeState(selectedTrade));
                Orders.TradeFieldAccessors.SetTradeStateDesc(info, stateDesc);
                TradeManagement.TradeListViewModel.SetTradeStateInt(info, GetTradeStateInt(selectedTrade));
            }

            // Applies even when the state was unchanged.
            if (close)
            {
                SetTradeRefundStatus(info, 1);
            }
        }

        #endregion


        private void AdvancedSearch()
        {
            SearchState searchState = new SearchState();
            searchState.Owner = this;
            Zenmetra.AdvancedSearch advancedSearch = new Zenmetra.AdvancedSearch();

            advancedSearch.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            bool? bo = advancedSearch.ShowDialog();
            // A null result (window closed) and false are both treated as a cancel.
            if (!bo.GetValueOrDefault())
            {
                return;
            }

            searchState.filterCondition = advancedSearch.FilterCondition;
            // A blank condition reloads the full data on this thread; otherwise the load is
            // started on the thread pool and this method returns without waiting for it.
            if (TradeStatusLookup.TradeStatusResolver.IsBlankString(searchState.filterCondition))
            {
                ReloadTradeData();
                return;
            }

            Task.Factory.StartNew(searchState.LoadTrades);
        }

        private void LoadAreas()
        {
            Zenmetra.BLL.Region bll = new Zenmetra.BLL.Region();
            List<RegionInfo> areaInfo = bll.GetByType(2);

            // AreaInfo is replaced by a new collection rather than cleared, and each region
            // becomes an unchecked entry carrying its RegionId as a string and its raw name.
            AreaInfo = new ObservableCollection<CheckBoxData>();
            foreach (var item in areaInfo)
            {
                AreaInfo.Add(new CheckBoxData((string)TradeManagement.TradeListViewModel.BuildRegionLabel(item.Name), false, item.RegionId.ToString(), item.Name, (string)GetLocalizedText(114832)));
            }
        }

        private void FilterGridByColor(object c)
        {
            ImageComboBoxItem d = (ImageComboBoxItem)c;
            // q is the chosen item's value; it is compared against a localized value below, and if
            // it differs it is appended to the condition text.
            string q = TradeManagement.TradeListViewModel.GetValueItemValue(d).ToString();
            SelectedColor = (string)Reporting.ApiWrappers.ReplaceString(Reporting.ApiWrappers.ReplaceString(GetImageItemImage(d), GetLocalizedText(1158), ""), GetLocalizedText(247450), "");

            string filterDetail = "";
            string pattern = (string)GetLocalizedText(247466);
            string condition = (string)GetLocalizedText(247534) + q;
            CriteriaOperatorInfo j = (CriteriaOperatorInfo)TradeManagement.TradeListViewModel.GetActiveFilterInfo(GridTrade);
            string currentFilter = j == null ? null : (string)TradeManagement.TradeListViewModel.GetCriteriaFilterString(j);
            // A filter counts as present only when the grid reports filter info and its string is
            // not blank.
            bool hasFilter = j != null && !TradeStatusLookup.TradeStatusResolver.IsBlankString(currentFilter);

            // When q differs from the localized value, the color clause is set: with no filter it
            // becomes the whole filter; with a filter lacking the clause it is appended after a
            // joining text (filter "A" gives "A" + joiner + condition); with the clause present,
            // the regex replaces it in place.
            if (q != (string)GetLocalizedText(247562))
            {
                if (!hasFilter)
                {
                    filterDetail = condition;
                }
                else if (!Regex.IsMatch(currentFilter, pattern))
                {
                    filterDetail = currentFilter + (string)GetLocalizedText(81016) + condition;
                }
                else
                {
                    filterDetail = Regex.Replace(currentFilter, pattern, condition);
                }
            }
            else if (hasFilter)
            {
                filterDetail = Regex.Replace(currentFilter, pattern, (string)GetLocalizedText(247572));
                filterDetail = Regex.Replace(filterDetail, (string)GetLocalizedText(247582), "", RegexOptions.IgnoreCase);
                filterDetail = Regex.Replace(filterDetail, (string)GetLocalizedText(247572), "", RegexOptions.IgnoreCase);
            }

            // Assigned on every path, so an empty string clears the grid filter.
            GridTrade.FilterString = filterDetail;
        }


        private void FilterGridBySeller(object c)
        {
            ImageComboBoxItem d = (ImageComboBoxItem)c;
            string q = TradeManagement.TradeListViewModel.GetValueItemValue(d).ToString();
            // Same clause logic as FilterGridByColor, but with its own pattern and condition
            // prefix; it shares the same comparison value for q, and the displayed flag is taken
            // from the item's text rather than its image.
            SelectedSellerFlag = (string)TradeManagement.TradeListViewModel.GetValueItemText(d);

            string filterDetail = "";
            string pattern = (string)GetLocalizedText(247602);
            string condition = (string)GetLocalizedText(247672) + q;
            CriteriaOperatorInfo j = (CriteriaOperatorInfo)TradeManagement.TradeListViewModel.GetActiveFilterInfo(GridTrade);
            string currentFilter = j == null ? null : (string)TradeManagement.TradeListViewModel.GetCriteriaFilterString(j);
            bool hasFilter = j != null && !TradeStatusLookup.TradeStatusResolver.IsBlankString(currentFilter);

            if (q != (string)GetLocalizedText(247562))
            {
                if (!hasFilter)
                {
                    filterDetail = condition;
                }
                else if (!Regex.IsMatch(currentFilter, pattern))
                {
                    filterDetail = currentFilter + (string)GetLocalizedText(81016) + condition;
                }
                else
                {
                    filterDetail = Regex.Replace(currentFilter, pattern, condition);
                }
            }
            else if (hasFilter)
            {
                filterDetail = Regex.Replace(currentFilter, pattern, (string)GetLocalizedText(247572));
                filterDetail = Regex.Replace(filterDetail, (string)GetLocalizedText(247582), "", RegexOptions.IgnoreCase);
                filterDetail = Regex.Replace(filterDetail, (string)GetLocalizedText(247572), "", RegexOptions.IgnoreCase);
            }

            // Assigned on every path, so an empty string clears the grid filter.
            GridTrade.FilterString = filterDetail;
        }

        /// <summary>
        /// Each case reads one field of SelectedTrade and passes it together with a localized
        /// column key; CancelAll calls nothing, so selection flags stay as they are.
        /// </summary>
        private void ReportSameType(SelSameType c)
        {
            // Without a selected trade there is no value to compare against, so nothing is
            // changed.
            if (SelectedTrade == null)
            {
                return;
            }

            switch (c)
            {
                case SelSameType.SameFlag:
                    {
                        FindTradesByField((string)GetLocalizedText(227874), TaobaoTradeSync.DeliveryFormFilter.GetTradeSellerFlag(SelectedTrade));
                    }
                    break;
                case SelSameType.SameCarrier:
                    {
                        FindTradesByField((string)GetLocalizedText(247702), GetTradeTransportType(SelectedTrade));
                    }
                    break;
                case SelSameType.SameDelivery:
                    {
                        FindTradesByField((string)GetLocalizedText(72334), GetTradeDlyCorp(SelectedTrade));
                    }
                    break;
                case SelSameType.SameMD:
                    {
                        FindTradesByField((string)GetLocalizedText(70080), GetTradeDlyForm(SelectedTrade));
                    }
                    break;
                case SelSameType.SameDlyBillStatus:
                    {
                        FindTradesByField((string)GetLocalizedText(69432), GetTradeDlyBillStatus(SelectedTrade));
                    }
                    break;
                case SelSameType.SameDeliveryStatus:
                    {
                        FindTradesByField((string)GetLocalizedText(191846), GetTradeShipStatus(SelectedTrade));
                    }
                    break;
                case SelSameType.SameDeliveryBillStatus:
                    {
                        FindTradesByField((string)GetLocalizedText(69462), GetTradeShipBillStatus(SelectedTrade));
                    }
                    break;
                case SelSameType.CancelAll:
                    break;
            }
        }

        /// <summary>
        /// As TradeListViewModel.SelectMatchingTrades: every trade whose field named by colName
        /// equals val is selected, every other one unselected.
        /// </summary>
        private void FindTradesByField(string colName, object val)
        {
            // An empty list or a null column name leaves every selection flag untouched.
            if (TradeList == null || TradeList.Count <= 0 || colName == null)
                return;
            foreach (TradeInfo info in TradeList)
            {
                // These keys must be the same ones ReportSameType passes; a colName matching none
                // of them leaves each trade's IsSelected as it was, and the first matching key
                // decides which field is compared.
                if (colName == (string)GetLocalizedText(227874))
                    info.IsSelected = info.SellerFlag.Equals(val);
                else if (colName == (string)GetLocalizedText(247702))
                    info.IsSelected = Equals(info.TransportType, val);
                else if (colName == (string)GetLocalizedText(70080))
                    info.IsSelected = Equals(info.DlyForm, val);
                else if (colName == (string)GetLocalizedText(72334))
                    info.IsSelected = Equals(info.DlyCorp, val);
                else if (colName == (string)GetLocalizedText(69432))
                    info.IsSelected = info.DlyBillStatus.Equals(val);
                else if (colName == (string)GetLocalizedText(69462))
                    info.IsSelected = info.ShipBillStatus.Equals(val);
                else if (colName == (string)GetLocalizedText(191846))
                    info.IsSelected = info.ShipStatus.Equals(val);
            }
        }
    }
}
