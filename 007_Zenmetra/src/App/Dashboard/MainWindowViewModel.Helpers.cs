/*
 * Most methods here are static forwarders that take object-typed arguments, cast them to the
 * concrete type they need and make a single call, property read or property write, so the rest of
 * the class can pass plain object values around. None of them keeps state; they read shared
 * instances such as ShopList.Instance, OrderPageView.CurrentInstance and SysConfig values. A wrong
 * argument type throws InvalidCastException at the cast. A null cast to string passes through, but
 * a null that is then dereferenced throws NullReferenceException. Several helpers chain, for
 * example instance to view model to action, or Process to StartInfo to setters to Start.
 * NoInlining keeps each helper a separate stack frame, which GetCurrentMethodInfo relies on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Services;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Views;


namespace App.Dashboard
{
    internal partial class MainWindowViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// A null argument passes the string cast and yields true, as do "" and "  \t"; any
        /// non-string throws InvalidCastException before the test runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsBlankText(object c)
        {
            return string.IsNullOrWhiteSpace((string)c);
        }


        private sealed partial class SkinFilter
        {
            // The base-constructor call, moved into a helper by the obfuscation; C# makes it implicitly.
            private static void CallBaseConstructor(object instance) { }
            /// <summary>
            /// A public field with no reader in the code shown; callers set it directly.
            /// </summary>
            public string skinKey;

            /// <summary>
            /// Every new SkinFilter makes the ObjectConversion.Conversions.EnsureInitialized call
            /// before anything else runs in the constructor.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public SkinFilter()
            {
                ObjectConversion.Conversions.EnsureInitialized();
                CallBaseConstructor(this);
            }
        }

        /// <summary>
        /// The argument is passed on uncast, so any type check is left to ShellLauncher.LaunchApp.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeHelperAction(object c)
        {
            App.ProcessLauncher.ShellLauncher.LaunchApp(c);
        }

        /// <summary>
        /// Path.Combine returns the second path alone when it is rooted: ("C:\app", "cfg.ini")
        /// gives "C:\app\cfg.ini", but ("C:\app", "D:\x") gives "D:\x". A null argument throws
        /// ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombinePaths(object c, object d)
        {
            return System.IO.Path.Combine((string)c, (string)d);
        }

        /// <summary>
        /// Process.Start returns null when no new process resource is started, so callers must not
        /// assume a Process comes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object StartProcess(object c)
        {
            return Process.Start((string)c);
        }

        /// <summary>
        /// With only a message, the box has no caption and a single OK button.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessageBox(object c)
        {
            return MessageBox.Show((string)c);
        }

        /// <summary>
        /// Registry.GetValue returns null when the key is absent and returns e when only the value
        /// name is absent. A key path that begins with no valid root name reads as absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadRegistryValue(object c, object d, object e)
        {
            // Only ArgumentException is caught; a SecurityException or IOException from reading
            // the key still reaches the caller.
            try
            {
                return Registry.GetValue((string)c, (string)d, e);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// The value comes back as object so it can feed object-typed helpers such as CombinePaths
        /// without a cast at the call site.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRootPath()
        {
            return SysConfig.RootPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLoginToken()
        {
            return App.ProcessLauncher.ShellLauncher.BuildLoginToken();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowShopListWindow()
        {
            ShopList.ShowWin();
        }

        /// <summary>
        /// May return whatever ShopList.Instance currently holds. A null here makes
        /// ReadShopListData throw NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetShopListInstance()
        {
            return ShopList.Instance;
        }

        /// <summary>
        /// This is the middle step of a chain: GetShopListInstance, then this, then
        /// SubscribeChanged on the returned view model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadShopListData(object c)
        {
            return ((ShopList)c).ViewModel;
        }

        /// <summary>
        /// The handler is passed to AddChangedHandler as given; calling this again with the same
        /// delegate calls AddChangedHandler a second time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeChanged(object c, object d)
        {
            ((ShopListing.ShopListViewModel)c).AddChangedHandler((EventHandler)d);
        }

        /// <summary>
        /// Only a LoginInfo is accepted; anything else fails the cast before DownloadTrade is
        /// reached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DownloadTradeData(object c)
        {
            ShopList.DownloadTrade((LoginInfo)c);
        }

        /// <summary>
        /// In WPF an element with no local DataContext inherits its ancestor's, and the result may
        /// be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDataContext(object c)
        {
            return ((FrameworkElement)c).DataContext;
        }

        /// <summary>
        /// Dispatch goes through the IReportExporter interface, so any object implementing it
        /// works, including a DataContext obtained from GetDataContext.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeExportReport(object c)
        {
            ((ReportExport.IReportExporter)c).ExportReport();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunAppStartup()
        {
            Zenmetra.App.RestartApplication();
        }

        /// <summary>
        /// StartInfo is the same object the Process uses, so the setters below change what
        /// StartProcessInstance launches. They must run before Start.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessStartInfo(object c)
        {
            return ((Process)c).StartInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStartFileName(object c, object d)
        {
            ((ProcessStartInfo)c).FileName = (string)d;
        }

        /// <summary>
        /// Verb such as "runas" is honored only when the start info uses shell execute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStartVerb(object c, object d)
        {
            ((ProcessStartInfo)c).Verb = (string)d;
        }

        /// <summary>
        /// CreateNoWindow is honored only when shell execute is off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCreateNoWindow(object c, bool d)
        {
            ((ProcessStartInfo)c).CreateNoWindow = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWindowStyle(object c, ProcessWindowStyle d)
        {
            ((ProcessStartInfo)c).WindowStyle = d;
        }

        /// <summary>
        /// Start returns true when a new process was started and false when an existing one was
        /// reused. An empty FileName throws InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartProcessInstance(object c)
        {
            return ((Process)c).Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMainWindow()
        {
            return Zenmetra.MainWindow.GetInstance();
        }

        /// <summary>
        /// The assignment goes through DevExpress ThemeManager's static property, so it is
        /// application-wide rather than per window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetApplicationThemeName(object c)
        {
            DevExpress.Xpf.Core.ThemeManager.ApplicationThemeName = (string)c;
        }

        /// <summary>
        /// This is the first step of GetOrderPageView, then GetOrderPageData, then one of the three
        /// Execute helpers. A null CurrentInstance throws in GetOrderPageData.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOrderPageView()
        {
            return OrderPageView.CurrentInstance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOrderPageData(object c)
        {
            return ((OrderPageView)c).ViewModel;
        }

        /// <summary>
        /// Each of the three Execute helpers casts to TradeListViewModel and calls one of its
        /// LegacyFormatStub methods. The object from GetOrderPageData must be of that type or the
        /// cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecutePrimaryAction(object c)
        {
            ((TradeManagement.TradeListViewModel)c).LegacyFormatStubOne();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecuteSecondaryAction(object c)
        {
            ((TradeManagement.TradeListViewModel)c).LegacyFormatStubTwo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExecuteTertiaryAction(object c)
        {
            ((TradeManagement.TradeListViewModel)c).LegacyFormatStubThree();
        }

        /// <summary>
        /// This follows the same chain pattern as the order page: shared view, then its ViewModel,
        /// then ApplyMemberRowStyle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemberPageView()
        {
            return MemberPageView.GetSharedInstance();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemberPageViewModel(object c)
        {
            return ((MemberPageView)c).ViewModel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ApplyMemberRowStyle(object c)
        {
            ((MemberPageViewModel)c).ApplyViewRowStyle();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUpdaterSettingFile()
        {
            return SysConfig.UpdaterSettingFile;
        }

        /// <summary>
        /// All four arguments are cast to string first, so a non-string anywhere throws before
        /// IniAccess.GetString runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadIniString(object c, object d, object e, object g)
        {
            return IniAccess.GetString((string)c, (string)d, (string)e, (string)g);
        }

        /// <summary>
        /// DownloadString blocks until the whole response is read and throws WebException on
        /// network or HTTP failure. The caller owns the WebClient.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object DownloadText(object c, object d)
        {
            return ((WebClient)c).DownloadString((string)d);
        }

        /// <summary>
        /// The regex helpers chain: MatchPattern, GetMatchGroups, GetGroupAt, then
        /// IsGroupSuccessful or GetCaptureValue. For pattern (\d+)\.(\d+) on "v1.2", group 1 has
        /// Value "1" and group 2 has "2".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MatchPattern(object c, object d)
        {
            return ((Regex)c).Match((string)d);
        }

        /// <summary>
        /// Match derives from Group, so a Match itself can be passed to test whether the whole
        /// pattern matched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsGroupSuccessful(object c)
        {
            return ((Group)c).Success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMatchGroups(object c)
        {
            return ((Match)c).Groups;
        }

        /// <summary>
        /// Index 0 is the whole match. An index past the last group returns an unsuccessful group
        /// whose Value is "" instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetGroupAt(object c, int d)
        {
            return ((GroupCollection)c)[d];
        }

        /// <summary>
        /// Capture is the base of Group and Match, so either can be passed here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCaptureValue(object c)
        {
            return ((Capture)c).Value;
        }

        /// <summary>
        /// Unlike IsBlankText, "  " yields false here; only null and "" yield true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsEmptyText(object c)
        {
            return string.IsNullOrEmpty((string)c);
        }

        /// <summary>
        /// The comparison is numeric per component: 1.2 vs 1.10 is negative because 2 &lt; 10. An
        /// unset component counts as lower, so 1.2 is below 1.2.0. A null second argument gives a
        /// positive result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int CompareVersions(object c, object d)
        {
            return ((Version)c).CompareTo((Version)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object c)
        {
            return ((Exception)c).Message;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPendingFile()
        {
            return ShellLaunch.FileLauncher.GetSystemParentPath();
        }

        /// <summary>
        /// File.Exists never throws. It returns false for null, empty or invalid paths, and for
        /// paths the process may not read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object c)
        {
            return System.IO.File.Exists((string)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void OpenFileAt(object c)
        {
            ShellLaunch.FileLauncher.OpenFile(c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddShop()
        {
            global::ShopManagement.ShopDialogHelper.AddShop();
        }

        /// <summary>
        /// The four trade helpers below and this one dispatch through interfaces, so the object
        /// only has to implement the interface, not be a specific class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeLeftNavChange(object c)
        {
            ((Zenmetra.ViewModels.NavigationEvents.INavigationListener)c).LeftNavItemChange();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeEditTrade(object c)
        {
            ((Zenmetra.ViewModels.TradeEditing.ITradeEditor)c).EditTrade();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeDeleteHighlightTrade(object c)
        {
            ((Zenmetra.ViewModels.TradeEditing.ITradeEditor)c).DeleteHighlightTrade();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeDeleteCheckedTrade(object c)
        {
            ((Zenmetra.ViewModels.TradeEditing.ITradeEditor)c).DeleteCheckedTrade();
        }

        /// <summary>
        /// The menu id is passed through unchanged to CheckedTrade.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeCheckedTrade(object c, GridViewMenuId d)
        {
            ((Zenmetra.ViewModels.TradeEditing.ITradeEditor)c).CheckedTrade(d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetElementTag(object c)
        {
            return ((FrameworkElement)c).Tag;
        }

        /// <summary>
        /// Application.LoadComponent requires a relative pack URI and throws on an absolute one. It
        /// returns the root object of the loaded XAML.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LoadComponentFromUri(object c)
        {
            return System.Windows.Application.LoadComponent((Uri)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadReptileSettings()
        {
            TBShopReptile.LoadSetting();
        }

        /// <summary>
        /// WindowStartupLocation is read when the window is first shown, so setting it afterwards
        /// has no effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWindowStartupLocation(object c, WindowStartupLocation d)
        {
            ((Window)c).WindowStartupLocation = d;
        }

        /// <summary>
        /// Both arguments pass through uncast to ShowCaptionMessage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowConfirmDialog(object c, object d)
        {
            return Dialogs.MessageBoxHelper.ShowCaptionMessage(c, d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultSource()
        {
            return Clock.SyncSession.LoadCachedAccountNode();
        }

        /// <summary>
        /// The cast needs exactly ApiResult&lt;string&gt;; an ApiResult of another type argument
        /// throws InvalidCastException. The same holds for GetApiResultCode and
        /// GetApiResultMessage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsApiResultOk(object c)
        {
            return ((ApiResult<string>)c).result;
        }

        /// <summary>
        /// The SellerSession getters here and below (Token, SellerNick, Guid, UserId, SessionId,
        /// AccessToken) each read one property. Their results match the types the ShopInfo setters
        /// take.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSessionToken(object c)
        {
            return ((SellerSession)c).Token;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSellerNick(object c)
        {
            return ((SellerSession)c).SellerNick;
        }

        /// <summary>
        /// Both key arguments are cast to string before Shop.GetBy runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FindShopBy(object c, object d, object e)
        {
            return ((Shop)c).GetBy((string)d, (string)e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsShopDeleted(object c)
        {
            return ((ShopInfo)c).IsDeleted;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShopType(object c, object d)
        {
            ((ShopInfo)c).ShopType = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShopIdent(object c, object d)
        {
            ((ShopInfo)c).ShopIdent = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void HandleShopEvent(object c)
        {
            LoginSupport.ShopLoader.SetCurrentLogin(c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSessionGuid(object c)
        {
            return ((SellerSession)c).Guid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLoginSessionKey(object c, object d)
        {
            ((LoginInfo)c).SessionKey = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetSessionUserId(object c)
        {
            return ((SellerSession)c).UserId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShopSellerId(object c, long d)
        {
            ((ShopInfo)c).SellerId = d;
        }

        /// <summary>
        /// DateTime.Now is local time with Kind Local, and SetShopRefreshTime stores it as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            return DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShopRefreshTime(object c, DateTime d)
        {
            ((ShopInfo)c).RefreshTime = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncryptText(object c)
        {
            return Security.EncryptDES((string)c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShopApiLicence(object c, object d)
        {
            ((ShopInfo)c).ApiLicence = (string)d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetSessionId(object c)
        {
            return ((SellerSession)c).SessionId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShopSessionId(object c, long d)
        {
            ((ShopInfo)c).SessionId = d;
        }

        /// <summary>
        /// Returns Shop.Add's int result, the same type SetShopId takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddShopRecord(object c, object d)
        {
            return ((Shop)c).Add((ShopInfo)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShopId(object c, int d)
        {
            ((ShopInfo)c).ShopId = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAccessToken(object c)
        {
            return ((SellerSession)c).AccessToken;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UpdateShop(object c, object d)
        {
            ((Shop)c).Update((ShopInfo)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetApiResultCode(object c)
        {
            return ((ApiResult<string>)c).code;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetApiResultMessage(object c)
        {
            return ((ApiResult<string>)c).msg;
        }

        /// <summary>
        /// ErrorFormat fills {0} and {1} from the last two arguments: "code {0}: {1}" with 5 and
        /// "fail" logs "code 5: fail". log4net formats only when the error level is enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogErrorFormat(object c, object d, object e, object g)
        {
            ((log4net.ILog)c).ErrorFormat((string)d, e, g);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSystemTipContent(object c)
        {
            return ((SystemTip)c).TipContent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FindAppConfigByKey(object c, object d)
        {
            return ((AppConfig)c).GetByKey((string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAppConfigValue(object c)
        {
            return ((AppConfigInfo)c).CValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLeftNavItemId(object c)
        {
            return ((MainLeftNavItem)c).ItemId;
        }

        /// <summary>
        /// RemoveAt shifts later items down by one and throws ArgumentOutOfRangeException for an
        /// index outside 0..Count-1. An ObservableCollection passed here raises its change
        /// notification.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveLeftNavItemAt(object c, int d)
        {
            ((Collection<MainLeftNavItem>)c).RemoveAt(d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetSetParamCod(object c)
        {
            return ((SetParamInfo)c).COD;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPrepaidDeposit(object c)
        {
            return ((SetParamInfo)c).PrepaidDeposit;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeButtonMenuItemClick(object c, ButtonId d)
        {
            ((Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler)c).ButtonMenuItemClickCommandExecute(d);
        }

        /// <summary>
        /// OriginalSource is the element the event first hit, such as an inner part of a template,
        /// before any retargeting to Source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOriginalSource(object c)
        {
            return ((RoutedEventArgs)c).OriginalSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHeader(object c)
        {
            return ((System.Windows.Controls.HeaderedItemsControl)c).Header;
        }

        /// <summary>
        /// Focus returns false when the element is not focusable, not visible or not enabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FocusElement(object c)
        {
            return ((UIElement)c).Focus();
        }

        /// <summary>
        /// Setting true stops later handlers on the route unless they registered with
        /// handledEventsToo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetEventHandled(object c, bool d)
        {
            ((RoutedEventArgs)c).Handled = d;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsShopCustomized(object c)
        {
            return ((ShopInfo)c).IsCustomize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetShopOrderNo(object c)
        {
            return ((ShopInfo)c).OrderByNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNoticeMsgJson(object c)
        {
            return ((NoticeInfo)c).MsgJson;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNoticeTitle(object c)
        {
            return ((NoticeBase)c).Title;
        }

        /// <summary>
        /// StartsWith(string) uses a culture-sensitive comparison with the current culture. A null
        /// prefix throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartsWithText(object c, object d)
        {
            return ((string)c).StartsWith((string)d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetNoticeCount(object c)
        {
            return ((List<NoticeBase>)c).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSkinKey(object c)
        {
            return ((SkinItemViewModel)c).Key;
        }

        /// <summary>
        /// GetCurrentMethod returns this helper's own MethodBase, kept distinct by NoInlining.
        /// Passed to GetDeclaringType it yields MainWindowViewModel, and GetLogger then gives that
        /// class's log4net logger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentMethodInfo()
        {
            return System.Reflection.MethodBase.GetCurrentMethod();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetDeclaringType(object c)
        {
            return ((System.Reflection.MemberInfo)c).DeclaringType;
        }

        /// <summary>
        /// log4net returns the logger registered for the type's full name, so repeated calls with
        /// the same Type share one logger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLogger(System.Type c)
        {
            return log4net.LogManager.GetLogger(c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsTaoBaoShop(object c)
        {
            return ((ShopInfo)c).IsTaoBao;
        }
    }
}
