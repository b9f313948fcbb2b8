/*
 * Backs a dialog for downloading 1688 orders: the user picks a shop, an order status and a
 * creation-time window, either from a preset period or from custom date, hour, minute and second
 * pickers. Init must run after construction. It builds the picker lists, applies default dates,
 * then restores the last saved period and status from the shop's INI file. The date-change
 * commands rebuild the hour and minute lists so they stop at the current time when today is
 * picked. On confirm, SaveCommandExecute validates the window, writes the choices back to the INI
 * file, and fills StartCreated, EndCreated and StatusList for the caller to read once the dialog
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text;
using Zenmetra.Utility;
using DevExpress.Mvvm;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using Zenmetra.Views;
using log4net;
using Clock;
using Dialogs;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 功能：下载1688订单视图
    /// </summary>
    public class DownA1688OrderViewModel : ZenmetraViewModel
    {


        /// <summary>
        /// One logger is shared by all instances; it is only written to when saving fails.
        /// </summary>
        private readonly static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region 字段
        /// <summary>
        /// Per-shop folder from the shop loader; configPath is built inside it.
        /// </summary>
        private string savePath;
        /// <summary>
        /// INI file under savePath, named by a resource string. It holds the saved period
        /// ("SearchDateValue"), status and download flag read by Init and written by
        /// SaveCommandExecute.
        /// </summary>
        private string configPath;
        private bool _IsForceUpdate;
        /// <summary>
        /// Status code captured at save time and passed to BuildStatusList.
        /// </summary>
        private string _SQLSTR;
        private DownTBOrder _DownOrder;
        private ObservableCollection<string> _Hours;
        private ObservableCollection<string> _ToHours;
        private ObservableCollection<string> _Seconds;
        private ObservableCollection<string> _Minute;
        private ObservableCollection<string> _ToMinute;
        private DateTime _FromDate;
        private DateTime _FromDateMaxValue;
        private DateTime _FromDateMinValue;
        private DateTime _ToDate;
        private DateTime _ToDateMaxValue;
        private DateTime _ToDateMinValue;
        private bool _CustomDateIsChecked;
        private ShoplistBindingViewModel _ShoplistBinding;
        /// <summary>
        /// Because every time list starts at "00", a selected index equals the hour, minute or
        /// second value itself, and the code does arithmetic on these indices as plain numbers.
        /// </summary>
        private int _FromTimeSelectIndex;
        private int _FromMinuteSelectIndex;
        private int _FromSecondsSelectIndex;
        private int _ToTimeSelectIndex;
        private int _ToTimeMinuteSelectIndex;
        private int _ToTimeSecondsSelectIndex;
        /// <summary>
        /// Index of the preset period; 0 to 5 pick offsets in OnDatePeriodChangedCommand, and -1
        /// means custom dates are in use and the preset logic is skipped.
        /// </summary>
        private int _DatePeriodSelectedIndex;
        private bool _IsDownloadMJS;
        /// <summary>
        /// Filled by BuildStatusList at save time; the constructor gives it an empty list so
        /// appends never meet null.
        /// </summary>
        private List<string> _StatusList;
        /// <summary>
        /// 开始创建时间
        /// </summary>
        public DateTime StartCreated { get; set; }
        /// <summary>
        /// 结束创建日期
        /// </summary>
        public DateTime EndCreated { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public string OrderType { get; set; }

        private OrderStatusBindingViewModel _OrderStatusBinding;
        private string _Progress;

        /// <summary>
        /// The order of steps only matters in that OrderStatusBinding and ShoplistBinding must
        /// exist before Init runs. The shop list holds only shops that pass IsA1688Shop, and the
        /// login passed in becomes the selected shop.
        /// </summary>
        public DownA1688OrderViewModel(LoginInfo login)
        {
            // Both paths are fixed per dialog, so switching the selected shop later does not
            // change which INI file is read or written.
            savePath = LoginSupport.ShopLoader.GetShopKey(login);
            configPath = System.IO.Path.Combine(savePath, Resources2.ResourceLookup.GetString2(107834));
            OrderStatusChangedCommand = new DelegateCommand(OnOrderStatusChangedCommand);
            HelpCommand = new DelegateCommand(OnHelpCommand);
            DatePeriodChangedCommand = new DelegateCommand(OnDatePeriodChangedCommand);
            CustomDateCommand = new DelegateCommand(OnCustomDateCommand);
            EditToDateCommand = new DelegateCommand<DateTime>(OnToDateChangedCommand);
            EditFromDateCommand = new DelegateCommand<DateTime>(OnFromDateChangedCommand);
            DownloadSearchTradeCommand = new DelegateCommand<DownA1688Order>(OnDownloadSearchTradeCommand);
            StatusList = new List<string>();
            OrderStatusBinding = new OrderStatusBindingViewModel(null);
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo>(System.Linq.Enumerable.Where(LoginSupport.ShopLoader.LoadShopCollection().List, IsA1688Shop)), ShoplistSelectedItem = login };
        }
        #endregion

        #region 命令
        /// <summary>
        /// 订单状态改变命令
        /// </summary>
        public DelegateCommand OrderStatusChangedCommand { get; set; }
        /// <summary>
        /// 帮助命令
        /// </summary>
        public DelegateCommand HelpCommand { get; set; }
        /// <summary>
        /// 日期周期改变的命令
        /// </summary>
        public DelegateCommand DatePeriodChangedCommand { get; set; }
        /// <summary>
        /// 自定义日期的命令
        /// </summary>
        public DelegateCommand CustomDateCommand { get; set; }
        /// <summary>
        /// 编辑结束日期
        /// </summary>
        public DelegateCommand<DateTime> EditToDateCommand { get; set; }
        /// <summary>
        /// 编辑开始日期
        /// </summary>
        public DelegateCommand<DateTime> EditFromDateCommand { get; set; }

        /// <summary>
        /// 下载埋单订单
        /// </summary>
        public DelegateCommand<DownA1688Order> DownloadSearchTradeCommand { get; set; }



        #endregion


        #region 属性
        public ObservableCollection<string> Hours
        {
            get
            {
                return _Hours;
            }
            set
            {
                if (_Hours != value)
                {
                    _Hours = value;
                    RaisePropertyChanged("Hours");
                }
            }
        }

        public ObservableCollection<string> ToHours
        {
            get
            {
                return _ToHours;
            }
            set
            {
                if (_ToHours != value)
                {
                    _ToHours = value;
                    RaisePropertyChanged("ToHours");
                }
            }
        }


        public ObservableCollection<string> Seconds
        {
            get
            {
                return _Seconds;
            }
            set
            {
                if (_Seconds != value)
                {
                    _Seconds = value;
                    RaisePropertyChanged("Seconds");
                }
            }
        }

        public ObservableCollection<string> Minute
        {
            get
            {
                return _Minute;
            }
            set
            {
                if (_Minute != value)
                {
                    _Minute = value;
                    RaisePropertyChanged("Minute");
                }
            }
        }

        public ObservableCollection<string> ToMinute
        {
            get
            {
                return _ToMinute;
            }
            set
            {
                if (_ToMinute != value)
                {
                    _ToMinute = value;
                    RaisePropertyChanged("ToMinute");
                }
            }
        }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime FromDate
        {
            get
            {
                return _FromDate;
            }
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
        /// 编辑框的开始日期不能超过的最大值
        /// </summary>
        public DateTime FromDateMaxValue
        {
            get
            {
                return _FromDateMaxValue;
            }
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
        /// 编辑框的开始日期不能超过的最小值
        /// </summary>
        public DateTime FromDateMinValue
        {
            get
            {
                return _FromDateMinValue;
            }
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
        /// 结束日期
        /// </summary>
        public DateTime ToDate
        {
            get
            {
                return _ToDate;
            }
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
        /// 编辑框的结束日期不能超过的最大值
        /// </summary>
        public DateTime ToDateMaxValue
        {
            get
            {
                return _ToDateMaxValue;
            }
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
        /// 编辑框的结束日期不能超过的最小值
        /// </summary>
        public DateTime ToDateMinValue
        {
            get
            {
                return _ToDateMinValue;
            }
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
        /// 是否选中自定义日期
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
        /// 店铺下面的按钮
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding
        {
            get
            {
                return _ShoplistBinding;
            }
            set
            {
                if (_ShoplistBinding != value)
                {
                    _ShoplistBinding = value;
                    RaisePropertyChanged("ShoplistBinding");
                }
            }
        }

        public int FromTimeSelectIndex
        {
            get
            {
                return _FromTimeSelectIndex;
            }
            set
            {
                if (_FromTimeSelectIndex != value)
                {
                    _FromTimeSelectIndex = value;
                    RaisePropertyChanged("FromTimeSelectIndex");
                }
            }
        }

        public int FromMinuteSelectIndex
        {
            get
            {
                return _FromMinuteSelectIndex;
            }
            set
            {
                if (_FromMinuteSelectIndex != value)
                {
                    _FromMinuteSelectIndex = value;
                    RaisePropertyChanged("FromMinuteSelectIndex");
                }
            }
        }

        public int FromSecondsSelectIndex
        {
            get
            {
                return _FromSecondsSelectIndex;
            }
            set
            {
                if (_FromSecondsSelectIndex != value)
                {
                    _FromSecondsSelectIndex = value;
                    RaisePropertyChanged("FromSecondsSelectIndex");
                }
            }
        }
        public int ToTimeSelectIndex
        {
            get
            {
                return _ToTimeSelectIndex;
            }
            set
            {
                if (_ToTimeSelectIndex != value)
                {
                    _ToTimeSelectIndex = value;
                    RaisePropertyChanged("ToTimeSelectIndex");
                }
            }
        }

        public int ToTimeMinuteSelectIndex
        {
            get
            {
                return _ToTimeMinuteSelectIndex;
            }
            set
            {
                if (_ToTimeMinuteSelectIndex != value)
                {
                    _ToTimeMinuteSelectIndex = value;
                    RaisePropertyChanged("ToTimeMinuteSelectIndex");
                }
            }
        }

        public int ToTimeSecondsSelectIndex
        {
            get
            {
                return _ToTimeSecondsSelectIndex;
            }
            set
            {
                if (_ToTimeSecondsSelectIndex != value)
                {
                    _ToTimeSecondsSelectIndex = value;
                    RaisePropertyChanged("ToTimeSecondsSelectIndex");
                }
            }
        }

        public int DatePeriodSelectedIndex
        {
            get
            {
                return _DatePeriodSelectedIndex;
            }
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
        /// 是否强制还原
        /// </summary>
        public bool IsForceUpdate
        {
            // Unlike the other setters, this one raises PropertyChanged even when the value is
            // unchanged.
            get { return _IsForceUpdate; }
            set
            {
                _IsForceUpdate = value;
                RaisePropertyChanged("IsForceUpdate");
            }
        }

        public bool IsDownloadMJS
        {
            get { return _IsDownloadMJS; }
            set
            {
                if (_IsDownloadMJS != value)
                {
                    _IsDownloadMJS = value;
                    RaisePropertyChanged("IsDownloadMJS");
                }
            }
        }


        /// <summary>
        /// 订单状态
        /// </summary>
        public List<string> StatusList
        {
            // Plain property with no change notification; the list is filled only after the user
            // confirms, so nothing needs to rebind to it.
            get
            {
                return _StatusList;
            }
            set
            {
                _StatusList = value;
            }
        }

        public OrderStatusBindingViewModel OrderStatusBinding
        {
            get
            {
                return _OrderStatusBinding;
            }
            set
            {
                if (_OrderStatusBinding != value)
                {
                    _OrderStatusBinding = value;
                    RaisePropertyChanged("OrderStatusBinding");
                }
            }
        }



        public string Progress
        {
            get
            {
                return _Progress;
            }
            set
            {
                if (_Progress != value)
                {
                    _Progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }



        #endregion



        #region 方法

        /// <summary>
        /// 初始化工作
        /// </summary>
        public void Init()
        {
            // Order matters here: the lists must exist and the defaults (ToDate,
            // ToTimeSelectIndex, min and max bounds) must be set before the saved value is
            // applied, because the hour arithmetic below reads ToTimeSelectIndex and clamps
            // against the bounds.
            InitCustomDate();
            OnCustomDateChangedCommand();
            // Fills Progress for whatever status is already selected; if nothing is selected yet,
            // the handler returns without change.
            OrderStatusChangedCommand.Execute(null);

            // A saved value is either "h" plus a span in hours (custom dates) or a plain preset
            // index. An empty value falls through to custom mode.
            string time = IniAccess.GetString(configPath, "Order", "SearchDateValue", "");
            if (0 < time.Length)
            {
                if (time.Substring(0, 1) == "h")
                {
                    CustomDateIsChecked = true;

                    try
                    {
                        // A non-numeric suffix throws; the empty catch then keeps the defaults and
                        // leaves custom mode on.
                        int maxHour = Convert.ToInt32(time.Substring(1));
                        if (maxHour > 0)
                        {
                            // The span is split into whole days j and leftover hours h, and the
                            // start hour is counted back from the end hour. Example: "h30" with
                            // end hour 3 gives j=1 and h=6. Since 6>3, the start hour is
                            // 24-(6-3)=21, and since 21>3 a day is added, so j=2. The start is
                            // 21:00 two days before the end day, which is 30 hours before 03:00.
                            int j = maxHour / 24;
                            int h = maxHour % 24;

                            if (h > ToTimeSelectIndex)
                            {
                                FromTimeSelectIndex = 24 - (h - ToTimeSelectIndex);
                            }
                            else
                            {
                                FromTimeSelectIndex = ToTimeSelectIndex - h;
                            }
                            if (FromTimeSelectIndex > ToTimeSelectIndex)
                            {
                                j++;
                            }

                            // Only the date part is set here; the hour lives in
                            // FromTimeSelectIndex, so FromDate holds midnight after this line.
                            FromDate = ToDate.Date.AddDays((j * -1));

                            // Keeps the restored start inside the range the date editor allows,
                            // which is at most 90 days back and no later than now.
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
                    catch { }
                }
                else
                {
                    try
                    {
                        // A stored index that does not parse as an integer switches to custom
                        // dates. An integer outside 0 to 5 is accepted as the index, and the
                        // period handler then leaves FromDate as it is.
                        DatePeriodSelectedIndex = Convert.ToInt32(time);
                    }
                    catch
                    {
                        CustomDateIsChecked = true;

                    }

                }
            }
            else
            {
                CustomDateIsChecked = true;
            }

            // When no saved status exists, or none of the codes match, the status selection keeps
            // whatever OrderStatusBinding started with.
            string status = IniAccess.GetString(configPath, "Order", "SearchStatusValue", "全部");
            for (int i = 0; i < OrderStatusBinding.OrderStatus.Count; i++)
            {
                Zenmetra.Helper.CodeNameListItem item = OrderStatusBinding.OrderStatus[i];
                if (item.Code == status)
                {
                    OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus[i];
                    break;
                }
            }

            // Runs last. For any index other than -1, including the default 0 left after restoring
            // an "h" value, it sets CustomDateIsChecked to false and recomputes both dates and the
            // end hour, replacing what was set above.
            DatePeriodChangedCommand.Execute(null);
        }


        /// <summary>
        /// 初始化自定义时间的列表值
        /// </summary>
        private void InitCustomDate()
        {
            // New collections replace the old ones, so the bound pickers receive PropertyChanged
            // and rebind.
            Hours = new ObservableCollection<string>();
            Minute = new ObservableCollection<string>();
            Seconds = new ObservableCollection<string>();
            ToHours = new ObservableCollection<string>();
            ToMinute = new ObservableCollection<string>();
            // Start lists are full (24 hours, 60 minutes and seconds), while the end lists stop at
            // the current time. Example: at 14:05, ToHours holds "00" to "14" (15 entries) and
            // ToMinute holds "00" to "05" (6 entries). One loop of 60 fills everything; the c < 24
            // check limits the hour lists.
            DateTime curDate = SyncSession.GetLocalNow();
            for (int c = 0; c < 60; c++)
            {
                if (c < 24)
                {
                    Hours.Add(c.ToString().PadLeft(2, '0'));
                    if (c <= curDate.Hour)
                        ToHours.Add(c.ToString().PadLeft(2, '0'));
                }
                if (c <= curDate.Minute)
                    ToMinute.Add(c.ToString().PadLeft(2, '0'));
                Minute.Add(c.ToString().PadLeft(2, '0'));
                Seconds.Add(c.ToString().PadLeft(2, '0'));
            }
        }

        /// <summary>
        /// 初始化日期范围和时间的默认值
        /// </summary>
        private void OnCustomDateChangedCommand()
        {
            // Uses SyncSession time rather than the machine clock, unlike
            // OnDatePeriodChangedCommand and the saved download day.
            DateTime curDate = SyncSession.GetLocalNow();
            int days = 90;

            FromTimeSelectIndex = curDate.Hour;
            FromMinuteSelectIndex = curDate.Minute;
            FromSecondsSelectIndex = curDate.Second;

            ToDate = curDate;
            ToTimeSelectIndex = curDate.Hour;
            ToTimeMinuteSelectIndex = curDate.Minute;
            // The end second is set to 59 so the window includes the whole current end minute.
            ToTimeSecondsSelectIndex = 59;

            // Start and end can go back 90 days; the default start is 7 days back at the current
            // hour, minute and second.
            DateTime minDate = curDate.AddDays(-days);
            FromDate = curDate.AddDays(-7);
            FromDateMinValue = minDate;
            ToDateMinValue = minDate;
            FromDateMaxValue = curDate;

            // The latest allowed end is 23:59:59 today. During the 23rd hour it moves to 23:59:59
            // tomorrow, because the preset logic rounds the end hour up into the next day and the
            // editor must accept that date.
            if (curDate.Hour != 23)
            {
                ToDateMaxValue = curDate.Date.AddDays(1).AddSeconds(-1);
            }
            else
            {
                ToDateMaxValue = curDate.Date.AddDays(2).AddSeconds(-1);
            }
        }

        /// <summary>
        /// 编辑开始时间的变化
        /// </summary>
        /// <param name="value"></param>
        private void OnFromDateChangedCommand(DateTime value)
        {
            // The lists are cleared and refilled in place rather than replaced; the selected
            // indices are not adjusted, so an index past the new end of the list is not clamped
            // here.
            Minute.Clear();
            Hours.Clear();
            DateTime curDate = SyncSession.GetLocalNow();
            // The calendar date is compared. On a matching day the hour list stops at the
            // current hour and the minute list at the current minute, whatever hour is chosen.
            if (value.Date != curDate.Date)
            {
                for (int c = 0; c < 60; c++)
                {
                    if (c < 24)
                        Hours.Add(c.ToString().PadLeft(2, '0'));
                    Minute.Add(c.ToString().PadLeft(2, '0'));
                }
            }
            else
            {
                for (int c = 0; c < 60; c++)
                {
                    if (c < 24 && c <= curDate.Hour)
                        Hours.Add(c.ToString().PadLeft(2, '0'));
                    if (c <= curDate.Minute)
                        Minute.Add(c.ToString().PadLeft(2, '0'));
                }
            }
        }

        /// <summary>
        /// 编辑结束时间的变化
        /// </summary>
        /// <param name="value"></param>
        private void OnToDateChangedCommand(DateTime value)
        {
            // Same rebuild as for the start date, applied to the end-hour and end-minute lists.
            ToMinute.Clear();
            ToHours.Clear();
            DateTime curDate = SyncSession.GetLocalNow();
            if (value.Date != curDate.Date)
            {
                for (int c = 0; c < 60; c++)
                {
                    if (c < 24)
                        ToHours.Add(c.ToString().PadLeft(2, '0'));
                    ToMinute.Add(c.ToString().PadLeft(2, '0'));
                }
            }
            else
            {
                for (int c = 0; c < 60; c++)
                {
                    if (c < 24 && c <= curDate.Hour)
                        ToHours.Add(c.ToString().PadLeft(2, '0'));
                    if (c <= curDate.Minute)
                        ToMinute.Add(c.ToString().PadLeft(2, '0'));
                }
            }
            // After each rebuild the end hour jumps to the last entry. Example: for today at 14:05
            // that is index 14 (hour 14); for any other day it is 23.
            ToTimeSelectIndex = ToHours.Count - 1;
        }

        /// <summary>
        /// 打开按订单号查找订单的窗口
        /// </summary>
        /// <param name="win"></param>
        private void OnDownloadSearchTradeCommand(DownA1688Order win)
        {
            // The dialog is created before this window closes, and the search window is then shown
            // modally. The command parameter must be the open window, since Close is called on it
            // directly.
            SearchTradeForTradeNo search = new SearchTradeForTradeNo();
            win.Close();
            search.ShowDialog();
        }

        /// <summary>
        /// 订单状态改变时更新进度说明
        /// </summary>
        private void OnOrderStatusChangedCommand()
        {
            Zenmetra.Helper.CodeNameListItem item = OrderStatusBinding.SelectItem;
            if (item == null)
            {
                return;
            }
            // Takes the second element of the progress entry stored under the selected code. The
            // lookup is done before the switch, so it runs for every selected code, not only the
            // six listed.
            string progress = OrderStatusBinding.DicOrderStatusProgress[item.Code][1];
            string code = item.Code;
            // Only the six listed codes update Progress; any other code leaves the previous text
            // in place.
            switch (code)
            {
                case "待付款":
                case "全部":
                case "待发货":
                case "部分发货":
                case "退款中":
                case "交易成功":
                    Progress = string.Format("{0}{1}", item.Name, progress);
                    break;
            }
        }

        /// <summary>
        /// 帮助
        /// </summary>
        private void OnHelpCommand()
        {
            StatusNote note = new StatusNote();
            note.ShowDialog();
        }

        /// <summary>
        /// 周期改变时的变化
        /// </summary>
        private void OnDatePeriodChangedCommand()
        {
            // -1 is set by OnCustomDateCommand and means custom dates, so this handler then does
            // nothing.
            int key = DatePeriodSelectedIndex;

            if (key != -1)
            {
                CustomDateIsChecked = false;

                // Reads the machine clock, not SyncSession, so it can differ from the bounds set
                // in OnCustomDateChangedCommand.
                DateTime curDate = DateTime.Now;
                // Rounds the end up to the next whole hour. Example: at 14:20 the end is today at
                // hour 15. At 23:xx there is no hour 24, so the end becomes hour 0 of the next
                // day, which is why ToDateMaxValue reaches into tomorrow at that hour.
                if (curDate.Hour != 23)
                {
                    ToDate = curDate;
                    ToTimeSelectIndex = curDate.Hour + 1;
                }
                else
                {
                    ToDate = curDate.AddDays(1d);
                    ToTimeSelectIndex = 0;
                }

                // Starts from the current FromDate, so a key outside 0 to 5 keeps it as it is.
                DateTime fromDate = FromDate;
                if (key == 0)
                {
                    // Month offsets use calendar arithmetic, so three months back can be more than
                    // 90 days and is then clamped to FromDateMinValue below.
                    fromDate = curDate.AddMonths(-3);
                }
                else if (key == 1)
                {
                    fromDate = curDate.AddMonths(-2);
                }
                else if (key == 2)
                {
                    fromDate = curDate.AddMonths(-1);
                }
                else if (key == 3)
                {
                    fromDate = curDate.AddDays(-14);
                }
                else if (key == 4)
                {
                    fromDate = curDate.AddDays(-7);
                }
                else if (key == 5)
                {
                    fromDate = curDate.AddDays(-3);
                }

                // Clamped to the editor bounds. Note that FromDate still carries the current time
                // of day here, not midnight.
                if (fromDate.CompareTo(FromDateMinValue) < 0)
                {
                    FromDate = FromDateMinValue;
                }
                else if (fromDate.CompareTo(FromDateMaxValue) > 0)
                {
                    FromDate = FromDateMaxValue;
                }
                else
                {
                    FromDate = fromDate;
                }
                // These run the date-change handlers directly to rebuild the hour and minute
                // lists. The end handler then resets ToTimeSelectIndex to the last entry. Example:
                // today at 14:20, the hour 15 set above becomes 14 because the list ends at "14";
                // at 23:xx the next day's full list gives 23 instead of 0.
                EditFromDateCommand.Execute(FromDate);
                EditToDateCommand.Execute(ToDate);
            }
        }

        private void OnCustomDateCommand()
        {
            // Setting -1 changes only the index; the current dates stay as the starting point for
            // custom editing.
            this.DatePeriodSelectedIndex = -1;
        }

        /// <summary>
        /// 确定按钮操作
        /// </summary>
        /// <param name="win"></param>
        protected override void SaveCommandExecute(Window win)
        {
            try
            {
                #region 验证时间
                // Only dates and hour indices are compared; minutes and seconds are ignored. On
                // the same day the end hour must be strictly later, so 10:00 to 10:59 is rejected.
                // The window stays open after the message.
                if (ToDate.Date < FromDate.Date || (ToDate.Date == FromDate.Date && ToTimeSelectIndex <= FromTimeSelectIndex))
                {

                    MessageBoxHelper.ShowMessage("开始时间和结束时间不能设置相同！");
                    return;
                }
                #endregion

                #region 历史配置记录
                if (CustomDateIsChecked)
                {

                    // Stores the span as whole hours so Init can rebuild it relative to a later
                    // "now". Example: start day 1 at hour 20, end day 2 at hour 3 gives 24 + (3 -
                    // 20) = 7 and saves "h7".
                    int i = 0;
                    try
                    {
                        if (ToDate.Date == FromDate.Date)
                        {
                            i += ToTimeSelectIndex - FromTimeSelectIndex;
                        }
                        else
                        {
                            TimeSpan timeSpan = ToDate.Date.Subtract(FromDate.Date);
                            i = (int)timeSpan.TotalHours;
                            i += ToTimeSelectIndex - FromTimeSelectIndex;
                        }
                        IniAccess.WriteString(configPath, "Order", "SearchDateValue", "h" + i);
                    }
                    catch { }
                }
                else
                {
                    IniAccess.WriteString(configPath, "Order", "SearchDateValue", this.DatePeriodSelectedIndex.ToString());
                }
                Zenmetra.Helper.CodeNameListItem code = OrderStatusBinding.SelectItem;
                // If no status is selected, this throws; the outer catch logs the error and the
                // window stays open without a result.
                _SQLSTR = code.Code;
                IniAccess.WriteString(configPath, "Order", "SearchStatusValue", _SQLSTR);
                // Stored as 1 or 0 under the key name as it is spelled here; any reader must use
                // the same spelling.
                IniAccess.WriteInt(configPath, "Order", "IsDowloadMJValue", IsDownloadMJS == true ? 1 : 0);
                // Must run before the window closes, because StartCreated, EndCreated and
                // StatusList are the output the caller reads afterwards.
                BuildStatusList(_SQLSTR);

                // Writes today's machine-clock date to the shared system config file, not to the
                // per-shop file.
                IniAccess.WriteString(SysConfig.FXConfigFile, "Order", "DownloadA1688Day", DateTime.Now.ToString("yyyy-MM-dd"));
                #endregion
                // DialogResult is set only on this success path; any exception above leaves it
                // unset and the window open.
                win.DialogResult = true;
                win.Close();
            }
            catch (Exception e)
            {
                logger.Error("error " + e.ToString());
            }
        }

        /// <summary>
        /// 设置下载的订单状态和时间范围
        /// </summary>
        private void BuildStatusList(string status)
        {
            // Builds "HH:mm:ss" strings from the picker indices, which equal their values because
            // the lists start at "00". Example: indices 9, 5 and 0 give "09:05:00". The end minute
            // reads the backing field directly, which holds the same value as the property.
            String curtime = string.Format("{0}:{1}:{2}", FromTimeSelectIndex.ToString().PadLeft(2, '0'), FromMinuteSelectIndex.ToString().PadLeft(2, '0'), FromSecondsSelectIndex.ToString().PadLeft(2, '0'));
            String nextTime = string.Format("{0}:{1}:{2}", ToTimeSelectIndex.ToString().PadLeft(2, '0'), _ToTimeMinuteSelectIndex.ToString().PadLeft(2, '0'), ToTimeSecondsSelectIndex.ToString().PadLeft(2, '0'));

            // FromDate may carry a time of day, but only its date is formatted, so the picker time
            // fully decides the start. DateTime.Parse reads the text with the current culture.
            StartCreated = DateTime.Parse((FromDate.ToString("yyyy-MM-dd") + " " + curtime));
            EndCreated = DateTime.Parse((ToDate.Date.ToString("yyyy-MM-dd") + " " + nextTime));

            // For this one status code the list gets the five other listed codes instead of the
            // chosen one; any other code is added on its own. Both branches append to what the
            // list already holds.
            if (status == "待付款")
            {
                StatusList.Add("全部");
                StatusList.Add("待发货");
                StatusList.Add("部分发货");
                StatusList.Add("退款中");
                StatusList.Add("交易成功");
            }
            else
            {
                StatusList.Add(status);
            }
        }

        /// <summary>
        /// Filter for the constructor's shop list: only shops whose IsA1688 flag is set appear in
        /// the selector.
        /// </summary>
        private static bool IsA1688Shop(ShopInfo shop)
        {
            return shop.IsA1688;
        }


        #endregion

    }
}
