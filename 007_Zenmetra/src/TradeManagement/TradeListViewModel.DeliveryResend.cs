/*
 * Opens the delivery-resend window for the checked trades of one selected shop, and also holds a
 * helper that splices a replacement string between two markers. DeliveryResend checks a chain of
 * guards first: sync must be enabled, exactly one shop must be selected, and that shop must be
 * online, with a login attempt for one shop kind. It then looks for an already open resend window
 * of the matching kind and refuses if that window is still processing. Each checked trade is
 * validated and gets its carrier name and code copied from its delivery form. The list is then
 * passed to the window's view model through InitChoice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;

namespace TradeManagement
{
    internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        /// <summary>
        /// Returns text with replacement placed right after startMarker, keeping text from
        /// endMarker onward. For example, text "a[x]b" with markers "[" and "]" and replacement "y"
        /// gives head "a[" and tail "]b", so the result is "a[y]b". If startMarker is absent,
        /// startMarker, replacement and endMarker are appended to the whole text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtractTextBetween(string text, string replacement, string startMarker, string endMarker)
        {
            int start = ShopDeliveryBillExport.DeliveryBillExporter.IndexOfText(text, startMarker);
            if (start < 0)
            {
                return (string)DocumentFormatting.ValueFormatter.ConcatFourStrings(text, startMarker, replacement, endMarker);
            }

            // The head keeps startMarker itself, cutting at its start plus its length.
            string head = (string)SubstringAt(text, 0, start + GetTextLength(startMarker));
            int end = text.IndexOf(endMarker, start + 1);
            if (end < 0)
            {
                // With no end marker, everything after the head is dropped and endMarker is
                // appended in its place.
                return (string)DocumentFormatting.ValueFormatter.ConcatThreeStrings(head, replacement, endMarker);
            }

            // The tail starts at endMarker, so the marker survives in the result.
            string tail = (string)DocumentFormatting.ValueFormatter.SubstringFrom(text, end);
            return (string)DocumentFormatting.ValueFormatter.ConcatThreeStrings(head, replacement, tail);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeliveryResend()
        {
            // When sync is off, only a version tip is shown and nothing else runs.
            if (!AppState.ShopSyncService.isSyncEnabled)
            {
                global::VersionNotices.VersionTipLauncher.ShowVersionTip();
                return;
            }

            // The shop comes from the main view model's shop binding, and a null selection stops
            // with a message.
            Zenmetra.ViewModels.LoginInfo loginInfo = (Zenmetra.ViewModels.LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
            if (loginInfo == null)
            {
                ShowMessageBox(GetResourceText(264012), GetResourceText(732));
                return;
            }

            // Selecting several shops is rejected because the resend window is tied to a single
            // login.
            if (GetLoginInfoCount(((Zenmetra.ViewModels.ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops) > 1)
            {
                ShowMessageBox(GetResourceText(166156), GetResourceText(732));
                return;
            }

            if (IsShopTaoBao(loginInfo))
            {
                if (!Zenmetra.ViewModels.ThreePlTradeViewModel.IsLoginOnline(loginInfo))
                {
                    string account;
                    // LoginTaoBao may replace loginInfo through ref, so the selection is re-set to
                    // the returned object before the account check.
                    if (!Zenmetra.Services.TBShopReptile.LoginTaoBao(ref loginInfo, out account, (string)GetResourceText(92730)))
                    {
                        return;
                    }

                    SetShoplistSelectedItem(GetShopsBinding(GetMainViewModel()), loginInfo);
                    // If the logged-in account differs from the shop's ident, the command stops
                    // without a message.
                    if (StringNotEquals(App.Dashboard.MainWindowViewModel.GetShopIdent(loginInfo), account))
                    {
                        return;
                    }
                }
            }
            else if (IsShopJD(loginInfo))
            {
                // For this shop kind no login is attempted here, so the shop must already be
                // online.
                if (!Zenmetra.ViewModels.ThreePlTradeViewModel.IsLoginOnline(loginInfo))
                {
                    ShowMessageWithButtons(GetResourceText(267256), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            else
            {
                // Any shop kind not matched above is unsupported and stops here.
                ShowMessageWithButtons(GetResourceText(267284), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // These hold an already open window, if one is found, so new trades are loaded into it
            // instead of opening a second window.
            Zenmetra.Views.DeliveryResend resendWindow = null;
            Zenmetra.Views.DeliveryResendJD resendJdWindow = null;

            if (IsShopTaoBao(loginInfo))
            {
                // Only the first open window of the matching type is considered. If its view model
                // is busy, the command refuses; otherwise the loop breaks to reuse that window.
                IEnumerator windows = (IEnumerator)GetWindowEnumerator(GetApplicationWindows(GetCurrentApplication()));
                try
                {
                    while (MoveNextItem(windows))
                    {
                        Window window = (Window)App.Reporting.ApiWrappers.GetEnumeratorCurrent(windows);
                        if (!(window is Zenmetra.Views.DeliveryResend))
                        {
                            continue;
                        }

                        resendWindow = (Zenmetra.Views.DeliveryResend)window;
                        if (GetDeliveryResendViewModel(resendWindow).IsProcessing)
                        {
                            ShowMessageWithButtons(GetResourceText(267502), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }

                        break;
                    }
                }
                finally
                {
                    // The finally block disposes the enumerator even when the processing check
                    // returns early.
                    IDisposable disposable = windows as IDisposable;
                    if (disposable != null)
                    {
                        DisposeResource(disposable);
                    }
                }
            }
            else if (IsShopJD(loginInfo))
            {
                IEnumerator windows = (IEnumerator)GetWindowEnumerator(GetApplicationWindows(GetCurrentApplication()));
                try
                {
                    while (MoveNextItem(windows))
                    {
                        Window window = (Window)App.Reporting.ApiWrappers.GetEnumeratorCurrent(windows);
                        if (!(window is Zenmetra.Views.DeliveryResendJD))
                        {
                            continue;
                        }

                        resendJdWindow = (Zenmetra.Views.DeliveryResendJD)window;
                        if (GetDeliveryResendJdViewModel(resendJdWindow).IsProcessing)
                        {
                            ShowMessageWithButtons(GetResourceText(267502), GetResourceText(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return;
                        }

                        break;
                    }
                }
                finally
                {
                    IDisposable disposable = windows as IDisposable;
                    if (disposable != null)
                    {
                        DisposeResource(disposable);
                    }
                }
            }

            // Only the checked selected rows of GridTrade are taken, copied into a new list.
            List<Zenmetra.Models.TradeInfo> trades = new List<Zenmetra.Models.TradeInfo>(Zenmetra.GridControlExtensions.Ext_GetSelectedChecked<Zenmetra.Models.TradeInfo>(GridTrade, false));
            if (CountTrades(trades) <= 0)
            {
                ShowMessageBox(GetResourceText(267710), GetResourceText(732));
                return;
            }

            // missingCount counts every trade without a bill number, but missingTradeNos lists at
            // most the first 10. For example, 12 such trades give 10 listed numbers and a count of
            // 12.
            int missingCount = 0;
            string missingTradeNos = "";

            foreach (Zenmetra.Models.TradeInfo trade in trades)
            {
                // A trade passes when its ship status is 1 or its state is 3. The first trade that
                // fails aborts the whole command and names that trade.
                if (GetTradeShipStatus(trade) != 1 && GetTradeStateInt(trade) != 3)
                {
                    ShowMessageBox(FormatWithArg(GetResourceText(267546), GetTradeNo(trade)), GetResourceText(732));
                    return;
                }

                if (IsNullOrEmptyString(GetTradeDlyBillNo(trade)))
                {
                    if (missingCount < 10)
                    {
                        if (missingCount > 0)
                        {
                            // The separator from resource 20680 goes before every listed number
                            // except the first.
                            missingTradeNos = (string)ConcatStrings(missingTradeNos, GetResourceText(20680));
                        }

                        missingTradeNos = (string)ConcatStrings(missingTradeNos, GetTradeNo(trade));
                    }

                    missingCount++;
                }

                // Carrier fields are written during this loop, before the missing-number check
                // below. Trades are therefore updated even when the command then stops.
                string formName = (string)(GetDlyForm(trade) ?? "");
                if (GetTextLength(formName) <= 0)
                {
                    continue;
                }

                // The form is looked up by name in userDlyFormsService, and no match leaves the
                // trade's carrier fields as they were.
                Zenmetra.Models.UserDlyFormsInfo form = (Zenmetra.Models.UserDlyFormsInfo)GetDlyFormByName(userDlyFormsService, formName);
                if (form == null)
                {
                    continue;
                }

                SetTradeDlyCorp(trade, GetUserDlyCorpName(form));
                SetTradeDlyCorpCode(trade, GetUserDlyCorpTbCode(form));
            }

            // Any trade without a bill number stops the command, with the listed numbers and the
            // full count in the message.
            if (missingCount > 0)
            {
                string message = (string)FormatWithArgs(GetResourceText(267618), missingTradeNos, missingCount);
                ShowMessageBox(message, GetResourceText(267682));
                return;
            }

            // Shops passing IsShopTaoBao or IsShopTbfx use DeliveryResend, whose InitChoice takes
            // the login info. The JD window instead gets the login info through its constructor.
            if (!IsShopTaoBao(loginInfo) && !IsShopTbfx(loginInfo))
            {
                if (IsShopJD(loginInfo))
                {
                    // A reused window is only reinitialised with the new trades; ShowWindow is
                    // called just for a newly created one.
                    if (resendJdWindow == null)
                    {
                        resendJdWindow = new Zenmetra.Views.DeliveryResendJD(loginInfo);
                        GetDeliveryResendJdViewModel(resendJdWindow).InitChoice(trades);
                        ShowWindow(resendJdWindow);
                    }
                    else
                    {
                        GetDeliveryResendJdViewModel(resendJdWindow).InitChoice(trades);
                    }
                }
            }
            else
            {
                if (resendWindow == null)
                {
                    resendWindow = new Zenmetra.Views.DeliveryResend();
                    GetDeliveryResendViewModel(resendWindow).InitChoice(loginInfo, trades);
                    ShowWindow(resendWindow);
                }
                else
                {
                    GetDeliveryResendViewModel(resendWindow).InitChoice(loginInfo, trades);
                }
            }

            // The usage statistic is recorded only after the trades have been handed to a window.
            TrackStatistic(Zenmetra.ViewModels.Models.StatisticEnums.改运单号);
        }
    }
}
