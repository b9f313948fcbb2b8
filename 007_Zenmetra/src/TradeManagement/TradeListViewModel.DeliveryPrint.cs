/*
 * Handles part of the trade list screen: re-filtering by buy times, moving the grid focus up or
 * down, sending edited receiver addresses to the Taobao open platform, and printing waybills for
 * chosen trades. Both filter actions rebuild TradeList from NoFilterTradeList before ApplyFilters,
 * so filters never stack on a list that is already filtered. The address update sends one request
 * per qualifying trade and saves, through the BLL, only the trades that succeeded, even when a
 * later request fails. DeliveryPrinter picks, checks and confirms the trades, then
 * PrintGroupedTrades routes each template group to its print window and subscribes a handler of
 * this class to that window's hander event.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Grid;
using Top.Api.Request;
using Top.Api.Response;
using Zenmetra;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.Views;
using ReportExport;
using Zenmetra.ViewModels.TradeEditing;

#endregion

namespace TradeManagement
{
    /// <summary>
    ///     交易订单信息查询
    /// </summary>
    internal partial class TradeListViewModel: ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor, IReportExporter
    {

        /// <summary>
        /// Applies the chosen buy-times option to a fresh copy of the unfiltered list, marks the
        /// filter as checked only when an option other than index 0 is chosen, and closes the
        /// popup.
        /// </summary>
        private void StartBuyTimesFilter()
        {
            TradeList = new ObservableCollection < TradeInfo > (NoFilterTradeList);
            ApplyFilters(TradeList);
            BuyTimesFilterIsChecked = UseTimesTypeSelectedIndex > 0;
            BuyTimesFilterIsOpen = false;
        }
        /// <summary>
        /// Sets the option back to index 0 before rebuilding, so ApplyFilters runs without it; the
        /// popup then closes because it reads the index just set to 0.
        /// </summary>
        private void CancelBuyTimesFilter()
        {
            UseTimesTypeSelectedIndex = 0;
            TradeList = new ObservableCollection < TradeInfo > (NoFilterTradeList);
            ApplyFilters(TradeList);
            BuyTimesFilterIsChecked = false;
            BuyTimesFilterIsOpen = UseTimesTypeSelectedIndex > 0;
        }

        /// <summary>
        /// Empty bodies. The false argument makes calls give a compile warning rather than an
        /// error.
        /// </summary>
        [Obsolete("Dev 14.2.5 改用TableView.FormatConditions实现", false)]
        public void LegacyFormatStubOne()
        {           
        }

        [Obsolete("Dev 14.2.5 改用TableView.FormatConditions实现", false)]
        public void LegacyFormatStubTwo()
        {
        }

        [Obsolete("Dev 14.2.5 改用TableView.FormatConditions实现", false)]
        public void LegacyFormatStubThree()
        {
        }
        #region 快捷操作

        /// <summary>
        /// Clears the selection mark on the focused row, moves focus up, marks the newly focused
        /// row and returns SelectedTrade, so only one row stays marked while stepping through the
        /// grid.
        /// </summary>
        public TradeInfo MovePrevRow()
        {
            var dataView = GetTradeGridView();
            UnselectGridItem(GridTrade, GetGridFocusedRowHandle(dataView));
            MoveGridToPreviousRow(dataView);
            SelectGridItem(GridTrade, GetGridFocusedRowHandle(dataView));
            return SelectedTrade;
        }
        public TradeInfo MoveNextRow()
        {
            var dataView = GetTradeGridView();
            UnselectGridItem(GridTrade, GetGridFocusedRowHandle(dataView));
            MoveGridToNextRow(dataView);
            SelectGridItem(GridTrade, GetGridFocusedRowHandle(dataView));
            return SelectedTrade;
        }
        /// <summary>
        /// Item1 is the focused row handle and Item2 the grid's visible row count, so callers can
        /// compare the two to see where the focus sits.
        /// </summary>
        public Tuple < int,int > GetRowPosition()
        {
            var focusedRowHandle = GetTradeGridView().FocusedRowHandle;
            var visibleRowCount = GridTrade.VisibleRowCount;
            return Tuple.Create(focusedRowHandle, visibleRowCount);
        }

        /// <summary>
        /// Only highlighted trades whose state value is 2 are sent. The loop runs backwards so that
        /// Remove does not shift entries not yet visited.
        /// </summary>
        private void UpdateShippingAddresses()
        {
            var selectedTrades = GridTrade.Ext_GetSelectedHighlight < TradeInfo > ().ToList();
            for(var index = selectedTrades.Count - 1; index >= 0; index--)
            {
                var trade = selectedTrades[index];
                if(GetTradeStateInt(trade) != 2)
                    selectedTrades.Remove(trade);
            }
            if(selectedTrades.Count == 0)
            {
                ShowMessageBox(@"请点击选择要修改的行", @"提示");
                return;
            }

            // The login, and so the session key, comes from the first remaining trade's shop type
            // and shop id, and every trade in the batch is sent with it.
            var loginInfo = (LoginInfo)global::App.Orders.TradeFieldAccessors.GetLoginInfo(LoadShopCollection(), ThreePlTradeViewModel.GetTradeShopType(selectedTrades[0]), App.Orders.TradeFieldAccessors.GetTradeShopIdent(selectedTrades[0]));
            var retTrades = new List < TradeInfo > ();
            try
            {
                // The log parameters are built once and reused for every request.
                var optRequest = new TopUseLogParams();
                TaobaoTradeSync.DeliveryFormFilter.SetLogUserId(optRequest, TaobaoTradeSync.DeliveryFormFilter.GetSubTaobaoUserNick(loginInfo));
                TaobaoTradeSync.DeliveryFormFilter.SetLogUserIp(optRequest, TaobaoTradeSync.DeliveryFormFilter.ResolveDefaultValue());
                TaobaoTradeSync.DeliveryFormFilter.SetLogAti(optRequest, TaobaoTradeSync.DeliveryFormFilter.GetSharedInstance());
                foreach(var selectedTrade in selectedTrades)
                {
                    var request = new TradeShippingaddressUpdateRequest();
                    // TradeNo must parse as Int64. A non-numeric value throws, is caught below,
                    // and ends the loop for the trades after it.
                    request.Tid = Convert.ToInt64(selectedTrade.TradeNo);
                    request.ReceiverName = selectedTrade.ReceiverName;
                    request.ReceiverPhone = selectedTrade.ReceiverPhone;
                    request.ReceiverMobile = selectedTrade.ReceiverMobile;
                    request.ReceiverState = selectedTrade.ReceiverState;
                    request.ReceiverCity = selectedTrade.ReceiverCity;
                    SetShippingReceiverDistrict(request, GetReceiverDistrict(selectedTrade));
                    request.ReceiverAddress = selectedTrade.ReceiverAddress;
                    // A zip code is sent only when it is exactly six characters long: "100080" is
                    // kept, while "10008" or null is sent as null.
                    request.ReceiverZip = selectedTrade.ReceiverZip == null || selectedTrade.ReceiverZip.Length != 6
                        ? null
                        : selectedTrade.ReceiverZip;
                    var response =
                            ((Gateway.TopGatewayClient)TaobaoTradeSync.DeliveryFormFilter.GetDefaultProvider()).ExecuteWithSession < TradeShippingaddressUpdateResponse > (request, GetLoginSessionKey(loginInfo), optRequest);
                    // The first API error ends the method, but the finally block still saves the
                    // trades that succeeded before it.
                    if(response.IsError)
                    {
                        ShowMessageBox(String.Format((string)GetResourceText(266192), response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg, selectedTrade.TradeNo), GetResourceText(266260));
                        return;
                    }
                    // The local last-update time follows the platform's Modified value. When that
                    // value is empty, ConstInfo.MySqlMaxDate is stored instead.
                    SetTradeLastUpdateTime(selectedTrade, string.IsNullOrEmpty(response.Trade.Modified)
                        ? ConstInfo.MySqlMaxDate
                        : DateTime.Parse(response.Trade.Modified));
                    retTrades.Add(selectedTrade);
                }
            }
            catch(Exception e)

            {
                // Any exception shows its message, and trades already in retTrades are still saved
                // by the finally block.
                ShowMessageBox(e.Message, GetResourceText(266260));
            }
            finally
            {
                // Runs after success, an error return or an exception alike. For example, if the
                // fourth of five state-2 trades fails, three trades are saved and the message
                // reports 3 of 5.
                if(retTrades.Count > 0)
                {
                    var bll = new Zenmetra.BLL.Trade();
                    bll.Update(retTrades);
                    ShowMessageBox(String.Format("发货成功:{0}条，共计{1}条", retTrades.Count, selectedTrades.Count), @"提示");
                }
            }
        }
        
        /// <summary>
        /// Prints waybills either for the focused row or for the checked rows, then hands them to
        /// PrintGroupedTrades with isSmart false.
        /// </summary>
        private void DeliveryPrinter()
        {
            // The login comes from the shop selected in the main view, not from the trades
            // themselves.
            var loginInfo = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            List < TradeInfo > selectTrade;
            bool isCloud;
            // With printFocusedRowOnly set, only the single selected row is used. Otherwise all checked rows are
            // used.
            if(printFocusedRowOnly)
            {
                if(GetGridSelectedItem(GridTrade) == null)
                    return;
                selectTrade = new List < TradeInfo > ();
                selectTrade.Add(GetGridSelectedItem(GridTrade) as TradeInfo);
            }
            else
            {
                selectTrade = new List < TradeInfo > (GridTrade.Ext_GetSelectedChecked < TradeInfo > (false));
            }
            if(selectTrade.Count <= 0)
            {
                ShowMessageWithButtons("没有可操作的订单", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                return;
            }

            // A result of -1 cancels printing, 1 sets isCloud, and any other value leaves isCloud
            // false.
            var printCheck = PrintTools.PrintCheckHelper.ConfirmPrintNumbers(selectTrade);
            if(printCheck == -1)
                return;
            isCloud = printCheck == 1;

            var confirmMessage = new ConfirmMessage(selectTrade, TradeList, isCloud, 0);
            // When shown, the dialog must return true. The trade list is then replaced by the view
            // model's SeltradeList, which may differ from the original selection.
            if(IsConfirmShown(GetConfirmViewModel(confirmMessage)))
            {
                bool? ret = confirmMessage.ShowDialog();
                if(!(ret.HasValue && ret.GetValueOrDefault()))
                    return;
                selectTrade = GetConfirmViewModel(confirmMessage).SeltradeList;
            }

            // For MGJ shops, a trade flagged by AllTradesHaveValidItemType needs a Yes before
            // printing continues.
            if(IsShopMGJ(loginInfo) && !AllTradesHaveValidItemType(selectTrade))
            {
                if(ShowMessageWithButtons("有一单或者多单含有豆包 请添加预加载工具 ", "确认发货", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.No)
                    return;
            }
            PrintGroupedTrades(selectTrade, loginInfo, isCloud, false);
        }

        // Rebuilt from its callers (the print step of DeliveryPrinter and SmartShip) after its twin ThreePlTradeViewModel.PrintGroupedTrades: trades without a
        // template (the key GroupTradesByForm writes) get the one picked in SelDly, then each template group goes to the print window of its kind: a JD
        // shop's to JDPrintDlyAndInvoice, JD e-waybills (MdType 3) to PrintJdDlyAndInvoice, Cainiao forms (MdType 1) to PrintDlyAndInvoiceV2 and paper
        // templates to PrintDlyAndInvoice; with IsDeliveryPrinted (套打) each window offers the delivery note after the waybills.
        private void PrintGroupedTrades(List<TradeInfo> trades, LoginInfo loginInfo, bool isCloud, bool isSmart)
        {
            // The dictionary maps a template name to its trades; the placeholder key below holds
            // trades that have none.
            var groups = PrintTools.PrintCheckHelper.GroupTradesByForm(trades);
            string noForm = "空模板";
            if (groups.ContainsKey(noForm))
            {
                // A cancelled dialog, or one with no template file chosen, stops printing for
                // every group, not only for the unassigned trades.
                var selDly = new SelDly(trades.Count, groups[noForm].Count, 0);
                if (selDly.ShowDialog() != true) return;
                if (GetSelectedTemplateFile(GetSelDlyViewModel(selDly)) == null)
                {
                    ShowMessageWithButtons(GetResourceText(266682), GetResourceText(129454), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                string key = (string)PrintDlyAndInvoiceViewModel.GetTemplateName(GetSelectedTemplateFile(GetSelDlyViewModel(selDly)));
                groups[noForm].ForEach(t => t.DlyForm = key);
                // Unassigned trades join an existing group for the picked template, or else form a
                // new one. The placeholder key is then removed, so every remaining key names a
                // template.
                if (groups.ContainsKey(key)) groups[key].AddRange(groups[noForm]); else groups.Add(key, groups[noForm]);
                groups.Remove(noForm);
            }
            // Stops when no group is left or when ValidateTradeGroups rejects the grouping.
            if (groups.Count <= 0 || !PrintTools.PrintCheckHelper.ValidateTradeGroups(0, groups)) return;
            var userDlyForms = new Dictionary<string, UserDlyFormsInfo>();
            // The Where clause is evaluated lazily while the dictionary fills, so a later form
            // whose FormName was already added is skipped and the first one wins.
            foreach (var form in new Zenmetra.BLL.UserDlyForms().GetListNoCache().Where(f => !userDlyForms.ContainsKey(f.FormName)))
                userDlyForms.Add(form.FormName, form);
            if (IsShopJD(loginInfo))
            {
                // For a JD shop, each group gets its own modal window in turn, and the MdType
                // windows below are never reached.
                foreach (var group in groups)
                {
                    var jdPrint = new JDPrintDlyAndInvoice(group.Value, userDlyForms[group.Key], true, IsDeliveryPrinted, isCloud, loginInfo);
                    jdPrint.ViewModel.hander += UpdateTradesAfterPrint;
                    jdPrint.ShowDialog();
                }
                return;
            }
            // Every group lands in exactly one of three sets: MdType 1, MdType 3, or any other
            // value as paper. Their windows open modally in this order: paper, then MdType 1, then
            // MdType 3.
            var paperGroups = groups.Where(g => userDlyForms[g.Key].MdType != 1 && userDlyForms[g.Key].MdType != 3).ToDictionary(g => g.Key, g => g.Value);
            if (paperGroups.Count > 0)
            {
                var printDlyAndInvoice = new PrintDlyAndInvoice(paperGroups, userDlyForms, true, IsDeliveryPrinted, isCloud, false, trades.Count);
                printDlyAndInvoice.ViewModel.hander += UpdateTradesAfterPrint;
                printDlyAndInvoice.ShowDialog();
            }
            var cloudGroups = groups.Where(g => userDlyForms[g.Key].MdType == 1).ToDictionary(g => g.Key, g => g.Value);
            if (cloudGroups.Count > 0)
            {
                var printDlyAndInvoiceV2 = new PrintDlyAndInvoiceV2(cloudGroups, userDlyForms, true, IsDeliveryPrinted, isCloud, isSmart);
                // The MdType 1 and MdType 3 windows call ProcessSingleTrade, while the paper and
                // JD-shop windows call UpdateTradesAfterPrint.
                printDlyAndInvoiceV2.ViewModel.hander += ProcessSingleTrade;
                printDlyAndInvoiceV2.ShowDialog();
            }
            var jdGroups = groups.Where(g => userDlyForms[g.Key].MdType == 3).ToDictionary(g => g.Key, g => g.Value);
            if (jdGroups.Count > 0)
            {
                var printJdDlyAndInvoice = new PrintJdDlyAndInvoice(jdGroups, userDlyForms, true, IsDeliveryPrinted, isCloud);
                printJdDlyAndInvoice.ViewModel.hander += ProcessSingleTrade;
                printJdDlyAndInvoice.ShowDialog();
            }
        }

        /// <summary>
        /// Returns false as soon as one trade's parsed data JSON has a MogujieItemTypeTag that,
        /// upper-cased, equals the resource string. Trades with empty JSON or an empty parse result
        /// are skipped. Any exception, including one from a null tag, returns true, so the warning
        /// is not shown.
        /// </summary>
        private bool AllTradesHaveValidItemType(IEnumerable < TradeInfo > selectTrades)
        {
            var flag = true;
            try
            {
                TradeDataJsonModel tradeData;
                foreach (var data in selectTrades.Select(GetDataJsonText).Where(IsNotEmptyValue).Select(ParseTradeData).Where(HasNonEmptyValue))
                {
                    tradeData = data;
                    if(tradeData.MogujieItemTypeTag.ToUpper().Equals(Resources2.ResourceLookup.GetString2(29280)))
                    {
                        flag = false;
                        break;
                    }
                }
            }
            catch
            {
                return true;
            }
            return flag;
        }

#endregion

    }
}
