/*
 * Ships a batch of JD orders, either through one carrier picked from a list or through each
 * trade's own saved print form and bill number. Init loads the carrier list from the JD API and
 * the form-to-carrier-code map. InitChoice receives the trades and the shop-specific config and
 * log paths. SaveCommandExecute then validates the input, stamps carrier codes onto each trade and
 * starts DeliverTrades on a background thread. For each trade, DeliverTrades calls DeliverTrade,
 * refreshes the order state, records any failure, updates the progress bar through the UI
 * dispatcher and saves the trade.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using App.JdApi;
using CallForwarder;
using Clock;
using DevExpress.Mvvm;
using Dialogs;
using JdSdk.Domain.Delivery;
using JdSdk.Domain.Order;
using log4net;
using LoginSupport;
using OrderStatusMapping;
using RegionLookup;
using Resources2;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using UserDlyForms = Zenmetra.BLL.UserDlyForms;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// View model for the JD delivery window. LoginInfo must be set before Init and InitChoice run,
    /// because both read it. Init must run before any delivery, because it creates the result list
    /// that AddDeliveryResult searches.
    /// </summary>
    public class DeliveryJDViewModel : ZenmetraViewModel
    {
        #region Declare (声明)

        /// <summary>
        /// Both paths are assigned in InitChoice under the shop key folder, so they stay null until
        /// InitChoice has run.
        /// </summary>
        private string _configPath, _logFileName;

        /// <summary>
        /// Shared by every instance and used by DeliverTrades to find each trade's form and its
        /// mdType.
        /// </summary>
        private static readonly UserDlyForms userDlyForms = new UserDlyForms();
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set to true and back to false by the worker thread in DeliverTrades; it is a plain field
        /// and raises no change notification.
        /// </summary>
        public bool IsProcessing;
        /// <summary>
        /// Reset to zero at the start of each DeliverTrades run and written only by the worker
        /// thread.
        /// </summary>
        private int _completedCount, _failedResultCount;//成功运单数，失败运单数
        /// <summary>
        /// In carrier mode this holds the chosen carrier's display name, which becomes a trade's
        /// DlyCorp.
        /// </summary>
        private string _mailNo;
        /// <summary>
        /// In carrier mode this holds the chosen carrier's code, which becomes every trade's
        /// DlyCorpCode.
        /// </summary>
        private string _senderName;
        /// <summary>
        /// Region id resolved from the shop's province, city and district just before the worker
        /// starts; it is passed as an int to the queued delivery submission.
        /// </summary>
        private long _cuid;
        private DeliveryType _deliveryOfficeType;
        /// <summary>
        /// Holds one entry per failed trade number, merged by AddDeliveryResult, and is shown by
        /// the new-style log window.
        /// </summary>
        private List<DeliveryResultInfo> _deliveryResults;

        /// <summary>
        /// Static map from a user form's name to an integer carrier code. It is rebuilt by
        /// InitializeDlyCorpsDic on every Init, and SaveCommandExecute reads it in form mode.
        /// </summary>
        private static readonly ConcurrentDictionary<string, int> dlyComCodeJD = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// Static lookup from a carrier code to an integer value. It is built once per process, on
        /// first need, by CreateDlyCorpPrintTypes.
        /// </summary>
        private static Dictionary<string, int> dlyCorpPrintTypes;

        /// <summary>
        /// Used at the end of each loop pass in DeliverTrades to store the trade, with its updated
        /// ship status and state.
        /// </summary>
        private Trade tradeBLL = new Trade();//创建交易对象
        private List<TradeInfo> _trades = null;
        #endregion

        #region Public Property
        /// <summary>
        /// Only wires the three link and selection commands; data loading waits for Init and
        /// InitChoice.
        /// </summary>
        public DeliveryJDViewModel()
        {
            DlyTypeChangedCommand = new DelegateCommand(DlyTypeChangedCommandExecute);
            LnkViewLogNewCommand = new DelegateCommand(LnkViewLogNewCommandExecute);
            LnkViewLogCommand = new DelegateCommand(LnkViewLogCommandExecute);
        }

        public DelegateCommand DlyTypeChangedCommand { get; set; }
        public DelegateCommand LnkViewLogNewCommand { get; set; }
        public DelegateCommand LnkViewLogCommand { get; set; }
        public LoginInfo LoginInfo { get; set; }//登录信息
        /// <summary>
        /// Private wrapper over _trades; it stays null until InitChoice supplies the list.
        /// </summary>
        private List<TradeInfo> Trades//待处理的交易
        {
            get { return _trades; }
            set { this._trades = value; }
        }

        public int tabControlSelectedIndex;
        /// <summary>
        /// SetProcessingState sets this to 0 when idle and to 1 while a delivery runs.
        /// </summary>
        public int TabControlSelectedIndex
        {
            get { return tabControlSelectedIndex; }
            set
            {

                if (tabControlSelectedIndex != value)
                {
                    tabControlSelectedIndex = value;
                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        private bool _dlyTypeIsEnabled;
        /// <summary>
        /// Cleared while processing, so the delivery mode cannot change mid-run.
        /// </summary>
        public bool DlyTypeIsEnabled
        {
            get { return _dlyTypeIsEnabled; }
            set { if (_dlyTypeIsEnabled != value) { _dlyTypeIsEnabled = value; this.RaisePropertyChanged("DlyTypeIsEnabled"); } }
        }

        private int _dlyTypeSelectedIndex;
        /// <summary>
        /// 0 means every trade ships with the carrier picked from DlyCorpList. Any other value
        /// means each trade uses its own DlyForm and DlyBillNo.
        /// </summary>
        public int DlyTypeSelectedIndex
        {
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

        private ObservableCollection<CodeNameListItem> _dlyCorpList;
        /// <summary>
        /// Always begins with the placeholder item whose code is "1", followed by the API carriers
        /// in Sequence order.
        /// </summary>
        public ObservableCollection<CodeNameListItem> DlyCorpList
        {
            get { return _dlyCorpList; }
            set
            {
                if (_dlyCorpList != value)
                {
                    _dlyCorpList = value;
                    this.RaisePropertyChanged("DlyCorpList");
                }
            }
        }
        private CodeNameListItem _dlyCorpSelectedItem;
        public CodeNameListItem DlyCorpSelectedItem
        {
            get { return _dlyCorpSelectedItem; }
            set
            {
                if (_dlyCorpSelectedItem != value)
                {
                    _dlyCorpSelectedItem = value;
                    this.RaisePropertyChanged("DlyCorpSelectedItem");
                }
            }
        }
        private int _dlyCorpSelectedIndex;
        /// <summary>
        /// Restored from Config.txt in InitChoice and written back after each save attempt that
        /// passes validation.
        /// </summary>
        public int DlyCorpSelectedIndex
        {
            get { return _dlyCorpSelectedIndex; }
            set
            {
                if (_dlyCorpSelectedIndex != value)
                {
                    _dlyCorpSelectedIndex = value;
                    this.RaisePropertyChanged("DlyCorpSelectedIndex");
                }
            }
        }
        private string _orderStatus;
        /// <summary>
        /// Set from the worker thread through SetOrderStatus, to show which trade is being handled.
        /// </summary>
        public string OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                if (_orderStatus != value)
                {
                    _orderStatus = value;
                    this.RaisePropertyChanged("OrderStatus");
                }
            }
        }

        private string _counterStatus;
        public string CounterStatus
        {
            get { return _counterStatus; }
            set
            {
                if (_counterStatus != value)
                {
                    _counterStatus = value;
                    this.RaisePropertyChanged("CounterStatus");
                }
            }
        }
        private int _progressBarMaximum;
        /// <summary>
        /// Set to the number of trades at the start of DeliverTrades; ProgressBarValue is then
        /// raised by one per trade.
        /// </summary>
        public int ProgressBarMaximum
        {
            get { return _progressBarMaximum; }
            set
            {
                if (_progressBarMaximum != value)
                {
                    _progressBarMaximum = value;
                    this.RaisePropertyChanged("ProgressBarMaximum");
                }
            }
        }

        private int _progressBarValue;
        public int ProgressBarValue
        {
            get { return _progressBarValue; }
            set
            {
                if (_progressBarValue != value)
                {
                    _progressBarValue = value;
                    this.RaisePropertyChanged("ProgressBarValue");
                }
            }
        }

        private Visibility _progressVisibility;
        public Visibility ProgressVisibility
        {
            get { return _progressVisibility; }
            set
            {
                if (_progressVisibility != value)
                {
                    _progressVisibility = value;
                    this.RaisePropertyChanged("ProgressVisibility");
                }
            }
        }

        private Visibility dlyCorpVisibility;//物流公司 名称 下拉列表 是否可编辑
        public Visibility DlyCorpVisibility
        {
            get { return dlyCorpVisibility; }
            set { if (dlyCorpVisibility != value) { dlyCorpVisibility = value; this.RaisePropertyChanged("DlyCorpVisibility"); } }
        }

        private bool btnOKEnabled;
        public bool BtnOKEnabled
        {
            get { return btnOKEnabled; }
            set { if (btnOKEnabled != value) { btnOKEnabled = value; this.RaisePropertyChanged("BtnOKEnabled"); } }
        }


        private bool sendMessageEnabled;
        public bool SendMessageEnabled
        {
            get { return sendMessageEnabled; }
            set { if (sendMessageEnabled != value) { sendMessageEnabled = value; this.RaisePropertyChanged("SendMessageEnabled"); } }
        }

        private bool isSendMessage;
        public bool IsSendMessage
        {
            get { return isSendMessage; }
            set { if (isSendMessage != value) { isSendMessage = value; this.RaisePropertyChanged("IsSendMessage"); } }
        }

        #endregion

        #region Init(JD)
        /// <summary>
        /// Order matters: the carrier list and the form map must be loaded before
        /// SetProcessingState puts the UI into its idle state and the result list is created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        public void Init()
        {
            InitializeDlyCorps();

            InitializeDlyCorpsDic();
            SetProcessingState(0);
            _deliveryResults = new List<DeliveryResultInfo>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void InitializeDlyCorps()
        {
            DlyCorpList = new ObservableCollection<CodeNameListItem>();
            DlyCorpList.Add(new CodeNameListItem("1", "快递公司"));
            // Needs LoginInfo.SessionKey; if the call returns null or no list, only the
            // placeholder remains.
            LogisticsCompanies logisticsCompanies = JdApiGateway.GetLogisticsCompanies(LoginInfo.SessionKey);

            if (logisticsCompanies != null && logisticsCompanies.LogisticsList != null)
            {
                // The API's list is sorted in place by ascending Sequence. The placeholder was
                // added before the loop, so it stays at index 0.
                List<LogisticsCompany> tempLogisticsList = logisticsCompanies.LogisticsList;
                //对公司名称进行排序
                tempLogisticsList.Sort(delegate (LogisticsCompany logistic1, LogisticsCompany logistic2) { return logistic1.Sequence.CompareTo(logistic2.Sequence); });
                foreach (LogisticsCompany item in tempLogisticsList)
                {
                    CodeNameListItem codeNameItem = new CodeNameListItem(item.LogisticsId.ToString(), item.LogisticsName);
                    DlyCorpList.Add(codeNameItem);
                }
            }

            if (DlyCorpList.Count > 0)
            {
                // This selects the placeholder, so the user must actively choose a real carrier
                // before carrier-mode validation will pass.
                DlyCorpSelectedItem = DlyCorpList[0];
            }
        }
        #endregion

        #region InitChoice
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        public void InitChoice(List<TradeInfo> trades, DeliveryType dlyType)
        {
            _deliveryOfficeType = dlyType;
            this._trades = trades;
            _configPath = Path.Combine(ShopLoader.GetShopKey(LoginInfo), "Config.txt");
            // The log file's path is set nowhere else; it is kept beside the settings file.
            _logFileName = Path.Combine(ShopLoader.GetShopKey(LoginInfo), "DeliveryJD.log");
            // A missing key or file gives index 0.
            DlyCorpSelectedIndex = IniAccess.GetInt(_configPath, "Params", "DlyCorpSelectedIndex", 0);
        }
        #endregion

        #region Command
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void LnkViewLogNewCommandExecute()
        {
            // Shows the failure list gathered in _deliveryResults; it holds entries only after a
            // run has recorded failures.
            DeliveryLog logWindow = new DeliveryLog(_deliveryResults);
            logWindow.Show();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void LnkViewLogCommandExecute()
        {
            try
            {
                // Explorer is given the log path directly; any exception from Process.Start is
                // shown in an error box instead of being raised.
                Process.Start("EXPLORER.EXE", _logFileName);
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowMessage(e.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void DlyTypeChangedCommandExecute()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        protected override void SaveCommandExecute(Window win)
        {
            // Form mode: the first trade that lacks a form name or a bill number stops the whole
            // run, with a message that names its trade number.
            if (DlyTypeSelectedIndex != 0)
            {
                foreach (TradeInfo td in Trades)
                {
                    if (string.IsNullOrWhiteSpace(td.DlyForm))
                    {
                        MessageBoxHelper.ShowMessage(string.Concat(GetResourceText(110758), td.TradeNo, GetResourceText(250112)));
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(td.DlyBillNo))
                    {
                        MessageBoxHelper.ShowMessage(string.Concat(GetResourceText(110758), td.TradeNo, GetResourceText(110812)));
                        return;
                    }
                }
            }
            else if (DlyCorpSelectedItem == null || DlyCorpSelectedItem.Code.Equals("1"))
            {
                // Carrier mode: the placeholder (code "1") or no selection counts as nothing
                // chosen.
                MessageBoxHelper.ShowMessage("请先选择要使用的物流公司。", "提醒", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;

            }

            // This overrides the type passed to InitChoice, so the ONLINE branch below runs on
            // every call that gets this far.
            _deliveryOfficeType = DeliveryType.ONLINE;
            if (DlyTypeSelectedIndex == 0)
            {
                // The carrier's Name goes into _mailNo and its Code into _senderName, which is the
                // reverse of what the field names suggest.
                _mailNo = DlyCorpSelectedItem.Name;
                _senderName = DlyCorpSelectedItem.Code;
            }

            // Checked after the input checks but before any UI state changes, so going offline
            // leaves the window editable.
            if (!LoginInfo.IsOnline)
            {
                MessageBoxHelper.ShowMessage(GetResourceText(110840));
                return;
            }

            // This locks the controls and shows progress; the empty-list branch below undoes it
            // with SetProcessingState(0).
            SetProcessingState(1);
            SetOrderStatus("正在准备...");

            if (_deliveryOfficeType == DeliveryType.ONLINE)
            {
                foreach (TradeInfo td in Trades)
                {
                    if (DlyTypeSelectedIndex != 0)
                    {
                        int printType = 0;
                        // If the form name has no entry in the map, TryGetValue leaves printType
                        // at 0, so DlyCorpCode becomes "0".
                        dlyComCodeJD.TryGetValue(td.DlyForm, out printType);
                        td.DlyCorpCode = printType.ToString();
                    }
                    else
                    {
                        td.DlyCorpCode = _senderName;
                        td.DlyCorp = _mailNo;
                    }
                }
            }

            List<TradeInfo> tdlist = Trades;
            if (tdlist.Count == 0)
            {
                SetProcessingState(0);
                MessageBoxHelper.ShowCaptionMessage("请选择要发货的订货单！", GetResourceText(732));
            }
            else
            {
                // Resolved on the UI thread before the worker starts, because DeliverTrade reads
                // _cuid for every trade.
                _cuid = RegionResolver.ResolveRegionId(LoginInfo.ShopState, LoginInfo.ShopCity, LoginInfo.ShopDistrict);

                // Deliveries run off the UI thread. IsBackground means an unfinished run does not
                // keep the process alive after the window closes.
                Thread thread = new Thread(new ParameterizedThreadStart(DeliverTrades));
                thread.IsBackground = true;
                thread.Start(tdlist);
            }

            //写入INI
            IniAccess.WriteInt(_configPath, "Params", "DlyCorpSelectedIndex", DlyCorpSelectedIndex);
        }

        #region Modify Delivery (发货主操作)(JD)

        /// <summary>
        /// Worker-thread loop over the trade list. Each trade is delivered, its order is queried
        /// again for its final state, and it is counted, added to the log, advanced on the progress
        /// bar and saved. Calls are spaced by 100 ms sleeps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void DeliverTrades(object obj)
        {
            // The progress delegate is created on first use and reused for every trade.
            ThreadStart start = null;
            IsProcessing = true;

            _completedCount = 0;
            _failedResultCount = 0;

            // Always receives the tdlist passed to Thread.Start in SaveCommandExecute.
            var tradeinfoList = obj as List<TradeInfo>;

            try
            {
                // Each run starts a new log. A failed delete, for example when the file is locked,
                // is ignored, and WriteLog then appends to the old file.
                if (File.Exists(_logFileName))
                    File.Delete(_logFileName);
            }
            catch
            {
            }
            WriteLog(GetResourceText(110876));

            bool result = false;
            SetProgressMaximum(tradeinfoList.Count);

            List<TradeInfo> lst = new List<TradeInfo>();
            foreach (TradeInfo item in tradeinfoList)
            {
                // mdType stays 0 when no user form matches the trade's DlyForm. It only reaches
                // DeliverTrade as d, which forwards it into the queued submission.
                int mdType = 0; //标准类型发货
                UserDlyFormsInfo userKdTemplateInfo = null;
                userKdTemplateInfo = userDlyForms.GetUserKDFormInfo(item.DlyForm);

                if (userKdTemplateInfo != null)
                {
                    mdType = userKdTemplateInfo.MdType;
                }

                if (DlyTypeSelectedIndex == 0)
                {
                    // In carrier mode, a trade that already has a DlyCorp keeps it; a blank one
                    // takes the chosen carrier name.
                    item.DlyCorp = string.IsNullOrEmpty(item.DlyCorp) ? _mailNo : item.DlyCorp;
                }

                SetOrderStatus(string.Format(GetResourceText(110892), item.TradeNo));
                result = DeliverTrade(item, mdType);
                // Each trade waits at least 200 ms in the two sleeps, so 50 trades add about 10
                // seconds beyond the API time.
                Thread.Sleep(100);

                SetOrderStatus(string.Format(GetResourceText(109242), item.TradeNo));
                string stateDesc = "";
                // The order is fetched a second time after the delivery attempt, whatever the
                // result, so the stored state and waybill show the post-delivery status.
                JdSdk.Domain.Order.OrderInfo order = JdApiGateway.GetOrderInfo(item.TradeNo, LoginInfo.SessionKey, GetResourceText(110924));
                if (order != null)
                {
                    stateDesc = TradeStatusResolver.LookupStatusName(order.OrderState);
                    WriteLog(string.Concat(GetResourceText(110992), item.TradeNo, GetResourceText(111002), stateDesc));
                    item.State = order.OrderState;
                    item.StateInt = (int)TradeStatusResolver.MapTradeStatus(order.OrderState);
                    item.StateDesc = stateDesc;

                    if (!string.IsNullOrEmpty(order.Waybill))
                    {
                        item.WuliuId = order.LogisticsId;
                        item.DlyBillNo = order.Waybill;
                    }
                }
                Thread.Sleep(100);

                if (result)
                {
                    _completedCount++;
                    item.ShipStatus = 1;
                    lst.Add(item);
                    SetOrderStatus(string.Format(GetResourceText(109282), item.TradeNo));
                }
                else
                {
                    // A failed trade gets ShipStatus 3 and one more result entry. Its Reason is
                    // appended to any reason DeliverTrade already recorded, and its status text
                    // replaces the old one when stateDesc is non-empty.
                    _failedResultCount++;
                    item.ShipStatus = 3;
                    SetOrderStatus(string.Format(GetResourceText(109308), item.TradeNo));

                    DeliveryResultInfo failedInfo = new DeliveryResultInfo();
                    failedInfo.TradeNo = item.TradeNo;
                    failedInfo.BuyerIdent = item.BuyerIdent;
                    failedInfo.IsSucc = false;
                    failedInfo.StatusDesc = stateDesc;
                    failedInfo.Reason = GetResourceText(108282);
                    AddDeliveryResult(failedInfo, true);
                }

                // The arguments are successes, failures and the total count. For example, after 3
                // of 5 trades with 2 successes, this shows 2, 1 and 5.
                SetCounterStatus(string.Format("已发{0}条/完成{1}条/剩余{2}条", _completedCount, _failedResultCount, tradeinfoList.Count));

                if (start == null)
                {
                    start = new ThreadStart(IncreaseProgress);
                }
                // Invoke is synchronous, so the worker waits until the UI thread has raised
                // ProgressBarValue.
                MainWindow.GetInstance().Dispatcher.Invoke(start, new object[0]);

                // Every trade is saved, whether it succeeded or failed, so ShipStatus 1 or 3 and
                // the refreshed state are stored.
                tradeBLL.Update(item);
            }

            SetOrderStatus(GetResourceText(108440));
            WriteLog(GetResourceText(111018));
            // The loop ends without calling SetProcessingState(0), so the progress tab stays
            // visible after the run.
            IsProcessing = false;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void SetProgressMaximum(int c)
        {
            ProgressBarMaximum = c;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void SetProcessingState(int c)
        {
            if (c == 0)
            {
                TabControlSelectedIndex = 0;
                DlyTypeIsEnabled = true;
                ProgressVisibility = Visibility.Collapsed;
                BtnOKEnabled = true;
                SendMessageEnabled = true;
            }
            else
            {
                TabControlSelectedIndex = 1;
                DlyTypeIsEnabled = false;
                ProgressVisibility = Visibility.Visible;
                BtnOKEnabled = false;
                SendMessageEnabled = false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void SetOrderStatus(object c)
        {
            this.OrderStatus = c.ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void SetCounterStatus(object c)
        {
            this.CounterStatus = c.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void AddDeliveryResult(DeliveryResultInfo entity, bool overwriteStatus)
        {
            if (entity == null)
            {
                return;
            }

            // Find returns the first entry with an equal TradeNo.
            DeliveryResultInfo deliveryResult = this._deliveryResults.Find(o => o.TradeNo == entity.TradeNo);

            if (deliveryResult != null)
            {
                deliveryResult.Reason = string.Concat(deliveryResult.Reason, GetResourceText(1140), entity.Reason);

                if (overwriteStatus && !string.IsNullOrEmpty(entity.StatusDesc))
                {
                    deliveryResult.StatusDesc = entity.StatusDesc;
                }
                deliveryResult.IsSucc = entity.IsSucc;

                if (!string.IsNullOrEmpty(entity.BuyerIdent))
                {
                    deliveryResult.BuyerIdent = entity.BuyerIdent;
                }
            }
            else
            {

                _deliveryResults.Add(entity);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void WriteLog(string c)
        {
            using (Stream fileStream = File.Open(_logFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    // The timestamp format comes from a resource string, and the message follows
                    // it directly with no added separator.
                    streamWriter.WriteLine(DateTime.Now.ToString(GetResourceText(111034)) + c);
                    streamWriter.Close();
                }
                fileStream.Close();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private bool DeliverTrade(TradeInfo c, int d)
        {
            JdSdk.Domain.Order.OrderInfo order = null;
            ApiResult apiResult = null;
            try
            {
                // This starts as the trade's stored description and is replaced once the order is
                // fetched.
                string statusDesc = c.StateDesc;
                order = JdApiGateway.GetOrderInfo(c.TradeNo, LoginInfo.SessionKey, GetResourceText(110924));

                // overwriteStatus is false here, so an existing entry's status text is kept.
                if (order == null)
                {
                    WriteLog(string.Concat(GetResourceText(111078), c.TradeNo, GetResourceText(111086)));
                    DeliveryResultInfo notFound = new DeliveryResultInfo();
                    notFound.TradeNo = c.TradeNo;
                    notFound.BuyerIdent = c.BuyerIdent;
                    notFound.IsSucc = false;
                    notFound.StatusDesc = c.StateDesc;
                    notFound.Reason = GetResourceText(111124);
                    AddDeliveryResult(notFound, false);
                    return false;
                }

                statusDesc = TradeStatusResolver.LookupStatusName(order.OrderState);
                c.State = order.OrderState;
                c.StateInt = (int)TradeStatusResolver.MapTradeStatus(order.OrderState);
                c.StateDesc = statusDesc;

                // A waybill already on the platform replaces the trade's DlyBillNo, and that
                // number is what SopOutstorage sends below.
                if (!string.IsNullOrEmpty(order.Waybill))
                {
                    c.WuliuId = order.LogisticsId;
                    c.DlyBillNo = order.Waybill;
                }

                // Only orders whose state equals one of the two resource strings go on to
                // outstorage.
                if (order.OrderState != GetResourceText(111160) && order.OrderState != GetResourceText(111206))
                {
                    WriteLog(string.Concat(GetResourceText(111078), c.TradeNo, GetResourceText(111250)));
                    DeliveryResultInfo wrongState = new DeliveryResultInfo();
                    wrongState.TradeNo = c.TradeNo;
                    wrongState.BuyerIdent = c.BuyerIdent;
                    wrongState.IsSucc = false;
                    wrongState.StatusDesc = statusDesc;
                    wrongState.Reason = GetResourceText(111326);
                    AddDeliveryResult(wrongState, true);
                    return false;
                }

                // The trade's DlyCorpCode was set in SaveCommandExecute: from the form map in form
                // mode, or from the carrier code in carrier mode.
                apiResult = JdApiGateway.SopOutstorage(c.TradeNo, c.DlyCorpCode, c.DlyBillNo, LoginInfo.SessionKey);

                if (apiResult.IsError)
                {
                    string[] textArray = new string[5];
                    textArray[0] = GetResourceText(111078);
                    textArray[1] = c.TradeNo;
                    textArray[2] = GetResourceText(1140);
                    textArray[3] = apiResult.ErrMsg;
                    textArray[4] = GetResourceText(111386);
                    WriteLog(string.Concat(textArray));

                    DeliveryResultInfo failed = new DeliveryResultInfo();
                    failed.TradeNo = c.TradeNo;
                    failed.BuyerIdent = c.BuyerIdent;
                    failed.IsSucc = false;
                    failed.StatusDesc = statusDesc;
                    failed.Reason = apiResult.ErrMsg;
                    AddDeliveryResult(failed, false);
                    return false;
                }

                c.ConsignTime = DateTime.Now;//交易的发货时间
                WriteLog(string.Concat(GetResourceText(111078), c.TradeNo, GetResourceText(111400)));

                // Runs only after a successful outstorage. d is the mdType from DeliverTrades.
                // Convert.ToInt32 throws OverflowException for a region id above the Int32 range,
                // and the catch below then returns false even though outstorage has already been
                // sent.
                DeliverySyncWorker.QueueDeliverySubmission(
                    c.TradeNo,
                    c.PayFeeTotal.ToString(GetResourceText(74830)),
                    SyncSession.GetLocalNow(),
                    Convert.ToInt32(_cuid),
                    Convert.ToInt32(c.RegionId),
                    c.DlyCorp ?? "",
                    SellerType.Main,
                    LoginInfo.ShopIdent,
                    d,
                    c.DlyBillNo,
                    LoginInfo.ShopAddress,
                    c.ReceiverAddress ?? "");

                return true;
            }
            catch (Exception e0)
            {
                // Only logs here. DeliverTrades adds the generic failure entry for this trade.
                string[] failureParts = new string[5];
                failureParts[0] = GetResourceText(111078);
                failureParts[1] = c.TradeNo;
                failureParts[2] = GetResourceText(1140);
                failureParts[3] = e0.Message;
                failureParts[4] = GetResourceText(111386);
                WriteLog(string.Concat(failureParts));
                return false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]/*JIT运行库中不使该方法内联*/
        private void InitializeDlyCorpsDic()
        {
            dlyComCodeJD.Clear();
            UserDlyForms v = new UserDlyForms();
            List<UserDlyFormsInfo> forms = v.GetListNoCache();
            bool u = forms != null ? forms.Count >= 1 : false;
            if (!u)
            {
                logger.ErrorFormat(GetResourceText(250136), new object[0]);
                return;
            }

            foreach (var item in forms)
            {
                // Forms without a carrier code are skipped.
                string tbCode = item.DlyCorpTBCode;
                if (tbCode == null)
                {
                    continue;
                }

                if (dlyCorpPrintTypes == null)
                {
                    // Built once per process and shared by all instances, because the field is
                    // static.
                    dlyCorpPrintTypes = CreateDlyCorpPrintTypes();
                }

                int printType;
                if (dlyCorpPrintTypes.TryGetValue(tbCode, out printType))
                {
                    // TryAdd keeps the first code for a repeated form name, and codes missing from
                    // the lookup add nothing.
                    dlyComCodeJD.TryAdd(item.FormName, printType);
                }
            }
        }

        /// <summary>
        /// Builds a lookup from 24 resource-text keys to fixed integer codes. Dictionary.Add throws
        /// ArgumentException if two resource texts are equal. The exception leaves
        /// dlyCorpPrintTypes null, so the next call builds it again.
        /// </summary>
        private static Dictionary<string, int> CreateDlyCorpPrintTypes()
        {
            Dictionary<string, int> types = new Dictionary<string, int>(24);
            types.Add(GetResourceText(29250), 465);
            types.Add(GetResourceText(29228), 470);
            types.Add(GetResourceText(29196), 463);
            types.Add(GetResourceText(43536), 1327);
            types.Add(GetResourceText(58726), 1409);
            types.Add(GetResourceText(111496), 2096);
            types.Add(GetResourceText(111510), 2130);
            types.Add(GetResourceText(29218), 1499);
            types.Add(GetResourceText(29238), 1748);
            types.Add(GetResourceText(58736), 2009);
            types.Add(GetResourceText(29188), 467);
            types.Add(GetResourceText(111520), 5419);
            types.Add(GetResourceText(111532), 1549);
            types.Add(GetResourceText(111542), 2461);
            types.Add(GetResourceText(43368), 2094);
            types.Add(GetResourceText(29260), 1747);
            types.Add(GetResourceText(111550), 3044);
            types.Add(GetResourceText(58752), 2016);
            types.Add(GetResourceText(111560), 471);
            types.Add(GetResourceText(111568), 2460);
            types.Add(GetResourceText(111580), 2462);
            types.Add(GetResourceText(43416), 2170);
            types.Add(GetResourceText(43380), 2100);
            types.Add(GetResourceText(58764), 2465);
            return types;
        }

        #endregion

        #region Private Method
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IncreaseProgress()
        {
            ProgressBarValue += 1;
        }

        /// <summary>
        /// Forwards the numeric id to ResourceLookup.GetString2. Every user-visible text and log
        /// fragment in the class, and the allowed order states, come from here.
        /// </summary>
        private static string GetResourceText(int id)
        {
            return ResourceLookup.GetString2(id);
        }
        #endregion
    }
}
