/*
 * Builds per-day trade figures for a one-month window and exposes them, with chart labels, to a
 * DevExpress MVVM view. Init fills the five metric names and loads the current month through
 * Init_DatetimeRange. That method records the window, queries trade history only when no result is
 * cached for that start date, and then runs TypeChangedCommand. The command sets the title, Y-axis
 * label and value member for the selected metric and publishes the points. The backward, current
 * and forward commands move the window by a month and go through the same path, and IsTimeForward
 * is false whenever the window is the current month.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using Zenmetra.BLL;
using DevExpress.Mvvm;

namespace Zenmetra.ViewModels.Models
{
    public class AnalyseByDayViewModel : ZenmetraViewModel
    {
        private string _ChartTitle;

        public string ChartTitle
        {
            get
            {
                return this._ChartTitle;
            }
            set
            {
                if (this._ChartTitle != value)
                {
                    this._ChartTitle = value;
                    RaisePropertyChanged("ChartTitle");
                }
            }
        }

        private string _AxisYTitle;

        public string AxisYTitle
        {
            get
            {
                return this._AxisYTitle;
            }
            set
            {
                if (this._AxisYTitle != value)
                {
                    this._AxisYTitle = value;
                    RaisePropertyChanged("AxisYTitle");
                }
            }
        }

        private int _TypeSelectedIndex;

        public int TypeSelectedIndex
        {
            get
            {
                return this._TypeSelectedIndex;
            }
            set
            {
                if (this._TypeSelectedIndex != value)
                {
                    this._TypeSelectedIndex = value;
                    RaisePropertyChanged("TypeSelectedIndex");
                }
            }
        }

        /// <summary>
        /// Holds the constructor's shopId and is passed as the first argument to
        /// GetTradeHistroyDataTable for every query.
        /// </summary>
        private int _tradeType;

        public AnalyseByDayViewModel(int shopId)
        {
            this._tradeType = shopId;
            // Commands are created here because Init_DatetimeRange executes TypeChangedCommand, so
            // Init must run after construction.
            this.TypeChangedCommand = new DelegateCommand(this.GetDayData);
            this.TimeBackwardCommand = new DelegateCommand(this.TimeBackward);
            this.SetCurrentTimePeriodCommand = new DelegateCommand(this.SetCurrentTimePeriod);
            this.TimeForwardCommand = new DelegateCommand(this.TimeForward);
        }

        private DateTime _StartDatetime;

        private DateTime _EndDatetime;

        private List<DayInfo> _data = new List<DayInfo>();

        /// <summary>
        /// Cache of aggregated days keyed only by window start; the end date is not part of the
        /// key, so a start that has been queried once is served from here for the rest of this
        /// instance's life.
        /// </summary>
        private Dictionary<DateTime, List<DayInfo>> _historyData = new Dictionary<DateTime, List<DayInfo>>();

        private ObservableCollection<DayInfo> _AnalyseByDayPoints;

        public ObservableCollection<DayInfo> AnalyseByDayPoints
        {
            get
            {
                return this._AnalyseByDayPoints;
            }
            set
            {
                if (this._AnalyseByDayPoints != value)
                {
                    this._AnalyseByDayPoints = value;
                    this.RaisePropertyChanged("AnalyseByDayPoints");
                }
            }
        }

        private ObservableCollection<string> _Types;

        public ObservableCollection<string> Types
        {
            get
            {
                return this._Types;
            }
            set
            {
                if (this._Types != value)
                {
                    this._Types = value;
                    this.RaisePropertyChanged("Types");
                }
            }
        }

        private string _ArgumentDataMember;

        public string ArgumentDataMember
        {
            get
            {
                return this._ArgumentDataMember;
            }
            set
            {
                if (this._ArgumentDataMember != value)
                {
                    this._ArgumentDataMember = value;
                    RaisePropertyChanged("ArgumentDataMember");
                }
            }
        }

        private string _ValueDataMember;

        public string ValueDataMember
        {
            get
            {
                return this._ValueDataMember;
            }
            set
            {
                if (this._ValueDataMember != value)
                {
                    this._ValueDataMember = value;
                    RaisePropertyChanged("ValueDataMember");
                }
            }
        }
        public DelegateCommand TypeChangedCommand { get; set; }

        private bool _IsTimeForward;

        public bool IsTimeForward
        {
            get
            {
                return this._IsTimeForward;
            }
            set
            {
                if (this._IsTimeForward != value)
                {
                    this._IsTimeForward = value;
                    this.RaisePropertyChanged("IsTimeForward");
                }
            }
        }

        public DelegateCommand TimeBackwardCommand { get; set; }

        public DelegateCommand SetCurrentTimePeriodCommand { get; set; }

        public DelegateCommand TimeForwardCommand { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            // The order of these labels matches the indexes 0–4 handled by the switch in
            // GetDayData, and GetDayData indexes into Types, so Init must run before any type
            // change.
            string[] strs = new string[5];
            strs[0] = "销售额";
            strs[1] = "销售量";
            strs[2] = "消费人数";
            strs[3] = "销售件数";
            strs[4] = "成交人均价";
            Types = new ObservableCollection<string>(strs);

            DateTime p0 = DateTime.Now;
            // The format writes a literal day "01" and midnight, so day 17 of a month becomes day
            // 1 of that month at 00:00:00.
            DateTime t0 = DateTime.Parse(p0.ToString("yyyy-MM-01 00:00:00"));
            DateTime p1 = DateTime.Now;
            // The end is the last second of today, so the first window runs from the month start
            // through the end of today.
            DateTime t1 = DateTime.Parse(p1.ToString("yyyy-MM-dd 23:59:59"));
            this.Init_DatetimeRange(t0, t1);
            this.IsTimeForward = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Init_DatetimeRange(DateTime sdate, DateTime edate)
        {
            this._StartDatetime = sdate;
            this._EndDatetime = edate;
            this._data = new List<DayInfo>();

            // Only a cache miss queries; QueryData stores its list under sdate, so the indexer on
            // the next line always finds an entry.
            if (this._historyData.ContainsKey(sdate) == false)
            {
                this.QueryData(sdate, edate);
            }
            // _data is the cached list itself, not a copy, so the placeholder points GetData may
            // add to an empty result stay in the cache.
            this._data = this._historyData[sdate];
            // Runs GetDayData, which refreshes the chart labels for the current TypeSelectedIndex
            // and republishes the points.
            this.TypeChangedCommand.Execute(null);
        }

        private void QueryData(DateTime sdate, DateTime edate)
        {
            Dictionary<DateTime, DayInfo> temp = new Dictionary<DateTime, DayInfo>();
            List<DayInfo> list = new List<DayInfo>();
            // BETWEEN includes both bounds, so trades stamped exactly at the start or end time are
            // counted.
            string sql = string.Format("CreateTime BETWEEN '{0}' AND '{1}'", sdate.ToString("yyyy-MM-dd HH:mm:ss"), edate.ToString("yyyy-MM-dd HH:mm:ss"));
            TradeHistory tradeHistory = new TradeHistory();
            DataTable dataTable = tradeHistory.GetTradeHistroyDataTable(this._tradeType, sql);
            DataView dataview = dataTable.DefaultView;

            foreach (DataRowView item in dataview)
            {
                // Rows with a null CreateTime are skipped, and the time part is dropped so all
                // rows of one calendar day fall into one group.
                DateTime dt = item["CreateTime"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(item["CreateTime"]).Date;

                if (dt == DateTime.MinValue)
                {
                    continue;
                }

                DayInfo point;

                // temp collects one DayInfo per calendar day, created on that day's first row.
                if (temp.ContainsKey(dt) == false)
                {
                    point = new DayInfo();
                    point.CreateTime = dt;
                    temp.Add(dt, point);
                }
                else
                {
                    point = temp[dt];
                }

                // Every row counts as one order, and a null TotalCash adds 0 to the day's money.
                point.TradeOrders = point.TradeOrders + 1;
                point.TradeMoney = point.TradeMoney + (item["TotalCash"] == DBNull.Value ? 0 : Convert.ToDouble(item["TotalCash"]));
                // A null buyer becomes the empty string, so all null-buyer rows of a day count as
                // a single buyer; buyers A, null, A, null give {A, ""} and TradeUsers 2.
                string usircnm = item["BuyerIdent"] == DBNull.Value ? "" : item["BuyerIdent"].ToString();

                if (point.TradeUserList.Contains(usircnm) == false)
                {
                    point.TradeUserList.Add(usircnm);
                }

                // A null GoodsAmount adds 0 to the item count.
                point.TradeCount = point.TradeCount + (item["GoodsAmount"] == DBNull.Value ? 0 : Convert.ToInt32(item["GoodsAmount"]));
            }

            foreach (DayInfo point in temp.Values)
            {
                // Rounding happens once, after all rows are summed, so 10.004 + 10.004 becomes
                // 20.01 rather than 20.00.
                point.TradeMoney = Math.Round(point.TradeMoney, 2);
                list.Add(point);
            }
            // Stored under the window start, the key Init_DatetimeRange reads back.
            this._historyData.Add(sdate, list);
        }

        private void GetDayData()
        {
            // The X axis always binds to the day; only the value member changes with the selected
            // metric.
            this.ArgumentDataMember = "CreateTime";
            int p0 = this.TypeSelectedIndex;

            // An index outside 0–4 leaves the previous labels and value member in place but still
            // republishes the points.
            switch (p0)
            {
                case 0:
                    this.ChartTitle = this.Types[0] + "每日趋势";
                    this.AxisYTitle = "金额（元）";
                    this.ValueDataMember = "TradeMoney";
                    break;
                case 1:
                    this.ChartTitle = this.Types[1] + "每日趋势";
                    this.AxisYTitle = "笔数（笔）";
                    this.ValueDataMember = "TradeOrders";
                    break;
                case 2:
                    this.ChartTitle = this.Types[2] + "每日趋势";
                    this.AxisYTitle = "人数（人）";
                    // TradeUsers and UserPrice are computed properties of DayInfo, not stored
                    // sums.
                    this.ValueDataMember = "TradeUsers";
                    break;
                case 3:
                    this.ChartTitle = this.Types[3] + "每日趋势";
                    this.AxisYTitle = "件数（件）";
                    this.ValueDataMember = "TradeCount";
                    break;
                case 4:
                    this.ChartTitle = this.Types[4] + "每日趋势";
                    this.AxisYTitle = "金额（元/人）";
                    this.ValueDataMember = "UserPrice";
                    break;
            }
            this.GetData();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetData()
        {
            // A window with no trades gets two zero points, at its start and end, so the chart
            // still receives two points spanning the window.
            if (this._data.Count == 0)
            {
                this._data.Add(new DayInfo { CreateTime = this._StartDatetime, TradeMoney = 0, TradeCount = 0, TradeOrders = 0 });
                this._data.Add(new DayInfo { CreateTime = this._EndDatetime, TradeMoney = 0, TradeCount = 0, TradeOrders = 0 });
            }
            // A new collection is built each time so the setter sees a different reference and
            // raises the change notification.
            this.AnalyseByDayPoints = new ObservableCollection<DayInfo>(this._data);
        }

        private void TimeBackward()
        {
            // Every path sets the start to day 1, so this yields the previous full month: from day
            // 1 of month M it gives day 1 of M−1 through the last day of M−1 at 23:59:59.
            DateTime start = this._StartDatetime.AddMonths(-1);
            DateTime lastDay = this._StartDatetime.AddDays(-1);
            DateTime end = DateTime.Parse(lastDay.ToString("yyyy-MM-dd 23:59:59"));
            this.Init_DatetimeRange(start, end);
            // After stepping back, the window is before the current month, so forward movement is
            // flagged as possible.
            this.IsTimeForward = true;
        }

        private void SetCurrentTimePeriod()
        {
            DateTime now = DateTime.Now;
            DateTime start = DateTime.Parse(now.ToString("yyyy-MM-01 00:00:00"));
            now = DateTime.Now;
            DateTime end = DateTime.Parse(now.ToString("yyyy-MM-dd 23:59:59"));
            this.Init_DatetimeRange(start, end);
            this.IsTimeForward = false;
        }

        private void TimeForward()
        {
            DateTime start = this._StartDatetime.AddMonths(1);
            // The end is always a full month, even for the current month: from day 1 of M it gives
            // day 1 of M+1 through the last day of M+1.
            DateTime lastDay = this._StartDatetime.AddMonths(2).AddDays(-1);
            DateTime end = DateTime.Parse(lastDay.ToString("yyyy-MM-dd 23:59:59"));

            // The flag stays true unless the new window starts at the current month's first day.
            if (start != DateTime.Parse(DateTime.Now.ToString("yyyy-MM-01 00:00:00")))
            {
                this.IsTimeForward = true;
            }
            else
            {
                this.IsTimeForward = false;
            }

            // A start after the current month is rejected before anything is loaded, so the window
            // never moves past the current month.
            if (start > DateTime.Parse(DateTime.Now.ToString("yyyy-MM-01 00:00:00")))
            {
                this.IsTimeForward = false;
                return;
            }
            this.Init_DatetimeRange(start, end);
        }

        /// <summary>
        /// One aggregated calendar day of trades, used both as the cached entry and as a chart
        /// point.
        /// </summary>
        public class DayInfo
        {
            /// <summary>
            /// Holds distinct buyer identifiers; TradeUsers is its count.
            /// </summary>
            public List<string> TradeUserList;

            public DateTime CreateTime { get; set; }

            public double TradeMoney { get; set; }

            public int TradeOrders { get; set; }

            public int TradeUsers
            {
                get
                {
                    return this.TradeUserList.Count;
                }
            }

            /// <summary>
            /// Declared double although QueryData adds Int32 values to it.
            /// </summary>
            public double TradeCount { get; set; }

            public double UserPrice
            {
                get
                {
                    // Money per distinct buyer, rounded to two decimals, with 0 when there are no
                    // buyers; 150.5 over 2 buyers gives 75.25.
                    return this.TradeUsers == 0 ? 0d : Math.Round(this.TradeMoney / this.TradeUsers, 2);
                }
            }

            public DayInfo()
            {
                // Creating the list here keeps TradeUsers and UserPrice from dereferencing null on
                // a new instance.
                this.TradeUserList = new List<string>();
            }
        }
    }
}
