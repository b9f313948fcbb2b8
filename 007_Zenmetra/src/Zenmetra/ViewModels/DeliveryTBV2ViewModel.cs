/*
 * Runs a batch shipment of the selected trades against the trade platform's logistics API on a
 * BackgroundWorker and shows one result row per trade. Set loginInfo and tradeList first, then
 * call Init once, because it reads both and subscribes the worker's handlers. BatchDelivery checks
 * the options, resets the counters and starts the worker. backgroundWorker1_doWork checks each
 * trade's form, carrier and platform status, then calls SendRecord for a dummy, online or offline
 * send, saves the trade and reports a DeliveryMessage. backgroundWorker1_ProgressChanged turns
 * each report into the result list, the progress value and the success and failure counts. Several
 * fields are static and are shared by every instance.
 */
using AppState;
using Clock;
using ConfigAccess;
using DealerOrderSync;
using DevExpress.Mvvm;
using Dialogs;
using FenxiaoOrderSync;
using log4net;
using LoginSupport;
using Newtonsoft.Json;
using ObjectUtils;
using PddServices;
using RegionLookup;
using SecretRetrieval;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using static Zenmetra.ViewModels.EnumsHelper;
using Zenmetra.Utility;
using Top.Api.Request;
using Top.Api.Response;
using TradeTraceQueue;
using TradeSync4;

namespace Zenmetra.ViewModels
{
    public class DeliveryTBV2ViewModel : ZenmetraViewModel
    {
        static int TaskId = 1;
        /// <summary>
        /// Full path of the shop's rc.ini file, built in Init from the shop key. It holds the
        /// default send type and the retry choice, which Init reads back and BatchDelivery writes.
        /// </summary>
        private string storDir { get; set; }
        private static readonly ILog log = LogManager.GetLogger(typeof(DeliveryTBV2ViewModel));

        /// <summary>
        /// Carrier list loaded once in Init. The worker searches it for each trade by comparing
        /// CorpId with the DlyCorpId of the trade's delivery form.
        /// </summary>
        private List<DlyCorpInfo> dlyCorpInfoList;
        /// <summary>
        /// Static, so every instance shares one business object. The worker uses it to save each
        /// trade after a send attempt.
        /// </summary>
        private static readonly Zenmetra.BLL.Trade TradeBll = new Zenmetra.BLL.Trade();//订单bll
        /// <summary>
        /// Used only by RemoveBillNo to delete the bill-number record of a trade.
        /// </summary>
        private static readonly DzmdDlyBillNo _dzmdDlyBillNoApp = new DzmdDlyBillNo();


        /// <summary>
        /// Resolves a trade's DlyForm name to its UserDlyFormsInfo. The worker gets the carrier id
        /// and MdType from the result.
        /// </summary>
        private static readonly UserDlyForms _userDlyFormsApp = new UserDlyForms();
        /// <summary>
        /// Static list of the trades shipped in the current batch. BatchDelivery clears it and the
        /// worker thread adds to it, so it is shared by every open instance of this view model.
        /// </summary>
        private static List<TradeInfo> successTradeList = new List<TradeInfo>();

        /// <summary>
        /// Static carrier business object. Init uses it to load dlyCorpInfoList.
        /// </summary>
        private static Zenmetra.BLL.DlyCorp dlyCorpApp = new Zenmetra.BLL.DlyCorp();

        /// <summary>
        /// Backing cache for SubErrorMessages. It stays null until the first time an error message
        /// is looked up.
        /// </summary>
        private static Dictionary<string, string> subErrorMessages;
        #region 私有变量
        /// <summary>
        /// 店铺所在地区
        /// </summary>
        private long shopRegionId;

        /// <summary>
        /// 后台工作者
        /// </summary>
        private BackgroundWorker _backgroundWorker;

        /// <summary>
        /// 后台工作者
        /// </summary>
        private BackgroundWorker Worker
        {
            // Creates the worker on first access. Init and BatchDelivery both go through this
            // property, so they attach handlers to and start the same BackgroundWorker instance.
            get { return _backgroundWorker ?? (_backgroundWorker = new BackgroundWorker()); }
            set { _backgroundWorker = value; }
        }

        /// <summary>
        /// 在线发货
        /// </summary>
        private static bool isOnlineSend;

        /// <summary>
        /// 已成功发货笔数
        /// </summary>
        private static int count;

        /// <summary>
        /// 无需物流发货
        /// </summary>
        private bool isDummySend;

        private int successNum;

        private int failNum;

        /// <summary>
        /// 是否处理中
        /// </summary>
        private bool _isProcessing;

        /// <summary>
        /// 是否处理中
        /// </summary>
        public bool IsProcessing
        {
            // A plain auto-style property with no change notification. In the code shown it is
            // only set to false, when the worker completes.
            get { return _isProcessing; }
            set { _isProcessing = value; }
        }

        /// <summary>
        /// 已选订单
        /// </summary>
        private List<TradeInfo> _tradeList;

        /// <summary>
        /// 已选订单集合
        /// </summary>
        public List<TradeInfo> tradeList
        {
            // Must be assigned before Init, which reads Count without a null check. BatchDelivery
            // rejects a null or empty list, and the worker walks it by index.
            get { return _tradeList; }
            set { _tradeList = value; }
        }

        /// <summary>
        /// 登录账号信息
        /// </summary>
        private LoginInfo _loginInfo;

        /// <summary>
        /// 登录账号信息
        /// </summary>
        public LoginInfo loginInfo
        {
            // Must be assigned before Init, which builds storDir from it. The worker reads the
            // shop id, the SessionKey and the IsTBFX flag from it for every trade.
            get { return _loginInfo; }
            set { _loginInfo = value; }
        }

        /// <summary>
        /// 物流公司信息
        /// </summary>
        DeliveryType _dlyType;

        /// <summary>
        /// 物流公司信息
        /// </summary>
        public DeliveryType dlyType
        {
            get { return _dlyType; }
            set { _dlyType = value; }
        }

        /// <summary>
        /// 选项卡切换是否可操作
        /// </summary>
        public int tabControlSelectedIndex;

        /// <summary>
        /// 选项卡切换是否可操作
        /// </summary>
        public int TabControlSelectedIndex
        {
            // 0 shows the settings tab and 1 shows the results tab. SetReadOnly is the only code
            // shown that changes this value.
            get { return tabControlSelectedIndex; }
            set
            {
                if (tabControlSelectedIndex != value)
                {
                    this.tabControlSelectedIndex = value;
                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 物流公司索引
        /// </summary>
        private int _dlyTypeSelectedIndex = 0;

        /// <summary>
        /// 物流公司索引
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            // BatchDelivery treats index 1 as a no-logistics (dummy) send. Init resets it to 0 on
            // every call.
            get { return _dlyTypeSelectedIndex; }
            set
            {
                if (_dlyTypeSelectedIndex != value)
                {
                    _dlyTypeSelectedIndex = value;
                    this.RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 发货类型
        /// </summary>
        private int _logiTypeSelectedIndex;

        /// <summary>
        /// 发货类型
        /// </summary>
        public int LogiTypeSelectedIndex
        {
            // Index 0 means online send, and any other value means offline. BatchDelivery saves
            // the value to rc.ini, and Init restores it with a default of 0.
            get { return _logiTypeSelectedIndex; }
            set
            {
                if (_logiTypeSelectedIndex != value)
                {
                    this._logiTypeSelectedIndex = value;
                    this.RaisePropertyChanged("LogiTypeSelectedIndex");
                }
            }
        }

        private bool _retryIsChecked;

        /// <summary>
        /// 失败重试
        /// </summary>
        public bool RetryIsChecked
        {
            // When an online send fails, a true value makes the worker try again with forceOnline
            // false. It is read from rc.ini and defaults to true when the key is missing, because
            // the default string is "1".
            get { return _retryIsChecked; }
            set
            {
                if (_retryIsChecked != value)
                {
                    this._retryIsChecked = value;
                    this.RaisePropertyChanged("RetryIsChecked");
                }
            }
        }

        private bool _sendMessageIsChecked;

        /// <summary>
        /// 发送消息
        /// </summary>
        public bool SendMessageIsChecked
        {
            get { return _sendMessageIsChecked; }
            set
            {
                if (_sendMessageIsChecked != value)
                {
                    this._sendMessageIsChecked = value;
                    this.RaisePropertyChanged("SendMessageIsChecked");
                }
            }
        }

        private bool _refundIsChecked;

        /// <summary>
        /// 应用退货
        /// </summary>
        public bool RefundIsChecked
        {
            // When this is false, the worker also checks the refund status of each regular
            // (non-distributor) trade. A trade whose orders report the blocking refund status is
            // then skipped instead of shipped.
            get { return _refundIsChecked; }
            set
            {
                if (_refundIsChecked != value)
                {
                    this._refundIsChecked = value;
                    this.RaisePropertyChanged("RefundIsChecked");
                }
            }
        }

        /// <summary>
        /// 数据是否验证通过
        /// </summary>
        private bool _isValidate;

        /// <summary>
        /// 数据是否验证通过
        /// </summary>
        public bool IsValidate
        {
            get { return _isValidate; }
            set
            {
                if (_isValidate != value)
                {
                    this._isValidate = value;
                    this.RaisePropertyChanged("IsValidate");
                }
            }
        }

        private int _processValue;
        /// <summary>
        /// 处理进度
        /// </summary>
        public int ProcessValue
        {
            // Value from 0 to 100. backgroundWorker1_ProgressChanged derives it from the reported
            // index, and backgroundWorker1_RunWorkerCompleted forces it to 100.
            get { return this._processValue; }
            set
            {
                if (this._processValue != value)
                {
                    this._processValue = value;
                    this.RaisePropertyChanged("ProcessValue");
                }
            }
        }

        private string _counterStatusText;

        /// <summary>
        /// 订单统计
        /// </summary>
        public string CounterStatusText
        {
            get { return _counterStatusText; }
            set
            {
                if (_counterStatusText != value)
                {
                    this._counterStatusText = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        /// <summary>
        /// 批量发货可编辑
        /// </summary>
        private bool _batchDeliveryIsEnabled;

        /// <summary>
        /// 批量发货可编辑
        /// </summary>
        public bool BatchDeliveryIsEnabled
        {
            get { return _batchDeliveryIsEnabled; }
            set
            {
                if (_batchDeliveryIsEnabled != value)
                {
                    this._batchDeliveryIsEnabled = value;
                    this.RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }


        private ObservableCollection<DeliveryMessage> _DeliveryTBV2Result;
        /// <summary>
        /// 发货结果
        /// </summary>
        public ObservableCollection<DeliveryMessage> DeliveryTBV2Result
        {
            // Recreated in Init on each call. backgroundWorker1_ProgressChanged inserts each
            // result at index 0, so the newest trade appears first.
            get { return _DeliveryTBV2Result; }
            set
            {
                if (_DeliveryTBV2Result != value)
                {
                    _DeliveryTBV2Result = value;
                    this.RaisePropertyChanged("DeliveryTBV2Result");
                }
            }
        }

        private string _deliveryState;

        /// <summary>
        /// 发货状态
        /// </summary>
        public string DeliveryState
        {
            // Written from the worker thread for each trade and from
            // backgroundWorker1_RunWorkerCompleted on the UI thread.
            get { return _deliveryState; }
            set
            {
                if (_deliveryState != value)
                {
                    this._deliveryState = value;
                    this.RaisePropertyChanged("DeliveryState");
                }
            }
        }


        private string _orderStatistics;

        /// <summary>
        /// 订单统计
        /// </summary>
        public string OrderStatistics
        {
            get { return _orderStatistics; }
            set
            {
                if (_orderStatistics != value)
                {
                    this._orderStatistics = value;
                    this.RaisePropertyChanged("OrderStatistics");
                }
            }
        }

        /// <summary>
        /// 撤销操作是否可编辑
        /// </summary>
        private bool _cancelIsEnabled;

        /// <summary>
        /// 撤销操作是否可编辑
        /// </summary>
        public bool CancelIsEnabled
        {
            // Set to true when a batch starts and to false when the worker completes.
            get { return _cancelIsEnabled; }
            set
            {
                if (_cancelIsEnabled != value)
                {
                    this._cancelIsEnabled = value;
                    this.RaisePropertyChanged("CancelIsEnabled");
                }
            }
        }
        #endregion


        /// <summary>
        /// Only BatchDeliveryCommand and CancelCommand are assigned here. DlyTypeChangedCommand
        /// stays null unless it is set from outside.
        /// </summary>
        public DeliveryTBV2ViewModel()
        {
            BatchDeliveryCommand = new DelegateCommand(BatchDelivery);
            CancelCommand = new DelegateCommand<Window>(CancelDelivery);
        }

        /// <summary>
        /// 批量发货命令
        /// </summary>
        public DelegateCommand BatchDeliveryCommand { get; set; }
        /// <summary>
        /// 批量发货类型切换命令
        /// </summary>
        public DelegateCommand DlyTypeChangedCommand { get; set; }
        /// <summary>
        /// 撤销命令
        /// </summary>
        public DelegateCommand<Window> CancelCommand { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // GetShopKey supplies the folder, so each shop keeps its own rc.ini.
            storDir = Path.Combine(ShopLoader.GetShopKey(loginInfo), "rc.ini");
            DeliveryTBV2Result = new ObservableCollection<DeliveryMessage>();
            DeliveryState = "";
            ProcessValue = 0;
            // Logs and shows the number of selected trades. tradeList must not be null at this
            // point.
            WriteInfoLog(string.Format(LookupText(111810), tradeList.Count));
            CounterStatusText = LookupText(107872) + tradeList.Count;
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            // Each call to Init subscribes all three handlers again. A second call on the same
            // instance would run every handler twice per worker event.
            Worker.DoWork += backgroundWorker1_doWork;
            Worker.ProgressChanged += backgroundWorker1_ProgressChanged;
            Worker.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
            // The carrier list is read once here. Carrier changes made after Init are not seen by
            // a batch in this window.
            dlyCorpInfoList = dlyCorpApp.GetAll();
            SetReadOnly(0);
            DlyTypeSelectedIndex = 0;
            LogiTypeSelectedIndex = Zenmetra.Utility.IniAccess.GetInt(this.storDir, "打印", "默认发货类型", 0);
            // Any stored value other than "1" turns retry off.
            RetryIsChecked = Zenmetra.Utility.IniAccess.GetString(this.storDir, "打印", "默认重试", "1") == "1";
        }

        /// <summary>
        /// 设置选项卡
        /// </summary>
        /// <param name="flag"></param>
        private void SetReadOnly(int flag)
        {
            // 0 is the editable state: settings tab shown and batch button enabled. Any other flag
            // shows the results tab and disables the batch button, so the batch cannot be started
            // again while results are displayed.
            if (flag == 0)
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
        #region 业务方法
        /// <summary>
        /// 记录信息日志
        /// </summary>
        private void WriteInfoLog(string message)
        {
            // Wraps every info message in a format string looked up by id before it goes to
            // log4net.
            log.InfoFormat(LookupText(118964), message);
        }

        /// <summary>
        /// 撤销并关闭窗口
        /// </summary>
        private void CancelDelivery(Window window)
        {
            // CancelAsync only sets CancellationPending. The worker checks that flag at the top of
            // each loop pass, so the trade in progress finishes sending before the loop stops.
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
            }
            // The window closes at once, whether or not the worker has actually stopped.
            window.Close();
        }

        /// <summary>
        /// 批量发货
        /// </summary>
        private void BatchDelivery()
        {
            // In dummy mode the batch only starts when the configuration value holds JSON with
            // VirtualDelivery equal to 1. An empty value, JSON that does not deserialize to that
            // flag, or an exception while reading shows the same message and returns before any
            // state changes.
            isDummySend = DlyTypeSelectedIndex == 1;
            if (isDummySend)
            {
                string message = LookupText(119038);
                try
                {
                    string en = AppConfigHelper.ReadConfigValue(LookupText(119076));
                    if (string.IsNullOrWhiteSpace(en))
                    {
                        MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), message);
                        return;
                    }
                    SetParamInfo param = JsonConvert.DeserializeObject<SetParamInfo>(en);
                    if (!(param != null && param.VirtualDelivery == 1))
                    {
                        MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), message);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(LookupText(119106) + ex.Message);
                    MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), message);
                    return;
                }
            }

            // A null or empty selection stops here, before the counters are reset or the tab
            // changes.
            if (tradeList == null || tradeList.Count <= 0)
            {
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), LookupText(111924));
                return;
            }

            OrderStatistics = LookupText(111946) + tradeList.Count + LookupText(111952);
            // These counters are reset per batch, while the static count is not reset here.
            failNum = 0;
            successNum = 0;
            // Stored in a static field, so the send type is read from this instance's selection
            // but is visible to every instance.
            isOnlineSend = LogiTypeSelectedIndex == 0;
            successTradeList.Clear();
            SetReadOnly(1);
            try
            {
                // Runs at most two passes. A pass stops the loop as soon as ValidateSessionKey
                // returns false. Otherwise it clears SessionKey, and on the second pass it logs
                // the shop with a masked value. Any exception here is logged and swallowed, so the
                // batch still starts.
                for (int n = 0; n < 2; n++)
                {
                    if (!SessionSecretValidator.ValidateSessionKey(loginInfo))
                    {
                        break;
                    }
                    loginInfo.SessionKey = string.Empty;
                    bool isonline = loginInfo.IsOnline;
                    if (n == 1)
                    {
                        log.ErrorFormat(LookupText(137562), "****", loginInfo.ShopIdent);
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat(LookupText(137752), ex);
            }

            CancelIsEnabled = true;
            // The shop's region id is resolved once per batch. It is passed as the sending region
            // to every SendRecordV2 call.
            shopRegionId = RegionResolver.ResolveRegionId(loginInfo.ShopState, loginInfo.ShopCity, loginInfo.ShopDistrict);
            // RunWorkerAsync returns immediately, so the rc.ini writes below run while the batch
            // is already in progress. It throws InvalidOperationException if the worker is still
            // busy.
            Worker.RunWorkerAsync();
            Zenmetra.Utility.IniAccess.WriteInt(this.storDir, "打印", "默认发货类型", LogiTypeSelectedIndex);
            // True is stored as "1", which is what Init compares against. False is stored as a
            // looked-up text.
            Zenmetra.Utility.IniAccess.WriteString(this.storDir, "打印", "默认重试", RetryIsChecked ? "1" : LookupText(19572));
        }

        /// <summary>
        /// Runs on a thread-pool thread. It may update trade objects and bound string properties,
        /// but result rows reach the UI only through ReportProgress.
        /// </summary>
        private void backgroundWorker1_doWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // One set of usage-log parameters is built per batch and passed to every API call
                // the loop makes.
                TopUseLogParams logParams = new TopUseLogParams();
                logParams.UserID = loginInfo.SubTaobaoUserNick;
                logParams.UserIP = SyncSession.FetchResponseBody();
                logParams.Ati = TradeSyncService.GetSessionKey();

                for (int i = 0; i < this.tradeList.Count; i++)
                {
                    // Each trade starts as a failure, and only the final success branch sets
                    // IsSuccess. A skip inside the try block therefore shows as a failed row.
                    DeliveryMessage dm = new DeliveryMessage();
                    dm.IsSuccess = false;

                    // Checked once per trade before any work. Breaking here sets e.Cancel and
                    // reports no row for the remaining trades.
                    if ((sender as BackgroundWorker).CancellationPending)
                    {
                        this.WriteInfoLog("手动终止任务");
                        e.Cancel = true;
                        break;
                    }

                    bool flag = false;
                    TradeInfo trade = this.tradeList[i];
                    // A null entry is skipped before the try block, so it produces no result row
                    // and is not counted as a success or a failure.
                    if (trade == null)
                    {
                        continue;
                    }

                    dm.TradeNo = trade.TradeNo;
                    dm.BuyerNick = trade.BuyerIdent ?? "";

                    // Every continue inside this try still runs the finally block, which calls
                    // ReportProgress(i, dm). Each non-null trade therefore yields exactly one row,
                    // carrying the index as the progress value.
                    try
                    {
                        this.DeliveryState = string.Format("正在执行第{0}笔...", dm.TradeNo);
                        UserDlyFormsInfo userDlyForm = null;
                        // Trades from another shop are rejected without any API call.
                        if (trade.ShopId != loginInfo.ShopId)
                        {
                            dm.DeliveryStatus = LookupText(112006);
                            dm.FontForeground = LookupText(29408);
                            dm.Memo = "无权操作";
                            WriteInfoLog(string.Format("第{0}笔非本店铺订单", trade.TradeNo));
                            continue;
                        }
                        DlyCorpInfo dlyCorpInfo = null;
                        // Carrier checks apply only to logistics sends. In dummy mode dlyCorpInfo
                        // and userDlyForm stay null, and the send dispatch below depends on dummy
                        // mode being tested first.
                        if (!isDummySend)
                        {
                            if (string.IsNullOrWhiteSpace(trade.DlyForm))
                            {
                                dm.DeliveryStatus = LookupText(112006);
                                dm.FontForeground = LookupText(29408);
                                dm.Memo = "无发货单,无法匹配物流公司";
                                WriteInfoLog(string.Format("第{0}笔匹配不到物流公司", trade.TradeNo));
                                continue;
                            }
                            userDlyForm = _userDlyFormsApp.GetDlyByName(trade.DlyForm);
                            if (userDlyForm == null)
                            {
                                dm.DeliveryStatus = LookupText(112006);
                                dm.FontForeground = LookupText(29408);
                                dm.Memo = "匹配面单失败，无法匹配物流公司";
                                WriteInfoLog(string.Format("第{0}笔匹配不到发货面单", trade.TradeNo));
                                continue;
                            }
                            // Takes the first carrier whose CorpId matches the form's DlyCorpId.
                            foreach (DlyCorpInfo r in dlyCorpInfoList)
                            {
                                if (r.CorpId == userDlyForm.DlyCorpId)
                                {
                                    dlyCorpInfo = r;
                                    break;
                                }
                            }
                            if (dlyCorpInfo == null)
                            {
                                dm.DeliveryStatus = LookupText(112006);
                                dm.FontForeground = LookupText(29408);
                                dm.Memo = "匹配面单失败，无法匹配物流公司";
                                WriteInfoLog(string.Format("第{0}笔配送方式异常", trade.TradeNo));
                                continue;
                            }
                            if (dlyCorpInfo == null || string.IsNullOrWhiteSpace(dlyCorpInfo.Name))
                            {
                                dm.DeliveryStatus = LookupText(112006);
                                dm.FontForeground = LookupText(29408);
                                dm.Memo = "匹配面单失败，无法匹配物流公司";
                                WriteInfoLog(string.Format("第{0}笔配送方式异常", trade.TradeNo));
                                continue;
                            }
                            // A carrier name already on the trade must equal the form's carrier,
                            // or the trade is rejected. An empty name is filled in from the form.
                            // This change is saved only if the trade later reaches
                            // TradeBll.Update.
                            if (!string.IsNullOrWhiteSpace(trade.DlyCorp))
                            {
                                if (trade.DlyCorp != dlyCorpInfo.Name)
                                {
                                    dm.DeliveryStatus = LookupText(112006);
                                    dm.FontForeground = LookupText(29408);
                                    dm.Memo = "发货单对应物流与配送物流不一致，无法发货";
                                    WriteInfoLog(string.Format("第{0}笔配送方式与面单匹配物流不一致", trade.TradeNo));
                                    continue;
                                }
                            }
                            else
                            {
                                trade.DlyCorp = dlyCorpInfo.Name;
                            }

                            // SendRecord later reads this platform company code from the trade.
                            trade.DlyCorpCode = dlyCorpInfo.TBCode;
                            dm.DlyName = dlyCorpInfo.Name;
                            // A logistics send needs a waybill number. Trades without one are
                            // rejected after the carrier has been matched.
                            if (string.IsNullOrWhiteSpace(trade.DlyBillNo))
                            {
                                dm.DeliveryStatus = LookupText(112006);
                                dm.FontForeground = LookupText(29408);
                                dm.Memo = "匹配面单失败，无法匹配物流公司";
                                WriteInfoLog(string.Format("第{0}笔异常情况", trade.TradeNo));
                                continue;
                            }
                        }

                        // Only the distributor branches fill this in. On the regular trade path it
                        // stays empty when a skipped trade's StateDesc is set.
                        string stateDesc = "";

                        if (loginInfo.IsTBFX)
                        {
                            string msgForCustomer = null;

                            // Distributor trades use one of two queries, chosen by trade type: a
                            // dealer requisition-order query keyed by WuliuId, or a purchase-order
                            // query keyed by BuyerEmail converted to a long.
                            if (LookupText(134552).Equals(trade.Type))
                            {
                                FenxiaoDealerRequisitionorderQueryRequest requisitionorderGetRequest = new FenxiaoDealerRequisitionorderQueryRequest();
                                requisitionorderGetRequest.Fields = LookupText(84654);
                                requisitionorderGetRequest.DealerOrderIds = trade.WuliuId;

                                FenxiaoDealerRequisitionorderQueryResponse requisitionOrderResult = ShopSyncService.SharedStore.ExecuteWithSession<FenxiaoDealerRequisitionorderQueryResponse>(requisitionorderGetRequest, loginInfo.SessionKey, logParams);

                                // On a query error only a log line is written. msgForCustomer
                                // stays null, so the status check below is bypassed and the trade
                                // goes on to be shipped.
                                if (requisitionOrderResult.IsError)
                                {
                                    log.ErrorFormat(LookupText(137866), requisitionOrderResult.ErrCode, requisitionOrderResult.ErrMsg, requisitionOrderResult.SubErrCode, requisitionOrderResult.SubErrMsg);
                                }
                                else
                                {
                                    // Reads the first returned dealer order. Its status drives
                                    // both the state description and the mapped StateInt.
                                    msgForCustomer = requisitionOrderResult.DealerOrders[0].OrderStatus;
                                    stateDesc = DealerOrderSyncJob.GetStatusCode(msgForCustomer);
                                    trade.StateInt = (int)DealerOrderSyncJob.MapTradeStatus(requisitionOrderResult.DealerOrders[0]);
                                }

                                // Two groups of statuses stop the shipment. The first sets
                                // ShipStatus 4. The second sets ShipStatus 3 with ColorMark 203.
                                // Either way State and StateDesc are copied, and the continue
                                // skips TradeBll.Update, so these marks stay only on the in-memory
                                // trade.
                                if (!string.IsNullOrEmpty(msgForCustomer))
                                {
                                    bool sign = false;
                                    if (msgForCustomer == LookupText(134712) || msgForCustomer == LookupText(82882))
                                    {
                                        sign = true;
                                        trade.ShipStatus = 4;
                                        // The arguments are the zero-based index i, the static
                                        // success count and i + 1 - count. Because count is not
                                        // reset per batch, the difference can become negative in
                                        // later batches.
                                        WriteInfoLog(string.Format(LookupText(127322), i, count, (i + 1 - count), tradeList.Count, trade.TradeNo, msgForCustomer));
                                        dm.DeliveryStatus = LookupText(112006);
                                        dm.FontForeground = LookupText(29408);
                                        dm.Memo = LookupText(112936);
                                    }
                                    else if (msgForCustomer == LookupText(82842))
                                    {
                                        sign = true;
                                        trade.ColorMark = 203;
                                        trade.ShipStatus = 3;
                                        WriteInfoLog(string.Format(LookupText(112948), i, count, (i + 1 - count), tradeList.Count, trade.TradeNo, msgForCustomer));
                                        dm.DeliveryStatus = LookupText(112006);
                                        dm.FontForeground = LookupText(29408);
                                        dm.Memo = LookupText(128510);
                                    }

                                    if (sign)
                                    {
                                        trade.State = msgForCustomer;
                                        trade.StateDesc = stateDesc;
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // Convert.ToInt64 returns 0 for a null BuyerEmail and throws on
                                // non-numeric text. The per-trade catch turns that exception into
                                // a failed row.
                                long purchaseOrderId = Convert.ToInt64(trade.BuyerEmail);
                                FenxiaoOrdersGetRequest req = new FenxiaoOrdersGetRequest();
                                req.Fields = LookupText(134764);
                                req.PurchaseOrderId = purchaseOrderId;
                                FenxiaoOrdersGetResponse result = ShopSyncService.SharedStore.ExecuteWithSession<FenxiaoOrdersGetResponse>(req, loginInfo.SessionKey, logParams);
                                // As in the dealer branch, a failed query only logs, and shipping
                                // continues without a status check.
                                if (result.IsError)
                                {
                                    log.Error(LookupText(138040) + result.ErrCode + result.ErrMsg + result.SubErrCode + result.SubErrMsg);
                                }
                                else
                                {
                                    msgForCustomer = result.PurchaseOrders[0].Status;
                                    stateDesc = FenxiaoOrderSyncTask.MapStateDescription(msgForCustomer);
                                    trade.StateInt = (int)FenxiaoOrderSyncTask.MapTradeStatus(result.PurchaseOrders[0]);
                                }

                                if (!string.IsNullOrEmpty(msgForCustomer))
                                {
                                    bool sign = false;
                                    // The purchase-order path treats five statuses as blocking
                                    // with ShipStatus 4 and one status as ShipStatus 3 with
                                    // ColorMark 203.
                                    if (msgForCustomer == LookupText(103162)
                                    || msgForCustomer == LookupText(134898)
                                    || msgForCustomer == LookupText(134968)
                                    || msgForCustomer == LookupText(82882)
                                    || msgForCustomer == LookupText(135024))
                                    {
                                        sign = true;
                                        trade.ShipStatus = 4;
                                        WriteInfoLog(string.Format(LookupText(127322), i, count, (i + 1 - count), tradeList.Count, trade.TradeNo, msgForCustomer));
                                        dm.DeliveryStatus = LookupText(112006);
                                        dm.FontForeground = LookupText(29408);
                                        dm.Memo = LookupText(112936);
                                    }
                                    else if (msgForCustomer == LookupText(82842))
                                    {
                                        sign = true;
                                        trade.ColorMark = 203;
                                        trade.ShipStatus = 3;
                                        WriteInfoLog(string.Format(LookupText(112948), i, count, (i + 1 - count), tradeList.Count, trade.TradeNo, msgForCustomer));
                                        dm.DeliveryStatus = LookupText(112006);
                                        dm.FontForeground = LookupText(29408);
                                        dm.Memo = LookupText(128510);
                                    }

                                    if (sign)
                                    {
                                        trade.State = msgForCustomer;
                                        trade.StateDesc = stateDesc;
                                        continue;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Regular trades are re-read from the platform by trade id. long.Parse
                            // throws on a non-numeric TradeNo, and the per-trade catch records
                            // that as a failure.
                            TradeGetRequest req = new TradeGetRequest();
                            req.Fields = LookupText(135086);
                            req.Tid = long.Parse(trade.TradeNo);
                            TradeGetResponse result = ShopSyncService.SharedStore.ExecuteWithSession<TradeGetResponse>(req, loginInfo.SessionKey, logParams);
                            Top.Api.Domain.Trade tt = null;
                            // Unlike the distributor paths, a failed or empty trade query rejects
                            // the trade, through the else branch at the end of this block.
                            if (!result.IsError && result.Trade != null)
                            {
                                tt = result.Trade;
                            }
                            else
                            {
                                log.ErrorFormat(LookupText(138190), trade.TradeNo, result.ErrCode, result.ErrMsg, result.SubErrCode, result.SubErrMsg);
                            }
                            if (tt != null)
                            {
                                bool sign = false;
                                string msgForCustomer = tt.Status;
                                if (msgForCustomer != null)
                                {
                                    // Three statuses mean the trade can no longer ship and set
                                    // ShipStatus 4. Two others set ShipStatus 3 with ColorMark
                                    // 203. One more sets ShipStatus 3 with its own message.
                                    if (msgForCustomer == LookupText(82882) || msgForCustomer == LookupText(106236) || msgForCustomer == LookupText(103162))
                                    {
                                        sign = true;
                                        trade.ShipStatus = 4;
                                        WriteInfoLog(string.Format(LookupText(112814), i, trade.TradeNo, tt.Status));
                                        dm.DeliveryStatus = LookupText(112006);
                                        dm.FontForeground = LookupText(29408);
                                        dm.Memo = LookupText(112936);
                                    }
                                    else if (msgForCustomer == LookupText(135370) || msgForCustomer == LookupText(82842))
                                    {
                                        sign = true;
                                        trade.ColorMark = 203;
                                        trade.ShipStatus = 3;
                                        WriteInfoLog(string.Format(LookupText(112948), i, count, (i + 1 - count), tradeList.Count, trade.TradeNo, tt.Status));
                                        dm.DeliveryStatus = LookupText(112006);
                                        dm.FontForeground = LookupText(29408);
                                        dm.Memo = LookupText(128510);
                                    }
                                    else if (msgForCustomer == LookupText(103214))
                                    {
                                        sign = true;
                                        trade.ShipStatus = 3;
                                        WriteInfoLog(string.Format(LookupText(113096), i, count, (i + 1 - count), tradeList.Count, trade.TradeNo, tt.Status));
                                        dm.DeliveryStatus = LookupText(112006);
                                        dm.FontForeground = LookupText(29408);
                                        dm.Memo = LookupText(113222);
                                    }
                                }
                                // Runs even when a status above already matched. If the refund
                                // state equals the blocking value, its message replaces any
                                // earlier one on the row.
                                if (this.RefundIsChecked == false)
                                {
                                    string refundStatus = TradeRefundState(tt);
                                    if (refundStatus != null && refundStatus == LookupText(120670))
                                    {
                                        sign = true;
                                        trade.ShipStatus = 3;
                                        WriteInfoLog(string.Format(LookupText(135418), i, count, (i + 1 - count), tradeList.Count, trade.TradeNo, tt.Status));
                                        dm.DeliveryStatus = LookupText(112006);
                                        dm.FontForeground = LookupText(29408);
                                        dm.Memo = LookupText(135542);
                                    }
                                }

                                // For a skipped regular trade, State comes from the platform
                                // status, StateDesc is the empty stateDesc, and StateInt comes
                                // from StatusResolver. The trade is not saved, because the
                                // continue bypasses TradeBll.Update.
                                if (sign)
                                {
                                    trade.State = tt.Status;
                                    trade.StateDesc = stateDesc;
                                    trade.StateInt = (int)StatusResolver.ResolveTradeStatus(tt);
                                    continue;
                                }
                            }
                            else
                            {
                                log.ErrorFormat(LookupText(138314), trade.TradeNo);
                                dm.DeliveryStatus = LookupText(112006);
                                dm.FontForeground = LookupText(29408);
                                dm.Memo = LookupText(114686);
                                continue;
                            }
                        }

                        // These stay 0 in dummy mode. They are filled from the matched form and
                        // carrier only for logistics sends.
                        int mdType = 0;
                        long tbId = 0;
                        if (!isDummySend)
                        {
                            mdType = userDlyForm.MdType;
                            tbId = dlyCorpInfo.TbId;

                            DeliveryState = string.Format("正在传递完整地址面单-{0}", dm.TradeNo);
                            // Queues a trace entry for the trade before the shipment is attempted.
                            TradeSyncWorker.EnqueueTradeTrace(trade, EnumsHelper.TradeTraceStatus.SearchDst);
                        }

                        string outMsg = "";
                        // Dispatch order matters. Dummy mode is tested first because dlyCorpInfo
                        // is null then. Online mode requires a carrier flagged IsOnlineTB and,
                        // with retry on, falls back to a call with forceOnline false. Offline mode
                        // always calls with forceOnline false.
                        if (isDummySend)
                        {
                            flag = SendRecord(trade, false, tbId, mdType, logParams, out outMsg);
                        }
                        else if (isOnlineSend)
                        {
                            if (!dlyCorpInfo.IsOnlineTB)
                            {
                                dm.DeliveryStatus = LookupText(112006);
                                dm.FontForeground = LookupText(29408);
                                dm.Memo = LookupText(135732);
                                WriteInfoLog(string.Format(LookupText(135758), dm.TradeNo));
                                continue;
                            }
                            if (SendRecord(trade, true, tbId, mdType, logParams, out outMsg))
                            {
                                flag = true;
                            }
                            if (!flag && RetryIsChecked)
                            {
                                // The retry replaces outMsg, so a failed row shows the error from
                                // the second attempt. SendRecord still takes its online branch
                                // when the trade type equals the online type text.
                                flag = SendRecord(trade, false, tbId, mdType, logParams, out outMsg);
                            }
                        }
                        else
                        {
                            flag = SendRecord(trade, false, tbId, mdType, logParams, out outMsg);
                        }
                        // Pauses 30 ms after each send attempt, plus another 100 ms after a
                        // failure.
                        Thread.Sleep(30);
                        // On success the trade gets ShipStatus 1, the shipped State and StateDesc
                        // texts and StateInt 3. The static count is incremented and, for logistics
                        // sends, the result is reported once more through SendRecordV2.
                        if (flag)
                        {
                            dm.IsSuccess = true;
                            trade.ShipStatus = 1;
                            trade.State = LookupText(103162);
                            trade.StateDesc = LookupText(127862);
                            trade.StateInt = 3;
                            count++;
                            if (!isDummySend)
                            {
                                SendRecordV2(trade.TradeNo, trade.PayFeeTotal.ToString(LookupText(74830)), SyncSession.GetLocalNow(), Convert.ToInt32(shopRegionId), Convert.ToInt32(trade.RegionId), trade.DlyCorp, default(Zenmetra.Common.Models.SellerType), loginInfo.ShopIdent, mdType, trade.DlyBillNo, loginInfo.ShopAddress, trade.ReceiverAddress);
                            }

                            successTradeList.Add(trade);
                        }
                        else
                        {
                            trade.ShipStatus = 3;
                            trade.ColorMark = 203;
                            Thread.Sleep(100);
                        }

                        // Both outcomes of an actual send attempt are saved here. All earlier
                        // skips bypass this call.
                        TradeBll.Update(trade);
                        if (flag)
                        {
                            dm.DeliveryStatus = LookupText(114824);
                            dm.FontForeground = LookupText(114832);
                            dm.Memo = "";
                        }
                        else
                        {
                            dm.DeliveryStatus = LookupText(112006);
                            dm.FontForeground = LookupText(29408);
                            dm.Memo = outMsg;
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception while handling one trade becomes a failed row with the
                        // exception message, and the loop moves on to the next trade.
                        dm.DeliveryStatus = LookupText(112006);
                        dm.FontForeground = LookupText(29408);
                        dm.Memo = ex.Message;
                        WriteInfoLog(string.Format(LookupText(128712), ex));
                    }
                    finally
                    {
                        (sender as BackgroundWorker).ReportProgress(i, dm);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-trade handling, such as building logParams. The
                // worker then completes normally and the completion handler still runs.
                log.ErrorFormat(LookupText(119240), ex);
            }
        }


        /// <summary>
        /// 订单发货
        /// </summary>
        private bool SendRecord(TradeInfo trade, bool forceOnline, long tbId, int mdType, TopUseLogParams logParams, out string outMsg)
        {
            Stopwatch sendSw = new Stopwatch();
            sendSw.Start();
            // The shipment is reported to SubmitOrderForm before any check, so every attempt is
            // recorded, including ones that fail.
            SendRecordV2(trade.TradeNo, trade.PayFeeTotal.ToString(LookupText(74830)), SyncSession.GetLocalNow(), Convert.ToInt32(shopRegionId), Convert.ToInt32(trade.RegionId), trade.DlyCorp, default(Zenmetra.Common.Models.SellerType), loginInfo.ShopIdent, mdType, trade.DlyBillNo, loginInfo.ShopAddress, trade.ReceiverAddress);
            outMsg = "";

            if (!isDummySend)
            {
                // A logistics send needs a company code. The two remaps below rewrite
                // trade.DlyCorpCode in place, so the rewritten code is what the caller later
                // saves.
                if (string.IsNullOrWhiteSpace(trade.DlyCorpCode))
                {
                    outMsg = LookupText(117592);
                    return false;
                }
                if (trade.DlyCorpCode.Equals(LookupText(117640)))
                {
                    trade.DlyCorpCode = LookupText(29218);
                }
                if (trade.DlyCorpCode.Equals(LookupText(43430)))
                {
                    trade.DlyCorpCode = LookupText(119492);
                }
            }

            string resultStr;
            Top.Api.Domain.Shipping shipping = null;
            bool isSuccess = false;
            bool isReturnSuccess = false;
            try
            {
                if (isDummySend)
                {
                    // Dummy sends use only the trade id, with no waybill or company code.
                    LogisticsDummySendRequest req = new LogisticsDummySendRequest();
                    req.Tid = Convert.ToInt64(trade.TradeNo);
                    LogisticsDummySendResponse response = ShopSyncService.SharedStore.ExecuteWithSession<LogisticsDummySendResponse>(req, loginInfo.SessionKey, logParams);
                    if (response.IsError)
                    {
                        outMsg = string.Format(LookupText(119644), response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg);
                        WriteInfoLog(string.Format(LookupText(119702), trade.TradeNo, outMsg));
                        return false;
                    }
                    shipping = response.Shipping;
                    // A null Shipping would throw here. The catch below then returns false,
                    // because isSuccess is still false.
                    if (shipping.IsSuccess)
                    {
                        // BeginInvoke starts the event send on a thread-pool thread and does not
                        // wait for it. SendRecordToQiMen logs its own exceptions.
                        Action sendAction = () => SendRecordToQiMen(trade);
                        sendAction.BeginInvoke(null, null);
                        WriteInfoLog(string.Format(LookupText(119536), trade.TradeNo));
                    }
                    else
                    {
                        WriteInfoLog(string.Format(LookupText(119590), trade.TradeNo));
                    }
                    return shipping.IsSuccess;
                }

                if (forceOnline || trade.Type == LookupText(119760))
                { //在线
                    LogisticsOnlineSendRequest req = new LogisticsOnlineSendRequest();
                    // Regular shops ship by TradeNo, and distributor shops by the numeric WuliuId.
                    if (!loginInfo.IsTBFX)
                    {
                        req.Tid = Convert.ToInt64(trade.TradeNo);
                    }
                    else
                    {
                        long wuliuId;
                        long.TryParse(trade.WuliuId, out wuliuId);
                        // In this online branch an unparsable or zero WuliuId only sets outMsg and
                        // logs. The request is still sent with Tid 0. The offline branch returns
                        // false in the same case.
                        if (wuliuId == 0)
                        {
                            outMsg = string.Format(LookupText(119770), trade.WuliuId);
                            WriteInfoLog(string.Format(LookupText(119822), trade.TradeNo, trade.WuliuId));
                        }
                        req.Tid = wuliuId;
                    }
                    req.OutSid = trade.DlyBillNo;
                    // One company code is swapped for another on the request only. The trade keeps
                    // its own code.
                    req.CompanyCode = trade.DlyCorpCode.Equals(LookupText(43550)) ? LookupText(29250) : trade.DlyCorpCode;
                    WriteInfoLog(string.Format(LookupText(119902), req.Tid, req.OutSid, req.CompanyCode));
                    LogisticsOnlineSendResponse response = ShopSyncService.SharedStore.ExecuteWithSession<LogisticsOnlineSendResponse>(req, loginInfo.SessionKey, logParams);
                    if (response.IsError)
                    {
                        // A sub-error code containing a specific text gets a fixed explanation in
                        // the log. outMsg always comes from GetErrorMessage.
                        if ((response.SubErrCode ?? "").Contains(LookupText(120128)))
                        {
                            resultStr = string.Format(LookupText(120208), trade.TradeNo, LookupText(120270));
                        }
                        else
                        {
                            resultStr = string.Format(LookupText(120074), GetErrorMessage(response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg));
                        }
                        WriteInfoLog(resultStr);
                        outMsg = GetErrorMessage(response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg);
                        return false;
                    }

                    shipping = response.Shipping;
                    isSuccess = shipping.IsSuccess;
                    // A response with no error but IsSuccess false returns false and leaves outMsg
                    // empty. The result row then has an empty memo.
                    if (!isSuccess)
                    {
                        WriteInfoLog(string.Format(LookupText(120074), trade.TradeNo));
                        return isSuccess;
                    }

                    Action sendAction = () => SendRecordToQiMen(trade);
                    sendAction.BeginInvoke(null, null);
                    // Uses the platform's creation time when one is given, parsed with the current
                    // culture, and the local time otherwise. If the parse throws after IsSuccess
                    // was read as true, the catch returns true, with outMsg holding the exception
                    // text.
                    trade.ConsignTime = string.IsNullOrEmpty(shipping.Created) ? DateTime.Now : DateTime.Parse(shipping.Created);
                    // On an online success the shipment is reported a second time in this method,
                    // now after ConsignTime has been set.
                    SendRecordV2(trade.TradeNo, trade.PayFeeTotal.ToString(LookupText(74830)), SyncSession.GetLocalNow(), Convert.ToInt32(shopRegionId), Convert.ToInt32(trade.RegionId), trade.DlyCorp, default(Zenmetra.Common.Models.SellerType), loginInfo.ShopIdent, mdType, trade.DlyBillNo, loginInfo.ShopAddress, trade.ReceiverAddress);
                    sendSw.Stop();
                    WriteInfoLog(string.Format(LookupText(138414), trade.TradeNo, trade.DlyBillNo, sendSw.ElapsedMilliseconds, req.CompanyCode));
                    isReturnSuccess = isSuccess;
                }
                else
                { //离线
                    // Mirrors the online branch, except that a missing WuliuId returns false with
                    // a fixed message before any request is sent.
                    LogisticsOfflineSendRequest req = new LogisticsOfflineSendRequest();
                    if (!loginInfo.IsTBFX)
                    {
                        req.Tid = Convert.ToInt64(trade.TradeNo);
                    }
                    else
                    {
                        long wuliuId;
                        long.TryParse(trade.WuliuId, out wuliuId);
                        if (wuliuId == 0)
                        {
                            resultStr = string.Format(LookupText(119822), trade.TradeNo, trade.WuliuId);
                            WriteInfoLog(resultStr);
                            outMsg = LookupText(120344);
                            return false;
                        }
                        req.Tid = wuliuId;
                    }
                    req.OutSid = trade.DlyBillNo;
                    req.CompanyCode = trade.DlyCorpCode.Equals(LookupText(43550)) ? LookupText(29250) : trade.DlyCorpCode;

                    LogisticsOfflineSendResponse response = ShopSyncService.SharedStore.ExecuteWithSession<LogisticsOfflineSendResponse>(req, loginInfo.SessionKey, logParams);
                    if (response.IsError)
                    {
                        // Uses the same sub-error test as the online branch, but with a different
                        // log format that includes the trade number.
                        if ((response.SubErrCode ?? "").Contains(LookupText(120128)))
                        {
                            resultStr = string.Format(LookupText(120556), trade.TradeNo, LookupText(120270));
                        }
                        else
                        {
                            resultStr = string.Format(LookupText(120556), trade.TradeNo, GetErrorMessage(response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg));
                        }
                        WriteInfoLog(resultStr);
                        outMsg = GetErrorMessage(response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg);
                        return false;
                    }

                    shipping = response.Shipping;
                    isSuccess = shipping.IsSuccess;
                    if (!isSuccess)
                    {
                        WriteInfoLog(string.Format(LookupText(120074), trade.TradeNo));
                        return isSuccess;
                    }

                    Action sendAction = () => SendRecordToQiMen(trade);
                    sendAction.BeginInvoke(null, null);
                    trade.ConsignTime = string.IsNullOrEmpty(shipping.Created) ? DateTime.Now : DateTime.Parse(shipping.Created);
                    sendSw.Stop();
                    WriteInfoLog(string.Format(LookupText(138414), trade.TradeNo, trade.DlyBillNo, sendSw.ElapsedMilliseconds, req.CompanyCode));
                    isReturnSuccess = isSuccess;
                }
            }
            catch (Exception ex)
            {
                resultStr = string.Format(LookupText(120622), trade.TradeNo, ex.Message);
                WriteInfoLog(resultStr);

                outMsg = string.Format(LookupText(115352), ex.Message);
                isReturnSuccess = isSuccess;
            }
            return isReturnSuccess;
        }

        /// <summary>
        /// 向奇门传递发货信息
        /// </summary>
        private void SendRecordToQiMen(TradeInfo trade)
        {
            // Stays 0 when the formatted creation time does not parse as a number. The event is
            // then sent with a zero time.
            long createTime = 0;
            try
            {
                DateTime created = trade.CreateTime;
                long.TryParse(created.ToString(LookupText(332222)), out createTime);
                // Sends the consign event with the current session key. Because this runs
                // asynchronously after the send, the key is read at whatever moment the
                // thread-pool work actually executes.
                TradeSyncWorker.SendEventProduce(QiMenStatus.Consign, trade.TradeNo, default(QiMenPlatform), createTime, trade.BuyerIdent, loginInfo.SessionKey);
            }
            catch (Exception ex)
            {
                log.ErrorFormat(LookupText(332240), ex);
            }
        }


        /// <summary>
        /// Returns the first order refund status that matches one of four looked-up values,
        /// scanning the orders in order. It returns an empty string when there are no orders or
        /// none match. Callers compare the result against a single blocking value only.
        /// </summary>
        private string TradeRefundState(Top.Api.Domain.Trade trade)
        {
            string state = "";
            if (trade != null && trade.Orders != null && trade.Orders.Count > 0)
            {
                foreach (var o in trade.Orders)
                {
                    if (o.RefundStatus.Equals(LookupText(120670)))
                    {
                        state = LookupText(120670);
                        break;
                    }
                    else if (o.RefundStatus.Equals(LookupText(120708)))
                    {
                        state = LookupText(120708);
                        break;
                    }
                    else if (o.RefundStatus.Equals(LookupText(120750)))
                    {
                        state = LookupText(120750);
                        break;
                    }
                    else if (o.RefundStatus.Equals(LookupText(120766)))
                    {
                        state = LookupText(120766);
                        break;
                    }
                }
            }
            return state;
        }


        /// <summary>
        /// 子错误码对应的提示信息
        /// </summary>
        private static Dictionary<string, string> SubErrorMessages
        {
            // Built on first access and kept for the life of the process. The initial capacity of
            // 35 equals the number of entries, and several codes share one message. The collection
            // initializer throws ArgumentException if two looked-up codes are equal.
            get
            {
                if (subErrorMessages == null)
                {
                    subErrorMessages = new Dictionary<string, string>(35)
                    {
                        { LookupText(120784), LookupText(123584) },
                        { LookupText(120866), LookupText(123726) },
                        { LookupText(120948), LookupText(123856) },
                        { LookupText(121030), LookupText(124086) },
                        { LookupText(121112), LookupText(124218) },
                        { LookupText(121194), LookupText(124320) },
                        { LookupText(121276), LookupText(124472) },
                        { LookupText(121322), LookupText(124524) },
                        { LookupText(121404), LookupText(124606) },
                        { LookupText(121488), LookupText(124734) },
                        { LookupText(121570), LookupText(124790) },
                        { LookupText(121652), LookupText(124836) },
                        { LookupText(121734), LookupText(124892) },
                        { LookupText(121816), LookupText(125038) },
                        { LookupText(121898), LookupText(125236) },
                        { LookupText(121980), LookupText(123584) },
                        { LookupText(122060), LookupText(123726) },
                        { LookupText(122140), LookupText(123856) },
                        { LookupText(122220), LookupText(124086) },
                        { LookupText(122300), LookupText(124218) },
                        { LookupText(122380), LookupText(124320) },
                        { LookupText(122460), LookupText(124606) },
                        { LookupText(122542), LookupText(124524) },
                        { LookupText(122622), LookupText(125442) },
                        { LookupText(122702), LookupText(125490) },
                        { LookupText(122782), LookupText(125620) },
                        { LookupText(122862), LookupText(125674) },
                        { LookupText(122942), LookupText(125730) },
                        { LookupText(123022), LookupText(125876) },
                        { LookupText(123102), LookupText(126018) },
                        { LookupText(123182), LookupText(126206) },
                        { LookupText(123264), LookupText(125038) },
                        { LookupText(123344), LookupText(126352) },
                        { LookupText(123424), LookupText(126426) },
                        { LookupText(123500), LookupText(126478) }
                    };
                }
                return subErrorMessages;
            }
        }

        /// <summary>
        /// 接口错误信息
        /// </summary>
        private string GetErrorMessage(string errCode, string errMsg, string subErrCode, string subErrMsg)
        {
            // Looks up a friendly message by sub-error code. An empty code or an unknown code
            // falls back to a formatted string containing all four error parts.
            string result;
            if (string.IsNullOrWhiteSpace(subErrCode) || !SubErrorMessages.TryGetValue(subErrCode, out result))
            {
                result = string.Format(LookupText(81108), errCode, errMsg, subErrCode, subErrMsg);
            }
            return result;
        }


        /// <summary>
        /// 发货结果录入
        /// </summary>
        public static void SendRecordV2(string tid, string totalFee, System.DateTime sendTime, int sendRegion, int recRegion, string dlyCorp, Zenmetra.Common.Models.SellerType shopType, string shopIdent, int mdType, string dlyCode, string sendAddress, string recAddress)
        {
            // Passes appKey and tbId as 0 whatever the caller has. Exceptions are logged and
            // swallowed, so reporting never changes whether a shipment counts as successful.
            try
            {
                long appKey = 0L;
                long tbId = 0L;
                ZenmetraApiService.SubmitOrderForm(tid, totalFee, sendTime, sendRegion, recRegion, dlyCorp, shopType, shopIdent, appKey, tbId, mdType, dlyCode, sendAddress, recAddress);
            }
            catch (Exception ex)
            {
                log.ErrorFormat(LookupText(126504), ex);
            }
        }


        /// <summary>
        /// 后台工作完成情况记录
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after the loop ends, whether it finished, broke on
            // cancellation or hit the outer catch. It sets the final state without reading e.Error
            // or e.Cancelled.
            IsProcessing = false;
            ProcessValue = 100;
            DeliveryState = "发货已完毕请手动关闭！";
            CancelIsEnabled = false;
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // e.ProgressPercentage holds the zero-based trade index, not a percentage.
            DeliveryMessage item = e.UserState as DeliveryMessage;
            // Index 0 leaves the bar unchanged. Otherwise (index + 1) * 100 / Count gives the
            // share done. With 4 trades, index 1 gives 50 and index 3 gives 100.
            if (e.ProgressPercentage > 0)
            {
                ProcessValue = (e.ProgressPercentage + 1) * 100 / tradeList.Count;
            }
            // Newest rows go to the top of the list. This handler runs on the UI thread, so the
            // bound collection and the counters are changed only there.
            DeliveryTBV2Result.Insert(0, item);
            if (item.IsSuccess)
            {
                successNum++;
            }
            else
            {
                failNum++;
            }

            // Shows the total, success and failure counts after every row. Rows not reported, such
            // as null trades or trades after a cancellation, leave the total higher than success
            // plus failure.
            OrderStatistics = string.Format(LookupText(114986), tradeList.Count, successNum, failNum);
        }
        #endregion

        /// <summary>
        /// 删除订单对应的面单号
        /// </summary>
        private void RemoveBillNo(TradeInfo info)
        {
            // Deletes the waybill-number record for the trade. Any exception is swallowed, so a
            // failed delete is silent.
            try
            {
                _dzmdDlyBillNoApp.Delete(info.DlyBillNo);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Resolves a numeric text id to a string through Resources2.ResourceLookup.GetString2. Log
        /// formats, status codes, API field lists and user messages in this class all come from
        /// here.
        /// </summary>
        private static string LookupText(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
