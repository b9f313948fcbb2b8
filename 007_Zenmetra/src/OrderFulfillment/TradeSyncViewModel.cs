/*
 * Refreshes a chosen list of trades from the shop platform on a background worker, one trade at a
 * time. The constructor wires a BackgroundWorker. Its DoWork handler walks the trade list and
 * resolves each trade's shop login. For Taobao logins it fetches the full trade from the platform
 * API, then saves the trade and each of its orders through the update services. Progress goes to
 * Value as a running count of trades handled, and completion sets IsEnable back to true.
 * ReloadCommand starts the worker only when trades are present. SessionKey and the order-taker
 * filter fields are overwritten on each trade.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using System.Collections.ObjectModel;
using Zenmetra.Helper;
using System.Windows;
using System.Threading;
using Top.Api.Domain;
using Top.Api.Response;
using Zenmetra.Common.Models;
using System.ComponentModel;
using PddServices;

namespace OrderFulfillment
{
    partial class TradeSyncViewModel : ZenmetraViewModel
    {
        private static readonly object logger;
        private static readonly object orderService;
        private static object updateTradeService;
        private static object dlyCorpManager;
        private readonly object entryValue;
        private static object SessionKey;
        private static readonly object deleteTradeService;
        private bool filterOrderTaker;
        private object orderTakerPrefix;
        private object orderTakerSuffix;
        private object filterWords;
        private object ownerWindow;
        public object ExtraInfo;

        /// <summary>
        /// 选定的交易ID
        /// </summary>
        private List<TradeInfo> tradeList;

        /// <summary>
        /// Creates and stores an empty list on first call, so the worker loop never enumerates null
        /// and items added to the returned list are the ones later synced.
        /// </summary>
        public List<TradeInfo> GetTrades()
        {
            return tradeList ?? (tradeList = new List<TradeInfo>());
        }

        /// <summary>
        /// Replaces the list reference. Null is accepted: GetTrades then creates a fresh empty
        /// list, and RefreshState will not start the worker.
        /// </summary>
        public void SetTrades(List<TradeInfo> trades)
        {
            tradeList = trades;
        }


        /// <summary>
        /// 跟踪交易详细的实体对象
        /// </summary>
        private TradeInfo selectedTrade;
        /// <summary>
        /// Getter creates and keeps a blank TradeInfo when none is set, so bindings never read
        /// null. Assigning null just makes the next read create a new one.
        /// </summary>
        public TradeInfo tradeEntity
        {
            get { return selectedTrade ?? (selectedTrade = new TradeInfo()); }
            set { selectedTrade = value; }
        }


        private int progressValue;
        /// <summary>
        /// Receives the number of trades processed, not a percentage. With three trades it steps 1,
        /// 2, 3. The equality guard avoids duplicate change notifications.
        /// </summary>
        public int Value
        {
            get { return progressValue; }
            set
            {
                if (progressValue != value)
                {
                    progressValue = value; RaisePropertyChanged("Value");
                }

            }
        }
        private int progressMaximum;
        public int Maximum
        {
            get { return progressMaximum; }
            set
            {
                if (progressMaximum != value)
                {
                    progressMaximum = value; RaisePropertyChanged("Maximum");
                }

            }
        }

        private bool enabled;
        /// <summary>
        /// False while the worker runs (set in RefreshState) and true again in OnSyncCompleted, so
        /// bound controls block a second start.
        /// </summary>
        public bool IsEnable
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    RaisePropertyChanged("IsEnable");
                }

            }
        }

        /// <summary>
        /// 重新执行的状态
        /// </summary>
        private Visibility reloadVisibility;
        public Visibility ReloadVisibility { get { return reloadVisibility; } set { if (reloadVisibility != value) { reloadVisibility = value; RaisePropertyChanged("ReloadVisibility"); } } }


        /// <summary>
        /// Holds the BackgroundWorker typed as object. Every use goes through the helper calls in
        /// the constructor, RefreshState and bgw_DoWork.
        /// </summary>
        private object progressReporter;


        #region 区域选择数据源
        private RegionBindingViewModel regionBinding;

        public RegionBindingViewModel RegionBingding
        {
            get { return regionBinding; }
            set { if (regionBinding != value) { regionBinding = value; RaisePropertyChanged("RegionBingding"); } }
        }
        #endregion

        #region 标旗颜色
        private ObservableCollection<ImageComboBoxItem> flags;
        /// <summary>
        /// Getter creates and keeps an empty collection on first read without raising a
        /// notification. The setter notifies only when a different instance is assigned. The status
        /// and warehouse lists below follow the same pattern.
        /// </summary>
        public ObservableCollection<ImageComboBoxItem> Flags
        {
            get { return flags ?? (flags = new ObservableCollection<ImageComboBoxItem>()); }
            set { if (flags != value) { flags = value; RaisePropertyChanged("Flags"); } }
        }
        #endregion


        #region 平台交易单状态
        private ObservableCollection<ImageComboBoxItem> kdBillStatus;

        public ObservableCollection<ImageComboBoxItem> KDBillStatus
        {
            get { return kdBillStatus ?? (kdBillStatus = new ObservableCollection<ImageComboBoxItem>()); }
            set { if (kdBillStatus != value) { kdBillStatus = value; RaisePropertyChanged("KDBillStatus"); } }
        }
        #region 系统交易单状态
        private ObservableCollection<ImageComboBoxItem> fhBillStatus;

        public ObservableCollection<ImageComboBoxItem> FHBillStatus
        {
            get { return fhBillStatus ?? (fhBillStatus = new ObservableCollection<ImageComboBoxItem>()); }
            set { if (fhBillStatus != value) { fhBillStatus = value; RaisePropertyChanged("FHBillStatus"); } }
        }

        private ObservableCollection<ImageComboBoxItem> fhStatus;

        public ObservableCollection<ImageComboBoxItem> FHStatus
        {
            get { return fhStatus ?? (fhStatus = new ObservableCollection<ImageComboBoxItem>()); }
            set { if (fhStatus != value) { fhStatus = value; RaisePropertyChanged("FHStatus"); } }
        }


        #endregion
        #endregion

        #region 仓库
        private ObservableCollection<CodeNameListItem> codeItems;
        public ObservableCollection<CodeNameListItem> MD
        {
            get { return codeItems ?? (codeItems = new ObservableCollection<CodeNameListItem>()); }
            set { if (codeItems != value) { codeItems = value; RaisePropertyChanged("MD"); } }
        }
        private CodeNameListItem mdSelectedItem;
        public CodeNameListItem MDSelectedItem
        {
            get { return mdSelectedItem; }
            set { if (mdSelectedItem != value) { mdSelectedItem = value; RaisePropertyChanged("MDSelectedItem");  } }
        }
        #endregion

        #region 快递公司
        private ObservableCollection<CodeNameListItem> dlyCompanyItems;

        public ObservableCollection<CodeNameListItem> DlyCompany
        {
            get { return dlyCompanyItems ?? (dlyCompanyItems = new ObservableCollection<CodeNameListItem>()); }
            set { if (dlyCompanyItems != value) { dlyCompanyItems = value; RaisePropertyChanged("DlyCompany"); } }
        }
        private CodeNameListItem dlyCompanySelected;
        public CodeNameListItem DlyCompanySelectedItem
        {
            get { return dlyCompanySelected; }
            set { if (dlyCompanySelected != value) { dlyCompanySelected = value;  RaisePropertyChanged("DlyCompanySelectedItem"); } }
        }

        /// <summary>
        /// Static and built on the first offline login, then reused by every later trade and
        /// instance.
        /// </summary>
        private static Action onSyncComplete;
        // Rebuilt from its name and caller, as TradeListViewModel.RefreshLoginIfOffline: an offline login is refreshed on the UI thread.
        private static void NotifyLoginOffline() => AppState.ShopSyncService.RefreshLogin(SessionKey);
        private static Func<TradeInfo, bool> tradeFilter;
        #endregion


        public override DelegateCommand<Window> SaveCommand { get; set; }


        public DelegateCommand<Window> ReloadCommand { get; set; }

        /// <summary>
        /// The window is kept so the worker can reach its dispatcher when a login is offline.
        /// Handlers are attached before any run can start.
        /// </summary>
        public TradeSyncViewModel(Window window)
        {
            ownerWindow = window;
            RegionBingding = new RegionBindingViewModel();
            progressReporter = new BackgroundWorker();
            SetWorkerReportsProgress(progressReporter, true);
            SetWorkerSupportsCancellation(progressReporter, true);
            // DoWork runs on a pool thread. ProgressChanged and RunWorkerCompleted are raised
            // through the context captured when the run starts, which is the UI thread when
            // started from a command.
            AddDoWorkHandler(progressReporter, new DoWorkEventHandler(bgw_DoWork));
            AddProgressChangedHandler(progressReporter, new ProgressChangedEventHandler(OnSyncProgressChanged));
            AddRunWorkerCompletedHandler(progressReporter, new RunWorkerCompletedEventHandler(OnSyncCompleted));
            ReloadCommand = new DelegateCommand<Window>(RefreshState);
        }


        /// <summary>
        /// Runs however DoWork ends: loop finished, early return, or an exception passed in
        /// e.Error. e.Error and cancellation are not inspected, so the view is re-enabled in every
        /// case.
        /// </summary>
        private void OnSyncCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsEnable = true;
        }

        private void OnSyncProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            //进度更新事件
            Value = e.ProgressPercentage;

        }
        /// <summary>
        /// The per-trade try/catch logs an exception and moves on to the next trade. A return
        /// inside the try ends the whole run, not just the current trade, but the finally still
        /// counts and reports that trade first.
        /// </summary>
        private void bgw_DoWork(object sender, DoWorkEventArgs e)
        {
            //用try-catch进行异常处理
            int i = 0;
            foreach (TradeInfo trade in GetTrades())
            {
                try
                {
                    string shopType = (string)GetShopType(trade);
                    string shopIdent = (string)GetTradeShopIdent(trade);
                    // SessionKey is static, so each trade overwrites it, and the value is shared
                    // by every instance of this view model.
                    SessionKey = GetLoginInfo(GetCurrentAccount(), shopType, shopIdent);

                    // A login that is not a Taobao shop stops the entire run here, leaving any
                    // later trades unprocessed.
                    if (!IsTaobaoShop(SessionKey))
                    {
                        return;
                    }
                    // The refresh is queued to the UI thread with BeginInvoke, so the worker does
                    // not wait for it and carries on with the current login object.
                    if (!IsLoginOnline(SessionKey))
                    {
                        object dispatcher = GetDispatcher(ownerWindow);
                        if (onSyncComplete == null)
                        {
                            onSyncComplete = new Action(NotifyLoginOffline);
                        }
                        BeginInvokeOnDispatcher(dispatcher, onSyncComplete, new object[0]);
                    }

                    // If SessionKey is not a ShopInfo, the cast throws. The catch logs it and the
                    // loop moves on to the next trade.
                    ShopInfo shop = (ShopInfo)SessionKey;
                    filterOrderTaker = GetFilterOrderTaker(shop);
                    orderTakerPrefix = GetOrderTakerPrefix(shop);
                    orderTakerSuffix = GetOrderTakerSuffix(shop);
                    string filterText = (string)GetFilterWords(shop);
                    // Splits on both the ASCII space and the full-width ideographic space U+3000,
                    // so words typed with either separator are recognised.
                    filterWords = SplitByChars(filterText, new char[] { ' ', '\u3000' });

                    if (IsTaobaoShop(SessionKey))
                    {
                        TradeFetchContext context = new TradeFetchContext();
                        // Looks up the trade by its number parsed to long, its creation time text
                        // and the login's sub-user nick, authenticated with the login token.
                        ApiResult<TradeFullinfoGetResponse> tradeFull = ZenmetraApiService.GetTradeFullInfo(GetToken(SessionKey), ParseLong(GetTradeNo(trade)), GetCreateTimeText(trade), GetSubTaobaoUserNick(SessionKey));

                        // A null or unsuccessful response shows a message, logs the API message
                        // and ends the whole run.
                        if (tradeFull == null || !IsApiResultSuccessful(tradeFull))
                        {
                            ShowMessageBox(GetResourceString(229560), GetResourceString(732));
                            LogErrorFormat(logger, GetResourceString(229604), GetTradeFullInfoMessage(tradeFull));
                            return;
                        }

                        // Missing trade detail ends the run with the same message box, but nothing
                        // is logged.
                        context.trade = (Trade)GetTradeDetail(tradeFull.data);
                        if (context.trade == null)
                        {
                            ShowMessageBox(GetResourceString(229560), GetResourceString(732));
                            return;
                        }

                        context.trade = (Trade)ReadProperty(context.trade, GetSessionKey(SessionKey));
                        // Merges the fetched platform trade into the local TradeInfo before saving
                        // it.
                        TradeInfo tradeInfo = FillTradeInfo(context.trade, trade);
                        UpdateTrade(updateTradeService, tradeInfo);

                        // Each platform order is converted with the local trade's id and saved one
                        // by one. An exception partway through leaves the earlier orders already
                        // saved.
                        foreach (Order order in context.trade.Orders)
                        {
                            string title = (string)GetOrderTitle(order);
                            OrderInfo orderEntity = BuildOrderInfo(order, GetTradeId(trade), title);
                            UpdateOrder(orderService, orderEntity);
                        }

                        // Pauses the worker for 100 ms per synced trade, so ten trades add at
                        // least one second to the run.
                        Thread.Sleep(100);
                        Action action = new Action(context.SendTradeLog);
                        // SendTradeLog runs as a separate task that the worker does not wait for.
                        // Its exceptions never reach this catch.
                        StartTask(GetTaskFactory(), action);
                    }

                }
                catch (Exception ex)
                {
                    LogError(logger, "发点中出现异常:" + ex);
                }
                finally
                {
                    // Counts every trade attempted, including failed ones and the one that
                    // triggered a return, so Value reflects trades handled rather than trades
                    // saved.
                    i++;
                    ReportWorkerProgress(progressReporter, i);
                }
            }
        }

        /// <summary>
        /// Only calls InitializeForm. The worker itself starts through ReloadCommand via
        /// RefreshState.
        /// </summary>
        public void BeginSync()
        {
            InitializeForm();
        }


        /// <summary>
        /// An empty or null trade list does nothing and leaves IsEnable unchanged. Otherwise the
        /// worker starts first and the view is disabled right after.
        /// </summary>
        private void RefreshState(Window h)
        {
            bool isWork = (tradeList != null && tradeList.Count != 0);
            if (isWork)
            {
                //开启异步操作,防止UI控件卡死
                RunWorker(progressReporter);
                IsEnable = false;
            }

        }
    }
}
