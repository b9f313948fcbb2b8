/*
 * Runs batch e-invoicing for a list of trades: the constructor stores the trades and the current
 * shop login in static fields, wires the two commands and calls Init, which sets up a
 * BackgroundWorker and starts a polling task. The batch command loads the invoice setting and the
 * invoicing account. The worker then walks each trade, fetches its invoice applications, gets a
 * serial number per application, inserts an InvoiceInfo row, sends the create request and reports
 * one InvoiceMessage per trade to the UI. Accepted requests are registered by serial number and
 * put on a concurrent queue. The polling loop dequeues them, queries the result, updates the row
 * and requeues any still in progress until StopResultLoop sets the stop flag.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using System;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using Zenmetra.Common.Models;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using Zenmetra.Services.TaoBao;
using System.Threading.Tasks;
using System.Linq;
using Top.Api.Domain;
using Top.Api.Response;
using Clock;
using Dialogs;
using LoginSupport;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 淘宝交易批量开具发票
    /// </summary>
    public class InvoiceTradesViewModel : ZenmetraViewModel
    {
        #region 字段
        /// <summary>
        /// 日志记录器
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DeliveryTBV2ViewModel));

        /// <summary>
        /// 开票设置相关操作
        /// </summary>
        private static readonly Zenmetra.BLL.InvoiceSetting invoiceSettingBll
            = new Zenmetra.BLL.InvoiceSetting();

        /// <summary>
        /// 发票信息
        /// </summary>
        private static readonly Zenmetra.BLL.Invoice invoiceBll
            = new Zenmetra.BLL.Invoice();

        /// <summary>
        ///要开发票的淘宝交易信息
        /// </summary>
        private static readonly List<TradeInfo> tradeInfos
            = new List<TradeInfo>();

        /// <summary>
        /// 开票请求已发送、等待获取开具结果的发票队列
        /// </summary>
        private readonly ConcurrentQueue<InvoiceInfo> invoiceSendQueue
            = new ConcurrentQueue<InvoiceInfo>();

        /// <summary>
        /// 按流水号记录发票对应的开票消息
        /// </summary>
        private readonly ConcurrentDictionary<string, InvoiceMessage> invoiceMessages
            = new ConcurrentDictionary<string, InvoiceMessage>();

        /// <summary>
        /// 获取开具结果的后台任务是否已停止
        /// </summary>
        private volatile bool resultLoopStopped;

        #endregion
        #region 属性
        /// <summary>
        /// 开票账户登录信息
        /// </summary>
        private LoginInfo loginInfo;

        /// <summary>
        ///要开发票的淘宝交易信息
        /// </summary>
        private static List<TradeInfo> _tradeInfos;

        /// <summary>
        /// 当前店铺的账户信息
        /// </summary>
        private static LoginInfo _loginInfo;

        /// <summary>
        /// In the shown code this is written only by OnRunWorkerCompleted, which sets it to false.
        /// </summary>
        public bool IsProcessing
        {
            get;
            set;
        }

        /// <summary>
        /// 开票成功
        /// </summary>
        private int success = 0;

        /// <summary>
        /// 开票失败
        /// </summary>
        private int failes = 0;

        /// <summary>
        /// 淘宝开票设置
        /// </summary>
        private Zenmetra.Models.InvoiceSettingInfo invoiceSettingInfo;

        /// <summary>
        /// Backing field for ProcessValue, a percentage from 0 to 100 for the progress display.
        /// </summary>
        private int _processVale;

        /// <summary>
        /// Created on first access, so Init and every later batch share one worker and the handlers
        /// attached in Init.
        /// </summary>
        private BackgroundWorker _backgroundWorker
        {
            get
            {
                return this._backgroundWorkerInstance ?? (this._backgroundWorkerInstance = new BackgroundWorker());
            }
        }

        private BackgroundWorker _backgroundWorkerInstance;

        /// <summary>
        /// Raises a change notification only when the value actually differs.
        /// </summary>
        public int ProcessValue
        {
            get { return this._processVale; }
            set
            {
                if (this._processVale != value)
                {
                    this._processVale = value;
                    this.RaisePropertyChanged("ProcessValue");
                }
            }
        }

        private string _CounterStatus;

        /// <summary>
        /// Set once in Init to a fixed prefix followed by the number of trades passed to the
        /// constructor.
        /// </summary>
        public string CounterStatusText
        {
            get { return this._CounterStatus; }
            set
            {
                if (this._CounterStatus != value)
                {
                    this._CounterStatus = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        private bool _batchInvoiceEnable;

        /// <summary>
        /// False while the worker runs and true again on completion. This keeps the command from
        /// calling RunWorkerAsync on a busy worker, which BackgroundWorker rejects with
        /// InvalidOperationException.
        /// </summary>
        public bool BatchInvoiceEnable
        {
            get
            {
                return this._batchInvoiceEnable;
            }
            set
            {
                if (this._batchInvoiceEnable != value)
                {
                    this._batchInvoiceEnable = value;
                    this.RaisePropertyChanged("BatchInvoiceEnable");
                }
            }
        }

        private ObservableCollection<InvoiceMessage> _invoiceTradesResult;

        /// <summary>
        /// Created in Init and filled newest-first by ProgressChanged on the UI thread.
        /// BatchSerialnoInfo checks membership in this collection through the Dispatcher to decide
        /// whether a queued invoice may be queried yet.
        /// </summary>
        public ObservableCollection<InvoiceMessage> InvoiceTradesResult
        {

            get
            {
                return this._invoiceTradesResult;
            }
            set
            {
                if (this._invoiceTradesResult != value)
                {
                    this._invoiceTradesResult = value;
                    this.RaisePropertyChanged("InvoiceTradesResult");
                }
            }
        }

        private string _InvoiceState;

        /// <summary>
        /// Unlike the other setters, this raises a notification on every assignment. It is written
        /// from the UI thread, the worker thread and the polling task.
        /// </summary>
        public string InvoiceState
        {
            get
            {
                return this._InvoiceState;
            }
            set
            {
                this._InvoiceState = value;
                this.RaisePropertyChanged("InvoiceState");
            }
        }

        private string _invocieTotal;

        /// <summary>
        /// Summary text, first set when a batch starts and then rebuilt with success and failure
        /// counts after each reported trade.
        /// </summary>
        public string InvocieTotal
        {
            get
            {
                return this._invocieTotal;
            }
            set
            {
                if (this._invocieTotal != value)
                {
                    this._invocieTotal = value;
                    this.RaisePropertyChanged("InvocieTotal");
                }
            }
        }

        private bool _cancelIsEnabled;

        /// <summary>
        /// Enabled when a batch starts and disabled in OnRunWorkerCompleted.
        /// </summary>
        public bool CancelIsEnabled
        {
            get
            {
                return this._cancelIsEnabled;
            }
            set
            {
                if (this._cancelIsEnabled != value)
                {
                    this._cancelIsEnabled = value;
                    this.RaisePropertyChanged("CancelIsEnabled");
                }
            }
        }

        private DelegateCommand _batchInvoiceCommand;
        /// <summary>
        /// Assigned once in the constructor and bound to DoWork_BatchInvoice.
        /// </summary>
        public DelegateCommand BatchInvoiceCommand
        {
            get
            {
                return this._batchInvoiceCommand;
            }
            set
            {
                this._batchInvoiceCommand = value;
            }
        }

        private DelegateCommand<Window> _cancelCommand;

        /// <summary>
        /// Receives the window as its parameter so DoWork_Cancel can close it.
        /// </summary>
        public DelegateCommand<Window> CancelCommand
        {
            get
            {
                return this._cancelCommand;
            }
            set
            {
                this._cancelCommand = value;
            }
        }


        #endregion
        #region 方法
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            #region 界面初始化
            this.BatchInvoiceEnable = true;
            this.InvoiceTradesResult = new ObservableCollection<InvoiceMessage>();
            this.ProcessValue = 0;
            // _tradeInfos is dereferenced here, so a null list passed to the constructor throws
            // before the worker is configured.
            LogMessage(string.Format("调用InvoiceTradesViewModel.Init方法，开票总数：{0}", _tradeInfos.Count));
            CounterStatusText = string.Concat("共开具", _tradeInfos.Count);
            #endregion

            #region 后台处理程序初始化
            // ReportProgress throws unless progress reporting is enabled, and CancelAsync throws
            // unless cancellation support is on, so both flags must be set before the first batch.
            this._backgroundWorker.WorkerReportsProgress = true;
            this._backgroundWorker.WorkerSupportsCancellation = true;
            // Init runs once from the constructor, so each handler is attached once and fires once
            // per batch or per report.
            this._backgroundWorker.DoWork += new DoWorkEventHandler(OnDoWork);
            this._backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(_backgroundWorker_ProgressChanged);
            this._backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnRunWorkerCompleted);

            // The polling task starts immediately but idles, checking an empty queue once per
            // second until a create request succeeds.
            this.StartSendQueue();
            #endregion
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="message"></param>
        private static void LogMessage(object message)
        {
            // Formats through "{0}" so any object is logged by its ToString.
            logger.InfoFormat("{0}", message);
        }

        /// <summary>
        /// 启动获取开具结果的后台任务
        /// </summary>
        private void StartSendQueue()
        {
            // The returned task is neither stored nor awaited. It ends only when BatchSerialnoInfo
            // returns after the stop flag is set.
            Task.Factory.StartNew(this.BatchSerialnoInfo);
        }

        /// <summary>
        /// 状态值转换
        /// </summary>
        /// <param name="invoiceStatus"></param>
        /// <returns></returns>
        private Zenmetra.Models.InvoiceStatus InitInvoiceStatus(string invoiceStatus)
        {
            Zenmetra.Models.InvoiceStatus status;
            // Matching ignores case, so "SUCCESS" gives Success, and any unlisted text gives
            // Invalid. "processing" maps to Requested, which is the only status the polling loop
            // requeues. A null status throws at ToLower.
            switch (invoiceStatus.ToLower())
            {
                case "processing":
                    status = Zenmetra.Models.InvoiceStatus.Requested;
                    break;
                case "success":
                    status = Zenmetra.Models.InvoiceStatus.Success;
                    break;
                case "fail":
                    status = Zenmetra.Models.InvoiceStatus.Failed;
                    break;
                default:
                    status = Zenmetra.Models.InvoiceStatus.Invalid;
                    break;
            }
            return status;
        }

        /// <summary>
        /// 获取已请求发票的开具结果
        /// </summary>
        private void BatchSerialnoInfo()
        {
            // This loop runs until the window is closed. It starts from the constructor through
            // Init, and each dequeued invoice that has a row is queried. An invoice that comes
            // back as "processing" is queued again.
            while (!this.resultLoopStopped)
            {
                try
                {
                    InvoiceInfo invoiceInfo;
                    // An empty queue costs one second of sleep before the next attempt.
                    bool result = this.invoiceSendQueue.TryDequeue(out invoiceInfo);
                    if (!result)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }
                    InvoiceMessage message;
                    // SendCreateRequest registers the message under this serial number before it
                    // enqueues the invoice, so the lookup normally succeeds.
                    this.invoiceMessages.TryGetValue(invoiceInfo.SerialNo, out message);
                    // The collection belongs to the UI thread, so Contains runs there through
                    // Dispatcher.Invoke. The row is inserted only when ProgressChanged handles the
                    // trade's report, which comes after SendCreateRequest enqueues. Until then the
                    // message counts as missing.
                    if (message != null && !Application.Current.Dispatcher.Invoke(new Func<bool>(() => this.InvoiceTradesResult.Contains(message))))
                    {
                        message = null;
                    }
                    if (message == null)
                    {
                        // The invoice is not ready yet, so it goes back to the tail of the queue
                        // and the loop waits 500 ms.
                        this.invoiceSendQueue.Enqueue(invoiceInfo);
                        Thread.Sleep(500);
                        continue;
                    }

                    // Uses the invoicing account's session. That account is loaded in
                    // DoWork_BatchInvoice before any invoice can reach this queue.
                    var tbRsp = TBInvoiceServices.GetResult(invoiceInfo.SerialNo, invoiceInfo.PlatformCode, invoiceInfo.PlatformTid, invoiceInfo.PayeeRegisterNo, this.loginInfo.SessionKey);
                    var rsp = tbRsp.data;
                    #region 特殊开具失败情况：获取开具结果出错
                    // A failed call or an API error resets the row to Created, which is not
                    // requeued. The memo takes tbRsp.msg unless that is blank and a response
                    // exists. For example, an empty msg with SubErrMsg "x" yields the memo "x".
                    if (!tbRsp.result || (rsp != null && rsp.IsError))
                    {
                        invoiceInfo.Status = Zenmetra.Models.InvoiceStatus.Created;
                        message.Status = Zenmetra.Models.InvoiceStatus.Created.ToString();
                        message.Memo = string.IsNullOrWhiteSpace(tbRsp.msg) && rsp != null ? rsp.SubErrMsg : tbRsp.msg;
                    }
                    #endregion
                    else if (rsp == null || rsp.InvoiceResultList == null || rsp.InvoiceResultList.Count == 0)
                    {
                        // A response with no result entries marks the invoice Invalid, which also
                        // ends polling for it.
                        invoiceInfo.Status = Zenmetra.Models.InvoiceStatus.Invalid;
                        message.Memo = "未获取到开具结果";
                        message.Status = Zenmetra.Models.InvoiceStatus.Invalid.ToString();
                    }
                    else
                    {
                        // Only the first result entry is read; any further entries are ignored.
                        InvoiceResult invoiceResult = rsp.InvoiceResultList[0];
                        // A non-blank business error marks the invoice Failed regardless of the
                        // status field.
                        if (!string.IsNullOrWhiteSpace(invoiceResult.BizErrorMsg))
                        {
                            invoiceInfo.Status = Zenmetra.Models.InvoiceStatus.Failed;
                            message.Memo = invoiceResult.BizErrorMsg;
                            message.Status = Zenmetra.Models.InvoiceStatus.Failed.ToString();
                        }
                        #region 开具成功
                        else
                        {
                            // The platform status decides the next step. "processing" becomes
                            // Requested and is requeued below, while success and fail end polling.
                            invoiceInfo.Status = InitInvoiceStatus(invoiceResult.Status);
                            // A missing date falls back to local time. DateTime.Parse uses the
                            // current culture and throws on text it cannot read, as does
                            // decimal.Parse two lines down. The catch below handles both, and the
                            // invoice, already dequeued, is then neither updated nor requeued.
                            invoiceInfo.InvoiceDate = string.IsNullOrEmpty(invoiceResult.InvoiceDate) ? SyncSession.GetLocalNow() : DateTime.Parse(invoiceResult.InvoiceDate);
                            invoiceInfo.FilePath = invoiceResult.FilePath ?? "";
                            invoiceInfo.InvoiceAmount = decimal.Parse(invoiceResult.InvoiceAmount);
                            invoiceInfo.CipherText = invoiceResult.Ciphertext;
                            invoiceInfo.PayeeRegisterNo = invoiceResult.PayeeRegisterNo;
                            invoiceInfo.QrCode = invoiceResult.QrCode;
                            invoiceInfo.InvoiceNo = invoiceResult.InvoiceNo;
                            // invoiceMessages stays keyed by the serial number sent in
                            // SendCreateRequest, while a requeued invoice is looked up by this
                            // returned value.
                            invoiceInfo.SerialNo = invoiceResult.SerialNo;
                            invoiceInfo.AntiFakeCode = invoiceResult.AntiFakeCode;
                            invoiceInfo.DeviceNo = invoiceResult.DeviceNo;
                            invoiceInfo.InvoiceCode = invoiceResult.InvoiceCode;
                            message.Status = invoiceInfo.Status.ToString();
                            message.Memo = invoiceResult.BizErrorMsg ?? "";
                        }
                        #endregion
                    }

                    // Every outcome is persisted before the requeue decision, so the row reflects
                    // the latest query even while polling continues.
                    invoiceBll.Update(invoiceInfo);
                    // Only Requested goes back on the queue; Success, Failed, Invalid and Created
                    // all leave the loop.
                    if (invoiceInfo.Status == Zenmetra.Models.InvoiceStatus.Requested)
                    {
                        this.invoiceSendQueue.Enqueue(invoiceInfo);
                    }
                    // Short pause between result queries.
                    Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                    // The error is shown through InvoiceState and logged, and the loop goes on
                    // with the next item.
                    this.InvoiceState = ex.Message;
                    logger.ErrorFormat("批量生成发票出错：{0}", ex);
                }
            }
        }

        #region 方法 - 批量生成发票
        /// <summary>
        /// 开始批量生成发票
        /// </summary>
        private void DoWork_BatchInvoice()
        {
            // A null or empty selection goes to the else branch and shows a prompt instead of
            // starting a batch.
            if (_tradeInfos != null && _tradeInfos.Count > 0)
            {
                // The setting is keyed by the current shop's ShopIdent from the constructor.
                this.invoiceSettingInfo = invoiceSettingBll.GetModel(_loginInfo.ShopIdent);
                bool flag = invoiceSettingInfo == null;
                if (flag)
                {
                    // Without a setting, the setting dialog opens modally and the batch is not
                    // started; the command must be run again afterwards.
                    MessageBoxHelper.ShowMessage("发票设置不存在");
                    Zenmetra.Views.InvoiceSetting invoiceSetting = new Zenmetra.Views.InvoiceSetting(_loginInfo);
                    invoiceSetting.ShowDialog();
                    return;
                }
                this.InvoiceState = "正在检查开票账户";
                // The invoicing account can be another shop, found through InvoiceShopIdent. Its
                // SessionKey is used for every API call in this batch and in the polling loop.
                this.loginInfo = ShopLoader.LoadShopCollection().Get(this.invoiceSettingInfo.InvoiceShopIdent);
                bool info = this.loginInfo == null;
                if (info)
                {
                    this.InvoiceState = "请先登陆淘宝开票账户";
                    return;
                }
                this.InvocieTotal = string.Concat("共开具", _tradeInfos.Count, "张发票");
                // Counters restart at zero for each batch, so totals never mix two runs.
                this.success = this.failes = 0;

                // Clears the static tradeInfos list, not _tradeInfos, which the worker is about to
                // process.
                tradeInfos.Clear();
                this.CancelIsEnabled = true;
                this.BatchInvoiceEnable = false;
                // OnDoWork runs on a thread-pool thread, while progress and completion come back
                // through the worker's events.
                this._backgroundWorker.RunWorkerAsync();
            }
            else
            {
                Window mianWindow = MainWindow.GetInstance();
                MessageBoxHelper.ShowMessage(mianWindow, "请选择要开具发票的交易");
            }
        }

        /// <summary>
        /// 后台线程批量添加发票开票请求信息
        /// </summary>
        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // The loop index i is passed as the progress value, and ProgressChanged turns it
                // into a percentage.
                for (int i = 0; i < _tradeInfos.Count; i++)
                {
                    // One message per trade, shared by all of that trade's applications.
                    InvoiceMessage message = new InvoiceMessage();
                    message.IsSuccess = false;
                    // Cancellation is checked only at the start of each trade, so a trade already
                    // in progress finishes its requests. A cancelled trade is not reported.
                    if (this._backgroundWorker.CancellationPending)
                    {
                        LogMessage("取消批量开具发票");
                        e.Cancel = true;//取消
                        return;
                    }

                    TradeInfo tradeInfo = _tradeInfos[i];
                    // A null entry is skipped without a report, so it appears in neither count.
                    if (tradeInfo == null)
                    {
                        continue;
                    }
                    try
                    {
                        message.TradeNo = tradeInfo.TradeNo;
                        message.BuyName = tradeInfo.BuyerIdent ?? "";
                        this.InvoiceState = "正在处理开票请求";
                        // The shop is looked up by the trade's own ShopId. A shop that is not
                        // IsAdvance fails the trade without any API call.
                        LoginInfo shopLoginInfo = ShopLoader.LoadShopCollection().Get(tradeInfo.ShopId);
                        if (!shopLoginInfo.IsAdvance)
                        {
                            message.SerialNo = "";
                            message.Status = "Failed";
                            message.FontForeground = "Red";
                            message.Memo = "非高级版账户，不能开具发票";
                            LogMessage(string.Format("交易{0}所属店铺不是高级版账户", message.TradeNo));
                            // continue inside try still runs the finally block, so this failure is
                            // reported like any other.
                            continue;
                        }
                        this.InvoiceState = string.Format("正在获取交易{0}的开票申请", message.TradeNo);
                        // Fetches the trade's invoice applications with the invoicing account's
                        // session; the transport result and the API's IsSuccess are checked
                        // separately below.
                        var applyResult = TBInvoiceServices.GetInvoiceInfo(tradeInfo.TradeNo, this.loginInfo.SessionKey);
                        if (!applyResult.result)
                        {
                            message.SerialNo = "";
                            message.Status = "Failed";
                            message.FontForeground = "Red";
                            message.Memo = applyResult.msg;
                            LogMessage(string.Format("交易{0}获取开票申请失败：{1}", message.TradeNo, applyResult.msg));
                            continue;
                        }
                        AlibabaEinvoiceApplyGetResponse applyResponse = applyResult.data;
                        if (!applyResponse.IsSuccess)
                        {
                            message.SerialNo = "";
                            message.Status = "Failed";
                            message.FontForeground = "Red";
                            message.Memo = string.Format("{0} {1}", applyResponse.ErrMsg, applyResponse.SubErrMsg);
                            LogMessage(string.Format("交易{0}获取开票申请失败：{1}", message.TradeNo, message.Memo));
                            continue;
                        }
                        if (applyResponse.ApplyList == null || applyResponse.ApplyList.Count == 0)
                        {
                            message.SerialNo = "";
                            message.Status = "Failed";
                            message.FontForeground = "Red";
                            message.Memo = "未找到开票申请";
                            LogMessage(string.Format("交易{0}未找到开票申请", message.TradeNo));
                            continue;
                        }

                        #region 添加开票请求Invoice表中，并发送开票请求
                        // All rows are built and inserted first, and the create requests are sent
                        // afterwards.
                        List<InvoiceInfo> invoiceInfos = new List<InvoiceInfo>();
                        int index = 0;
                        // index rises only when a serial number was obtained. For example, if the
                        // second of three applications fails, the others get the suffixes 00 and
                        // 01.
                        applyResponse.ApplyList.ForEach(apply =>
                        {
                            InvoiceInfo invoiceInfo = this.GenerateInvoiceInfo(apply, tradeInfo, message, index);
                            if (invoiceInfo != null)
                            {
                                index++;
                                // The row is inserted before its create request is sent, so it
                                // exists even if that request fails.
                                invoiceBll.Insert(invoiceInfo);//表示开票已请求
                                invoiceInfos.Add(invoiceInfo);
                            }
                        });
                        // All sends write into the one message, so its fields show whichever call
                        // wrote last. IsSuccess stays true once any request of the trade
                        // succeeded.
                        invoiceInfos.ForEach(invoiceInfo => this.SendCreateRequest(invoiceInfo, message));
                        #endregion

                        // Pause between trades.
                        Thread.Sleep(200);
                    }
                    catch (Exception ex)
                    {
                        // Any exception for this trade, including one from GenerateInvoiceInfo,
                        // marks the whole trade failed.
                        message.Status = Zenmetra.Models.InvoiceStatus.Failed.ToString();
                        message.FontForeground = "Red";
                        message.Memo = ex.Message;
                        LogMessage(string.Format("开具发票1处理出错,错误信息:{0}", ex));
                    }
                    finally
                    {
                        // Reporting in finally gives each non-null, non-cancelled trade one result
                        // row, whether it succeeded, hit a continue or threw.
                        this._backgroundWorker.ReportProgress(i, message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only errors outside the per-trade try reach here. They end the loop, and
                // OnRunWorkerCompleted still runs.
                logger.ErrorFormat("开具发票2处理出错,错误信息:{0}", ex);
            }
        }

        /// <summary>
        /// 获取流水号并生成开票申请对应的发票信息
        /// </summary>
        /// <param name="apply">开票申请</param>
        /// <param name="tradeInfo">淘宝交易</param>
        /// <param name="message">开票消息</param>
        /// <param name="index">同一交易中的申请序号</param>
        /// <returns>获取流水号失败时返回null</returns>
        private InvoiceInfo GenerateInvoiceInfo(AlibabaEinvoiceApplyGetResponse.ApplyDomain apply, TradeInfo tradeInfo, InvoiceMessage message, int index)
        {
            // Each application needs its own serial number. It becomes the key for polling and for
            // message lookup.
            var serialnoResult = TBInvoiceServices.GetSerialno(this.loginInfo.SessionKey);//生成SerialNo
            if (!serialnoResult.result)
            {
                message.SerialNo = "";
                message.Status = "Failed";
                message.FontForeground = "Red";
                message.Memo = "开票请求获取流水号失败";
                LogMessage(string.Format("交易{0}开票请求获取流水号失败", message.TradeNo));
                return null;
            }
            string serialNo = serialnoResult.data.SerialNo;

            InvoiceInfo invoiceInfo = new InvoiceInfo();
            invoiceInfo.PlatformCode = apply.PlatformCode;
            // These casts go through int, so platform and local enum members match by numeric
            // value, not by name.
            invoiceInfo.Status = (Zenmetra.Models.InvoiceStatus)(int)apply.Status;
            invoiceInfo.Memo = apply.Memo;
            invoiceInfo.PayerName = apply.PayerName ?? "";
            invoiceInfo.PlatformTid = apply.PlatformTid;
            invoiceInfo.PayerRegisterNo = apply.PayerRegisterNo ?? "";
            invoiceInfo.TriggerStatus = apply.TriggerStatus;
            invoiceInfo.IvoiceKind = (Zenmetra.Models.IvoiceKind)(int)apply.InvoiceKind;
            invoiceInfo.BusinessType = (Zenmetra.Models.BusinessType)(int)apply.BusinessType;
            // Enum.Parse matches by name and throws on an unknown name; the per-trade catch in
            // OnDoWork handles that.
            invoiceInfo.InvoiceType = (Zenmetra.Models.InvoiceType)Enum.Parse(typeof(Zenmetra.Models.InvoiceType), apply.InvoiceType);
            invoiceInfo.InvoiceAmount = Convert.ToDecimal(apply.InvoiceAmount);
            invoiceInfo.SumPrice = Convert.ToDecimal(apply.SumPrice);
            invoiceInfo.SumTax = Convert.ToDecimal(apply.SumTax);
            // Invoice items are stored as JSON passed through StringZip.
            invoiceInfo.InvoiceItems = Zenmetra.Utility.UtilHelper.StringZip(Newtonsoft.Json.JsonConvert.SerializeObject(apply.InvoiceItems));
            // ShopIdent comes from the current shop given to the constructor, not from the
            // invoicing account.
            invoiceInfo.ShopIdent = _loginInfo.ShopIdent;
            // For platform code "A", trade "123" and index 0 this gives "A-123-00", and index 12
            // gives "A-123-12". PadLeft only widens, so index 100 gives "100".
            invoiceInfo.TradeNo = string.Format("{0}-{1}-{2}", apply.PlatformCode, tradeInfo.TradeNo, index.ToString(CultureInfo.InvariantCulture).PadLeft(2, '0'));//用于区分同一交易的不同开票申请
            invoiceInfo.SerialNo = serialNo;
            invoiceInfo.LastModify = SyncSession.GetLocalNow();
            return invoiceInfo;
        }

        /// <summary>
        /// 发送开票请求，成功后加入获取开具结果队列
        /// </summary>
        /// <param name="invoiceInfo">发票信息</param>
        /// <param name="message">开票消息</param>
        private void SendCreateRequest(InvoiceInfo invoiceInfo, InvoiceMessage message)
        {
            // The create request carries the invoice setting loaded when the batch started.
            var createResult = TBInvoiceServices.GetCreatereq(invoiceInfo, this.invoiceSettingInfo, this.loginInfo.SessionKey);
            // A failed call leaves the inserted row with its application status and does not queue
            // it, so it is never polled.
            if (!createResult.result)
            {
                message.SerialNo = invoiceInfo.SerialNo;
                message.Status = invoiceInfo.Status.ToString();
                message.FontForeground = "Red";
                message.Memo = string.Concat("开票请求失败：", createResult.msg);
                LogMessage(string.Format("交易{0}开票请求失败：{1}", message.TradeNo, createResult.msg));
                return;
            }
            // The call went through but the API refused; as above, nothing is queued.
            if (!createResult.data.IsSuccess)
            {
                message.SerialNo = invoiceInfo.SerialNo;
                message.Status = invoiceInfo.Status.ToString();
                message.FontForeground = "Red";
                message.Memo = string.Format("交易{0}开票请求失败：{1} {2}", message.TradeNo, createResult.data.ErrMsg, createResult.data.SubErrMsg);
                LogMessage(message.Memo);
                return;
            }

            // Success rewrites the whole message, including any failure text left by an earlier
            // application of the same trade.
            message.SerialNo = invoiceInfo.SerialNo;
            message.InvoiceType = invoiceInfo.InvoiceType.ToString();
            message.BuyName = invoiceInfo.PayerName;
            message.Status = "Requested";
            message.FontForeground = "Black";
            message.Memo = string.Empty;
            // Registered before enqueuing so the polling loop can find the message. An existing
            // entry with the same serial number is replaced.
            this.invoiceMessages[invoiceInfo.SerialNo] = message;
            this.invoiceSendQueue.Enqueue(invoiceInfo);
            // ProgressChanged counts the trade as a success from this flag.
            message.IsSuccess = true;
        }

        /// <summary>
        /// 处理开票返回消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that started it, here the UI thread
            // through the command, so the collection and counters are touched only there.
            InvoiceMessage invoiceMessage = e.UserState as InvoiceMessage;
            if (e.ProgressPercentage > 0)
            {
                // i counts from zero. With 10 trades, i = 4 gives (4 + 1) * 100 / 10 = 50 and i =
                // 9 gives 100. Integer division truncates: with 3 trades, i = 1 gives 66. i = 0
                // leaves the value unchanged.
                this.ProcessValue = (e.ProgressPercentage + 1) * 100 / _tradeInfos.Count;
            }
            // Newest first. This insertion is also what lets BatchSerialnoInfo start querying the
            // trade's invoices.
            this.InvoiceTradesResult.Insert(0, invoiceMessage);
            // A missing or non-message user state counts as a failure.
            if (invoiceMessage == null || !invoiceMessage.IsSuccess)
            {
                this.failes++;
            }
            else
            {
                this.success++;
            }
            // Counts are per trade, not per invoice, since each trade reports one message.
            InvocieTotal = string.Format("共开具{0}张发票,成功{1}张,失败{2}张", _tradeInfos.Count, this.success, this.failes);
        }

        /// <summary>
        /// 批量开票请求完成
        /// </summary>
        private void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after normal completion, after cancellation and after an exception in OnDoWork
            // alike, and sets the same state text in every case.
            this.IsProcessing = false;
            this.ProcessValue = 100;
            this.InvoiceState = "批量开具发票已取消";
            this.CancelIsEnabled = false;

            this.BatchInvoiceEnable = true;
        }
        #endregion


        #region 方法 - 取消开票
        /// <summary>
        /// 取消批量开票
        /// </summary>
        private void DoWork_Cancel(Window win)
        {
            // CancelAsync only sets CancellationPending, so the worker stops at the next trade
            // boundary.
            if (this._backgroundWorker.IsBusy)
            {
                // CancelAsync only sets CancellationPending. The window closes without waiting.
                this._backgroundWorker.CancelAsync();
            }
            // Closing the window does not touch the polling loop, which keeps running until
            // StopResultLoop is called.
            win.Close();
        }

        /// <summary>
        /// 窗口关闭时停止获取开具结果的后台任务
        /// </summary>
        public void StopResultLoop(object sender, EventArgs e)
        {
            // volatile makes the write visible to the polling thread. The loop exits at its next
            // check, after any sleep or query already in progress.
            this.resultLoopStopped = true;
        }
        
        #endregion
        #endregion
        #region 初始化
        /// <summary>
        /// 初始化淘宝交易ViewModel
        /// </summary>
        /// <param name="tradeInfos">淘宝交易订单列表</param>
        /// <param name="loginInfo">当前店铺的账户信息</param>
        public InvoiceTradesViewModel(List<TradeInfo> tradeInfos, LoginInfo loginInfo)
        {
            // Both fields are static, so constructing another instance replaces the trades and
            // shop used by this one.
            _tradeInfos = tradeInfos;
            _loginInfo = loginInfo;
            this.BatchInvoiceCommand = new DelegateCommand(this.DoWork_BatchInvoice);
            this.CancelCommand = new DelegateCommand<Window>(this.DoWork_Cancel);
            // Init runs last, after both commands exist, and starts the polling task.
            this.Init();
        }
        #endregion

    }
}
