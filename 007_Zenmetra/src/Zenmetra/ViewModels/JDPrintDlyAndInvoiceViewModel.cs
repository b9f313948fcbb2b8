/*
 * Runs the window that shows progress while a batch of trades is printed. A constructor stores the
 * trades, flags and login info and binds the window's close, cancel and send commands to
 * CancelSend, RunSendKDLoop and ProcessPrintBatch. The overload that takes a delivery form also
 * loads that form's XML template and sets hasMatchingElement when a Title element's text matches a
 * resource string. Init must be called next with the owning window. It creates the message list
 * and the trade dictionary, copies the trades into selectedTrades, loads the app config list and
 * then starts the print worker. Several fields are concurrent collections or a wait handle that
 * hold the state for that work.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Xml;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 京东打印发货单与发票视图模型
    /// </summary>
    public partial class JDPrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        private string windowTitle = "正在打印批发单";
        /// <summary>
        /// The logger is named after the declaring type, found by reflection on the field
        /// initialiser's method.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// These static fields are shared by every instance of the view model. dlyCorp is not
        /// readonly, so it can be replaced for all instances at once.
        /// </summary>
        private static DlyCorp dlyCorp = new DlyCorp();
        private static readonly Trade trade = new Trade();
        private static readonly DzmdDlyBillNo dzmdDlyBillNo = new DzmdDlyBillNo();
        private static readonly UserDlyForms userDlyForms = new UserDlyForms();
        private List<TradeInfo> TradeInfos = null;
        private ConcurrentDictionary<string, TradeInfo> tradesByKey;
        private bool genPrintNo = false;
        private string formName = "";
        private Window OwnerWindow;
        private KDPrintTemplate model = null;
        private JdTemplatePrinting.TemplatePrinter PrintJob = null;
        private LoginInfo loginInfo;
        private bool isGarroren = false;
        private bool hasMatchingElement;
        private ConcurrentQueue<TradeInfo> pendingTrades = new ConcurrentQueue<TradeInfo>();

        private ConcurrentDictionary<string, string> fileMap = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// The value is read from an app config key whose name comes from the resource table. A
        /// missing or non-numeric value gives 0.
        /// </summary>
        private int TID = ObjectConversion.Conversions.ToInt32OrDefault(ConfigAccess.AppConfigHelper.ReadConfigValue(Resources2.ResourceLookup.GetString2(139052)), 0);
        /// <summary>
        /// Read the same way as TID, from a different key. It falls back to 0 in the same cases.
        /// </summary>
        private int DZMD_TID = ObjectConversion.Conversions.ToInt32OrDefault(ConfigAccess.AppConfigHelper.ReadConfigValue(Resources2.ResourceLookup.GetString2(139080)), 0);
        private List<string> FileName = new List<string>();
        private List<TradeInfo> printedTrades = null;
        private bool isLoaded = false;

        /// <summary>
        /// 用于发货单打印
        /// </summary>
        private KDPrintTemplateFile TemplateFile = null;
        public ClosePrintDlyAndInvoiceEventHandler hander = null;
        private bool isBatchMode = true;
        private Dictionary<int, string> indexedNames = new Dictionary<int, string>();
        private Zenmetra.Models.UserDlyFormsInfo selectedForm = null;
        /// <summary>
        /// The event starts unsignalled, so any WaitOne call blocks until Set is called on it.
        /// </summary>
        private ManualResetEvent WorkAvailable = new ManualResetEvent(false);

        private bool IsStopped = false;
        private bool isCancelled = false;
        private int autoNum = 0;
        private List<TradeInfo> selectedTrades = new List<TradeInfo>();

        private AppConfig appConfig = new AppConfig();
        private List<AppConfigInfo> appConfigs = null;
        private Dictionary<int, List<TradeInfo>> tradesByGroup;
        private bool isBusy = false;
        private bool isBatchPrepared = false;
        private int pageIndex;
        private List<TradeInfo> pendingPrintTrades = null;

        #region 属性绑定
        private System.Windows.Controls.ListView listView;
        public System.Windows.Controls.ListView ListView
        {
            get { return listView; }
            set { listView = value; }
        }
        public DelegateCommand WinClosedCommand { get; set; }//关闭页面

        private DelegateCommand cancelSendCommand;
        public DelegateCommand CancelSendKDCommand
        {
            get { return cancelSendCommand; }
            set { cancelSendCommand = value; }
        }

        private DelegateCommand<Window> sendFhCommand;
        public DelegateCommand<Window> SendFHCommand
        {
            get { return sendFhCommand; }
            set { sendFhCommand = value; }
        }

        private ObservableCollection<PrintMessage> printMessages;
        public ObservableCollection<PrintMessage> PrintMessageItem
        {
            get { return printMessages; }
            set
            {
                if (printMessages != value)
                {
                    printMessages = value;
                    // Like every setter here, it raises PropertyChanged only when the value
                    // actually changes. Assigning an equal value notifies no binding.
                    base.RaisePropertyChanged("PrintMessageItem");
                }
            }
        }

        string statusInfo;
        public string StatusInfo
        {
            get { return statusInfo; }
            set
            {
                if (statusInfo != value)
                {
                    statusInfo = value;
                    RaisePropertyChanged("StatusInfo");

                }
            }
        }

        string statusMsg;
        public string StatusMsg
        {
            get { return statusMsg; }
            set
            {
                if (statusMsg != value)
                {
                    statusMsg = value;
                    RaisePropertyChanged("StatusMsg");
                }
            }
        }

        string dzmdMsg;
        public string DzmdMsg
        {
            get { return dzmdMsg; }
            set
            {
                if (dzmdMsg != value)
                {
                    dzmdMsg = value;
                    RaisePropertyChanged("DzmdMsg");
                }
            }
        }

        private int printMessageIndex;
        public int PrintMessageIndex
        {
            get { return printMessageIndex; }
            set
            {
                if (printMessageIndex != value)
                {
                    printMessageIndex = value;
                    RaisePropertyChanged("PrintMessageIndex");
                }
            }
        }

        private Visibility sendFhVisibility = Visibility.Visible;//发货单
        public Visibility SendFHVisibility
        {
            get { return sendFhVisibility; }
            set
            {
                if (sendFhVisibility != value)
                {
                    sendFhVisibility = value;
                    RaisePropertyChanged("SendFHVisibility");
                }
            }
        }

        private Visibility closeVisibility = System.Windows.Visibility.Visible;
        public Visibility CloseVisibility
        {
            get { return closeVisibility; }
            set
            {
                if (closeVisibility != value)
                {
                    closeVisibility = value;
                    RaisePropertyChanged("CloseVisibility");
                }
            }
        }

        /// <summary>
        /// The button's starting caption comes from the resource table, not from a literal.
        /// </summary>
        private string cancelSendKdText = Resources2.ResourceLookup.GetString2(129410);
        public string BtnCancelSendKDText
        {
            get { return cancelSendKdText; }
            set
            {
                if (cancelSendKdText != value)
                {
                    cancelSendKdText = value;
                    RaisePropertyChanged("BtnCancelSendKDText");

                }
            }
        }

        private bool cancelSendKdEnabled = true;
        public bool CancelSendKDEnabled
        {
            get { return cancelSendKdEnabled; }
            set
            {
                if (cancelSendKdEnabled != value)
                {
                    cancelSendKdEnabled = value;
                    RaisePropertyChanged("CancelSendKDEnabled");
                }
            }
        }

        /// <summary>
        /// The send button starts disabled, while the close and cancel controls start visible or
        /// enabled.
        /// </summary>
        private bool sendFhEnabled = false;
        public bool SendFHEnabled
        {
            get { return sendFhEnabled; }
            set
            {
                if (sendFhEnabled != value)
                {
                    sendFhEnabled = value;
                    RaisePropertyChanged("SendFHEnabled");
                }
            }
        }

        private bool closeEnabled;
        public bool CloseEnabled
        {
            get { return closeEnabled; }
            set
            {
                if (closeEnabled != value)
                {
                    closeEnabled = value;
                    RaisePropertyChanged("CloseEnabled");
                }
            }
        }
        #endregion

        //批量打印构造
        public JDPrintDlyAndInvoiceViewModel(List<TradeInfo> trades, bool genPrintNo, bool isGarroren, bool isReGenerateOld, LoginInfo logininfo)
        {
            // The window title starts from the windowTitle field.
            this.Title = windowTitle;
            TradeInfos = trades;
            this.genPrintNo = genPrintNo;
            this.isGarroren = isGarroren;
            // The value stored in isBatchMode is the isReGenerateOld argument.
            this.isBatchMode = isReGenerateOld;
            this.loginInfo = logininfo;
            // Closing the window and pressing cancel are bound to different handlers: closing runs
            // CancelSend, and the cancel command runs RunSendKDLoop.
            this.WinClosedCommand = new DelegateCommand(CancelSend);
            this.CancelSendKDCommand = new DelegateCommand(RunSendKDLoop);
            // The send command takes the Window as its parameter, so the view must pass the window
            // in its command binding.
            this.SendFHCommand = new DelegateCommand<Window>(ProcessPrintBatch);
        }

        //批量打印重载
        public JDPrintDlyAndInvoiceViewModel(List<TradeInfo> trades, UserDlyFormsInfo userDlyForms, bool genPrintNo, bool isGarroren, bool isReGenerateOld, LoginInfo logininfo)
            : this(trades, genPrintNo, isGarroren, isReGenerateOld, logininfo)
        {
            // userDlyForms must not be null, because FormName is read from it on the next line.
            selectedForm = userDlyForms;
            formName = selectedForm.FormName;
            // The template file is the form name plus the template extension in the template
            // folder; for a form named "A" this gives "A" and that extension under SysConfig.TemplateFilePath.
            string modelpathname = Path.Combine(SysConfig.TemplateFilePath, selectedForm.FormName + Resources2.ResourceLookup.GetString2(42100));
            //判断是不是京东的模板打印机
            if (!string.IsNullOrEmpty(modelpathname))
            {
                // If the template file does not exist, hasMatchingElement keeps its default of
                // false and nothing else happens.
                if (File.Exists(modelpathname))
                {
                    #region 获取该模板配置
                    XmlDocument xml = new XmlDocument();
                    // A malformed template makes Load throw, and that exception leaves the
                    // constructor.
                    xml.Load(modelpathname);
                    // GetElementsByTagName returns Title elements at any depth, not only direct
                    // children. The loop does not stop at the first match, but the flag is only
                    // ever set to true, so one matching element is enough.
                    foreach (XmlNode nodetitle in xml.DocumentElement.GetElementsByTagName("Title"))
                    {
                        if (nodetitle.InnerText == Resources2.ResourceLookup.GetString2(139108))
                        {
                            this.hasMatchingElement = true;
                        }
                    }
                    #endregion
                }
            }
        }
        #region Init
        /// <summary>
        /// 页面初始化
        /// </summary>
        /// <param name="win">页面本身</param>
        public void Init(Window win)
        {
            this.OwnerWindow = win;

            // Assigning a new collection through the property raises PropertyChanged, so a view
            // bound before Init picks up the empty list.
            this.PrintMessageItem = new ObservableCollection<PrintMessage>();

            // A new dictionary is created on each call, dropping any entries left from an earlier
            // Init.
            this.tradesByKey = new ConcurrentDictionary<string, TradeInfo>();

            // TradeInfos must not be null here, or the loop throws. selectedTrades is created with
            // the object and is never cleared, so calling Init twice adds every trade a second
            // time.
            foreach (var _st in TradeInfos)
            {
                selectedTrades.Add(_st);
            }

            // appConfigs stays null until this line runs, so it is filled in before the worker
            // starts.
            appConfigs = appConfig.GetModelList(null);

            // Starting the worker is the last step, after the message list, the trade dictionary,
            // the selected trades and the configs are all in place.
            StartPrintWorker(win);
        }
        #endregion
    }
}
