/*
 * Holds the state behind a trade list screen: the grids and tree the view hands over, the trade,
 * order and record collections, the region, buy-count and date-range filter settings, and
 * visibility flags for toolbar items. Commands are exposed as plain properties so the view can
 * bind to them. The view passes in its tree and column helpers through the Get/Set pairs. Two
 * helpers reduce three-state checkbox values to plain booleans for filtering. The class is partial
 * and implements several listener and editor interfaces, so its other members can live in other
 * files of the same class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Zenmetra.Common.Models;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter
    {
        #region Variable

        /// <summary>
        /// Load and busy flags as plain fields; they raise no change notification on their own.
        /// </summary>
        private bool isLoaded;
        private bool isBusy;
        private object lastPropertyNode;
        /// <summary>
        /// The logger and the static readonly services below belong to the type, not to each
        /// instance. The language only lets them be assigned in a field initializer or a static
        /// constructor.
        /// </summary>
        private static readonly log4net.ILog logger;
        private static readonly Zenmetra.BLL.Trade tradeService;
        private static readonly Zenmetra.BLL.Order orderService;
        private static readonly object tbSkuDal;
        private static readonly object rulesService;
        private static readonly Zenmetra.BLL.AppConfig appConfigService;
        private static readonly object userDlyFormsService;
        private static readonly object dzmdDlyBillNoService;
        private static readonly object printRecordService;
        private static readonly object smartRecordsService;
        private static readonly object dzmdDlyBillNoGuidService;
        private static readonly object shopService;
        /// <summary>
        /// Unlike the static services, each view model creates its own trade filter service when it
        /// is constructed.
        /// </summary>
        private object tradeFilterService = new Zenmetra.BLL.TradeFilter();
        /// <summary>
        /// Holds the settings rows that were chosen, as AppConfigInfo objects.
        /// </summary>
        private List<AppConfigInfo> m_SettingsSelected;
        // The provinces of each region box (AreaType), matched by name against the province boxes.
        private object m_ChangJiang = new string[] { "江苏", "浙江", "上海" };
        /// <summary>
        /// Regions can share provinces: every entry in the array above also appears in this
        /// seven-entry array. Matching a province against several region boxes can therefore hit
        /// more than one box.
        /// </summary>
        private object m_HuaDong = new string[] { "山东", "江苏", "安徽", "浙江", "福建", "上海", "江西" };
        private object m_HuaBei = new string[] { "北京", "天津", "河北", "山西", "内蒙古" };
        private object m_HuaZhong = new string[] { "河南", "湖北", "湖南" };
        private object m_HuaNan = new string[] { "广东", "广西", "海南" };
        private object m_DongBei = new string[] { "辽宁", "吉林", "黑龙江" };
        private object m_XiBei = new string[] { "陕西", "甘肃", "青海", "宁夏", "新疆" };
        private object m_XiNan = new string[] { "重庆", "四川", "贵州", "云南", "西藏" };
        private object m_GangAoTai = new string[] { "香港", "澳门", "台湾" };
        /// <summary>
        /// Per-instance flags and the button that is active, kept as plain fields.
        /// </summary>
        private bool isHotPrintShipBill;
        private ButtonId activeButton;
        private bool smartShipOpenFlag;
        private object tradeGridView;
        private ObservableCollection<PropertyNodeItem> labelTreeNodes;
        private object popupReachableView;
        /// <summary>
        /// Two separate trade collections are kept. ObservableCollection raises its own add and
        /// remove events, so a bound grid follows changes to its contents.
        /// </summary>
        private ObservableCollection<TradeInfo> allTrades;
        private ObservableCollection<TradeInfo> noFilterTradeList;
        private object selectedTradeItem;
        /// <summary>
        /// Detail collections for the trade that is selected; each is observable so bound lists
        /// track edits to their contents.
        /// </summary>
        private ObservableCollection<OrderInfo> orderList;
        private ObservableCollection<PrintRecordsInfo> printRecords;
        private ObservableCollection<SmartRecordsInfo> smartRecords;
        private ObservableCollection<InvoiceInfo> invoiceInfos;
        private ObservableCollection<string> dlyFormList;
        private object receiverAddress;
        private ObservableCollection<ReachableInfo> reachableItems;
        private object thinkNoText;
        private object deleteHighlightText;
        private object deleteCheckedText;
        /// <summary>
        /// Filter choices shown in the list, with the chosen ones held in an untyped list beside
        /// it.
        /// </summary>
        private ObservableCollection<ValueTextItem> checkedFilterList;
        private List<object> selectedCheckedFilterList;
        private ObservableCollection<CheckBoxData> areaInfo;
        private bool areaFilterChecked;
        private bool tradeFilterChecked;
        /// <summary>
        /// One boolean per region box; each pairs with one of the province arrays above, from the
        /// three-entry array through the last one.
        /// </summary>
        private bool jiangZheHuChecked;
        private bool eastChinaChecked;
        private bool northChinaChecked;
        private bool centralChinaChecked;
        private bool southChinaChecked;
        private bool northeastChecked;
        private bool northwestChecked;
        private bool southwestChecked;
        private bool hongKongMacauTaiwanChecked;
        /// <summary>
        /// Flags for the county, township, village and town filter boxes, plus an invert option.
        /// </summary>
        private bool countyChecked;
        private bool townshipChecked;
        private bool villageChecked;
        private bool townChecked;
        private bool invertSelectionChecked;
        /// <summary>
        /// Names the region and place-level filters collect once boxes are ticked.
        /// </summary>
        private List<string> selectedStateNameFilterList;
        private List<string> selectedXianXiangCunFilterList;
        private bool buyTimesFilterChecked;
        /// <summary>
        /// Index of the buy-count type chosen, used with buyTimesFilterChecked.
        /// </summary>
        private int useTimesTypeSelectedIndex;
        /// <summary>
        /// Item sources for the color, flag, delivery and shipping combo boxes, with the chosen
        /// value of each held in the object fields that follow.
        /// </summary>
        private ObservableCollection<ImageComboBoxItem> colorItems;
        private ObservableCollection<ImageComboBoxItem> flagItems;
        private ObservableCollection<ImageComboBoxItem> dlyItems;
        private ObservableCollection<ImageComboBoxItem> shipItems;
        private ObservableCollection<ImageComboBoxItem> shipStatuItems;
        private object selectedColor;
        private object selectedSellerFlagValue;
        private object selectedDlyInfo;
        private object selectedShipInfo;
        private object selectedShipStatuInfo;
        /// <summary>
        /// The date range comes in pairs: each end has a value plus the minimum and maximum it may
        /// take.
        /// </summary>
        private DateTime fromDate;
        private DateTime fromDateMaxValue;
        private DateTime fromDateMinValue;
        private DateTime toDateValue;
        private DateTime toDateMaxValue;
        private DateTime toDateMinValue;
        private object flagMemoSaveCaption;
        private static readonly object invoiceSettingService;
        private object pendingRefresh;
        private bool IsDeliveryPrinted;
        private bool printFocusedRowOnly;
        /// <summary>
        /// Static, so one value is shared by every instance of this view model.
        /// </summary>
        private static int initState;
        private object webSocketController;
        private static object jdAreaService;
        /// <summary>
        /// Created empty in the constructor, so it is not null after construction.
        /// </summary>
        private Dictionary<string, string> columnLabels;
        private bool cellEditPending;
        private object lastCellKey;
        private bool popupIsOpen;
        private bool syncDeliveryAddrIsEnabled;
        /// <summary>
        /// Visibility fields decide whether each toolbar item is shown, collapsed or hidden.
        /// </summary>
        private Visibility markDeliveryVisibility;
        private Visibility noPayVisibility;
        private Visibility delayDeliveryVisibility;
        private Visibility tradeComplateVisibility;
        private Visibility sendMsgVisibility;
        private Visibility msgRechargeVisibility;
        private Visibility dlyMsgVisibility;
        private Visibility otherVisibility;
        private Visibility dlyBillNoCancelVisibility;
        private Visibility deliveryResendVisibility;
        private Visibility printVisibility;
        private Visibility smartwlAssistantVisibility;
        private Visibility logisticDetectVisibility;
        private Visibility thinkNoVisibility;
        private bool areaFilterIsOpen;
        private bool tradeFilterIsOpen;
        private bool buyTimesFilterIsOpen;
        private Visibility allPaidTradeVisibility;
        /// <summary>
        /// Nullable bools hold three-state checkbox values; the Resolve helpers turn null into
        /// false.
        /// </summary>
        private Nullable<bool> allPaidTradeChecked;
        private Nullable<bool> deletedCheckState;
        private Visibility completelyRemoveVisibility;
        private Visibility btnChooseDateVisibility;
        private bool chooseDateIsOpen;
        private int chooseDateSelectedIndex;
        private bool clearDlyBillNoIsEnabled;
        private Visibility dropDlyBillNoVisibility;
        private Visibility importDlyBillNoVisibility;
        private object editTradeHeaderValue;
        private TreeView tradeTree;
        private ListColumnsHelper tradeColumnsHelper;
        private ListColumnsHelper shipColumnsHelper;
        private DelegateCommand smartShipMessageCommand;
        /// <summary>
        /// The generic commands take a typed parameter such as a ButtonId, GridControl or MenuId
        /// from the binding.
        /// </summary>
        private DelegateCommand<ButtonId> buttonMenuItemClickCommand;
        private DelegateCommand editTradeCommand;
        private DelegateCommand deleteHighlightTradeCommand;
        private DelegateCommand deleteCheckedTradeCommand;
        private DelegateCommand syncDeliveryAddrCommand;
        private DelegateCommand<GridControl> gridSelectionCommand;
        private DelegateCommand<GridControl> smartShipCommand;
        private DelegateCommand refreshDeliveryCommand;
        private DelegateCommand<GridControl> gridRowActionCommand;
        private DelegateCommand<GridControl> markedDeliveryCommand;
        private DelegateCommand<GridControl> markedDeliveryForAdvanceCommand;
        private DelegateCommand backOutDlyBillNoCommand;
        private DelegateCommand backOutJdDlyBillNoCommand;
        private DelegateCommand clearDlyBillNoCommand;
        private DelegateCommand exportDeliveryCommand;
        private DelegateCommand printOneDlyCommand;
        private DelegateCommand freePrintCommand;
        private DelegateCommand auxiliaryCommand;
        private DelegateCommand<TradeFilterMenu> tradeFilterMenuCommand;
        private DelegateCommand printOneShipBillCommand;
        private DelegateCommand<ToggleButton> filterButtonClickCommand;
        private DelegateCommand<CheckEdit> areaStateCheckCommand;
        private DelegateCommand filterCheckedClickCommand;
        private DelegateCommand reachableDescClickCommand;
        private DelegateCommand resetFilterCommand;
        private DelegateCommand areaFilterCommand;
        private DelegateCommand tradeFilterCommand;
        private DelegateCommand startAreaFilterCommand;
        private DelegateCommand cancelAreaFilterCommand;
        private DelegateCommand buyTimesFilterCommand;
        private DelegateCommand startBuyTimesFilterCommand;
        private DelegateCommand extraActionCommand;
        private DelegateCommand<object> colorMarkOnSelectedIndexChangedCommand;
        private DelegateCommand<object> sellerFlagOnSelectedIndexChangedCommand;
        private DelegateCommand<object> shipmentStatusChangedCommand;
        private DelegateCommand<object> itemSelectionChangedCommand;
        private DelegateCommand<object> batchActionCommand;
        private DelegateCommand<MenuId> menuItemClickCommand;
        private DelegateCommand<SelSameType> buttonSameFlagClickCommand;
        private DelegateCommand lookTradeItemCommand;
        private DelegateCommand exportBuyerIDCommand;
        private DelegateCommand exportWaybillNoCommand;
        private DelegateCommand learnRulesCommand;
        private DelegateCommand<string> goodsDetialCommand;
        private DelegateCommand<string> openUrlCommand;
        private DelegateCommand refreshStatusCommand;
        private DelegateCommand<object> selectedTradeChangedCommand;
        private DelegateCommand contactIMClickCommand;
        private DelegateCommand refreshDataCommand;
        private DelegateCommand<MainWindowStyleId> changeWindowStyleCommand;
        private DelegateCommand saveFilterCommand;
        private DelegateCommand loadFilterCommand;
        private DelegateCommand clearColumnsFilterCommand;
        /// <summary>
        /// Grid controls with no access modifier, which makes them private by default.
        /// </summary>
        GridControl gridTrade;
        GridControl tradeDetailGrid;
        GridControl popupReachableGrid;

        #endregion

        /// <summary>
        /// Creates the empty column-label map first and then calls InitializeCommands. The command
        /// properties return whatever their fields hold, which stays null until something assigns
        /// them.
        /// </summary>
        public TradeListViewModel()
        {
            columnLabels = new Dictionary<string, string>();
            InitializeCommands();
        }

        #region SomeControl

        /// <summary>
        /// Getters return whatever the matching setter last stored, or null if the view never
        /// supplied one.
        /// </summary>
        public TreeView GetTradeTree() { return tradeTree; }

        public void SetTradeTree(TreeView c) { tradeTree = c; }

        /// <summary>
        /// The trade and ship column helpers are stored in separate fields, so setting one leaves
        /// the other unchanged.
        /// </summary>
        public ListColumnsHelper GetTradeColumns() { return tradeColumnsHelper; }

        public void SetTradeColumns(ListColumnsHelper c) { tradeColumnsHelper = c; }

        public ListColumnsHelper GetShipColumns() { return shipColumnsHelper; }

        public void SetShipColumns(ListColumnsHelper c) { shipColumnsHelper = c; }
        #endregion

        #region Commands

        //--------------Commands----------------------------

        public DelegateCommand SmartShipMessageCommand
        {
            // Plain get and set with no change notification. A command swapped in after binding
            // will not reach controls already bound.
            get { return this.smartShipMessageCommand; }
            set { this.smartShipMessageCommand = value; }
        }

        /// <summary>
        /// Raises a change notification only when the value actually differs. Setting true twice
        /// raises it once.
        /// </summary>
        public bool IsSmartShipOpen
        {
            get
            {
                return this.smartShipOpenFlag;
            }
            set
            {
                if (this.smartShipOpenFlag != value)
                {
                    this.smartShipOpenFlag = value;
                    // The property name passed on is looked up through GetResourceText with a
                    // numeric id, not written as a literal.
                    RaisePropertyChangedByName(this, GetResourceText(262618));
                }
            }
        }

        /// <summary>
        /// Returns true only for a definite true. Null gives false because GetValueOrDefault falls
        /// back to false, and false gives false.
        /// </summary>
        private bool ResolveDeletedChecked()
        {
            Nullable<bool> deleted = IsDeletedChecked;
            return deleted.GetValueOrDefault() && deleted.HasValue;
        }

        /// <summary>
        /// True only when the box is checked and also shown. If AllPaidTradeVisibility is
        /// Collapsed, a stored true still gives false, so a hidden box has no effect.
        /// </summary>
        private bool ResolveAllPaidChecked()
        {
            Nullable<bool> allPaid = AllPaidTradeChecked;
            return allPaid.GetValueOrDefault() && allPaid.HasValue && AllPaidTradeVisibility == Visibility.Visible;
        }

        /// <summary>
        /// 主窗体上的吊起界面菜单项按钮的命令
        /// </summary>
        public DelegateCommand<ButtonId> ButtonMenuItemClickCommand
        {
            // Same plain pattern as the other command properties, with no notification on set.
            get { return this.buttonMenuItemClickCommand; }
            set { this.buttonMenuItemClickCommand = value; }
        }

        /// <summary>
        /// 修改订单命令
        /// </summary>
        public DelegateCommand EditTradeCommand
        {
            // Plain accessor for the edit command.
            get { return this.editTradeCommand; }
            set { this.editTradeCommand = value; }
        }

        /// <summary>
        /// 删除高亮订单命令
        /// </summary>
        public DelegateCommand DeleteHighlightTradeCommand
        {
            // Plain accessor for the highlighted-trade delete command.
            get { return this.deleteHighlightTradeCommand; }
            set { this.deleteHighlightTradeCommand = value; }
        }

        /// <summary>
        /// 删除选中表格的订单,不是高亮
        /// </summary>
        public DelegateCommand DeleteCheckedTradeCommand
        {
            // Plain accessor for the checked-rows delete command, separate from the highlighted
            // one.
            get { return this.deleteCheckedTradeCommand; }
            set { this.deleteCheckedTradeCommand = value; }
        }

        #endregion
    }
}
