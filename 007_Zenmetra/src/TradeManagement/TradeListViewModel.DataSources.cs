/*
 * Holds the data-bound state of the trade list screen: the collections, texts, filter flags and
 * commands a view binds to, plus access to the grid controls and their cached table views. Most
 * properties share one pattern: the setter stores the value and raises a change notification only
 * when it differs from the stored one, so assigning the same instance or an equal string does
 * nothing. Some collection getters create an empty collection on first read; the others return
 * whatever was last assigned, which may be null. Grid controls and commands are plain stores with
 * no notification, and GridTrade or PopupReachable must be assigned before their views are
 * requested.
 */
#region Imports

using System;

#endregion

namespace TradeManagement {
	internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel, Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener, Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor, ReportExport.IReportExporter {
		/// <summary>
		/// 该方法返回货物清单界面中的 DataGrid 的主视图.
		/// </summary>
		public DevExpress.Xpf.Grid.TableView GetTradeGridView() {
			// The view is fetched once and cached in tradeGridView. Later calls return the cached
			// view even if GridTrade is replaced afterwards. If GetGridView yields null, the cast
			// gives null and nothing is cached, so the next call tries again. A result that is not
			// a TableView throws InvalidCastException.
			return (DevExpress.Xpf.Grid.TableView)( tradeGridView ?? ( tradeGridView = (DevExpress.Xpf.Grid.TableView)GetGridView( GridTrade ) ) );
		}

		#region For normal
		/// <summary>
		/// 该属性表示主视图的数据源.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.ViewModels.PropertyNodeItem> LabelTreeNodes {
			get {
				return labelTreeNodes;
			}
			set {
				// For collections, != compares references, so a new collection holding the same
				// items still raises the notification.
				if( labelTreeNodes != value ) {
					labelTreeNodes = value;
					RaisePropertyChanged( "LabelTreeNodes" );
				}
			}
		}

		#endregion

		/// <summary>
		/// 该方法返回可送达区域界面中的 DataGrid 的主视图.
		/// </summary>
		private DevExpress.Xpf.Grid.TableView GetPopupReachableView() {
			// Caches the popup grid's view exactly as GetTradeGridView does, using PopupReachable
			// instead of GridTrade.
			return (DevExpress.Xpf.Grid.TableView)( popupReachableView ?? ( popupReachableView = (DevExpress.Xpf.Grid.TableView)GetGridView( PopupReachable ) ) );
		}

		/// <summary>
		/// 属性: 对这个主界面的货物清单, 该属性是界面的数据源.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.Models.TradeInfo> TradeList {
			get {
				// Lazy creation means bindings never see null here. After null is assigned, the
				// next read quietly creates a fresh empty collection, and that creation raises no
				// notification.
				return allTrades ?? ( allTrades = new System.Collections.ObjectModel.ObservableCollection<Zenmetra.Models.TradeInfo>() );
			}
			set {
				if( allTrades != value ) {
					allTrades = value;
					RaisePropertyChanged( "TradeList" );
				}
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.Models.TradeInfo> NoFilterTradeList {
			get {
				// Uses the same lazy-creation rule as TradeList, but in its own field, so the two
				// lists are separate instances unless one is assigned to the other.
				return noFilterTradeList ?? ( noFilterTradeList = new System.Collections.ObjectModel.ObservableCollection<Zenmetra.Models.TradeInfo>() );
			}
			set {
				if( noFilterTradeList != value ) {
					noFilterTradeList = value;
					RaisePropertyChanged( "NoFilterTradeList" );
				}
			}
		}

		/// <summary>
		/// 属性: 被选中的货物.
		/// </summary>
		public Zenmetra.Models.TradeInfo SelectedTrade {
			get {
				// The getter casts the stored field. Anything stored there that is not a TradeInfo
				// and not null would throw on read.
				return (Zenmetra.Models.TradeInfo)selectedTradeItem;
			}
			set {
				if( selectedTradeItem != value ) {
					selectedTradeItem = value;
					RaisePropertyChanged( "SelectedTrade" );
				}
			}
		}

		/// <summary>
		/// 属性: 对这个主界面的订单清单, 该属性是界面的数据源.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.Models.OrderInfo> OrderList {
			get {
				// Unlike TradeList, there is no lazy creation here, so this returns null until a
				// collection is assigned. The same holds for the other collection properties below
				// that return their field directly.
				return orderList;
			}
			set {
				if( orderList != value ) {
					orderList = value;
					RaisePropertyChanged( "OrderList" );
				}
			}
		}

		/// <summary>
		/// 属性: 对这个主界面的打印记录清单, 该属性是界面的数据源.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.Models.PrintRecordsInfo> TradePrintRecordList {
			get {
				return printRecords;
			}
			set {
				if( printRecords != value ) {
					printRecords = value;
					RaisePropertyChanged( "TradePrintRecordList" );
				}
			}
		}

		/// <summary>
		/// 属性: 智能清单.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.Common.Models.SmartRecordsInfo> SmartRecordsInfos {
			get {
				return smartRecords;
			}
			set {
				if( smartRecords != value ) {
					smartRecords = value;
					RaisePropertyChanged( "SmartRecordsInfos" );
				}
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.Models.InvoiceInfo> InvoiceInfos {
			get {
				return invoiceInfos;
			}
			set {
				if( invoiceInfos != value ) {
					invoiceInfos = value;
					RaisePropertyChanged( "InvoiceInfos" );
				}
			}
		}

		public System.Collections.ObjectModel.ObservableCollection<string> DlyFormList {
			get {
				return dlyFormList;
			}
			set {
				if( dlyFormList != value ) {
					dlyFormList = value;
					RaisePropertyChanged( "DlyFormList" );
				}
			}
		}

		/// <summary>
		/// 属性为收件人地址
		/// </summary>
		public string ReceiverAddress {
			get {
				// The field is cast to string for both read and compare, so the setter uses string
				// value equality. Assigning a separately built "abc" over a stored "abc" raises
				// nothing.
				return (string)receiverAddress;
			}
			set {
				if( (string)receiverAddress != value ) {
					receiverAddress = value;
					RaisePropertyChanged( "ReceiverAddress" );
				}
			}
		}

		/// <summary>
		/// 属性: 可送达清单, 该属性是界面的数据源.
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.Models.ReachableInfo> ReachableList {
			get {
				return reachableItems;
			}
			set {
				if( reachableItems != value ) {
					reachableItems = value;
					RaisePropertyChanged( "ReachableList" );
				}
			}
		}

		/// <summary>
		/// 智能分析的文本
		/// </summary>
		public String ThinkNoText {
			get {
				// This follows the same string-equality rule as ReceiverAddress, as do both delete
				// texts below.
				return (string)thinkNoText;
			}
			set {
				if( (string)thinkNoText != value ) {
					thinkNoText = value;
					RaisePropertyChanged( "ThinkNoText" );
				}
			}
		}

		/// <summary>
		/// 删除选择的单据
		/// </summary>
		public String DeleteHighlightText {
			get {
				return (string)deleteHighlightText;
			}
			set {
				if( (string)deleteHighlightText != value ) {
					deleteHighlightText = value;
					RaisePropertyChanged( "DeleteHighlightText" );
				}
			}
		}

		/// <summary>
		/// 删除选择的单据
		/// </summary>
		public String DeleteCheckedText {
			get {
				return (string)deleteCheckedText;
			}
			set {
				if( (string)deleteCheckedText != value ) {
					deleteCheckedText = value;
					RaisePropertyChanged( "DeleteCheckedText" );
				}
			}
		}

		#region 右侧滤镜

		/// <summary>
		/// 属性: 核对报警右边添加的复选框列表信息
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.ViewModels.ValueTextItem> CheckedFilterList {
			get {
				// Created lazily so the filter panel can add entries without first assigning a
				// collection.
				return checkedFilterList ?? ( checkedFilterList = new System.Collections.ObjectModel.ObservableCollection<Zenmetra.ViewModels.ValueTextItem>() );
			}
			set {
				if( checkedFilterList != value ) {
					checkedFilterList = value;
					RaisePropertyChanged( "CheckedFilterList" );
				}
			}
		}

		/// <summary>
		/// 属性: 核对报警右边添加的复选框选中值列表
		/// </summary>
		public System.Collections.Generic.List<object> SelectedCheckedFilters {
			get {
				// This is a plain List, not an observable collection. Adding or removing values in
				// place raises no notification; only assigning a different list does.
				return selectedCheckedFilterList ?? ( selectedCheckedFilterList = new System.Collections.Generic.List<object>() );
			}
			set {
				if( selectedCheckedFilterList != value ) {
					selectedCheckedFilterList = value;
					RaisePropertyChanged( "SelectedCheckedFilters" );
				}
			}
		}

		/// <summary>
		/// 区域滤镜数据
		/// </summary>
		public System.Collections.ObjectModel.ObservableCollection<Zenmetra.ViewModels.Models.CheckBoxData> AreaInfo {
			get {
				return areaInfo;
			}
			set {
				if( areaInfo != value ) {
					areaInfo = value;
					RaisePropertyChanged( "AreaInfo" );
				}
			}
		}

		/// <summary>
		/// 区域滤镜: 全选
		/// </summary>
		public bool AreaFilterIsChecked {
			get {
				// These select-all flags notify only on a real change, so setting true twice
				// raises a single event.
				return areaFilterChecked;
			}
			set {
				if( areaFilterChecked != value ) {
					areaFilterChecked = value;
					RaisePropertyChanged( "AreaFilterIsChecked" );
				}
			}
		}

		/// <summary>
		/// 订单滤镜: 全选
		/// </summary>
		public bool TradeFilterIsChecked {
			get {
				return tradeFilterChecked;
			}
			set {
				if( tradeFilterChecked != value ) {
					tradeFilterChecked = value;
					RaisePropertyChanged( "TradeFilterIsChecked" );
				}
			}
		}

		/// <summary>
		/// 江浙沪滤镜: 全选
		/// </summary>
		public bool 江浙沪IsChecked {
			get {
				return jiangZheHuChecked;
			}
			set {
				if( jiangZheHuChecked != value ) {
					jiangZheHuChecked = value;
					RaisePropertyChanged( "江浙沪IsChecked" );
				}
			}
		}

		#endregion

		/// <summary>
		/// The view can assign this, but only this class can read it. Replacing it does not clear
		/// the cached tradeGridView, so GetTradeGridView keeps returning the first control's view.
		/// </summary>
		public DevExpress.Xpf.Grid.GridControl GridTrade {
			private get {
				return gridTrade;
			}
			set {
				gridTrade = value;
			}
		}

		/// <summary>
		/// Store-only like GridTrade: it is assigned from outside, read privately, and raises no
		/// notification.
		/// </summary>
		public DevExpress.Xpf.Grid.GridControl TradeDetail {
			private get {
				return tradeDetailGrid;
			}
			set {
				tradeDetailGrid = value;
			}
		}

		/// <summary>
		/// Unlike GridTrade and TradeDetail, this getter is public. Replacing the control also
		/// leaves popupReachableView cached from the earlier one.
		/// </summary>
		public DevExpress.Xpf.Grid.GridControl PopupReachable {
			get {
				return popupReachableGrid;
			}
			set {
				popupReachableGrid = value;
			}
		}

		/// <summary>
		/// 刷新数据命令
		/// </summary>
		public DevExpress.Mvvm.DelegateCommand RefreshDataCommand {
			// Commands raise no change notification. A binding that reads this before a command is
			// assigned will not pick up the later assignment on its own. This holds for every
			// command property below.
			get {
				return refreshDataCommand;
			}
			set {
				refreshDataCommand = value;
			}
		}

		/// <summary>
		/// 切换主界面左侧按键点击命令
		/// </summary>
		public DevExpress.Mvvm.DelegateCommand<Zenmetra.ViewModels.MainWindowStyleId> MainWindowLeftButtonClickCommand {
			get {
				return changeWindowStyleCommand;
			}
			set {
				changeWindowStyleCommand = value;
			}
		}

		/// <summary>
		/// 保存设置过滤按键点击命令
		/// </summary>
		public DevExpress.Mvvm.DelegateCommand SaveFilterCommand {
			get {
				return saveFilterCommand;
			}
			set {
				saveFilterCommand = value;
			}
		}

		/// <summary>
		/// 载入设置过滤按键点击命令
		/// </summary>
		public DevExpress.Mvvm.DelegateCommand LoadFilterCommand {
			get {
				return loadFilterCommand;
			}
			set {
				loadFilterCommand = value;
			}
		}

		/// <summary>
		/// 清空过滤按键点击命令
		/// </summary>
		public DevExpress.Mvvm.DelegateCommand ClearColumnsFilterCommand {
			get {
				return clearColumnsFilterCommand;
			}
			set {
				clearColumnsFilterCommand = value;
			}
		}
	}
}
