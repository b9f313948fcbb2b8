/*
 * Exposes the trade list's commands as public properties for the view to bind to. Each property
 * only reads and writes one DelegateCommand backing field and has no logic of its own. What a
 * command does is decided entirely by the code that assigns the field or property. Because a
 * binding reads the property when it resolves, a command should be assigned before the view binds
 * to it. The generic argument of each command sets the parameter type its handler receives.
 */
using System.Windows.Controls.Primitives;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Zenmetra.ViewModels;

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel,
                           Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler,
                           Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener,
                           Zenmetra.ViewModels.NavigationEvents.INavigationListener,
                           Zenmetra.ViewModels.TradeEditing.ITradeEditor,
                           ReportExport.IReportExporter
    {
        /// <summary>
        /// Backing fields for the trade list commands. Each starts null, so a control bound to one
        /// does nothing until the matching setter assigns it.
        /// </summary>
        private DelegateCommand tradeReloadCommand;
        /// <summary>
        /// Takes a TradeFilterMenu as its parameter; no other command in this class uses that
        /// parameter type.
        /// </summary>
        private DelegateCommand<TradeFilterMenu> leftNavTradeFilterMenuCommand;
        private DelegateCommand cancelBuyTimesFilterCommand;

        /// <summary>
        /// Binding to SyncDeliveryAddrCommand runs
        /// whatever was stored in syncDeliveryAddrCommand. Rename or reassign the field and the
        /// property together.
        /// </summary>
        public DelegateCommand SyncDeliveryAddrCommand { get { return syncDeliveryAddrCommand; } set { syncDeliveryAddrCommand = value; } }

        /// <summary>
        /// Because the parameter type is GridControl, the binding's CommandParameter must supply
        /// the grid control itself, not a row or a selected item.
        /// </summary>
        public DelegateCommand<GridControl> GridSelectionCommand { get { return gridSelectionCommand; } set { gridSelectionCommand = value; } }

        /// <summary>
        /// Also receives the GridControl as its parameter, like the other grid-typed commands
        /// around it.
        /// </summary>
        public DelegateCommand<GridControl> SmartShipCommand { get { return smartShipCommand; } set { smartShipCommand = value; } }

        public DelegateCommand RefreshDeliveryCommand { get { return refreshDeliveryCommand; } set { refreshDeliveryCommand = value; } }

        /// <summary>
        /// The handler gets the whole grid and must read any row or selection from the grid itself.
        /// </summary>
        public DelegateCommand<GridControl> GridRowActionCommand { get { return gridRowActionCommand; } set { gridRowActionCommand = value; } }

        /// <summary>
        /// Property setters replace the field without notifying
        /// bindings.
        /// </summary>
        public DelegateCommand<GridControl> MarkedDeliveryCommand { get { return markedDeliveryCommand; } set { markedDeliveryCommand = value; } }
        /// <summary>
        /// MarkedDeliveryForAdvanceCommand is stored in markedDeliveryForAdvanceCommand, not in
        /// markedDeliveryCommand. Replacing one of the two never affects the other.
        /// </summary>
        public DelegateCommand<GridControl> MarkedDeliveryForAdvanceCommand { get { return markedDeliveryForAdvanceCommand; } set { markedDeliveryForAdvanceCommand = value; } }
        /// <summary>
        /// The property name contains Dzmd but its backing field backOutDlyBillNoCommand does not,
        /// so searching for the property name will not find the field.
        /// </summary>
        public DelegateCommand BackOutDzmdDlyBillNoCommand { get { return backOutDlyBillNoCommand; } set { backOutDlyBillNoCommand = value; } }
        /// <summary>
        /// Same mismatch as the property above: the property name contains Dzmd, but the field is
        /// backOutJdDlyBillNoCommand.
        /// </summary>
        public DelegateCommand BackOutJdDzmdDlyBillNoCommand { get { return backOutJdDlyBillNoCommand; } set { backOutJdDlyBillNoCommand = value; } }
        /// <summary>
        /// Non-generic like the other bill-number commands above, so its handler receives no
        /// parameter.
        /// </summary>
        public DelegateCommand ClearDlyBillNoCommand { get { return clearDlyBillNoCommand; } set { clearDlyBillNoCommand = value; } }

        /// <summary>
        /// Non-generic, so any CommandParameter set in the view is not passed to the handler.
        /// </summary>
        public DelegateCommand ExportDeliveryCommand { get { return exportDeliveryCommand; } set { exportDeliveryCommand = value; } }

        /// <summary>
        /// PrintOneDlyCommand is stored in printOneDlyCommand, and FreePrintCommand in
        /// freePrintCommand.
        /// </summary>
        public DelegateCommand PrintOneDlyCommand { get { return printOneDlyCommand; } set { printOneDlyCommand = value; } }
        public DelegateCommand FreePrintCommand { get { return freePrintCommand; } set { freePrintCommand = value; } }
        /// <summary>
        /// Its backing field is one of the three declared at the top of this class.
        /// </summary>
        public DelegateCommand TradeReloadCommand { get { return tradeReloadCommand; } set { tradeReloadCommand = value; } }
        /// <summary>
        /// Backed by the TradeFilterMenu-typed field declared near the top of this class.
        /// </summary>
        public DelegateCommand<TradeFilterMenu> LeftNavTradeFilterMenuCommand { get { return leftNavTradeFilterMenuCommand; } set { leftNavTradeFilterMenuCommand = value; } }
        public DelegateCommand PrintOneShipBillCommand { get { return printOneShipBillCommand; } set { printOneShipBillCommand = value; } }
        /// <summary>
        /// ToggleButton comes from System.Windows.Controls.Primitives, which is the only reason
        /// that using directive is present.
        /// </summary>
        public DelegateCommand<ToggleButton> FilterButtonClickCommand { get { return filterButtonClickCommand; } set { filterButtonClickCommand = value; } }
        /// <summary>
        /// CheckEdit is the DevExpress editor type imported from DevExpress.Xpf.Editors, so the
        /// handler receives the editor that raised the command.
        /// </summary>
        public DelegateCommand<CheckEdit> AreaStateCheckCommand { get { return areaStateCheckCommand; } set { areaStateCheckCommand = value; } }
        public DelegateCommand FilterCheckedClickCommand { get { return filterCheckedClickCommand; } set { filterCheckedClickCommand = value; } }
        public DelegateCommand ReachableDescClickCommand { get { return reachableDescClickCommand; } set { reachableDescClickCommand = value; } }

        /// <summary>
        /// Has no parameter, so a reset handler must get any filter state from the view model, not
        /// from the view.
        /// </summary>
        public DelegateCommand ResetFilterCommand { get { return resetFilterCommand; } set { resetFilterCommand = value; } }

        public DelegateCommand AreaFilterCommand { get { return areaFilterCommand; } set { areaFilterCommand = value; } }
        /// <summary>
        /// Each of the area and buy-times filters has separate start and cancel commands, listed
        /// below, that can be assigned independently of this one.
        /// </summary>
        public DelegateCommand TradeFilterCommand { get { return tradeFilterCommand; } set { tradeFilterCommand = value; } }
        /// <summary>
        /// StartAreaFilterCommand is stored in startAreaFilterCommand, and StartBuyTimesFilterCommand in
        /// startBuyTimesFilterCommand. Assigning either field directly changes what these filter
        /// properties execute.
        /// </summary>
        public DelegateCommand StartAreaFilterCommand { get { return startAreaFilterCommand; } set { startAreaFilterCommand = value; } }
        public DelegateCommand CancelAreaFilterCommand { get { return cancelAreaFilterCommand; } set { cancelAreaFilterCommand = value; } }
        public DelegateCommand BuyTimesFilterCommand { get { return buyTimesFilterCommand; } set { buyTimesFilterCommand = value; } }
        public DelegateCommand StartBuyTimesFilterCommand { get { return startBuyTimesFilterCommand; } set { startBuyTimesFilterCommand = value; } }
        public DelegateCommand CancelBuyTimesFilterCommand { get { return cancelBuyTimesFilterCommand; } set { cancelBuyTimesFilterCommand = value; } }
        /// <summary>
        /// The parameter is typed as object, so the handler receives it untyped and has to check or
        /// cast it itself.
        /// </summary>
        public DelegateCommand<object> ColorMarkOnSelectedIndexChangedCommand { get { return colorMarkOnSelectedIndexChangedCommand; } set { colorMarkOnSelectedIndexChangedCommand = value; } }
        /// <summary>
        /// SellerFlagOnSelectedIndexChangedCommand is stored in sellerFlagOnSelectedIndexChangedCommand.
        /// </summary>
        public DelegateCommand<object> SellerFlagOnSelectedIndexChangedCommand { get { return sellerFlagOnSelectedIndexChangedCommand; } set { sellerFlagOnSelectedIndexChangedCommand = value; } }

        /// <summary>
        /// Also typed as object, so the handler must cast or check whatever the view passes.
        /// </summary>
        public DelegateCommand<object> ShipmentStatusChangedCommand { get { return shipmentStatusChangedCommand; } set { shipmentStatusChangedCommand = value; } }

        public DelegateCommand<object> ItemSelectionChangedCommand { get { return itemSelectionChangedCommand; } set { itemSelectionChangedCommand = value; } }

        /// <summary>
        /// The parameter is object here as well, so a batch handler has to cast or check it before
        /// use.
        /// </summary>
        public DelegateCommand<object> BatchActionCommand { get { return batchActionCommand; } set { batchActionCommand = value; } }

        /// <summary>
        /// Receives a MenuId, so the view must pass a value of that type as the command parameter.
        /// </summary>
        public DelegateCommand<MenuId> MenuItemClickCommand { get { return menuItemClickCommand; } set { menuItemClickCommand = value; } }
        /// <summary>
        /// Receives a SelSameType value from the clicked button.
        /// </summary>
        public DelegateCommand<SelSameType> ButtonSameFlagClickCommand { get { return buttonSameFlagClickCommand; } set { buttonSameFlagClickCommand = value; } }
        public DelegateCommand LookTradeItemCommand { get { return lookTradeItemCommand; } set { lookTradeItemCommand = value; } }
        public DelegateCommand ExportBuyerIDCommand { get { return exportBuyerIDCommand; } set { exportBuyerIDCommand = value; } }
        public DelegateCommand ExportWaybillNoCommand { get { return exportWaybillNoCommand; } set { exportWaybillNoCommand = value; } }
        public DelegateCommand LearnRulesCommand { get { return learnRulesCommand; } set { learnRulesCommand = value; } }
        /// <summary>
        /// Bindings must use the property name exactly as spelled, GoodsDetialCommand, or they will
        /// not resolve.
        /// </summary>
        public DelegateCommand<string> GoodsDetialCommand { get { return goodsDetialCommand; } set { goodsDetialCommand = value; } }

        /// <summary>
        /// The string parameter is whatever text the view passes; this property does not check it.
        /// </summary>
        public DelegateCommand<string> OpenUrlCommand { get { return openUrlCommand; } set { openUrlCommand = value; } }

        /// <summary>
        /// Non-generic, so its handler runs without any parameter from the view.
        /// </summary>
        public DelegateCommand RefreshStatusCommand { get { return refreshStatusCommand; } set { refreshStatusCommand = value; } }

        /// <summary>
        /// SelectedTradeChangedCommand is stored in selectedTradeChangedCommand.
        /// </summary>
        public DelegateCommand<object> SelectedTradeChangedCommand { get { return selectedTradeChangedCommand; } set { selectedTradeChangedCommand = value; } }
        /// <summary>
        /// Has no parameter, like the other non-generic commands in this class.
        /// </summary>
        public DelegateCommand ContactIMClickCommand { get { return contactIMClickCommand; } set { contactIMClickCommand = value; } }
    }
}
