/*
 * View model for a dialog that picks a time window and an order status for downloading one shop's
 * orders, and saves those choices in an INI file under the shop's directory. After construction,
 * Init must be called: it builds the hour list and the date bounds, then applies the saved
 * TimePeriod and Source values on top of them. The preset commands and the custom-date command
 * change FromDate, ToDate and the hour indexes between those bounds. SaveCommandExecute checks
 * that the window runs forward and writes the choices back to the INI file. It then fills
 * StartCreated, EndCreated and StatusList and closes the window with DialogResult true.
 */
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Zenmetra.Helper;
using Zenmetra.Utility;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 订单下载VM
    /// </summary>
    public class DownMGJOrderViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Used only by SaveCommandExecute to log any exception raised while saving.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Directory returned by the shop loader for the login; the INI file sits inside it.
        /// </summary>
        private string basePath;

        /// <summary>
        /// Full INI path, built from basePath and a resource lookup. Init reads TimePeriod and
        /// Source from its SecSetting section, and SaveCommandExecute writes them back.
        /// </summary>
        private string iniFileName;

        /// <summary>
        /// Code of the order status selected at save time, as written to the INI file.
        /// </summary>
        private string source;

        public DownMGJOrderViewModel(LoginInfo login)
        {
            basePath = LoginSupport.ShopLoader.GetShopKey(login);
            iniFileName = System.IO.Path.Combine(basePath, Resources2.ResourceLookup.GetString2(107834));
            // Commands are wired here; Init later runs OrderStatusChangedCommand and
            // DatePeriodChangedCommand directly.
            OrderStatusChangedCommand = new DelegateCommand(OrderStatusChangedExecute);
            HelpCommand = new DelegateCommand(StatusNoteExecute);
            DatePeriodChangedCommand = new DelegateCommand(DatePeriodChangedExecute);
            // The custom-date command only sets the preset index to -1, which makes
            // DatePeriodChangedExecute return without touching the dates.
            CustomDateCommand = new DelegateCommand(ClearFlag);
            StatusList = new List<string>();
            // Init's Source loop searches this binding's OrderStatus list, and
            // OrderStatusChangedExecute reads its progress dictionary.
            OrderStatusBinding = new OrderStatusBindingViewModel(null);
            // The shop list holds only the login passed in, so the dialog always works on that
            // single shop.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo> { login } };
        }

        /// <summary>
        /// 订单类型
        /// </summary>
        public DelegateCommand OrderStatusChangedCommand { get; set; }
        /// <summary>
        /// 帮助命令
        /// </summary>
        public DelegateCommand HelpCommand { get; set; }
        /// <summary>
        /// 日期类型Changed
        /// </summary>
        public DelegateCommand DatePeriodChangedCommand { get; set; }

        /// <summary>
        /// 订单时间类型选择Changed
        /// </summary>
        public DelegateCommand CustomDateCommand { get; set; }

        /// <summary>
        /// 获取时间段
        /// </summary>
        private ObservableCollection<string> _Hours;
        /// <summary>
        /// 获取时间段
        /// </summary>
        public ObservableCollection<string> Hours
        {
            get { return _Hours; }
            set
            {
                // Like every setter below, it raises the change notification only when the value
                // actually differs.
                if (_Hours != value)
                {
                    _Hours = value;
                    RaisePropertyChanged("Hours");
                }
            }
        }

        /// <summary>
        /// FromDate
        /// </summary>
        private DateTime _FromDate;
        /// <summary>
        /// FromDate
        /// </summary>
        public DateTime FromDate
        {
            get { return _FromDate; }
            set
            {
                if (_FromDate != value)
                {
                    _FromDate = value;
                    RaisePropertyChanged("FromDate");
                }
            }
        }

        /// <summary>
        /// FromDateMaxValue
        /// </summary>
        private DateTime _FromDateMaxValue;
        /// <summary>
        /// FromDateMaxValue
        /// </summary>
        public DateTime FromDateMaxValue
        {
            get { return _FromDateMaxValue; }
            set
            {
                if (_FromDateMaxValue != value)
                {
                    _FromDateMaxValue = value;
                    RaisePropertyChanged("FromDateMaxValue");
                }
            }
        }

        /// <summary>
        /// FromDateMinValue
        /// </summary>
        private DateTime _FromDateMinValue;
        /// <summary>
        /// FromDateMinValue
        /// </summary>
        public DateTime FromDateMinValue
        {
            get { return _FromDateMinValue; }
            set
            {
                if (_FromDateMinValue != value)
                {
                    _FromDateMinValue = value;
                    RaisePropertyChanged("FromDateMinValue");
                }
            }
        }

        /// <summary>
        /// ToDate
        /// </summary>
        private DateTime _ToDate;
        /// <summary>
        /// ToDate
        /// </summary>
        public DateTime ToDate
        {
            get { return _ToDate; }
            set
            {
                if (_ToDate != value)
                {
                    _ToDate = value;
                    RaisePropertyChanged("ToDate");
                }
            }
        }

        /// <summary>
        /// ToDateMaxValue
        /// </summary>
        private DateTime _ToDateMaxValue;

        public DateTime ToDateMaxValue
        {
            get { return _ToDateMaxValue; }
            set
            {
                if (_ToDateMaxValue != value)
                {
                    _ToDateMaxValue = value;
                    RaisePropertyChanged("ToDateMaxValue");
                }
            }
        }

        /// <summary>
        /// ToDateMinValue
        /// </summary>
        private DateTime _ToDateMinValue;

        public DateTime ToDateMinValue
        {
            get { return _ToDateMinValue; }
            set
            {
                if (_ToDateMinValue != value)
                {
                    _ToDateMinValue = value;
                    RaisePropertyChanged("ToDateMinValue");
                }
            }
        }

        /// <summary>
        /// CustomDateIsChecked
        /// </summary>
        private bool _CustomDateIsChecked;
        /// <summary>
        /// CustomDateIsChecked
        /// </summary>
        public bool CustomDateIsChecked
        {
            get { return _CustomDateIsChecked; }
            set
            {
                if (_CustomDateIsChecked != value)
                {
                    _CustomDateIsChecked = value;
                    RaisePropertyChanged("CustomDateIsChecked");
                }
            }
        }

        /// <summary>
        /// IsForceUpdate
        /// </summary>
        private bool _IsForceUpdate;
        /// <summary>
        /// IsForceUpdate
        /// </summary>
        public bool IsForceUpdate
        {
            get { return _IsForceUpdate; }
            set
            {
                if (_IsForceUpdate != value)
                {
                    _IsForceUpdate = value;
                    RaisePropertyChanged("IsForceUpdate");
                }
            }
        }

        /// <summary>
        /// 店铺绑定
        /// </summary>
        private ShoplistBindingViewModel _ShoplistBinding;
        /// <summary>
        /// 店铺绑定
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding
        {
            get { return _ShoplistBinding; }
            set
            {
                if (_ShoplistBinding != value)
                {
                    _ShoplistBinding = value;
                    RaisePropertyChanged("ShoplistBinding");
                }
            }
        }

        /// <summary>
        /// FromTimeSelectIndex
        /// </summary>
        private int _FromTimeSelectIndex;
        /// <summary>
        /// FromTimeSelectIndex
        /// </summary>
        public int FromTimeSelectIndex
        {
            get { return _FromTimeSelectIndex; }
            set
            {
                if (_FromTimeSelectIndex != value)
                {
                    _FromTimeSelectIndex = value;
                    RaisePropertyChanged("FromTimeSelectIndex");
                }
            }
        }

        /// <summary>
        /// ToTimeSelectIndex
        /// </summary>
        private int _ToTimeSelectIndex;
        /// <summary>
        /// ToTimeSelectIndex
        /// </summary>
        public int ToTimeSelectIndex
        {
            get { return _ToTimeSelectIndex; }
            set
            {
                if (_ToTimeSelectIndex != value)
                {
                    _ToTimeSelectIndex = value;
                    RaisePropertyChanged("ToTimeSelectIndex");
                }
            }
        }

        /// <summary>
        /// DatePeriodSelectedIndex
        /// </summary>
        private int _DatePeriodSelectedIndex;
        /// <summary>
        /// DatePeriodSelectedIndex
        /// </summary>
        public int DatePeriodSelectedIndex
        {
            get { return _DatePeriodSelectedIndex; }
            set
            {
                if (_DatePeriodSelectedIndex != value)
                {
                    _DatePeriodSelectedIndex = value;
                    RaisePropertyChanged("DatePeriodSelectedIndex");
                }
            }
        }

        /// <summary>
        /// StartCreated
        /// </summary>
        public DateTime StartCreated { get; set; }

        /// <summary>
        /// EndCreated
        /// </summary>
        public DateTime EndCreated { get; set; }

        /// <summary>
        /// OrderType
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// 缓存订单状态码
        /// </summary>
        public List<string> StatusList { get; set; }

        /// <summary>
        /// 订单类型绑定
        /// </summary>
        private OrderStatusBindingViewModel _OrderStatusBinding;
        /// <summary>
        /// 订单类型绑定
        /// </summary>
        public OrderStatusBindingViewModel OrderStatusBinding
        {
            get { return _OrderStatusBinding; }
            set
            {
                if (_OrderStatusBinding != value)
                {
                    _OrderStatusBinding = value;
                    RaisePropertyChanged("OrderStatusBinding");
                }
            }
        }

        /// <summary>
        /// Progress
        /// </summary>
        private string _Progress;
        /// <summary>
        /// Progress
        /// </summary>
        public string Progress
        {
            get { return _Progress; }
            set
            {
                // string.Equals compares the values by ordinal rules and accepts null on either
                // side, so setting null twice raises nothing.
                if (!string.Equals(_Progress, value))
                {
                    _Progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // InitHours and InitDatePeriod must run first, because the "h" branch below computes
            // from ToDate, ToTimeSelectIndex and the From bounds that they set.
            InitHours();
            InitDatePeriod();
            // Sets Progress from whatever status is selected at this point; with no selection,
            // Progress is left unchanged.
            OrderStatusChangedCommand.Execute(null);

            // TimePeriod takes three forms: empty keeps the default custom dates, "h" plus a
            // number is a custom span in hours, and anything else is read as a preset index.
            String timeIni = IniAccess.GetString(iniFileName, "SecSetting", "TimePeriod", "");
            if (timeIni.Length == 0)
            {
                CustomDateIsChecked = true;
            }
            else if (timeIni[0] == 'h')
            {
                CustomDateIsChecked = true;
                try
                {
                    // A non-numeric suffix throws here, and the empty catch keeps the defaults
                    // with custom dates checked; zero or negative spans are ignored the same way.
                    var time = Convert.ToInt32(timeIni.Substring(1));
                    if (time > 0)
                    {
                        // This splits the span into whole days and leftover hours counted back
                        // from the end hour. For example, 30 hours with the end hour at 3 gives
                        // offsetHour 6 and offsetDay 1. Since 6 > 3, the start hour becomes 24 - 3
                        // = 21. Because 21 > 3, one more day is added, so the start is 21:00 two
                        // days before ToDate, exactly 30 hours earlier.
                        var offsetHour = time % 24;
                        var offsetDay = time / 24;
                        if (offsetHour > ToTimeSelectIndex)
                        {
                            FromTimeSelectIndex = 24 - (offsetHour - ToTimeSelectIndex);
                        }
                        else
                        {
                            FromTimeSelectIndex = ToTimeSelectIndex - offsetHour;
                        }
                        if (FromTimeSelectIndex > ToTimeSelectIndex)
                        {
                            ++offsetDay;
                        }
                        var maxDate = ToDate;
                        maxDate = maxDate.Date;
                        FromDate = maxDate.AddDays(offsetDay * -1);
                        // The computed start date is clamped into the range set by InitDatePeriod.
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
                catch
                {

                }
            }
            else
            {
                try
                {
                    // The index is stored without a range check. DatePeriodChangedExecute leaves
                    // FromDate unchanged for values outside 0 to 5, and text that is not a number
                    // switches to custom dates.
                    DatePeriodSelectedIndex = Convert.ToInt32(timeIni);
                }
                catch
                {
                    CustomDateIsChecked = true;
                }
            }

            // Source defaults to "0". The first status whose Code string equals it becomes
            // selected, and if none matches, the selection stays as it was.
            String sourceIni = IniAccess.GetString(iniFileName, "SecSetting", "Source", "0");
            for (int i = 0; i < OrderStatusBinding.OrderStatus.Count; i++)
            {
                CodeNameListItem item = OrderStatusBinding.OrderStatus[i];
                if ((item.Code as String) == sourceIni)
                {
                    OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus[i];
                    break;
                }
            }

            // Applies the preset for DatePeriodSelectedIndex, which rewrites both end points and
            // clears CustomDateIsChecked. This does nothing only when the index is -1.
            DatePeriodChangedCommand.Execute(null);
        }

        /// <summary>
        /// 初始化时间
        /// </summary>
        private void InitHours()
        {
            // Builds 24 two-digit labels from "00" to "23"; a label's position equals its hour, so
            // the From and To select indexes are hours of the day.
            Hours = new ObservableCollection<string>();
            for (int i = 0; i < 24; i++)
            {
                if (i < 10)
                    Hours.Add("0" + i);
                else
                    Hours.Add("" + i);
            }
        }

        private void InitDatePeriod()
        {
            // The defaults use the synchronized clock's local time, while DatePeriodChangedExecute
            // uses DateTime.Now.
            DateTime value = Clock.SyncSession.GetLocalNow();
            int MAX_DAYS = 90;
            // The default window ends at the start of the next hour. At 14:20, for example, the
            // hours are 14 and 15. At 23:xx the end rolls over to hour 0 of the next day.
            FromTimeSelectIndex = value.Hour;
            if (value.Hour != 23)//显示前24小时的时间段
            {
                ToDate = value;
                ToTimeSelectIndex = value.Hour + 1;
            }
            else
            {
                ToDate = value.Date.AddDays(1);
                ToTimeSelectIndex = 0;
            }

            // Both start pickers allow dates back to 90 days before now. The start defaults to
            // seven days ago and can be no later than now.
            var date = value.AddDays(-MAX_DAYS);
            FromDate = value.AddDays(-7);  ////默认选中时间为周
            FromDateMinValue = date;
            ToDateMinValue = date;
            FromDateMaxValue = value;

            // The latest end date is the last second of today, or of tomorrow when the end rolled
            // over past 23:00, so the rolled-over ToDate stays within range.
            if (value.Hour != 23)
            {
                ToDateMaxValue = value.Date.AddDays(1).AddSeconds(-1);
            }
            else
            {
                ToDateMaxValue = value.Date.AddDays(2).AddSeconds(-1);
            }
        }

        private void OrderStatusChangedExecute()
        {
            // Progress is element 1 of the entry stored under the selected status code; a null
            // selection leaves it unchanged.
            CodeNameListItem item = OrderStatusBinding.SelectItem;
            if (item != null)
                Progress = OrderStatusBinding.DicOrderStatusProgress[item.Code as String][1];
        }

        private void StatusNoteExecute()
        {
            // Opens the status explanation window modally and returns when it closes.
            StatusNote dialog = new StatusNote();
            dialog.ShowDialog();
        }

        /// <summary>
        /// 日期类型Changed 执行方法
        /// </summary>
        private void DatePeriodChangedExecute()
        {
            // An index of -1, set by ClearFlag, means custom dates are in use, so the preset logic
            // is skipped.
            if (DatePeriodSelectedIndex == -1)
            {
                return;
            }
            CustomDateIsChecked = false;

            // The end point is recomputed from the current time in the same way as in
            // InitDatePeriod. In the 23:00 case, however, a whole day is added to the full
            // timestamp rather than to its date.
            var date = DateTime.Now;
            if (date.Hour != 23)
            {
                ToDate = date;
                ToTimeSelectIndex = date.Hour + 1;
            }
            else
            {
                ToDate = date.AddDays(1);
                ToTimeSelectIndex = 0;
            }

            // Starting from FromDate lets an index outside 0 to 5 fall through the default case
            // and keep the current start.
            DateTime value = FromDate;
            switch (DatePeriodSelectedIndex)
            {
                case 0://三个月
                    value = date.AddMonths(-3);
                    break;
                case 1://两个月
                    value = date.AddMonths(-2);
                    break;
                case 2://一个月
                    value = date.AddMonths(-1);
                    break;
                case 3://两周
                    value = date.AddDays(-14);
                    break;
                case 4://一周
                    value = date.AddDays(-7);
                    break;
                case 5://三天
                    value = date.AddDays(-3);
                    break;
                default:
                    break;
            }
            // Month presets can reach further back than the 90-day minimum set at init; three
            // months can be 92 days, for example. In that case the start is clamped to
            // FromDateMinValue.
            if (value < FromDateMinValue)
            {
                FromDate = FromDateMinValue;
            }
            else if (value > FromDateMaxValue)
            {
                FromDate = FromDateMaxValue;
            }
            else
            {
                FromDate = value;
            }
        }

        private void ClearFlag()
        {
            // Marks that no preset is active, so DatePeriodChangedExecute returns early.
            DatePeriodSelectedIndex = -1;
        }

        /// <summary>
        /// 保存同步
        /// </summary>
        /// <param name="win"></param>
        protected override void SaveCommandExecute(Window win)
        {
            // The outer catch logs any exception from the steps below and leaves the window open.
            try
            {
                // The window must run forward. The end date cannot be before the start date, and
                // on the same day the end hour must be strictly greater; a window from 9 to 9 on
                // one day is rejected.
                if (!(ToDate.Date < FromDate.Date) && !(ToDate.Date == FromDate.Date && ToTimeSelectIndex <= FromTimeSelectIndex))
                {
                    var info = ShoplistBinding.ShoplistSelectedItem;
                    if (!CustomDateIsChecked)
                    {
                        // A preset is stored as its index, which Init reads back through the
                        // numeric branch.
                        IniAccess.WriteString(iniFileName, "SecSetting", "TimePeriod", DatePeriodSelectedIndex.ToString());
                    }
                    else
                    {
                        try
                        {
                            // A custom window is stored as "h" plus its length in hours. For
                            // example, from day D at 21 to D+2 at 3 gives 48 + (3 - 21) = 30, so
                            // "h30" is written, and Init turns that back into the same window.
                            var hour = 0;
                            if (!ToDate.Date.Equals(FromDate.Date))
                            {
                                var timeSpan = ToDate.Date.Subtract(FromDate.Date);
                                hour = (int)timeSpan.TotalHours;
                            }
                            hour += (ToTimeSelectIndex - FromTimeSelectIndex);
                            IniAccess.WriteString(iniFileName, "SecSetting", "TimePeriod", string.Format("h{0}", hour));
                        }
                        catch
                        {

                        }
                    }
                    // The selected status code becomes the new Source value, and the same code
                    // selects the statuses in SetDatePeriodDate.
                    var item = OrderStatusBinding.SelectItem;
                    source = item.Code as String;
                    IniAccess.WriteString(iniFileName, "SecSetting", "Source", source);
                    // StartCreated, EndCreated and StatusList are filled before DialogResult is
                    // set to true and the window closes.
                    SetDatePeriodDate(source);
                    win.DialogResult = true;
                    win.Close();
                }
                else
                {
                    // Shown when the end point is not later than the start point; the window stays
                    // open.
                    Dialogs.MessageBoxHelper.ShowMessage("动态服务订单同步开始时间点必须小于结束时间点");
                }
            }
            catch (Exception ex)
            {
                logger.Error("链接动态服务失败，错误信息：" + ex.ToString());
            }
        }

        private void SetDatePeriodDate(string status)
        {
            // The date text and the unpadded hour index are joined into an ISO-like string and
            // parsed back. For example, index 9 gives 09:00 on FromDate's day, and an end index of
            // 0 gives midnight.
            StartCreated = DateTime.Parse(FromDate.ToString("yyyy-MM-dd") + "T" + FromTimeSelectIndex + ":00:00");
            EndCreated = DateTime.Parse(ToDate.Date.ToString("yyyy-MM-dd") + "T" + ToTimeSelectIndex + ":00:00");

            // "ALL" adds all five status codes. Each of the five single codes adds only itself,
            // and any other value, such as the default "0", adds nothing. Entries are appended to
            // the list created in the constructor, which is not cleared here.
            if (status == "ALL")
            {
                StatusList.Add("WAIT_SELLER_SEND_GOODS");
                StatusList.Add("SELLER_CONSIGNED_PART");
                StatusList.Add("WAIT_BUYER_CONFIRM_GOODS");
                StatusList.Add("TRADE_BUYER_SIGNED");
                StatusList.Add("TRADE_CLOSED");
            }
            else if (status == "WAIT_SELLER_SEND_GOODS")
            {
                StatusList.Add("WAIT_SELLER_SEND_GOODS");
            }
            else if (status == "SELLER_CONSIGNED_PART")
            {
                StatusList.Add("SELLER_CONSIGNED_PART");
            }
            else if (status == "WAIT_BUYER_CONFIRM_GOODS")
            {
                StatusList.Add("WAIT_BUYER_CONFIRM_GOODS");
            }
            else if (status == "TRADE_BUYER_SIGNED")
            {
                StatusList.Add("TRADE_BUYER_SIGNED");
            }
            else if (status == "TRADE_CLOSED")
            {
                StatusList.Add("TRADE_CLOSED");
            }
        }
    }
}
