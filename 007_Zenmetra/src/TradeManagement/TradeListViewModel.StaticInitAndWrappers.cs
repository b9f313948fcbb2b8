/*
 * Part of the trade list view model that creates its shared back-end service objects once in the
 * static constructor, rebuilds the trade list, and refreshes the trade counts shown in the main
 * window. Most of the remaining members are one-line static helpers: each takes object arguments,
 * casts them to the expected type and makes a single call or member access on a UI, grid, config,
 * logging or model object. An argument of the wrong type therefore fails with an
 * InvalidCastException inside the helper, not at the call site. RefreshTradeList and
 * RefreshShopTrades read the main window view model through GetMainViewModel each time rather than
 * holding it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using DevExpress.Mvvm;
using Zenmetra.Models;
using Zenmetra.ViewModels;
namespace TradeManagement
{
	internal partial class TradeListViewModel : ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
	{
		/// <summary>
		/// Cached delegate used by RefreshShopTrades to project selected shops to their ids; it is
		/// created on the first call that has a selected shop and reused afterwards.
		/// </summary>
		private static Func<LoginInfo, int> loginIndexFunc;
		[MethodImpl(MethodImplOptions.NoInlining)]
		static TradeListViewModel()
		{
			// Warmup runs before the logger and any service object is created, so everything that
			// follows comes after it.
			InitializeCore();
			// The logger is requested for the type that declares the current method.
			logger = (log4net.ILog)App.Dashboard.MainWindowViewModel.GetLogger(GetDeclaringType(GetCurrentMethod()));
			tradeService = new Zenmetra.BLL.Trade();
			orderService = new Zenmetra.BLL.Order();
			tbSkuDal = new Zenmetra.DAL.TbSku();
			rulesService = new Zenmetra.BLL.Rules();
			appConfigService = new Zenmetra.BLL.AppConfig();
			userDlyFormsService = new Zenmetra.BLL.UserDlyForms();
			dzmdDlyBillNoService = new Zenmetra.BLL.DzmdDlyBillNo();
			printRecordService = new Zenmetra.BLL.PrintRecords();
			smartRecordsService = new Zenmetra.BLL.SmartRecords();
			dzmdDlyBillNoGuidService = new Zenmetra.BLL.DzmdDlyBillNoGuid();
			shopService = new Zenmetra.BLL.Shop();
			invoiceSettingService = new Zenmetra.BLL.InvoiceSetting();
			// The state flag is set to 1 after every service above it has been built and before
			// the area service is created.
			initState = 1;
			jdAreaService = new Zenmetra.BLL.JDArea();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsBlankValue(object c) => IsNullOrEmptyString(GetDlyForm(c));

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsBlankOrEmpty(object c) => IsNullOrEmptyString(GetTradeDlyBillNo(c));

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsBlankSource(object c) => IsNullOrEmptyString(GetDlyForm(c));

		/// <summary>
		/// Joins the first argument, a separator text from resources and the trade id of the second
		/// argument into one string, in that order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string JoinTradeId(object c, object d) => (string)ConcatThree(c, GetResourceText(20680), GetTradeId(d));

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsBlankTarget(object c) => IsNullOrEmptyString(GetTradeDlyBillNo(c));

		/// <summary>
		/// True only for a smart trade that also has a non-empty delivery bill number; the argument
		/// must be a TradeInfo or the cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsSmartWithDlyBillNo(object c) => GetIsSmart((global::Zenmetra.Models.TradeInfo)c) && !IsNullOrEmptyString(GetTradeDlyBillNo(c));

		/// <summary>
		/// The argument must be a UserDlyFormsInfo; a null or empty match keyword gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool HasMatchKeyword(object c) => !IsNullOrEmptyString(GetMatchKeyword((global::Zenmetra.Models.UserDlyFormsInfo)c));

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshTradeList()
		{
			// The stopwatch is started here and stopped only after the new list is in place, so it
			// times the whole reload including filtering.
			Stopwatch sw = new Stopwatch();
			StartStopwatch(sw);
			SetWaitMessage(GetMainViewModel(), GetResourceText(249860));
			// Each existing collection is cleared only if it exists; on the first load any of them
			// may still be null.
			if (TradeList != null)
			{
				ClearTradeList(TradeList);
			}
			if (OrderList != null)
			{
				ClearOrderList(OrderList);
			}
			if (TradePrintRecordList != null)
			{
				ClearPrintRecords(TradePrintRecordList);
			}
			LoadTrades();

			// The unfiltered list is copied after LoadTrades runs, and enrichment and filtering
			// act on the copy rather than on NoFilterTradeList.
			ObservableCollection<TradeInfo> newTradeList = new ObservableCollection<TradeInfo>(NoFilterTradeList);
			EnrichTradesWithGoodsAttributes(newTradeList);
			ApplyFilters(newTradeList);
			// TradeList is assigned only after enrichment and filtering, so within this method it
			// never holds a partly processed collection.
			TradeList = newTradeList;
			// An empty wait message clears the busy text set at the start of the refresh.
			SetWaitMessage(GetMainViewModel(), "");
			StopStopwatch(sw);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int ToInt(object c) => GetShopId(c);

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string BuyerIdentOf(object c) => GetTradeBuyerIdent(c);

		/// <summary>
		/// Produces one key/count pair per group; for a group keyed "A" holding 3 trades the result
		/// is ("A", 3).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GroupCount<string, int> CountTradesByShop(IGrouping<string, TradeInfo> c) => new GroupCount<string, int>(c.Key, c.Count());

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshShopTrades()
		{
			SetWaitMessage(GetMainViewModel(), GetResourceText(249882));
			// A placeholder text is shown until the total is known at the end of this method.
			SetTotalTradeCountText((global::App.Dashboard.MainWindowViewModel)GetMainViewModel(), (string)GetResourceText(19812));

			MainLeftNavViewModel NavVM = (MainLeftNavViewModel)GetLeftNav((global::App.Dashboard.MainWindowViewModel)GetMainViewModel());
			// Counts are refreshed for each top-level navigation item and for its direct children;
			// deeper levels are not visited.
			foreach (var leftNavItem in NavVM.NavList)
			{
				RefreshTradeCount(leftNavItem);
				foreach (var item in leftNavItem.NavList)
				{
					RefreshTradeCount(item);
				}
			}

			LoginInfo login = (LoginInfo)GetSelectedShop(GetShopsBinding(GetMainViewModel()));
			string ShopID = string.Empty;
			// With no selected shop, ShopID stays empty and the count below is requested with an
			// empty shop filter.
			if (login != null)
			{
				List<LoginInfo> shops = ((ShoplistBindingViewModel)GetShopsBinding(GetMainViewModel())).SelectedShops;
				if (loginIndexFunc == null)
				{
					loginIndexFunc = new Func<LoginInfo, int>(ShopIdOf);
				}
				// For selected shops with ids 3 and 7, the ids are joined with the separator text
				// from resources and then placed into the template text, which becomes the filter
				// string.
				int[] shopIDs = shops.Select(loginIndexFunc).ToArray();
				ShopID = (string)ResolveBinding(ShopID, FormatWithArg(GetResourceText(162982), string.Join<int>((string)GetResourceText(20680), shopIDs)));
			}

			int Sum = GetTradeCount(tradeService, ShopID, false, default(SMSType));
			SetTotalTradeCount((global::App.Dashboard.MainWindowViewModel)GetMainViewModel(), Sum);
			// Totals above 9999 are replaced by a fixed resource text: 12000 shows that text,
			// while 42 shows "42".
			SetTotalTradeCountText((global::App.Dashboard.MainWindowViewModel)GetMainViewModel(), Sum > 9999 ? (string)GetResourceText(249908) : Sum.ToString());
			SetWaitMessage(GetMainViewModel(), "");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int ShopIdOf(object c) => GetShopId(c);

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int ToIntKey(object c) => GetShopId(c);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsTrue() => true;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsFalse() => false;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResourceText(int c) => Resources2.ResourceLookup.GetString2(c);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RaisePropertyChangedByName(object c, object d) => ((DevExpress.Mvvm.BindableBase)c).RaisePropertyChanged((string)d);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetGridView(object c) => ((DevExpress.Xpf.Grid.GridControl)c).View;

		/// <summary>
		/// Uses string value comparison; two nulls compare equal, so this returns false for them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringNotEquals(object c, object d) => (string)c != (string)d;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool DateNotEquals(DateTime c, DateTime d) => c != d;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeCore() => Startup.Initializer.Warmup();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitNoticeTimer(object c) => ((Zenmetra.Controller.NoticeController)c).InitTimer();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitNoticeV4Timer() => Zenmetra.Controller.NoticeV4Controller.InitTimer();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMainViewModel() => Zenmetra.MainWindow.GetCurrentViewModel();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetShopsBinding(object c) => ((App.Dashboard.MainWindowViewModel)c).ShopsBinding;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedShop(object c) => ((Zenmetra.ViewModels.ShoplistBindingViewModel)c).ShoplistSelectedItem;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetShopType(object c) => ((Zenmetra.Models.ShopInfo)c).ShopType;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetShopTypeName(object c) => Zenmetra.Models.ShopTypeInfo.ShopType2Cn((string)c);

		/// <summary>
		/// Formats with exactly one argument, so the template may reference only index 0; a higher
		/// index throws a FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatWithArg(object c, object d) => string.Format((string)c, d);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConfigFilePath() => Zenmetra.Utility.SysConfig.FXConfigFile;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReadIniString(object c, object d, object e, object g) => Zenmetra.Utility.IniAccess.GetString((string)c, (string)d, (string)e, (string)g);

		/// <summary>
		/// Each call adds another subscription, so calling it twice for the same handler runs that
		/// handler twice per drop.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddDropHandler(object c, object d) => ((System.Windows.UIElement)c).Drop += (DragEventHandler)d;

		/// <summary>
		/// Handlers are attached to the preview event, so they run before the element's own
		/// right-button handling.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddPreviewRightButtonHandler(object c, object d) => ((System.Windows.UIElement)c).PreviewMouseRightButtonDown += (MouseButtonEventHandler)d;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReadConfigValue(object c) => ConfigAccess.AppConfigHelper.ReadConfigValue((string)c);

		/// <summary>
		/// A null argument gives true, just as an empty string does.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmptyString(object c) => string.IsNullOrEmpty((string)c);

		/// <summary>
		/// Value comparison of the two strings; both null gives true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringEquals(object c, object d) => (string)c == (string)d;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ShowWindow(object c) => ((System.Windows.Window)c).Show();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SaveConfig(object c, object d) => ConfigAccess.AppConfigHelper.SaveConfig((string)c, (string)d);

		/// <summary>
		/// The message template receives exactly one format argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogErrorFormat(object c, object d, object e) => ((log4net.ILog)c).ErrorFormat((string)d, e);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStartupLocation(object c, WindowStartupLocation d) => ((System.Windows.Window)c).WindowStartupLocation = d;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDragData(object c) => ((DragEventArgs)c).Data;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type TypeFromHandle(RuntimeTypeHandle c) => Type.GetTypeFromHandle(c);

		/// <summary>
		/// Checks whether the drag payload has data of the given type; GetDataOfType below reads
		/// that data.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool HasDataOfType(object c, Type d) => ((System.Windows.IDataObject)c).GetDataPresent(d);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDragEffects(object c, DragDropEffects d) => ((DragEventArgs)c).Effects = d;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CountTrades(object c) => ((List<TradeInfo>)c).Count;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static MessageBoxResult ShowMessage(object c) => Dialogs.MessageBoxHelper.ShowMessage(c);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDataOfType(object c, Type d) => ((System.Windows.IDataObject)c).GetData(d);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetStringListCount(object c) => ((List<string>)c).Count;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static MessageBoxResult ShowMessageWithButtons(object c, object d, MessageBoxButton buttons, MessageBoxImage icon) => Dialogs.MessageBoxHelper.ShowMessage(c, d, buttons, icon);

		/// <summary>
		/// Clears the row selection of the grid through the grid extension method.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UncheckAllRows(object c) => Zenmetra.GridControlExtensions.Ext_UnSelectAll((DevExpress.Xpf.Grid.GridControl)c);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTradeNo(object c) => ((Zenmetra.Models.TradeInfo)c).TradeNo;

		/// <summary>
		/// Looks up a row in the grid by the column given in the second argument and the value
		/// given in the third; the result is passed to HighlightRow as a row index.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int FindRowByTradeNo(object c, object d, object e) => ((DevExpress.Xpf.Grid.GridControl)c).FindRowByValue((string)d, e);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void HighlightRow(object c, int index) => Zenmetra.GridControlExtensions.Ext_SelectHighlight((DevExpress.Xpf.Grid.GridControl)c, index);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentUser() => Clock.SyncSession.LoadCachedAccountNode();

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBeOverdueStatus() => ApiClientSupport.AuthClient.BeOverdue;

		/// <summary>
		/// Reads the data part of the overdue status, whose service_end_time is then read by
		/// GetServiceEndTime.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOverdueData(object c) => ((Zenmetra.ViewModels.Models.MatrixBeOverdueModel)c).data;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetServiceEndTime(object c) => ((Zenmetra.ViewModels.Models.MatrixBeOverdueData)c).service_end_time;

		/// <summary>
		/// A null string gives DateTime.MinValue; text that does not parse as a date throws a
		/// FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime ToDateTime(object c) => Convert.ToDateTime((string)c);

		/// <summary>
		/// Current time from the sync session, meant for comparison with the service end time read
		/// above.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetCurrentServerTime() => Clock.SyncSession.GetLocalNow();
	}
}
