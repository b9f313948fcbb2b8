/*
 * Builds grid filter text from combo-box choices for two trade columns, selects the trades that
 * share one field value with the selected trade, and opens external pages for a trade or a goods
 * item. UpdateShipInfo and UpdateShipStatusInfo read the active filter on GridTrade, then add,
 * replace or remove their own clause and write the result back to the same grid.
 * ShowSameTypeWarnings turns a SelSameType choice into a column key and the selected trade's value
 * for that field. It passes both to SelectMatchingTrades, which matches the key against the same
 * resource texts to choose which field to compare on each trade. OpenTradePage, OpenGoodsPage and
 * OpenUrl start processes from built or given strings.
 */
#region

using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using DevExpress.Xpf.Core;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;

#endregion

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel,
        IButtonMenuHandler,
        IMainWindowListener,
        INavigationListener,
        Zenmetra.ViewModels.TradeEditing.ITradeEditor,
        ReportExport.IReportExporter
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateShipInfo(object c)
        {

            // The cast throws if c is not an ImageComboBoxItem.
            ImageComboBoxItem x = (ImageComboBoxItem)c;

            string s = GetValueItemValue(x).ToString();

            SelectedShipInfo = (string)GetValueItemText(x);

            // f stays empty when the chosen value equals resource 269204 and no filter is active,
            // so the grid filter is then set to an empty string.
            string f = "";
            // key is used as a regex pattern to find this column's existing clause, and val is the
            // new clause: a prefix text followed by the chosen value.
            string key = (string)GetResourceText(269326);
            string val = (string)ConcatStrings(GetResourceText(269404), s);
            CriteriaOperatorInfo oper = (CriteriaOperatorInfo)GetActiveFilterInfo(GridTrade);

            // A null operator and blank filter text both count as having no filter.
            bool hasFilter = oper != null && !IsBlankText(GetCriteriaFilterString(oper));

            if (!StringEquals(s, GetResourceText(269204)))
            {
                // There are three cases: with no filter the clause is used alone, an existing
                // clause is replaced in place, and otherwise the clause is appended to the current
                // filter after joining text 81016.
                if (!hasFilter)
                    f = val;
                else if (RegexIsMatch(GetCriteriaFilterString(oper), key))
                    f = (string)RegexReplace(GetCriteriaFilterString(oper), key, val);
                else
                    f = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatThreeStrings(GetCriteriaFilterString(oper), GetResourceText(81016), val);
            }
            else if (hasFilter)
            {
                // The clause is removed in three passes: it is first swapped for placeholder text
                // 247572, then whatever 247582 matches is stripped ignoring case, and finally any
                // placeholder left over is stripped.
                f = (string)RegexReplace(GetCriteriaFilterString(oper), key, GetResourceText(247572));
                f = (string)RegexReplaceWithOptions(f, GetResourceText(247582), "", RegexOptions.IgnoreCase);
                f = (string)RegexReplaceWithOptions(f, GetResourceText(247572), "", RegexOptions.IgnoreCase);
            }

            // f is written back in every case, so the grid always gets a new filter string.
            SetGridFilterString(GridTrade, f);
        }

        /// <summary>
        /// Works the same way as UpdateShipInfo, but with its own key and prefix resources, and it
        /// stores the item text in SelectedShipStatuInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateShipStatusInfo(object c)
        {
            ImageComboBoxItem x = (ImageComboBoxItem)c;

            string s = GetValueItemValue(x).ToString();

            SelectedShipStatuInfo = (string)GetValueItemText(x);

            string f = "";
            string key = (string)GetResourceText(269442);
            string val = (string)ConcatStrings(GetResourceText(269512), s);
            CriteriaOperatorInfo oper = (CriteriaOperatorInfo)GetActiveFilterInfo(GridTrade);

            bool hasFilter = oper != null && !IsBlankText(GetCriteriaFilterString(oper));

            if (!StringEquals(s, GetResourceText(269204)))
            {
                if (!hasFilter)
                    f = val;
                else if (RegexIsMatch(GetCriteriaFilterString(oper), key))
                    f = (string)RegexReplace(GetCriteriaFilterString(oper), key, val);
                else
                    f = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatThreeStrings(GetCriteriaFilterString(oper), GetResourceText(81016), val);
            }
            else if (hasFilter)
            {
                f = (string)RegexReplace(GetCriteriaFilterString(oper), key, GetResourceText(247572));
                f = (string)RegexReplaceWithOptions(f, GetResourceText(247582), "", RegexOptions.IgnoreCase);
                f = (string)RegexReplaceWithOptions(f, GetResourceText(247572), "", RegexOptions.IgnoreCase);
            }

            SetGridFilterString(GridTrade, f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowSameTypeWarnings(SelSameType c)
        {
            // With no selected trade there is no value to compare, so nothing changes.
            if (SelectedTrade == null)
                return;

            switch (c)
            {
                // CancelAll changes no selections here.
                case SelSameType.CancelAll:
                    break;
                case SelSameType.SameFlag:
                    // The key passed must be one of the texts checked in SelectMatchingTrades, or
                    // no trade is touched.
                    SelectMatchingTrades((string)GetResourceText(227874), GetSellerFlag(SelectedTrade));
                    break;
                case SelSameType.SameDeliveryStatus:
                    SelectMatchingTrades((string)GetResourceText(191846), GetTradeShipStatus(SelectedTrade));
                    break;
                case SelSameType.SameDelivery:
                    SelectMatchingTrades((string)GetResourceText(72334), GetDlyCorp(SelectedTrade));
                    break;
                case SelSameType.SameDeliveryBillStatus:
                    SelectMatchingTrades((string)GetResourceText(69462), GetTradeShipBillStatus(SelectedTrade));
                    break;
                case SelSameType.SameDlyBillStatus:
                    SelectMatchingTrades((string)GetResourceText(69432), GetTradeDlyBillStatus(SelectedTrade));
                    break;
                case SelSameType.SameMD:
                    SelectMatchingTrades((string)GetResourceText(70080), GetDlyForm(SelectedTrade));
                    break;
                case SelSameType.SameCarrier:
                    SelectMatchingTrades((string)GetResourceText(247702), GetTransportType(SelectedTrade));
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectMatchingTrades(string colName, object val)
        {
            // A null or empty list returns before the loop.
            bool isEmpty = TradeList == null || GetTradeListCount(TradeList) <= 0;

            if (isEmpty)
                return;

            foreach (TradeInfo info in TradeList)
            {
                // A null colName skips every trade, so no selection changes.
                if (colName == null)
                    continue;

                // Each trade is selected when its value matches and deselected otherwise, so
                // earlier selections are replaced. For example, if val is 2, trades whose seller
                // flag is 2 become selected and all the others are cleared.
                if (colName == (string)GetResourceText(227874))
                    SetSelected(info, GetSellerFlag(info).Equals(val));
                else if (colName == (string)GetResourceText(247702))
                    SetSelected(info, GetTransportType(info).Equals(val));
                else if (colName == (string)GetResourceText(70080))
                    SetSelected(info, GetDlyForm(info).Equals(val));
                else if (colName == (string)GetResourceText(72334))
                    SetSelected(info, GetDlyCorp(info).Equals(val));
                else if (colName == (string)GetResourceText(69432))
                    SetSelected(info, GetTradeDlyBillStatus(info).Equals(val));
                else if (colName == (string)GetResourceText(69462))
                    SetSelected(info, GetTradeShipBillStatus(info).Equals(val));
                else if (colName == (string)GetResourceText(191846))
                    SetSelected(info, GetTradeShipStatus(info).Equals(val));
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenTradePage()
        {
            if (SelectedTrade == null)
                return;

            // If the shop type matches none of the three cases below, s stays empty and is still
            // passed to StartProcess.
            string s = string.Empty;
            // Each of the three shop types builds its address differently: a format with the trade
            // number, the number placed between a prefix and a suffix, or a prefix followed by the
            // number.
            if (StringEquals(ThreePlTradeViewModel.GetTradeShopType(SelectedTrade), GetResourceText(130740)))
            {
                s = (string)FormatWithArg(GetResourceText(247732), GetTradeNo(SelectedTrade));
            }
            else if (StringEquals(ThreePlTradeViewModel.GetTradeShopType(SelectedTrade), GetResourceText(92730)))
            {
                s = (string)TaobaoTradeSync.DeliveryFormFilter.ConcatThreeStrings(GetResourceText(247874), GetTradeNo(SelectedTrade), GetResourceText(248022));
            }
            else if (StringEquals(ThreePlTradeViewModel.GetTradeShopType(SelectedTrade), GetResourceText(92722)))
            {
                s = (string)ConcatStrings(GetResourceText(269542), GetTradeNo(SelectedTrade));
            }

            // A failure to start the process is shown in an OK message box with an asterisk icon
            // instead of being thrown to the caller.
            try
            {
                StartProcess(s);
            }
            catch (Exception e)
            {
                ShowMessageWithButtons(TaobaoTradeSync.DeliveryFormFilter.GetExceptionMessage(e), GetResourceText(110746), MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenGoodsPage(string c)
        {
            // A page is opened only for the shop type whose resource is 92730. The text of c is
            // inserted into the resource 269708 format.
            if (TextEquals(GetResourceText(92730), ThreePlTradeViewModel.GetTradeShopType(SelectedTrade)))
            {
                StartProcess(FormatWithArg(GetResourceText(269708), c));
            }
            else
            {
                // Every other shop type gets only a message.
                ShowMessage(GetResourceText(269678));
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenUrl(string c)
        {
            // c is passed through unchanged, and any handling of failure is left to
            // TryStartProcess.
            TryStartProcess(c);
        }
    }
}
