/*
 * Drives a batch shipping window: it checks each selected order's shipping plan and carrier,
 * submits the shipment to the platform, and records the outcome for each order. Init attaches the
 * BackgroundWorker handlers and loads the carrier list, so LoginInfo and tradeList must be set
 * before Init, and Init must run before BatchDelivery. BatchDelivery locks the controls, resolves
 * the shop's region id and starts the worker. _bgw_DoWork then validates the stored token and
 * walks tradeList, calling SendMsg for each order that passes its checks. Every outcome goes
 * through MergeResult into _resultList, which ViewRecords shows; progress and status text are
 * updated from the worker thread as it goes.
 */
using DevExpress.Mvvm;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Timer = System.Threading.Timer;
using Zenmetra.Models;
using Zenmetra.ViewModels.Models;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using Zenmetra.BLL;
using System.IO;
using Api;
using Clock;
using ConfigAccess;
using Dialogs;
using LoginSupport;
using PddServices;
using RegionLookup;
using Serialization;
namespace Zenmetra.ViewModels
{
    /// <summary>
    /// View model for the batch shipping window; it overrides CloseCommandExecute from
    /// ZenmetraViewModel so that closing also cancels a running batch.
    /// </summary>
    public class DeliveryJXViewModel : ZenmetraViewModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(DeliveryFYViewModel));
        /// <summary>
        /// Filled by Init from the DlyCorp business layer; DoWork scans it to turn a plan's
        /// DlyCorpId into a carrier Name.
        /// </summary>
        private List<DlyCorpInfo> dlyCorpList;
        private Dictionary<string, DlyCorpInfo> dlyName2Ident;
        /// <summary>
        /// Static, so it is shared by every instance; DoWork uses it to find a user shipping plan
        /// by the plan name stored on each trade.
        /// </summary>
        private static readonly UserDlyForms UserDlyBll = new UserDlyForms(); //用户物流表

        private bool _isAborted;
        private BackgroundWorker _bgw;
        /// <summary>
        /// Static and shared across instances; both counters are reset to zero at the start of each
        /// DoWork run and feed CounterStatusText.
        /// </summary>
        private static int countSucc = 0;
        private static int countFail = 0;
        /// <summary>
        /// When dlyType is HFD, BatchDelivery copies this value and dlyCorpName onto every trade
        /// before the run starts.
        /// </summary>
        private string dlyCorpIdent;
        private string dlyCorpName;
        /// <summary>
        /// Persists each trade after SendMsg has set its ShipStatus.
        /// </summary>
        private Trade tradeBll;
        /// <summary>
        /// Set by BatchDelivery from the shop's state, city and district; SendMsg converts it with
        /// Convert.ToInt32, which throws OverflowException for values outside the int range.
        /// </summary>
        private long FYSellerId;
        /// <summary>
        /// Holds at most one entry per trade number, because MergeResult merges repeats;
        /// ViewRecords hands this same list to the log dialog.
        /// </summary>
        public List<DeliveryResultInfo> _resultList = null;
        /// <summary>
        /// 0 while the window is idle and 1 once a batch starts; setDlyTypeBind switches between
        /// the two.
        /// </summary>
        public int tabControlSelectedIndex = 0;
        private bool _dlyTypeIsEnabled;
        private int _dlyTypeSelectedIndex;
        private bool _sendMessageIsEnabled;
        private bool _sendMessageIsChecked;
        private bool _batchDeliveryIsEnabled;
        private string counterStatusText;
        private bool _isProcessing;

        /// <summary>
        /// Created lazily on first access, so Init, BatchDelivery and both close paths all share
        /// one worker instance.
        /// </summary>
        private BackgroundWorker Worker
        {
            get { return _bgw ?? (_bgw = new BackgroundWorker()); }
            set { _bgw = value; }
        }

        /// <summary>
        ///     处理批量发货时的界面UI是否都灰化不可用
        /// </summary>
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set { _isProcessing = value; }
        }

        /// <summary>
        ///     发货列表
        /// </summary>
        public List<TradeInfo> tradeList { get; set; }

        public LoginInfo LoginInfo { get; set; }

        /// <summary>
        ///     发货类型
        /// </summary>
        public DeliveryType dlyType { get; set; }

        /// <summary>
        /// Notifies only on an actual change, so setting the same tab index again raises nothing.
        /// </summary>
        public int TabControlSelectedIndex
        {
            get { return tabControlSelectedIndex; }
            set
            {
                if (tabControlSelectedIndex == value) return;

                tabControlSelectedIndex = value;
                RaisePropertyChanged("TabControlSelectedIndex");
            }
        }

        /// <summary>
        ///     控制批量发货的发货方式选择框启用
        /// </summary>
        public bool DlyTypeIsEnabled
        {
            get { return _dlyTypeIsEnabled; }
            set
            {
                if (_dlyTypeIsEnabled == value) return;
                _dlyTypeIsEnabled = value;
                RaisePropertyChanged("DlyTypeIsEnabled");
            }
        }

        /// <summary>
        /// In BatchDelivery, index 0 selects DeliveryType.MS; any other index leaves dlyType at
        /// whatever value it already holds.
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            get { return _dlyTypeSelectedIndex; }
            set
            {
                if (_dlyTypeSelectedIndex == value) return;
                _dlyTypeSelectedIndex = value;
                RaisePropertyChanged("DlyTypeSelectedIndex");
            }
        }

        public bool SendMessageIsEnabled
        {
            get { return _sendMessageIsEnabled; }
            set
            {
                if (_sendMessageIsEnabled == value) return;
                _sendMessageIsEnabled = value;
                RaisePropertyChanged("SendMessageIsEnabled");
            }
        }

        public bool SendMessageIsChecked
        {
            get { return _sendMessageIsChecked; }
            set
            {
                if (_sendMessageIsChecked == value) return;

                _sendMessageIsChecked = value;
                RaisePropertyChanged("SendMessageIsChecked");
            }
        }

        public bool BatchDeliveryIsEnabled
        {
            get { return _batchDeliveryIsEnabled; }
            set
            {
                if (_batchDeliveryIsEnabled == value) return;
                _batchDeliveryIsEnabled = value;
                RaisePropertyChanged("BatchDeliveryIsEnabled");
            }
        }

        private string _orderStatusText;

        /// <summary>
        ///     指定订单批量操作状态文本
        /// </summary>
        public string OrderStatusText
        {
            get { return _orderStatusText; }
            set
            {
                if (_orderStatusText != value)
                {
                    _orderStatusText = value;
                    RaisePropertyChanged("OrderStatusText");

                }
            }
        }

        private int processValue = 0;
        /// <summary>
        ///     发货进度
        /// </summary>
        public int ProcessValue
        {
            get { return processValue; }
            set
            {
                if (processValue != value)
                {
                    processValue = value;
                    RaisePropertyChanged("ProcessValue");
                }
            }
        }

        /// <summary>
        ///     计数器操作状态文本
        /// </summary>
        public string CounterStatusText
        {
            get { return counterStatusText; }
            set
            {
                if (counterStatusText != value)
                {
                    counterStatusText = value;
                    RaisePropertyChanged("CounterStatusText");

                }
            }
        }

        /// <summary>
        /// Wires the three commands; CancelCommand goes to CloseCommand, not to the base close
        /// path.
        /// </summary>
        public DeliveryJXViewModel()
        {
            BatchDeliveryCommand = new DelegateCommand(BatchDelivery);
            CancelCommand = new DelegateCommand<Window>(CloseCommand);
            ViewRecordsCommand = new DelegateCommand<Window>(ViewRecords);
            _resultList = new List<DeliveryResultInfo>();
        }

        /// <summary>
        ///     开始批量发货命令
        /// </summary>
        public DelegateCommand BatchDeliveryCommand { get; set; }

        /// <summary>
        ///     取消窗体命令
        /// </summary>
        public DelegateCommand<Window> CancelCommand { get; set; }

        /// <summary>
        ///     查询窗体命令
        /// </summary>
        public DelegateCommand<Window> ViewRecordsCommand { get; set; }

        /// <summary>
        /// Requires LoginInfo and tradeList to be set already, because the counter text reads
        /// tradeList.Count; the worker handlers must be attached before BatchDelivery calls
        /// RunWorkerAsync.
        /// </summary>
        public void Init()
        {
            var xmlDoc = Path.Combine(ShopLoader.GetShopKey(this.LoginInfo), "ShopSetting.xml");
            OrderStatusText = "";
            ProcessValue = 0;
            // For 5 trades this reads "成功发货数量: 0    失败: 0    本次发货总数: 5", the same layout DoWork
            // rewrites after each trade.
            CounterStatusText = "成功发货数量: 0" + "    失败: 0    " + "本次发货总数: " + tradeList.Count;
            Worker.WorkerReportsProgress = true;
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += _bgw_DoWork;
            Worker.ProgressChanged += _bgw_ProgressChanged;
            Worker.RunWorkerCompleted += _bgw_RunWorkerCompleted;
            Zenmetra.BLL.DlyCorp dlyCorpBll = new Zenmetra.BLL.DlyCorp();
            dlyCorpList = dlyCorpBll.GetAll();
            setDlyTypeBind(0);
            InitChoice();
        }

        /// <summary>
        /// 控制批量发货的发货方式选择框启用
        /// </summary>
        /// <param name="vs"></param>
        private void setDlyTypeBind(int vs)
        {
            // 0 enables the controls and shows the first tab; any other value disables them and
            // shows tab 1. BatchDelivery passes 1 when it starts and 0 when the list turns out
            // empty.
            switch (vs)
            {
                case 0:
                    BatchDeliveryIsEnabled = true;
                    DlyTypeIsEnabled = true;
                    SendMessageIsEnabled = true;
                    TabControlSelectedIndex = 0;
                    break;
                default:
                    BatchDeliveryIsEnabled = false;
                    DlyTypeIsEnabled = false;
                    SendMessageIsEnabled = false;
                    TabControlSelectedIndex = 1;
                    break;

            }
        }

        /// <summary>
        /// 初始化设置
        /// </summary>
        public void InitChoice() {
            var xmlDoc = Path.Combine(ShopLoader.GetShopKey(this.LoginInfo), "ShopSetting.xml");
        }

        /// <summary>
        /// Runs on a thread-pool thread. An empty or invalid token ends the run after a single
        /// failure entry with an empty trade number; otherwise each trade is either rejected by a
        /// local check or sent through SendMsg.
        /// </summary>
        private void _bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            IsProcessing = true;
            countSucc = 0;
            countFail = 0;
            // The stored token is compressed JSON: it is unzipped with StringUnZip and then
            // deserialized into OmniToken.
            string tokenText = AppConfigHelper.ReadConfigValue("OmniToken");
            OmniToken token = null;
            if (string.IsNullOrEmpty(tokenText))
            {
                DeliveryResultInfo entity = new DeliveryResultInfo();
                entity.TradeNo = "";
                entity.BuyerIdent = "";
                entity.IsSucc = false;
                entity.StatusDesc = "";
                entity.Reason = "物流：未找到发货授权信息";
                // Returning here still raises RunWorkerCompleted, which sets the progress to 100
                // and the final status text, even though no trade was touched.
                MergeResult(entity, false);
                return;
            }
            long passportUid = 0;
            string shopexId = "";
            token = JsonConvert.DeserializeObject<OmniToken>(UtilHelper.StringUnZip(tokenText));
            // passportUid stays 0 if any part of the token is missing or if passport_uid does not
            // parse as a long, so the check below rejects it.
            if (token != null && !string.IsNullOrEmpty(token.access_token) && !string.IsNullOrEmpty(token.data.passport_uid) && !string.IsNullOrEmpty(token.data.shopexid))
            {
                long.TryParse(token.data.passport_uid, out passportUid);
                shopexId = token.data.shopexid;
            }
            // For example, a passport_uid of "999999" fails this check and "1000000" passes;
            // shopexId must also hold a non-whitespace value.
            if (passportUid < 1000000L || string.IsNullOrWhiteSpace(shopexId))
            {
                DeliveryResultInfo entity = new DeliveryResultInfo();
                entity.TradeNo = "";
                entity.BuyerIdent = "";
                entity.IsSucc = false;
                entity.StatusDesc = "";
                entity.Reason = "物流：获取物流token失败";
                MergeResult(entity, false);
                return;
            }
            // Cancellation is checked only before each trade starts, so a trade that is already
            // being sent finishes before the loop stops.
            for (var i = 0; i <= tradeList.Count - 1; i++)
            {
                if (Worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                Thread.Sleep(60);
                string tradeNo = tradeList[i].TradeNo;
                var canSend = false;
                try
                {
                    // Local checks run in order: plan name present, plan exists, plan carrier
                    // found in the list, carrier matches the order, bill number present. Each
                    // failure uses continue, yet the finally block still counts it as a failure
                    // and reports progress.
                    if (string.IsNullOrWhiteSpace(tradeList[i].DlyForm))
                    {
                        DeliveryResultInfo entity = new DeliveryResultInfo();
                        entity.TradeNo = tradeList[i].TradeNo;
                        entity.BuyerIdent = tradeList[i].BuyerIdent;
                        entity.IsSucc = false;
                        entity.StatusDesc = tradeList[i].StateDesc;
                        entity.Reason = "物流：未指定物流方案";
                        MergeResult(entity, false);
                        continue;
                    }
                    UserDlyFormsInfo userDly = UserDlyBll.GetDlyByName(tradeList[i].DlyForm);
                    if (userDly == null)
                    {
                        DeliveryResultInfo entity = new DeliveryResultInfo();
                        entity.TradeNo = tradeList[i].TradeNo;
                        entity.BuyerIdent = tradeList[i].BuyerIdent;
                        entity.IsSucc = false;
                        entity.StatusDesc = tradeList[i].StateDesc;
                        entity.Reason = "物流：无此物流方案";
                        MergeResult(entity, false);
                        continue;
                    }
                    // The first carrier whose CorpId equals the plan's DlyCorpId wins, and its
                    // Name becomes the carrier identifier sent to the platform.
                    string __dlyCorpIdent = "";
                    foreach (var dlyItem in dlyCorpList)
                    {
                        if (dlyItem.CorpId == userDly.DlyCorpId)
                        {
                            __dlyCorpIdent = dlyItem.Name;
                            break;
                        }
                    }
                    if (string.IsNullOrWhiteSpace(__dlyCorpIdent))
                    {
                        DeliveryResultInfo entity = new DeliveryResultInfo();
                        entity.TradeNo = tradeList[i].TradeNo;
                        entity.BuyerIdent = tradeList[i].BuyerIdent;
                        entity.IsSucc = false;
                        entity.StatusDesc = tradeList[i].StateDesc;
                        entity.Reason = "物流：物流照片规则内无此物流";
                        MergeResult(entity, false);
                        continue;
                    }
                    // An order with no carrier takes the plan's carrier; otherwise the two strings
                    // must match exactly, using case-sensitive ordinal Equals.
                    if (string.IsNullOrWhiteSpace(tradeList[i].DlyCorp) == true)
                    {
                        tradeList[i].DlyCorp = __dlyCorpIdent;
                    }
                    else
                    {
                        //违规：发送的物流与订单上的物流不一致
                        if (!tradeList[i].DlyCorp.Equals(__dlyCorpIdent))
                        {
                            DeliveryResultInfo entity = new DeliveryResultInfo();
                            entity.TradeNo = tradeList[i].TradeNo;
                            entity.BuyerIdent = tradeList[i].BuyerIdent;
                            entity.IsSucc = false;
                            entity.StatusDesc = tradeList[i].StateDesc;
                            entity.Reason = "物流公司不匹配";
                            MergeResult(entity, false);
                            continue;
                        }
                    }
                    if (string.IsNullOrWhiteSpace(tradeList[i].DlyBillNo))
                    {
                        DeliveryResultInfo entity = new DeliveryResultInfo();
                        entity.TradeNo = tradeList[i].TradeNo;
                        entity.BuyerIdent = tradeList[i].BuyerIdent;
                        entity.IsSucc = false;
                        entity.StatusDesc = tradeList[i].StateDesc;
                        entity.Reason = "物流：运单号为空";
                        MergeResult(entity, false);
                        continue;
                    }
                    // The plan's MdType travels as SendMsg's dlyType argument and ends up in
                    // SubmitRefundForm.
                    int mdType = userDly.MdType;

                    OrderStatusText = "正在发货：" + tradeNo;
                    // SendMsg may already have added its own failure entry for this trade, so the
                    // generic failure entry below merges into it and appends its reason.
                    canSend = SendMsg(tradeList[i], mdType, passportUid, shopexId);
                    Thread.Sleep(20);
                    OrderStatusText = "正在保存发送结果：" + tradeNo;
                    string itemdf = "";
                    if (canSend == true)
                    {
                        // ShipStatus is set to 1 on success and to 3 on failure, then saved by
                        // tradeBll.Update.
                        tradeList[i].ShipStatus = 1;
                        OrderStatusText = "发货成功：" + tradeNo;
                        DeliveryResultInfo entity = new DeliveryResultInfo();
                        entity.TradeNo = tradeList[i].TradeNo;
                        entity.BuyerIdent = tradeList[i].BuyerIdent;
                        entity.IsSucc = true;
                        entity.StatusDesc = itemdf;
                        entity.Reason = "已发货";
                        MergeResult(entity, false);
                    }
                    else
                    {
                        tradeList[i].ShipStatus = 3;
                        OrderStatusText = "发货失败：" + tradeNo;
                        DeliveryResultInfo entity = new DeliveryResultInfo();
                        entity.TradeNo = tradeList[i].TradeNo;
                        entity.BuyerIdent = tradeList[i].BuyerIdent;
                        entity.IsSucc = false;
                        entity.StatusDesc = itemdf;
                        entity.Reason = "未知原因";
                        MergeResult(entity, false);
                    }
                    // Only trades that got as far as SendMsg are saved; trades rejected by the
                    // earlier checks keep their stored state.
                    tradeBll.Update(tradeList[i]);
                }
                catch (Exception exception)
                {
                    OrderStatusText = "订单号为：" + tradeNo + "发生异常，原因：" + exception.Message;
                    DeliveryResultInfo entity = new DeliveryResultInfo();
                    entity.TradeNo = tradeList[i].TradeNo;
                    entity.BuyerIdent = tradeList[i].BuyerIdent;
                    entity.IsSucc = false;
                    entity.StatusDesc = "";
                    entity.Reason = "异常：" + exception.Message;
                    MergeResult(entity, false);
                }
                finally
                {
                    // Runs after continue as well. For example, with 3 trades where the first has
                    // no bill number, the text becomes "成功发货数量: 0    失败: 1    本次发货总数: 3".
                    if (canSend == true) countSucc++;
                    else countFail++;
                     CounterStatusText = "成功发货数量: " + (countSucc) + "    失败: " + (countFail) + "    本次发货总数: " + tradeList.Count;
                    // Passes the loop index, not a percentage; _bgw_ProgressChanged turns it into
                    // a percentage.
                    Worker.ReportProgress(i, "");
                }
            }
            if (!_isAborted)
            {
                OrderStatusText = "发货处理完成";
            }
            else
            {
                OrderStatusText = "发货已中止";
            }
            // Reporting the last index gives (Count - 1 + 1) * 100 / Count = 100. With a single
            // trade the index is 0, which the handler ignores, so the bar reaches 100 only through
            // RunWorkerCompleted.
            Worker.ReportProgress(tradeList.Count - 1, "");
        }

        /// <summary>
        ///     更新发货进度
        /// </summary>
        private void _bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Integer arithmetic on the index: with 3 trades, index 1 gives 66 and index 2 gives
            // 100, while index 0 is skipped, so the bar stays at 0 until the second trade.
            // BatchDelivery never starts the worker on an empty list, so the division never sees a
            // zero count.
            var currentCount = e.ProgressPercentage;
            if (currentCount > 0)
            {
                ProcessValue = (currentCount+1) * 100 / tradeList.Count;
            }
        }

        /// <summary>
        ///     全部订单处理后,所做的善后工作
        /// </summary>
        private void _bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Also runs after cancellation and after the early token returns, so the status text
            // always ends on the "all processed" message.
            IsProcessing = false;
            ProcessValue = 100;
            OrderStatusText = "订单已全部处理完毕";
        }

        /// <summary>
        ///     开始批量发货
        /// </summary>
        private void BatchDelivery()
        {
            // A selected index of 0 forces MS; the HFD branch below applies only if dlyType was
            // already HFD.
            if (DlyTypeSelectedIndex == 0)
            {
                dlyType = DeliveryType.MS;
            }
            setDlyTypeBind(1);
            OrderStatusText = "正在准备发货";
            // The carrier fields are copied onto every trade before the empty-list check.
            if (dlyType == DeliveryType.HFD)
            {
                foreach (var itemFrim in tradeList)
                {
                    itemFrim.DlyCorpCode = dlyCorpName;
                    itemFrim.DlyCorp = dlyCorpIdent;
                }
            }
            // With no orders, the controls are enabled again and a message box is shown instead of
            // starting the worker.
            if (tradeList.Count == 0)
            {
                setDlyTypeBind(0);
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), "无发货订单", "提示");
                return;
            }
            FYSellerId = RegionResolver.ResolveRegionId(LoginInfo.ShopState, LoginInfo.ShopCity, LoginInfo.ShopDistrict);
            // RunWorkerAsync throws InvalidOperationException if the worker is already busy;
            // setDlyTypeBind(1) above disables the batch button to prevent a second start.
            Worker.RunWorkerAsync();
        }


        /// <summary>
        ///     调用接口发货
        /// </summary>
        /// <param name="tradeInfo">订单信息对象</param>
        /// <param name="dlyType">物流方案类型</param>
        /// <param name="passportUid">授权用户标识</param>
        /// <param name="shopexId">授权店铺标识</param>
        /// <returns>表示发货是否成功(成功为true;反之为false)</returns>
        private bool SendMsg(TradeInfo tradeInfo, int dlyType, long passportUid, string shopexId)
        {
            bool sent = false;
            try
            {
                string stateDesc = tradeInfo.StateDesc;
                // The returned data string is an encoded payload that PayloadDecoder turns into
                // FyTradeDetailsResponse.
                ApiResult<string> tradeResult = Api.ApiRequests2.QueryByText(LoginInfo.SellerId, tradeInfo.TradeNo);
                if (!tradeResult.result)
                {
                    OrderStatusText = string.Format("订单{0}查询失败：{1}", tradeInfo.TradeNo, tradeResult.msg);
                    AddFailResult(tradeInfo, stateDesc, "订单查询失败：" + tradeResult.msg);
                    return false;
                }
                if (string.IsNullOrWhiteSpace(tradeResult.data))
                {
                    Log.ErrorFormat("订单详情为空");
                    AddFailResult(tradeInfo, stateDesc, "订单详情为空");
                    return false;
                }
                FyTradeDetailsResponse details = PayloadDecoder.DeserializePayload<FyTradeDetailsResponse>(tradeResult.data);
                // An empty Items list throws here; the exception is caught below and the method
                // returns false.
                FYTrade fyTrade = details.Items[0];
                if (fyTrade == null)
                {
                    OrderStatusText = string.Format("未找到订单：{0}", tradeInfo.TradeNo);
                    AddFailResult(tradeInfo, stateDesc, "未找到订单");
                    return false;
                }
                // Sending is allowed only when pay_status is "1" and ship_status is "0"; any other
                // combination, for example a paid order that is already shipped, is rejected.
                if (!(fyTrade.pay_status.Equals("1", StringComparison.OrdinalIgnoreCase) && fyTrade.ship_status.Equals("0", StringComparison.OrdinalIgnoreCase)))
                {
                    AddFailResult(tradeInfo, stateDesc, "订单状态不允许发货");
                    return false;
                }
                // long.Parse throws FormatException for a non-numeric trade number; the catch
                // turns that into a failure entry and a false return.
                ApiResult<string> sendResult = Api.ApiRequests2.QueryWithFilters(LoginInfo.SellerId, long.Parse(tradeInfo.TradeNo), tradeInfo.DlyCorp, tradeInfo.DlyBillNo);
                if (!sendResult.result)
                {
                    Log.ErrorFormat("订单{0}发货失败：{1}", tradeInfo.TradeNo, sendResult.msg);
                    AddFailResult(tradeInfo, stateDesc, sendResult.msg);
                    return false;
                }
                if (string.IsNullOrWhiteSpace(sendResult.data))
                {
                    Log.ErrorFormat("订单{0}发货失败：{1}", tradeInfo.TradeNo, "返回内容为空");
                    AddFailResult(tradeInfo, stateDesc, sendResult.msg);
                    return false;
                }
                DeliveryResult deliveryResult = PayloadDecoder.DeserializePayload<DeliveryResult>(sendResult.data);
                // Only the exact, case-sensitive string "success" counts as delivered.
                if (!deliveryResult.result.Equals("success"))
                {
                    Log.ErrorFormat("订单{0}发货失败：{1} {2}", tradeInfo.TradeNo, deliveryResult.msg, deliveryResult.info);
                    AddFailResult(tradeInfo, stateDesc, deliveryResult.msg);
                    return false;
                }
                // This is reached only after the platform reports success, so if this call throws,
                // the catch below still returns true, and the order is recorded as shipped.
                sent = true;
                // PayFeeTotal is formatted to two decimals, so 12.5 becomes "12.50"; a null
                // DlyCorp is sent as an empty string.
                ZenmetraApiService.SubmitRefundForm(tradeInfo.TradeNo, passportUid, shopexId, tradeInfo.PayFeeTotal.ToString("0.00"), SyncSession.GetLocalNow(), Convert.ToInt32(FYSellerId), Convert.ToInt32(tradeInfo.RegionId), SellerType.JX, LoginInfo.SessionId, dlyType, tradeInfo.DlyCorp ?? "", tradeInfo.DlyBillNo, LoginInfo.ShopAddress, tradeInfo.ReceiverAddress);
                return true;
            }
            catch (Exception e)
            {
                // The status description is left empty here, so MergeResult keeps the existing
                // StatusDesc of a merged entry.
                Log.ErrorFormat("订单{0}发货失败：{1}", tradeInfo.TradeNo, e);
                AddFailResult(tradeInfo, "", e.Message);
                return sent;
            }
        }

        /// <summary>
        /// Passes updateStatus as true, so a non-empty statusDesc replaces the status on an
        /// existing entry for the same trade.
        /// </summary>
        private void AddFailResult(TradeInfo tradeInfo, string statusDesc, string reason)
        {
            DeliveryResultInfo entity = new DeliveryResultInfo();
            entity.TradeNo = tradeInfo.TradeNo;
            entity.BuyerIdent = tradeInfo.BuyerIdent;
            entity.IsSucc = false;
            entity.StatusDesc = statusDesc;
            entity.Reason = reason;
            MergeResult(entity, true);
        }

        /// <summary>
        ///     记录发货结果,同一订单的结果合并为一条
        /// </summary>
        private void MergeResult(DeliveryResultInfo entity, bool updateStatus)
        {
            if (entity == null)
            {
                Log.Error("发货结果为空");
                return;
            }
            DeliveryResultInfo existing = _resultList.Find(o => o.TradeNo == entity.TradeNo);
            if (existing == null)
            {
                _resultList.Add(entity);
                return;
            }
            existing.Reason = existing.Reason + "；" + entity.Reason;
            if (updateStatus && !string.IsNullOrEmpty(entity.StatusDesc))
            {
                existing.StatusDesc = entity.StatusDesc;
            }
            existing.IsSucc = entity.IsSucc;
            if (!string.IsNullOrEmpty(entity.BuyerIdent))
            {
                existing.BuyerIdent = entity.BuyerIdent;
            }
        }

        /// <summary>
        ///     窗体关闭命令
        /// </summary>
        /// <param name="win"></param>
        protected override void CloseCommandExecute(Window win)
        {
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
            }
            base.CloseCommandExecute(win);
        }
        /// <summary>
        ///     查看发货状态命令
        /// </summary>
        /// <param name="win"></param>
        private void ViewRecords(Window win)
        {
            var deliveryLog = new Views.DeliveryLog(_resultList);
            deliveryLog.ShowDialog();
        }

        /// <summary>
        ///     取消窗体命令
        /// </summary>
        private void CloseCommand(Window win)
        {
            if (Worker.IsBusy)
            {
                Worker.CancelAsync();
            }
            win.Close();
        }
    }
}
