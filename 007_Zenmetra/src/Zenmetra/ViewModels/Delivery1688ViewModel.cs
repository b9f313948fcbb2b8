/*
 * Runs a batch shipment of 1688 orders on a BackgroundWorker and shows each order's outcome in a
 * bound result list. Init wires the worker events and loads courier records; BatchDelivery resets
 * the counters and starts the worker; PrintAndDelivery then walks tradeList on the worker thread.
 * For each trade it checks the shop, the e-waybill template, the courier and the bill number,
 * fetches the order detail, and skips orders that are already sent, cancelled or refunding. It
 * then calls SendGoods, which posts the shipment through AliApiService. Each processed trade
 * yields a DeliveryMessage that travels through ReportProgress to DefaultTask_ProgressChanged,
 * which prepends it to DeliveryYLResult and updates the counters and the percentage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

using DevExpress.Mvvm;

using Zenmetra.Models;
using Zenmetra.Services._1688;
using Zenmetra.Common.Models;
using Clock;
using Dialogs;
using PddServices;
using Serialization;
using log4net;
using Newtonsoft.Json;

namespace Zenmetra.ViewModels
{
    public class Delivery1688ViewModel : ZenmetraViewModel
    {
        private static readonly ILog mLog = LogManager.GetLogger(typeof(Delivery1688ViewModel));

        #region Business Logic Object

        /// <summary>
        /// Courier records loaded once by Init; PrintAndDelivery searches them by CorpId to find
        /// the courier of each trade's template.
        /// </summary>
        private List<DlyCorpInfo> dlyCorps;

        private static readonly BLL.Trade dsTrade = new BLL.Trade();
        private static readonly BLL.DzmdDlyBillNo dzmdMgr = new BLL.DzmdDlyBillNo();
        private static readonly BLL.UserDlyForms dlyForms = new BLL.UserDlyForms();

        #endregion Business Logic Object

        /// <summary>
        /// Static, so it is shared by every instance of this view model; BatchDelivery clears it at
        /// the start of each run and PrintAndDelivery appends each trade that shipped.
        /// </summary>
        private static List<TradeInfo> successDelivery = new List<TradeInfo>();

        private BackgroundWorker _deliveryTask;

        private static BLL.DlyCorp DlyCorpManager = new BLL.DlyCorp();

        private bool _IsProcessing;

        /// <summary>
        /// Passed to SendRecordV2 as the sender region after Convert.ToInt32.
        /// </summary>
        private long _sendRegion;

        /// <summary>
        /// Static running count of successful sends, shared across instances; it is incremented
        /// only in PrintAndDelivery and BatchDelivery does not clear it, so the skip log lines
        /// print this cumulative value.
        /// </summary>
        private static int _iTotalSended;

        private bool _RetryIsChecked;

        private int _ProcessValue;

        private string _CounterStatusText;

        private bool _sendMessageIsChecked;

        private bool _refundIsChecked;

        private bool _IsValidate;

        public int tabControlSelectedIndex;

        private int _DlyTypeSelectedIndex = 0;

        /// <summary>
        /// Per-run failure count; BatchDelivery resets it and DefaultTask_ProgressChanged
        /// increments it for each failed message.
        /// </summary>
        private int _statFailedItems = 0;

        /// <summary>
        /// Per-run success count; BatchDelivery resets it and DefaultTask_ProgressChanged
        /// increments it for each successful message.
        /// </summary>
        private int _statSuccessItems = 0;

        private bool _BatchDeliveryIsEnabled;

        private int _logiTypeSelectedIndex;

        private string _statusText;

        private string _OrderStatistics;

        private bool _CancelIsEnabled;

        private ObservableCollection<DeliveryMessage> _DeliveryYLResult = new ObservableCollection<DeliveryMessage>();

        private BackgroundWorker DeliveryTask
        {
            // Creates the worker lazily on first access, so Init, BatchDelivery, Cancel and
            // PrintAndDelivery all use one instance.
            get { return _deliveryTask ?? (_deliveryTask = new BackgroundWorker()); }
            set { _deliveryTask = value; }
        }

        /// <summary>
        /// Unlike the other bound properties, this setter raises no change notification.
        /// </summary>
        public bool IsProcessing
        {
            get { return _IsProcessing; }
            set { _IsProcessing = value; }
        }

        /// <summary>
        /// Must be set before Init, which reads Count; PrintAndDelivery processes it by index.
        /// </summary>
        public List<TradeInfo> tradeList { get; set; }

        /// <summary>
        /// Supplies the ShopId each trade must match, the SessionKey for every API call, and the
        /// ShopIdent and ShopAddress sent with the shipping record.
        /// </summary>
        public LoginInfo loginInfo { get; set; }

        public DeliveryType dlyType { get; set; }

        public int TabControlSelectedIndex
        {
            get { return tabControlSelectedIndex; }
            set
            {
                if (tabControlSelectedIndex != value)
                {
                    tabControlSelectedIndex = value;
                    RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        /// <summary>
        /// SendGoods reads this on the worker thread: 0 ships with the courier code and bill number
        /// through SaveContent, and any other value ships through SubmitContent with only the item
        /// entries.
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            get { return _DlyTypeSelectedIndex; }
            set
            {
                if (_DlyTypeSelectedIndex != value)
                {
                    _DlyTypeSelectedIndex = value;
                    RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }

        public int LogiTypeSelectedIndex
        {
            get { return _logiTypeSelectedIndex; }
            set
            {
                if (_logiTypeSelectedIndex != value)
                {
                    _logiTypeSelectedIndex = value;
                    RaisePropertyChanged("LogiTypeSelectedIndex");
                }
            }
        }

        public bool RetryIsChecked
        {
            get { return _RetryIsChecked; }
            set
            {
                if (_RetryIsChecked != value)
                {
                    _RetryIsChecked = value;
                    RaisePropertyChanged("RetryIsChecked");
                }
            }
        }

        public bool SendMessageIsChecked
        {
            get { return _sendMessageIsChecked; }
            set
            {
                if (_sendMessageIsChecked != value)
                {
                    _sendMessageIsChecked = value;
                    RaisePropertyChanged("SendMessageIsChecked");
                }
            }
        }

        public bool RefundIsChecked
        {
            get { return _refundIsChecked; }
            set
            {
                if (_refundIsChecked != value)
                {
                    _refundIsChecked = value;
                    RaisePropertyChanged("RefundIsChecked");
                }
            }
        }

        public bool IsValidate
        {
            get { return _IsValidate; }
            set
            {
                if (_IsValidate != value)
                {
                    _IsValidate = value;
                    RaisePropertyChanged("IsValidate");
                }
            }
        }

        public int ProcessValue
        {
            get { return _ProcessValue; }
            set
            {
                if (_ProcessValue != value)
                {
                    _ProcessValue = value;
                    RaisePropertyChanged("ProcessValue");
                }
            }
        }

        public string CounterStatusText
        {
            get { return _CounterStatusText; }
            set
            {
                if (_CounterStatusText != value)
                {
                    _CounterStatusText = value;
                    RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        public bool BatchDeliveryIsEnabled
        {
            get { return _BatchDeliveryIsEnabled; }
            set
            {
                if (_BatchDeliveryIsEnabled != value)
                {
                    _BatchDeliveryIsEnabled = value;
                    RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }

        /// <summary>
        /// Replaced by Init and prepended to by DefaultTask_ProgressChanged, so the newest result
        /// appears first.
        /// </summary>
        public ObservableCollection<DeliveryMessage> DeliveryYLResult
        {
            get { return _DeliveryYLResult; }
            set
            {
                if (_DeliveryYLResult == value) return;
                _DeliveryYLResult = value;
                RaisePropertyChanged("DeliveryYLResult");
            }
        }

        public string DeliveryState
        {
            get { return _statusText; }
            set
            {
                if (_statusText != value)
                {
                    _statusText = value;
                    RaisePropertyChanged("DeliveryState");
                }
            }
        }

        public string OrderStatistics
        {
            get { return _OrderStatistics; }
            set
            {
                if (_OrderStatistics != value)
                {
                    _OrderStatistics = value;
                    RaisePropertyChanged("OrderStatistics");
                }
            }
        }

        public bool CancelIsEnabled
        {
            get { return _CancelIsEnabled; }
            set
            {
                if (_CancelIsEnabled != value)
                {
                    _CancelIsEnabled = value;
                    RaisePropertyChanged("CancelIsEnabled");
                }
            }
        }

        #region Command

        /// <summary>
        /// Cancel takes the hosting Window as its command parameter so it can close it after
        /// requesting cancellation.
        /// </summary>
        public Delivery1688ViewModel()
        {
            BatchDeliveryCommand = new DelegateCommand(BatchDelivery);
            CancelCommand = new DelegateCommand<Window>(Cancel);
        }

        public DelegateCommand BatchDeliveryCommand { get; set; }

        public DelegateCommand DlyTypeChangedCommand { get; set; }

        public DelegateCommand<Window> CancelCommand { get; set; }

        #endregion Command

        /// <summary>
        /// Must run once, after tradeList is set and before BatchDelivery. Each call subscribes the
        /// handlers again on the same worker, so a second call would make every DoWork,
        /// ProgressChanged and RunWorkerCompleted handler run twice.
        /// </summary>
        public void Init()
        {
            DeliveryYLResult = new ObservableCollection<DeliveryMessage>();

            DeliveryState = "正在进入批量发货，请稍等...";

            ProcessValue = 0;

            Memorandu(string.Format("等待运单完成...待发运单: {0}", tradeList.Count));

            CounterStatusText = "等待运单完成...待发运单: " + tradeList.Count;

            DeliveryTask.WorkerReportsProgress = true;

            DeliveryTask.WorkerSupportsCancellation = true;

            DeliveryTask.DoWork += new DoWorkEventHandler(PrintAndDelivery);

            DeliveryTask.ProgressChanged += new ProgressChangedEventHandler(DefaultTask_ProgressChanged);

            DeliveryTask.RunWorkerCompleted += new RunWorkerCompletedEventHandler(DefaultTask_RunWorkerCompleted);

            dlyCorps = DlyCorpManager.GetAll();

            // Shows the first tab with the batch button enabled until a run starts.
            AddResultView(0);

            DlyTypeSelectedIndex = 0;
        }

        /// <summary>
        /// 0 selects the first tab and enables the batch button; any other value selects the result
        /// tab and disables the button, so a second run cannot be started while one is in progress.
        /// </summary>
        private void AddResultView(int isSuccess)
        {
            if (isSuccess == 0)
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

        #region 批量发货

        /// <summary>
        /// Writes only to the log at Info level; nothing is shown in the UI.
        /// </summary>
        private void Memorandu(string resultString)
        {
            mLog.InfoFormat("Memorandu:{0}", resultString);
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending, which PrintAndDelivery checks before each
        /// trade, so the trade in progress finishes after the window is already closed.
        /// </summary>
        private void Cancel(Window window)
        {
            if (DeliveryTask.IsBusy)
            {
                DeliveryTask.CancelAsync();
            }

            window.Close();
        }

        private void BatchDelivery()
        {
            // A null or empty list stops here with a message box and the worker never starts.
            if (tradeList == null || tradeList.Count <= 0)
            {
                MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), "没有需要发货的订单");
                return;
            }

            OrderStatistics = "共计" + tradeList.Count + "个订单";

            _statSuccessItems = _statFailedItems = 0;

            successDelivery.Clear();

            // The button is disabled before RunWorkerAsync, which would throw if the worker were
            // still busy.
            AddResultView(1);

            CancelIsEnabled = true;

            DeliveryTask.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. Every validation failure sets a red failure message and moves
        /// to the next trade, and only trades that reach SendGoods are saved with dsTrade.Update.
        /// </summary>
        private void PrintAndDelivery(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Go through and invoice all of the orders in the list.
                for (int i = 0; i < tradeList.Count; ++i)
                {
                    // Check for a pending cancellation.

                    if (DeliveryTask.CancellationPending)
                    {
                        Memorandu("取消批量发货操作...");
                        e.Cancel = true;
                        return;
                    }

                    DeliveryMessage message = new DeliveryMessage();

                    message.IsSuccess = false;

                    TradeInfo curr = tradeList[i];

                    // Process
                    if (curr == null)
                        continue;

                    message.TradeNo = curr.TradeNo;
                    message.BuyerNick = curr.BuyerIdent ?? "";
                    // The finally block runs for every continue inside this try, so each non-null
                    // trade reports exactly one message, whatever its outcome.
                    try
                    {
                        DeliveryState = "正在处理 " + message.TradeNo;

                        UserDlyFormsInfo dlyType = null;

                        SellerOrderResult Order = null;

                        // 非本账户
                        if (curr.ShopId != loginInfo.ShopId)
                        {
                            message.DeliveryStatus = "执行失败";

                            message.FontForeground = "#FFFF0000";

                            message.Memo = "非本账户";

                            Memorandu("执行失败,非本账户 " + curr.TradeNo);

                            continue;
                        }

                        // 无快递模板指定
                        if (string.IsNullOrWhiteSpace(curr.DlyForm))
                        {
                            message.DeliveryStatus = "执行失败";

                            message.FontForeground = "#FFFF0000";

                            message.Memo = "未指定电子面单";

                            Memorandu("执行失败,无快递模板指定 " + curr.TradeNo);

                            continue;
                        }

                        // The template is looked up by the name stored on the trade; its DlyCorpId
                        // selects the courier and its MdType selects the bill-number rules further
                        // down.
                        dlyType = dlyForms.GetDlyByName(curr.DlyForm);

                        // 模板不存在
                        if (dlyType == null)
                        {
                            message.DeliveryStatus = "执行失败";

                            message.FontForeground = "#FFFF0000";

                            message.Memo = "电子面单不存在";

                            Memorandu("执行失败,模板不存在 " + curr.TradeNo);

                            continue;
                        }

                        if (dlyCorps == null)
                        {
                            Memorandu("执行失败,物流公司信息为空");
                        }

                        DlyCorpInfo dlyInfo = null;

                        // Linear search that takes the first courier whose CorpId matches the
                        // template.
                        foreach (var item in dlyCorps)
                        {
                            if (item.CorpId == dlyType.DlyCorpId)
                            {
                                dlyInfo = item;
                                break;
                            }
                        }

                        // 快递代码不存在
                        if (dlyInfo == null)
                        {
                            message.DeliveryStatus = "执行失败";

                            message.FontForeground = "#FFFF0000";

                            message.Memo = "电子面单对应快递不存在";

                            Memorandu("执行失败, 快递不存在 " + curr.TradeNo);

                            continue;
                        }

                        // 快递公司名称为空
                        if (string.IsNullOrWhiteSpace(dlyInfo.Name))
                        {
                            message.DeliveryStatus = "执行失败";

                            message.FontForeground = "#FFFF0000";

                            message.Memo = "电子面单对应快递名称为空";

                            Memorandu("执行失败, 快递名称为空 " + curr.TradeNo);

                            continue;
                        }

                        // 快递公司名称检查
                        if (string.IsNullOrWhiteSpace(curr.DlyCorp))
                        {
                            curr.DlyCorp = dlyInfo.Name;
                        }
                        else if (curr.DlyCorp != dlyInfo.Name)
                        {
                            message.DeliveryStatus = "执行失败";

                            message.FontForeground = "#FFFF0000";

                            message.Memo = "快递公司名称不匹配";

                            Memorandu("执行失败, 名称不匹配 " + curr.TradeNo);

                            continue;
                        }

                        // 快递代码
                        curr.DlyCorpCode = dlyInfo.TBCode;

                        // 快递公司ID
                        message.DlyName = dlyInfo.Name;

                        // 指定电子面单单号为空

                        if (string.IsNullOrWhiteSpace(curr.DlyBillNo))
                        {
                            message.DeliveryStatus = "执行失败";

                            message.FontForeground = "#FFFF0000";

                            message.Memo = "指定电子面单指定了空的快递代码";

                            Memorandu("执行失败, 代码为空 " + curr.TradeNo);

                            continue;
                        }

                        // 获取订单详情
                        string statusDesc = "";

                        string status = null;

                        // If this call fails, only an error is logged. Order and status stay null,
                        // the status checks below are skipped, and SendGoods then returns false
                        // with the order-detail-empty message.
                        ApiResult<string> orderResult = AliApiService.GetSiteItem(loginInfo.SessionKey, curr.TradeNo);

                        if (!orderResult.result)
                        {
                            mLog.ErrorFormat("获取订单详情失败:{0}", orderResult.msg);
                        }
                        else
                        {
                            if (orderResult.data == null)
                            {
                                message.DeliveryStatus = "执行失败";

                                message.FontForeground = "#FFFF0000";

                                message.Memo = "订单详情为空";

                                Memorandu("执行失败, 订单详情为空 " + curr.TradeNo);

                                continue;
                            }

                            // The payload is decoded into SellerOrderResult. Each null level (the
                            // whole result, result, baseInfo or productItems) fails the trade
                            // before any field is read.
                            Order = PayloadDecoder.DeserializePayload<SellerOrderResult>(orderResult.data);

                            if (Order == null)
                            {
                                message.DeliveryStatus = "执行失败";

                                message.FontForeground = "#FFFF0000";

                                message.Memo = "订单详情解析失败";

                                Memorandu("执行失败, 订单详情解析失败 " + curr.TradeNo);

                                continue;
                            }

                            if (Order.result == null)
                            {
                                message.DeliveryStatus = "执行失败";

                                message.FontForeground = "#FFFF0000";

                                message.Memo = "订单详情结果为空";

                                Memorandu("执行失败, 订单详情结果为空 " + curr.TradeNo);

                                continue;
                            }

                            if (Order.result.baseInfo == null)
                            {
                                message.DeliveryStatus = "执行失败";

                                message.FontForeground = "#FFFF0000";

                                message.Memo = "订单基本信息为空";

                                Memorandu("执行失败, 订单基本信息为空 " + curr.TradeNo);

                                continue;
                            }

                            if (Order.result.productItems == null)
                            {
                                message.DeliveryStatus = "执行失败";

                                message.FontForeground = "#FFFF0000";

                                message.Memo = "订单商品信息为空";

                                Memorandu("执行失败, 订单商品信息为空 " + curr.TradeNo);

                                continue;
                            }

                            // The raw status drives the skip checks, and StateInt is refreshed
                            // from the fetched order before any shipping attempt.
                            status = Order.result.baseInfo.status;
                            statusDesc = OrderStatusMapper.DescribeBaseInfoStatus(Order.result);
                            curr.StateInt = (int)OrderStatusMapper.MapTradeStatus(Order.result);
                        }

                        // 订单状态检查
                        if (!string.IsNullOrEmpty(status))
                        {
                            bool skip = false;

                            if (status == "STATUS_SENT")
                            {
                                skip = true;
                                curr.ShipStatus = 4;
                                Memorandu(string.Format("[{0}] 成功:{1} 失败:{2} 总数:{3} 订单:{4} 已发货, 状态:{5}",
                                    i, _iTotalSended, i + 1 - _iTotalSended, tradeList.Count, curr.TradeNo, status));
                                message.DeliveryStatus = "执行失败";
                                message.FontForeground = "#FFFF0000";
                                message.Memo = "订单已发货";
                            }
                            else if (status == "STATUS_CANCEL")
                            {
                                skip = true;
                                curr.ColorMark = 203;
                                curr.ShipStatus = 3;
                                Memorandu(string.Format("[{0}] 成功:{1} 失败:{2} 总数:{3} 订单:{4} 已关闭, 状态:{5}",
                                    i, _iTotalSended, i + 1 - _iTotalSended, tradeList.Count, curr.TradeNo, status));
                                message.DeliveryStatus = "执行失败";
                                message.FontForeground = "#FFFF0000";
                                message.Memo = "订单已关闭";
                            }
                            else if (!string.IsNullOrWhiteSpace(Order.result.baseInfo.refundStatus) &&
                                     Order.result.baseInfo.refundStatus.Equals("REFUND_ACTIVE"))
                            {
                                skip = true;
                                curr.ColorMark = 203;
                                curr.ShipStatus = 3;
                                Memorandu(string.Format("[{0}] 成功:{1} 失败:{2} 总数:{3} 订单:{4} 退款中, 状态:{5}",
                                    i, _iTotalSended, i + 1 - _iTotalSended, tradeList.Count, curr.TradeNo, status));
                                message.DeliveryStatus = "执行失败";
                                message.FontForeground = "#FFFF0000";
                                message.Memo = "订单退款中";
                            }

                            // Skipped trades keep the fetched state and description in memory, but
                            // continue bypasses dsTrade.Update, so they are not saved.
                            if (skip)
                            {
                                curr.State = status;
                                curr.StateDesc = statusDesc;
                                continue;
                            }
                        }

                        // MdType 0 requires the bill number to match the courier's rule before
                        // sending, MdType 1 removes the bill number from dzmdMgr after a
                        // successful send, and other values do neither.
                        int mdType = dlyType.MdType;

                        // 检测电子面单单号前缀
                        if (mdType == 0)
                        {
                            if (string.IsNullOrWhiteSpace(dlyInfo.RegDlyNo))
                            {
                                message.DeliveryStatus = "执行失败";

                                message.FontForeground = "#FFFF0000";

                                message.Memo = "电子面单未设置单号规则";

                                Memorandu("执行失败, 单号规则为空 " + message.TradeNo);

                                continue;
                            }

                            // Couriers with code OTHER bypass the rule. Regex.IsMatch succeeds on
                            // a match anywhere in the bill number unless RegDlyNo is anchored, and
                            // IgnoreCase makes letter prefixes case-insensitive.
                            if (!dlyInfo.TBCode.Equals("OTHER") &&
                                !Regex.IsMatch(curr.DlyBillNo, dlyInfo.RegDlyNo, RegexOptions.IgnoreCase))
                            {
                                message.DeliveryStatus = "执行失败";

                                message.FontForeground = "#FFFF0000";

                                message.Memo = "指定单号不符合电子面单规则";

                                Memorandu("执行失败, 单号非法 " + message.TradeNo);

                                continue;
                            }
                        }

                        // 更新界面操作字样...
                        DeliveryState = string.Format("正在处理 {0}", message.TradeNo);


                        const int ParamNotEnough = 30;

                        string msg = "";

                        // msg receives the failure text shown in the result row when succ is
                        // false.
                        var succ = SendGoods(curr, Order, out msg);

                        // Pauses the worker 30 ms after every send attempt, spacing consecutive
                        // API calls.
                        Thread.Sleep(ParamNotEnough);

                        if (succ)
                        {
                            // 执行成功
                            // 设置当前行颜色
                            message.IsSuccess = true;
                            // A successful send overwrites the status fields with the shipped
                            // state before the trade is saved.
                            curr.ShipStatus = 1;
                            curr.State = "FINISH_SEND_GOODS";
                            curr.StateDesc = "发货完成";
                            curr.StateInt = 3;
                            _iTotalSended++;

                            if (mdType == 1)
                            {
                                RemoveBillNo(curr);
                            }

                            // The fee is formatted with two decimals (12.5 becomes "12.50"), and
                            // the send time comes from SyncSession rather than the local clock.
                            SendRecordV2(curr.TradeNo, curr.PayFeeTotal.ToString("0.00"), SyncSession.GetLocalNow(), Convert.ToInt32(_sendRegion),
                                Convert.ToInt32(curr.RegionId), curr.DlyCorp, SellerType.A1688, loginInfo.ShopIdent, mdType, curr.DlyBillNo,
                                loginInfo.ShopAddress, curr.ReceiverAddress);

                            successDelivery.Add(curr);
                        }
                        else
                        {
                            // A failed send is marked with ShipStatus 3 and ColorMark 203, and the
                            // worker waits a further 100 ms.
                            curr.ShipStatus = 3;
                            curr.ColorMark = 203;
                            Thread.Sleep(100);
                        }

                        // Persists the trade for both send outcomes; trades rejected earlier never
                        // reach this point.
                        dsTrade.Update(curr);

                        if (succ)
                        {
                            message.DeliveryStatus = "执行成功";
                            message.FontForeground = "#FF0000FF";
                            message.Memo = "";
                        }
                        else
                        {
                            message.DeliveryStatus = "执行失败";
                            message.FontForeground = "#FFFF0000";
                            message.Memo = msg;
                        }
                    }
                    catch (Exception err)
                    {
                        message.DeliveryStatus = "执行失败";
                        message.FontForeground = "#FFFF0000";
                        message.Memo = err.Message;

                        Memorandu("操作异常 " + err);
                    }
                    finally
                    {
                        // Passes the loop index, not a percentage; DefaultTask_ProgressChanged
                        // converts it using tradeList.Count.
                        DeliveryTask.ReportProgress(i, message);
                    }
                }
            }
            catch (Exception err)
            {
                mLog.ErrorFormat("执行中止，原因：{0}", err);
            }
        }

        /// <summary>
        /// Builds one shipment request covering every product line of the order and sends it
        /// through AliApiService. It returns true only when the call succeeds and the decoded
        /// result reports success. Otherwise msg carries the API message, the returned error with
        /// the order status description, or the exception text.
        /// </summary>
        private bool SendGoods(TradeInfo trade, SellerOrderResult order, out string msg)
        {
            bool success = false;

            if (order == null)
            {
                msg = "订单详情为空";
                return false;
            }

            msg = "";

            try
            {
                // Read from the bound property on the worker thread, so the value selected when
                // each trade is sent is the one used.
                bool withLogistics = DlyTypeSelectedIndex == 0;

                if (withLogistics)
                {
                    if (string.IsNullOrWhiteSpace(trade.DlyCorpCode))
                    {
                        msg = "快递代码为空";
                        return false;
                    }

                    // The legacy courier code is rewritten on the trade itself, so the replacement
                    // code is also what dsTrade.Update stores.
                    if (trade.DlyCorpCode.Equals("CORP_CODE_LEGACY"))
                    {
                        trade.DlyCorpCode = "CORP_CODE";
                    }
                }

                List<OpSendGood> sendGoods = new List<OpSendGood>();

                OpSendGood opSendGood = new OpSendGood();
                opSendGood.sourceId = trade.TradeNo;
                opSendGood.sendGoodEntries = new List<OpSendGoodEntry>();

                List<ProductItem> productItems = order.result.productItems;
                if (productItems != null && productItems.Count > 0)
                {
                    // Each product line becomes one entry keyed by its subItemID, with its ordered
                    // quantity and a fixed weight of 0.1.
                    productItems.ForEach(item => opSendGood.sendGoodEntries.Add(new OpSendGoodEntry
                    {
                        sourceEntryId = item.subItemID.ToString(),
                        weight = 0.1,
                        amount = item.quantity
                    }));
                }

                sendGoods.Add(opSendGood);

                // The payload is a JSON array holding a single OpSendGood for this trade.
                string json = JsonConvert.SerializeObject(sendGoods);

                ApiResult<string> sendResult;
                if (withLogistics)
                {
                    sendResult = AliApiService.SaveContent(loginInfo.SessionKey, trade.TradeNo, json, trade.DlyCorpCode, trade.DlyBillNo);
                }
                else
                {
                    sendResult = AliApiService.SubmitContent(loginInfo.SessionKey, json);
                }

                if (sendResult.result)
                {
                    // The call reports transport success in result, while the decoded success flag
                    // decides whether the shipment itself was accepted.
                    SendOffilneResult result = PayloadDecoder.DeserializePayload<SendOffilneResult>(sendResult.data);

                    if (result.success)
                    {
                        success = true;
                    }
                    else
                    {
                        msg = string.Format("发货失败:{0}, 订单状态:{1}", result.errorMessage, OrderStatusMapper.DescribeBaseInfoStatus(order.result));
                    }
                }
                else
                {
                    msg = sendResult.msg;
                }

                // Logged for every completed call, whether or not the shipment was accepted.
                Memorandu(string.Format("发货 订单:{0} 运单:{1} 快递:{2}", trade.TradeNo, trade.DlyBillNo, trade.DlyCorp));

                return success;
            }
            catch (Exception ex)
            {
                // Returns the value success held when the exception was thrown, with msg set to
                // the exception text.
                Memorandu(string.Format("发货异常 订单:{0} 原因:{1}", trade.TradeNo, ex.Message));
                msg = string.Format("发货异常:{0}", ex.Message);
                return success;
            }
        }

        /// <summary>
        /// Delivery Result update
        /// </summary>
        private void DefaultTask_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that called RunWorkerAsync, so the bound
            // collection and counters are updated there rather than on the worker.
            var message = e.UserState as DeliveryMessage;

            // Converts the index to a percentage: with 10 trades, index 4 gives (4+1)*100/10 = 50.
            // Index 0 leaves ProcessValue unchanged.
            if (e.ProgressPercentage > 0)
            {
                ProcessValue = (e.ProgressPercentage + 1)*100/tradeList.Count;
            }

            DeliveryYLResult.Insert(0, message);

            if (message.IsSuccess)
            {
                _statSuccessItems++;
            }
            else
            {
                _statFailedItems++;
            }

            // The arguments are ordered success, total, failed, so {2} is the failure count and
            // {1} is the total.
            OrderStatistics = string.Format("本次成功{0}个，失败{2}个，共计{1}个", _statSuccessItems, tradeList.Count,
                _statFailedItems);
        }

        /// <summary>
        /// 批量发货完成事件
        /// </summary>
        private void DefaultTask_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after a normal finish, after cancellation, or after the outer catch ends the
            // loop, and always sets the bar to 100. BatchDeliveryIsEnabled is not changed here.
            ProcessValue = 100;

            DeliveryState = "批量发货程序运行已完毕..";

            IsProcessing = false;

            CancelIsEnabled = false;
        }

        #endregion 批量发货

        /// <summary>
        /// Sends the shipping record to ZenmetraApiService with quantity and payment fixed at zero.
        /// Any exception is logged and not rethrown, so a failed record never changes the shipping
        /// result.
        /// </summary>
        public static void SendRecordV2(string tid, string totalFee, DateTime sendTime, int sendRegion,
            int recRegion, string dlyCorp, SellerType shopType, string shopIdent, int mdType, string dlyCode,
            string sendAddress, string recAddress)
        {
            try
            {
                long nQty = 0;
                long payment = 0;

                ZenmetraApiService.SubmitOrderForm(tid, totalFee, sendTime, sendRegion, recRegion, dlyCorp, shopType, shopIdent, nQty, payment, mdType, dlyCode, sendAddress, recAddress);
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("SendRecordV2 Error", ex);
            }
        }

        /// <summary>
        /// Called only after a successful send with MdType 1, to remove the used bill number from
        /// dzmdMgr. Any exception is discarded so the trade still counts as shipped.
        /// </summary>
        private void RemoveBillNo(TradeInfo trade)
        {
            try
            {
                dzmdMgr.Delete(trade.DlyBillNo);
            }
            catch
            {
            }
        }
    }
}
