/*
 * Lets a user pick a Taobao shop, download its finished trades from the last 90 days that are
 * requested with rate status RATE_UNBUYER, and then submit ratings for chosen trades through a
 * settings dialog. The constructor loads the Taobao shops and binds three commands. The download
 * command goes through Init and AllowToLogin, then runs DownloadEvaluateList on a background task,
 * which calls DownloadTrade once per result page. Each page fetches full trade details and appends
 * them to the shared _evaluateList, which is then published as GcTradesList. The two rating
 * commands re-read the selected shop into the shared _selectedShop, open TradeEvaluateSetting, and
 * remove successfully rated trades from the grid list.
 */
using Zenmetra.Common.Models;
using Zenmetra.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Mvvm;
using log4net;
using Zenmetra.Utility;

using ShopLoginInfo = Zenmetra.ViewModels.LoginInfo;
using SellerInfo = Top.Api.Domain.User;
using Zenmetra.BLL;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 三：信用评价管理
    /// 1.下载近3个月的评价信息
    /// 2.批量评价 
    /// </summary>
    public class TradesBatchEvaluateViewModel : ZenmetraViewModel
    {
        #region 外部属性
        /// <summary>
        /// Backs the download command, which the constructor binds to Init.
        /// </summary>
        private DelegateCommand _mDownLoadProudctCommand;/*查询宝贝开关*/
        public DelegateCommand DownLoadProudctCommand
        {
            get { return _mDownLoadProudctCommand; }
            set { _mDownLoadProudctCommand = value; }
        }


        /// <summary>
        /// Backs the batch rating command, which the constructor binds to BatchEvalute and which
        /// works only on rows ticked in GcTradesList.
        /// </summary>
        private DevExpress.Mvvm.DelegateCommand _mBatchEvaluteCommand;
        public DevExpress.Mvvm.DelegateCommand BatchEvaluteCommand
        {
            get { return _mBatchEvaluteCommand; }
            set { _mBatchEvaluteCommand = value; }
        }


        /// <summary>
        /// Backs the command that opens the rating dialog without preselected trades, bound to
        /// SetEvaluteContent.
        /// </summary>
        private DelegateCommand _mSetEvaluteContentCommand;	/*设置+评=评价内容设置命令*/
        public DelegateCommand SetEvaluteContentCommand
        {
            get { return _mSetEvaluteContentCommand; }
            set { _mSetEvaluteContentCommand = value; }
        }

        #endregion

        
        #region 绑定属性
        /// <summary>顶部输出日志的值</summary>
        private string _svLog = null;
        /// <summary>
        /// One logger for this class, named after the declaring type.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>每次下载的条数</summary>
        private int _downLoadPageSize;

        /// <summary>当前下载的页数</summary>
        private int _downLoadCurrentPage;

        /// <summary>查询开始时间</summary>
        private DateTime _queryTime;

        /// <summary>正在下载订单中</summary>
        private bool _isDownLoading;

        /// <summary>交易评价列表</summary>
        private ObservableCollection<MyTrade> _evaluateList;

        /// <summary>交易评价列表</summary>
        private ObservableCollection<Zenmetra.ViewModels.MyTrade> _gcTradesList;
        /// <summary>
        /// Raises a change notification only when a different instance is assigned. DownloadTrade
        /// therefore sets it to null first and then back to the same _evaluateList, so bound views
        /// are notified even though the instance never changes.
        /// </summary>
        public ObservableCollection<Zenmetra.ViewModels.MyTrade> GcTradesList
        {
            get { return _gcTradesList; }
            set
            {
                if (_gcTradesList != value)
                {
                    _gcTradesList = value;
                    this.RaisePropertyChanged("GcTradesList");
                }
            }
        }

        /// <summary>绑定实体对象</summary>
        private ShoplistBindingViewModel _viewModel;
        public ShoplistBindingViewModel ShoplistBinding
        {
            get { return _viewModel; }
            set
            {
                if (_viewModel != value)
                {
                    this._viewModel = value;
                    this.RaisePropertyChanged("ShoplistBinding");
                }
            }
        }

        /// <summary>下载按钮是否可用</summary>
        private bool _btnDownloadIsEnabled;
        public bool BtnDownloadIsEnabled
        {
            get { return _btnDownloadIsEnabled; }
            set
            {
                if (_btnDownloadIsEnabled != value)
                {
                    _btnDownloadIsEnabled = value;
                    this.RaisePropertyChanged("BtnDownloadIsEnabled");
                }
            }
        }

        /// <summary>刷新按钮是否可用</summary>
        private bool _btnListUpdateEnabled;
        public bool BtnListUpdateEnabled
        {
            get { return _btnListUpdateEnabled; }
            set
            {
                if (_btnListUpdateEnabled != value)
                {
                    _btnListUpdateEnabled = value;
                    this.RaisePropertyChanged("BtnListUpdateEnabled");
                }
            }
        }

        /// <summary>店铺选择列表是否可用</summary>
        private bool _dpShoplistIsEnabled;
        public bool DpShoplistIsEnabled
        {
            get { return _dpShoplistIsEnabled; }
            set
            {
                if (_dpShoplistIsEnabled != value)
                {
                    _dpShoplistIsEnabled = value;
                    this.RaisePropertyChanged("DpShoplistIsEnabled");
                }
            }
        }
        /// <summary>
        /// The same shop is reached through this field and through the private _SelectedShop
        /// property. Init, BatchEvalute and SetEvaluteContent each overwrite it from the current
        /// drop-down selection, and DownloadTrade reads its SessionKey, Token and
        /// SubTaobaoUserNick.
        /// </summary>
        private LoginInfo _selectedShop;
        /// <summary>当前选中的店铺信息</summary>
        private Zenmetra.ViewModels.LoginInfo _SelectedShop
        {
            get { return this._selectedShop; }
            set { this._selectedShop = value; }
        }


        /// <summary>显示遮罩层文字 </summary>
        private string _labinforBinding;
        public string LabinforBinding
        {
            get { return _labinforBinding; }
            set
            {
                if (_labinforBinding != value)
                {
                    _labinforBinding = value;
                    this.RaisePropertyChanged("LabinforBinding");
                }
            }
        }


        /// <summary>运行状态</summary>
        private string _runState;
        public string RunState
        {
            get { return _runState; }
            set
            {
                if (_runState != value)
                {
                    _runState = value;
                    this.RaisePropertyChanged("RunState");
                }
            }
        }
        #endregion

        #region 方法
        public TradesBatchEvaluateViewModel(List<TradeInfo> tradeList, int tradeCount, List<TradeInfo> allTradeList)
        {
            _evaluateList = new ObservableCollection<MyTrade>();
            _queryTime = DateTime.Now;
            // Only shops whose IsTaoBao is true are offered in the shop drop-down.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<ShopLoginInfo>(LoginSupport.ShopLoader.LoadShopCollection().List.Where(s => s.IsTaoBao)) };
            DownLoadProudctCommand = new DelegateCommand(Init);
            BatchEvaluteCommand = new DevExpress.Mvvm.DelegateCommand(BatchEvalute);
            SetEvaluteContentCommand = new DelegateCommand(SetEvaluteContent);
            // SetBtnState(true) enables the download and refresh buttons. SetDpState(false)
            // enables the shop list and the download button, so every control starts enabled.
            SetBtnState(true);
            SetDpState(false);
        }

        /// <summary>初始化店铺下拉框</summary>
        private void Init()
        {
            try
            {
                // With no shop selected, the command does nothing. Any exception from the login
                // check is logged and not rethrown.
                _SelectedShop = this.ShoplistBinding.ShoplistSelectedItem;
                if (this._SelectedShop==null)
                {
                    return;
                }
                this.AllowToLogin(this._SelectedShop);
            }
            catch(Exception ex)
            {
                logger.Error("【信用评价管理】获取阿里伪认证session失败" + ex);
            }
        }

        /// <summary>设置按钮是否可用</summary>
        private void SetBtnState(bool value)
        {
            this.BtnDownloadIsEnabled =value;
            this.BtnListUpdateEnabled =value;
        }

        /// <summary>设置下拉列表框是否可用</summary>
        private void SetDpState(bool value)
        {
            // The parameter means "busy", so the values are inverted. SetDpState(true) disables
            // both the shop list and the download button, and SetDpState(false) enables both.
            this.DpShoplistIsEnabled =!value;
            this.BtnDownloadIsEnabled = !value;
        }

        /// <summary>检测该店铺是否能访问交易列表，如果未登录，会触发试登陆</summary>
        private void AllowToLogin(ShopLoginInfo logInfo)
        {
            string shopIdent;
            // A shop whose Status is "HAVE_BEEN_LOGIN" gets a message and no download. A
            // non-Taobao shop is skipped without any message.
            if (logInfo.Status == "HAVE_BEEN_LOGIN")
            {
                Dialogs.MessageBoxHelper.ShowMessage("该店铺登录状态异常，请重新登录后再试！");
                return;
            }
            if (!logInfo.IsTaoBao)
                return;
            if (!logInfo.IsOnline)
            {
                // An offline shop first tries a login through the ref parameter. The download is
                // abandoned if that login fails or if the returned shop identifier differs from
                // the one on logInfo.
                if (!Zenmetra.Services.TBShopReptile.LoginTaoBao(ref logInfo, out shopIdent, "SID_INVALID"))
                    return;
                if (logInfo.ShopIdent != shopIdent)
                    return;
            }

            // The download runs on a thread-pool task that is not awaited, so this command returns
            // at once. Errors are handled inside DownloadEvaluateList.
            Action action = new Action(this.DownloadEvaluateList);

            //启动一个新线程获取订单
            var runTask = Task.Factory.StartNew(action);
        }

        /// <summary>下载评价列表并统计耗时</summary>
        private void DownloadEvaluateList()
        {
            // Locks the UI and clears earlier results before the first page. Because the list is
            // reused and only cleared here, each new download replaces the old rows instead of
            // adding to them.
            this.SetBtnState(false);
            _isDownLoading = true;
            var stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            this.SetDpState(true);
            _evaluateList.Clear();
            _downLoadCurrentPage = 1;
            try
            {
                this.DownloadTrade();
                stopwatch.Stop();
                // The elapsed time is reported only when every page finished without throwing.
                // After an exception, only the log records the failure.
                this.RunState = string.Format("下载完成，用时：{0}", Zenmetra.Utility.Extensions.Ext_TimeSpanToString(stopwatch.Elapsed));
            }
            catch (Exception ex)
            {
                logger.Error("【信用评价管理】下载评价列表失败" + ex);
            }
            finally
            {
                // Runs on success or failure: it resets paging to page 1, re-enables the shop list
                // and buttons, and clears the downloading flag.
                _downLoadCurrentPage = 1;
                this.SetDpState(false);
                this.SetBtnState(true);
                _isDownLoading = false;
            }
        }

        /// <summary>下载交易列表</summary>
        private void DownloadTrade()
        {
            GcTradesList = null;
            //调用API获取交易列表
            TradesSoldGetRequest req = new TradesSoldGetRequest();
            // The same comma-separated field list is sent for every page.
            req.Fields = "buyer_nick,bc_order,buyer_rate,discount_fee,payment,post_fee,promotion,seller_rate,status,tid,alipay_no,total_fee,created,adjust_fee,commission_fee,service_order,weight_origin,weight_adjust,weight_trade,seller_weight,taobao_weight,seller_shipping_type";
            req.Status = "TRADE_FINISHED";
            // Together with TRADE_FINISHED, this restricts the query to trades requested with rate
            // status RATE_UNBUYER.
            req.RateStatus = "RATE_UNBUYER";//没评价的
            req.PageSize = _downLoadPageSize;
            req.PageNo = _downLoadCurrentPage;
            // With UseHasNext set, HasNext on the response is what decides whether another page is
            // fetched at the end of this method.
            req.UseHasNext = true;
            req.EndCreated = _queryTime;
            // The window is the 90 days ending at _queryTime. _queryTime is set once in the
            // constructor, so repeated downloads from the same instance share the same end time.
            req.StartCreated = _queryTime.AddDays(-90);

            // 记录使用Top日志
            var logParams = new TopUseLogParams();
            // These usage-log parameters are built the same way in BatchEvalute before its TOP
            // call.
            logParams.UserID = this._selectedShop.SubTaobaoUserNick;
            logParams.UserIP = Clock.SyncSession.FetchResponseBody();
            logParams.Ati = TradeSync4.TradeSyncService.GetSessionKey();

            TradesSoldGetResponse response = AppState.ShopSyncService.SharedStore.ExecuteWithSession<TradesSoldGetResponse>(req, this._selectedShop.SessionKey, logParams);
            // On error, this page adds nothing and GcTradesList keeps the null set at the start of
            // this call. HasNext is still checked afterwards.
            if (response.IsError)
            {
                this.RunState = string.Format("获取评价列表失败：{0}", response.ErrMsg);
                logger.Error(string.Format("获取订单列表失败, '{0}', '{1}'", response.ErrCode, response.ErrMsg));
            }
            else
            {
                if (response.Trades != null)
                {
                    foreach (var trade in response.Trades)
                    {
                        this.RunState = string.Format("正在获取订单{0}的详细信息", trade.Tid);
                        var tradesolFullInfoResult = PddServices.ZenmetraApiService.GetTradeFullInfo(this._selectedShop.Token, trade.Tid, trade.Created, this._selectedShop.SubTaobaoUserNick);
                        // A trade whose detail call returns null, reports result false, or has no
                        // data is skipped with a status message. The remaining trades on the page
                        // are still processed.
                        if (tradesolFullInfoResult == null || !tradesolFullInfoResult.result || tradesolFullInfoResult.data == null)
                        {
                            this.RunState = string.Format("获取订单详细信息失败：{0}", tradesolFullInfoResult == null ? null : tradesolFullInfoResult.msg);
                        }
                        else
                        {
                            // 获取交易的完整信息
                            var fullTrade = tradesolFullInfoResult.data.Trade;

                            var sb = new StringBuilder();
                            // 订单标题
                            foreach (var order in fullTrade.Orders)
                            {
                                // Joins the item titles of all orders with a full-width comma, for
                                // example orders "A" and "B" give "A，B".
                                if (sb.Length > 0)
                                    sb.Append("，");
                                sb.Append(order.Title);
                            }

                            fullTrade = TradeDecryption.ReceiverDataDecryptor.DecryptTradeReceiver(fullTrade, this._selectedShop.SessionKey);
                            // The joined title is assigned after decryption because
                            // DecryptTradeReceiver returns the trade object that is kept. New rows
                            // start unticked.
                            fullTrade.Title = sb.ToString();

                            // 加入集合中
                            var evaluate = new MyTrade();
                            evaluate.Trade = fullTrade;
                            evaluate.IsSelected = false;
                            var evaluateTrade = evaluate;
                            // Adds go through a lock on the collection itself.
                            lock (_evaluateList)
                            {
                                _evaluateList.Add(evaluateTrade);
                            }
                        }
                    }
                }
                // The list is republished after each successful page, so rows appear page by page
                // as the download proceeds.
                GcTradesList = _evaluateList;
                logger.Info(_evaluateList.Count);
            }
            //判断是否还有下一页
            if (response.HasNext)
            {
                // Each further page is a nested recursive call with the page number already
                // advanced, so stack depth grows with the page count. The last page resets the
                // counter to 1.
                _downLoadCurrentPage++;
                DownloadTrade();
            }
            else
            {
                _downLoadCurrentPage = 1;
            }
        }
        /// <summary>批量评价</summary>
        private void BatchEvalute()
        {
            // The grid list stays null until a download has published it, so rating is refused
            // before the first download.
            if (_gcTradesList == null)
            {
                Dialogs.MessageBoxHelper.ShowCaptionMessage("请先点击信用评价下载,再设置", "提示");
                return;
            }
            try
            {
                List<MyTrade>  tradeList=_gcTradesList.Where(c => c.IsSelected == true).ToList();
                // Where and ToList never return null, so in practice only the count check can stop
                // the command here.
                if (tradeList == null || tradeList.Count() <= 0)
                {
                    Dialogs.MessageBoxHelper.ShowCaptionMessage("请选择要评价的记录！", "提示");
                    return;
                }

                // The shop is re-read from the drop-down at this moment, so it may differ from the
                // shop the rows were downloaded for.
                this._selectedShop = this.ShoplistBinding.ShoplistSelectedItem;
                if (this._selectedShop == null)
                    return;
                // Only shops that are both Taobao and online reach the dialog. Any other shop
                // leaves the command silently.
                if (this._selectedShop.IsTaoBao && this._selectedShop.IsOnline)
                {
                        //更新session
                         var logParams = new TopUseLogParams();
                        logParams.UserID = this._selectedShop.SubTaobaoUserNick;
                        logParams.UserIP = Clock.SyncSession.FetchResponseBody();
                        logParams.Ati = TradeSync4.TradeSyncService.GetSessionKey();
                      
                        var req = new Top.Api.Request.UserSellerGetRequest();
                        req.Fields = "type,liangpin";
                        var response = AppState.ShopSyncService.SharedStore.ExecuteWithSession<UserSellerGetResponse>(req, this._selectedShop.SessionKey, logParams);
                        // A failed seller lookup is only logged, and the dialog still opens.
                        if (response.IsError)
                        {
                            logger.Error(string.Format("获取卖家信息失败, '{0}', '{1}', '{2}', '{3}'", response.ErrCode, response.ErrMsg, response.SubErrCode, response.SubErrMsg));
                        }
                        else
                        {
                            var sellerInfo = response.User;
                            // The dialog is blocked when the seller type is "tmall" or Liangpin is
                            // true.
                            if (sellerInfo.Type == "tmall" || sellerInfo.Liangpin == true)
                            {
                                Dialogs.MessageBoxHelper.ShowCaptionMessage("暂不支持天猫和聚划算店铺！", "提示");
                                return;
                            }
                        }
                    var evaluatedList = new List<MyTrade>();
                        //选择模版 
                    var evaluatereSetting = new TradeEvaluateSetting(evaluatedList,_selectedShop, tradeList);
                        // Only when the dialog returns true are rated trades removed. Each item in
                        // SuccessTradeList is removed from the grid list if Contains finds it, so
                        // failed trades stay visible for another attempt.
                        if (evaluatereSetting.ShowDialog() == true)
                        {
                            var tradeSettingViewModel = evaluatereSetting.ViewModel;
                            //提交成功后在列表中删除该评价记录 
                            foreach (var resultItem in tradeSettingViewModel.SuccessTradeList)
                            {
                                if (_gcTradesList.Contains(resultItem))
                                    _gcTradesList.Remove(resultItem);
                            }
                    } 
                }

            }
            catch(Exception ex )
            {
                logger.Error("设置中出错了" + ex);
            }
        }

        /// <summary>单击评价+＋</summary>
        private void SetEvaluteContent()
        {
            try
            {
                this._selectedShop = this.ShoplistBinding.ShoplistSelectedItem;
                if (this._selectedShop == null)
                    return;
                // Unlike BatchEvalute, this path requires only IsTaoBao and not IsOnline, and it
                // opens the dialog with null instead of a trade list.
                if (this._selectedShop.IsTaoBao)
                {
                    var evaluatedList = new List<MyTrade>();
                    var evaluatereSetting = new TradeEvaluateSetting(evaluatedList, _selectedShop, null);
                    if (evaluatereSetting.ShowDialog() == true)
                    {
                        var tradeSettingViewModel = evaluatereSetting.ViewModel;
                        //评价成功后ＵＩ删掉这条，只留下失败的
                        foreach (var resultItem in tradeSettingViewModel.SuccessTradeList)
                        {
                            // Uses the same removal rule as the batch path, deleting only
                            // successful trades that are still in the grid list.
                            if (_gcTradesList.Contains(resultItem))
                                _gcTradesList.Remove(resultItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("【设置＋评】出错了：" + ex);
            }
        }
        /// <summary>是否为非定制的淘宝店铺</summary>
        private static bool IsEvaluated(object o)
        {
            // Casts its argument to ShopInfo, so any other argument type throws
            // InvalidCastException. Returns true only for a Taobao shop whose IsCustomize is
            // false.
            var shop = (Zenmetra.Models.ShopInfo)o;
            return shop.IsTaoBao && !shop.IsCustomize;
        }
        #endregion
    }
}
