/*
 * Builds a per-area summary of trade history for a chosen date range and exposes it to the view.
 * The range is set directly through FromDate and ToDate, by a preset chosen through
 * DateChangeCommand, or by Init's default. Init, SearchCommand and every preset choice end in
 * Analyse. Analyse queries TradeHistory with a CreateTime filter, groups the returned rows by
 * ReceiverState into AreaInfo totals, and replaces AnalyseList so bound controls refresh.
 */
using Zenmetra.BLL;
using Zenmetra.ViewModels;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Zenmetra.Common
{
    class AnalyseViewModel : ZenmetraViewModel
    {
        private object _searchKey = null;
        /// <summary>
        /// The constructor overwrites this value with its argument, and Analyse passes it unchanged
        /// as the first argument of the trade-history query.
        /// </summary>
        private int _dateType = 2;
        private DateTime _fromDate = DateTime.Now;
        private DateTime _toDate = DateTime.Now;
        private ObservableCollection<AreaInfo> _analyseList;
        public DelegateCommand SearchCommand { get; set; }
        public DelegateCommand<DateType> DateChangeCommand { get; set; }
        public AnalyseViewModel(int shopId)
        {
            _dateType = shopId;
            DateChangeCommand = new DelegateCommand<DateType>(DateChange);
            SearchCommand = new DelegateCommand(Search);
        }
 public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                if (_fromDate != value)
                {
                    _fromDate = value;
                    this.RaisePropertyChanged("FromDate");
                }
            }
        }
        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    this.RaisePropertyChanged("ToDate");
                }
            }
        }
        public ObservableCollection<AreaInfo> AnalyseList
        {
            get { return _analyseList; }
            set
            {
                if (_analyseList != value)
                {
                    _analyseList = value;
                    base.RaisePropertyChanged("AnalyseList");
                }
            }
        }
        public void Init()
        {
            // A range whose start is not before its end is replaced by the month up to today
            // before the first analysis runs.
            if (FromDate.CompareTo(ToDate) >= 0)
            {
                FromDate = DateTime.Today.AddMonths(-1);
                ToDate = DateTime.Today;
            }
            Analyse();
        }
        private void Search()
        {
            Analyse();
        }
        private void DateChange(DateType dateType)
        {
            // Each preset ends at today except LastMonth. A value not listed here leaves the dates
            // as they are, yet the analysis still reruns.
            switch (dateType)
            {
                case DateType.Week:
                    FromDate = DateTime.Today.AddDays(-7);
                    ToDate = DateTime.Today;
                    break;
                case DateType.Month:
                    FromDate = DateTime.Today.AddMonths(-1);
                    ToDate = DateTime.Today;
                    break;
                case DateType.ThisMonth:
                    FromDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    ToDate = DateTime.Today;
                    break;
                case DateType.LastMonth:
                    var date = DateTime.Today.AddMonths(-1);
                    FromDate = new DateTime(date.Year, date.Month, 1);
                    // The first of the current month minus one day is the last day of the previous
                    // month, so LastMonth covers that whole calendar month.
                    ToDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-1);
                    break;
            }
            Analyse();
        }
        private void Analyse()
        {
            // The same format string renders both bounds inside the filter text.
            string dateFormat = Resources2.ResourceLookup.GetString2(20976);
            // The upper bound is the day after ToDate, compared exclusively, so any time on
            // ToDate's day is included and the next day is not. Taking Date on FromDate makes the
            // range start at that day's midnight.
            string filter = string.Format(@"CreateTime>='{0}' and CreateTime<'{1}'",
                FromDate.Date.ToString(dateFormat), ToDate.Date.AddDays(1).ToString(dateFormat));

            TradeHistory bll = new TradeHistory();
            var result = bll.GetTradeHistroyDataTable(_dateType, filter);

            Dictionary<string, AreaInfo> areaResult = new Dictionary<string, AreaInfo>();
            foreach (DataRow row in result.Rows)
            {
                string state;
                if (row["ReceiverState"] != DBNull.Value)
                {
                    state = row["ReceiverState"].ToString();
                }
                else
                {
                    // Rows without a ReceiverState are grouped together under an empty area name.
                    state = "";
                }

                AreaInfo info;
                // There is one AreaInfo per distinct state string, and the dictionary keeps the
                // running totals until all rows are read.
                if (areaResult.ContainsKey(state))
                {
                    info = areaResult[state];
                }
                else
                {
                    info = new AreaInfo();
                    info.State = state;
                    areaResult.Add(state, info);
                }
                info.TradeOrders = info.TradeOrders + 1;
                // A row with no TotalCash still counts as an order but adds nothing to the value.
                info.TradeMoney = info.TradeMoney + (row["TotalCash"] == DBNull.Value ? 0 : Convert.ToDouble(row["TotalCash"]));

                string userName;
                if (row["BuyerIdent"] != DBNull.Value)
                {
                    userName = row["BuyerIdent"].ToString();
                }
                else
                {
                    userName = "";
                }
                // For example, three rows in one state give TradeOrders 3. If two come from the
                // same buyer and one has no BuyerIdent, they give TradeUsers 2, since the missing
                // buyer counts as the empty name.
                if (!info.userNames.Contains(userName))
                {
                    info.userNames.Add(userName);
                }
            }

            List<AreaInfo> temp = new List<AreaInfo>();
            foreach (var current in areaResult.Values)
            {
                // Rounding happens once after summing, so per-row amounts are added unrounded.
                current.TradeMoney = Math.Round(current.TradeMoney, 2);
                temp.Add(current);
            }
            // A new collection is assigned rather than the old one being changed, so the setter's
            // change notification fires.
            this.AnalyseList = new ObservableCollection<AreaInfo>(temp);
        }
        /// <summary>
        /// Totals for one ReceiverState value; TradeUsers is the number of distinct user names seen.
        /// </summary>
        public class AreaInfo
        {
            public string State { get; set; }

            public double TradeMoney { get; set; }
            public int TradeOrders { get; set; }
            /// <summary>
            /// Analyse keeps this list free of duplicates by checking Contains before each add.
            /// </summary>
            public List<string> userNames;
            /// <summary>
            /// This count is computed on each read from userNames, so it follows any later change
            /// to that list.
            /// </summary>
            public int TradeUsers { get { return userNames.Count; } }
            public AreaInfo()
            {
                State = "";
                userNames = new List<string>();
            }


        }
    }
}
