/*
 * Sets up a download of distribution orders: the user picks a time window, an order status, a
 * purchase type and a price option, and these choices are kept in a per-shop INI file. The
 * constructor builds the INI path and wires three commands, and Init must be called next to fill
 * the hour list, set default dates and status choices, and restore the last saved settings. When
 * the dialog is confirmed, SaveCommandExecute checks the window and writes the settings back.
 * BuildQueryCondition then turns them into StartCreated, EndCreated and either StatusList or
 * StatusIntList, which stay on the view model after the window closes with DialogResult true.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.Printing.Native;
using DevExpress.Xpf.Utils;
using log4net;
using Zenmetra.Common;
using Zenmetra.Helper;
using Zenmetra.Utility;
using System.Windows;
using System.Printing;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using Zenmetra.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zenmetra.BLL;
using Zenmetra.DAL;
using DevExpress.XtraPrinting;
using Dialogs;

namespace Zenmetra.ViewModels
{
    public class DownTBFXOrderViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Written to only in the catch block of SaveCommandExecute.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string filename;
        /// <summary>
        /// Full path of the per-shop INI file that holds every key in section "TBFXOrderQuery"; it
        /// is set once in the constructor.
        /// </summary>
        private string configFile;
        /// <summary>
        ///  订单状态编码，全部时为空
        /// </summary>
        private string OrderStatus_Code;
      

        /// <summary>
        /// 当前登入人
        /// </summary>
        private LoginInfo UserLoginInfo;

        public DownTBFXOrderViewModel(LoginInfo login)
        {
            UserLoginInfo = login;
            // Joins the shop key returned for this login with a file name read from resources, so
            // each shop keeps its own saved query settings.
            configFile = System.IO.Path.Combine(LoginSupport.ShopLoader.GetShopKey(login), Resources2.ResourceLookup.GetString2(107834));
            OrderStatusChangedCommand = new DelegateCommand(OrderStatusChangedHandler);
            DatePeriodChangedCommand = new DelegateCommand(DateByPeriodHandler);
            CustomDateCommand = new DelegateCommand(CustomDateHandler);
            // Both collections are created here so that Init and BuildQueryCondition can add to
            // them without null checks.
            StatusList = new List<string>();
            OrderStatus = new ObservableCollection<CodeNameListItem>();
        }

        /// <summary>
        /// Holds 24 entries, "00" to "23", so an index into it is also the hour itself, which is
        /// how FromTimeSelectIndex and ToTimeSelectIndex are read everywhere.
        /// </summary>
        private ObservableCollection<string> hours;

        private DateTime fromDate;

        private DateTime fromDateMaxValue;

        private DateTime fromDateMinValue;

        private DateTime toDate;

        private DateTime toDateMaxValue;

        private DateTime toDateMinValue;

        private bool customDateIsChecked;

        private int fromTimeSelectIndex;

        private int toTimeSelectIndex;

        /// <summary>
        /// Index of the quick period (0 to 5 in DateByPeriodHandler); 1 is the default, and -1
        /// marks a custom range so that DateByPeriodHandler leaves the dates alone.
        /// </summary>
        private int datePeriodSelectedIndex = 1;

        /// <summary>
        /// 0 makes BuildQueryCondition fill StatusList with the status code; any other value makes
        /// it fill StatusIntList with a number instead.
        /// </summary>
        private int purchaseType = 0;

        /// <summary>
        /// Only loaded from and saved to the INI file in this class.
        /// </summary>
        private int priceUse = 0;

        List<string> statusList;

        private ObservableCollection<CodeNameListItem> orderStatus;

        private CodeNameListItem orderStatusSelectItem;

        private string progress;

        private bool btnOkIsEnabled;

        DelegateCommand orderStatusChangedCommand;
        public DelegateCommand OrderStatusChangedCommand
        {
            get { return orderStatusChangedCommand; }
            set { orderStatusChangedCommand = value; }
        }

        DelegateCommand datePeriodChangedCommand;
        public DelegateCommand DatePeriodChangedCommand
        {
            get { return datePeriodChangedCommand; }
            set { datePeriodChangedCommand = value; }
        }

        DelegateCommand customDateCommand;
        public DelegateCommand CustomDateCommand
        {
            get { return customDateCommand; }
            set { customDateCommand = value; }
        }

        public ObservableCollection<string> Hours
        {
            get { return hours; }
            set
            {
                if (this.hours != value)
                {
                    this.hours = value;
                    RaisePropertyChanged("Hours");
                }
            }
        }

        public DateTime FromDate
        {
            get { return fromDate; }
            set
            {
                if (this.fromDate != value)
                {
                    this.fromDate = value;
                    RaisePropertyChanged("FromDate");
                }
            }
        }

        public DateTime FromDateMaxValue
        {
            get { return fromDateMaxValue; }
            set
            {
                if (this.fromDateMaxValue != value)
                {
                    this.fromDateMaxValue = value;
                    RaisePropertyChanged("FromDateMaxValue");
                }
            }
        }

        public DateTime FromDateMinValue
        {
            get { return fromDateMinValue; }
            set
            {
                if (this.fromDateMinValue != value)
                {
                    this.fromDateMinValue = value;
                    RaisePropertyChanged("FromDateMinValue");
                }
            }
        }

        public DateTime ToDate
        {
            get { return toDate; }
            set
            {
                if (this.toDate != value)
                {
                    this.toDate = value;
                    RaisePropertyChanged("ToDate");
                }
            }
        }

        public DateTime ToDateMaxValue
        {
            get { return toDateMaxValue; }
            set
            {
                if (this.toDateMaxValue != value)
                {
                    this.toDateMaxValue = value;
                    RaisePropertyChanged("ToDateMaxValue");
                }
            }
        }

        public DateTime ToDateMinValue
        {
            get { return toDateMinValue; }
            set
            {
                if (this.toDateMinValue != value)
                {
                    this.toDateMinValue = value;
                    RaisePropertyChanged("ToDateMinValue");
                }
            }
        }

        public bool CustomDateIsChecked
        {
            get { return customDateIsChecked; }
            set
            {
                if (this.customDateIsChecked != value)
                {
                    this.customDateIsChecked = value;
                    RaisePropertyChanged("CustomDateIsChecked");
                }
            }
        }

        public int FromTimeSelectIndex
        {
            get { return fromTimeSelectIndex; }
            set
            {
                if (this.fromTimeSelectIndex != value)
                {
                    this.fromTimeSelectIndex = value;
                    RaisePropertyChanged("FromTimeSelectIndex");
                }
            }
        }

        public int ToTimeSelectIndex
        {
            get { return toTimeSelectIndex; }
            set
            {
                if (this.toTimeSelectIndex != value)
                {
                    this.toTimeSelectIndex = value;
                    RaisePropertyChanged("ToTimeSelectIndex");
                }
            }
        }

        public int DatePeriodSelectedIndex
        {
            get { return datePeriodSelectedIndex; }
            set
            {
                if (this.datePeriodSelectedIndex != value)
                {
                    this.datePeriodSelectedIndex = value;
                    RaisePropertyChanged("DatePeriodSelectedIndex");
                }
            }
        }

        public int PurchaseType
        {
            get { return purchaseType; }
            set
            {
                if (this.purchaseType != value)
                {
                    this.purchaseType = value;
                    RaisePropertyChanged("PurchaseType");
                }
            }
        }

        public int PriceUse
        {
            get { return priceUse; }
            set
            {
                if (this.priceUse != value)
                {
                    this.priceUse = value;
                    RaisePropertyChanged("PriceUse");
                }
            }
        }

        private DateTime? startCreated;

        /// <summary>
        /// Plain property with no change notification; it is set only by BuildQueryCondition, as
        /// the whole hour at the start of the window.
        /// </summary>
        public DateTime? StartCreated
        {
            get { return startCreated; }
            set { startCreated = value; }
        }
        private DateTime? endCreated;

        public DateTime? EndCreated
        {
            get { return endCreated; }
            set { endCreated = value; }
        }

        private string orderType;

        public string OrderType
        {
            get { return orderType; }
            set { orderType = value; }
        }

        /// <summary>
        /// 订单状态列表
        /// </summary>
        public List<string> StatusList
        {
            get { return statusList; }
            set { statusList = value; }
        }


        /// <summary>
        /// A new list is created each time BuildQueryCondition runs, so it holds at most one value.
        /// </summary>
        private List<long> statusIntList;

        /// <summary>
        /// 订单状态列表
        /// </summary>
        public List<long> StatusIntList
        {
            get { return statusIntList; }
            set { statusIntList = value; }
        }

        public ObservableCollection<CodeNameListItem> OrderStatus
        {
            get { return orderStatus; }
            set
            {
                if (this.orderStatus != value)
                {
                    this.orderStatus = value;
                    RaisePropertyChanged("OrderStatus");
                }
            }
        }

        public CodeNameListItem OrderStatusSelectItem
        {
            get { return orderStatusSelectItem; }
            set
            {
                if (this.orderStatusSelectItem != value)
                {
                    this.orderStatusSelectItem = value;
                    RaisePropertyChanged("OrderStatusSelectItem");
                }
            }
        }


        public string Progress
        {
            get { return progress; }
            set
            {
                if (this.progress != value)
                {
                    this.progress = value;
                    RaisePropertyChanged("Progress");
                }
            }
        }

        public bool BtnOkIsEnabled
        {
            get { return btnOkIsEnabled; }
            set
            {
                if (this.btnOkIsEnabled != value)
                {
                    this.btnOkIsEnabled = value;
                    RaisePropertyChanged("BtnOkIsEnabled");
                }
            }
        }


        public void Init()
        {
            InitHours();
            InitDateByQuickTimeSet();
            // OrderStatus is still empty here and nothing is selected, so the handler returns at
            // once; it runs again at the end of Init.
            OrderStatusChangedCommand.Execute(null);

            string datePeriodTag;
            // The saved value is either "h" followed by a span in hours (custom range) or a plain
            // period index (quick period).
            datePeriodTag = IniAccess.GetString(this.configFile, "TBFXOrderQuery", "DatePeriodIndex", "");

            if (String.IsNullOrEmpty(datePeriodTag) == false && datePeriodTag.Length > 0)
            {
                // Custom range: rebuild the From date and hour backwards from the current To date
                // and hour, so that the window spans the saved number of hours.
                if (datePeriodTag[0] == 'h')
                {
                    CustomDateIsChecked = true;
                    try
                    {
                        string tmp = datePeriodTag.Substring(1);
                        int totalHours = Convert.ToInt32(tmp);
                        if (totalHours > 0)
                        {
                            // Splits the span into whole days plus leftover hours, e.g. "h30"
                            // gives hourSpan 6 and spanDays 1.
                            int hourSpan = totalHours % 24;
                            int spanDays = totalHours / 24;

                            // If the leftover hours go back past midnight, wrap the start hour:
                            // with ToTimeSelectIndex 3 and hourSpan 6 the start hour becomes
                            // 24-(6-3) = 21.
                            if (hourSpan > ToTimeSelectIndex)
                            {
                                FromTimeSelectIndex = 24 - (hourSpan - ToTimeSelectIndex);
                            }
                            else
                            {
                                FromTimeSelectIndex = ToTimeSelectIndex - hourSpan;
                            }

                            // A start hour later than the end hour means the start lies on an
                            // earlier day, so one more day is taken: 21 > 3 moves spanDays from 1
                            // to 2, giving 21:00 two days back to 03:00 today, which is 30 hours.
                            if (FromTimeSelectIndex > ToTimeSelectIndex)
                            {
                                spanDays++;
                            }

                            // The result is clamped to the allowed range set by
                            // InitDateByQuickTimeSet; a bad number or an empty span after "h"
                            // leaves the defaults in place.
                            FromDate = this.ToDate.Date.AddDays(spanDays * -1);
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
                        // A saved value that is not a number falls back to custom range mode.
                        DatePeriodSelectedIndex = Convert.ToInt32(datePeriodTag);
                    }
                    catch
                    {
                        CustomDateIsChecked = true;
                    }
                }
            }
            else
            {
                // No saved value: start in custom range mode with the defaults from
                // InitDateByQuickTimeSet.
                CustomDateIsChecked = true;
            }

            // The codes "ALL", "STANDBY" and "RECEIVED" are matched again in
            // OrderStatusChangedHandler and BuildQueryCondition, so they must stay the same in all
            // three places.
            OrderStatus.Add(new CodeNameListItem("ALL", "全部"));
            OrderStatus.Add(new CodeNameListItem("STANDBY", "已接单"));
            OrderStatus.Add(new CodeNameListItem("RECEIVED", "已收单"));

            // Defaults to "STANDBY"; a saved code that matches none of the three items leaves
            // nothing selected, and saving is then refused until the user picks one.
            string statusCode = IniAccess.GetString(this.configFile, "TBFXOrderQuery", "OrderStatusCode", "STANDBY");
            for (int i = 0; i < OrderStatus.Count; i++)
            {
                if (OrderStatus[i].Code == statusCode)
                {
                    OrderStatusSelectItem = OrderStatus[i];
                    break;
                }
            }

            // PurchaseType defaults to 0 and PriceUse to 1 when the keys are missing.
            PurchaseType = IniAccess.GetInt(this.configFile, "TBFXOrderQuery", "PurchaseType", 0);
            PriceUse = IniAccess.GetInt(this.configFile, "TBFXOrderQuery", "PriceUse", 1);
            // Unless DatePeriodSelectedIndex is -1, this recomputes ToDate and FromDate from the
            // current time and clears CustomDateIsChecked.
            DatePeriodChangedCommand.Execute(null);
            // Now that a status may be selected, this fills Progress with its description.
            OrderStatusChangedCommand.Execute(null);
        }

        protected override void SaveCommandExecute(Window win)
        {
            try
            {
                // The code is read from the selection further down, so a missing selection must
                // stop the save here.
                if (OrderStatusSelectItem == null)
                {
                    MessageBoxHelper.ShowMessage("请选择订单状态");
                    return;
                }

                bool isValid;
                if (ToDate.Date < FromDate.Date)
                {
                    isValid = false;
                }
                else
                {
                    // On the same day the end hour must be strictly later than the start hour: 10
                    // to 10 is refused and 10 to 11 is accepted; on different days only the date
                    // order is checked.
                    isValid = !ToDate.Date.Equals(FromDate.Date) || ToTimeSelectIndex > FromTimeSelectIndex;
                }

                if (!isValid)
                {
                    MessageBoxHelper.ShowMessage("结束时间必须大于开始时间");
                    return;
                }

                if (CustomDateIsChecked)
                {
                    try
                    {
                        // Saves the window as a span in hours, the form that Init reads back:
                        // 21:00 on day D to 03:00 on day D+2 gives 48 + (3-21) = 30, stored as
                        // "h30".
                        int spanHours = 0;
                        if (!ToDate.Date.Equals(FromDate.Date))
                        {
                            TimeSpan span = ToDate.Date.Subtract(FromDate.Date);
                            spanHours = (int)span.TotalHours;
                        }
                        spanHours += ToTimeSelectIndex - FromTimeSelectIndex;
                        IniAccess.WriteString(this.configFile, "TBFXOrderQuery", "DatePeriodIndex", "h" + spanHours);
                    }
                    catch { }
                }
                else
                {
                    IniAccess.WriteString(this.configFile, "TBFXOrderQuery", "DatePeriodIndex", DatePeriodSelectedIndex.ToString());
                }

                // Disables the OK button; nothing in this class enables it again.
                SetButtonState(1);
                IniAccess.WriteInt(this.configFile, "TBFXOrderQuery", "PriceUse", PriceUse);
                IniAccess.WriteInt(this.configFile, "TBFXOrderQuery", "PurchaseType", PurchaseType);
                // The selected code is saved as it is, "ALL" included, so the same item is
                // selected next time Init runs.
                OrderStatus_Code = OrderStatusSelectItem.Code;
                IniAccess.WriteString(this.configFile, "TBFXOrderQuery", "OrderStatusCode", OrderStatus_Code);
                // Inside this class, "ALL" becomes null, so in the PurchaseType 0 path StatusList
                // receives null rather than "ALL".
                if (OrderStatus_Code == "ALL")
                {
                    OrderStatus_Code = null;
                }

                // Must run after OrderStatus_Code is set, because it reads that field.
                BuildQueryCondition();
                // This time stamp goes to the shared FX config file, not to the per-shop file.
                IniAccess.WriteString(SysConfig.FXConfigFile, "TBFXOrder", "LastDownTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                // Closes only after the query values are built; any exception skips the close and
                // is logged, so the dialog stays open.
                win.DialogResult = true;
                win.Close();
            }
            catch (Exception e)
            {
                logger.Error("下载分销订单设置出错：" + e.ToString());
            }
        }

        //自定义时间查询，取消预约查询
        private void CustomDateHandler()
        {
            // Setting -1 turns later calls to DateByPeriodHandler into no-ops, so they keep the
            // custom dates the user entered.
            DatePeriodSelectedIndex = -1;
        }

        private void InitHours()
        {
            Hours = new ObservableCollection<string>();
            for (int i = 0; i < 24; i++)
            {
                // Hours below 10 get a leading zero so that every entry has two digits.
                if (i >= 10)
                {
                    Hours.Add(string.Format("{0}", i));
                }
                else
                {
                    Hours.Add(string.Format("0{0}", i));
                }
            }
        }

        private void InitDateByQuickTimeSet()
        {
            DateTime currentTime = DateTime.Now;
            // How many days back the From and To pickers may go.
            int minimumLimit = 90;
            FromTimeSelectIndex = currentTime.Hour;
            // The end is the next whole hour; at 23:xx it rolls over to 00 on the next day,
            // because hour 24 does not exist in Hours.
            if (currentTime.Hour != 23)
            {
                ToDate = currentTime;
                ToTimeSelectIndex = currentTime.Hour + 1;
            }
            else
            {
                ToDate = currentTime.AddDays(1);
                ToTimeSelectIndex = 0;
            }

            // FromDateMaxValue is set to now, so a start date in the future cannot be picked.
            DateTime minDay = currentTime.AddDays(-minimumLimit);
            FromDate = currentTime.AddDays(-7);
            FromDateMinValue = minDay;
            ToDateMinValue = minDay;
            FromDateMaxValue = currentTime;

            // Normally the last allowed To date is 23:59:59 today; at 23:xx it moves to the next
            // midnight so that the rolled-over ToDate stays in range.
            if (currentTime.Hour != 23)
            {
                DateTime tmp = currentTime.Date;
                ToDateMaxValue = tmp.AddDays(1).AddSeconds(-1);
            }
            else
            {
                DateTime tmp = currentTime.Date;
                ToDateMaxValue = tmp.AddDays(1);
            }
        }

        private void DateByPeriodHandler()
        {
            // -1 marks custom range mode (set by CustomDateHandler), which must not be
            // overwritten.
            if (DatePeriodSelectedIndex == -1)
            {
                return;
            }

            CustomDateIsChecked = false;
            DateTime currentTime = DateTime.Now;

            // Same rule for the end hour as in InitDateByQuickTimeSet.
            if (currentTime.Hour != 23)
            {
                ToDate = currentTime;
                ToTimeSelectIndex = currentTime.Hour + 1;//结束时间为当前的小时加1
            }
            else
            {
                ToDate = currentTime.AddDays(1);
                ToTimeSelectIndex = 0;
            }

            // An index outside 0 to 5 keeps the current FromDate, which is then only clamped.
            DateTime fromDate = FromDate;
            switch (DatePeriodSelectedIndex)
            {
                case 0://近三月
                    fromDate = currentTime.AddMonths(-3);
                    break;
                case 1://近两月
                    fromDate = currentTime.AddMonths(-2);
                    break;
                case 2://近一月
                    fromDate = currentTime.AddMonths(-1);
                    break;
                case 3://近两周
                    fromDate = currentTime.AddDays(-14);
                    break;
                case 4://近一周
                    fromDate = currentTime.AddDays(-7);
                    break;
                case 5://近三天
                    fromDate = currentTime.AddDays(-3);
                    break;
            }

            // Keeps the start within the pickers' limits: three months back is 89 to 92 days, so
            // it can fall below the 90-day minimum and is then moved to FromDateMinValue.
            if (fromDate < FromDateMinValue)
            {
                FromDate = FromDateMinValue;
            }
            else if (fromDate > FromDateMaxValue)
            {
                FromDate = FromDateMaxValue;
            }
            else
            {
                FromDate = fromDate;
            }
        }

        private void OrderStatusChangedHandler()
        {
            // Called before any item is selected, so a null selection is ignored.
            CodeNameListItem item = OrderStatusSelectItem;
            if (item == null)
            {
                return;
            }

            // Any code other than the three known ones leaves Progress unchanged.
            switch (item.Code)
            {
                case "ALL":
                    Progress = string.Format("{0}：{1}", item.Name, "下载所有状态的订单");
                    break;
                case "STANDBY":
                    Progress = string.Format("{0}：{1}", item.Name, "下载已接单的订单");
                    break;
                case "RECEIVED":
                    Progress = string.Format("{0}：{1}", item.Name, "下载已收单的订单");
                    break;
            }
        }

        private void SetButtonState(int state)
        {
            // 0 enables the OK button and 1 disables it; any other value changes nothing.
            switch (state)
            {
                case 0:
                    BtnOkIsEnabled = true;
                    break;
                case 1:
                    BtnOkIsEnabled = false;
                    break;
            }
        }

        private void BuildQueryCondition()
        {
            StatusIntList = new List<long>();
            // Builds each bound as the date plus a whole hour, e.g. "yyyy-MM-dd 9:00:00", and
            // parses it back; FromDate is formatted whole, but only its date part is written, so
            // its time of day is dropped.
            StartCreated = DateTime.Parse(FromDate.ToString("yyyy-MM-dd") + " " + FromTimeSelectIndex.ToString() + ":00:00");
            // At 23:xx the end is 00:00 on the next day, because ToDate was moved forward in that
            // case.
            EndCreated = DateTime.Parse(ToDate.Date.ToString("yyyy-MM-dd") + " " + ToTimeSelectIndex.ToString() + ":00:00");

            // The string path adds to StatusList without clearing it first.
            if (PurchaseType == 0)
            {
                StatusList.Add(OrderStatus_Code);
            }
            else if (OrderStatus_Code == null || OrderStatus_Code == "ALL")
            {
                StatusIntList.Add(0);
            }
            else if (OrderStatus_Code == "STANDBY")
            {
                StatusIntList.Add(7);
            }
            else if (OrderStatus_Code == "RECEIVED")
            {
                StatusIntList.Add(8);
            }
        }
    }
}
