/*
 * Submits shipment records for a list of imported trades in the background and reports each
 * trade's outcome through bound view properties. The caller sets tradeList and loginInfo, then
 * calls Init, which attaches the worker handlers and loads the delivery corporations. The batch
 * command then starts the worker. For each trade, wkr_DoWork checks ownership, delivery template,
 * corporation, bill number and remote trade status, then calls YL_logisticsOfflineSend and saves
 * the trade. On success it also records the shipment through SendRecordV2. Each checked trade
 * yields one DeliveryMessage, which wkr_ProgressChanged adds to DeliveryYLResult on the UI side
 * while updating the counters and progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.DAL;
using Zenmetra.Models;
using Zenmetra.Services;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Core;
using System.Threading;
using log4net;
using Zenmetra.Utility;
using DevExpress.Mvvm;
using Zenmetra.Services.YL;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DevExpress.Xpf.Editors;
using Serialization;
using TradeStatusLookup;
using Clock;
using Dialogs;
using PddServices;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// View model for the batch delivery window: the bound properties feed the view, and the worker
    /// handlers below update them during a run.
    /// </summary>
    public class DeliveryYLViewModel : ZenmetraViewModel
    {
        private static int _type = 1;

        private string _cpCode = null;

        private static readonly ILog log = LogManager.GetLogger(typeof(DeliveryYLViewModel));

        private List<DlyCorpInfo> allDlyCorp;

        /// <summary>
        /// These business objects are static, so every instance of this view model shares the same
        /// three instances.
        /// </summary>
        private static readonly Zenmetra.BLL.Trade tradeBll = new Zenmetra.BLL.Trade();//交易单业务
        private static readonly BLL.DzmdDlyBillNo dzmdDlyNoBll = new BLL.DzmdDlyBillNo();//订单物流信息
        private static readonly Zenmetra.BLL.UserDlyForms userDlyFormsBll = new Zenmetra.BLL.UserDlyForms();//用户所绑定物流信息

        /// <summary>
        /// Static, so it is shared by every instance; TBDelivery clears it at the start of each
        /// batch, and wkr_DoWork adds each trade whose send succeeded.
        /// </summary>
        private static List<TradeInfo> sendedTradeList = new List<TradeInfo>();//已经过发货的交易单

        private static Zenmetra.BLL.DlyCorp dlyCorpBll = new Zenmetra.BLL.DlyCorp();

        /// <summary>
        /// 是否正在处理
        /// </summary>
        private bool _isProcessing;

        bool _hasRetry;

        private long _bathchId;


        /// <summary>
        /// 背景辅助工具类
        /// </summary>
        private BackgroundWorker _wkr;

        private static bool _usingYuanlieDlyService = false;

        /// <summary>
        /// Static count of successful sends, shared across instances and never reset in this class;
        /// it only appears in the status log lines, where i = 4 with three earlier successes gives
        /// the prefix 4，3/2/ followed by the list count.
        /// </summary>
        private static int _yuanlieDlyUri;

        private string _dlyCorpCode = null;

        private int _processValue;

        /// <summary>
        /// 发货成功数量
        /// </summary>
        private int _successCount;

        /// <summary>
        /// 发货失败数量
        /// </summary>
        private int _failureCount;

        private BackgroundWorker Worker
        {
            // Created lazily on first access, so Init, TBDelivery and Cancel all use the same
            // worker instance.
            get { return _wkr ?? (_wkr = new BackgroundWorker()); }
            set { _wkr = value; }
        }

        /// <summary>
        /// 是否处理中
        /// </summary>
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value;
            }
        }

        /// <summary>
        /// 交易单列表
        /// </summary>
        public List<TradeInfo> tradeList
        {
            get;
            set;
        }

        /// <summary>
        /// 登录信息
        /// </summary>
        public LoginInfo loginInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 物流信息
        /// </summary>
        public DeliveryType dlyType
        {
            get;
            set;
        }

        public int tabControlSelectedIndex;

        /// <summary>
        /// 标签控件选中的下标（哪个标签页）
        /// </summary>
        public int TabControlSelectedIndex
        {
            get
            {
                return tabControlSelectedIndex;
            }
            set
            {
                // Raises change notification only when the value differs, so assigning the same
                // index does not notify the view; the other notifying properties follow the same
                // pattern.
                if (tabControlSelectedIndex != value)
                {
                    tabControlSelectedIndex = value;
                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        private int _cmbDlyTypeSelectedIndex;
        /// <summary>
        /// 物流类型切换
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            get
            {
                return _cmbDlyTypeSelectedIndex;
            }
            set
            {
                if (_cmbDlyTypeSelectedIndex != value)
                {
                    _cmbDlyTypeSelectedIndex = value;
                    this.RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }

        private int _cmbLogiTypeSelectedIndex;

        public int LogiTypeSelectedIndex
        {
            get
            {
                return _cmbLogiTypeSelectedIndex;
            }
            set
            {
                if (_cmbLogiTypeSelectedIndex != value)
                {
                    _cmbLogiTypeSelectedIndex = value;
                    this.RaisePropertyChanged("LogiTypeSelectedIndex");
                }
            }
        }

        private bool _retryIsChecked;
        /// <summary>
        /// 重试失败继续
        /// </summary>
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

        private bool _sendMessageIsChecked;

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

        private bool _refundIsChecked;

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

        private bool _isValidate;

        public bool IsValidate
        {
            get { return _isValidate; }
            set
            {
                if (_isValidate != value)
                {
                    _isValidate = value;
                    this.RaisePropertyChanged("IsValidate");
                }
            }
        }

        /// <summary>
        /// 进度值
        /// </summary>
        public int ProcessValue
        {
            get { return _processValue; }
            set
            {
                if (_processValue != value)
                {
                    _processValue = value;
                    this.RaisePropertyChanged("ProcessValue");
                }
            }
        }

        private string _counterStatusText;
        /// <summary>
        /// 总数
        /// </summary>
        public string CounterStatusText
        {
            get { return _counterStatusText; }
            set
            {
                if (_counterStatusText != value)
                {
                    _counterStatusText = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        /// <summary>
        /// 是否可以操作
        /// </summary>
        private bool _batchDeliveryIsEnabled;

        /// <summary>
        /// Bound to the batch button; BatchDeliveryState turns it off when a batch starts, and
        /// nothing in this class turns it back on after completion.
        /// </summary>
        public bool BatchDeliveryIsEnabled
        {
            get { return _batchDeliveryIsEnabled; }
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
        /// Created in Init; results are inserted at the front, so the newest outcome is shown
        /// first.
        /// </summary>
        private ObservableCollection<DeliveryMessage> _deliveryYLResult;
        /// <summary>
        /// 发货结果
        /// </summary>
        public ObservableCollection<DeliveryMessage> DeliveryYLResult
        {
            get { return _deliveryYLResult; }
            set
            {
                if (_deliveryYLResult != value)
                {
                    _deliveryYLResult = value;
                    this.RaisePropertyChanged("DeliveryYLResult");
                }
            }
        }

        private string _deliveryState;

        public string DeliveryState
        {
            get { return _deliveryState; }
            set
            {
                if (_deliveryState != value)
                {
                    _deliveryState = value;
                    this.RaisePropertyChanged("DeliveryState");
                }
            }
        }

        private string _orderStatistics;

        public string OrderStatistics
        {
            get { return _orderStatistics; }
            set
            {
                if (_orderStatistics != value)
                {
                    _orderStatistics = value;
                    this.RaisePropertyChanged("OrderStatistics");
                }
            }
        }

        private bool _cancelIsEnabled;

        public bool CancelIsEnabled
        {
            get { return _cancelIsEnabled; }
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
        /// Only the batch and cancel commands are wired here; DlyTypeChangedCommand stays null
        /// unless it is set from outside.
        /// </summary>
        public DeliveryYLViewModel()
        {
            BatchDeliveryCommand = new DelegateCommand(TBDelivery);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        public DelegateCommand BatchDeliveryCommand { get; set; }

        public DelegateCommand DlyTypeChangedCommand { get; set; }

        public DelegateCommand<Window> CancelCommand { get; set; }

        /// <summary>
        /// Hides the base Init with new, so it runs only when called through this type. It reads
        /// tradeList.Count, so tradeList must be set first, and each call attaches the three worker
        /// handlers again.
        /// </summary>
        public new void Init()
        {
            DeliveryYLResult = new ObservableCollection<DeliveryMessage>();

            DeliveryState = "等待上传发货请求...";
            ProcessValue = 0;
            LogInfo(string.Format("引入的总交易订单：{0}", tradeList.Count));
            CounterStatusText = "未发货： " + tradeList.Count;

            // Progress reporting must be on for ReportProgress in wkr_DoWork, and cancellation
            // support for CancelAsync in Cancel; without them, those calls throw
            // InvalidOperationException.
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += new DoWorkEventHandler(wkr_DoWork);
            Worker.ProgressChanged += new ProgressChangedEventHandler(wkr_ProgressChanged);
            Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(wkr_RunWorkerCompleted);

            // Loaded once per Init; wkr_DoWork matches each template's DlyCorpId against this
            // list, and if Init has not run, every trade that reaches that lookup is reported with
            // the resulting exception message.
            allDlyCorp = dlyCorpBll.GetAll();
            //处于可操作状态，使批量发货按钮可用
            BatchDeliveryState(0);
            DlyTypeSelectedIndex = 0;
        }

        /// <summary>
        /// 设置批量发货按钮的状态
        /// 0：上传请求发货前 1：请求发货后
        /// </summary>
        /// <param name="state"></param>
        private void BatchDeliveryState(int state)
        {
            // Any state other than 0 is treated as the running state, so 1 and any other value
            // behave the same.
            if (state == 0)
            {
                //处于可操作状态，使批量发货按钮可用
                TabControlSelectedIndex = 0;//切换到数据页面
                BatchDeliveryIsEnabled = true;
            }
            else
            {
                //处于不可操作状态，使批量发货按钮不可用
                TabControlSelectedIndex = 1;//切换到消息页面
                BatchDeliveryIsEnabled = false;
            }
        }

        /// <summary>
        /// 写入信息日志
        /// </summary>
        /// <param name="message"></param>
        private void LogInfo(string message)
        {
            // The message is passed as a format argument, so braces inside it are not read as
            // placeholders.
            log.InfoFormat("{0}", message);
        }

        /// <summary>
        /// 取消发货并关闭窗口
        /// </summary>
        /// <param name="window"></param>
        private void Cancel(Window window)
        {
            // CancelAsync only sets CancellationPending; wkr_DoWork checks it before each trade,
            // so the trade in progress still finishes after the window closes.
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
            }
            window.Close();
        }

        /// <summary>
        /// 批量发货
        /// </summary>
        private void TBDelivery()
        {
            // With a null or empty list nothing starts, and a message box is shown instead.
            if (tradeList != null && tradeList.Count > 0)
            {
                OrderStatistics = "共 " + tradeList.Count + " 单";
                // The counters and the shared sent list are reset before the worker starts, so
                // figures from a previous batch do not carry over.
                _successCount = _failureCount = 0;

                sendedTradeList.Clear();
                // Disabling the button here keeps RunWorkerAsync from being called again while the
                // worker is busy, which BackgroundWorker would reject.
                BatchDeliveryState(1);
                //绑定数据
                CancelIsEnabled = true;
                //上传发货请求
                Worker.RunWorkerAsync();
            }
            else
            {
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), "没有需要发货的订单！");
            }
        }

        /// <summary>
        /// The response payload goes through PayloadDecoder before JSON parsing, and
        /// NullValueHandling.Ignore leaves properties at their defaults where the JSON holds null.
        /// A null result or status makes the caller's status check throw, and the per-trade catch
        /// turns that into a failed row.
        /// </summary>
        private FullResult JsonDiserialize(string resultStr) 
        {
            string respStr = PayloadDecoder.Decode(resultStr);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.DeserializeObject<FullResult>(respStr, setting);
            
        }

        /// <summary>
        /// 工作开始执行的任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void wkr_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // tradeList.Count is read on each pass; a null tradeList throws here and lands in
                // the outer catch, which only logs, and the worker then completes normally.
                for (int i = 0; i < tradeList.Count; i++)
                {
                    // Each result starts as failed; every check below that rejects the trade uses
                    // continue, which still passes through the finally, so each non-null trade
                    // reports exactly one row.
                    DeliveryMessage result = new DeliveryMessage();
                    result.IsSuccess = false;

                    // Checked before each trade; setting e.Cancel marks the run as cancelled in
                    // RunWorkerCompleted.
                    if (Worker.CancellationPending)
                    {
                        LogInfo("用户取消了发货操作");
                        e.Cancel = true;
                        return;
                    }

                    bool dly = false;
                    var trade = tradeList[i];

                    // A null entry is skipped before the try, so it reports no progress and adds
                    // no row.
                    if (trade == null)
                    {
                        continue;
                    }
                    result.TradeNo = trade.TradeNo;
                    result.BuyerNick = trade.BuyerIdent ?? "";
                    try
                    {
                        try
                        {
                            // DeliveryState is assigned from the worker thread here and again just
                            // before the send.
                            DeliveryState = string.Format("开始向云栈上传交易号为：{0} 的订单...", result.TradeNo);

                            UserDlyFormsInfo userDlyFormsInfo = null;

                            // The checks run in a fixed order: shop ownership, template name,
                            // template lookup, corporation, corporation name, manual corporation,
                            // bill number, remote status, and bill number pattern. The first check
                            // that fails sets the row's Memo and skips the trade.
                            if (trade.ShopId != loginInfo.ShopId)
                            {
                                //不是登录账号的订单
                                result.DeliveryStatus = "失败~/~/";
                                result.FontForeground = "Red";
                                result.Memo = "该订单不属于当前登录账户的订单";

                                LogInfo(string.Format("交易号为:{0} 的订单不属于当前登录账户的订单", trade.TradeNo));
                                continue;
                            }

                            DlyCorpInfo _dlyCorp = null;
                            if (string.IsNullOrWhiteSpace(trade.DlyForm))
                            {
                                result.DeliveryStatus = "失败~/~/";
                                result.FontForeground = "Red";
                                result.Memo = "订单未指定物流模板";

                                LogInfo(string.Format("交易号为:{0} 的订单未指定物流模板", trade.TradeNo));
                                continue;
                            }

                            // The template is looked up by the name stored in trade.DlyForm; no
                            // match rejects the trade.
                            userDlyFormsInfo = userDlyFormsBll.GetDlyByName(trade.DlyForm);
                            if (userDlyFormsInfo == null)
                            {
                                result.DeliveryStatus = "失败~/~/";
                                result.FontForeground = "Red";
                                result.Memo = "未找到对应的物流公司，请检查该订单的物流公司是否正确";

                                LogInfo(string.Format("未能找到交易号为:{0} 的订单对应的物流公司", trade.TradeNo));
                                continue;
                            }
                            // Linear search for the first corporation whose CorpId equals the
                            // template's DlyCorpId.
                            foreach (DlyCorpInfo item in allDlyCorp)
                            {
                                if (item.CorpId == userDlyFormsInfo.DlyCorpId)
                                {
                                    _dlyCorp = item;
                                    break;
                                }
                            }
                            if (_dlyCorp == null)
                            {
                                result.DeliveryStatus = "失败~/~/";
                                result.FontForeground = "Red";
                                result.Memo = "物流模板未绑定物流公司";

                                LogInfo(string.Format("交易号为:{0} 的订单物流模板未绑定物流公司", trade.TradeNo));
                                continue;
                            }

                            // Rejects a corporation whose Name is empty or whitespace, since that
                            // name is compared with, and copied to, trade.DlyCorp.
                            if (_dlyCorp == null || string.IsNullOrWhiteSpace(_dlyCorp.Name))
                            {
                                result.DeliveryStatus = "失败~/~/";
                                result.FontForeground = "Red";
                                result.Memo = "物流公司名称为空";

                                LogInfo(string.Format("交易号为:{0} 的订单物流公司名称为空", trade.TradeNo));
                                continue;
                            }

                            // 判断是否是手工选择了
                            if (string.IsNullOrWhiteSpace(trade.DlyCorp))
                            {
                                // With no corporation chosen on the trade, the template's
                                // corporation name is filled in; a different manual choice rejects
                                // the trade.
                                trade.DlyCorp = _dlyCorp.Name;
                            }
                            else if (!trade.DlyCorp.Equals(_dlyCorp.Name))
                            {
                                result.DeliveryStatus = "失败~/~/";
                                result.FontForeground = "Red";
                                result.Memo = "订单所属物流公司和订单指定物流信息不匹配，请重新选择物流公司";

                                LogInfo(string.Format("交易号为:{0} 的订单所属物流公司和订单指定物流公司不匹配", trade.TradeNo));
                                continue;
                            }

                            // TBCode becomes the corporation code that YL_logisticsOfflineSend
                            // checks and sends.
                            trade.DlyCorpCode = _dlyCorp.TBCode;
                            result.DlyName = _dlyCorp.Name;

                            if (string.IsNullOrWhiteSpace(trade.DlyBillNo))
                            {
                                result.DeliveryStatus = "失败~/~/";
                                result.FontForeground = "Red";
                                result.Memo = "物流单号为空";

                                LogInfo(string.Format("交易号为:{0} 的订单物流单号为空", trade.TradeNo));
                                continue;
                            }

                            String stateDesc = "";

                            // Fetches the full remote trade record; result1.Data holds an encoded
                            // payload that JsonDiserialize decodes.
                            var result1 = YLApiService.GetTrdesFullInfoGetV2(loginInfo.CustomerCode, trade.TradeNo);

                            var fullResult = JsonDiserialize(result1.Data);

                            string state = null;

                            // A status other than "0" is only logged; state then stays null, the
                            // status checks below are skipped, and the trade still goes on to the
                            // pattern check and the send.
                            if (!fullResult.status.Equals("0"))
                            {
                                log.ErrorFormat("获取订单信息异常出错：{0}", fullResult.data);
                            }
                            else
                            {
                                state = fullResult.data.status;
                                stateDesc = TradeStatusResolver.GetTradesItemLabel(fullResult.data);

                                // StateInt is set from the resolver here and overwritten with 3 if
                                // the send later succeeds.
                                trade.StateInt = (int)TradeStatusResolver.ResolveTradesItemStatus(fullResult.data);
                            }
                            if (!string.IsNullOrEmpty(state))
                            {
                                bool isReturn = false;
                                // Unpaid trades get ShipStatus 4, while already shipped, finished
                                // or refunded trades get ShipStatus 3 and ColorMark 203.
                                // has_refund is compared as the string "true" and is checked only
                                // when none of the three states matched.
                                if (state == "WAIT_BUYER_PAY")
                                {
                                    isReturn = true;
                                    trade.ShipStatus = 4;

                                    LogInfo(string.Format(@"{0}，{1}/{2}/{3};交易订单{4}淘宝订单未付款,状态为{5}", i, _yuanlieDlyUri, (i + 1 - _yuanlieDlyUri), tradeList.Count, trade.TradeNo, state));
                                    result.DeliveryStatus = "失败~/~/";
                                    result.FontForeground = "Red";
                                    result.Memo = "淘宝订单未付款";
                                }
                                else if (state == "WAIT_BUYER_CONFIRM_GOODS")
                                {
                                    isReturn = true;
                                    trade.ColorMark = 203;
                                    trade.ShipStatus = 3;
                                    LogInfo(string.Format(@"{0}，{1}/{2}/{3};交易订单{4}淘宝订单已发货,状态为{5}", i, _yuanlieDlyUri, (i + 1 - _yuanlieDlyUri), tradeList.Count, trade.TradeNo, state));
                                    result.DeliveryStatus = "失败~/~/";
                                    result.FontForeground = "Red";
                                    result.Memo = "淘宝订单已发货";

                                }
                                else if (state == "TRADE_FINISHED")
                                {
                                    isReturn = true;
                                    trade.ColorMark = 203;
                                    trade.ShipStatus = 3;
                                    LogInfo(string.Format(@"{0}，{1}/{2}/{3};交易订单{4}淘宝订单已完成,状态为{5}", i, _yuanlieDlyUri, (i + 1 - _yuanlieDlyUri), tradeList.Count, trade.TradeNo, state));
                                    result.DeliveryStatus = "失败~/~/";
                                    result.FontForeground = "Red";
                                    result.Memo = "淘宝订单已完成";

                                }
                                else if (fullResult.data.has_refund.Equals("true"))
                                {
                                    isReturn = true;
                                    trade.ColorMark = 203;
                                    trade.ShipStatus = 3;
                                    LogInfo(string.Format(@"{0}，{1}/{2}/{3};交易订单{4}淘宝订单存在退款,状态为{5}", i, _yuanlieDlyUri, (i + 1 - _yuanlieDlyUri), tradeList.Count, trade.TradeNo, state));
                                    result.DeliveryStatus = "失败~/~/";
                                    result.FontForeground = "Red";
                                    result.Memo = "淘宝订单存在退款";

                                }
                                // Rejected trades keep the remote state and label on the in-memory
                                // trade, but continue skips tradeBll.Update, so these changes are
                                // not saved in this loop.
                                if (isReturn)
                                {
                                    trade.State = state;
                                    trade.StateDesc = stateDesc;
                                    continue;
                                }
                               
                            }

                            // mdType 0 requires the corporation's RegDlyNo pattern, while mdType 1
                            // instead removes the bill number from the store after a successful
                            // send; other values get neither step.
                            int mdType = userDlyFormsInfo.MdType;
                            if (mdType == 0)
                            {
                                if (string.IsNullOrWhiteSpace(_dlyCorp.RegDlyNo))
                                {
                                    result.DeliveryStatus = "失败~/~/";
                                    result.FontForeground = "Red";
                                    result.Memo = "物流公司未设置单号规则";
                                    LogInfo(string.Format("交易号为:{0} 的订单物流公司未设置单号规则", result.TradeNo));
                                    continue;
                                }
                                // Corporations coded OTHER skip the pattern check. Regex.IsMatch
                                // succeeds on a match anywhere in the bill number unless the
                                // pattern is anchored, and an invalid pattern throws into the
                                // per-trade catch.
                                if (!_dlyCorp.TBCode.Equals("OTHER"))
                                {
                                    if (!System.Text.RegularExpressions.Regex.IsMatch(trade.DlyBillNo, _dlyCorp.RegDlyNo, System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                                    {
                                        result.DeliveryStatus = "失败~/~/";
                                        result.FontForeground = "Red";
                                        result.Memo = "物流单号填写错误";
                                        LogInfo(string.Format("物流单号填写错误", result.TradeNo));
                                        continue;
                                    }
                                }
                            }

                            DeliveryState = string.Format("开始向淘宝上传交易号为：{0} 的物流信息...", result.TradeNo);

                            string message = "";
                            // Returns false, with message filled in, when the corporation code is
                            // empty, the service reports failure, or the call throws.
                            dly = YL_logisticsOfflineSend(trade, out message);

                            // A 30 ms pause follows every send and failures wait a further 100 ms,
                            // so a batch of 100 failed sends spends at least 13 seconds sleeping.
                            System.Threading.Thread.Sleep(30);
                            if (dly)
                            {
                                result.IsSuccess = true;

                                // A successful send marks the trade shipped with ShipStatus 1,
                                // State tbShip and StateInt 3.
                                trade.ShipStatus = 1;
                                trade.State = "tbShip";
                                trade.StateDesc = "发货";
                                trade.StateInt = 3;

                                // Raised only on successful sends, and used only in the log lines.
                                _yuanlieDlyUri++;

                                // For mdType 1 the used bill number is deleted from the
                                // DzmdDlyBillNo store, and only after a successful send.
                                if (mdType == 1)
                                {
                                    RemoveBillNo(trade);
                                }

                                string payment = "";
                                // The seller account is taken from the first payment only; with no
                                // payments, an empty string is submitted with the shipment record.
                                if (fullResult.data != null && fullResult.data.payments != null && fullResult.data.payments.Count > 0)
                                {
                                    payment = fullResult.data.payments[0].seller_account ?? "";
                                }

                                //发货时新增快递记录
                                SendRecordV2(trade.TradeNo, trade.PayFeeTotal.ToString("0.00"), SyncSession.GetLocalNow(), Convert.ToInt32(_bathchId), Convert.ToInt32(trade.RegionId), trade.DlyCorp, SellerType.YL, payment, mdType, trade.DlyBillNo, loginInfo.ShopAddress, trade.ReceiverAddress);
                                //记录已发货的交易单
                                sendedTradeList.Add(trade);
                            }
                            else
                            {
                                // Failed sends are marked ShipStatus 3 with ColorMark 203, the
                                // same marks used for already shipped trades.
                                trade.ShipStatus = 3;
                                trade.ColorMark = 203;
                                System.Threading.Thread.Sleep(100);
                            }

                            // Saved for both sent and failed trades, including the corporation
                            // code and any QITA to OTHER rewrite made during the send.
                            tradeBll.Update(trade);

                            if (dly)
                            {
                                result.DeliveryStatus = string.Format(@"成功~已发货~");
                                result.FontForeground = "GreenYellow";
                                result.Memo = "";
                            }
                            else
                            {
                                result.DeliveryStatus = "失败~/~/";
                                result.FontForeground = "Red";
                                result.Memo = message;
                            }
                        }
                        catch (Exception ee)
                        {
                            // Any exception for this trade, including those from the remote calls,
                            // JSON parsing or tradeBll.Update, becomes a failed row with the
                            // exception message, and the loop continues with the next trade.
                            result.DeliveryStatus = "失败~/~/";
                            result.FontForeground = "Red";
                            result.Memo = ee.Message;

                            LogInfo(string.Format("发货出现异常：{0} ", ee));
                        }
                    }
                    finally
                    {
                        //每发一单就上传发货进度
                        Worker.ReportProgress(i, result);
                    }
                }

            }
            catch (Exception ex)
            {
                // Only exceptions outside the per-trade handling reach this catch; the loop stops,
                // and RunWorkerCompleted still runs.
                log.ErrorFormat("发货出现异常：{0} ", ex);
            }
        }

        /// <summary>
        /// 处理反馈的信息（报告进度）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void wkr_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the thread that started the worker, so DeliveryYLResult can be changed here.
            // ProgressPercentage carries the trade index, not a percentage.
            var result = e.UserState as DeliveryMessage;
            int index = e.ProgressPercentage;
            // Index 0 leaves ProcessValue unchanged; with 4 trades, index 1 gives (1 + 1) * 100 /
            // 4 = 50 and index 3 gives 100.
            if (index > 0)
            {
                ProcessValue = (index + 1) * 100 / tradeList.Count;
            }

            // Inserting at position 0 keeps the latest outcome at the top of the bound list.
            DeliveryYLResult.Insert(0, result);

            // Success and failure counts each rise by one per row; skipped null trades add to
            // neither, so the two may sum to less than the total.
            if (!result.IsSuccess)
            {
                _failureCount++;

            }
            else
            {

                _successCount++;
            }

            // The total is the count of the whole list, including trades not yet processed.
            OrderStatistics = string.Format("一共淘宝发送了{0}个，成功{1}个，失败{2}个", tradeList.Count, _successCount, _failureCount);
        }

        /// <summary>
        /// 发货完成（已经处理了）更改页面状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void wkr_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after a normal finish, a cancellation or an exception in DoWork alike, and
            // always sets progress to 100.
            IsProcessing = false;
            ProcessValue = 100;
            DeliveryState = "发送完毕！";
            CancelIsEnabled = false;
        }

        /// <summary>
        /// 解析物流发货接口返回的结果
        /// </summary>
        /// <param name="resultStr">接口返回的数据</param>
        /// <returns></returns>
        private Services.YL.Result<Services.YL.DelData> YLOpenLogictic(string resultStr)
        {
            // Same decode-then-parse steps as JsonDiserialize, but into Result<DelData>; the
            // caller reads status "0" as success.
            string respStr = PayloadDecoder.Decode(resultStr);
            JsonSerializerSettings setting = new JsonSerializerSettings();
            setting.NullValueHandling = NullValueHandling.Ignore;
            return JsonConvert.DeserializeObject<Result<DelData>>(respStr, setting);

        }

        /// <summary>
        /// 向淘宝提供接口上传物流单号
        /// </summary>
        /// <param name="tradeInfo">物流单对象</param>
        /// <param name="message">上传失败时的提示信息</param>
        /// <returns></returns>
        private bool YL_logisticsOfflineSend(TradeInfo tradeInfo, out string message)
        {
            message = "";
            // An empty corporation code fails before any remote call is made.
            if (string.IsNullOrWhiteSpace(tradeInfo.DlyCorpCode))
            {
                message = "物流公司编码为空";
                return false;
            }
            // The rewrite changes the trade itself, so the later tradeBll.Update saves OTHER.
            if (tradeInfo.DlyCorpCode.Equals("QITA"))
            {
                tradeInfo.DlyCorpCode = "OTHER";
            }

            bool dly = false;
            bool sended = false;
            try
            {
                var result = YLApiService.LogisticsOfflineSendV2(tradeInfo, loginInfo.CustomerCode);

                // Only an Rsp of "-3" leads to decoding Data; any other Rsp is treated as failure,
                // with Data shown as the message. Within the decoded result, status "0" is
                // success, and msg becomes the failure message otherwise.
                if (!result.Rsp.Equals("-3"))
                {
                    message = result.Data;
                }
                else
                {
                    var fullresult = YLOpenLogictic(result.Data);

                    sended = fullresult.status.Equals("0");
                    if (!sended)
                    {
                        message = fullresult.msg;
                    }
                }

                // Logged for every call that returns, whether or not the send succeeded.
                LogInfo(string.Format("外发的物流明细：订单号:{0} 物流单号:{1} 物流公司:{2}", tradeInfo.TradeNo, tradeInfo.DlyBillNo, tradeInfo.DlyCorp));
                dly = sended;
            }
            catch (Exception e)
            {
                string info = string.Format("物流信息接口：交易号：{0}。发生异常。({1})", tradeInfo.TradeNo, e.Message);
                LogInfo(info);
                message = string.Format("物流上传异常：{0}", e.Message);
                // On an exception, the value of sended at that point is returned, with the
                // exception text as the message.
                dly = sended;
            }
            return dly;
        }

        /// <summary>
        /// 记录发货信息
        /// </summary>
        /// <param name="tid">交易单号</param>
        /// <param name="totalFee">订单总费用</param>
        /// <param name="sendTime">发货时间（快递时间）</param>
        /// <param name="sendRegion">发货地区</param>
        /// <param name="recRegion">目的地区</param>
        /// <param name="dlyCorp">物流公司</param>
        /// <param name="shopType">店铺类型</param>
        /// <param name="shopIdent">卖家账号</param>
        /// <param name="mdType">模版类型</param>
        /// <param name="dlyCode">物流单号</param>
        /// <param name="sendAddress">发货地址</param>
        /// <param name="recAddress">收货地址</param>
        public static void SendRecordV2(string tid, string totalFee, DateTime sendTime, int sendRegion, int recRegion, string dlyCorp, SellerType shopType, string shopIdent, int mdType, string dlyCode, string sendAddress, string recAddress)
        {

            try
            {
                // Weight and prepayment are always submitted as 0. Exceptions are logged and not
                // rethrown, so a failed record never turns a sent trade into a failed row.
                long weight = 0;
                long payPre = 0;
                ZenmetraApiService.SubmitOrderForm(tid, totalFee, sendTime, sendRegion, recRegion, dlyCorp, shopType, shopIdent, weight, payPre, mdType, dlyCode, sendAddress, recAddress);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("记录发货信息异常：{0}", ex);
            }
        }

        /// <summary>
        /// 删除电子面单单号记录
        /// </summary>
        /// <param name="trade"></param>
        private void RemoveBillNo(TradeInfo trade)
        {
            try
            {
                // Called only after a successful send for mdType 1; any exception from the delete
                // is swallowed without logging.
                dzmdDlyNoBll.Delete(trade.DlyBillNo);
            }
            catch
            {
            }
        }
    }
}
