/*
 * Runs a print window for grouped trade orders. The constructors store the order groups and flags,
 * and the longer one also reads the first trade's template file to set hasSpecialItem. Init, given
 * the window, flattens the groups into FileName and SelectedTrades, sets button visibility and the
 * title, and loads the app configuration list. It then starts a background thread that runs
 * PrintWorker.PrintTemplates against this view model. Bound properties raise change notifications
 * only when the value really changes, and SetSendKDText moves its update onto the UI dispatcher
 * when it is called from another thread.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Editors;
using ConfigAccess;
using LabelPrinting;
using ObjectConversion;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Xml;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public partial class PrintDlyAndInvoiceViewModel : ZenmetraViewModel
    {
        public DelegateCommand WinClosedCommand { get; set; }

        public DelegateCommand CancelSendKDCommand { get; set; }

        /// <summary>
        /// Wraps sendFhCommand. The constructor points it at PrintCommandExecute, which takes the
        /// window passed as the command parameter.
        /// </summary>
        public DelegateCommand<System.Windows.Window> SendFHCommand
        {
            get
            {
                return sendFhCommand;
            }
            set
            {
                sendFhCommand = value;
            }
        }

        /// <summary>
        /// Used as the first Title. Init replaces it with a resource string when IsBusy is false.
        /// </summary>
        private string WindowTitle = "模板打印";

        #region Data

        static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so every instance of this view model shares these business-layer objects.
        /// </summary>
        static readonly Trade TradeBll = new Trade();
        static readonly DzmdDlyBillNo DlyBillNoBll = new DzmdDlyBillNo();
        static readonly UserDlyForms UserDlyFormsBll = new UserDlyForms();

        /// <summary>
        /// Init requires this to be non-null: each key becomes a FileName entry and each value's
        /// trades are added to SelectedTrades. StartPrintThread also reads its Count.
        /// </summary>
        private Dictionary<string, List<TradeInfo>> _mdOrders = null;
        private bool genPrintNo = false;
        private bool IsCainiao = false;
        private string _sellerUserDlyNo = "";
        private int resultCode = 0;
        private int totalCount = 0;
        private bool IsBusy = false;

        private ConcurrentQueue<TradeInfo> _queueTrade = new ConcurrentQueue<TradeInfo>();
        private List<string> FileName = new List<string>();
        private List<TradeInfo> _mergePrintTrades = null;
        private bool IsInitialized = false;

        public ClosePrintDlyAndInvoiceEventHandler hander;
        private bool IncludeInvoices = true;//true 标识 重新生成过的发货单 false 标识 第一次生成的发货单

        private Dictionary<int, string> BillTexts = new Dictionary<int, string>();

        /// <summary>
        /// 用户的发货单模板
        /// </summary>
        private Dictionary<string, UserDlyFormsInfo> dlyFormsCache = null;
        /// <summary>
        /// Created unsignaled. It is not reset anywhere in the code shown here.
        /// </summary>
        private System.Threading.ManualResetEvent SendCompleteSignal = new System.Threading.ManualResetEvent(false);
        private bool SendFailed = false;
        private bool IsCancelRequested = false;
        private int PendingSendCount = 0;
        private KDPrintTemplateFile m_KdFile = null;
        private List<TradeInfo> CurrentTrades = null;
        private string CurrentTemplateName = "";
        private bool PrintFinished = false;
        private bool reprint = false;
        private bool _printDesigned = false;
        private List<TradeInfo> SelectedTrades = new List<TradeInfo>();

        /// <summary>
        /// Both copy counts are read from app config once, when the instance is created, so a
        /// config change only affects windows opened afterwards.
        /// </summary>
        private int printCopies = Conversions.ToInt32OrDefault(AppConfigHelper.ReadConfigValue("KuaiPrintDlyStartNum"), 0);
        private int invoiceCopies = Conversions.ToInt32OrDefault(AppConfigHelper.ReadConfigValue("TenPrintDlyStartNum"), 0);
        AppConfig appCfgBLL = new AppConfig();
        List<AppConfigInfo> AppConfigs = null;
        Dictionary<int, List<TradeInfo>> tradesByGroup;
        KDPrintTemplate printTemplate = null;
        LabelPrinter printController = null;

        private bool _isSendFHPrinting = false;
        private bool IsPrinted = false;
        private bool hasSpecialItem = false;
        private System.Windows.Visibility _sendFHVisibility = System.Windows.Visibility.Visible;

        private System.Windows.Visibility closeVisibility = System.Windows.Visibility.Visible;

        private string btnCancelSendKDText = "打印快递";
        private TextEdit txtMsg;
        private bool cancelSendKDEnabled = true;
        private bool _isSendFHEnabled = false;
        private bool closeEnabled = false;
        DlyCorpInfo selectDlyCorp;
        private List<TradeInfo> PrintedTrades = null;
        private DelegateCommand<System.Windows.Window> sendFhCommand;

        #endregion

        #region 主窗口
        public System.Windows.Visibility SendFHVisibility
        {
            get
            {
                return _sendFHVisibility;
            }
            set
            {
                // Each setter in this region compares first, so assigning the same value raises no
                // PropertyChanged event and causes no UI refresh.
                if ((_sendFHVisibility != value))
                {
                    _sendFHVisibility = value;
                    this.RaisePropertyChanged("SendFHVisibility");
                }
            }
        }

        public System.Windows.Visibility CloseVisibility
        {
            get
            {
                return closeVisibility;
            }
            set
            {
                if ((closeVisibility != value))
                {
                    closeVisibility = value;
                    this.RaisePropertyChanged("CloseVisibility");
                }
            }
        }

        public string BtnCancelSendKDText
        {
            get
            {
                return btnCancelSendKDText;
            }
            set
            {
                if (btnCancelSendKDText != value)
                {
                    this.btnCancelSendKDText = value;
                    this.RaisePropertyChanged("BtnCancelSendKDText");
                }
            }
        }

        public DevExpress.Xpf.Editors.TextEdit TxtMsg
        {
            get
            {
                return txtMsg;
            }
            set
            {
                if ((txtMsg != value))
                {
                    this.txtMsg = value;
                    this.RaisePropertyChanged("TxtMsg");
                }
            }
        }

        public bool CancelSendKDEnabled
        {
            get
            {
                return cancelSendKDEnabled;
            }
            set
            {
                if ((cancelSendKDEnabled != value))
                {
                    cancelSendKDEnabled = value;
                    this.RaisePropertyChanged("CancelSendKDEnabled");
                }
            }
        }

        public bool SendFHEnabled
        {
            get
            {
                return _isSendFHEnabled;
            }
            set
            {
                if ((_isSendFHEnabled != value))
                {
                    this._isSendFHEnabled = value;
                    this.RaisePropertyChanged("SendFHEnabled");
                }
            }
        }

        public bool CloseEnabled
        {
            get
            {
                return closeEnabled;
            }
            set
            {
                if ((closeEnabled != value))
                {
                    closeEnabled = value;
                    this.RaisePropertyChanged("CloseEnabled");
                }
            }
        }
        #endregion

        #region Ctor

        /// <summary>
        /// Only stores the arguments and wires the three commands. No printing or file access
        /// happens until Init is called.
        /// </summary>
        public PrintDlyAndInvoiceViewModel(Dictionary<string, List<TradeInfo>> mdOrders, bool genPrintNo, bool isGarroren, bool isReGenerateOld)
        {
            Title = WindowTitle;
            this._mdOrders = mdOrders;
            this.genPrintNo = genPrintNo;
            this.IsBusy = isGarroren;
            this.IncludeInvoices = isReGenerateOld;
            WinClosedCommand = new DelegateCommand(RequestCancel);
            CancelSendKDCommand = new DelegateCommand(SendKdAndSignal);
            SendFHCommand = new DelegateCommand<System.Windows.Window>(PrintCommandExecute);
        }

        /// <summary>
        /// Preconditions: mdOrders must be non-null, and userDlyForms must contain the DlyForm of
        /// the first trade found. Otherwise the foreach or the dictionary indexer throws.
        /// </summary>
        public PrintDlyAndInvoiceViewModel(Dictionary<string, List<TradeInfo>> mdOrders, Dictionary<string, UserDlyFormsInfo> userDlyForms, bool genPrintNo, bool isGarroren, bool isReGenerateOld,
            bool isCainiao, int totalCount)
            : this(mdOrders, genPrintNo, isGarroren, isReGenerateOld)
        {
            this.IsCainiao = isCainiao;
            this.totalCount = totalCount;
            this.dlyFormsCache = userDlyForms;
            TradeInfo firstTrade = null;
            // Takes the first trade of the first non-empty group in enumeration order. For
            // example, with groups {"A": empty, "B": [t1, t2]}, firstTrade is t1. Only that
            // trade's form is checked for the special item.
            foreach (var key in mdOrders.Keys)
            {
                if (mdOrders[key] != null && mdOrders[key].Count > 0)
                {
                    firstTrade = mdOrders[key][0];
                    break;
                }
            }
            if (firstTrade != null)
            {
                UserDlyFormsInfo firstTradeForm = dlyFormsCache[firstTrade.DlyForm];
                // The template file is the form name plus the template extension inside
                // SysConfig.TemplateFilePath. If the file does not exist, hasSpecialItem stays
                // false.
                string tempFilePath = Path.Combine(SysConfig.TemplateFilePath, firstTradeForm.FormName + Resources2.ResourceLookup.GetString2(42100));
                if (!string.IsNullOrEmpty(tempFilePath))
                {
                    if (File.Exists(tempFilePath))
                    {
                        XmlDocument xdoc = new XmlDocument();
                        // A null resolver stops XmlDocument from fetching external DTDs or
                        // entities that the template file might reference.
                        xdoc.XmlResolver = null;
                        xdoc.Load(tempFilePath);
                        // GetElementsByTagName searches the whole tree under the root, not just
                        // its direct children. Once any match sets the flag, later nodes cannot
                        // clear it.
                        foreach (XmlNode node in xdoc.DocumentElement.GetElementsByTagName("FormType"))
                        {
                            if (node.InnerText == "发货详情单")
                            {
                                hasSpecialItem = true;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region MyRegion

        public void Init(System.Windows.Window win)
        {
            // Adds one FileName entry per group key, and adds trades to SelectedTrades in group
            // order, then in list order within each group.
            foreach (var tradeGoups in this._mdOrders)
            {
                FileName.Add(tradeGoups.Key);
                foreach (var tradeIsn in tradeGoups.Value)
                {
                    SelectedTrades.Add(tradeIsn);
                }
            }
            // IsBusy holds the isGarroren argument. When it is false, the close and send buttons are
            // hidden and the title comes from a resource string.
            if (!IsBusy)
            {
                CloseVisibility = System.Windows.Visibility.Collapsed;
                SendFHVisibility = System.Windows.Visibility.Collapsed;
                Title = Resources2.ResourceLookup.GetString2(129422);
            }
            // Loaded on the calling thread before the print thread starts.
            AppConfigs = appCfgBLL.GetModelList(null);
            StartPrintThread(win);
        }

        private void StartPrintThread(System.Windows.Window win)
        {
            // The worker gets both the window and this view model, so the background thread can
            // reach back into this instance.
            PrintWorker worker = new PrintWorker();
            worker.win = win;
            worker.ViewModel = this;
            // With no order groups, the method returns before any thread starts, and the worker is
            // discarded.
            if (_mdOrders.Count == 0)
            {
                return;
            }
            // For Cainiao printing, a setting keyed by a resource string is read. If it is empty,
            // a default is written back and resultCode stays 0. Otherwise the value is parsed with
            // Convert.ToInt32, which throws on non-numeric text.
            if (IsCainiao)
            {
                string settingValue = (string)UnwrapValue(Resources2.ResourceLookup.GetString2(242480));
                if (string.IsNullOrEmpty(settingValue))
                {
                    SetBridgedValue(Resources2.ResourceLookup.GetString2(242480), Resources2.ResourceLookup.GetString2(19572));
                }
                else
                {
                    resultCode = Convert.ToInt32(settingValue);
                }
            }
            // A background thread does not keep the process alive once the foreground threads end,
            // and printing runs off the UI thread so the window stays responsive.
            System.Threading.ThreadStart ts = new System.Threading.ThreadStart(worker.PrintTemplates);
            Thread newThread = new Thread(ts);
            newThread.IsBackground = true;
            newThread.Start();
        }

        /// <summary>
        /// Safe to call from the print thread. When the caller lacks UI access, Dispatcher.Invoke
        /// runs the update synchronously on the UI thread, because the bound property must change
        /// there.
        /// </summary>
        public void SetSendKDText(object text)
        {
            System.Action action = delegate()
            {
                BtnCancelSendKDText = string.Format("发送快递中...", text);
            };
            if (!System.Windows.Application.Current.CheckAccess())
            {
                System.Windows.Application.Current.Dispatcher.Invoke(action, new object[0]);
            }
            else
            {
                BtnCancelSendKDText = string.Format("发送快递中...", text);
            }
        }
        #endregion
    }
}
