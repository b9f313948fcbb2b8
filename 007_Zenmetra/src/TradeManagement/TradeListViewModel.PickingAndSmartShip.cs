/*
 * Opens picking, contact and shipping tools for the trades checked in GridTrade, passing those
 * rows into dialogs and windows. Several actions first check
 * AppState.ShopSyncService.isSyncEnabled; when it is off, they show the version tip and stop.
 * SmartShip runs a fixed chain: login check, delivery strategy query, SmartShip dialog, row
 * selection, print-number confirmation, an optional confirm dialog, the SmartShipTrades dialog, a
 * filter, and finally PrintGroupedTrades. Each step can end the flow early. The static
 * cachedTradeFilter is shared by every instance of the view model.
 */
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors.Settings;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.Util;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.Services;
using Zenmetra.Views;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels.DlyPrintViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;
using ReportExport;

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler,
        IMainWindowListener, INavigationListener, ITradeEditor, IReportExporter
    {
        /// <summary>
        /// Holds a delegate wrapping IsSmartWithDlyBillNo. It is created the first time SmartShip
        /// reaches its filter step and is reused after that, including by other instances.
        /// </summary>
        private static Func<TradeInfo, bool> cachedTradeFilter;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPickDocument()
        {
            // When sync is off, the version tip replaces the action and no window opens.
            if (!AppState.ShopSyncService.isSyncEnabled)
            {
                global::VersionNotices.VersionTipLauncher.ShowVersionTip();
                return;
            }
            List<TradeInfo> tradeList = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (tradeList != null && tradeList.Count > 0)
            {
                // Only the first checked trade's shop type and shop ident are used to look up the
                // login, and that one login is given to PickDocument with the whole list.
                var logininfo = (LoginInfo)global::App.Orders.TradeFieldAccessors.GetLoginInfo(LoadShopCollection(), ThreePlTradeViewModel.GetTradeShopType(tradeList[0]), App.Orders.TradeFieldAccessors.GetTradeShopIdent(tradeList[0]));
                if (logininfo == null)
                {
                    // If no login matches that shop, the user sees a message and the pick document
                    // is not opened.
                    ShowMessage(GetResourceText(247102));
                    return;
                }
                var temp = new PickDocument(tradeList, logininfo);
                ShowWindow(temp);
                TrackStatistic(StatisticEnums.汇总表);
            }
            else
            {
                // Reached when nothing is checked or the grid call returned null.
                ShowMessage(GetResourceText(247078));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPickTable()
        {
            List<TradeInfo> tradeList = null;
            List<TradeInfo> selList = null;
            MessageBoxResult result;
            // Same sync gate as ShowPickDocument, checked before the grid is read.
            if (!AppState.ShopSyncService.isSyncEnabled)
            {
                global::VersionNotices.VersionTipLauncher.ShowVersionTip();
                return;
            }
            tradeList = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (tradeList != null && tradeList.Count > 0)
            {
                // Looks for unshipped trades that would go to the same receiver as the checked
                // ones.
                selList = CollectMatchingTrades(tradeList);
                if (selList != null && selList.Count > 0)
                {
                    // The count in the prompt is only the extra matches. For example, 3 checked
                    // rows plus 2 matches shows 2, and OK then makes the list 5 trades long.
                    result = MessageBox.Show(string.Format("确定将选中{0}条订单生成拣货单？", selList.Count),
                          "通知", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                    if (result == MessageBoxResult.OK)
                    {
                        // Cancel leaves the list as the user checked it; the extra matches are
                        // dropped.
                        tradeList.AddRange(selList);
                    }
                }
            }

            // Runs whether or not rows were checked, so PickTable gets whatever list the grid call
            // returned.
            PickTable t = new PickTable(tradeList);
            t.ShowDialog();
            TrackStatistic(StatisticEnums.配货单);
        }

        /// <summary>
        /// Returns trades from TradeList that match a checked row on shop, post fee, receiver
        /// address, name, mobile and phone, and have DlyBillStatus 0. Checked rows themselves and
        /// repeats are left out. For example, if checked rows A and B share a receiver and trade C
        /// matches both, C is returned once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<TradeInfo> CollectMatchingTrades(List<TradeInfo> selRows)
        {
            List<TradeInfo> list = null;
            List<TradeInfo> retList = new List<TradeInfo>();
            ObservableCollection<TradeInfo> tradeList = TradeList;
            for (int i = 0; i < selRows.Count; i++)
            {
                // The lambda reads selRows[index]; this local copy fixes the index for the current
                // iteration.
                int index = i;
                list = tradeList.Where((TradeInfo trade) => trade.ShopId == selRows[index].ShopId &&
                  trade.PostFee == selRows[index].PostFee &&
                  trade.ReceiverAddress == selRows[index].ReceiverAddress &&
                  trade.ReceiverName == selRows[index].ReceiverName &&
                  trade.ReceiverMobile == selRows[index].ReceiverMobile &&
                  trade.ReceiverPhone == selRows[index].ReceiverPhone &&
                  trade.DlyBillStatus == 0).ToList();
                if (list.Count > 0)
                {
                    foreach (TradeInfo item in list)
                    {
                        // Contains uses TradeInfo equality, so a trade matched by several checked
                        // rows is added only once.
                        if (!retList.Contains(item) && !selRows.Contains(item))
                            retList.Add(item);
                    }
                }
            }
            return retList;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ContactBuyer()
        {
            // Without a selected trade there is nothing to contact, so the method returns.
            bool flag = SelectedTrade == null;
            if (flag)
            {
                return;
            }
            // Only Taobao shop types open the IM link; any other shop type does nothing.
            bool flag2 = !IsTaoBaoShopType(ThreePlTradeViewModel.GetTradeShopType(SelectedTrade));
            if (!flag2)
            {
                OpenImLink(GetTradeBuyerIdent(SelectedTrade));
            }
        }

        // Rebuilt from its caller (ContactIMClickCommand), as MemberPageViewModel.ContactIM: opens the IM link for the buyer.
        private static void OpenImLink(object buyerIdent) => App.ProcessLauncher.ShellLauncher.OpenUrl(buyerIdent);

        // Rebuilt from its caller: the logistics strategy query for the login's own send address.
        private static object QueryDeliveryStrategy(LoginInfo loginInfo) => SmartDeliveryIntegration.SmartDeliveryApiHelper.QueryDeliveryStrategy(loginInfo, loginInfo);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenLogisticsDetection()
        {
            // Opens the logistics detection window; nothing from the grid is passed to it.
            ShowWindow(new LogisticsDetection());
        }

        /// <summary>
        /// Two logins are used: the shop picked in the main window is passed to PrintGroupedTrades, while
        /// the default instance drives the login check, the strategy query and the SmartShip
        /// dialog. Any exception is shown and logged rather than rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SmartShip(GridControl grid)
        {
            try
            {
                // The holder carries the working trade list. Its ApplyTradeUpdate is registered
                // with the SmartShipTrades view model, and the final filter reads the list from
                // the holder.
                TradeListHolder holder = new TradeListHolder();
                LoginInfo shopLogin = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
                LoginInfo loginInfo = ShopManagement.ShopDialogHelper.LoadLoginInfo();

                string errMsg;

                Top.Api.Response.CainiaoSmartdeliveryStrategyIQueryResponse res;
                string message;
                if (loginInfo == null)
                {
                    ShowMessageBox("用户未登录");
                    return;
                }
                // A Taobao or Tbfx login that is not online gets a fresh Taobao login through the
                // ref parameter before the strategy query runs.
                if ((IsShopTaoBao(loginInfo) || IsShopTbfx(loginInfo)) && !ThreePlTradeViewModel.IsLoginOnline(loginInfo))
                {
                    var isOnline = TBShopReptile.LoginTaoBao(ref loginInfo, out errMsg, "print");
                    if (!isOnline)
                    {
                        return;
                    }
                    // Stops without a message when the shop ident of the refreshed login differs
                    // from the string returned in errMsg.
                    if (StringNotEquals(App.Dashboard.MainWindowViewModel.GetShopIdent(loginInfo), errMsg))
                    {
                        return;
                    }
                }
                res = (Top.Api.Response.CainiaoSmartdeliveryStrategyIQueryResponse)QueryDeliveryStrategy(loginInfo);
                // On an error response, the sub-error message is put into the resource text, shown
                // to the user and logged, and the flow ends.
                if (IsResponseError(res))
                {
                    message = (string)FormatWithArg(GetResourceText(268340), GetResponseSubErrMsg(res));
                    ShowMessage(message);
                    LogErrorFormat(logger, GetResourceText(268594), message);
                    return;
                }

                var smartShip = new Zenmetra.Views.DlyPrintViews.SmartShip(loginInfo);
                // Only an explicit false cancels. A null dialog result lets the flow continue.
                if (smartShip.ShowDialog() == false)
                {
                    return;
                }

                // Copies the checked rows into a new list, so later replacements do not touch the
                // grid's list.
                holder.tradeList = new List<TradeInfo>(GridTrade.Ext_GetSelectedChecked<TradeInfo>(false));
                if (holder.tradeList.Count == 0)
                {
                    ShowMessage(GetResourceText(268664));
                    return;
                }
                // A return value of -1 aborts the flow. A value of 1 selects the JD path, and any
                // other value continues with isJd false.
                int num = PrintTools.PrintCheckHelper.ConfirmPrintNumbers(holder.tradeList);
                if (num == -1)
                {
                    return;
                }
                bool isJd = num == 1;

                var confirm = new ConfirmMessage(holder.tradeList, TradeList, isJd, 0);
                // The confirm dialog appears only when its view model asks for it. Its
                // SeltradeList then replaces the working list.
                if (IsConfirmShown(GetConfirmViewModel(confirm)))
                {
                    if (confirm.ShowDialog() != true)
                    { return; }
                    holder.tradeList = GetConfirmViewModel(confirm).SeltradeList;
                }

                var smartShipTrades = new SmartShipTrades(holder.tradeList, isJd);
                SetSmartShipTradeEventHandler(smartShipTrades.SmartShipTradesViewModel, new SmartShipTradeEventHandler(holder.ApplyTradeUpdate));
                if (smartShipTrades.ShowDialog() == false)
                {
                    return;
                }

                if (cachedTradeFilter == null)
                {
                    cachedTradeFilter = new Func<TradeInfo, bool>(IsSmartWithDlyBillNo);
                }
                // Keeps only the trades for which IsSmartWithDlyBillNo is true. If none pass, the
                // user gets a message and nothing is printed.
                List<TradeInfo> shipList = holder.tradeList.Where(cachedTradeFilter).ToList();
                if (shipList.Count == 0)
                {
                    ShowMessage("无FBS发货京东订单");
                    return;
                }
                // Printing uses the shop picked in the main window, not the default login that ran
                // the earlier checks.
                PrintGroupedTrades(shipList, shopLogin, isJd, true);
            }
            catch (Exception ex)
            {
                ShowMessage(FormatWithArg("出错: {0}", TaobaoTradeSync.DeliveryFormFilter.GetExceptionMessage(ex)));
                LogErrorFormat(logger, GetResourceText(268594), ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EditShop(GridControl grid)
        {
            // Same sync gate as the picking actions.
            if (!AppState.ShopSyncService.isSyncEnabled)
            {
                global::VersionNotices.VersionTipLauncher.ShowVersionTip();
                return;
            }
            // Unlike SmartShip, this uses only the shop picked in the main window.
            LoginInfo loginInfo = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            ShopEdit shopEdit = null;
            bool flag = loginInfo != null;
            if (!flag)
            {
                ShowMessageBox("智能物流用户未登录", "通知");
                return;
            }
            if (!IsShopTaoBao(loginInfo))
            {
                ShowMessage(GetResourceText(268772));
                return;
            }
            if (!ThreePlTradeViewModel.IsLoginOnline(loginInfo))
            {
                ShowMessage(GetResourceText(110840));
                return;
            }
            // A shop missing its state or city opens the shop editor and ends the action, so the
            // assistant needs another run after editing.
            if (IsNullOrEmptyString(GetShopState(loginInfo)) || IsNullOrEmptyString(GetShopCity(loginInfo)))
            {
                ShowMessageBox(GetResourceText(268788), "通知");
                shopEdit = new ShopEdit(ActionType.Edit, loginInfo);
                shopEdit.ShowDialog();
                return;
            }

            List<TradeInfo> list = GridTrade.Ext_GetSelectedChecked<TradeInfo>(false);
            if (list.Count <= 0)
            {
                ShowMessageBox(GetResourceText(268858), "通知");
                return;
            }
            // If any checked trade has DlyBillStatus 1, the whole action is refused; no trades are
            // filtered out.
            foreach (TradeInfo item in list)
            {
                if (GetTradeDlyBillStatus(item) == 1)
                {
                    ShowMessage(GetResourceText(268820));
                    return;
                }
            }

            SmartwlAssistant smartwlAssistant = new SmartwlAssistant(loginInfo, list);
            smartwlAssistant.ShowDialog();
            // Refreshes the grid after the assistant closes, whatever its dialog result.
            RefreshGridData(GridTrade);
        }
    }
}
