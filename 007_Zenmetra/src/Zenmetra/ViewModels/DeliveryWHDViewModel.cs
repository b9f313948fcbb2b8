/*
 * Runs a batch shipment of the trades in tradeList on a BackgroundWorker and collects one result
 * entry per trade number for a log dialog. Init wires the worker and loads the carrier list,
 * StartDelivery locks the controls and starts the worker, and BatchDelivery walks the trades in
 * order. For each trade, BatchDelivery checks the waybill form, carrier and waybill number
 * locally, then calls DeliverTrade for the remote query and submission. Results from both methods
 * go through AddResult, which merges entries that share a trade number. Progress and counters flow
 * back through ProgressChanged and bound properties, and RunWorkerCompleted marks the run
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Threading;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Views;
using System.Net.Http;
using Zenmetra.Common.Models;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Zenmetra.Utility;
using Newtonsoft.Json;
using Zenmetra.ViewModels.Models;
using System.Windows.Controls;
using log4net;
using LoginSupport;
using RegionLookup;
using RemoteApi.Client;
using ConfigAccess;
using Serialization;
using Dialogs;
using PddServices;
using Clock;
using Resources2;
namespace Zenmetra.ViewModels
{   
    /// <summary>
    /// View model behind the batch delivery window: bound properties drive the controls, and the
    /// three commands start the run, cancel and close, or open the result log.
    /// </summary>
    public class DeliveryWHDViewModel : ZenmetraViewModel
    {
        static readonly ILog log = LogManager.GetLogger(typeof(DeliveryWHDViewModel));
        /// <summary>
        /// Carrier list loaded once in Init. BatchDelivery searches it by CorpId to turn a waybill
        /// form's carrier id into a carrier name.
        /// </summary>
        List<DlyCorpInfo> dlyCorps = null;
        //物流信息
        Dictionary<string, DlyCorpInfo> corps = null;
        /// <summary>
        /// Static, so every instance of this view model shares one form lookup object.
        /// </summary>
        static readonly UserDlyForms bllUserDlyForms = new UserDlyForms();
        /// <summary>
        /// Chooses which closing status text BatchDelivery shows after the loop.
        /// </summary>
        bool isCloud = false;
        BackgroundWorker worker = null;
        /// <summary>
        /// These counters are static, so they are shared across instances. BatchDelivery resets
        /// both to zero at the start of each run, and the finally block of every loop pass
        /// increments one of them.
        /// </summary>
        private static int printCount = 0;
        private static int toPrintCount = 0;
        private string dlyCorpName;
        private string dlyCorpCode;
        Trade bllTrade = new Trade();
        /// <summary>
        /// Resolved on the UI thread in StartDelivery before the worker starts, then read by
        /// DeliverTrade for every trade in the run.
        /// </summary>
        private long shopRegionId;
        /// <summary>
        /// Backing field for TabControlSelectedIndex. Assigning it directly skips the change
        /// notification, so the view only follows changes made through the property.
        /// </summary>
        public int tabControlSelectedIndex = 0;

        /// <summary>
        /// Lazily creates the worker on first access, so Init and the commands all share one
        /// instance.
        /// </summary>
        private BackgroundWorker Worker
        {
            get
            {
                return worker ?? (worker = new BackgroundWorker());
            }
            set
            {
                worker = value;
            }
        }
        bool isProcess;
        /// <summary>
        /// Set at the start and end of a run. It raises no change notification.
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                return isProcess;
            }
            set
            {
                isProcess = value;
            }
        }
        /// <summary>
        /// Trades to ship; the caller must set this before Init, which reads its Count for the
        /// counter text.
        /// </summary>
        public List<TradeInfo> tradeList { get; set; }

        public LoginInfo LoginInfo
        {
            get;
            set;
        }

        DeliveryType deliveryType;
        public DeliveryType dlyType
        {
            get { return deliveryType; }
            set { deliveryType = value; }
        }

        public int TabControlSelectedIndex
        {
            get { return tabControlSelectedIndex; }
            set
            {
                // This setter and the others like it raise PropertyChanged only when the value
                // actually changes, so repeated assignments from the loop do not refresh the
                // binding.
                if (tabControlSelectedIndex != value)
                {
                    tabControlSelectedIndex = value;
                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        bool dlyTypeIsEnabled = true;
        public bool DlyTypeIsEnabled
        {
            get
            {
                return dlyTypeIsEnabled;
            }
            set
            {
                if (dlyTypeIsEnabled != value)
                {
                    dlyTypeIsEnabled = value;
                    this.RaisePropertyChanged("DlyTypeIsEnabled");
                }
            }
        }

        int dlyTypeSelectedIndex = 0;
        public int DlyTypeSelectedIndex
        {
            get
            {
                return dlyTypeSelectedIndex;
            }
            set
            {
                if (dlyTypeSelectedIndex != value)
                {
                    dlyTypeSelectedIndex = value;
                    this.RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }
                     
        bool sendMessageIsEnabled = false;
        public bool SendMessageIsEnabled
        {
            get
            {
                return sendMessageIsEnabled;
            }
            set
            {
                if (sendMessageIsEnabled != value)
                {
                    sendMessageIsEnabled = value;
                    this.RaisePropertyChanged("SendMessageIsEnabled");
                }
            }
        }
        bool sendMessageIsChecked = false;
        public bool SendMessageIsChecked
        {
            get
            {
                return sendMessageIsChecked;
            }
            set
            {
                if (sendMessageIsChecked != value)
                {
                    sendMessageIsChecked = value;
                    this.RaisePropertyChanged("SendMessageIsChecked");
                }
            }
        }

        bool batchDeliveryIsEnabled = true;
        public bool BatchDeliveryIsEnabled
        {
            get
            {
                return batchDeliveryIsEnabled;
            }
            set
            {
                if (batchDeliveryIsEnabled != value)
                {
                    batchDeliveryIsEnabled = value;
                    this.RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }

        string orderStatusText = "";
        public string OrderStatusText
        {
            get
            {
                return orderStatusText;
            }
            set
            {
                if (!string.Equals(orderStatusText, value))
                {
                    orderStatusText = value;
                    this.RaisePropertyChanged("OrderStatusText");
                }
            }
        }

        int processValue = 0;
        public int ProcessValue
        {
            get
            {
                return processValue;
            }
            set
            {
                if (processValue != value)
                {
                    processValue = value;
                    this.RaisePropertyChanged("ProcessValue");
                }
            }
        }

        string counterStatus = "";
        public string CounterStatusText
        {
            get
            {
                return counterStatus;
            }
            set
            {
                if (!string.Equals(counterStatus, value))
                {
                    counterStatus = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        /// <summary>
        /// Per-trade outcome list shown by ViewRecords. AddResult keeps at most one entry per
        /// TradeNo by merging later reports into the existing entry.
        /// </summary>
        public List<DeliveryResultInfo> _resultList = null;

        /// <summary>
        /// Wires the three commands. The result list is created here so that ViewRecords works even
        /// before a run.
        /// </summary>
        public DeliveryWHDViewModel()
        {
            BatchDeliveryCommand = new DelegateCommand(StartDelivery);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            ViewRecordsCommand = new DelegateCommand<Window>(ViewRecords);
            _resultList = new List<DeliveryResultInfo>();
        }

        public DelegateCommand BatchDeliveryCommand { get; set; }
        public DelegateCommand<Window> CancelCommand { get; set; }
        public DelegateCommand<Window> ViewRecordsCommand { get; set; }
        

        /// <summary>
        /// Prepares the window for a run. Call it once per instance after LoginInfo and tradeList
        /// are set, because each call attaches another set of worker handlers and would make one
        /// RunWorkerAsync run BatchDelivery more than once.
        /// </summary>
        public void Init()
        {
            string fileName = Path.Combine(ShopLoader.GetShopKey(LoginInfo), LookupText(107834));
            OrderStatusText = "准备获取信息...";
            ProcessValue = 0;
            // For example, 12 trades show "0/12" until the first trade finishes.
            CounterStatusText = "0/" + tradeList.Count;
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += new DoWorkEventHandler(BatchDelivery);
            Worker.ProgressChanged += new ProgressChangedEventHandler(UpdateProgress);
            Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UpdateUIAfterFinish);
            dlyCorps = new Zenmetra.BLL.DlyCorp().GetAll();

            SwitchControlState(0);
            this.InitChoice();
        }

        /// <summary>
        /// Any nonzero state locks the delivery button, type choice and message option and moves to
        /// the second tab; 0 unlocks them and returns to the first tab.
        /// </summary>
        private void SwitchControlState(int state)
        {
            if (state != 0)
            {
                BatchDeliveryIsEnabled = false;
                DlyTypeIsEnabled = false;
                SendMessageIsEnabled = false;
                TabControlSelectedIndex = 1;
            }
            else
            {
                BatchDeliveryIsEnabled = true;
                DlyTypeIsEnabled = true;
                SendMessageIsEnabled = true;
                TabControlSelectedIndex = 0;
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns. That includes the early returns for a
        /// missing or invalid token and a cancelled loop, so the bar reaches 100 in every case.
        /// </summary>
        private void UpdateUIAfterFinish(object sender, RunWorkerCompletedEventArgs e)
        {
            this.IsProcessing = false;
            ProcessValue = 100;
            OrderStatusText = "正在关闭...";
        }

        /// <summary>
        /// Bound to BatchDeliveryCommand. It fixes the delivery type, locks the controls and starts
        /// the background run, or reports that there is nothing to ship.
        /// </summary>
        private void StartDelivery()
        {
            // Only index 0 sets a type here; any other index leaves dlyType at whatever it already
            // held.
            if (DlyTypeSelectedIndex == 0)
            {
                dlyType = DeliveryType.Online;
            }
            SwitchControlState(1);
            OrderStatusText = LookupText(108498);
            // For the cloud type, the carrier name and code held by this instance overwrite the
            // carrier on every trade before the run, so the later carrier match in BatchDelivery
            // compares against these values.
            if (dlyType == DeliveryType.Cloud)
            {
                foreach (var item in tradeList)
                {
                    item.DlyCorpCode = dlyCorpCode;
                    item.DlyCorp = dlyCorpName;
                }
            }
            // An empty list never starts the worker. The controls are unlocked again and a message
            // box is shown instead.
            if (tradeList.Count != 0)
            {
                shopRegionId = RegionResolver.ResolveRegionId(LoginInfo.ShopState, LoginInfo.ShopCity, LoginInfo.ShopDistrict);
                Worker.RunWorkerAsync();
            }
            else
            {
                SwitchControlState(0);
                MessageBoxHelper.ShowMessage(MainWindow.GetCurrentWindow(), LookupText(108516), LookupText(732));
            }
        }

        /// <summary>
        /// CancelAsync only raises a request. The loop checks it at the start of each pass, so a
        /// trade already in DeliverTrade still finishes, while the window closes at once.
        /// </summary>
        private void Cancel(Window win)
        {
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
            }
            win.Close();
        }

        /// <summary>
        /// Opens the log modally over the live result list, so entries merged so far are shown.
        /// </summary>
        private void ViewRecords(Window win)
        {
            DeliveryLog deliveryLog = new DeliveryLog(_resultList);
            deliveryLog.ShowDialog();
        }

        /// <summary>
        /// Requests cancellation before the base close, so the worker stops at its next loop check
        /// instead of starting further trades.
        /// </summary>
        protected override void CloseCommandExecute(Window win)
        {
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
            }
            base.CloseCommandExecute(win);
        }

        #region 初始化运单模板配置信息
        public void InitChoice()
        {     
            string fileName = Path.Combine(ShopLoader.GetShopKey(LoginInfo), LookupText(107834));
        }
        #endregion
        #region 后台线程批量发货入口
        /// <summary>
        /// DoWork handler, running on the worker thread. It first requires a stored token with a
        /// usable passport uid and shop id, then processes the trades one by one and records an
        /// outcome for each in _resultList.
        /// </summary>
        private void BatchDelivery(object _sender, DoWorkEventArgs _e)
        {
            this.IsProcessing = true;
            printCount = 0;
            toPrintCount = 0;
            // The stored token is compressed text; it is unzipped and then deserialized as JSON
            // into an OmniToken.
            string tokenText = AppConfigHelper.ReadConfigValue(LookupText(107880));
            OmniToken tmpObj = null;
            if (string.IsNullOrEmpty(tokenText))
            {
                // This result uses an empty TradeNo, so AddResult merges it with any other entry
                // that also has an empty trade number.
                var result = new DeliveryResultInfo();
                result.TradeNo = "";
                result.BuyerIdent = "";
                result.IsSucc = false;
                result.StatusDesc = "";
                result.Reason = LookupText(107904);
                AddResult(result, false);
                return;
            }

            long passportUid = 0;
            string shopexId = "";
            tmpObj = JsonConvert.DeserializeObject<OmniToken>(UtilHelper.StringUnZip(tokenText));
            if (tmpObj != null && !string.IsNullOrEmpty(tmpObj.access_token) && !string.IsNullOrEmpty(tmpObj.data.passport_uid) && !string.IsNullOrEmpty(tmpObj.data.shopexid))
            {
                // A value that fails to parse leaves passportUid at 0, which the next check
                // rejects.
                long.TryParse(tmpObj.data.passport_uid, out passportUid);
                shopexId = tmpObj.data.shopexid;
            }
            // Both token failures end the run before any trade is touched. For example, a passport
            // uid of "999999" parses to 999999, which is below 1000000 and is rejected.
            if (passportUid < 1000000 || string.IsNullOrWhiteSpace(shopexId))
            {
                var result = new DeliveryResultInfo();
                result.TradeNo = "";
                result.BuyerIdent = "";
                result.IsSucc = false;
                result.StatusDesc = "";
                result.Reason = LookupText(107924);
                AddResult(result, false);
                return;
            }

            List<TradeInfo> deliveredList = new List<TradeInfo>();
            // Each pass either skips the trade with a recorded reason, ships it, or records a
            // failure. The finally block below counts every pass, including skipped ones.
            for (int i = 0; i < tradeList.Count; i++)
            {
                if (Worker.CancellationPending)
                {
                    _e.Cancel = true;
                    return;
                }
                // Adds 60 ms before each trade, so 100 trades take at least 6 seconds longer.
                Thread.Sleep(60);
                TradeInfo item = tradeList[i];
                bool flag = false;
                try
                {
                    // The inner try turns any exception into a failure result. The outer
                    // try/finally still updates the counters when the inner block leaves through
                    // continue.
                    try
                    {
                        int mdType = 0;
                        UserDlyFormsInfo dlyForm = null;
                        // Local checks run in this order: form name present, form found by name,
                        // carrier found for the form, carrier name consistent, waybill number
                        // present. The first check that fails records its reason and skips the
                        // trade without calling Update.
                        if (string.IsNullOrWhiteSpace(item.DlyForm))
                        {
                            var result = new DeliveryResultInfo();
                            result.TradeNo = item.TradeNo;
                            result.BuyerIdent = item.BuyerIdent;
                            result.IsSucc = false;
                            result.StatusDesc = item.StateDesc;
                            result.Reason = LookupText(107940);
                            AddResult(result, false);
                            continue;
                        }
                        dlyForm = bllUserDlyForms.GetDlyByName(item.DlyForm);
                        if (dlyForm == null)
                        {
                            var result = new DeliveryResultInfo();
                            result.TradeNo = item.TradeNo;
                            result.BuyerIdent = item.BuyerIdent;
                            result.IsSucc = false;
                            result.StatusDesc = item.StateDesc;
                            result.Reason = LookupText(107960);
                            AddResult(result, false);
                            continue;
                        }
                        string corpName = "";
                        // Linear search for the first carrier whose CorpId equals the form's
                        // carrier id; no match leaves corpName empty.
                        foreach (DlyCorpInfo corp in dlyCorps)
                        {
                            if (corp.CorpId == dlyForm.DlyCorpId)
                            {
                                corpName = corp.Name;
                                break;
                            }
                        }
                        if (string.IsNullOrWhiteSpace(corpName))
                        {
                            var result = new DeliveryResultInfo();
                            result.TradeNo = item.TradeNo;
                            result.BuyerIdent = item.BuyerIdent;
                            result.IsSucc = false;
                            result.StatusDesc = item.StateDesc;
                            result.Reason = LookupText(107980);
                            AddResult(result, false);
                            continue;
                        }
                        // A trade with no carrier takes the form's carrier name. A trade that
                        // already names a different carrier is rejected rather than overwritten;
                        // the comparison is ordinal and case-sensitive.
                        if (string.IsNullOrWhiteSpace(item.DlyCorp))
                        {
                            item.DlyCorp = corpName;
                        }
                        else if (!item.DlyCorp.Equals(corpName))
                        {
                            var result = new DeliveryResultInfo();
                            result.TradeNo = item.TradeNo;
                            result.BuyerIdent = item.BuyerIdent;
                            result.IsSucc = false;
                            result.StatusDesc = item.StateDesc;
                            result.Reason = LookupText(109214);
                            AddResult(result, false);
                            continue;
                        }
                        if (string.IsNullOrWhiteSpace(item.DlyBillNo))
                        {
                            var result = new DeliveryResultInfo();
                            result.TradeNo = item.TradeNo;
                            result.BuyerIdent = item.BuyerIdent;
                            result.IsSucc = false;
                            result.StatusDesc = item.StateDesc;
                            result.Reason = LookupText(108000);
                            AddResult(result, false);
                            continue;
                        }
                        mdType = dlyForm.MdType;
                        OrderStatusText = string.Format(LookupText(108020), item.TradeNo);
                        // DeliverTrade records its own failure reasons with updateStatus true. The
                        // result added below then appends this loop's reason to the same entry.
                        flag = DeliverTrade(item, mdType, passportUid, shopexId);
                        Thread.Sleep(20);
                        OrderStatusText = string.Format(LookupText(109242), item.TradeNo);
                        string statusDesc = "";
                        if (flag)
                        {
                            // Ship status 1 marks a delivered trade and 3 a failed one. Both are
                            // saved by the Update call below, together with any carrier name
                            // filled in above.
                            item.ShipStatus = 1;
                            deliveredList.Add(item);
                            OrderStatusText = string.Format(LookupText(109282), item.TradeNo);
                            var result = new DeliveryResultInfo();
                            result.TradeNo = item.TradeNo;
                            result.BuyerIdent = item.BuyerIdent;
                            result.IsSucc = true;
                            result.StatusDesc = statusDesc;
                            result.Reason = LookupText(108202);
                            AddResult(result, false);
                        }
                        else
                        {
                            item.ShipStatus = 3;
                            OrderStatusText = string.Format(LookupText(109308), item.TradeNo);
                            var result = new DeliveryResultInfo();
                            result.TradeNo = item.TradeNo;
                            result.BuyerIdent = item.BuyerIdent;
                            result.IsSucc = false;
                            result.StatusDesc = statusDesc;
                            result.Reason = LookupText(108282);
                            AddResult(result, false);
                        }
                        bllTrade.Update(item);
                    }
                    catch (Exception ex)
                    {
                        // Catches errors from the local checks, the status updates and the
                        // database update. The message is prefixed so it stands apart from reasons
                        // recorded by DeliverTrade.
                        OrderStatusText = string.Format(LookupText(109334), item.TradeNo, ex.Message);
                        var result = new DeliveryResultInfo();
                        result.TradeNo = item.TradeNo;
                        result.BuyerIdent = item.BuyerIdent;
                        result.IsSucc = false;
                        result.StatusDesc = "";
                        result.Reason = "其他未知错误:" + ex.Message;
                        AddResult(result, false);
                    }
                }
                finally
                {
                    // Every pass, including skipped trades and exceptions, counts either as
                    // shipped or as failed. For example, 5 trades with 3 shipped give
                    // "已发货3，发货失败2，共5件".
                    if (flag == true)
                    {
                        printCount++;
                    }
                    else
                    {
                        toPrintCount++;
                    }
                    this.CounterStatusText = string.Format("已发货{0}，发货失败{1}，共{2}件", printCount, toPrintCount, tradeList.Count);
                    // The loop index is passed as the progress value, and UpdateProgress converts
                    // it into a percentage of the list.
                    Worker.ReportProgress(i, "");
                }
            }

            if (isCloud)
            {
                OrderStatusText = LookupText(108440);
            }
            else
            {
                OrderStatusText = LookupText(108466);
            }
            // Reports the last index again after the loop. For a non-empty list, UpdateProgress
            // then computes 100.
            Worker.ReportProgress(tradeList.Count - 1, "");
        }
        #endregion

        /// <summary>
        /// Checks one order with the remote order service and submits its shipment. The steps run
        /// in order: fetch the order, require the expected payment and shipping states, run the
        /// filtered check with carrier and waybill number, then submit. Each failure records a
        /// result with updateStatus true and returns false. Exceptions are caught and return false,
        /// or true once the platform has taken the shipment, so the caller only ever sees a bool.
        /// </summary>
        private bool DeliverTrade(TradeInfo item, int mdType, long passportUid, string shopexId)
        {
            bool submitted = false;
            try
            {
                string statusDesc = item.StateDesc;
                FYTrade fyTrade = null;
                // The order is looked up by seller id and trade number. The payload returned by
                // each remote call is decoded before it is inspected.
                ApiResult<string> queryResult = ApiCalls.QueryByKey(LoginInfo.SellerId, item.TradeNo);
                if (!queryResult.result)
                {
                    OrderStatusText = string.Format(LookupText(109428), item.TradeNo, queryResult.code, queryResult.msg);
                    var result = new DeliveryResultInfo();
                    result.TradeNo = item.TradeNo;
                    result.BuyerIdent = item.BuyerIdent;
                    result.IsSucc = false;
                    result.StatusDesc = statusDesc;
                    result.Reason = string.Format(LookupText(109472), queryResult.code, queryResult.msg);
                    AddResult(result, true);
                    return false;
                }
                if (string.IsNullOrWhiteSpace(queryResult.data))
                {
                    OrderStatusText = string.Format(LookupText(109500), item.TradeNo);
                    var result = new DeliveryResultInfo();
                    result.TradeNo = item.TradeNo;
                    result.BuyerIdent = item.BuyerIdent;
                    result.IsSucc = false;
                    result.StatusDesc = statusDesc;
                    result.Reason = LookupText(109540);
                    AddResult(result, true);
                    return false;
                }
                string queryText = PayloadDecoder.Decode(queryResult.data);
                // An error reply is recognised by a marker text inside the decoded payload and
                // then parsed as FyErrorResponse instead of trade details.
                if (queryText.Contains(LookupText(90620)))
                {
                    FyErrorResponse error = JsonConvert.DeserializeObject<FyErrorResponse>(queryText);
                    OrderStatusText = string.Format(LookupText(109428), item.TradeNo, error.msg_code, error.Message);
                    var result = new DeliveryResultInfo();
                    result.TradeNo = item.TradeNo;
                    result.BuyerIdent = item.BuyerIdent;
                    result.IsSucc = false;
                    result.StatusDesc = statusDesc;
                    result.Reason = string.Format(LookupText(109472), error.msg_code, error.Message);
                    AddResult(result, true);
                    return false;
                }
                FyTradeDetailsResponse details = JsonConvert.DeserializeObject<FyTradeDetailsResponse>(queryText);
                // Only the first item is used. An empty Items list throws here, and the catch
                // returns false because nothing has been submitted yet.
                fyTrade = details.Items[0];
                if (fyTrade == null)
                {
                    OrderStatusText = string.Format(LookupText(109562), item.TradeNo);
                    var result = new DeliveryResultInfo();
                    result.TradeNo = item.TradeNo;
                    result.BuyerIdent = item.BuyerIdent;
                    result.IsSucc = false;
                    result.StatusDesc = statusDesc;
                    result.Reason = LookupText(108730);
                    AddResult(result, true);
                    return false;
                }
                // Both states are compared case-insensitively against looked-up texts, and both
                // must match before the filtered check runs.
                if (!fyTrade.pay_status.Equals(LookupText(82942), StringComparison.OrdinalIgnoreCase)
                    || !fyTrade.ship_status.Equals(LookupText(83176), StringComparison.OrdinalIgnoreCase))
                {
                    var result = new DeliveryResultInfo();
                    result.TradeNo = item.TradeNo;
                    result.BuyerIdent = item.BuyerIdent;
                    result.IsSucc = false;
                    result.StatusDesc = statusDesc;
                    result.Reason = LookupText(108926);
                    AddResult(result, true);
                    return false;
                }
                // long.Parse throws FormatException for a trade number that is not numeric. The
                // catch then returns false, since submitted is still false at this point.
                ApiResult<string> checkResult = ApiCalls.QueryWithFilters(LoginInfo.SellerId, long.Parse(item.TradeNo), item.DlyCorp, item.DlyBillNo);
                if (!checkResult.result)
                {
                    log.ErrorFormat(LookupText(109598), item.TradeNo, checkResult.code, checkResult.msg);
                    var result = new DeliveryResultInfo();
                    result.TradeNo = item.TradeNo;
                    result.BuyerIdent = item.BuyerIdent;
                    result.IsSucc = false;
                    result.StatusDesc = statusDesc;
                    result.Reason = checkResult.code + LookupText(20680) + checkResult.msg;
                    AddResult(result, true);
                    return false;
                }
                if (string.IsNullOrWhiteSpace(checkResult.data))
                {
                    log.ErrorFormat(LookupText(109648), item.TradeNo);
                    var result = new DeliveryResultInfo();
                    result.TradeNo = item.TradeNo;
                    result.BuyerIdent = item.BuyerIdent;
                    result.IsSucc = false;
                    result.StatusDesc = statusDesc;
                    result.Reason = LookupText(109694);
                    AddResult(result, true);
                    return false;
                }
                string checkText = PayloadDecoder.Decode(checkResult.data);
                if (checkText.Contains(LookupText(90620)))
                {
                    FyErrorResponse error = JsonConvert.DeserializeObject<FyErrorResponse>(checkText);
                    log.ErrorFormat(LookupText(109708), item.TradeNo, error.msg_code, error.Message);
                    var result = new DeliveryResultInfo();
                    result.TradeNo = item.TradeNo;
                    result.BuyerIdent = item.BuyerIdent;
                    result.IsSucc = false;
                    result.StatusDesc = statusDesc;
                    result.Reason = error.msg_code + LookupText(20680) + error.Message;
                    AddResult(result, true);
                    return false;
                }
                // The platform has taken the carrier and waybill above, so the order counts as
                // shipped even if this call throws. Convert.ToInt32 throws OverflowException for a
                // region id outside the int range; that and any other exception end in the catch
                // below.
                submitted = true;
                ZenmetraApiService.SubmitRefundForm(item.TradeNo, passportUid, shopexId, item.PayFeeTotal.ToString(LookupText(74830)),
                    SyncSession.GetLocalNow(), Convert.ToInt32(shopRegionId), Convert.ToInt32(item.RegionId), SellerType.ShopEx,
                    LoginInfo.SessionId, mdType, item.DlyCorp ?? "", item.DlyBillNo, LoginInfo.ShopAddress, item.ReceiverAddress);
                return true;
            }
            catch (Exception ex)
            {
                // Returns submitted, so an exception before the submit step counts as a failure
                // and one during it counts as shipped.
                log.ErrorFormat(LookupText(109760), item.TradeNo, ex);
                var result = new DeliveryResultInfo();
                result.TradeNo = item.TradeNo;
                result.BuyerIdent = item.BuyerIdent;
                result.IsSucc = false;
                result.StatusDesc = "";
                result.Reason = ex.Message;
                AddResult(result, true);
                return submitted;
            }
        }

        /// <summary>
        /// Merges outcome reports by trade number. The first report for a number is stored as is;
        /// later reports append their reason and update the success flag, buyer and, if allowed,
        /// the status text.
        /// </summary>
        private void AddResult(DeliveryResultInfo entity, bool updateStatus)
        {
            if (entity == null)
            {
                log.Error(LookupText(109368));
                return;
            }
            // TradeNo is compared with string equality, so the two token errors, which both use
            // "", land in one entry.
            DeliveryResultInfo existing = _resultList.Find(o => o.TradeNo == entity.TradeNo);
            if (existing == null)
            {
                _resultList.Add(entity);
                return;
            }
            // Reasons accumulate in order of arrival with a looked-up separator. For example, a
            // DeliverTrade failure "R1" followed by the loop's failure "R2" gives "R1" + separator
            // + "R2".
            existing.Reason = existing.Reason + LookupText(1140) + entity.Reason;
            // Only calls with updateStatus true and a non-empty status may replace the status. The
            // loop's follow-up report, with its empty status and false flag, therefore keeps the
            // status set by DeliverTrade.
            if (updateStatus && !string.IsNullOrEmpty(entity.StatusDesc))
            {
                existing.StatusDesc = entity.StatusDesc;
            }
            // The latest report decides success, so a trade's final flag is the one from the
            // loop's report after DeliverTrade.
            existing.IsSucc = entity.IsSucc;
            if (!string.IsNullOrEmpty(entity.BuyerIdent))
            {
                existing.BuyerIdent = entity.BuyerIdent;
            }
        }

        #region 更新UI
        /// <summary>
        /// Converts a zero-based trade index into a bar percentage for a list of tradeList.Count
        /// trades.
        /// </summary>
        private void UpdateProgress(object _sender, ProgressChangedEventArgs _e)
        {
            int percentProgress = _e.ProgressPercentage;
            // Index 0 returns without changing the bar, so the bar first moves after the second
            // trade.
            if (percentProgress <= 0)
            {
                return;
            }
            // (index + 1) * 100 / Count with integer division. For example, with 4 trades index 1
            // gives 50 and index 3 gives 100; with 3 trades index 1 gives 66.
            this.ProcessValue = (percentProgress + 1) * 100 / tradeList.Count;
           
        }
        #endregion

        /// <summary>
        /// Every user-facing text, config key and marker string in this class is fetched by numeric
        /// id through ResourceLookup.GetString2.
        /// </summary>
        private static string LookupText(int id)
        {
            return ResourceLookup.GetString2(id);
        }
    }
}
