/*
 * Runs smart-delivery waybill requests for a list of trades on a background worker and shows one
 * result row per merged trade. The constructor sends stay-time statistics, loads app configs,
 * wires the worker and starts the first run at once. In DoWork, TradeMerger groups the trades into
 * dicTradeList. Each merged trade either keeps its existing waybill or has its whole group
 * submitted to SmartDeliveryApiHelper. The outcome is copied onto every original trade in the
 * group, saved, raised through SmartShipTradeEventHandler and shown in SmartShipTradesModels.
 * Completion re-enables SmartEnable, and the print and cancel commands act on the hosting window.
 */
using DevExpress.Mvvm;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Models;
using DevExpress.Xpf.Grid;
using Zenmetra.ViewModels.Models;
using log4net;
using Zenmetra.Utility;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Editors.Helpers;
using Dialogs;
using Filtering;
using LoginSupport;
using ServerSync;
using SmartDeliveryIntegration;

namespace Zenmetra.ViewModels.DlyPrintViewModels
{
    public class SmartShipTradesViewModel : ZenmetraViewModel
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(SmartShipTradesViewModel));

        /// <summary>
        /// Created once in the constructor and reused by every run; BackgroundWorker.RunWorkerAsync
        /// throws InvalidOperationException if called while a run is still busy.
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker;

        /// <summary>
        /// Maps each merged trade's TradeId to the original trades merged into it;
        /// TradeMerger.MergeGroupedTrades fills it, and DoWork replaces it at the start of each
        /// run. DoWork indexes it by TradeId, so a merged trade without an entry raises
        /// KeyNotFoundException, which the outer catch turns into StatusMsg.
        /// </summary>
        private Dictionary<int, List<TradeInfo>> dicTradeList;
        /// <summary>
        /// The caller's list, held by reference; BatchPrintSmart reads IsSmart and DlyForm from
        /// these items.
        /// </summary>
        private readonly List<TradeInfo> tradeInfoList;
        private readonly AppConfig _appConfigBLL = new AppConfig();
        private readonly Shop _shopBll = new Shop();
        private readonly Zenmetra.BLL.DlyCorp _localDlyCorpBLL = new Zenmetra.BLL.DlyCorp();
        /// <summary>
        /// Loaded once in the constructor and handed to the merger on every run.
        /// </summary>
        private readonly List<AppConfigInfo> appConfigs = null;

        /// <summary>
        /// 是否强制重新生成
        /// </summary>
        private readonly bool _isReGenerateOld;
        /// <summary>
        /// Static, so all instances of this view model share the same form and trade BLL objects.
        /// </summary>
        private static readonly UserDlyForms userDlyFormBLL = new UserDlyForms();
        private static readonly Trade _tradeBll =new Trade();

        /// <summary>
        /// Invoked on the worker thread once for each original trade, right after that trade is
        /// saved.
        /// </summary>
        public SmartShipTradeEventHandler SmartShipTradeEventHandler { get; set; }
       
         /// <summary>
         /// Used only by RefreshQueue to scroll to the newest row.
         /// </summary>
         private GridControl _gridControl;

        /// <summary>
        /// Replaced with a new collection at the start of every run, so rows from an earlier run
        /// are dropped; rows are added from the worker thread.
        /// </summary>
        private ObservableCollection<SmartShipTradesModel> smartShipTradesModels;

        public ObservableCollection<SmartShipTradesModel> SmartShipTradesModels
        {
            get
            {
                return this.smartShipTradesModels;
            }
            set
            {
                smartShipTradesModels = value;
                this.RaisePropertyChanged("SmartShipTradesModels");
            }
        }

        /// <summary>
        /// False while a run is in progress and set back to true when the worker completes.
        /// </summary>
        private bool _isSmart = false;

        public bool SmartEnable
        {
            get { return _isSmart; }
            set
            {
                _isSmart = value;
                this.RaisePropertyChanged("SmartEnable");
            }

        }

        //用来设置批量打印智能单按钮状态
        private bool printSmart = false;

        public bool PrintSmart
        {
            get { return printSmart; }
            set
            {
                printSmart = value;
                this.RaisePropertyChanged("PrintSmart");
            }

        }

        //批量取消厂单确认智能单
        private bool cancelSmart = false;

        public bool CancelSmart
        {
            get { return cancelSmart; }
            set
            {
                cancelSmart = value;
                this.RaisePropertyChanged("CancelSmart");
            }

        }

        /// <summary>
        /// Holds the latest progress text; when a run stops early, the reason is left here.
        /// </summary>
        private string _strStatusMsg;

        public string StatusMsg
        {
            get { return this._strStatusMsg; }
            set
            {
                this._strStatusMsg = value;
                this.RaisePropertyChanged("StatusMsg");
            }
        }

        private string _strStatusInfo;

        /// <summary>
        /// Holds the running success, failure and total counts after each merged trade.
        /// </summary>
        public string StatusInfo
        {
            get { return this._strStatusInfo; }
            set
            {
                this._strStatusInfo = value;
                this.RaisePropertyChanged("StatusInfo");
            }
        }

        /// <summary>
        /// Reruns the whole pass over tradeInfoList.
        /// </summary>
        public DelegateCommand SmartCommand { get; set; }
        public DelegateCommand<Window> PrintSmartCommand { get; set; }

        //取消命令
        public DelegateCommand<Window> CancelSmartCommand { get; set; }

        /// <summary>
        /// The fields read by DoWork (tradeInfoList, _isReGenerateOld, appConfigs) are set before
        /// Smart() is called at the end, because that call starts the worker immediately.
        /// </summary>
        public SmartShipTradesViewModel(List<TradeInfo> trades, bool isReGenerateOld, GridControl gridControl)
        {
            try
            {
                // Collects the distinct ShopIds of Taobao or TBFX trades; each shop then records
                // one stay-time entry using its SellerIdV2. Any failure is only logged, so the
                // window still opens.
                var sellerIds =
                  trades.Where(h =>
                      ShopTypeInfo.IsTaoBao(h.ShopType) ||
                      ShopTypeInfo.IsTBFX(h.ShopType)).Select(a => a.ShopId).Distinct();

                // Materialises the distinct query once so that Any and ForEach do not evaluate it
                // twice.
                var temps = sellerIds as IList<int> ?? sellerIds.ToList();
                if (temps.Any())
                {
                    temps.ForEach(a => ServerSyncJob.RecordStayTime(StatisticStayEnum.智能发货, 1, StatisticStayEnum.智能发货.ToString(), _shopBll.GetModel(a).SellerIdV2));
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("发送统计信息出错：{0}", ex);
            }


            tradeInfoList = trades;

            _gridControl = gridControl;

            _isReGenerateOld = isReGenerateOld;
            dicTradeList = new Dictionary<int, List<TradeInfo>>();
            //获取数据
            appConfigs = _appConfigBLL.GetModelList(null);
            _backgroundWorker = new BackgroundWorker();

            _backgroundWorker.WorkerReportsProgress = true;
            _backgroundWorker.WorkerSupportsCancellation = true;
            // Both DoWork and RunWorkerCompleted must be attached before the first RunWorkerAsync
            // call in Smart.
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.ProgressChanged += _backgroundWorker_ProgressChanged;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;

            SmartCommand = new DelegateCommand(Smart);
            PrintSmartCommand = new DelegateCommand<Window>(BatchPrintSmart);
            CancelSmartCommand = new DelegateCommand<Window>(CancelSmartMethod);

            // Starts processing as soon as the view model is built, so the window opens with the
            // run already under way.
            Smart();
            
        }

        /// <summary>
        /// 获取智能物流信息
        /// </summary>
        private void Smart()
        {
            // Runs _backgroundWorker_DoWork on a pool thread; SmartEnable stays false until it
            // finishes.
            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 批量打印智能单
        /// </summary>
        /// <param name="window"></param>
        private void BatchPrintSmart(Window window)
        {
            // If no trade is both IsSmart and lacking a DlyForm, closes the dialog with
            // DialogResult true. Setting DialogResult only works for a window opened with
            // ShowDialog.
            if (!tradeInfoList.Any(info => string.IsNullOrEmpty(info.DlyForm) && info.IsSmart))
            {
                window.DialogResult = true;
                return;
            }

            // Otherwise the first trade without a form is named in a message, and the window stays
            // open.
            var trade = tradeInfoList.FirstOrDefault(info => string.IsNullOrEmpty(info.DlyForm) && info.IsSmart);

            var str = "交易没有智能单，无需打印";
            if (trade != null)
            {
                str = string.Format("快递【{0}】智能单需要由淘宝打印软件打印！现在开始打印吗？", trade.DlyCorp);
            }
            MessageBoxHelper.ShowMessage(str);
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="window"></param>
        private void CancelSmartMethod(Window window)
        {
            // Closes the window without setting DialogResult.
            window.Close();
        }

        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Clears visible results and disables the smart command for the duration of the
                // run.
                SmartShipTradesModels = new ObservableCollection<SmartShipTradesModel>();
                SmartEnable = false;
                int successCount = 0;
                int failCount = 0;//失败记录数量
                dicTradeList = new Dictionary<int, List<TradeInfo>>();
                // Fetches the user's waybill forms fresh each run, not from cache.
                var userForms = userDlyFormBLL.GetListNoCache();

                // Returns one trade per merged group and fills dicTradeList with the group's
                // originals. totalCount therefore counts merged trades: for example, five
                // originals merged into two give a total of 2.
                List<TradeInfo> tradeInfos = TradeMerger.MergeGroupedTrades(tradeInfoList, _isReGenerateOld, 0, appConfigs, _isReGenerateOld, dicTradeList);

                int totalCount = tradeInfos.Count;
              
                foreach (var trade in tradeInfos)
                {
                    #region 处理天猫
                    StatusMsg = "正在处理订单：" + trade.TradeNo;

                    // A group of more than 100 originals, for example 101, ends the whole run
                    // through return. Later trades are then left unprocessed, and no row is added
                    // for this one.
                    var listTemp = dicTradeList[trade.TradeId].Count;
                    if (listTemp > 100)
                    {
                        StatusMsg = "该订单合并订单>100" + listTemp;
                        return;
                    }

                    var modelTemp = new SmartShipTradesModel();

                    // A trade that already has a waybill number is not resubmitted; it is reported
                    // as it stands and counted in failCount.
                    if (!string.IsNullOrEmpty(trade.DlyBillNo))
                    {
                        string strTemp = "";

                        // For a smart trade, keeps DlyForm only if it names an existing user form.
                        // Otherwise it takes the first form whose DlyCorpTBCode matches the
                        // trade's carrier code with MdType 1, or clears it.
                        if (trade.IsSmart)
                        {
                            strTemp = string.Format("交易{0}由{1}生成运单号", trade.DlyCorp, trade.DlyBillNo);
                            if (!(!string.IsNullOrWhiteSpace(trade.DlyForm) && userForms.Any(t => t.FormName.Equals(trade.DlyForm))))
                            {
                                var useform = userForms.FirstOrDefault(t => t.DlyCorpTBCode.Equals(trade.DlyCorpCode) && t.MdType == 1);
                                
                                if (useform != null)
                                {
                                    trade.DlyForm = useform.FormName;
                                }
                                else
                                {
                                    trade.DlyForm ="";
                                }
                            }
                            
                        }
                        else
                        {
                            strTemp = string.Format("交易{0}原本不存在运单号,", trade.DlyCorp, trade.DlyBillNo);
                        }

                        modelTemp.DlyBillNo = trade.DlyBillNo;
                        modelTemp.Desc = strTemp;
                        modelTemp.DlyCorp = trade.DlyCorp;
                        modelTemp.DlyForm = trade.DlyForm;
                        modelTemp.TradeNo = trade.TradeNo;

                        failCount++;
                    }
                    else
                    {
                        #region
                        // Submits the whole merged group in one call, using the current login info
                        // and the merged trade's shop.
                        var result = SmartDeliveryApiHelper.SubmitSmartDeliveryBatch(ShopLoader.GetLoginInfo(), dicTradeList[trade.TradeId], _shopBll.GetModel(trade.ShopId));

                        // An API error, or an empty response list below, stops the entire run with
                        // the message in StatusMsg.
                        if (result.IsError)
                        {
                            StatusMsg = string.Format("订单：{0},错误信息：{1}", result.ErrMsg,
                                result.SubErrMsg);
                            return;
                        }
                        if ((result.SmartDeliveryResponseWrapperList == null) ||
                            (result.SmartDeliveryResponseWrapperList.Count == 0))
                        {
                            StatusMsg = string.Format("交易不支持智能物流");
                            return;
                        }
                        // Only the first response wrapper is read, and its outcome applies to the
                        // whole group.
                        var result_object = result.SmartDeliveryResponseWrapperList[0];
                        // Success arrives as text and is compared case-insensitively with "true".
                        if (!"true".Equals(result_object.Success.ToLower()))
                        {
                            //配送不支持
                            string errorStr = "";

                            // Prefers the first sub-error message and falls back to the top-level
                            // error message.
                            if (result_object.SubErrorInfoList!=null && result_object.SubErrorInfoList.Count > 0)
                            {
                                errorStr = string.Format("{0}", result_object.SubErrorInfoList[0].ErrorMessage);
                            }
                            else
                            {
                                errorStr = result_object.ErrorMessage;
                            }

                            string dlycorpName = "";

                            string dlyformName = "";

                            string tbCpCode = "";

                            //获取默认面单取信息
                            if (result_object.SmartDeliveryResponse!= null && result_object.SmartDeliveryResponse.SmartDeliveryCpInfo != null)
                            {
                                var dlyCorp = _localDlyCorpBLL.GetByTBCode(result_object.SmartDeliveryResponse.SmartDeliveryCpInfo.CpCode);

                                var defaultForm = userForms.FirstOrDefault(a => a.DlyCorpId == dlyCorp.CorpId && a.MdType == 1);
                                if (defaultForm != null)
                                {
                                    dlyformName = defaultForm.FormName;
                                }

                                dlycorpName = dlyCorp.Name;

                                tbCpCode = dlyCorp.TBCode;

                            }

                            // The trade is marked non-smart, so BatchPrintSmart no longer treats
                            // it as a pending smart waybill.
                            trade.IsSmart = false;
                            modelTemp.DlyCorp = dlycorpName;
                            modelTemp.DlyBillNo = "";
                            modelTemp.TradeNo = trade.TradeNo;
                            modelTemp.DlyForm = dlyformName;

                            trade.DlyForm = modelTemp.DlyForm;
                            trade.DlyCorp = dlycorpName;
                            trade.DlyCorpCode = tbCpCode;

                            modelTemp.Desc = errorStr ?? "";

                            StatusMsg = string.Format("订单：{0},错误信息：{1}", trade.TradeNo, errorStr);
                            failCount++;
                        }
                        else
                        {
                            #region === 确认智能单获取数据 ====
                            //获取物流id
                            if ((result_object.SmartDeliveryResponse != null) &&
                                (result_object.SmartDeliveryResponse.WaybillCloudPrintInfo != null) &&
                                (result_object.SmartDeliveryResponse.SmartDeliveryCpInfo != null))
                            {
                                var dlyCorp = _localDlyCorpBLL.GetByTBCode(result_object.SmartDeliveryResponse.SmartDeliveryCpInfo.CpCode);
                                var result1 = result_object.SmartDeliveryResponse.WaybillCloudPrintInfo;
                                var userform = userForms.FirstOrDefault(a => a.DlyCorpId == dlyCorp.CorpId && a.MdType == 1);
                                // Without an MdType 1 form for the returned carrier, the waybill
                                // is not used and the trade is counted as a failure.
                                if (userform == null)
                                {
                                    //没有合适面单格式
                                    modelTemp.TradeNo = trade.TradeNo;
                                    modelTemp.DlyBillNo = "";
                                    modelTemp.DlyForm = "";
                                    modelTemp.DlyCorp = dlyCorp.Name;
                                    var str = string.Format("错误信息：没有快递公司【{0}】智能单格式", dlyCorp.Name);
                                    modelTemp.Desc = str ?? "";
                                    StatusMsg = str;
                                    trade.IsSmart = false;
                                    failCount++;
                                }
                                else
                                {
                                    trade.DlyForm = userform.FormName;
                                    trade.DlyCorp = userform.DlyCorpName;
                                    modelTemp.DlyForm = userform.FormName;

                                    //对打印数据进行转换
                                    var dataJson = result1.PrintData;
                                    if (string.IsNullOrEmpty(dataJson))
                                    {
                                        StatusMsg = "智能单打印数据为空";
                                        return;
                                    }
                                    // PrintData is a JSON document deserialized into DillData.
                                    // shippingOption is optional, and each routing field
                                    // overwrites the trade's value only when it is non-empty, so
                                    // older values otherwise remain.
                                    var polist = Newtonsoft.Json.JsonConvert.DeserializeObject<DillData>(dataJson);

                                    if (polist.Data.shippingOption != null)
                                    {
                                        trade.CodeValue = polist.Data.shippingOption.code;
                                        trade.CodeTitle = polist.Data.shippingOption.title;
                                    }

                                    var mailnoPosition = polist.Data.routingInfo.sortation.name;
                                    if (!string.IsNullOrEmpty(mailnoPosition))
                                    {
                                        trade.MailnoPosition = mailnoPosition;
                                    }

                                    var packageCenterCode = polist.Data.routingInfo.consolidation.code;
                                    if (!string.IsNullOrEmpty(packageCenterCode))
                                    {
                                        trade.PackageCenterCode = packageCenterCode;
                                    }

                                    var packageCenterName = polist.Data.routingInfo.consolidation.name;
                                    if (!string.IsNullOrEmpty(packageCenterName))
                                    {
                                        trade.PackageCenterName = packageCenterName;
                                    }

                                    var shippingBranchName = polist.Data.routingInfo.origin.name;
                                    if (!string.IsNullOrEmpty(shippingBranchName))
                                    {
                                        trade.ShippingBranchName = shippingBranchName;
                                    }

                                    var routeCode = polist.Data.routingInfo.routeCode;
                                    if (!string.IsNullOrEmpty(routeCode))
                                    {
                                        trade.RouteCode = routeCode;
                                    }

                                    // The carrier code comes from the response, while the waybill
                                    // number comes from the print data.
                                    trade.DlyCorpCode = result_object.SmartDeliveryResponse.SmartDeliveryCpInfo.CpCode;
                                    trade.DlyBillNo = polist.Data.waybillCode;
                                    StatusMsg = string.Format("交易号{0}智能单获取成功", trade.TradeNo);
                                    successCount++;
                                    trade.IsSmart = true;
                                }

                                // Runs for both the form-found and no-form cases. In the no-form
                                // case, the row's carrier and bill number are taken from the
                                // trade's current values, replacing the ones set above.
                                modelTemp.Desc = "";
                                modelTemp.TradeNo = trade.TradeNo;
                                modelTemp.DlyBillNo = trade.DlyBillNo;
                                modelTemp.DlyCorp = trade.DlyCorp;
                            }
                            #endregion
                        }
                        #endregion

                    }

                    // Copies the merged trade's outcome onto every original in its group, turning
                    // nulls into empty strings, then saves each one and notifies listeners. A
                    // smart record is added per original, each using the merged trade and this
                    // row's Desc.
                    foreach (var item in dicTradeList[trade.TradeId])
                    {
                        item.DlyCorp = trade.DlyCorp ?? "";
                        item.DlyCorpCode = trade.DlyCorpCode ?? "";
                        item.CodeTitle = trade.CodeTitle ?? "";
                        item.CodeValue = trade.CodeValue ?? "";
                        item.DlyForm = trade.DlyForm ?? "";
                        item.MailnoPosition = trade.MailnoPosition ?? "";
                        item.PackageCenterCode = trade.PackageCenterCode ?? "";
                        item.PackageCenterName = trade.PackageCenterName ?? "";
                        item.ShippingBranchName = trade.ShippingBranchName ?? "";
                        item.RouteCode = trade.RouteCode ?? "";
                        item.IsSmart = trade.IsSmart;
                        item.DlyBillNo = trade.DlyBillNo ?? "";
                        _tradeBll.Update(item);

                        if (SmartShipTradeEventHandler != null)
                        {
                            SmartShipTradeEventHandler(item);
                        }

                        SmartRecordsHelper.AddSmartRecords(trade, modelTemp.Desc);
                    }

                    // Pauses 150 ms per merged trade. Dispatcher.Invoke then runs RefreshQueue
                    // synchronously on the UI thread, so the grid shows the row just added.
                    Thread.Sleep(150);
                    SmartShipTradesModels.Add(modelTemp);
                    MainWindow.GetMainWindowInstant().Dispatcher.Invoke(new Action(RefreshQueue));

                    // For example, with 3 merged trades where the first had a waybill and the
                    // second succeeded, the second update reads success 1, failure 1, total 3.
                    StatusInfo = string.Format("成功数量:{0}，失败数量：{1}，总数量：{2}", successCount, failCount, totalCount);

                    #endregion
                }


                
            }
            catch (Exception exception)
            {
                // Any exception ends the run; the message goes to StatusMsg and the full exception
                // to the log.
                StatusMsg = exception.Message;

                _logger.ErrorFormat("智能物流预打印,异常{0}", exception);
            }
        }

        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // DoWork catches everything and its early exits are plain returns, so this re-enables
            // the smart command after every run.
            SmartEnable = true;
        }

        private void _backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {

        }


        /// <summary>
        /// 刷新选中队列;
        /// </summary>
        private void RefreshQueue()
        {
            // Scrolls the grid to its last row so the newest result is visible; it must run on the
            // UI thread, as DoWork arranges through the dispatcher.
            _gridControl.View.MoveLastRow();
        }

    }

}
