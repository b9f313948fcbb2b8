/*
 * Gathers static helpers for the trade list. Each takes its inputs as object, casts them to the
 * concrete type, and forwards to one property, method or library call. Where a helper casts, a
 * value of the wrong runtime type fails there with InvalidCastException, and a null receiver fails
 * on member access with NullReferenceException. The helpers hold no state of their own. The only
 * state they share is what the forwarded calls touch, such as the main window, INI files, grids,
 * trades and filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;

namespace TradeManagement
{
    partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        /// <summary>
        /// Subtracts start from end, so the result is negative when start is later. For example,
        /// end 10:00:05 and start 10:00:00 give 5 seconds.
        /// </summary>
        internal static TimeSpan ElapsedBetween(DateTime end, DateTime start)
        {
            return end - start;
        }

        /// <summary>
        /// Returns the window typed as object; ShowNotice casts it back to Zenmetra.MainWindow, so
        /// that is the value to pass there.
        /// </summary>
        internal static object GetMainWindow()
        {
            return Zenmetra.MainWindow.GetCurrentWindow();
        }

        /// <summary>
        /// The window must be a Zenmetra.MainWindow, as returned by GetMainWindow.
        /// </summary>
        internal static void ShowNotice(object mainWindow, object message)
        {
            ((Zenmetra.MainWindow)mainWindow).NoticeMsg((string)message);
        }

        /// <summary>
        /// Gives the local date with its time set to 00:00:00, unlike GetNow, which keeps the time
        /// of day.
        /// </summary>
        internal static DateTime GetToday()
        {
            return DateTime.Today;
        }

        /// <summary>
        /// Casts section, key and path to string. What comes back when the key is absent is decided
        /// by IniAccess.GetInt, which receives defaultValue.
        /// </summary>
        internal static int ReadIniInt(object section, object key, object filePath, int defaultValue)
        {
            return Zenmetra.Utility.IniAccess.GetInt((string)section, (string)key, (string)filePath, defaultValue);
        }

        /// <summary>
        /// columnsHelper must be a ListColumnsHelper; any other non-null type fails the cast.
        /// </summary>
        internal static void SaveColumnLayout(object columnsHelper)
        {
            ((Zenmetra.Helper.ListColumnsHelper)columnsHelper).SaveLayout();
        }

        /// <summary>
        /// Uses the same three string casts as ReadIniInt, so a value written with a given section,
        /// key and path can be read back with the same three.
        /// </summary>
        internal static void WriteIniInt(object section, object key, object filePath, int value)
        {
            Zenmetra.Utility.IniAccess.WriteInt((string)section, (string)key, (string)filePath, value);
        }

        /// <summary>
        /// Message and caption pass through uncast; the returned MessageBoxResult lets the caller
        /// branch on the button that was pressed.
        /// </summary>
        internal static MessageBoxResult ShowMessageBox(object message, object caption)
        {
            return Dialogs.MessageBoxHelper.ShowCaptionMessage(message, caption);
        }

        /// <summary>
        /// The cast needs exactly List&lt;LoginInfo&gt;; another collection type holding the same
        /// items fails.
        /// </summary>
        internal static int GetLoginInfoCount(object loginInfos)
        {
            return ((List<Zenmetra.ViewModels.LoginInfo>)loginInfos).Count;
        }

        internal static object GetBuyerRemark(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).BuyerRemark;
        }

        internal static object GetSellerRemark(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).SellerRemark;
        }

        /// <summary>
        /// string.Replace substitutes every occurrence: "a;b;c" with ";" and "," gives "a,b,c".
        /// Null text throws NullReferenceException, a null oldValue throws ArgumentNullException
        /// and an empty oldValue throws ArgumentException.
        /// </summary>
        internal static object ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        /// <summary>
        /// Changes only the TradeInfo object in memory; storage is reached through UpdateTrade.
        /// </summary>
        internal static void SetSellerRemark(object trade, object sellerRemark)
        {
            ((Zenmetra.Models.TradeInfo)trade).SellerRemark = (string)sellerRemark;
        }

        /// <summary>
        /// Casts tradeBll to Zenmetra.BLL.Trade and the trade to TradeInfo. Edits made with
        /// SetSellerRemark or SetAuditStatus are on this same object, so they must come before this
        /// call to be passed to Update.
        /// </summary>
        internal static void UpdateTrade(object tradeBll, object trade)
        {
            ((Zenmetra.BLL.Trade)tradeBll).Update((Zenmetra.Models.TradeInfo)trade);
        }

        /// <summary>
        /// DevExpress GridControl derives from DataControlBase, so a grid can be passed here.
        /// </summary>
        internal static void RefreshGridData(object dataControl)
        {
            ((DataControlBase)dataControl).RefreshData();
        }

        /// <summary>
        /// string.Concat treats null elements as empty: {"a", null, "b"} gives "ab".
        /// </summary>
        internal static object ConcatStrings(object values)
        {
            return string.Concat((string[])values);
        }

        internal static void TrackStatistic(Zenmetra.ViewModels.Models.StatisticEnums statistic)
        {
            ServerSync.ServerSyncJob.TrackStatistic(statistic);
        }

        /// <summary>
        /// The status is stored as a byte on the trade; the change stays in memory until
        /// UpdateTrade.
        /// </summary>
        internal static void SetAuditStatus(object trade, byte auditStatus)
        {
            ((Zenmetra.Models.TradeInfo)trade).AuditStatus = auditStatus;
        }

        internal static object GetSelectedLeftNavItem(object mainViewModel)
        {
            return ((App.Dashboard.MainWindowViewModel)mainViewModel).SelectedLeftNavItem;
        }

        /// <summary>
        /// Together with GetSelectedLeftNavItem this gives the id of the current page. If no item
        /// is selected, the null selection makes this throw NullReferenceException.
        /// </summary>
        internal static int GetNavItemId(object navItem)
        {
            return ((Zenmetra.Models.MainLeftNavItem)navItem).ItemId;
        }

        /// <summary>
        /// The trade is passed on uncast, as object, together with the status.
        /// </summary>
        internal static void EnqueueTradeTrace(object trade, Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus status)
        {
            TradeTraceQueue.TradeSyncWorker.EnqueueTradeTrace(trade, status);
        }

        /// <summary>
        /// ObservableCollection&lt;string&gt; derives from Collection&lt;string&gt;, so it is
        /// accepted here, and clearing it raises a Reset change notification to bound views.
        /// </summary>
        internal static void ResetStrings(object strings)
        {
            ((Collection<string>)strings).Clear();
        }

        internal static int GetDlyFormCount(object dlyForms)
        {
            return ((List<Zenmetra.Models.UserDlyFormsInfo>)dlyForms).Count;
        }

        internal static int GetTradeId(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).TradeId;
        }

        internal static void SetWaitMessage(object mainViewModel, object message)
        {
            ((App.Dashboard.MainWindowViewModel)mainViewModel).SetWaitMessage((string)message);
        }

        /// <summary>
        /// Paired with StartTask: the factory is fetched as object and passed back there.
        /// </summary>
        internal static object GetTaskFactory()
        {
            return Task.Factory;
        }

        /// <summary>
        /// StartNew without a scheduler argument uses TaskScheduler.Current, which is the thread
        /// pool unless the call is made from inside a task on another scheduler. The running Task
        /// is returned as object.
        /// </summary>
        internal static object StartTask(object taskFactory, object action)
        {
            return ((TaskFactory)taskFactory).StartNew((Action)action);
        }

        /// <summary>
        /// The four selection helpers differ only in the extension they call. Each casts to
        /// GridControl, so any other DataControlBase fails the cast.
        /// </summary>
        internal static void SelectAllRows(object grid)
        {
            Zenmetra.GridControlExtensions.Ext_SelectAll((GridControl)grid);
        }

        internal static void SelectHighlightedRows(object grid)
        {
            Zenmetra.GridControlExtensions.Ext_SelectHighlight((GridControl)grid);
        }

        internal static void UnselectHighlightedRows(object grid)
        {
            Zenmetra.GridControlExtensions.Ext_UnSelectHighlight((GridControl)grid);
        }

        internal static void InvertHighlightedRows(object grid)
        {
            Zenmetra.GridControlExtensions.Ext_InvertSelectHighlight((GridControl)grid);
        }

        /// <summary>
        /// Returns whatever object was stored in the element's Tag, uncast, so callers decide its
        /// type.
        /// </summary>
        internal static object GetElementTag(object element)
        {
            return ((FrameworkElement)element).Tag;
        }

        internal static void SetDeleteHighlightText(object mainViewModel, object text)
        {
            ((App.Dashboard.MainWindowViewModel)mainViewModel).DeleteHighlightText = (string)text;
        }

        internal static void SetDeleteCheckedText(object mainViewModel, object text)
        {
            ((App.Dashboard.MainWindowViewModel)mainViewModel).DeleteCheckedText = (string)text;
        }

        internal static object GetCheckBoxContent(object checkBoxData)
        {
            return ((Zenmetra.ViewModels.Models.CheckBoxData)checkBoxData).Content;
        }

        /// <summary>
        /// string.Contains is ordinal and case-sensitive: "Abc" contains "b" but not "B". A null
        /// value throws ArgumentNullException.
        /// </summary>
        internal static bool ContainsText(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }

        internal static void SetCheckBoxChecked(object checkBoxData, bool value)
        {
            ((Zenmetra.ViewModels.Models.CheckBoxData)checkBoxData).IsChecked = value;
        }

        /// <summary>
        /// With DisposeResource this lets a caller walk an enumerator by hand: call MoveNext until
        /// it returns false, then dispose. The non-generic IEnumerator has no Dispose, so disposal
        /// goes through the IDisposable cast instead.
        /// </summary>
        internal static bool MoveNextItem(object enumerator)
        {
            return ((IEnumerator)enumerator).MoveNext();
        }

        internal static void DisposeResource(object resource)
        {
            ((IDisposable)resource).Dispose();
        }

        /// <summary>
        /// The four receiver getters return the state, city, district and street parts as object;
        /// ResolveRegionId takes the first three.
        /// </summary>
        internal static object GetReceiverState(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ReceiverState;
        }

        internal static object GetReceiverCity(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ReceiverCity;
        }

        internal static object GetReceiverDistrict(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ReceiverDistrict;
        }

        internal static object GetReceiverAddress(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ReceiverAddress;
        }

        /// <summary>
        /// Placeholders index into the array: "{0}-{1}" with {"A","B"} gives "A-B". An index past
        /// the end of the array throws FormatException.
        /// </summary>
        internal static object FormatText(object format, object args)
        {
            return string.Format((string)format, (object[])args);
        }

        internal static object LoadShopCollection()
        {
            return LoginSupport.ShopLoader.LoadShopCollection();
        }

        internal static int GetTradeShopId(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).ShopId;
        }

        /// <summary>
        /// With GetTradeShopId this finds the login for a trade's shop. What Get returns for an
        /// unknown id is decided by LoginInfoCollection.
        /// </summary>
        internal static object GetLoginInfo(object loginInfos, int shopId)
        {
            return ((Zenmetra.ViewModels.LoginInfoCollection)loginInfos).Get(shopId);
        }

        /// <summary>
        /// Shop state, city and district take the same uncast path into ResolveRegionId as the
        /// receiver parts.
        /// </summary>
        internal static object GetShopState(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopState;
        }

        internal static object GetShopCity(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopCity;
        }

        internal static object GetShopDistrict(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopDistrict;
        }

        /// <summary>
        /// The three parts are passed uncast, so either the receiver's address parts or the shop's
        /// can be given.
        /// </summary>
        internal static long ResolveRegionId(object state, object city, object district)
        {
            return RegionLookup.RegionResolver.ResolveRegionId(state, city, district);
        }

        /// <summary>
        /// Gives the region id stored on the trade, which a caller can compare with one from
        /// ResolveRegionId.
        /// </summary>
        internal static long GetRegionId(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).RegionId;
        }

        internal static int GetReachableCount(object reachables)
        {
            return ((List<Zenmetra.Models.ReachableInfo>)reachables).Count;
        }

        internal static object GetDlyFormName(object dlyForm)
        {
            return ((Zenmetra.Models.UserDlyFormsInfo)dlyForm).FormName;
        }

        internal static void SetReachableFormName(object reachable, object formName)
        {
            ((Zenmetra.Models.ReachableInfo)reachable).FormName = (string)formName;
        }

        internal static object GetCoverRemark(object reachable)
        {
            return ((Zenmetra.Models.ReachableInfo)reachable).CoverRemark;
        }

        internal static object GetUncoverRemark(object reachable)
        {
            return ((Zenmetra.Models.ReachableInfo)reachable).UncoverRemark;
        }

        /// <summary>
        /// Trim removes leading and trailing white space: "  ab " gives "ab", whose length from
        /// GetTextLength is 2. A remark of only spaces trims to length 0.
        /// </summary>
        internal static object TrimText(object text)
        {
            return ((string)text).Trim();
        }

        internal static int GetTextLength(object text)
        {
            return ((string)text).Length;
        }

        internal static void SetReachable(object reachable, bool isReachable)
        {
            ((Zenmetra.Models.ReachableInfo)reachable).IsReachable = isReachable;
        }

        internal static object GetSortInfo(object grid)
        {
            return ((GridControl)grid).SortInfo;
        }

        internal static void SetSortFieldName(object sortInfo, object fieldName)
        {
            ((GridSortInfo)sortInfo).FieldName = (string)fieldName;
        }

        internal static void SetSortOrder(object sortInfo, ListSortDirection sortOrder)
        {
            ((GridSortInfo)sortInfo).SortOrder = sortOrder;
        }

        internal static object GetReachableFormName(object reachable)
        {
            return ((Zenmetra.Models.ReachableInfo)reachable).FormName;
        }

        internal static object GetDlyForm(object trade)
        {
            return ((Zenmetra.Models.TradeInfo)trade).DlyForm;
        }

        /// <summary>
        /// Setting SelectedItem on the control changes which row is selected; the item should be
        /// one of the control's rows.
        /// </summary>
        internal static void SetSelectedItem(object dataControl, object item)
        {
            ((DataControlBase)dataControl).SelectedItem = item;
        }

        /// <summary>
        /// OriginalSource is the element where the routed event started, which may be a child of
        /// the element whose handler runs.
        /// </summary>
        internal static object GetOriginalSource(object args)
        {
            return ((RoutedEventArgs)args).OriginalSource;
        }

        /// <summary>
        /// MenuItem and TreeViewItem derive from HeaderedItemsControl, so either can be passed to
        /// read its Header.
        /// </summary>
        internal static object GetHeader(object control)
        {
            return ((HeaderedItemsControl)control).Header;
        }

        /// <summary>
        /// Focus returns false when the element cannot take focus, for example when it is not
        /// focusable or not visible.
        /// </summary>
        internal static bool FocusElement(object element)
        {
            return ((UIElement)element).Focus();
        }

        /// <summary>
        /// Setting Handled to true stops later handlers on the route, except those registered to
        /// receive handled events too.
        /// </summary>
        internal static void SetHandled(object args, bool handled)
        {
            ((RoutedEventArgs)args).Handled = handled;
        }

        internal static int GetShopId(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopId;
        }

        /// <summary>
        /// Casts both values to string and returns the result of TextHelper.JoinNonEmpty.
        /// </summary>
        internal static object ResolveBinding(object source, object path)
        {
            return TextUtilities.TextHelper.JoinNonEmpty((string)source, (string)path);
        }

        internal static int GetFilterCreate(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).FilterCreate;
        }

        /// <summary>
        /// Local time including the time of day, unlike GetToday.
        /// </summary>
        internal static DateTime GetNow()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Two arguments fill {0} and {1}: "{0}/{1}" with 3 and 5 gives "3/5". A {2} placeholder
        /// throws FormatException.
        /// </summary>
        internal static object FormatWithArgs(object format, object arg0, object arg1)
        {
            return string.Format((string)format, arg0, arg1);
        }

        internal static bool IsPhoneFilter(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).IsPhone;
        }

        internal static object GetFilterState(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).State;
        }

        /// <summary>
        /// string.Equals here is ordinal and case-sensitive. Null text throws
        /// NullReferenceException, while a null value returns false.
        /// </summary>
        internal static bool TextEquals(object text, object value)
        {
            return ((string)text).Equals((string)value);
        }

        internal static object GetFilterCity(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).City;
        }

        internal static object GetFilterDistrict(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).District;
        }

        /// <summary>
        /// Each remark or memo field has two flags, ...Checked and ...ContentChecked, plus a
        /// content string. These are read by separate getters, so how they combine into a match is
        /// left to the caller.
        /// </summary>
        internal static bool IsBuyerRemarkChecked(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).BuyerRemarkChecked;
        }

        internal static bool IsBuyerRemarkContentChecked(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).BuyerRemarkContentChecked;
        }

        internal static object GetBuyerRemarkContent(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).BuyerRemarkContent;
        }

        internal static bool IsSellerRemarkChecked(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).SellerRemarkChecked;
        }

        internal static bool IsSellerRemarkContentChecked(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).SellerRemarkContentChecked;
        }

        internal static object GetSellerRemarkContent(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).SellerRemarkContent;
        }

        internal static bool IsMemo1Checked(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).Memo1Checked;
        }

        internal static bool IsMemo1ContentChecked(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).Memo1ContentChecked;
        }

        internal static object GetMemo1Content(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).Memo1Content;
        }

        internal static bool IsMemo2Checked(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).Memo2Checked;
        }

        internal static bool IsMemo2ContentChecked(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).Memo2ContentChecked;
        }

        internal static object GetMemo2Content(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).Memo2Content;
        }

        /// <summary>
        /// The invoice title has only the one Checked flag, with no content flag or content getter.
        /// </summary>
        internal static bool IsInvoiceTitleChecked(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).InvoiceTitleChecked;
        }

        internal static object GetFilterDlyCorp(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).DlyCorp;
        }

        /// <summary>
        /// Flag, delivery bill, ship bill and ship status come back as int, while the status getter
        /// below returns object.
        /// </summary>
        internal static int GetFlagInfo(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).FlagInfo;
        }

        internal static int GetDlyBill(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).DlyBill;
        }

        internal static int GetShipBill(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).ShipBill;
        }

        internal static int GetShipStatus(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).ShipStatus;
        }

        internal static object GetFilterStatus(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).Status;
        }

        /// <summary>
        /// Takes the status value uncast, so GetFilterStatus's result can be passed straight in.
        /// </summary>
        internal static object NormalizeStatusName(object status)
        {
            return ObjectUtils.StatusResolver.NormalizeStatusName(status);
        }

        internal static object GetMessage(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).Msg;
        }

        internal static int GetSecond(object filter)
        {
            return ((Zenmetra.ViewModels.LabelFitlerInfo)filter).Second;
        }

        /// <summary>
        /// The cast needs exactly List&lt;TradeFilterInfo&gt;.
        /// </summary>
        internal static int GetTradeFilterCount(object tradeFilters)
        {
            return ((List<Zenmetra.Models.TradeFilterInfo>)tradeFilters).Count;
        }

        /// <summary>
        /// Changes only the in-memory TradeFilterInfo; nothing here stores it.
        /// </summary>
        internal static void SetParentId(object tradeFilter, int parentId)
        {
            ((Zenmetra.Models.TradeFilterInfo)tradeFilter).ParentId = parentId;
        }
    }
}
