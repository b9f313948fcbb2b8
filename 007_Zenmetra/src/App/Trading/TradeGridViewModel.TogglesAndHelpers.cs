/*
 * Backs the trade grid's toolbar toggles with change-notifying properties, and supplies the
 * routines that reload the trade list and recount trades in the left navigation, plus many small
 * static forwarding helpers. Each property setter compares the stored field with the incoming
 * value and raises a change notification only when they differ, using a name fetched from a
 * resource lookup. ReloadTradeList and RefreshNavTradeCounts show a wait message on the object
 * GetMainWindow returns while they work and clear it at the end. The static constructor runs the
 * startup warm-up before it creates the shared logger and the trade, order, package and op-log
 * service objects. The remaining static helpers take object arguments, cast them to a concrete
 * type and forward to a single library or application call.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

using Zenmetra.Models;
using DevExpress.Xpf.Grid;

namespace App.Trading
{
    internal partial class TradeGridViewModel : Zenmetra.ViewModels.ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor
    {
        
        /// <summary>
        /// The setter raises a notification only on an actual change, so assigning the stored
        /// Visibility again leaves bound controls alone; the property name passed comes from
        /// GetLocalizedText rather than a literal.
        /// </summary>
        public Visibility UnauditVisibility
        {
            
            // NoInlining stops the JIT from folding this accessor into its caller, so it keeps its
            // own stack frame; the same attribute is on every member here.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                // This property is backed by unauditVisibility.
                return unauditVisibility;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Visibility oldvalue = unauditVisibility;
                // Equal values return early with no event, e.g. assigning Collapsed while
                // Collapsed is already stored.
                if (oldvalue != value)
                {
                    unauditVisibility = value;
                    // RaisePropertyChangedOn casts this to DevExpress.Mvvm.BindableBase and casts
                    // the looked-up name to string before raising.
                    RaisePropertyChangedOn(this, GetLocalizedText(249468));
                }
            }
        }
        
        /// <summary>
        /// A plain bool with the same compare-then-notify setter: going from true to false and back
        /// raises two events, while a repeated true raises none.
        /// </summary>
        public bool AreaFilterIsOpen
        {
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return areaFilterIsOpen;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                bool oldvalue = areaFilterIsOpen;
                if (oldvalue != value)
                {
                    areaFilterIsOpen = value;
                    RaisePropertyChangedOn(this, GetLocalizedText(249506));
                }
            }
        }
        
        public Visibility AllPaidTradeVisibility
        {
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return allPaidTradeVisibility;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Visibility oldvalue = allPaidTradeVisibility;
                if (oldvalue != value)
                {
                    allPaidTradeVisibility = value;
                    RaisePropertyChangedOn(this, GetLocalizedText(249542));
                }
            }
        }
        
        /// <summary>
        /// A tri-state check value: null is kept as a separate third state and is not folded into
        /// false.
        /// </summary>
        public bool? AllPaidTradeChecked
        {
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                bool? val = allPaidTradeChecked;
                return val;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                bool? oldvalue = allPaidTradeChecked;
                bool? newvalue = value;
                // Both halves of the test are needed. Null and false share GetValueOrDefault() ==
                // false, so only the HasValue check catches that change; true and false share
                // HasValue, so only the value check catches that one. Example: old null, new false
                // gives false != false, which is false, OR false != true, which is true, so the
                // event is raised.
                if ((oldvalue.GetValueOrDefault() != newvalue.GetValueOrDefault()) || (oldvalue.HasValue != newvalue.HasValue))
                {
                    allPaidTradeChecked = value;
                    // Unlike the Visibility properties, this raises through
                    // base.RaisePropertyChanged with the resource string directly, not through the
                    // BindableBase cast helper.
                    base.RaisePropertyChanged(Resources2.ResourceLookup.GetString2(249590));
                }
            }
        }
        
        public bool? IsDeletedChecked
        {
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                bool? val = isDeletedChecked;
                return val;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                bool? oldvalue = isDeletedChecked;
                bool? newvalue = value;
                // Same tri-state comparison as AllPaidTradeChecked: null to false raises an event,
                // and false to false does not.
                if ((oldvalue.GetValueOrDefault() != newvalue.GetValueOrDefault()) || (oldvalue.HasValue != newvalue.HasValue))
                {
                    isDeletedChecked = value;
                    base.RaisePropertyChanged(Resources2.ResourceLookup.GetString2(249632));
                }
            }
        }
        
        public Visibility CompletelyRemoveVisibility
        {
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                // This property is backed by completelyRemoveVisibility.
                // Writing here changes that field.
                return completelyRemoveVisibility;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Visibility oldvalue = completelyRemoveVisibility;
                if (oldvalue != value)
                {
                    completelyRemoveVisibility = value;
                    RaisePropertyChangedOn(this, GetLocalizedText(249668));
                }
            }
        }
        
        /// <summary>
        /// The field is a Visibility, so Hidden and Collapsed are different values and switching
        /// between them raises the event.
        /// </summary>
        public Visibility CreatePackageVisibility
        {
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return createPackageVisibility;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Visibility oldvalue = createPackageVisibility;
                if (oldvalue != value)
                {
                    createPackageVisibility = value;
                    RaisePropertyChangedOn(this, GetLocalizedText(249724));
                }
            }
        }
        
        public Visibility IgnoreIssueVisibility
        {
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                return ignoreIssueVisibility;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                Visibility oldvalue = ignoreIssueVisibility;
                if (oldvalue != value)
                {
                    ignoreIssueVisibility = value;
                    RaisePropertyChangedOn(this, GetLocalizedText(249774));
                }
            }
        }
        
        /// <summary>
        /// Stored as a bool rather than a Visibility, with the same compare-then-notify setter as
        /// the other properties.
        /// </summary>
        public bool IssueStatusVisible
        {
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            get
            {
                // This property is backed by issueStatusVisible.
                return issueStatusVisible;
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            
            set
            {
                bool oldvalue = issueStatusVisible;
                if (oldvalue != value)
                {
                    issueStatusVisible = value;
                    RaisePropertyChangedOn(this, GetLocalizedText(249820));
                }
            }
        }
        
        /// <summary>
        /// Rebuilds the displayed trades from scratch. It clears the current trade and order
        /// collections and reloads through LoadTradeList. It then marks errors on a fresh copy of
        /// NoFilterTradeList and filters that copy before publishing it as TradeList.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        private void ReloadTradeList()
        {
            TradeManagement.TradeListViewModel.SetWaitMessage(GetMainWindow(), GetLocalizedText(249860));
            // The null checks let this run before either collection exists, such as on a first
            // load.
            if (TradeList != null)
            {
                ClearTradeCollection(TradeList);
            }
            if (OrderList != null)
            {
                ClearOrderCollection(OrderList);
            }
            LoadTradeList();
            // The ObservableCollection constructor copies the items into a new collection, so
            // filtering that removes entries from tempList leaves NoFilterTradeList's membership
            // as it was; the TradeInfo objects themselves are shared by both. A null
            // NoFilterTradeList makes this constructor throw ArgumentNullException.
            ObservableCollection<TradeInfo> tempList = new ObservableCollection<TradeInfo>(NoFilterTradeList);
            MarkTradeErrors(tempList);
            FilterTrades(tempList);
            // TradeList is assigned only after marking and filtering, so it never refers to the
            // half-processed copy.
            TradeList = tempList;
            // An empty string clears the wait message set at the start of the method.
            TradeManagement.TradeListViewModel.SetWaitMessage(GetMainWindow(), "");
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        private static int GetSelectedShopId(object x) {
            // This gives the same result as GetLoginShopId, since both delegate to GetShopInfoId.
            return GetShopInfoId(x);
        }
        
        /// <summary>
        /// Recomputes the trade counts shown in the left navigation and the total on the main
        /// window, with a wait message shown while it runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        private void RefreshNavTradeCounts()
        {
            TradeManagement.TradeListViewModel.SetWaitMessage(GetMainWindow(), GetLocalizedText(249882));
            // Before counting starts, the total text is set to a resource placeholder, so the
            // previous number is replaced during the refresh.
            SetTotalTradeCountText(GetMainWindow(), GetLocalizedText(19812));
            // This is a direct cast: if GetLeftNav returns anything other than a
            // MainLeftNavViewModel, it throws InvalidCastException.
            MainLeftNavViewModel model = (MainLeftNavViewModel)GetLeftNav(GetMainWindow());
            // Only two levels are visited: each top-level node and its direct children. Items
            // nested deeper get no RefreshTradeCount call.
            foreach (MainLeftNavItem node in model.NavList)
            {
                RefreshTradeCount(node);
                foreach (MainLeftNavItem navItem in node.NavList)
                {
                    RefreshTradeCount(navItem);
                }
            }
            SetTotalTradeCount(GetMainWindow(), totalTradeCount);
            // Counts above 9999 show a resource text instead of digits, so 9999 displays as "9999"
            // while 10000 shows the resource text. int.ToString uses the general format, so no
            // thousands separator appears.
            SetTotalTradeCountText(GetMainWindow(), totalTradeCount > 9999 ? GetLocalizedText(249908) : totalTradeCount.ToString());
            TradeManagement.TradeListViewModel.SetWaitMessage(GetMainWindow(), "");
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        private static int GetLoginShopId(object x) {
            return GetShopInfoId(x);
        }
        
        /// <summary>
        /// True only when IsNullOrEmptyText reports the keyword from GetMatchKeyword as neither
        /// null nor empty, so a missing keyword gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        private static bool HasMatchKeyword(object x) {
            return !IsNullOrEmptyText(GetMatchKeyword(x));
        }
        
        /// <summary>
        /// Runs once, before the first instance is created or any static member is used. The
        /// services assigned here are static fields, so every TradeGridViewModel shares them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        
        static TradeGridViewModel()
        {
            // The warm-up runs first so that whatever it initializes is in place before the logger
            // and service objects below are built.
            InitializeServices();
            // The logger is keyed by the declaring type of the method that GetCurrentMethodInfo
            // returns, and the result is cast to log4net.ILog.
            logger = (log4net.ILog)GetLogger(GetDeclaringType(GetCurrentMethodInfo()));
            tradeService = new Zenmetra.BLL.Trade();
            orderService = new Zenmetra.BLL.Order();
            packageService = new Zenmetra.BLL.Package();
            opLogService = new Zenmetra.BLL.OpLog();
        }
        /// <summary>
        /// A non-GridControl argument throws InvalidCastException, and null throws
        /// NullReferenceException when View is read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetGridView(object x) {
            return ((GridControl)x).View;
        }
        /// <summary>
        /// Returns the resource string typed as object; callers cast it to string where needed, as
        /// RaisePropertyChangedOn does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLocalizedText(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
        /// <summary>
        /// Throws InvalidCastException if x is not a BindableBase; a null y passes the string cast
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RaisePropertyChangedOn(object x, object y) {
            ((DevExpress.Mvvm.BindableBase)x).RaisePropertyChanged((string)y);
        }
        /// <summary>
        /// Uses string value equality, which is ordinal and case-sensitive. Two nulls compare equal
        /// and give false, while null against "" gives true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsStringNotEqual(object x, object y) {
            return (string)x != (string)y;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeServices()
        {
            Startup.Initializer.Warmup();
        }
        /// <summary>
        /// Forwards to SaveLayout on the ListColumnsHelper passed in.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyListColumns(object x)
        {
            ((Zenmetra.Helper.ListColumnsHelper)x).SaveLayout();
        }
        /// <summary>
        /// GetTradeId, GetShopId and GetTradeNo each cast their argument to TradeInfo and read one
        /// field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetTradeId(object x) {
            return ((TradeInfo)x).TradeId;
        }
        /// <summary>
        /// The cast needs a List&lt;TradeInfo&gt; or a subclass of it; an
        /// ObservableCollection&lt;TradeInfo&gt; such as TradeList throws InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetListCount(object x) {
            return ((System.Collections.Generic.List<TradeInfo>)x).Count;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ShowWindow(object x)
        {
            ((Window)x).Show();
        }
        /// <summary>
        /// Substitutes y for {0} in the format x. A null format throws ArgumentNullException, and a
        /// placeholder such as {1} throws FormatException because only one argument is supplied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FormatString(object x, object y) {
            return string.Format((string)x, y);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessageBox(object x, object y, System.Windows.MessageBoxButton buttons, System.Windows.MessageBoxImage icon) {
            return Dialogs.MessageBoxHelper.ShowMessage(x, y, buttons, icon);
        }
        /// <summary>
        /// The three delete helpers all expect trade ids as an int[]; a List&lt;int&gt; passed as
        /// object fails the cast. Each one returns the BLL call's bool unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool RevertDeleteTrades(object x, object y) {
            return ((Zenmetra.BLL.Trade)x).RevertDelete((int[])y);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool VirtualDeleteTrades(object x, object y) {
            return ((Zenmetra.BLL.Trade)x).VirtualDelete((int[])y);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool DeleteTrades(object x, object y) {
            return ((Zenmetra.BLL.Trade)x).Delete((int[])y);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetShopId(object x) {
            return ((TradeInfo)x).ShopId;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeNo(object x) {
            return ((TradeInfo)x).TradeNo;
        }
        /// <summary>
        /// Passes the int, the string-cast z and the status straight through. A non-string z throws
        /// InvalidCastException, while null passes the cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool UpdateTradeIssueStatus(object x, int y, object z, TradeIssueStatus w) {
            return ((Zenmetra.BLL.Trade)x).UpdateIssueStatus(y, (string)z, w);
        }
        /// <summary>
        /// Forwards to OpLogFacade.LogPrimaryOp with the long and with y cast to string, and
        /// returns its bool result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool MatchesLongValue(long x, object y) {
            return OpLogging.OpLogFacade.LogPrimaryOp(x, (string)y);
        }
        /// <summary>
        /// Returns the group key that TradeMerger.BuildGroupKey builds for x.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object UnwrapObject(object x) {
            return Filtering.TradeMerger.BuildGroupKey(x);
        }
        /// <summary>
        /// Returns Security.GetMD5String of x cast to string; a non-string argument throws
        /// InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object HashWithMd5(object x) {
            return Zenmetra.Utility.Security.GetMD5String((string)x);
        }
        /// <summary>
        /// WPF reads WindowStartupLocation when the window is first shown, so this must run before
        /// ShowWindow to have any effect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetWindowStartupLocation(object x, System.Windows.WindowStartupLocation y)
        {
            ((Window)x).WindowStartupLocation = y;
        }
        /// <summary>
        /// The select and unselect helpers each cast their argument to GridControl and forward to
        /// the matching GridControlExtensions method.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SelectAllRows(object x) {
            Zenmetra.GridControlExtensions.Ext_SelectAll((GridControl)x);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UnselectAllRows(object x) {
            Zenmetra.GridControlExtensions.Ext_UnSelectAll((GridControl)x);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SelectHighlightedRows(object x) {
            Zenmetra.GridControlExtensions.Ext_SelectHighlight((GridControl)x);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void UnselectHighlightedRows(object x) {
            Zenmetra.GridControlExtensions.Ext_UnSelectHighlight((GridControl)x);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvertHighlightedRows(object x) {
            Zenmetra.GridControlExtensions.Ext_InvertSelectHighlight((GridControl)x);
        }
        /// <summary>
        /// Reads FrameworkElement.Tag, which is null unless something has been assigned to it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTag(object x) {
            return ((FrameworkElement)x).Tag;
        }
        /// <summary>
        /// Returns what MainWindow.GetCurrentViewModel yields; in this file that result goes to
        /// SetWaitMessage, GetLeftNav and the total-count setters.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMainWindow() {
            return Zenmetra.MainWindow.GetCurrentViewModel();
        }
    }
}
