/*
 * Ships a list of trades in one batch on a BackgroundWorker and shows each trade's outcome in a
 * bound result list. Before shipping, it runs a fixed sequence of local checks on each trade, then
 * checks the remote trade detail and refund status. The first check that fails produces a red
 * failure row and moves on to the next trade. Trades that pass are sent a logistics notification,
 * and the outcome is saved through the trade business layer. A record of each successful delivery
 * is then submitted. The worker thread writes rows only through ReportProgress, and the progress
 * handler keeps the success and failure counters and the percentage.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Services.MGJ;
using Zenmetra.Utilities.Lookup;
using log4net;
using Zenmetra.ViewModels.Models;
using Clock;
using Dialogs;
using PddServices;
using RegionLookup;
using Serialization;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Both tradeList and loginInfo must be assigned before Init and BatchDeliveryCommand run,
    /// because neither method guards loginInfo against null. Init must run before the command
    /// because it attaches the worker's DoWork, ProgressChanged and RunWorkerCompleted handlers.
    /// </summary>
    public class DeliveryXiaoDianViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Shared logger. PrintMsg and the direct API-failure calls all write at error level,
        /// including success notices.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DeliveryXiaoDianViewModel));
        /// <summary>
        /// Courier list loaded by Init. The worker loop scans it linearly to find the courier whose
        /// CorpId matches each trade's template.
        /// </summary>
        private List<DlyCorpInfo> _dlyCorps;

        /// <summary>
        /// These business-layer objects are static, so every instance of this view model shares
        /// them.
        /// </summary>
        private static readonly Trade _tradeBll = new Trade();
        private static readonly DzmdDlyBillNo _billNoBll = new DzmdDlyBillNo();
        private static readonly UserDlyForms _userDlyFormsBll = new UserDlyForms();
        /// <summary>
        /// Static and shared across instances. BatchDelivery clears it before each run, and the
        /// worker adds each trade whose logistics notification succeeded.
        /// </summary>
        private static List<TradeInfo> _deliveredTrades = new List<TradeInfo>();
        private static Zenmetra.BLL.DlyCorp _dlyCorpBll = new Zenmetra.BLL.DlyCorp();
        /// <summary>
        /// Region id of the shop's own address. BatchDelivery resolves it once per batch, and it is
        /// sent as the sending region of every delivery record.
        /// </summary>
        private long _sendRegionId;
        private BackgroundWorker _worker;
        /// <summary>
        /// Static, and no code in this class resets it, so it keeps counting successful deliveries
        /// across batches and instances. It only feeds the log text of the blocked-trade messages.
        /// </summary>
        private static int _deliveredCount;
        /// <summary>
        /// Updated only by WorkerProgressChanged, reset at the start of each batch, and shown
        /// through OrderStatistics.
        /// </summary>
        private int _successCount;
        private int _failureCount;
        /// <summary>
        /// Public backing field of TabControlSelectedIndex. Writing it directly skips the
        /// PropertyChanged notification that the property setter raises.
        /// </summary>
        public int tabControlSelectedIndex;
        private int _dlyTypeSelectedIndex;
        private int _logiTypeSelectedIndex;
        private bool _retryIsChecked;
        private bool _sendMessageIsChecked;
        private bool _refundIsChecked;
        private int _processValue;
        private string _counterStatusText;
        private bool _batchDeliveryIsEnabled;
        private ObservableCollection<DeliveryMessage> _deliveryResult;
        private string _deliveryState;
        private string _orderStatistics;
        private bool _cancelIsEnabled;
        private bool _isProcessing;
        private List<TradeInfo> _tradeList;
        private LoginInfo _loginInfo;

        private DeliveryType _dlyType;
        private DelegateCommand _batchDeliveryCommand;
        private DelegateCommand _dlyTypeChangedCommand;
        private DelegateCommand<Window> _cancelCommand;

        /// <summary>
        /// Created lazily on first access, so the handlers Init attaches and the RunWorkerAsync
        /// call in BatchDelivery act on the same instance.
        /// </summary>
        private BackgroundWorker Worker
        {
            get
            {
                return _worker ?? (_worker = new BackgroundWorker());
            }
            set
            {
                _worker = value;
            }
        }

        /// <summary>
        /// Plain property that raises no change notification. WorkerCompleted sets it to false.
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                return _isProcessing;
            }
            set
            {
                _isProcessing = value;
            }
        }

        /// <summary>
        /// The trades to ship. Init, the worker loop and the progress handler all read its Count,
        /// so replacing it during a batch would change the total used for percentages and
        /// statistics.
        /// </summary>
        public List<TradeInfo> tradeList
        {
            get
            {
                return _tradeList;
            }
            set
            {
                _tradeList = value;
            }
        }
        /// <summary>
        /// Supplies the shop id for the ownership check, the shop ident and session key for the API
        /// calls, and the address parts for the region lookup.
        /// </summary>
        public LoginInfo loginInfo
        {
            get
            {
                return _loginInfo;
            }
            set
            {
                _loginInfo = value;
            }
        }
        public DeliveryType dlyType
        {
            get
            {
                return _dlyType;
            }
            set
            {
                _dlyType = value;
            }
        }

        /// <summary>
        /// This setter and the similar ones below raise PropertyChanged only when the value
        /// actually changes. The string setters compare by value.
        /// </summary>
        public int TabControlSelectedIndex
        {
            get
            {
                return tabControlSelectedIndex;
            }
            set
            {
                if (tabControlSelectedIndex != value)
                {
                    tabControlSelectedIndex = value;
                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }
        public int DlyTypeSelectedIndex
        {
            get
            {
                return _dlyTypeSelectedIndex;
            }
            set
            {
                if (_dlyTypeSelectedIndex != value)
                {
                    _dlyTypeSelectedIndex = value;
                    this.RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }

        public int LogiTypeSelectedIndex
        {
            get
            {
                return _logiTypeSelectedIndex;
            }
            set
            {
                if (_logiTypeSelectedIndex != value)
                {
                    _logiTypeSelectedIndex = value;
                    this.RaisePropertyChanged("LogiTypeSelectedIndex");
                }
            }
        }

        public bool RetryIsChecked
        {
            get
            {
                return _retryIsChecked;
            }
            set
            {
                if (_retryIsChecked != value)
                {
                    _retryIsChecked = value;
                    this.RaisePropertyChanged("RetryIsChecked");
                }
            }
        }
        public bool SendMessageIsChecked
        {
            get
            {
                return _sendMessageIsChecked;
            }
            set
            {
                if (_sendMessageIsChecked != value)
                {
                    _sendMessageIsChecked = value;
                    this.RaisePropertyChanged("SendMessageIsChecked");
                }
            }
        }

        public bool RefundIsChecked
        {
            get
            {
                return _refundIsChecked;
            }
            set
            {
                if (_refundIsChecked != value)
                {
                    _refundIsChecked = value;
                    this.RaisePropertyChanged("RefundIsChecked");
                }
            }
        }

        /// <summary>
        /// Progress bar value from 0 to 100. The progress handler raises it per reported trade, and
        /// WorkerCompleted forces it to 100.
        /// </summary>
        public int ProcessValue
        {
            get
            {
                return _processValue;
            }
            set
            {
                if (_processValue != value)
                {
                    _processValue = value;
                    this.RaisePropertyChanged("ProcessValue");
                }
            }
        }

        public string CounterStatusText
        {
            get
            {
                return _counterStatusText;
            }
            set
            {
                if (_counterStatusText != value)
                {
                    _counterStatusText = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        public bool BatchDeliveryIsEnabled
        {
            get
            {
                return _batchDeliveryIsEnabled;
            }
            set
            {
                if (_batchDeliveryIsEnabled != value)
                {
                    _batchDeliveryIsEnabled = value;
                    this.RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }

        /// <summary>
        /// Init creates this collection fresh. WorkerProgressChanged inserts each new row at index
        /// 0, so the newest result shows first.
        /// </summary>
        public ObservableCollection<DeliveryMessage> DeliveryMGJV2Result
        {
            get
            {
                return _deliveryResult;
            }
            set
            {
                if (_deliveryResult != value)
                {
                    _deliveryResult = value;
                    this.RaisePropertyChanged("DeliveryMGJV2Result");
                }
            }
        }

        public string DeliveryState
        {
            get
            {
                return _deliveryState;
            }
            set
            {
                if (_deliveryState != value)
                {
                    _deliveryState = value;
                    this.RaisePropertyChanged("DeliveryState");
                }
            }
        }

        public string OrderStatistics
        {
            get
            {
                return _orderStatistics;
            }
            set
            {
                if (_orderStatistics != value)
                {
                    _orderStatistics = value;
                    this.RaisePropertyChanged("OrderStatistics");
                }
            }
        }

        public bool CancelIsEnabled
        {
            get
            {
                return _cancelIsEnabled;
            }
            set
            {
                if (_cancelIsEnabled != value)
                {
                    _cancelIsEnabled = value;
                    this.RaisePropertyChanged("CancelIsEnabled");
                }
            }
        }

        /// <summary>
        /// Wires the two commands to their handlers; the handlers do nothing until Init has
        /// configured the worker.
        /// </summary>
        public DeliveryXiaoDianViewModel()
        {
            BatchDeliveryCommand = new DelegateCommand(BatchDelivery);
            CancelCommand = new DelegateCommand<Window>(CancelDelivery);
        }

        public DelegateCommand BatchDeliveryCommand
        {
            get
            {
                return _batchDeliveryCommand;
            }
            set
            {
                _batchDeliveryCommand = value;
            }
        }
        public DelegateCommand DlyTypeChangedCommand
        {
            get
            {
                return _dlyTypeChangedCommand;
            }
            set
            {
                _dlyTypeChangedCommand = value;
            }
        }

        public DelegateCommand<Window> CancelCommand
        {
            get
            {
                return _cancelCommand;
            }
            set
            {
                _cancelCommand = value;
            }
        }

        /// <summary>
        /// Resets the result list, progress and counter text, then configures the worker and loads
        /// the courier list. It ends by enabling the batch button on the first tab. It reads
        /// tradeList.Count, so tradeList must be non-null.
        /// </summary>
        public void Init()
        {
            DeliveryMGJV2Result = new ObservableCollection<DeliveryMessage>();
            DeliveryState = "正在处理...";
            this.ProcessValue = 0;
            PrintMsg(string.Format("当前待发货订单 {0} 笔", tradeList.Count));
            CounterStatusText = "当前待发货订单 " + tradeList.Count;
            // Both flags are needed: BackgroundWorker throws InvalidOperationException from
            // ReportProgress when progress reporting is off, and from CancelAsync when
            // cancellation is off.
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += DeliveryDJ2BatchV2;
            Worker.ProgressChanged += WorkerProgressChanged;
            Worker.RunWorkerCompleted += WorkerCompleted;
            _dlyCorps = _dlyCorpBll.GetAll();
            UpdateBatchDeliveryBtn(0);
            DlyTypeSelectedIndex = 0;
        }

        /// <summary>
        /// Zero selects the first tab and enables the batch button. Any other value selects the
        /// result tab and disables the button, so RunWorkerAsync cannot be called again while the
        /// worker is busy, which would throw.
        /// </summary>
        private void UpdateBatchDeliveryBtn(int c)
        {
            if (c == 0)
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
        /// Every message, whether a failure or a success notice, goes to the log at error level.
        /// </summary>
        private void PrintMsg(String c)
        {
            log.ErrorFormat("{0}", c);
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending. The loop checks that flag at the top of each
        /// iteration, so the trade in progress finishes its API calls and save first. The window
        /// passed as the command parameter closes at once, without waiting for the worker.
        /// </summary>
        private void CancelDelivery(Window c)
        {
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
            }
            c.Close();
        }

        private void BatchDelivery()
        {
            // An empty or null list never starts the worker. It shows a message box on the main
            // window instead.
            if ((tradeList != null) && tradeList.Count > 0)
            {
                OrderStatistics = "当前待发货订单 " + tradeList.Count + " 笔，成功：0，失败：0";
                // Counters and the shared delivered list are reset so that the statistics and the
                // list describe only this run.
                _successCount = _failureCount = 0;
                _deliveredTrades.Clear();
                UpdateBatchDeliveryBtn(1);
                CancelIsEnabled = true;
                // The region id is resolved here on the calling thread before the worker starts,
                // so every iteration uses the same value.
                _sendRegionId = RegionResolver.ResolveRegionId(loginInfo.ShopState, loginInfo.ShopCity, loginInfo.ShopDistrict);
                Worker.RunWorkerAsync();
            }
            else
            {
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), "无订单需要发货。");
            }
        }

        /// <summary>
        /// DoWork handler running on the worker thread. Each trade goes through the checks in a
        /// fixed order, and the first failure fills msg and continues. The finally block reports
        /// one row per trade that reached the inner try, so each trade gets a row once it is past
        /// the null check. Trades that pass every check are notified, marked as shipped, saved, and
        /// recorded.
        /// </summary>
        private void DeliveryDJ2BatchV2(object sender, DoWorkEventArgs e)
        {
            try
            {
                for (int i = 0; i < tradeList.Count; i++)
                {
                    var msg = new DeliveryMessage();
                    msg.IsSuccess = false;
                    // Checked before each trade, so cancellation takes effect between trades.
                    // Setting e.Cancel makes RunWorkerCompleted see the run as cancelled, and the
                    // remaining trades get no rows.
                    if (Worker.CancellationPending)
                    {
                        this.PrintMsg("已停止发货");
                        e.Cancel = true;
                        return;
                    }
                    var needDeliver = false;
                    TradeInfo tradeInfo = tradeList[i];
                    // A null entry continues before the inner try, so its finally never runs and
                    // it produces no row and no counter change. Later progress indexes skip over
                    // it.
                    if (tradeInfo == null)
                        continue;
                    msg.TradeNo = tradeInfo.TradeNo;
                    msg.BuyerNick = tradeInfo.BuyerIdent ?? "";
                    // Any exception inside this block turns into a failed row carrying the
                    // exception's message. Causes include malformed JSON, a non-numeric trade
                    // number, a null field in an API result, or a save error. The loop then goes
                    // on to the next trade.
                    try
                    {
                        DeliveryState = "正在处理 " + msg.TradeNo + "...";
                        UserDlyFormsInfo lForm = null;
                        // Trades from another shop fail before any lookup or remote call.
                        if (tradeInfo.ShopId != loginInfo.ShopId)
                        {
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = "不属于当前店铺订单。";
                            this.PrintMsg("发货失败  " + tradeInfo.TradeNo + " 不属于当前店铺订单。");
                            continue;
                        }
                        // The stored JSON tag is upper-cased before the comparison, so "dpk" and
                        // "DPK" are both rejected.
                        if (!string.IsNullOrWhiteSpace(tradeInfo.DataJson))
                        {
                            TradeDataJsonModel lTDJM = Newtonsoft.Json.JsonConvert.DeserializeObject<TradeDataJsonModel>(tradeInfo.DataJson);
                            if (lTDJM != null && !string.IsNullOrWhiteSpace(lTDJM.MogujieItemTypeTag) &&
                                lTDJM.MogujieItemTypeTag.ToUpper().Equals("DPK"))
                            {
                                msg.DeliveryStatus = "发货";
                                msg.FontForeground = "#FFFF0000";
                                msg.Memo = "代打垃圾。";
                                this.PrintMsg("发货失败  " + tradeInfo.TradeNo + " 代打垃圾。");
                                continue;
                            }
                        }
                        DlyCorpInfo lCI = null;

                        // A template name is required; the template is then looked up by that
                        // exact name.
                        if (string.IsNullOrWhiteSpace(tradeInfo.DlyForm))
                        {
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = "未填写快递模板，发货失败。";
                            this.PrintMsg("发货失败  " + tradeInfo.TradeNo + " 未填写快递模板，发货失败。");
                            continue;
                        }
                        lForm = _userDlyFormsBll.GetDlyByName(tradeInfo.DlyForm);
                        if (lForm == null)
                        {
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = "快递模板未找到，请检查快递编辑器中该模板是否存在。";
                            this.PrintMsg("发货失败  " + tradeInfo.TradeNo + " 快递模板未找到，请检查快递编辑器中该模板是否存在。");
                            continue;
                        }
                        // The first courier in the cached list whose CorpId equals the template's
                        // DlyCorpId wins.
                        foreach (DlyCorpInfo tempCI in _dlyCorps)
                            if (tempCI.CorpId == lForm.DlyCorpId)
                            {
                                lCI = tempCI;
                                break;
                            }
                        if (lCI == null)
                        {
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = "快递模板所绑定的快递公司未找到。";
                            this.PrintMsg("发货失败  " + tradeInfo.TradeNo + " 快递模板所绑定的快递公司未找到，请重新编写快递模板。");
                            continue;
                        }
                        // Any courier whose name contains this substring is swapped for the record
                        // fetched by that exact name. Several such couriers therefore resolve to
                        // one record, and a null result fails the check that follows.
                        if (lCI.Name.Contains("其他"))
                        {
                            lCI = _dlyCorpBll.GetBy("其他");
                        }
                        if (lCI == null || string.IsNullOrWhiteSpace(lCI.Name))
                        {
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = "绑定的快递公司未找到。";
                            this.PrintMsg("发货失败  " + tradeInfo.TradeNo + " 绑定的快递公司未找到，请重新编写快递模板。");
                            continue;
                        }
                        // A blank courier on the trade is filled from the template. A non-blank
                        // one must equal the template courier's name exactly, with ordinal and
                        // case-sensitive matching. For example, "A" against "A" passes, while "a"
                        // against "A" fails the trade.
                        if (string.IsNullOrWhiteSpace(tradeInfo.DlyCorp))
                        {
                            tradeInfo.DlyCorp = lCI.Name;
                        }
                        else
                        {
                            if (!tradeInfo.DlyCorp.Equals(lCI.Name))
                            {
                                msg.DeliveryStatus = "发货";
                                msg.FontForeground = "#FFFF0000";
                                msg.Memo = "本地绑定的快递公司与云端不匹配，请检查后重新操作。";
                                this.PrintMsg("发货失败  " + tradeInfo.TradeNo + " 本地绑定的快递公司与云端不匹配，请检查后重新操作。");
                                continue;
                            }
                        }
                        // The code is filled only when blank. An existing code is kept even if it
                        // differs from the courier's TBCode.
                        if (string.IsNullOrWhiteSpace(tradeInfo.DlyCorpCode))
                        {
                            tradeInfo.DlyCorpCode = lCI.TBCode;
                        }
                        msg.DlyName = lCI.Name;
                        // This check comes after the courier fields are filled, so a trade failing
                        // here still has them set on the in-memory object. The Update call below
                        // is not reached for it.
                        if (string.IsNullOrWhiteSpace(tradeInfo.DlyBillNo))
                        {
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = "物流单号不能为空，请重试。";
                            this.PrintMsg("发货失败  " + tradeInfo.TradeNo + " 物流单号为空，请重试。");
                            continue;
                        }
                        var stateDesc = "";
                        // Fetches the trade's remote detail. long.Parse throws FormatException or
                        // OverflowException for a non-numeric or over-long trade number, and the
                        // inner catch turns that into a failed row.
                        var jasonResult = ZenmetraApiService.GetRefundRecord(loginInfo.ShopIdent,
                            long.Parse(tradeInfo.TradeNo), loginInfo.SessionKey);
                        // Failures are checked in three layers, in order: the transport flag, an
                        // empty payload, then the status code inside the decoded payload. Each
                        // layer produces its own failed row.
                        if (jasonResult.result == false)
                        {
                            log.ErrorFormat("{0} : 物流失败     -00 {1} : {2}", tradeInfo.TradeNo, jasonResult.code,
                                jasonResult.msg);
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = "物流接口请求异常";
                            continue;
                        }
                        if (string.IsNullOrEmpty(jasonResult.data))
                        {
                            log.ErrorFormat("{0} : 物流失败     -02 返回数据为空", tradeInfo.TradeNo);
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = "物流接口返回数据为空";
                            continue;
                        }
                        var deliveryApiResult = PayloadDecoder.DeserializePayload<XiaoDianTradeDetailResult>(jasonResult.data);
                        // The code is compared as a string, so only exactly "0" passes; "00" or a
                        // blank code would fail the trade. A null status throws into the inner
                        // catch.
                        if (!deliveryApiResult.status.code.Equals("0"))
                        {
                            log.ErrorFormat("{0} : 物流失败     -01 {1}", tradeInfo.TradeNo,
                                deliveryApiResult.status.msg);
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = deliveryApiResult.status.msg;
                            continue;
                        }
                        if (deliveryApiResult.result.data != null)
                        {
                            var lReturnInfo = false;
                            // Order states not listed here leave lReturnInfo false and the trade
                            // continues. The first three states set ShipStatus 4. Invalid or
                            // unknown states set ShipStatus 3 and ColorMark 203, and the
                            // inoperable state sets ShipStatus 3.
                            switch (deliveryApiResult.result.data.orderStatus)
                            {
                                case "WAIT_BUYER_CONFIRM_GOODS":
                                case "TRADE_FINISHED":
                                case "TRADE_CLOSED":
                                    lReturnInfo = true;
                                    tradeInfo.ShipStatus = 4;
                                    PrintMsg(string.Format("发货失败  {0} : {1} 发货状态：{2}", i, tradeInfo.TradeNo,
                                        deliveryApiResult.result.data.orderStatus));
                                    msg.DeliveryStatus = "发货";
                                    msg.FontForeground = "#FFFF0000";
                                    msg.Memo = "订单当前状态不能发货。";
                                    break;
                                case "ORDER_STATUS_INVALID_ORDER":
                                case "ORDER_STATUS_UNKNOW":
                                    lReturnInfo = true;
                                    tradeInfo.ColorMark = 203;
                                    tradeInfo.ShipStatus = 3;
                                    // The log counts use a zero-based i. For example, i = 4 with
                                    // _deliveredCount = 2 prints index 4 and 4 + 1 - 2 = 3 not
                                    // delivered.
                                    PrintMsg(
                                        string.Format("订单作废  第 {0} 笔,已发货：{1},未发货：{2},共 {3} 笔,{4},发货状态：{5}",
                                            i, _deliveredCount, i + 1 - _deliveredCount, tradeList.Count,
                                            tradeInfo.TradeNo, deliveryApiResult.result.data.orderStatus));
                                    msg.DeliveryStatus = "发货";
                                    msg.FontForeground = "#FFFF0000";
                                    msg.Memo = "订单已作废。";
                                    break;
                                case "ORDER_STATUS_INOPERABLE":
                                    lReturnInfo = true;
                                    tradeInfo.ShipStatus = 3;
                                    PrintMsg(
                                        string.Format("订单不可操作  第 {0} 笔,已发货：{1},未发货：{2},共 {3} 笔,{4},发货状态：{5}",
                                            i, _deliveredCount, i + 1 - _deliveredCount, tradeList.Count,
                                            tradeInfo.TradeNo, deliveryApiResult.result.data.orderStatus));
                                    msg.DeliveryStatus = "发货";
                                    msg.FontForeground = "#FFFF0000";
                                    msg.Memo = "订单不可操作。";
                                    break;
                            }
                            // Refund checks run only when RefundIsChecked is off, so turning it on
                            // lets trades with open refunds ship. This block runs after the
                            // order-state switch, so when both match the refund case wins. For
                            // example, TRADE_CLOSED sets ShipStatus 4, and a following
                            // WAIT_SELLER_AGREE changes it to 3 and replaces the memo.
                            if (!RefundIsChecked)
                            {
                                // NORMAL, REFUND_CLOSE, REFUND_CANCEL and an empty string match no
                                // case, so those trades continue.
                                switch (GetRefundStatus(deliveryApiResult.result.data))
                                {
                                    case "WAIT_SELLER_AGREE":
                                        lReturnInfo = true;
                                        tradeInfo.ShipStatus = 3;
                                        PrintMsg(
                                            string.Format("退款申请  第 {0} 笔,已发货：{1},未发货：{2},共 {3} 笔,{4},发货状态：{5}",
                                                i, _deliveredCount, i + 1 - _deliveredCount, tradeList.Count,
                                                tradeInfo.TradeNo, deliveryApiResult.result.data.orderStatus));
                                        msg.DeliveryStatus = "发货";
                                        msg.FontForeground = "#FFFF0000";
                                        msg.Memo = "买家申请退款，等待卖家同意。";
                                        break;
                                    case "WAIT_BUYER_RETURN_GOODS":
                                        lReturnInfo = true;
                                        tradeInfo.ShipStatus = 3;
                                        PrintMsg(
                                            string.Format("退款申请  第 {0} 笔,已发货：{1},未发货：{2},共 {3} 笔,{4},发货状态：{5}",
                                                i, _deliveredCount, i + 1 - _deliveredCount, tradeList.Count,
                                                tradeInfo.TradeNo, deliveryApiResult.result.data.orderStatus));
                                        msg.DeliveryStatus = "发货";
                                        msg.FontForeground = "#FFFF0000";
                                        msg.Memo = "退款申请，等待买家退货。";
                                        break;
                                    case "WAIT_SELLER_CONFIRM":
                                        lReturnInfo = true;
                                        tradeInfo.ShipStatus = 3;
                                        PrintMsg(
                                            string.Format("退款申请  第 {0} 笔,已发货：{1},未发货：{2},共 {3} 笔,{4},发货状态：{5}",
                                                i, _deliveredCount, i + 1 - _deliveredCount, tradeList.Count,
                                                tradeInfo.TradeNo, deliveryApiResult.result.data.orderStatus));
                                        msg.DeliveryStatus = "发货";
                                        msg.FontForeground = "#FFFF0000";
                                        msg.Memo = "退款申请，等待卖家确认。";
                                        break;
                                    case "WAIT_REFUND_COMPLETE":
                                        lReturnInfo = true;
                                        tradeInfo.ShipStatus = 3;
                                        PrintMsg(
                                            string.Format("退款中  第 {0} 笔,已发货：{1},未发货：{2},共 {3} 笔,{4},发货状态：{5}",
                                                i, _deliveredCount, i + 1 - _deliveredCount, tradeList.Count,
                                                tradeInfo.TradeNo, deliveryApiResult.result.data.orderStatus));
                                        msg.DeliveryStatus = "发货";
                                        msg.FontForeground = "#FFFF0000";
                                        msg.Memo = "退款中。";
                                        break;
                                    case "REFUND_SUCCESS":
                                        lReturnInfo = true;
                                        tradeInfo.ShipStatus = 3;
                                        PrintMsg(
                                            string.Format("退款成功  第 {0} 笔,已发货：{1},未发货：{2},共 {3} 笔,{4},发货状态：{5}",
                                                i, _deliveredCount, i + 1 - _deliveredCount, tradeList.Count,
                                                tradeInfo.TradeNo, deliveryApiResult.result.data.orderStatus));
                                        msg.DeliveryStatus = "发货";
                                        msg.FontForeground = "#FFFF0000";
                                        msg.Memo = "退款成功。";
                                        break;
                                }
                            }
                            // Blocked trades copy the remote state and the mapped status onto the
                            // trade, then skip the rest of the loop. The _tradeBll.Update call
                            // further down is not reached for them.
                            if (lReturnInfo)
                            {
                                tradeInfo.State = deliveryApiResult.result.data.orderStatus;
                                tradeInfo.StateDesc = stateDesc;
                                tradeInfo.StateInt = (int)TradeLookups.MapTradeStatus(deliveryApiResult.result.data);
                                continue;
                            }
                            // Fails the trade when the tag list contains this exact string; a null
                            // or empty tag list passes.
                            if (deliveryApiResult.result.data.orderTags != null)
                            {
                                if (deliveryApiResult.result.data.orderTags.Count > 0)
                                {
                                    if (deliveryApiResult.result.data.orderTags.Contains("已物流，物流信息有误"))
                                    {
                                        tradeInfo.ShipStatus = 4;
                                        PrintMsg(String.Format("发货失败  {0} : {1} 已物流，物流信息有误", i, tradeInfo.TradeNo));
                                        msg.DeliveryStatus = "发货";
                                        msg.FontForeground = "#FFFF0000";
                                        msg.Memo = "已物流，物流信息有误";
                                        continue;
                                    }
                                }
                            }
                            // Second item-type check, this time on the remote tag, using the same
                            // case-insensitive comparison as the local JSON check.
                            if (deliveryApiResult.result.data.processResponseDTO != null)
                            {
                                if (!string.IsNullOrWhiteSpace(deliveryApiResult.result.data.processResponseDTO.itemTypeTag))
                                {
                                    if (deliveryApiResult.result.data.processResponseDTO.itemTypeTag.ToUpper().Equals("DPK"))
                                    {
                                        tradeInfo.ShipStatus = 4;
                                        PrintMsg(string.Format("发货失败  {0} : {1} 拍错款", i, tradeInfo.TradeNo));
                                        msg.DeliveryStatus = "发货";
                                        msg.FontForeground = "#FFFF0000";
                                        msg.Memo = "拍错款";
                                        continue;
                                    }
                                }
                            }
                        }
                        else
                        {
                            log.ErrorFormat("{0} : 没有返回任何信息，请重试", tradeInfo.TradeNo);
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = "没有返回任何信息，请重试。";
                            continue;
                        }
                        // The template's MdType drives two branches. Value 0 requires the courier
                        // to have a non-blank RegDlyNo, and value 1 deletes the bill number after
                        // a successful notification. Other values do neither.
                        var mdType = lForm.MdType;
                        if (mdType == 0)
                        {
                            if (string.IsNullOrWhiteSpace(lCI.RegDlyNo))
                            {
                                msg.DeliveryStatus = "发货";
                                msg.FontForeground = "#FFFF0000";
                                msg.Memo = "快递公司未设置登记单号，发货失败。";
                                this.PrintMsg("发货失败  " + msg.TradeNo + " 快递公司未设置登记单号。");
                                continue;
                            }
                        }
                        DeliveryState = "正在通知物流 " + msg.TradeNo + "...";
                        var sendMsg = "";
                        // sendMsg holds the failure text that goes into the row's memo. It stays
                        // empty when the payload is empty or the decoded result flag is false.
                        if (SendLogistics(tradeInfo, out sendMsg))
                        {
                            needDeliver = true;
                        }
                        // Pauses the worker for 30 ms after every notification attempt, whether it
                        // succeeded or not.
                        Thread.Sleep(30);
                        // On success the trade gets fixed values for the shipped state: ShipStatus
                        // 1, the confirm-goods state string and StateInt 3.
                        if (needDeliver)
                        {
                            msg.IsSuccess = true;
                            tradeInfo.ShipStatus = 1;
                            tradeInfo.State = "WAIT_BUYER_CONFIRM_GOODS";
                            tradeInfo.StateDesc = "卖家已发货，等待买家确认";
                            tradeInfo.StateInt = 3;
                            _deliveredCount++;
                            if (mdType == 1)
                            {
                                DeleteDlyBillNo(tradeInfo);
                            }
                            // The fee is formatted with two decimals, so 12.5 becomes "12.50".
                            // Both region ids are narrowed with Convert.ToInt32, which throws
                            // OverflowException for values outside the int range. SendRecordV2
                            // catches its own errors, so a failed submission does not change this
                            // trade's result.
                            SendRecordV2(tradeInfo.TradeNo,
                                tradeInfo.PayFeeTotal.ToString("0.00"),
                                SyncSession.GetLocalNow(),
                                Convert.ToInt32(_sendRegionId),
                                Convert.ToInt32(tradeInfo.RegionId),
                                tradeInfo.DlyCorp, SellerType.XiaoDian,
                                loginInfo.ShopIdent,
                                mdType,
                                tradeInfo.DlyBillNo,
                                loginInfo.ShopAddress, tradeInfo.ReceiverAddress);
                            _deliveredTrades.Add(tradeInfo);
                        }
                        else
                        {
                            // A failed notification marks the trade with ShipStatus 3 and
                            // ColorMark 203, then pauses 100 ms.
                            tradeInfo.ShipStatus = 3;
                            tradeInfo.ColorMark = 203;
                            Thread.Sleep(100);
                        }
                        // Only trades that reached the notification step are saved, whether the
                        // notification succeeded or failed.
                        _tradeBll.Update(tradeInfo);
                        if (needDeliver)
                        {
                            msg.DeliveryStatus = "发货成功";
                            msg.FontForeground = "blue";
                            msg.Memo = "";
                        }
                        else
                        {
                            msg.DeliveryStatus = "发货";
                            msg.FontForeground = "#FFFF0000";
                            msg.Memo = sendMsg;
                        }
                    }
                    catch (Exception ex)
                    {
                        msg.DeliveryStatus = "发货";
                        msg.FontForeground = "#FFFF0000";
                        msg.Memo = ex.Message;
                        PrintMsg(string.Format("发货失败 [{0}]", ex));
                    }
                    finally
                    {
                        // The finally block also runs on every continue above, so each trade past
                        // the null check reports exactly one row. The msg instance goes to the
                        // progress handler, which runs on the thread that started the worker.
                        Worker.ReportProgress(i, msg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only an exception escaping the per-trade try, such as one thrown from
                // ReportProgress, lands here. It ends the batch with a log line, and
                // RunWorkerCompleted still runs.
                log.ErrorFormat("发货失败 [{0}]", ex);
            }
        }

        /// <summary>
        /// Runs on the thread that called RunWorkerAsync. Index 0 leaves ProcessValue unchanged. A
        /// later index i sets (i + 1) * 100 / Count with integer division. For example, with Count
        /// 3, i = 1 gives 66 and i = 2 gives 100.
        /// </summary>
        private void WorkerProgressChanged(Object sender, ProgressChangedEventArgs e)
        {
            var lDM = e.UserState as DeliveryMessage;
            var index = e.ProgressPercentage;
            if (index > 0)
            {
                ProcessValue = (index + 1) * 100 / tradeList.Count;
            }
            // The worker always passes a DeliveryMessage, so lDM is never null here. Inserting at
            // index 0 keeps the newest row on top.
            DeliveryMGJV2Result.Insert(0, lDM);
            if (lDM.IsSuccess)
            {
                _successCount++;
            }
            else
            {
                _failureCount++;
            }
            // The statistics text is rebuilt from the running tallies after each row.
            OrderStatistics = string.Format("当前待发货订单 {0} 笔，成功：{1}，失败：{2}", tradeList.Count, _successCount, _failureCount);
        }

        /// <summary>
        /// Runs after a normal finish, after a cancellation and after the outer catch alike. It
        /// fixes the progress at 100, disables Cancel and shows the finished state.
        /// </summary>
        private void WorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsProcessing = false;
            ProcessValue = 100;
            CancelIsEnabled = false;
            DeliveryState = "发货完成";
        }

        /// <summary>
        /// Returns true only when the transport call succeeds, the payload is non-empty and the
        /// decoded data flag is true. d receives the remote message on a transport failure and a
        /// prefixed exception message on an exception. On success ConsignTime is set to local time,
        /// and the caller saves the trade afterwards.
        /// </summary>
        private bool SendLogistics(TradeInfo c, out string d)
        {
            var lIsOK = false;
            d = "";
            try
            {
                // Parse and API errors here are caught by this method's own catch and reported
                // through d, not through the caller's catch.
                var lResult = ZenmetraApiService.SubmitLogisticsUpdate(c.DlyCorp, c.DlyBillNo, long.Parse(c.TradeNo), loginInfo.SessionKey);
                if (!lResult.result)
                {
                    var lM = String.Format("{0} : 物流通知失败  {1}", c.TradeNo, lResult.msg);
                    PrintMsg(lM);
                    d = lResult.msg;
                    return false;
                }
                if (string.IsNullOrWhiteSpace(lResult.data))
                {
                    PrintMsg(String.Format("{0} : 物流通知失败  单号：{1}", c.TradeNo, c.DlyBillNo));
                    return false;
                }
                // A null result or status in the decoded payload throws NullReferenceException
                // into the catch below, which returns false.
                MogujieSendResult mogujieResult = PayloadDecoder.DeserializePayload<MogujieSendResult>(lResult.data);
                lIsOK = mogujieResult.result.data;
                if (lIsOK)
                {
                    c.ConsignTime = DateTime.Now;
                    PrintMsg(String.Format("{0} : 已发起消息通知任务  编号：{1}  结果：{2}", c.TradeNo, c.DlyBillNo, lIsOK));
                }
                else
                {
                    PrintMsg(String.Format("{0} : 物流通知失败  {1}", c.TradeNo, mogujieResult.status.msg));
                }
                return lIsOK;
            }
            catch (Exception ex)
            {
                var lM = String.Format("{0} : 物流通知失败  {1}", c.TradeNo, ex.Message);
                PrintMsg(lM);
                d = "物流通知失败 [" + ex.Message + "]";
            }
            return lIsOK;
        }

        /// <summary>
        /// Returns the refundStatus of the first item whose status is one of the five refunding
        /// values; otherwise the last NORMAL, REFUND_CLOSE or REFUND_CANCEL status found. Returns an
        /// empty string when the trade or its item list is null or empty. NORMAL, REFUND_CLOSE and
        /// REFUND_CANCEL have no case in the caller, so later items are still checked after them.
        /// </summary>
        private string GetRefundStatus(XiaoDianTrade c)
        {
            var lResult = "";
            if (c == null || c.itemOrderInfos == null || c.itemOrderInfos.Count <= 0)
            {
                return lResult;
            }
            foreach (ItemOrderInfoV2 lTmp in c.itemOrderInfos)
            {
                if (lTmp.refundStatus == "WAIT_SELLER_AGREE"
                    || lTmp.refundStatus == "WAIT_BUYER_RETURN_GOODS"
                    || lTmp.refundStatus == "WAIT_SELLER_CONFIRM"
                    || lTmp.refundStatus == "WAIT_REFUND_COMPLETE"
                    || lTmp.refundStatus == "REFUND_SUCCESS"
                    || lTmp.refundStatus == "NORMAL"
                    || lTmp.refundStatus == "REFUND_CLOSE"
                    || lTmp.refundStatus == "REFUND_CANCEL")
                {
                    lResult = lTmp.refundStatus;
                    // For items with statuses [NORMAL, WAIT_SELLER_AGREE, REFUND_SUCCESS], the
                    // result becomes NORMAL, then WAIT_SELLER_AGREE, and the loop breaks there. So
                    // REFUND_SUCCESS is never reached and WAIT_SELLER_AGREE is returned.
                    if (lResult != "NORMAL" && lResult != "REFUND_CLOSE" && lResult != "REFUND_CANCEL")
                        break;
                }
            }
            return lResult;
        }

        /// <summary>
        /// Submits one delivery record through the API service. Any exception is logged and
        /// swallowed, so callers cannot tell a failed submission from a successful one.
        /// </summary>
        public static void SendRecordV2(string tid,
            string totalFee,
            DateTime sendTime,
            int sendRegion,
            int recRegion,
            string dlyCorp,
            SellerType shopType,
            string shopIdent,
            int mdType,
            string dlyCode, string sendAddress, string recAddress)
        {
            try
            {
                // Both values are passed to SubmitOrderForm as zero.
                long huidongId = 0;
                long corpId = 0;
                ZenmetraApiService.SubmitOrderForm(tid, totalFee, sendTime, sendRegion, recRegion, dlyCorp, shopType, shopIdent, huidongId, corpId, mdType, dlyCode, sendAddress, recAddress);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Send_record 接口出错{0} ", ex);
            }
        }

        /// <summary>
        /// Removes the trade's bill number through the bill-number business layer. The worker calls
        /// it only after a successful notification when the template's MdType is 1.
        /// </summary>
        private void DeleteDlyBillNo(TradeInfo c)
        {
            _billNoBll.Delete(c.DlyBillNo);
        }

    }
}
