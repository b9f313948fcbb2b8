/*
 * Builds the delivery-reachability popup for the selected trade, toggles the area and trade filter
 * panels, tracks which filter tree node was clicked, and turns a trade filter into a readable
 * summary. LoadReachables reads SelectedTrade, finds the shop's region, queries reachability
 * between that region and the trade's region, and attaches delivery form names from the user's
 * form list. It then flags each entry, fills ReachableList and preselects a row in PopupReachable
 * before toggling the popup. BuildFilterDescription reads only the filter and the selected shop,
 * and returns one concatenated string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.ViewModels;

namespace TradeManagement
{
    internal partial class TradeListViewModel
    {
        private void LoadReachables()
        {
            // With no selected trade the method returns early, so the address, the reachable list
            // and the popup state all stay as they were.
            TradeInfo t = SelectedTrade;
            if (t == null)
            {
                return;
            }
            ReceiverAddress = $"{t.ReceiverState}{t.ReceiverCity}{t.ReceiverDistrict}{t.ReceiverAddress}";
            LoginInfo info = (LoginInfo)GetLoginInfo(LoadShopCollection(), GetTradeShopId(t));
            // The shop region comes from the state, city and district of the login record that
            // matches the trade's shop id.
            long shopArea = ResolveRegionId(GetShopState(info), GetShopCity(info), GetShopDistrict(info));

            Reachable re = new Reachable();
            List<ReachableInfo> tt = re.GetBy(shopArea, GetRegionId(t));
            List<UserDlyFormsInfo> forms = ((UserDlyForms)userDlyFormsService).GetList();
            if (forms.Count > 0 && tt.Count > 0)
            {
                foreach (UserDlyFormsInfo form in forms)
                {
                    // Find returns only the first reachable with the form's company code. If
                    // several forms share one code, the last form processed sets the name.
                    ReachableInfo reachable = tt.Find(p => p.CompanyCode == form.DlyCorpTBCode);
                    if (reachable != null)
                    { SetReachableFormName(reachable, GetDlyFormName(form)); }
                }
            }
            if (tt != null)
            {
                foreach (ReachableInfo r in tt)
                {
                    // The flag is set only when the cover remark is non-null and contains either
                    // of two resource texts, and the uncover remark is null, blank after trimming,
                    // or equal to a third resource text.
                    SetReachable(r, GetCoverRemark(r) != null
                        && (ContainsText(GetCoverRemark(r), GetResourceText(264588)) || ContainsText(GetCoverRemark(r), GetResourceText(239918)))
                        && (GetUncoverRemark(r) == null
                            || GetTextLength(TrimText(GetUncoverRemark(r))) == 0
                            || StringEquals(GetUncoverRemark(r), GetResourceText(264596))));
                }
            }
            ReachableList = new System.Collections.ObjectModel.ObservableCollection<ReachableInfo>(tt);
            // Inserting at index 0 puts the descending sort on "code" ahead of any sort already in
            // the grid.
            PopupReachable.SortInfo.Insert(0, new GridSortInfo() { FieldName = "code", SortOrder = ListSortDirection.Descending });
            if (tt != null)
            {
                // The first entry whose form name equals the trade's delivery form is selected. If
                // none matches, the grid's selection is left untouched.
                for (int i = 0; i < tt.Count; i++)
                {
                    if (StringEquals(GetReachableFormName(tt[i]), GetDlyForm(t)))
                    {
                        PopupReachable.SelectedItem = tt[i];
                        break;
                    }
                }
            }
            // This toggles rather than opens, so calling the method while the popup is open closes
            // it.
            PopupIsOpen = !PopupIsOpen;
        }

        private void ShowMessage()
        {
            ShowMessageBox(GetResourceText(264602), GetResourceText(732));
        }

        private void ToggleAreaFilter()
        {
            AreaFilterIsOpen = !AreaFilterIsOpen;
        }

        private void ToggleTradeFilter()
        {
            TradeFilterIsOpen = !TradeFilterIsOpen;
            // The filter tree is reloaded each time the panel opens. Closing the panel does no
            // loading.
            if (TradeFilterIsOpen)
            {
                LoadFilterTree();
            }
        }

        /// <summary>
        /// Walks up the visual tree until the object's exact runtime type is T; a subclass of T
        /// does not match. Returns null when the root is passed without a match or when the start
        /// is null.
        /// </summary>
        private static DependencyObject FindAnchestor<T>(object current)
        {
            while (current != null && current.GetType() != typeof(T))
            {
                current = VisualTreeHelper.GetParent((DependencyObject)current);
            }
            return (DependencyObject)current;
        }

        private void OnTreeViewMouseButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click target is often an element inside the item's template, so the handler
            // climbs to the enclosing TreeViewItem.
            System.Windows.Controls.TreeViewItem treeViewItem = FindAnchestor<System.Windows.Controls.TreeViewItem>(e.OriginalSource as DependencyObject) as System.Windows.Controls.TreeViewItem;
            if (null != treeViewItem)
            {
                lastPropertyNode = (PropertyNodeItem)treeViewItem.Header;
                treeViewItem.Focus();
                // Marking the event handled stops it from routing further after the node is
                // recorded and focused. Clicks outside any item are left unhandled.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Starts from an empty string and appends one localized fragment per active criterion in a
        /// fixed order. The result is empty when no shop is selected and every criterion is at its
        /// skip value.
        /// </summary>
        private string BuildFilterDescription(LabelFitlerInfo tradeFilter)
        {
            string c = string.Empty;
            LoginInfo shop = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (shop != null)
            {
                c += FormatWithArg(GetResourceText(264616), GetShopId(shop));
            }
            if (GetFilterCreate(tradeFilter) > 0)
            {
                // With a create value of 7, the range runs from now minus 7 days, formatted with
                // one resource format, to now, formatted with another.
                c += FormatWithArgs(GetResourceText(264648),
                    GetNow().AddDays(-GetFilterCreate(tradeFilter)).ToString((string)GetResourceText(107360)),
                    GetNow().ToString((string)GetResourceText(107274)));
            }
            if (IsPhoneFilter(tradeFilter))
            {
                c += GetResourceText(264720);
            }
            // A state, city or district equal to resource text 141898 adds nothing to the summary;
            // the same check applies to the delivery company.
            if (!TextEquals(GetFilterState(tradeFilter), GetResourceText(141898)))
            {
                c += FormatWithArg(GetResourceText(264774), GetFilterState(tradeFilter));
            }
            if (!TextEquals(GetFilterCity(tradeFilter), GetResourceText(141898)))
            {
                c += FormatWithArg(GetResourceText(264820), GetFilterCity(tradeFilter));
            }
            if (!TextEquals(GetFilterDistrict(tradeFilter), GetResourceText(141898)))
            {
                c += FormatWithArg(GetResourceText(264864), GetFilterDistrict(tradeFilter));
            }
            if (IsBuyerRemarkChecked(tradeFilter))
            {
                // When a remark or memo box is checked, its content is included only if the
                // content option is also checked. Otherwise a fixed phrase is appended.
                if (IsBuyerRemarkContentChecked(tradeFilter))
                {
                    c += FormatWithArg(GetResourceText(264916), GetBuyerRemarkContent(tradeFilter));
                }
                else
                {
                    c += GetResourceText(264968);
                }
            }
            if (IsSellerRemarkChecked(tradeFilter))
            {
                if (IsSellerRemarkContentChecked(tradeFilter))
                {
                    c += FormatWithArg(GetResourceText(265020), GetSellerRemarkContent(tradeFilter));
                }
                else
                {
                    c += GetResourceText(265074);
                }
            }
            if (IsMemo1Checked(tradeFilter))
            {
                if (IsMemo1ContentChecked(tradeFilter))
                {
                    c += FormatWithArg(GetResourceText(265128), GetMemo1Content(tradeFilter));
                }
                else
                {
                    c += GetResourceText(265168);
                }
            }
            if (IsMemo2Checked(tradeFilter))
            {
                if (IsMemo2ContentChecked(tradeFilter))
                {
                    c += FormatWithArg(GetResourceText(265208), GetMemo2Content(tradeFilter));
                }
                else
                {
                    c += GetResourceText(265248);
                }
            }
            if (IsInvoiceTitleChecked(tradeFilter))
            {
                c += GetResourceText(265288);
            }
            if (!TextEquals(GetFilterDlyCorp(tradeFilter), GetResourceText(141898)))
            {
                c += FormatWithArg(GetResourceText(265342), GetFilterDlyCorp(tradeFilter));
            }
            if (GetFlagInfo(tradeFilter) != 900)
            {
                c += FormatWithArg(GetResourceText(265376), GetFlagInfo(tradeFilter));
            }
            // A value of -1 for delivery bill, ship bill or ship status adds nothing; a flag value
            // of 900 likewise adds nothing.
            if (GetDlyBill(tradeFilter) != -1)
            {
                c += FormatWithArg(GetResourceText(265412), GetDlyBill(tradeFilter));
            }
            if (GetShipBill(tradeFilter) != -1)
            {
                c += FormatWithArg(GetResourceText(265454), GetShipBill(tradeFilter));
            }
            if (GetShipStatus(tradeFilter) != -1)
            {
                c += FormatWithArg(GetResourceText(265498), GetShipStatus(tradeFilter));
            }
            if (!TextEquals(GetFilterStatus(tradeFilter), GetResourceText(59636)))
            {
                c += FormatWithArg(GetResourceText(265534), NormalizeStatusName(GetFilterStatus(tradeFilter)));
            }
            if (!IsNullOrEmptyString(GetMessage(tradeFilter)))
            {
                c += FormatWithArg(GetResourceText(265564), GetMessage(tradeFilter));
            }
            if (GetSecond(tradeFilter) > 0)
            {
                // A value of exactly 1 takes resource text 143340, and any larger value takes
                // 143354.
                c += FormatWithArgs(GetResourceText(265746), GetSecond(tradeFilter),
                    GetSecond(tradeFilter) == 1 ? GetResourceText(143340) : GetResourceText(143354));
            }
            return c;
        }
    }
}
