/*
 * Routes the dashboard's main-menu selections to dialogs, windows, external processes and helper
 * routines, and also holds the update check, the skin switch and the left-navigation handling.
 * HandleMenuCommand maps each MenuId to one action. Most cases build a view and pass it to
 * ShowMainWindow or ShowWindow, open a modal dialog with ShowDialog, or start a process whose
 * target text comes from GetText. OnlineUpdate reads a local version and an update address from
 * the updater settings file, downloads a page, pulls a version out of it with a regex, and
 * launches the updater only after the user agrees. ApplySkin and SelectNavItem work against the
 * currently loaded page views and stop early at the first view that is absent.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.NavigationEvents;
using ReportExport;
using Views = Zenmetra.Views;

namespace App.Dashboard {
    internal partial class MainWindowViewModel : ZenmetraViewModel {
        /// <summary>
        /// Each MenuId runs exactly one branch; an id with no matching case falls through the
        /// switch and does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleMenuCommand(MenuId menuId) {
            switch (menuId) {
                case MenuId.About:
                    new About().ShowDialog();
                    break;
                case MenuId.OnlineUpdate:
                    OnlineUpdate();
                    break;
                case MenuId.DownNewVersion:
                    // Process targets are fetched by numeric text key. TelAreaSearch and ZipSearch
                    // use the same key, so both menu entries open the same target.
                    TryStartProcess(GetText(257282));
                    break;
                case MenuId.LockPrinter:
                    // The same LockPrinter view serves two menu entries: it gets argument 0 here
                    // and argument 1 for PrintTestPage.
                    ShowMainWindow(new LockPrinter(0));
                    break;
                case MenuId.PrintTestPage:
                    ShowMainWindow(new LockPrinter(1));
                    break;
                case MenuId.UpdateArea:
                    // The selected shop entry is cast to LoginInfo, so a selected item of any
                    // other type throws InvalidCastException here and in the JD variant below.
                    ShowMainWindow(new AreasUpdate((LoginInfo) GetSelectedShoplistItem(ShopsBinding)));
                    break;
                case MenuId.JDUpdateArea:
                    ShowMainWindow(new JDAreasUpdate((LoginInfo) GetSelectedShoplistItem(ShopsBinding)));
                    break;
                case MenuId.HotDeliveryBillSetting:
                    ShowMainWindow(new Views.ShipTemplate());
                    break;
                case MenuId.TemplateManage:
                    ShowMainWindow(new Views.TemplateManage());
                    break;
                case MenuId.DlyBillSetting:
                    ShowMainWindow(new Views.DlyBillSetting());
                    break;
                case MenuId.TelAreaSearch:
                    TryStartProcess(GetText(257416));
                    break;
                case MenuId.CreateUrl:
                    ShowWindow(new Views.ShortenURLBaidu());
                    break;
                case MenuId.CheckPrintRecords:
                    ShowMainWindow(new Views.CheckedPrintedRecord(null));
                    break;
                case MenuId.DzmdDlyBillNo:
                    var dn = new Views.DzmdUseSearch();
                    ShowWindow(dn);
                    break;
                case MenuId.DzmdDlyBillNoInfo:
                    Views.DzmdSearch d = new Views.DzmdSearch();
                    ShowWindow(d);
                    break;
                case MenuId.DzmdDlyBillNoCancelCloseOrder:
                    var cs = new DzmdCancelCloseOrder();
                    ShowWindow(cs);
                    break;
                case MenuId.ShopSetting:
                    // The shop list window is shown first. After that, the data read from the shop
                    // list instance gets HandleLoaded attached to its change notification.
                    ShowShopListWindow();
                    var shopListData = ReadShopListData(GetShopListInstance());
                    SubscribeChanged(shopListData, new EventHandler(HandleLoaded));
                    break;
                case MenuId.ShortcutHelp:
                    // A null login token is replaced with an empty string before it is formatted
                    // into the help text.
                    var loginToken = (string) GetLoginToken();
                    TryStartProcess(FormatText(GetText(240196), loginToken ?? ""));
                    break;
                case MenuId.CaiNiaoDlyDesigner:
                    var csCaiNiao = new Views.SelectCaiNiaoCustomerTemplate(CnWorkType.Edit);
                    csCaiNiao.ShowDialog();
                    break;
                case MenuId.Environment:
                    Environment();
                    break;
                case MenuId.BackupDlyNo:
                    var dyRecord = new DlyOperateRecords();
                    dyRecord.ShowDialog();
                    break;
                case MenuId.Feedback:
                    TryStartProcess(GetText(257194));
                    break;
                case MenuId.WareHouse:
                    var csWarehouse = new Views.WarehouseSetting();
                    ShowWindow(csWarehouse);
                    break;
                case MenuId.DlySearch:
                    TryStartProcess(GetText(257328));
                    break;
                case MenuId.Calculator:
                    Calculator();
                    break;
                case MenuId.ZipSearch:
                    TryStartProcess(GetText(257416));
                    break;
                case MenuId.GoodsShortName:
                    ShowMainWindow(new GoodsShortName());
                    break;
                case MenuId.DlyCorp:
                    ShowMainWindow(new DlyCorp());
                    break;
                case MenuId.ShowRules:
                    ShowMainWindow(new ShowRules());
                    break;
                case MenuId.ClearHistoryTrades:
                    ShowMainWindow(new ClearHistoryTrades());
                    break;
                case MenuId.EmsPrintSetting:
                    ShowMainWindow(new Views.EmsPrintSetting());
                    break;
                case MenuId.Designer:
                    ShowMainWindow(new Views.Designer(null, false));
                    break;
                case MenuId.DeliveryBillSetting:
                    ShowMainWindow(new Views.DeliveryBillSetting());
                    break;
                case MenuId.Logout:
                    RunAppStartup();
                    break;
                case MenuId.DownloadTrade:
                    // Nothing happens when no shop is selected. The selection is read a second
                    // time for the download itself, so the item downloaded is the one returned by
                    // that second call.
                    if (GetSelectedShoplistItem(ShopsBinding) != null) {
                        DownloadTradeData(GetSelectedShoplistItem(ShopsBinding));
                    }
                    break;
                case MenuId.ExportTrade:
                    // Export is silently ignored unless a page is loaded and its data context
                    // implements IReportExporter.
                    if (FramePageView != null) {
                        var exportPage = GetDataContext(FramePageView);
                        if (exportPage is IReportExporter) {
                            InvokeExportReport(exportPage as IReportExporter);
                        }
                    }
                    break;
                case MenuId.ImportTrade:
                    ShowMainWindow(new Views.CustomTradeImport());
                    break;
                case MenuId.ImportOldHistoryTrade:
                    ShowMainWindow(new Views.ImportOldHistoryTrade());
                    break;
                case MenuId.DzmdService:
                    TryStartProcess(GetText(237478));
                    break;
                case MenuId.ImportOriginalSetting:
                    var importSetting = new Views.ImportOriginalSetting();
                    importSetting.ShowDialog();
                    break;
                case MenuId.BackupDb:
                    BackupDb();
                    break;
                case MenuId.SearchTrade:
                    new SearchTradeForTradeNo().ShowDialog();
                    break;
                case MenuId.TdHelper:
                    var helperProcess = new Process();
                    // The helper's file name is built by formatting a text with the application
                    // root path. The start info gets its verb, hidden-window flag and window style
                    // before StartProcessInstance runs the process.
                    SetStartFileName(GetProcessStartInfo(helperProcess), FormatText(GetText(257550), GetRootPath()));
                    SetStartVerb(GetProcessStartInfo(helperProcess), GetText(257594));
                    SetCreateNoWindow(GetProcessStartInfo(helperProcess), true);
                    SetWindowStyle(GetProcessStartInfo(helperProcess), ProcessWindowStyle.Normal);
                    StartProcessInstance(helperProcess);
                    break;
                case MenuId.DeleteTrades:
                    // The deletion view opens for any answer other than No, so only an explicit No
                    // stops it.
                    if (ShowMessageWithOptions(GetText(257472), GetText(107480), MessageBoxButton.YesNo,
                            MessageBoxImage.Question) != MessageBoxResult.No) {
                        ShowMainWindow(new DeleteTrades());
                    }
                    break;
                case MenuId.Invoice:
                    // Invoice has no view of its own here; it is handed to DispatchButton with
                    // ButtonId.Invoice and reuses that button's handling.
                    DispatchButton(ButtonId.Invoice);
                    break;
            }
        }

        /// <summary>
        /// The path is formed from the pending-file location and a fixed text. If that file does
        /// not exist, the method returns silently without any message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Calculator() {
            var path = (string) CombinePaths(GetPendingFile(), GetText(258028));
            if (!FileExists(path)) {
                return;
            }
            OpenFileAt(path);
        }

        /// <summary>
        /// The current version falls back to a default text when the ini entry is missing, while
        /// the update address falls back to an empty string. A blank address therefore ends the
        /// method with no network access and no message. Every failure below, including ini
        /// reading, download, regex and version parsing, is caught by the single catch block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnlineUpdate() {
            try {
                var currentVersion = (string) ReadIniString(GetUpdaterSettingFile(), GetText(257606),
                    GetText(257632), GetText(257650));
                var upgradeUrl = (string) ReadIniString(GetUpdaterSettingFile(), GetText(257668),
                    GetText(257692), "");
                if (!IsBlankText(upgradeUrl)) {
                    string upgradePage;
                    var result = false;
                    // The client is created with the value 5000 and is disposed as soon as the
                    // page text has been read.
                    using (var wc = new WebClientEx(5000))
                        upgradePage = (string) DownloadText(wc, upgradeUrl);
                    if (!IsBlankText(upgradePage)) {
                        // The pattern is matched case-insensitively, and only its first capture
                        // group is used as the remote version.
                        var regex = new Regex((string) GetText(257702), RegexOptions.IgnoreCase);
                        var m = (Match) MatchPattern(regex, upgradePage);
                        // If the page is blank, the match fails, or group 1 is empty, no dialog is
                        // shown at all and result stays false.
                        if (IsGroupSuccessful(m) && !IsEmptyText(GetCaptureValue(GetGroupAt(GetMatchGroups(m), 1)))) {
                            var remoteVersion = (string) GetCaptureValue(GetGroupAt(GetMatchGroups(m), 1));
                            // Both texts are parsed as System.Version, so they must be in dotted
                            // numeric form such as 3.2.1. Any other form throws FormatException,
                            // which is reported by the catch block.
                            var current = new Version(currentVersion);
                            var remote = new Version(remoteVersion);
                            // A negative comparison means the local version is older. For example,
                            // a local 3.2.1 against a remote 3.4.0 leads to the Yes/No prompt.
                            if (CompareVersions(current, remote) < 0) {
                                if (ShowMessageWithOptions(FormatText(GetText(257754), remoteVersion), GetText(251056),
                                        MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                                    MessageBoxResult.Yes)
                                    result = true;
                            }
                            else {
                                // This branch covers an equal or newer local version. Its message
                                // reports the running assembly's version, not the version read
                                // from the ini file.
                                ShowMessageWithOptions(FormatText(GetText(257818), GetAssemblyVersion()), GetText(251056),
                                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                            }
                        }
                    }

                    // The updater under the root path is started only after the user answered Yes
                    // to the prompt above.
                    if (result) {
                        var path = (string) CombinePaths(GetRootPath(), GetText(257870));
                        StartProcess(path);
                    }
                }
            }
            catch (Exception ex) {
                // The error is written to the log first and then shown to the user with the
                // exception message.
                LogErrorFormat(Logger, GetText(257912), GetExceptionMessage(ex));
                ShowMessageWithOptions(FormatText(GetText(258002), GetExceptionMessage(ex)), GetText(251056),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplySkin(string skinKey) {
            // The key is stored on a filter object so that its Matches method can serve as the
            // Where predicate.
            var filter = new SkinFilter();
            filter.skinKey = skinKey;
            // ToList materializes the matching skins before the loop changes their checked state,
            // so the query is not re-evaluated while it is being modified.
            var skinsToReset = Skins.Where(filter.Matches).ToList();
            foreach (var sk in skinsToReset) {
                SetSkinChecked(sk, false);
            }
            // Unchecking the skins happens even without a main window, but the theme name is
            // applied only when one exists.
            if (GetMainWindow() == null) {
                return;
            }
            SetApplicationThemeName(filter.skinKey);
            if (GetOrderPageView() == null) {
                return;
            }
            // All three order-page actions run on the same page data and in this fixed order. The
            // member page is styled only after the order page exists as well.
            ExecutePrimaryAction(GetOrderPageData(GetOrderPageView()));
            ExecuteSecondaryAction(GetOrderPageData(GetOrderPageView()));
            ExecuteTertiaryAction(GetOrderPageData(GetOrderPageView()));
            if (GetMemberPageView() == null) {
                return;
            }
            ApplyMemberRowStyle(GetMemberPageViewModel(GetMemberPageView()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseResources() {
            AddShop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectNavItem(MainLeftNavItem navItem) {
            if (navItem == null) {
                return;
            }
            // The selection is stored before the page checks, so it is kept even when no page is
            // loaded or the page does not listen for navigation.
            selectedLeftNavItem = navItem;
            if (FramePageView == null) {
                return;
            }
            var pageContext = GetDataContext(FramePageView);
            if (!(pageContext is INavigationListener)) {
                return;
            }
            // Only a page whose data context implements INavigationListener is told about the
            // change.
            InvokeLeftNavChange(pageContext as INavigationListener);
        }
    }
}
