/*
 * Holds bindable state for the trade list: three string info values and an order date range with
 * upper and lower limits for each end. Each is a property that stores a new value and raises a
 * change notification only when the value differs from the stored one. Every setter reports its
 * change through RaisePropertyChangedByName, using a name fetched by GetResourceText from a
 * numeric key rather than a compile-time property name. InitializeCommands binds each command
 * property of the view model to a handler method by wrapping it in a DevExpress DelegateCommand.
 * The typed variants pass the command parameter to the handler as a ButtonId, GridControl,
 * CheckEdit, ToggleButton, string, object or other type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Controls.Primitives;
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;
using ReportExport;

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor, IReportExporter
    {
        /// <summary>
        ///     配送地址信息
        /// </summary>
        public string SelectedDlyInfo
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Backed by selectedDlyInfo, which is cast to string on every read; a non-string
                // value in that field would throw InvalidCastException here.
                return (string)selectedDlyInfo;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The comparison casts the backing field to string, so the field must hold a
                // string or null. String equality is by value, so assigning "A" when "A" is
                // already held returns early with no notification, and assigning null when null is
                // held does the same.
                if ((string)selectedDlyInfo == value)
                {
                    return;
                }
                selectedDlyInfo = value;
                // The notified name is whatever GetResourceText returns for this key, so renaming
                // the property does not change it. The key and the property name must stay matched
                // for bindings to refresh.
                RaisePropertyChangedByName(this, GetResourceText(263024));
            }
        }

        /// <summary>
        ///     物流信息
        /// </summary>
        public string SelectedShipInfo
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)selectedShipInfo;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // This follows the same early-return rule as SelectedDlyInfo: an equal string, or
                // null when null is held, leaves the field unchanged and raises nothing.
                if ((string)selectedShipInfo == value)
                {
                    return;
                }
                selectedShipInfo = value;
                // Each property uses its own resource key. Reusing another property's key would
                // notify a different binding and leave this one stale.
                RaisePropertyChangedByName(this, GetResourceText(263058));
            }
        }

        /// <summary>
        /// 物流状态信息
        /// </summary>
        public string SelectedShipStatuInfo
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)selectedShipStatuInfo;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The setter casts selectedShipStatuInfo to string as well, so a non-string value
                // already in that field would throw here before any assignment.
                if ((string)selectedShipStatuInfo == value)
                {
                    return;
                }
                selectedShipStatuInfo = value;
                RaisePropertyChangedByName(this, GetResourceText(263094));
            }
        }

        /// <summary>
        ///     订单时间开始段
        /// </summary>
        public DateTime FromDate
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return fromDate;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // DateTime equality compares ticks only and ignores Kind. Assigning the same
                // instant with a different Kind, such as Local instead of Unspecified, counts as
                // equal, so the stored value and its Kind are kept and nothing is raised.
                if (fromDate == value)
                {
                    return;
                }
                fromDate = value;
                // The setter makes no check against FromDateMinValue, FromDateMaxValue or ToDate.
                // Any date is stored as given, even one later than ToDate.
                RaisePropertyChangedByName(this, GetResourceText(106834));
            }
        }

        /// <summary>
        ///     订单时间段开始段时间限制最大值
        /// </summary>
        public DateTime FromDateMaxValue
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // FromDateMaxValue is stored in fromDateMaxValue.
                return fromDateMaxValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Changing this limit does not adjust FromDate. A FromDate already later than the
                // new maximum stays as it is.
                if (fromDateMaxValue == value)
                {
                    return;
                }
                fromDateMaxValue = value;
                RaisePropertyChangedByName(this, GetResourceText(106854));
            }
        }

        /// <summary>
        ///     订单时间段开始段时间限制最小值
        /// </summary>
        public DateTime FromDateMinValue
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return fromDateMinValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Raising the minimum likewise leaves an earlier FromDate in place. The limit is
                // only stored and announced here.
                if (fromDateMinValue == value)
                {
                    return;
                }
                fromDateMinValue = value;
                RaisePropertyChangedByName(this, GetResourceText(106890));
            }
        }

        /// <summary>
        ///     订单时间截止段
        /// </summary>
        public DateTime ToDate
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ToDate is stored in toDateValue.
                return toDateValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // This uses the same ticks-only equality as FromDate. ToDate is not compared with
                // FromDate or with its own limits before it is stored.
                if (toDateValue == value)
                {
                    return;
                }
                toDateValue = value;
                RaisePropertyChangedByName(this, GetResourceText(106994));
            }
        }

        /// <summary>
        ///     订单时间截止段时间限制最大值
        /// </summary>
        public DateTime ToDateMaxValue
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ToDateMaxValue is stored in toDateMaxValue.
                return toDateMaxValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Lowering this maximum does not move a ToDate that already lies beyond it.
                if (toDateMaxValue == value)
                {
                    return;
                }
                toDateMaxValue = value;
                RaisePropertyChangedByName(this, GetResourceText(107010));
            }

        }

        /// <summary>
        ///     订单时间段截止段时间限制最小值
        /// </summary>
        public DateTime ToDateMinValue
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ToDateMinValue is stored in toDateMinValue.
                return toDateMinValue;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Raising this minimum does not move a ToDate that already lies below it.
                if (toDateMinValue == value)
                {
                    return;
                }
                toDateMinValue = value;
                RaisePropertyChangedByName(this, GetResourceText(107042));
            }
        }

        /// <summary>
        /// The caption text is backed by flagMemoSaveCaption, which is cast to string on each read
        /// and on each comparison in the setter.
        /// </summary>
        public string FlagMemoSaveCaption
        {

            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (string)flagMemoSaveCaption;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // An equal caption returns early, so re-assigning the same text raises no change
                // notification.
                if ((string)flagMemoSaveCaption == value)
                {
                    return;
                }
                flagMemoSaveCaption = value;
                RaisePropertyChangedByName(this, GetResourceText(263140));
            }
        }

        /// <summary>
        /// None of these commands is given a CanExecute delegate, so each one reports that it can
        /// always execute. Any guard against running at the wrong time has to live inside the
        /// handler it wraps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeCommands()
        {
            ReachableDescClickCommand = new DelegateCommand(LoadReachables);
            // The generic commands hand their command parameter to the handler typed as the
            // generic argument, here a ButtonId. The binding in the view must therefore supply a
            // parameter of that type.
            ButtonMenuItemClickCommand = new DelegateCommand<ButtonId>(ButtonMenuItemClickCommandExecute);
            TradeFilterCommand = new DelegateCommand(ToggleTradeFilter);
            AreaFilterCommand = new DelegateCommand(ToggleAreaFilter);
            StartAreaFilterCommand = new DelegateCommand(UpdateAreaFilters);
            CancelAreaFilterCommand = new DelegateCommand(RefreshAreaFilterState);
            SaveFilterCommand = new DelegateCommand(OpenFilterAddDialog);
            MenuItemClickCommand = new DelegateCommand<MenuId>(OpenMenuTarget);
            LoadFilterCommand = new DelegateCommand(ApplyTradeFilter);
            ClearColumnsFilterCommand = new DelegateCommand(ClearTradeFilter);
            MainWindowLeftButtonClickCommand = new DelegateCommand<MainWindowStyleId>(ShowStyledWindow);
            LeftNavTradeFilterMenuCommand = new DelegateCommand<TradeFilterMenu>(ExecuteMenuCommand);
            // The handler receives the clicked ToggleButton itself as the parameter, so it can
            // read or change that button's checked state directly.
            FilterButtonClickCommand = new DelegateCommand<ToggleButton>(OnFilterButtonClick);
            FilterCheckedClickCommand = new DelegateCommand(RefreshTradeView);
            RefreshDataCommand = new DelegateCommand(RefreshTradeStatistics);
            ButtonSameFlagClickCommand = new DelegateCommand<SelSameType>(ShowSameTypeWarnings);
            // The CheckEdit that raised the command is passed through as the parameter to
            // SyncAreaCheckStates.
            AreaStateCheckCommand = new DelegateCommand<CheckEdit>(SyncAreaCheckStates);
            // This command and the next take object, so any parameter value reaches
            // UpdateColorFilter or UpdateSellerFilter unchanged. The handler must interpret it.
            ColorMarkOnSelectedIndexChangedCommand = new DelegateCommand<object>(UpdateColorFilter);

            SellerFlagOnSelectedIndexChangedCommand = new DelegateCommand<object>(UpdateSellerFilter);
            // The grid-typed commands (this one, MarkedDeliveryCommand,
            // MarkedDeliveryForAdvanceCommand, GridSelectionCommand and GridRowActionCommand)
            // receive the GridControl itself as the parameter. Their handlers work from the grid
            // instance they are given.
            SmartShipCommand = new DelegateCommand<GridControl>(SmartShip);
            SmartShipMessageCommand = new DelegateCommand(CloseSmartShip);
            PrintOneShipBillCommand = new DelegateCommand(RunShipBillPrintFlow);
            MarkedDeliveryCommand = new DelegateCommand<GridControl>(DispatchSelectedTrades);
            PrintOneDlyCommand = new DelegateCommand(RunPrintSequence);
            LookTradeItemCommand = new DelegateCommand(OpenTradePage);
            // GoodsDetialCommand and OpenUrlCommand take a string parameter that is forwarded as
            // is to OpenGoodsPage and OpenUrl.
            GoodsDetialCommand = new DelegateCommand<string>(OpenGoodsPage);
            EditTradeCommand = new DelegateCommand(EditSelectedTrades);
            MarkedDeliveryForAdvanceCommand = new DelegateCommand<GridControl>(ShipSelectedTrades);
            BackOutDzmdDlyBillNoCommand = new DelegateCommand(BackOutDzmdDlyBillNo);
            SyncDeliveryAddrCommand = new DelegateCommand(UpdateShippingAddresses);
            BackOutJdDzmdDlyBillNoCommand = new DelegateCommand(BackOutJdDzmdDlyBillNo);
            FreePrintCommand = new DelegateCommand(ImportOrEditTrades);
            ContactIMClickCommand = new DelegateCommand(ContactBuyer);
            SelectedTradeChangedCommand = new DelegateCommand(LoadSelectedTradeDetails);
            ExportBuyerIDCommand = new DelegateCommand(ExportBuyerIds);
            ExportWaybillNoCommand = new DelegateCommand(ExportCheckedWaybills);
            DeleteCheckedTradeCommand = new DelegateCommand(DeleteOrRestoreCheckedTrades);
            DeleteHighlightTradeCommand = new DelegateCommand(DeleteOrRestoreHighlightedTrades);
            TradeReloadCommand = new DelegateCommand(LoginAndReloadTrades);
            BuyTimesFilterCommand = new DelegateCommand(ToggleBuyTimesFilter);
            StartBuyTimesFilterCommand = new DelegateCommand(StartBuyTimesFilter);
            CancelBuyTimesFilterCommand = new DelegateCommand(CancelBuyTimesFilter);
            LearnRulesCommand = new DelegateCommand(ApplyTradeRules);
            ClearDlyBillNoCommand = new DelegateCommand(ClearDlyBillNos);
            OpenUrlCommand = new DelegateCommand<string>(OpenUrl);
            GridSelectionCommand = new DelegateCommand<GridControl>(EditShop);
            RefreshDeliveryCommand = new DelegateCommand(OpenLogisticsDetection);
            GridRowActionCommand = new DelegateCommand<GridControl>(CheckReachability);
            ExportDeliveryCommand = new DelegateCommand(ShowUnusedDlyBillNoWindow);
            // Several command names do not match their handlers; for example, ResetFilterCommand
            // runs ShowMessage and RefreshStatusCommand runs OpenInvoiceTrades. Trace behaviour
            // through this mapping rather than by the command's name.
            ResetFilterCommand = new DelegateCommand(ShowMessage);
            // The three object-parameter commands here forward their parameter untyped to
            // UpdateDlyInfoFilter, UpdateShipInfo and UpdateShipStatusInfo.
            ShipmentStatusChangedCommand = new DelegateCommand<object>(UpdateDlyInfoFilter);
            ItemSelectionChangedCommand = new DelegateCommand<object>(UpdateShipInfo);
            BatchActionCommand = new DelegateCommand<object>(UpdateShipStatusInfo);
            RefreshStatusCommand = new DelegateCommand(OpenInvoiceTrades);
        }

    }
}
