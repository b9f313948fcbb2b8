/*
 * Lets a user cancel a waybill number tied to a Taobao trade and shows each step of the attempt as
 * a timestamped log list. Init fills the shop and delivery-form lists, each with a leading "全部"
 * placeholder whose id is 0. CancelOrderCommand runs CheckClose, which validates the inputs and
 * then starts a BackgroundWorker. CloseBW does the remote work: it fetches the trade, checks its
 * status, resolves a login, looks up the waybill's real user id and submits the cancel request.
 * Each step calls ReportProgress; CloseBW_ProgressChanged appends the message to CancelResults,
 * and CloseBW_RunWorkerCompleted clears the inputs and re-enables the button.
 */
using Zenmetra.BLL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using DevExpress.Mvvm;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using log4net;
using Newtonsoft.Json;
using Zenmetra.Utility;
using Dialogs;
using LoginSupport;
using ShopManagement;
using Gateway;
using AppState;
using Clock;
using TradeSync4;
using PddServices;

namespace Zenmetra.ViewModels
{
    public class DzmdCancelCloseOrderViewModel : ZenmetraViewModel
    {
        private string CParam;
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private UserDlyForms userDlyFormsBLL = new UserDlyForms();
        /// <summary>
        /// Backing field for closeBW; the constructor stores the configured worker here.
        /// </summary>
        private BackgroundWorker _closeBW;
        private ObservableCollection<LoginInfo> _shoplistBinding;
        private LoginInfo _shoplistSelectedItem;
        private string _taobaoOrderNo;
        private ObservableCollection<UserDlyFormsInfo> _userDlyFormList;
        private UserDlyFormsInfo _userDlyFormsInfoSelectedItem;
        private string _dzmdNo;
        private bool _cancelOrderIsEnabled;
        public ObservableCollection<CancelCloseResult> cancelResults;
        private DelegateCommand _cancelOrderCommand;

        /// <summary>
        /// The getter creates a plain worker only if none exists yet. The constructor assigns the
        /// configured worker first, so that worker is the one every later call uses.
        /// </summary>
        private BackgroundWorker closeBW
        {
            get
            {
                BackgroundWorker closeBW = _closeBW;
                if (closeBW == null)
                    _closeBW = closeBW = new BackgroundWorker();
                return closeBW;
            }
            set
            {
                this._closeBW = value;
            }
        }

        public ObservableCollection<LoginInfo> ShoplistBinding
        {
            get { return this._shoplistBinding; }
            set
            {
                if (this._shoplistBinding == value)
                    return;
                this._shoplistBinding = value;
                this.RaisePropertyChanged("ShoplistBinding");
            }
        }

        public LoginInfo ShoplistSelectedItem
        {
            get { return this._shoplistSelectedItem; }
            set
            {
                if (this._shoplistSelectedItem == value)
                    return;
                this._shoplistSelectedItem = value;
                this.RaisePropertyChanged("ShoplistSelectedItem");
            }
        }

        public string TaobaoOrderNo
        {
            get { return this._taobaoOrderNo; }
            set
            {
                // Returns early when the new string equals the current one, so no change
                // notification is raised for a value that did not change.
                if (!(this._taobaoOrderNo != value))
                    return;
                this._taobaoOrderNo = value;
                this.RaisePropertyChanged("TaobaoOrderNo");
            }
        }

        public ObservableCollection<UserDlyFormsInfo> UserDlyFormList
        {
            get
            {
                // Creates an empty collection on first read without raising a change notification.
                return this._userDlyFormList ?? (this._userDlyFormList = new ObservableCollection<UserDlyFormsInfo>());
            }
            set
            {
                if (this._userDlyFormList == value)
                    return;
                this._userDlyFormList = value;
                this.RaisePropertyChanged("UserDlyFormList");
            }
        }

        public UserDlyFormsInfo UserDlyFormsInfoSelectedItem
        {
            get { return this._userDlyFormsInfoSelectedItem; }
            set
            {
                if (this._userDlyFormsInfoSelectedItem == value)
                    return;
                this._userDlyFormsInfoSelectedItem = value;
                this.RaisePropertyChanged("UserDlyFormsInfoSelectedItem");
            }
        }

        public string DzmdNo
        {
            get { return this._dzmdNo; }
            set
            {
                if (!(this._dzmdNo != value))
                    return;
                this._dzmdNo = value;
                this.RaisePropertyChanged("DzmdNo");
            }
        }

        public bool CancelOrderIsEnabled
        {
            get { return this._cancelOrderIsEnabled; }
            set
            {
                if (this._cancelOrderIsEnabled == value)
                    return;
                this._cancelOrderIsEnabled = value;
                this.RaisePropertyChanged("CancelOrderIsEnabled");
            }
        }

        public ObservableCollection<CancelCloseResult> CancelResults
        {
            get
            {
                // Lazily creates the log collection, so CheckClose can call Clear before anything
                // has been added.
                return this.cancelResults ?? (this.cancelResults = new  ObservableCollection<CancelCloseResult>());
            }
            set
            {
                if (this.cancelResults == value)
                    return;
                this.cancelResults = value;
                this.RaisePropertyChanged("CancelResults");
            }
        }

        public DelegateCommand CancelOrderCommand
        {
            get { return this._cancelOrderCommand; }
            set
            {
                this._cancelOrderCommand = value;
            }
        }

        /// <summary>
        /// Must run before the command is used, since CheckClose and CloseBW read the selected shop
        /// and form that are set here. Only shops with a positive ShopId that are flagged IsTaoBao
        /// or IsTBFX are listed.
        /// </summary>
        public void Init()
        {
            List<LoginInfo> data = ShopLoader.LoadShopCollection().List.ToList<LoginInfo>();
            List<LoginInfo> shoplist = new List<LoginInfo>();
            foreach (LoginInfo shop in data)
            {
                if (shop.ShopId > 0 && (shop.IsTaoBao || shop.IsTBFX))
                {
                    shoplist.Add(shop);
                }
            }

            // The placeholder has ShopId 0 and starts out selected. CheckClose rejects it, so the
            // user has to pick a real shop.
            LoginInfo Login = new LoginInfo();
            Login.ShopId = 0;
            Login.ShopName = "全部";
            LoginInfo selectedItem = Login;
            shoplist.Insert(0, selectedItem);
            this.ShoplistBinding = new ObservableCollection<LoginInfo>(shoplist);
            this.ShoplistSelectedItem = selectedItem;

            List<UserDlyFormsInfo> infoList = userDlyFormsBLL.GetListNoCache();
            // Keeps only forms whose MdType is 1.
            infoList = infoList.Where(d => d.MdType == 1).ToList();

            UserDlyFormsInfo info = new UserDlyFormsInfo();
            info.DlyCorpId = 0;
            info.DlyCorpName = "全部";
            info.DlyCorpTBCode = "";
            info.DlyCorpPPCode = "";
            info.FormName = "全部";
            infoList.Insert(0, info);
            // The placeholder is inserted before sorting by IndexID, so it sits wherever its
            // IndexID sorts, not necessarily first.
            UserDlyFormList = new ObservableCollection<UserDlyFormsInfo>(infoList.OrderBy(d => d.IndexID));
            UserDlyFormsInfoSelectedItem = info;

            CancelOrderIsEnabled = true;
        }

        private void CheckClose()
        {
            // Both nested conditionals reduce to "selection is not null and its id is above 0".
            // The placeholders, with id 0, count as not ready.
            bool isShopReady = (ShoplistSelectedItem == null || ShoplistSelectedItem.ShopId <= 0 ? 0 : (ShoplistSelectedItem.ShopId > 0 ? 1 : 0)) != 0;
            bool isDlyCorpReady = (UserDlyFormsInfoSelectedItem == null || UserDlyFormsInfoSelectedItem.DlyCorpId <= 0 ? 0 : (UserDlyFormsInfoSelectedItem.DlyCorpId > 0 ? 1 : 0)) != 0;

            // The length test only separates empty or short input from bad format. For example,
            // "12345678" passes it but fails the 15–22 digit regex below and gets the format
            // message.
            bool isAPIReady = !string.IsNullOrWhiteSpace(TaobaoOrderNo) && TaobaoOrderNo.Length > 6;
            // Requires at least 6 characters, while the regex below allows 5. "DZMD1" therefore
            // gets the "please enter" message, not the format message.
            bool isDZMDReady = !string.IsNullOrWhiteSpace(DzmdNo) && DzmdNo.Length > 5;

            // Checks run in a fixed order: shop, trade number present, trade number format,
            // delivery corp, waybill number present, waybill number format. Only the first failure
            // is shown.
            if (!isShopReady)
            {
                MessageBoxHelper.ShowMessage("请选择要取消对应打印机的店铺！");
            }
            else if (!isAPIReady)
            {
                MessageBoxHelper.ShowMessage("请输入您要取消得淘宝交易号！");
            }
            else if (!Regex.IsMatch(TaobaoOrderNo, "^\\d{15,22}$"))
            {
                MessageBoxHelper.ShowMessage("您输入的淘宝交易号格式不正确！");
            }
            else if (!isDlyCorpReady)
            {
                MessageBoxHelper.ShowMessage("请选择要取消对应打印机的快递类型！");
            }
            else if (!isDZMDReady)
            {
                MessageBoxHelper.ShowMessage("请输入您要取消得电子面单号，如DZMD123456！");
            }
            else if (!Regex.IsMatch(DzmdNo, "^[\\w]{5,50}$"))
            {
                MessageBoxHelper.ShowMessage("您输入的电子面单号格式不正确，如DZMD123456！");
            }
            else
            {
                // Disabling through CancelOrderIsEnabled keeps a second run from starting while
                // the worker is busy. RunWorkerAsync throws InvalidOperationException on a busy
                // worker.
                CancelResults.Clear();
                CancelOrderIsEnabled = false;
                closeBW.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Runs on the worker thread and reads the view model's selections directly. The progress
        /// value is used as a step index: 0 start, 1 trade and login checks, 2 waybill query, 3
        /// cancel result, 4 exception and end. Every early return still passes through the finally
        /// block, so "操作完成" is always the last entry.
        /// </summary>
        private void CloseBW(object sender, DoWorkEventArgs e)
        {
            try
            {
                closeBW.ReportProgress(0, "开始");
                object sessionKey = ShoplistSelectedItem.Token;
                // The regex guarantees digits only, but a 20–22 digit number exceeds
                // long.MaxValue. long.Parse then throws OverflowException, which the outer catch
                // reports at index 4.
                long TradeID = long.Parse(TaobaoOrderNo);

                // The trade lookup uses the selected shop's Token, while the waybill calls further
                // down use the resolved login's SessionKey.
                ApiResult<TradeFullinfoGetResponse> ordinfo = ZenmetraApiService.GetTradeFullInfo(sessionKey, TradeID, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ShoplistSelectedItem.SubTaobaoUserNick);
                bool succe = ordinfo.result;
                if (!succe)
                {
                    closeBW.ReportProgress(1, string.Format("获取订单信息出错:{0}", ordinfo.msg));
                    return;
                }

                // Only these two trade statuses let the run continue; any other status is reported
                // and ends the run.
                succe = ordinfo.data.Trade.Status == "WAIT_SELLER_SEND_GOODS" || ordinfo.data.Trade.Status == "WAIT_BUYER_CONFIRM_GOODS";
                if (!succe)
                {
                    closeBW.ReportProgress(1, string.Format("当前交易状态不支持取消电子面单:{0}", ordinfo.data.Trade.Status));
                    return;
                }

                closeBW.ReportProgress(1, "订单信息获取成功");
                Thread.Sleep(500);

                // Resolves a login separately from the selected shop. A null login or one not
                // online ends the run at index 1.
                LoginInfo loginInfo = ShopDialogHelper.ResolveLoginInfo();
                succe = loginInfo != null;
                if (!succe)
                {
                    closeBW.ReportProgress(1, "请重新登录新版本淘宝联盟后重试");
                    return;
                }

                LoginInfo Login = loginInfo;
                succe = Login.IsOnline;
                if (!succe)
                {
                    closeBW.ReportProgress(1, "未登录新版本淘宝联盟 请到格式化窗口重新登录淘宝");
                    return;
                }

                closeBW.ReportProgress(1, "登录信息获取成功，开始查询电子面单接口");
                Thread.Sleep(500);

                // Stays 0 unless the detail query returns a user id; a 0 value triggers the
                // fallback below.
                long seller_id = 0L;
                try
                {
                    WaybillQueryDetailInfo detailInfo = new WaybillQueryDetailInfo();
                    detailInfo.query_by = 0;
                    detailInfo.cp_code = UserDlyFormsInfoSelectedItem.DlyCorpTBCode;
                    detailInfo.waybill_codes = new List<string> { DzmdNo };
                    string detailParam = JsonConvert.SerializeObject(detailInfo);

                    WlbWaybillIQuerydetailRequest detailApiRequest = new WlbWaybillIQuerydetailRequest();

                    detailApiRequest.WaybillDetailQueryRequest = detailParam;

                    // The detail query passes null for the log parameters, unlike the cancel call
                    // below.
                    WlbWaybillIQuerydetailResponse detailResponse = ShopSyncService.SharedStore.ExecuteWithSession<WlbWaybillIQuerydetailResponse>(detailApiRequest, Login.SessionKey, null);
                    if (!detailResponse.IsError && detailResponse.QuerySuccess)
                    {
                        // Takes the first detail entry. If WaybillDetails is empty, the indexer
                        // throws, and the catch below ends the run before any cancel request is
                        // sent.
                        seller_id = detailResponse.WaybillDetails[0].RealUserId;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the detail query is logged and reported at index 2, and the
                    // method returns here.
                    logger.Error(string.Format("操作淘宝接口查询电子面单号{0}信息遇到异常,直接忽略此步骤:{1}", DzmdNo, ex));
                    closeBW.ReportProgress(2, string.Format("操作淘宝接口查询电子面单信息遇到异常:{0}", ex.Message));
                    return;
                }

                succe = seller_id != 0;

                // A failed query or a RealUserId of 0 falls back to the login's SellerId.
                if(!succe)
                {
                    seller_id = Login.SellerId;
                }

                closeBW.ReportProgress(2, "查询完毕，开始操作取消电子面单接口");

                Thread.Sleep(500);

                WlbWayBillCancelInfo cancelInfo = new WlbWayBillCancelInfo();
                cancelInfo.cp_code = UserDlyFormsInfoSelectedItem.DlyCorpTBCode;
                // The cancel request names just the one trade number that was entered.
                cancelInfo.trade_order_list = new List<string> { TaobaoOrderNo };
                cancelInfo.real_user_id = seller_id;
                cancelInfo.waybill_code = DzmdNo;
                string _cancelinfo = JsonConvert.SerializeObject(cancelInfo);


                WlbWaybillICancelRequest apiRequest = new WlbWaybillICancelRequest();

                apiRequest.WaybillApplyCancelRequest = _cancelinfo;

                // The cancel call carries usage-log details: the login's sub-account nick, a
                // response body from SyncSession and the TradeSyncService session key.
                TopUseLogParams _logparams = new TopUseLogParams();
                _logparams.UserID = Login.SubTaobaoUserNick;
                _logparams.UserIP = SyncSession.FetchResponseBody();
                _logparams.Ati = TradeSyncService.GetSessionKey();

                WlbWaybillICancelResponse response = ShopSyncService.SharedStore.ExecuteWithSession<WlbWaybillICancelResponse>(apiRequest, Login.SessionKey, _logparams);

                // When CancelResult is false, the sub error code and message are logged and shown
                // at index 3.
                succe = response.CancelResult;
                if (!succe)
                {
                    string cerrmsg = string.Format("{0} : {1}", response.SubErrCode, response.SubErrMsg);
                    logger.Error("取消电子面单提交出错，错误信息：" + cerrmsg);
                    closeBW.ReportProgress(3, cerrmsg);
                }
                else
                {
                    closeBW.ReportProgress(3, "电子面单取消流程提交成功");
                }

                Thread.Sleep(500);
            }
            catch (Exception ex2)
            { 
                // Catches anything not handled above, such as a parse overflow, null selections or
                // exceptions from the trade lookup or cancel call.
                logger.ErrorFormat("操作异常:{0}", ex2);
                closeBW.ReportProgress(4, string.Format("操作异常：{0}", ex2.Message));
            }
            finally
            {
                closeBW.ReportProgress(4, "操作完成");
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started the worker, so CancelResults can
        /// be changed here for the bound UI. Index holds the step number passed to ReportProgress,
        /// not a percentage.
        /// </summary>
        private void CloseBW_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            CancelCloseResult result = new CancelCloseResult();
            result.Index = e.ProgressPercentage;
            result.Result = e.UserState.ToString();
            result.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            CancelCloseResult item = result;
            CancelResults.Add(item);
        }

        /// <summary>
        /// Runs after every run, successful or not. It clears both input numbers but keeps the shop
        /// and form selections for the next attempt.
        /// </summary>
        private void CloseBW_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            TaobaoOrderNo = "";
            CancelOrderIsEnabled = true;
            DzmdNo = "";
        }

        /// <summary>
        /// WorkerReportsProgress must be true, or every ReportProgress call in CloseBW throws
        /// InvalidOperationException. Assigning closeBW here replaces any lazily created worker
        /// before handlers are attached.
        /// </summary>
        public DzmdCancelCloseOrderViewModel()
        { 
            CancelOrderCommand = new DelegateCommand(() => CheckClose());

            closeBW = new BackgroundWorker();
            closeBW.WorkerReportsProgress = true;
            closeBW.WorkerSupportsCancellation = true;
            closeBW.DoWork += new DoWorkEventHandler(CloseBW);
            closeBW.ProgressChanged += new ProgressChangedEventHandler(CloseBW_ProgressChanged);
            closeBW.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CloseBW_RunWorkerCompleted);
        }
    }
}
