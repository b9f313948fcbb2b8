/*
 * Holds the state a WPF view binds to for entering trades by hand and importing them from files,
 * and exposes that state as change-notifying properties and DelegateCommand instances. The
 * constructor keeps the owning window and binds every command to a handler method of this class.
 * It then builds a region binding seeded with default regions and assigns four new empty trade and
 * order collections. Last, it calls ClearForm, UpdateImportState(0) and Init, in that order. Each
 * property setter raises PropertyChanged with its own name as a string; some raise on every
 * assignment, others only when the value actually differs.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Order = Zenmetra.BLL.Order;
using Trade = Zenmetra.BLL.Trade;


namespace Zenmetra.ViewModels
{
    public partial class CustomTradeImportViewModel : ZenmetraViewModel
    {
        private Regex tradeNoPattern;
        /// <summary>
        /// Static, so a single Trade and a single Order business object are created when the type
        /// is first used and shared by every instance of this view model.
        /// </summary>
        private static readonly Trade TradeBll = new Trade();
        private static readonly Order OrderBll = new Order();
        private Regex mobileRegex;
        private Regex phoneRegex;
        private string sourceText;
        /// <summary>
        /// A public field rather than a property, so assigning it raises no PropertyChanged and no
        /// binding can observe the change.
        /// </summary>
        public bool IsImporting;
        /// <summary>
        /// The window passed to the constructor, kept for the lifetime of the instance.
        /// </summary>
        private Window ownerWindow;

        /// <summary>
        /// Backing fields for the bindable properties; each one is read and written only through
        /// its property so that change notification fires.
        /// </summary>
        private bool isOpen;
        private RegionBindingViewModel regionBinding;
        private string tradeNo;
        private string buyerNick;
        private string sellerMessage;
        private string buyerName;
        private string mobile;
        private string address;
        private string message;
        private string phone;
        private string distinguishText;
        private string distinguishTip;
        private bool isEnabled;
        private bool isChecked;
        private int selectedIndex;
        private ObservableCollection<ImportModel> importModels;
        private string filePath;
        private Visibility progressBarVisibility;
        private Visibility statusVisibility;
        private int currentPage;
        private int progressBarCurrentValue;
        private string statusText;
        private bool btnEnabledValue;
        private ObservableCollection<TradeInfo> tradeInfos;
        private ObservableCollection<OrderInfo> orderInfos;
        private TradeInfo selectedTrade;
        private string orderTFilePathValue;
        private string itemTFilePathValue;
        private ObservableCollection<string> templates;
        private string selectedTemplate;
        private Visibility addTradeVisibility;
        private int importedCount;
        private int failedCount;
        private Visibility clearDataVisibility;
        private string lastError;
        private ObservableCollection<TradeInfo> distinguishTrades;
        private ObservableCollection<OrderInfo> distinguishOrders;
        private TradeInfo currentTrade;

        /// <summary>
        /// Backing fields for the command properties. Their setters raise no PropertyChanged, so
        /// replacing a command after the view has bound leaves the view on the old instance.
        /// </summary>
        private DelegateCommand openCommand;
        private DelegateCommand selectTemplateCommand;
        private DelegateCommand selectedTradeChangedCommand;
        private DelegateCommand openOrderCommand;
        private DelegateCommand openItemCommand;
        private DelegateCommand readFileCommand;
        private DelegateCommand importCommand;
        private DelegateCommand selectedTradeTChangedCommand;
        private DelegateCommand distinguishCommand;
        private DelegateCommand addTradeCommand;
        private DelegateCommand addTradeContinueCommand;
        private DelegateCommand clearDataCommand;
        private DelegateCommand checkDistinguishCommand;
        private DelegateCommand selectionChangedCommand;
        private DelegateCommand isAutoCreateCommand;
        private DelegateCommand addOrderCommand;
        private DelegateCommand<ImportModel> reduceOrderCommand;

        /// <summary>
        /// 打开
        /// </summary>
        public CustomTradeImportViewModel(Window window)
        {
            ownerWindow = window;
            // No canExecute delegate is supplied to any of these commands, so each one always
            // reports that it can execute and the handler itself must guard against bad state.
            OpenCommand = new DelegateCommand(BrowseFile);
            SelectTemplateCommand = new DelegateCommand(PreviewTemplate);
            SelectedTradeChangedCommand = new DelegateCommand(LoadOrders);
            OpenOrderTCommand = new DelegateCommand(SelectOrderFile);
            OpenItemTCommand = new DelegateCommand(SelectItemFile);
            ReadFileTCommand = new DelegateCommand(ImportTrades);
            ImportTCommand = new DelegateCommand(ImportWithProgress);
            SelectedTradeTChangedCommand = new DelegateCommand(LoadOrdersForSelectedTrade);
            DistinguishCommand = new DelegateCommand(ApplyDistinguishText);
            AddTradeCommnad = new DelegateCommand(AddCustom);
            AddTradeContinueCommnad = new DelegateCommand(ImportTradesBatch);
            ClearDataCommnad = new DelegateCommand(ClearForm);
            CheckDistinguishCommand = new DelegateCommand(OpenDialog);
            SelectionChangedCommand = new DelegateCommand(LogSelectedIndex);
            IsAutoCreateCommand = new DelegateCommand(RefreshState);
            AddOrderCommand = new DelegateCommand(AddCommand);
            // The only generic command: the view passes the ImportModel row as the command
            // parameter, and the handler receives it already typed instead of as an object.
            ReduceOrderCommand = new DelegateCommand<ImportModel>(RemoveImportModel);
            // The new binding is assigned before its States are filled. The setter compares
            // references, so this assignment raises one notification, and the States assignment
            // goes through the binding object itself.
            RegionBingding = new RegionBindingViewModel();
            RegionBingding.States = RegionLookup.RegionResolver.GetDefaultRegions();
            // The collections are created before ClearForm, UpdateImportState and Init run, so
            // those calls see empty, non-null lists rather than null.
            TradeList = new ObservableCollection<TradeInfo>();
            OrderList = new ObservableCollection<OrderInfo>();
            TradeTList = new ObservableCollection<TradeInfo>();
            OrderTList = new ObservableCollection<OrderInfo>();
            // These three calls run last, after every command, the region binding and all four
            // collections are already assigned.
            ClearForm();
            UpdateImportState(0);
            Init();
        }

        public DelegateCommand OpenCommand { get { return openCommand; } set { openCommand = value; } }
        public DelegateCommand SelectTemplateCommand { get { return selectTemplateCommand; } set { selectTemplateCommand = value; } }
        /// <summary>
        /// 手机号，省，市，区某个内容变化触发
        /// </summary>
        public DelegateCommand SelectedTradeChangedCommand { get { return selectedTradeChangedCommand; } set { selectedTradeChangedCommand = value; } }
        /// <summary>
        /// 创建交易
        /// </summary>
        public DelegateCommand OpenOrderTCommand { get { return openOrderCommand; } set { openOrderCommand = value; } }
        /// <summary>
        /// 添加交易
        /// </summary>
        public DelegateCommand OpenItemTCommand { get { return openItemCommand; } set { openItemCommand = value; } }

        /// <summary>
        /// 读取文件执行
        /// </summary>
        public DelegateCommand ReadFileTCommand { get { return readFileCommand; } set { readFileCommand = value; } }

        /// <summary>
        /// 确认导入
        /// </summary>
        public DelegateCommand ImportTCommand { get { return importCommand; } set { importCommand = value; } }
        /// <summary>
        /// 交易改变
        /// </summary>
        public DelegateCommand SelectedTradeTChangedCommand { get { return selectedTradeTChangedCommand; } set { selectedTradeTChangedCommand = value; } }
        /// <summary>
        /// 识别
        /// </summary>
        public DelegateCommand DistinguishCommand { get { return distinguishCommand; } set { distinguishCommand = value; } }
        /// <summary>
        /// 添加交易命令
        /// </summary>
        public DelegateCommand AddTradeCommnad { get { return addTradeCommand; } set { addTradeCommand = value; } }
        /// <summary>
        /// 添加交易并继续命令
        /// </summary>
        public DelegateCommand AddTradeContinueCommnad { get { return addTradeContinueCommand; } set { addTradeContinueCommand = value; } }
        /// <summary>
        /// 清空数据命令
        /// </summary>
        public DelegateCommand ClearDataCommnad { get { return clearDataCommand; } set { clearDataCommand = value; } }
        /// <summary>
        /// 识别确定命令
        /// </summary>
        public DelegateCommand CheckDistinguishCommand { get { return checkDistinguishCommand; } set { checkDistinguishCommand = value; } }

        /// <summary>
        /// Wired in the constructor to LogSelectedIndex.
        /// </summary>
        public DelegateCommand SelectionChangedCommand { get { return selectionChangedCommand; } set { selectionChangedCommand = value; } }

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged. The string must
        /// match the property name exactly, or bound controls never refresh.
        /// </summary>
        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                RaisePropertyChanged("IsOpen");
            }
        }
        /// <summary>
        /// 区域绑定
        /// </summary>
        public RegionBindingViewModel RegionBingding
        {
            get { return this.regionBinding; }
            set
            {
                // Reference comparison: assigning the same RegionBindingViewModel instance again
                // raises nothing, while a different instance always notifies, even if its contents
                // are equal.
                if (this.regionBinding != value)
                {
                    this.regionBinding = value;
                    RaisePropertyChanged("RegionBingding");
                }
            }
        }
        /// <summary>
        /// 交易号
        /// </summary>
        public string TradeNo
        {
            get { return this.tradeNo; }
            set
            {
                // Like the other form fields below, this setter notifies unconditionally, so
                // re-assigning the same text during a form reset still refreshes the bound
                // control.
                this.tradeNo = value;
                RaisePropertyChanged("TradeNo");
            }
        }
        /// <summary>
        /// 买家昵称
        /// </summary>
        public string BuyerNick
        {
            get { return this.buyerNick; }
            set
            {
                this.buyerNick = value;
                RaisePropertyChanged("BuyerNick");
            }
        }
        /// <summary>
        /// 商家备注
        /// </summary>
        public string SellerMessage
        {
            get { return this.sellerMessage; }
            set
            {
                this.sellerMessage = value;
                RaisePropertyChanged("SellerMessage");
            }
        }
        /// <summary>
        /// 收货人姓名
        /// </summary>
        public string BuyerName
        {
            get { return this.buyerName; }
            set
            {
                this.buyerName = value;
                RaisePropertyChanged("BuyerName");
            }
        }
        /// <summary>
        /// 手机
        /// </summary>
        public string Mobile
        {
            get { return this.mobile; }
            set
            {
                this.mobile = value;
                RaisePropertyChanged("Mobile");
            }
        }
        /// <summary>
        /// 收货地址
        /// </summary>
        public string Address
        {
            get { return this.address; }
            set
            {
                this.address = value;
                RaisePropertyChanged("Address");
            }
        }
        /// <summary>
        /// 留言
        /// </summary>
        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
                RaisePropertyChanged("Message");
            }
        }
        /// <summary>
        /// 电话
        /// </summary>
        public string Phone
        {
            get { return this.phone; }
            set
            {
                this.phone = value;
                RaisePropertyChanged("Phone");
            }
        }
        /// <summary>
        /// 识别文本框
        /// </summary>
        public string DistinguishText
        {
            get { return this.distinguishText; }
            set
            {
                // Holds the raw text for the distinguish handler. The setter only stores and
                // notifies the text; it does not parse or split it.
                this.distinguishText = value;
                RaisePropertyChanged("DistinguishText");
            }
        }
        /// <summary>
        /// 识别提示
        /// </summary>
        public string DistinguishTip
        {
            get { return this.distinguishTip; }
            set
            {
                // Written by code to show feedback about the distinguish text; nothing in this
                // setter validates it.
                this.distinguishTip = value;
                RaisePropertyChanged("DistinguishTip");
            }
        }
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool IsEnabel
        {
            get { return this.isEnabled; }
            set
            {
                // The raised name "IsEnabel" must match the property name exactly as written,
                // because XAML bindings look the property up by this string.
                this.isEnabled = value;
                RaisePropertyChanged("IsEnabel");
            }
        }

        public bool IsChecked
        {
            get { return this.isChecked; }
            set
            {
                // Notifies on every assignment, so a toggle that sets the same value twice still
                // reaches listeners twice.
                this.isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// 自动打单选中索引
        /// </summary>
        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            set
            {
                // A plain int with no range check. It stays 0 until assigned, and a value outside
                // the bound list's range is stored unchanged.
                this.selectedIndex = value;
                RaisePropertyChanged("SelectedIndex");
            }
        }
        /// <summary>
        /// 自动打单
        /// </summary>
        public DelegateCommand IsAutoCreateCommand { get { return isAutoCreateCommand; } set { isAutoCreateCommand = value; } }
        /// <summary>
        /// 交易添加命令
        /// </summary>
        public DelegateCommand AddOrderCommand { get { return addOrderCommand; } set { addOrderCommand = value; } }
        /// <summary>
        /// 商品项减少命令
        /// </summary>
        public DelegateCommand<ImportModel> ReduceOrderCommand { get { return reduceOrderCommand; } set { reduceOrderCommand = value; } }

        /// <summary>
        /// 导入订单信息
        /// </summary>
        public ObservableCollection<ImportModel> ImportModels
        {
            get { return this.importModels; }
            set
            {
                // Replacing the whole collection notifies through this setter. Adding or removing
                // items on the existing instance is announced by ObservableCollection itself and
                // never passes through here.
                this.importModels = value;
                RaisePropertyChanged("ImportModels");
            }
        }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get { return this.filePath; }
            set
            {
                // String equality compares text, not references: setting "a.xlsx" twice raises one
                // notification, and setting null when the field is already null raises none.
                if (this.filePath != value)
                {
                    this.filePath = value;
                    RaisePropertyChanged("FilePath");
                }
            }
        }
        /// <summary>
        /// 导入进度条显示
        /// </summary>
        public Visibility ProgressBarVisibility
        {
            get { return this.progressBarVisibility; }
            set
            {
                // Visibility is an enum, so the comparison is by value. Setting Collapsed while
                // the value is already Collapsed raises nothing.
                if (this.progressBarVisibility != value)
                {
                    this.progressBarVisibility = value;
                    RaisePropertyChanged("ProgressBarVisibility");
                }
            }
        }
        /// <summary>
        /// 导入成功显示
        /// </summary>
        public Visibility StatusVisibility
        {
            get { return this.statusVisibility; }
            set
            {
                // Same guard as ProgressBarVisibility: only a change between Visible, Hidden and
                // Collapsed raises StatusVisibility.
                if (this.statusVisibility != value)
                {
                    this.statusVisibility = value;
                    RaisePropertyChanged("StatusVisibility");
                }
            }
        }
    }
}
