/*
 * Fills the order edit view model when the form opens. It loads the drop-down sources first:
 * regions, flags, print and delivery marks, user delivery forms and delivery companies. It then
 * copies the first trade's values into tradeEntity, field by field. For each field, the list from
 * CollectDifferingFieldNames picks the source: a field not in that list takes the first trade's
 * value, mostly with null turned into an empty string, and a listed field takes entryValue
 * instead. InitializeForm runs the loaders before FillTradeEntity because FillTradeEntity selects
 * items in those lists and inserts items into them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;

using ComboBoxSources;
using RegionLookup;

using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.BLL;
using Zenmetra.Helper;

namespace OrderFulfillment
{
    /// <summary>
    /// 订单编辑
    /// </summary>
    internal partial class TradeSyncViewModel : ZenmetraViewModel
    {
        #region 初始化方法
        /// <summary>
        /// Order matters here: BindRegion, the four item sources and the two loaders must fill
        /// their collections before FillTradeEntity inserts into or searches them.
        /// </summary>
        private void InitializeForm()
        {
            // Reads the first element of GetTrades(), so at least one trade must be present or the
            // indexing fails.
            BindRegion();
            Flags = ItemSourceFactory.FlagItems();
            FHBillStatus = ItemSourceFactory.PrintMarkItems();
            KDBillStatus = ItemSourceFactory.PrintMarkItems();
            FHStatus = ItemSourceFactory.DeliveryMarkItems();

            // If either loader finds no data it returns early without clearing, so MD or
            // DlyCompany keeps whatever it held before.
            LoadUserForms();
            LoadDlyCompanies();
            FillTradeEntity();
            this.IsEnable = true;
            // Maximum is set to the trade count, so with three trades it becomes 3.
            this.Maximum = GetTrades().Count;

            // The filter delegate is created once and cached in tradeFilter, so later calls reuse
            // the same ShouldSkipTrade wrapper.
            if (tradeFilter == null)
            {
                tradeFilter = new Func<TradeInfo, bool>(ShouldSkipTrade);
            }
            // If no trade in tradeList matches ShouldSkipTrade, the method returns and
            // ReloadVisibility keeps its current value.
            if (!tradeList.Any(tradeFilter))
            {
                return;
            }
            ReloadVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// Resets the state list to the default regions and selects state, city and district from
        /// the first trade. FillTradeEntity later selects them again and may add an extra entry.
        /// </summary>
        private void BindRegion()
        {
            RegionBingding.States = RegionResolver.GetDefaultRegions();
            global::App.Orders.TradeFieldAccessors.SelectRegionState(RegionBingding, GetTradeInfoReceiverState(GetTrades()[0]));
            global::App.Orders.TradeFieldAccessors.SelectRegionCity(RegionBingding, GetTradeInfoReceiverCity(GetTrades()[0]));
            global::App.Orders.TradeFieldAccessors.SelectRegionDistrict(RegionBingding, TradeManagement.TradeListViewModel.GetReceiverDistrict(GetTrades()[0]));
        }

        /// <summary>
        /// Rebuilds MD from the user delivery form table, taking column 0 as the code and column 1
        /// as the name of each row.
        /// </summary>
        private void LoadUserForms()
        {
            UserDlyForms udf = new UserDlyForms();
            DataTable dt = udf.GetList(false);
            // An empty table leaves MD untouched rather than empty.
            if (dt.Rows.Count <= 0)
            {
                return;
            }

            MD.Clear();
            foreach (DataRow dr in dt.Rows)
            {
                MD.Add(new CodeNameListItem(dr[0].ToString(), dr[1].ToString()));
            }
        }

        /// <summary>
        /// Rebuilds DlyCompany from every delivery company, with CorpId as text for the code and
        /// Name for the name.
        /// </summary>
        private void LoadDlyCompanies()
        {
            DlyCorp dlyCorpBLL = new DlyCorp();
            List<DlyCorpInfo> dcList = dlyCorpBLL.GetAll();
            // A null or empty result returns early and keeps the old items.
            if (dcList == null || dcList.Count <= 0)
            {
                return;
            }

            DlyCompany.Clear();
            foreach (var item in dcList)
            {
                DlyCompany.Add(new CodeNameListItem(item.CorpId.ToString(), item.Name));
            }
        }

        /// <summary>
        /// Each block below follows the same rule: compare the resource string for a field against
        /// the differing names, then copy that field from the first trade, or use entryValue when
        /// the field is listed.
        /// </summary>
        private void FillTradeEntity()
        {
            // Only the first trade supplies values. Fields that differ across trades are not read
            // from any trade.
            TradeInfo trade = tradeList[0];
            // The returned names are matched by exact string equality with the looked-up resource
            // strings.
            List<string> differingFields = CollectDifferingFieldNames();

            if (!differingFields.Contains((string)GetResourceString(19130)))
            {
                SetTradeInfoSellerRemark(tradeEntity, GetTradeInfoSellerRemark(trade) ?? "");
            }
            else
            {
                SetTradeInfoSellerRemark(tradeEntity, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(18716)))
            {
                SetTradeInfoReceiverName(tradeEntity, App.Trading.TradeGridViewModel.GetReceiverName(trade) ?? "");
            }
            else
            {
                SetTradeInfoReceiverName(tradeEntity, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(18902)))
            {
                SetTradeInfoReceiverMobile(tradeEntity, App.Trading.TradeGridViewModel.GetReceiverMobile(trade) ?? "");
            }
            else
            {
                SetTradeInfoReceiverMobile(tradeEntity, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(18872)))
            {
                SetTradeInfoReceiverPhone(tradeEntity, App.Trading.TradeGridViewModel.GetReceiverPhone(trade) ?? "");
            }
            else
            {
                SetTradeInfoReceiverPhone(tradeEntity, entryValue);
            }

            #region 地区
            // One RegionInfo named entryValue, with zero ids, type 0 and an empty zip code, is
            // built here. The same instance is added to whichever of the states, cities or
            // districts lists has a differing field, so selecting entryValue can find a matching
            // item.
            RegionInfo bindRegion = new RegionInfo();
            SetRegionName(bindRegion, entryValue);
            SetRegionParentId(bindRegion, 0L);
            SetRegionId(bindRegion, 0L);
            SetRegionType(bindRegion, 0);
            SetRegionZipCode(bindRegion, "");
            RegionInfo rInfo = bindRegion;

            if (!differingFields.Contains((string)GetResourceString(141224)))
            {
                global::App.Orders.TradeFieldAccessors.SelectRegionState(RegionBingding, GetTradeInfoReceiverState(trade) ?? "");
            }
            else
            {
                // The extra item is appended after the defaults that BindRegion loaded. Calling
                // this method twice would add it again.
                RegionBingding.States.Add(rInfo);
                global::App.Orders.TradeFieldAccessors.SelectRegionState(RegionBingding, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(141240)))
            {
                global::App.Orders.TradeFieldAccessors.SelectRegionCity(RegionBingding, GetTradeInfoReceiverCity(trade) ?? "");
            }
            else
            {
                RegionBingding.Citys.Add(rInfo);
                global::App.Orders.TradeFieldAccessors.SelectRegionCity(RegionBingding, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(141254)))
            {
                global::App.Orders.TradeFieldAccessors.SelectRegionDistrict(RegionBingding, TradeManagement.TradeListViewModel.GetReceiverDistrict(trade) ?? "");
            }
            else
            {
                RegionBingding.Districts.Add(rInfo);
                global::App.Orders.TradeFieldAccessors.SelectRegionDistrict(RegionBingding, entryValue);
            }
            #endregion

            if (!differingFields.Contains((string)GetResourceString(18934)))
            {
                SetTradeInfoReceiverZip(tradeEntity, GetTradeInfoReceiverZip(trade) ?? "");
            }
            else
            {
                SetTradeInfoReceiverZip(tradeEntity, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(18838)))
            {
                SetTradeInfoReceiverAddress(tradeEntity, TradeManagement.TradeListViewModel.GetReceiverAddress(trade) ?? "");
            }
            else
            {
                SetTradeInfoReceiverAddress(tradeEntity, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(70080)))
            {
                SetTradeDlyForm(tradeEntity, GetTradeDlyForm(trade) ?? "");
                // Looks up the matching entry in MD. If the delivery form is blank, a new item
                // with an empty code is created instead. If nothing matches, the result is null.
                this.MDSelectedItem = FindCodeNameItem(MD, GetTradeDlyForm(tradeEntity));
            }
            else
            {
                SetTradeDlyForm(tradeEntity, entryValue);
                // The new item is not added to MD. It only becomes the selected value, built from
                // resource 59636 and the form text.
                this.MDSelectedItem = new CodeNameListItem((string)GetResourceString(59636), GetTradeDlyForm(tradeEntity));
            }

            if (!differingFields.Contains((string)GetResourceString(31108)))
            {
                SetTradeInfoDlyCorp(tradeEntity, TradeManagement.TradeListViewModel.GetDlyCorp(trade) ?? "");
                // Same lookup against DlyCompany. GetDlyCorp is cast to string before the search.
                this.DlyCompanySelectedItem = FindCodeNameItem(DlyCompany, (string)TradeManagement.TradeListViewModel.GetDlyCorp(tradeEntity));
            }
            else
            {
                SetTradeInfoDlyCorp(tradeEntity, entryValue);
                this.DlyCompanySelectedItem = new CodeNameListItem((string)GetResourceString(59636), (string)TradeManagement.TradeListViewModel.GetDlyCorp(tradeEntity));
            }

            if (!differingFields.Contains((string)GetResourceString(227874)))
            {
                SetTradeInfoSellerFlag(tradeEntity, TaobaoTradeSync.DeliveryFormFilter.GetTradeInfoSellerFlag(trade));
            }
            else
            {
                // Inserting at index 0 puts the entryValue item first in Flags, and the seller
                // flag is set to 0.
                Flags.Insert(0, new ImageComboBoxItem((string)entryValue, entryValue, null));
                SetTradeInfoSellerFlag(tradeEntity, 0);
            }

            if (!differingFields.Contains((string)GetResourceString(69432)))
            {
                SetTradeInfoDlyBillStatus(tradeEntity, GetTradeInfoDlyBillStatus(trade));
            }
            else
            {
                KDBillStatus.Insert(0, new ImageComboBoxItem((string)entryValue, entryValue, null));
                // The status is set to -1 while an entryValue item is put first in KDBillStatus.
                // The two ship-related blocks below do the same with -1 for FHBillStatus and
                // FHStatus.
                SetTradeInfoDlyBillStatus(tradeEntity, -1);
            }

            if (!differingFields.Contains((string)GetResourceString(69462)))
            {
                SetTradeInfoShipBillStatus(tradeEntity, GetTradeInfoShipBillStatus(trade));
            }
            else
            {
                FHBillStatus.Insert(0, new ImageComboBoxItem((string)entryValue, entryValue, null));
                SetTradeInfoShipBillStatus(tradeEntity, -1);
            }

            if (!differingFields.Contains((string)GetResourceString(191846)))
            {
                SetTradeInfoShipStatus(tradeEntity, GetTradeInfoShipStatus(trade));
            }
            else
            {
                FHStatus.Insert(0, new ImageComboBoxItem((string)entryValue, entryValue, null));
                SetTradeInfoShipStatus(tradeEntity, -1);
            }

            if (!differingFields.Contains((string)GetResourceString(229794)))
            {
                App.Orders.TradeFieldAccessors.SetComboInfo(tradeEntity, App.Orders.TradeFieldAccessors.GetComboInfo(trade) ?? "");
            }
            else
            {
                App.Orders.TradeFieldAccessors.SetComboInfo(tradeEntity, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(19352)))
            {
                SetTradeInfoDlyBillNo(tradeEntity, PrintDlyAndInvoiceViewModel.GetDlyBillNo(trade) ?? "");
            }
            else
            {
                SetTradeInfoDlyBillNo(tradeEntity, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(19230)))
            {
                App.Orders.TradeFieldAccessors.SetMemo1(tradeEntity, App.Orders.TradeFieldAccessors.GetMemo1(trade) ?? "");
            }
            else
            {
                App.Orders.TradeFieldAccessors.SetMemo1(tradeEntity, entryValue);
            }

            if (!differingFields.Contains((string)GetResourceString(19244)))
            {
                // Unlike the other text fields, Memo2 is copied without a null-to-empty fallback.
                App.Orders.TradeFieldAccessors.SetMemo2(tradeEntity, App.Orders.TradeFieldAccessors.GetMemo2(trade));
            }
            else
            {
                App.Orders.TradeFieldAccessors.SetMemo2(tradeEntity, entryValue);
            }
        }

        /// <summary>
        /// Matches items through NameFilter.MatchesSearchText with text as the search value.
        /// </summary>
        private CodeNameListItem FindCodeNameItem(ObservableCollection<CodeNameListItem> items, string text)
        {
            NameFilter filter = new NameFilter();
            filter.text = text;
            // Blank or whitespace text returns a fresh item built from resource 59636 and an empty
            // string. Otherwise it returns the first matching item, or null when none matches.
            CodeNameListItem item = string.IsNullOrWhiteSpace(filter.text)
                ? new CodeNameListItem(Resources2.ResourceLookup.GetString2(59636), "")
                : items.FirstOrDefault(new Func<CodeNameListItem, bool>(filter.MatchesSearchText));
            return item;
        }
        #endregion
    }
}
