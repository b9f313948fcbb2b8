/*
 * Backs a window for looking up trades by trade number, exposing bindable properties whose setters
 * raise change notifications only when the value actually changes. The constructor fills the shop
 * list with shops flagged IsTaoBao and binds four DelegateCommands to handler methods. It also
 * wires a BackgroundWorker's DoWork, ProgressChanged and RunWorkerCompleted events so a
 * long-running load can report progress back to the view. Closing the window is routed to
 * RaiseCompletedEvent. The download-search command closes this window before opening another
 * dialog modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Top.Api.Response;
using System.ComponentModel;
using Zenmetra.BLL;
using Zenmetra.Utility;
using Top.Api.Domain;
using Zenmetra.Models;
using DevExpress.Mvvm;
using System.Windows.Controls;
using Zenmetra.Common.Models;
using Top.Api;
using Zenmetra.Views;
using System.Collections.ObjectModel;

namespace Zenmetra.ViewModels
{
    public partial class SearchTradeForTradeNoViewModel : ZenmetraViewModel
    {      
        public event HandledEventHandler Complate;
        private BackgroundWorker backgroundWorker = null;
        /// <summary>
        /// Created lazily on first read; the constructor reads it first, so that instance receives
        /// the handlers. Assigning a new worker later replaces it with one that has none of the
        /// constructor's handlers and no WorkerReportsProgress setting.
        /// </summary>
        public BackgroundWorker BackgroundWorker1
        {
            get {
                return backgroundWorker ?? (backgroundWorker = new BackgroundWorker());
            }
            set{
                backgroundWorker = value;
            }
        }
        private bool isEnabledState = true;
        public bool IsEnabled
        {
            get { return isEnabledState; }
            set
            {
                // Returning early on an unchanged value avoids redundant PropertyChanged events
                // and binding refreshes; the other setters follow the same pattern.
                if (isEnabledState == value)
                {
                    return;
                }
                isEnabledState = value;
                RaisePropertyChanged("IsEnabled");
            }
        }
        private string infoText = "";
        public string InfoText
        {
            get { return infoText; }
            set
            {
                // String inequality compares contents, so assigning an equal string from a
                // different instance raises no notification.
                if (infoText != value)
                {
                    infoText = value;
                    RaisePropertyChanged("InfoText");
                }
            }
        }
        /// <summary>
        /// The logger is keyed by the declaring type, found through reflection on the current
        /// method, so log output is attributed to this view model.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private int downloadTypeIndex = 0;
        public int DownLoadTradeTypeIndex
        {
            get { return downloadTypeIndex; }
            set
            {
                if (downloadTypeIndex == value)
                {
                    return;
                }
                downloadTypeIndex = value;
                RaisePropertyChanged("DownLoadTradeTypeIndex");
            }
        }
        
    
        private LoginInfo selectedShopItem;
        public LoginInfo SelectShopItem
        {
            get { return selectedShopItem; }
            set
            {
                // For a class, == compares references unless the type overloads it, so selecting a
                // different LoginInfo object with the same data still notifies.
                if (selectedShopItem == value)
                {
                    return;
                }
                selectedShopItem = value;
                RaisePropertyChanged("SelectShopItem");
            }
        }
        private ObservableCollection<LoginInfo> shopInfoList;
        public ObservableCollection<LoginInfo> ShopInfos
        {
            get { return shopInfoList; }
            set
            {
                if (shopInfoList == value)
                {
                    return;
                }
                shopInfoList = value;
                RaisePropertyChanged("ShopInfos");
            }
        }

        /// <summary>
        /// Each view model instance gets its own Trade and Order objects, which are not shared
        /// between windows.
        /// </summary>
        private Zenmetra.BLL.Trade currentTrade = new Zenmetra.BLL.Trade();
        private Zenmetra.BLL.Order currentOrder = new Zenmetra.BLL.Order();

        private int pageOffset = 0;
        private int currentPage = 0;
        public List<TradeFullinfoGetResponse> _tradeFullinfoGetResponses;
        private DateTime searchStartTime;
        private SearchTradeForTradeNo searchTradeNoQuery;
        private List<Top.Api.Domain.Area> areas = new List<Top.Api.Domain.Area>();      

        private string typeText;
        private Dictionary<string, string> pageCache = new Dictionary<string, string>();
        private string msgBrush;
        private string textValue;
        private string textInfo;
        private int pageValue;
        protected bool filter_order_taker;
        protected string order_taker_prefix;
        protected string order_taker_suffix;
        private string[] selectedItems;
        private int pageNo = 0;
        private TextBox message;
        private int maximumValue;

        public string TypeText
        {
            get { return typeText; }
            set
            {
                if (typeText == value)
                {
                    return;
                }
                typeText = value;
                RaisePropertyChanged("TypeText");
            }
        }

        public int PValue
        {
            get { return pageValue; }
            set
            {
                if (pageValue == value)
                {

                    return;
                }
                pageValue = value;
                RaisePropertyChanged("PValue");
            }
        }
        public string MsgBrush
        {
            get { return msgBrush; }
            set
            {
                if (msgBrush == value)
                {
                    return;
                }
                msgBrush = value;
                RaisePropertyChanged("MsgBrush");
            }
        }

        public string Text
        {
            get { return textValue; }
            set
            {
                if (textValue == value)
                {
                    return;
                }
                textValue = value;
                RaisePropertyChanged("Text");
            }
        }

        public string TextInfo
        {
            get { return textInfo; }
            set
            {
                if (textInfo == value)
                {
                    return ;
                }
                textInfo = value;
                RaisePropertyChanged("TextInfo");
            }

        }

        public int Maximum
        {
            get { return maximumValue; }
            set
            {
                if (maximumValue == value)
                {
                    return;
                }
                maximumValue = value;
                RaisePropertyChanged("Maximum");
            }
        }
        /// <summary>
        /// The window is passed in so its message TextBox can be held and its Closed event
        /// observed; SelectShopItem starts null until the view sets it.
        /// </summary>
        public SearchTradeForTradeNoViewModel(SearchTradeForTradeNo window)
        {
            searchTradeNoQuery = window;
            message = window.message;
            // Only shops whose IsTaoBao is true are offered; if none qualify, the collection is
            // empty but not null.
            ShopInfos = new ObservableCollection<LoginInfo>(LoginSupport.ShopLoader.LoadShopCollection().List.Where(shop => shop.IsTaoBao));
            DownloadTradeCommand = new DelegateCommand(RunTradeSearch);
            DownLoadTradeTypeChangedCommand = new DelegateCommand(RefreshTradeTypeState);
            ImportTradeNoCommand = new DelegateCommand(PickFileIntoTextInfo);
            DownloadSearchTradeCommand = new DelegateCommand(OpenDownTBOrderDialog);
            // BackgroundWorker throws InvalidOperationException from ReportProgress unless this
            // flag is true, so it is set before any work can start.
            BackgroundWorker1.WorkerReportsProgress = true;
            // Handlers are attached once here. When the worker is started from the UI thread,
            // ProgressChanged and RunWorkerCompleted are raised back on that thread, so they can
            // update bound properties.
            BackgroundWorker1.DoWork += DoWorkLoadOrders;
            BackgroundWorker1.ProgressChanged += OnWorkerProgressChanged;
            BackgroundWorker1.RunWorkerCompleted += OnWorkerCompleted;
            // Closing the window calls RaiseCompletedEvent, including the close that
            // OpenDownTBOrderDialog triggers.
            window.Closed += RaiseCompletedEvent;
            // Runs last so the trade-type state is computed from the initial index 0 after the
            // commands and shop list already exist.
            RefreshTradeTypeState();
        }

        public DelegateCommand DownloadTradeCommand { get; set; }
        public DelegateCommand DownLoadTradeTypeChangedCommand { get; set; }
        public DelegateCommand ImportTradeNoCommand { get; set; }
        public DelegateCommand DownloadSearchTradeCommand { get; set; }

        /// <summary>
        /// The selected shop is read before this window closes and is passed to the new dialog,
        /// which may receive null if no shop was chosen.
        /// </summary>
        private void OpenDownTBOrderDialog()
        {
            var d = new DownTBOrder(SelectShopItem);
            // Closing first raises Closed and RaiseCompletedEvent before the modal dialog appears.
            // ShowDialog then blocks this method until the new dialog is dismissed.
            searchTradeNoQuery.Close();
            d.ShowDialog();         
        }

    }
}
