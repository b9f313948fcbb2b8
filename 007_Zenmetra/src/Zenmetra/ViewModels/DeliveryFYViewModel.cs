/*
 * Runs a batch shipping pass over a list of trades from a WPF dialog. BatchDelivery checks the
 * selection, puts the dialog into its busy state and starts a BackgroundWorker. bw_DoWork first
 * checks a stored token, then walks tradeList: it checks each trade's form, courier and waybill
 * locally before SubmitTradeDelivery queries the remote API, checks the trade's status and submits
 * the shipment. Every outcome goes through AddRecord into _resultList, which merges entries by
 * trade number and is displayed by ViewRecords. Init must run once, after LoginInfo and tradeList
 * are set, because it wires the worker's handlers and loads the courier list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using log4net;
using Newtonsoft.Json;

using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Views;
using System.Windows;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// View model for the batch shipping dialog; it overrides the base close handling so that a
    /// running worker is asked to cancel before the window closes.
    /// </summary>
    public class DeliveryFYViewModel : ZenmetraViewModel
    {
        // Gets the logger.
        private static readonly ILog Log = LogManager.GetLogger(typeof(DeliveryFYViewModel));

        /// <summary>
        /// Courier list loaded once in Init; bw_DoWork scans it to map a form's DlyCorpId to the
        /// courier Name that each trade's DlyCorp is filled with or compared to.
        /// </summary>
        private List<DlyCorpInfo> lstDlyCorp;
        private Dictionary<string, DlyCorpInfo> dicDlyCorp;
        /// <summary>
        /// Static, so every instance of this view model shares one lookup object; it resolves a
        /// trade's DlyForm name to that form's settings.
        /// </summary>
        private static readonly UserDlyForms userDlyForms = new UserDlyForms();

        /// <summary>
        /// Chooses between the two closing status texts at the end of bw_DoWork.
        /// </summary>
        private bool isInterrupted;

        /// <summary>
        /// One worker per instance; its handlers are attached in Init, so RunWorkerAsync and
        /// CancelAsync both rely on Init having run.
        /// </summary>
        private BackgroundWorker bgWorker = new BackgroundWorker();

        /// <summary>
        /// Static counters shared by all instances; bw_DoWork resets them at the start of every run
        /// and shows them through CounterStatusText.
        /// </summary>
        private static int sCounterSuccessness = 0;
        private static int sCounterFailure = 0;

        /// <summary>
        /// Courier name and code that BatchDelivery writes onto every trade when the delivery type
        /// is Internet.
        /// </summary>
        private string strRootMenuInternational;
        private string strRootMenuCompanyCode;
        /// <summary>
        /// Used in bw_DoWork to persist each submitted trade's ShipStatus.
        /// </summary>
        private Zenmetra.BLL.Trade trade;
        /// <summary>
        /// Resolved from the shop's state, city and district in BatchDelivery, then passed through
        /// Convert.ToInt32 to the submit call in SubmitTradeDelivery.
        /// </summary>
        private long shopRegionId;

        /// <summary>
        /// Public result log holding one merged entry per trade number (see AddRecord). Nothing in
        /// this class clears it, so entries from an earlier batch stay, and later messages for the
        /// same trade are appended to them.
        /// </summary>
        public List<DeliveryResultInfo> _resultList;
        public int tabControlSelectedIndex;

        private bool dlyTypeIsEnabled;
        private int dlyTypeSelectedIndex;
        private bool sendMessageIsEnabled;
        private bool sendMessageIsChecked;
        private bool batchDeliveryIsEnabled;
        private string orderStatusText;
        private int processValue;
        private string counterStatusText;
        private bool isProcessing;
        private List<TradeInfo> _tradeList;
        private LoginInfo _loginInfo;
        private DeliveryType _dlyType;

        /// <summary>
        /// Plain setter with no change notification, unlike the bound properties below; it is true
        /// from the start of bw_DoWork until bw_RunWorkerCompleted runs.
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                return isProcessing;
            }
            set
            {
                isProcessing = value;
            }
        }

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

        public LoginInfo LoginInfo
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
        /// This and the following bound properties raise PropertyChanged only when the value
        /// actually changes, so assigning the same value again does not refresh bindings.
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

                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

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

        public string OrderStatusText
        {
            get
            {
                return orderStatusText;
            }
            set
            {
                if (orderStatusText != value)
                {
                    orderStatusText = value;

                    this.RaisePropertyChanged("OrderStatusText");
                }
            }
        }

        /// <summary>
        /// Percentage for the progress bar, computed from a loop index in bw_ProgressChanged and
        /// forced to 100 in bw_RunWorkerCompleted.
        /// </summary>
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

        public string CounterStatusText
        {
            get
            {
                return counterStatusText;
            }
            set
            {
                if (counterStatusText != value)
                {
                    counterStatusText = value;

                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        /// <summary>
        /// The generic commands receive the dialog Window as their command parameter. _resultList
        /// is created here so that AddRecord and ViewRecords work before any batch has run.
        /// </summary>
        public DeliveryFYViewModel()
        {
            BatchDeliveryCommand = new DevExpress.Mvvm.DelegateCommand(BatchDelivery);
            CancelCommand = new DevExpress.Mvvm.DelegateCommand<Window>(CloseWindow);
            ViewRecordsCommand = new DevExpress.Mvvm.DelegateCommand<Window>(ViewRecords);
            _resultList = new List<DeliveryResultInfo>();
        }

        public DevExpress.Mvvm.DelegateCommand BatchDeliveryCommand
        {
            get;
            set;
        }

        public DevExpress.Mvvm.DelegateCommand<Window> CancelCommand
        {
            get;
            set;
        }

        public DevExpress.Mvvm.DelegateCommand<Window> ViewRecordsCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 初始化虚拟机
        /// </summary>
        public void Init()
        {
            // Reads LoginInfo and tradeList, so both must be set before this call. Each call
            // attaches the three worker handlers again, so call it only once per instance; a
            // second call would make DoWork run twice per batch.
            Zenmetra.BLL.DlyCorp dlyCorpBll;

            System.IO.Path.Combine(LoginSupport.ShopLoader.GetShopKey(this.LoginInfo), "order_backup_log");

            // Initial status; the counter text reports how many trades were handed in, e.g. 12
            // when tradeList holds 12 items.
            this.OrderStatusText = GetLocalizedString(107860);
            ProcessValue = 0;
            this.CounterStatusText = "请先查询并选择相应的订单！已获取" + tradeList.Count;

            // 添加线程处理事件
            bgWorker.WorkerReportsProgress = true;
            // CancelAsync, called from CloseWindow and CloseCommandExecute, throws
            // InvalidOperationException unless this flag is set; ReportProgress likewise needs
            // WorkerReportsProgress to be true.
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.DoWork += new DoWorkEventHandler(bw_DoWork);
            bgWorker.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);

            // The courier list is fetched only here, so courier changes made later are not seen by
            // this instance.
            dlyCorpBll = new Zenmetra.BLL.DlyCorp();

            // 初始化快递集合
            this.lstDlyCorp = dlyCorpBll.GetAll();

            // 设置初始化添加发货按钮可用
            this.SetInitState(0);

            InitChoice();
        }

        /// <summary>
        /// 根据批处理的状态改变控件的可用状态
        /// </summary>
        /// <param name="type">0 表示未处理状态，其它值表示发货处理状态</param>
        private void SetInitState(int type)
        {
            // 0 means idle: the three controls are enabled and the tab control returns to index 0.
            // Any other value means busy: the controls are disabled so a second batch cannot start
            // while the worker runs, and the tab control moves to index 1.
            if (type == 0)
            {
                this.BatchDeliveryIsEnabled = true;
                this.DlyTypeIsEnabled = true;
                this.SendMessageIsEnabled = true;
                this.TabControlSelectedIndex = 0;
            }
            else
            {
                this.BatchDeliveryIsEnabled = false;
                this.DlyTypeIsEnabled = false;
                this.SendMessageIsEnabled = false;
                this.TabControlSelectedIndex = 1;
            }
        }

        public void InitChoice()
        {
            // 订单日志文件路径
            System.IO.Path.Combine(LoginSupport.ShopLoader.GetShopKey(this.LoginInfo), "order_backup_log");
        }

        /// <summary>
        /// 线程处理事件, 订单发货
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread started by RunWorkerAsync. A setup failure (no stored token,
            // or a uid below 1000000 or an empty shopexid) adds one record with an empty trade
            // number and returns without touching any trade; otherwise each trade is checked and
            // submitted in list order.
            string tokenText;
            OmniToken omniToken;
            long uid = 0;
            string shopexid = "";
            List<TradeInfo> scs;

            this.IsProcessing = true;

            // 初始化成功与失败的数目
            sCounterSuccessness = 0;
            sCounterFailure = 0;

            // The stored value is looked up under a localized key; it is compressed JSON that is
            // unzipped before being deserialised into OmniToken.
            tokenText = ConfigAccess.AppConfigHelper.ReadConfigValue(GetLocalizedString(107880));
            omniToken = null;

            if (string.IsNullOrEmpty(tokenText))
            {
                var tempresultInfo = new DeliveryResultInfo();

                tempresultInfo.TradeNo = "";
                tempresultInfo.BuyerIdent = "";
                tempresultInfo.IsSucc = false;
                tempresultInfo.StatusDesc = "";
                tempresultInfo.Reason = GetLocalizedString(107904);
                AddRecord(tempresultInfo, false);

                return;
            }

            // If unzipping or deserialising throws, the exception leaves bw_DoWork; the worker
            // then completes with an error, and bw_RunWorkerCompleted still sets the bar to 100.
            omniToken = JsonConvert.DeserializeObject<OmniToken>(UtilHelper.StringUnZip(tokenText));

            // uid and shopexid are taken only when the token, its access token, its uid and its
            // shopexid are all non-empty; otherwise they stay 0 and empty, which the next check
            // rejects.
            if (!(omniToken == null
                || string.IsNullOrEmpty(omniToken.access_token)
                || string.IsNullOrEmpty(omniToken.data.passport_uid)
                || string.IsNullOrEmpty(omniToken.data.shopexid)))
            {
                // A uid that fails to parse leaves uid at 0, which also fails the next check.
                long.TryParse(omniToken.data.passport_uid, out uid);
                shopexid = omniToken.data.shopexid;
            }

            // Example: passport_uid "999999" parses but is below 1000000, so the run stops with a
            // single failure record.
            if (uid < 1000000 || string.IsNullOrWhiteSpace(shopexid))
            {
                var tempresultInfo = new DeliveryResultInfo();

                tempresultInfo.TradeNo = "";
                tempresultInfo.BuyerIdent = "";
                tempresultInfo.IsSucc = false;
                tempresultInfo.StatusDesc = "";
                tempresultInfo.Reason = GetLocalizedString(107924);
                AddRecord(tempresultInfo, false);

                return;
            }

            scs = new List<TradeInfo>();

            // The body of each iteration is inside try/finally, so every continue below still
            // reaches the finally block: a trade rejected by a local check counts as a failure and
            // reports progress just like a failed submission.
            for (int index = 0; index < tradeList.Count; index++)
            {
                // 如果请求取消的话
                if (bgWorker.CancellationPending)
                {
                    e.Cancel = true;

                    return;
                }

                // Adds 60 ms per trade, so 100 trades take at least 6 seconds before any remote
                // call time is counted.
                System.Threading.Thread.Sleep(60);

                bool result = false;

                try
                {
                    int mdType = 0;
                    UserDlyFormsInfo userDlyFormsInfo = null;

                    // 判断订单物流单样式是否为空
                    if (string.IsNullOrWhiteSpace(tradeList[index].DlyForm))
                    {
                        var tempresultInfo = new DeliveryResultInfo();

                        tempresultInfo.TradeNo = tradeList[index].TradeNo;
                        tempresultInfo.BuyerIdent = tradeList[index].BuyerIdent;
                        tempresultInfo.IsSucc = false;
                        tempresultInfo.StatusDesc = tradeList[index].StateDesc;
                        tempresultInfo.Reason = "构造菜鸟物流单号失败。";
                        AddRecord(tempresultInfo, false);

                        continue;
                    }

                    // 查询物流单样式信息
                    userDlyFormsInfo = userDlyForms.GetDlyByName(tradeList[index].DlyForm);

                    if (userDlyFormsInfo == null)
                    {
                        var tempresultInfo = new DeliveryResultInfo();

                        tempresultInfo.TradeNo = tradeList[index].TradeNo;
                        tempresultInfo.BuyerIdent = tradeList[index].BuyerIdent;
                        tempresultInfo.IsSucc = false;
                        tempresultInfo.StatusDesc = tradeList[index].StateDesc;
                        tempresultInfo.Reason = "物流单样式不存在。";
                        AddRecord(tempresultInfo, false);

                        continue;
                    }

                    string corpCode = "";
                    // 获取 快递公司代码
                    foreach (var dlyCorp in lstDlyCorp)
                    {
                        if (dlyCorp.CorpId == userDlyFormsInfo.DlyCorpId)
                        {
                            corpCode = dlyCorp.Name;
                            break;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(corpCode))
                    {
                        var tempresultInfo = new DeliveryResultInfo();

                        tempresultInfo.TradeNo = tradeList[index].TradeNo;
                        tempresultInfo.BuyerIdent = tradeList[index].BuyerIdent;
                        tempresultInfo.IsSucc = false;
                        tempresultInfo.StatusDesc = tradeList[index].StateDesc;
                        tempresultInfo.Reason = "物流单样式无对应快递公司。";
                        AddRecord(tempresultInfo, false);

                        continue;
                    }

                    // An empty courier on the trade is filled from the form; that value is written
                    // back by trade.Update only if the trade reaches submission. A non-empty
                    // courier must match the form's courier exactly, using case-sensitive ordinal
                    // comparison.
                    if (string.IsNullOrWhiteSpace(tradeList[index].DlyCorp))
                    {
                        tradeList[index].DlyCorp = corpCode;
                    }
                    else
                    {
                        // 如果订单中物流公司与该物流单样式中所对应的物流公司不相等的话
                        if (!tradeList[index].DlyCorp.Equals(corpCode))
                        {
                            var tempresultInfo = new DeliveryResultInfo();

                            tempresultInfo.TradeNo = tradeList[index].TradeNo;
                            tempresultInfo.BuyerIdent = tradeList[index].BuyerIdent;
                            tempresultInfo.IsSucc = false;
                            tempresultInfo.StatusDesc = tradeList[index].StateDesc;
                            tempresultInfo.Reason = "请核对物流公司同物流单是否匹配。";
                            AddRecord(tempresultInfo, false);

                            continue;
                        }
                    }

                    // The waybill number must already be on the trade; it is not generated here,
                    // and a blank one fails the trade.
                    if (string.IsNullOrWhiteSpace(tradeList[index].DlyBillNo))
                    {
                        var tempresultInfo = new DeliveryResultInfo();

                        tempresultInfo.TradeNo = tradeList[index].TradeNo;
                        tempresultInfo.BuyerIdent = tradeList[index].BuyerIdent;
                        tempresultInfo.IsSucc = false;
                        tempresultInfo.StatusDesc = tradeList[index].StateDesc;
                        tempresultInfo.Reason = GetLocalizedString(108000);
                        AddRecord(tempresultInfo, false);

                        continue;
                    }

                    mdType = userDlyFormsInfo.MdType;

                    this.OrderStatusText = "正在生成菜鸟物流单号..." + tradeList[index].TradeNo + "";

                    // Returns true once the remote shipment call has been reached. Every failure
                    // inside it has already been recorded under this trade number, so the record
                    // added below merges with that one.
                    result = SubmitTradeDelivery(tradeList[index], mdType, uid, shopexid);
                    System.Threading.Thread.Sleep(20);

                    this.OrderStatusText = "生成菜鸟物流单号完毕..." + tradeList[index].TradeNo + "";

                    string statusDesc = "";

                    // On failure, AddRecord appends the generic reason below to the specific one
                    // that SubmitTradeDelivery stored. It keeps the status description stored
                    // there, because updateStatusDesc is false here.
                    if (result)
                    {
                        // 设置订单转态为成功发货
                        tradeList[index].ShipStatus = 1;
                        scs.Add(tradeList[index]);          // 发货成功的订单集合
                        this.OrderStatusText = "订单发货成功..." + tradeList[index].TradeNo + "";

                        var successInfo = new DeliveryResultInfo();

                        successInfo.TradeNo = tradeList[index].TradeNo;
                        successInfo.BuyerIdent = tradeList[index].BuyerIdent;
                        successInfo.IsSucc = true;
                        successInfo.StatusDesc = statusDesc;
                        successInfo.Reason = "订单发货成功。";
                        AddRecord(successInfo, false);
                    }
                    else
                    {
                        // ShipStatus 3 marks a failed submission and 1 a successful one. Trades
                        // rejected by the earlier local checks keep their status, because they
                        // never reach the update that follows.
                        tradeList[index].ShipStatus = 3;
                        this.OrderStatusText = string.Format(GetLocalizedString(109308), tradeList[index].TradeNo);

                        var tempresultInfo = new DeliveryResultInfo();

                        tempresultInfo.TradeNo = tradeList[index].TradeNo;
                        tempresultInfo.BuyerIdent = tradeList[index].BuyerIdent;
                        tempresultInfo.IsSucc = false;
                        tempresultInfo.StatusDesc = statusDesc;
                        tempresultInfo.Reason = "构造菜鸟物流单号失败，详细请看日志。";
                        AddRecord(tempresultInfo, false);
                    }

                    // 更新发货状态
                    trade.Update(tradeList[index]);
                }
                catch (Exception ex)
                {
                    // result keeps whatever value it had when the exception was thrown, and that
                    // value decides which counter the finally block increments.
                    this.OrderStatusText = "订单发货失败..." + tradeList[index].TradeNo + "，错误信息：" + ex.Message;

                    var tempresultInfo = new DeliveryResultInfo();

                    tempresultInfo.TradeNo = tradeList[index].TradeNo;
                    tempresultInfo.BuyerIdent = tradeList[index].BuyerIdent;
                    tempresultInfo.IsSucc = false;
                    tempresultInfo.StatusDesc = "";
                    tempresultInfo.Reason = "订单发货失败：" + ex.Message;
                    AddRecord(tempresultInfo, false);
                }
                finally
                {
                    // Example: with 10 trades, 7 submitted and 3 rejected by local checks, the
                    // text reads success 7, failure 3, total 10.
                    if (result)
                    {
                        sCounterSuccessness++;
                    }
                    else
                    {
                        sCounterFailure++;
                    }

                    // The loop index, not a percentage, is then passed to ReportProgress;
                    // bw_ProgressChanged converts it.
                    this.CounterStatusText = "订单发货情况：成功" + sCounterSuccessness + "个；失败" + sCounterFailure + "个；共" + tradeList.Count + "个!";

                    // 通知工作线程报告进度或数据
                    bgWorker.ReportProgress(index, "");
                }
            }

            // isInterrupted chooses the closing status text; bw_RunWorkerCompleted overwrites
            // OrderStatusText again afterwards.
            if (isInterrupted)
            {
                this.OrderStatusText = GetLocalizedString(108440);
            }
            else
            {
                this.OrderStatusText = GetLocalizedString(108466);
            }

            // Reports the last index again so the bar ends at 100. With a single trade this value
            // is 0, which bw_ProgressChanged ignores, and completion sets 100 instead.
            bgWorker.ReportProgress(tradeList.Count - 1, "");
        }

        /// <summary>
        /// 线程处理事件, 更新发货进度
        /// </summary>
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The value is a loop index. Example: with 4 trades, index 1 gives (2*100)/4 = 50 and
            // index 3 gives 100; with 3 trades, index 1 gives 66 because integer division rounds
            // down. Index 0 returns early, so the first trade never moves the bar.
            int progress = e.ProgressPercentage;

            if (progress <= 0)
            {
                return;
            }

            ProcessValue = ((progress + 1) * 100) / tradeList.Count;
        }

        /// <summary>
        /// 线程处理事件, 订单发货完毕
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after a normal end, a cancellation, an early return or an exception in
            // bw_DoWork alike, so the bar always ends at 100. The controls disabled by
            // SetInitState(1) are not re-enabled here.
            this.IsProcessing = false;

            // 进度为 100%
            this.ProcessValue = 100;

            // 设置物流发货状态栏
            this.OrderStatusText = "订单发货完毕！";
        }

        private void BatchDelivery()
        {
            // Index 0 of the type selector picks Logistics; any other index leaves dlyType as it
            // was last assigned through the public property. The dialog then switches to its busy
            // state before the selection is checked.
            if (this.DlyTypeSelectedIndex == 0)
            {
                this.dlyType = DeliveryType.Logistics;
            }

            // 设置虚拟机状态为发货处理状态
            this.SetInitState(1);

            this.OrderStatusText = GetLocalizedString(108498);

            // For the Internet type, every trade's courier code and name are replaced with the
            // root-menu values. bw_DoWork then compares that name with the courier of the trade's
            // form.
            if (this.dlyType == DeliveryType.Internet)
            {
                foreach (var trade in tradeList)
                {
                    switch (this.dlyType)
                    {
                        case DeliveryType.Both:
                        case DeliveryType.Internet:
                            trade.DlyCorpCode = this.strRootMenuCompanyCode;
                            trade.DlyCorp = this.strRootMenuInternational;
                            break;
                    }
                }
            }

            // The busy state was set above, so an empty selection must undo it with
            // SetInitState(0) before showing the message.
            if (tradeList.Count == 0)
            {
                this.SetInitState(0);

                Dialogs.MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), "请先选择发货的订单！", "橙子帮手");

                return;
            }

            // The shop region is resolved before the worker starts so that SubmitTradeDelivery can
            // use it. RunWorkerAsync then returns at once, and the rest of the work happens in
            // bw_DoWork.
            this.shopRegionId = RegionLookup.RegionResolver.ResolveRegionId(this.LoginInfo.ShopState, this.LoginInfo.ShopCity, this.LoginInfo.ShopDistrict);

            // 执行异步线程
            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending, so the window closes at once while the worker
        /// may still finish its current trade; bw_DoWork checks the flag only between trades.
        /// </summary>
        private void CloseWindow(Window win)
        {
            if (this.bgWorker.IsBusy)
            {
                this.bgWorker.CancelAsync();
            }

            win.Close();
        }

        /// <summary>
        /// Shows _resultList in a modal DeliveryLog window.
        /// </summary>
        private void ViewRecords(Window win)
        {
            DeliveryLog viewRecordsWindow = new DeliveryLog(_resultList);

            viewRecordsWindow.ShowDialog();
        }

        /// <summary>
        /// Same cancel-then-close order as CloseWindow, but the close itself is left to the base
        /// class.
        /// </summary>
        protected override void CloseCommandExecute(Window win)
        {
            if (this.bgWorker.IsBusy)
            {
                this.bgWorker.CancelAsync();
            }

            base.CloseCommandExecute(win);
        }

        private void AddRecord(DeliveryResultInfo c, bool updateStatusDesc)
        {
            // Merges by TradeNo. The first record for a trade is stored as given. Later ones
            // append their Reason after a localized separator, overwrite IsSucc with the latest
            // value, replace BuyerIdent only when it is non-empty, and replace StatusDesc only
            // when updateStatusDesc is true and the new value is non-empty. Records with an empty
            // TradeNo, such as the token failures, all merge into one entry. A null record is
            // logged and ignored.
            DeliveryResultInfo la = null;

            if (c == null)
            {
                Log.Error(GetLocalizedString(109368));
                return;
            }

            // 先看看现有的日志中是否已经有该条记录,如果没有，则添加一条新的记录
            la = _resultList.Find(o => o.TradeNo == c.TradeNo);

            if (la == null)
            {
                _resultList.Add(c);
                return;
            }

            // 如果日志中有这条记录，则更新原来的记录
            la.Reason = la.Reason + GetLocalizedString(1140) + c.Reason;

            if (updateStatusDesc && !string.IsNullOrEmpty(c.StatusDesc))
            {
                la.StatusDesc = c.StatusDesc;
            }

            // Example: a submit failure followed by the generic failure for trade A ends as one
            // entry with IsSucc false and both reasons joined.
            la.IsSucc = c.IsSucc;

            if (!string.IsNullOrEmpty(c.BuyerIdent))
            {
                la.BuyerIdent = c.BuyerIdent;
            }
        }

        /// <summary>
        /// 校验订单状态并提交发货
        /// </summary>
        private bool SubmitTradeDelivery(TradeInfo tradeInfo, int mdType, long uid, string shopexid)
        {
            // Makes two remote calls in order. QueryByKey fetches the trade, which must have
            // pay_status and ship_status equal to two expected values, ignoring case. QueryRange
            // then sends the courier and waybill. Each failure adds a record with updateStatusDesc
            // true and returns false. Exceptions, such as an empty Items list or a non-numeric
            // TradeNo, are logged and recorded, and the current result is returned.
            bool result = false;
            string statusDesc;
            FYTrade fyTrade;
            Zenmetra.Common.Models.ApiResult<string> tradeResult;
            Zenmetra.Common.Models.ApiResult<string> deliveryResult;
            string tradeJson;
            string deliveryJson;
            FyErrorResponse errorResponse;
            FyTradeDetailsResponse detailsResponse;

            try
            {
                statusDesc = tradeInfo.StateDesc;

                // 查询订单详情
                tradeResult = Integration.ApiClient.QueryByKey(this.LoginInfo.SellerId, tradeInfo.TradeNo);

                // Failures of the first call are shown in OrderStatusText; failures of the second
                // call below are written to the log instead.
                if (!tradeResult.result)
                {
                    this.OrderStatusText = string.Format(GetLocalizedString(109428), tradeInfo.TradeNo, tradeResult.code, tradeResult.msg);

                    var tempresultInfo = new DeliveryResultInfo();

                    tempresultInfo.TradeNo = tradeInfo.TradeNo;
                    tempresultInfo.BuyerIdent = tradeInfo.BuyerIdent;
                    tempresultInfo.IsSucc = false;
                    tempresultInfo.StatusDesc = statusDesc;
                    tempresultInfo.Reason = string.Format(GetLocalizedString(109472), tradeResult.code, tradeResult.msg);
                    AddRecord(tempresultInfo, true);

                    return false;
                }

                if (string.IsNullOrWhiteSpace(tradeResult.data))
                {
                    this.OrderStatusText = string.Format(GetLocalizedString(109500), tradeInfo.TradeNo);

                    var tempresultInfo = new DeliveryResultInfo();

                    tempresultInfo.TradeNo = tradeInfo.TradeNo;
                    tempresultInfo.BuyerIdent = tradeInfo.BuyerIdent;
                    tempresultInfo.IsSucc = false;
                    tempresultInfo.StatusDesc = statusDesc;
                    tempresultInfo.Reason = GetLocalizedString(109540);
                    AddRecord(tempresultInfo, true);

                    return false;
                }

                // The data arrives encoded, and PayloadDecoder turns it into JSON. A marker
                // substring in that JSON marks an error body, which is read as FyErrorResponse
                // instead of trade details.
                tradeJson = Serialization.PayloadDecoder.Decode(tradeResult.data);

                if (tradeJson.Contains(GetLocalizedString(90620)))
                {
                    errorResponse = JsonConvert.DeserializeObject<FyErrorResponse>(tradeJson);
                    this.OrderStatusText = string.Format(GetLocalizedString(109428), tradeInfo.TradeNo, errorResponse.msg_code, errorResponse.Message);

                    var tempresultInfo = new DeliveryResultInfo();

                    tempresultInfo.TradeNo = tradeInfo.TradeNo;
                    tempresultInfo.BuyerIdent = tradeInfo.BuyerIdent;
                    tempresultInfo.IsSucc = false;
                    tempresultInfo.StatusDesc = statusDesc;
                    tempresultInfo.Reason = string.Format(GetLocalizedString(109472), errorResponse.msg_code, errorResponse.Message);
                    AddRecord(tempresultInfo, true);

                    return false;
                }

                detailsResponse = JsonConvert.DeserializeObject<FyTradeDetailsResponse>(tradeJson);
                // Only the first item is used; an empty Items list throws, and the catch block
                // handles it.
                fyTrade = detailsResponse.Items[0];

                if (fyTrade == null)
                {
                    this.OrderStatusText = string.Format(GetLocalizedString(109562), tradeInfo.TradeNo);

                    var tempresultInfo = new DeliveryResultInfo();

                    tempresultInfo.TradeNo = tradeInfo.TradeNo;
                    tempresultInfo.BuyerIdent = tradeInfo.BuyerIdent;
                    tempresultInfo.IsSucc = false;
                    tempresultInfo.StatusDesc = statusDesc;
                    tempresultInfo.Reason = GetLocalizedString(108730);
                    AddRecord(tempresultInfo, true);

                    return false;
                }

                // 校验订单的付款状态与发货状态
                if (!(fyTrade.pay_status.Equals(GetLocalizedString(82942), StringComparison.OrdinalIgnoreCase)
                    && fyTrade.ship_status.Equals(GetLocalizedString(83176), StringComparison.OrdinalIgnoreCase)))
                {
                    // Reached when either status differs from its expected value; a null
                    // pay_status or ship_status throws instead, and the catch block handles it.
                    var tempresultInfo = new DeliveryResultInfo();

                    tempresultInfo.TradeNo = tradeInfo.TradeNo;
                    tempresultInfo.BuyerIdent = tradeInfo.BuyerIdent;
                    tempresultInfo.IsSucc = false;
                    tempresultInfo.StatusDesc = statusDesc;
                    tempresultInfo.Reason = GetLocalizedString(108926);
                    AddRecord(tempresultInfo, true);

                    return false;
                }

                // long.Parse throws FormatException for a non-numeric trade number, and the catch
                // block handles it. The courier sent is the trade's DlyCorp, as checked or filled
                // in bw_DoWork.
                deliveryResult = Integration.ApiClient.QueryRange(this.LoginInfo.SellerId, long.Parse(tradeInfo.TradeNo), tradeInfo.DlyCorp, tradeInfo.DlyBillNo);

                if (!deliveryResult.result)
                {
                    Log.ErrorFormat(GetLocalizedString(109598), tradeInfo.TradeNo, deliveryResult.code, deliveryResult.msg);

                    var tempresultInfo = new DeliveryResultInfo();

                    tempresultInfo.TradeNo = tradeInfo.TradeNo;
                    tempresultInfo.BuyerIdent = tradeInfo.BuyerIdent;
                    tempresultInfo.IsSucc = false;
                    tempresultInfo.StatusDesc = statusDesc;
                    tempresultInfo.Reason = deliveryResult.code + GetLocalizedString(20680) + deliveryResult.msg;
                    AddRecord(tempresultInfo, true);

                    return false;
                }

                if (string.IsNullOrWhiteSpace(deliveryResult.data))
                {
                    Log.ErrorFormat(GetLocalizedString(109648), tradeInfo.TradeNo);

                    var tempresultInfo = new DeliveryResultInfo();

                    tempresultInfo.TradeNo = tradeInfo.TradeNo;
                    tempresultInfo.BuyerIdent = tradeInfo.BuyerIdent;
                    tempresultInfo.IsSucc = false;
                    tempresultInfo.StatusDesc = statusDesc;
                    tempresultInfo.Reason = GetLocalizedString(109694);
                    AddRecord(tempresultInfo, true);

                    return false;
                }

                // The second response is decoded and checked for the same error marker as the
                // first one.
                deliveryJson = Serialization.PayloadDecoder.Decode(deliveryResult.data);

                if (deliveryJson.Contains(GetLocalizedString(90620)))
                {
                    errorResponse = JsonConvert.DeserializeObject<FyErrorResponse>(deliveryJson);
                    Log.ErrorFormat(GetLocalizedString(109708), tradeInfo.TradeNo, errorResponse.msg_code, errorResponse.Message);

                    var tempresultInfo = new DeliveryResultInfo();

                    tempresultInfo.TradeNo = tradeInfo.TradeNo;
                    tempresultInfo.BuyerIdent = tradeInfo.BuyerIdent;
                    tempresultInfo.IsSucc = false;
                    tempresultInfo.StatusDesc = statusDesc;
                    tempresultInfo.Reason = errorResponse.msg_code + GetLocalizedString(20680) + errorResponse.Message;
                    AddRecord(tempresultInfo, true);

                    return false;
                }

                // PayFeeTotal is formatted with two decimals in the current culture, so 12.5
                // becomes "12.50". Both region ids pass through Convert.ToInt32, which throws
                // OverflowException above int.MaxValue. A null courier is sent as an empty string.
                // The order was shipped before this call, so it counts as shipped even then.
                result = true;
                PddServices.ZenmetraApiService.SubmitRefundForm(tradeInfo.TradeNo, uid, shopexid, tradeInfo.PayFeeTotal.ToString("0.00"), Clock.SyncSession.GetLocalNow(), Convert.ToInt32(this.shopRegionId), Convert.ToInt32(tradeInfo.RegionId), Zenmetra.Common.Models.SellerType.SINGLE, this.LoginInfo.SessionId, mdType, tradeInfo.DlyCorp ?? "", tradeInfo.DlyBillNo, this.LoginInfo.ShopAddress, tradeInfo.ReceiverAddress);
            }
            catch (Exception ex)
            {
                // This record has an empty StatusDesc, which AddRecord does not copy over an
                // existing one even though updateStatusDesc is true.
                Log.ErrorFormat(GetLocalizedString(109760), tradeInfo.TradeNo, ex);

                var tempresultInfo = new DeliveryResultInfo();

                tempresultInfo.TradeNo = tradeInfo.TradeNo;
                tempresultInfo.BuyerIdent = tradeInfo.BuyerIdent;
                tempresultInfo.IsSucc = false;
                tempresultInfo.StatusDesc = "";
                tempresultInfo.Reason = ex.Message;
                AddRecord(tempresultInfo, true);
            }

            // False on every early return; true once the submit call has been reached.
            return result;
        }

        /// <summary>
        /// 获取资源字符串
        /// </summary>
        private static string GetLocalizedString(int id)
        {
            // Maps a numeric resource id to text; the same lookup supplies message templates, the
            // config key and the status values compared above.
            return Resources2.ResourceLookup.GetString2(id);
        }
    }
}
