/*
 * Backs a dialog where the user picks a time window, an order status and an MJS download flag for
 * downloading PDD orders, and saves the choices to a per-shop INI file. Init fills the date bounds
 * first, then restores the saved window and status from the INI file. The window is either a
 * preset period index or a custom span stored as "h" plus an hour count. The date and hour-index
 * properties bound to the view are shared by Init, CalculationBoundedTime and SaveCommandExecute.
 * On save, the choices are checked, written back, and copied into StartCreated, EndCreated and
 * StatusList before the window closes with a true DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using DevExpress.Mvvm;
using Zenmetra.DAL;
using Zenmetra.Models;
using System.Windows;
using Zenmetra.Utility;
using Zenmetra.Helper;
using Zenmetra.Common.Models;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
    public class DownPDDOrderViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// Logger for this type; only SaveCommandExecute uses it, for errors during save.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        string hpFrom;
        /// <summary>
        /// Path of the per-shop INI file that holds the CONFIG section keys order_time,
        /// order_status and IsDownloadMJS.
        /// </summary>
        string configFile;
        bool searchIsSuccess = false;
        /// <summary>
        /// Status code chosen at the last save, taken from the selected status item.
        /// </summary>
        string optType;
        DownTBOrder lastResult;
        DateTime fromDate;
        DateTime fromDateMaxValue;
        DateTime fromDateMinValue;
        DateTime toDate;
        DateTime toDateMaxValue;
        DateTime toDateMinValue;
        bool customDateIsChecked;
        ShoplistBindingViewModel shoplistBinding;
        /// <summary>
        /// Hour index (0 to 23) of the window start; together with ToTimeSelectIndex it drives the
        /// saved hour span and the start-before-end check.
        /// </summary>
        int fromTimeSelectIndex;
        int fromMinuteSelectIndex;
        int fromSecondsSelectIndex;
        int toTimeSelectIndex;
        int toTimeMinuteSelectIndex;
        int toTimeSecondsSelectIndex;
        /// <summary>
        /// Index of the preset period list; values 0 to 5 map to fixed look-back spans in
        /// CalculationBoundedTime, and -1 means no preset is chosen.
        /// </summary>
        int datePeriodSelectedIndex;
        bool _isForceUpdate;
        bool _isDownloadMJS;
        DateTime startCreated;
        DateTime endCreated;
        string _orderType;
        List<string> _statusList;
        public DateTime FromDate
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
        public DateTime FromDateMaxValue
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
        public DateTime FromDateMinValue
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
        public DateTime ToDate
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
        public DateTime ToDateMaxValue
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
        public DateTime ToDateMinValue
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
        public int FromTimeSelectIndex
        {
            get { return fromTimeSelectIndex; }
            set
            {
                if (fromTimeSelectIndex != value)
                {
                    fromTimeSelectIndex = value;
                    RaisePropertyChanged("FromTimeSelectIndex");
                }
            }
        }
        public int FromMinuteSelectIndex
        {
            get { return fromMinuteSelectIndex; }
            set
            {
                if (fromMinuteSelectIndex != value)
                {
                    fromMinuteSelectIndex = value;
                    RaisePropertyChanged("FromMinuteSelectIndex");
                }
            }
        }
        public int FromSecondsSelectIndex
        {
            get { return fromSecondsSelectIndex; }
            set
            {
                if (fromSecondsSelectIndex != value)
                {
                    fromSecondsSelectIndex = value;
                    RaisePropertyChanged("FromSecondsSelectIndex");
                }
            }
        }
        public int ToTimeSelectIndex
        {
            get { return toTimeSelectIndex; }
            set
            {
                if (toTimeSelectIndex != value)
                {
                    toTimeSelectIndex = value;
                    RaisePropertyChanged("ToTimeSelectIndex");
                }
            }
        }
        public int ToTimeMinuteSelectIndex
        {
            get { return toTimeMinuteSelectIndex; }
            set
            {
                if (toTimeMinuteSelectIndex != value)
                {
                    toTimeMinuteSelectIndex = value;
                    RaisePropertyChanged("ToTimeMinuteSelectIndex");
                }
            }
        }
        public int ToTimeSecondsSelectIndex
        {
            get { return toTimeSecondsSelectIndex; }
            set
            {
                if (toTimeSecondsSelectIndex != value)
                {
                    toTimeSecondsSelectIndex = value;
                    RaisePropertyChanged("ToTimeSecondsSelectIndex");
                }
            }
        }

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
        /// Unlike the other setters, this one raises PropertyChanged even when the value has not
        /// changed.
        /// </summary>
        public bool IsForceUpdate
        {
            get { return _isForceUpdate; }
            set
            {
                _isForceUpdate = value;
                RaisePropertyChanged("IsForceUpdate");
            }
        }
        public bool IsDownloadMJS
        {
            get { return _isDownloadMJS; }
            set
            {
                if (_isDownloadMJS != value)
                {
                    _isDownloadMJS = value;
                    RaisePropertyChanged("IsDownloadMJS");
                }
            }
        }

        /// <summary>
        /// StartCreated, EndCreated, OrderType and StatusList are plain properties with no change
        /// notification; the save path fills the first, second and fourth.
        /// </summary>
        public DateTime StartCreated
        {
            get { return startCreated; }
            set { startCreated = value; }
        }
        public DateTime EndCreated
        {
            get { return endCreated; }
            set { endCreated = value; }
        }
        public string OrderType
        {
            get { return _orderType; }
            set { _orderType = value; }
        }
        public List<string> StatusList
        {
            get { return _statusList; }
            set { _statusList = value; }
        }
        OrderStatusBindingViewModel orderStatusBinding;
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
        /// Text shown for the selected status, formatted as "Name(description)" by
        /// OrderStatusChanged.
        /// </summary>
        string progress;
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
        public DelegateCommand OrderStatusChangedCommand { get; set; }
        public DelegateCommand HelpCommand { get; set; }
        public DelegateCommand DatePeriodChangedCommand { get; set; }
        public DelegateCommand CustomDateCommand { get; set; }
        public DelegateCommand<DateTime> EditToDateCommand { get; set; }
        public DelegateCommand<DateTime> EditFromDateCommand { get; set; }
        public DelegateCommand<DownPDDOrder> DownloadSearchTradeCommand { get; set; }

        /// <summary>
        /// Builds the INI path from the shop key of the given login, wires the commands, and limits
        /// the shop list to PDD shops with the given login preselected.
        /// </summary>
        public DownPDDOrderViewModel(LoginInfo login)
        {
            // The file name comes from a resource lookup and is combined under the shop key
            // returned for this login.
            configFile = System.IO.Path.Combine(LoginSupport.ShopLoader.GetShopKey(login), Resources2.ResourceLookup.GetString2(107834));
            OrderStatusChangedCommand = new DelegateCommand(OrderStatusChanged);
            HelpCommand = new DelegateCommand(StatusNoteHelper);
            DatePeriodChangedCommand = new DelegateCommand(ChangedCustomDate);
            CustomDateCommand = new DelegateCommand(ExchangeBoundDate);
            DownloadSearchTradeCommand = new DelegateCommand<DownPDDOrder>(DownloadSearchTrade);
            StatusList = new List<string>();
            OrderStatusBinding = new OrderStatusBindingViewModel(null);
            // Only entries whose IsPDD is true reach the shop list; the login passed in becomes
            // the selected item.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new System.Collections.ObjectModel.ObservableCollection<LoginInfo>(System.Linq.Enumerable.Where(LoginSupport.ShopLoader.LoadShopCollection().List, IsPddShop)), ShoplistSelectedItem = login };
        }


        /// <summary>
        /// Closes the window passed as the command parameter before opening the trade-number search
        /// dialog modally.
        /// </summary>
        private void DownloadSearchTrade(DownPDDOrder conn)
        {
            SearchTradeForPDDTradeNo ss = new SearchTradeForPDDTradeNo();
            conn.Close();
            ss.ShowDialog();
        }

        /// <summary>
        /// Runs when the preset period changes; a real preset (not -1) clears the custom flag and
        /// recomputes FromDate from that preset.
        /// </summary>
        private void ChangedCustomDate()
        {
            if (DatePeriodSelectedIndex != -1)
            {
                CustomDateIsChecked = false;
                CalculationBoundedTime();
            }
        }
        /// <summary>
        /// Order matters: the bounds and the default hours must exist before the saved "h" span can
        /// be turned into a start date and clamped.
        /// </summary>
        public void Init()
        {
            InitBoundDate();
            // Refreshes Progress for whatever status is selected at this point, before the saved
            // status is restored below.
            OrderStatusChangedCommand.Execute(null);
            string time = IniAccess.GetString(configFile, "CONFIG", "order_time", "");
            // No saved value means the custom window is used with the defaults from InitBoundDate.
            if (time.Length == 0)
            {
                CustomDateIsChecked = true;
            }
            else if (time[0] == 'h')
            {
                CustomDateIsChecked = true;
                // A value such as "h44" is an hour span back from the current end hour; any parse
                // failure is swallowed, leaving the custom defaults in place.
                try
                {
                    string hpTime = time.Substring(1);
                    int hours = Convert.ToInt32(hpTime);
                    if (hours > 0)
                    {
                        // Example: span 44 with end hour 10 gives offsetHour 20 and offsetDay 1;
                        // since 20 > 10 the start hour becomes 24 - (20 - 10) = 14.
                        int offsetHour = hours % 24;
                        int offsetDay = hours / 24;
                        if (offsetHour > ToTimeSelectIndex)
                        {
                            FromTimeSelectIndex = 24 - (offsetHour - ToTimeSelectIndex);
                        }
                        else
                        {
                            FromTimeSelectIndex = ToTimeSelectIndex - offsetHour;
                        }
                        // A start hour later than the end hour means the window crosses midnight,
                        // so one more day is subtracted; in the example 14 > 10 gives 2 days back.
                        if (FromTimeSelectIndex > ToTimeSelectIndex)
                        {
                            offsetDay++;
                        }
                        FromDate = ToDate.Date.AddDays(offsetDay * -1);
                        // The restored start date is clamped into the 90-day range set by
                        // InitBoundDate.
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
                    // Any other value is read as a preset index; text that is not a number falls
                    // back to the custom window.
                    DatePeriodSelectedIndex = Convert.ToInt32(time);
                }
                catch
                {
                    CustomDateIsChecked = true;
                }
            }

            // The saved status code is matched against the list by Code; with no match, the
            // current selection is kept.
            string optStatus = IniAccess.GetString(configFile, "CONFIG", "order_status", "");
            for (int i = 0; i < OrderStatusBinding.OrderStatus.Count; i++)
            {
                if (OrderStatusBinding.OrderStatus[i].Code == optStatus)
                {
                    OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus[i];
                    break;
                }
            }
            // For a preset, the start date is recomputed here, because setting the index above
            // does not call CalculationBoundedTime.
            if (!CustomDateIsChecked)
            {
                CalculationBoundedTime();
            }
        }

        /// <summary>
        /// Sets defaults from the synchronized clock: the window ends now, starts 7 days back at
        /// the current hour, minute and second, and may reach 90 days back at most.
        /// </summary>
        private void InitBoundDate()
        {
            DateTime now = Clock.SyncSession.GetLocalNow();
            int days = 90;
            FromTimeSelectIndex = now.Hour;
            FromMinuteSelectIndex = now.Minute;
            FromSecondsSelectIndex = now.Second;
            ToDate = now;
            // The end-time indices are set through the backing fields, so no PropertyChanged is
            // raised for them; the end second is fixed at 59.
            toTimeSelectIndex = now.Hour;
            toTimeMinuteSelectIndex = now.Minute;
            toTimeSecondsSelectIndex = 59;
            DateTime minDate = now.AddDays(-days);
            FromDate = now.AddDays(-7);
            FromDateMinValue = minDate;
            ToDateMinValue = minDate;
            FromDateMaxValue = now;
            // The end date may run to the last second of today, or of tomorrow when the current
            // hour is 23.
            if (now.Hour != 23)
            {
                ToDateMaxValue = now.Date.AddDays(1).AddSeconds(-1);
            }
            else
            {
                ToDateMaxValue = now.Date.AddDays(2).AddSeconds(-1);
            }
        }

        /// <summary>
        /// Calculation bounded time
        /// </summary>
        /// <returns></returns>
        private void CalculationBoundedTime()
        {
            int days;
            // Uses DateTime.Now, not the synchronized clock used in InitBoundDate.
            DateTime now = DateTime.Now;
            DateTime f = FromDate;
            days = DatePeriodSelectedIndex;

            // Indices 0 to 5 go back 3 months, 2 months, 1 month, 13, 6 and 2 days; any other
            // index, such as -1, keeps the current FromDate.
            if (days == 0)
            {
                f = now.AddMonths(-3);
            }
            else if (days == 1)
            {
                f = now.AddMonths(-2);
            }
            else if (days == 2)
            {
                f = now.AddMonths(-1);
            }
            else if (days == 3)
            {
                f = now.AddDays(-13);
            }
            else if (days == 4)
            {
                f = now.AddDays(-6);
            }
            else if (days == 5)
            {
                f = now.AddDays(-2);
            }

            // The result is clamped into the bounds from InitBoundDate, so a 3-month preset that
            // passes the 90-day minimum becomes FromDateMinValue.
            if (f < FromDateMinValue)
                FromDate = FromDateMinValue;
            else if (f > FromDateMaxValue)
                FromDate = FromDateMaxValue;
            else
                FromDate = f;
        }

        private void StatusNoteHelper()
        {
            StatusNote statusNote = new Views.StatusNote();
            statusNote.ShowDialog();
        }

        private static bool IsPddShop(ShopInfo shop)
        {
            return shop.IsPDD;
        }

        #region 订单状态切换
        /// <summary>
        /// Sets Progress only for the codes all, wait_buyer_pay, wait_seller_send_goods and
        /// wait_buyer_confirm_goods; any other code leaves it as it was.
        /// </summary>
        private void OrderStatusChanged()
        {
            CodeNameListItem current = OrderStatusBinding.SelectItem;
            string code;
            if (current != null)
            {
                // The description is element 1 of the array that DicOrderStatusProgress holds for
                // the selected code.
                string desc = OrderStatusBinding.DicOrderStatusProgress[current.Code][1];
                code = current.Code;
                if (code == null)
                {
                    return;
                }
                if (code == "all")
                {
                    Progress = string.Format("{0}({1})", current.Name, desc);
                }
                else if (code == "wait_buyer_pay")
                {
                    Progress = string.Format("{0}({1})", current.Name, desc);
                }
                else if (code == "wait_seller_send_goods")
                {
                    Progress = string.Format("{0}({1})", current.Name, desc);
                }
                else if (code == "wait_buyer_confirm_goods")
                {
                    Progress = string.Format("{0}({1})", current.Name, desc);
                }
            }
        }
        #endregion
        /// <summary>
        /// Picking a custom date sets the preset index to -1, which ChangedCustomDate treats as no
        /// preset.
        /// </summary>
        private void ExchangeBoundDate()
        {
            DatePeriodSelectedIndex = -1;
        }

        #region 保存配置信息
        /// <summary>
        /// Checks the window, writes the choices to the INI files, fills the result properties,
        /// then closes the window; any exception is logged and the window stays open.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            try
            {
                // The start must come before the end by date and hour index alone; minutes and
                // seconds are not compared, so equal dates with equal hours are rejected.
                if (ToDate.Date < FromDate.Date || (ToDate.Date == FromDate.Date && ToTimeSelectIndex <= FromTimeSelectIndex))
                {
                    Dialogs.MessageBoxHelper.ShowMessage("开始日期不能大于结束日期");
                    return;
                }
                if (CustomDateIsChecked)
                {
                    try
                    {
                        int dhour = 0;
                        // The custom span is stored as total hours, for example 2 days back from
                        // hour 14 to hour 10 gives 48 + 10 - 14 = 44, saved as "h44", which Init
                        // turns back into the same start.
                        TimeSpan ts = ToDate.Date - FromDate.Date;
                        dhour = (int)ts.TotalHours;
                        dhour += ToTimeSelectIndex - FromTimeSelectIndex;
                        IniAccess.WriteString(configFile, "CONFIG", "order_time", "h" + dhour.ToString());
                    }
                    catch { }
                }
                else
                {
                    // A preset is stored as its bare index, which Init reads back through
                    // Convert.ToInt32.
                    IniAccess.WriteString(configFile, "CONFIG", "order_time", DatePeriodSelectedIndex.ToString());
                }
                CodeNameListItem item = OrderStatusBinding.SelectItem;
                optType = item.Code;
                IniAccess.WriteString(configFile, "CONFIG", "order_status", optType);
                // The MJS flag is stored as 1 or 0.
                IniAccess.WriteInt(configFile, "CONFIG", "IsDownloadMJS", IsDownloadMJS ? 1 : 0);

                // Copies the window and status into the result properties before the window
                // closes.
                _taobaoStatusControlAction(optType);
                // The save time goes to the shared FX config file, not to the per-shop file.
                IniAccess.WriteString(SysConfig.FXConfigFile, "DownOrder", "LastDownloadOrderTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                win.DialogResult = true;
                win.Close();
            }
            catch (Exception e)
            {
                log.Error("保存下载信息发生错误：" + e);
            }
        }
        #endregion

        /// <summary>
        /// Fills StartCreated with FromDate cut to whole seconds, EndCreated with ToDate, and
        /// appends the status code to StatusList.
        /// </summary>
        private void _taobaoStatusControlAction(string n)
        {
            IsDownloadMJS = IsDownloadMJS;
            DateTime f = FromDate;
            // Formatting to seconds and parsing again drops the fraction of a second from
            // FromDate.
            StartCreated = DateTime.Parse(f.ToString("yyyy-MM-dd HH:mm:ss"));
            EndCreated = ToDate;

            // Either branch adds the code itself, so "all" is added as the literal code "all".
            if (n != "all")
            {
                StatusList.Add(n);
            }
            else
            {
                StatusList.Add("all");
            }
        }
    }
}
