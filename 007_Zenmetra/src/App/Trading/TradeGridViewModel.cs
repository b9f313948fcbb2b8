/*
 * Holds the state behind a trade grid screen: per-region province name lists, check-box flags for
 * the area and other filters, nullable deleted and all-paid flags, DevExpress command properties,
 * two grid controls, column helpers and the trade lists. The view side supplies the commands, grid
 * controls and column helpers through setters, and this class reads them back through getters that
 * add no logic. The trade table view is taken from the trade grid on first request and cached from
 * then on. Each trade list creates an empty collection on first read and raises a change
 * notification only when a different instance is assigned.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Xpf.Grid;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.Models;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;

namespace App.Trading
{
    internal partial class TradeGridViewModel : Zenmetra.ViewModels.ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor
    {
        private static readonly log4net.ILog logger;
        private static readonly Zenmetra.BLL.Trade tradeService;
        private static readonly object orderService;
        private static readonly object packageService;
        private static readonly object opLogService;

        private List<AppConfigInfo> appConfigs;
        // The provinces of each region box (AreaType), matched by name against the province boxes.
        private object 江浙沪 = new string[] { "江苏", "浙江", "上海" };
        private object 华东 = new string[] { "山东", "江苏", "安徽", "浙江", "福建", "上海", "江西" };
        private object 华北 = new string[] { "北京", "天津", "河北", "山西", "内蒙古" };
        private object 华中 = new string[] { "河南", "湖北", "湖南" };
        private object 华南 = new string[] { "广东", "广西", "海南" };
        private object 东北 = new string[] { "辽宁", "吉林", "黑龙江" };

        /// <summary>
        /// The region arrays are typed as object, so any code that reads them as name lists has to
        /// cast them back to string[]. The regions overlap rather than split the provinces: all
        /// three names in the first array appear again in the second, so a province can belong to
        /// more than one checked region.
        /// </summary>
        private object 西北 = new string[] { "陕西", "甘肃", "青海", "宁夏", "新疆" };

        private object 西南 = new string[] { "重庆", "四川", "贵州", "云南", "西藏" };

        private object 港澳台 = new string[] { "香港", "澳门", "台湾" };

        private ButtonId selectedButton;
        private ObservableCollection<TradeInfo> tradeItems;
        private ObservableCollection<TradeInfo> noFilterTradeItems;
        private object selectedTradeValue;
        private ObservableCollection<OrderInfo> orderItems;
        private ObservableCollection<OpLogInfo> opLogItems;
        private object receiverAddress;
        private object deleteHighlightText;
        private object deleteCheckedText;
        private ObservableCollection<ValueTextItem> checkedFilterList;
        private List<object> selectedCheckedFilters;
        private ObservableCollection<CheckBoxData> areaInfo;
        private bool areaFilterChecked;
        /// <summary>
        /// Nine region flags follow, the same count and order as the nine region arrays above,
        /// ending with hongKongMacauTaiwanChecked.
        /// </summary>
        private bool jiangZheHuChecked;
        private bool eastChinaChecked;
        private bool northChinaChecked;
        private bool centralChinaChecked;
        private bool southChinaChecked;
        private bool northeastChinaChecked;
        private bool northwestChinaChecked;
        private bool southwestChinaChecked;
        private bool hongKongMacauTaiwanChecked;
        private bool countyChecked;
        private bool townshipChecked;
        private bool villageChecked;
        private bool townChecked;
        private bool invertSelectionChecked;
        private List<string> selectedStateNameFilters;
        private List<string> sellers;
        private ObservableCollection<ImageComboBoxItem> colorInfo;
        private ObservableCollection<ImageComboBoxItem> flagItems;
        private object selectedColor;
        private object selectedSellerFlag;
        private List<ValueTextItem> issueStatusList;
        private int selectedIssueStatus;
        private object lastCellKey;
        private bool popupIsOpen;
        private bool syncDeliveryAddrIsEnabled;
        private Visibility auditVisibility;
        private Visibility unauditVisibility;
        private bool areaFilterIsOpen;
        private Visibility allPaidTradeVisibility;
        /// <summary>
        /// These two flags are nullable, so a three-state check box can leave them null; the
        /// IsDeletedFilterOn and IsAllPaidFilterOn helpers below decide how null is read.
        /// </summary>
        private bool? allPaidTradeChecked;
        private bool? isDeletedChecked;
        private Visibility completelyRemoveVisibility;
        private Visibility createPackageVisibility;
        private Visibility ignoreIssueVisibility;
        private bool issueStatusVisible;
        private ListColumnsHelper tradeColumns;
        private ListColumnsHelper detailColumns;

        private DevExpress.Mvvm.DelegateCommand<Zenmetra.ViewModels.ButtonId> buttonMenuItemClickCmd;
        private DevExpress.Mvvm.DelegateCommand editTradeCmd;
        private DevExpress.Mvvm.DelegateCommand deleteHighlightTradeCmd;
        private DevExpress.Mvvm.DelegateCommand deleteCheckedTradeCmd;
        private DevExpress.Mvvm.DelegateCommand printOneDlyCmd;
        private DevExpress.Mvvm.DelegateCommand<System.Windows.Controls.Primitives.ToggleButton> filterButtonClickCmd;
        private DevExpress.Mvvm.DelegateCommand<DevExpress.Xpf.Editors.CheckEdit> areaStateCheckCmd;
        private DevExpress.Mvvm.DelegateCommand filterCheckedClickCmd;
        private DevExpress.Mvvm.DelegateCommand reloadAreaCmd;
        private DevExpress.Mvvm.DelegateCommand areaFilterCmd;
        private DevExpress.Mvvm.DelegateCommand startAreaFilterCmd;
        private DevExpress.Mvvm.DelegateCommand cancelAreaFilterCmd;
        private DevExpress.Mvvm.DelegateCommand<object> colorMarkCmd;
        private DevExpress.Mvvm.DelegateCommand<object> sellerFlagCmd;
        private DevExpress.Mvvm.DelegateCommand<Zenmetra.ViewModels.SelSameType> buttonSameFlagCmd;
        private DevExpress.Mvvm.DelegateCommand lookTradeItemCmd;
        private DevExpress.Mvvm.DelegateCommand exportBuyerIdCmd;
        private DevExpress.Mvvm.DelegateCommand selectedTradeChangedCmd;
        private DevExpress.Mvvm.DelegateCommand contactImCmd;
        private DevExpress.Mvvm.DelegateCommand refreshDataCmd;

        private DevExpress.Xpf.Grid.GridControl gridTrade;
        private DevExpress.Xpf.Grid.GridControl tradeDetailGrid;

        /// <summary>
        /// The column helpers are exposed through plain get and set methods with no change
        /// notification; whatever was stored last is returned, and null until a setter has been
        /// called.
        /// </summary>
        public ListColumnsHelper GetTradeColumns()
        {
            return tradeColumns;
        }

        public void SetTradeColumns(ListColumnsHelper columns)
        {
            tradeColumns = columns;
        }

        public ListColumnsHelper GetDetailColumns()
        {
            return detailColumns;
        }

        public void SetDetailColumns(ListColumnsHelper columns)
        {
            detailColumns = columns;
        }

        /// <summary>
        /// Only an explicit true counts as on, so an indeterminate (null) box is treated the same
        /// as an unchecked one.
        /// </summary>
        private bool IsDeletedFilterOn()
        {
            bool? deleted = IsDeletedChecked;
            return deleted == true;
        }

        /// <summary>
        /// Both conditions must hold. For example, AllPaidTradeChecked = true with
        /// AllPaidTradeVisibility = Collapsed returns false, so a box that is hidden never turns
        /// the filter on even if it was left checked.
        /// </summary>
        private bool IsAllPaidFilterOn()
        {
            bool? allPaid = AllPaidTradeChecked;
            return allPaid == true && AllPaidTradeVisibility == Visibility.Visible;
        }

        /// <summary>
        /// Each command property is a bare field pair with no PropertyChanged call, so a binding
        /// that has already read one of these properties does not see a command assigned to it
        /// afterwards.
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<Zenmetra.ViewModels.ButtonId> ButtonMenuItemClickCommand
        {
            get { return buttonMenuItemClickCmd; }
            set { buttonMenuItemClickCmd = value; }
        }
        public DevExpress.Mvvm.DelegateCommand EditTradeCommand
        {
            get { return editTradeCmd; }
            set { editTradeCmd = value; }
        }
        public DevExpress.Mvvm.DelegateCommand DeleteHighlightTradeCommand
        {
            get { return deleteHighlightTradeCmd; }
            set { deleteHighlightTradeCmd = value; }
        }
        public DevExpress.Mvvm.DelegateCommand DeleteCheckedTradeCommand
        {
            get { return deleteCheckedTradeCmd; }
            set { deleteCheckedTradeCmd = value; }
        }

        public DevExpress.Mvvm.DelegateCommand PrintOneDlyCommand
        {
            get { return printOneDlyCmd; }
            set { printOneDlyCmd = value; }
        }
        public DevExpress.Mvvm.DelegateCommand<System.Windows.Controls.Primitives.ToggleButton> FilterButtonClickCommand
        {
            get { return filterButtonClickCmd; }
            set { filterButtonClickCmd = value; }
        }

        public DevExpress.Mvvm.DelegateCommand<DevExpress.Xpf.Editors.CheckEdit> AreaStateCheckCommand
        {
            get { return areaStateCheckCmd; }
            set { areaStateCheckCmd = value; }
        }
        public DevExpress.Mvvm.DelegateCommand FilterCheckedClickCommand
        {
            get { return filterCheckedClickCmd; }
            set { filterCheckedClickCmd = value; }
        }

        /// <summary>
        /// Unlike the other commands, this one is reached through a get method and a set method
        /// rather than a property, so it cannot be named in a binding path the way the properties
        /// above can.
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand GetReloadAreaCommand()
        {
            return reloadAreaCmd;
        }

        public void SetReloadAreaCommand(DevExpress.Mvvm.DelegateCommand command)
        {
            reloadAreaCmd = command;
        }

        public DevExpress.Mvvm.DelegateCommand AreaFilterCommand
        {
            get { return areaFilterCmd; }
            set { areaFilterCmd = value; }
        }

        public DevExpress.Mvvm.DelegateCommand StartAreaFilterCommand
        {
            get { return startAreaFilterCmd; }
            set { startAreaFilterCmd = value; }
        }

        public DevExpress.Mvvm.DelegateCommand CancelAreaFilterCommand
        {
            get { return cancelAreaFilterCmd; }
            set { cancelAreaFilterCmd = value; }
        }
        public DevExpress.Mvvm.DelegateCommand<object> ColorMarkOnSelectedIndexChangedCommand
        {
            get { return colorMarkCmd; }
            set { colorMarkCmd = value; }
        }
        public DevExpress.Mvvm.DelegateCommand<object> SellerFlagOnSelectedIndexChangedCommand
        {
            get { return sellerFlagCmd; }
            set { sellerFlagCmd = value; }
        }
        public DevExpress.Mvvm.DelegateCommand<Zenmetra.ViewModels.SelSameType> ButtonSameFlagClickCommand
        {
            get { return buttonSameFlagCmd; }
            set { buttonSameFlagCmd = value; }
        }
        public DevExpress.Mvvm.DelegateCommand LookTradeItemCommand
        {
            get { return lookTradeItemCmd; }
            set { lookTradeItemCmd = value; }
        }

        public DevExpress.Mvvm.DelegateCommand ExportBuyerIDCommand
        {
            get { return exportBuyerIdCmd; }
            set { exportBuyerIdCmd = value; }
        }

        public DevExpress.Mvvm.DelegateCommand SelectedTradeChangedCommand
        {
            get { return selectedTradeChangedCmd; }
            set { selectedTradeChangedCmd = value; }
        }

        public DevExpress.Mvvm.DelegateCommand ContactIMClickCommand
        {
            get { return contactImCmd; }
            set { contactImCmd = value; }
        }

        public DevExpress.Mvvm.DelegateCommand RefreshDataCommand
        {
            get { return refreshDataCmd; }
            set { refreshDataCmd = value; }
        }

        public DevExpress.Xpf.Grid.GridControl GridTrade
        {
            // The getter is private, so the view can hand its grid controls in but only this class
            // reads them back; FindTradeTableView reads GridTrade to locate the table view.
            private get { return gridTrade; }
            set { gridTrade = value; }
        }
        public DevExpress.Xpf.Grid.GridControl TradeDetail
        {
            private get { return tradeDetailGrid; }
            set { tradeDetailGrid = value; }
        }

        private DevExpress.Xpf.Grid.TableView view
        {
            get;
            set;
        }
        /// <summary>
        /// The first call that gets a non-null result caches it in view, and later calls return the
        /// cache without looking at GridTrade again, so replacing GridTrade afterwards leaves the
        /// old table view in use. Because the result is cast directly to TableView, a non-null view
        /// of another type makes the cast throw instead of returning null.
        /// </summary>
        public DevExpress.Xpf.Grid.TableView FindTradeTableView()
        {
            if (view == null)
                view = (TableView)GetGridView(GridTrade);
            return view;
        }
        public ObservableCollection<TradeInfo> TradeList
        {
            // Reading the list before any assignment creates and stores an empty collection
            // without raising a notification, so callers never receive null here.
            get { return tradeItems ?? (tradeItems = new ObservableCollection<TradeInfo>()); }
            set
            {
                // This is a reference comparison, so assigning the same collection instance again
                // raises nothing; changes to the items inside it reach the grid through the
                // collection's own notifications, not through this setter.
                if (tradeItems != value)
                {
                    tradeItems = value;
                    base.RaisePropertyChanged("TradeList");
                }
            }
        }

        public ObservableCollection<TradeInfo> NoFilterTradeList
        {
            // Follows the same pattern as TradeList but with its own backing field and change
            // name, so the two lists stay separate instances unless one is assigned to both.
            get { return noFilterTradeItems ?? (noFilterTradeItems = new ObservableCollection<TradeInfo>()); }
            set
            {
                if (noFilterTradeItems != value)
                {
                    noFilterTradeItems = value;
                    base.RaisePropertyChanged("NoFilterTradeList");
                }
            }
        }
    }
}
