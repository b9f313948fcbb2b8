/*
 * Connects the 3PL trade list's button menu and main-window callbacks to actions on the trade
 * grid, and holds many small static helpers that cast object arguments to concrete types. The
 * static constructor runs a warmup before it creates the shared service objects the class uses.
 * Delivering checked trades goes through a set of checks in order: a single selected shop, an
 * online login for Taobao-type shops, and no busy delivery window. Only then does it collect the
 * checked rows, open a delivery dialog when one is needed, and refresh the grid. Because the
 * helpers take object and cast, a value of the wrong type throws InvalidCastException rather than
 * returning a default.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using System;
using Zenmetra.BLL;
using Zenmetra.Services;
using System.Collections.ObjectModel;
using MySql.Data.MySqlClient;
using log4net;
using DevExpress.Xpf.Grid;
using Zenmetra.Controller;
using System.Printing;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
namespace Zenmetra.ViewModels
{
    public partial class ThreePlTradeViewModel : ZenmetraViewModel, ButtonCommands.IButtonMenuHandler, MainWindowEvents.IMainWindowListener
        , Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        /// <summary>
        /// Runs once, before the type is first used. ResetSession comes first, so the warmup
        /// finishes before any service object below is created.
        /// </summary>
        static ThreePlTradeViewModel()
        {
            ResetSession();
            logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            TradeAttributes = new TradeAttr();
            bllTrade = new Trade();
            OrderService = new Order();
            userDlyFormsBll = new UserDlyForms();
            DelayBillNoService = new DzmdDlyBillNo();
            PrintRecordService = new PrintRecords();
            AppSettingsService = new AppConfig();
            ActiveRequestCount = 1;
        }

        /// <summary>
        /// Nothing happens when the main window is shown; the method exists only to meet the
        /// listener interface.
        /// </summary>
        public void OnMainWinShown()
        {
        }

        // The 3PL list has no edit or highlighted-delete command; deleting the checked trades is
        // its CompletelyRemove button.
        public void DeleteHighlightTrade()
        {
        }

        public void EditTrade()
        {
        }

        public void DeleteCheckedTrade()
        {
            ProcessSelectedTrades();
        }

        public void CheckedTrade(GridViewMenuId c)
        {
            // Menu ids not handled here fall through and do nothing. AntielectionhHighlighted
            // inverts the checked state of the highlighted rows.
            switch (c)
            {
                case GridViewMenuId.SelectAll: GridTrade.Ext_SelectAll(); break;
                case GridViewMenuId.UnSelectAll: GridTrade.Ext_UnSelectAll(); break;
                case GridViewMenuId.SelectHighlight: GridTrade.Ext_SelectHighlight(); break;
                case GridViewMenuId.UnSelectHighlight: GridTrade.Ext_UnSelectHighlight(); break;
                case GridViewMenuId.AntielectionhHighlighted: GridTrade.Ext_InvertSelectHighlight(); break;
            }
        }

        public void ExportReport()
        {
            // The grid's view is cast to TableView, so a grid using any other view type throws
            // here.
            PrintJobContext.ShowWindow(new ExportTrades((TableView)GridTrade.View, null));
        }

        /// <summary>
        /// 勾选订单发货
        /// </summary>
        private void DeliverCheckedTrades(GridControl c)
        {
            // A null grid returns quietly without showing a message.
            if (c == null)
            {
                return;
            }
            LoginInfo shop = (LoginInfo)GetSelectedShop(ShopsBinding);
            if (shop == null)
            {
                global::App.Dashboard.MainWindowViewModel.ShowConfirmDialog(GetResourceString(110538), GetResourceString(732));
                return;
            }
            // Delivery needs exactly one shop. If the main window has more than one shop selected,
            // a dialog is shown and nothing is delivered.
            if (GetLoginListCount(((ShoplistBindingViewModel)global::App.Dashboard.MainWindowViewModel.GetShopsBinding(MainWindow.GetViewModel())).SelectedShops) > 1)
            {
                global::App.Dashboard.MainWindowViewModel.ShowConfirmDialog(GetResourceString(166156), GetResourceString(732));
                return;
            }
            if (global::App.Dashboard.MainWindowViewModel.IsTaoBaoShop(shop) || IsTbfxShop(shop))
            {
                // An offline Taobao or Tbfx shop must log in first. LoginTaoBao may replace shop
                // through ref, and a failed login aborts.
                if (!IsLoginOnline(shop))
                {
                    string shopIdent;
                    if (!TBShopReptile.LoginTaoBao(ref shop, out shopIdent, (string)GetResourceString(92730)))
                    {
                        return;
                    }
                    // Compares the ident of the shop after login with the ident that the login
                    // returned. If they differ, the user logged into another account, so delivery
                    // stops.
                    if (global::App.Dashboard.MainWindowViewModel.IsDifferentText(GetShopIdent(shop), shopIdent))
                    {
                        return;
                    }
                }
            }
            DeliveryTBV2 openWindow = null;
            if (global::App.Dashboard.MainWindowViewModel.IsTaoBaoShop(shop) || IsTbfxShop(shop))
            {
                // At most one DeliveryTBV2 is looked at, because the first match either breaks or
                // returns. An idle window is kept in openWindow, which later stops a second dialog
                // from opening. A busy window shows a warning and ends the method.
                foreach (Window window in Application.Current.Windows)
                {
                    if (!(window is DeliveryTBV2))
                    {
                        continue;
                    }
                    openWindow = (DeliveryTBV2)window;
                    if (!IsDeliveryProcessing(GetDeliveryViewModel(openWindow)))
                    {
                        break;
                    }
                    ShowMessageBox(GetResourceString(166274), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
            // A null result and an empty list are handled the same way: a message is shown and the
            // method returns.
            List<TradeInfo> trades = c.Ext_GetSelectedChecked<TradeInfo>(false);
            if (trades == null || GetTradeCount(trades) == 0)
            {
                global::App.Dashboard.MainWindowViewModel.ShowConfirmDialog(GetResourceString(166302), GetResourceString(732));
                return;
            }
            // This list always delivers with DeliveryType.ThreePl.
            DeliveryType deliveryType = DeliveryType.ThreePl;
            // A new dialog opens only when no DeliveryTBV2 is already open. For any other kind of
            // shop, no dialog opens and only the grid is refreshed.
            if ((global::App.Dashboard.MainWindowViewModel.IsTaoBaoShop(shop) || IsTbfxShop(shop)) && openWindow == null)
            {
                // The shop's IsAdvance flag picks the dialog type. Both branches center the
                // window, show it, and then run pending background work with the shop's login
                // token.
                if (IsAdvanceLogin(shop))
                {
                    DeliveryTBAdvance advanceWindow = new DeliveryTBAdvance(trades, shop, deliveryType);
                    ShopLogin.LoginFlow.SetWindowStartupLocation(advanceWindow, WindowStartupLocation.CenterScreen);
                    PrintJobContext.ShowWindow(advanceWindow);
                    BackgroundTasks.BackgroundTaskRunner.RunPending(AppState.ShopSyncService.GetLoginToken(shop), GetResourceString(166340));
                }
                else
                {
                    DeliveryTBV2 deliveryWindow = new DeliveryTBV2(trades, shop, deliveryType);
                    ShopLogin.LoginFlow.SetWindowStartupLocation(deliveryWindow, WindowStartupLocation.CenterScreen);
                    PrintJobContext.ShowWindow(deliveryWindow);
                    BackgroundTasks.BackgroundTaskRunner.RunPending(AppState.ShopSyncService.GetLoginToken(shop), GetResourceString(166364));
                }
            }
            // Reached on every path that passes the checks, including when an existing delivery
            // window was reused or the shop is not a Taobao type, so the grid is reloaded after
            // every delivery attempt.
            TradeManagement.TradeListViewModel.RefreshGridData(c);
        }

        private static void OnPrintRequested(object sender, object e)
        {
            // e must be a CNPrintEventArgs, or the cast throws. The preview then runs through the
            // dispatcher of the active window, not on the thread that raised the event.
            PrintPreviewRunner runner = new PrintPreviewRunner();
            runner.PrintEventArgs = (Zenmetra.Controller.PrintController.CNPrintEventArgs)e;
            PrintDlyAndInvoiceViewModel.InvokeOnDispatcher(PrintDlyAndInvoiceViewModel.GetDispatcher(MainWindow.GetActiveWindow()), new Action(runner.RunPrintPreview), new object[0]);
        }

        private static void ApplyTradeAttributes(object c)
        {
            // The trade number is parsed to a long to find its attribute record. With no record,
            // the trade is left unchanged; otherwise its EsTime is copied from the record.
            TradeAttrInfo model = (TradeAttrInfo)GetTradeAttrModel(TradeAttributes, DocumentFormatting.ValueFormatter.ParseLong(GetTradeNo(c)));
            if (model == null)
            {
                return;
            }
            SetEsTime(c, GetEsTime(model));
        }

        private static bool IsNotCustomizeShop(object c)
        {
            return !IsCustomizeShop(c);
        }

        private static bool MatchesExpectedValue(object c)
        {
            // Compares the shop info type with resource string 92730, the same resource passed as
            // the prompt to LoginTaoBao.
            return IsSameText(GetShopInfoType(c), GetResourceString(92730));
        }

        private static int ToIntValue(object c)
        {
            return GetOrderByNo(c);
        }

        private static bool HasShopId(object c)
        {
            // Only a positive ShopId counts, so zero and negative ids report false.
            return GetShopId(c) > 0;
        }

        private static int ReadShopId(object c)
        {
            return GetShopId(c);
        }

        private static void ClearDisplayText(object c)
        {
            PrintDlyAndInvoiceViewModel.SetDlyForm(c, "");
        }

        private static bool IsStatusOne(object c)
        {
            return GetFormMdType(c) == 1;
        }

        /// <summary>
        /// Runs the same check as IsStatusOne: form type equal to 1.
        /// </summary>
        private static bool IsStatusOneAlternate(object c)
        {
            return GetFormMdType(c) == 1;
        }

        private static bool IsMissingLoginText(object c)
        {
            // Despite its name, this checks the delivery bill number and not any login text. Both
            // null and empty count as missing.
            return IsNullOrEmptyText(PrintDlyAndInvoiceViewModel.GetDlyBillNo(c));
        }

        private static bool IsMissingTradeNo(object c)
        {
            // Despite its name, this checks the delivery form value and not a trade number.
            return IsNullOrEmptyText(PrintDlyAndInvoiceViewModel.GetDlyForm(c));
        }

        private static string FormatTradeMessage(object c, object d)
        {
            // Builds the message from three parts: c, resource text 20680, and the trade id taken
            // from d.
            return (string)ConcatThreeParts(c, GetResourceString(20680), GetTradeId(d));
        }

        internal static object GetResourceString(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }

        internal static void RaiseViewPropertyChanged(object c, object d)
        {
            ((DevExpress.Mvvm.BindableBase)c).RaisePropertyChanged((string)d);
        }

        internal static void ResetSession()
        {
            Startup.Initializer.Warmup();
        }

        internal static void SetItemText(object c, object d)
        {
            ((ValueTextItem)c).ItemText = (string)d;
        }

        internal static void SetItemValue(object c, object d)
        {
            ((ValueTextItem)c).ItemValue = d;
        }

        /// <summary>
        /// Passes e as the single format argument, so the format string should use only {0}.
        /// </summary>
        internal static void LogErrorFormat(object c, object d, object e)
        {
            ((ILog)c).ErrorFormat((string)d, e);
        }

        internal static object GetTradeNo(object c)
        {
            return ((TradeInfo)c).TradeNo;
        }

        internal static bool IsNullOrEmptyText(object c)
        {
            // Null and "" both return true, but a string of only spaces returns false. IsBlankText
            // below treats spaces as blank.
            return string.IsNullOrEmpty((string)c);
        }

        internal static int GetTradeId(object c)
        {
            return ((TradeInfo)c).TradeId;
        }

        internal static object UnwrapValue(object c)
        {
            return ConfigAccess.AppConfigHelper.ReadConfigValue((string)c);
        }

        internal static bool IsBlankText(object c)
        {
            return string.IsNullOrWhiteSpace((string)c);
        }

        internal static int GetPrepaidDeposit(object c)
        {
            return ((SetParamInfo)c).PrepaidDeposit;
        }

        internal static object ReadProperty(object c, object d)
        {
            // Despite its name, this reads nothing. It joins the two strings using
            // TextHelper.JoinNonEmpty.
            return TextUtilities.TextHelper.JoinNonEmpty((string)c, (string)d);
        }

        internal static object JoinStrings(object c, object d)
        {
            return string.Join((string)c, (string[])d);
        }

        internal static object FormatTextArray(object c, object d)
        {
            // d has the static type object, so it binds as the single argument {0}. An array
            // passed here is not spread over {1}, {2} and so on.
            return string.Format((string)c, d);
        }

        internal static void ClearTrades(object c)
        {
            ((Collection<TradeInfo>)c).Clear();
        }

        internal static object FormatTextTwoArgs(object c, object d, object e)
        {
            return string.Format((string)c, d, e);
        }

        internal static object FormatTextThreeArgs(object c, object d, object e, object g)
        {
            return string.Format((string)c, d, e, g);
        }

        internal static object GetCurrentContext()
        {
            return LoginSupport.ShopLoader.LoadShopCollection();
        }

        internal static bool IsAdvanceLogin(object c)
        {
            return ((LoginInfo)c).IsAdvance;
        }

        internal static int GetLoginCount(object c)
        {
            // The cast needs a Collection<LoginInfo>; a plain List<LoginInfo> would throw.
            return ((Collection<LoginInfo>)c).Count;
        }

        internal static void SetSelectedShop(object c, object d)
        {
            ((ShoplistBindingViewModel)c).ShoplistSelectedItem = (LoginInfo)d;
        }

        internal static object GetSelectedShop(object c)
        {
            return ((ShoplistBindingViewModel)c).ShoplistSelectedItem;
        }

        internal static int GetShopId(object c)
        {
            return ((ShopInfo)c).ShopId;
        }

        internal static object GetExceptionMessage(object c)
        {
            return ((Exception)c).Message;
        }

        internal static MessageBoxResult ShowMessageBox(object c, object d)
        {
            return MessageBox.Show((string)c, (string)d);
        }

        internal static bool IsLoginOnline(object c)
        {
            return ((LoginInfo)c).IsOnline;
        }

        internal static object GetShopIdent(object c)
        {
            return ((ShopInfo)c).ShopIdent;
        }

        internal static bool TextEquals(object c, object d)
        {
            // String.Equals is ordinal and case sensitive here. A null c throws
            // NullReferenceException, while a null d just returns false.
            return ((string)c).Equals((string)d);
        }

        internal static int GetTradeCount(object c)
        {
            // Needs a List<TradeInfo>; DeliverCheckedTrades checks for null before calling this.
            return ((List<TradeInfo>)c).Count;
        }
    }
}
