/*
 * Backs a dialog for choosing the time window and status filter used to download one shop's
 * orders. Init fills the hour list and date bounds, restores the last saved window and status from
 * an ini file, and then applies the preset period. While the dialog is open, the date-period,
 * custom-date and status commands adjust the bound properties. On save, SaveCommandExecute checks
 * the window and writes the choices back to the ini file. StatusList_init then turns them into
 * StartCreated, EndCreated and StatusList, and the window closes with DialogResult true. Init must
 * run after construction, because it relies on strIni2 and OrderStatusBinding, which the
 * constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Constant;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using System.Text;
using System.Collections.ObjectModel;
using DevExpress.Mvvm;
using Dialogs;
using Clock;
using log4net;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 折800订单
    /// </summary>
    public class DownZhe800OrderViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Used only by SaveCommandExecute, to record an exception that aborts saving.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(
                MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shop key obtained from LoginSupport for the logged-in shop; its only use is to build
        /// strIni2.
        /// </summary>
        private string strIni;
        /// <summary>
        /// Path of the ini file that holds the saved choices: the shop key combined with a resource
        /// string. Init reads it and SaveCommandExecute writes it, both under the "OrderStatus"
        /// section.
        /// </summary>
        private string strIni2;
        /// <summary>
        /// Status code of the last save, handed on to StatusList_init.
        /// </summary>
        private string strStatus;
        private ObservableCollection<string> hours;
        public DelegateCommand OrderStatusChangedCommand { get; set; }
        public DelegateCommand HelpCommand { get; set; }
        public DelegateCommand DatePeriodChangedCommand { get; set; }
        public DelegateCommand CustomDateCommand { get; set; }

        /// <summary>
        /// Wires each command to its private handler and creates StatusList empty so that
        /// StatusList_init can append to it. The shop dropdown gets a list holding only the
        /// logged-in shop. The date fields keep their defaults until Init runs.
        /// </summary>
        public DownZhe800OrderViewModel(LoginInfo login)
        {
            strIni = LoginSupport.ShopLoader.GetShopKey(login);
            strIni2 = System.IO.Path.Combine(strIni, Resources2.ResourceLookup.GetString2(107834));
            OrderStatusChangedCommand = new DelegateCommand(InitOrderStatusBinding);
            HelpCommand = new DelegateCommand(HelpCommandExecute);
            DatePeriodChangedCommand = new DelegateCommand(DatePeriodChangedCommandExecute);
            CustomDateCommand = new DelegateCommand(CustomDateCommandExecute);
            StatusList = new List<int?>();
            OrderStatusBinding = new OrderStatusBindingViewModel(null);
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo> { login } };
        }

        /// <summary>
        /// Labels for the two hour dropdowns. LoadHours fills them so that index i is hour i, which
        /// is why FromTimeSelectIndex and ToTimeSelectIndex are used directly as hours of the day.
        /// </summary>
        public ObservableCollection<string> Hours
        {
            get { return hours; }
            set
            {
                if (hours != value)
                {
                    hours = value;
                    RaisePropertyChanged("Hours");
                }
            }
        }
        /// <summary>
        /// Date part of the window start; the hour comes from FromTimeSelectIndex. When saving,
        /// only the date is kept, because StatusList_init formats it with DATE_TO_STRING.
        /// </summary>
        private DateTime fromDate;
        /// <summary>
        /// 开始时间
        /// </summary>
        public System.DateTime FromDate
        {
            get { return fromDate; }
            set
            {
                if (fromDate != value)
                {
                    fromDate = value;
                    RaisePropertyChanged("FromDate");
                }
            }
        }
        /// <summary>
        /// Set to the current time by LoadSearchDateBindingData; both Init and
        /// DatePeriodChangedCommandExecute clamp FromDate to it.
        /// </summary>
        private DateTime fromDateMaxValue;
        /// <summary>
        /// 开始时间最大值
        /// </summary>
        public System.DateTime FromDateMaxValue
        {
            get { return fromDateMaxValue; }
            set
            {
                if (fromDateMaxValue != value)
                {
                    fromDateMaxValue = value;
                    RaisePropertyChanged("FromDateMaxValue");
                }
            }
        }
        /// <summary>
        /// Set to 90 days before now; computed start dates that fall earlier are raised to this
        /// value.
        /// </summary>
        private DateTime fromDateMinValue;
        /// <summary>
        /// 开始时间最小值
        /// </summary>
        public System.DateTime FromDateMinValue
        {
            get { return fromDateMinValue; }
            set
            {
                if (fromDateMinValue != value)
                {
                    fromDateMinValue = value;
                    RaisePropertyChanged("FromDateMinValue");
                }
            }
        }
        /// <summary>
        /// Date part of the window end. When the current hour is 23 it becomes the next day, so
        /// that the end hour can wrap to 0.
        /// </summary>
        private DateTime toDate;
        /// <summary>
        /// 截止时间
        /// </summary>
        public System.DateTime ToDate
        {
            get { return toDate; }
            set
            {
                if (toDate != value)
                {
                    toDate = value;
                    RaisePropertyChanged("ToDate");
                }
            }
        }
        /// <summary>
        /// End of today, or end of tomorrow when the current hour is 23, so that a next-midnight
        /// end still fits the picker.
        /// </summary>
        private DateTime toDateMaxValue;
        /// <summary>
        /// 截止时间最大值
        /// </summary>
        public System.DateTime ToDateMaxValue
        {
            get { return toDateMaxValue; }
            set
            {
                if (toDateMaxValue != value)
                {
                    toDateMaxValue = value;
                    RaisePropertyChanged("ToDateMaxValue");
                }
            }
        }
        private DateTime toDateMinValue;
        /// <summary>
        /// 截止时间最小值
        /// </summary>
        public System.DateTime ToDateMinValue
        {
            get { return toDateMinValue; }
            set
            {
                if (toDateMinValue != value)
                {
                    toDateMinValue = value;
                    RaisePropertyChanged("ToDateMinValue");
                }
            }
        }
        /// <summary>
        /// True when the window comes from explicit dates rather than a preset; SaveCommandExecute
        /// uses it to decide what to store.
        /// </summary>
        private bool customDateIsChecked;
        /// <summary>
        /// 是否自选时间
        /// </summary>
        public bool CustomDateIsChecked
        {
            get { return customDateIsChecked; }
            set
            {
                if (customDateIsChecked != value)
                {
                    customDateIsChecked = value;
                    RaisePropertyChanged("CustomDateIsChecked");
                }
            }
        }
        private ShoplistBindingViewModel shoplistBinding;
        /// <summary>
        /// 店铺下拉框控件数据
        /// </summary>
        public ShoplistBindingViewModel ShoplistBinding
        {
            get { return shoplistBinding; }
            set
            {
                if (shoplistBinding != value)
                {
                    shoplistBinding = value;
                    RaisePropertyChanged("ShoplistBinding");
                }
            }
        }
        /// <summary>
        /// Hour (0–23) of the window start; it is an index into Hours.
        /// </summary>
        private int start;
        /// <summary>
        /// 开始时间
        /// </summary>
        public int FromTimeSelectIndex
        {
            get { return start; }
            set
            {
                if (start != value)
                {
                    start = value;
                    RaisePropertyChanged("FromTimeSelectIndex");
                }
            }
        }
        /// <summary>
        /// Hour of the window end. Saving requires it to lie strictly after the start when both
        /// dates are equal; 0 can mean midnight of ToDate.
        /// </summary>
        private int end;
        /// <summary>
        /// 截止时间
        /// </summary>
        public int ToTimeSelectIndex
        {
            get { return end; }
            set
            {
                if (end != value)
                {
                    end = value;
                    RaisePropertyChanged("ToTimeSelectIndex");
                }
            }
        }
        /// <summary>
        /// Preset period index from 0 to 5; -1 marks a custom window and makes
        /// DatePeriodChangedCommandExecute do nothing.
        /// </summary>
        private int datePeriodSelectedIndex;
        /// <summary>
        /// 时间轴选择项
        /// </summary>
        public int DatePeriodSelectedIndex
        {
            get { return datePeriodSelectedIndex; }
            set
            {
                if (datePeriodSelectedIndex != value)
                {
                    datePeriodSelectedIndex = value;
                    RaisePropertyChanged("DatePeriodSelectedIndex");
                }
            }
        }
        /// <summary>
        /// Filled by StatusList_init on save. This property and EndCreated use plain setters that
        /// raise no change notification.
        /// </summary>
        private DateTime startCreated;
        /// <summary>
        /// 平台订单创建时间-开始时间
        /// </summary>
        public DateTime StartCreated
        {
            get { return startCreated; }
            set { startCreated = value; }
        }
        private DateTime endCreated;
        /// <summary>
        /// 平台订单创建时间-截止时间
        /// </summary>
        public DateTime EndCreated
        {
            get { return endCreated; }
            set { endCreated = value; }
        }
        private string orderType = string.Empty;
        /// <summary>
        /// 订单类型
        /// </summary>
        public string OrderType
        {
            get { return orderType; }
            set { orderType = value; }
        }
        /// <summary>
        /// Numeric status codes appended by StatusList_init; the all-status choice adds none.
        /// </summary>
        private List<int?> statusList;
        /// <summary>
        /// 订单状态
        /// </summary>
        public List<int?> StatusList
        {
            get { return statusList; }
            set { statusList = value; }
        }
        /// <summary>
        /// Holds the status items, the selected item and the DicOrderStatusProgress lookup read by
        /// InitOrderStatusBinding.
        /// </summary>
        private OrderStatusBindingViewModel orderStatusBinding;
        /// <summary>
        /// 订单状态下拉框控件数据
        /// </summary>
        public OrderStatusBindingViewModel OrderStatusBinding
        {
            get { return orderStatusBinding; }
            set
            {
                if (orderStatusBinding != value)
                {
                    orderStatusBinding = value;
                    RaisePropertyChanged("OrderStatusBinding");
                }
            }
        }
        /// <summary>
        /// Text describing the selected status, built by InitOrderStatusBinding.
        /// </summary>
        private string progress;
        /// <summary>
        /// 处理状态
        /// </summary>
        public string Progress
        {
            get { return progress; }
            set
            {
                if (progress != value)
                {
                    progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }
        private bool isForceUpdate;
        /// <summary>
        /// 是否强制更新
        /// </summary>
        public bool IsForceUpdate
        {
            get { return isForceUpdate; }
            set
            {
                if (isForceUpdate != value)
                {
                    isForceUpdate = value;
                    RaisePropertyChanged("IsForceUpdate");
                }
            }
        }

        #region 生成所有时间
        /// <summary>
        /// The order of steps matters: LoadSearchDateBindingData must set ToDate, ToTimeSelectIndex
        /// and the bounds before the saved hour span is converted back against them.
        /// DatePeriodChangedCommand runs last, so a saved preset index is applied over those
        /// defaults.
        /// </summary>
        public void Init()
        {
            LoadHours();
            LoadSearchDateBindingData();
            OrderStatusChangedCommand.Execute(null);

            //读取上次选择的时间
            string datePeriod = IniAccess.GetString(strIni2, "OrderStatus", "Zhe800DatePeriod", "");
            if (datePeriod.Length == 0)
            {
                CustomDateIsChecked = true;
            }
            else if (datePeriod.Length > 0)
            {
                // A value that is not a number falls back to showing the custom window with its
                // default dates.
                if (datePeriod[0] != 'h')
                {
                    try
                    {
                        DatePeriodSelectedIndex = Convert.ToInt32(datePeriod);
                    }
                    catch
                    {
                        //发生错误时显示自选时间
                        CustomDateIsChecked = true;
                    }
                }
                else
                {
                    CustomDateIsChecked = true;
                    try
                    {
                        // Example: "h30" with ToTimeSelectIndex 15 gives hour 6 and days 1, so the
                        // start is 9 on the previous day, which is 30 hours before 15 today.
                        int totalHours = Convert.ToInt32(datePeriod.Substring(1));
                        if (totalHours > 0)
                        {
                            int hour = totalHours % 24;
                            int days = totalHours / 24;
                            // If the span's hour part exceeds the end hour, the start wraps into
                            // the previous day. Example: end 3 with hour 6 gives a start of 24 - 3
                            // = 21.
                            if (hour > ToTimeSelectIndex)
                            {
                                FromTimeSelectIndex = 24 - (hour - ToTimeSelectIndex);
                            }
                            else
                            {
                                FromTimeSelectIndex = ToTimeSelectIndex - hour;
                            }
                            // A start hour later than the end hour lies one more day back. In the
                            // end-3 example, "h30" gives days 2, so the window runs from 21 two
                            // days ago to 3 today, which is 30 hours.
                            if (FromTimeSelectIndex > ToTimeSelectIndex)
                            {
                                days++;
                            }
                            FromDate = ToDate.Date.AddDays(-days);
                            // The restored start is kept inside the 90-day-to-now range set by
                            // LoadSearchDateBindingData.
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
            }

            //初始化订单状态下拉框的状态
            string status = IniAccess.GetString(strIni2, "OrderStatus", "Zhe800Orders", Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_WAIT_SEND);
            // Selects the first item whose code matches. If none matches, the selection left by
            // the OrderStatusBinding constructor stays.
            for (int i = 0; i < OrderStatusBinding.OrderStatus.Count; i++)
            {
                CodeNameListItem item = OrderStatusBinding.OrderStatus[i];
                if (item.Code == status)
                {
                    OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus[i];
                    break;
                }
            }
            //初始化时间轴。
            DatePeriodChangedCommand.Execute(null);
        }
        /// <summary>
        /// 生成小时下拉框数据
        /// </summary>
        private void LoadHours()
        {
            // A new collection is assigned through the setter, so the view gets one change
            // notification; the 24 labels come from the HOUR or HOURS format depending on whether
            // the hour is below 10.
            Hours = new ObservableCollection<string>();
            for (int i = 0; i < 24; i++)
            {
                if (i >= 10)
                {
                    Hours.Add(string.Format(Strings.HOUR, i));
                }
                else
                {
                    Hours.Add(string.Format(Strings.HOURS, i));
                }
            }
        }
        private void LoadSearchDateBindingData()
        {
            // Example: at 14:20 the start hour is 14, the end is today at 15 and the start date is
            // 7 days back. At 23:10 the end becomes the next day at hour 0.
            DateTime now = SyncSession.GetLocalNow();
            int days = 90;
            FromTimeSelectIndex = now.Hour;
            if (now.Hour != 23)
            {
                ToDate = now;
                ToTimeSelectIndex = now.Hour + 1;
            }
            else
            {
                ToDate = now.Date.AddDays(1);
                ToTimeSelectIndex = 0;
            }

            // Both pickers share a lower bound of 90 days before now, time of day included.
            DateTime minValue = now.AddDays(-days);
            FromDate = now.AddDays(-7);
            FromDateMinValue = minValue;
            ToDateMinValue = minValue;

            FromDateMaxValue = now;

            // The end picker may reach 23:59:59 of the date that ToDate can take, which is
            // tomorrow only when the end hour wraps past midnight.
            if (now.Hour != 23)
            {
                ToDateMaxValue = now.Date.AddDays(1).AddSeconds(-1);
            }
            else
            {
                ToDateMaxValue = now.Date.AddDays(2).AddSeconds(-1);
            }
        }
        #endregion

		#region 加载订单状态下拉框数据
        /// <summary>
        /// Rebuilds Progress from the selected status. It returns without changes when nothing is
        /// selected.
        /// </summary>
        private void InitOrderStatusBinding()
        {
            Zenmetra.Helper.CodeNameListItem selectedItem = OrderStatusBinding.SelectItem;
            if (selectedItem == null)
                return;
            // The second element of the progress entry for the selected code is used as the
            // progress name in the message.
            string progressName = OrderStatusBinding.DicOrderStatusProgress[selectedItem.Code][1];
            string selectCode = selectedItem.Code;
            string selectName = selectedItem.Name;

            if (selectCode == null)
                return;

            // Each listed status formats the same message from its name and progress name; any
            // other code leaves Progress as it was.
            switch (selectCode)
            {
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_ALL:
                    Progress = string.Format(Zenmetra.Constant.Strings.VIEW_ORDERS_PROGRESS, selectName, progressName);
                    break;
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_WAIT_SEND:
                    Progress = string.Format(Zenmetra.Constant.Strings.VIEW_ORDERS_PROGRESS, selectName, progressName);
                    break;
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_CLOSED:
                    Progress = string.Format(Zenmetra.Constant.Strings.VIEW_ORDERS_PROGRESS, selectName, progressName);
                    break;
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_UNUSED:
                    Progress = string.Format(Zenmetra.Constant.Strings.VIEW_ORDERS_PROGRESS, selectName, progressName);
                    break;
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_REFUNDING:
                    Progress = string.Format(Zenmetra.Constant.Strings.VIEW_ORDERS_PROGRESS, selectName, progressName);
                    break;
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_REFUND_REJECT:
                    Progress = string.Format(Zenmetra.Constant.Strings.VIEW_ORDERS_PROGRESS, selectName, progressName);
                    break;
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_USED:
                    Progress = string.Format(Zenmetra.Constant.Strings.VIEW_ORDERS_PROGRESS, selectName, progressName);
                    break;
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_REFUNDED:
                    Progress = string.Format(Zenmetra.Constant.Strings.VIEW_ORDERS_PROGRESS, selectName, progressName);
                    break;
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_COMPLETE_REFUNDED:
                    Progress = string.Format(Zenmetra.Constant.Strings.VIEW_ORDERS_PROGRESS, selectName, progressName);
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Shows the StatusNote window modally and returns when it closes.
        /// </summary>
        private void HelpCommandExecute()
        {
            StatusNote f = new StatusNote();
            f.ShowDialog();
        }

		#region 时间轴改变动作
        /// <summary>
        /// Applies the preset in DatePeriodSelectedIndex: it clears the custom flag, ends the
        /// window at the start of the next hour and sets FromDate by the preset's length.
        /// </summary>
        private void DatePeriodChangedCommandExecute()
        {
            if (DatePeriodSelectedIndex == -1)
            {
                return;
            }
            CustomDateIsChecked = false;
            // The end is set the same way as in LoadSearchDateBindingData, but the time comes from
            // DateTime.Now.
            DateTime date = DateTime.Now;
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
            DateTime dateBegin = FromDate;
            // Presets 0–5 reach back 3 months, 2 months, 1 month, 14 days, 7 days and 3 days.
            // Other indexes keep the current FromDate, which is still clamped below.
            switch (DatePeriodSelectedIndex)
            {
                case 0:
                    dateBegin = date.AddMonths(-3);
                    break;
                case 1:
                    dateBegin = date.AddMonths(-2);
                    break;
                case 2:
                    dateBegin = date.AddMonths(-1);
                    break;
                case 3:
                    dateBegin = date.AddDays(-14);
                    break;
                case 4:
                    dateBegin = date.AddDays(-7);
                    break;
                case 5:
                    dateBegin = date.AddDays(-3);
                    break;
                default:
                    break;
            }
            // Example: 3 months back can be 92 days, which is earlier than the 90-day minimum, so
            // FromDate becomes FromDateMinValue.
            if (dateBegin < FromDateMinValue)
            {
                FromDate = FromDateMinValue;
            }
            else if (dateBegin > FromDateMaxValue)
            {
                FromDate = FromDateMaxValue;
            }
            else
            {
                FromDate = dateBegin;
            }
        }
        #endregion

        /// <summary>
        /// Marks the window as custom so that a later DatePeriodChangedCommand leaves the chosen
        /// dates alone.
        /// </summary>
        private void CustomDateCommandExecute()
        {
            DatePeriodSelectedIndex = -1;
        }

		#region 保存查询条件
        /// <summary>
        /// Validates the window, persists the period and status, builds the query values and closes
        /// the dialog. Any exception is logged and leaves the dialog open without a result.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            try
            {
                // Rejects an end that is not strictly after the start. For example, the same date
                // from 9 to 9 is refused, while 9 to 10 is accepted.
                if (ToDate.Date < FromDate.Date || (ToDate.Date.Equals(FromDate.Date) && ToTimeSelectIndex <= FromTimeSelectIndex))
                {
                    MessageBoxHelper.ShowMessage(Strings.DATE_INFO);
                    return;
                }

                LoginInfo logininfo = ShoplistBinding.ShoplistSelectedItem;
                if (CustomDateIsChecked)
                {
                    try
                    {
                        // Stores the span in hours. Example: from day D at 9 to day D+1 at 15
                        // gives 24 + 15 - 9 = 30. Init rebuilds the start from a value that begins
                        // with 'h' followed by such a count.
                        int hour = 0;

                        //计算时间差
                        if (ToDate.Date.Equals(FromDate.Date))
                        {
                            hour += ToTimeSelectIndex - FromTimeSelectIndex;
                        }
                        else
                        {
                            TimeSpan ts = ToDate.Date - FromDate.Date;
                            hour = (int)ts.TotalHours + ToTimeSelectIndex - FromTimeSelectIndex;
                        }
                        IniAccess.WriteString(strIni2, "OrderStatus", "Zhe800DatePeriod", Strings.CUSTOM_DATE + hour);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // A preset is stored as its index and restored by Init through
                    // DatePeriodSelectedIndex.
                    IniAccess.WriteString(strIni2, "OrderStatus", "Zhe800DatePeriod", DatePeriodSelectedIndex.ToString());
                }
                // If no status is selected, reading Code throws, and the outer catch logs the
                // error.
                CodeNameListItem item = OrderStatusBinding.SelectItem;
                strStatus = item.Code;
                IniAccess.WriteString(strIni2, "OrderStatus", "Zhe800Orders", strStatus);
                // Runs after the ini writes and before DialogResult is set, so the query values
                // are ready when the dialog reports success.
                StatusList_init(strStatus);
                win.DialogResult = true;
                win.Close();
            }
            catch (Exception ex)
            {
                logger.Error(Strings.ERROR + ex.ToString());
            }
        }
        #endregion
        
		#region 查询条件组装
        /// <summary>
        /// Turns the chosen window and status code into StartCreated, EndCreated and appended
        /// StatusList entries.
        /// </summary>
        private void StatusList_init(string status)
        {
            // 得到日期
            StartCreated = Convert.ToDateTime(FromDate.ToString(Zenmetra.Constant.Strings.DATE_TO_STRING) + " " + FromTimeSelectIndex + ":00:00");
            EndCreated = Convert.ToDateTime(ToDate.Date.ToString(Zenmetra.Constant.Strings.DATE_TO_STRING) + " " + ToTimeSelectIndex + ":00:00");
            // Maps status codes to numbers: unused 1, refunding 2, used 3, complete refunded 4 and
            // refunded 5. Every other code, the all-status one included, adds nothing.
            switch (status)
            {
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_ALL:
                    break;
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_UNUSED:
                    {
                        StatusList.Add(1);
                        break;
                    }
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_REFUNDING:
                    {
                        StatusList.Add(2);
                        break;
                    }
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_USED:
                    {
                        StatusList.Add(3);
                        break;
                    }
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_REFUNDED:
                    {
                        StatusList.Add(5);
                        break;
                    }
                case Zenmetra.Models.ConstData.ZHE800_ORDER_STATUS_COMPLETE_REFUNDED:
                    {
                        StatusList.Add(4);
                        break;
                    }
                default:
                    break;
            }
        }
        #endregion
    }
}
