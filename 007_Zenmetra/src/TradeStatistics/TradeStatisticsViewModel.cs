/*
 * Builds hourly trade statistics for one shop over a chosen date range and exposes them as 24
 * chart points for a bound view. Search turns the date range into whole days, LoadStatistics fills
 * four 24-slot arrays from the trade history table, and Search then runs TypeChangedCommand. That
 * command calls ShowSelectedType, which picks one array by TypeSelectedIndex and turns it into
 * AnalysePeriodPoints with matching titles. LoadDefaultFilters fills Types before it starts the
 * first search, because ShowSelectedType reads Types by index. Date presets in ChangeDateRange set
 * the range and rerun the search.
 */
using DevExpress.Mvvm.POCO;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetra.ViewModels;
using System.Collections.ObjectModel;
using Zenmetra.BLL;
using System.Data;
using System.Windows;
using Dialogs;
using Resources2;
using ValueHolders;

namespace TradeStatistics
{
    class TradeStatisticsViewModel: ZenmetraViewModel
    {
        private object _context;
        /// <summary>
        /// Fixed at construction and passed to every trade history query.
        /// </summary>
        private int _shopId;
        private string _chartTitle;
        private string _axisYTitle;
        private DateTime _fromDate;
        private DateTime _toDate;
        private int _typeSelectedIndex;
        private ObservableCollection<ArgumentValueHolder> _analysePeriodPoints;
        private ObservableCollection<string> _types;
        /// <summary>
        /// Each of the four arrays is indexed by hour of day (0 to 23) and replaced on every
        /// LoadStatistics call. Each holds either raw totals or per-day averages, depending on the
        /// span searched.
        /// </summary>
        private double[] _amountByHour;
        private double[] _tradeCountByHour;
        private double[] _buyerCountByHour;
        private double[] _itemCountByHour;
        private DelegateCommand _searchCommand;
        private DelegateCommand _typeChangedCommand;
        private DelegateCommand<DateType> _dateChangeCommand;
        /// <summary>
        /// Only wires the commands; no data is loaded until LoadDefaultFilters or one of the
        /// commands runs.
        /// </summary>
        public TradeStatisticsViewModel(int shopId)
        {
            _shopId = shopId;
            SearchCommand = new DelegateCommand(Search);
            TypeChangedCommand = new DelegateCommand(ShowSelectedType);
            DateChangeCommand = new DelegateCommand<DateType>(ChangeDateRange);
        }
public DelegateCommand SearchCommand
{
            get
            {
                return _searchCommand;
            }
            set
            {
                _searchCommand = value;
            }
        }
public DelegateCommand TypeChangedCommand
{
            get
            {
                return _typeChangedCommand;
            }
            set
            {
                _typeChangedCommand = value;
            }
        }
public DelegateCommand<DateType> DateChangeCommand
{
            get
            {
                return _dateChangeCommand;
            }
            set
            {
                _dateChangeCommand = value;
            }
        }
public string ChartTitle
{
            get
            {
                return _chartTitle;
            }
            set
            {
                // Like the other scalar setters, this notifies only when the value actually
                // changes, so assigning the same title again does not refresh bindings.
                if (_chartTitle != value)
                {
                    _chartTitle = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(228998));
                }
            }
        }
public string AxisYTitle
{
            get
            {
                return _axisYTitle;
            }
            set
            {
                if (_axisYTitle != value)
                {
                    _axisYTitle = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(229022));
                }
            }
        }
public DateTime FromDate
{
            get
            {
                return _fromDate;
            }
            set
            {
                if (_fromDate != value)
                {
                    _fromDate = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(106834));
                }
            }
        }
public DateTime ToDate
{
            get
            {
                return _toDate;
            }
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(106994));
                }
            }
        }
public int TypeSelectedIndex
{
            get
            {
                return _typeSelectedIndex;
            }
            set
            {
                if (_typeSelectedIndex != value)
                {
                    _typeSelectedIndex = value;
                    RaisePropertyChanged(ResourceLookup.GetString2(229046));
                }
            }
        }
public ObservableCollection<ArgumentValueHolder> AnalysePeriodPoints
{
            get
            {
                return _analysePeriodPoints;
            }
            set
            {
                // This compares references, so any new collection notifies even when its contents
                // match the old one. ShowHourlyValues relies on this by always building a fresh
                // collection.
                bool c = _analysePeriodPoints == value;
                if (!c) { _analysePeriodPoints = value; RaisePropertyChanged(ResourceLookup.GetString2(229084)); }
            }
        }
public ObservableCollection<string> Types
{
            get
            {
                return _types;
            }
            set
            {
                bool c = _types == value;
                if (!c) { _types = value; RaisePropertyChanged(ResourceLookup.GetString2(229126)); }
            }
        }
        public void LoadDefaultFilters()
        {
            // Default range is the last seven days through today.
            FromDate = DateTime.Today.AddDays(-7d);
            ToDate = DateTime.Today;
            string[] types = new string[4];
            types[0] = ResourceLookup.GetString2(229156);
            types[1] = ResourceLookup.GetString2(229172);
            types[2] = ResourceLookup.GetString2(229188);
            types[3] = ResourceLookup.GetString2(229204);
            // Types must exist before the search below, since the search ends by indexing Types in
            // ShowSelectedType.
            Types = new ObservableCollection<string>(types);
            SearchCommand.Execute(null);
        }
        private void ShowSelectedType()
        {
            // An index outside 0 to 3 matches no case, so titles and points stay as they were.
            switch (TypeSelectedIndex)
            {
                case 0:
                    ChartTitle = Types[0] + ResourceLookup.GetString2(229222);
                    AxisYTitle = ResourceLookup.GetString2(229238);
                    ShowHourlyValues(_amountByHour);
                    break;
                case 1:
                    ChartTitle = Types[1] + ResourceLookup.GetString2(229244);
                    AxisYTitle = ResourceLookup.GetString2(229260);
                    ShowHourlyValues(_tradeCountByHour);
                    break;
                case 2:
                    ChartTitle = Types[2] + ResourceLookup.GetString2(229266);
                    AxisYTitle = ResourceLookup.GetString2(229282);
                    ShowHourlyValues(_buyerCountByHour);
                    break;
                case 3:
                    ChartTitle = Types[3] + ResourceLookup.GetString2(229288);
                    AxisYTitle = ResourceLookup.GetString2(229304);
                    ShowHourlyValues(_itemCountByHour);
                    break;
            }
        }
        private void ShowHourlyValues(double[] values)
        {
            // Always produces exactly 24 points, one per hour, labelled with the hour number plus
            // a looked-up suffix; the array passed in must have at least 24 entries.
            ObservableCollection<ArgumentValueHolder> points = new ObservableCollection<ArgumentValueHolder>();
            for (int hour = 0; hour < 24; hour++)
            {
                ArgumentValueHolder point = new ArgumentValueHolder();
                point.Argument = hour.ToString() + ResourceLookup.GetString2(229310);
                point.Value = values[hour];
                points.Add(point);
            }
            AnalysePeriodPoints = points;
        }
        private void Search()
        {
            DateTime from = FromDate.Date;
            // The upper bound is exclusive and falls at midnight after ToDate, so the whole last
            // day is included. For example, FromDate on the 3rd at 15:00 and ToDate on the 10th
            // give 3rd 00:00 to 11th 00:00.
            DateTime to = ToDate.AddDays(1d).Date;
            if (from.CompareTo(to) <= 0)
            {
                LoadStatistics(from, to);
                // Redraws the chart for the currently selected type from the freshly loaded
                // arrays.
                TypeChangedCommand.Execute(null);
            }
            else
            {
                // The range is rejected, nothing is loaded and the previous chart stays on screen.
                MessageBoxHelper.ShowMessage(ResourceLookup.GetString2(229316));
            }
        }
        private void LoadStatistics(DateTime from, DateTime to)
        {
            // Fresh arrays keep totals from an earlier search from adding up with this one.
            _amountByHour = new double[24];
            _tradeCountByHour = new double[24];
            _buyerCountByHour = new double[24];
            _itemCountByHour = new double[24];
            string condition = string.Format(ResourceLookup.GetString2(191696), from.ToString(ResourceLookup.GetString2(20976)), to.ToString(ResourceLookup.GetString2(20976)));
            TradeHistory history = new TradeHistory();
            DataTable table = history.GetTradeHistroyDataTable(_shopId, condition);
            // Holds a list of distinct buyer values for each hour; a missing buyer becomes an
            // empty string and counts as one buyer.
            Dictionary<int, List<string>> buyersByHour = new Dictionary<int, List<string>>();
            for (int hour = 0; hour < 24; hour++)
            {
                buyersByHour.Add(hour, new List<string>());
            }
            foreach (DataRowView row in table.DefaultView)
            {
                DateTime time = row[ResourceLookup.GetString2(70268)] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(row[ResourceLookup.GetString2(70268)]);
                // Rows without a trade time are skipped entirely and add to none of the four
                // series.
                if (time == DateTime.MinValue)
                {
                    continue;
                }
                // Only the time of day is used, so trades from every day in the range fold into
                // the same 24 buckets.
                int hour = time.Hour;
                _tradeCountByHour[hour]++;
                _amountByHour[hour] += row[ResourceLookup.GetString2(19272)] == DBNull.Value ? 0d : Convert.ToDouble(row[ResourceLookup.GetString2(19272)]);
                string buyer = row[ResourceLookup.GetString2(18960)] == DBNull.Value ? "" : row[ResourceLookup.GetString2(18960)].ToString();
                // Duplicates are removed per hour only; a buyer who trades in two different hours
                // counts in both.
                if (!buyersByHour[hour].Contains(buyer))
                {
                    buyersByHour[hour].Add(buyer);
                }
                // Null item values add zero; other values are converted to int before they are
                // summed.
                _itemCountByHour[hour] += row[ResourceLookup.GetString2(19104)] == DBNull.Value ? 0 : Convert.ToInt32(row[ResourceLookup.GetString2(19104)]);
            }
            for (int hour = 0; hour < 24; hour++)
            {
                _buyerCountByHour[hour] = buyersByHour[hour].Count;
            }
            // The day count comes from the normalized bounds; the 3rd-to-11th example above gives
            // 8. With one day or less the raw totals are kept.
            int days = (int)to.Subtract(from).TotalDays;
            if (days <= 1)
            {
                return;
            }
            for (int hour = 0; hour < 24; hour++)
            {
                // With more than one day, each hour becomes a per-day average rounded to two
                // decimals. For example, 10 trades in one hour over 3 days gives 3.33. Buyer
                // counts are distinct per hour over the whole range before they are divided.
                _amountByHour[hour] = Math.Round(_amountByHour[hour] / days, 2);
                _tradeCountByHour[hour] = Math.Round(_tradeCountByHour[hour] / days, 2);
                _buyerCountByHour[hour] = Math.Round(_buyerCountByHour[hour] / days, 2);
                _itemCountByHour[hour] = Math.Round(_itemCountByHour[hour] / days, 2);
            }
        }
        private void ChangeDateRange(DateType dateType)
        {
            switch (dateType)
            {
                // Month is a rolling month that ends today, unlike ThisMonth and LastMonth, which
                // follow calendar months.
                case DateType.Month:
                    FromDate = DateTime.Today.AddMonths(-1);
                    ToDate = DateTime.Today;
                    break;
                case DateType.LastMonth:
                    DateTime lastMonth = DateTime.Today.AddMonths(-1);
                    // LastMonth runs from the first to the last day of the previous month: on 15
                    // March it gives 1 February to the last day of February, found as the day
                    // before 1 March.
                    FromDate = new DateTime(lastMonth.Year, lastMonth.Month, 1);
                    ToDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-1d);
                    break;
                case DateType.Week:
                    FromDate = DateTime.Today.AddDays(-7d);
                    ToDate = DateTime.Today;
                    break;
                case DateType.ThisMonth:
                    FromDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                    ToDate = DateTime.Today;
                    break;
            }
            // Runs for every preset. An enum value that no case handles leaves the dates unchanged
            // but still reruns the search.
            SearchCommand.Execute(null);
        }
    }
}
