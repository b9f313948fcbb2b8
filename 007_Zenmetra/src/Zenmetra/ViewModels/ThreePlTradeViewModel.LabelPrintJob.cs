/*
 * Validates and processes the selected trades' waybill numbers in one pass. Each trade is matched
 * to a stored bill-number record, or gets a new record stamped with the current shop's id when its
 * delivery form's type allows it. The distinct shop ids are then resolved to logins, and each must
 * exist, not be deleted and be online. One trade per waybill code is paired with its shop login
 * and sent to one of two waybill services, chosen by shop type; an empty reply clears the waybill
 * fields on every trade sharing that code and deletes the stored record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm.POCO;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using Zenmetra.Models;
using Zenmetra.Utility;
using DevExpress.Xpf.Grid;
using System.Windows.Input;
using Zenmetra.BLL;
using System.Windows.Forms;
using Zenmetra.Views;


namespace Zenmetra.ViewModels
{
    public partial class ThreePlTradeViewModel
    {
        #region Method

        private sealed partial class PrintJobContext
        {
            public void ExecuteTrades()
            {
                try
                {
                    List<TradeInfo> noBillNoList = new List<TradeInfo>();
                    List<TradeInfo> tradeListNewInfo = new List<TradeInfo>();
                    Dictionary<TradeInfo, LoginInfo> userLoginInfo = new Dictionary<TradeInfo, LoginInfo>();
                    List<int> iTempId = new List<int>();
                    // A missing login ends the run and opens the template management window. Every
                    // exit path below, including the catch, closes the progress window in waitWin
                    // before showing its message.
                    var loggedUser = (LoginInfo)GetCurrentLogin();
                    if (loggedUser == null)
                    {
                        msg = (string)GetResourceString(164332);
                        CloseProgressWindow(waitWin);
                        ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                        ShowWindow(new TemplateManage());
                        return;
                    }
                    // tempId is the fallback shop id, used both for stored records whose shop id
                    // is 0 and for newly created records.
                    var tempId = GetShopId(GetCurrentLogin());

                    foreach (var item in selectedItems)
                    {
                        var dzmdDlyBillNoinfo = (DzmdDlyBillNoInfo)FindBillNoBy(DelayBillNoService, GetTradeBillNo(item));
                        // One trade with no delivery form name aborts the whole batch, even if
                        // earlier trades were already matched, and it happens before any service
                        // call.
                        if (IsTextEmpty(PrintDlyAndInvoiceViewModel.GetDlyForm(item)))
                        {
                            CloseProgressWindow(waitWin);
                            ShowMessageBox(GetResourceString(335892));
                            return;
                        }
                        if (dzmdDlyBillNoinfo != null)
                        {
                            tradeListNewInfo.Add(item);
                            // A stored record with shop id 0 is given the current login's shop id,
                            // so the login lookup below finds a shop for it.
                            if (GetBillInfoShopId(dzmdDlyBillNoinfo) == 0)
                            {
                                SetBillInfoShopId(dzmdDlyBillNoinfo, tempId);
                            }
                            // iTempId holds each shop id once, so each shop's login is resolved
                            // and checked only once below.
                            if (!iTempId.Contains(GetBillInfoShopId(dzmdDlyBillNoinfo)))
                            {
                                iTempId.Add(GetBillInfoShopId(dzmdDlyBillNoinfo));
                            }
                            SetTradeBillInfo(item, dzmdDlyBillNoinfo);
                        }
                        else
                        {
                            var userDlyFormInfo = (UserDlyFormsInfo)FindDlyByName(userDlyFormsBll, PrintDlyAndInvoiceViewModel.GetDlyForm(item));
                            // A form whose type value is 0 gets no new record. Such trades are
                            // collected and reported together, instead of stopping at the first
                            // one.
                            if (GetFormMdType(userDlyFormInfo) != 0)
                            {
                                tradeListNewInfo.Add(item);
                                var newBillNoInfo = new DzmdDlyBillNoInfo();
                                SetBillInfoShopId(newBillNoInfo, tempId);
                                SetTradeBillInfo(item, newBillNoInfo);
                                if (!iTempId.Contains(tempId))
                                {
                                    iTempId.Add(tempId);
                                }
                            }
                            else
                            {
                                noBillNoList.Add(item);
                            }
                        }
                    }

                    if (CountTrades(noBillNoList) > 0)
                    {
                        // Each trade appends a separator resource and its bill no to msg.
                        // SubstringFrom(msg, 1) then drops the first character before the heading
                        // resource is put in front.
                        foreach (var item in noBillNoList)
                        {
                            msg = (string)PrintDlyAndInvoiceViewModel.ConcatThree(msg, GetResourceString(20680), GetTradeBillNo(item));
                        }
                        msg = (string)ConcatTwo(GetResourceString(335922), PrintDlyAndInvoiceViewModel.SubstringFrom(msg, 1));
                        CloseProgressWindow(waitWin);
                        ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                        return;
                    }

                    var loginInfo = new List<LoginInfo>();

                    // Every shop must resolve to an existing, non-deleted, online login. The first
                    // shop that fails ends the run, so no waybill is processed while any shop is
                    // unavailable.
                    foreach (var item in iTempId)
                    {
                        var tempInfo = (LoginInfo)GetLoginByShop(LoadCurrentUserInfo(), item);
                        if (tempInfo == null || ShopLogin.LoginFlow.IsShopDeleted(tempInfo))
                        {
                            msg = (string)PrintDlyAndInvoiceViewModel.FormatText(GetResourceString(336012), ShopDeliveryBillExport.DeliveryBillExporter.GetShopName(tempInfo));
                            CloseProgressWindow(waitWin);
                            ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                            return;
                        }
                        if (IsLoginOnline(tempInfo))
                        {
                            loginInfo.Add(tempInfo);
                        }
                        else
                        {
                            CloseProgressWindow(waitWin);
                            ShowMessage(GetMainWindow(), PrintDlyAndInvoiceViewModel.FormatText(GetResourceString(335974), ShopDeliveryBillExport.DeliveryBillExporter.GetShopName(tempInfo)), GetResourceString(732));
                            return;
                        }
                    }

                    List<string> listWaybillCode = new List<string>();
                    // Only the first trade of each waybill code goes into userLoginInfo. The
                    // processing loop gathers the other trades again by code, so each code is sent
                    // only once.
                    foreach (var item in tradeListNewInfo)
                    {
                        var waybillCode = (string)GetTradeBillNo(item);
                        if (listWaybillCode.Contains(waybillCode))
                        {
                            continue;
                        }
                        // A true result from ExistsDlyBill, which is checked against the whole
                        // selection, stops the run before anything is sent.
                        if (ViewModel.ExistsDlyBill(selectedItems, waybillCode))
                        {
                            msg = (string)PrintDlyAndInvoiceViewModel.FormatText(GetResourceString(336052), waybillCode);
                            CloseProgressWindow(waitWin);
                            ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                            return;
                        }
                        // FirstOrDefault leaves the login null when no resolved login has the
                        // record's shop id, and the pair is still added.
                        var o = loginInfo.FirstOrDefault(p => GetShopId(p) == GetBillInfoShopId(GetTradeBillInfo(item)));
                        userLoginInfo.Add(item, o);
                        listWaybillCode.Add(waybillCode);
                    }

                    Dictionary<string, UserDlyFormsInfo> dicUserDlyFormsInfo = new Dictionary<string, UserDlyFormsInfo>();
                    List<UserDlyFormsInfo> listUserDlyFormsInfos = userDlyFormsBll.GetList();
                    // Where is evaluated lazily, so ContainsKey sees keys added earlier in the
                    // same loop. With duplicate form names, the first one in GetList order is kept
                    // and Add never meets a duplicate key.
                    foreach (var item in listUserDlyFormsInfos.Where(o => !dicUserDlyFormsInfo.ContainsKey(GetFormName(o))))
                    {
                        dicUserDlyFormsInfo.Add(GetFormName(item), item);
                    }
                    var tmsPrinter = new WaybillPrinting.WaybillPrinter();
                    var galdaNoer = new CainiaoWaybillApi.WaybillPrinter();
                    var printTrueCount = 0;
                    var printTrueCountIds = string.Empty;
                    foreach (var item in userLoginInfo)
                    {
                        var key = item.Key;
                        var loginModelInfo = item.Value;
                        var waybillCode = (string)GetTradeBillNo(key);

                        var tradeListNewModelInfo = tradeListNewInfo.Where(o => (string)GetTradeBillNo(o) == waybillCode).ToList();
                        // billNoSelector is a delegate field that is created from SelectBillNo
                        // only once. tradeNos then holds the trade numbers of all trades sharing
                        // this waybill code.
                        if (billNoSelector == null)
                        {
                            billNoSelector = SelectBillNo;
                        }
                        List<string> tradeNos = tradeListNewModelInfo.Select(billNoSelector).ToList();

                        UserDlyFormsInfo userDlyFormsInfo;
                        // The form is found by the paired trade's delivery form name. A missing
                        // form stops the run at this pair, and pairs already sent keep their
                        // results.
                        dicUserDlyFormsInfo.TryGetValue((string)PrintDlyAndInvoiceViewModel.GetDlyForm(key), out userDlyFormsInfo);
                        if (userDlyFormsInfo == null)
                        {
                            CloseProgressWindow(waitWin);
                            global::App.Dashboard.MainWindowViewModel.ShowConfirmDialog(PrintDlyAndInvoiceViewModel.FormatText(GetResourceString(268046), GetTradeNo(key)), GetResourceString(732));
                            return;
                        }

                        // Shops whose type equals resource 92730 go through the Cainiao waybill
                        // call, with the trade numbers and the login. All other shops go through
                        // RunLookupQuery with the login's session key. In both cases a non-empty
                        // string counts toward printTrueCount.
                        var lastPrintWaybillCode = (string)(DeliveryBillSettingViewModel.AreStringsEqual(GoodsShortNameViewModel.GetShopType(loginModelInfo), GetResourceString(92730))
                            ? galdaNoer.CancelCainiaoWaybill(waybillCode, tradeNos, (string)GetFormCorpCode(userDlyFormsInfo), loginModelInfo)
                            : RunLookupQuery(tmsPrinter, waybillCode, GetFormCorpCode(userDlyFormsInfo), AppState.ShopSyncService.GetSessionKey(loginModelInfo)));
                        if (PrintDlyAndInvoiceViewModel.GetTextLength(lastPrintWaybillCode) > 0)
                        {
                            printTrueCount++;
                            // Only the first non-empty reply is kept, for the summary message.
                            if (IsTextEmpty(printTrueCountIds))
                            {
                                printTrueCountIds = lastPrintWaybillCode;
                            }
                        }
                        else
                        {
                            // An empty reply resets every trade with this waybill code: blank bill
                            // no, status 0, blank corp code and corp, smart flag off. Each trade
                            // is then saved and gets a note. When LogOperation returns false,
                            // LogOperationType is called instead.
                            foreach (var trade in tradeListNewModelInfo)
                            {
                                if (!LogOperation(GetTradeShopType(trade), global::App.Orders.TradeFieldAccessors.GetTradeShopIdent(trade), GetTradeNo(trade), OperateType.Print, OperateStatus.Succeed))
                                {
                                    LogOperationType(trade, OperateType.Print);
                                }
                                SetTradeBillNo(trade, string.Empty);
                                SetTradeBillStatus(trade, 0);
                                SetTradeCorpCode(trade, "");
                                SetTradeCorp(trade, "");
                                SetTradeIsSmart(trade, false);
                                TaobaoTradeSync.DeliveryFormFilter.UpdateTrade(bllTrade, trade);
                                MatchLongKey(GetTradeId(trade), PrintDlyAndInvoiceViewModel.FormatText(GetResourceString(336104), waybillCode));
                            }
                            // The stored record is reached through the first trade's bill info,
                            // and it is deleted only when its id is positive.
                            if (GetBillInfoId(GetTradeBillInfo(tradeListNewModelInfo[0])) > 0)
                            {
                                DeleteBillNo(DelayBillNoService, GetBillInfoId(GetTradeBillInfo(tradeListNewModelInfo[0])));
                            }
                        }
                    }
                    // Failures are the total pairs minus the successes. For example, 5 pairs with
                    // 3 non-empty replies give 3, 2 and 5. When any pair succeeded, the longer
                    // format is used, and it also shows the first reply.
                    msg = (string)FormatThree(GetResourceString(336132), printTrueCount, CountTradeLogins(userLoginInfo) - printTrueCount, CountTradeLogins(userLoginInfo));
                    if (printTrueCount > 0)
                    {
                        msg = (string)FormatArray(GetResourceString(336190), new object[] { printTrueCount, CountTradeLogins(userLoginInfo) - printTrueCount, CountTradeLogins(userLoginInfo), printTrueCountIds });
                    }
                    CloseProgressWindow(waitWin);
                    ShowMessage(GetMainWindow(), msg, GetResourceString(732));
                }
                catch (Exception ex)
                {
                    // Any exception ends the run: the progress window is closed, the exception is
                    // logged, and its message is shown after a prefix resource.
                    CloseProgressWindow(waitWin);
                    LogDebugFormat(logger, GetResourceString(336452), ex);
                    ShowMessage(GetMainWindow(), ConcatTwo(GetResourceString(336584), GetExceptionMessage(ex)), GetResourceString(732));
                }
            }

            /// <summary>
            /// Returns the trade's trade number, and is used as the default billNoSelector.
            /// </summary>
            private static string SelectBillNo(TradeInfo tradeInfo)
            {
                return (string)GetTradeNo(tradeInfo);
            }

            /// <summary>
            /// These helpers are thin wrappers that return object, so callers cast at the call
            /// site.
            /// </summary>
            internal static object GetCurrentLogin()
            {
                return ShopManagement.ShopDialogHelper.ResolveLoginInfo();
            }

            internal static object GetResourceString(int id)
            {
                return Resources2.ResourceLookup.GetString2(id);
            }

            /// <summary>
            /// The argument is cast to ProgressWindow, so any other type throws
            /// InvalidCastException.
            /// </summary>
            internal static void CloseProgressWindow(object window)
            {
                ((ProgressWindow)window).CloseWin();
            }

            internal static object GetMainWindow()
            {
                return MainWindow.Instances;
            }

            internal static MessageBoxResult ShowMessage(object owner, object text, object caption)
            {
                return Dialogs.MessageBoxHelper.ShowMessage(owner, text, caption);
            }

            /// <summary>
            /// The argument is cast to a WPF Window and shown without waiting, so the caller
            /// returns right away.
            /// </summary>
            internal static void ShowWindow(object window)
            {
                ((System.Windows.Window)window).Show();
            }
        }
        #endregion
    }
}
