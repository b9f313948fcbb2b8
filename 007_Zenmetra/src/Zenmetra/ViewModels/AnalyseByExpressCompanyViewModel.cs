/*
 * Counts a shop's trade history by its DlyCorp column over a date range and exposes the counts,
 * highest first, as a bindable list. The constructor stores the shop id and wires two commands but
 * loads nothing, so Init must be called first to set default dates and fill the list. After that,
 * SearchCommand reloads with the current dates, and DateChangeCommand sets a preset range and then
 * reloads. Changing FromDate or ToDate on its own only raises a notification and does not reload.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data;
using Zenmetra.BLL;
using DevExpress.Mvvm;

namespace Zenmetra.ViewModels 
{
    public class AnalyseByExpressCompanyViewModel : ZenmetraViewModel 
    {
        #region 属性
        /// <summary>
        /// 查询命令
        /// </summary>
        public DelegateCommand SearchCommand { get; set; }
        /// <summary>
        /// 切换时间命令
        /// </summary>
        public DelegateCommand<DateType> DateChangeCommand { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime FromDate
        {
            get { return _FromDate; }
            set
            {
                // Assigning the same value raises no notification.
                if (_FromDate != value)
                {
                    _FromDate = value;
                    // The notified property name comes from a resource lookup, not a literal.
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(106834));
                }
            }
        }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime ToDate
        {
            get { return _ToDate; }
            set
            {
                if (_ToDate != value)
                {
                    _ToDate = value;
                    RaisePropertyChanged(Resources2.ResourceLookup.GetString2(106994));
                }
            }
        }
        /// <summary>
        /// 分析列表
        /// </summary>
        public ObservableCollection<DlyInfo> AnalyseList
        {
            get { return _AnalyseList; }
            set
            {
                if (_AnalyseList != value)
                {
                    _AnalyseList = value;
                    RaisePropertyChanged("AnalyseList");
                }
            }
        }
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        public void Init() 
        {
            // Default DateTime values are equal, so on a first call this comparison is 0 and the
            // range is reset to one month back through today; a range the user already set with
            // FromDate before ToDate is kept.
            if (FromDate.CompareTo(ToDate) >= 0)
            {
                DateTime date = DateTime.Today;
                FromDate = date.AddMonths(-1);
                ToDate = DateTime.Today;
            }
            BindData();
        }
        #endregion

        #region 加载数据
        /// <summary>
        /// 加载数据
        /// </summary>
        private void BindData()
        {
            TradeHistory tradehistory = new TradeHistory();
            // DlyID is passed with a filter string that compares CreateTime to both ends formatted
            // as yyyy-MM-dd, with the time of day dropped.
            DataTable tradehisdt = tradehistory.GetTradeHistroyDataTable(DlyID, string.Format("CreateTime>='{0}' and CreateTime<='{1}'", FromDate.Date.ToString("yyyy-MM-dd"), ToDate.Date.ToString("yyyy-MM-dd")));
            List<DlyInfo> dlyinfolist = new List<DlyInfo>();
            Dictionary<string, int> dic = new Dictionary<string, int>();
            string dly;
            foreach (DataRow row in tradehisdt.Rows) 
            {
                // Null or whitespace-only values are counted under one fallback key. For example,
                // rows "A", "A", DBNull give {"A": 2, fallback: 1}.
                dly = row["DlyCorp"] == DBNull.Value ? "" : row["DlyCorp"].ToString();
                if (string.IsNullOrWhiteSpace(dly))
                {
                    dly = "其它";
                }
                if (!dic.ContainsKey(dly))
                {
                    dic.Add(dly, 1);
                }
                else 
                {
                    dic[dly]++;
                }
            }
            // Sorts the groups by count, largest first, before the output list is built.
            dic = dic.OrderByDescending(c => c.Value).ToDictionary(c=>c.Key,c=>c.Value);
            DlyInfo dlyinfo=null;
            foreach(var item in dic)
            {
                dlyinfo = new DlyInfo();
                dlyinfo.DlyName = item.Key;
                dlyinfo.OrderCount = item.Value;
                dlyinfolist.Add(dlyinfo);
            }
            // Replaces the whole collection, so the setter raises one change notification for the
            // new result.
            AnalyseList = new ObservableCollection<DlyInfo>(dlyinfolist);
        }
        #endregion

        #region 查询
        private void Search()
        {
            BindData();
        }
        #endregion

        #region 切换时间
        private void UpdateDate(DateType value) 
        {
            switch(value){
                case DateType.Week:
                    // Week is seven days back through today.
                    FromDate = DateTime.Today.AddDays(-7);
                    ToDate = DateTime.Today;
                    break;
                case DateType.Month:
                    // AddMonths keeps the day of the month, clamping it when the earlier month is
                    // shorter, for example the 31st to the 30th.
                    FromDate = DateTime.Today.AddMonths(-1);
                    ToDate = DateTime.Today;
                    break;
                case DateType.ThisMonth:
                    // ThisMonth runs from the first of the current month through today.
                    FromDate = new DateTime(DateTime.Today.Year,DateTime.Today.Month,1);
                    ToDate = DateTime.Today;
                    break;
                case DateType.LastMonth:
                    // LastMonth: if today is in month M, FromDate is day 1 of M-1 and ToDate is
                    // the day before day 1 of M, the last day of M-1.
                    DateTime _EndTime = DateTime.Today.AddMonths(-1);
                    FromDate = new DateTime(_EndTime.Year, _EndTime.Month, 1);
                    ToDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-1);
                    break;
            }
            // Runs for every value, so any other DateType leaves the dates as they were but still
            // reloads.
            BindData();
        }
        #endregion

        #region 内部字段
        DateTime _FromDate;
        DateTime _ToDate;
        ObservableCollection<DlyInfo> _AnalyseList;
        int DlyID;

        /// <summary>
        /// shopId becomes the first argument of every trade-history query in BindData.
        /// </summary>
        public AnalyseByExpressCompanyViewModel(int shopId)
        {
            DlyID = shopId;
            SearchCommand = new DelegateCommand(Search);
            DateChangeCommand = new DelegateCommand<DateType>(UpdateDate);
        }
        #endregion

        /// <summary>
        /// Plain row type for AnalyseList, with no change notification.
        /// </summary>
        public class DlyInfo
        {
            private string _DlyName;
            private int _OrderCount;

            public DlyInfo()
            {
                // A new instance has an empty name instead of null.
                this._DlyName = "";
            }
            public string DlyName
            {
                get
                {
                    return this._DlyName;
                }
                set
                {
                    this._DlyName = value;
                }
            }
            public int OrderCount
            {
                get
                {
                    return this._OrderCount;
                }
                set
                {
                    this._OrderCount = value;
                }
            }
        }
    }
}
