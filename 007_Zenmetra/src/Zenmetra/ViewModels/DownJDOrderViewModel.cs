/*
 * Backs a dialog that collects the time window, order status and option flags for downloading one
 * shop's orders, and stores those choices in a per-shop INI file and in app config. Init must run
 * after construction. It fills the hour list, sets the allowed date range around the current time,
 * and restores the saved period and order status. The period is stored either as a preset index or
 * as "h" followed by a total hour count. Preset changes go through OnDatePeriodChanged, which
 * recomputes FromDate, while OnCustomDate clears the preset to -1. Saving validates the window,
 * writes it back and fills StartCreated, EndCreated and StatusList, which stay readable after the
 * dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using System.Windows;
using log4net;
using System.Collections.ObjectModel;
using Zenmetra.Properties;
using Zenmetra.Helper;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public class DownJDOrderViewModel : ZenmetraViewModel
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Declared but not read or written anywhere in this class.
        /// </summary>
        private string appPath;
        /// <summary>
        /// Per-shop INI file that holds the SystemClass keys DatePeriod and OrderState; it is set
        /// once in the constructor.
        /// </summary>
        private string iniPath;
        private string progress;
        private ObservableCollection<string> hours;
        private DateTime fromDate;
        private DateTime fromDateMaxValue;
        private DateTime fromDateMinValue;
        private DateTime toDate;
        private DateTime toDateMaxValue;
        private DateTime toDateMinValue;
        private bool customDateIsChecked;
        private ShoplistBindingViewModel shoplistBinding;
        private int fromTimeSelectIndex;
        private int toTimeSelectIndex;
        private int datePeriodSelectedIndex;
        private List<string> statusList;
        private OrderStatusBindingViewModel orderStatusBinding;
        /// <summary>
        /// Holds the order status code chosen at the last save.
        /// </summary>
        private string status;
        private bool isCashOnDelivery;
        private bool isForceUpdate;
        private bool attrIsChecked;
        private bool isJingCang;

        public DownJDOrderViewModel(LoginInfo login)
        {
            // The INI path is the shop key returned for this login combined with a file name read
            // from resources, so each shop keeps its own saved choices.
            iniPath = System.IO.Path.Combine(LoginSupport.ShopLoader.GetShopKey(login), Resources2.ResourceLookup.GetString2(107834));
            OrderStatusChangedCommand = new DelegateCommand(UpdateOrderStatusProgress);
            HelpCommand = new DelegateCommand(ShowStatusNote);
            DatePeriodChangedCommand = new DelegateCommand(OnDatePeriodChanged);
            CustomDateCommand = new DelegateCommand(OnCustomDate);
            StatusList = new List<string>();
            // The status binding is built with a null argument; its OrderStatus list and
            // SelectItem are read later in Init and on save.
            OrderStatusBinding = new OrderStatusBindingViewModel(null);
            // The shop list contains only the login passed in, so downloads from this dialog cover
            // that one shop.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo> { login } };
        }

        public DelegateCommand OrderStatusChangedCommand { get; set; }
        public DelegateCommand HelpCommand { get; set; }
        //时间段变化响应
        public DelegateCommand DatePeriodChangedCommand { get; set; }
        public DelegateCommand CustomDateCommand { get; set; }
        //可选时间段
        public ObservableCollection<string> Hours
        {
            get
            {
                return hours;
            }
            set
            {
                if (hours != value)
                {
                    hours = value;
                    RaisePropertyChanged("Hours");
                }
            }
        }

        //开始时间
        public DateTime FromDate
        {
            get
            {
                return fromDate;
            }
            set
            {
                if (fromDate != value)
                {
                    fromDate = value;
                    this.RaisePropertyChanged("FromDate");
                }
            }
        }

        /// <summary>
        /// Upper and lower bounds for FromDate, set in LoadDateRange and used to clamp FromDate in
        /// Init and OnDatePeriodChanged.
        /// </summary>
        public DateTime FromDateMaxValue
        {
            get
            {
                return fromDateMaxValue;
            }
            set
            {
                if (fromDateMaxValue != value)
                {
                    fromDateMaxValue = value;
                    this.RaisePropertyChanged("FromDateMaxValue");
                }
            }
        }

        public DateTime FromDateMinValue
        {
            get
            {
                return fromDateMinValue;
            }
            set
            {
                if (fromDateMinValue != value)
                {
                    fromDateMinValue = value;
                    this.RaisePropertyChanged("FromDateMinValue");
                }
            }
        }

        //结束时间
        public DateTime ToDate
        {
            get
            {
                return toDate;
            }
            set
            {
                if (toDate != value)
                {
                    toDate = value;
                    this.RaisePropertyChanged("ToDate");
                }
            }
        }

        public DateTime ToDateMaxValue
        {
            get
            {
                return toDateMaxValue;
            }
            set
            {
                if (toDateMaxValue != value)
                {
                    toDateMaxValue = value;
                    this.RaisePropertyChanged("ToDateMaxValue");
                }
            }
        }

        public DateTime ToDateMinValue
        {
            get
            {
                return toDateMinValue;
            }
            set
            {
                if (toDateMinValue != value)
                {
                    toDateMinValue = value;
                    this.RaisePropertyChanged("ToDateMinValue");
                }
            }
        }

        /// <summary>
        /// True when the user sets the window by hand rather than through a preset; it decides
        /// which form of DatePeriod is saved.
        /// </summary>
        public bool CustomDateIsChecked
        {
            get
            {
                return customDateIsChecked;
            }
            set
            {
                if (customDateIsChecked != value)
                {
                    customDateIsChecked = value;
                    RaisePropertyChanged("CustomDateIsChecked");
                }
            }
        }

        public ShoplistBindingViewModel ShoplistBinding
        {
            get
            {
                return shoplistBinding;
            }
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
        /// 开始时间选中
        /// </summary>
        public int FromTimeSelectIndex
        { 
            get 
            {
                return fromTimeSelectIndex;
            }
            set
            {
                if (fromTimeSelectIndex != value)
                {
                    fromTimeSelectIndex = value;
                    RaisePropertyChanged("FromTimeSelectIndex");
                }
            }
        }

        /// <summary>
        /// 截止时间选中
        /// </summary>
        public int ToTimeSelectIndex 
        {
            get
            {
                return toTimeSelectIndex;
            }
            set
            {
                if (toTimeSelectIndex != value)
                {
                    toTimeSelectIndex = value;
                    RaisePropertyChanged("ToTimeSelectIndex"); 
                }
            }
        }

        /// <summary>
        /// 时间段选中
        /// </summary>
        public int DatePeriodSelectedIndex
        {
            get 
            {
                return datePeriodSelectedIndex;
            }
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
        /// 订单开始时间
        /// </summary>
        public DateTime StartCreated { get; set; }
        /// <summary>
        /// 订单结束时间
        /// </summary>
        public DateTime EndCreated { get; set; }
        /// <summary>
        /// 订单类型
        /// </summary>
        public string OrderType { get; set; }
     
        /// <summary>
        /// 订单状态列表
        /// </summary>
        public List<string> StatusList
        {
            get
            {
                return statusList;
            }
            set
            {
                statusList = value;
            }
        }
       
        public OrderStatusBindingViewModel OrderStatusBinding 
        {
            get 
            {
                return orderStatusBinding;
            }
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
        /// Text describing the selected order status, built by UpdateOrderStatusProgress.
        /// </summary>
        public string Progress 
        {
            get
            {
                return progress;
            }
            set
            {
                if (progress != value)
                {
                   progress = value;
                   RaisePropertyChanged("Progress");
                }
            }
        }

        public bool IsCashOnDelivery
        {
            get
            {
                return isCashOnDelivery;
            }
            set
            {
                if (isCashOnDelivery != value)
                {
                    isCashOnDelivery = value;
                    RaisePropertyChanged("IsCashOnDelivery");
                }
            }
        }

        public bool IsForceUpdate
        {
            get
            {
                return isForceUpdate;
            }
            set
            {
                if (isForceUpdate != value)
                {
                    isForceUpdate = value;
                    RaisePropertyChanged("IsForceUpdate");
                }
            }
        }

        public bool AttrIsChecked
        {
            get
            {
                return attrIsChecked;
            }
            set
            {
                if (attrIsChecked != value)
                {
                    attrIsChecked = value;
                    RaisePropertyChanged("AttrIsChecked");
                }
            }
        }

        public bool IsJingCang
        {
            get
            {
                return isJingCang;
            }
            set
            {
                if (isJingCang != value)
                {
                    isJingCang = value;
                    RaisePropertyChanged("IsJingCang");
                }
            }
        }

        /// <summary>
        /// LoadHours and LoadDateRange must run first, because the "h" branch below reads
        /// ToTimeSelectIndex, ToDate and the FromDate bounds that they set.
        /// </summary>
        public void Init()
        {
            this.LoadHours();
            this.LoadDateRange();
            OrderStatusChangedCommand.Execute(null);

            // An empty value means nothing was saved yet, so the dialog starts in custom mode with
            // LoadDateRange's default of the last seven days.
            string strDatePeriod = Zenmetra.Utility.IniAccess.GetString(iniPath, "SystemClass", "DatePeriod", "");
            if (strDatePeriod.Length == 0)
            {
                CustomDateIsChecked = true;
            }
            else if (strDatePeriod[0] == 'h')
            {
                CustomDateIsChecked = true;
                try
                {
                    // The text after the leading "h" is the total window length in hours, as
                    // written by SaveCommandExecute. A parse failure lands in the empty catch and
                    // keeps the defaults.
                    string dapHours = strDatePeriod.Substring(1);

                    int totalHours = Convert.ToInt32(dapHours);

                    if (totalHours > 0)
                    {
                        // Splits the total into whole days and leftover hours, then counts the
                        // leftover hours back from the end hour.
                        int diffHours = totalHours % 24;

                        int days = totalHours / 24;

                        if (diffHours > this.ToTimeSelectIndex)
                        {
                            // Going back crosses midnight, so the start hour wraps. Example: "h30"
                            // with end hour 3 gives diffHours 6 and days 1; 6 > 3 gives a start
                            // hour of 24 - 3 = 21.
                            this.FromTimeSelectIndex = 24 - (diffHours - this.ToTimeSelectIndex);
                        }
                        else
                        {
                            this.FromTimeSelectIndex = this.ToTimeSelectIndex - diffHours;
                        }

                        if (this.FromTimeSelectIndex > this.ToTimeSelectIndex)
                        {
                            // A start hour later than the end hour means the start falls on an
                            // earlier day. In the "h30" example 21 > 3 raises days to 2, so the
                            // window runs from 21:00 two days back to 03:00, which is 30 hours.
                            days++;
                        }

                        this.FromDate = this.ToDate.Date.AddDays(-1 * days);

                        //检查 FromDate是否合法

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
                    // A non-"h" value is a preset index. Text that does not convert to a number
                    // falls back to custom mode.
                    DatePeriodSelectedIndex = Convert.ToInt32(strDatePeriod);
                }
                catch
                {
                    CustomDateIsChecked = true;
                }
            }

            // With no saved value the status defaults to WAIT_GOODS_RECEIVE_CONFIRM. If no status
            // code matches, SelectItem is left unchanged.
            string istate = Zenmetra.Utility.IniAccess.GetString(iniPath, "SystemClass", "OrderState", TemplateRes.WAIT_GOODS_RECEIVE_CONFIRM);
            for (int i = 0; i < OrderStatusBinding.OrderStatus.Count; i++)
            {
                if (OrderStatusBinding.OrderStatus[i].Code == istate)
                {
                    OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus[i];
                    break;
                }
            }

            // Applies the restored preset. It recomputes FromDate and clears custom mode unless
            // DatePeriodSelectedIndex is -1.
            DatePeriodChangedCommand.Execute(null);
        }

        /// <summary>
        /// 加载可选择的时间段列表
        /// </summary>
        private void LoadHours()
        {
            int i = 0;
            Hours = new ObservableCollection<string>();
            // The first loop adds "00" to "09" and leaves i at 10, where the second loop picks up
            // and adds "10" to "23", giving 24 entries.
            for (; i < 10; i++)
            {
                Hours.Add("0" + i);
            }

            for (; i >= 10 && i < 24; i++)
            {
                Hours.Add(i.ToString());
            }
        }

        /// <summary>
        /// 加载可选的时间区间
        /// </summary>
        private void LoadDateRange()
        {
            // Reads the current time from the synced clock. OnDatePeriodChanged uses DateTime.Now
            // instead.
            DateTime now = Clock.SyncSession.GetLocalNow();

            int intDayCount = 90;//订单查询时间段

            // The default window starts at the current hour seven days ago and ends at the next
            // hour today. Example: at 14:20 the start hour is 14 and the end hour is 15.
            FromTimeSelectIndex = now.Hour;

            // At 23:xx the next hour is 24, which is not in Hours, so the end becomes hour 0 of
            // the next day.
            if (now.Hour == 23)
            {
                ToDate = now.Date.AddDays(1);

                ToTimeSelectIndex = 0;
            }
            else
            {
                ToDate = now;

                ToTimeSelectIndex = now.Hour + 1;
            }

            // Both date pickers may go back at most 90 days from now.
            var minDate = now.AddDays(-intDayCount);

            FromDate = now.AddDays(-7);

            FromDateMinValue = minDate;

            ToDateMinValue = minDate;

            FromDateMaxValue = now;

            // The end date may reach the last second of today, or of tomorrow when the 23:00 wrap
            // has moved ToDate to the next day.
            if (now.Hour == 23)
            {
                ToDateMaxValue = now.Date.AddDays(2).AddSeconds(-1);
            }
            else
            {
                ToDateMaxValue = now.Date.AddDays(1).AddSeconds(-1);
            }
        }

        private void UpdateOrderStatusProgress()
        {
            // Runs through OrderStatusChangedCommand. Nothing changes when no status is selected.
            var OrderStatus = OrderStatusBinding.SelectItem;
            if (OrderStatus == null)
            {
                return;
            }

            // Uses the second entry stored for the status code as the progress description.
            var progressText = OrderStatusBinding.DicOrderStatusProgress[OrderStatus.Code][1];
            string code = OrderStatus.Code;
            if (code == null)
            {
                return;
            }

            var statusCodes = new[]
            {
                TemplateRes.WAIT_SELLER_STOCK_OUT,
                TemplateRes.WAIT_GOODS_RECEIVE_CONFIRM,
                TemplateRes.WAIT_BUYER_CONFIRM_GOODS,
                TemplateRes.TRADE_FINISHED,
                TemplateRes.TRADE_CLOSED,
                TemplateRes.TRADE_CLOSED_BY_TAOBAO,
                TemplateRes.SELLER_CONSIGNED_PART,
                TemplateRes.WAIT_SELLER_SEND_GOODS,
                TemplateRes.SEND_TO_DISTRIBUTION_CENTER,
            };
            // Progress is updated only for the nine listed codes. For any other code it keeps its
            // previous text.
            if (statusCodes.Contains(code))
            {
                Progress = string.Format(TemplateRes.OrderStatusProgress, OrderStatus.Name, progressText);
            }
        }

        private void ShowStatusNote()
        {
           // Shows the status explanation window modally and blocks until it closes.
           StatusNote sn = new StatusNote ();
            sn.ShowDialog();
        }
        /// <summary>
        /// 选择时间段的执行的方法
        /// </summary>
        private void OnDatePeriodChanged()
        {
            if (DatePeriodSelectedIndex == -1)
            {
                return;
            }

            // Choosing a preset leaves custom mode, so the preset index is what gets saved.
            CustomDateIsChecked = false;

            DateTime now = DateTime.Now;
            DateTime ToCurDate;

            // The end is reset to the hour after now, wrapping at 23:00 to hour 0 of the next day,
            // in the same way as LoadDateRange.
            if (now.Hour == 23)
            {
                ToDate = now.AddDays(1);
                ToTimeSelectIndex = 0;
            }
            else
            {
                ToDate = now;
                ToTimeSelectIndex = now.Hour + 1;
            }

            // Indexes outside 0 to 5 keep the current FromDate, which is then clamped.
            ToCurDate = FromDate;
            switch (DatePeriodSelectedIndex)
            {
                case 0:
                    // Presets 0 to 5 go back 3 months, 2 months, 1 month, 14 days, 7 days and 3
                    // days from now.
                    ToCurDate = now.AddMonths(-3);
                    break;
                case 1:
                    ToCurDate = now.AddMonths(-2);
                    break;
                case 2:
                    ToCurDate = now.AddMonths(-1);
                    break;
                case 3:
                    ToCurDate = now.AddDays(-14);
                    break;
                case 4:
                    ToCurDate = now.AddDays(-7);
                    break;
                case 5:
                    ToCurDate = now.AddDays(-3);
                    break;
            }

            // The computed start is clamped to the FromDate bounds, so the 3-month preset is cut
            // to the 90-day minimum.
            if (ToCurDate < FromDateMinValue)
            {
                FromDate = FromDateMinValue;
                return;
            }
            if (ToCurDate > FromDateMaxValue)
            {
                FromDate = FromDateMaxValue; return;
            }

            FromDate = ToCurDate;
        }
        private void OnCustomDate()
        {
            // Setting -1 marks the preset as unselected, so OnDatePeriodChanged returns without
            // changing the dates.
            DatePeriodSelectedIndex = -1;
        }
        protected override void SaveCommandExecute(Window win)
        {
            try
            {
                // The end must be strictly after the start. On the same date the end hour has to
                // be greater than the start hour, so a zero-length window is rejected.
                if (ToDate.Date < FromDate.Date || (ToDate.Date == FromDate.Date && ToTimeSelectIndex <= FromTimeSelectIndex))
                {
                    Dialogs.MessageBoxHelper.ShowMessage(TemplateRes.TimeError);
                    return;
                }
                var s = ShoplistBinding.ShoplistSelectedItem;
                if (CustomDateIsChecked)
                {

                    try
                    {
                        int intDatePeriod = 0;

                        if (ToDate.Date.Equals(FromDate.Date))
                        {

                            // On the same date the length is just the hour difference, for example
                            // 9 to 17 gives 8.
                            intDatePeriod += this.ToTimeSelectIndex - this.FromTimeSelectIndex;

                        }

                        else
                        {

                            // Across dates the whole-day difference in hours is added to the hour
                            // difference, which may be negative. Example: two days apart with
                            // hours 21 to 3 gives 48 - 18 = 30, saved as "h30", which Init turns
                            // back into the same window.
                            intDatePeriod = (int)((ToDate.Date.Subtract(FromDate.Date)).TotalHours);

                            intDatePeriod += this.ToTimeSelectIndex - this.FromTimeSelectIndex;

                        }

                        Zenmetra.Utility.IniAccess.WriteString(iniPath, "SystemClass", "DatePeriod", "h" + intDatePeriod);


                    }
                    catch
                    {

                    }
                }
                else
                {
                    //保存时间段
                    Zenmetra.Utility.IniAccess.WriteString(iniPath, "SystemClass", "DatePeriod", DatePeriodSelectedIndex.ToString());
                }

                //保存订单状态
                var OrderStatus = OrderStatusBinding.SelectItem;
                // Throws when no status is selected. The outer catch logs it, and the window then
                // stays open without a dialog result.
                status = OrderStatus.Code;
                // The two option flags go to app config as "True"/"False" rather than to the
                // per-shop INI file.
                ConfigAccess.AppConfigHelper.SaveConfig("IsJingCang", IsJingCang ? "True" : "False");
                ConfigAccess.AppConfigHelper.SaveConfig("AttrIsChecked", AttrIsChecked ? "True" : "False");
                Zenmetra.Utility.IniAccess.WriteString(iniPath, "SystemClass", "OrderState", status);
                // Runs after all values are saved and before the window closes, so callers find
                // StartCreated, EndCreated and StatusList filled once the dialog returns true.
                BuildStatusList(status);

                win.DialogResult = true;
                win.Close();
            }
            catch (Exception ex)
            {
                logger.Error(TemplateRes.SaveFileError + ex.ToString());
            }
        }

        /// <summary>
        /// 根据订单状态获取要执行的操作
        /// </summary>
        private void BuildStatusList(string status)
        {
            // Each date's day part is joined with the selected hour as a whole-hour time. Example:
            // start hour 9 gives "... 9:00:00", parsed back into a DateTime.
            StartCreated = DateTime.Parse(FromDate.ToString("yyyy-MM-dd") + " " + FromTimeSelectIndex.ToString() + ":00:00");

            EndCreated = DateTime.Parse(ToDate.Date.ToString("yyyy-MM-dd") + " " + ToTimeSelectIndex.ToString() + ":00:00");

            // Maps the saved status code to fetch operation names. Codes outside the five listed
            // add nothing. Names are appended, so the list keeps any earlier entries.
            if (status == TemplateRes.WAIT_SELLER_STOCK_OUT)
            {
                StatusList.Add("fetchNewOrders");
                StatusList.Add("fetchDelayOrders");
                StatusList.Add("fetchCancelOrders");
                StatusList.Add("fetchQgdOrders");
                StatusList.Add("fetchYqsOrders");
                StatusList.Add("fetchOtherOrders");
            }
            else if (status == TemplateRes.TRADE_CLOSED)
            {
                StatusList.Add("fetchNewOrders");
                StatusList.Add("fetchDelayOrders");
            }
            else if (status == TemplateRes.SELLER_CONSIGNED_PART)
            {
                StatusList.Add("fetchCancelOrders");
            }
            else if (status == TemplateRes.WAIT_SELLER_SEND_GOODS)
            {
                StatusList.Add("fetchQgdOrders");
                StatusList.Add("fetchYqsOrders");
            }
            else if (status == TemplateRes.SEND_TO_DISTRIBUTION_CENTER)
            {
                StatusList.Add("fetchOtherOrders");
            }
        }
    }
}
