/*
 * Backs a dialog that collects the parameters for downloading one shop's orders: a date-and-hour
 * window and an order status. The constructor builds the per-shop ini path and wires the commands.
 * Init must then run to fill the hour list, set the date bounds from the local clock, restore the
 * saved period and status from the ini section "downExtractOrderInfo", and apply the period.
 * Picking a preset period recomputes FromDate and ToDate, and the custom-date command sets the
 * index to -1 so that preset logic stops. On save the window is checked, the period and status are
 * written back to the ini file, and StartCreated, EndCreated and StatusList are filled before the
 * dialog closes with DialogResult true.
 */
using DevExpress.Mvvm;
using Zenmetra.Common.Models;
using System;
using Zenmetra.Helper;
using Zenmetra.Utility;
using Zenmetra.Views;
using log4net;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Dialogs;
using Clock;

namespace Zenmetra.ViewModels
{
    public class DownXiaoDianOrderViewModel:ZenmetraViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
       
        private string section;
        private string iniFilePath;
        /// <summary>
        /// Status code chosen at save time; it is written to the ini file and passed to CreateData.
        /// </summary>
        private string selectedStatus;

        public DownXiaoDianOrderViewModel(LoginInfo login)
        {
            // Combines the shop key for this login with a resource string. Every IniAccess read
            // and write in this class uses this path, so the saved settings are kept per shop.
            iniFilePath = System.IO.Path.Combine(LoginSupport.ShopLoader.GetShopKey(login), Resources2.ResourceLookup.GetString2(107834));
            OrderStatusChangedCommand = new DelegateCommand(OrderStatusChanged);
            HelpCommand = new DelegateCommand(Help);
            DatePeriodChangedCommand = new DelegateCommand(DatePeriodChanged);
            CustomDateCommand = new DelegateCommand(CustomDateSelectDate);
            StatusList = new List<string>();
            // The status list, its selection and the DicOrderStatusProgress lookup all come from
            // this binding object.
            OrderStatusBinding = new OrderStatusBindingViewModel(null);
            // The shop list holds only the login passed in; SaveCommandExecute reads its selected
            // item.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new System.Collections.ObjectModel.ObservableCollection<LoginInfo> { login } };
        }
        /// <summary>
        /// 订单状态变化时Command
        /// </summary>
        public DelegateCommand OrderStatusChangedCommand { get; set; }
        /// <summary>
        /// 帮助信息Command
        /// </summary>
        public DelegateCommand HelpCommand { get; set; }
        /// <summary>
        /// 下载订单日期变化时Command
        /// </summary>
        public DelegateCommand DatePeriodChangedCommand { get; set; }
        /// <summary>
        /// 自定义日期时的Command
        /// </summary>
        public DelegateCommand CustomDateCommand { get; set; }
        private ObservableCollection<string> _hours;

        /// <summary>
        /// Filled by SetHours with 24 entries. FromTimeSelectIndex and ToTimeSelectIndex index into
        /// it, so an index equals an hour of the day.
        /// </summary>
        public ObservableCollection<string> Hours
        {
            get { return _hours; }
            set
            {
                if (_hours != value)
                {
                    _hours = value;
                    RaisePropertyChanged("Hours");
                }
            }
        }
        private DateTime _fromDate;
        /// <summary>
        /// 起始日期
        /// </summary>
        public DateTime FromDate
        {
            get { return _fromDate; }
            set
            {
                if (_fromDate != value)
                {
                    _fromDate = value;
                    RaisePropertyChanged("FromDate");
                }
            }
        }
        private DateTime _fromDateMaxValue;
        /// <summary>
        /// 日期选择框 起始日期最大值
        /// </summary>
        public DateTime FromDateMaxValue
        {
            get { return _fromDateMaxValue; }
            set
            {
                if (_fromDateMaxValue != value)
                {
                    _fromDateMaxValue = value;
                    RaisePropertyChanged("FromDateMaxValue");
                }
            }
        }
        private DateTime _fromDateMinValue;
        /// <summary>
        /// 日期选择框 起始日期最小值
        /// </summary>
        public DateTime FromDateMinValue
        {
            get { return _fromDateMinValue; }
            set
            {
                if (_fromDateMinValue != value)
                {
                    _fromDateMinValue = value;
                    RaisePropertyChanged("FromDateMinValue");
                }
            }
        }
        private DateTime _toDate;
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime ToDate
        {
            get { return _toDate; }
            set
            {
                if (_toDate != value)
                {
                    _toDate = value;
                    RaisePropertyChanged("ToDate");
                }
            }
        }
        private DateTime _toDateMaxValue;
        /// <summary>
        /// 日期选择框 结束日期最大值
        /// </summary>
        public DateTime ToDateMaxValue
        {
            get { return _toDateMaxValue; }
            set
            {
                if (_toDateMaxValue != value)
                {
                    _toDateMaxValue = value;
                    RaisePropertyChanged("ToDateMaxValue");
                }
            }
        }
        private DateTime _toDateMinValue;
        /// <summary>
        /// 日期选择框 结束日期最小值
        /// </summary>
        public DateTime ToDateMinValue
        {
            get { return _toDateMinValue; }
            set
            {
                if (_toDateMinValue != value)
                {
                    _toDateMinValue = value;
                    RaisePropertyChanged("ToDateMinValue");
                }
            }
        }
        private bool _customDateIsChecked;
        /// <summary>
        /// 是否选择自定义
        /// </summary>
        public bool CustomDateIsChecked
        {
            get { return _customDateIsChecked; }
            set
            {
                if (_customDateIsChecked != value)
                {
                    _customDateIsChecked = value;
                    RaisePropertyChanged("CustomDateIsChecked");
                }
            }
        }
        private bool _isForceUpdate = false;
        /// <summary>
        /// 是否强制更新
        /// </summary>
        public bool IsForceUpdate
        {
            get { return _isForceUpdate; }
            set
            {
                if (_isForceUpdate != value)
                {
                    _isForceUpdate = value;
                    RaisePropertyChanged("IsForceUpdate");
                }
            }
        }
        private ShoplistBindingViewModel _shoplistBinding;

        /// <summary>
        /// 网店列表绑定
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding
        {
            get { return _shoplistBinding; }
            set
            {
                if (_shoplistBinding != value)
                {
                    _shoplistBinding = value;
                    RaisePropertyChanged("ShoplistBinding");
                }
            }
        }
        private int _fromTimeSelectIndex;
        /// <summary>
        /// 起始时间
        /// </summary>
        public int FromTimeSelectIndex
        {
            get { return _fromTimeSelectIndex; }
            set
            {
                if (_fromTimeSelectIndex != value)
                {
                    _fromTimeSelectIndex = value;
                    RaisePropertyChanged("FromTimeSelectIndex");
                }
            }
        }
        private int _toTimeSelectIndex;
        /// <summary>
        /// 结束时间
        /// </summary>
        public int ToTimeSelectIndex
        {
            get { return _toTimeSelectIndex; }
            set
            {
                if (_toTimeSelectIndex != value)
                {
                    _toTimeSelectIndex = value;
                    RaisePropertyChanged("ToTimeSelectIndex");
                }
            }
        }
        /// <summary>
        /// Only DatePeriodChanged reads this value. An index outside 0..5 other than -1 leaves the
        /// candidate start at the current FromDate, which is then still clamped to the bounds.
        /// </summary>
        private int _datePeriodSelectedIndex;
        /// <summary>
        /// 日下载区间
        /// 0:前3个月的订单
        /// 1:前2个月的订单
        /// 2:前1个月的订单
        /// 3:前2星期的订单
        /// 4:前1星期的订单
        /// 5:前3天的订单
        /// -1:自定义
        /// </summary>
        public int DatePeriodSelectedIndex
        {
            get { return _datePeriodSelectedIndex; }
            set
            {
                if (_datePeriodSelectedIndex != value)
                {
                    _datePeriodSelectedIndex = value;
                    RaisePropertyChanged("DatePeriodSelectedIndex");
                }
            }
        }
        /// <summary>
        /// Starts empty in the constructor. CreateData appends to it rather than replacing it, and
        /// the setter raises no change notification.
        /// </summary>
        private List<string> _statusList;

        /// <summary>
        /// 订单状态列表
        /// </summary>
        public List<string> StatusList
        {
            get { return _statusList; }
            set
            {
                _statusList = value;
            }
        }

        #region 查询参数

        /// <summary>
        /// StartCreated and EndCreated are set only by CreateData, from the chosen dates and hours.
        /// </summary>
        private DateTime _startCreated;
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartCreated
        {
            get { return _startCreated; }
            set { _startCreated = value; }
        }
        private DateTime _endCreated;
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndCreated
        {
            get { return _endCreated; }
            set { _endCreated = value; }
        }

        private string _orderType;
        /// <summary>
        /// 交易类型
        /// </summary>
        public string OrderType
        {
            get { return _orderType; }
            set { _orderType = value; }
        }
        #endregion

        private OrderStatusBindingViewModel _orderStatusBinding;
        /// <summary>
        /// 订单状态绑定对象
        /// </summary>
        public OrderStatusBindingViewModel OrderStatusBinding
        {
            get { return _orderStatusBinding; }
            set
            {
                if (_orderStatusBinding != value)
                {
                    _orderStatusBinding = value;
                    RaisePropertyChanged("OrderStatusBinding");
                }
            }
        }
        /// <summary>
        /// Set by OrderStatusChanged from the second element of the selected status's
        /// DicOrderStatusProgress entry.
        /// </summary>
        private string _progress;
        /// <summary>
        /// 订单状态说明
        /// </summary>
        public string Progress
        {
            get { return _progress; }
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }
        /// <summary>
        /// 初始化从ini文件获取的值
        /// </summary>    
        public void Init()
        {
            // Order matters: SetHours builds the hour list first, then InitUI sets ToDate,
            // ToTimeSelectIndex and the min/max bounds that the "h" branch below reads.
            SetHours();
            InitUI();

            // Runs OrderStatusChanged so that Progress reflects whatever status is selected at
            // this point.
            OrderStatusChangedCommand.Execute(null);

            //默认下载天数
            string date = Zenmetra.Utility.IniAccess.GetString(iniFilePath, "downExtractOrderInfo", "DatePeriodSelectedIndex", "");
            // An empty value, which is also the default when the key is absent, sets custom mode.
            if (date.Length <= 0)
            {
                CustomDateIsChecked = true;
            }
            else if (date[0] == 'h')
            {
                // An "h" prefix is the format SaveCommandExecute writes for custom ranges: the
                // range length in hours, counted back from ToDate and ToTimeSelectIndex.
                CustomDateIsChecked = true;
                int intervalHours = 0;
                try
                {
                    // A suffix that is not numeric makes Convert.ToInt32 throw, and the catch
                    // below swallows it. The dates set by InitUI then stay as they are.
                    string daydate = date.Substring(1);
                    intervalHours = Convert.ToInt32(daydate);
                    // A value of zero or less leaves the dates untouched.
                    if (intervalHours > 0)
                    {
                        // Example: "h50" with ToTimeSelectIndex 10 gives dayCount 2 and hourDiff
                        // 2. Because 2 is not greater than 10, the start hour is 8, so the start
                        // becomes 08:00 two days before ToDate, which is 50 hours before 10:00.
                        int dayCount = intervalHours / 24;
                        int hourDiff = intervalHours % 24;
                        //跨天
                        if (hourDiff > ToTimeSelectIndex)
                        {
                            // Crossing midnight: hourDiff 5 with ToTimeSelectIndex 3 gives a start
                            // hour of 24 - 2 = 22. Since 22 > 3, dayCount gains one extra day
                            // below.
                            FromTimeSelectIndex = 24 - (hourDiff - ToTimeSelectIndex);
                        }
                        //计算的小时小于选择的小时
                        else
                        {
                            FromTimeSelectIndex = ToTimeSelectIndex - hourDiff;
                        }
                        if (FromTimeSelectIndex > ToTimeSelectIndex)
                        {
                            dayCount++;
                        }
                        // ToDate comes from InitUI, and it is tomorrow when the current hour is
                        // 23.
                        DateTime shopStartDate = this.ToDate;
                        FromDate = shopStartDate.Date.AddDays(dayCount * -1);
                        // Clamps to the InitUI bounds (90 days back to now). Only the date is
                        // clamped, not FromTimeSelectIndex, so a clamped range is shorter than the
                        // saved hours.
                        if (FromDate < FromDateMinValue)
                        {
                            FromDate = FromDateMinValue;
                        }
                        else if (FromDate > FromDateMaxValue)
                        {
                            FromDate = FromDateMaxValue;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
            else
            {
                try
                {
                    // A numeric value restores a preset index. Setting the property does not move
                    // the dates; DatePeriodChangedCommand at the end of Init does that.
                    DatePeriodSelectedIndex = Convert.ToInt32(date);
                }
                catch (Exception ex)
                {
                    // Anything that is neither "h…" nor a number switches to custom mode.
                    this.CustomDateIsChecked = true;
                }
            }

            //订单状态
            string shopStatus = Zenmetra.Utility.IniAccess.GetString(iniFilePath, "downExtractOrderInfo", "StatusList", "");
            // Selects the first status whose Code equals the saved string. If none matches,
            // SelectItem keeps its current value.
            for (int i = 0; i < OrderStatusBinding.OrderStatus.Count; i++)
            {
                CodeNameListItem codeListItem = OrderStatusBinding.OrderStatus[i];
                bool flag;
                flag = codeListItem.Code == shopStatus;

                if (flag)
                {
                    OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus[i];
                    break;
                }
            }

            // Applies the current DatePeriodSelectedIndex to FromDate and ToDate.
            // DatePeriodChanged returns early only when the index is -1.
            DatePeriodChangedCommand.Execute(null);
        }
        /// <summary>
        /// 填充小时列表 00:00 - 23:00
        /// </summary>
        private void SetHours()
        {
            // Builds "00:00" to "23:00". Values below 10 get a leading zero, so list position
            // equals the hour.
            Hours = new ObservableCollection<string>();
            int h_value = 0;
            while (h_value < 24)
            {
                if (h_value >= 10)
                {
                    Hours.Add(string.Format("{0}:00", h_value));
                }
                else
                {
                    Hours.Add(string.Format("0{0}:00", h_value));
                }
                h_value++;
            }
        }
        /// <summary>
        /// 初始化界面
        /// </summary>
        private void InitUI()
        {
            // "Now" here comes from SyncSession.GetLocalNow, not from DateTime.Now.
            DateTime date = SyncSession.GetLocalNow(); //当前日期
            int DayBeforeMax = 90;
            FromTimeSelectIndex = date.Hour;
            // The end defaults to the next whole hour. Examples: at 14:35, FromTime is 14, ToDate
            // is today and ToTime is 15. At 23:10, ToDate is tomorrow at midnight and ToTime is 0.
            if (date.Hour != 23)
            {
                ToDate = date;
                ToTimeSelectIndex = date.Hour + 1;
            }
            else
            {
                ToDate = date.Date.AddDays(1);
                ToTimeSelectIndex = 0;
            }

            // The start may go back at most 90 days and defaults to 7 days back. Both minimums
            // share that 90-day limit, and the latest start is now.
            DateTime FromDateBefore = date.AddDays(-DayBeforeMax);
            FromDate = date.AddDays(-7);
            FromDateMinValue = FromDateBefore;
            ToDateMinValue = FromDateBefore;
            FromDateMaxValue = date;
            // The end may reach the last second of today. At hour 23 it may reach the last second
            // of tomorrow, so the wrapped ToDate set above stays inside the range.
            if (date.Hour != 23)
            {
                ToDateMaxValue = date.Date.AddDays(1).AddSeconds(-1);
            }
            else
            {
                ToDateMaxValue = date.Date.AddDays(2).AddSeconds(-1);
            }
        }
        private void OrderStatusChanged()
        {
            // With no selection, Progress keeps its previous text.
            CodeNameListItem selectItem = OrderStatusBinding.SelectItem;
            if (selectItem != null)
                Progress = OrderStatusBinding.DicOrderStatusProgress[selectItem.Code][1];
        }
        private void Help()
        {
           // Opens the status explanation window modally and returns when it is closed.
           StatusNote viewShopStatus=new StatusNote();
            viewShopStatus.ShowDialog();
        }
        /// <summary>
        /// 下载日期区间变化时，起始日期和截至日期的选择范围跟着变化
        /// </summary>
        private void DatePeriodChanged()
        {
            // -1 means custom mode; the dates are left for the user to pick.
            if (DatePeriodSelectedIndex == -1)
            {
                return;
            }
            CustomDateIsChecked = false;

            // Reads DateTime.Now and applies the same next-hour rule as InitUI. At hour 23, ToDate
            // keeps the time of day but moves one day forward, and ToTime becomes 0.
            DateTime now = DateTime.Now;
            if (now.Hour != 23)
            {
                ToDate = now;
                ToTimeSelectIndex = now.Hour + 1;
            }
            else
            {
                ToDate = now.AddDays(1);
                ToTimeSelectIndex = 0;
            }

            // Starts from the current FromDate, so an index outside 0..5 changes only the
            // clamping.
            DateTime dt = FromDate;
            switch (DatePeriodSelectedIndex)
            {
                case 0:
                    dt = now.AddMonths(-3);
                    break;
                case 1:
                    dt = now.AddMonths(-2);
                    break;
                case 2:
                    dt = now.AddMonths(-1);
                    break;
                case 3:
                    dt = now.AddDays(-14);
                    break;
                case 4:
                    dt = now.AddDays(-7);
                    break;
                case 5:
                    dt = now.AddDays(-3);
                    break;
            }

            // Clamps to the InitUI bounds. Three months can exceed 90 days, and then case 0 yields
            // FromDateMinValue.
            if (dt < FromDateMinValue)
            {
                FromDate = FromDateMinValue;
            }
            else if (dt > FromDateMaxValue)
            {
                FromDate = FromDateMaxValue;
            }
            else
            {
                FromDate = dt;
            }
        }
        private void CustomDateSelectDate()
        {
            // With the index at -1, later period changes return early and the user's dates stand.
            DatePeriodSelectedIndex = -1;
        }
        /// <summary>
        /// Validates the window, saves the period and status to the ini file, builds the query
        /// parameters and closes the dialog. Any exception is logged and the dialog stays open.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            try
            {
                DateTime dateTo;
                var userInfo = ShoplistBinding.ShoplistSelectedItem;
                // Rejects an end day before the start day, or the same day with an end hour not
                // after the start hour. Example: the 10th at 15 to the 10th at 15 is rejected, and
                // nothing is saved.
                bool isSelectDate = this.ToDate.Date < this.FromDate.Date || (this.ToDate.Date.Equals(this.FromDate.Date) && this.ToTimeSelectIndex <= this.FromTimeSelectIndex);
                if (isSelectDate)
                {
                    MessageBoxHelper.ShowMessage("終了時間は開始時間より大き値を設定してください。");
                    return;
                }
                //记录起始日期
                if (CustomDateIsChecked)
                {
                    try
                    {
                        // Range length in hours: whole days between the two dates times 24, plus
                        // the hour difference. Example: the 8th at 08 to the 10th at 10 gives 48 +
                        // 2 = 50, saved as "h50", which Init turns back into two days and hour 8.
                        int hour = 0;
                        TimeSpan timeDiff;
                        dateTo = this.ToDate.Date;
                        if (dateTo.Equals(FromDate.Date))
                        {
                            //同一天的
                            hour += (ToTimeSelectIndex - FromTimeSelectIndex);
                        }
                        else
                        {
                            timeDiff = dateTo.Subtract(FromDate.Date);
                            hour = (int)timeDiff.TotalHours;
                            hour += (ToTimeSelectIndex - FromTimeSelectIndex);
                        }
                        IniAccess.WriteString(iniFilePath, "downExtractOrderInfo", "DatePeriodSelectedIndex", "h" + hour);
                    }
                    catch (Exception ex)
                    {

                    }

                }
                else
                {
                    // Saves the preset index as a plain decimal string, the form Init parses back.
                    IniAccess.WriteString(iniFilePath, "downExtractOrderInfo", "DatePeriodSelectedIndex", DatePeriodSelectedIndex.ToString());
                }

                // If no status is selected this throws. The outer catch then logs it, and the
                // window does not close.
                CodeNameListItem codeNameListItemStatus = OrderStatusBinding.SelectItem;
                selectedStatus = codeNameListItemStatus.Code;
                IniAccess.WriteString(iniFilePath, "downExtractOrderInfo", "StatusList", selectedStatus);
                CreateData(selectedStatus);
                // DialogResult is set to true only after both ini writes and CreateData have
                // succeeded.
                win.DialogResult = true;
                win.Close();
            }
            catch (Exception ex)
            {
                log.Error("网店保存错误" + ex.ToString()); ;
            }
        }
        /// <summary>
        /// 组装下载参数
        /// </summary>
        /// <param name="selectedStatus"></param>
        private void CreateData(string selectedStatus)
        {
            // Builds text such as "yyyy-MM-dd 8:00:00", with the hour not zero-padded, and parses
            // it. The end uses ToDate's date part with ToTimeSelectIndex.
            StartCreated = DateTime.Parse(this.FromDate.ToString("yyyy-MM-dd") + " " + this.FromTimeSelectIndex + ":00:00");
            EndCreated = DateTime.Parse(this.ToDate.Date.ToString("yyyy-MM-dd") + " " + this.ToTimeSelectIndex + ":00:00");

            // "ALL" expands to the five specific codes. Any code not listed here adds nothing,
            // which leaves StatusList as it was.
            if (selectedStatus == "ALL")
            {
                StatusList.Add("WAIT_BUYER_PAY");
                StatusList.Add("WAIT_SELLER_SEND_GOODS");
                StatusList.Add("WAIT_BUYER_CONFIRM_GOODS");
                StatusList.Add("TRADE_SUCCESS");
                StatusList.Add("TRADE_CLOSED");
            }
            else if (selectedStatus == "WAIT_BUYER_PAY")
            {
                StatusList.Add("WAIT_BUYER_PAY");
            }
            else if (selectedStatus == "WAIT_SELLER_SEND_GOODS")
            {
                StatusList.Add("WAIT_SELLER_SEND_GOODS");
            }
            else if (selectedStatus == "WAIT_BUYER_CONFIRM_GOODS")
            {
                StatusList.Add("WAIT_BUYER_CONFIRM_GOODS");
            }
            else if (selectedStatus == "TRADE_SUCCESS")
            {
                StatusList.Add("TRADE_SUCCESS");
            }
            else if (selectedStatus == "TRADE_CLOSED")
            {
                StatusList.Add("TRADE_CLOSED");
            }
        }

    }
}
