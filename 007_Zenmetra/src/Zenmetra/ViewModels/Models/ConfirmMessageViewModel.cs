/*
 * Backs a confirmation dialog shown before printing, summarising the selected orders that already
 * have billing state and the orders in the full list that were not selected. Init must run first:
 * it stores the caller's selection and full list, counts the print numbers, and then fills
 * PrintedList and LostPrintList with lightweight copies of the matching trades. For type 0 it also
 * loads a print-count limit from config and collects the orders whose print record count has
 * reached that limit. The lost-print command adds every unselected trade to the caller's selection
 * and closes the dialog. The save command asks first if any order reached the limit.
 */
namespace Zenmetra.ViewModels.Models {
    using DevExpress.Mvvm;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using Zenmetra.Models;
    using Zenmetra.Utility;
    using PrintTools;
    using ConfigAccess;
    using Dialogs;
    
    public class ConfirmMessageViewModel : ZenmetraViewModel {
        private string msgOrder;

        /// <summary>
        /// Print-count limit settings read from the "ProPrintSet" config entry; only loaded when
        /// Init runs with type 0.
        /// </summary>
        private SetPrintRecordsModel printSet;

        private BLL.PrintRecords printRecords = new BLL.PrintRecords();

        private bool showConfirm;

		private int orderCount;
		private int printedCount;
		private int lostCount;
        private ObservableCollection<TradeInfo> printedList;
        private ObservableCollection<TradeInfo> lostPrintList;
        private bool lostPrintEnabled;
        private bool isShow;
        /// <summary>
        /// Copies of type 0 trades whose print record count is at or above printSet.Count; the save
        /// command uses its count in the prompt.
        /// </summary>
        private ObservableCollection<TradeInfo> newTrades;
        /// <summary>
        /// Trades in TradeList that are absent from SeltradeList, kept so the lost-print command
        /// can add the original objects to the selection.
        /// </summary>
        private List<TradeInfo> lostList;
        /// <summary>
        /// Holds the caller's list itself, so adding to it in LostPrintCommandExecute changes the
        /// caller's selection.
        /// </summary>
        private List<TradeInfo> seltradeList;
        private ObservableCollection<TradeInfo> tradeList;
        private bool isReGenerateOld;

        public DelegateCommand<Window> LostPrintCommand { get; set; }

        public ConfirmMessageViewModel() {
            this.PrintedList = new ObservableCollection<TradeInfo>();
            this.LostPrintList = new ObservableCollection<TradeInfo>();
            // The command receives the dialog window so it can set the result and close it.
            this.LostPrintCommand = new DelegateCommand<Window>(LostPrintCommandExecute);
        }

        /// <summary>
        /// Raises no change notification, so the value is only read correctly by code that checks
        /// it after Init.
        /// </summary>
        public bool ShowConfirm {
            get {
                return this.showConfirm;
            }
            set {
                this.showConfirm = value;
            }
        }

        public List<TradeInfo> SeltradeList {
            get {
                return this.seltradeList;
            }
            set {
                this.seltradeList = value;
            }
        }

        public ObservableCollection<TradeInfo> TradeList {
            get {
                return this.tradeList;
            }
            set {
                this.tradeList = value;
            }
        }

        public bool IsReGenerateOld {
            get {
                return this.isReGenerateOld;
            }

            set {
                this.isReGenerateOld = value;
            }
        }

        public string MsgOrder {
            get {
                return this.msgOrder;
            }

            set {
                if(this.msgOrder != value){
                    this.msgOrder = value;
                    this.RaisePropertyChanged(() => MsgOrder);
                }
            }
        }
        public int OrderCount {
            get {
                return this.orderCount;
            }

            set {
                if(this.orderCount != value){
                    this.orderCount = value;
                    this.RaisePropertyChanged("OrderCount");
                }
            }
        }

        public int PrintedCount {
            get {
                return this.printedCount;
            }

            set {
                if (this.printedCount != value) {
                    this.printedCount = value;
                    this.RaisePropertyChanged("PrintedCount");
                }
            }
        }

        public int LostCount {
            get {
                return this.lostCount;
            }

            set {
                if(this.lostCount != value){
                    this.lostCount = value;
                    this.RaisePropertyChanged("LostCount");
                }
            }
        }

        public ObservableCollection<TradeInfo> PrintedList {
            get {
                return this.printedList;
            }

            set {
                if(!Object.ReferenceEquals(this.printedList, value)){
                    this.printedList = value;
                    this.RaisePropertyChanged("PrintedList");
                }
            }
        }

        public ObservableCollection<TradeInfo> LostPrintList {
            get {
                return this.lostPrintList;
            }

            set {
                if(!Object.ReferenceEquals(this.lostPrintList, value)){
                    this.lostPrintList = value;
                    this.RaisePropertyChanged("LostPrintList");
                }
            }
        }

        public bool LostPrintEnabled {
            get {
                return this.lostPrintEnabled;
            }

            set {
                if (this.lostPrintEnabled != value) {
                    this.lostPrintEnabled = value;
                    this.RaisePropertyChanged("LostPrintEnabled");
                }
            }
        }

        public bool IsShow {
            get {
                return this.isShow;
            }
            set {
                if (this.isShow != value) {
                    this.isShow = value;
                    this.RaisePropertyChanged("IsShow");
                }
            }
        }

        /// <summary>
        /// Init adds to PrintedList and LostPrintList without clearing them, so each call on the
        /// same instance appends more rows. Type 1 and the other non-zero types select ship-billed
        /// trades, while type 0 selects billed trades and checks print limits.
        /// </summary>
        public void Init(List<TradeInfo> seltradeList, ObservableCollection<TradeInfo> tradeList, bool isReGenerateOld, int type) {
			this.SeltradeList = seltradeList;
            this.TradeList = tradeList;
            this.IsReGenerateOld = isReGenerateOld;
			if(type == 1){
				this.MsgOrder = "正在退款中的订单";
			}
			// Assigns the field directly, so no OrderCount change notification is raised here.
			this.orderCount = PrintCheckHelper.CountDistinctPrintNos(SeltradeList, IsReGenerateOld);
            initPrintList(type);
            initLostPrintList();
            // Writes the field directly, so bindings get no LostPrintEnabled notification.
            if(this.LostCount == 0){
                this.lostPrintEnabled = false;
            }
        }

        /// <summary>
        /// Each matched trade becomes a new TradeInfo holding only BuyerIdent and GoodsTitle, so
        /// edits to these rows never reach the original trades.
        /// </summary>
        private void initPrintList(int c) {
			
			List<TradeInfo> list = null;
            if (c != 0) {
                list = PrintCheckHelper.SelectShipBilledTrades(SeltradeList);
            } else {
                list = PrintCheckHelper.SelectBilledTrades(SeltradeList);
                newTrades = new ObservableCollection<TradeInfo>();
                // If the config entry is missing or empty, a default limit of Count 1 with IsOpen
                // true is created and saved back, so later runs read it from config.
                string configSetStr = AppConfigHelper.ReadConfigValue("ProPrintSet");
                if (string.IsNullOrEmpty(configSetStr)) {
                    printSet = new SetPrintRecordsModel();
                    printSet.Count = 1;
                    printSet.IsOpen = true;
                    string printStr = Newtonsoft.Json.JsonConvert.SerializeObject(printSet);
                    AppConfigHelper.SaveConfig("ProPrintSet", printStr);
                } else {
                    printSet = JsonConvert.DeserializeObject<SetPrintRecordsModel>(configSetStr);
                }
            }
            // With no matching trades the method returns before PrintedCount, ShowConfirm and
            // IsShow are touched, so they keep their earlier values.
            if (list == null || list.Count <= 0) {
                return;
            }
            this.PrintedCount = list.Count;
            this.ShowConfirm = true;
            // IsShow starts false and is only set true inside the loop for type 0, so it ends true
            // only for type 0 with at least one trade.
            this.IsShow = false;
            foreach (var item in list) {
                TradeInfo trade = new TradeInfo();
                trade.BuyerIdent = item.BuyerIdent;
                trade.GoodsTitle = item.GoodsTitle;
                // Looks up the print records by trade number; a null result counts as zero records
                // in the steps below.
                List<PrintRecordsInfo> printRList = printRecords.GetModelByTradeNo(item.TradeNo);
                if (c == 0) {
                    this.IsShow = true;
                    trade.Memo1 = printRList != null ? printRList.Count.ToString() : "0";
                    // Example with Count 1 and IsOpen true: a trade with 2 records gets Memo1 "2"
                    // and is added to newTrades, while a trade with no records gets "0" and is not
                    // added.
                    if (printSet != null && printSet.IsOpen && (printRList != null ? printRList.Count : 0) >= printSet.Count) {
                        newTrades.Add(trade);
                    }
                }
                trade.IsErro = false;
                PrintedList.Add(trade);
            }
        }

        /// <summary>
        /// Fills the second list in the same way as the first, but with only name and title copies
        /// and no print record lookup.
        /// </summary>
        private void initLostPrintList() {
            lostList = PrintCheckHelper.GetUnselectedTrades(SeltradeList, TradeList);
            if(lostList == null || lostList.Count <= 0){
                return;
            }
            // LostCount is only set when there is at least one unselected trade, so Init's check
            // for zero depends on its earlier value.
            this.LostCount = lostList.Count;
            this.ShowConfirm = true;
            foreach(var item in lostList){
                TradeInfo trade = new TradeInfo();
                trade.BuyerIdent = item.BuyerIdent;
                trade.GoodsTitle = item.GoodsTitle;
                trade.IsErro = false;
                LostPrintList.Add(trade);
            }
        }

        /// <summary>
        /// Marks each original unselected trade as selected and appends it to SeltradeList, then
        /// closes with a true result so the caller prints the widened selection.
        /// </summary>
        private void LostPrintCommandExecute(Window win) {
            foreach(var item in lostList){
                item.IsSelected = true;
                SeltradeList.Add(item);
            }
            // Setting DialogResult on a window shown modally also closes it, so the Close call
            // follows as a second step.
            win.DialogResult = true;
            win.Close();
        }

        /// <summary>
        /// Confirms the dialog with a true result unless the reprint prompt is answered No or
        /// throws, and in those cases sets the result to false instead.
        /// </summary>
        protected override void SaveCommandExecute(Window win) {
            try {
                // The reprint prompt is shown when at least one order has reached the limit.
                // printSet and newTrades are only set when Init ran with type 0, so other types
                // never prompt.
                if (printSet != null && newTrades != null && printSet.IsOpen && newTrades.Count > 0) {
                    // The message fills in how many orders reached the limit and the limit value
                    // itself.
                    string str = string.Format("已有{0}个订单的打印次数达到{1}次，是否继续？", newTrades.Count, printSet.Count);
                    if (MessageBoxHelper.ShowMessage(str, "提示", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) {
                        win.DialogResult = false;
                        return;
                    }
                }
            } catch (Exception) {
                // Any failure while checking or prompting is treated like a No answer.
                win.DialogResult = false;
                return;
            }
            win.DialogResult = true;
            win.Close();
        }
    }
}
