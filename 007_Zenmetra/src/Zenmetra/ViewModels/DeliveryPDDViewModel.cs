/*
 * Ships a batch of selected trades for one shop on a BackgroundWorker and shows each outcome
 * through bound properties. Init must run first: it sets up the worker, loads the carrier list and
 * resets the display. HandleDelivery then checks the selection and the seller, resets the counters
 * and starts OnBKWorkerDoWork. For each non-null trade, the worker checks the shop, form template,
 * carrier, tracking number and the platform's current order status before calling ShipTrade,
 * saving the trade and recording the shipment through SendRecordV2. Each result travels as a
 * DeliveryMessage through ReportProgress to bkWorker_ProgressChanged. OnBKWorkerRunWorkerCompleted
 * sets the final state.
 */
namespace Zenmetra.ViewModels {
    using AddressParsing;
    using Clock;
    using DevExpress.Mvvm;
    using Dialogs;
    using PddServices;
    using Serialization;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using Zenmetra.BLL;
    using Zenmetra.Common.Models;
    using Zenmetra.Models;
    using Zenmetra.Services.PDD;

    public class DeliveryPDDViewModel : ZenmetraViewModel {
        /// <summary>
        /// Shared by WriteLog and the error paths. Messages go to whatever log4net configuration
        /// the application loads.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DeliveryPDDViewModel));
        /// <summary>
        /// These static fields are shared by every instance of this view model, so two open
        /// delivery windows use the same services and lists.
        /// </summary>
        private static readonly Zenmetra.BLL.Trade _tradeService = new Zenmetra.BLL.Trade();
        private static readonly DzmdDlyBillNo dzmdDlyBillNo = new DzmdDlyBillNo();
        private static readonly UserDlyForms userDlyForms = new UserDlyForms();
        /// <summary>
        /// Cleared at the start of each batch in HandleDelivery and appended to only after a
        /// successful shipment.
        /// </summary>
        private static List<TradeInfo> deliveredTrades = new List<TradeInfo>();
        private static Zenmetra.BLL.DlyCorp _dlyCorpService = new Zenmetra.BLL.DlyCorp();
        /// <summary>
        /// Incremented on each successful shipment and never reset in this class, so it keeps
        /// counting across batches and instances. It only appears in the log lines written when a
        /// trade is blocked.
        /// </summary>
        private static int deliveredCount;

        /// <summary>
        /// Filled once by Init and searched in memory by the worker for the entry whose CorpId
        /// matches the form's DlyCorpId.
        /// </summary>
        private List<DlyCorpInfo> dlyCorpList;
        /// <summary>
        /// Converted with Convert.ToInt32 and passed to SendRecordV2 as the sender region of each
        /// recorded shipment.
        /// </summary>
        private long sendRegion;
        private BackgroundWorker worker;
        /// <summary>
        /// Reset in HandleDelivery and incremented only in bkWorker_ProgressChanged, which runs
        /// once per reported trade.
        /// </summary>
        private int successCount;
        private int failCount;

        public int tabControlSelectedIndex;
        private int dlyTypeSelectedIndex;
        private int logiTypeSelectedIndex;
        private bool retryIsChecked;
        private bool sendMessageIsChecked;
        private bool refundIsChecked;
        private bool isValidate;
        private int processValue;
        private string counterStatusText;
        private bool batchDeliveryIsEnabled;
        private ObservableCollection<DeliveryMessage> deliveryYLResult;
        private string deliveryState;
        private string orderStatistics;
        private bool cancelIsEnabled;

        private BackgroundWorker bkWorker {
            // Creates the worker lazily on first access, so Init, HandleDelivery and
            // CancelDelivery all work on the same instance.
            get { return this.worker ?? (this.worker = new BackgroundWorker()); }
            set { this.worker = value; }
        }

        public int TabControlSelectedIndex {
            get { return this.tabControlSelectedIndex; }
            set {
                // Like the other notifying setters here, it raises a change event only when the
                // value actually changes, so setting the same value again sends no UI update.
                if (this.tabControlSelectedIndex != value) {
                    this.tabControlSelectedIndex = value;
                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        public int DlyTypeSelectedIndex {
            // ShipTrade calls the shipping API only when this is 0. For any other index the trade
            // counts as a failure with an empty error message. Init sets it to 0.
            get { return this.dlyTypeSelectedIndex; }
            set {
                if (this.dlyTypeSelectedIndex != value) {
                    this.dlyTypeSelectedIndex = value;
                    this.RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }

        public int LogiTypeSelectedIndex {
            get { return this.logiTypeSelectedIndex; }
            set {
                if (this.logiTypeSelectedIndex != value) {
                    this.logiTypeSelectedIndex = value;
                    this.RaisePropertyChanged("LogiTypeSelectedIndex");
                }
            }
        }

        //重试
        public bool RetryIsChecked {
            get { return this.retryIsChecked; }
            set {
                if (this.retryIsChecked != value) {
                    this.retryIsChecked = value;
                    this.RaisePropertyChanged("RetryIsChecked");
                }
            }
        }

        //发送消息
        public bool SendMessageIsChecked {
            get { return this.sendMessageIsChecked; }
            set {
                if (this.sendMessageIsChecked != value) {
                    this.sendMessageIsChecked = value;
                    this.RaisePropertyChanged("SendMessageIsChecked");
                }
            }
        }

        //生成退货单
        public bool RefundIsChecked {
            get { return this.refundIsChecked; }
            set {
                if (this.refundIsChecked != value) {
                    this.refundIsChecked = value;
                    this.RaisePropertyChanged("RefundIsChecked");
                }
            }
        }

        //校验之后的结果
        public bool IsValidate {
            get { return this.isValidate; }
            set {
                if (this.isValidate != value) {
                    this.isValidate = value;
                    this.RaisePropertyChanged("IsValidate");
                }
            }
        }

        /// <summary>
        /// A plain auto-property without change notification. OnBKWorkerRunWorkerCompleted sets it
        /// to false.
        /// </summary>
        public bool IsProcessing { get; set; }

        /// <summary>
        /// Must be set before Init, which reads Count without a null check. The worker thread and
        /// the progress handler both read it during a run.
        /// </summary>
        public List<TradeInfo> tradeList { get; set; }

        /// <summary>
        /// SellerId, SessionKey and ShopId are read by HandleDelivery and the worker. ShopIdent and
        /// ShopAddress go into the shipment record.
        /// </summary>
        public LoginInfo loginInfo { get; set; }

        public DeliveryType dlyType { get; set; }

        public int ProcessValue {
            // Holds a percentage from 0 to 100. The progress handler computes it and the
            // completion handler pins it at 100.
            get { return this.processValue; }
            set {
                if (this.processValue != value) {
                    this.processValue = value;
                    this.RaisePropertyChanged("ProcessValue");
                }
            }
        }

        public string CounterStatusText {
            get { return this.counterStatusText; }
            set {
                if (this.counterStatusText != value) {
                    this.counterStatusText = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        //禁用批量发货按钮
        public bool BatchDeliveryIsEnabled {
            get { return this.batchDeliveryIsEnabled; }
            set {
                if (this.batchDeliveryIsEnabled != value) {
                    this.batchDeliveryIsEnabled = value;
                    this.RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }

        //发货结果列表
        public ObservableCollection<DeliveryMessage> DeliveryYLResult {
            // Created fresh by Init. The progress handler inserts each result at index 0, so the
            // newest trade appears first.
            get { return this.deliveryYLResult; }
            set {
                if (this.deliveryYLResult != value) {
                    this.deliveryYLResult = value;
                    this.RaisePropertyChanged("DeliveryYLResult");
                }
            }
        }

        public string DeliveryState {
            get { return this.deliveryState; }
            set {
                if (this.deliveryState != value) {
                    this.deliveryState = value;
                    this.RaisePropertyChanged("DeliveryState");
                }
            }
        }

        public string OrderStatistics {
            get { return this.orderStatistics; }
            set {
                if (this.orderStatistics != value) {
                    this.orderStatistics = value;
                    this.RaisePropertyChanged("OrderStatistics");
                }
            }
        }

        public bool CancelIsEnabled {
            get { return this.cancelIsEnabled; }
            set {
                if (this.cancelIsEnabled != value) {
                    this.cancelIsEnabled = value;
                    this.RaisePropertyChanged("CancelIsEnabled");
                }
            }
        }

        public DeliveryPDDViewModel() {
            // CancelCommand takes the owning Window as its parameter, so it can close the window
            // after asking the worker to stop.
            BatchDeliveryCommand = new DelegateCommand(HandleDelivery);
            CancelCommand = new DelegateCommand<Window>(CancelDelivery);
        }

        public DelegateCommand BatchDeliveryCommand { get; set; }

        public DelegateCommand DlyTypeChangedCommand { get; set; }

        public DelegateCommand<Window> CancelCommand { get; set; }

        public void Init() {
            // Precondition: tradeList is set. A null list throws at the Count read below, after
            // the result list and state text are already reset.
            this.DeliveryYLResult = new ObservableCollection<DeliveryMessage>();
            this.DeliveryState = "等待发货";
            this.ProcessValue = 0;
            this.WriteLog(string.Format("已选中{0}个订单", this.tradeList.Count));
            this.CounterStatusText = "已选中订单数：" + this.tradeList.Count;
            // Both flags must be set before RunWorkerAsync. Otherwise ReportProgress in the worker
            // and CancelAsync in CancelDelivery throw InvalidOperationException.
            this.bkWorker.WorkerReportsProgress = true;
            this.bkWorker.WorkerSupportsCancellation = true;
            // The handlers are attached with +=, so each call to Init attaches another copy of all
            // three.
            this.bkWorker.DoWork += new DoWorkEventHandler(this.OnBKWorkerDoWork);
            this.bkWorker.ProgressChanged += new ProgressChangedEventHandler(this.bkWorker_ProgressChanged);
            this.bkWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnBKWorkerRunWorkerCompleted);
            // Loaded once here so the worker loop does not query carriers for each trade.
            this.dlyCorpList = _dlyCorpService.GetAll();
            this.SetDelivery(0);
            this.DlyTypeSelectedIndex = 0;
        }

        private void SetDelivery(int c) {
            // A value of 0 shows tab 0 with the batch button enabled. Any other value shows tab 1
            // with the button disabled.
            bool flag = c == 0;
            if (flag) {
                this.TabControlSelectedIndex = 0;
                this.BatchDeliveryIsEnabled = true;
            }
            else {
                this.TabControlSelectedIndex = 1;
                this.BatchDeliveryIsEnabled = false;
            }
        }

        private void WriteLog(string message) {
            // The message is passed as a format argument rather than as the format string, so
            // braces inside it are not read as placeholders.
            logger.InfoFormat("{0}", message);
        }

        private void CancelDelivery(Window window) {
            // CancelAsync only sets CancellationPending. The loop checks it at the start of each
            // trade, so the trade being processed still finishes, while the window closes at once
            // without waiting.
            if (this.bkWorker.IsBusy) {
                this.bkWorker.CancelAsync();
            }
            window.Close();
        }

        private void HandleDelivery() {
            // An empty or null selection stops here with a message and never starts the worker.
            bool flag = this.tradeList != null && this.tradeList.Count > 0;
            if (!flag) {
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), "请选择需要发货的订单!");
                return;
            }
            try {
                // A null loginInfo throws inside this try and is shown through the catch, so the
                // batch does not start without a seller.
                bool flag3 = this.loginInfo.SellerId > 0L;
                if (!flag3) {
                    MessageBoxHelper.ShowMessage("未找到商户信息，无法发货!!");
                    return;
                }
            }
            catch (Exception ex) {
                MessageBoxHelper.ShowMessage("获取商户信息异常：" + ex.Message);
                return;
            }
            this.OrderStatistics = "已选中" + this.tradeList.Count + "个订单";
            // The counters are zeroed before the run because bkWorker_ProgressChanged adds to them
            // for each reported trade.
            this.successCount = (this.failCount = 0);
            deliveredTrades.Clear();
            // Switches to tab 1 and disables the batch button. A second click would otherwise call
            // RunWorkerAsync on a busy worker, which throws InvalidOperationException.
            this.SetDelivery(1);
            this.CancelIsEnabled = true;
            // OnBKWorkerDoWork runs on a thread-pool thread. Progress and completion are raised
            // through the context captured here.
            this.bkWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Works through tradeList in order and builds one DeliveryMessage per non-null trade. The
        /// finally block reports that message even when a check fails or a continue skips the
        /// remaining steps. Checks run from cheapest to the network call, and each failure fills
        /// status, red colour and memo before moving to the next trade.
        /// </summary>
        private void OnBKWorkerDoWork(object sender, DoWorkEventArgs e) {
            try {
                for (int i = 0; i < this.tradeList.Count; i++) {
                    DeliveryMessage deliveryMessage = new DeliveryMessage();
                    deliveryMessage.IsSuccess = false;
                    // Checked once per trade before any work on it, so cancelling stops the batch
                    // between trades, never in the middle of one.
                    bool cancellationPending = this.bkWorker.CancellationPending;
                    if (cancellationPending) {
                        this.WriteLog("发货停止：客户端主动停止发货！！");
                        // Setting e.Cancel marks the run as cancelled in
                        // RunWorkerCompletedEventArgs. The completion handler here does not read
                        // that flag.
                        e.Cancel = true;
                        return;
                    }
                    bool flag = false;
                    TradeInfo trade = this.tradeList[i];
                    bool flag2 = trade != null;
                    // A null entry gets no message and no progress report, so it adds to neither
                    // the success count nor the failure count.
                    if (!flag2) {
                    }
                    else {
                        deliveryMessage.TradeNo = trade.TradeNo;
                        // A null buyer identifier shows as an empty string in the result list.
                        deliveryMessage.BuyerNick = (trade.BuyerIdent ?? "");
                        try {
                            try {
                                // Set from the worker thread, so the change notification is raised
                                // off the UI thread.
                                this.DeliveryState = string.Format("正在处理订单[{0}]发货...", deliveryMessage.TradeNo);
                                UserDlyFormsInfo userDlyFormsInfo = null;
                                PDDTrade pddTrade = null;
                                // Only trades of the logged-in shop are shipped. Others fail
                                // without any network call.
                                bool flag3 = trade.ShopId != this.loginInfo.ShopId;
                                if (flag3) {
                                    deliveryMessage.DeliveryStatus = "发送失败";
                                    deliveryMessage.FontForeground = "red";
                                    deliveryMessage.Memo = "订单店铺不一致!";
                                    this.WriteLog(string.Format("店铺不匹配：订单【{0}】隶属于其他店铺", trade.TradeNo));
                                }
                                else {
                                    DlyCorpInfo dlyCorpInfo = null;
                                    // The trade's form name is the key for finding its template. A
                                    // blank name fails before the lookup.
                                    bool flag4 = string.IsNullOrWhiteSpace(trade.DlyForm);
                                    if (flag4) {
                                        deliveryMessage.DeliveryStatus = "发送失败";
                                        deliveryMessage.FontForeground = "red";
                                        deliveryMessage.Memo = "未找到[物流公司模板]";
                                        this.WriteLog(string.Format("未找到物流公司模板：订单【{0}】", trade.TradeNo));
                                    }
                                    else {
                                        // GetDlyByName returning null means no template with that
                                        // name exists, and the trade fails.
                                        userDlyFormsInfo = userDlyForms.GetDlyByName(trade.DlyForm);
                                        bool flag5 = userDlyFormsInfo == null;
                                        if (flag5) {
                                            deliveryMessage.DeliveryStatus = "发送失败";
                                            deliveryMessage.FontForeground = "red";
                                            deliveryMessage.Memo = "未找到对应的物流公司";
                                            this.WriteLog(string.Format("未找到物流公司：订单【{0}】", trade.TradeNo));
                                        }
                                        else {
                                            // Takes the first carrier whose CorpId equals the
                                            // template's DlyCorpId. If none matches, dlyCorpInfo
                                            // stays null and the next check fails the trade.
                                            using (List<DlyCorpInfo>.Enumerator enumerator = this.dlyCorpList.GetEnumerator()) {
                                                while (enumerator.MoveNext()) {
                                                    DlyCorpInfo item = enumerator.Current;
                                                    bool flag6 = item.CorpId == userDlyFormsInfo.DlyCorpId;
                                                    if (flag6) {
                                                        dlyCorpInfo = item;
                                                        break;
                                                    }
                                                }
                                            }
                                            bool flag7 = dlyCorpInfo == null;
                                            if (flag7) {
                                                deliveryMessage.DeliveryStatus = "发送失败";
                                                deliveryMessage.FontForeground = "red";
                                                deliveryMessage.Memo = "未知的物流公司!";
                                                this.WriteLog(string.Format("未知的物流公司：订单【{0}】", trade.TradeNo));
                                            }
                                            else {
                                                // A carrier with a blank Name fails here, because
                                                // the name is written into trade.DlyCorp and
                                                // compared against it below.
                                                bool flag8 = dlyCorpInfo == null || string.IsNullOrWhiteSpace(dlyCorpInfo.Name);
                                                if (flag8) {
                                                    deliveryMessage.DeliveryStatus = "发送失败";
                                                    deliveryMessage.FontForeground = "red";
                                                    deliveryMessage.Memo = "物流公司名称不存在!";
                                                    this.WriteLog(string.Format("物流公司名称不存在：订单【{0}】", trade.TradeNo));
                                                }
                                                else {
                                                    // If the trade has no carrier yet, it takes the
                                                    // template's carrier name. If it already has one,
                                                    // the two must match exactly. For example, a trade
                                                    // naming one carrier whose template resolves to
                                                    // another fails with a memo and is skipped.
                                                    bool flag9 = string.IsNullOrWhiteSpace(trade.DlyCorp);
                                                    if (flag9) {
                                                        trade.DlyCorp = dlyCorpInfo.Name;
                                                    } else {
                                                        bool flag10 = !trade.DlyCorp.Equals(dlyCorpInfo.Name);
                                                        if (flag10) {
                                                            deliveryMessage.DeliveryStatus = "发送失败";
                                                            deliveryMessage.FontForeground = "red";
                                                            deliveryMessage.Memo = "物流类型没有被修改";
                                                            this.WriteLog(string.Format("物流类型没有被修改：订单【{0}】", trade.TradeNo));
                                                            // continue leaves both try blocks, but the finally
                                                            // still runs, so this failure is reported and
                                                            // counted.
                                                            continue;
                                                        }
                                                    }
                                                    // ShipTrade reads DlyCorpCode as the carrier code
                                                    // sent to the platform, so it is refreshed from the
                                                    // resolved carrier on every attempt.
                                                    trade.DlyCorpCode = dlyCorpInfo.TBCode;
                                                    deliveryMessage.DlyName = dlyCorpInfo.Name;
                                                    // Shipping needs a tracking number already on the
                                                    // trade. A blank DlyBillNo fails before any platform
                                                    // call.
                                                    bool flag11 = string.IsNullOrWhiteSpace(trade.DlyBillNo);
                                                    if (flag11) {
                                                        deliveryMessage.DeliveryStatus = "发送失败";
                                                        deliveryMessage.FontForeground = "red";
                                                        deliveryMessage.Memo = "未获取物流单号";
                                                        this.WriteLog(string.Format("未获取物流单号：订单【{0}】", trade.TradeNo));
                                                    }
                                                    else {
                                                        string stateDesc = "";
                                                        string text = "";
                                                        // Fetches the trade's current state from the
                                                        // platform service. On failure, the returned code
                                                        // and msg are logged and copied into the memo, and
                                                        // nothing is shipped or saved.
                                                        ApiResult<string> result = ZenmetraApiService.RetryPostTask(SyncSession.Token, this.loginInfo.SellerId, this.loginInfo.SessionKey, trade.TradeNo);
                                                        bool flag12 = !result.result;
                                                        if (flag12) {
                                                            logger.ErrorFormat("{0},原因：{1}", result.code, result.msg);
                                                            deliveryMessage.DeliveryStatus = "发送失败";
                                                            deliveryMessage.FontForeground = "red";
                                                            deliveryMessage.Memo = string.Concat(new object[] { "拉取订单失败,失败原因:", result.code, ",", result.msg });
                                                        }
                                                        else {
                                                            // The payload is decoded into PDDTrade. Its order
                                                            // and refund status feed the local state fields and
                                                            // the blocking checks below.
                                                            pddTrade = PayloadDecoder.DeserializePayload<PDDTrade>(result.data);
                                                            text = pddTrade.order_status.ToString();
                                                            stateDesc = AddressSplitter.ExtractDetail(pddTrade.order_status.ToString());
                                                            // StateInt is refreshed from the platform's order
                                                            // and refund status before deciding whether to ship.
                                                            trade.StateInt = (int)AddressSplitter.GetTradeStatus(pddTrade.order_status.ToString(), pddTrade.refund_status.ToString());
                                                            // Set when either switch below finds a status that
                                                            // forbids shipping. Only the state text is updated
                                                            // then, and the trade is neither shipped nor saved.
                                                            bool flag13 = false;
                                                            // refund_status values 2, 3 and 4 each block
                                                            // shipping with their own log line and memo, and set
                                                            // ShipStatus to 3.
                                                            switch (pddTrade.refund_status) {
                                                                case 2:
                                                                    flag13 = true;
                                                                    trade.ShipStatus = 3;
                                                                    this.WriteLog(string.Format("订单发货失败：拼多多维权商品暂时不能发货(等待买家退货，待商家确认收货)；序号【{0}】，失败次数【{1}】，当前序号【{2}】，总数【{3}】，订单【{4}】", new object[]
                                                                    {
                                                                        i,
                                                                        deliveredCount,
                                                                        i + 1 - deliveredCount,
                                                                        this.tradeList.Count,
                                                                        trade.TradeNo
                                                                    }));
                                                                    deliveryMessage.DeliveryStatus = "发送失败";
                                                                    deliveryMessage.FontForeground = "red";
                                                                    deliveryMessage.Memo = "维权中、拼多多维权商品暂时不能发货(等待买家退货，待商家确认收货)";
                                                                    break;
                                                                case 3:
                                                                    flag13 = true;
                                                                    trade.ShipStatus = 3;
                                                                    this.WriteLog(string.Format("订单发货失败：拼多多维权商品暂时不能发货(卖家拒绝退款申请，等待买家修改)；序号【{0}】，失败次数【{1}】，当前序号【{2}】，总数【{3}】，订单【{4}】", new object[]
                                                                    {
                                                                        i,
                                                                        deliveredCount,
                                                                        i + 1 - deliveredCount,
                                                                        this.tradeList.Count,
                                                                        trade.TradeNo
                                                                    }));
                                                                    deliveryMessage.DeliveryStatus = "发送失败";
                                                                    deliveryMessage.FontForeground = "red";
                                                                    deliveryMessage.Memo = "维权中、拼多多维权商品暂时不能发货(卖家拒绝退款，等待买家修改)";
                                                                    break;
                                                                case 4:
                                                                    flag13 = true;
                                                                    trade.ShipStatus = 3;
                                                                    this.WriteLog(string.Format("订单发货失败：拼多多维权商品暂时不能发货；序号【{0}】，失败次数【{1}】，当前序号【{2}】，总数【{3}】，订单【{4}】", new object[]
                                                                    {
                                                                        i,
                                                                        deliveredCount,
                                                                        i + 1 - deliveredCount,
                                                                        this.tradeList.Count,
                                                                        trade.TradeNo
                                                                    }));
                                                                    deliveryMessage.DeliveryStatus = "发送失败";
                                                                    deliveryMessage.FontForeground = "red";
                                                                    deliveryMessage.Memo = "维权中、拼多多维权商品暂时不能发货";
                                                                    break;
                                                            }
                                                            // This switch runs after the refund switch, so it
                                                            // can replace its memo and ShipStatus. For example,
                                                            // refund_status 3 with order_status 3 ends with
                                                            // ShipStatus 1 and the already-shipped memo. Values
                                                            // 2 and 3 both set ShipStatus 1.
                                                            switch (pddTrade.order_status) {
                                                                case 3:
                                                                    flag13 = true;
                                                                    trade.ShipStatus = 1;
                                                                    this.WriteLog(string.Format("订单发货失败：已发货；序号【{0}】，失败次数【{1}】，当前序号【{2}】，总数【{3}】，订单【{4}】", new object[]
                                                                    {
                                                                        i,
                                                                        deliveredCount,
                                                                        i + 1 - deliveredCount,
                                                                        this.tradeList.Count,
                                                                        trade.TradeNo
                                                                    }));
                                                                    deliveryMessage.DeliveryStatus = "发送失败";
                                                                    deliveryMessage.FontForeground = "red";
                                                                    deliveryMessage.Memo = "已发货、不能再次发送";
                                                                    break;
                                                                case 2:
                                                                    flag13 = true;
                                                                    trade.ShipStatus = 1;
                                                                    this.WriteLog(string.Format("订单发货失败：已签收；序号【{0}】，失败次数【{1}】，当前序号【{2}】，总数【{3}】，订单【{4}】", new object[]
                                                                    {
                                                                        i,
                                                                        deliveredCount,
                                                                        i + 1 - deliveredCount,
                                                                        this.tradeList.Count,
                                                                        trade.TradeNo
                                                                    }));
                                                                    deliveryMessage.DeliveryStatus = "发送失败";
                                                                    deliveryMessage.FontForeground = "red";
                                                                    deliveryMessage.Memo = "已发货、不能再次发送";
                                                                    break;
                                                            }
                                                            bool flag14 = flag13;
                                                            if (flag14) {
                                                                // Only the in-memory trade gets the platform state
                                                                // text. _tradeService.Update is not called on this
                                                                // path.
                                                                trade.State = text;
                                                                trade.StateDesc = stateDesc;
                                                            }
                                                            else {
                                                                // MdType comes from the form template. Value 0 needs
                                                                // the carrier's RegDlyNo. Value 1 has its bill
                                                                // number deleted after success.
                                                                int mdType = userDlyFormsInfo.MdType;
                                                                bool flag15 = mdType == 0;
                                                                if (flag15) {
                                                                    // With mdType 0 and a blank RegDlyNo, the trade
                                                                    // fails and is skipped. The finally block still
                                                                    // reports it.
                                                                    bool flag16 = string.IsNullOrWhiteSpace(dlyCorpInfo.RegDlyNo);
                                                                    if (flag16) {
                                                                        deliveryMessage.DeliveryStatus = "发送失败";
                                                                        deliveryMessage.FontForeground = "red";
                                                                        deliveryMessage.Memo = "不是电子面单,不能发货";
                                                                        this.WriteLog(string.Format("物流单号为空(非电子面单)：订单【{0}】", deliveryMessage.TradeNo));
                                                                        continue;
                                                                    }
                                                                }
                                                                this.DeliveryState = string.Format("正在处理订单[{0}]发货...", deliveryMessage.TradeNo);
                                                                string errorMessage = "";
                                                                // ShipTrade returns false with a message for every
                                                                // failure path, including exceptions, so this line
                                                                // does not throw for API errors.
                                                                flag = this.ShipTrade(trade, pddTrade, out errorMessage);
                                                                // Each shipment attempt waits 50 ms. A failed one
                                                                // waits another 150 ms, 200 ms in total, before the
                                                                // next trade.
                                                                Thread.Sleep(50);
                                                                bool flag18 = flag;
                                                                if (flag18) {
                                                                    deliveryMessage.IsSuccess = true;
                                                                    // On success, the local ship status and state are
                                                                    // set to the shipped values, including StateInt 3.
                                                                    trade.ShipStatus = 1;
                                                                    trade.State = "发货成功";
                                                                    trade.StateDesc = AddressSplitter.ExtractDetail("发货成功");
                                                                    trade.StateInt = 3;
                                                                    deliveredCount++;
                                                                    bool flag19 = mdType == 1;
                                                                    if (flag19) {
                                                                        // Only mdType 1 removes the bill number from
                                                                        // DzmdDlyBillNo after a successful shipment. A
                                                                        // failed delete is ignored in DeleteDlyBillNo.
                                                                        this.DeleteDlyBillNo(trade);
                                                                    }
                                                                    // Called after a successful shipment and before the
                                                                    // trade is saved. SendRecordV2 catches its own
                                                                    // exceptions, so a failed upload does not turn the
                                                                    // shipment into a failure. PayFeeTotal is formatted
                                                                    // with two decimals, for example 12.5 becomes 12.50.
                                                                    SendRecordV2(trade.TradeNo, trade.PayFeeTotal.ToString("f2"), SyncSession.GetLocalNow(), Convert.ToInt32(this.sendRegion), Convert.ToInt32(trade.RegionId), trade.DlyCorp, SellerType.PDD, this.loginInfo.ShopIdent, mdType, trade.DlyBillNo, this.loginInfo.ShopAddress, trade.ReceiverAddress);
                                                                    deliveredTrades.Add(trade);
                                                                }
                                                                else {
                                                                    // A failed shipment gets ShipStatus 3 and ColorMark
                                                                    // 203 before being saved.
                                                                    trade.ShipStatus = 3;
                                                                    trade.ColorMark = 203;
                                                                    Thread.Sleep(150);
                                                                }
                                                                // Both shipping outcomes are saved here. Earlier
                                                                // failures and blocked statuses do not reach this
                                                                // call.
                                                                _tradeService.Update(trade);
                                                                bool flag20 = flag;
                                                                if (flag20) {
                                                                    deliveryMessage.DeliveryStatus = "发送成功";
                                                                    deliveryMessage.FontForeground = "black";
                                                                    deliveryMessage.Memo = "";
                                                                }
                                                                else {
                                                                    deliveryMessage.DeliveryStatus = "发送失败";
                                                                    deliveryMessage.FontForeground = "red";
                                                                    deliveryMessage.Memo = errorMessage;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex2) {
                                // Catches anything thrown while processing one trade, so one bad
                                // trade does not end the batch. The exception text becomes the
                                // memo.
                                deliveryMessage.DeliveryStatus = "发送失败";
                                deliveryMessage.FontForeground = "red";
                                deliveryMessage.Memo = ex2.Message;
                                this.WriteLog(string.Format("订单发货失败：发生未知异常;异常信息【{0}】", ex2));
                            }
                        }
                        finally {
                            // Runs for every non-null trade, including those ended by continue or
                            // by an exception. The percentage argument is the zero-based index i,
                            // which the progress handler turns into a percentage.
                            this.bkWorker.ReportProgress(i, deliveryMessage);
                        }
                    }
                }
            }
            catch (Exception ex) {
                // Catches errors outside the per-trade handling, such as in the loop itself.
                // Because this swallows them, RunWorkerCompleted sees no Error.
                logger.ErrorFormat("物流发货线程错误：{0}", ex);
            }
        }

        private void OnBKWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Runs after a normal end, a cancellation, or a swallowed error alike, and sets the
            // same finished state each time, including 100 percent.
            this.CancelIsEnabled = false;
            this.DeliveryState = "发货完成";
            this.ProcessValue = 100;
            this.IsProcessing = false;
        }

        /// <summary>
        /// Raised through the context captured by RunWorkerAsync, which is the UI thread when
        /// started from a command. This is where the result list and counters are safely updated.
        /// </summary>
        private void bkWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            DeliveryMessage deliveryMessage = e.UserState as DeliveryMessage;
            int progressPercentage = e.ProgressPercentage;
            bool flag = progressPercentage > 0;
            if (flag) {
                // Converts the zero-based index to a percentage of the batch. With 4 trades, index
                // 1 gives (1+1)*100/4 = 50 and index 3 gives 100. Index 0 leaves the value
                // unchanged.
                this.ProcessValue = (progressPercentage + 1) * 100 / this.tradeList.Count;
            }
            // Inserting at 0 keeps the most recent result at the top of the list.
            this.DeliveryYLResult.Insert(0, deliveryMessage);
            bool flag2 = deliveryMessage.IsSuccess;
            if (flag2) {
                this.successCount++;
            }
            else {
                this.failCount++;
            }
            // Rebuilt after each report from the selection size and the running success and
            // failure counts.
            this.OrderStatistics = string.Format("已完成{0}，成功了{1},失败{2}", this.tradeList.Count, this.successCount, this.failCount);
        }

        /// <summary>
        /// Asks the platform to mark the trade shipped with its carrier code and tracking number.
        /// It returns true only when the call succeeds and its payload decodes to true. Every other
        /// outcome returns false and puts a reason in errorMessage.
        /// </summary>
        private bool ShipTrade(TradeInfo trade, PDDTrade pddTrade, out string errorMessage) {
            bool result = false;
            bool flag = pddTrade != null;
            if (!flag) {
                // A missing platform trade fails before any shipping call is made.
                errorMessage = "连接淘宝获取订单信息失败!";
                return false;
            }
            errorMessage = "";
            try {
                // Only delivery type 0 makes a shipping call. Any other selection falls through
                // with result false and an empty errorMessage.
                bool flag2 = this.DlyTypeSelectedIndex == 0;
                if (flag2) {
                    bool flag3 = string.IsNullOrWhiteSpace(trade.DlyCorpCode);
                    if (flag3) {
                        errorMessage = "物流公司代码为空!";
                        return false;
                    }
                    // The exact code HTKY is replaced with BEST before sending, and the change
                    // stays on the trade. The code is lower-cased for the call, so HTKY is sent as
                    // best.
                    bool flag4 = trade.DlyCorpCode.Equals("HTKY");
                    if (flag4) {
                        trade.DlyCorpCode = "BEST";
                    }
                    // RetrySendRefund is the call used here to submit the shipment. On failure,
                    // the returned code and msg become the error message.
                    ApiResult<string> apiResult = ZenmetraApiService.RetrySendRefund(SyncSession.Token, this.loginInfo.SellerId, this.loginInfo.SessionKey, trade.TradeNo, trade.DlyCorpCode.ToLower(), trade.DlyBillNo);
                    bool flag5 = apiResult.result;
                    if (flag5) {
                        // A successful call can still carry false in its payload. That case fails
                        // with its own message.
                        bool consigned = PayloadDecoder.DeserializePayload<bool>(apiResult.data);
                        if (consigned) {
                            result = true;
                        }
                        else {
                            errorMessage = "淘宝物流发货返回失败响应!";
                        }
                    }
                    else {
                        errorMessage = apiResult.code + "," + apiResult.msg;
                    }
                }
                // Logged for both outcomes of type 0 and for the no-call path of other types, so
                // this line alone does not mean a shipment succeeded.
                this.WriteLog(string.Format("淘宝接口—发货,订单号：{0},物流单号：{1},物流公司：{2}", trade.TradeNo, trade.DlyBillNo, trade.DlyCorp));
                return result;
            }
            catch (Exception ex) {
                // Any exception, including a failed payload decode, is logged and returned as a
                // formatted message with result still false.
                string log = string.Format("淘宝接口发生异常—发货失败,订单号：{0},异常信息：{1}", trade.TradeNo, ex.Message);
                this.WriteLog(log);
                errorMessage = string.Format("发货异常,信息：{0}", ex.Message);
                return result;
            }
        }

        //记录平台订单发货数
        public static void SendRecordV2(string tid, string totalFee, DateTime sendTime, int sendRegion, int recRegion, string dlyCorp, SellerType shopType, string shopIdent, int mdType, string dlyCode, string sendAddress, string recAddress) {
            // Uploads one shipment record with the order, fee, time, regions, carrier, shop and
            // addresses, passing 0 for two further numeric arguments. Exceptions are caught and
            // logged, so callers continue whether the upload succeeds or not.
            try {
                ZenmetraApiService.SubmitOrderForm(tid, totalFee, sendTime, sendRegion, recRegion, dlyCorp, shopType, shopIdent, 0L, 0L, mdType, dlyCode, sendAddress, recAddress);
            }
            catch (Exception ex) {
                logger.ErrorFormat("上传订单发生异常：{0}", ex);
            }
        }

        private void DeleteDlyBillNo(TradeInfo trade) {
            try {
                // The bill number to delete is the trade's DlyBillNo, the same tracking number
                // just sent to the platform.
                dzmdDlyBillNo.Delete(trade.DlyBillNo);
            }
            catch {
            }
        }

    }
}
