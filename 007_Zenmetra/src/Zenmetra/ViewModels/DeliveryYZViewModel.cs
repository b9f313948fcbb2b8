/*
 * Ships a batch of trades to the YouZan platform in the background and shows a result row for each
 * trade in a bound WPF view. The caller sets tradeList and loginInfo and then calls Init, which
 * wires a BackgroundWorker and loads the courier list. The batch command then checks the shop and
 * starts the worker. worker_DoWork checks each trade against the local courier templates and the
 * platform's current trade status, ships it through TryDelivery, saves the trade and a send
 * record, and reports one DeliveryMessage per trade. worker_ProgressChanged turns each message
 * into result rows, counters and the progress bar, and worker_RunWorkerCompleted marks the end.
 * The managers, the processed-trade list and the printed count are static, so every instance
 * shares them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm;
using Zenmetra.Services.YouZan;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using System.Windows;
using System.ComponentModel;
using Zenmetra.Models;
using System.Threading;
using log4net;
using Serialization;
using PddServices;
using Clock;
using Dialogs;
using TradeStatusMapping;

namespace Zenmetra.ViewModels
{
    public class DeliveryYZViewModel : ZenmetraViewModel
    {
        #region 成员变量

        /// <summary>
        /// Runs worker_DoWork off the UI thread. Init configures it and attaches the handlers,
        /// BatchDelivery starts it, and CloseWindow asks it to stop.
        /// </summary>
        private BackgroundWorker worker = new BackgroundWorker();
        /// <summary>
        /// Saves each trade that reaches the shipping step, whether the shipment succeeded or
        /// failed. Trades rejected earlier are not saved.
        /// </summary>
        private static readonly Zenmetra.BLL.Trade _tradeManager = new BLL.Trade();
        /// <summary>
        /// Removes a used bill number after a successful shipment whose template has MdType 1.
        /// </summary>
        private static readonly DzmdDlyBillNo DlyFormIdManager = new DzmdDlyBillNo();
        /// <summary>
        /// Resolves a trade's DlyForm name to a courier template. A null result stops that trade.
        /// </summary>
        private static readonly Zenmetra.BLL.UserDlyForms _customerDlfManager = new BLL.UserDlyForms();
        /// <summary>
        /// Filled by Init. DoWork matches each template's DlyCorpId against CorpId here, so Init
        /// must run before a batch starts.
        /// </summary>
        private List<Zenmetra.Models.DlyCorpInfo> _compDeliveryList;
        /// <summary>
        /// Static, so all instances share it. BatchDelivery clears it before each run, and DoWork
        /// appends each trade that ships successfully.
        /// </summary>
        private static List<Zenmetra.Models.TradeInfo> _processedPacTradeList = new List<TradeInfo>();
        /// <summary>
        /// Static, and no code here resets it, so it keeps counting across batches. It is used only
        /// in the skip-reason log text.
        /// </summary>
        private static int _printSucceedCount = 0;
        /// <summary>
        /// Passed through Convert.ToInt32 as the sending region of each record. A value outside the
        /// int range would throw in DoWork, after the shipment was already sent, and the inner
        /// catch would report it.
        /// </summary>
        private long _sendRegionId;
        /// <summary>
        /// Tallies are changed only in worker_ProgressChanged, from each message's IsSuccess.
        /// BatchDelivery sets both to zero.
        /// </summary>
        private int _successCount;
        private int _failCount;
        private static readonly ILog _logger = log4net.LogManager.GetLogger(typeof(Zenmetra.ViewModels.DeliveryYZViewModel));
        #endregion

        #region 公共属性

        /// <summary>
        /// Static, so every instance fetches couriers through one shared manager.
        /// </summary>
        private static Zenmetra.BLL.DlyCorp _dlyCorpManager = new Zenmetra.BLL.DlyCorp();

        /// <summary>
        /// 指示是否有任务正在处理
        /// </summary>
        public bool IsProcessing
        {
            get;
            set;
        }

        /// <summary>
        /// 交易列表
        /// </summary>
        public List<Zenmetra.Models.TradeInfo> tradeList { get; set; }

        /// <summary>
        /// 登录信息
        /// </summary>
        public LoginInfo loginInfo { get; set; }

        /// <summary>
        /// 发货类型
        /// </summary>
        public Zenmetra.Models.DeliveryType dlyType { get; set; }

        /// <summary>
        /// Public field. Writing it directly skips the change notification that
        /// TabControlSelectedIndex raises.
        /// </summary>
        public int tabControlSelectedIndex;

        /// <summary>
        /// Gets or sets TabControl默认选中项
        /// </summary>
        public int TabControlSelectedIndex
        {
            get { return tabControlSelectedIndex; }
            set
            {
                // An equal value returns early, so bindings get no redundant PropertyChanged. The
                // other setters below follow the same rule.
                if (tabControlSelectedIndex == value)
                {
                    return;
                }
                tabControlSelectedIndex = value;
                this.RaisePropertyChanged("TabControlSelectedIndex");
            }
        }

        /// <summary>
        /// TryDelivery calls the platform only when this is 0. Init resets it to 0.
        /// </summary>
        private int _dlyTypeSelectedIndex;

        /// <summary>
        /// Gets or sets DlyTypeSelectedIndex
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            get { return _dlyTypeSelectedIndex; }
            set
            {
                if (_dlyTypeSelectedIndex == value)
                {
                    return;
                }
                _dlyTypeSelectedIndex = value;           
                this.RaisePropertyChanged("DlyTypeSelectedIndex");
            }
        }

        private int _logiTypeSelectedIndex;

        /// <summary>
        /// Gets or sets 物流类型选择项
        /// </summary>
        public int LogiTypeSelectedIndex
        {
            get { return _logiTypeSelectedIndex; }
            set
            {
                if (_logiTypeSelectedIndex == value)
                {
                    return;
                }
                _logiTypeSelectedIndex = value;
                this.RaisePropertyChanged("LogiTypeSelectedIndex");
            }
        }

        private bool _isRetry;

        /// <summary>
        /// Gets or sets 只发往异常订单
        /// </summary>
        public bool RetryIsChecked
        {
            get { return _isRetry; }
            set
            {
                if (_isRetry==value)
                {
                    return;
                }
                _isRetry = value;
                this.RaisePropertyChanged("RetryIsChecked");
            }
        }

        private bool _isSendMessage;

        /// <summary>
        /// Gets or sets 发送站内信
        /// </summary>
        public bool SendMessageIsChecked
        {
            get { return _isSendMessage; }
            set
            {
                if (_isSendMessage == value)
                {
                    return;
                }
                _isSendMessage = value;
                this.RaisePropertyChanged("SendMessageIsChecked");
            }
        }

        private bool _isVoidRefund;

        /// <summary>
        /// Gets or sets 发往退款订单
        /// </summary>
        public bool RefundIsChecked
        {
            get { return _isVoidRefund; }
            set
            {
                if (_isVoidRefund == value)
                {
                    return;
                }
                _isVoidRefund = value;
                this.RaisePropertyChanged("RefundIsChecked");
            }
        }

        private bool _isValidate;
        /// <summary>
        /// 是否需要验证
        /// </summary>
        public bool IsValidate
        {
            get { return _isValidate; }
            set
            {
                if (_isValidate == value)
                {
                    return;
                }
                _isValidate = value;
                this.RaisePropertyChanged("IsValidate");
            }
        }

        /// <summary>
        /// Percent from 0 to 100. worker_ProgressChanged computes it, and the completion handler
        /// sets it to 100.
        /// </summary>
        private int _processValue;

        /// <summary>
        /// Gets or sets ProgressBar进度条值
        /// </summary>
        public int ProcessValue
        {
            get { return _processValue; }
            set
            {
                if (_processValue == value)
                {
                    return;
                }
                _processValue = value;
                this.RaisePropertyChanged("ProcessValue");
            }
        }

        private string counterStatusText;

        /// <summary>
        /// 状态统计文本
        /// </summary>
        public string CounterStatusText
        {
            get { return counterStatusText; }
            set
            {
                if (counterStatusText != value)
                {
                    counterStatusText = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        private bool _batchDeliveryIsEnabled;
        /// <summary>
        /// Gets or sets 批量发货按钮是否可用
        /// </summary>
        public bool BatchDeliveryIsEnabled
        {
            get { return _batchDeliveryIsEnabled; }
            set
            {
                if (_batchDeliveryIsEnabled == value)
                {
                    return;
                }
                _batchDeliveryIsEnabled = value;
                this.RaisePropertyChanged("BatchDeliveryIsEnabled");
            }
        }

        /// <summary>
        /// Rows appear newest first because worker_ProgressChanged inserts at index 0. Init
        /// replaces the whole collection.
        /// </summary>
        private ObservableCollection<DeliveryMessage> _batchDeliveryResult;

        /// <summary>
        /// 发货结果列表
        /// </summary>
        public ObservableCollection<DeliveryMessage> DeliveryYLResult
        {
            get { return _batchDeliveryResult; }
            set
            {
                if (this._batchDeliveryResult != value)
                {
                    this._batchDeliveryResult = value;
                    this.RaisePropertyChanged("DeliveryYLResult");
                }
            }
        }

        private string deliveryState;

        /// <summary>
        /// Gets or sets 当前发货状态
        /// </summary>
        public string DeliveryState
        {
            get { return deliveryState; }
            set
            {
                if (deliveryState != value)
                {
                    deliveryState = value;
                    this.RaisePropertyChanged("DeliveryState");
                }
            }
        }

        /// <summary>
        /// Holds the pending total when a batch starts, then is rewritten after each reported
        /// trade.
        /// </summary>
        private string orderStatistics;

        /// <summary>
        /// Gets or sets OrderStatistics
        /// </summary>
        public string OrderStatistics
        {
            get { return orderStatistics; }
            set
            {
                if (orderStatistics != value)
                {
                    orderStatistics = value;
                    this.RaisePropertyChanged("OrderStatistics");
                }
            }
        }

        /// <summary>
        /// Set when a batch starts and cleared on completion. This only affects the button, because
        /// CancelCommand itself never checks it.
        /// </summary>
        private bool _cancelIsEnabled;

        /// <summary>
        /// Gets or sets 取消按钮是否可用
        /// </summary>
        public bool CancelIsEnabled
        {
            get { return _cancelIsEnabled; }
            set
            {
                if (_cancelIsEnabled == value)
                {
                    return;
                }
                _cancelIsEnabled = value;
                this.RaisePropertyChanged("CancelIsEnabled");
            }
        }

        public DeliveryYZViewModel()
        {
            // Commands exist from construction so bindings can find them. Init must still run
            // before BatchDeliveryCommand does any work.
            BatchDeliveryCommand = new DelegateCommand(BatchDelivery);
            CancelCommand = new DelegateCommand<Window>(CloseWindow);
        }

        /// <summary>
        /// 批量发货命令
        /// </summary>
        public DelegateCommand BatchDeliveryCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 计算物流类别命令
        /// </summary>
        public DelegateCommand DlyTypeChangedCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand<Window> CancelCommand
        {
            get;
            set;
        }

        #endregion

        #region 公共方法

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            ///异步任务结果列表初始化
            DeliveryYLResult = new ObservableCollection<DeliveryMessage>();
            // Placeholder text until the worker writes a message for each trade.
            DeliveryState = "没有订单";
            ProcessValue = 0;
            // tradeList must be assigned before Init, because its Count is read here. Each call
            // also attaches the three worker handlers again, so a second call would run each
            // handler twice per event.
            LogInfo(string.Format("开始发货，共{0}笔交易", tradeList.Count));
            ///设置订单总数
            CounterStatusText = "订单数：" + tradeList.Count;
            ///异步任务进度支持
            worker.WorkerReportsProgress = true;
            ///异步任务取消支持
            worker.WorkerSupportsCancellation = true;
            ///异步任务执行方法
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            ///异步任务进度回调方法
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            ///异步任务完成方法
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            ///获取最新快递列表
            _compDeliveryList = _dlyCorpManager.GetAll();
            // Starts in the waiting state, with the first tab shown and the batch button enabled.
            SetProcessState(0);
            // Selects the delivery type for which TryDelivery calls the platform.
            DlyTypeSelectedIndex = 0;
        }

        /// <summary>
        /// 切换界面状态
        /// </summary>
        /// <param name="state">0: 等待发货, 其他: 正在发货</param>
        private void SetProcessState(int state)
        {
            // Example: BatchDelivery passes 1, which shows tab 1 and disables the button. This
            // keeps a running worker from being started again, since RunWorkerAsync throws while
            // the worker is busy.
            if (state == 0)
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

        #endregion 公共方法

        #region 私有方法
        /// <summary>
        /// 记录日志信息
        /// </summary>
        /// <param name="verbosity"></param>
        private void LogInfo(string verbosity)
        {
            // Adds the same fixed prefix to every entry from this view.
            _logger.InfoFormat("快递单号打印：{0}", verbosity);
        }

        /// <summary>
        /// 关闭页面
        /// </summary>
        /// <param name="window">关闭此对象</param>
        private void CloseWindow(Window window)
        {
            // CancelAsync only sets CancellationPending. DoWork checks it at the top of the next
            // iteration, so the trade in progress still finishes after the window has closed.
            if (worker.IsBusy)
            {
                worker.CancelAsync();
            }
            window.Close();
        }

        /// <summary>
        /// 开始批量发货
        /// </summary>
        private void BatchDelivery()
        {
            //判断是否有待发货订单
            if (tradeList == null || tradeList.Count <= 0)
            {
                // A null or empty list stops here, before any state changes.
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), "没有需要发货的订单");
                return;
            }

            //验证店铺信息
            try
            {
                // A null loginInfo throws here, and the catch turns that into a message box
                // instead of an unhandled exception.
                if (loginInfo.SellerId <= 0)
                {
                    MessageBoxHelper.ShowMessage("店铺信息无效，请重新登录");
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("获取店铺信息失败：" + ex.Message);
                return;
            }

            OrderStatistics = "共计待发货 " + tradeList.Count + " 单";
            // Counters and the shared processed list are reset for each batch, but
            // _printSucceedCount is not.
            _successCount = _failCount = 0;
            _processedPacTradeList.Clear();
            SetProcessState(1);
            CancelIsEnabled = true;
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// 异步任务处理
        /// </summary>
        /// <param name="sender">发件人</param>
        /// <param name="e">异步任务处理参数</param>
        private void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // The list is read on the worker thread for every iteration, so replacing or
                // resizing it during a run changes what gets processed.
                for (int i = 0; i < tradeList.Count; i++)
                {
                    DeliveryMessage deliveryMessage = new DeliveryMessage();
                    deliveryMessage.IsSuccess = false;
                    ///如果用户手动取消则退出
                    if (worker.CancellationPending)
                    {
                        // The cancel check runs once per trade, before any work. It returns
                        // without a progress report, because the finally below is not entered yet.
                        LogInfo("用户取消操作");
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        bool deliverySuccess = false;
                        Zenmetra.Models.TradeInfo tradeInfo = tradeList[i];
                        // Null entries are skipped before the try, so they get no progress report,
                        // and the result list then shows fewer rows than tradeList.Count.
                        if (tradeInfo == null)
                        {
                            continue;
                        }
                        ///更新界面上相关信息
                        deliveryMessage.TradeNo = tradeInfo.TradeNo;
                        deliveryMessage.BuyerNick = tradeInfo.BuyerIdent ?? "";
                        // Every continue below stays inside this try, so the finally still reports
                        // one message for each non-null trade, whatever the outcome.
                        try
                        {
                            try
                            {
                                DeliveryState = "正在打印:买家" + deliveryMessage.TradeNo + "订单的承运单。";
                                UserDlyFormsInfo parameterDlyInfo = null;
                                ///检查是否为当前店铺的订单
                                if (tradeInfo.ShopId != loginInfo.ShopId)
                                {
                                    // Trades from another shop are rejected first, before any
                                    // lookup.
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = "  参数验证失败：订单不是当前店铺的订单，不能为其打印条形码.";
                                    LogInfo("  参数验证失败：买家" + tradeInfo.TradeNo + "订单不是当前店铺的订单，不能为其打印条形码.");
                                    continue;
                                }

                                DlyCorpInfo ddlParameter = null;
                                //先验证参数完整性并获取对应的快递信息
                                if (String.IsNullOrWhiteSpace(tradeInfo.DlyForm))
                                {
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = "  参数验证失败：订单参数不全.";
                                    LogInfo("  参数验证失败：买家" + tradeInfo.TradeNo + "订单参数不全.");
                                    continue;
                                }

                                // The template found here supplies both the courier id and MdType
                                // for later steps.
                                parameterDlyInfo = _customerDlfManager.GetDlyByName(tradeInfo.DlyForm);
                                if (parameterDlyInfo == null)
                                {
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = "  参数验证失败：订单无物流信息.";
                                    LogInfo("  参数验证失败：买家" + tradeInfo.TradeNo + "订单无物流信息.");
                                    continue;
                                }

                                //获取快递信息
                                foreach (DlyCorpInfo it in _compDeliveryList)
                                {
                                    // The first CorpId match wins. No match leaves ddlParameter
                                    // null, which is handled next.
                                    if (it.CorpId == parameterDlyInfo.DlyCorpId)
                                    {
                                        ddlParameter = it;
                                        break;
                                    }
                                }

                                if (ddlParameter == null)
                                {
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = "  未找到订单物流信息对应的快递公司";
                                    LogInfo("  未找到" + tradeInfo.TradeNo + "订单物流信息对应的快递公司.");
                                    continue;
                                }

                                if (ddlParameter != null && String.IsNullOrWhiteSpace(ddlParameter.Name))
                                {
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = "  订单物流信息无效";
                                    LogInfo("  " + tradeInfo.TradeNo + "订单物流信息无效.");
                                    continue;
                                }

                                ///设定物流公司名称属性
                                if (String.IsNullOrWhiteSpace(tradeInfo.DlyCorp))
                                {
                                    // An empty DlyCorp takes the template's courier name. A
                                    // different non-empty name rejects the trade, so it is never
                                    // shipped under another courier's template.
                                    tradeInfo.DlyCorp = ddlParameter.Name;
                                }
                                else if (!tradeInfo.DlyCorp.Equals(ddlParameter.Name))
                                {
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = "  停止发货原因：买家实际物流公司与承运单不一致，如要发货请先到后台修改物流公司";
                                    LogInfo("  停止发货原因：" + tradeInfo.TradeNo + "订单实际物流公司与承运单不一致，如要发货请先到后台修改物流公司.");
                                    continue;
                                }

                                //快递公司档案唯一编码
                                tradeInfo.DlyCorpCode = ddlParameter.TBCode;
                                deliveryMessage.DlyName = ddlParameter.Name;
                                ///物流单号判断
                                if (String.IsNullOrWhiteSpace(tradeInfo.DlyBillNo))
                                {
                                    // A bill number is required. A trade without one never reaches
                                    // the platform.
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = "  停止发货原因：买家没有填写快递单号.";
                                    LogInfo("  停止发货原因：" + tradeInfo.TradeNo + "订单没有填写快递单号.");
                                    continue;
                                }

                                string statusText = "";
                                string status = "";
                                // Fetches the trade's current state from the platform. A false
                                // result stops this trade and puts the returned code and message
                                // in the memo.
                                ApiResult<string> result = ZenmetraApiService.RetryPostNotify(SyncSession.Token, loginInfo.SellerId, loginInfo.SessionKey, tradeInfo.TradeNo);
                                if (!result.result)
                                {
                                    _logger.ErrorFormat("获取订单信息失败：[{0}:{1}]", result.code, result.msg);
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = "获取订单信息失败：" + result.code + ":" + result.msg;
                                    continue;
                                }
                                // The payload is decoded into YZResult. A null response or trade
                                // throws, and the inner catch puts the exception text in the memo.
                                YZResult yzResult = PayloadDecoder.DeserializePayload<YZResult>(result.data);
                                ///订单信息
                                YZTrade tempTrade = yzResult.response.trade;
                                status = tempTrade.status;
                                ///订单状态说明
                                statusText = tempTrade.status_str;
                                ///更新状态
                                tradeInfo.StateInt = (int)TradeCodeMapper.ParseTradeStatus(tempTrade);
                                // True means "do not ship this order": every listed case but
                                // WAIT_SELLER_SEND_GOODS sets it, and the check below skips the
                                // shipment.
                                bool isDelivered = false;
                                // The refund check comes before the status switch, so a refunded
                                // trade is rejected whatever its status. A null refund_state
                                // throws here, and the inner catch reports it.
                                if (tempTrade.refund_state.Equals("SUCCESS"))
                                {
                                    // This value exists only in memory, because the continue below
                                    // skips _tradeManager.Update.
                                    tradeInfo.ShipStatus = 3;
                                    // Only arguments 2 to 4 appear in the text. Example: i = 4
                                    // with two earlier successes out of 10 trades logs "3|10".
                                    LogInfo(string.Format("{2}|{3}, 当前订单({4})已经退款", i, _printSucceedCount, i + 1 - _printSucceedCount, tradeList.Count, tradeInfo.TradeNo));
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    deliveryMessage.Memo = "当前订单已经退款";
                                    continue;
                                }

                                //更新交易订单状态
                                switch (tempTrade.status)
                                {
                                    // Unpaid or not yet created trades are blocked from shipping.
                                    case "TRADE_NO_CREATE_PAY":
                                    case "WAIT_BUYER_PAY":
                                    case "TRADE_NEW":
                                        isDelivered = true;
                                        tradeInfo.ShipStatus = 1;
                                        LogInfo(string.Format("{2}|{3}, 当前订单({4})没有支付", i, _printSucceedCount, i + 1 - _printSucceedCount, tradeList.Count, tradeInfo.TradeNo));
                                        deliveryMessage.DeliveryStatus = "不能发货";
                                        deliveryMessage.FontForeground = "Red";
                                        deliveryMessage.Memo = "当前订单没有支付";
                                        break;
                                    // The only listed status that lets shipping continue. The red
                                    // status and memo set here are overwritten by the outcome
                                    // block further down.
                                    case "WAIT_SELLER_SEND_GOODS":
                                        isDelivered = false;
                                        tradeInfo.ShipStatus = 1;
                                        LogInfo(string.Format("{2}|{3}, 当前订单({4})已经支付了但商家还没发货", i, _printSucceedCount, i + 1 - _printSucceedCount, tradeList.Count, tradeInfo.TradeNo));
                                        deliveryMessage.DeliveryStatus = "不能发货";
                                        deliveryMessage.FontForeground = "Red";
                                        deliveryMessage.Memo = "当前订单已经支付了但商家还没发货";
                                        break;
                                    case "SELLER_CONSIGNED_PART":
                                        isDelivered = true;
                                        tradeInfo.ShipStatus = 1;
                                        LogInfo(string.Format("{2}|{3}, 当前订单({4})已经支付了但商家只进行了部分发货", i, _printSucceedCount, i + 1 - _printSucceedCount, tradeList.Count, tradeInfo.TradeNo));
                                        deliveryMessage.DeliveryStatus = "不能发货";
                                        deliveryMessage.FontForeground = "Red";
                                        deliveryMessage.Memo = "当前订单已经支付了但商家只进行了部分发货";
                                        break;
                                    case "WAIT_BUYER_CONFIRM_GOODS":
                                        isDelivered = true;
                                        tradeInfo.ShipStatus = 1;
                                        LogInfo(string.Format("{2}|{3}, 当前订单({4})商家已经发货但买家还没有收货", i, _printSucceedCount, i + 1 - _printSucceedCount, tradeList.Count, tradeInfo.TradeNo));
                                        deliveryMessage.DeliveryStatus = "不能发货";
                                        deliveryMessage.FontForeground = "Red";
                                        deliveryMessage.Memo = "当前订单商家已经发货但买家还没有收货";
                                        break;
                                    case "TRADE_CLOSED":
                                        isDelivered = true;
                                        tradeInfo.ShipStatus = 1;
                                        LogInfo(string.Format("{2}|{3}, 当前订单({4})交易已经关闭", i, _printSucceedCount, i + 1 - _printSucceedCount, tradeList.Count, tradeInfo.TradeNo));
                                        deliveryMessage.DeliveryStatus = "不能发货";
                                        deliveryMessage.FontForeground = "Red";
                                        deliveryMessage.Memo = "当前订单交易已经关闭";
                                        break;
                                    // A status not listed leaves isDelivered false, so that trade
                                    // goes on to shipping as well.
                                    default:
                                        break;
                                }

                                //无法发货跳过执行发货流程
                                if (isDelivered)
                                {
                                    // The raw platform status and text are copied only for skipped
                                    // trades. Like ShipStatus, they are not saved, because
                                    // continue skips the Update call.
                                    tradeInfo.State = status;
                                    tradeInfo.StateDesc = statusText;
                                    continue;
                                }

                                ///快递模板编号
                                int mdType = parameterDlyInfo.MdType;
                                DeliveryState = "正在发货:买家" + deliveryMessage.TradeNo + "订单.";
                                string errMsg = "";
                                deliverySuccess = TryDelivery(tradeInfo, tempTrade, out errMsg);
                                // A fixed 50 ms pause follows every shipping attempt, with 150 ms
                                // more after a failure.
                                Thread.Sleep(50);

                                //发货成功后需更新列表UI
                                if (deliverySuccess)
                                {
                                    // Success overwrites the trade with fixed state values and a
                                    // StateInt of 3.
                                    deliveryMessage.IsSuccess = true;
                                    tradeInfo.ShipStatus = 1;
                                    tradeInfo.State = "物流打印，等待商家发货";
                                    tradeInfo.StateDesc = "等待发货";
                                    tradeInfo.StateInt = 3;
                                    _printSucceedCount++;

                                    //如果成功了则删除快递单号记录
                                    if (mdType == 1)
                                    {
                                        // Any exception here is discarded inside DeleteDlyFormId,
                                        // so the trade still counts as shipped.
                                        DeleteDlyFormId(tradeInfo);
                                    }

                                    ///保存记录 
                                    SendRecordV2(deliveryMessage.TradeNo, tradeInfo.PayFeeTotal.ToString("N"),
                                    SyncSession.GetLocalNow(), Convert.ToInt32(_sendRegionId), Convert.ToInt32(tradeInfo.RegionId),
                                    tradeInfo.DlyCorp, Zenmetra.Common.Models.SellerType.YouZan, loginInfo.ShopIdent,
                                    mdType, tradeInfo.DlyBillNo, loginInfo.ShopAddress, tradeInfo.ReceiverAddress);

                                    // The record is submitted just before this. SendRecordV2 logs
                                    // its own errors, but the argument conversions run here:
                                    // ToString("N") follows the current culture, so 1234.5 becomes
                                    // "1,234.50" under en-US.
                                    _processedPacTradeList.Add(tradeInfo);
                                }
                                else
                                {
                                    ///发货失败需标示状态
                                    tradeInfo.ShipStatus = 3;
                                    // A failed trade gets ShipStatus 3 and ColorMark 203, then the
                                    // extra pause.
                                    tradeInfo.ColorMark = 203;
                                    Thread.Sleep(150);
                                }
                                ///存储订单记录
                                _tradeManager.Update(tradeInfo);

                                // Update ran for both success and failure, so only trades that
                                // reached TryDelivery are saved. The fields set here are what the
                                // result row shows.
                                if (deliverySuccess)
                                {
                                    deliveryMessage.DeliveryStatus = "成功";
                                    deliveryMessage.FontForeground = "Green";
                                    deliveryMessage.Memo = "";
                                }
                                else
                                {
                                    deliveryMessage.DeliveryStatus = "不能发货";
                                    deliveryMessage.FontForeground = "Red";
                                    // errMsg stays empty when TryDelivery skipped the platform,
                                    // for example when DlyTypeSelectedIndex is not 0, so the memo
                                    // is blank.
                                    deliveryMessage.Memo = errMsg;
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception for one trade is recorded on its message and the
                                // loop moves on. Steps already done for that trade, such as a sent
                                // shipment, stay done.
                                deliveryMessage.DeliveryStatus = "不能发货";
                                deliveryMessage.FontForeground = "Red";
                                deliveryMessage.Memo = ex.Message;
                                LogInfo("  获取订单配货单状态失败：" + ex);
                            }
                        }
                        finally
                        {
                            ///通知进度
                            worker.ReportProgress(i, deliveryMessage);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only by exceptions outside the per-trade try, such as one from
                // ReportProgress. It ends the run, and RunWorkerCompleted still fires.
                _logger.ErrorFormat("快递单打印任务失败，失败原因：{0}", ex);
            }
        }

        /// <summary>
        /// 异步任务进度通知
        /// </summary>
        /// <param name="sender">发件人</param>
        /// <param name="e">进度参数</param>
        private void worker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Started from the UI thread, BackgroundWorker raises this handler on that thread.
            // That is why the result collection and counters are changed here and not in DoWork.
            DeliveryMessage curResult = e.UserState as DeliveryMessage;
            int index = e.ProgressPercentage;
            ///进度条
            if (index > 0)
            {
                // Example: with 4 trades, index 1 gives 50 and index 3 gives 100. Index 0 leaves
                // the bar unchanged.
                ProcessValue = (index + 1) * 100 / tradeList.Count;
            }
            ///处理结果添加
            DeliveryYLResult.Insert(0, curResult);
            ///发货成功失败统计
            if (curResult.IsSuccess)
            {
                // Counts follow reported messages, not tradeList, so skipped null entries appear
                // in neither count.
                _successCount++;
            }
            else
            {
                _failCount++;
            }
            // Example: "共计: 10, 发货成功: 6, 发货失败: 3" while one trade is still pending.
            OrderStatistics = string.Format("共计: {0}, 发货成功: {1}, 发货失败: {2}", tradeList.Count, _successCount, _failCount);
        }

        /// <summary>
        /// 异步任务完成回调
        /// </summary>
        /// <param name="sender">发件人</param>
        /// <param name="e">异步任务完成参数</param>
        private void worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Runs the same way after a normal end, a cancellation or an outer exception. The
            // error and Cancelled fields of e are not read.
            IsProcessing = false;
            CancelIsEnabled = false;
            ProcessValue = 100;
            DeliveryState = "发货完成";
        }

        /// <summary>
        /// 尝试发货
        /// </summary>
        /// <param name="tradeInfo">交易订单</param>
        /// <param name="yzTrade">平台订单信息</param>
        /// <param name="errorMessage">发货返回的错误信息</param>
        /// <returns>true: 发货成功/false: 发货失败</returns>
        private bool TryDelivery(Zenmetra.Models.TradeInfo tradeInfo, Zenmetra.Services.YouZan.YZTrade yzTrade, out string errorMessage)
        {
            // Returns true only when the platform call succeeds and its decoded response sets
            // is_success. Every other path returns false, with errorMessage holding a reason or
            // left empty.
            bool success = false;
            ApiResult<string> temp = null;
            YZDeliveryResult result = null;
            if (yzTrade == null)
            {
                errorMessage = "订单信息为空";
                return false;
            }
            errorMessage = "";
            try
            {
                // Only delivery type 0 ships. Any other index skips the platform call and returns
                // false with an empty message.
                if (DlyTypeSelectedIndex == 0)
                {
                    if (String.IsNullOrWhiteSpace(tradeInfo.DlyCorpCode))
                    {
                        errorMessage = "快递公司编码为空";
                        return false;
                    }
                    ///转换快递公司编码
                    if (tradeInfo.DlyCorpCode.Equals("ZJS"))
                    {
                        // Example: "ZJS" becomes "ZHAIJISONG" and is sent as "zhaijisong". The
                        // rewritten code stays on the trade and is saved by the later Update.
                        tradeInfo.DlyCorpCode = "ZHAIJISONG";
                    }

                    // The courier code is lowercased before sending, so "SF" goes out as "sf".
                    temp = ZenmetraApiService.RetrySendPayload(SyncSession.Token, loginInfo.SellerId, loginInfo.SessionKey, tradeInfo.TradeNo, tradeInfo.DlyCorpCode.ToLower(), tradeInfo.DlyBillNo);
                    if (!temp.result)
                    {
                        errorMessage = temp.code + ":" + temp.msg;
                    }
                    else
                    {
                        result = PayloadDecoder.DeserializePayload<Zenmetra.Services.YouZan.YZDeliveryResult>(temp.data);
                        // A null response throws, and the catch below turns that into a
                        // communication failure.
                        if (result.response.is_success)
                        {
                            success = true;
                        }
                        else
                        {
                            errorMessage = "发货失败";
                        }
                    }
                }
                // Logged on every path past the code check that does not throw, including failed
                // shipments.
                LogInfo(string.Format("发货订单:{0}, 快递单号:{1}, 快递公司:{2}", tradeInfo.TradeNo, tradeInfo.DlyBillNo, tradeInfo.DlyCorp));
            }
            catch (Exception ex)
            {
                string errMsg = "Order:" + tradeInfo.TradeNo + ", Error: " + ex.Message;
                LogInfo(errMsg);
                // No exception leaves this method. The caller sees false and this message in the
                // result row.
                errorMessage = "Communication failed: [" + ex.Message + "]";
            }
            return success;
        }

        /// <summary>
        /// 保存发货记录
        /// </summary>
        public static void SendRecordV2(string tid, string totalFee, System.DateTime sendTime, int sendRegion, int recRegion, string dlyCorp, Zenmetra.Common.Models.SellerType shopType, string shopIdent, int mdType,
            string dlyCode, string sendAddress, string recAddress)
        {
            try
            {
                // Both ids are passed as 0 for every record sent from this view.
                const long skipRecordId = 0;
                long changedFormId = 0;
                ZenmetraApiService.SubmitOrderForm(tid, totalFee, sendTime, sendRegion, recRegion, dlyCorp, shopType, shopIdent,
                    skipRecordId, changedFormId, mdType, dlyCode, sendAddress, recAddress);
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failed record never changes the shipment's outcome.
                _logger.ErrorFormat("菜鸟服务器请求参数值错误：{0}", ex);
            }
            return;
        }

        /// <summary>
        /// Deletes the dly form id.
        /// </summary>
        /// <param name="tradeInfo">交易订单</param>
        private void DeleteDlyFormId(Zenmetra.Models.TradeInfo tradeInfo)
        {
            try
            {
                // Deletes by the trade's bill number, and any exception is discarded.
                DlyFormIdManager.Delete(tradeInfo.DlyBillNo);
            }
            catch { }
        }
        #endregion 私有方法
    }
}
