/*
 * Runs a batch shipping job for the trades in tradeList and shows a result line for each trade.
 * Init must run after tradeList and loginInfo are set. It prepares the result list, hooks up the
 * BackgroundWorker events and restores the saved options from an INI file. BatchDelivery checks
 * the virtual-delivery setting, stores the chosen options and starts the worker. bgWorker_DoWork
 * checks each trade locally and then against its remote status through the shared Top gateway
 * client, and calls SendTrade for the trades that pass. Each outcome goes through ReportProgress
 * to bgWorker_ProgressChanged on the calling thread. The static fields sendSuccess, useOnlineSend
 * and successCount are shared by every instance of the class.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using static Zenmetra.ViewModels.EnumsHelper;
using Zenmetra.Utility;
using Top.Api.Request;
using Top.Api.Response;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using AppState;
using Clock;
using ConfigAccess;
using DealerOrderSync;
using Dialogs;
using FenxiaoOrderSync;
using Gateway;
using LoginSupport;
using ObjectUtils;
using PddServices;
using RegionLookup;
using Resources2;
using TradeTraceQueue;
using TradeSync4;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// View model for a delivery window whose two tabs are switched by BatchDeliveryResullFrm: the
    /// options tab comes before a run and the results tab shows during and after it.
    /// </summary>
    public class JDDeliveryTBV2ViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Path of the per-shop INI file, built in Init from the shop key. Init reads the logistics
        /// type and retry flag from it, and BatchDelivery writes them back after starting a run.
        /// </summary>
        private string mdCodeFilePath;
        /// <summary>
        /// Shared log4net logger; the Log helper below writes every message through it at error
        /// level inside a bracketed prefix.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(DeliveryTBV2ViewModel));
        /// <summary>
        /// Courier companies loaded once in Init; bgWorker_DoWork searches it for the entry whose
        /// CorpId equals the template's DlyCorpId, so courier changes made after Init are not seen
        /// by this instance.
        /// </summary>
        private List<DlyCorpInfo> dlyCorpList = new List<DlyCorpInfo>();
        /// <summary>
        /// Static business-layer objects, created once and used by every instance; tradeBLL
        /// persists each trade that reaches the send step.
        /// </summary>
        private static readonly Zenmetra.BLL.Trade tradeBLL = new Zenmetra.BLL.Trade();
        private static readonly DzmdDlyBillNo dzmddlybillnoBLL = new DzmdDlyBillNo();
        private static readonly UserDlyForms userDlyFormsBLL = new UserDlyForms();
        /// <summary>
        /// Static list of trades sent successfully; BatchDelivery clears it before each run and
        /// bgWorker_DoWork adds every trade whose send returned true.
        /// </summary>
        private static List<TradeInfo> sendSuccess = new List<TradeInfo>();
        private bool isSetState2Xiugai = false;
        /// <summary>
        /// Holds the region id that BatchDelivery resolves from the shop's state, city and
        /// district; it is passed to SendRecordV2 as the sending region after Convert.ToInt32.
        /// </summary>
        private long printTime = 0;
        /// <summary>
        /// Backing field for BgWorker, which creates the worker the first time it is read.
        /// </summary>
        private BackgroundWorker _bgWorker;
        /// <summary>
        /// True when LogiTypeSelectedIndex was 0 when the run started; read on the worker thread to
        /// choose the online send path.
        /// </summary>
        private static bool useOnlineSend;
        /// <summary>
        /// Static count of successful sends, also used in log lines where i + 1 - successCount
        /// gives the number not sent so far; for example, at i = 4 with 3 successes the logged
        /// failure count is 2.
        /// </summary>
        private static int successCount;
        public int tabControlSelectedIndex;
        private int dlyTypeSelectedIndex;
        private int logiTypeSelectedIndex;
        private bool _retryIsChecked;
        private bool sendMessageIsChecked;
        private bool _refundIsChecked;
        private int processValue;
        private string counterStatusText;
        private bool _batchDeliveryIsEnabled;
        /// <summary>
        /// Result lines for the grid, newest first; created in Init and filled only by
        /// bgWorker_ProgressChanged.
        /// </summary>
        private ObservableCollection<DeliveryMessage> _DeliveryTBV2Result;
        private string deliveryState;
        private bool _isCancelEnabled;
        private bool _isProcessing;
        private List<TradeInfo> _tradeList;
        private LoginInfo _loginInfo;
        private DeliveryType _dlyType;
        private DelegateCommand _batchDeliveryCommand;
        private DelegateCommand _dlyTypeChangedCommand;
        private DelegateCommand<Window> _cancelCommand;

        /// <summary>
        /// Pairs of resource ids used by GetErrorText: the text for column 0 is compared with a
        /// sub-error code, and the text for column 1 is the message returned. Some column-1 ids,
        /// such as 123584, appear in more than one row, so several codes share one message.
        /// </summary>
        private static readonly int[,] SubErrorTexts =
        {
            { 120784, 123584 }, { 120866, 123726 }, { 120948, 123856 }, { 121030, 124086 }, { 121112, 124218 },
            { 121194, 124320 }, { 121276, 124472 }, { 121322, 124524 }, { 121404, 124606 }, { 121488, 124734 },
            { 121570, 124790 }, { 121652, 124836 }, { 121734, 124892 }, { 121816, 125038 }, { 121898, 125236 },
            { 121980, 123584 }, { 122060, 123726 }, { 122140, 123856 }, { 122220, 124086 }, { 122300, 124218 },
            { 122380, 124320 }, { 122460, 124606 }, { 122542, 124524 }, { 122622, 125442 }, { 122702, 125490 },
            { 122782, 125620 }, { 122862, 125674 }, { 122942, 125730 }, { 123022, 125876 }, { 123102, 126018 },
            { 123182, 126206 }, { 123264, 125038 }, { 123344, 126352 }, { 123424, 126426 }, { 123500, 126478 }
        };

        /// <summary>
        /// The single worker of this view model. Init must attach its handlers and flags before
        /// BatchDelivery calls RunWorkerAsync.
        /// </summary>
        private BackgroundWorker BgWorker
        {
            get
            {
                // Lazy creation: the first read stores a new BackgroundWorker, and later reads
                // return the same instance.
                return this._bgWorker ?? (this._bgWorker = new BackgroundWorker());
            }
            set
            {
                this._bgWorker = value;
            }
        }

        #region 弹窗
        /// <summary>
        /// Plain property with no change notification; bgWorker_RunWorkerCompleted clears it at the
        /// end of a run.
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                return this._isProcessing;
            }
            set
            {
                this._isProcessing = value;
            }
        }
        #endregion

        #region 绑定属性
        /// <summary>
        /// Trades to ship. Init reads Count, bgWorker_DoWork walks it by index, and
        /// bgWorker_ProgressChanged divides by Count, so it must be set and non-empty before Init
        /// and the run.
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
        /// Session and shop data. Init uses it for the INI path, and the worker uses ShopId,
        /// IsTBFX, SessionKey and the shop address fields for every trade.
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
        /// Tab index: 0 is the options tab and 1 the results tab. The equality check means setting
        /// the same value raises no PropertyChanged.
        /// </summary>
        public int TabControlSelectedIndex
        {
            get { return this.tabControlSelectedIndex; }
            set
            {
                if (value == this.tabControlSelectedIndex)
                {
                    return;
                }

                this.tabControlSelectedIndex = value;
                this.RaisePropertyChanged("TabControlSelectedIndex");
            }
        }

        /// <summary>
        /// Index 1 selects dummy sending: BatchDelivery then requires the VirtualDelivery setting,
        /// and SendTrade uses only the dummy send request. Init resets it to 0 each time.
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            get
            {
                return this.dlyTypeSelectedIndex;
            }
            set
            {
                if (value == this.dlyTypeSelectedIndex)
                {
                    return;
                }
                this.dlyTypeSelectedIndex = value;
                this.RaisePropertyChanged("DlyTypeSelectedIndex");
            }
        }

        /// <summary>
        /// Logistics type; 0 means online sending, read once into useOnlineSend at the start of a
        /// run. The value is stored in and restored from the INI file.
        /// </summary>
        public int LogiTypeSelectedIndex
        {
            get
            {
                return this.logiTypeSelectedIndex;
            }
            set
            {
                if (value != this.logiTypeSelectedIndex)
                {
                    this.logiTypeSelectedIndex = value;
                    this.RaisePropertyChanged("LogiTypeSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 是否重试
        /// </summary>
        public bool RetryIsChecked
        {
            // After a failed online send, true makes bgWorker_DoWork call SendTrade once more with
            // isOnline false. BatchDelivery stores the flag as one of two resource texts, and Init
            // restores it as true only when the stored text equals the first of them.
            get
            {
                return this._retryIsChecked;
            }
            set
            {
                if (value == this._retryIsChecked)
                {
                    return;
                }
                this._retryIsChecked = value;
                this.RaisePropertyChanged("RetryIsChecked");
            }
        }

        public bool SendMessageIsChecked
        {
            get
            {
                return this.sendMessageIsChecked;
            }
            set
            {
                if (value == this.sendMessageIsChecked)
                {
                    return;
                }
                this.sendMessageIsChecked = value;
                this.RaisePropertyChanged("SendMessageIsChecked");
            }
        }
        /// <summary>
        /// 退款订单进行发货
        /// </summary>
        public bool RefundIsChecked
        {
            // When false, the non-TBFX path checks each trade's orders with GetRefundStatus and
            // skips trades whose refund status equals resource text 120670. When true, that check
            // is bypassed.
            get
            {
                return this._refundIsChecked;
            }
            set
            {
                if (value != this._refundIsChecked)
                {
                    this._refundIsChecked = value;
                    this.RaisePropertyChanged("RefundIsChecked");
                }
            }
        }

        /// <summary>
        /// 进度值
        /// </summary>
        public int ProcessValue
        {
            // Progress in percent, driven by bgWorker_ProgressChanged and set to 100 when the
            // worker completes.
            get
            {
                return this.processValue;
            }
            set
            {
                if (value == this.processValue)
                {
                    return;
                }
                this.processValue = value;
                this.RaisePropertyChanged("ProcessValue");
            }
        }

        /// <summary>
        /// 消息
        /// </summary>
        public string CounterStatusText
        {
            // Set once in Init to the number of selected trades.
            get { return this.counterStatusText; }
            set
            {
                if (value != this.counterStatusText)
                {
                    this.counterStatusText = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }
        /// <summary>
        /// 启用批量发货
        /// </summary>
        public bool BatchDeliveryIsEnabled
        {
            // True only while the options tab is shown, so the batch button cannot start a second
            // run from the results tab.
            get
            {
                return this._batchDeliveryIsEnabled;
            }
            set
            {
                if (value != this._batchDeliveryIsEnabled)
                {
                    this._batchDeliveryIsEnabled = value;
                    this.RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }

        /// <summary>
        /// 发货订单结果
        /// </summary>
        public ObservableCollection<DeliveryMessage> DeliveryTBV2Result
        {
            get { return this._DeliveryTBV2Result; }
            set
            {
                if (this._DeliveryTBV2Result != value)
                {
                    this._DeliveryTBV2Result = value;
                    this.RaisePropertyChanged("DeliveryTBV2Result");
                }
            }
        }
        /// <summary>
        /// 窗口状态
        /// </summary>
        public string DeliveryState
        {
            // Status line that the worker updates with the trade being checked or sent, and that
            // completion replaces with a final text.
            get { return this.deliveryState; }
            set
            {
                if (value != this.deliveryState)
                {
                    this.deliveryState = value;
                    this.RaisePropertyChanged("DeliveryState");
                }
            }
        }
        /// <summary>
        /// 撤销按钮状态
        /// </summary>
        public bool CancelIsEnabled
        {
            // Set true when a run starts and false when the worker completes.
            get
            {
                return this._isCancelEnabled;
            }
            set
            {
                if (value != this._isCancelEnabled)
                {
                    this._isCancelEnabled = value;
                    this.RaisePropertyChanged("CancelIsEnabled");
                }
            }
        }

        public DelegateCommand BatchDeliveryCommand
        {
            get
            {
                return this._batchDeliveryCommand;
            }
            set
            {
                this._batchDeliveryCommand = value;
            }
        }

        public DelegateCommand DlyTypeChangedCommand
        {
            get
            {
                return this._dlyTypeChangedCommand;
            }
            set
            {
                this._dlyTypeChangedCommand = value;
            }
        }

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
        #region init
        /// <summary>
        /// Prepares the window for one run. The result list is created before the worker can
        /// report, and the handlers are attached before BatchDelivery starts it. Call Init once per
        /// instance, since each call attaches the three handlers to the same worker again.
        /// </summary>
        public void Init()
        {
            // The INI file sits under the folder named by the shop key, so each shop keeps its own
            // saved options.
            this.mdCodeFilePath = Path.Combine(ShopLoader.GetShopKey(loginInfo), GetResourceText(107834));

            #region 消息记录
            this.DeliveryTBV2Result = new ObservableCollection<DeliveryMessage>();
            #endregion

            #region 发货状态
            this.DeliveryState = "等待批量发货";
            #endregion

            #region 进度
            this.ProcessValue = 0;
            #endregion

            this.Log(string.Format(GetResourceText(111810), this.tradeList.Count));

            this.CounterStatusText = "共选择订单" + this.tradeList.Count;

            // Progress reporting must be on, because bgWorker_DoWork sends every result line
            // through ReportProgress.
            this.BgWorker.WorkerReportsProgress = true;

            // Cancellation support lets Win_Closing call CancelAsync while a run is busy.
            this.BgWorker.WorkerSupportsCancellation = true;

            this.BgWorker.DoWork += new DoWorkEventHandler(this.bgWorker_DoWork);

            this.BgWorker.ProgressChanged += new ProgressChangedEventHandler(this.bgWorker_ProgressChanged);

            this.BgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bgWorker_RunWorkerCompleted);

            // Courier list loaded here once and searched for each trade in bgWorker_DoWork.
            this.dlyCorpList = new Zenmetra.BLL.DlyCorp().GetAll();

            // Starts on the options tab with the batch button enabled.
            this.BatchDeliveryResullFrm(0);

            #region 获取配置信息
            DlyTypeSelectedIndex = 0;
            // Restores the logistics type, defaulting to 0 (online) when the INI file has no
            // value.
            LogiTypeSelectedIndex = IniAccess.GetInt(mdCodeFilePath, GetResourceText(118880), GetResourceText(118900), 0);
            // The default passed in equals the text it is compared to, so with no stored value
            // retry starts checked.
            RetryIsChecked = IniAccess.GetString(mdCodeFilePath, GetResourceText(118880), GetResourceText(118934), GetResourceText(20740)) == GetResourceText(20740);
            #endregion
        }
        /// <summary>
        /// 0 shows the options tab and enables the batch button. Any other number shows the results
        /// tab and disables it. Nothing in the shown code switches back to 0 after a run.
        /// </summary>
        private void BatchDeliveryResullFrm(int num)
        {
            if (num == 0)
            {
                this.TabControlSelectedIndex = 0;
                this.BatchDeliveryIsEnabled = true;
            }
            else
            {
                this.TabControlSelectedIndex = 1;
                this.BatchDeliveryIsEnabled = false;
            }
        }
        #endregion
        #region log
        /// <summary>
        /// Every message is written at error level with the same bracketed prefix, so progress
        /// notes appear among real errors in the log.
        /// </summary>
        private void Log(string message)
        {
            log.ErrorFormat("[金蝶虚拟（定制）{0}]", message);
        }
        #endregion
        #region Block CloseButton
        /// <summary>
        /// An idle worker lets the window close at once. A busy one gets a cancellation request and
        /// the window closes without waiting. The worker checks the request only at the start of
        /// each loop pass, so the trade in progress still finishes.
        /// </summary>
        private void Win_Closing(Window win)
        {
            if (!this.BgWorker.IsBusy)
            {
                win.Close();
                return;
            }
            this.BgWorker.CancelAsync();
            win.Close();
        }
        #endregion
        #region 批量发货
        /// <summary>
        /// Starts a run: it validates virtual mode if chosen, sets the run flags, switches to the
        /// results tab, starts the worker and then saves the options.
        /// </summary>
        private void BatchDelivery()
        {
            // Virtual (dummy) sending needs the SET_PARAM config value as JSON with
            // VirtualDelivery equal to 1. A blank value, a null result, any other number or a
            // parse error shows the same message and returns without starting.
            if (DlyTypeSelectedIndex == 1)
            {
                string message = "打单模板不存在!";
                try
                {
                    string setSetting = AppConfigHelper.ReadConfigValue("SET_PARAM");
                    if (string.IsNullOrWhiteSpace(setSetting))
                    {
                        MessageBoxHelper.ShowMessage(MainWindow.GetCurrentWindow(), message);
                        return;
                    }
                    // A JSON text of "null" gives a null t, which the next line treats as not
                    // virtual.
                    SetParamInfo t = JsonConvert.DeserializeObject<SetParamInfo>(setSetting);
                    bool virtualDelivery = t != null && t.VirtualDelivery == 1;
                    if (!virtualDelivery)
                    {
                        MessageBoxHelper.ShowMessage(MainWindow.GetCurrentWindow(), message);
                        return;
                    }
                }
                catch (Exception exce)
                {
                    log.Error("[OtherDlyFrm执行xml解析异常：" + exce.Message);
                    MessageBoxHelper.ShowMessage(MainWindow.GetCurrentWindow(), message);
                    return;
                }
            }

            // Read once per run, so changing the logistics type during a run has no effect until
            // the next one.
            useOnlineSend = LogiTypeSelectedIndex == 0;
            // The static success list is emptied before each run.
            sendSuccess.Clear();
            // Switching to tab 1 also disables the batch button, which keeps a second
            // RunWorkerAsync on a busy worker from being started from the UI.
            BatchDeliveryResullFrm(1);
            CancelIsEnabled = true;
            // The sender region id is resolved once per run and used for every trade's send
            // record.
            printTime = RegionResolver.ResolveRegionId(loginInfo.ShopState, loginInfo.ShopCity, loginInfo.ShopDistrict);
            // The worker starts before the options are written; the two writes below store the
            // choices that Init restores next time.
            this.BgWorker.RunWorkerAsync();
            IniAccess.WriteInt(mdCodeFilePath, GetResourceText(118880), GetResourceText(118900), LogiTypeSelectedIndex);
            // The retry flag is stored as one of two resource texts; Init treats only the first as
            // true.
            IniAccess.WriteString(mdCodeFilePath, GetResourceText(118880), GetResourceText(118934), RetryIsChecked ? GetResourceText(20740) : GetResourceText(19572));//是否重试
        }
        #endregion
        #region 发货
        /// <summary>
        /// Runs on the worker thread. Each trade passes ownership, template, courier, bill number
        /// and remote status checks. A trade that fails any check gets a "等待发货" line and is
        /// skipped. Trades that pass are sent with SendTrade, updated and saved. Every non-null
        /// trade yields exactly one result line through the finally block, even when it is skipped
        /// with continue or fails with an exception.
        /// </summary>
        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // API-call log parameters are built once and reused for every request in the run.
                TopUseLogParams useLogParams = new TopUseLogParams();
                useLogParams.UserID = loginInfo.SubTaobaoUserNick;
                useLogParams.UserIP = SyncSession.FetchResponseBody();
                useLogParams.Ati = TradeSyncService.GetSessionKey();
                TradeInfo tradeInfo;
                DeliveryMessage deliveryMessage;
                // Indexes i are positions in tradeList and become the progress value passed to
                // ReportProgress.
                for (int i = 0; i < tradeList.Count; i++)
                {
                    // Cancellation is seen only here, between trades. It sets e.Cancel and
                    // returns, and the completed handler still runs.
                    if (this.BgWorker.CancellationPending)
                    {
                        this.Log("批量发货被取消");
                        e.Cancel = true;
                        return;
                    }
                    bool isSend = false;
                    tradeInfo = tradeList[i];
                    // Null entries are skipped before the try, so they produce no result line and
                    // the result list can be shorter than tradeList.
                    if (tradeInfo == null) continue;
                    deliveryMessage = new DeliveryMessage();
                    deliveryMessage.TradeNo = tradeInfo.TradeNo;
                    deliveryMessage.BuyerNick = tradeInfo.BuyerIdent ?? "";
                    // The finally block runs on every continue inside this try, which is how
                    // skipped trades still report their line.
                    try
                    {
                        try
                        {
                            DeliveryState = string.Format(GetResourceText(111980), deliveryMessage.TradeNo);
                            UserDlyFormsInfo userDlyForm = null;

                            // Trades from another shop are not sent, and nothing is saved for
                            // them.
                            if (tradeInfo.ShopId != loginInfo.ShopId)
                            {
                                //非自有
                                deliveryMessage.DeliveryStatus = "等待发货";
                                deliveryMessage.FontForeground = "#FF000000";
                                deliveryMessage.Memo = "非自有店铺,无法进行自有物流发货";
                                Log(string.Format("非自有店铺{0}不发货！", tradeInfo.TradeNo));
                                continue;
                            }
                            // A shipping template name is required; it is looked up by name on the
                            // next step.
                            if (string.IsNullOrWhiteSpace(tradeInfo.DlyForm))
                            {
                                //自有快递公司订单未配置发货模板
                                deliveryMessage.DeliveryStatus = "等待发货";
                                deliveryMessage.FontForeground = "#FF000000";
                                deliveryMessage.Memo = "该订单自有物流无发货模板，无法进行自有物流发货";
                                Log(string.Format("自有快递公司订单{0}未配置发货模板不发货！", tradeInfo.TradeNo));
                                continue;
                            }
                            userDlyForm = userDlyFormsBLL.GetDlyByName(tradeInfo.DlyForm);
                            if (userDlyForm == null)
                            {
                                deliveryMessage.DeliveryStatus = "等待发货";
                                deliveryMessage.FontForeground = "#FF000000";
                                deliveryMessage.Memo = GetResourceText(107960);
                                Log(string.Format(GetResourceText(112152), tradeInfo.TradeNo));
                                continue;
                            }
                            // Linear search for the first courier whose CorpId equals the
                            // template's DlyCorpId.
                            DlyCorpInfo info = null;
                            foreach (var item in dlyCorpList)
                            {
                                if (item.CorpId == userDlyForm.DlyCorpId)
                                {
                                    info = item;
                                    break;
                                }
                            }
                            // A courier with a blank name cannot be matched to the trade and is
                            // reported and skipped.
                            if (string.IsNullOrWhiteSpace(info.Name))
                            {
                                deliveryMessage.DeliveryStatus = "等待发货";
                                deliveryMessage.FontForeground = "#FF000000";
                                deliveryMessage.Memo = GetResourceText(107980);
                                Log(string.Format(GetResourceText(134496), tradeInfo.TradeNo));
                                continue;
                            }
                            // An empty DlyCorp on the trade takes the courier name. A different
                            // existing name skips the trade, so the trade's courier always equals
                            // the template's courier when sending. For example, DlyCorp "" becomes
                            // info.Name, while DlyCorp "A" with info.Name "B" is skipped.
                            if (string.IsNullOrWhiteSpace(tradeInfo.DlyCorp))
                            {
                                tradeInfo.DlyCorp = info.Name;
                            }
                            else if (!tradeInfo.DlyCorp.Equals(info.Name))
                            {
                                deliveryMessage.DeliveryStatus = "等待发货";
                                deliveryMessage.FontForeground = "#FF000000";
                                deliveryMessage.Memo = GetResourceText(109214);
                                Log(string.Format(GetResourceText(112298), tradeInfo.TradeNo));
                                continue;
                            }
                            deliveryMessage.DlyName = info.Name;
                            Log(string.Format(GetResourceText(134526), deliveryMessage.TradeNo));
                            // Without a tracking (bill) number nothing can be sent.
                            if (string.IsNullOrWhiteSpace(tradeInfo.DlyBillNo))
                            {
                                deliveryMessage.DeliveryStatus = "等待发货";
                                deliveryMessage.FontForeground = "#FF000000";
                                deliveryMessage.Memo = GetResourceText(108000);
                                Log(string.Format(GetResourceText(112336), tradeInfo.TradeNo));
                                continue;
                            }

                            // stateDesc is filled only in the TBFX paths; in the other path it
                            // stays empty and skipped trades get an empty StateDesc.
                            string stateDesc = "";
                            // TBFX logins check distribution orders: trades of type resource
                            // 134552 are queried as dealer orders by WuliuId, and all others as
                            // purchase orders by the id stored in BuyerEmail.
                            if (loginInfo.IsTBFX)
                            {
                                string status = null;
                                if (GetResourceText(134552).Equals(tradeInfo.Type))
                                {
                                    FenxiaoDealerRequisitionorderQueryRequest req = new FenxiaoDealerRequisitionorderQueryRequest();
                                    req.Fields = GetResourceText(84654);
                                    req.DealerOrderIds = tradeInfo.WuliuId;
                                    var rsp = GetTopClient().ExecuteWithSession<FenxiaoDealerRequisitionorderQueryResponse>(req, loginInfo.SessionKey, useLogParams);
                                    // A failed query is only logged; status stays null, the status
                                    // checks are passed over and the trade goes on to be sent.
                                    if (rsp.IsError)
                                    {
                                        log.ErrorFormat(GetResourceText(134568), rsp.ErrCode, rsp.ErrMsg, rsp.SubErrCode, rsp.SubErrMsg);
                                    }
                                    else
                                    {
                                        // Only the first returned dealer order is used for status
                                        // and StateInt.
                                        status = rsp.DealerOrders[0].OrderStatus;
                                        stateDesc = DealerOrderSyncJob.GetStatusCode(status);
                                        tradeInfo.StateInt = (int)DealerOrderSyncJob.MapTradeStatus(rsp.DealerOrders[0]);
                                    }
                                    // Status texts in the first group mark the trade ShipStatus 4,
                                    // and the second group marks ShipStatus 3 with ColorMark 203.
                                    // In both cases State and StateDesc are updated in memory and
                                    // the trade is skipped. tradeBLL.Update is not reached, so
                                    // these changes are not saved here.
                                    if (!string.IsNullOrEmpty(status))
                                    {
                                        bool flag = false;
                                        if (status == GetResourceText(134712) || status == GetResourceText(82882))
                                        {
                                            flag = true;
                                            tradeInfo.ShipStatus = 4;
                                            Log(string.Format(GetResourceText(127322), i, successCount, i + 1 - successCount, tradeList.Count, tradeInfo.TradeNo, status));
                                            deliveryMessage.DeliveryStatus = "等待发货";
                                            deliveryMessage.FontForeground = "#FF000000";
                                            deliveryMessage.Memo = GetResourceText(112936);
                                        }
                                        else if (status == GetResourceText(82842))
                                        {
                                            flag = true;
                                            tradeInfo.ColorMark = 203;
                                            tradeInfo.ShipStatus = 3;
                                            Log(string.Format(GetResourceText(112948), i, successCount, i + 1 - successCount, tradeList.Count, tradeInfo.TradeNo, status));
                                            deliveryMessage.DeliveryStatus = "等待发货";
                                            deliveryMessage.FontForeground = "#FF000000";
                                            deliveryMessage.Memo = GetResourceText(128510);
                                        }
                                        if (flag)
                                        {
                                            tradeInfo.State = status;
                                            tradeInfo.StateDesc = stateDesc;
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    // Convert.ToInt64 throws on a value that is not numeric. The
                                    // inner catch then reports the exception message for this
                                    // trade and the loop goes on.
                                    long purchaseOrderId = Convert.ToInt64(tradeInfo.BuyerEmail);
                                    FenxiaoOrdersGetRequest req = new FenxiaoOrdersGetRequest();
                                    req.Fields = GetResourceText(134764);
                                    req.PurchaseOrderId = purchaseOrderId;
                                    var rsp = GetTopClient().ExecuteWithSession<FenxiaoOrdersGetResponse>(req, loginInfo.SessionKey, useLogParams);
                                    if (rsp.IsError)
                                    {
                                        log.Error(GetResourceText(134780) + rsp.ErrCode + rsp.ErrMsg + rsp.SubErrCode + rsp.SubErrMsg);
                                    }
                                    else
                                    {
                                        // Status and StateInt come from the first purchase order
                                        // in the response.
                                        status = (string)rsp.PurchaseOrders[0].Status;
                                        stateDesc = FenxiaoOrderSyncTask.MapStateDescription(status);
                                        tradeInfo.StateInt = (int)FenxiaoOrderSyncTask.MapTradeStatus(rsp.PurchaseOrders[0]);
                                    }
                                    if (!string.IsNullOrEmpty(status))
                                    {
                                        bool flag = false;
                                        // Five status texts lead to ShipStatus 4 and a skip here,
                                        // against two in the dealer-order path.
                                        if (status == GetResourceText(103162) || status == GetResourceText(134898) || status == GetResourceText(134968) || status == GetResourceText(82882) || status == GetResourceText(135024))
                                        {
                                            flag = true;
                                            tradeInfo.ShipStatus = 4;
                                            Log(string.Format(GetResourceText(127322), i, successCount, i + 1 - successCount, tradeList.Count, tradeInfo.TradeNo, status));
                                            deliveryMessage.DeliveryStatus = "等待发货";
                                            deliveryMessage.FontForeground = "#FF000000";
                                            deliveryMessage.Memo = GetResourceText(112936);
                                        }
                                        else if (status == GetResourceText(82842))
                                        {
                                            flag = true;
                                            tradeInfo.ColorMark = 203;
                                            tradeInfo.ShipStatus = 3;
                                            Log(string.Format(GetResourceText(112948), i, successCount, i + 1 - successCount, tradeList.Count, tradeInfo.TradeNo, status));
                                            deliveryMessage.DeliveryStatus = "等待发货";
                                            deliveryMessage.FontForeground = "#FF000000";
                                            deliveryMessage.Memo = GetResourceText(128510);
                                        }
                                        if (flag)
                                        {
                                            tradeInfo.State = status;
                                            tradeInfo.StateDesc = stateDesc;
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Non-TBFX logins fetch the trade itself. long.Parse throws on a
                                // non-numeric TradeNo, and the inner catch reports that trade.
                                TradeGetRequest domain = new TradeGetRequest();
                                domain.Fields = GetResourceText(135086);
                                domain.Tid = long.Parse(tradeInfo.TradeNo);
                                var rspTrade = GetTopClient().ExecuteWithSession<TradeGetResponse>(domain, loginInfo.SessionKey, useLogParams);
                                Top.Api.Domain.Trade trade = null;
                                // A response counts only when it has no error and carries a trade.
                                // Otherwise the error is logged, and the null trade leads to the
                                // skip below.
                                if (!rspTrade.IsError && rspTrade.Trade != null)
                                {
                                    trade = rspTrade.Trade;
                                }
                                else
                                {
                                    log.ErrorFormat(GetResourceText(135226), tradeInfo.TradeNo, rspTrade.ErrCode, rspTrade.ErrMsg, rspTrade.SubErrCode, rspTrade.SubErrMsg);
                                }
                                if (trade != null)
                                {
                                    bool flag = false;
                                    string status = trade.Status;
                                    // Three groups of status texts: the first sets ShipStatus 4,
                                    // and the second sets ShipStatus 3 with ColorMark 203. The
                                    // third sets ShipStatus 3 without a colour mark, and each
                                    // group has its own memo.
                                    if (status != null)
                                    {
                                        if (status == GetResourceText(82882) || status == GetResourceText(106236) || status == GetResourceText(103162))
                                        {
                                            flag = true;
                                            tradeInfo.ShipStatus = 4;
                                            Log(string.Format(GetResourceText(112814), i, tradeInfo.TradeNo, trade.Status));
                                            deliveryMessage.DeliveryStatus = "等待发货";
                                            deliveryMessage.FontForeground = "#FF000000";
                                            deliveryMessage.Memo = GetResourceText(112936);
                                        }
                                        else if (status == GetResourceText(135370) || status == GetResourceText(82842))
                                        {
                                            flag = true;
                                            tradeInfo.ColorMark = 203;
                                            tradeInfo.ShipStatus = 3;
                                            Log(string.Format(GetResourceText(112948), i, successCount, i + 1 - successCount, tradeList.Count, tradeInfo.TradeNo, trade.Status));
                                            deliveryMessage.DeliveryStatus = "等待发货";
                                            deliveryMessage.FontForeground = "#FF000000";
                                            deliveryMessage.Memo = GetResourceText(128510);
                                        }
                                        else if (status == GetResourceText(103214))
                                        {
                                            flag = true;
                                            tradeInfo.ShipStatus = 3;
                                            Log(string.Format(GetResourceText(113096), i, successCount, i + 1 - successCount, tradeList.Count, tradeInfo.TradeNo, trade.Status));
                                            deliveryMessage.DeliveryStatus = "等待发货";
                                            deliveryMessage.FontForeground = "#FF000000";
                                            deliveryMessage.Memo = GetResourceText(113222);
                                        }
                                    }
                                    // The refund check runs after the status check and can
                                    // override it. For example, a status in the first group sets
                                    // ShipStatus 4, and a matching refund then sets ShipStatus 3
                                    // and replaces the memo.
                                    if (!RefundIsChecked)
                                    {
                                        // Only refund text 120670 blocks the send; the three other
                                        // texts that GetRefundStatus can return do not.
                                        string refundStatus = GetRefundStatus(trade);
                                        if (refundStatus != null && refundStatus == GetResourceText(120670))
                                        {
                                            flag = true;
                                            tradeInfo.ShipStatus = 3;
                                            Log(string.Format(GetResourceText(135418), i, successCount, i + 1 - successCount, tradeList.Count, tradeInfo.TradeNo, trade.Status));
                                            deliveryMessage.DeliveryStatus = "等待发货";
                                            deliveryMessage.FontForeground = "#FF000000";
                                            deliveryMessage.Memo = GetResourceText(135542);
                                        }
                                    }
                                    // Skipped trades get the remote status text, an empty
                                    // StateDesc and a StateInt resolved from the fetched trade;
                                    // none of this is saved here.
                                    if (flag)
                                    {
                                        tradeInfo.State = trade.Status;
                                        tradeInfo.StateDesc = stateDesc;
                                        tradeInfo.StateInt = (int)StatusResolver.ResolveTradeStatus(trade);
                                        continue;
                                    }
                                }
                                else
                                {
                                    // No trade data came back, so the trade is reported and
                                    // skipped.
                                    log.ErrorFormat(GetResourceText(135576), tradeInfo.TradeNo);
                                    deliveryMessage.DeliveryStatus = "等待发货";
                                    deliveryMessage.FontForeground = "#FF000000";
                                    deliveryMessage.Memo = GetResourceText(114686);
                                    continue;
                                }
                            }

                            // The template's MdType decides bill-number validation here and
                            // bill-number release after a successful send. The courier's TbId is
                            // passed to SendTrade as companyId.
                            int mdType = userDlyForm.MdType;
                            long companyId = info.TbId;
                            // Type 0 templates need the courier's bill-number pattern. An empty
                            // pattern skips the trade, and a number the pattern does not match
                            // (ignoring case) is skipped too.
                            if (mdType == 0)
                            {
                                if (string.IsNullOrWhiteSpace(info.RegDlyNo))
                                {
                                    deliveryMessage.DeliveryStatus = "等待发货";
                                    deliveryMessage.FontForeground = "#FF000000";
                                    deliveryMessage.Memo = GetResourceText(114706);
                                    Log(string.Format(GetResourceText(114736), deliveryMessage.TradeNo));
                                    continue;
                                }
                                // Regex.IsMatch finds a match anywhere in the number unless the
                                // pattern is anchored with ^ and $.
                                if (!Regex.IsMatch(tradeInfo.DlyBillNo, info.RegDlyNo, RegexOptions.IgnoreCase))
                                {
                                    deliveryMessage.DeliveryStatus = "等待发货";
                                    deliveryMessage.FontForeground = "#FF000000";
                                    deliveryMessage.Memo = GetResourceText(127744);
                                    Log(string.Format(GetResourceText(127778), deliveryMessage.TradeNo));
                                    continue;
                                }
                            }
                            DeliveryState = string.Format(GetResourceText(135696), deliveryMessage.TradeNo);
                            // The Delivering trace is queued before the send, so it is queued even
                            // when the send that follows fails.
                            TradeSyncWorker.EnqueueTradeTrace(tradeInfo, EnumsHelper.TradeTraceStatus.Delivering);
                            string message = "";
                            // Online mode needs a courier flagged IsOnlineTB. It tries an online
                            // send first and, if that fails and retry is checked, one send with
                            // isOnline false. The message from the last attempt is the one shown.
                            if (useOnlineSend)
                            {
                                if (!info.IsOnlineTB)
                                {
                                    deliveryMessage.DeliveryStatus = "等待发货";
                                    deliveryMessage.FontForeground = "#FF000000";
                                    deliveryMessage.Memo = GetResourceText(135732);
                                    Log(string.Format(GetResourceText(135758), deliveryMessage.TradeNo));
                                    continue;
                                }
                                if (SendTrade(tradeInfo, true, companyId, mdType, useLogParams, out message))
                                {
                                    isSend = true;
                                }
                                // The retry passes isOnline false, but SendTrade still sends
                                // online for trades whose Type equals resource 119760, and dummy
                                // when DlyTypeSelectedIndex is 1.
                                if (!isSend && RetryIsChecked)
                                {
                                    isSend = SendTrade(tradeInfo, false, companyId, mdType, useLogParams, out message);
                                }
                            }
                            else
                            {
                                isSend = SendTrade(tradeInfo, false, companyId, mdType, useLogParams, out message);
                            }
                            // A 30 ms pause follows every send attempt, and a failure adds 100 ms,
                            // so a failed trade waits 130 ms before the next one.
                            Thread.Sleep(30);
                            if (isSend)
                            {
                                // Success sets ShipStatus 1, StateInt 3 and the sent status texts
                                // before the trade is saved on the update below.
                                tradeInfo.ShipStatus = 1;
                                tradeInfo.State = GetResourceText(103162);
                                tradeInfo.StateDesc = GetResourceText(127862);
                                tradeInfo.StateInt = 3;
                                successCount++;
                                // For template type 1 the tracking number is released through
                                // DzmdDlyBillNo, and only after a successful send.
                                if (mdType == 1)
                                {
                                    DeleteBillNo(tradeInfo);
                                }
                                // Sends a record of the shipment with the fee formatted by
                                // resource 74830. SendRecordV2 catches and logs its own
                                // exceptions, so a failed record does not turn the send into a
                                // failure.
                                SendRecordV2(tradeInfo.TradeNo, tradeInfo.PayFeeTotal.ToString(GetResourceText(74830)), SyncSession.GetLocalNow(), Convert.ToInt32(printTime), Convert.ToInt32(tradeInfo.RegionId), tradeInfo.DlyCorp, SellerType.TB, loginInfo.ShopIdent, mdType, tradeInfo.DlyBillNo, loginInfo.ShopAddress, tradeInfo.ReceiverAddress);
                                sendSuccess.Add(tradeInfo);
                            }
                            else
                            {
                                // A failed send is marked ShipStatus 3 with ColorMark 203, the
                                // same marks used for some skipped trades, and is then saved.
                                tradeInfo.ShipStatus = 3;
                                tradeInfo.ColorMark = 203;
                                Thread.Sleep(100);
                            }
                            // Only trades that reached a send attempt are saved here, whether the
                            // send succeeded or not.
                            tradeBLL.Update(tradeInfo);
                            if (isSend)
                            {
                                // Success lines take their status text and colour from resources
                                // and clear the memo. Failure lines show the message returned by
                                // SendTrade.
                                deliveryMessage.DeliveryStatus = GetResourceText(114824);
                                deliveryMessage.FontForeground = GetResourceText(114832);
                                deliveryMessage.Memo = "";
                            }
                            else
                            {
                                deliveryMessage.DeliveryStatus = "等待发货";
                                deliveryMessage.FontForeground = "#FF000000";
                                deliveryMessage.Memo = message;
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any exception for one trade becomes its result line with the
                            // exception message, and the loop moves on to the next trade.
                            deliveryMessage.DeliveryStatus = "等待发货";
                            deliveryMessage.FontForeground = "#FF000000";
                            deliveryMessage.Memo = ex.Message;
                            Log(string.Format(GetResourceText(128712), ex));
                        }
                    }
                    finally
                    {
                        // The loop index is passed as the progress value and the result line as
                        // user state for the handler on the calling thread.
                        this.BgWorker.ReportProgress(i, deliveryMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions outside the per-trade blocks, such as while building the log
                // parameters, end the whole run; they are only logged, and the completed handler
                // still runs.
                log.ErrorFormat(GetResourceText(135794), ex);
            }
        }
        #endregion
        #region 回调--发货
        /// <summary>
        /// Runs on the thread that started the worker. It turns index i into a percentage, (i + 1)
        /// * 100 / Count; for example, with 10 trades index 4 gives 50. Index 0 leaves ProcessValue
        /// unchanged because of the &gt; 0 check.
        /// </summary>
        private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var message = e.UserState as DeliveryMessage;
            if (e.ProgressPercentage > 0)
                ProcessValue = (e.ProgressPercentage + 1) * 100 / tradeList.Count;
            // Inserting at 0 keeps the newest result at the top of the list.
            DeliveryTBV2Result.Insert(0, message);
        }
        /// <summary>
        /// Runs after a normal finish, a cancellation or an outer exception alike; in every case it
        /// shows 100 percent and the final status text.
        /// </summary>
        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.IsProcessing = false;
            this.ProcessValue = 100;
            this.DeliveryState = GetResourceText(115032);
            CancelIsEnabled = false;
        }
        #endregion

        #region 发货处理
        /// <summary>
        /// 发货处理
        /// </summary>
        /// <param name="trade">订单信息</param>
        /// <param name="isOnline">是否在线发货</param>
        /// <param name="companyId">物流公司编号</param>
        /// <param name="mdType">面单类型</param>
        /// <param name="useLogParams">接口调用日志参数</param>
        /// <param name="message">报错显示提示信息</param>
        private bool SendTrade(TradeInfo trade, bool isOnline, long companyId, int mdType, TopUseLogParams useLogParams, out string message)
        {
            // Sends one trade and returns whether the shipping call succeeded, with a text for the
            // result line in message. A dummy send is chosen by DlyTypeSelectedIndex, an online
            // send by isOnline or trade type 119760, and otherwise an offline send with the bill
            // number and courier code. companyId and mdType are not used in this method.
            message = "";
            // Without a courier code no request is made and the trade fails with a fixed message.
            if (string.IsNullOrWhiteSpace(trade.DlyCorpCode))
            {
                message = GetResourceText(117592);
                return false;
            }
            // One courier code text is swapped for another on the trade itself, so the swapped
            // code is what tradeBLL.Update later saves.
            if (trade.DlyCorpCode.Equals(GetResourceText(117640)))
            {
                trade.DlyCorpCode = GetResourceText(29218);
            }
            Top.Api.Domain.Shipping shipping = null;
            bool isSuccess = false;
            try
            {
                // Dummy sends need only the trade id. They return Shipping.IsSuccess as is and do
                // not set ConsignTime.
                if (DlyTypeSelectedIndex == 1)
                {
                    LogisticsDummySendRequest dummyRequest = new LogisticsDummySendRequest();
                    dummyRequest.Tid = Convert.ToInt64(trade.TradeNo);
                    var dummyResponse = GetTopClient().ExecuteWithSession<LogisticsDummySendResponse>(dummyRequest, loginInfo.SessionKey, useLogParams);
                    if (dummyResponse.IsError)
                    {
                        message = string.Format(GetResourceText(119644), dummyResponse.ErrCode, dummyResponse.ErrMsg, dummyResponse.SubErrCode, dummyResponse.SubErrMsg);
                        Log(string.Format(GetResourceText(119702), trade.TradeNo, message));
                        return false;
                    }
                    shipping = dummyResponse.Shipping;
                    if (!shipping.IsSuccess)
                    {
                        Log(string.Format(GetResourceText(119590), trade.TradeNo));
                    }
                    else
                    {
                        Log(string.Format(GetResourceText(119536), trade.TradeNo));
                    }
                    return shipping.IsSuccess;
                }

                if (isOnline || trade.Type == GetResourceText(119760))
                {
                    LogisticsOnlineSendRequest onlineRequest = new LogisticsOnlineSendRequest();
                    // Normal logins use TradeNo as the trade id. TBFX logins use WuliuId, parsed
                    // with TryParse, which leaves 0 when it is missing or not a number.
                    if (!loginInfo.IsTBFX)
                    {
                        onlineRequest.Tid = Convert.ToInt64(trade.TradeNo);
                    }
                    else
                    {
                        long tid;
                        long.TryParse(trade.WuliuId, out tid);
                        // On the online path a zero id only sets the message and logs it; the
                        // request is still built and sent with Tid 0.
                        if (tid == 0L)
                        {
                            message = string.Format(GetResourceText(119770), trade.WuliuId);
                            Log(string.Format(GetResourceText(119822), trade.TradeNo, trade.WuliuId));
                        }
                        onlineRequest.Tid = tid;
                    }
                    onlineRequest.OutSid = trade.DlyBillNo;
                    onlineRequest.CompanyCode = trade.DlyCorpCode;
                    Log(string.Format(GetResourceText(119902), onlineRequest.Tid, onlineRequest.OutSid, onlineRequest.CompanyCode));
                    var onlineResponse = GetTopClient().ExecuteWithSession<LogisticsOnlineSendResponse>(onlineRequest, loginInfo.SessionKey, useLogParams);
                    if (onlineResponse.IsError)
                    {
                        string errorLog;
                        // A sub-error code containing resource text 120128 gets a fixed log text.
                        // The message for the result line always comes from GetErrorText.
                        if (onlineResponse.SubErrCode != null && onlineResponse.SubErrCode.Contains(GetResourceText(120128)))
                        {
                            errorLog = string.Format(GetResourceText(120208), trade.TradeNo, GetResourceText(120270));
                        }
                        else
                        {
                            errorLog = string.Format(GetResourceText(120074), GetErrorText(onlineResponse.ErrCode, onlineResponse.ErrMsg, onlineResponse.SubErrCode, onlineResponse.SubErrMsg));
                        }
                        Log(errorLog);
                        message = GetErrorText(onlineResponse.ErrCode, onlineResponse.ErrMsg, onlineResponse.SubErrCode, onlineResponse.SubErrMsg);
                        return false;
                    }
                    shipping = onlineResponse.Shipping;
                    // A response without an error can still report a failed shipment through
                    // Shipping.IsSuccess; that case returns false with an empty message.
                    isSuccess = shipping.IsSuccess;
                    if (!isSuccess)
                    {
                        Log(string.Format(GetResourceText(120074), trade.TradeNo));
                        return isSuccess;
                    }
                    // ConsignTime takes the shipping creation time, or the local time when it is
                    // empty. A Created value that DateTime.Parse cannot read throws into the catch
                    // below, where isSuccess is already true.
                    trade.ConsignTime = string.IsNullOrEmpty(shipping.Created) ? DateTime.Now : DateTime.Parse(shipping.Created);
                    Log(string.Format(GetResourceText(135868), trade.TradeNo, trade.DlyBillNo));
                    return isSuccess;
                }
                else
                {
                    LogisticsOfflineSendRequest offlineRequest = new LogisticsOfflineSendRequest();
                    if (!loginInfo.IsTBFX)
                    {
                        offlineRequest.Tid = Convert.ToInt64(trade.TradeNo);
                    }
                    else
                    {
                        long tid;
                        long.TryParse(trade.WuliuId, out tid);
                        // Unlike the online path, a TBFX trade without a numeric WuliuId fails
                        // here before any request is made.
                        if (tid == 0L)
                        {
                            Log(string.Format(GetResourceText(119822), trade.TradeNo, trade.WuliuId));
                            message = GetResourceText(120344);
                            return false;
                        }
                        offlineRequest.Tid = tid;
                    }
                    offlineRequest.OutSid = trade.DlyBillNo;
                    offlineRequest.CompanyCode = trade.DlyCorpCode;
                    var offlineResponse = GetTopClient().ExecuteWithSession<LogisticsOfflineSendResponse>(offlineRequest, loginInfo.SessionKey, useLogParams);
                    if (offlineResponse.IsError)
                    {
                        string errorLog;
                        // The same sub-error test as the online path. Here both log texts use
                        // format 120556 and differ only in the detail inserted.
                        if (offlineResponse.SubErrCode != null && offlineResponse.SubErrCode.Contains(GetResourceText(120128)))
                        {
                            errorLog = string.Format(GetResourceText(120556), trade.TradeNo, GetResourceText(120270));
                        }
                        else
                        {
                            errorLog = string.Format(GetResourceText(120556), trade.TradeNo, GetErrorText(offlineResponse.ErrCode, offlineResponse.ErrMsg, offlineResponse.SubErrCode, offlineResponse.SubErrMsg));
                        }
                        Log(errorLog);
                        message = GetErrorText(offlineResponse.ErrCode, offlineResponse.ErrMsg, offlineResponse.SubErrCode, offlineResponse.SubErrMsg);
                        return false;
                    }
                    shipping = offlineResponse.Shipping;
                    isSuccess = shipping.IsSuccess;
                    if (!isSuccess)
                    {
                        Log(string.Format(GetResourceText(120498), trade.TradeNo));
                        return isSuccess;
                    }
                    // Same ConsignTime rule as the online path: a blank creation time falls back
                    // to the local time.
                    trade.ConsignTime = string.IsNullOrEmpty(shipping.Created) ? DateTime.Now : DateTime.Parse(shipping.Created);
                    Log(string.Format(GetResourceText(135938), trade.TradeNo, trade.DlyBillNo, isSuccess));
                    return isSuccess;
                }
            }
            catch (Exception ex)
            {
                // Returns isSuccess rather than false. It is false for errors before a successful
                // response, and true when the exception came after one, such as a failed date
                // parse, so that trade still counts as sent.
                Log(string.Format(GetResourceText(120622), trade.TradeNo, ex.Message));
                message = string.Format(GetResourceText(115352), ex.Message);
                return isSuccess;
            }
        }
        #endregion

        #region 退款状态
        /// <summary>
        /// Returns the refund status of the first order that has any of four known texts, checking
        /// the texts in the order listed, or an empty string when none match. Null or empty orders
        /// also give an empty string. For example, orders [A with 120708, B with 120670] return
        /// 120708, so the caller's 120670 check does not block the trade.
        /// </summary>
        private string GetRefundStatus(Top.Api.Domain.Trade trade)
        {
            string refundStatus = "";
            if (trade == null || trade.Orders == null || trade.Orders.Count <= 0)
            {
                return refundStatus;
            }
            foreach (Top.Api.Domain.Order order in trade.Orders)
            {
                if (order.RefundStatus.Equals(GetResourceText(120670)))
                {
                    refundStatus = GetResourceText(120670);
                    break;
                }
                if (order.RefundStatus.Equals(GetResourceText(120708)))
                {
                    refundStatus = GetResourceText(120708);
                    break;
                }
                if (order.RefundStatus.Equals(GetResourceText(120750)))
                {
                    refundStatus = GetResourceText(120750);
                    break;
                }
                if (order.RefundStatus.Equals(GetResourceText(120766)))
                {
                    refundStatus = GetResourceText(120766);
                    break;
                }
            }
            return refundStatus;
        }
        #endregion

        #region 错误信息
        /// <summary>
        /// Maps a gateway error to display text. A non-blank sub-error code is compared with every
        /// column-0 text of SubErrorTexts and the first match returns its column-1 text. Otherwise,
        /// or with no match, the four fields are formatted with resource 81108.
        /// </summary>
        private string GetErrorText(string errCode, string errMsg, string subErrCode, string subErrMsg)
        {
            if (!string.IsNullOrWhiteSpace(subErrCode))
            {
                for (int i = 0; i < SubErrorTexts.GetLength(0); i++)
                {
                    if (subErrCode == GetResourceText(SubErrorTexts[i, 0]))
                    {
                        return GetResourceText(SubErrorTexts[i, 1]);
                    }
                }
            }
            return string.Format(GetResourceText(81108), errCode, errMsg, subErrCode, subErrMsg);
        }
        #endregion

        #region 取消物流信息
        /// <summary>
        /// 取消单号
        /// </summary>
        /// <param name="trade"></param>
        private void DeleteBillNo(TradeInfo trade)
        {
            // Releases the tracking number by its value alone; the caller does this only after a
            // successful send.
            dzmddlybillnoBLL.Delete(trade.DlyBillNo);
        }
        #endregion
        #region 发货记录
        /// <summary>
        /// Submits one shipment record to the API service with id and orderId passed as 0. Any
        /// exception it throws is caught and logged, so the caller's success handling carries on.
        /// </summary>
        public static void SendRecordV2(string tid, string totalFee, DateTime sendTime, int sendRegion, int recRegion,
            string dlyCorp, SellerType shopType, string shopIdent, int mdType, string dlyCode, string sendAddress, string recAddress)
        {
            try
            {
                long id = 0;
                long orderId = 0;
                ZenmetraApiService.SubmitOrderForm(tid, totalFee, sendTime, sendRegion, recRegion,
                    dlyCorp, shopType, shopIdent, id, orderId, mdType, dlyCode, sendAddress, recAddress);
            }
            catch (Exception ex)
            {
                log.ErrorFormat(GetResourceText(136040), ex);
            }
        }
        #endregion

        /// <summary>
        /// Every gateway call in this class uses this shared client and passes loginInfo.SessionKey
        /// with each request.
        /// </summary>
        private static TopGatewayClient GetTopClient()
        {
            return ShopSyncService.SharedStore;
        }

        /// <summary>
        /// All message texts, formats and most compared status and code values come from this
        /// numeric-id lookup, so the status checks depend on what these resource texts contain.
        /// </summary>
        private static string GetResourceText(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
