/*
 * Loads trade-history rows for a date range and folds them into one BuyerRecord per buyer ID, with
 * order count, money and goods totals and first and last pay times. The search command, the
 * date-preset command and LoadDefaultRange all end in Search, which replaces AnalyseBuyerList with
 * a new collection so bindings see one change. FromDate and ToDate are the shared state that every
 * search reads.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Data;

namespace TradeAnalysis
{
  /// <summary>
  /// Screen model that loads the history trades of a date range and folds them into one
  /// BuyerRecord per buyer ID.
  /// </summary>
  internal  class BuyerAnalysisViewModel : Zenmetra.ViewModels.ZenmetraViewModel
    {
        private int topCount;

        /// <summary>
        /// The shopId argument is stored in topCount and later passed as the first argument of
        /// GetTradeHistroyDataTable.
        /// </summary>
        public BuyerAnalysisViewModel(int shopId)
        {
            topCount = shopId;
            SearchCommand = new DelegateCommand(ExecuteSearch);
            DateChangeCommand = new DelegateCommand<Zenmetra.ViewModels.DateType>(DateChange);
        }

        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand<Zenmetra.ViewModels.DateType> DateChangeCommand { get; set; }
        private DateTime fromDate;

        public DateTime FromDate
        {
            get { return fromDate; }
            set { if (fromDate != value) { fromDate = value; RaisePropertyChanged("FromDate"); } }
        }
        private DateTime toDate;

        public DateTime ToDate
        {
            get { return toDate; }
            set { if (toDate != value) { toDate = value; RaisePropertyChanged("ToDate"); } }
        }
        private System.Collections.ObjectModel.ObservableCollection<BuyerRecord> analyseBuyerList;

        public System.Collections.ObjectModel.ObservableCollection<BuyerRecord> AnalyseBuyerList
        {
            get { return analyseBuyerList; }
            set { if (analyseBuyerList != value) { analyseBuyerList = value; RaisePropertyChanged("AnalyseBuyerList"); } }
        }
        /// <summary>
        /// At construction both dates are DateTime.MinValue, so FromDate &gt;= ToDate and the range
        /// resets to one month back through today before searching.
        /// </summary>
        public void LoadDefaultRange()
        {
            var fDate = FromDate;
            if (fDate.CompareTo(ToDate) >= 0)
            {
                FromDate = DateTime.Today.AddMonths(-1);
                ToDate = DateTime.Today;
            }
            Search();
        }

        private void Search()
        {
            string strSql;
            Zenmetra.BLL.TradeHistory bll = new Zenmetra.BLL.TradeHistory();
            // The upper bound is the day after ToDate at midnight, and it is exclusive, so all of
            // ToDate's day is included: a ToDate of the 4th gives CreateTime < the 5th 00:00:00.
            DataTable dt = bll.GetTradeHistroyDataTable(topCount, strSql = string.Format("CreateTime >= '{0}' AND CreateTime < '{1}'", FromDate.Date.ToString("yyyy-MM-dd 00:00:00"), ToDate.Date.AddDays(1).ToString("yyyy-MM-dd 00:00:00")));

            // Keyed by buyer ID, so repeated rows for one buyer add into the same record.
            Dictionary<string, BuyerRecord> dicAccount = new Dictionary<string, BuyerRecord>();

            foreach (DataRow row in dt.Rows)
            {
                BuyerRecord analyseBuyer;
                DateTime payDate;
                // Rows with no BuyerIdent are grouped together under the empty string and become a
                // single record.
                string mark = row["BuyerIdent"] != DBNull.Value ? row["BuyerIdent"].ToString() : "";

                if (!dicAccount.ContainsKey(mark))
                {
                    analyseBuyer = new BuyerRecord();
                    analyseBuyer.Account = mark;
                    dicAccount.Add(mark, analyseBuyer);
                }
                analyseBuyer = dicAccount[mark];
                analyseBuyer.TradeOrders++;
                // Null TotalCash or GoodsAmount adds zero but still counts as an order.
                analyseBuyer.TradeMoney += row["TotalCash"] == DBNull.Value ? 0 : Convert.ToDouble(row["TotalCash"]);
                analyseBuyer.TradeCount += row["GoodsAmount"] == DBNull.Value ? 0 : Convert.ToInt32(row["GoodsAmount"]);
                // A missing PayTime becomes DateTime.MinValue, which the checks below treat as "no
                // date".
                payDate = row["PayTime"] != DBNull.Value ? Convert.ToDateTime(row["PayTime"]) : DateTime.MinValue;
                // An unset FirstBuyTime takes any payDate, even MinValue, so a later dated row can
                // still replace it; otherwise only an earlier real date replaces it.
                if (analyseBuyer.FirstBuyTime == DateTime.MinValue || (payDate != DateTime.MinValue && analyseBuyer.FirstBuyTime.CompareTo(payDate) > 0))
                {
                    analyseBuyer.FirstBuyTime = payDate;
                }
                // Keeps the latest pay time; a MinValue payDate never wins once a real date is
                // stored.
                if (analyseBuyer.LastBuyTime == DateTime.MinValue || analyseBuyer.LastBuyTime.CompareTo(payDate) < 0)
                {
                    analyseBuyer.LastBuyTime = payDate;
                }
            }
            List<BuyerRecord> lstData = new List<BuyerRecord>();


            foreach (BuyerRecord item in dicAccount.Values)
            {
                // Rounding happens once, after all rows are summed, so per-row rounding errors do
                // not build up.
                item.TradeMoney = Math.Round(item.TradeMoney, 2);
                lstData.Add(item);
            }


            AnalyseBuyerList = new System.Collections.ObjectModel.ObservableCollection<BuyerRecord>(lstData);
        }

        private void ExecuteSearch()
        {
            // The search runs when FromDate's date is no later than the day after ToDate;
            // otherwise only a message is shown and the list is left as it was.
            if (FromDate.Date.CompareTo(ToDate.AddDays(1).Date) <= 0)
            {
                Search();
            }
            else
            {
                Dialogs.MessageBoxHelper.ShowMessage("Invalid date range.");
            }
        }

        private void DateChange(Zenmetra.ViewModels.DateType param)
        {
            switch (param)
            {
                case Zenmetra.ViewModels.DateType.Week:
                    FromDate = System.DateTime.Today.AddDays(-7);
                    ToDate = System.DateTime.Today;
                    break;
                case Zenmetra.ViewModels.DateType.Month:
                    FromDate = System.DateTime.Today.AddMonths(-1);
                    ToDate = System.DateTime.Today;
                    break;
                // The range runs from the first of the current month through today.
                case Zenmetra.ViewModels.DateType.ThisMonth:
                    int year = DateTime.Today.Year;
                    DateTime d = DateTime.Today;
                    FromDate = new DateTime(year, d.Month, 1);
                    ToDate = System.DateTime.Today;
                    break;
                case Zenmetra.ViewModels.DateType.LastMonth:
                    // From the first day of the previous month through its last day, found as one
                    // month on minus one day.
                    d = System.DateTime.Today.AddMonths(-1);
                    FromDate = new DateTime(d.Year, d.Month, 1);
                    ToDate = FromDate.AddMonths(1).AddDays(-1);
                    break;
            }
            // Runs for every DateType, including values with no case, which keep the current
            // range.
            Search();
        }

        /// <summary>
        /// Holds one buyer's totals; it is filled only by Search.
        /// </summary>
        public class BuyerRecord
        {
            public string Account { get; set; }

            /// <summary>
            /// Declared double although Search adds Int32 goods amounts to it.
            /// </summary>
            public double TradeCount { get; set; }

            public double TradeMoney { get; set; }

            public int TradeOrders { get; set; }

            public DateTime FirstBuyTime { get; set; }

            public DateTime LastBuyTime { get; set; }

            public BuyerRecord() {
                this.Account = "";

                // MinValue marks a time that is not set yet, and Search checks for it.
                this.FirstBuyTime = DateTime.MinValue;

                this.LastBuyTime = DateTime.MinValue;
            }
        }
    }
}
