/*
 * Runs batch shipping for a list of orders on a background thread and keeps a per-order result log
 * for the window bound to it. Init loads the delivery companies and wires the BackgroundWorker.
 * The delivery command then locks the controls, resolves the shop's region and starts the worker.
 * The worker reads a compressed token from config and checks each order's delivery form, company
 * and bill number. ManualDistribute then fetches the order from the shop API, checks its status,
 * posts the tracking number and calls ZenmetraApiService.SubmitRefundForm. Every outcome goes
 * through StoreResult, which merges entries sharing a trade number, while status texts, counters
 * and the progress value feed the bound view.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models;
using Zenmetra.Views;
using Zenmetra.ViewModels;
using log4net;
using ApiGateway;
using Clock;
using ConfigAccess;
using Dialogs;
using LoginSupport;
using PddServices;
using RegionLookup;
using Serialization;

namespace Zenmetra.ViewModels
{
    public class DeliveryFXWViewModel : ZenmetraViewModel
    {

        private static readonly ILog logger = LogManager.GetLogger(typeof(DeliveryFXWViewModel));
        /// <summary>
        /// Delivery companies loaded by Init; the worker matches each order's configured DlyCorpId
        /// against CorpId here and takes that entry's Name as the company string sent with the
        /// tracking number.
        /// </summary>
        private List<Zenmetra.Models.DlyCorpInfo> dlyList;  //物流列表


        /// <summary>
        /// Static, so one instance is shared by every view model; the worker uses it to map an
        /// order's DlyForm name to a UserDlyFormsInfo, whose DlyCorpId and MdType drive the rest of
        /// the order's processing.
        /// </summary>
        private static readonly UserDlyForms _userDlyFormsBll = new UserDlyForms();   //用户菜鸟对应关系BLL



        /// <summary>
        /// One worker per view model: Init sets its flags and attaches the handlers, BatchDelivery
        /// starts it, and Cancel and CloseCommandExecute only request cancellation, which DoWork
        /// honours at the top of its next order.
        /// </summary>
        readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Chooses between the two closing status texts at the end of DoWork.
        /// </summary>
        private bool isExiting = false;


        /// <summary>
        /// Static, so these counts are shared by all instances; DoWork resets both to zero at the
        /// start of each run and its finally block increments exactly one of them per order reached
        /// by the loop.
        /// </summary>
        private static int SuccessOuntOrd = 0, failCountOrd = 0;

        private string selectedDlyCorp;
        private string selectedDlyCorpCode;
        private Zenmetra.BLL.Trade tradeBll = new Zenmetra.BLL.Trade();
        /// <summary>
        /// Set by BatchDelivery just before the worker starts and read in ManualDistribute, where
        /// Convert.ToInt32 narrows it.
        /// </summary>
        private long shopRegionId;

        private bool isProcessing;
        private List<TradeInfo> tradeItems;
        private LoginInfo loginInfo;
        private DeliveryType deliveryType;
        private string orderStatusText;
        private int processValue;
        private string counterStatusText;

        /// <summary>
        /// Created in the constructor and never replaced, so entries from every run accumulate here
        /// and StoreResult merges a later entry into an earlier one with the same TradeNo;
        /// ViewRecords hands this same list to the log dialog.
        /// </summary>
        public List<DeliveryResultInfo> _resultList;
        #region 数据绑定
        /// <summary>
        /// Plain property with no change notification; DoWork sets it true and the completion
        /// handler sets it false on both of its paths.
        /// </summary>
        public bool IsProcessing
        {
            get { return this.isProcessing; }
            set { this.isProcessing = value; }
        }

        /// <summary>
        /// Must be set before Init, which reads its Count; the worker walks it by index and edits
        /// the items in place, and BatchDelivery's offline branch overwrites their company fields.
        /// </summary>
        public List<TradeInfo> tradeList
        {
            get { return this.tradeItems; }
            set { this.tradeItems = value; }
        }
        /// <summary>
        ///用户信息
        /// </summary>
        public LoginInfo LoginInfo
        {
            get { return loginInfo; }
            set { this.loginInfo = value; }
        }

        /// <summary>
        ///交接方式
        /// </summary>
        public DeliveryType dlyType
        {
            get { return this.deliveryType; }
            set { this.deliveryType = value; }
        }



        public int tabControlSelectedIndex = 0;
        /// <summary>
        /// Like the other notifying properties here, it raises PropertyChanged only when the value
        /// actually changes; PageBaseHandle switches it between 0 and 1 to move the view between
        /// its tabs.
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

        /// <summary>
        /// 设置交接方式是否可用
        /// </summary>
        private bool dlyTypeIsEnabled = false;
        public bool DlyTypeIsEnabled
        {
            get
            {
                return this.dlyTypeIsEnabled;
            }
            set
            {
                if (dlyTypeIsEnabled != value)
                {
                    this.dlyTypeIsEnabled = value;
                    this.RaisePropertyChanged("DlyTypeIsEnabled");
                }
            }
        }

        /// <summary>
        ///设置交接方式
        /// </summary>
        private int dlyTypeSelectedIndex;
        /// <summary>
        /// Index 0 makes BatchDelivery reset dlyType to None before it decides whether the offline
        /// company overwrite applies.
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            get { return this.dlyTypeSelectedIndex; }
            set
            {
                if (dlyTypeSelectedIndex != value)
                {
                    this.dlyTypeSelectedIndex = value;
                    this.RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }

        /// <summary>
        ///设置发送短信CheckBox是否可用
        /// </summary>
        private bool sendMessageIsEnabled = true;
        public bool SendMessageIsEnabled
        {
            get
            {
                return this.sendMessageIsEnabled;
            }
            set
            {
                if (sendMessageIsEnabled != value)
                {
                    this.sendMessageIsEnabled = value;
                    this.RaisePropertyChanged("SendMessageIsEnabled");
                }
            }
        }

        /// <summary>
        ///短信开关
        /// </summary>
        private bool sendMessageIsChecked = false;
        public bool SendMessageIsChecked
        {
            get { return this.sendMessageIsChecked; }
            set
            {
                if (sendMessageIsChecked != value)
                {
                    this.sendMessageIsChecked = value;
                    this.RaisePropertyChanged("SendMessageIsChecked");
                }
            }

        }
        /// <summary>
        ///发货按钮是否可用
        /// </summary>
        private bool batchDeliveryIsEnabled = true;
        public bool BatchDeliveryIsEnabled
        {
            get
            {
                return this.batchDeliveryIsEnabled;
            }
            set
            {

                if (batchDeliveryIsEnabled != value)
                {
                    this.batchDeliveryIsEnabled = value;
                    this.RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }



        /// <summary>
        /// 订单发货操作情况文本
        /// </summary>
        public string OrderStatusText
        {
            get { return this.orderStatusText; }
            set
            {
                if (value != orderStatusText)
                {
                    this.orderStatusText = value;
                    this.RaisePropertyChanged("OrderStatusText");
                }
            }
        }




        /// <summary>
        ///后台订单发货进度条进度值
        /// </summary>
        public int ProcessValue
        {
            get { return this.processValue; }
            set
            {
                if (processValue != value)
                {
                    this.processValue = value;
                    this.RaisePropertyChanged("ProcessValue");
                }
            }
        }

        /// <summary>
        /// 计数
        /// </summary>
        public string CounterStatusText
        {
            get { return this.counterStatusText; }
            set
            {
                if (value != counterStatusText)
                {
                    this.counterStatusText = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }
        #endregion

        #region    委托事件

        /// <summary>
        /// Only wires the commands and creates the result list; Init must still be called, after
        /// LoginInfo and tradeList are set, before a delivery can run.
        /// </summary>
        public DeliveryFXWViewModel()
        {
            BatchDeliveryCommand = new DelegateCommand(BatchDelivery);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            ViewRecordsCommand = new DelegateCommand<Window>(ViewRecords);
            _resultList = new List<DeliveryResultInfo>();
        }

        public DelegateCommand BatchDeliveryCommand { get; set; }      //执行订单发货命令  


        public DelegateCommand<Window> CancelCommand { get; set; }    //取消窗口关闭命令


        public DelegateCommand<Window> ViewRecordsCommand { get; set; }     //查看发货记录窗口

        #endregion

        #region BackendWork

        /// <summary>
        /// Each call attaches the three worker handlers again, so a second call would make every
        /// worker event run its handler twice.
        /// </summary>
        public void Init()
        {
            #region
            Path.Combine(ShopLoader.GetShopKey(this.LoginInfo), GetText(107834));

            OrderStatusText = "";

            ProcessValue = 0;

            // Shows the label text followed by the order count, e.g. 12 for a list of twelve
            // orders.
            CounterStatusText = GetText(107872) + this.tradeList.Count;

            // backgroundWorker add sync DoWork event

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.WorkerSupportsCancellation = true;
            // Both flags above must be set before the worker starts: ReportProgress throws unless
            // progress reporting is on, and CancelAsync throws unless cancellation is supported.
            backgroundWorker.DoWork += backgroundWorkerLoaded_DoWork;
            backgroundWorker.ProgressChanged += backgroundWorkerLoaded_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += backgroundWorkerLoaded_RunWorkerCompleted;

            // get all delivery corps
            Zenmetra.BLL.DlyCorp d = new Zenmetra.BLL.DlyCorp();
            // Loaded here and reused for every order in every later run of this window.
            dlyList = d.GetAll();

            // Starts with all controls enabled and the first tab shown.
            this.PageBaseHandle(0);

            InitChoice();
            #endregion
        }
        //根据当前页面所有状态设置操作可用性
        private void PageBaseHandle(int value)
        {
            // Any nonzero value locks the delivery button, the delivery-type choice and the SMS
            // checkbox and switches to tab 1; zero unlocks them and returns to tab 0.
            if (value != 0)
            {
                this.BatchDeliveryIsEnabled = false;
                this.DlyTypeIsEnabled = false;
                this.SendMessageIsEnabled = false;
                this.TabControlSelectedIndex = 1;
               
            }
            else
            {
                this.BatchDeliveryIsEnabled = true;
                this.DlyTypeIsEnabled = true;
                this.SendMessageIsEnabled = true;
                this.TabControlSelectedIndex = 0;
            }
        }

        #endregion
       

        #region FunctionPart
        public  void InitChoice()
        {
            Path.Combine(ShopLoader.GetShopKey(this.LoginInfo), GetText(107834));
        }



        /// <summary>
        /// 后台执行发货(bgWork)
        /// </summary>      
        private void backgroundWorkerLoaded_DoWork(object sender, DoWorkEventArgs e)
        {
            #region backgroud_work_method
            // Runs on a thread-pool thread, so the status texts set here raise PropertyChanged off
            // the UI thread; only ProgressChanged and RunWorkerCompleted are raised back on the
            // thread that called RunWorkerAsync.
            IsProcessing = true;

            SuccessOuntOrd = 0;
            failCountOrd = 0;

            string token = null;
            OmniToken ot = null;
            long uid = 0;
            string shopid = null;

            // The config value holds a compressed JSON token; when it is missing, one failure
            // entry with an empty TradeNo is stored and the run ends without touching any order.
            token = AppConfigHelper.ReadConfigValue(GetText(107880));
            if (string.IsNullOrEmpty(token))
            {
                DeliveryResultInfo tokenResult = new DeliveryResultInfo
                {
                    Reason = GetText(107904),
                    IsSucc = false,
                    TradeNo = "",
                    BuyerIdent = "",
                    StatusDesc = ""
                };
                StoreResult(tokenResult, false);
                return;
            }

            // Decompressed, then deserialized; uid and shopid stay 0 and null unless the token has
            // an access token, a passport uid and a shop id.
            ot = Newtonsoft.Json.JsonConvert.DeserializeObject<OmniToken>(Zenmetra.Utility.UtilHelper.StringUnZip(token));
            if (ot != null && !string.IsNullOrEmpty(ot.access_token)
                && !string.IsNullOrEmpty(ot.data.passport_uid) && !string.IsNullOrEmpty(ot.data.shopexid))
            {
                long.TryParse(ot.data.passport_uid, out uid);
                shopid = ot.data.shopexid;
            }
            // A uid that fails to parse stays 0, and any value below 1000000 (for example 999999)
            // is refused, as is a blank shop id, ending the run with a single failure entry.
            if (uid < 1000000 || string.IsNullOrWhiteSpace(shopid))
            {
                DeliveryResultInfo shopResult = new DeliveryResultInfo
                {
                    Reason = GetText(107924),
                    IsSucc = false,
                    TradeNo = "",
                    BuyerIdent = "",
                    StatusDesc = ""
                };
                StoreResult(shopResult, false);
                return;
            }

            List<TradeInfo> tradeChildList = new List<TradeInfo>();
            int i;
            for (i = 0; i < this.tradeList.Count; i++)
            {
                // Cancellation is checked only here, so a CancelAsync issued mid-order takes
                // effect after the current order finishes; setting e.Cancel still leads to
                // RunWorkerCompleted.
                if (backgroundWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // Adds 60 ms per order before any work, so 100 orders take at least 6 s longer.
                Thread.Sleep(60);
                TradeInfo tradeInfo = this.tradeList[i];
                bool bl = false;
                try
                {
                    // Each check below stores a failure and continues; because continue runs
                    // inside the try, the finally block still counts the order as failed and
                    // reports progress.
                    if (string.IsNullOrWhiteSpace(tradeInfo.DlyForm))
                    {
                        DeliveryResultInfo ddrd = new DeliveryResultInfo
                        {
                            Reason = " 物流方式为空 ",
                            IsSucc = false,
                            TradeNo = tradeInfo.TradeNo,
                            BuyerIdent = tradeInfo.BuyerIdent,
                            StatusDesc = tradeInfo.StateDesc
                        };
                        StoreResult(ddrd, false);
                        continue;
                    }

                    // Looks up the delivery form by its name; no match means the order cannot be
                    // shipped.
                    UserDlyFormsInfo udf = _userDlyFormsBll.GetDlyByName(tradeInfo.DlyForm);

                    if (udf == null)
                    {
                        DeliveryResultInfo ddrd = new DeliveryResultInfo
                        {
                            Reason = GetText(107960),
                            IsSucc = false,
                            TradeNo = tradeInfo.TradeNo,
                            BuyerIdent = tradeInfo.BuyerIdent,
                            StatusDesc = tradeInfo.StateDesc
                        };
                        StoreResult(ddrd, false);
                        continue;
                    }

                    string cnLogiCode = "";
                    // Linear search for the company with the form's DlyCorpId; the loop breaks at
                    // the first match, so duplicate CorpIds resolve to the earliest entry in the
                    // list.
                    foreach (Zenmetra.Models.DlyCorpInfo d in dlyList)
                    {
                        if (d.CorpId == udf.DlyCorpId)
                        {
                            cnLogiCode = d.Name;
                            break;
                        }
                    }

                    if (string.IsNullOrWhiteSpace(cnLogiCode))
                    {
                        DeliveryResultInfo ddrd = new DeliveryResultInfo
                        {
                            Reason = GetText(107980),
                            IsSucc = false,
                            TradeNo = tradeInfo.TradeNo,
                            BuyerIdent = tradeInfo.BuyerIdent,
                            StatusDesc = tradeInfo.StateDesc
                        };
                        StoreResult(ddrd, false);
                        continue;

                    }

                    // Only a blank DlyCorp is filled in; a company already on the order, such as
                    // one set by BatchDelivery's offline branch, is kept and sent as it is.
                    if (string.IsNullOrWhiteSpace(tradeInfo.DlyCorp))
                    {
                        tradeInfo.DlyCorp = cnLogiCode;
                    }

                    if (string.IsNullOrWhiteSpace(tradeInfo.DlyBillNo))
                    {
                        DeliveryResultInfo ddrd = new DeliveryResultInfo
                        {
                            Reason = " 物流编号为空 ",
                            IsSucc = false,
                            TradeNo = tradeInfo.TradeNo,
                            BuyerIdent = tradeInfo.BuyerIdent,
                            StatusDesc = tradeInfo.StateDesc
                        };
                        StoreResult(ddrd, false);
                        continue;
                    }

                    // The form's MdType is passed through to the final form submission inside
                    // ManualDistribute.
                    int mdType = udf.MdType;
                    OrderStatusText = "正为订单更新物流信息:" + tradeInfo.TradeNo + "...";
                    // ManualDistribute stores its own detailed failure for this trade; the failure
                    // entry stored below then merges into it, appending its reason after the
                    // separator text.
                    bl = ManualDistribute(tradeInfo, mdType, uid, shopid);
                    Thread.Sleep(20);
                    OrderStatusText = "为订单通知完成发货:" + tradeInfo.TradeNo + "...";
                    string dlyCorpCode = "";
                    if (bl)
                    {
                        // 1 marks success and 3 failure on the saved order; either way
                        // tradeBll.Update persists the order, including any DlyCorp filled in
                        // above.
                        tradeInfo.ShipStatus = 1;
                        tradeChildList.Add(tradeInfo);
                        OrderStatusText = "发货成功:" + tradeInfo.TradeNo + "...";
                        DeliveryResultInfo ddrd = new DeliveryResultInfo
                        {
                            Reason = GetText(108202),
                            IsSucc = true,
                            TradeNo = tradeInfo.TradeNo,
                            BuyerIdent = tradeInfo.BuyerIdent,
                            StatusDesc = dlyCorpCode
                        };
                        StoreResult(ddrd, false);
                    }
                    else
                    {
                        tradeInfo.ShipStatus = 3; //发货失败
                        OrderStatusText = "发货失败:" + tradeInfo.TradeNo + "...";
                        DeliveryResultInfo ddrd = new DeliveryResultInfo
                        {
                            Reason = GetText(108282),
                            IsSucc = false,
                            TradeNo = tradeInfo.TradeNo,
                            BuyerIdent = tradeInfo.BuyerIdent,
                            StatusDesc = dlyCorpCode
                        };
                        StoreResult(ddrd, false);
                    }

                    // If Update throws after a successful ManualDistribute, bl is already true, so
                    // finally counts a success while the catch merges a failure into the same
                    // trade's entry.
                    tradeBll.Update(tradeInfo);

                }
                catch (Exception ex)
                {

                    // Exceptions from the checks or from saving are stored per order and the loop
                    // moves on to the next order.
                    OrderStatusText = string.Format(GetText(108294), tradeInfo.TradeNo, ex.Message);

                    DeliveryResultInfo ddrd = new DeliveryResultInfo
                    {
                        Reason = GetText(108370) + ex.Message,
                        IsSucc = false,
                        TradeNo = tradeInfo.TradeNo,
                        BuyerIdent = tradeInfo.BuyerIdent,
                        StatusDesc = ""
                    };
                    StoreResult(ddrd, false);

                }
                finally
                {

                    if (bl)
                    {
                        SuccessOuntOrd++;
                    }
                    else
                    {
                        failCountOrd++;
                    }

                    // Rebuilt after every order; e.g. after 5 of 8 orders with 3 good and 2 bad it
                    // reads 3成功,2失败,共8个订单.
                    CounterStatusText = "订单发货执行操作:" + SuccessOuntOrd.ToString() + "成功," + failCountOrd.ToString() + "失败,共" + this.tradeList.Count + "个订单";
                    // Passes the loop index rather than a percentage; the progress handler
                    // converts it.
                    backgroundWorker.ReportProgress(i, "");
                }
            }

            // Reached only when the loop runs to the end without cancellation.
            if (!isExiting)
            {
                OrderStatusText = GetText(108466);
            }
            else
            {
                OrderStatusText = GetText(108440);
            }
            // Reporting the last index makes the handler compute 100, e.g. index 3 of 4 orders
            // gives (3+1)*100/4 = 100; with a single order the index is 0, which the handler
            // ignores, leaving 100 to the completion handler.
            backgroundWorker.ReportProgress(this.tradeList.Count - 1, "");
            #endregion
        }





        private void backgroundWorkerLoaded_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Index 0 is ignored, so the bar first moves on the second order; with 4 orders,
            // indexes 1, 2 and 3 give 50, 75 and 100 by integer division.
            int ProcessIndex = e.ProgressPercentage;
            if (ProcessIndex > 0)
            {
                ProcessValue = (ProcessIndex + 1) * 100 / this.tradeList.Count;
            }
        }
        /// <summary>
        /// Runs after normal end, early return and cancellation alike, so it shows completion at
        /// 100; an error thrown by the background work is stored as a failed result instead.
        /// </summary>
        private void backgroundWorkerLoaded_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The stored failure has an empty TradeNo, so it merges with any earlier entry that
            // also has one, such as a token or shop-id failure.
            if (e.Error != null)
            {
                logger.Error(e.Error.Message, e.Error);
                StoreResult(new DeliveryResultInfo
                {
                    Reason = GetText(108370) + e.Error.Message,
                    IsSucc = false,
                    TradeNo = "",
                    BuyerIdent = "",
                    StatusDesc = ""
                }, false);
                OrderStatusText = "后台订单发货失败:" + e.Error.Message;
                IsProcessing = false;
                return;
            }
            OrderStatusText = "后台订单发货完成。";
            ProcessValue = 100;
            IsProcessing = false;
        }
        #endregion

        #region Button event trigger part


        //执行发货命令
        private void BatchDelivery()
        {
            #region 执行发货-组装参数

            if (this.DlyTypeSelectedIndex == 0)
            {
                this.dlyType = DeliveryType.None;
            }

            // Locks the controls first; the empty-list branch below unlocks them again.
            this.PageBaseHandle(1);

            OrderStatusText = GetText(108498);

            #endregion


            #region 订单反馈
            // Offline delivery applies the window's chosen company name and code to every order,
            // replacing whatever each order carried.
            if (this.dlyType == DeliveryType.Offline)
            {
                foreach (TradeInfo tradeInfo in this.tradeList)
                {
                    tradeInfo.DlyCorpCode = this.selectedDlyCorpCode;
                    tradeInfo.DlyCorp = this.selectedDlyCorp;
                }
            }
            #endregion

            // An empty list never starts the worker, which also keeps the progress handler from
            // dividing by a zero count.
            if (tradeList.Count == 0)
            {
                this.PageBaseHandle(0);
                MessageBoxHelper.ShowMessage(MainWindow.Instance, "因为通过接口平台发货，建议关闭系统短信,不然卖家会收到两遍相同的发货短信", "提示");
                return;
            }

            //签名
            shopRegionId = RegionResolver.ResolveRegionId(LoginInfo.ShopState, LoginInfo.ShopCity, LoginInfo.ShopDistrict);

            // shopRegionId was resolved from the shop's state, city and district just above and is
            // read by the worker; RunWorkerAsync throws if the worker is still busy, and the
            // delivery button was disabled by PageBaseHandle(1).
            backgroundWorker.RunWorkerAsync();
        }

        //window cancel function . stop send out
        private void Cancel(Window win)
        {
            // CancelAsync only sets CancellationPending; the window closes at once while the
            // worker may still finish its current order and keep updating this view model.
            bool bl = this.backgroundWorker.IsBusy;
            if (bl)
            {
                this.backgroundWorker.CancelAsync();
            }
            win.Close();
        }

        private void ViewRecords(Window win)
        {
            // The dialog is given the same result list object and blocks until it closes.
            DeliveryLog log = new DeliveryLog(this._resultList);
            log.ShowDialog();
        }
        protected override void CloseCommandExecute(Window win)  //窗口关闭
        {

            // Same request-only cancellation as Cancel, done before the base class closes the
            // window.
            bool bl = this.backgroundWorker.IsBusy;
            if (bl)
            {
                this.backgroundWorker.CancelAsync();
            }
            base.CloseCommandExecute(win);
        }
        #endregion
        #region FuncMethod
        /// <summary>
        ///存储结果内存
        /// </summary>
        private void StoreResult(DeliveryResultInfo log, bool updateStatusDesc)
        {
            // A null entry is only logged, never stored.
            if (log == null)
            {
                logger.Error(GetText(108534));
                return;
            }

            // Entries are keyed by TradeNo, so all entries with an empty TradeNo share a single
            // record.
            DeliveryResultInfo currLog = _resultList.Find(
                 o => o.TradeNo == log.TradeNo
             );

            if (currLog == null)
            {
                _resultList.Add(log);
                return;
            }

            // For an existing trade the reasons are joined with a separator text, e.g. a
            // ManualDistribute reason followed by the loop's failure reason; the newest IsSucc
            // always wins, StatusDesc is replaced only when requested and non-empty, and
            // BuyerIdent only when non-empty.
            currLog.Reason = currLog.Reason + GetText(1140) + log.Reason;

            if (updateStatusDesc && !string.IsNullOrEmpty(log.StatusDesc))
            {
                currLog.StatusDesc = log.StatusDesc;
            }

            currLog.IsSucc = log.IsSucc;

            if (!string.IsNullOrEmpty(log.BuyerIdent))
            {
                currLog.BuyerIdent = log.BuyerIdent;
            }
        }



        /// <summary>
        /// Returns true only after the tracking number is accepted by the second API call; every
        /// earlier failure stores a detailed entry with updateStatusDesc true and returns false,
        /// and exceptions are caught and stored.
        /// </summary>
        private bool ManualDistribute(Zenmetra.Models.TradeInfo tradeInfo_Master, int cnMdType, long uid, string shopId)
        {
            bool b = false;
            DeliveryResultInfo ddrd;
            try
            {
                string stateDesc = tradeInfo_Master.StateDesc;
                FXWTrade trade = null;
                ApiResult<string> result = null;
                string resultJson = null;
                FyErrorResponse error = null;
                #region 异步通知发货
                // The first call fetches the order by TradeNo using the shop URL and session; a
                // false result stops here and stores the returned code and message.
                result = ApiGateway.ApiRequests2.SendKeyedRequestWithLogging(this.LoginInfo.ShopUrl, this.LoginInfo.SessionId, tradeInfo_Master.TradeNo);
                if (!result.result)
                {
                    OrderStatusText = string.Format(GetText(108636), tradeInfo_Master.TradeNo, result.code, result.msg);
                    ddrd = new DeliveryResultInfo
                    {
                        Reason = GetText(108680) + result.code + GetText(20680) + result.msg,
                        IsSucc = false,
                        TradeNo = tradeInfo_Master.TradeNo,
                        BuyerIdent = tradeInfo_Master.BuyerIdent,
                        StatusDesc = stateDesc
                    };
                    StoreResult(ddrd, true);
                    return false;
                }

                // An accepted call with no payload is treated as if the order could not be read.
                if (string.IsNullOrWhiteSpace(result.data))
                {
                    OrderStatusText = "获取订单状态:" + tradeInfo_Master.TradeNo;
                    ddrd = new DeliveryResultInfo
                    {
                        Reason = GetText(108730),
                        IsSucc = false,
                        TradeNo = tradeInfo_Master.TradeNo,
                        BuyerIdent = tradeInfo_Master.BuyerIdent,
                        StatusDesc = stateDesc
                    };
                    StoreResult(ddrd, true);
                    return false;
                }

                // The payload is decoded to JSON; any text containing backorder is read as an
                // error response rather than trade data.
                resultJson = PayloadDecoder.Decode(result.data);
                if (resultJson.Contains("backorder"))
                {
                    error = JsonConvert.DeserializeObject<FyErrorResponse>(resultJson);

                    logger.ErrorFormat(">>ManualDistribute>>error info:Id=[{0}],错误信息:[{1}],错误编码[{2}]", tradeInfo_Master.TradeNo, error.msg_code, error.Message);

                    OrderStatusText = "订单:" + tradeInfo_Master.TradeNo + "发货失败:" + error.msg_code + ":" + error.Message;

                    ddrd = new DeliveryResultInfo
                    {
                        Reason = string.Format(GetText(108898), error.msg_code, error.Message),
                        IsSucc = false,
                        TradeNo = tradeInfo_Master.TradeNo,
                        BuyerIdent = tradeInfo_Master.BuyerIdent,
                        StatusDesc = stateDesc
                    };
                    StoreResult(ddrd, true);
                    return false;
                }

                // Only the first trade is used; an empty Trades list throws here and ends in the
                // catch block.
                FXWTrades trades = Newtonsoft.Json.JsonConvert.DeserializeObject<FXWTrades>(resultJson);
                trade = trades.Info.Trades[0];
                if (trade == null)
                {
                    OrderStatusText = "获取订单状态:" + tradeInfo_Master.TradeNo;
                    ddrd = new DeliveryResultInfo
                    {
                        Reason = GetText(108730),
                        IsSucc = false,
                        TradeNo = tradeInfo_Master.TradeNo,
                        BuyerIdent = tradeInfo_Master.BuyerIdent,
                        StatusDesc = stateDesc
                    };
                    StoreResult(ddrd, true);
                    return false;
                }

                #endregion

                //更新物流，设置快递单号
                #region 更新物流
                if (!(trade.pay_status.Equals("3", StringComparison.OrdinalIgnoreCase)
                    && trade.ship_status.Equals("1", StringComparison.OrdinalIgnoreCase)))
                {
                    // Shipping goes ahead only when pay_status is 3 and ship_status is 1, compared
                    // as text; any other pair ends with this entry, while a null status throws and
                    // lands in the catch block.
                    ddrd = new DeliveryResultInfo
                    {
                        Reason = GetText(108926),
                        IsSucc = false,
                        TradeNo = tradeInfo_Master.TradeNo,
                        BuyerIdent = tradeInfo_Master.BuyerIdent,
                        StatusDesc = stateDesc
                    };
                    StoreResult(ddrd, true);
                    return false;
                }

                // TradeNo must parse as a long here, otherwise a FormatException sends the order
                // to the catch block; the order's DlyCorp and DlyBillNo are sent as the tracking
                // details.
                ApiResult<String> toWmsresult = ApiGateway.ApiRequests2.SendExtendedRequest(this.LoginInfo.ShopUrl, this.LoginInfo.SessionId, long.Parse(tradeInfo_Master.TradeNo), tradeInfo_Master.DlyCorp, tradeInfo_Master.DlyBillNo);

                if (toWmsresult.result)
                {
                    // This runs only after the tracking number was accepted, so the order counts
                    // as shipped even if it throws. Convert.ToInt32 throws when a region id
                    // exceeds the int range.
                    b = true;
                    ZenmetraApiService.SubmitRefundForm(tradeInfo_Master.TradeNo, uid, shopId, tradeInfo_Master.PayFeeTotal.ToString("0.00"), SyncSession.GetLocalNow(), Convert.ToInt32(this.shopRegionId), Convert.ToInt32(tradeInfo_Master.RegionId), Zenmetra.Common.Models.SellerType.TB, this.LoginInfo.SessionId, cnMdType, tradeInfo_Master.DlyCorp ?? "", tradeInfo_Master.DlyBillNo, this.LoginInfo.ShopAddress, tradeInfo_Master.ReceiverAddress);
                }
                else
                {
                    logger.ErrorFormat(">>ManualDistribute>>error info：Post更新物流失败-更新物流失败>>Id=[{0}],更新物流失败信息:[{1}]", tradeInfo_Master.TradeNo, toWmsresult.msg, toWmsresult.code);

                    ddrd = new DeliveryResultInfo
                    {
                        Reason = toWmsresult.msg,
                        IsSucc = false,
                        TradeNo = tradeInfo_Master.TradeNo,
                        BuyerIdent = tradeInfo_Master.BuyerIdent,
                        StatusDesc = stateDesc
                    };
                    StoreResult(ddrd, true);
                    b = false;
                }
                #endregion
            }
            catch (Exception ex)
            {
                // An exception before b is set makes the method return false; one thrown by the
                // form submission returns true while still merging this failure entry.
                logger.ErrorFormat(GetText(109128), tradeInfo_Master.TradeNo, ex);
                ddrd = new DeliveryResultInfo
                {

                    Reason = ex.Message,
                    IsSucc = false,
                    TradeNo = tradeInfo_Master.TradeNo,
                    BuyerIdent = tradeInfo_Master.BuyerIdent,
                    StatusDesc = ""
                };
                StoreResult(ddrd, true);
            }
            return b;
        }

        /// <summary>
        /// Looks up a display or log string by its numeric resource id.
        /// </summary>
        private static string GetText(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }


        #endregion
    }
}
