/*
 * Backs a page that lists historical logistics orders for the shop selected in the main window,
 * with each order's sub-orders in a second grid. InitTrade stores the selected shop in _loginLocal
 * and starts a background task. That task calls GetHistoryTradeList, which turns the date/time
 * bounds and the quick-filter fields into a WHERE string for the trade history business layer,
 * replaces TradeList and writes the row count to the left navigation item. Selecting a trade runs
 * LoadOrderList, which fetches that trade's sub-orders by HisTradeId. An advanced-search dialog
 * can supply its own condition instead, and menu commands open per-shop analysis windows or an
 * import dialog for checked rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using Dialogs;
using Zenmetra.BLL;
using Zenmetra.Common;
using Zenmetra.Common.Models;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.Views;
using Zenmetra.ViewModels.TradeEditing;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Shop and navigation changes arrive through ShopListChange and LeftNavItemChange, and both
    /// reload through RefreshData. The constructor only wires commands. Init sets the default range
    /// and the lookup lists but does not query trades.
    /// </summary>
    public class OrderHistoryPageViewModel:ZenmetraViewModel,INavigationListener,ITradeEditor
    {
        /// <summary>
        /// Every failure in the background loading paths is written to this logger rather than
        /// shown to the user.
        /// </summary>
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region 属性绑定
        /// <summary>
        /// Holds the shop captured by the last InitTrade call or analysis command.
        /// GetHistoryTradeList reads it to add the ShopId condition, so InitTrade assigns it before
        /// the query task starts.
        /// </summary>
        private LoginInfo _loginLocal;
        private GridControl _historyTrade;
        /// <summary>
        /// 物流订单表格
        /// </summary>
        public GridControl HistoryTrade { private get; set; }

        /// <summary>
        /// These business-layer objects are static, so all instances of this view model share the
        /// same three objects.
        /// </summary>
        private static readonly Zenmetra.BLL.UserDlyForms bllDly = new BLL.UserDlyForms();
        private static readonly Zenmetra.BLL.TradeHistory bllTrade = new BLL.TradeHistory();
        private static readonly Zenmetra.BLL.OrderHistory bllOrder = new BLL.OrderHistory();

        #region DateTime 开始结束时间
        /// <summary>
        /// 开始日期
        /// </summary>
        private DateTime _fromDate;
        /// <summary>
        /// 结束日期
        /// </summary>
        private DateTime _toDate;
        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime _fromHouse;
        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime _toHouse;

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime FromDate
        {
            // Only the year, month and day of this value reach the query; GetHistoryTradeList
            // takes the hour and minute from FromHouse instead.
            get { return _fromDate; }
            set
            {
                if (_fromDate != value)
                {
                    _fromDate = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => FromDate));
                }
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime FromHouse
        {
            // Only the hour and minute of this value are used; they are combined with the date
            // part of FromDate, and the seconds are always set to zero.
            get { return _fromHouse; }
            set
            {
                if (_fromHouse != value)
                {
                    _fromHouse = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => FromHouse));
                }
            }
        }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime ToDate
        {
            // Only the date part is used; the time of the upper bound comes from ToHouse.
            get { return _toDate; }
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => ToDate));
                }
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime ToHouse
        {
            // Supplies the hour and minute of the upper bound, combined with the date part of
            // ToDate.
            get { return _toHouse; }
            set
            {
                if (_toHouse != value)
                {
                    _toHouse = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => ToHouse));
                }
            }
        }
        #endregion
        #region FilterFrom绑定字段
        private ObservableCollection<string> _filterList;
        private string _filterContent;
        private int _filterListSelectedIndexs;

        /// <summary>
        /// 筛选条件的值
        /// </summary>
        public ObservableCollection<string> FilterList
        {
            get { return _filterList; }
            set
            {
                if (_filterList != value)
                {
                    _filterList = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => FilterList));
                }
            }
        }
        /// <summary>
        /// 筛选内容
        /// </summary>
        public string FilterContent
        {
            get { return _filterContent; }
            set
            {
                if (_filterContent != value)
                {
                    _filterContent = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => FilterContent));
                }
            }
        }
        /// <summary>
        /// 筛选条件选中的ID
        /// </summary>
        public int FilterListSelectedIndex
        {
            // GetHistoryTradeList treats 0 as an exact trade-number match and any other value as a
            // buyer substring match, following the order of FilterList.
            get { return _filterListSelectedIndexs; }
            set
            {
                if (_filterListSelectedIndexs != value)
                {
                    _filterListSelectedIndexs = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => FilterListSelectedIndex));
                }
            }
        }
        /// <summary>
        /// 点击筛选按钮事件
        /// </summary>
        public DelegateCommand FilterButtonClickCommand { get; set; }
        #endregion
        /// <summary>
        /// 左侧快递公司筛选的列表
        /// </summary>
        private ObservableCollection<string> _dlyFormList;
        /// <summary>
        /// 左侧快递公司筛选的列表
        /// </summary>
        public ObservableCollection<string> DlyFormList
        {
            get { return _dlyFormList; }
            set
            {
                if (_dlyFormList != value)
                {
                    _dlyFormList = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => DlyFormList));
                }
            }
        }

        /// <summary>
        /// 物流订单列表
        /// </summary>
        private ObservableCollection<TradeHistoryInfo> _tradeList;

        /// <summary>
        /// 当前选中的物流订单
        /// </summary>
        private TradeHistoryInfo _selectedTrade;

        /// <summary>
        /// 子订单列表
        /// </summary>
        private ObservableCollection<OrderHistoryInfo> _orderList;

        /// <summary>
        /// 物流订单列表
        /// </summary>
        public ObservableCollection<TradeHistoryInfo> TradeList
        {
            // Creates an empty collection on first read, so this getter never returns null even
            // before any query has run.
            get { return _tradeList ?? (_tradeList = new ObservableCollection<TradeHistoryInfo>()); }
            set
            {
                if (_tradeList != value)
                {
                    _tradeList = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => TradeList));
                }
            }
        }
        /// <summary>
        /// 子订单列表
        /// </summary>
        public ObservableCollection<OrderHistoryInfo> OrderList
        {
            // Stays null until LoadOrderList first runs, which is why the advanced search checks
            // it for null before clearing.
            get { return _orderList; }
            set
            {
                if (_orderList != value)
                {
                    _orderList = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => OrderList));
                }
            }
        }

        /// <summary>
        /// 当前选中的物流订单
        /// </summary>
        public TradeHistoryInfo SelectedTrade
        {
            // Setting this only raises change notification. Sub-orders are loaded separately, when
            // SelectedTradeChangedCommand calls LoadOrderList.
            get { return _selectedTrade; }
            set
            {
                if (_selectedTrade != value)
                {
                    _selectedTrade = value;
                    RaisePropertyChanged(LambdaExtensions.GetPropertyName(() => SelectedTrade));
                }
            }
        }
        #endregion
        #region 界面元素事件绑定
        public DelegateCommand SelectedTradeChangedCommand { get; set; }
        /// <summary>
        /// 高级搜索事件
        /// </summary>
        public void ButtonMenuItemClickCommandExecute()
        {
            // The advanced-search window is modal; its FilterCondition is read only after it
            // closes.
            var advancedSearchForHistory = new AdvancedSearchForHistory();
            advancedSearchForHistory.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            string filterCondition = string.Empty;
            // ShowDialog returns a nullable bool, so the search proceeds only on an explicit true;
            // cancelling or closing the window changes nothing.
            if (advancedSearchForHistory.ShowDialog() == true)
            {
                filterCondition = advancedSearchForHistory.FilterCondition;
                if (!string.IsNullOrWhiteSpace(filterCondition))
                {
                    // The query runs on a worker thread. Clearing both grids is sent to the UI
                    // dispatcher because those collections are bound to controls.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            MainWindow.ViewModel.SetWaitMessage("正在加载...");
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (TradeList != null) TradeList.Clear();
                                if (OrderList != null) OrderList.Clear();
                            }));
                            string strWhere = string.Empty;
                            var accountOfDB = MainWindow.ViewModel.ShopsBinding.ShoplistSelectedItem;
                            if (accountOfDB != null)
                            {
                                // On this path the WHERE text holds only the selected shop and the
                                // dialog's condition. The date range and the quick filter are not
                                // applied, and the left navigation count is not updated.
                                strWhere = strWhere + string.Format(" ShopId={0}", accountOfDB.ShopId);
                            }
                            strWhere = strWhere + filterCondition;

                            var localTradeList = OrderHistoryPageViewModel.bllTrade.GetModelList(strWhere);
                            ObservableCollection<TradeHistoryInfo> tradeCollection = new ObservableCollection<TradeHistoryInfo>(localTradeList);
                            // The result replaces the collection instead of refilling the cleared
                            // one, so the grid picks it up through the TradeList change
                            // notification.
                            TradeList = tradeCollection;
                            MainWindow.ViewModel.SetWaitMessage("");
                        }
                        catch (Exception ex)
                        {
                            // The wait message is cleared on both paths, so a failed query does
                            // not leave the busy message showing.
                            MainWindow.ViewModel.SetWaitMessage("");
                            log.Error("获取物流订单列表失败", ex);
                        }
                    });
                }
                else
                {
                    // An empty or whitespace-only condition falls back to the normal date-range
                    // query.
                    ReloadTrade();
                }
            }
        }
        /// <summary>
        /// 按条件查询历史物流订单
        /// </summary>
        private List<TradeHistoryInfo> GetHistoryTradeList()
        {
            // The ShopId clause is added only when InitTrade captured a shop, and InitTrade starts
            // this query only in that case.
            StringBuilder strWhere = new StringBuilder();
            if (_loginLocal != null)
            {
                strWhere.AppendFormat(" ShopId={0}", _loginLocal.ShopId);
            }
            // Each bound joins a calendar date with a time of day. For example, a FromDate of some
            // day plus a FromHouse of 14:37:52 gives that day at 14:37:00.
            DateTime oDate1 = new DateTime(this.FromDate.Year, this.FromDate.Month, this.FromDate.Day, FromHouse.Hour, FromHouse.Minute, 0);
            DateTime oDate2 = new DateTime(this.ToDate.Year, this.ToDate.Month, this.ToDate.Day, ToHouse.Hour, ToHouse.Minute, 0);
            // A trade matches when any one of its four timestamps lies inside the range, both ends
            // included. Both bounds are formatted as full date and time, down to the second.
            strWhere.AppendFormat(" and ((CreateTime>='{0}' and CreateTime<='{1}') or (PayTime>='{0}' and PayTime<='{1}') or (ConsignTime>='{0}' and ConsignTime<='{1}')  or (EndTime >='{0}' and EndTime <='{1}')) ", oDate1.ToString("yyyy-MM-dd HH:mm:ss"), oDate2.ToString("yyyy-MM-dd HH:mm:ss"));
            // Empty or whitespace-only filter text adds no condition. Otherwise the text is
            // trimmed and escaped before it is inserted.
            if (!string.IsNullOrWhiteSpace(FilterContent))
            {
                if (FilterListSelectedIndex.Equals(0))
                {
                    // An exact match on the trade number; index 0 is the first entry that
                    // InitFilterFromContext adds.
                    strWhere.AppendFormat(" and TradeNo='{0}'", EscapeSqlValue(FilterContent.Trim()));
                }
                else
                {
                    // A substring match on the buyer field, used for every index other than 0.
                    strWhere.AppendFormat(" and BuyerIdent like '%{0}%'", EscapeSqlValue(FilterContent.Trim()));
                }
            }
            return bllTrade.GetModelList(strWhere.ToString());
        }

        /// <summary>
        /// 转义查询条件中的字符串值
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // Backslashes are doubled and single quotes are doubled. For example, a'b\c becomes
            // a''b\\c. The two replacements do not affect each other's output, so their order does
            // not change the result.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 初始化快递单列表
        /// </summary>
        public void InitDly()
        {
            // Each call builds a new list, so repeated Init calls do not duplicate entries. Only
            // the dly_name column of each row is kept, in row order.
            DataTable dt = bllDly.GetList(false);
            DlyFormList = new ObservableCollection<string>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string str = dt.Rows[i]["dly_name"].ToString();
                DlyFormList.Add(str);
            }
        }
        #region 事件绑定
        #region 过滤面板绑定事件区
        /// <summary>
        /// 过滤条件绑定
        /// </summary>
        private void InitFilterFromContext()
        {
            // The order of these two entries matters, because GetHistoryTradeList maps index 0 to
            // the trade-number query and any other index to the buyer query.
            string[] s = new string[2];
            s[0] = "按订单编号查询";
            s[1] = "按买家昵称查询";
            FilterList = new ObservableCollection<string>(s);
        }
        /// <summary>
        /// 搜索并加载数据
        /// </summary>
        private void RefreshData()
        {   
            // The toolbar button, the filter button, shop changes and navigation changes all end
            // up here.
            InitTrade();
        }
        #endregion
        /// <summary>
        /// 高级查询条件为空时重新加载数据
        /// </summary>
        private void ReloadTrade()
        {
            InitTrade();
        }
        /// <summary>
        /// 商城切换事件
        /// </summary>
        public void ShopListChange()
        {
            RefreshData();
        }

        /// <summary>
        /// 左侧导航切换事件
        /// </summary>
        public void LeftNavItemChange()
        {
            RefreshData();
        }
        /// <summary>
        /// 刷新数据命令
        /// </summary>
        private void InitTrade()
        {   
            // The selected shop is stored first because the query built inside the task reads
            // _loginLocal. When no shop is selected, nothing is queried and TradeList keeps its
            // current contents.
            _loginLocal = MainWindow.ViewModel.ShopsBinding.ShoplistSelectedItem;
            if (_loginLocal != null)
            {
                var leftNavItem = MainWindow.ViewModel.SelectedLeftNavItem;
                // When the left navigation has exactly one top-level item with no children, that
                // item receives the count, in place of the current selection.
                if (MainWindow.ViewModel.LeftNav != null && MainWindow.ViewModel.LeftNav.NavList.Count == 1)
                {
                    if (MainWindow.ViewModel.LeftNav.NavList[0].NavList.Count == 0)
                    {
                        leftNavItem = MainWindow.ViewModel.LeftNav.NavList[0];
                    }
                }
                // The navigation item is captured before the task starts, so the count goes to the
                // item that was current when the reload was requested.
                Action action = null;
                try
                {
                    if (action == null)
                        action = new Action(() =>
                        {
                            try
                            {
                                MainWindow.ViewModel.SetWaitMessage("正在进行查询...");
                                TradeList = new ObservableCollection<TradeHistoryInfo>(GetHistoryTradeList());
                                if (leftNavItem != null)
                                {
                                    // The count written here is the number of rows returned by
                                    // this query.
                                    leftNavItem.TradeCount = TradeList.Count;
                                }
                                MainWindow.ViewModel.SetWaitMessage("");
                            }
                            catch (Exception taskEx)
                            {
                                MainWindow.ViewModel.SetWaitMessage("");
                                log.Error("获取物流订单列表失败", taskEx);
                            }
                        });
                    // Starting the task returns at once, and TradeList is replaced later from the
                    // worker thread. Callers cannot assume the list is loaded when InitTrade
                    // returns.
                    new Task(action).Start();
                }
                catch (Exception ex)
                {
                    // This outer catch covers only building and starting the task; failures inside
                    // the query are caught and logged within the action itself.
                    log.Error("获取物流订单列表失败", ex);
                }
            }
        }
    
        /// <summary>
        /// 删除选择去前面的高亮显示内容
        /// </summary>
        public void DeleteHighlightTrade()
        {
        }
        /// <summary>
        /// 编辑单根数据
        /// </summary>
        public void EditTrade()
        {
        }
        /// <summary>
        /// 删除选中的物流单
        /// </summary>
        public void DeleteCheckedTrade()
        {
        }

        /// <summary>
        /// 快捷菜单点击
        /// </summary>
        public void CheckedTrade(GridViewMenuId id)
        {
        }

        /// <summary>
        /// 筛选面板单据查询按钮被点击
        /// </summary>
        public DelegateCommand RefreshDataCommand { get; set; }

        /// <summary>
        /// 加载当前选中物流订单的子订单
        /// </summary>
        private void LoadOrderList()
        {
            // A new collection is assigned in both branches. With no selection, the sub-order grid
            // is emptied instead of keeping the previous trade's lines.
            if (SelectedTrade != null)
            {
                OrderList = new ObservableCollection<OrderHistoryInfo>(bllOrder.GetModelList(string.Format("HisTradeId={0}", SelectedTrade.HisTradeId)));
            }
            else
            {
                OrderList = new ObservableCollection<OrderHistoryInfo>();
            }
        }

        /// <summary>
        /// 时段分析
        /// </summary>
        private void ShowAnalysePeriod()
        {
            // Each analysis command reads the current shop again, overwriting _loginLocal, and
            // opens a non-modal window for that ShopId. Nothing opens when no shop is selected.
            _loginLocal = MainWindow.ViewModel.ShopsBinding.ShoplistSelectedItem;
            if (_loginLocal != null)
            {
                Zenmetra.Views.AnalysePeriod analysePeriod = new Zenmetra.Views.AnalysePeriod(_loginLocal.ShopId);
                analysePeriod.Show();
            }
        }

        /// <summary>
        /// 按天分析
        /// </summary>
        private void ShowAnalyseByDay()
        {
            _loginLocal = MainWindow.ViewModel.ShopsBinding.ShoplistSelectedItem;
            if (_loginLocal != null)
            {
                Zenmetra.Views.AnalyseByDay analyseByDay = new Zenmetra.Views.AnalyseByDay(_loginLocal.ShopId);
                analyseByDay.Show();
            }
        }

        /// <summary>
        /// 区域
        /// </summary>
        private void ShowAnalyseArea()
        {
            _loginLocal = MainWindow.ViewModel.ShopsBinding.ShoplistSelectedItem;
            if (_loginLocal != null)
            {
                Zenmetra.Views.AnalyseArea analyseArea = new Zenmetra.Views.AnalyseArea(_loginLocal.ShopId);
                analyseArea.Show();
            }
        }

        /// <summary>
        /// 物流商：物流公司
        /// </summary>
        private void ShowAnalyseByExpressCompany()
        {
            _loginLocal = MainWindow.ViewModel.ShopsBinding.ShoplistSelectedItem;
            if (_loginLocal != null)
            {
                Zenmetra.Views.AnalyseByExpressCompany analyeByExpCompany = new Zenmetra.Views.AnalyseByExpressCompany(_loginLocal.ShopId);
                analyeByExpCompany.Show();
            }
        }
        #endregion
        #region 快捷菜单绑定区
        public DelegateCommand DataAnalysisCommand { get; set; }
        public DelegateCommand OperationalAnalysisCommand { get; set; }
        public DelegateCommand RegionalStatisticsCommand { get; set; }
        public DelegateCommand DlyStatisticsCommand { get; set; }
        public DelegateCommand FreePrintCommand { get; set; }
        public DelegateCommand ButtonMenuItemClickCommand { get; set; }

        public OrderHistoryPageViewModel()
        {
            // The refresh button and the filter button share RefreshData, so both run the same
            // date-range query.
            SelectedTradeChangedCommand = new DelegateCommand(LoadOrderList);
            RefreshDataCommand = new DelegateCommand(RefreshData);
            FilterButtonClickCommand = new DelegateCommand(RefreshData);
            DataAnalysisCommand = new DelegateCommand(ShowAnalysePeriod);
            OperationalAnalysisCommand = new DelegateCommand(ShowAnalyseByDay);
            RegionalStatisticsCommand = new DelegateCommand(ShowAnalyseArea);
            DlyStatisticsCommand = new DelegateCommand(ShowAnalyseByExpressCompany);
            // The FreePrint menu entry runs the import of checked trades.
            FreePrintCommand = new DelegateCommand(ImportCheckedTrade);
            ButtonMenuItemClickCommand = new DelegateCommand(ButtonMenuItemClickCommandExecute);
        }
        #endregion
        #region 筛选列表项绑定
        private void ImportCheckedTrade()
        {
            // HistoryTrade must already be assigned by the view. The checked rows are copied into
            // a new list before they are passed to the import dialog.
            var checkedList = new List<TradeHistoryInfo>(HistoryTrade.Ext_GetSelectedChecked<TradeHistoryInfo>(false));
            if (checkedList.Count == 0)
            {
                MessageBoxHelper.ShowMessage("必须选择至少一条要导入的物流订单");
            }
            else
            {
                TradeImportProcess process = new TradeImportProcess(checkedList);
                process.ShowDialog();
            }
        }

        /// <summary>
        /// 初始化列设置
        /// </summary>
        public void LoadColumns()
        {
            // Must run after the view assigns both grid properties. Each helper receives its grid
            // and a distinct name string.
            _historyTradeColumns = new ListColumnsHelper(HistoryTrade, "HistoryTrade");
            _subHistoryTradeColumns = new ListColumnsHelper(SubHistoryTrade, "SubHistoryTrade");
        }

        /// <summary>
        /// 保存列设置
        /// </summary>
        public void SaveColumns()
        {
            // Depends on LoadColumns having run first, because it uses the two helpers that
            // LoadColumns creates.
            _historyTradeColumns.SaveLayout();
            _subHistoryTradeColumns.SaveLayout();
        }
        #endregion
        #region 绑界面事件
        private GridControl _subHistoryTrade;
        /// <summary>
        /// 子订单表格
        /// </summary>
        public GridControl SubHistoryTrade
        {
            // The view assigns this grid; only LoadColumns reads it, to build the sub-order column
            // helper.
            private get { return _subHistoryTrade; }
            set
            {
                _subHistoryTrade = value;
            }
        }
        /// <summary>
        /// 数据表格控制帮助类型，主要用于保存列宽
        /// </summary>
        public Zenmetra.Helper.ListColumnsHelper _historyTradeColumns { get; set; }
        public Zenmetra.Helper.ListColumnsHelper _subHistoryTradeColumns { get; set; }
        #endregion
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // Sets the default range from one month ago up to now, with the seconds dropped from
            // both times.
            ToDate = System.DateTime.Now;
            // Formatting with a literal :00 and parsing the result back drops the seconds. For
            // example, a time of 14:37:52 becomes 14:37:00.
            ToHouse = DateTime.Parse(ToDate.ToString("yyyy-MM-dd HH:mm:00"));
            // AddMonths clamps to the last valid day of the earlier month, so the 31st of a month
            // can become the 30th or an earlier day.
            FromDate = ToDate.AddMonths(-1);
            FromHouse = DateTime.Parse(FromDate.ToString("yyyy-MM-dd HH:mm:00"));
            // Only the lookup lists are filled here; trades are loaded later, through RefreshData
            // or a shop or navigation change.
            InitFilterFromContext();
            InitDly();

        }
        #endregion

    }
}
