/*
 * Cancels the waybill numbers of a set of selected trades as a background job that reports through
 * a progress window and message boxes. CancelWaybills first checks every trade's delivery form and
 * stored bill-number record, collects the shop ids involved, and requires a login for each shop
 * that exists, is not deleted and is online. It then keeps one trade per distinct bill number and
 * cancels each number through either the CainiaoWaybillApi printer or the WaybillPrinting printer,
 * chosen by shop type. On success it clears the delivery fields of every trade sharing that number
 * and deletes the stored record. Every exit path closes the wait window before showing its
 * message, and the static helpers below wrap resource lookup and window calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.Models;

namespace TradeManagement
{
    internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        private sealed partial class BillNoBackOutJob
        {
            /// <summary>
            /// Outer view model; its IsDlyBillNoUsed check can veto the whole job.
            /// </summary>
            public TradeListViewModel Owner;
            /// <summary>
            /// Trades to process; the list is also passed to IsDlyBillNoUsed as the set being
            /// cancelled.
            /// </summary>
            public List<TradeInfo> selectedItems;
            /// <summary>
            /// Text shown to the user. The missing-form loop appends to whatever this already
            /// holds, so its value on entry becomes part of that message.
            /// </summary>
            public string msg;
            /// <summary>
            /// Progress window closed before each message or dialog at the end of a path.
            /// </summary>
            public Zenmetra.Views.ProgressWindow waitWin;
            /// <summary>
            /// Delegate to GetTradeNo, created on first use inside the cancel loop and reused on
            /// later calls.
            /// </summary>
            private static Func<TradeInfo, string> nameSelector;
            /// <summary>
            /// Runs in three phases: validation, deduplication by bill number, then one remote
            /// cancel per number. Validation fully completes before any cancel is sent, so a
            /// validation failure leaves all trades untouched.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void CancelWaybills()
            {
                // Any exception closes the wait window, is logged at debug level and is shown with
                // its message text.
                try
                {
                    // Shared state handed to item holders and match contexts; FormsByName is
                    // filled in after validation.
                    var context = new BillContext();
                    context.Owner = this;
                    // Trades with no stored bill record whose form has mdType 0; if any exist the
                    // job stops.
                    var missingForms = new List<TradeInfo>();
                    // Trades to be cancelled, including trades that share a bill number.
                    var needAdd = new List<TradeInfo>();
                    // One entry per distinct bill number, keyed by the first trade seen with it
                    // and mapped to the login that will cancel it.
                    var tradeLogins = new Dictionary<TradeInfo, Zenmetra.ViewModels.LoginInfo>();
                    var shopIds = new List<int>();
                    var ui = (Zenmetra.ViewModels.LoginInfo)GetCurrentLogin();
                    // Without a current login the job stops and opens the TemplateManage window.
                    if (ui == null)
                    {
                        msg = (string)GetResourceString(164332);
                        CloseWindow(waitWin);
                        ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                        ShowWindow(new Zenmetra.Views.TemplateManage());
                        return;
                    }
                    // Default shop for records that have no shop of their own.
                    int shopId = GetShopId(GetCurrentLogin());
                    foreach (var o in selectedItems)
                    {
                        var billNoInfo = (DzmdDlyBillNoInfo)Zenmetra.ViewModels.ThreePlTradeViewModel.FindBillNoBy(TradeListViewModel.dzmdDlyBillNoService, Zenmetra.ViewModels.PrintDlyAndInvoiceViewModel.GetDlyBillNo(o));
                        // One trade with an empty delivery form aborts the job before any trade is
                        // classified further.
                        if (App.Trading.TradeGridViewModel.IsNullOrEmptyText(GetDlyForm(o)))
                        {
                            CloseWindow(waitWin);
                            ShowMessageBox(GetResourceString(335892));
                            return;
                        }
                        if (billNoInfo != null)
                        {
                            needAdd.Add(o);
                            // A stored record with shop id 0 takes the current login's shop, so
                            // the login lookup below always has a real shop id for it.
                            if (GetBillNoInfoShopId(billNoInfo) == 0)
                            {
                                SetBillNoInfoShopId(billNoInfo, shopId);
                            }
                            if (!shopIds.Contains(GetBillNoInfoShopId(billNoInfo)))
                            {
                                shopIds.Add(GetBillNoInfoShopId(billNoInfo));
                            }
                            // The record attached here is read back through GetTradeBillInfo when
                            // the stored record is deleted after a successful cancel.
                            Zenmetra.ViewModels.ThreePlTradeViewModel.SetTradeBillInfo(o, billNoInfo);
                        }
                        else
                        {
                            // No stored record: the form, found by name, decides. Form type 0
                            // makes the trade a missing-form case; any other type gets a new
                            // record under the current shop.
                            var uf = (UserDlyFormsInfo)GetDlyFormByName(TradeListViewModel.userDlyFormsService, GetDlyForm(o));
                            if (GetFormMdType(uf) == 0)
                            {
                                missingForms.Add(o);
                            }
                            else
                            {
                                needAdd.Add(o);
                                var newBillNoInfo = new DzmdDlyBillNoInfo();
                                SetBillNoInfoShopId(newBillNoInfo, shopId);
                                Zenmetra.ViewModels.ThreePlTradeViewModel.SetTradeBillInfo(o, newBillNoInfo);
                                if (!shopIds.Contains(shopId))
                                {
                                    shopIds.Add(shopId);
                                }
                            }
                        }
                    }
                    // Builds one message listing every missing-form trade's bill number, each
                    // preceded by a separator resource. SubstringFrom with 1 is applied to the
                    // joined text, which follows a heading resource.
                    if (CountTrades(missingForms) > 0)
                    {
                        foreach (var tmp in missingForms)
                        {
                            msg = (string)ConcatThree(msg, GetResourceString(20680), Zenmetra.ViewModels.PrintDlyAndInvoiceViewModel.GetDlyBillNo(tmp));
                        }
                        msg = (string)ConcatTwo(GetResourceString(335922), DocumentFormatting.ValueFormatter.SubstringFrom(msg, 1));
                        CloseWindow(waitWin);
                        ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                        return;
                    }

                    var groupLogins = new List<Zenmetra.ViewModels.LoginInfo>();
                    // Each distinct shop id must map to a login that is not deleted and is online.
                    // The first failure stops the job.
                    foreach (var shopIdItem in shopIds)
                    {
                        var login = (Zenmetra.ViewModels.LoginInfo)GetLoginInfo(LoadShopCollection(), shopIdItem);
                        if (login == null || IsShopDeleted(login))
                        {
                            msg = (string)FormatText(GetResourceString(336012), GetShopName(login));
                            CloseWindow(waitWin);
                            ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                            return;
                        }
                        if (!Zenmetra.ViewModels.ThreePlTradeViewModel.IsLoginOnline(login))
                        {
                            CloseWindow(waitWin);
                            ShowMessage(GetMainWindow(), FormatText(GetResourceString(335974), GetShopName(login)), GetResourceString(732));
                            return;
                        }
                        groupLogins.Add(login);
                    }
                    // Bill numbers already queued; a later trade with the same number is skipped,
                    // so each waybill is cancelled once.
                    var billNos = new List<string>();
                    foreach (var o in needAdd)
                    {
                        var holder = new TradeItemHolder();
                        holder.Context = context;
                        holder.Owner = this;
                        holder.Trade = o;
                        string billNo = (string)Zenmetra.ViewModels.PrintDlyAndInvoiceViewModel.GetDlyBillNo(o);
                        if (billNos.Contains(billNo)) continue;
                        // A bill number flagged by the owner's check aborts the whole job, not
                        // just this trade.
                        if (Owner.IsDlyBillNoUsed(selectedItems, billNo))
                        {
                            msg = (string)FormatText(GetResourceString(336052), billNo);
                            CloseWindow(waitWin);
                            ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                            return;
                        }
                        // Picks the first group login accepted by the holder's match; the result
                        // is null if none matches and is stored as is.
                        var login = groupLogins.FirstOrDefault(holder.MatchesLogin);
                        tradeLogins.Add(o, login);
                        billNos.Add(billNo);
                    }
                    // Forms accepted by context.IsFormWanted, indexed by name. Dictionary.Add
                    // throws on a duplicate name, and the outer catch then handles it.
                    context.FormsByName = new Dictionary<string, UserDlyFormsInfo>();
                    var dlyForms = ((Zenmetra.BLL.UserDlyForms)TradeListViewModel.userDlyFormsService).GetList();
                    foreach (var form in dlyForms.Where(context.IsFormWanted))
                    {
                        context.FormsByName.Add((string)GetDlyFormName(form), form);
                    }
                    var tmsPrinter = new WaybillPrinting.WaybillPrinter();
                    var galdaNoer = new CainiaoWaybillApi.WaybillPrinter();
                    var failCount = 0;
                    var firstError = string.Empty;
                    // One remote cancel per distinct bill number, using that entry's trade and
                    // login.
                    foreach (var kv in tradeLogins)
                    {
                        var match = new TradeMatchContext();
                        match.Context = context;
                        match.Owner = this;
                        var trade = kv.Key;
                        var agtLogin = kv.Value;
                        match.BillNo = Zenmetra.ViewModels.PrintDlyAndInvoiceViewModel.GetDlyBillNo(trade);
                        // Every queued trade that match.MatchesTrade accepts, for example three
                        // trades printed on the same waybill. All of them are updated together on
                        // success.
                        var sameBillTrades = needAdd.Where(match.MatchesTrade).ToList();
                        if (nameSelector == null)
                        {
                            nameSelector = GetTradeNo;
                        }
                        var tradeNos = sameBillTrades.Select(nameSelector).ToList();
                        var uf = context.FormsByName[(string)GetDlyForm(trade)];
                        // A null form entry ends the job with a dialog naming the trade.
                        if (uf == null)
                        {
                            global::App.Dashboard.MainWindowViewModel.ShowConfirmDialog(FormatText(GetResourceString(268046), GetTradeNo(trade)), GetResourceString(732));
                            return;
                        }
                        // If the login's shop type equals resource 92730, the CainiaoWaybillApi
                        // call receives the bill number, the trade numbers and the form's corp
                        // code. Otherwise RunLookupQuery is called with the bill number, corp code
                        // and session key. A non-empty result is treated as error text.
                        string res = (string)(OrderFulfillment.TradeSyncViewModel.AreStringsEqual(GetShopType(agtLogin), GetResourceString(92730))
                            ? galdaNoer.CancelCainiaoWaybill((string)match.BillNo, tradeNos, (string)Zenmetra.ViewModels.ThreePlTradeViewModel.GetFormCorpCode(uf), agtLogin)
                            : Zenmetra.ViewModels.ThreePlTradeViewModel.RunLookupQuery(tmsPrinter, match.BillNo, Zenmetra.ViewModels.ThreePlTradeViewModel.GetFormCorpCode(uf), App.Orders.TradeFieldAccessors.GetSessionKey(agtLogin)));
                        // A failure counts once per bill number. Only the first error text is kept
                        // for the summary.
                        if (GetTextLength(res) > 0)
                        {
                            failCount++;
                            if (Zenmetra.ViewModels.ThreePlTradeViewModel.IsNullOrEmptyText(firstError))
                            {
                                firstError = res;
                            }
                        }
                        else
                        {
                            foreach (var sameTrade in sameBillTrades)
                            {
                                // If logging the success returns false, LogOperationType records
                                // the cancel type on the trade instead.
                                if (!Zenmetra.ViewModels.ThreePlTradeViewModel.LogOperation(global::App.Trading.TradeGridViewModel.GetTradeShopType(sameTrade), global::App.Orders.TradeFieldAccessors.GetTradeShopIdent(sameTrade), GetTradeNo(sameTrade), OperateType.CancelDlyBill, OperateStatus.Success))
                                {
                                    Zenmetra.ViewModels.ThreePlTradeViewModel.LogOperationType(sameTrade, OperateType.CancelDlyBill);
                                }
                                // Clears the bill number, status, corp code and corp name, and
                                // turns the smart flag off, before the trade is saved.
                                TaobaoTradeSync.DeliveryFormFilter.SetDlyBillNo(sameTrade, string.Empty);
                                TaobaoTradeSync.DeliveryFormFilter.SetDlyBillStatus(sameTrade, 0);
                                TaobaoTradeSync.DeliveryFormFilter.SetDlyCorpCode(sameTrade, "");
                                TaobaoTradeSync.DeliveryFormFilter.SetDlyCorp(sameTrade, "");
                                SetIsSmart(sameTrade, false);
                                UpdateTrade(TradeListViewModel.tradeService, sameTrade);
                                Zenmetra.ViewModels.ThreePlTradeViewModel.MatchLongKey(GetTradeId(sameTrade), FormatText(GetResourceString(336104), match.BillNo));
                            }
                            // Only records with a positive id are deleted, so records created in
                            // memory during validation are not sent to the delete call.
                            if (Zenmetra.ViewModels.ThreePlTradeViewModel.GetBillInfoId(Zenmetra.ViewModels.ThreePlTradeViewModel.GetTradeBillInfo(sameBillTrades[0])) > 0)
                            {
                                Zenmetra.ViewModels.ThreePlTradeViewModel.DeleteBillNo(TradeListViewModel.dzmdDlyBillNoService, Zenmetra.ViewModels.ThreePlTradeViewModel.GetBillInfoId(Zenmetra.ViewModels.ThreePlTradeViewModel.GetTradeBillInfo(sameBillTrades[0])));
                            }
                        }
                    }
                    // Counts are per bill number, not per trade. For example, 5 numbers with 2
                    // failures give the arguments 2, 3 and 5.
                    msg = (string)FormatThreeArgs(GetResourceString(336132), failCount, GetDictionaryCount(tradeLogins) - failCount, GetDictionaryCount(tradeLogins));
                    if (failCount > 0)
                    {
                        // When anything failed, a second template also carries the first error
                        // text.
                        msg = (string)FormatArray(GetResourceString(336190), new object[] { failCount, GetDictionaryCount(tradeLogins) - failCount, GetDictionaryCount(tradeLogins), firstError });
                    }
                    CloseWindow(waitWin);
                    ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                }
                catch (Exception ee)
                {
                    CloseWindow(waitWin);
                    Zenmetra.ViewModels.ThreePlTradeViewModel.LogDebugFormat(TradeListViewModel.logger, GetResourceString(336452), ee);
                    ShowMessage(GetMainWindow(), ConcatTwo(GetResourceString(336584), TaobaoTradeSync.DeliveryFormFilter.GetExceptionMessage(ee)), GetResourceString(732));
                }
            }

            /// <summary>
            /// Returns the outer class's trade number as a string; this is the projection cached in
            /// nameSelector.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static string GetTradeNo(TradeInfo tradeInfo)
            {
                return (string)TradeListViewModel.GetTradeNo(tradeInfo);
            }

            /// <summary>
            /// Login resolved by ShopDialogHelper; CancelWaybills treats null as having no current
            /// login.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetCurrentLogin()
            {
                return ShopManagement.ShopDialogHelper.ResolveLoginInfo();
            }

            /// <summary>
            /// Resource text looked up by numeric id; callers cast or format the returned object.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetResourceString(int id)
            {
                return Resources2.ResourceLookup.GetString2(id);
            }

            /// <summary>
            /// Casts to ProgressWindow, so any other window type throws InvalidCastException here.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void CloseWindow(object window)
            {
                ((Zenmetra.Views.ProgressWindow)window).CloseWin();
            }

            /// <summary>
            /// Main window used as the owner of each message box.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object GetMainWindow()
            {
                return Zenmetra.MainWindow.GetCurrentWindow();
            }

            /// <summary>
            /// Returns the user's MessageBoxResult, which CancelWaybills ignores.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static System.Windows.MessageBoxResult ShowMessage(object owner, object message, object caption)
            {
                return Dialogs.MessageBoxHelper.ShowMessage(owner, message, caption);
            }

            /// <summary>
            /// Casts to System.Windows.Window and shows it without blocking.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void ShowWindow(object window)
            {
                ((System.Windows.Window)window).Show();
            }
        }
    }

}
