/*
 * Holds the bindable state and commands of a batch delivery screen. Each notifying property raises
 * RaisePropertyChanged only when the new value differs from the stored one, so assigning the same
 * value again sends nothing to the view. The constructor keeps the owner window and binds
 * BatchDeliveryCommand to ProcessTradeBatch and CancelCommand to CancelWorkerIfBusy. The trade,
 * bill number, user form and delivery corporation services, and a trade cache, are static, so
 * every instance of this view model shares them. A BackgroundWorker is created lazily on first
 * request, and concurrent collections hold pending trades and processed keys.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.BLL;
using Zenmetra.Common;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public partial class DeliveryTBAdvanceViewModel : ZenmetraViewModel
    {

        #region 日志

        /// <summary>
        /// GetCurrentMethod runs inside the static initializer, so DeclaringType is this class and
        /// the logger is named after it.
        /// </summary>
        private static readonly log4net.ILog LOG = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion 日志

        #region 内部属性

        /// <summary>
        /// Static, so this value is shared by every instance of the view model rather than kept per
        /// window.
        /// </summary>
        private static int initializedFlag;
        private string lastTradeNo;
        private bool workerBusy;
        private BackgroundWorker backgroundWorker;
        private static bool isInitialized;
        private static int pendingCount;
        private string deliveryNo;
        private string operatorName;
        private bool hasPendingRetry;
        private int errorCount;
        private int processedCount;
        /// <summary>
        /// Public field behind TabControlSelectedIndex; writing it directly skips the change
        /// notification that the property raises.
        /// </summary>
        public int tabControlSelectedIndex;
        private int dlyTypeIndex;
        private int logiTypeIndex;
        private bool retryChecked;
        private bool sendMessageChecked;
        private bool refundChecked;
        private bool validated;
        private int processValue;
        private string counterStatus;
        private bool batchEnabled;
        private ObservableCollection<DeliveryAdvancelMessage> deliveryResult;
        private string deliveryStateField;
        private string operMessageText;
        private string orderStats;
        private bool cancelEnabled;
        private Window ownerWindow;

        /// <summary>
        /// Only the batch and cancel commands are created here; DlyTypeChangedCommand stays null
        /// until something assigns it.
        /// </summary>
        public DeliveryTBAdvanceViewModel(Window ownerWindow)
        {
            this.ownerWindow = ownerWindow;
            BatchDeliveryCommand = new DelegateCommand(ProcessTradeBatch);
            // The generic command receives a Window as its parameter when executed.
            CancelCommand = new DelegateCommand<Window>(CancelWorkerIfBusy);
        }
        /// <summary>
        /// A concurrent queue can be enqueued and dequeued from different threads without an
        /// outside lock.
        /// </summary>
        private ConcurrentQueue<TradeInfo> pendingTrades;
        private double totalAmount;
        private double baselineSeconds;
        private Stopwatch stopwatch;
        private bool processingFlag;
        private List<TradeInfo> tradeItems;
        private LoginInfo loginInfo;
        private DeliveryType deliveryKind;

        /// <summary>
        /// Builds the worker on the first call and returns that same instance afterwards; once
        /// SetBackgroundWorker(null) is called, the next call builds a fresh one.
        /// </summary>
        private BackgroundWorker GetBackgroundWorker()
        {
            return backgroundWorker ?? (backgroundWorker = new BackgroundWorker());
        }

        /// <summary>
        /// Replaces the cached worker outright; the previous worker is neither stopped nor
        /// unsubscribed here.
        /// </summary>
        private void SetBackgroundWorker(BackgroundWorker value)
        {
            backgroundWorker = value;
        }

        #endregion 内部属性

        #region 提供给外部的属性

        private List<DlyCorpInfo> corpInfoList;

        /// <summary>
        /// Static readonly: the reference cannot be reassigned, but the one service object is
        /// shared by all instances.
        /// </summary>
        private static readonly Trade tradeService = new Trade();
        private static readonly DzmdDlyBillNo billNoService = new DzmdDlyBillNo();
        private static readonly UserDlyForms userFormsService = new UserDlyForms();
        /// <summary>
        /// Static and mutable, so contents added by one view model instance are visible to every
        /// other instance.
        /// </summary>
        private static List<TradeInfo> cachedTrades = new List<TradeInfo>();

        /// <summary>
        /// Static but not readonly, so assigning a new service here affects all instances.
        /// </summary>
        private static Zenmetra.BLL.DlyCorp dlyCorpService = new Zenmetra.BLL.DlyCorp();


        /// <summary>
        /// Per instance, unlike the static trade cache; each new view model starts with an empty
        /// dictionary.
        /// </summary>
        private ConcurrentDictionary<long, int> processedKeys = new ConcurrentDictionary<long, int>();

        /// <summary>
        /// Plain wrapper with no change notification, so a view bound to it will not see later
        /// assignments; the same holds for tradeList, _loginInfo and dlyType.
        /// </summary>
        public bool IsProcessing
        {
            get { return processingFlag; }
            set { processingFlag = value; }
        }

        public List<TradeInfo> tradeList
        {
            get { return tradeItems; }
            set { tradeItems = value; }
        }

        public LoginInfo _loginInfo
        {
            get { return loginInfo; }
            set { loginInfo = value; }
        }

        public DeliveryType dlyType { get { return deliveryKind; } set { deliveryKind = value; } }

        /// <summary>
        /// Raises only on a real change: setting 2 when the index is already 2 does nothing, while
        /// setting 3 stores it and raises once.
        /// </summary>
        public int TabControlSelectedIndex { get { return tabControlSelectedIndex; } set { if (tabControlSelectedIndex != value) { tabControlSelectedIndex = value; RaisePropertyChanged("TabControlSelectedIndex"); } } }

        public int DlyTypeSelectedIndex
        {
            get { return dlyTypeIndex; }
            set
            {
                if ((dlyTypeIndex != value))
                {
                    dlyTypeIndex = value;
                    RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }

        public int LogiTypeSelectedIndex
        {
            get { return logiTypeIndex; }
            set
            {
                if ((logiTypeIndex != value))
                {
                    logiTypeIndex = value;
                    RaisePropertyChanged("LogiTypeSelectedIndex");
                }
            }
        }

        public bool RetryIsChecked
        {
            get { return retryChecked; }
            set
            {
                if ((retryChecked != value))
                {
                    retryChecked = value;
                    RaisePropertyChanged("RetryIsChecked");
                }
            }
        }

        public bool SendMessageIsChecked
        {
            get { return sendMessageChecked; }
            set
            {
                if ((sendMessageChecked != value))
                {
                    sendMessageChecked = value;
                    RaisePropertyChanged("SendMessageIsChecked");
                }
            }
        }

        public bool RefundIsChecked
        {
            get { return refundChecked; }
            set
            {
                if ((refundChecked != value))
                {
                    refundChecked = value;
                    RaisePropertyChanged("RefundIsChecked");
                }
            }
        }

        public bool IsValidate
        {
            get { return validated; }
            set
            {
                if ((validated != value))
                {
                    validated = value;
                    RaisePropertyChanged("IsValidate");
                }
            }
        }

        public int ProcessValue
        {
            get { return processValue; }
            set
            {
                if ((processValue != value))
                {
                    processValue = value;
                    RaisePropertyChanged("ProcessValue");
                }
            }
        }

        /// <summary>
        /// String inequality compares text, so assigning an equal but separate string raises
        /// nothing.
        /// </summary>
        public String CounterStatusText
        {
            get { return counterStatus; }
            set
            {
                if ((counterStatus != value))
                {
                    counterStatus = value;
                    RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        public bool BatchDeliveryIsEnabled
        {
            get { return batchEnabled; }
            set
            {
                if ((batchEnabled != value))
                {
                    batchEnabled = value;
                    RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }

        /// <summary>
        /// The comparison is by reference. Replacing the collection raises DeliveryTBV2Result,
        /// while adding items to the current collection relies on its own CollectionChanged event.
        /// </summary>
        public ObservableCollection<DeliveryAdvancelMessage> DeliveryTBV2Result
        {
            get { return deliveryResult; }
            set
            {
                if (deliveryResult != value)
                {
                    deliveryResult = value;
                    RaisePropertyChanged("DeliveryTBV2Result");
                }
            }
        }

        public String DeliveryState
        {
            get { return deliveryStateField; }
            set
            {
                if ((deliveryStateField != value))
                {
                    deliveryStateField = value;
                    RaisePropertyChanged("DeliveryState");
                }
            }
        }

        public String OperMessage
        {
            get { return operMessageText; }
            set
            {
                if ((operMessageText != value))
                {
                    operMessageText = value;
                    RaisePropertyChanged("OperMessage");
                }
            }
        }

        public String OrderStatistics
        {
            get { return orderStats; }
            set
            {
                if ((orderStats != value))
                {
                    orderStats = value;
                    RaisePropertyChanged("OrderStatistics");
                }
            }
        }

        public bool CancelIsEnabled
        {
            get { return cancelEnabled; }
            set
            {
                if ((cancelEnabled != value))
                {
                    cancelEnabled = value;
                    RaisePropertyChanged("CancelIsEnabled");
                }
            }
        }

        #endregion 提供给外部的属性



        #region 提供给外部使用的命令

        private DelegateCommand batchCommand;
        /// <summary>
        /// The setter stores a new command without raising a notification, so a view that already
        /// bound the old command keeps it.
        /// </summary>
        public DelegateCommand BatchDeliveryCommand
        {
            get { return batchCommand; }
            set { batchCommand = value; }
        }

        private DelegateCommand dlyTypeChangeCommand;
        public DelegateCommand DlyTypeChangedCommand
        {
            get { return dlyTypeChangeCommand; }
            set { dlyTypeChangeCommand = value; }

        }

        private DelegateCommand<Window> cancelAction;
        public DelegateCommand<Window> CancelCommand
        {
            get { return cancelAction; }
            set { cancelAction = value; }
        }

        #endregion 提供给外部使用的命令
    }
}
