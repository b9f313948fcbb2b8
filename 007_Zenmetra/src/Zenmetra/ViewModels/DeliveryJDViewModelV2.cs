/*
 * Runs a batch shipment of JD orders from a WPF dialog and reports the progress and per-order
 * results. Init loads the logistics companies from the JD API into the combo box, builds the
 * static map from delivery form name to logistics id and resets the controls. InitChoice then
 * supplies the trades and restores the saved company choice. SaveCommandExecute validates the
 * input, stamps a company code onto each trade and starts a background thread running
 * StartProcess. For each trade, StartProcess calls BusinessProcess (fetch order, check state, send
 * waybill, queue sync), re-reads the order state and tallies counts. Results are merged per trade
 * number in _deliveryResults and appended line by line to a text log.
 */
using App.JdApi;
using Clock;
using DevExpress.Mvvm;
using Dialogs;
using JdSdk.Domain.Delivery;
using log4net;
using LoginSupport;
using OrderStatusMapping;
using RegionLookup;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    //京东V2
    public class DeliveryJDViewModelV2 : ZenmetraViewModel
    {
        /// <summary>
        /// Shared form catalogue that StartProcess uses to look up each trade's delivery form info,
        /// including its MdType and carrier code.
        /// </summary>
        static readonly UserDlyForms userDlyForms = new UserDlyForms();
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static map from delivery form name to logistics id, shared by all instances.
        /// InitDicKdInfo clears and refills it, and SaveCommandExecute reads it when the company
        /// comes from each trade's own form.
        /// </summary>
        static readonly ConcurrentDictionary<string, int> _resultPlusStatueCodeDic = new ConcurrentDictionary<string, int>();
        /// <summary>
        /// Built once by the first InitDicKdInfo call that reaches a form with a non-null code,
        /// then reused for the life of the process.
        /// </summary>
        static Dictionary<string, int> _dlyCorpCodeIds;
        private string _shipChoiceDir;
        /// <summary>
        /// Ini file path set in InitChoice; it is used to restore and save DlyCorpSelectedIndex per
        /// shop.
        /// </summary>
        private string _shipChoice;
        /// <summary>
        /// Text log that WrileFile appends to. StartProcess deletes it at the start of each run,
        /// and LnkViewLog opens it in Notepad.
        /// </summary>
        private string _resultPath;
        /// <summary>
        /// Set true when StartProcess begins and reset to false only after its loop finishes.
        /// </summary>
        public bool IsProcessing = false;//是否处理中
        /// <summary>
        /// Success and failure tallies, both reset to 0 at the start of each run.
        /// </summary>
        private int _succ = 0;
        private int _fail = 0;
        /// <summary>
        /// Holds the selected company's display name; _dlyCorpCode below holds its code. Both are
        /// filled only when DlyTypeSelectedIndex is 0.
        /// </summary>
        private string _shopTypeCode;
        private string _dlyCorpCode;
        /// <summary>
        /// Region id resolved from the shop's state, city and district before the worker starts; it
        /// is passed to the sync queue as an int.
        /// </summary>
        private long _kdId;
        private DeliveryType _dlyType;
        private Dictionary<string, DlyCorpInfo> _corpInfos;
        /// <summary>
        /// One entry per trade number, merged by AddDeliveryResult. It is created in Init, so Init
        /// must run before any shipment.
        /// </summary>
        private List<DeliveryResultInfo> _deliveryResults;
        private Trade _trade;
        private List<TradeInfo> _Trades;
        /// <summary>
        /// 订单列表
        /// </summary>
        private List<TradeInfo> Trades
        {
            get { return _Trades; }
            set { _Trades = value; }
        }

        /// <summary>
        /// Must be assigned before Init, because InitComboBox reads SessionKey from it.
        /// </summary>
        public LoginInfo LoginInfo { get; set; }

        /// <summary>
        /// SetControlState sets this to 1 when a run starts and back to 0 when idle.
        /// </summary>
        public int tabControlSelectedIndex = 0;
        /// <summary>
        /// tab控件选择位置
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
                    RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }
        private bool _dlyTypeIsEnabled = true;
        /// <summary>
        /// 配送类型是否可用
        /// </summary>
        public bool DlyTypeIsEnabled
        {
            get { return _dlyTypeIsEnabled; }
            set
            {
                if (_dlyTypeIsEnabled != value)
                {
                    _dlyTypeIsEnabled = value;
                    RaisePropertyChanged("DlyTypeIsEnabled");
                }
            }
        }
        /// <summary>
        /// A value of 0 applies the company chosen in the combo box to every trade. Any other value
        /// takes each trade's company from its own delivery form through _resultPlusStatueCodeDic.
        /// </summary>
        private int _dlyTypeSelectedIndex = 0;
        /// <summary>
        /// 配送类型选择位置
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            get { return _dlyTypeSelectedIndex; }
            set
            {
                if (_dlyTypeSelectedIndex != value)
                {
                    _dlyTypeSelectedIndex = value;
                    RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }
        private ObservableCollection<CodeNameListItem> _DlyCorpList;
        /// <summary>
        /// 快递公司列表
        /// </summary>
        public ObservableCollection<CodeNameListItem> DlyCorpList
        {
            get
            {
                return _DlyCorpList;
            }
            set
            {
                if (_DlyCorpList != value)
                {
                    _DlyCorpList = value;
                    RaisePropertyChanged("DlyCorpList");
                }
            }
        }
        private CodeNameListItem _DlyCorpSelectedItem;
        /// <summary>
        /// 快递公司选择项
        /// </summary>
        public CodeNameListItem DlyCorpSelectedItem
        {
            get { return _DlyCorpSelectedItem; }
            set
            {
                if (_DlyCorpSelectedItem != value)
                {
                    _DlyCorpSelectedItem = value;
                    RaisePropertyChanged("DlyCorpSelectedItem");
                }
            }
        }
        /// <summary>
        /// Stored per shop in the ini file: written after each save and read back in InitChoice.
        /// </summary>
        private int _DlyCorpSelectedIndex = 0;
        /// <summary>
        /// 快递公司选择位置
        /// </summary>
        public int DlyCorpSelectedIndex
        {
            get { return _DlyCorpSelectedIndex; }
            set
            {
                if (_DlyCorpSelectedIndex != value)
                {
                    _DlyCorpSelectedIndex = value;
                    RaisePropertyChanged("DlyCorpSelectedIndex");
                }
            }
        }
        /// <summary>
        /// Written from the background thread as each trade moves through sync, re-query and
        /// outcome.
        /// </summary>
        private string _OrderStatus = "";
        /// <summary>
        /// 订单状态
        /// </summary>
        public string OrderStatus
        {
            get { return _OrderStatus; }
            set
            {
                if (_OrderStatus != value)
                {
                    _OrderStatus = value;

                    RaisePropertyChanged("OrderStatus");
                }
            }
        }
        /// <summary>
        /// Shows the running success count, failure count and total, formatted in StartProcess.
        /// </summary>
        private string _CounterStatus = "";
        /// <summary>
        /// 计数器状态
        /// </summary>
        public string CounterStatus
        {
            get { return _CounterStatus; }
            set
            {
                if (_CounterStatus != value)
                {
                    _CounterStatus = value;
                    RaisePropertyChanged("CounterStatus");
                }
            }
        }
        /// <summary>
        /// Set to the number of trades at the start of a run.
        /// </summary>
        private int _ProgressBarMaximum;
        /// <summary>
        /// 进度条最大值
        /// </summary>
        public int ProgressBarMaximum
        {
            get { return _ProgressBarMaximum; }
            set
            {
                if (_ProgressBarMaximum != value)
                {
                    _ProgressBarMaximum = value;
                    RaisePropertyChanged("ProgressBarMaximum");
                }
            }
        }
        /// <summary>
        /// Incremented by one per trade through the UI dispatcher, so it reaches ProgressBarMaximum
        /// when the loop ends.
        /// </summary>
        private int _ProgressBarValue;
        /// <summary>
        /// 进度条值
        /// </summary>
        public int ProgressBarValue
        {
            get { return _ProgressBarValue; }
            set
            {
                if (_ProgressBarValue != value)
                {
                    _ProgressBarValue = value;
                    RaisePropertyChanged("ProgressBarValue");
                }
            }
        }
        private Visibility _progressVisibility;
        /// <summary>
        /// 进度条可视性
        /// </summary>
        public Visibility ProgressVisibility
        {
            get
            {
                return _progressVisibility;
            }
            set
            {
                if (_progressVisibility != value)
                {
                    _progressVisibility = value;
                    RaisePropertyChanged("ProgressVisibility");
                }
            }
        }
        private Visibility _dlyCorpVisibility;
        public Visibility DlyCorpVisibility
        {
            get
            {
                return _dlyCorpVisibility;
            }
            set
            {
                if (_dlyCorpVisibility != value)
                {
                    _dlyCorpVisibility = value;
                    RaisePropertyChanged("DlyCorpVisibility");
                }
            }
        }
        private bool _BtnOKEnabled;
        /// <summary>
        /// 确认按钮是否可用
        /// </summary>
        public bool BtnOKEnabled
        {
            get { return _BtnOKEnabled; }
            set
            {
                if (_BtnOKEnabled != value)
                {
                    _BtnOKEnabled = value;
                    RaisePropertyChanged("BtnOKEnabled");
                }
            }
        }
        private bool _btnSendMessageEnabled;
        /// <summary>
        /// 发送消息按钮是否可用
        /// </summary>
        public bool SendMessageEnabled
        {
            get { return _btnSendMessageEnabled; }
            set
            {
                if (_btnSendMessageEnabled != value)
                {
                    _btnSendMessageEnabled = value;
                    RaisePropertyChanged("SendMessageEnabled");
                }
            }
        }
        private bool _IsSendMessage;
        /// <summary>
        /// 发送消息
        /// </summary>
        public bool IsSendMessage
        {
            get { return _IsSendMessage; }
            set
            {
                if (_IsSendMessage != value)
                {
                    _IsSendMessage = value;
                    RaisePropertyChanged("IsSendMessage");
                }
            }
        }
        public DelegateCommand DlyTypeChangedCommand { get; set; }
        public DelegateCommand LnkViewLogNewCommand { get; set; }
        public DelegateCommand LnkViewLogCommand { get; set; }
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // InitComboBox needs LoginInfo, and InitDicKdInfo must fill the form map before
            // SaveCommandExecute reads it.
            InitComboBox();
            InitDicKdInfo();
            SetControlState(0);
            _deliveryResults = new List<DeliveryResultInfo>();
        }

        /// <summary>
        /// 初始化界面控件
        /// </summary>
        void InitComboBox()
        {
            //配送方式
            DlyCorpList = new ObservableCollection<CodeNameListItem>();
            // Placeholder at index 0 with an empty code. SaveCommandExecute rejects an empty code,
            // so the user must pick a real company.
            DlyCorpList.Add(new CodeNameListItem("", "请选择..."));

            var logisticsCompanys = JdApiGateway.GetLogisticsCompanies(LoginInfo.SessionKey);
            if (logisticsCompanys != null)
            {
                var list = logisticsCompanys.LogisticsList;
                if (list != null)
                {
                    // Orders companies by their Sequence field, ascending; for example, sequences
                    // 3, 1, 2 appear as 1, 2, 3 after the placeholder.
                    list.Sort((x, y) => x.Sequence.CompareTo(y.Sequence));
                    foreach (var item in list)
                    {
                        var cni = new CodeNameListItem(item.LogisticsId.ToString(), item.LogisticsName);
                        DlyCorpList.Add(cni);
                    }
                }
            }

            // Always true because of the placeholder, so the placeholder starts selected.
            if (DlyCorpList.Count > 0)
                DlyCorpSelectedItem = DlyCorpList[0];
        }

        /// <summary>
        /// 初始化打印选择项
        /// </summary>
        public void InitChoice(List<TradeInfo> trades,  DeliveryType dlyType)
        {
            _dlyType = dlyType;
            Trades = trades;
            // The choice file sits under the shop's key path, so each shop keeps its own
            // selection.
            _shipChoice = System.IO.Path.Combine(ShopLoader.GetShopKey(LoginInfo), GetResourceText(107834));
            // Falls back to 0, the placeholder, when no value has been saved yet.
            DlyCorpSelectedIndex = IniAccess.GetInt(_shipChoice, GetResourceText(110596), GetResourceText(110622), 0);
        }

        #region 菜单事件
        /// <summary>
        /// 查看快递日志
        /// </summary>
        void mnuViewLog_Click()
        {
            Zenmetra.Views.DeliveryLog v = new DeliveryLog(_deliveryResults);
            v.Show();
        }
        /// <summary>
        /// 简单文本
        /// </summary>
        void LnkViewLog()
        {
            try
            {
                // Any failure to launch Notepad or open the file is shown in an error dialog
                // instead of propagating.
                Process.Start("notepad.exe", _resultPath);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message, "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion

        /// <summary>
        /// 保存
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            // Company mode needs a non-placeholder company. Form mode instead checks every trade
            // and stops at the first one with a bad form name or a missing bill number, before any
            // trade is changed.
            if (DlyTypeSelectedIndex == 0)
            {
                if (DlyCorpSelectedItem == null || DlyCorpSelectedItem.Code.Equals(""))
                {
                    MessageBoxHelper.ShowMessage("请选择配送公司", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    return;
                }
            }
            else
            {
                foreach (var item in Trades)
                {
                    //面单格式与运单号检查
                    if (string.IsNullOrWhiteSpace(item.DlyForm) || !Regex.IsMatch(item.DlyForm, GetResourceText(92722)))
                    {
                        MessageBoxHelper.ShowMessage("订单" + item.TradeNo + GetResourceText(110768));
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(item.DlyBillNo))
                    {
                        MessageBoxHelper.ShowMessage("订单" + item.TradeNo + GetResourceText(110812));
                        return;
                    }
                }
            }

            // Overwrites the type passed to InitChoice, so the stamping loop below runs on every
            // save that gets this far.
            _dlyType = DeliveryType.ales;

            if (DlyTypeSelectedIndex == 0)
            {
                _shopTypeCode = DlyCorpSelectedItem.Name;
                _dlyCorpCode = DlyCorpSelectedItem.Code;
            }

            // The offline check comes after validation but before SetControlState, so the dialog
            // stays editable when it returns here.
            if (LoginInfo.IsOnline == false)
            {
                MessageBoxHelper.ShowMessage(GetResourceText(110840));
                return;
            }

            // Locks the controls and switches to the progress tab before the worker starts.
            SetControlState(1);
            UpdateOrderStatus(GetResourceText(108498));

            if (_dlyType == DeliveryType.ales)
            {
                foreach (var item in Trades)
                {
                    if (DlyTypeSelectedIndex == 0)
                    {
                        item.DlyCorpCode = _dlyCorpCode;
                        item.DlyCorp = _shopTypeCode;
                    }
                    else
                    {
                        // A form name missing from the map leaves corpCode at 0, so that trade's
                        // DlyCorpCode becomes "0".
                        int corpCode = 0;
                        _resultPlusStatueCodeDic.TryGetValue(item.DlyForm, out corpCode);
                        item.DlyCorpCode = corpCode.ToString();
                    }
                }
            }

            var trades = Trades;
            // With no trades, no thread starts: the controls return to idle and a message is
            // shown.
            if (trades.Count == 0)
            {
                SetControlState(0);
                MessageBoxHelper.ShowCaptionMessage(GetResourceText(108516), GetResourceText(732));
            }
            else
            {
                // Resolved on the calling thread so the worker only reads _kdId.
                _kdId = RegionResolver.ResolveRegionId(LoginInfo.ShopState, LoginInfo.ShopCity, LoginInfo.ShopDistrict);

                //创建线程
                ParameterizedThreadStart value = new ParameterizedThreadStart(StartProcess);
                Thread thread = new Thread(value);
                // A background thread does not keep the process alive after the dialog and app
                // close.
                thread.IsBackground = true;
                thread.Start(trades);
            }

            // Runs whether or not trades were started, but not after an early return for
            // validation or offline state.
            IniAccess.WriteInt(_shipChoice, GetResourceText(110596), GetResourceText(110622), DlyCorpSelectedIndex);
        }

        /// <summary>
        ///  用于更新进度条
        /// </summary>
        void ProgressMaximum(int value)
        {
            ProgressBarMaximum = value;
        }

        /// <summary>
        ///  响应配送类型改变事件
        /// </summary>
        private void DlyTypeChanged()
        {
        }

        /// <summary>
        /// 设置控件状态
        /// </summary>
        /// <param name="changeType"></param>
        void SetControlState(int changeType)
        {
            // Any non-zero value means a run is in progress; 0 means idle.
            if (changeType != 0)
            {
                TabControlSelectedIndex = 1;
                DlyTypeIsEnabled = false;
                ProgressVisibility = Visibility.Visible;
                BtnOKEnabled = false;
                SendMessageEnabled = false;
            }
            else
            {
                TabControlSelectedIndex = 0;
                DlyTypeIsEnabled = true;
                ProgressVisibility = Visibility.Collapsed;
                BtnOKEnabled = true;
                SendMessageEnabled = true;
            }
        }

        /// <summary>
        /// 更新订单状态信息
        /// </summary>
        /// <param name="value"></param>
        void UpdateOrderStatus(object value)
        {
            OrderStatus = value.ToString();
        }

        /// <summary>
        /// 更新计数器状态信息
        /// </summary>
        /// <param name="value"></param>
        void UpdateCounterStatus(object value)
        {
            CounterStatus = value.ToString();
        }

        /// <summary>
        /// 添加订单发货结果
        /// </summary>
        /// <param name="deliveryResult"></param>
        /// <param name="isSucc"></param>
        void AddDeliveryResult(DeliveryResultInfo deliveryResult, bool isSucc)
        {
            // Null results are ignored.
            if (deliveryResult == null)
                return;

            // Matches by trade number. The first result for a trade is stored as is, and later
            // ones merge into it.
            DeliveryResultInfo exitResult = _deliveryResults.Find(o => o.TradeNo == deliveryResult.TradeNo);
            
            if (exitResult == null)
            {
                _deliveryResults.Add(deliveryResult);
                return;
            }

            // Reasons accumulate with a space between them; for example, "A" followed by "B"
            // becomes "A B".
            exitResult.Reason = exitResult.Reason + " " + deliveryResult.Reason;

            // StatusDesc is replaced only when the caller passes isSucc true and the new value is
            // non-empty. IsSucc always takes the newest value, and BuyerIdent only a non-empty
            // one.
            if (isSucc && !string.IsNullOrEmpty(deliveryResult.StatusDesc))
            {
                exitResult.StatusDesc = deliveryResult.StatusDesc;
            }
            exitResult.IsSucc = deliveryResult.IsSucc;
            if (!string.IsNullOrEmpty(deliveryResult.BuyerIdent))
            {
                exitResult.BuyerIdent = deliveryResult.BuyerIdent;
            }
        }

        /// <summary>
        /// 获取快递公司信息
        /// </summary>
        /// <param name="dlyCode">快递编码</param>
        /// <returns></returns>
        DlyCorpInfo GetDlyCorpInfo(string dlyCode)
        {
            // A null or empty code returns null without a dictionary lookup.
            if (string.IsNullOrEmpty(dlyCode))
                return null;
            else
            {
                return _corpInfos[dlyCode];
            }
        }

        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="message"></param>
        void WrileFile(string message)
        {
            // Append mode creates the file if needed, and ReadWrite sharing lets another reader
            // such as Notepad keep it open. Each line is prefixed with the current time in a
            // resource-defined format.
            using (var stream = File.Open(_resultPath, System.IO.FileMode.Append, System.IO.FileAccess.Write, FileShare.ReadWrite))
            {
                using (var writer = new StreamWriter(stream))
                {
                    writer.WriteLine(DateTime.Now.ToString(GetResourceText(111034)) + message);
                    writer.Close();
                }
                stream.Close();
            }
        }

        /// <summary>
        /// 单条数据发货业务
        /// </summary>
        bool BusinessProcess(TradeInfo trade, int pageNo, UserDlyFormsInfo userDlyForm)
        {
            // Returns true only if the order is found, its state passes the two-value check, the
            // waybill send returns code "1001" and the sync submission is queued. Every false
            // return except an exception also records a result here, and StartProcess adds a
            // further failure record for any false.
            JdSdk.Domain.Order.OrderInfo order = null;
            OrderInfoJosService.SendResultInfoDTO orderSendRes = null;
            string stateDesc;
            try
            {
                stateDesc = trade.StateDesc;
                order = JdApiGateway.GetOrderInfo(trade.TradeNo, LoginInfo.SessionKey, GetResourceText(110924));
                if (order == null)
                {
                    WrileFile(GetResourceText(111078) + trade.TradeNo + GetResourceText(111086));
                    AddDeliveryResult(new DeliveryResultInfo()
                    {
                        TradeNo = trade.TradeNo,
                        BuyerIdent = trade.BuyerIdent,
                        IsSucc = false,
                        StatusDesc = trade.StateDesc,
                        Reason = GetResourceText(111124)
                    }, false);

                    return false;
                }

                // The trade's state fields are refreshed from the fetched order even if the checks
                // below then reject it.
                stateDesc = TradeStatusResolver.LookupStatusName(order.OrderState);
                trade.State = order.OrderState;
                trade.StateInt = (int)TradeStatusResolver.MapTradeStatus(order.OrderState);
                trade.StateDesc = stateDesc;

                // The trade's logistics id and bill number are replaced only when the order
                // already carries a waybill.
                if (!string.IsNullOrEmpty(order.Waybill))
                {
                    trade.WuliuId = order.LogisticsId;
                    trade.DlyBillNo = order.Waybill;
                }

                // Only orders whose state equals one of the two resource-defined states go on to
                // the waybill send; all others are logged and reported as failures.
                if (order.OrderState != GetResourceText(111160) && order.OrderState != GetResourceText(111206))
                {
                    WrileFile(GetResourceText(111078) + trade.TradeNo + GetResourceText(111250));

                    AddDeliveryResult(new DeliveryResultInfo()
                    {
                        TradeNo = trade.TradeNo,
                        BuyerIdent = trade.BuyerIdent,
                        IsSucc = false,
                        StatusDesc = stateDesc,
                        Reason = GetResourceText(111326)
                    }, true);

                    return false;
                }

                orderSendRes = JdApiGateway.SendWaybill(this.LoginInfo, trade, userDlyForm.DlyCorpTBCode);
                // Any response code other than "1001" counts as failure, and the API message
                // becomes the logged and recorded reason.
                if (!orderSendRes.Code.Equals("1001"))
                {
                    WrileFile(GetResourceText(111078) + trade.TradeNo + " " + orderSendRes.Message + GetResourceText(111386));

                    AddDeliveryResult(new DeliveryResultInfo
                    {
                        TradeNo = trade.TradeNo,
                        BuyerIdent = trade.BuyerIdent,
                        IsSucc = false,
                        StatusDesc = stateDesc,
                        Reason = orderSendRes.Message
                    }, false);

                    return false;
                }

                trade.ConsignTime = DateTime.Now;
                WrileFile(GetResourceText(111078) + trade.TradeNo + GetResourceText(111400));

                // Queued only after a successful send. A null DlyCorp or ReceiverAddress is passed
                // as an empty string.
                CallForwarder.DeliverySyncWorker.QueueDeliverySubmission(trade.TradeNo,
                    trade.PayFeeTotal.ToString(GetResourceText(74830)),
                    SyncSession.GetLocalNow(), Convert.ToInt32(_kdId),
                    Convert.ToInt32(trade.RegionId), trade.DlyCorp ?? "",
                    SellerType.TB, this.LoginInfo.ShopIdent, pageNo,
                    trade.DlyBillNo, this.LoginInfo.ShopAddress,
                    trade.ReceiverAddress ?? "");

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here. The false return makes StartProcess record a
                // generic failure for the trade.
                WrileFile(GetResourceText(111078) + trade.TradeNo + " " + ex.Message + GetResourceText(111386));
                return false;
            }
        }

        void StartProcess(object obj)
        {
            IsProcessing = true;	
            var trades = obj as List<TradeInfo>;

            // Runs on the UI thread through Dispatcher.Invoke, once per trade.
            ThreadStart start = () =>
            ProgressBarValue = ProgressBarValue + 1;
            _succ = 0;
            _fail = 0;

            try
            {
                // Any delete error is swallowed, and the next write appends the run header.
                if (File.Exists(_resultPath))
                    File.Delete(_resultPath);
            }
            catch
            {
            }
            WrileFile(GetResourceText(110876));

            bool result = false;
            ProgressMaximum(trades.Count);
            foreach (var item in trades)
            {
                // The form's MdType is passed to BusinessProcess as its pageNo argument and ends
                // up in the sync submission.
                var userDlyForm = userDlyForms.GetUserKDFormInfo(item.DlyForm);
                int mdType = userDlyForm.MdType;

                //如果是线上发货
                if (DlyTypeSelectedIndex == 0)
                {
                    // In company mode, a trade with no company of its own gets the selected
                    // company's name.
                    item.DlyCorp = string.IsNullOrEmpty(item.DlyCorp) ? _shopTypeCode : item.DlyCorp;
                }

                UpdateOrderStatus(string.Format("正在同步发货：{0}", item.TradeNo));
                //同步发货
                result = BusinessProcess(item, mdType, userDlyForm);
                //线程睡眠
                Thread.Sleep(100);

                UpdateOrderStatus(string.Format(GetResourceText(109242), item.TradeNo));
                string stateDesc = "";
                // The order is re-queried whatever the outcome, so even failed trades show their
                // latest state. A null order leaves stateDesc empty.
                var order = JdApiGateway.GetOrderInfo(item.TradeNo, LoginInfo.SessionKey, GetResourceText(110924));
                if (order != null)
                {
                    stateDesc = TradeStatusResolver.LookupStatusName(order.OrderState);
                    WrileFile(GetResourceText(110992) + item.TradeNo + GetResourceText(111002) + stateDesc);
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

                // ShipStatus is 1 for a shipped trade and 3 for a failed one.
                if (result)
                {
                    _succ++;//发货成功
                    item.ShipStatus = 1;
                    UpdateOrderStatus(string.Format(GetResourceText(109282), item.TradeNo));
                }
                else
                {
                    _fail++;
                    item.ShipStatus = 3;
                    UpdateOrderStatus(string.Format(GetResourceText(109308), item.TradeNo));
                    // Merges into any earlier record for the trade: appends the generic reason,
                    // sets IsSucc false and replaces StatusDesc with the re-queried description if
                    // it is non-empty.
                    AddDeliveryResult(new DeliveryResultInfo
                    {
                        TradeNo = item.TradeNo,
                        BuyerIdent = item.BuyerIdent,
                        IsSucc = false,
                        StatusDesc = stateDesc,
                        Reason = GetResourceText(108282)
                    }, true);
                }

                // The counter shows success, failure and total; for example, 2, 1, 5 after three
                // of five trades with one failure.
                UpdateCounterStatus(string.Format(GetResourceText(108384), _succ, _fail, trades.Count));

                // Invoke blocks the worker until the UI thread has applied the increment.
                MainWindow.GetInstance().Dispatcher.Invoke(start, new object[0]);
                // The updated trade, with its state, bill number and ShipStatus, is written back
                // through _trade.
                _trade.Update(item);
            }

            UpdateOrderStatus("操作完成!");
            WrileFile(GetResourceText(111018));
            IsProcessing = false;
        }

        /// <summary>
        /// 初始化快递公司信息
        /// </summary>
        void InitDicKdInfo()
        {
            // The shared map is cleared every time. If the form list is empty or null, it stays
            // empty and form-mode trades get company code 0.
            _resultPlusStatueCodeDic.Clear();
            var dlyForms = new UserDlyForms();
            var list = dlyForms.GetListNoCache();
            if (list == null || list.Count < 1)
            {
                log.ErrorFormat(GetResourceText(111414), new object[0]);
                return;
            }

            foreach (var item in list)
            {
                string code = item.DlyCorpTBCode;
                // Forms without a carrier code are skipped.
                if (code == null)
                    continue;

                // Each resource-named carrier code maps to a fixed logistics id, and the table is
                // built only once.
                if (_dlyCorpCodeIds == null)
                {
                    var ids = new Dictionary<string, int>(24);
                    ids.Add(GetResourceText(29250), 465);
                    ids.Add(GetResourceText(29228), 470);
                    ids.Add(GetResourceText(29196), 463);
                    ids.Add(GetResourceText(43536), 1327);
                    ids.Add(GetResourceText(58726), 1409);
                    ids.Add(GetResourceText(111496), 2096);
                    ids.Add(GetResourceText(111510), 2130);
                    ids.Add(GetResourceText(29218), 1499);
                    ids.Add(GetResourceText(29238), 1748);
                    ids.Add(GetResourceText(58736), 2009);
                    ids.Add(GetResourceText(29188), 467);
                    ids.Add(GetResourceText(111520), 5419);
                    ids.Add(GetResourceText(111532), 1549);
                    ids.Add(GetResourceText(111542), 2461);
                    ids.Add(GetResourceText(43368), 2094);
                    ids.Add(GetResourceText(29260), 1747);
                    ids.Add(GetResourceText(111550), 3044);
                    ids.Add(GetResourceText(58752), 2016);
                    ids.Add(GetResourceText(111560), 471);
                    ids.Add(GetResourceText(111568), 2460);
                    ids.Add(GetResourceText(111580), 2462);
                    ids.Add(GetResourceText(43416), 2170);
                    ids.Add(GetResourceText(43380), 2100);
                    ids.Add(GetResourceText(58764), 2465);
                    _dlyCorpCodeIds = ids;
                }

                int logisticsId;
                if (_dlyCorpCodeIds.TryGetValue(code, out logisticsId))
                {
                    // TryAdd keeps the first id when two forms share a name.
                    _resultPlusStatueCodeDic.TryAdd(item.FormName, logisticsId);
                }
            }
        }

        /// <summary>
        /// All user-facing text and patterns in this class come from numeric ids looked up here.
        /// </summary>
        private static string GetResourceText(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
