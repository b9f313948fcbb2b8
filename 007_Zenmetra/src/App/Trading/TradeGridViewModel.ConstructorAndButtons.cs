/*
 * View model for the trade grid that holds the filter selections and combo-box sources the view
 * binds to, wires the view's commands, and routes toolbar button clicks to their handlers. The
 * constructor creates the issue status list and every command object; LoadLookups later fills the
 * lists, subscribes grid events, loads areas and sets up columns for GridTrade and TradeDetail.
 * Changing the selected trade reloads its order lines and operation log. Editing opens a batch
 * dialog or a single-trade dialog, depending on how many rows are highlighted.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using ComboBoxSources;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.Views;
using Zenmetra.ViewModels.TradeEditing;

namespace App.Trading
{
    internal partial class TradeGridViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor
    {
        /// <summary>
        /// Backing field for SelectedXianXiangCunFilters; it stays null until the getter is first
        /// read.
        /// </summary>
        private List<string> selectedXianXiangCunFilters;
        #region 反选IsChecked
        /// <summary>
        /// 反选IsChecked
        /// </summary>
        public bool 反选IsChecked
        {
            get
            {
                return invertSelectionChecked;
            }
            set
            {
                // Raises a change notification only when the value actually differs, so setting
                // the same flag twice notifies once.
                if (invertSelectionChecked != value)
                {
                    invertSelectionChecked = value;
                    base.RaisePropertyChanged("反选IsChecked");
                }
            }
        }

        /// <summary>
        /// The getter creates an empty list on first read, so bound code never gets null. The
        /// setter compares references, so adding to or removing from the returned list raises no
        /// notification; only assigning a different list instance does.
        /// </summary>
        public List<string> SelectedStateNameFilters
        {
            get
            {
                // Lazy creation means a list set to null through the setter is replaced by a fresh
                // empty list on the next read.
                if (selectedStateNameFilters == null)
                {
                    selectedStateNameFilters = new List<string>();
                }
                return selectedStateNameFilters;
            }
            set
            {
                if (selectedStateNameFilters != value)
                {
                    selectedStateNameFilters = value;
                    base.RaisePropertyChanged("SelectedStateNameFilters");
                }
            }
        }

        /// <summary>
        /// Follows the same lazy-create and reference-compare rules as SelectedStateNameFilters:
        /// editing the list in place does not notify bindings.
        /// </summary>
        public List<string> SelectedXianXiangCunFilters
        {
            get
            {
                if (selectedXianXiangCunFilters == null)
                {
                    selectedXianXiangCunFilters = new List<string>();
                }
                return selectedXianXiangCunFilters;
            }
            set
            {
                if (selectedXianXiangCunFilters != value)
                {
                    selectedXianXiangCunFilters = value;
                    base.RaisePropertyChanged("SelectedXianXiangCunFilters");
                }
            }
        }
        #endregion
        #region ColorInfo
        /// <summary>
        /// 颜色集合
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> ColorInfo
        {
            get
            {
                return colorInfo;
            }
            set
            {
                if (colorInfo != value)
                {
                    colorInfo = value;
                    base.RaisePropertyChanged("ColorInfo");
                }
            }
        }
        #endregion
        #region FlagInfo
        /// <summary>
        /// 淘宝旗集合
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> FlagInfo
        {
            get
            {
                return flagItems;
            }
            set
            {
                // Reference comparison: a different collection with the same items still notifies,
                // and the same instance assigned again does not.
                if (flagItems != value)
                {
                    flagItems = value;
                    base.RaisePropertyChanged("FlagInfo");
                }
            }
        }
        #endregion
        #region SelectedColor
        /// <summary>
        /// 选中的颜色
        /// </summary>
        public string SelectedColor
        {
            get
            {
                return (string)selectedColor;
            }
            set
            {
                // This is a null-safe equality check. Null to "x" notifies, "x" to null notifies,
                // and "x" to an equal "x" or null to null is skipped. Because value equality is
                // used, an equal string of a different instance raises nothing.
                if ((selectedColor == null && value != null) || (selectedColor != null && !selectedColor.Equals(value)))
                {
                    selectedColor = value;
                    base.RaisePropertyChanged("SelectedColor");
                }
            }
        }
        #endregion
        #region SelectedSellerFlag
        /// <summary>
        /// 对应StrSellerFlag
        /// </summary>
        public string SelectedSellerFlag
        {
            get
            {
                return (string)selectedSellerFlag;
            }
            set
            {
                // The same null-safe comparison as SelectedColor, so reselecting the current flag
                // value raises no change event.
                if ((selectedSellerFlag == null && value != null) || (selectedSellerFlag != null && !selectedSellerFlag.Equals(value)))
                {
                    selectedSellerFlag = value;
                    base.RaisePropertyChanged("SelectedSellerFlag");
                }
            }
        }
        #endregion
        public List<ValueTextItem> IssueStatusList
        {
            get { return issueStatusList; }
            set
            {
                // Compares references only, so the Add calls in LoadLookups change this list
                // without notifying bindings.
                if (issueStatusList != value)
                {
                    issueStatusList = value;
                    base.RaisePropertyChanged("IssueStatusList");
                }
            }
        }
        /// <summary>
        /// IssueStatusList must exist before LoadLookups runs, because that method adds to it
        /// without checking for null.
        /// </summary>
        public TradeGridViewModel()
        {
            IssueStatusList = new List<ValueTextItem>();
            // All commands are created here, so they exist as soon as the view model is
            // constructed.
            InitializeCommands();
        }
        #region ~InitializeCommands()
        /// <summary>
        /// 初始化
        /// </summary>
        private void InitializeCommands()
        {
            //Initialize ButtonMenuItemClickCommand
            this.ButtonMenuItemClickCommand = new DelegateCommand<ButtonId>(ButtonMenuItemClickCommandExecute);
            //SelectedTradeChangedCommand
            this.SelectedTradeChangedCommand = new DelegateCommand(LoadTradeDetails);
            //FilterButtonClickCommand
            this.FilterButtonClickCommand = new DelegateCommand<ToggleButton>(ApplyButtonFilter);

            //AreaStateCheckCommand
            this.AreaStateCheckCommand = new DelegateCommand<CheckEdit>(ApplyAreaCheckState);
            //StartAreaFilterCommand
            this.StartAreaFilterCommand = new DelegateCommand(BuildAreaFilters);
            //AreaFilterCommand
            this.AreaFilterCommand = new DelegateCommand(ToggleAreaFilter);
            //RefreshDataCommand
            this.RefreshDataCommand = new DelegateCommand(ReloadTradeData);
            // This command is registered through SetReloadAreaCommand rather than by assigning a
            // property like the others.
            this.SetReloadAreaCommand(new DelegateCommand(ShowNotice));
            //CancelAreaFilterCommand
            this.CancelAreaFilterCommand = new DelegateCommand(RefreshAreaFilterState);
            //EditTradeCommand
            this.EditTradeCommand = new DelegateCommand(EditSelectedTrades);

            //FilterCheckedClickCommand
            this.FilterCheckedClickCommand = new DelegateCommand(RefreshTradeList);
            //DeleteCheckedTradeCommand
            this.DeleteCheckedTradeCommand = new DelegateCommand(DeleteOrRestoreCheckedTrades);
            //DeleteHighlightTradeCommand
            this.DeleteHighlightTradeCommand = new DelegateCommand(DeleteOrRestoreHighlightedTrades);
            //ColorMarkOnSelectedIndexChangedCommand
            this.ColorMarkOnSelectedIndexChangedCommand = new DelegateCommand<object>(FilterGridByColor);
            //SellerFlagOnSelectedIndexChangedCommand
            this.SellerFlagOnSelectedIndexChangedCommand = new DelegateCommand<object>(FilterGridBySeller);
            //ButtonSameFlagClickCommand
            this.ButtonSameFlagClickCommand = new DelegateCommand<SelSameType>(ReportSameType);
            //LookTradeItemCommand
            this.LookTradeItemCommand = new DelegateCommand(CopyTradeText);
            //ContactIMClickCommand
            this.ContactIMClickCommand = new DelegateCommand(ValidateSelectedTrade);

            //导出订单中的买家ID
            this.ExportBuyerIDCommand = new DelegateCommand(ExportBuyerIDCommandExecute);
        }
        #endregion
        #region ~LoadLookups()
        public void LoadLookups()
        {
            // Values are stored as bytes 0 and 1. The list is not cleared first, so calling
            // LoadLookups a second time would add duplicate entries.
            IssueStatusList.Add(new ValueTextItem((byte)0, "未提出问题"));
            IssueStatusList.Add(new ValueTextItem((byte)1, "已提出问题"));
            ColorInfo = ItemSourceFactory.ColorMarkItems();
            // Inserts an empty-text item at index 0, ahead of the factory items. The flag list
            // gets the same item below.
            ColorInfo.Insert(0, new ImageComboBoxItem("", 900, ""));
            FlagInfo = ItemSourceFactory.FlagItems();
            FlagInfo.Insert(0, new ImageComboBoxItem("", 900, ""));
            // Grid event subscription and area loading happen after the lookup lists are filled.
            this.SubscribeGridEvents();
            this.LoadAreas();

            // Each helper pairs a grid with a key, "Trade" for the main grid and "TradeDetail" for
            // the detail grid, and is handed to the matching column setup method.
            ListColumnsHelper helper = new ListColumnsHelper(this.GridTrade, "Trade");
            SetTradeColumns(helper);
            ListColumnsHelper detailColumnsHelper = new ListColumnsHelper(this.TradeDetail, "TradeDetail");
            SetDetailColumns(detailColumnsHelper);
        }
        #endregion
        #region ~ResetFilters()
        public void ResetFilters()
        {
            // Reapplies the column lists of both grids, main first and then detail.
            ApplyListColumns(GetTradeColumns());
            ApplyListColumns(GetDetailColumns());
        }
        #endregion
        #region ~ButtonMenuItemClickCommandExecute(ButtonId buttonData)
        /// <summary>
        /// 按钮点击事件
        /// </summary>
        public void ButtonMenuItemClickCommandExecute(ButtonId buttonData)
        {
            // Each matching branch runs one handler and returns at once. Button ids not tested
            // here fall through and do nothing.
            if (buttonData == ButtonId.RefreshTradeCount)
            {
                RefreshTradeCount();
                return;
            }
            if (buttonData == ButtonId.CompletelyRemove)
            {
                //彻底删除
                DeleteCheckedTradesCompletely();
                return;
            }
            if (buttonData == ButtonId.CreatePackage)
            {
                //生成包裹
                CreatePackage();
                return;
            }
            if (buttonData == ButtonId.IgnoreIssue)
            {
                //忽略问题
                IgnoreIssue();
                return;
            }
            if (buttonData == ButtonId.Unmerge)
            {
                //撤消合并单
                TradeManagement.TradeListViewModel.UnmergeCheckedTrades(GridTrade);
                return;
            }
            if (buttonData == ButtonId.ProcessIssue)
            {
                //处理问题
                this.ProcessIssue();
                return;
            }
            if (buttonData == ButtonId.FlagMemoSave)
            {
                this.FlagMemoSave();
                return;
            }
            if (buttonData == ButtonId.AdvancedSearch)
            {
                AdvancedSearch();
                return;
            }
            if (buttonData == ButtonId.PickDocument)
            {
                PrintPickDocument();
                return;
            }
            if (buttonData == ButtonId.PickTable)
            {
                //拣货表
                OpenPickTable();
                return;
            }
        }
        #endregion
        #region ~LoadTradeDetails
        /// <summary>
        /// 选中的订单发生改变
        /// </summary>
        private void LoadTradeDetails()
        {
            // With no selected trade, both collections are replaced by new empty ones rather than
            // cleared, so bindings receive new instances either way.
            if (SelectedTrade != null)
            {
                //绑定子表数据
                this.OrderList = new ObservableCollection<OrderInfo>(((Order)orderService).GetModelList(SelectedTrade.TradeId));
                // Lines and log are both looked up by the trade's TradeId; the log is limited to
                // OpType.订单 entries.
                this.OpLogList = new ObservableCollection<OpLogInfo>(((OpLog)opLogService).GetByOpId(SelectedTrade.TradeId, OpType.订单));
            }
            else
            {
                // Assigning a new collection here keeps the detail grids empty when the selection
                // is cleared.
                this.OrderList = new ObservableCollection<OrderInfo>();
                this.OpLogList = new ObservableCollection<OpLogInfo>();
            }
        }
        #endregion
        #region ~EditSelectedTrades
        /// <summary>
        /// 编辑订单
        /// </summary>
        private void EditSelectedTrades()
        {
            // Works on highlighted rows, not on checked rows. With nothing highlighted, the method
            // returns without opening any dialog.
            List<TradeInfo> highlightTradeList = this.GridTrade.Ext_GetSelectedHighlight<TradeInfo>();
            if (highlightTradeList.Count == 0)
            {
                return;
            }
            //如果选中的订单数大于1 则是批量编辑订单备注
            EditTrade editTrade;
            // More than one highlighted trade opens BatchEditTrade with the whole list; exactly
            // one opens EditTrade for that trade. For example, three highlighted rows open the
            // batch dialog, and one row opens the single editor. Both dialogs are shown with
            // ShowDialog.
            if (highlightTradeList.Count > 1)
            {
                BatchEditTrade batchEditTrade = new BatchEditTrade(highlightTradeList);
                batchEditTrade.ShowDialog();
            }
            else
            {
                editTrade = new EditTrade(highlightTradeList[0]);
                editTrade.ShowDialog();
            }
        }
        #endregion
    }
}
