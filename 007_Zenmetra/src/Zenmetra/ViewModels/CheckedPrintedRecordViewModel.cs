/*
 * Looks up print records for one TradeNo within a date range and fills one of two observable
 * result collections. CheckedCommand runs DLYTyprQuery, which uses SelectedIndex to choose demo1
 * or demo2. Both fetch through the shared PrintRecords service, keep rows inside FromDate..ToDate
 * with the fixed BillType, sort them newest first and fill each row's "Old" field from the
 * next-newer row. demo1 then filters on courier name into PrintRecordsInfoItem, and demo2 filters
 * on receiver address into PrintRecordsInfoItem1. The selected choice decides both which field is
 * filtered and how the result is trimmed afterwards.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using Dialogs;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels {
    public class CheckedPrintedRecordViewModel : ZenmetraViewModel {
        /// <summary>
        /// Logger named after this class. Query failures are logged at Fatal level with the full
        /// exception.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Created in the constructor and shared by both queries. Each run calls GetModelByTradeNo
        /// again, so nothing is cached between runs.
        /// </summary>
        private PrintRecords _printRecordsService = null;
        private String[] _DlyTypes;
        /// <summary>
        /// Built once, on first read. Entry 0 is the default DlySelectItem, and demo1 compares the
        /// selection against the same literal text, so editing that entry here means editing the
        /// comparison in demo1 too.
        /// </summary>
        public String[] DlyTypes {
            get {
                if (_DlyTypes == null) {
                    _DlyTypes = new string[] { "百世快递", "快捷快递" };
                }
                return _DlyTypes;
            }
        }

        private String _ReceiverAddress;
        /// <summary>
        /// Prefix that demo2 matches against either ReceiverAddress or OldReceiverAddress; null or
        /// empty turns filtering off. Like the other setters here, it raises PropertyChanged only
        /// when the value actually changes.
        /// </summary>
        public String ReceiverAddress {
            get { return _ReceiverAddress; }
            set {
                if (_ReceiverAddress != value) {
                    _ReceiverAddress = value;
                    this.RaisePropertyChanged("ReceiverAddress");
                }
            }
        }

        private String _ReceiverAddressesSelectItem;
        public String ReceiverAddressesSelectItem {
            get { return _ReceiverAddressesSelectItem; }
            set {
                if (_ReceiverAddressesSelectItem != value) {
                    _ReceiverAddressesSelectItem = value;
                    this.RaisePropertyChanged("ReceiverAddressesSelectItem");
                }
            }
        }
        private String[] _ReceiverAddresses;
        /// <summary>
        /// The backing field is never assigned in this class, so each read returns a new two-entry
        /// array. Entry 0 is the default selection and is the literal demo2 compares against to
        /// pick the current-address filter.
        /// </summary>
        public String[] ReceiverAddresses {
            get {
                String[] addresses = _ReceiverAddresses;
                if (addresses == null) {
                    addresses = new string[2];
                    addresses[0] = "收件人地址";
                    addresses[1] = "原收件人地址";
                }
                return addresses;
            }
        }
        private String _DlyName;
        /// <summary>
        /// Courier-name prefix for demo1; null or empty means no name filter.
        /// </summary>
        public String DlyName {
            get { return _DlyName; }
            set {
                if (_DlyName != value) {
                    _DlyName = value;
                    this.RaisePropertyChanged("DlyName");
                }
            }
        }
        private String _TradeNo;
        /// <summary>
        /// Required by both queries. When it is null or empty they show a message and return
        /// without touching the result collections.
        /// </summary>
        public String TradeNo {
            get { return _TradeNo; }
            set {
                if (_TradeNo != value) {
                    _TradeNo = value;
                    this.RaisePropertyChanged("TradeNo");
                }
            }
        }
        private String _DlySelectItem;
        /// <summary>
        /// Holds the chosen DlyTypes entry. demo1 treats a match with entry 0 as one mode and any
        /// other value as the other.
        /// </summary>
        public String DlySelectItem {
            get { return _DlySelectItem; }
            set {
                if (_DlySelectItem != value) {
                    _DlySelectItem = value;
                    this.RaisePropertyChanged("DlySelectItem");
                }
            }
        }
        private DateTime _FromDate;
        /// <summary>
        /// Inclusive lower bound, checked against each record's CreateTime before sorting.
        /// </summary>
        public DateTime FromDate {
            get { return _FromDate; }
            set {
                if (_FromDate != value) {
                    _FromDate = value;
                    this.RaisePropertyChanged("FromDate");
                }
            }
        }

        private DateTime _ToDate;
        public DateTime ToDate {
            get { return _ToDate; }
            set {
                if (_ToDate != value) {
                    _ToDate = value;
                    this.RaisePropertyChanged("ToDate");
                }
            }
        }
        //设置结果集1
        private ObservableCollection<PrintRecordsInfo> _PrintRecordsInfoItem1 = null;
        /// <summary>
        /// Filled by demo2 with the receiver-address results and cleared at the start of each of
        /// its runs.
        /// </summary>
        public ObservableCollection<PrintRecordsInfo> PrintRecordsInfoItem1 {
            get {
                return _PrintRecordsInfoItem1;
            }
            set {
                if (_PrintRecordsInfoItem1 != value) {
                    _PrintRecordsInfoItem1 = value;
                    this.RaisePropertyChanged("PrintRecordsInfoItem1");
                }
            }
        }
        private ObservableCollection<PrintRecordsInfo> _PrintRecordsInfoItem = null;
        /// <summary>
        /// Filled by demo1 with the courier-name results and cleared at the start of each of its
        /// runs.
        /// </summary>
        public ObservableCollection<PrintRecordsInfo> PrintRecordsInfoItem {
            get {
                return _PrintRecordsInfoItem;
            }
            set {
                if (_PrintRecordsInfoItem != value) {
                    _PrintRecordsInfoItem = value;
                    this.RaisePropertyChanged("PrintRecordsInfoItem");
                }
            }
        }
        private LoginInfo LoginInfo;
        private String _Title;
        public String Title {
            get { return _Title; }
            set {
                if (_Title != value) {
                    _Title = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }
        private int _SelectedIndex = 0;
        /// <summary>
        /// Chooses the query that CheckedCommand runs: 0 runs demo1, and any other value runs
        /// demo2.
        /// </summary>
        public int SelectedIndex {
            get { return _SelectedIndex; }
            set {
                if (_SelectedIndex != value) {
                    _SelectedIndex = value;
                    this.RaisePropertyChanged("SelectedIndex");
                }
            }
        }
        public DelegateCommand CheckedCommand { get; set; }

        /// <summary>
        /// The range starts as today; the two choices start on their first entries.
        /// </summary>
        public CheckedPrintedRecordViewModel(LoginInfo loginInfo) {
            LoginInfo = loginInfo;
            _printRecordsService = new PrintRecords();
            PrintRecordsInfoItem = new ObservableCollection<PrintRecordsInfo>();
            PrintRecordsInfoItem1 = new ObservableCollection<PrintRecordsInfo>();
            FromDate = DateTime.Today;
            // ToDate is the moment of construction rather than the end of the day. Records created
            // after the view model is built stay outside the range until ToDate is moved.
            ToDate = DateTime.Now;
            DlySelectItem = DlyTypes[0];
            ReceiverAddressesSelectItem = ReceiverAddresses[0];
            // One handler serves both modes, because DLYTyprQuery reads SelectedIndex each time it
            // runs.
            CheckedCommand = new DelegateCommand(DLYTyprQuery);
        }





        private void demo1() {
            if (string.IsNullOrEmpty(TradeNo)) {
                MessageBoxHelper.ShowMessage("快递单号为空");
                return;
            }
            try {
                // The Where is deferred, so the date and BillType checks run when the list is
                // built below.
                var demo = _printRecordsService.GetModelByTradeNo(TradeNo).Where(q => q.CreateTime >= FromDate && q.CreateTime <= ToDate && q.BillType.Equals("打单"));


                IEnumerable<PrintRecordsInfo> recordsInfo = demo.OrderByDescending(q => q.CreateTime);
                // The collection is cleared before the list is built, so an exception from here on
                // leaves the grid with whatever rows were added before it was thrown.
                PrintRecordsInfoItem.Clear();
                var ItemsSource = recordsInfo.ToList();
                // Sets each row's OldDlyCorp to the DlyCorp of the row before it in newest-first
                // order. Row 0 has no predecessor and copies its own value. Example: rows A(X),
                // B(Y), C(Z) get OldDlyCorp X, X, Y. This changes the record objects returned by
                // the service.
                for (int i = 0; i < ItemsSource.Count; i++) {
                    int j = i - 1;
                    if (j < 0) { j = 0; }
                    ItemsSource[i].OldDlyCorp = ItemsSource[j].DlyCorp;
                }

                // With the first DlyTypes entry selected, the prefix is matched against each row's
                // own DlyCorp; otherwise it is matched against OldDlyCorp, the next-newer row's
                // courier.
                if (!string.IsNullOrEmpty(DlyName)) {
                    if ("百世快递".Equals(DlySelectItem)) {
                        recordsInfo = ItemsSource.Where(q => q.DlyCorp.StartsWith(DlyName));
                    } else {
                        recordsInfo = ItemsSource.Where(q => q.OldDlyCorp.StartsWith(DlyName));
                    }
                } else {
                    recordsInfo = ItemsSource;
                }
                foreach (var item in recordsInfo) {
                    PrintRecordsInfoItem.Add(item);
                }
                // Trimming applies only when more than one row matched. Under the first DlyTypes
                // entry the newest row is dropped; under any other choice only the newest row is
                // kept. Example: three matches leave two rows in the first case and one in the
                // second.
                if (PrintRecordsInfoItem.Count() > 1) {
                    if ("百世快递".Equals(DlySelectItem)) {
                        PrintRecordsInfoItem.RemoveAt(0);
                    } else {
                        for (int i = PrintRecordsInfoItem.Count() - 1; i >= 1; i--) {
                            PrintRecordsInfoItem.RemoveAt(i);
                        }
                    }
                }
            } catch (Exception ex) {
                // Any failure in fetching, filtering or filling ends here. The user sees a generic
                // message, and the exception goes to the log.
                MessageBoxHelper.ShowMessage("查询异常");
                logger.FatalFormat("CheckPrinted:{0}", ex);
            }
        }

        private void demo2() {
            if (string.IsNullOrEmpty(TradeNo)) {
                MessageBoxHelper.ShowMessage("快递单号为空");
                return;
            }
            try {
                var demo = _printRecordsService.GetModelByTradeNo(TradeNo).Where(q => q.CreateTime >= FromDate && q.CreateTime <= ToDate && q.BillType.Equals("打单"));

                IEnumerable<PrintRecordsInfo> recordsInfo = demo.OrderByDescending(q => q.CreateTime);
                PrintRecordsInfoItem1.Clear();
                var ItemsSource = recordsInfo.ToList();
                // Same pairing as demo1, but for addresses. Each row's OldReceiverAddress takes
                // the ReceiverAddress of the next-newer row, and the newest row copies its own.
                for (int i = 0; i < ItemsSource.Count; i++) {
                    int j = i - 1;
                    if (j < 0) { j = 0; }
                    ItemsSource[i].OldReceiverAddress = ItemsSource[j].ReceiverAddress;
                }

                // The selection is compared with the literal that is ReceiverAddresses[0]. That
                // choice matches the prefix against the row's own address; any other choice
                // matches it against OldReceiverAddress.
                if (!string.IsNullOrEmpty(ReceiverAddress)) {
                    if (ReceiverAddressesSelectItem == "收件人地址") {
                        recordsInfo = ItemsSource.Where(q => q.ReceiverAddress.StartsWith(ReceiverAddress));
                    } else {
                        recordsInfo = ItemsSource.Where(q => q.OldReceiverAddress.StartsWith(ReceiverAddress));
                    }
                } else {
                    recordsInfo = ItemsSource;
                }
                foreach (var item in recordsInfo) {
                    PrintRecordsInfoItem1.Add(item);
                }
                // Same trimming rule as demo1. With ReceiverAddresses[0] selected the newest row
                // is removed; otherwise every row but the newest is removed. Zero or one row is
                // left untouched.
                if (PrintRecordsInfoItem1.Count() > 1) {
                    if (ReceiverAddressesSelectItem == "收件人地址") {
                        PrintRecordsInfoItem1.RemoveAt(0);
                    } else {
                        for (int i = PrintRecordsInfoItem1.Count() - 1; i >= 1; i--) {
                            PrintRecordsInfoItem1.RemoveAt(i);
                        }
                    }
                }
            } catch (Exception ex) {
                MessageBoxHelper.ShowMessage("查询异常");
                logger.FatalFormat("CheckPrinted:{0}", ex);
            }
        }

        /// <summary>
        /// Entry point for CheckedCommand. It runs exactly one of the two queries, so only one
        /// result collection changes per run.
        /// </summary>
        private void DLYTyprQuery() {
            if (SelectedIndex == 0) {
                demo1();
            } else {
                demo2();
            }
        }
    }
}
