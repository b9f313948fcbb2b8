/*
 * Backs a trade screen by holding the selected trade, its order lines, print records and shop
 * filters as bindable properties, and by exposing DelegateCommand properties that the constructor
 * wires to handlers. Choosing a trade runs OrderDataRefresh, which reloads the order and
 * print-record lists from the business layer for that trade's number. The refresh command and the
 * shop-selection command share RefreshTrades, and print results come back through a
 * WebSocketController event subscribed at construction. The business-layer service objects are
 * static and shared by every instance, while TradeWorker and the socket controller belong to each
 * instance.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Controller;
using Zenmetra.Controller.PrintController;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public partial class ThreePlTradeViewModel : ZenmetraViewModel, ButtonCommands.IButtonMenuHandler, MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        /// <summary>
        /// The logger is named after the declaring type, found through reflection, so its entries
        /// are tagged with this view model's full type name.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly TradeAttr TradeAttributes = new TradeAttr();
        private static readonly Trade _TradeBll = new Trade();
        /// <summary>
        /// 是否发货
        /// </summary>
        private bool advanceFlag;
        /// <summary>
        /// The setter raises no PropertyChanged, so a bound view is not told when code changes this
        /// value.
        /// </summary>
        public bool IsAdvance
        {
            get { return advanceFlag; }
            set { advanceFlag = value; }
        }

        private Zenmetra.BLL.Trade TradeWorker;
        /// <summary>
        /// These static services are built once when the type is first used and are shared by all
        /// instances of the view model.
        /// </summary>
        private static readonly Order OrderService = new Order();
        private static readonly UserDlyForms userDlyFormsBll = new UserDlyForms();
        private static readonly DzmdDlyBillNo DelayBillNoService = new DzmdDlyBillNo();
        private static readonly PrintRecords PrintRecordService = new PrintRecords();
        private static readonly AppConfig AppSettingsService = new AppConfig();
        private WebSocketController PrintSocketController;
        private static int ActiveRequestCount = 0;
        private ObservableCollection<TradeInfo> Trades;

        private ObservableCollection<OrderInfo> OrderItems;
        public ObservableCollection<OrderInfo> OrderList
        {
            get { return OrderItems; }
            set
            {
                // The check compares references, so assigning a new collection rebinds the grid,
                // while reassigning the same instance raises nothing; adding or removing items is
                // announced by the ObservableCollection itself.
                if (OrderItems != value)
                {
                    OrderItems = value;
                    RaisePropertyChanged("OrderList");
                }
            }
        }

        //商铺选中索引
        private int SelectedRowIndex;
        public int SelectedIndex
        {
            get { return SelectedRowIndex; }
            set
            {
                if (SelectedRowIndex != value)
                {
                    SelectedRowIndex = value;
                    this.RaisePropertyChanged("SelectedIndex");
                }
            }
        }

        private ObservableCollection<PrintRecordsInfo> TradePrintRecords;
        public ObservableCollection<PrintRecordsInfo> TradePrintRecordList
        {
            get { return TradePrintRecords; }
            set
            {
                if (TradePrintRecords != value)
                {
                    TradePrintRecords = value;
                    RaisePropertyChanged("TradePrintRecordList");
                }
            }
        }

        private TradeInfo SelectedTradeInfo;
        public TradeInfo SelectedTrade
        {
            get { return SelectedTradeInfo; }
            set
            {
                if (SelectedTradeInfo != value)
                {
                    SelectedTradeInfo = value;
                    this.RaisePropertyChanged("SelectedTrade");
                }
            }
        }

        private GridControl tradeGrid;
        public GridControl GridTrade
        {
            // Only this class can read the grid back, and the view supplies it through the
            // constructor.
            private get { return tradeGrid; }
            set { tradeGrid = value; }
        }

        private DelegateCommand<GridControl> markedDeliveryCommand;
        /// <summary>
        /// 订单发货
        /// </summary>
        public DelegateCommand<GridControl> MarkedDeliveryCommand
        {
            get { return markedDeliveryCommand; }
            set { markedDeliveryCommand = value; }
        }
        private void OrderDataRefresh()
        {
            // Exceptions from either service call are logged and swallowed. If the order query
            // throws, neither list changes. If only the print-record query throws, OrderList
            // already shows the new trade while TradePrintRecordList keeps the old one.
            try
            {
                //清空数据
                if (SelectedTrade == null)
                {
                    // With no trade selected, both lists get empty collections rather than null,
                    // so the bound grids show no rows.
                    OrderList = new ObservableCollection<OrderInfo>();
                    TradePrintRecordList = new ObservableCollection<PrintRecordsInfo>();
                    return;
                }
                // An empty TradeNo returns without touching either list, so the previous trade's rows
                // stay visible.
                if (string.IsNullOrEmpty(SelectedTrade.TradeNo))
                    return;
                //重新载入数据
                OrderList = new ObservableCollection<OrderInfo>(OrderService.GetModelList(SelectedTrade.TradeNo));
                // Print records are looked up by the same trade number as the orders, so the two
                // lists always describe one trade after a successful reload.
                TradePrintRecordList = new ObservableCollection<PrintRecordsInfo>(PrintRecordService.GetModelByTradeNo(SelectedTrade.TradeNo));
            }
            catch (Exception ex) { logger.Error(string.Format("更新订单数据列表出现异常：{0}。", ex.Message), ex); }
        }
        private DelegateCommand refreshDataCommand;
        /// <summary>
        /// 刷新数据
        /// </summary>
        public DelegateCommand RefreshDataCommand
        {
            get { return refreshDataCommand; }
            set { refreshDataCommand = value; }
        }

        private DelegateCommand backOutCommand;
        /// <summary>
        /// 归还电子面单
        /// </summary>
        public DelegateCommand BackOutDzmdDlyBillNoCommand
        {
            get { return backOutCommand; }
            set { backOutCommand = value; }
        }

        private DelegateCommand selectedIndexCommand;
        /// <summary>
        /// 选择店铺列表变化
        /// </summary>
        public DelegateCommand SelectedIndexCommand
        {
            get { return selectedIndexCommand; }
            set { selectedIndexCommand = value; }
        }

        //声明按钮菜单点击命令
        private DelegateCommand<ButtonId> buttonMenuCommand;
        public DelegateCommand<ButtonId> ButtonMenuItemClickCommand
        {
            get { return buttonMenuCommand; }
            set { buttonMenuCommand = value; }
        }



        private DelegateCommand _SelectedTradeChangedCommand;
        /// <summary>
        /// 订单详情列表当前行变化
        /// </summary>
        public DelegateCommand SelectedTradeChangedCommand
        {
            get { return _SelectedTradeChangedCommand; }
            set { _SelectedTradeChangedCommand = value; }
        }

        private ObservableCollection<ValueTextItem> FilterItems;
        /// <summary>
        /// 当前已选择过滤项
        /// </summary>
        public ObservableCollection<ValueTextItem> CheckedFilterList
        {
            // The first read creates an empty list without raising PropertyChanged, so callers
            // never see null even before anything is assigned.
            get { return FilterItems ?? (FilterItems = new ObservableCollection<ValueTextItem>()); }
            set
            {
                if (FilterItems != value)
                {
                    FilterItems = value;
                    RaisePropertyChanged("CheckedFilterList");
                }
            }
        }

        /// <summary>
        /// The commands are created before RefreshShopListData runs, so a binding that fires during
        /// that first load already finds non-null command properties.
        /// </summary>
        public ThreePlTradeViewModel(GridControl gridTrade)
        {
            GridTrade = gridTrade;
            ShopsBinding = new ShoplistBindingViewModel();
            MarkedDeliveryCommand = new DelegateCommand<GridControl>(DeliverCheckedTrades);
            RefreshDataCommand = new DelegateCommand(RefreshTrades);
            // Changing the shop selection and pressing refresh both run RefreshTrades, so either
            // action reloads the trade list the same way.
            SelectedIndexCommand = new DelegateCommand(RefreshTrades);
            SelectedTradeChangedCommand = new DelegateCommand(OrderDataRefresh);
            ButtonMenuItemClickCommand = new DelegateCommand<ButtonId>(ButtonMenuItemClickCommandExecute);
            BackOutDzmdDlyBillNoCommand = new DelegateCommand(RunWithProgressWindow);
            TradeWorker = new Trade();
            PrintSocketController = new WebSocketController();
            // The handler is subscribed at construction, so print callbacks can arrive as soon as
            // the controller raises PrintEvent, even before the first data load finishes.
            PrintSocketController.PrintEvent += ArgusKitchenPrint_CallBackEvent;
            // The shop list loads last, after ShopsBinding and every command exist.
            RefreshShopListData();
        }

        private ShoplistBindingViewModel ShopsBindingModel;
        public ShoplistBindingViewModel ShopsBinding
        {
            get { return ShopsBindingModel; }
            set
            {
                if (ShopsBindingModel != value)
                {
                    ShopsBindingModel = value;
                    this.RaisePropertyChanged("ShopsBinding");
                }
            }
        }

        /// <summary>
        /// 是否回收站中的订单
        /// </summary>
        private bool isDeletedFlag;
        public bool IsDeletedList
        {
            get { return isDeletedFlag; }
            set { isDeletedFlag = value; }
        }

        /// <summary>
        /// Rewrites orderUrl in place through two ReadProperty calls unless the "SetParam"
        /// configuration yields a nonzero GetPrepaidDeposit result. In that case the caller's
        /// string comes back unchanged.
        /// </summary>
        private void ApplySetParams(ref string orderUrl)
        {
            string jsonText = ConfigAccess.AppConfigHelper.ReadConfigValue("SetParam");
            SetParamInfo setParamInfo = null;
            // A missing or empty "SetParam" value skips the deposit check entirely and goes
            // straight to the rewrite.
            if (!string.IsNullOrEmpty(jsonText))
            {
                setParamInfo = JsonConvert.DeserializeObject<SetParamInfo>(jsonText);
                // If GetPrepaidDeposit returns 5, the method returns here and orderUrl keeps its
                // incoming value. If it returns 0, control falls through to both ReadProperty
                // calls.
                if (GetPrepaidDeposit(setParamInfo) != 0)
                    return;
            }
            // ReadProperty's result is cast to string, and the second call takes the output of the
            // first, so the two rewrites apply in this order.
            orderUrl = (string)ReadProperty(orderUrl, "__ComplaintUrl__");
            orderUrl = (string)ReadProperty(orderUrl, "");
        }
    }
}
