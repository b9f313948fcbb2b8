/*
 * Backs the order printing window: it takes orders grouped by string key, flattens them into one
 * list of selected trades, and prepares the window's state before the printing setup starts. The
 * constructors store the groups and flags and wire three commands. Init must be called afterwards
 * with the window. It creates the message collection and trade map, reads the group keys and
 * trades, sets button visibility and the title, loads app configs, and only then calls
 * InitializePrinting. The bindable properties raise a change notification only when the new value
 * differs from the stored one.
 */
using DevExpress.Mvvm;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Printing;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controller.PrintController;
using Zenmetra.Models;
using Graphics = System.Drawing.Graphics;
using PrintDialog = System.Windows.Controls.PrintDialog;
using Rectangle = System.Drawing.Rectangle;
using System.Windows.Media;

using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;



namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Provides the backing data source for the print JD delivery and invoice window.
    /// Manages order display, status updates, and the web-socket-based printing workflow for both JD and non-JD orders.
    /// </summary>
    public partial class PrintJdDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Default title that the constructor assigns to Title.
        /// </summary>
        string windowTitle = "订单打印";
        /// <summary>
        /// GetCurrentMethod().DeclaringType resolves to this class, so log entries carry the
        /// PrintJdDlyAndInvoiceViewModel name.
        /// </summary>
        private static readonly log4net.ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //发货物流清单
        private static Zenmetra.BLL.DlyCorp DlyCorpService = new Zenmetra.BLL.DlyCorp();
        /// <summary>
        /// These service fields are static, so each service object is created once for the class
        /// and shared by every view model instance.
        /// </summary>
        private static readonly Zenmetra.BLL.Trade TradeService = new Zenmetra.BLL.Trade();
        private static readonly Zenmetra.BLL.DzmdDlyBillNo DzmdDlyBillNoService = new Zenmetra.BLL.DzmdDlyBillNo();
        private static readonly Zenmetra.BLL.UserDlyForms UserDlyFormsService = new Zenmetra.BLL.UserDlyForms();
        //将要打印的订单--分组
        private Dictionary<string, List<TradeInfo>> ordersByKey = null;

        //待处理的订单队列
        ConcurrentDictionary<string, TradeInfo> tradesByKey = null;

        //是否使用打印单号
        private bool genPrintNo = false;
        /// <summary>
        /// Null until Init stores the window passed to it.
        /// </summary>
        private Window ownerWindow;
        /// <summary>
        /// Readonly, so it is assigned only in the constructor and fixes the garroren or non-garroren
        /// layout for the instance's lifetime.
        /// </summary>
        private readonly bool isGarroren = false;
        private KDPrintTemplateFile printTemplateFile = null;
        /// <summary>
        /// Thread-safe queue, so trades can be enqueued and dequeued from different threads without
        /// an explicit lock; it starts empty with each instance.
        /// </summary>
        ConcurrentQueue<TradeInfo> PendingTrades = new ConcurrentQueue<TradeInfo>();
        /// <summary>
        /// Thread-safe map from one string to another, created empty with the instance.
        /// </summary>
        private ConcurrentDictionary<string, string> printResults = new ConcurrentDictionary<string, string>();
        //发货清单
        private List<string> FileName = new List<string>();
        private List<TradeInfo> TradeList = null;

        private bool isPrintInProgress = false;

        Zenmetra.Models.UserDlyFormsInfo currentUserForm;

        /// <summary>
        /// Public delegate field left null by both constructors; it stays null until assigned from
        /// outside.
        /// </summary>
        public ClosePrintDlyAndInvoiceV2EventHandler hander = null;

        //打印完成时触发订单执行发货并上传到服务器
        public PrintComplateEventHandler PrintComplateHandler = null;
        private bool IsFiltered = true;
        Dictionary<int, string> Messages = new Dictionary<int, string>();
        /// <summary>
        /// Only the longer constructor sets this map of forms keyed by string; with the shorter
        /// constructor it stays null.
        /// </summary>
        private Dictionary<string, UserDlyFormsInfo> dlyFormsByShop = null;

        /// <summary>
        /// Created unsignaled. Once Set, a ManualResetEvent stays signaled and releases every
        /// waiter until Reset is called.
        /// </summary>
        ManualResetEvent DoneEvent = new ManualResetEvent(false);
        bool isSendingFh = false;

        private bool IsDisposed = false;

        /// <summary>
        /// Both counters start at zero with each instance.
        /// </summary>
        private int sentCount = 0;

        int failedCount = 0;

        /// <summary>
        /// Init fills this list with every trade from every group. It is never cleared there, so a
        /// second Init call would append the same trades again.
        /// </summary>
        List<TradeInfo> selectedTrades = new List<TradeInfo>();

        private Zenmetra.BLL.AppConfig appConfigService = new Zenmetra.BLL.AppConfig();

        private List<Zenmetra.Models.AppConfigInfo> appConfigs = null;

        /// <summary>
        /// Only the longer constructor creates this empty map; the shorter one leaves it null.
        /// </summary>
        private Dictionary<int, List<TradeInfo>> TradeGroups;

        private bool IsClosing = false;

        private bool IsPrintPending = false;

        private WebSocketController printSocket;

        private System.Windows.Controls.ListView listViewControl;
        /// <summary>
        /// Plain pass-through with no change notification, unlike the bindable properties below.
        /// </summary>
        public System.Windows.Controls.ListView ListView
        {
            get { return listViewControl; }
            set { listViewControl = value; }
        }

        private DevExpress.Mvvm.DelegateCommand winClosedCommand;
        /// <summary>
        /// The command properties raise no change notification, so replacing a command after the
        /// view has bound to it does not update the binding.
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand WinClosedCommand
        {
            get { return winClosedCommand; }
            set { winClosedCommand = value; }
        }

        private DevExpress.Mvvm.DelegateCommand cancelSendKdCommand;
        public DevExpress.Mvvm.DelegateCommand CancelSendKDCommand
        {
            get { return cancelSendKdCommand; }
            set { cancelSendKdCommand = value; }
        }

        private DevExpress.Mvvm.DelegateCommand<System.Windows.Window> sendFhCommand;
        public DevExpress.Mvvm.DelegateCommand<System.Windows.Window> SendFHCommand
        {
            get { return sendFhCommand; }
            set { sendFhCommand = value; }
        }

        /// <summary>Print messages shown in the window.</summary>
        ObservableCollection<PrintMessage> printMessageItems;
        /// <summary>
        /// Init assigns a fresh collection here, which raises PrintMessageItem so a bound list
        /// switches to the new instance.
        /// </summary>
        public ObservableCollection<PrintMessage> PrintMessageItem
        {
            get
            {
                return printMessageItems;
            }
            set
            {
                // ObservableCollection has no equality overload, so this compares references;
                // assigning the same collection again raises nothing.
                if (printMessageItems != value)
                {
                    printMessageItems = value;
                    RaisePropertyChanged("PrintMessageItem");
                }
            }
        }

        /// <summary>Status information text.</summary>
        string statusInfoValue;
        public string StatusInfo
        {
            get
            {
                return statusInfoValue;
            }
            set
            {
                // String != compares contents, so assigning equal text raises no notification even
                // if it is a different string object.
                if (statusInfoValue != value)
                {
                    statusInfoValue = value;
                    RaisePropertyChanged("StatusInfo");
                }
            }
        }

        /// <summary>Printing status text.</summary>
        string statusMsgValue;
        public string StatusMsg
        {
            get
            {
                return statusMsgValue;
            }
            set
            {
                if (statusMsgValue != value)
                {
                    statusMsgValue = value;
                    RaisePropertyChanged("StatusMsg");
                }
            }
        }

        /// <summary>Electronic waybill message text.</summary>
        string dzmdMsgValue;
        public string DzmdMsg
        {
            get
            {
                return dzmdMsgValue;
            }
            set
            {
                if (dzmdMsgValue != value)
                {
                    dzmdMsgValue = value;
                    RaisePropertyChanged("DzmdMsg");
                }
            }
        }

        /// <summary>Index of the current print message.</summary>
        int printMessageIndex;
        public int PrintMessageIndex
        {
            get
            {
                return printMessageIndex;
            }
            set
            {
                if (printMessageIndex != value)
                {
                    printMessageIndex = value;
                    RaisePropertyChanged("PrintMessageIndex");
                }
            }
        }

        /// <summary>Visibility of the send button.</summary>
        Visibility sendFhVisibilityValue;
        public Visibility SendFHVisibility
        {
            get
            {
                return sendFhVisibilityValue;
            }
            set
            {
                if (sendFhVisibilityValue != value)
                {
                    sendFhVisibilityValue = value;
                    RaisePropertyChanged("SendFHVisibility");
                }
            }
        }


        /// <summary>Visibility of the close button.</summary>
        Visibility closeVisibilityValue;
        public Visibility CloseVisibility
        {
            get
            {
                return closeVisibilityValue;
            }
            set
            {
                if (closeVisibilityValue != value)
                {
                    closeVisibilityValue = value;
                    RaisePropertyChanged("CloseVisibility");
                }
            }
        }


        /// <summary>Text of the cancel button.</summary>
        string btnCancelSendKdText = "取消发快递";
        public string BtnCancelSendKDText
        {
            get
            {
                return btnCancelSendKdText;
            }
            set
            {
                if (btnCancelSendKdText != value)
                {
                    btnCancelSendKdText = value;
                    RaisePropertyChanged("BtnCancelSendKDText");
                }
            }
        }

        /// <summary>Whether the cancel button is enabled.</summary>
        bool cancelSendKdEnabled = true;
        /// <summary>
        /// Starts enabled, while the send and close buttons start disabled because a bool field
        /// defaults to false.
        /// </summary>
        public bool CancelSendKDEnabled
        {
            get
            {
                return cancelSendKdEnabled;
            }
            set
            {
                if (cancelSendKdEnabled != value)
                {
                    cancelSendKdEnabled = value;
                    RaisePropertyChanged("CancelSendKDEnabled");
                }
            }
        }

        /// <summary>Whether the send button is enabled.</summary>
        bool sendFhEnabled;
        /// <summary>
        /// False until something sets it, so the send button starts disabled.
        /// </summary>
        public bool SendFHEnabled
        {
            get
            {
                return sendFhEnabled;
            }
            set
            {
                if (sendFhEnabled != value)
                {
                    sendFhEnabled = value;
                    RaisePropertyChanged("SendFHEnabled");
                }
            }
        }


        /// <summary>Whether the close button is enabled.</summary>
        bool closeEnabled;
        public bool CloseEnabled
        {
            get
            {
                return closeEnabled;
            }
            set
            {
                if (closeEnabled != value)
                {
                    closeEnabled = value;
                    RaisePropertyChanged("CloseEnabled");
                }
            }
        }



        List<TradeInfo> filteredTrades = null;


        /// <summary>Initializes a new instance of the <see cref="PrintJdDlyAndInvoiceViewModel"/> class.
        /// 构造函数,适用于全新的打印功能.
        /// </summary>
        /// <param name="mdOrders">.</param>
        /// <param name="genPrintNo">if set to <c>true</c> [gen print no].</param>
        /// <param name="isGarroren">if set to <c>true</c> [is garroren].</param>
        /// <param name="isReGenerateOld"></param>
        public PrintJdDlyAndInvoiceViewModel(Dictionary<string, List<TradeInfo>> mdOrders, bool genPrintNo, bool isGarroren, bool isReGenerateOld)
        {
            // The non-garroren path in Init replaces this title.
            Title = windowTitle;
            // The reference is stored, not the contents, so changes the caller makes to the
            // dictionary before Init runs are seen when Init reads it.
            ordersByKey = mdOrders;
            this.genPrintNo = genPrintNo;
            this.isGarroren = isGarroren;
            // IsFiltered takes isReGenerateOld directly, replacing its field default of true.
            IsFiltered = isReGenerateOld;
            // Window close runs SignalDone and the cancel button runs WaitForPrintCompletion. The
            // send button runs RaiseClosePrint and receives a Window as its command parameter.
            WinClosedCommand = new DevExpress.Mvvm.DelegateCommand(this.SignalDone);
            CancelSendKDCommand = new DevExpress.Mvvm.DelegateCommand(this.WaitForPrintCompletion);
            SendFHCommand = new DevExpress.Mvvm.DelegateCommand<Window>(RaiseClosePrint);
        }

        /// <summary>Initializes a new instance of the <see cref="PrintJdDlyAndInvoiceViewModel"/> class.
        /// 构造函数,适用于全新的打印功能.
        /// </summary>
        /// <param name="mdOrders">.</param>
        /// <param name="genPrintNo">if set to <c>true</c> [gen print no].</param>
        /// <param name="userDlyForms"></param>
        /// <param name="isGarroren">if set to <c>true</c> [is garroren].</param>
        /// <param name="isReGenerateOld"></param>
        public PrintJdDlyAndInvoiceViewModel(Dictionary<string, List<TradeInfo>> mdOrders, Dictionary<string, UserDlyFormsInfo> userDlyForms, bool genPrintNo, bool isGarroren, bool isReGenerateOld) : this(mdOrders, genPrintNo, isGarroren, isReGenerateOld)
        {
            // These lines run after the chained constructor has set every field, flag and command.
            // This overload adds only the forms map and an empty group map.
            dlyFormsByShop = userDlyForms;
            TradeGroups = new Dictionary<int, List<TradeInfo>>();
        }

        /// <summary>Initialises this instance.  </summary>
        /// <param name="win"></param>
        public void Init(Window win)
        {
            // Init must run after construction, because it reads ordersByKey and isGarroren as set
            // by the constructor.
            ownerWindow = win;
            PrintMessageItem = new ObservableCollection<PrintMessage>();
            // A new map replaces any earlier one, unlike FileName and selectedTrades, which are
            // appended to.
            tradesByKey = new ConcurrentDictionary<string, TradeInfo>();
            // A null dictionary from the constructor throws NullReferenceException here. Example:
            // groups {"A": [t1, t2], "B": [t3]} give FileName ["A", "B"] and selectedTrades [t1,
            // t2, t3], in the dictionary's enumeration order. An empty dictionary leaves both
            // lists unchanged.
            foreach (var kp in ordersByKey)
            {
                FileName.Add(kp.Key);
                foreach (TradeInfo ti in kp.Value)
                {
                    selectedTrades.Add(ti);
                }
            }
            // Both visibility fields default to Visibility.Visible, the enum's zero value. Only
            // the non-garroren path hides the close and send buttons, and it replaces the
            // constructor's title with a resource string.
            if (!isGarroren)
            {
                CloseVisibility = Visibility.Collapsed;
                SendFHVisibility = Visibility.Collapsed;
                Title = global::Resources2.ResourceLookup.GetString2(129422);
            }

            // Passes null as the argument and stores the result before InitializePrinting is
            // called, so the list is already in place when printing setup runs.
            appConfigs = appConfigService.GetModelList(null);

            // Last step, so the window, the message collection, the trade lists, visibility, title
            // and configs are all set when it runs.
            InitializePrinting(win);
        }
    }
}
