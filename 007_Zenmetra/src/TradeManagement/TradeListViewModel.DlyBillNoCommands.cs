/*
 * Implements grid commands on the checked trades that deal with delivery bill numbers. The two
 * back-out commands check and confirm the selection, then pass it to a job object whose method
 * runs on a background task while a progress window is shown. A helper asks the trade service
 * whether a bill number is used by other trades, a command clears bill numbers synchronously after
 * checking each trade's delivery form, and another opens a delayed-receive window for one shop
 * after any needed login. Predicate and joiner delegates live in static fields, are created on
 * first use and are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace TradeManagement {
    internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter {
        /// <summary>
        /// Each delegate is created the first time its command runs and reused afterwards by every
        /// instance of the view model.
        /// </summary>
        private static Func<Zenmetra.Models.TradeInfo, bool> cachedFirstItemFilter, cachedFirstUnfilledFilter, cachedActiveItemFilter, cachedPendingItemFilter, cachedDuplicateFilter;
        private static Func<string, Zenmetra.Models.TradeInfo, string> cachedBillNoJoiner;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BackOutJdDzmdDlyBillNo() {
            Zenmetra.Models.TradeInfo che;
            Zenmetra.Models.TradeInfo model;
            Action action;
            TradeListViewModel.JdBillNoBackOutJob d;
            // The job object carries the selection, message text and progress window, so
            // UnbindWaybills can reach them from the background task.
            d = new TradeListViewModel.JdBillNoBackOutJob();
            d.Owner = this;
            d.selectedItems = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
            if (CountTrades(d.selectedItems) == 0)
            {
                ShowMessageBox(GetResourceText(165928), GetResourceText(732));
                return;
            }
            d.msg = string.Empty;
            // The confirmation text is formatted with the number of checked trades; with three
            // trades checked, the count passed in is 3.
            d.msg = (string) FormatWithArg(GetResourceText(165976), CountTrades(d.selectedItems));
            bool b = ShowMessageWithButtons(d.msg, GetResourceText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
            if (!b)
            {
                return;
            }
            if (cachedFirstItemFilter == null)
            {
                cachedFirstItemFilter = new Func<Zenmetra.Models.TradeInfo, bool>(IsEmptyResult);
            }
            // FirstOrDefault returns null when no trade matches, so a non-null result means at
            // least one trade fails the check.
            che = d.selectedItems.FirstOrDefault<Zenmetra.Models.TradeInfo>(cachedFirstItemFilter);
            if (che != null)
            {
                ShowMessageBox(GetResourceText(166062), GetResourceText(732));
                return;
            }
            if (cachedFirstUnfilledFilter == null)
            {
                cachedFirstUnfilledFilter = new Func<Zenmetra.Models.TradeInfo, bool>(IsBlankValue);
            }
            model = d.selectedItems.FirstOrDefault<Zenmetra.Models.TradeInfo>(cachedFirstUnfilledFilter);
            if (model != null)
            {
                ShowMessageBox(GetResourceText(166096), GetResourceText(732));
                return;
            }
            d.msg = string.Empty;
            // The progress window is shown before the task is created, so it is already visible
            // while the job runs.
            d.waitWin = new Zenmetra.Views.ProgressWindow((string) GetResourceText(166128));
            ShowWindow(d.waitWin);
            action = new Action(d.UnbindWaybills);
            // The task is built unstarted and handed to StartTask, with the job method bound to
            // the instance d.
            StartTask(new Task(action));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BackOutDzmdDlyBillNo() {
            Zenmetra.Models.TradeInfo che;
            Zenmetra.Models.TradeInfo model;
            Action action;
            TradeListViewModel.BillNoBackOutJob d;
            d = new TradeListViewModel.BillNoBackOutJob();
            d.Owner = this;
            d.selectedItems = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
            if (CountTrades(d.selectedItems) == 0)
            {
                ShowMessageBox(GetResourceText(165928), GetResourceText(732));
                return;
            }
            d.msg = string.Empty;
            d.msg = (string) FormatWithArg(GetResourceText(165976), CountTrades(d.selectedItems));
            bool b = ShowMessageWithButtons(d.msg, GetResourceText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
            if (!b)
            {
                return;
            }
            // These are separate cached predicates from the ones in BackOutJdDzmdDlyBillNo, although the
            // same messages are shown.
            if (cachedActiveItemFilter == null)
            {
                cachedActiveItemFilter = new Func<Zenmetra.Models.TradeInfo, bool>(IsBlankOrEmpty);
            }
            che = d.selectedItems.FirstOrDefault<Zenmetra.Models.TradeInfo>(cachedActiveItemFilter);
            if (che != null)
            {
                ShowMessageBox(GetResourceText(166062), GetResourceText(732));
                return;
            }
            if (cachedPendingItemFilter == null)
            {
                cachedPendingItemFilter = new Func<Zenmetra.Models.TradeInfo, bool>(IsBlankSource);
            }
            model = d.selectedItems.FirstOrDefault<Zenmetra.Models.TradeInfo>(cachedPendingItemFilter);
            if (model != null)
            {
                ShowMessageBox(GetResourceText(166096), GetResourceText(732));
                return;
            }
            d.msg = string.Empty;
            d.waitWin = new Zenmetra.Views.ProgressWindow((string) GetResourceText(166128));
            ShowWindow(d.waitWin);
            // The task runs d.CancelWaybills on the BillNoBackOutJob object, which holds its own
            // copy of the selection.
            action = new Action(d.CancelWaybills);
            StartTask(new Task(action));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDlyBillNoUsed(List<Zenmetra.Models.TradeInfo> selected, string itemDlyBillNo) {
            string strExistsTradeNo;
            TradeListViewModel.SelectedBillFilter filter = new TradeListViewModel.SelectedBillFilter();
            filter.itemDlyBillNo = itemDlyBillNo;
            // The filter object captures itemDlyBillNo so that MatchesSelectedBill can compare
            // each trade against it.
            IEnumerable<Zenmetra.Models.TradeInfo> matched = selected.Where<Zenmetra.Models.TradeInfo>(new Func<Zenmetra.Models.TradeInfo, bool>(filter.MatchesSelectedBill));
            if (cachedBillNoJoiner == null)
            {
                cachedBillNoJoiner = new Func<string, Zenmetra.Models.TradeInfo, string>(JoinTradeId);
            }
            strExistsTradeNo = matched.Aggregate<Zenmetra.Models.TradeInfo, string>(string.Empty, cachedBillNoJoiner);
            // Substring(1) drops the first character of the joined text. If no trade matched, the
            // aggregate stays empty and Substring(1) throws ArgumentOutOfRangeException.
            var str = string.Format(Resources2.ResourceLookup.GetString2(129466), filter.itemDlyBillNo, strExistsTradeNo.Substring(1));
            return tradeService.ExistsDlyBillNo(str);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowUnusedDlyBillNoWindow() {
            Zenmetra.Views.DzmdUnusedDlyBillNo win = new Zenmetra.Views.DzmdUnusedDlyBillNo();
            ShowWindow(win);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearDlyBillNos() {
            Zenmetra.Models.TradeInfo item;
            Zenmetra.Models.UserDlyFormsInfo kd;
            string kddh;
            try {
                var data = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
                bool b;
                Zenmetra.Models.TradeInfo che;
                var s = string.Empty;
                if (CountTrades(data) == 0)
                {
                    ShowMessageBox(GetResourceText(267810), GetResourceText(732));

                    return;
                }
                s = (string) FormatWithArg(GetResourceText(267862), CountTrades(data));
                b = ShowMessageWithButtons(s, GetResourceText(110746), MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK;
                if (b == false)
                {

                    return;
                }
                s = (string) GetResourceText(267922);
                b = ShowMessageWithButtons(s, GetResourceText(268006), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes;
                if (b == false)
                {
                    return;
                }


                if (cachedDuplicateFilter == null)
                {
                    cachedDuplicateFilter = new Func<Zenmetra.Models.TradeInfo, bool>(IsBlankTarget);
                }
                che = data.FirstOrDefault<Zenmetra.Models.TradeInfo>(cachedDuplicateFilter);
                b = che != null;
                if (b)
                {
                    ShowMessageBox(GetResourceText(166062), GetResourceText(732));
                    return;
                }
                // Checking every trade first means that one bad trade aborts the command before
                // any bill number is cleared.
                foreach (var it in data)
                {
                    item = it;
                    if (IsNullOrEmptyString(GetDlyForm(item)))
                    {
                        ShowMessage(GetResourceText(268014));
                        return;
                    }

                    // The form is looked up by the trade's delivery form name; a missing form
                    // stops the command with a message that names that trade's number.
                    kd = (Zenmetra.Models.UserDlyFormsInfo) GetDlyFormByName(userDlyFormsService, GetDlyForm(item));
                    b = kd == null;
                    if (b)
                    {
                        ShowMessageBox(FormatWithArg(GetResourceText(268046), GetTradeNo(item)), GetResourceText(732));

                        return;
                    }

                    // A form whose type value is 0 is rejected, so every trade must have a
                    // non-zero type to continue.
                    b = GetDlyFormMdType(kd) != 0;
                    if (!b)
                    {
                        ShowMessageBox(GetResourceText(268090), GetResourceText(732));
                        return;
                    }
                }
                foreach (var it in data)
                {
                    item = it;
                    // The old bill number is read before it is overwritten, so it can appear in
                    // the text passed to MatchLongKey.
                    kddh = GetTradeDlyBillNo(item);
                    SetTradeDlyBillNo(item, string.Empty);
                    // Each trade is saved on its own. If a later update throws, the trades already
                    // saved stay cleared and the catch block reports the error.
                    UpdateTrade(tradeService, item);
                    Zenmetra.ViewModels.ThreePlTradeViewModel.MatchLongKey(GetTradeId(item), FormatWithArg(GetResourceText(268138), kddh));

                }
                ShowMessageBox(GetResourceText(268170), GetResourceText(732));
            }
            catch (Exception ex)
            {
                // Any exception from the checks or the updates ends up here and is shown with its
                // message appended to the resource text.
                ShowMessageBox(ConcatStrings(GetResourceText(268198), TaobaoTradeSync.DeliveryFormFilter.GetExceptionMessage(ex)), GetResourceText(732));
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SyncTaoBaoDeliveries() {
            Zenmetra.ViewModels.LoginInfo select;
            List<Zenmetra.Models.TradeInfo> selected;
            string s;
            Zenmetra.Views.DelayRecTime win;
            bool b;
            b = GetShopsBinding(GetMainViewModel()) != null;
            if (!b)
            {
                return;
            }
            select = (Zenmetra.ViewModels.LoginInfo) GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (select == null)
            {
                ShowMessageBox(GetResourceText(264012), GetResourceText(732));
                return;
            }
            // A count of 0 also passes this check, because a selected shop was already confirmed
            // above.
            b = GetLoginInfoCount(((Zenmetra.ViewModels.ShoplistBindingViewModel) GetShopsBinding(GetMainViewModel())).SelectedShops) <= 1;
            if (!b)
            {
                ShowMessageBox(GetResourceText(166156), GetResourceText(732));
                return;
            }
            selected = Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false);
            foreach (var model in selected)
            {
                // Either condition is enough: a trade with ship status 0 but state 3 passes.
                b = GetTradeShipStatus(model) == 1 || GetTradeStateInt(model) == 3;
                if (!b)
                {
                    ShowMessageWithButtons(FormatWithArg(GetResourceText(268226), GetTradeNo(model)), GetResourceText(248060), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            // This runs after the loop, so an empty selection passes the loop without any check
            // and is caught here.
            b = CountTrades(selected) <= 0;
            if (b)
            {
                ShowMessageWithButtons(GetResourceText(268284), GetResourceText(248060), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // A login is attempted only for TaoBao shops that are not already online; other shops
            // go straight to the window.
            if (IsShopTaoBao(select) && !Zenmetra.ViewModels.ThreePlTradeViewModel.IsLoginOnline(select))
            {
                // LoginTaoBao may replace select through ref and returns an identifier in s. A
                // failed login ends the command without a further message.
                if (!Zenmetra.Services.TBShopReptile.LoginTaoBao(ref select, out s, (string) GetResourceText(92730)))
                {
                    return;
                }
                // If the logged-in identifier differs from the shop's identifier, the command
                // stops silently.
                if (StringNotEquals(App.Dashboard.MainWindowViewModel.GetShopIdent(select), s))
                {
                    return;
                }
            }
            win = new Zenmetra.Views.DelayRecTime(selected, select);
            // ShowDialog blocks until the window closes, and nothing further happens after it
            // returns.
            win.ShowDialog();
        }
    }
}
