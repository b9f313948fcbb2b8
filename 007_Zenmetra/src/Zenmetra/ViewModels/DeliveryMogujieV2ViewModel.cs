/*
 * Ships a list of marketplace trades on a background thread and shows one result row per trade,
 * with a progress bar and running counts. Init configures a single BackgroundWorker and loads the
 * local courier table. The batch command then resolves the shop's region and starts the worker.
 * The worker checks each trade in tradeList against the local courier mappings and the remote
 * order detail, and only a trade that passes every check reaches ShipTrade. Each outcome goes into
 * a DeliveryMessage that ReportProgress hands to the UI thread, where it is prepended to the
 * results and counted. tradeList and loginInfo must be set before Init and before the batch
 * command runs, because both read them.
 */
#pragma warning disable 1591

namespace Zenmetra.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using Clock;
    using DevExpress.Mvvm;
    using Dialogs;
    using log4net;
    using Newtonsoft.Json;
    using PddServices;
    using RegionLookup;
    using Resources2;
    using Serialization;
    using Zenmetra.BLL;
    using Zenmetra.Common.Models;
    using Zenmetra.Models;
    using Zenmetra.Services.MGJ;
    using Zenmetra.Utilities.Lookup;
    using Zenmetra.ViewModels.Models;
    using Zenmetra.Views;

    /// <summary>
    /// Callers assign tradeList and loginInfo through the public properties and then call Init. The
    /// window binds to the notifying properties and to BatchDeliveryCommand and CancelCommand.
    /// </summary>
    public class DeliveryMogujieV2ViewModel : ZenmetraViewModel
    {
        private static int limitNum = 1;
        private string statusTextCounterSub;
        private static readonly ILog Log = log4net.LogManager.GetLogger(typeof (DeliveryMogujieV2ViewModel));
        /// <summary>
        /// Courier companies loaded once by Init. The worker matches a trade's delivery form to one
        /// of these by CorpId.
        /// </summary>
        private List<DlyCorpInfo> dlyCorpInfos;
        private static readonly Zenmetra.BLL.Trade TradeDal = new Zenmetra.BLL.Trade();
        private static readonly DzmdDlyBillNo DzmdDlyBillNoDal = new DzmdDlyBillNo();
        private static readonly UserDlyForms UserDlyFormsDal = new UserDlyForms();
        /// <summary>
        /// Static, so every instance shares it. Processing clears it at the start of a run, and the
        /// worker appends each trade that shipped.
        /// </summary>
        private static List<TradeInfo> manySendSuccessTrades = new List<TradeInfo>();
        private static DlyCorp DlyCorpDal = new DlyCorp();

        /// <summary>
        /// Resource ids of refund status texts, in the order GetItemRefundStatus tests them against
        /// each item. 115368, 115434 and 115470 have no row in RefundStatusMessageIds, so a match
        /// on one of them alone never stops a shipment.
        /// </summary>
        private static readonly int[] RefundStatusIds =
        {
            113244, 113292, 113334, 113378, 113414, 115368, 113474, 115434, 115470
        };

        /// <summary>
        /// One row per refund status that stops a shipment, six rows in all. Column 0 is the status
        /// resource id, column 1 the resource id of the log format, and column 2 the resource id of
        /// the memo shown in the result row.
        /// </summary>
        private static readonly int[,] RefundStatusMessageIds =
        {
            { 113244, 113558, 113678 },
            { 113292, 113708, 113824 },
            { 113334, 113850, 113966 },
            { 113378, 113992, 114112 },
            { 113414, 114142, 114264 },
            { 113474, 114296, 114414 }
        };

        private bool isProcessing;
        private long shopId;
        private BackgroundWorker deliveryMessageBackgroundWorker;
        /// <summary>
        /// Static count of trades shipped. Processing does not reset it, so log lines built from it
        /// count across runs and instances in the same process.
        /// </summary>
        private static int canSendNum;
        private string state;
        private string stateDesc;
        /// <summary>
        /// successIndex and failIndex are incremented on the UI thread by the progress handler and
        /// reset to zero by Processing.
        /// </summary>
        private int successIndex;
        private int failIndex;
        public int tabControlSelectedIndex;
        private int dlyTypeSelectedIndex;
        private int logiTypeSelectedIndex;
        private bool retryIsChecked;
        private bool sendMessageIsChecked;
        private bool refundIsChecked;
        private int processValue;
        private string counterStatusText;
        private bool batchDeliveryIsEnabled;
        private ObservableCollection<DeliveryMessage> deliveryMGJV2Result;
        private string deliveryState;
        private string orderStatistics;
        private bool cancelIsEnabled;
        private List<TradeInfo> tradeListValue;
        private LoginInfo loginInfoValue;
        private DeliveryType dlyTypeValue;
        private DelegateCommand batchDeliveryCommand;
        private DelegateCommand dlyTypeChangedCommand;
        private DelegateCommand<Window> cancelCommand;

        /// <summary>
        /// Created lazily on first access, so Init and every command act on this one worker
        /// instance.
        /// </summary>
        private BackgroundWorker DeliveryMessageBackgroundWorker
        {
            get
            {
                return deliveryMessageBackgroundWorker ??
                       (deliveryMessageBackgroundWorker = new BackgroundWorker());
            }
            set { deliveryMessageBackgroundWorker = value; }
        }

        public bool IsProcessing
        {
            get { return isProcessing; }
            set { isProcessing = value; }
        }

        public List<TradeInfo> tradeList
        {
            get { return tradeListValue; }
            set { tradeListValue = value; }
        }

        public LoginInfo loginInfo
        {
            get { return loginInfoValue; }
            set { loginInfoValue = value; }
        }

        public DeliveryType dlyType
        {
            get { return dlyTypeValue; }
            set { dlyTypeValue = value; }
        }

        /// <summary>
        /// StatusTextCounterSub sets this to 0 when the view is ready and to 1 once a run starts.
        /// </summary>
        public int TabControlSelectedIndex
        {
            get { return tabControlSelectedIndex; }
            set
            {
                if (tabControlSelectedIndex != value)
                {
                    tabControlSelectedIndex = value;
                    RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        public int DlyTypeSelectedIndex
        {
            get { return dlyTypeSelectedIndex; }
            set
            {
                if (dlyTypeSelectedIndex != value)
                {
                    dlyTypeSelectedIndex = value;
                    RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }

        public int LogiTypeSelectedIndex
        {
            get { return logiTypeSelectedIndex; }
            set
            {
                if (logiTypeSelectedIndex != value)
                {
                    logiTypeSelectedIndex = value;
                    RaisePropertyChanged("LogiTypeSelectedIndex");
                }
            }
        }

        public bool RetryIsChecked
        {
            get { return retryIsChecked; }
            set
            {
                if (retryIsChecked != value)
                {
                    retryIsChecked = value;
                    RaisePropertyChanged("RetryIsChecked");
                }
            }
        }

        public bool SendMessageIsChecked
        {
            get { return sendMessageIsChecked; }
            set
            {
                if (sendMessageIsChecked != value)
                {
                    sendMessageIsChecked = value;
                    RaisePropertyChanged("SendMessageIsChecked");
                }
            }
        }

        public bool RefundIsChecked
        {
            get { return refundIsChecked; }
            set
            {
                if (refundIsChecked != value)
                {
                    refundIsChecked = value;
                    RaisePropertyChanged("RefundIsChecked");
                }
            }
        }

        /// <summary>
        /// Progress bar value from 0 to 100. It is set from worker progress and forced to 100 when
        /// the run completes.
        /// </summary>
        public int ProcessValue
        {
            get { return processValue; }
            set
            {
                if (processValue != value)
                {
                    processValue = value;
                    RaisePropertyChanged("ProcessValue");
                }
            }
        }

        public string CounterStatusText
        {
            get { return counterStatusText; }
            set
            {
                if (counterStatusText != value)
                {
                    counterStatusText = value;
                    RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        public bool BatchDeliveryIsEnabled
        {
            get { return batchDeliveryIsEnabled; }
            set
            {
                if (batchDeliveryIsEnabled != value)
                {
                    batchDeliveryIsEnabled = value;
                    RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }

        /// <summary>
        /// The progress handler inserts each new row at index 0, so the list shows the newest
        /// result first.
        /// </summary>
        public ObservableCollection<DeliveryMessage> DeliveryMGJV2Result
        {
            get { return deliveryMGJV2Result; }
            set
            {
                if (deliveryMGJV2Result != value)
                {
                    deliveryMGJV2Result = value;
                    RaisePropertyChanged("DeliveryMGJV2Result");
                }
            }
        }

        public string DeliveryState
        {
            get { return deliveryState; }
            set
            {
                if (deliveryState != value)
                {
                    deliveryState = value;
                    RaisePropertyChanged("DeliveryState");
                }
            }
        }

        public string OrderStatistics
        {
            get { return orderStatistics; }
            set
            {
                if (orderStatistics != value)
                {
                    orderStatistics = value;
                    RaisePropertyChanged("OrderStatistics");
                }
            }
        }

        public bool CancelIsEnabled
        {
            get { return cancelIsEnabled; }
            set
            {
                if (cancelIsEnabled != value)
                {
                    cancelIsEnabled = value;
                    RaisePropertyChanged("CancelIsEnabled");
                }
            }
        }

        /// <summary>
        /// Only the batch and cancel commands are created here; DlyTypeChangedCommand stays null
        /// unless assigned from outside.
        /// </summary>
        public DeliveryMogujieV2ViewModel()
        {
            BatchDeliveryCommand = new DelegateCommand(Processing);
            CancelCommand = new DelegateCommand<Window>(CancelCommandExecute);
        }

        public DelegateCommand BatchDeliveryCommand
        {
            get { return batchDeliveryCommand; }
            set { batchDeliveryCommand = value; }
        }

        public DelegateCommand DlyTypeChangedCommand
        {
            get { return dlyTypeChangedCommand; }
            set { dlyTypeChangedCommand = value; }
        }

        public DelegateCommand<Window> CancelCommand
        {
            get { return cancelCommand; }
            set { cancelCommand = value; }
        }

        /// <summary>
        /// Call it once per instance. Each call attaches the three worker handlers again, so a
        /// second call would make every worker event run its handler twice.
        /// </summary>
        public void Init()
        {
            DeliveryMGJV2Result = new ObservableCollection<DeliveryMessage>();
            DeliveryState = "正在读取配置信息...";
            ProcessValue = 0;
            // tradeList must be non-null here, because Count is read without a check.
            Log4Net(string.Format(GetLocalizedString(111810), tradeList.Count));
            CounterStatusText = "共需发货" + tradeList.Count;
            // Both flags must be set before RunWorkerAsync. Otherwise BackgroundWorker throws
            // InvalidOperationException from ReportProgress and CancelAsync.
            DeliveryMessageBackgroundWorker.WorkerReportsProgress = true;
            DeliveryMessageBackgroundWorker.WorkerSupportsCancellation = true;
            DeliveryMessageBackgroundWorker.DoWork += WorkerDoSendMessage;
            DeliveryMessageBackgroundWorker.ProgressChanged += MyBackgroundWorkProgressChanged;
            DeliveryMessageBackgroundWorker.RunWorkerCompleted += BgWorkerRunWorkerCompleted;
            // Loaded only here, so courier changes made after Init are not seen by the run.
            dlyCorpInfos = DlyCorpDal.GetAll();
            StatusTextCounterSub(0);
            DlyTypeSelectedIndex = 0;
        }

        /// <summary>
        /// Returns a display string for a numeric resource id. The worker also compares remote
        /// status text with these strings, so the same ids serve both display and matching.
        /// </summary>
        private static string GetLocalizedString(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// A value of 0 puts the view in its ready state with the batch button enabled. Any other
        /// value switches to tab 1 and disables the button while a run is active.
        /// </summary>
        private void StatusTextCounterSub(int value)
        {
            if (value == 0)
            {
                TabControlSelectedIndex = 0;
                BatchDeliveryIsEnabled = true;
            }
            else
            {
                TabControlSelectedIndex = 1;
                BatchDeliveryIsEnabled = false;
            }
        }

        /// <summary>
        /// Writes every progress message at Error level through a time-labelled format, so routine
        /// progress shows up in error-level log output.
        /// </summary>
        private void Log4Net(string s)
        {
            Log.ErrorFormat("时间:{0}", s);
        }

        /// <summary>
        /// CancelAsync only sets a flag that the worker checks at the top of each iteration, so the
        /// trade in flight still finishes. The window closes at once without waiting for the
        /// worker.
        /// </summary>
        private void CancelCommandExecute(Window o)
        {
            if (DeliveryMessageBackgroundWorker.IsBusy)
            {
                DeliveryMessageBackgroundWorker.CancelAsync();
            }
            o.Close();
        }

        /// <summary>
        /// Bound to BatchDeliveryCommand. It validates the list, resets the per-run state and
        /// starts the worker.
        /// </summary>
        private void Processing()
        {
            // A null or empty list shows a message and starts nothing.
            if (tradeList == null || tradeList.Count <= 0)
            {
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), GetLocalizedString(111924));
                return;
            }
            OrderStatistics = GetLocalizedString(111946) + tradeList.Count + GetLocalizedString(111952);
            successIndex = failIndex = 0;
            manySendSuccessTrades.Clear();
            // Disabling the batch button here keeps a second RunWorkerAsync from being issued
            // while the worker is busy; BackgroundWorker would reject it with
            // InvalidOperationException.
            StatusTextCounterSub(1);
            CancelIsEnabled = true;
            // Resolved on the UI thread before the worker starts. The worker later passes it to
            // SendRecordV2 as the sending region.
            shopId = RegionResolver.ResolveRegionId(loginInfo.ShopState, loginInfo.ShopCity,
                loginInfo.ShopDistrict);
            DeliveryMessageBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. For each trade it fills a DeliveryMessage through a chain of
        /// checks. Each failed check sets a red error status and a memo, then continues to the next
        /// trade. Only a trade that passes every check is shipped, saved and recorded.
        /// </summary>
        private void WorkerDoSendMessage(object sender, DoWorkEventArgs e)
        {
            try
            {
                for (int i = 0; i < tradeList.Count; i++)
                {
                    // Every row starts as a failure; only a confirmed shipment sets IsSuccess to
                    // true.
                    DeliveryMessage deliveryMessage = new DeliveryMessage();
                    deliveryMessage.IsSuccess = false;
                    // This check sits before the per-trade try, so the trade at this index gets no
                    // row. Setting e.Cancel marks the run as cancelled for RunWorkerCompleted.
                    if (DeliveryMessageBackgroundWorker.CancellationPending)
                    {
                        Log4Net("用户取消发货");
                        e.Cancel = true;
                        break;
                    }
                    bool isShipped = false;
                    TradeInfo tradeInfo = tradeList[i];
                    // Null entries are skipped before the try, so they produce no row and count
                    // neither as a success nor as a failure.
                    if (tradeInfo == null)
                    {
                        continue;
                    }
                    deliveryMessage.TradeNo = tradeInfo.TradeNo;
                    deliveryMessage.BuyerNick = tradeInfo.BuyerIdent ?? "";
                    // Every trade that enters this try gets exactly one row from the finally block
                    // below, including trades that leave early through continue.
                    try
                    {
                        DeliveryState = string.Format("正在发货 {0}", deliveryMessage.TradeNo);
                        UserDlyFormsInfo userDlyFormsInfo = null;
                        // Trades of another shop are rejected before any lookup or remote call.
                        if (tradeInfo.ShopId != loginInfo.ShopId)
                        {
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = "订单不属当前店铺,无法发货";
                            Log4Net(string.Format("订单不属当前店铺,无法发货 {0}", tradeInfo.TradeNo));
                            continue;
                        }
                        // Stored JSON can already carry the after-sales tag, which rejects the
                        // trade without a remote call. The tag is compared after ToUpper, so
                        // letter case does not matter. Malformed JSON throws and is caught by the
                        // per-trade catch.
                        if (!string.IsNullOrWhiteSpace(tradeInfo.DataJson))
                        {
                            var tradeDataJsonModel = JsonConvert.DeserializeObject<TradeDataJsonModel>(tradeInfo.DataJson);
                            if (tradeDataJsonModel != null)
                            {
                                if (!string.IsNullOrWhiteSpace(tradeDataJsonModel.MogujieItemTypeTag))
                                {
                                    if (tradeDataJsonModel.MogujieItemTypeTag.ToUpper().Equals("AFTER_SALES_WAIT_BUY"))
                                    {
                                        deliveryMessage.DeliveryStatus = "发货异常";
                                        deliveryMessage.FontForeground = "Red";
                                        deliveryMessage.Memo = "买家提交售后服务申请";
                                        Log4Net(string.Format("买家提交售后服务申请 {0}", tradeInfo.TradeNo));
                                        continue;
                                    }
                                }
                            }
                        }
                        DlyCorpInfo dlyCorpInfo = null;
                        // The trade's form name is the key into the user's form table, which maps
                        // the form to a courier id.
                        if (string.IsNullOrWhiteSpace(tradeInfo.DlyForm))
                        {
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = GetLocalizedString(107940);
                            Log4Net(string.Format(GetLocalizedString(112122), tradeInfo.TradeNo));
                            continue;
                        }
                        userDlyFormsInfo = (UserDlyFormsDal).GetDlyByName(tradeInfo.DlyForm);
                        if (userDlyFormsInfo == null)
                        {
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = "自定义字段在本地快递公司对应表里找不到";
                            Log4Net(string.Format("自定义字段在本地快递公司对应表里找不到 {0}", tradeInfo.TradeNo));
                            continue;
                        }
                        // Linear search of the list loaded by Init; the first entry with a
                        // matching CorpId wins.
                        foreach (var info in dlyCorpInfos)
                        {
                            if (info.CorpId == userDlyFormsInfo.DlyCorpId)
                            {
                                dlyCorpInfo = info;
                                break;
                            }
                        }
                        if (dlyCorpInfo == null)
                        {
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = "自定义字段对应的物流公司在本地找不到";
                            Log4Net(string.Format("自定义字段对应的物流公司在本地找不到 {0}", tradeInfo.TradeNo));
                            continue;
                        }
                        // Any courier whose name contains "EMS" is replaced by the entry fetched
                        // under the fixed name. If that fetch returns null, the next check rejects
                        // the trade.
                        if (dlyCorpInfo.Name.Contains("EMS"))
                        {
                            dlyCorpInfo = DlyCorpDal.GetBy("EMS（邮政特快专递）");
                        }
                        if (dlyCorpInfo == null || string.IsNullOrWhiteSpace(dlyCorpInfo.Name))
                        {
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = GetLocalizedString(112244);
                            Log4Net(string.Format(GetLocalizedString(112266), tradeInfo.TradeNo));
                            continue;
                        }
                        // A blank courier on the trade is filled in from the mapping. A non-blank
                        // one must equal the mapped name exactly, so a trade already set to
                        // another courier is rejected rather than overwritten.
                        if (string.IsNullOrWhiteSpace(tradeInfo.DlyCorp))
                        {
                            tradeInfo.DlyCorp = dlyCorpInfo.Name;
                        }
                        else if (!tradeInfo.DlyCorp.Equals(dlyCorpInfo.Name))
                        {
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = GetLocalizedString(109214);
                            Log4Net(string.Format(GetLocalizedString(112298), tradeInfo.TradeNo));
                            continue;
                        }
                        // The courier code is filled from TBCode only when blank; an existing code
                        // is kept.
                        if (string.IsNullOrWhiteSpace(tradeInfo.DlyCorpCode))
                        {
                            tradeInfo.DlyCorpCode = dlyCorpInfo.TBCode;
                        }
                        deliveryMessage.DlyName = dlyCorpInfo.Name;
                        // A waybill number must already be on the trade; this flow never assigns
                        // one.
                        if (string.IsNullOrWhiteSpace(tradeInfo.DlyBillNo))
                        {
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = GetLocalizedString(108000);
                            Log4Net(string.Format(GetLocalizedString(112336), tradeInfo.TradeNo));
                            continue;
                        }
                        string stateDescText = "";
                        // Fetches the remote order detail. long.Parse throws for a non-numeric
                        // TradeNo, and the per-trade catch then shows the parse message as the
                        // memo.
                        ApiResult<string> message =
                            ZenmetraApiService.GetAccountByNumber(loginInfo.ShopIdent, long.Parse(tradeInfo.TradeNo),
                                loginInfo.SessionKey);
                        // A failed call and an empty payload are told apart: the first is logged
                        // with the API code and message, the second with the trade number only.
                        if (!message.result)
                        {
                            Log.ErrorFormat("拿运单号失败 {0} {1} {2}", tradeInfo.TradeNo, message.code, message.msg);
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = "拿运单出错";
                            continue;
                        }
                        if (string.IsNullOrEmpty(message.data))
                        {
                            Log.ErrorFormat("未获取到订单相关的运单 {0}", tradeInfo.TradeNo);
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = "未获取到运单";
                            continue;
                        }
                        // The payload decodes to a detail result that carries its own status. That
                        // status code must be the string "200"; any other code puts its message in
                        // the memo.
                        var xiaoDianTradeDetailResult =
                            PayloadDecoder.DeserializePayload<XiaoDianTradeDetailResult>(message.data);
                        if (!xiaoDianTradeDetailResult.status.code.Equals("200"))
                        {
                            Log.ErrorFormat("订单{0}查询状态失败 {1}", tradeInfo.TradeNo,
                                xiaoDianTradeDetailResult.status.msg);
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = xiaoDianTradeDetailResult.status.msg;
                            continue;
                        }
                        var tradeData = xiaoDianTradeDetailResult.result.data;
                        if (tradeData == null)
                        {
                            Log.ErrorFormat(GetLocalizedString(116040), tradeInfo.TradeNo);
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = GetLocalizedString(114686);
                            continue;
                        }
                        // isHandled gathers rejections from the order-status and refund checks
                        // below. Both checks run, and the trade's state fields are copied once
                        // afterwards.
                        bool isHandled = false;
                        string orderStatus = tradeData.orderStatus;
                        if (orderStatus != null)
                        {
                            // The order status is compared with localized strings. The three
                            // groups set different flags: the first sets ShipStatus 4, the second
                            // sets ShipStatus 3 and ColorMark 203, and the third sets ShipStatus
                            // 3.
                            if (orderStatus == GetLocalizedString(102546) ||
                                orderStatus == GetLocalizedString(102576) ||
                                orderStatus == GetLocalizedString(102608))
                            {
                                isHandled = true;
                                tradeInfo.ShipStatus = 4;
                                Log4Net(string.Format("订单状态异常{0}  {1} {2}", i, tradeInfo.TradeNo,
                                    tradeData.orderStatus));
                                deliveryMessage.DeliveryStatus = "发货异常";
                                deliveryMessage.FontForeground = "Red";
                                deliveryMessage.Memo = "异常单未处理";
                            }
                            else if (orderStatus == GetLocalizedString(102460) ||
                                     orderStatus == GetLocalizedString(102494))
                            {
                                isHandled = true;
                                tradeInfo.ColorMark = 203;
                                tradeInfo.ShipStatus = 3;
                                Log4Net(string.Format(GetLocalizedString(112948), i, canSendNum, i + 1 - canSendNum,
                                    tradeList.Count, tradeInfo.TradeNo, tradeData.orderStatus));
                                deliveryMessage.DeliveryStatus = "发货异常";
                                deliveryMessage.FontForeground = "Red";
                                deliveryMessage.Memo = GetLocalizedString(113074);
                            }
                            else if (orderStatus == GetLocalizedString(112784))
                            {
                                isHandled = true;
                                tradeInfo.ShipStatus = 3;
                                Log4Net(string.Format(GetLocalizedString(113096), i, canSendNum, i + 1 - canSendNum,
                                    tradeList.Count, tradeInfo.TradeNo, tradeData.orderStatus));
                                deliveryMessage.DeliveryStatus = "发货异常";
                                deliveryMessage.FontForeground = "Red";
                                deliveryMessage.Memo = GetLocalizedString(113222);
                            }
                        }
                        // Refund checks run only when RefundIsChecked is false; with the box
                        // checked, refund state does not stop a shipment.
                        if (!RefundIsChecked)
                        {
                            string refundStatus = GetItemRefundStatus(tradeData);
                            // Only statuses that have a row in RefundStatusMessageIds match here,
                            // so a non-stopping status from GetItemRefundStatus lets the trade go
                            // on. When both an order status and a refund status match, the refund
                            // memo replaces the order-status memo.
                            for (int j = 0; j < RefundStatusMessageIds.GetLength(0); j++)
                            {
                                if (refundStatus == GetLocalizedString(RefundStatusMessageIds[j, 0]))
                                {
                                    isHandled = true;
                                    tradeInfo.ShipStatus = 3;
                                    Log4Net(string.Format(GetLocalizedString(RefundStatusMessageIds[j, 1]), i,
                                        canSendNum, i + 1 - canSendNum, tradeList.Count, tradeInfo.TradeNo,
                                        tradeData.orderStatus));
                                    deliveryMessage.DeliveryStatus = "发货异常";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = GetLocalizedString(RefundStatusMessageIds[j, 2]);
                                    break;
                                }
                            }
                        }
                        // Copies the remote status onto the trade; stateDescText is still empty at
                        // this point. MapTradeStatus turns the status text into the numeric state.
                        if (isHandled)
                        {
                            tradeInfo.State = tradeData.orderStatus;
                            tradeInfo.StateDesc = stateDescText;
                            tradeInfo.StateInt = (int) TradeLookups.MapTradeStatus(tradeData.orderStatus);
                            continue;
                        }
                        // A remote order tag equal to the string of resource 102522 rejects the
                        // trade with ShipStatus 4.
                        if (tradeData.orderTags != null && tradeData.orderTags.Count > 0 &&
                            tradeData.orderTags.Contains(GetLocalizedString(102522)))
                        {
                            tradeInfo.ShipStatus = 4;
                            Log4Net(string.Format(GetLocalizedString(114442), i, tradeInfo.TradeNo));
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = GetLocalizedString(114488);
                            continue;
                        }
                        // The same after-sales tag check as the stored JSON check, applied to the
                        // remote detail. It sets ShipStatus 4.
                        if (tradeData.processResponseDTO != null &&
                            !string.IsNullOrWhiteSpace(tradeData.processResponseDTO.itemTypeTag) &&
                            tradeData.processResponseDTO.itemTypeTag.ToUpper().Equals("AFTER_SALES_WAIT_BUY"))
                        {
                            tradeInfo.ShipStatus = 4;
                            Log4Net(string.Format(GetLocalizedString(114510), i, tradeInfo.TradeNo));
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = GetLocalizedString(114556);
                            continue;
                        }
                        // For mdType 0 the courier must have RegDlyNo set. mdType 1 trades skip
                        // this check and instead have their bill-number record deleted after a
                        // successful shipment.
                        int mdType = userDlyFormsInfo.MdType;
                        if (mdType == 0 && string.IsNullOrWhiteSpace(dlyCorpInfo.RegDlyNo))
                        {
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = GetLocalizedString(114706);
                            Log4Net(string.Format(GetLocalizedString(114736), deliveryMessage.TradeNo));
                            continue;
                        }
                        DeliveryState = string.Format("正在发送物流信息 {0}", deliveryMessage.TradeNo);
                        string shipMsg = "";
                        // ShipTrade leaves shipMsg empty on some failures, so a failed row can
                        // have a blank memo.
                        if (ShipTrade(tradeInfo, out shipMsg))
                        {
                            isShipped = true;
                        }
                        // Pauses 30 ms after every ship call, plus 100 ms more after a failure.
                        Thread.Sleep(30);
                        if (isShipped)
                        {
                            // A shipped trade gets ShipStatus 1 and StateInt 3, is counted in
                            // canSendNum, and is recorded remotely through SendRecordV2.
                            deliveryMessage.IsSuccess = true;
                            tradeInfo.ShipStatus = 1;
                            tradeInfo.State = GetLocalizedString(102546);
                            tradeInfo.StateDesc = "已发货";
                            tradeInfo.StateInt = 3;
                            canSendNum++;
                            if (mdType == 1)
                            {
                                DeleteRelationDly(tradeInfo);
                            }
                            // SendRecordV2 catches its own exceptions, so a failed record does not
                            // undo the shipped state set above.
                            SendRecordV2(tradeInfo.TradeNo,
                                tradeInfo.PayFeeTotal.ToString(GetLocalizedString(74830)), SyncSession.GetLocalNow(),
                                Convert.ToInt32(shopId), Convert.ToInt32(tradeInfo.RegionId),
                                tradeInfo.DlyCorp,
                                SellerType.Mogujie, loginInfo.ShopIdent, mdType, tradeInfo.DlyBillNo,
                                loginInfo.ShopAddress,
                                tradeInfo.ReceiverAddress);
                            manySendSuccessTrades.Add(tradeInfo);
                        }
                        else
                        {
                            tradeInfo.ShipStatus = 3;
                            tradeInfo.ColorMark = 203;
                            Thread.Sleep(100);
                        }
                        // Only trades that reach the ship call are saved here. Earlier exits
                        // change only the in-memory TradeInfo, including the ShipStatus set by the
                        // handled paths.
                        TradeDal.Update(tradeInfo);
                        if (isShipped)
                        {
                            // The success colour comes from resource 114832; every failure row
                            // uses "Red".
                            deliveryMessage.DeliveryStatus = @"发货成功";
                            deliveryMessage.FontForeground = GetLocalizedString(114832);
                            deliveryMessage.Memo = "";
                        }
                        else
                        {
                            deliveryMessage.DeliveryStatus = "发货异常";
                            deliveryMessage.FontForeground = "Red";
                            deliveryMessage.Memo = shipMsg;
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception for one trade becomes that trade's row, and the loop moves
                        // on to the next trade.
                        deliveryMessage.DeliveryStatus = "发货异常";
                        deliveryMessage.FontForeground = "Red";
                        deliveryMessage.Memo = ex.Message;
                        Log4Net(string.Format("本次发货出现未知异常 {0}", ex));
                    }
                    finally
                    {
                        // Passes the loop index as the progress value; the handler turns it into a
                        // percent.
                        DeliveryMessageBackgroundWorker.ReportProgress(i, deliveryMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches only exceptions raised outside the per-trade try, such as one from
                // ReportProgress. The run then ends early and RunWorkerCompleted still fires.
                Log.ErrorFormat("本次发货出现未知异常 {0}", exception);
            }
        }

        /// <summary>
        /// Runs on the UI thread for each ReportProgress call. It updates the bar, the result list
        /// and the counters.
        /// </summary>
        private void MyBackgroundWorkProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var progressable = e.UserState as DeliveryMessage;
            var eUserState = e.ProgressPercentage;
            // Index 0 leaves ProcessValue unchanged. Example: with 4 trades, index 1 gives
            // (2*100)/4 = 50 and index 3 gives (4*100)/4 = 100.
            if (eUserState > 0)
            {
                ProcessValue = ((eUserState + 1)*100)/tradeList.Count;
            }
            // In the code shown, UserState is always the DeliveryMessage built by the worker.
            DeliveryMGJV2Result.Insert(0, progressable);
            if (progressable.IsSuccess)
            {
                successIndex++;
            }
            else
            {
                failIndex++;
            }
            // The format receives the total, then the success count, then the failure count.
            OrderStatistics = string.Format(GetLocalizedString(114986), tradeList.Count, successIndex, failIndex);
        }

        /// <summary>
        /// Fires after a normal finish, a cancellation or an early end from the outer catch.
        /// BatchDeliveryIsEnabled is not restored here, so the batch button stays disabled after a
        /// run.
        /// </summary>
        private void BgWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsProcessing = false;
            ProcessValue = 100;
            DeliveryState = "发货完成";
            CancelIsEnabled = false;
        }

        /// <summary>
        /// Submits the courier name, waybill number and trade id as a remote shipment update. It
        /// returns true only when the call succeeds, the payload is not blank and the decoded
        /// result.data is true. errorMsg is filled only on a failed call or an exception.
        /// </summary>
        private bool ShipTrade(TradeInfo tradeInfo, out string errorMsg)
        {
            bool isSuccess = false;
            errorMsg = "";
            try
            {
                ApiResult<string> shipResult = ZenmetraApiService.SubmitShipmentUpdate(tradeInfo.DlyCorp,
                    tradeInfo.DlyBillNo, long.Parse(tradeInfo.TradeNo), loginInfo.SessionKey);
                if (!shipResult.result)
                {
                    Log4Net(string.Format("订单状态调用失败1.{0}.{1}", tradeInfo.TradeNo, shipResult.msg));
                    errorMsg = shipResult.msg;
                    return false;
                }
                // A blank payload counts as a failure and leaves errorMsg empty.
                if (string.IsNullOrWhiteSpace(shipResult.data))
                {
                    Log4Net(string.Format("订单状态调用失败2.{0}.{1}", tradeInfo.TradeNo, tradeInfo.DlyBillNo));
                    return false;
                }
                var sendResult = PayloadDecoder.DeserializePayload<MogujieSendResult>(shipResult.data);
                // The decoded result.data is the success flag. On false, the status message is
                // logged but not passed back through errorMsg.
                isSuccess = sendResult.result.data;
                if (!isSuccess)
                {
                    Log4Net(string.Format("调用成功，返回错误信息4.{0}.{1}", tradeInfo.TradeNo, sendResult.status.msg));
                    return isSuccess;
                }
                // ConsignTime is set only after a confirmed success and uses DateTime.Now.
                // SendRecordV2 instead receives SyncSession.GetLocalNow.
                tradeInfo.ConsignTime = DateTime.Now;
                Log4Net(string.Format(GetLocalizedString(115116), tradeInfo.TradeNo, tradeInfo.DlyBillNo, isSuccess));
            }
            catch (Exception ex)
            {
                Log4Net(string.Format("发货错误例:({0}){1}", tradeInfo.TradeNo, ex.Message));
                // isSuccess is still false on this path, so an exception always means failure.
                errorMsg = string.Format(GetLocalizedString(115352), ex.Message);
            }
            return isSuccess;
        }

        /// <summary>
        /// Checks each item against the ids in RefundStatusIds order. Returns the first status that
        /// has a row in RefundStatusMessageIds, else the first match in item order. Returns "" when
        /// there are no items or nothing matches.
        /// </summary>
        private string GetItemRefundStatus(XiaoDianTrade data)
        {
            string refundStatus = "";
            // A null detail or an empty item list yields "", which matches no row in the caller's
            // refund loop.
            if (data == null || data.itemOrderInfos == null || data.itemOrderInfos.Count <= 0)
            {
                return refundStatus;
            }
            foreach (var itemOrderInfo in data.itemOrderInfos)
            {
                foreach (int statusId in RefundStatusIds)
                {
                    string status = GetLocalizedString(statusId);
                    // Status text is matched exactly. Example: item A matches 115368 and item B
                    // matches 113292. A sets refundStatus to the text of 115368 because it has no
                    // table row; B then returns the text of 113292 at once because that id has a
                    // row.
                    if (itemOrderInfo.refundStatus.Equals(status))
                    {
                        if (IsBlockingRefundStatus(statusId))
                        {
                            return status;
                        }
                        if (string.IsNullOrEmpty(refundStatus))
                        {
                            refundStatus = status;
                        }
                    }
                }
            }
            return refundStatus;
        }

        /// <summary>
        /// Returns true when statusId appears in column 0 of RefundStatusMessageIds, found by a
        /// linear scan of its six rows.
        /// </summary>
        private static bool IsBlockingRefundStatus(int statusId)
        {
            for (int j = 0; j < RefundStatusMessageIds.GetLength(0); j++)
            {
                if (RefundStatusMessageIds[j, 0] == statusId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends a shipment record to the remote service, with region code and level always passed
        /// as 0.
        /// </summary>
        public static void SendRecordV2(string tid, string totalFee, DateTime sendTime, int sendRegion, int recRegion,
            string dlyCorp, SellerType shopType, string shopIdent, int mdType, string dlyCode, string sendAddress,
            string recAddress)
        {
            try
            {
                long regionCode = 0;
                long regionLevel = 0;
                ZenmetraApiService.SubmitOrderForm(tid, totalFee, sendTime, sendRegion, recRegion, dlyCorp, shopType,
                    shopIdent,
                    regionCode, regionLevel,
                    mdType, dlyCode,
                    sendAddress, recAddress);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller's shipped state is kept even when
                // the record fails.
                Log.ErrorFormat("日志记录失败:{0}", ex);
            }
        }

        /// <summary>
        /// Removes the local bill-number record by waybill number. The worker calls it only for
        /// mdType 1 trades after a successful shipment.
        /// </summary>
        private void DeleteRelationDly(TradeInfo tradeInfo)
        {
            DzmdDlyBillNoDal.Delete(tradeInfo.DlyBillNo);
        }
    }
}
