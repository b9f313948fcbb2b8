/*
 * Manages the shop list screen: adding shops for each platform, reordering and deleting them, and
 * downloading their orders. Commands built in the constructor route each action to a private
 * handler. The shop collection itself is shared and comes from ShopLoader, and the handlers
 * re-read it on each use. DownloadOrders picks a platform-specific order dialog and sync job from
 * the shop's type flags, then wires the job's events to the OnDownload* handlers before it runs.
 * Those handlers update the shop's status, persist its last download time and keep a short error
 * list. Reorder, refresh and edit actions need the grid set through SetShopGrid first.
 */
using AppConfigProvider;
using ApiClientSupport;
using AppState;
using BackgroundTasks;
using BindingBase;
using Clock;
using DealerOrderSync;
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using Dialogs;
using FenxiaoOrderSync;
using log4net;
using LoginSupport;
using MatrixTradeSync;
using OrderSync;
using JdOrderSync;
using PddServices;
using PddTradeSync;
using Resources2;
using ShopManagement;
using ShopSessions;
using Startup;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using Zenmetra;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Services;
using Zenmetra.Services.YouZan;
using Zenmetra.ViewModels;
using Zenmetra.Views;
using TradeManagement;
using MatrixPushedTradeSync;
using TaobaoTradeSync;
using MgjTradeSync;
using Zhe800TradeSync;
using TradeSyncJobs;
using VersionNotices;
using Zhe800Shops;

namespace ShopListing
{
    /// <summary>
    /// Keeps no shop list of its own; apart from the commands, its state is the failure list, the
    /// grid reference and a single change event that is raised only after a successful reorder.
    /// </summary>
    internal class ShopListViewModel : ZenmetraViewModel
    {
        private object _state;

        /// <summary>
        /// Shared logger for reorder failures, created in the static constructor.
        /// </summary>
        private static readonly ILog _log;

        /// <summary>
        /// Subscribers are added through AddChangedHandler and called by RaiseShopListChanged,
        /// which the reorder handlers invoke only after the database update succeeds.
        /// </summary>
        private EventHandler _shopListChanged;

        /// <summary>
        /// Business-layer shop service used here only for reorder updates; the download-complete
        /// and delete paths create their own instances.
        /// </summary>
        private Zenmetra.BLL.Shop _shopService;

        /// <summary>
        /// Backing list for ErrorList, filled by OnDownloadFailed with the newest entry first.
        /// </summary>
        private ObservableCollection<ErrorMessage> _errorList;

        private DelegateCommand<LoginInfo> _upMoveCommand;

        private DelegateCommand<LoginInfo> _downMoveCommand;

        private DelegateCommand _addTaoBaoShopCommand;

        private DelegateCommand _add1688ShopCommand;

        private DelegateCommand _refreshCommand;

        private DelegateCommand _addTbfxShopCommand;

        private DelegateCommand _addOtherShopCommand;

        private DelegateCommand<object> _downloadCommand;

        private DelegateCommand _downloadAllCommand;

        private DelegateCommand<GridControl> _editObjectCommand;

        private DelegateCommand<GridControl> _deleteObjectCommand;

        private DelegateCommand _addJdShopCommand;

        private DelegateCommand _addZhe800ShopCommand;

        private DelegateCommand<GridControl> _authLogCommand;

        private DelegateCommand _addMgjShopCommand;

        private DelegateCommand<LoginInfo> _invoiceSettingCommand;

        private DelegateCommand _addXiaoDianShopCommand;

        private DelegateCommand _addYouZanShopCommand;

        private DelegateCommand _addCaiNiaoShopCommand;

        private DelegateCommand<string> _addMatrixShopCommand;

        /// <summary>
        /// Grid showing the shops, supplied from outside through SetShopGrid; Refresh, MoveUp and
        /// MoveDown dereference it, so those commands must not run before it is set.
        /// </summary>
        private GridControl _shopGrid;

        static ShopListViewModel()
        {
            // Initializer.Warmup runs once, before the logger is created and before any instance
            // exists.
            Initializer.Warmup();
            // The logger is named after this class, taken from the declaring type of the static
            // constructor.
            _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        /// <summary>
        /// Binds every command to its handler. Each command is created once and kept for the life
        /// of the view model.
        /// </summary>
        public ShopListViewModel()
        {
            _shopService = new Zenmetra.BLL.Shop();
            _errorList = new ObservableCollection<ErrorMessage>();
            UpMoveCommand = new DelegateCommand<LoginInfo>(MoveUp);
            DownMoveCommand = new DelegateCommand<LoginInfo>(MoveDown);
            AddTaoBaoShopCommand = new DelegateCommand(AddTaoBaoShop);
            // Several commands are bound to handlers with different names: Add1688ShopCommand runs
            // TryShopLogin, AddTBFXShopCommand runs LoginTaoBaoAccount, and AddCaiNiaoShopCommand
            // runs PromptPlatformLogin.
            Add1688ShopCommand = new DelegateCommand(TryShopLogin);
            // The refresh command is stored through a setter method rather than a property, so
            // callers read it back with GetRefreshCommand.
            SetRefreshCommand(new DelegateCommand(Refresh));
            AddTBFXShopCommand = new DelegateCommand(LoginTaoBaoAccount);
            AddOtherShopCommand = new DelegateCommand(AddOtherShop);
            DownloadCommand = new DelegateCommand<object>(Download);
            DownloadAllCommand = new DelegateCommand(DownloadAll);
            EditObjectCommand = new DelegateCommand<GridControl>(EditShop);
            DeleteObjectCommand = new DelegateCommand<GridControl>(DeleteShop);
            AddJdShopCommand = new DelegateCommand(AddJdShop);
            AddZhe800ShopCommand = new DelegateCommand(AddZhe800Shop);
            AuthLogCommand = new DelegateCommand<GridControl>(ShowAuthLog);
            AddMgjShopCommand = new DelegateCommand(AddMgjShop);
            InvoiceSettingCommand = new DelegateCommand<LoginInfo>(ShowInvoiceSetting);
            AddXiaoDianShopCommand = new DelegateCommand(AddXiaoDianShop);
            AddYouZanShopCommand = new DelegateCommand(AddYouZanShop);
            AddCaiNiaoShopCommand = new DelegateCommand(PromptPlatformLogin);
            AddMatrixShopCommand = new DelegateCommand<string>(AddMatrixShop);
        }

        public DelegateCommand<LoginInfo> UpMoveCommand
        {
            get
            {
                return _upMoveCommand;
            }

            set
            {
                _upMoveCommand = value;
            }
        }

        public DelegateCommand<LoginInfo> DownMoveCommand
        {
            get
            {
                return _downMoveCommand;
            }

            set
            {
                _downMoveCommand = value;
            }
        }

        public DelegateCommand AddTaoBaoShopCommand
        {
            get
            {
                return _addTaoBaoShopCommand;
            }

            set
            {
                _addTaoBaoShopCommand = value;
            }
        }

        public DelegateCommand Add1688ShopCommand
        {
            get
            {
                return _add1688ShopCommand;
            }

            set
            {
                _add1688ShopCommand = value;
            }
        }

        public DelegateCommand GetRefreshCommand()
        {
            return _refreshCommand;
        }

        public void SetRefreshCommand(DelegateCommand c)
        {
            _refreshCommand = c;
        }

        public DelegateCommand AddTBFXShopCommand
        {
            get
            {
                return _addTbfxShopCommand;
            }

            set
            {
                _addTbfxShopCommand = value;
            }
        }

        public DelegateCommand AddOtherShopCommand
        {
            get
            {
                return _addOtherShopCommand;
            }

            set
            {
                _addOtherShopCommand = value;
            }
        }

        public DelegateCommand<object> DownloadCommand
        {
            get
            {
                return _downloadCommand;
            }

            set
            {
                _downloadCommand = value;
            }
        }

        public DelegateCommand DownloadAllCommand
        {
            get
            {
                return _downloadAllCommand;
            }

            set
            {
                _downloadAllCommand = value;
            }
        }

        public DelegateCommand<GridControl> EditObjectCommand
        {
            get
            {
                return _editObjectCommand;
            }

            set
            {
                _editObjectCommand = value;
            }
        }

        public DelegateCommand<GridControl> DeleteObjectCommand
        {
            get
            {
                return _deleteObjectCommand;
            }

            set
            {
                _deleteObjectCommand = value;
            }
        }

        public DelegateCommand AddJdShopCommand
        {
            get
            {
                return _addJdShopCommand;
            }

            set
            {
                _addJdShopCommand = value;
            }
        }

        public DelegateCommand AddZhe800ShopCommand
        {
            get
            {
                return _addZhe800ShopCommand;
            }

            set
            {
                _addZhe800ShopCommand = value;
            }
        }

        public DelegateCommand<GridControl> AuthLogCommand
        {
            get
            {
                return _authLogCommand;
            }

            set
            {
                _authLogCommand = value;
            }
        }

        public DelegateCommand AddMgjShopCommand
        {
            get
            {
                return _addMgjShopCommand;
            }

            set
            {
                _addMgjShopCommand = value;
            }
        }

        public DelegateCommand<LoginInfo> InvoiceSettingCommand
        {
            get
            {
                return _invoiceSettingCommand;
            }

            set
            {
                _invoiceSettingCommand = value;
            }
        }

        public DelegateCommand AddXiaoDianShopCommand
        {
            get
            {
                return _addXiaoDianShopCommand;
            }

            set
            {
                _addXiaoDianShopCommand = value;
            }
        }

        public DelegateCommand AddYouZanShopCommand
        {
            get
            {
                return _addYouZanShopCommand;
            }

            set
            {
                _addYouZanShopCommand = value;
            }
        }

        public DelegateCommand AddCaiNiaoShopCommand
        {
            get
            {
                return _addCaiNiaoShopCommand;
            }

            set
            {
                _addCaiNiaoShopCommand = value;
            }
        }

        public DelegateCommand<string> AddMatrixShopCommand
        {
            get
            {
                return _addMatrixShopCommand;
            }

            set
            {
                _addMatrixShopCommand = value;
            }
        }

        /// <summary>
        /// Every read calls ShopLoader.LoadShopCollection and returns its List, so callers get
        /// whatever collection the loader currently holds, not a cached copy.
        /// </summary>
        public ObservableCollection<LoginInfo> ShopList
        {
            get
            {
                ObservableCollection<LoginInfo> list = ShopLoader.LoadShopCollection().List;
                return list;
            }
        }

        public ObservableCollection<ErrorMessage> ErrorList
        {
            get
            {
                return _errorList;
            }

            set
            {
                _errorList = value;
                // The property name given to the change notification comes from the resource
                // table, like all other texts in this class.
                RaisePropertyChanged(GetResourceString(324448));
            }
        }

        public GridControl GetShopGrid()
        {
            return _shopGrid;
        }

        /// <summary>
        /// Must be called before Refresh or a reorder runs, because both rebind this grid's
        /// ItemsSource.
        /// </summary>
        public void SetShopGrid(GridControl c)
        {
            _shopGrid = c;
        }

        /// <summary>
        /// All user-facing texts, several property names and the shop-type strings compared below
        /// are looked up by numeric id through ResourceLookup.GetString2.
        /// </summary>
        internal static string GetResourceString(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Queues a download for every shop flagged online and skips offline ones, so none of them
        /// reaches the login prompts inside DownloadOrders.
        /// </summary>
        private void DownloadAll()
        {
            foreach (LoginInfo item in ShopList)
            {
                if (item.IsOnline)
                {
                    // Going through the command rather than calling DownloadOrders directly means
                    // each item still passes Download's LoginInfo type check.
                    DownloadCommand.Execute(item);
                }
            }
        }

        /// <summary>
        /// Reloads the shops from the database and rebinds the grid, as MoveUp rebinds it.
        /// </summary>
        private void Refresh()
        {
            // PopulateShops runs first so that the following ShopList read returns the reloaded
            // collection rather than the previous one.
            ShopLoader.PopulateShops();
            GetShopGrid().ItemsSource = ShopList;
        }

        /// <summary>
        /// Opens the invoice settings for the given shop as a modal dialog; nothing is reloaded
        /// afterwards.
        /// </summary>
        private void ShowInvoiceSetting(LoginInfo c)
        {
            InvoiceSetting invoiceSetting = new InvoiceSetting(c);
            invoiceSetting.ShowDialog();
        }

        /// <summary>
        /// Adds to the multicast delegate; nothing here removes handlers, so each call adds another
        /// subscriber.
        /// </summary>
        internal void AddChangedHandler(EventHandler handler) => _shopListChanged += handler;

        /// <summary>
        /// Does nothing when nobody has subscribed; otherwise passes this view model as the sender
        /// with empty event args.
        /// </summary>
        private void RaiseShopListChanged()
        {
            if (_shopListChanged != null)
            {
                _shopListChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Moves a shop one place toward the top. It works on the loader's shared collection, sets
        /// order numbers on the shop and the one before it, and persists both through a single
        /// UpdateOrderNo call. Only after that call reports success are the list resorted, the grid
        /// rebound, a message shown and subscribers told.
        /// </summary>
        private void MoveUp(LoginInfo c)
        {
            try
            {
                LoginInfoCollection shops = ShopLoader.LoadShopCollection();
                int index = shops.List.IndexOf(c);
                // Index 0 (already first) and -1 (not in the freshly loaded list) both leave
                // without a message or any change.
                if (index == 0 || index == -1)
                {
                    return;
                }
                // Example: a shop at index 3 gets OrderByNo 3 and the shop at index 2 gets
                // OrderByNo 2; both objects are then handed to UpdateOrderNo together.
                c.OrderByNo = index;
                LoginInfo previous = shops.List[index - 1];
                if (previous == null)
                {
                    return;
                }
                previous.OrderByNo = index - 1;
                // When the service returns false the order numbers already set on the two objects
                // stay as they are, but the list is not resorted and no change event is raised.
                if (!_shopService.UpdateOrderNo(c, previous))
                {
                    return;
                }
                // Resorting the shared collection before rebinding is what makes the grid show the
                // new order, because ShopList returns that same collection.
                shops.OrderBy();
                GetShopGrid().ItemsSource = ShopList;
                MessageBoxHelper.ShowMessage(GetResourceString(310534));
                RaiseShopListChanged();
            }
            catch (Exception exception)
            {
                // Any exception in the move is logged with the shared logger and reported to the
                // user with a fixed message, so the command never throws.
                _log.ErrorFormat(GetResourceString(324498), exception);
                MessageBoxHelper.ShowMessage(GetResourceString(324552));
            }
        }

        /// <summary>
        /// Mirror of MoveUp toward the bottom, using the shop after the given one. Here the change
        /// event is raised before the message box, whereas MoveUp raises it after.
        /// </summary>
        private void MoveDown(LoginInfo c)
        {
            try
            {
                LoginInfoCollection shops = ShopLoader.LoadShopCollection();
                int index = shops.List.IndexOf(c);
                // Example: with 5 shops, index 4 is the last and returns at once, as does -1 for a
                // shop not found.
                if (index == shops.List.Count - 1 || index == -1)
                {
                    return;
                }
                c.OrderByNo = index;
                LoginInfo nextLoginInfo = shops.List[index + 1];
                if (nextLoginInfo == null)
                {
                    return;
                }
                nextLoginInfo.OrderByNo = index + 1;
                if (!_shopService.UpdateOrderNo(c, nextLoginInfo))
                {
                    return;
                }
                shops.OrderBy();
                GetShopGrid().ItemsSource = ShopList;
                RaiseShopListChanged();
                MessageBoxHelper.ShowMessage(GetResourceString(310534));
            }
            catch (Exception exception)
            {
                _log.ErrorFormat(GetResourceString(324498), exception);
                MessageBoxHelper.ShowMessage(GetResourceString(324552));
            }
        }

        /// <summary>
        /// Requires an active cloud login whose service has not expired before any platform login
        /// is offered. It then allows only one shop per type, except for the single type compared
        /// below, and hands off to AuthClient.ShowLogin.
        /// </summary>
        private void AddMatrixShop(string shopType)
        {
            bool cloudLoggedIn = AuthClient.IsLoggedIn() && !AuthClient.IsServiceExpired;
            if (!cloudLoggedIn)
            {
                LoginCloud loginCloud = new LoginCloud();
                // ShowDialog returns a nullable bool, so only an explicit false cancels; a null
                // result carries on to the shop login.
                if (loginCloud.ShowDialog() == false)
                {
                    return;
                }
            }
            // For every type except this one, an existing shop of the same type stops the add and
            // shows a message naming the type in Chinese.
            if (!shopType.Equals(GetResourceString(97192)))
            {
                List<LoginInfo> list = ShopLoader.LoadShopCollection().GetList(shopType);
                if (list.Count > 0)
                {
                    MessageBoxHelper.ShowMessage(string.Format(GetResourceString(244600), ShopTypeInfo.ShopType2Cn(shopType)));
                    return;
                }
            }
            AuthClient.ShowLogin(shopType);
        }

        private void AddTaoBaoShop()
        {
            TBShopReptile.LoginTaoBao();
        }

        private void AddJdShop()
        {
            JdAuthHelper.LoginJd();
        }

        private void AddXiaoDianShop()
        {
            global::ShopLogin.LoginFlow.PromptLogin();
        }

        private void AddYouZanShop()
        {
            YZApi.StartLogin();
        }

        private void PromptPlatformLogin()
        {
            CainiaoLogin.LoginFlow.PromptLogin();
        }

        private void TryShopLogin()
        {
            Zenmetra.ShopLogin.LoginFlow.TryLogin();
        }

        private void AddMgjShop()
        {
            // Mogujie-style shops are limited to one: the login prompt appears only when no shop
            // of this type exists yet, and otherwise a message names the type.
            List<LoginInfo> list = ShopLoader.LoadShopCollection().GetList(GetResourceString(198966));
            if (list.Count <= 0)
            {
                MgjLogin.LoginFlow.PromptLogin();
                return;
            }
            MessageBoxHelper.ShowMessage(string.Format(GetResourceString(244560), ShopTypeInfo.ShopType2Cn(GetResourceString(198966))));
        }

        private void AddZhe800Shop()
        {
            Zhe800Gateway.BindShop();
        }

        private void LoginTaoBaoAccount()
        {
            // Same Taobao login entry point as AddTaoBaoShop, but called with a resource string
            // argument.
            TBShopReptile.LoginTaoBao(GetResourceString(130740));
        }

        /// <summary>
        /// Checks the same sync flag that OpenShopEditor checks again, so either check on its own
        /// shows the version tip.
        /// </summary>
        private void AddOtherShop()
        {
            if (ShopSyncService.isSyncEnabled)
            {
                OpenShopEditor("");
                return;
            }
            VersionTipLauncher.ShowVersionTip();
        }

        /// <summary>
        /// Opens the authorization log only for a selected Taobao or TBFX shop, shown centered and
        /// without blocking.
        /// </summary>
        private void ShowAuthLog(GridControl c)
        {
            if (!(c.SelectedItem is LoginInfo))
            {
                // A null or non-LoginInfo selection both fail this type test, so a message is
                // shown instead of a null dereference.
                MessageBoxHelper.ShowCaptionMessage(GetResourceString(324588), GetResourceString(732));
                return;
            }
            LoginInfo loginInfo = c.SelectedItem as LoginInfo;
            if (!(loginInfo.IsTaoBao || loginInfo.IsTBFX))
            {
                MessageBoxHelper.ShowCaptionMessage(GetResourceString(324620), GetResourceString(732));
                return;
            }
            AuthLog authLog = new AuthLog(loginInfo);
            authLog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            authLog.Show();
        }

        /// <summary>
        /// Opens the add-shop editor only when sync is enabled and at least one customized shop
        /// type has no shop yet.
        /// </summary>
        internal void OpenShopEditor(string shopType = "")
        {
            if (!ShopSyncService.isSyncEnabled)
            {
                VersionTipLauncher.ShowVersionTip();
                return;
            }
            bool allTypesExist = true;
            LoginInfoCollection shops = ShopLoader.LoadShopCollection();
            // Stops at the first customized type with no shop. If AllCustomizedType is empty,
            // allTypesExist stays true and the editor is never opened.
            foreach (string customizedType in ShopTypeInfo.AllCustomizedType)
            {
                if (!shops.Exists(customizedType, ""))
                {
                    allTypesExist = false;
                    break;
                }
            }
            if (allTypesExist)
            {
                MessageBoxHelper.ShowMessage(GetResourceString(324670), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            // The editor opens in add mode with the optional preset type; an empty string leaves
            // the type unset for the user to pick.
            ShopEdit shopEdit = new ShopEdit(ActionType.Add, true, shopType);
            shopEdit.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            shopEdit.ShowDialog();
        }

        /// <summary>
        /// Entry point for the per-row download command, whose parameter is untyped; anything that
        /// is not a LoginInfo gets a message box instead of a download.
        /// </summary>
        private void Download(object c)
        {
            if (c is LoginInfo)
            {
                LoginInfo loginInfo = c as LoginInfo;
                DownloadOrders(loginInfo);
                return;
            }
            MessageBoxHelper.ShowCaptionMessage(GetResourceString(201118), GetResourceString(732));
        }

        /// <summary>
        /// Branches on the shop's type flags in order, and the first true flag wins. Each branch
        /// shows that platform's download dialog and builds a sync job from the dialog's view
        /// model; cancelling the dialog or a failed login returns without a job. The shared tail
        /// then binds the job to a shop, attaches the progress handlers and runs it.
        /// </summary>
        internal void DownloadOrders(LoginInfo c)
        {
            ShopSyncBase job = null;
            string shopIdent;
            Tuple<bool, string> loginResult;
            // This is the Status value OnDownloadStarted writes, and the completed and failed
            // handlers replace it, so a shop still marked with it gets an information message
            // instead of a second job.
            if (c.Status == GetResourceString(285046))
            {
                MessageBoxHelper.ShowMessage(GetResourceString(285056), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Taobao shops get a filter object as their job, and the shop used from here on is the
            // one picked in the dialog.
            if (c.IsTaoBao)
            {
                if (!c.IsOnline)
                {
                    // An offline shop must log in first. The download is dropped if the login
                    // fails or if the returned identity differs from this shop's, for example when
                    // another account was used.
                    if (!TBShopReptile.LoginTaoBao(ref c, out shopIdent, GetResourceString(92730)) || c.ShopIdent != shopIdent)
                    {
                        return;
                    }
                }
                DownTBOrder downTBOrder = new DownTBOrder(c);
                if (downTBOrder.ShowDialog() != true)
                {
                    return;
                }
                DownTBOrderViewModel tbViewModel = downTBOrder.ViewModel;
                DateTime endCreated = tbViewModel.EndCreated;
                // The end of the range is capped one minute before now. Example: at 10:00:00 an
                // end of 10:05 becomes 09:59:00, while an end of 09:30 is kept.
                if (endCreated > DateTime.Now.AddSeconds(-60d))
                {
                    endCreated = DateTime.Now.AddSeconds(-60d);
                }
                DeliveryFormFilter filter = new DeliveryFormFilter();
                filter.IsDownloadMJS = tbViewModel.IsDownloadMJS;
                // The Taobao path always forces updates; most other branches take the force flag
                // from their dialog.
                filter.IsForceUpdate = true;
                filter.FromDate = tbViewModel.StartCreated;
                filter.ToDate = endCreated;
                filter.SetCacheKey(tbViewModel.OrderType);
                filter.SetPageUrls(tbViewModel.StatusList);
                // Replacing c means the shared setup at the end binds the job to the dialog's
                // selected shop, and the trade count and pending run apply to that shop too.
                c = tbViewModel.ShoplistBinding.ShoplistSelectedItem;
                job = filter;
                c.TradeCount = 1000;
                BackgroundTaskRunner.RunPending(c.Token, GetResourceString(132434));
            }
            else if (ShopTypeInfo.IsTBFX(c.ShopType))
            {
                if (!c.IsOnline)
                {
                    if (!TBShopReptile.LoginTaoBao(ref c, out shopIdent, GetResourceString(92730)) || c.ShopIdent != shopIdent)
                    {
                        return;
                    }
                }
                // The dialog receives the stored copy looked up by ShopId, while the job is still
                // bound to c by the shared setup.
                LoginInfo loginInfo = ShopLoader.LoadShopCollection().Get(c.ShopId);
                DownTBFXOrder downTBFXOrder = new DownTBFXOrder(loginInfo);
                if (downTBFXOrder.ShowDialog() != true)
                {
                    return;
                }
                DownTBFXOrderViewModel tbfxViewModel = downTBFXOrder.ViewModel;
                // PurchaseType 1 selects the dealer job; any other value selects the fenxiao task,
                // which also takes the price setting.
                if (tbfxViewModel.PurchaseType == 1)
                {
                    DealerOrderSyncJob dealerJob = new DealerOrderSyncJob();
                    dealerJob.FromDate = tbfxViewModel.StartCreated.Value;
                    dealerJob.ToDate = tbfxViewModel.EndCreated.Value;
                    dealerJob.SetOrderStatuses(tbfxViewModel.StatusIntList);
                    job = dealerJob;
                }
                else
                {
                    FenxiaoOrderSyncTask fenxiaoTask = new FenxiaoOrderSyncTask();
                    fenxiaoTask.FromDate = tbfxViewModel.StartCreated.Value;
                    fenxiaoTask.ToDate = tbfxViewModel.EndCreated.Value;
                    fenxiaoTask.SetTradeNoList(tbfxViewModel.StatusList);
                    fenxiaoTask.PriceUse = tbfxViewModel.PriceUse;
                    job = fenxiaoTask;
                }
            }
            else if (c.IsJD)
            {
                if (!c.IsOnline)
                {
                    loginResult = JdAuthHelper.LoginWithShop(ref c, GetResourceString(92722));
                    if (!loginResult.Item1 || c.ShopIdent != loginResult.Item2)
                    {
                        return;
                    }
                }
                DownJDOrder downJDOrder = new DownJDOrder(c);
                if (downJDOrder.ShowDialog() != true)
                {
                    return;
                }
                DownJDOrderViewModel jdViewModel = downJDOrder.ViewModel;
                JdOrderSyncJob jdJob = new JdOrderSyncJob();
                // JD downloads always force updates and carry the dialog's warehouse, attribute
                // and cash-on-delivery options.
                jdJob.IsForceUpdate = true;
                jdJob.IsJingCang = jdViewModel.IsJingCang;
                jdJob.AttrIsChecked = jdViewModel.AttrIsChecked;
                jdJob.FromDate = jdViewModel.StartCreated;
                jdJob.IsCashOnDelivery = jdViewModel.IsCashOnDelivery;
                jdJob.ToDate = jdViewModel.EndCreated;
                jdJob.SetMessages(jdViewModel.StatusList);
                job = jdJob;
            }
            else if (c.IsZhe800)
            {
                if (!c.IsOnline)
                {
                    loginResult = Zhe800Gateway.ShowLoginDialog(ref c, GetResourceString(190180));
                    if (!loginResult.Item1 || c.ShopIdent != loginResult.Item2)
                    {
                        return;
                    }
                }
                DownZhe800Order downZhe800Order = new DownZhe800Order(c);
                if (downZhe800Order.ShowDialog() != true)
                {
                    return;
                }
                DownZhe800OrderViewModel zhe800ViewModel = downZhe800Order.ViewModel;
                TradeSyncTask zhe800Task = new TradeSyncTask();
                zhe800Task.IsForceUpdate = zhe800ViewModel.IsForceUpdate;
                zhe800Task.FromDate = zhe800ViewModel.StartCreated;
                zhe800Task.ToDate = zhe800ViewModel.EndCreated;
                zhe800Task.SetStatusFilter(zhe800ViewModel.StatusList);
                job = zhe800Task;
            }
            else if (c.IsMGJ)
            {
                if (!c.IsOnline)
                {
                    loginResult = MgjLogin.LoginFlow.ShowLoginWindow(ref c, GetResourceString(132876));
                    if (!loginResult.Item1 || c.ShopIdent != loginResult.Item2)
                    {
                        return;
                    }
                }
                DownMGJOrder downMGJOrder = new DownMGJOrder(c);
                if (downMGJOrder.ShowDialog() != true)
                {
                    return;
                }
                DownMGJOrderViewModel mgjViewModel = downMGJOrder.ViewModel;
                TradeSyncJob mgjJob = new TradeSyncJob();
                mgjJob.IsForceUpdate = mgjViewModel.IsForceUpdate;
                mgjJob.FromDate = mgjViewModel.StartCreated;
                mgjJob.ToDate = mgjViewModel.EndCreated;
                mgjJob.ShopIdents = mgjViewModel.StatusList;
                job = mgjJob;
            }
            else if (c.IsXiaoDian)
            {
                if (!c.IsOnline)
                {
                    loginResult = global::ShopLogin.LoginFlow.LoginToShop(ref c, GetResourceString(102822));
                    if (!loginResult.Item1 || c.ShopIdent != loginResult.Item2)
                    {
                        return;
                    }
                }
                DownXiaoDianOrder downXiaoDianOrder = new DownXiaoDianOrder(c);
                if (downXiaoDianOrder.ShowDialog() != true)
                {
                    return;
                }
                DownXiaoDianOrderViewModel xiaoDianViewModel = downXiaoDianOrder.ViewModel;
                XiaoDianTradeSync.TradeSyncWorker xiaoDianWorker = new XiaoDianTradeSync.TradeSyncWorker();
                xiaoDianWorker.IsForceUpdate = xiaoDianViewModel.IsForceUpdate;
                xiaoDianWorker.FromDate = xiaoDianViewModel.StartCreated;
                xiaoDianWorker.ToDate = xiaoDianViewModel.EndCreated;
                xiaoDianWorker.SetPendingItemIds(xiaoDianViewModel.StatusList);
                job = xiaoDianWorker;
            }
            else if (c.IsMogujie || c.IsMeilishuo || c.IsYouZan || c.IsWx || c.IsAmazon || c.IsDD || c.IsGM
                     || c.IsSN || c.IsFeiNiu || c.IsVancl || c.IsQMFX || c.IsShopex485 || c.IsECShop
                     || c.IsFenXiaoWang || c.IsJx || c.IsWHD)
            {
                DownMatrixOrder downMatrixOrder = new DownMatrixOrder(c);
                if (downMatrixOrder.ShowDialog() != true)
                {
                    return;
                }
                DownMatrixOrderViewModel matrixViewModel = downMatrixOrder.ViewModel;
                // A QMFX shop gets the Fy worker only when its ident starts with this prefix;
                // other QMFX shops fall through to the later checks and end up with
                // TradeSyncService.
                if (c.IsQMFX && c.ShopIdent.StartsWith(GetResourceString(324718)))
                {
                    TradeSync.FyTradeSyncWorker qmfxWorker = new TradeSync.FyTradeSyncWorker();
                    qmfxWorker.IsForceUpdate = matrixViewModel.IsForceUpdate;
                    qmfxWorker.FromDate = matrixViewModel.StartCreated;
                    qmfxWorker.ToDate = matrixViewModel.EndCreated;
                    job = qmfxWorker;
                }
                else if (c.IsWHD)
                {
                    OrderImport.JdOrderState whdJob = new OrderImport.JdOrderState();
                    whdJob.IsForceUpdate = matrixViewModel.IsForceUpdate;
                    whdJob.FromDate = matrixViewModel.StartCreated;
                    whdJob.ToDate = matrixViewModel.EndCreated;
                    job = whdJob;
                }
                else if (c.IsJx)
                {
                    JxTradeSync.TradeSyncWorker jxWorker = new JxTradeSync.TradeSyncWorker();
                    jxWorker.IsForceUpdate = matrixViewModel.IsForceUpdate;
                    jxWorker.FromDate = matrixViewModel.StartCreated;
                    jxWorker.ToDate = matrixViewModel.EndCreated;
                    job = jxWorker;
                }
                else if (c.IsFenXiaoWang)
                {
                    FenXiaoWangTradeSync.TradeSyncWorker fenXiaoWangWorker = new FenXiaoWangTradeSync.TradeSyncWorker();
                    fenXiaoWangWorker.IsForceUpdate = matrixViewModel.IsForceUpdate;
                    fenXiaoWangWorker.FromDate = matrixViewModel.StartCreated;
                    fenXiaoWangWorker.ToDate = matrixViewModel.EndCreated;
                    job = fenXiaoWangWorker;
                }
                else if (c.IsMeilishuo)
                {
                    MatrixTradeSyncJob meilishuoJob = new MatrixTradeSyncJob();
                    meilishuoJob.IsForceUpdate = matrixViewModel.IsForceUpdate;
                    meilishuoJob.FromDate = matrixViewModel.StartCreated;
                    meilishuoJob.ToDate = matrixViewModel.EndCreated;
                    job = meilishuoJob;
                }
                else if (c.IsECShop)
                {
                    ECShopTradeSync.TradeSyncWorker ecShopWorker = new ECShopTradeSync.TradeSyncWorker();
                    ecShopWorker.IsForceUpdate = matrixViewModel.IsForceUpdate;
                    ecShopWorker.FromDate = matrixViewModel.StartCreated;
                    ecShopWorker.ToDate = matrixViewModel.EndCreated;
                    job = ecShopWorker;
                }
                else
                {
                    TradeSyncService matrixService = new TradeSyncService();
                    matrixService.IsForceUpdate = matrixViewModel.IsForceUpdate;
                    matrixService.FromDate = matrixViewModel.StartCreated;
                    matrixService.ToDate = matrixViewModel.EndCreated;
                    job = matrixService;
                }
            }
            else if (c.IsYouLiang)
            {
                DownMatrixOrder downMatrixOrder = new DownMatrixOrder(c);
                if (downMatrixOrder.ShowDialog() != true)
                {
                    return;
                }
                DownMatrixOrderViewModel matrixViewModel = downMatrixOrder.ViewModel;
                TradeSync.TradeSyncWorker youLiangWorker = new TradeSync.TradeSyncWorker();
                youLiangWorker.IsForceUpdate = matrixViewModel.IsForceUpdate;
                youLiangWorker.FromDate = matrixViewModel.StartCreated;
                youLiangWorker.ToDate = matrixViewModel.EndCreated;
                job = youLiangWorker;
            }
            else if (c.IsA1688)
            {
                DownA1688Order downA1688Order = new DownA1688Order(c);
                if (downA1688Order.ShowDialog() != true)
                {
                    return;
                }
                DownA1688OrderViewModel a1688ViewModel = downA1688Order.ViewModel;
                SellerOrderSyncJob sellerJob = new SellerOrderSyncJob();
                sellerJob.IsForceUpdate = a1688ViewModel.IsForceUpdate;
                sellerJob.FromDate = a1688ViewModel.StartCreated;
                sellerJob.ToDate = a1688ViewModel.EndCreated;
                sellerJob.SetTradeNos(a1688ViewModel.StatusList);
                // The dialog's selected shop is passed here. The common setup below
                // sets Login again, to c, after this call.
                sellerJob.Login = a1688ViewModel.ShoplistBinding.ShoplistSelectedItem;
                job = sellerJob;
            }
            else if (c.IsPDD)
            {
                DownPDDOrder downPDDOrder = new DownPDDOrder(c);
                if (downPDDOrder.ShowDialog() != true)
                {
                    return;
                }
                DownPDDOrderViewModel pddViewModel = downPDDOrder.ViewModel;
                PddTradeSyncWorker pddWorker = new PddTradeSyncWorker();
                pddWorker.FromDate = pddViewModel.StartCreated;
                pddWorker.ToDate = pddViewModel.EndCreated;
                pddWorker.OrderIds = pddViewModel.StatusList;
                // As in the 1688 branch, this dialog-selected Login is replaced with c by the
                // shared setup that follows.
                pddWorker.Login = pddViewModel.ShoplistBinding.ShoplistSelectedItem;
                job = pddWorker;
            }
            else if (c.IsYZ)
            {
                DownYZOrder downYZOrder = new DownYZOrder(c);
                if (downYZOrder.ShowDialog() != true)
                {
                    return;
                }
                DownYZOrderViewModel yzViewModel = downYZOrder.ViewModel;
                YouZanTradeSyncJob youZanJob = new YouZanTradeSyncJob();
                youZanJob.FromDate = yzViewModel.StartCreated;
                youZanJob.ToDate = yzViewModel.EndCreated;
                youZanJob.TradeIds = yzViewModel.StatusList;
                // Overwritten by the shared setup like the PDD branch; the YouZan attribute flag
                // is specific to this job.
                youZanJob.Login = yzViewModel.ShoplistBinding.ShoplistSelectedItem;
                youZanJob.AttrIsYzChecked = yzViewModel.AttrIsYzChecked;
                job = youZanJob;
            }
            else if (c.IsPinDuoDuo)
            {
                // Shops flagged this way get an information message naming the shop, and no
                // download.
                MessageBoxHelper.ShowMessage(string.Concat(GetResourceString(324736), c.ShopName, GetResourceString(324772)), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            else
            {
                // Any shop type not matched above ends here with a message that includes the raw
                // ShopType value.
                MessageBoxHelper.ShowMessage(string.Concat(GetResourceString(324796), c.ShopType, GetResourceString(324822)), GetResourceString(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // Guards the shared setup below against a branch that produced no job.
            if (job == null)
            {
                return;
            }
            // Every job is bound to c here, which overrides any Login set inside a branch; in the
            // Taobao branch c is already the dialog's shop.
            job.Login = c;
            // Handlers are attached before RunSync so that events raised during the run reach
            // them. Started, progress, completed and failed map to the four job events in this
            // order.
            job.LoginRaised += new Zenmetra.ViewModels.Delegates.TradeCallback(OnDownloadStarted);
            job.LoginCallback += new global::App.Callbacks.EntryHandler(OnDownloadProgress);
            job.ShopChanged += new Zenmetra.ViewModels.ShopDelegates.ShopChangeHandler(OnDownloadCompleted);
            job.TradeListRequested += new Zenmetra.ViewModels.OrderDelegates.OrderHandler(OnDownloadFailed);
            // An empty handler is attached to Changed, so the job's Changed event has a
            // subscriber.
            job.Changed += (sender, args) => { };
            job.RunSync();
            // The shop list window is shown after RunSync returns.
            Zenmetra.ShopList.ShowWin();
        }

        /// <summary>
        /// Marks the shop as downloading; DownloadOrders compares Status with this same resource
        /// value to refuse a second download.
        /// </summary>
        private void OnDownloadStarted(ShopLoginEventArgs c)
        {
            LoginInfo loginInfo = c.ShopInfo;
            loginInfo.DownloadStatus = c.DownloadStatus;
            loginInfo.Status = GetResourceString(285046);
        }

        /// <summary>
        /// Copies only the status text onto the shop; Status is left unchanged.
        /// </summary>
        private void OnDownloadProgress(ShopLoginEventArgs c)
        {
            LoginInfo loginInfo = c.ShopInfo;
            loginInfo.DownloadStatus = c.DownloadStatus;
        }

        /// <summary>
        /// Records the finish time on the shop, resets Status so the shop can download again,
        /// persists the time with UpdateByTime and posts a notice to the main window. The trade
        /// count refresh runs only when this shop is the one selected in the main window and an
        /// order page exists.
        /// </summary>
        private void OnDownloadCompleted(ShopLoginEventArgs c)
        {
            LoginInfo loginInfo = c.ShopInfo;
            loginInfo.DownloadStatus = c.DownloadStatus;
            loginInfo.LastDownloadTrade = DateTime.Now;
            // LastDownloadTrade is followed by an explicit property-changed call with that name.
            loginInfo.RaisePropertyChanged("LastDownloadTrade");
            loginInfo.Status = GetResourceString(83588);
            Zenmetra.BLL.Shop shop = new Zenmetra.BLL.Shop();
            shop.UpdateByTime(loginInfo);
            MainWindow.GetCurrentWindow().NoticeMsg(string.Format(GetResourceString(324828), loginInfo, c.DownloadStatus));
            global::App.Dashboard.MainWindowViewModel mainViewModel = MainWindow.GetCurrentViewModel();
            if (mainViewModel.ShopsBinding.ShoplistSelectedItem != loginInfo)
            {
                return;
            }
            if (OrderPageView.CurrentInstance == null)
            {
                return;
            }
            OrderPageView.CurrentInstance.ViewModel.RefreshTradeCount();
        }

        private void OnDownloadFailed(ShopLoginEventArgs c)
        {
            LoginInfo loginInfo = c.ShopInfo;
            loginInfo.DownloadStatus = c.DownloadStatus;
            // Each failure becomes an error row stamped with the local time, formatted using a
            // resource pattern.
            ErrorMessage errorMessage = new ErrorMessage();
            errorMessage.ErrorMsg = c.DownloadStatus;
            errorMessage.ShopIdent = loginInfo.ShopIdent;
            errorMessage.ShopTypeText = loginInfo.ShopTypeText;
            errorMessage.ErrTime = SyncSession.GetLocalNow().ToString(GetResourceString(20976));
            // The list is cleared only once it holds more than 20 entries. Example: a failure with
            // 20 rows gives 21, and the next one clears them and leaves 1, so the list never
            // exceeds 21.
            if (ErrorList.Count > 20)
            {
                ErrorList.Clear();
            }
            ErrorList.Insert(0, errorMessage);
            // Failure resets Status to the same value as success, which releases the download
            // guard in DownloadOrders.
            loginInfo.Status = GetResourceString(83588);
        }

        /// <summary>
        /// A null selection shows a message; otherwise the selected item is cast with as and passed
        /// to ShopDialogHelper.EditShop.
        /// </summary>
        private void EditShop(GridControl c)
        {
            if (c.SelectedItem == null)
            {
                MessageBoxHelper.ShowCaptionMessage(GetResourceString(323414), GetResourceString(732));
                return;
            }
            LoginInfo loginInfo = c.SelectedItem as LoginInfo;
            ShopDialogHelper.EditShop(loginInfo);
        }

        /// <summary>
        /// Soft-deletes the selected shop after a confirmation. One shop type cannot be deleted at
        /// all, and six types first need a successful remote account summary.
        /// </summary>
        private void DeleteShop(GridControl c)
        {
            if (!(c.SelectedItem is LoginInfo))
            {
                MessageBoxHelper.ShowCaptionMessage(GetResourceString(324848), GetResourceString(732));
                return;
            }
            LoginInfo loginInfo = c.SelectedItem as LoginInfo;
            // Compared case-insensitively, so a difference in letter case still blocks the
            // deletion.
            if (GetResourceString(261542).Equals(loginInfo.ShopType, StringComparison.OrdinalIgnoreCase))
            {
                MessageBoxHelper.ShowCaptionMessage(string.Format(GetResourceString(324872), loginInfo.ShopName), GetResourceString(732));
                return;
            }
            if (MessageBoxHelper.ShowMessage(GetResourceString(324908), GetResourceString(246902), MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
            {
                // On cancel, a property change is raised before returning, the same notification
                // that ends a successful delete.
                RaisePropertyChanged(GetResourceString(133910));
                return;
            }
            string shopType = loginInfo.ShopType;
            if (shopType == GetResourceString(199036) || shopType == GetResourceString(198966)
                || shopType == GetResourceString(199172) || shopType == GetResourceString(199098)
                || shopType == GetResourceString(152838) || shopType == GetResourceString(151764))
            {
                ApiResult<string> summary = ZenmetraApiService.GetAccountSummary(loginInfo.SessionId);
                // A failed summary stops the deletion and shows its code and message, unless that
                // message contains either of two resource texts, in which case the deletion goes
                // ahead.
                if (!summary.result && !summary.msg.Contains(GetResourceString(324988)) && !summary.msg.Contains(GetResourceString(325042)))
                {
                    MessageBoxHelper.ShowMessage(string.Format(GetResourceString(325104), summary.code, summary.msg));
                    return;
                }
                MessageBoxHelper.ShowMessage(string.Format(GetResourceString(325156), loginInfo.ShopName));
            }
            else if (shopType == GetResourceString(160048) || shopType == GetResourceString(150586))
            {
                MessageBoxHelper.ShowMessage(string.Format(GetResourceString(325156), loginInfo.ShopName));
            }
            Zenmetra.BLL.Shop shop = new Zenmetra.BLL.Shop();
            // One type uses VirtualDeleteForYl; every other type goes through VirtualDelete with
            // the shop id.
            if (shopType == GetResourceString(149688))
            {
                shop.VirtualDeleteForYl(loginInfo.ShopId);
            }
            else
            {
                shop.VirtualDelete(loginInfo.ShopId);
            }
            // The shop is removed from the shared loaded collection as well as the database, then
            // the main window's shop list is refreshed.
            ShopLoader.LoadShopCollection().RemoveOne(loginInfo);
            MainWindow.GetCurrentWindow().RefreshShopList();
            RaisePropertyChanged(GetResourceString(133910));
        }
    }
}
