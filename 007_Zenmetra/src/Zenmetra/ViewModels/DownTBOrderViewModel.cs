/*
 * Backs a dialog where the user picks a shop, an order status and a creation-time window before a
 * manual order download. Init builds the hour, minute and second choice lists and sets default
 * dates bounded to the last 90 days. It then restores the last saved period, status and
 * IsDownloadMJS flag from a per-shop INI file. The period and date-edit commands recompute
 * FromDate and ToDate and rebuild the hour and minute lists, so times after the current moment are
 * not offered for today. SaveCommandExecute checks the window, writes the choices back and calls
 * SetOrderType to fill StartCreated, EndCreated, StatusList and OrderType.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.Mvvm;
using Zenmetra.Models;
using Zenmetra.Helper;
using System.Collections.ObjectModel;
using log4net;
using System.Reflection;
using Zenmetra.Utility;
using Zenmetra.Views;
using System.Windows;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 手动下载淘宝订单
    /// </summary>
    public class DownTBOrderViewModel : ZenmetraViewModel
    {

        /// <summary>
        /// 日志记录
        /// </summary>
        private static readonly ILog log =
           LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string mReservedText = null;

        /// <summary>
        /// 配置文件
        /// </summary>
        private string mConfigFile = null;

        private bool mReservedFlag = false;

        /// <summary>
        /// 选中的订单状态代码
        /// </summary>
        private string mOrderStatusCode = null;

        /// <summary>
        /// 下载窗口
        /// </summary>
        private DownTBOrder mDownTBOrder = null;

        /// <summary>
        /// 下载界面显示。开始的时间列表；小时
        /// </summary>
        private ObservableCollection<string> mHours = null;

        /// <summary>
        /// 下载界面显示。终点时间列表；小时
        /// </summary>
        private ObservableCollection<string> mToHours = null;

        /// <summary>
        /// 下载界面显示。时间列表；秒
        /// </summary>
        private ObservableCollection<string> mSeconds = null;

        /// <summary>
        /// 下载界面显示。开始的时间列表；分钟
        /// </summary>
        private ObservableCollection<string> mMinute = null;

        /// <summary>
        /// 下载界面显示。终点时间列表；分钟
        /// </summary>
        private ObservableCollection<string> mToMinute = null;

        /// <summary>
        /// 开始时间
        /// </summary>
        private DateTime mFromDate;

        /// <summary>
        /// 开始时间的最大比较
        /// </summary>
        private DateTime mFromDateMaxValue;

        /// <summary>
        /// 开始时间的最小比较
        /// </summary>
        private DateTime mFromDateMinValue;

        /// <summary>
        /// 结束时间
        /// </summary>
        private DateTime mToDate;

        /// <summary>
        /// 结束时间的最大比较
        /// </summary>
        private DateTime mToDateMaxValue;

        /// <summary>
        /// 结束时间的最小比较
        /// </summary>
        private DateTime mToDateMinValue;

        /// <summary>
        /// 自定义时间选项是否为True
        /// </summary>
        private bool mCustomDateIsChecked = false;

        /// <summary>
        /// 店铺信息选择
        /// </summary>
        private ShoplistBindingViewModel mShoplistBinding = null;

        /// <summary>
        /// 开始的时间选择列表的选中项
        /// </summary>
        private int mFromTimeSelectIndex;

        /// <summary>
        /// 开始的时间选择列表的选中项_分
        /// </summary>
        private int mFromMinuteSelectIndex;

        /// <summary>
        /// 开始的时间选择列表的选中项_秒
        /// </summary>
        private int mFromSecondsSelectIndex;

        /// <summary>
        /// 结束时间选择列表的选中项
        /// </summary>
        private int mToTimeSelectIndex;

        /// <summary>
        /// 结束时间选择列表的选中项_分
        /// </summary>
        private int mToTimeMinuteSelectIndex;

        /// <summary>
        /// 结束时间选择列表的选中项_秒
        /// </summary>
        private int mToTimeSecondsSelectIndex;

        /// <summary>
        /// 日期选择列表的选中项
        /// </summary>
        private int mDatePeriodSelectedIndex = -1;

        /// <summary>
        /// 强制更新
        /// </summary>
        private bool mIsForceUpdate = false;

        /// <summary>
        /// 是否下载麦家交商品
        /// </summary>
        private bool mIsDownloadMJS = false;

        /// <summary>
        /// 订单状态
        /// </summary>
        private List<string> mStatusList = null;

        /// <summary>
        /// 订单状态绑定
        /// </summary>
        private OrderStatusBindingViewModel mOrderStatusBinding = null;


        /// <summary>
        /// 下载的进度
        /// </summary>
        private string _Progress = @"";
        /// <summary>
        /// Wires each command to its handler and fills the shop list with the shops that pass
        /// IsTaoBaoShop, preselecting the given login. No time lists or dates are set here, so Init
        /// must run before the date commands, which clear and refill those collections.
        /// </summary>
        public DownTBOrderViewModel(LoginInfo login)
        {
            // The INI path combines the login's shop key with a resource string, so saved choices
            // are kept per shop key; Init reads this file and SaveCommandExecute writes it.
            this.mConfigFile = System.IO.Path.Combine(LoginSupport.ShopLoader.GetShopKey(login), Resources2.ResourceLookup.GetString2(107834));
            this.OrderStatusChangedCommand = new DelegateCommand(this.OnOrderStatusChanged);
            this.HelpCommand = new DelegateCommand(this.ShowStatusNote);
            this.DatePeriodChangedCommand = new DelegateCommand(this.OnDatePeriodChanged);
            this.CustomDateCommand = new DelegateCommand(this.OnCustomDate);
            this.EditToDateCommand = new DelegateCommand<DateTime>(this.OnEditToDate);
            this.EditFromDateCommand = new DelegateCommand<DateTime>(this.OnEditFromDate);
            this.DownloadSearchTradeCommand = new DelegateCommand<DownTBOrder>(this.OnDownloadSearchTrade);
            this.StatusList = new List<string>();
            // Built with a null argument. Init matches its OrderStatus items against the saved
            // status code, and OnOrderStatusChanged reads its SelectItem and
            // DicOrderStatusProgress.
            this.OrderStatusBinding = new OrderStatusBindingViewModel(null);
            // SaveCommandExecute casts ShoplistSelectedItem to LoginInfo, so the selected item has
            // to remain a LoginInfo.
            this.ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo>(System.Linq.Enumerable.Where(LoginSupport.ShopLoader.LoadShopCollection().List, IsTaoBaoShop)), ShoplistSelectedItem = login };
        }


        /// <summary>
        /// 订单状态改变命令
        /// </summary>
        public DelegateCommand OrderStatusChangedCommand { get; set; }

        /// <summary>
        /// 帮助的命令
        /// </summary>
        public DelegateCommand HelpCommand { get; set; }

        /// <summary>
        /// 日期区间发生改变的命令
        /// </summary>
        public DelegateCommand DatePeriodChangedCommand { get; set; }

        /// <summary>
        /// 自定义日期
        /// </summary>
        public DelegateCommand CustomDateCommand { get; set; }

        /// <summary>
        /// 编辑时间区间推 -- 结束时间
        /// </summary>
        public DelegateCommand<DateTime> EditToDateCommand { get; set; }

        /// <summary>
        /// 编辑时间区间推 -- 开始时间
        /// </summary>
        public DelegateCommand<DateTime> EditFromDateCommand { get; set; }

        /// <summary>
        /// 按订单号搜索下载
        /// </summary>
        public DelegateCommand<DownTBOrder> DownloadSearchTradeCommand
        {
            get;
            set;
        }

        /// <summary>
        /// 下载界面显示。开始的时间
        /// </summary>
        public ObservableCollection<string> Hours
        {
            get { return mHours; }
            set
            {
                // Notifies only when a different collection instance is assigned. Clear and Add on
                // the same instance notify through ObservableCollection itself, which is how
                // OnEditFromDate and OnEditToDate refresh the view.
                if (mHours != value)
                {
                    mHours = value;
                    this.RaisePropertyChanged("Hours");
                }
            }
        }

        /// <summary>
        /// 下载界面显示。结束的时间
        /// </summary>
        public ObservableCollection<string> ToHours
        {
            get { return mToHours; }
            set
            {
                if (mToHours != value)
                {
                    mToHours = value;
                    this.RaisePropertyChanged("ToHours");
                }
            }
        }

        /// <summary>
        /// 下载界面显示。时间列表；秒
        /// </summary>
        public ObservableCollection<string> Seconds
        {
            get { return mSeconds; }
            set
            {
                if (mSeconds != value)
                {
                    mSeconds = value;
                    this.RaisePropertyChanged("Seconds");
                }
            }
        }

        /// <summary>
        /// 下载界面显示。开始的时间列表；分钟
        /// </summary>
        public ObservableCollection<string> Minute
        {
            get { return mMinute; }
            set
            {
                if (mMinute != value)
                {
                    mMinute = value;
                    this.RaisePropertyChanged("Minute");
                }
            }
        }

        /// <summary>
        /// 下载界面显示。终点时间列表；分钟
        /// </summary>
        public ObservableCollection<string> ToMinute
        {
            get { return mToMinute; }
            set
            {
                if (mToMinute != value)
                {
                    mToMinute = value;
                    this.RaisePropertyChanged("ToMinute");
                }
            }
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime FromDate
        {
            // The setter does not clamp; Init and OnDatePeriodChanged keep the value between
            // FromDateMinValue and FromDateMaxValue.
            get
            { return mFromDate; }
            set
            {
                if (mFromDate != value)
                {
                    mFromDate = value;
                    this.RaisePropertyChanged("FromDate");
                }
            }
        }

        /// <summary>
        /// 开始时间的最大比较
        /// </summary>
        public DateTime FromDateMaxValue
        {
            get { return mFromDateMaxValue; }
            set
            {
                if (mFromDateMaxValue != value)
                {
                    mFromDateMaxValue = value;
                    this.RaisePropertyChanged("FromDateMaxValue");
                }
            }
        }

        /// <summary>
        /// 开始时间的最小比较
        /// </summary>
        public DateTime FromDateMinValue
        {
            get { return mFromDateMinValue; }
            set
            {
                if (mFromDateMinValue != value)
                {
                    mFromDateMinValue = value;
                    this.RaisePropertyChanged("FromDateMinValue");
                }
            }
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime ToDate
        {
            get
            { return mToDate; }
            set
            {
                if (mToDate != value)
                {
                    mToDate = value;
                    this.RaisePropertyChanged("ToDate");
                }
            }
        }

        /// <summary>
        /// 结束时间的最大比较
        /// </summary>
        public DateTime ToDateMaxValue
        {
            get { return mToDateMaxValue; }
            set
            {
                if (mToDateMaxValue != value)
                {
                    mToDateMaxValue = value;
                    this.RaisePropertyChanged("ToDateMaxValue");
                }
            }
        }

        /// <summary>
        /// 结束时间的最小比较
        /// </summary>
        public DateTime ToDateMinValue
        {
            get { return mToDateMinValue; }
            set
            {
                if (mToDateMinValue != value)
                {
                    mToDateMinValue = value;
                    this.RaisePropertyChanged("ToDateMinValue");
                }
            }
        }

        /// <summary>
        /// 自定义时间选项是否为True
        /// </summary>
        public bool CustomDateIsChecked
        {
            get { return mCustomDateIsChecked; }
            set
            {
                if (mCustomDateIsChecked != value)
                {
                    mCustomDateIsChecked = value;
                    RaisePropertyChanged("CustomDateIsChecked");
                }
            }
        }

        /// <summary>
        /// 店铺信息选择
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding
        {
            get { return mShoplistBinding; }
            set
            {
                if (mShoplistBinding != value)
                {
                    mShoplistBinding = value;
                    this.RaisePropertyChanged("ShoplistBinding");
                }
            }
        }

        /// <summary>
        /// 开始时间选择
        /// </summary>
        public int FromTimeSelectIndex
        {
            // An index into Hours. Because Hours always starts at "00", the index equals the hour,
            // and SetOrderType formats it directly as the hour. The minute and second indices work
            // the same way.
            get { return mFromTimeSelectIndex; }
            set
            {
                if (mFromTimeSelectIndex != value)
                {
                    mFromTimeSelectIndex = value;
                    this.RaisePropertyChanged("FromTimeSelectIndex");
                }
            }
        }

        /// <summary>
        /// 开始时间选择_分
        /// </summary>
        public int FromMinuteSelectIndex
        {
            get { return mFromMinuteSelectIndex; }
            set
            {
                if (mFromMinuteSelectIndex != value)
                {
                    mFromMinuteSelectIndex = value;
                    this.RaisePropertyChanged("FromMinuteSelectIndex");
                }
            }
        }

        /// <summary>
        /// 开始时间选择_秒
        /// </summary>
        public int FromSecondsSelectIndex
        {
            get { return mFromSecondsSelectIndex; }
            set
            {
                if (mFromSecondsSelectIndex != value)
                {
                    mFromSecondsSelectIndex = value;
                    this.RaisePropertyChanged("FromSecondsSelectIndex");
                }
            }
        }

        /// <summary>
        /// 结束时间选择
        /// </summary>
        public int ToTimeSelectIndex
        {
            // An index into ToHours, which also starts at "00", so the index is the end hour.
            // OnEditToDate resets it to the last offered hour.
            get { return mToTimeSelectIndex; }
            set
            {
                if (mToTimeSelectIndex != value)
                {
                    mToTimeSelectIndex = value;
                    this.RaisePropertyChanged("ToTimeSelectIndex");
                }
            }

        }

        /// <summary>
        /// 结束时间选择_分
        /// </summary>
        public int ToTimeMinuteSelectIndex
        {
            get { return mToTimeMinuteSelectIndex; }
            set
            {
                if (mToTimeMinuteSelectIndex != value)
                {
                    mToTimeMinuteSelectIndex = value;
                    this.RaisePropertyChanged("ToTimeMinuteSelectIndex");
                }
            }
        }

        /// <summary>
        /// 结束时间选择_秒
        /// </summary>
        public int ToTimeSecondsSelectIndex
        {
            get { return mToTimeSecondsSelectIndex; }
            set
            {
                if (mToTimeSecondsSelectIndex != value)
                {
                    mToTimeSecondsSelectIndex = value;
                    this.RaisePropertyChanged("ToTimeSecondsSelectIndex");
                }
            }
        }

        /// <summary>
        /// 日期区间选择
        /// </summary>
        public int DatePeriodSelectedIndex
        {
            // -1 means a custom span; 0 to 5 select the periods handled in OnDatePeriodChanged.
            // Any other value is saved as-is and recomputes nothing.
            get { return mDatePeriodSelectedIndex; }
            set
            {
                if (mDatePeriodSelectedIndex != value)
                {
                    mDatePeriodSelectedIndex = value;
                    this.RaisePropertyChanged("DatePeriodSelectedIndex");
                }
            }
        }

        /// <summary>
        /// 是否强制更新
        /// </summary>
        public bool IsForceUpdate
        {
            // SetOrderType resets this to false whenever AppState.ShopSyncService.isSyncEnabled is
            // false.
            get { return mIsForceUpdate; }
            set
            {
                if (mIsForceUpdate != value)
                {
                    mIsForceUpdate = value;
                    this.RaisePropertyChanged("IsForceUpdate");
                }
            }
        }

        /// <summary>
        /// 是否下载麦家交
        /// </summary>
        public bool IsDownloadMJS
        {
            get { return mIsDownloadMJS; }
            set
            {
                if (mIsDownloadMJS != value)
                {
                    mIsDownloadMJS = value;
                    this.RaisePropertyChanged("IsDownloadMJS");
                }
            }
        }

        /// <summary>
        /// 开始订单上传时间
        /// </summary>
        public DateTime StartCreated { get; set; }

        /// <summary>
        /// 结束订单上传时间
        /// </summary>
        public DateTime EndCreated { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public string OrderType { get; set; }

        /// <summary>
        /// 订单状态集合
        /// </summary>
        public List<string> StatusList
        {
            get { return mStatusList; }
            // Raises no change notification. SetOrderType appends to the list rather than
            // replacing it.
            set { mStatusList = value; }
        }

        /// <summary>
        /// 订单状态选择
        /// </summary>
        public OrderStatusBindingViewModel OrderStatusBinding
        {
            get { return mOrderStatusBinding; }
            set
            {
                if (mOrderStatusBinding != value)
                {
                    mOrderStatusBinding = value;
                    this.RaisePropertyChanged("OrderStatusBinding");
                }
            }
        }

        /// <summary>
        /// 下载的进度 string
        /// </summary>
        public string Progress
        {
            // Text set by OnOrderStatusChanged in the form "name：progress".
            get { return _Progress; }
            set
            {
                if (_Progress != value)
                {
                    _Progress = value;
                    this.RaisePropertyChanged("Progress");
                }
            }
        }

        /// <summary>
        /// 当前时间
        /// </summary>
        private static DateTime GetCurrentTime()
        {
            // The list builders, InitDates and the checks in SaveCommandExecute take "now" from
            // here. OnDatePeriodChanged and the downloadtime stamp use DateTime.Now instead.
            return Clock.SyncSession.GetLocalNow();
        }

        /// <summary>
        /// 开始日期改变时重新生成开始的时间列表
        /// </summary>
        private void OnEditFromDate(DateTime date)
        {
            // Only the start hour and minute lists are rebuilt; Seconds always holds 00 to 59 and
            // is left alone.
            this.Minute.Clear();
            this.Hours.Clear();
            // The calendar date is compared with today. When it matches, the hours stop at
            // the current hour and the minutes at the current minute, so a time after now cannot
            // be picked.
            if (date.Date != GetCurrentTime().Date)
            {
                for (int i = 0; i < 60; i++)
                {
                    if (i < 24)
                    {
                        this.Hours.Add(i.ToString().PadLeft(2, '0'));
                    }
                    this.Minute.Add(i.ToString().PadLeft(2, '0'));
                }
            }
            else
            {
                // Example at 14:37 today: Hours becomes 00 to 14 and Minute becomes 00 to 37. Any
                // other date gets all 24 hours and 60 minutes.
                for (int i = 0; i < 60; i++)
                {
                    if (i < 24 && i <= GetCurrentTime().Hour)
                    {
                        this.Hours.Add(i.ToString().PadLeft(2, '0'));
                    }
                    if (i <= GetCurrentTime().Minute)
                    {
                        this.Minute.Add(i.ToString().PadLeft(2, '0'));
                    }
                }
            }
        }

        /// <summary>
        /// 结束日期改变时重新生成结束的时间列表
        /// </summary>
        private void OnEditToDate(DateTime date)
        {
            // Mirrors OnEditFromDate for the end lists, with the same limit when the date is
            // today.
            this.ToMinute.Clear();
            this.ToHours.Clear();
            if (date.Date != GetCurrentTime().Date)
            {
                for (int i = 0; i < 60; i++)
                {
                    if (i < 24)
                    {
                        this.ToHours.Add(i.ToString().PadLeft(2, '0'));
                    }
                    this.ToMinute.Add(i.ToString().PadLeft(2, '0'));
                }
            }
            else
            {
                for (int i = 0; i < 60; i++)
                {
                    if (i < 24 && i <= GetCurrentTime().Hour)
                    {
                        this.ToHours.Add(i.ToString().PadLeft(2, '0'));
                    }
                    if (i <= GetCurrentTime().Minute)
                    {
                        this.ToMinute.Add(i.ToString().PadLeft(2, '0'));
                    }
                }
            }
            // Selects the last hour offered. That is the current hour when the date is today (14
            // at 14:37) and 23 on any other day; the minute selection is not changed.
            this.ToTimeSelectIndex = this.ToHours.Count - 1;
        }

        /// <summary>
        /// 打开按订单号搜索的窗口
        /// </summary>
        private void OnDownloadSearchTrade(DownTBOrder window)
        {
            // The download window arrives as the command parameter and is closed before the search
            // window opens modally, so the parameter must not be null.
            SearchTradeForTradeNo searchWindow = new SearchTradeForTradeNo();
            window.Close();
            searchWindow.ShowDialog();
        }

        /// <summary>
        /// Order matters here. The hour arithmetic below reads ToTimeSelectIndex, ToDate and the
        /// FromDate bounds that InitDates sets, and InitDates in turn needs the collections that
        /// InitTimeLists creates.
        /// </summary>
        public void Init()
        {
            string value = null;
            string statusCode = null;
            this.InitTimeLists();
            this.InitDates();
            // Fills Progress for any status already selected; the handler returns at once when
            // nothing is selected.
            this.OrderStatusChangedCommand.Execute(null);

            // The saved OrderCreated value has three forms: empty means a custom span with the
            // defaults, a value starting with 'h' gives the span length in hours, and anything
            // else is a period index.
            value = IniAccess.GetString(this.mConfigFile, "TB", "OrderCreated", "");
            if (value.Length == 0)
            {
                this.CustomDateIsChecked = true;
            }
            else if (value[0] == 'h')
            {
                this.CustomDateIsChecked = true;
                // A non-numeric or overflowing suffix throws inside Convert and is swallowed, so
                // the InitDates defaults stay with custom checked. A value of zero or below also
                // keeps the defaults.
                try
                {
                    int hours = Convert.ToInt32(value.Substring(1));
                    if (hours > 0)
                    {
                        int remainHours = hours % 24;
                        int days = hours / 24;
                        // Example with "h30" and ToTimeSelectIndex 3. remainHours is 6 and days is
                        // 1. Since 6 > 3, the start hour is 24 − (6 − 3) = 21. Because 21 > 3,
                        // days becomes 2, and FromDate is two days before ToDate's date, so the
                        // span runs from 21:00 to 03:00, which is 30 hours.
                        if (remainHours > this.ToTimeSelectIndex)
                        {
                            this.FromTimeSelectIndex = 24 - (remainHours - this.ToTimeSelectIndex);
                        }
                        else
                        {
                            this.FromTimeSelectIndex = this.ToTimeSelectIndex - remainHours;
                        }
                        if (this.FromTimeSelectIndex > this.ToTimeSelectIndex)
                        {
                            days++;
                        }
                        this.FromDate = this.ToDate.Date.AddDays(days * -1);
                        // FromDate here is a midnight, while FromDateMinValue carries the current
                        // time of day. A start on the 90th day back therefore compares below the
                        // minimum and becomes FromDateMinValue.
                        if (this.FromDate < this.FromDateMinValue)
                        {
                            this.FromDate = this.FromDateMinValue;
                        }
                        else if (this.FromDate > this.FromDateMaxValue)
                        {
                            this.FromDate = this.FromDateMaxValue;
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
                    // A numeric value becomes the period index, which the DatePeriodChangedCommand
                    // call at the end applies. Text that does not parse falls back to a custom
                    // span.
                    this.DatePeriodSelectedIndex = Convert.ToInt32(value);
                }
                catch
                {
                    this.CustomDateIsChecked = true;
                }
            }

            // Defaults to "all" when the key is absent. If no item's Code matches, SelectItem is
            // left as it was.
            statusCode = IniAccess.GetString(this.mConfigFile, "TB", "OrderCreatedStatus", "all");
            for (int i = 0; i < this.OrderStatusBinding.OrderStatus.Count; i++)
            {
                if (this.OrderStatusBinding.OrderStatus[i].Code == statusCode)
                {
                    this.OrderStatusBinding.SelectItem = this.OrderStatusBinding.OrderStatus[i];
                    break;
                }
            }
            // IsAZL defaults to 1 when absent. Any saved value other than 1 turns IsDownloadMJS
            // off.
            this.IsDownloadMJS =
                (IniAccess.GetInt(this.mConfigFile, "TB", "IsAZL", 1) == 1);
            // Does nothing when DatePeriodSelectedIndex is -1, so a restored custom span keeps the
            // dates computed above.
            this.DatePeriodChangedCommand.Execute(null);
        }

        /// <summary>
        /// 生成时间选择列表
        /// </summary>
        private void InitTimeLists()
        {
            // New instances are assigned through the setters so the view rebinds. OnEditFromDate
            // and OnEditToDate later Clear these same instances.
            this.Hours = new ObservableCollection<string>();
            this.Minute = new ObservableCollection<string>();
            this.Seconds = new ObservableCollection<string>();
            this.ToHours = new ObservableCollection<string>();
            this.ToMinute = new ObservableCollection<string>();
            DateTime now = GetCurrentTime();
            for (int i = 0; i < 60; i++)
            {
                if (i < 24)
                {
                    this.Hours.Add(i.ToString().PadLeft(2, '0'));
                    // Example at 14:37: Hours, Minute and Seconds get the full 00 to 23 or 00 to
                    // 59, while ToHours gets 00 to 14 and ToMinute gets 00 to 37.
                    if (i <= now.Hour)
                    {
                        this.ToHours.Add(i.ToString().PadLeft(2, '0'));
                    }
                }
                if (i <= now.Minute)
                {
                    this.ToMinute.Add(i.ToString().PadLeft(2, '0'));
                }
                this.Minute.Add(i.ToString().PadLeft(2, '0'));
                this.Seconds.Add(i.ToString().PadLeft(2, '0'));
            }
        }

        /// <summary>
        /// 设置默认的时间区间
        /// </summary>
        private void InitDates()
        {
            // The default window runs from seven days ago at the current hour, minute and second,
            // up to now. Both dates are bounded below by 90 days back.
            DateTime now = GetCurrentTime();
            int maxDays = 90;
            this.FromTimeSelectIndex = now.Hour;
            this.FromMinuteSelectIndex = now.Minute;
            this.FromSecondsSelectIndex = now.Second;
            this.ToDate = now;
            // The end seconds are fixed at 59, so the end time includes its whole minute.
            this.ToTimeSelectIndex = now.Hour;
            this.ToTimeMinuteSelectIndex = now.Minute;
            this.ToTimeSecondsSelectIndex = 59;
            DateTime minDate = now.AddDays(-maxDays);
            this.FromDate = now.AddDays(-7);
            this.FromDateMinValue = minDate;
            this.ToDateMinValue = minDate;
            this.FromDateMaxValue = now;
            // ToDateMaxValue is normally the last second of today. During hour 23 it extends to
            // the last second of tomorrow, because OnDatePeriodChanged moves ToDate to the next
            // day in that hour.
            if (now.Hour != 23)
            {
                this.ToDateMaxValue = now.Date.AddDays(1).AddSeconds(-1);
            }
            else
            {
                this.ToDateMaxValue = now.Date.AddDays(2).AddSeconds(-1);
            }
        }

        /// <summary>
        /// 订单状态改变时显示下载进度说明
        /// </summary>
        private void OnOrderStatusChanged()
        {
            // With no status selected, Progress keeps its previous text.
            CodeNameListItem orderStatus = this.OrderStatusBinding.SelectItem;
            if (orderStatus == null)
            {
                return;
            }
            // Takes entry [1] of the progress entries stored for the selected code.
            string progress = this.OrderStatusBinding.DicOrderStatusProgress[orderStatus.Code][1];
            // Only the listed codes update Progress; any other code leaves the previous text in
            // place.
            switch (orderStatus.Code)
            {
                case "waitbuyerpay":
                case "all":
                case "unApplyRefund":
                case "canSend":
                case "sellerConsignPart":
                case "hasSend":
                case "cancel":
                case "hasDone":
                case "refund":
                    this.Progress = string.Format("{0}：{1}", orderStatus.Name, progress);
                    break;
            }
        }

        /// <summary>
        /// 查看状态改变的注释
        /// </summary>
        private void ShowStatusNote()
        { 
            // Opens the status notes window modally and returns when it closes.
            StatusNote win = new StatusNote();
            win.ShowDialog();
        }

        /// <summary>
        /// 当日期区间选择改变时发生
        /// </summary>
        private void OnDatePeriodChanged()
        {
            // -1 means a custom span, so the user's own dates are not overwritten.
            if (DatePeriodSelectedIndex == -1)
            {
                return;
            }
            // Choosing a period unticks the custom option; OnCustomDate does the reverse by
            // setting the index to -1.
            CustomDateIsChecked = false;

            var now = DateTime.Now;
            // At 14:37 the end hour becomes 15. During hour 23, ToDate moves to the next day with
            // hour 0, which InitDates allows by extending ToDateMaxValue.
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

            //重新计算开始时间
            DateTime time = FromDate;
            // Indexes 0 to 5 go back three, two and one months, then 14, 7 and 3 days. Any other
            // index keeps the current FromDate.
            switch (DatePeriodSelectedIndex)
            {
                //3月
                case 0:
                    time = now.AddMonths(-3);
                    break;
                //2月
                case 1:
                    time = now.AddMonths(-2);
                    break;
                //一月
                case 2:
                    time = now.AddMonths(-1);
                    break;
                //14天
                case 3:
                    time = now.AddDays(-14);
                    break;
                //一周
                case 4:
                    time = now.AddDays(-7);
                    break;
                //三天
                case 5:
                    time = now.AddDays(-3);
                    break;
            }

            // Three months can exceed the 90-day floor (for example 92 days). In that case
            // FromDate becomes FromDateMinValue.
            if (time < FromDateMinValue)
            {
                FromDate = FromDateMinValue;
            }
            else if (time > FromDateMaxValue)
            {
                FromDate = FromDateMaxValue;
            }
            else
            {
                FromDate = time;
            }
            // Rebuilds the hour and minute lists for the new dates. OnEditToDate then sets
            // ToTimeSelectIndex to the last entry of ToHours, which replaces the end hour chosen
            // above.
            EditFromDateCommand.Execute(FromDate);
            EditToDateCommand.Execute(ToDate);
        }

        /// <summary>
        /// 自定义日期
        /// </summary>
        private void OnCustomDate()
        {
            // OnDatePeriodChanged then ignores further calls until a period is chosen again.
            // CustomDateIsChecked is not changed here.
            this.DatePeriodSelectedIndex = -1;
        }

        /// <summary>
        /// Saves only when the window is valid. Success sets DialogResult to true and closes the
        /// window; a failed check or an exception leaves the window open.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            try
            {
                // Passes when ToDate's day is not before FromDate's day and either the days differ
                // or the end hour is later than the start hour. Minutes and seconds are ignored,
                // so 10:05 to 10:50 on the same day is rejected.
                if (!(this.ToDate.Date < this.FromDate.Date)
                    && (!(this.ToDate.Date.Equals(this.FromDate.Date)) || this.ToTimeSelectIndex > this.FromTimeSelectIndex))
                {

                    // For IsJustSubscribed shops, a start more than seven days back is moved to
                    // exactly seven days back and the method returns without saving, so the user
                    // has to save again.
                    if ((this.ShoplistBinding.ShoplistSelectedItem as LoginInfo).IsJustSubscribed)
                    {
                        if (this.FromDate.Date < GetCurrentTime().Date.AddDays(-7))
                        {
                            Dialogs.MessageBoxHelper.ShowCaptionMessage("正式版用户只能下载7天之内的订单", "提示");
                            this.FromDate = GetCurrentTime().Date.AddDays(-7);
                            return;
                        }
                    }
                    if (this.CustomDateIsChecked)
                    {
                        try
                        {
                            // The span in hours is the whole-day gap times 24 plus the hour
                            // difference. From day 1 at 21 to day 3 at 3 gives 48 + 3 − 21 = 30,
                            // stored as "h30", which Init turns back into the same 21:00 start.
                            int ii = 0;
                            if (!this.ToDate.Date.Equals(this.FromDate.Date))
                            {
                                TimeSpan timeSpan = ToDate.Date - FromDate.Date;
                                ii = (int)timeSpan.TotalHours;
                            }
                            ii = ii + this.ToTimeSelectIndex - this.FromTimeSelectIndex;
                            Zenmetra.Utility.IniAccess.WriteString(this.mConfigFile, "TB", "OrderCreated", "h" + ii);
                        }
                        catch
                        {

                        }
                    }
                    else
                    {
                        // Stores the period index; OnDatePeriodChanged recomputes the dates from
                        // it on the next Init.
                        Zenmetra.Utility.IniAccess.WriteString(this.mConfigFile, "TB", "OrderCreated", this.DatePeriodSelectedIndex.ToString());
                    }
                    // If SelectItem is null, the next line throws. The outer catch logs it and the
                    // window stays open.
                    var orderStatus = this.OrderStatusBinding.SelectItem;
                    this.mOrderStatusCode = orderStatus.Code;

                    Zenmetra.Utility.IniAccess.WriteString(this.mConfigFile, "TB", "OrderCreatedStatus", this.mOrderStatusCode);
                    Zenmetra.Utility.IniAccess.WriteInt(this.mConfigFile, "TB", "IsAZL", IsDownloadMJS ? 1 : 0);

                    // Fills StartCreated, EndCreated, StatusList and OrderType before DialogResult
                    // is set below.
                    this.SetOrderType(this.mOrderStatusCode);
                    // Writes the current local time with the seconds forced to 00 under
                    // Constant/downloadtime in SysConfig.FXConfigFile.
                    Zenmetra.Utility.IniAccess.WriteString(
                        Zenmetra.Utility.SysConfig.FXConfigFile,
                            "Constant",
                               "downloadtime",
                                DateTime.Now.ToString("yyyy-MM-dd HH:mm:00"));
                    win.DialogResult = true;
                    win.Close();


                }
                else
                {
                    // Nothing is written when the date and hour check fails.
                    Dialogs.MessageBoxHelper.ShowMessage("不允许在同一天内进行时间段计算");
                }
            }
            catch (Exception ex)
            {
                // Any failure during saving ends up here; it is logged and the window stays open.
                log.Error("下载窗口初始化异常：" + ex.ToString());
            }

        }

        /// <summary>
        /// 设置订单类型
        /// </summary>
        private void SetOrderType(string orderCreateStatus)
        {
            // IsForceUpdate keeps its value only while sync is enabled.
            IsForceUpdate = AppState.ShopSyncService.isSyncEnabled ? this.IsForceUpdate : false;

            // The list indices are used as clock values. For example, indices 9, 5 and 0 become
            // "09:05:00", which is correct because every list starts at "00".
            var startTime = string.Format("{0}:{1}:{2}",
                                this.FromTimeSelectIndex.ToString().PadLeft(2, '0'),
                                this.FromMinuteSelectIndex.ToString().PadLeft(2, '0'),
                                this.FromSecondsSelectIndex.ToString().PadLeft(2, '0'));

            var endTime = string.Format("{0}:{1}:{2}",
                                this.ToTimeSelectIndex.ToString().PadLeft(2, '0'),
                                this.mToTimeMinuteSelectIndex.ToString().PadLeft(2, '0'),
                                this.ToTimeSecondsSelectIndex.ToString().PadLeft(2, '0'));

            // Only the date part of FromDate and ToDate is used, and the hh:mm:ss built above
            // supplies the time. The combined text is parsed with DateTime.Parse.
            this.StartCreated =
                     DateTime.Parse(this.FromDate.ToString("yyyy-MM-dd") + " " + startTime);
            this.EndCreated = DateTime.Parse(this.ToDate.Date.ToString("yyyy-MM-dd") + " " + endTime);

            // Maps the status code to status strings added to StatusList. "waitbuyerpay" and any
            // unlisted code add nothing, and only "unApplyRefund" sets OrderType.
            switch (orderCreateStatus)
            {
                case "all":
                case "hasSend":
                    this.StatusList.Add("WAIT_SELLER_SEND_GOODS");
                    this.StatusList.Add("WAIT_BUYER_CONFIRM_GOODS");
                    break;
                case "unApplyRefund":
                    this.OrderType = "waitbuyerconfirm";
                    this.StatusList.Add("WAIT_SELLER_SEND_GOODS");
                    this.StatusList.Add("WAIT_BUYER_CONFIRM_GOODS");
                    break;
                case "canSend":
                    this.StatusList.Add("WAIT_SELLER_SEND_GOODS");
                    break;
                case "sellerConsignPart":
                    this.StatusList.Add("WAIT_BUYER_CONFIRM_GOODS");
                    break;
                case "cancel":
                    this.StatusList.Add("roview");
                    break;
                case "hasDone":
                    this.StatusList.Add("TRADE_FINISHED");
                    break;
                case "refund":
                    this.StatusList.Add("refundsucc");
                    break;
            }
        }

        /// <summary>
        /// The predicate the constructor uses to filter the shop collection.
        /// </summary>
        private static bool IsTaoBaoShop(ShopInfo shop)
        {
            return shop.IsTaoBao;
        }
    }
}
