/*
 * Holds the state of a window that prints delivery notes and invoices for groups of trades, and
 * shows that state to the view through change-notifying properties and three commands. A caller
 * builds it from a dictionary of trade lists keyed by string plus option flags. The longer
 * constructor also takes a dictionary of user forms and a smart-mode flag, and it creates an empty
 * per-form trade map. Init must then be called with the owning window: it creates the message list
 * and key map, flattens the groups, sets button visibility and loads the app config list, and only
 * then passes the window to InitializePrintController.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Interactivity;
using System.Windows;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.DAL;
using log4net;
using System.Windows.Controls;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using BarcodeLib;
using System.Xml.Serialization;
using System.Drawing.Printing;
using System.Threading;
using System.Printing;
using NPOI.HSSF.UserModel;
using Microsoft.Win32;
using NPOI.SS.UserModel;
using Microsoft.Reporting.WinForms;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using System.IO.Compression;
using System.Windows.Forms;
using WebSocket4Net;
using Zenmetra.Controller.PrintController;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModelV2 : ZenmetraViewModel
    {
        #region 字段属性
        /// <summary>
        /// Becomes the window Title in the first constructor, which both constructors run.
        /// </summary>
        private string windowTitle = "打印发货单 2.0";
        /// <summary>
        /// Static logger named "LogDebug", shared by every instance of this view model.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger("LogDebug");
        /// <summary>
        /// These business-layer objects are static, so they are created once for the class and
        /// shared by every instance.
        /// </summary>
        private static Zenmetra.BLL.DlyCorp dlyCorp = new Zenmetra.BLL.DlyCorp();
        private static readonly Zenmetra.BLL.Trade trade = new Zenmetra.BLL.Trade();
        private static readonly Zenmetra.BLL.UserDlyForms userDlyFormsBll = new Zenmetra.BLL.UserDlyForms();

        /// <summary>
        /// Trade groups from the constructor, unchanged here. Init turns each key into a FileName
        /// entry and each trade into an allSelectedTrades entry.
        /// </summary>
        Dictionary<string, List<TradeInfo>> fOrders = null;
        /// <summary>
        /// Replaced by a new empty map on every Init call, so it never keeps entries from an
        /// earlier call.
        /// </summary>
        private ConcurrentDictionary<string, TradeInfo> tradesByKey;
        private bool generatePrintNo = false;
        /// <summary>
        /// Holds the constructor's isThreePl argument.
        /// </summary>
        private bool includeDetails = false;
        private System.Windows.Window ownerWindow;
        /// <summary>
        /// Readonly, so only the constructor sets it. Init reads it to decide whether the close and
        /// ship buttons are collapsed.
        /// </summary>
        private readonly bool isGarrorenMode = false;
        private KDPrintTemplateFile printTemplateFile = null;
        private ConcurrentQueue<TradeInfo> pendingTrades = new ConcurrentQueue<TradeInfo>();
        private ConcurrentDictionary<string, string> pendingFileMap = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Keys of fOrders in enumeration order. Only Init appends to it and nothing here clears
        /// it.
        /// </summary>
        private List<string> FileName = new List<string>();
        private List<TradeInfo> selectedTrades = null;
        private bool isInitialized = false;
        private UserDlyFormsInfo currentUserForm;

        /// <summary>
        /// 多个打印关闭
        /// </summary>
        public ClosePrintDlyAndInvoiceV2EventHandler hander = null;
        /// <summary>
        /// 打印转发事件
        /// </summary>
        public PrintComplateEventHandler PrintComplateHandler = null;

        /// <summary>
        /// The true default never lasts, because the first constructor, which both constructors
        /// run, always overwrites it with isReGenerateOld.
        /// </summary>
        private bool regenerateOldMode = true;

        private Dictionary<int, string> formNames = new Dictionary<int, string>();

        /// <summary>
        /// Null when the first constructor is used; only the longer constructor assigns it.
        /// </summary>
        Dictionary<string, UserDlyFormsInfo> userFormsByBillNo = null;

        /// <summary>
        /// Starts unsignaled, so any wait on it blocks until Set is called.
        /// </summary>
        System.Threading.ManualResetEvent completionSignal = new System.Threading.ManualResetEvent(false);

        bool hasError = false, isCancelled = false;

        int pendingCount = 0;

        int retryCount;

        /// <summary>
        /// Every trade from every group, in the same order Init walked fOrders.
        /// </summary>
        List<TradeInfo> allSelectedTrades = new List<TradeInfo>();

        private Zenmetra.BLL.AppConfig appConfigService = new Zenmetra.BLL.AppConfig();

        /// <summary>
        /// Null until Init fills it, so reading it before Init gives null.
        /// </summary>
        List<AppConfigInfo> appConfigs = null;

        /// <summary>
        /// Null after the first constructor and an empty dictionary after the second, so code using
        /// it has to handle both.
        /// </summary>
        private Dictionary<int, List<TradeInfo>> tradesByForm;

        private bool isAutoInvoice = false;
        private bool isPrintBusy = false;
        /// <summary>
        /// False unless the longer constructor sets it from isSmart.
        /// </summary>
        private bool isSmartMode = false;
        private bool isGarrorenOrder = false;

        private WebSocketController printSocket;

        private List<TradeInfo> printableTrades = null;

        private System.Windows.Controls.ListView listViewControl;
        /// <summary>
        /// Plain field pass-through with no change notification, so bindings are not told when it
        /// is reassigned.
        /// </summary>
        public System.Windows.Controls.ListView ListView
        {
            get { return listViewControl; }
            set { listViewControl = value; }
        }

        private DelegateCommand winClosedCommandField;
        /// <summary>
        /// 退出命令
        /// </summary>
        public DelegateCommand WinClosedCommand
        {
            get { return winClosedCommandField; }
            set { winClosedCommandField = value; }
        }

        private DelegateCommand cancelSendCommandField;
        /// <summary>
        /// 取消发货
        /// </summary>
        public DelegateCommand CancelSendKDCommand
        {
            get { return cancelSendCommandField; }
            set { cancelSendCommandField = value; }
        }

        private DelegateCommand<System.Windows.Window> sendFhCommandField;
        /// <summary>
        /// 发货
        /// </summary>
        public DelegateCommand<System.Windows.Window> SendFHCommand
        {
            get { return sendFhCommandField; }
            set { sendFhCommandField = value; }
        }
        private ObservableCollection<PrintMessage> printMessages;
        /// <summary>
        /// 打印任务绑定集合
        /// </summary>
        public ObservableCollection<PrintMessage> PrintMessageItem
        {
            get { return printMessages; }
            set
            {
                // Compares references, so the new collection assigned on each Init always raises
                // the notification, even when it is empty.
                if (printMessages != value)
                {
                    printMessages = value;
                    RaisePropertyChanged("PrintMessageItem");
                }
            }
        }
        private string statusInfoText;
        public string StatusInfo
        {
            get
            {
                return statusInfoText;
            }
            set
            {
                // String comparison is by value, so assigning equal text raises no
                // PropertyChanged.
                if (statusInfoText != value)
                {
                    statusInfoText = value;
                    RaisePropertyChanged("StatusInfo");
                }
            }
        }

        private string statusMsgText;
        /// <summary>
        /// 电子面单提示
        /// </summary>
        public string StatusMsg
        {
            get
            {
                return statusMsgText;
            }
            set
            {
                if (statusMsgText != value)
                {
                    statusMsgText = value;
                    RaisePropertyChanged("StatusMsg");
                }
            }
        }

        private string dzmdMessage;
        /// <summary>
        /// 电子面单提示
        /// </summary>
        public string DzmdMsg
        {
            get
            {
                return dzmdMessage;
            }
            set
            {
                if (dzmdMessage != value)
                {
                    dzmdMessage = value;
                    RaisePropertyChanged("DzmdMsg");
                }
            }
        }

        private int printIndex;
        /// <summary>
        /// 打印状态信息下标
        /// </summary>
        public int PrintMessageIndex
        {
            get
            {
                return printIndex;
            }
            set
            {
                if (printIndex != value)
                {
                    printIndex = value;
                    RaisePropertyChanged("PrintMessageIndex");
                }
            }
        }
        private Visibility sendFhVisibilityState;
        /// <summary>
        /// 设置发货按钮是否可见
        /// </summary>
        public Visibility SendFHVisibility
        {
            get
            {
                return sendFhVisibilityState;
            }
            set
            {
                if (sendFhVisibilityState != value)
                {
                    sendFhVisibilityState = value;
                    RaisePropertyChanged("SendFHVisibility");
                }
            }
        }
        private Visibility closeVisibilityState;
        /// <summary>
        /// 设置关闭按钮可见性属性
        /// </summary>
        public Visibility CloseVisibility
        {
            get
            {
                return closeVisibilityState;
            }
            set
            {
                if (closeVisibilityState != value)
                {
                    closeVisibilityState = value;
                    RaisePropertyChanged("CloseVisibility");
                }
            }
        }

        /// <summary>
        /// Starts with the same text Init sets in non-Garroren mode, so that assignment raises no
        /// change notification.
        /// </summary>
        private string btnCancelSendText = "取消发货";
        /// <summary>
        /// 取消发货按钮上的文字
        /// </summary>
        public string BtnCancelSendKDText
        {
            get
            {
                return btnCancelSendText;
            }
            set
            {
                if (btnCancelSendText != value)
                {
                    btnCancelSendText = value;
                    RaisePropertyChanged("BtnCancelSendKDText");
                }
            }
        }
        /// <summary>
        /// Cancel starts enabled, while SendFHEnabled and CloseEnabled start false as bool
        /// defaults, so only cancel is usable until something enables the others.
        /// </summary>
        private bool cancelSendEnabledState = true;
        /// <summary>
        /// 取消发货按钮是否可用
        /// </summary>
        public bool CancelSendKDEnabled
        {
            get
            {
                return cancelSendEnabledState;
            }
            set
            {
                if (cancelSendEnabledState != value)
                {
                    cancelSendEnabledState = value;
                    RaisePropertyChanged("CancelSendKDEnabled");
                }
            }
        }

        private bool sendFhEnabledState;
        /// <summary>
        /// 发货按钮可用性属性
        /// </summary>
        public bool SendFHEnabled
        {
            get
            {
                return sendFhEnabledState;
            }
            set
            {
                if (sendFhEnabledState != value)
                {
                    sendFhEnabledState = value;
                    RaisePropertyChanged("SendFHEnabled");
                }
            }
        }

        private bool closeEnabledState;
        /// <summary>
        /// 设置关闭按钮不可用属性
        /// </summary>
        public bool CloseEnabled
        {
            get { return closeEnabledState; }
            set
            {
                if (closeEnabledState != value)
                {
                    closeEnabledState = value;
                    RaisePropertyChanged("CloseEnabled");
                }
            }
        }

        #endregion

        #region 绑定方法
        /// <summary>
        /// NoInlining keeps the JIT from inlining this constructor into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrintDlyAndInvoiceViewModelV2(Dictionary<string, List<TradeInfo>> mdOrders, bool genPrintNo, bool isGarroren, bool isReGenerateOld, bool isThreePl)
        {
            Title = windowTitle;

            // The flags are only stored here, and nothing is read or loaded until Init.
            fOrders = mdOrders;
            generatePrintNo = genPrintNo;
            includeDetails = isThreePl;
            isGarrorenMode = isGarroren;
            regenerateOldMode = isReGenerateOld;

            // Binds the close command to RequestStop, the cancel command to ResetPrintState, and
            // the ship command to HandleClose, which receives the window passed as the command
            // parameter.
            WinClosedCommand = new DelegateCommand(new Action(RequestStop));
            CancelSendKDCommand = new DelegateCommand(new Action(ResetPrintState));
            SendFHCommand = new DelegateCommand<System.Windows.Window>(new Action<System.Windows.Window>(HandleClose));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrintDlyAndInvoiceViewModelV2(Dictionary<string, List<TradeInfo>> mdOrders, Dictionary<string, UserDlyFormsInfo> userDlyForms, bool genPrintNo, bool isGarroren, bool isReGenerateOld, bool isSmart, bool isThreePl)
            : this(mdOrders, genPrintNo, isGarroren, isReGenerateOld, isThreePl)
        {
            isSmartMode = isSmart;

            userFormsByBillNo = userDlyForms;

            // Starts empty so form groups can be added without a null check; the first constructor
            // leaves it null.
            tradesByForm = new Dictionary<int, List<TradeInfo>>();
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init(System.Windows.Window win)
        {
            ownerWindow = win;
            // A fresh collection each call, bound through PrintMessageItem, so earlier print
            // messages are dropped on every Init.
            PrintMessageItem = new ObservableCollection<PrintMessage>();
            tradesByKey = new ConcurrentDictionary<string, TradeInfo>();
            // Flattens the groups in the dictionary's enumeration order. For example
            // {"A":[t1,t2],"B":[t3]} gives FileName ["A","B"] and allSelectedTrades [t1,t2,t3]. Both
            // lists are only appended to, so a second Init call adds every key and trade again,
            // while PrintMessageItem and tradesByKey above are replaced. A null fOrders throws
            // here.
            foreach (var aModel in fOrders)
            {
                FileName.Add(aModel.Key);
                foreach (var model in aModel.Value)
                {
                    allSelectedTrades.Add(model);
                }
            }

            // The Visibility fields start as Visible, the enum's zero value. In Garroren mode the
            // close and ship buttons therefore stay shown, and only non-Garroren mode collapses them.
            if (!isGarrorenMode)
            {
                CloseVisibility = System.Windows.Visibility.Collapsed;
                SendFHVisibility = System.Windows.Visibility.Collapsed;
                BtnCancelSendKDText = "取消发货";
            }
            // Passes null as the argument and stores the result, so appConfigs is filled before
            // the print controller is set up.
            appConfigs = appConfigService.GetModelList(null);

            // Last step, run once fields, trade lists, visibility and config are all in place; it
            // gets the same window stored in ownerWindow.
            InitializePrintController(win);
        }
    }
}
