/*
 * Runs a batch shipping job for a list of orders and keeps a per-order record of the outcome. Init
 * wires a BackgroundWorker, and BatchDelivery fills in courier fields and starts it. On the worker
 * thread the job reads a stored token, then for each order fetches its remote state, submits the
 * shipment and a follow-up form, saves the order and records the result. Results are merged by
 * order number into _resultList, which ViewRecords shows. succCount and failCount feed the counter
 * text. tradeList must be set and Init called before BatchDelivery, because only Init attaches the
 * worker handlers.
 */
using DevExpress.Mvvm;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Zenmetra.ViewModels.Models;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Threading;
using Zenmetra.BLL;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 批量发货矩阵易HD版
    /// </summary>
    public class DeliveryMatrixViewModel : ZenmetraViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so one instance serves every view model; the worker thread uses it to look up
        /// each order's form and read its MdType.
        /// </summary>
        private static readonly UserDlyForms dlyForms = new UserDlyForms();//常用快递单模版

        #region Field
        /// <summary>
        /// Only read after the order loop, to choose between two closing status texts.
        /// </summary>
        private bool async;
        private BackgroundWorker worker;
        /// <summary>
        /// Static, so these are shared by all instances of this view model; OnWorkerDoWork resets
        /// both to zero at the start of each run.
        /// </summary>
        private static int succCount = 0;
        private static int failCount = 0;
        /// <summary>
        /// In Offline mode BatchDelivery copies the code and name onto every order; during the loop
        /// the name also fills any order whose DlyCorp is empty.
        /// </summary>
        private string logisticeCode;
        private string logisticeName;
        private Trade trade=new Trade();
        /// <summary>
        /// Set in BatchDelivery from the shop's state, city and district just before the worker
        /// starts; DeliverTrade converts it to int for the follow-up form.
        /// </summary>
        private long DlyFormID;
        #region 回写物流信息

        /// <summary>
        /// Holds one entry per TradeNo, because MergeResult folds repeat reports into the existing
        /// entry. The token-check failures all use an empty TradeNo, so they also share a single
        /// entry.
        /// </summary>
        public List<DeliveryResultInfo> _resultList;
        #endregion
        public int tabControlSelectedIndex; 
        #endregion
        #region Property
        private BackgroundWorker Worker
        {
            // Created lazily, so Init, the handlers and the commands all use the same worker.
            // Assigning through the setter drops the handlers that Init attached.
            get { return this.worker ?? (this.worker = new BackgroundWorker()); }
            set { this.worker = value; }
        }
        /// <summary>
        /// True from the start of OnWorkerDoWork until OnWorkerCompleted, including runs that stop
        /// early at the token checks.
        /// </summary>
        public bool IsProcessing { set; get; }
        public List<TradeInfo> tradeList { set; get; }
        public LoginInfo LoginInfo { set; get; }
        public DeliveryType dlyType { set; get; }

        #region 界面属性

        /// <summary>
        /// SetControlState puts this at 1 while a run is locked in and back to 0 when the controls
        /// are enabled again.
        /// </summary>
        public int TabControlSelectedIndex
        {
            get { return this.tabControlSelectedIndex; }
            set
            {
                if (this.tabControlSelectedIndex != value)
                {
                    this.tabControlSelectedIndex = value;
                    this.RaisePropertyChanged("TabControlSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 发货类型是否可以初始化
        /// </summary>
        private bool _dlyTypeIsEnabled;
        public bool DlyTypeIsEnabled
        {
            get { return this._dlyTypeIsEnabled; }
            set
            {
                if (this._dlyTypeIsEnabled != value)
                {
                    this._dlyTypeIsEnabled = value;
                    this.RaisePropertyChanged("DlyTypeIsEnabled");
                }
            }
        }

        /// <summary>
        /// 发货类型列表选中索引值
        /// </summary>
        private int _dlyTypeSelectedValue;
        /// <summary>
        /// When this is 0, BatchDelivery forces dlyType to Dummy; any other index leaves dlyType as
        /// it already is.
        /// </summary>
        public int DlyTypeSelectedIndex
        {
            get { return this._dlyTypeSelectedValue; }
            set
            {
                if (this._dlyTypeSelectedValue != value)
                {
                    this._dlyTypeSelectedValue = value;
                    this.RaisePropertyChanged("DlyTypeSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 发送短信是否可选择
        /// </summary>
        private bool _sendMessageIsEnabled;
        public bool SendMessageIsEnabled
        {
            get { return this._sendMessageIsEnabled; }
            set
            {
                if (this._sendMessageIsEnabled != value)
                {
                    this._sendMessageIsEnabled = value;
                    this.RaisePropertyChanged("SendMessageIsEnabled");
                }
            }
        }
        private bool _sendMessageIsChecked;//发送短信是否可以被选中
        public bool SendMessageIsChecked
        {
            get
            {
                return this._sendMessageIsChecked;

            }
            set
            {


                if (this._sendMessageIsChecked != value)
                {
                    this._sendMessageIsChecked = value;
                    this.RaisePropertyChanged("SendMessageIsChecked");
                }
            }
        }
        /// <summary>
        /// 批量发货按钮是否可用
        /// </summary>
        private bool _batchDeliveryIsEnabled = true;
        public bool BatchDeliveryIsEnabled
        {
            get { return this._batchDeliveryIsEnabled; }
            set
            {
                if (this._batchDeliveryIsEnabled != value)
                {
                    this._batchDeliveryIsEnabled = value;
                    this.RaisePropertyChanged("BatchDeliveryIsEnabled");
                }
            }
        }

        /// <summary>
        /// 订单状态
        /// </summary>
        private string _orderStatusText;
        public string OrderStatusText
        {
            get { return this._orderStatusText; }
            set
            {
                if (this._orderStatusText != value)
                {
                    this._orderStatusText = value;
                    this.RaisePropertyChanged("OrderStatusText");
                }
            }
        }

        /// <summary>
        /// 发货进度
        /// </summary>
        private int _processValue;
        /// <summary>
        /// Percentage from 0 to 100, fed by OnWorkerProgressChanged and set to 100 by
        /// OnWorkerCompleted.
        /// </summary>
        public int ProcessValue
        {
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

        /// <summary>
        ///计数器状态信息
        /// </summary>
        private string _counterStatusText;

        public string CounterStatusText
        {
            get { return this._counterStatusText; }
            set
            {
                if (this._counterStatusText != value)
                {
                    this._counterStatusText = value;
                    this.RaisePropertyChanged("CounterStatusText");
                }
            }
        }

        #endregion
        #region Command
        /// <summary>
        /// Commands and the empty result list are created here; the worker gets no handlers until
        /// Init runs.
        /// </summary>
        public DeliveryMatrixViewModel()
        {
            BatchDeliveryCommand = new DelegateCommand(BatchDelivery);
            CancelCommand = new DelegateCommand<Window>(Cancel);
            ViewRecordsCommand = new DelegateCommand<Window>(ViewRecords);
            _resultList = new List<DeliveryResultInfo>();
        }

        public DelegateCommand BatchDeliveryCommand { get; set; }
        public DelegateCommand<Window> CancelCommand { get; set; }
        public DelegateCommand<Window> ViewRecordsCommand { get; set; }
        #endregion
        #endregion
        #region 方法块
        /// <summary>
        /// Each call subscribes the three worker handlers again, so calling Init twice makes every
        /// worker event run its handler twice. tradeList must be non-null here because its Count is
        /// read.
        /// </summary>
        public void Init()
        {
            this.OrderStatusText = GetString(107860);
            this.Worker.DoWork += new DoWorkEventHandler(this.OnWorkerDoWork);
            this.Worker.WorkerReportsProgress = true;
            this.Worker.WorkerSupportsCancellation = true;
            this.Worker.ProgressChanged += new ProgressChangedEventHandler(this.OnWorkerProgressChanged);
            // The progress bar is reset to 0 at the end of this line, after the completion handler
            // is attached.
            this.Worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.OnWorkerCompleted); this.ProcessValue = 0;
            this.CounterStatusText = "共 " + this.tradeList.Count;
            this.SetControlState(0);
        }

        private static string GetString(int id)
        {
            return Resources2.ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Any nonzero state locks the delivery button, type list and message option and switches
        /// to tab 1; state 0 unlocks them and returns to tab 0.
        /// </summary>
        private void SetControlState(int state)
        {
            if (state != 0)
            {
                this.TabControlSelectedIndex = 1;
                this.BatchDeliveryIsEnabled = false;
                this.DlyTypeIsEnabled = false;
                this.SendMessageIsEnabled = false;
            }
            else
            {
                this.BatchDeliveryIsEnabled = true;
                this.DlyTypeIsEnabled = true;
                this.SendMessageIsEnabled = true;
                this.TabControlSelectedIndex = 0;
            }
        }

        /// <summary>
        /// Runs on the background thread. Any exception thrown outside the per-order try, such as
        /// one from token parsing, ends the run and reaches OnWorkerCompleted through the worker.
        /// </summary>
        private void OnWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            string text = null;
            Zenmetra.ViewModels.Models.OmniToken omniToken;
            long num;
            string text2;
            this.IsProcessing = true;
            DeliveryMatrixViewModel.succCount = 0;
            DeliveryMatrixViewModel.failCount = 0;
            // With no stored value, one failure entry is recorded and the run ends before any
            // order is touched, leaving both counters at 0; OnWorkerCompleted still sets the bar
            // to 100.
            text = ConfigAccess.AppConfigHelper.ReadConfigValue("c7713c9387be3ea8c53503f049609e2b");
            if (string.IsNullOrEmpty(text))
            {
                this.MergeResult(new DeliveryResultInfo
                {
                    TradeNo = "",
                    BuyerIdent = "",
                    IsSucc = false,
                    StatusDesc = "",
                    Reason = GetString(107904)
                }, false);
                return;
            }
            num = 0L;
            text2 = "";

            // The stored value is unzipped first and then parsed as JSON into the token.
            omniToken = JsonConvert.DeserializeObject<Zenmetra.ViewModels.Models.OmniToken>(UtilHelper.StringUnZip(text));
            if (omniToken != null && !string.IsNullOrEmpty(omniToken.access_token) && !string.IsNullOrEmpty(omniToken.data.passport_uid) && !string.IsNullOrEmpty(omniToken.data.shopexid))
            {
                long.TryParse(omniToken.data.passport_uid, out num);
                text2 = omniToken.data.shopexid;
            }
            // Both values are required. The uid must parse to at least 1000000, so "999999" fails,
            // and text that won't parse leaves num at 0, which also fails. The shop id must be
            // non-blank.
            if (num < 1000000L || string.IsNullOrWhiteSpace(text2))
            {
                this.MergeResult(new DeliveryResultInfo
                {
                    TradeNo = "",
                    BuyerIdent = "",
                    IsSucc = false,
                    StatusDesc = "",
                    Reason = GetString(107924)
                }, false);
                return;
            }
            List<TradeInfo> list = new List<TradeInfo>();
            // Cancellation is checked only before each order starts, so an order already in
            // progress finishes. A cancelled run skips that order's finally block and the final
            // ReportProgress call.
            for (int i = 0; i < this.tradeList.Count; i++)
            {
                if (this.Worker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                // Together with the 20 ms pause after delivery, each order takes at least 80 ms.
                Thread.Sleep(60);
                bool flag = false;
                try
                {
                    TradeInfo tradeInfo = this.tradeList[i];
                    // An order whose form can't be found gets form mode 0; both branches give the
                    // same result.
                    UserDlyFormsInfo userDlyFormInfo = dlyForms.GetUserKDFormInfo(tradeInfo.DlyForm);
                    int dlyFormMode;
                    if (userDlyFormInfo != null)
                    {
                        dlyFormMode = userDlyFormInfo.MdType;
                    }
                    else
                    {
                        dlyFormMode = (userDlyFormInfo != null) ? userDlyFormInfo.MdType : 0;
                    }
                    tradeInfo.DlyCorp = (string.IsNullOrEmpty(tradeInfo.DlyCorp) ? this.logisticeName : tradeInfo.DlyCorp);
                    this.OrderStatusText = "正在开始发货 订单编号：" + tradeInfo.TradeNo;
                    flag = this.DeliverTrade(tradeInfo, dlyFormMode, num, text2);
                    Thread.Sleep(20);
                    this.OrderStatusText = "订单 " + tradeInfo.TradeNo + "发货完成";
                    string text3 = "";
                    // flag is the return value of DeliverTrade. A success sets ShipStatus to 1 and
                    // a failure sets it to 3. The loop's own merge comes after DeliverTrade's
                    // merge, so on failure the reasons stack up: a reason R1 from DeliverTrade
                    // becomes R1, then the separator, then the loop's failure text.
                    if (flag)
                    {
                        tradeInfo.ShipStatus = 1;
                        list.Add(tradeInfo);
                        this.OrderStatusText = "写入发货日志 订单编号：" + tradeInfo.TradeNo;
                        this.MergeResult(new DeliveryResultInfo
                        {
                            TradeNo = tradeInfo.TradeNo,
                            BuyerIdent = tradeInfo.BuyerIdent,
                            IsSucc = true,
                            StatusDesc = text3,
                            Reason = "发货成功!"
                        }, false);
                    }
                    else
                    {
                        tradeInfo.ShipStatus = 3;
                        this.OrderStatusText = "写入发货日志 订单编号：" + tradeInfo.TradeNo;
                        this.MergeResult(new DeliveryResultInfo
                        {
                            TradeNo = tradeInfo.TradeNo,
                            BuyerIdent = tradeInfo.BuyerIdent,
                            IsSucc = false,
                            StatusDesc = text3,
                            Reason = "发货失败"
                        }, false);
                    }
                    // Every order that gets this far is saved, whether it succeeded or failed. If
                    // an earlier line throws, the catch below runs instead and the order is not
                    // saved.
                    this.trade.Update(tradeInfo);
                    continue;
                }
                catch (Exception ex)
                {
                    // This catch handles exceptions from the form lookup, the status updates and
                    // trade.Update; DeliverTrade catches its own exceptions.
                    this.OrderStatusText = "订单 " + this.tradeList[i].TradeNo + " 发生异常:" + ex.Message;
                    this.MergeResult(new DeliveryResultInfo
                    {
                        TradeNo = this.tradeList[i].TradeNo,
                        BuyerIdent = this.tradeList[i].BuyerIdent,
                        IsSucc = false,
                        StatusDesc = "",
                        Reason = "发生异常:" + ex.Message
                    }, false);
                    continue;
                }
                finally
                {
                    // The finally also runs after each continue, so every attempted order is
                    // counted exactly once, as a success or a failure.
                    if (flag)
                    {
                        succCount++;
                    }
                    else
                    {
                        failCount++;
                    }

                    this.CounterStatusText = string.Concat(new object[]
					{
						"成功 ",
						succCount,
						" 失败 ",
						failCount,
						" 共 ",
						this.tradeList.Count
					});
                    // The order's index is passed in the percentage slot; OnWorkerProgressChanged
                    // turns it into a real percentage.
                    this.Worker.ReportProgress(i, "");
                }
            }
            if (this.async)
            {
                this.OrderStatusText = GetString(108440);
            }
            else
            {
                this.OrderStatusText = GetString(108466);
            }
            // Reporting the last index makes the handler compute 100. With 4 orders, (3 + 1) * 100
            // / 4 = 100.
            this.Worker.ReportProgress(this.tradeList.Count - 1, "");
        }

        /// <summary>
        /// The value received is an order index. Index 0 is ignored, so the first order doesn't
        /// move the bar. With 4 orders, index 1 gives (1 + 1) * 100 / 4 = 50. With a single order
        /// every report is index 0, so only OnWorkerCompleted moves the bar to 100.
        /// </summary>
        private void OnWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            int progressPercentage = e.ProgressPercentage;
            if (progressPercentage > 0)
            {
                this.ProcessValue = (progressPercentage + 1) * 100 / this.tradeList.Count;
            }
        }

        /// <summary>
        /// Runs whether the run finished, was cancelled or threw. SetControlState(0) is not called,
        /// so the controls stay locked after the run.
        /// </summary>
        private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.ProcessValue = 100;
            this.IsProcessing = false;
            this.OrderStatusText = "发货完成";
        }

        /// <summary>
        /// Order of steps: choose dlyType, lock the controls, apply the Offline courier fields,
        /// check for an empty list, resolve DlyFormID, then start the worker. Because the controls
        /// are locked, the worker can't be started a second time while it is busy.
        /// </summary>
        private void BatchDelivery()
        {
            if (this.DlyTypeSelectedIndex == 0)
            {
                this.dlyType = DeliveryType.Dummy;
            }
            this.SetControlState(1);
            this.OrderStatusText = GetString(108498);
            if (this.dlyType == DeliveryType.Offline)
            {
                foreach (TradeInfo tradeInfo in this.tradeList)
                {
                    tradeInfo.DlyCorpCode = this.logisticeCode;
                    tradeInfo.DlyCorp = this.logisticeName;
                }
            }
            // An empty list unlocks the controls again and shows a message; the worker is never
            // started.
            if (this.tradeList.Count == 0)
            {
                this.SetControlState(0);
                Dialogs.MessageBoxHelper.ShowMessage(MainWindow.Instance, "请选择订单！", GetString(732));
                return;
            }
            this.DlyFormID = RegionLookup.RegionResolver.ResolveRegionId(this.LoginInfo.ShopState, this.LoginInfo.ShopCity, this.LoginInfo.ShopDistrict);
            this.Worker.RunWorkerAsync();
        }

        /// <summary>
        /// The window closes at once; the worker stops only when it next checks CancellationPending
        /// before the following order.
        /// </summary>
        private void Cancel(Window window)
        {
            if (this.Worker.IsBusy)
            {
                this.Worker.CancelAsync();
            }
            window.Close();
        }

        private void ViewRecords(Window window)
        {
            // The dialog gets the same live list the worker appends to, not a snapshot.
            Zenmetra.Views.DeliveryLog log=new Zenmetra.Views.DeliveryLog(_resultList);
            log.ShowDialog();
        }

        protected override void CloseCommandExecute(Window win)
        {
            if (this.Worker.IsBusy)
            {
                this.Worker.CancelAsync();
            }
            base.CloseCommandExecute(win);
        }
        /// <summary>
        /// Results are matched on TradeNo. The first report for an order is added as is. Later
        /// reports append their Reason after a separator and overwrite IsSucc with the newest
        /// value. StatusDesc changes only when updateStatusDesc is true and the new value is
        /// non-empty, and BuyerIdent changes only when the new value is non-empty.
        /// </summary>
        private void MergeResult(DeliveryResultInfo info, bool updateStatusDesc)
        {
            if (info == null)
            {
                DeliveryMatrixViewModel.log.Error(GetString(192588));
                return;
            }
            DeliveryResultInfo existing = this._resultList.Find((DeliveryResultInfo o) => o.TradeNo == info.TradeNo);
            if (existing == null)
            {
                this._resultList.Add(info);
                return;
            }
            existing.Reason = existing.Reason + GetString(1140) + info.Reason;
            if (updateStatusDesc && !string.IsNullOrEmpty(info.StatusDesc))
            {
                existing.StatusDesc = info.StatusDesc;
            }
            existing.IsSucc = info.IsSucc;
            if (!string.IsNullOrEmpty(info.BuyerIdent))
            {
                existing.BuyerIdent = info.BuyerIdent;
            }
        }
        /// <summary>
        /// Fetches the order's remote state, requires it to be paid and in the expected ship
        /// status, submits the shipment, and then submits the follow-up form. Each failing branch
        /// records its reason with updateStatusDesc true, and returns false. It returns true only
        /// once the shipment submission has succeeded.
        /// </summary>
        private bool DeliverTrade(TradeInfo tradeInfo, int mdType, long passportUid, string shopexId)
        {
            bool result;
            bool submitted = false;
            try
            {
                string text = tradeInfo.StateDesc;
                // The remote order is looked up by session, shop type, creation time and order
                // number.
                ApiResult<string> apiResult = MatrixShopApi.ApiRequestBuilder.SendTimestampedRequest(this.LoginInfo.SessionId, this.LoginInfo.ShopType, tradeInfo.CreateTime, tradeInfo.TradeNo);
                if (apiResult.result)
                {
                    // The response data is decoded before it is parsed as JSON.
                    // NullValueHandling.Ignore makes null JSON values leave the model's defaults
                    // in place.
                    string text2 = Serialization.PayloadDecoder.Decode(apiResult.data);
                    Zenmetra.ViewModels.Models.MatrixTrades matrixTrades = JsonConvert.DeserializeObject<Zenmetra.ViewModels.Models.MatrixTrades>(text2, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });
                    if (matrixTrades != null)
                    {
                        // pay_status must equal PAY_FINISH, ignoring case, and ship_status must
                        // match a resource string. If pay_status is null, this Equals call throws
                        // and the catch below returns false, because nothing has been submitted
                        // yet.
                        if (matrixTrades.pay_status.Equals("PAY_FINISH", StringComparison.OrdinalIgnoreCase) && matrixTrades.ship_status.Equals(GetString(83176), StringComparison.OrdinalIgnoreCase))
                        {
                            // The shipment is sent with the order's courier name and bill number;
                            // the courier may have come from logisticeName in the loop.
                            ApiResult<string> sendResult = MatrixShopApi.ApiRequestBuilder.SendEidRequest(this.LoginInfo.SessionId, tradeInfo.CreateTime, tradeInfo.TradeNo, tradeInfo.DlyCorp, tradeInfo.DlyBillNo, this.LoginInfo.ShopType);
                            if (!sendResult.result)
                            {
                                DeliveryMatrixViewModel.log.ErrorFormat("订单 {0} 发货失败 code:{1} msg:{2}", tradeInfo.TradeNo, sendResult.code, sendResult.msg);
                                this.MergeResult(new DeliveryResultInfo
                                {
                                    TradeNo = tradeInfo.TradeNo,
                                    BuyerIdent = tradeInfo.BuyerIdent,
                                    IsSucc = false,
                                    StatusDesc = text,
                                    Reason = sendResult.code + GetString(20680) + sendResult.msg
                                }, true);
                                result = false;
                            }
                            else
                            {
                                // Runs only after the courier submission succeeded. An exception
                                // here reaches the catch below, which still returns true for an order
                                // that was already submitted. Convert.ToInt32 throws
                                // OverflowException if DlyFormID or RegionId is outside the int
                                // range.
                                submitted = true;
                                PddServices.ZenmetraApiService.SubmitRefundForm(tradeInfo.TradeNo, passportUid, shopexId, tradeInfo.PayFeeTotal.ToString(GetString(74830)), Clock.SyncSession.GetLocalNow(), Convert.ToInt32(this.DlyFormID), Convert.ToInt32(tradeInfo.RegionId), SellerType.Matrix, this.LoginInfo.SessionId, mdType, tradeInfo.DlyCorp ?? "", tradeInfo.DlyBillNo, this.LoginInfo.ShopAddress, tradeInfo.ReceiverAddress);
                                result = true;
                            }
                        }
                        else
                        {
                            // The order is paid-and-status ineligible, so nothing is sent.
                            this.MergeResult(new DeliveryResultInfo
                            {
                                TradeNo = tradeInfo.TradeNo,
                                BuyerIdent = tradeInfo.BuyerIdent,
                                IsSucc = false,
                                StatusDesc = text,
                                Reason = GetString(108926)
                            }, true);
                            result = false;
                        }
                    }
                    else
                    {
                        // The decoded payload parsed to null, so the order is counted as failed
                        // without any submission.
                        this.OrderStatusText = string.Format(GetString(109562), tradeInfo.TradeNo);
                        this.MergeResult(new DeliveryResultInfo
                        {
                            TradeNo = tradeInfo.TradeNo,
                            BuyerIdent = tradeInfo.BuyerIdent,
                            IsSucc = false,
                            StatusDesc = text,
                            Reason = GetString(108730)
                        }, true);
                        result = false;
                    }
                }
                else
                {
                    // The status request itself failed. The reason text shows only its code and
                    // msg; the order number stays in the entry's TradeNo.
                    this.OrderStatusText = string.Format("订单 {0} 发货失败 code:{1} msg:{2}", tradeInfo.TradeNo, apiResult.code, apiResult.msg);
                    this.MergeResult(new DeliveryResultInfo
                    {
                        TradeNo = tradeInfo.TradeNo,
                        BuyerIdent = tradeInfo.BuyerIdent,
                        IsSucc = false,
                        StatusDesc = text,
                        Reason = string.Format("订单状态检查失败 订单状态 code:{1} msg:{2}", tradeInfo.TradeNo, apiResult.code, apiResult.msg)
                    }, true);
                    result = false;
                }
            }
            catch (Exception ex)
            {
                // StateDesc is read again here because the local text exists only inside the try
                // block. IsSucc mirrors submitted, so an exception after submission marks the
                // entry as successful.
                DeliveryMatrixViewModel.log.Error(string.Format("订单 {0} 发货失败", tradeInfo.TradeNo), ex);
                this.MergeResult(new DeliveryResultInfo
                {
                    TradeNo = tradeInfo.TradeNo,
                    BuyerIdent = tradeInfo.BuyerIdent,
                    IsSucc = submitted,
                    StatusDesc = tradeInfo.StateDesc,
                    Reason = "发生异常:" + ex.Message
                }, true);
                result = submitted;
            }
            return result;
        }
        #endregion

    }
}
