/*
 * Backs a dialog for choosing which orders to download for shops whose IsYZ flag is set: a date
 * window, an order status and a few options, all remembered in a per-shop INI file. The
 * constructor places that INI file under the folder returned for the login's shop key and wires
 * the commands. After construction, Init fills default dates through FumateDate, restores the
 * saved period or custom hour span and the saved status, then clamps FromDate through
 * ExecuteFrozenCommand. Choosing a preset period (DatePeriodChanged) or the custom option (Miitt)
 * switches between the two date modes. SaveCommandExecute validates the range, writes the choices
 * back, fills StartCreated, EndCreated and StatusList, and closes the window with a true result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DevExpress.Utils;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using log4net;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Utility;
using Zenmetra.Views;
using Zenmetra.Models;
using Zenmetra.Common.Models;


namespace Zenmetra.ViewModels
{
    public class DownYZOrderViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// log4net日志对象
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()
            .DeclaringType);
        public DevExpress.Mvvm.DelegateCommand OrderStatusChangedCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand HelpCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand DatePeriodChangedCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand CustomDateCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand<DateTime> EditToDateCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand<DateTime> EditFromDateCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand<DownYZOrder> DownloadSearchTradeCommand { get; set; }

        /// <summary>
        /// Folder taken from the login's shop key; the INI file that stores this dialog's settings
        /// lives inside it.
        /// </summary>
        private string outFilePath;
        private string iniFile;
        private bool isLoaded;
        /// <summary>
        /// Code of the order status chosen at save time, also written to the INI file.
        /// </summary>
        private string status;
        private DownTBOrder downTBOrder;

        public DownYZOrderViewModel(LoginInfo login)
        {
            // The INI path is built here, so every later read in Init and write in
            // SaveCommandExecute goes to this shop's own file.
            outFilePath = LoginSupport.ShopLoader.GetShopKey(login);
            iniFile = System.IO.Path.Combine(outFilePath, Resources2.ResourceLookup.GetString2(107834));
            OrderStatusChangedCommand = new DevExpress.Mvvm.DelegateCommand(OrderStatusChanged);
            HelpCommand = new DevExpress.Mvvm.DelegateCommand(ShowHelp);
            DatePeriodChangedCommand = new DevExpress.Mvvm.DelegateCommand(DatePeriodChanged);
            // The custom-date command only sets DatePeriodSelectedIndex to -1, which marks the
            // preset period as unused.
            CustomDateCommand = new DevExpress.Mvvm.DelegateCommand(Miitt);
            DownloadSearchTradeCommand = new DevExpress.Mvvm.DelegateCommand<DownYZOrder>(DownloadSearchTrade);
            StatusList = new List<string>();
            OrderStatusBinding = new OrderStatusBindingViewModel(null);
            // The shop list keeps only entries that Predicate accepts, and the current login
            // starts out selected.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new System.Collections.ObjectModel.ObservableCollection<LoginInfo>(System.Linq.Enumerable.Where(LoginSupport.ShopLoader.LoadShopCollection().List, Predicate)), ShoplistSelectedItem = login };
        }
        private bool _AttrIsYzChecked;
        public bool AttrIsYzChecked
        {
            get { return _AttrIsYzChecked; }
            set
            {
                if (_AttrIsYzChecked != value)
                {
                    _AttrIsYzChecked = value;
                    RaisePropertyChanged("AttrIsYzChecked");
                }
            }
        }

        private DateTime _fromDate;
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

        /// <summary>
        /// 时间是否选择自定义
        /// </summary>
        private bool _customDateIsChecked;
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


        private ShoplistBindingViewModel _shoplistBinding;
        public ShoplistBindingViewModel ShoplistBinding
        {
            get
            {
                return _shoplistBinding;
            }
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
        /// 开始时间的小时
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

        private int _fromMinuteSelectIndex;
        /// <summary>
        /// 开始时间的分钟
        /// </summary>
        public int FromMinuteSelectIndex
        {
            get { return _fromMinuteSelectIndex; }
            set
            {
                if (_fromMinuteSelectIndex != value)
                {
                    _fromMinuteSelectIndex = value;
                    RaisePropertyChanged("FromMinuteSelectIndex");
                }
            }
        }

        private int _fromSecondsSelectIndex;
        /// <summary>
        /// 开始时间的秒数
        /// </summary>
        public int FromSecondsSelectIndex
        {
            get { return _fromSecondsSelectIndex; }
            set
            {
                if (_fromSecondsSelectIndex != value)
                {
                    _fromSecondsSelectIndex = value;
                    RaisePropertyChanged("FromSecondsSelectIndex");
                }
            }
        }

        private int _toTimeSelectIndex;
        /// <summary>
        /// 结算时间的小时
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

        private int _toTimeMinuteSelectIndex;
        /// <summary>
        /// 结算时间的分钟
        /// </summary>
        public int ToTimeMinuteSelectIndex
        {
            get { return _toTimeMinuteSelectIndex; }
            set
            {
                if (_toTimeMinuteSelectIndex != value)
                {
                    _toTimeMinuteSelectIndex = value;
                    RaisePropertyChanged("ToTimeMinuteSelectIndex");
                }
            }
        }
        private int _toTimeSecondsSelectIndex;
        /// <summary>
        /// 结算时间的秒数
        /// </summary>
        public int ToTimeSecondsSelectIndex
        {
            get { return _toTimeSecondsSelectIndex; }
            set
            {
                if (_toTimeSecondsSelectIndex != value)
                {
                    _toTimeSecondsSelectIndex = value;
                    RaisePropertyChanged("ToTimeSecondsSelectIndex");
                }
            }
        }

        private int _dateperiodSelectedIndex;
        /// <summary>
        /// 日期范围
        /// </summary>
        public int DatePeriodSelectedIndex
        {
            get { return _dateperiodSelectedIndex; }
            set
            {
                if (_dateperiodSelectedIndex != value)
                {
                    _dateperiodSelectedIndex = value;
                    RaisePropertyChanged("DatePeriodSelectedIndex");
                }
            }
        }


        /// <summary>
        /// Unlike the other properties here, this setter raises PropertyChanged on every
        /// assignment, even when the value is unchanged.
        /// </summary>
        private bool _isForceUpdate;
        /// <summary>
        /// 是否强制更新o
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

        private bool _isDownloadMJS;
        /// <summary>
        /// 是否发送到打印
        /// </summary>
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
        /// 开始时间
        /// </summary>
        public DateTime StartCreated { get; set; }

        public DateTime EndCreated { get; set; }

        public string OrderType { get; set; }

        public List<string> StatusList { get; set; }

        private OrderStatusBindingViewModel _orderStatusBinding;
        public OrderStatusBindingViewModel OrderStatusBinding
        {
            get
            {
                return _orderStatusBinding;
            }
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
        /// 订单发货进度
        /// </summary>
        private string _progress;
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
        /// Closes the given download window before opening the search dialog modally, so the two
        /// windows are never open together.
        /// </summary>
        private void DownloadSearchTrade(DownYZOrder downOrder)
        {
            SearchTradeForPDDTradeNo searchTrade = new SearchTradeForPDDTradeNo();
            downOrder.Close();
            searchTrade.ShowDialog();
        }

        /// <summary>
        /// Runs when a preset period is picked; -1 is the value Miitt sets for custom dates, so
        /// that case leaves the custom flag and FromDate untouched.
        /// </summary>
        private void DatePeriodChanged()
        {
            if (DatePeriodSelectedIndex != -1)
            {
                CustomDateIsChecked = false;
                ExecuteFrozenCommand();
            }
        }

        /// <summary>
        /// Restores the saved settings. The FromDate key holds either a preset index such as "3",
        /// or "h" followed by an hour count that SaveCommandExecute wrote for a custom range. An
        /// empty or unparsable value falls back to custom dates with the defaults from FumateDate.
        /// </summary>
        public void Init()
        {
            // Defaults have to be set first, because the hour-span branch below computes backwards
            // from ToDate and ToTimeSelectIndex.
            FumateDate();
            OrderStatusChangedCommand.Execute(null);
            var Start = IniAccess.GetString(iniFile, "ZenmetraDesktop", "FromDate", "");
            if (Start.Length == 0)
            {
                CustomDateIsChecked = true;
            }
            else if (Start[0] == 'h')
            {
                CustomDateIsChecked = true;
                // Any parse failure in the hour span is swallowed, so the FumateDate defaults stay
                // in place.
                try
                {
                    string ho = Start.Substring(1);
                    int TagTime = Convert.ToInt32(ho);
                    // A span of zero or less is ignored and the default dates are kept.
                    if (TagTime > 0)
                    {
                        // Splits the span into whole days and leftover hours. Example: "h50" with
                        // end hour 10 gives 2 days and 2 hours, so the start hour becomes 8 and
                        // FromDate becomes two days before ToDate's date.
                        int LastTime = TagTime % 24;
                        int FromHour = TagTime / 24;
                        // The leftover hours reach back past midnight. Example: "h26" with end
                        // hour 1 gives a start hour of 24-(2-1)=23 and then one extra day, so the
                        // start is 23:00 two days before ToDate's date.
                        if (LastTime > ToTimeSelectIndex)
                        {
                            FromTimeSelectIndex = 24 - (LastTime - ToTimeSelectIndex);
                        }
                        else
                        {
                            FromTimeSelectIndex = ToTimeSelectIndex - LastTime;
                        }
                        if (FromTimeSelectIndex > ToTimeSelectIndex)
                        {
                            FromHour++;
                        }
                        // FromDate keeps only the date part here; the start hour is held
                        // separately in FromTimeSelectIndex.
                        FromDate = ToDate.Date.AddDays(FromHour * -1);
                        // The restored date is kept inside the same range the date editor allows.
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
                    // A stored preset index goes through the property setter; a non-numeric value
                    // switches to custom dates instead.
                    DatePeriodSelectedIndex = Convert.ToInt32(Start);
                }
                catch
                {
                    CustomDateIsChecked = true;
                }
            }
            // Selects the first status whose Code equals the saved one, or "-7" when nothing is
            // stored. If no code matches, the current selection is left as it is.
            string orderStatus = IniAccess.GetString(iniFile, "ZenmetraDesktop", "OrderStatus", "-7");
            for (int i = 0; i < OrderStatusBinding.OrderStatus.Count; i++)
            {
                if (OrderStatusBinding.OrderStatus[i].Code == orderStatus)
                {
                    OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus[i];
                    break;
                }
            }
            // FromDate is recomputed from whatever DatePeriodSelectedIndex now holds, then
            // clamped.
            ExecuteFrozenCommand();
        }
        /// <summary>
        /// Sets the default window from the synchronized clock. The start is seven days back, the
        /// earliest selectable date is 90 days back, and the end hour and minute are the current
        /// ones with seconds at 59.
        /// </summary>
        private void FumateDate()
        {
            DateTime date = Clock.SyncSession.GetLocalNow();
            int dateCount = 90;
            FromTimeSelectIndex = date.Hour;
            FromMinuteSelectIndex = date.Minute;
            FromSecondsSelectIndex = date.Second;
            ToDate = date;
            // These three are written through their backing fields, so no change notification is
            // raised for them.
            _toTimeSelectIndex = date.Hour;
            _toTimeMinuteSelectIndex = date.Minute;
            _toTimeSecondsSelectIndex = 59;
            DateTime dateNew = date.AddDays(-dateCount);
            FromDate = date.AddDays(-7d);
            FromDateMinValue = dateNew;
            ToDateMinValue = dateNew;
            FromDateMaxValue = date;
            // At 23:xx the end may extend to 23:59:59 of the next day; at any other hour it is
            // capped at 23:59:59 today.
            if (date.Hour == 23)
            {
                System.DateTime enddate = date.Date;
                enddate = enddate.AddDays(2);
                ToDateMaxValue = enddate.AddSeconds(-1);
            }
            else
            {
                System.DateTime enddate = date.Date;
                enddate = enddate.AddDays(1);
                ToDateMaxValue = enddate.AddSeconds(-1);
            }
        }

        /// <summary>
        /// Converts the preset index into a start date: 0-2 go back three, two or one months, and
        /// 3-5 go back 13, 6 or 2 days. Any other index, including -1, keeps the current FromDate.
        /// The result is then clamped to the allowed range.
        /// </summary>
        private void ExecuteFrozenCommand()
        {
            DateTime currentDate = DateTime.Now;
            DateTime newsDate = FromDate;
            switch (DatePeriodSelectedIndex)
            {
                case 0:
                    newsDate = currentDate.AddMonths(-3);
                    break;
                case 1:
                    newsDate = currentDate.AddMonths(-2);
                    break;
                case 2:
                    newsDate = currentDate.AddMonths(-1);
                    break;
                case 3:
                    newsDate = currentDate.AddDays(-13d);
                    break;
                case 4:
                    newsDate = currentDate.AddDays(-6d);
                    break;
                case 5:
                    newsDate = currentDate.AddDays(-2d);
                    break;
                default:
                    break;
            }
            // Three months can exceed the 90-day minimum. Example: on May 31, AddMonths(-3) gives
            // the end of February, about 92 days back, so FromDate is set to FromDateMinValue
            // instead.
            if (newsDate < FromDateMinValue)
            {
                FromDate = FromDateMinValue;
            }
            else if (newsDate > FromDateMaxValue)
            {
                FromDate = FromDateMaxValue;
            }
            else
            {
                FromDate = newsDate;
            }
        }

        /// <summary>
        /// Updates the Progress text for the selected status. A null selection or a null code
        /// leaves it unchanged.
        /// </summary>
        private void OrderStatusChanged()
        {
            CodeNameListItem selectItem = OrderStatusBinding.SelectItem;
            if (selectItem == null)
            {
                return;
            }
            // The second entry of the list stored for this code is the progress text shown beside
            // the status name.
            string progress = OrderStatusBinding.DicOrderStatusProgress[selectItem.Code][1];
            string code = selectItem.Code;
            if (code == null)
            {
                return;
            }
            // Only these four codes update Progress; any other status keeps the previous text.
            if (code == "all" || code == "03010101" || code == "status_a" || code == "status_b")
            {
                Progress = string.Format("{0}：{1}", selectItem.Name, progress);
            }
        }

        private void ShowHelp()
        {
            StatusNote statusNote = new StatusNote();
            statusNote.ShowDialog();
        }

        private void Miitt()
        {
            DatePeriodSelectedIndex = -1;
        }

        /// <summary>
        /// Saves the dialog's choices and closes it. Any exception is logged and the window stays
        /// open, and settings written before the failure stay written.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            try
            {
                // Only the date and the hour are compared, not minutes. A same-day range with the
                // end hour at or before the start hour is rejected before anything is written.
                if (ToDate.Date < FromDate.Date || (ToDate.Date.Equals(FromDate.Date) && ToTimeSelectIndex <= FromTimeSelectIndex))
                {
                    Dialogs.MessageBoxHelper.ShowMessage("开始时间必须小于结束时间");
                    return;
                }
                if (CustomDateIsChecked)
                {
                    try
                    {
                        // Stores a custom range as a total hour span that Init can rebuild.
                        // Example: start two days earlier at hour 8 and end at hour 10 gives
                        // 48+2=50, saved as "h50".
                        int HHourTime = 0;
                        if (!ToDate.Date.Equals(FromDate.Date))
                        {
                            TimeSpan TtoFtime = ToDate.Date.Subtract(FromDate.Date);
                            HHourTime = (int)TtoFtime.TotalHours;
                        }
                        HHourTime += ToTimeSelectIndex - FromTimeSelectIndex;
                        IniAccess.WriteString(iniFile, "ZenmetraDesktop", "FromDate", "h" + HHourTime);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // A preset period is stored as its index, which Init reads back as a number.
                    IniAccess.WriteString(iniFile, "ZenmetraDesktop", "FromDate", DatePeriodSelectedIndex.ToString());
                }

                // A null status selection throws at the next line, and the outer catch logs it.
                var queryObj = OrderStatusBinding.SelectItem;
                status = queryObj.Code;
                IniAccess.WriteString(iniFile, "ZenmetraDesktop", "OrderStatus", status);
                IniAccess.WriteInt(iniFile, "ZenmetraDesktop", "IsDownloadMJS", IsDownloadMJS ? 1 : 0);

                // Must come after the writes above, because it reads the final FromDate and ToDate
                // values into the query fields.
                BindingData(status);


                // Records the time of this save in the shared configuration file under the
                // Download section.
                IniAccess.WriteString(SysConfig.FXConfigFile, "Download", "APINotEffect", DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss"));

                // The checkbox is stored as one of two status codes rather than as a boolean.
                ConfigAccess.AppConfigHelper.SaveConfig("AttrIsYzChecked", AttrIsYzChecked ? "03010101" : "03010103");
                win.DialogResult = true;
                win.Close();
            }
            catch (Exception ex)
            {
                LOG.Error("打单" + ex);
            }
        }

        /// <summary>
        /// Fills the query fields read after the dialog closes.
        /// </summary>
        private void BindingData(string querystatus)
        {
            IsDownloadMJS = IsDownloadMJS;
            // Formatting to whole seconds and parsing back drops FromDate's fractional seconds, so
            // StartCreated holds whole seconds only.
            StartCreated = DateTime.Parse(FromDate.ToString("yyyy-MM-dd HH:mm:ss"));
            EndCreated = ToDate;
            // The chosen code, including "all", is appended; StatusList is not cleared first, so
            // entries from earlier calls remain.
            if (querystatus != "all")
            {
                StatusList.Add(querystatus);
            }
            else
            {
                StatusList.Add("all");
            }
        }


        /// <summary>
        /// Keeps only shops whose IsYZ flag is true in the shop list built by the constructor.
        /// </summary>
        private static bool Predicate(ShopInfo p)
        {
            return p.IsYZ;
        }
    }
}
