/*
 * Edits a query window and an order status, saves both to a per-shop ini file, and on save turns
 * them into StartCreated, EndCreated and StatusList. The window is a FromDate and a ToDate, each
 * paired with an hour index (0–23) into Hours. The constructor only wires commands and bindings,
 * so Init must run before the view is used: it builds the hour list and default range, then
 * restores the saved period and status. Picking a preset period sets DatePeriodSelectedIndex, and
 * DatePeriodChangedCommand recomputes the dates; picking custom dates clears that index.
 * SaveCommandExecute checks the window, writes the ini file, fills the outputs and closes the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.Views;
using Zenmetra.Common;
using Zenmetra.Common.Models;
using DevExpress.Mvvm;
using DevExpress.Xpf.Printing;
using Clock;
using Dialogs;

using log4net;
using System.Reflection;
using App.Dashboard;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 下传寄存单的查询条件（时间段、状态）设置
    /// </summary>
    public class DownMatrixOrderViewModel : ZenmetraViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region private field

        private string ShopId;

        private string iniFilePath;

        /// <summary>
        /// Status code written on the most recent successful save; GetStatus receives the same
        /// value.
        /// </summary>
        private string curOrderStatus;

        public DownMatrixOrderViewModel(LoginInfo login)
        {
            // All settings read and written by this class live in this ini file, under the section
            // "DownMatrixOrderStatus", so each shop keeps its own saved period and status.
            iniFilePath = System.IO.Path.Combine(LoginSupport.ShopLoader.GetShopKey(login), Resources2.ResourceLookup.GetString2(107834));
            // Init calls OrderStatusChangedCommand and DatePeriodChangedCommand directly, so they
            // must be assigned here before Init runs.
            OrderStatusChangedCommand = new DelegateCommand(setProgress);
            HelpCommand = new DelegateCommand(OpenNoteWindow);
            DatePeriodChangedCommand = new DelegateCommand(setDateSelectedIndex);
            CustomDateCommand = new DelegateCommand(ClearDateSelectedIndex);
            StatusList = new List<string>();
            OrderStatusBinding = new OrderStatusBindingViewModel(null);
            // The shop list holds only the shop of the login passed in.
            ShoplistBinding = new ShoplistBindingViewModel { ShopList = new ObservableCollection<LoginInfo> { login } };
        }

        /// <summary>
        /// 时间段管理
        /// </summary>
        private ObservableCollection<string> hours;
        /// <summary>
        /// Only the date part of FromDate and ToDate reaches the output; GetStatus takes the hour
        /// from FromTimeSelectIndex and ToTimeSelectIndex instead.
        /// </summary>
        private DateTime fromDate;
        private DateTime fromDateMaxValue;
        private DateTime fromDateMinValue;
        private DateTime toDate;
        private DateTime toDateMaxValue;
        private DateTime toDateMinValue;
        private bool customDateIsChecked = false;

        private bool isForceUpdate = false;
        /// <summary>
        /// 寄卖店
        /// </summary>
        private ShoplistBindingViewModel shoplistBinding;

        /// <summary>
        /// Indexes into Hours, which equal hours of the day. ToTimeSelectIndex 0 with a next-day
        /// ToDate means midnight at the end of the current day.
        /// </summary>
        private int fromTimeSelectIndex;
        private int toTimeSelectIndex;
        /// <summary>
        /// -1 means no preset period is chosen; setDateSelectedIndex returns at once in that state.
        /// </summary>
        private int datePeriodSelectedIndex = -1;

        private List<string> statusList;
        /// <summary>
        /// 状态选择
        /// </summary>
        private OrderStatusBindingViewModel orderStatusBinding;

        /// <summary>
        /// 进度
        /// </summary>
        private string progress = string.Empty;
        #endregion

        #region public property

        /// <summary>
        /// 寄存单状态改变命令
        /// </summary>
        public DelegateCommand OrderStatusChangedCommand { get; set; }

        /// <summary>
        /// 帮助备注命令
        /// </summary>
        public DelegateCommand HelpCommand { get; set; }

        public DelegateCommand DatePeriodChangedCommand { get; set; }

        public DelegateCommand CustomDateCommand { get; set; }

        /// <summary>
        /// 时间段集合
        /// </summary>
        public ObservableCollection<string> Hours
        {
            get { return hours; }
            set
            {
                // Like the other notifying setters here, PropertyChanged is raised only when the
                // value actually differs.
                if (hours != value)
                {
                    hours = value;
                    RaisePropertyChanged("Hours");
                }
            }
        }

        /// <summary>
        /// 查询时间起始时间
        /// </summary>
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

        /// <summary>
        /// 起始时间最大可选值
        /// </summary>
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

        /// <summary>
        /// 起始时间最小可选值
        /// </summary>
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

        /// <summary>
        /// 查询结束时间
        /// </summary>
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

        /// <summary>
        /// 结束时间最大可选值
        /// </summary>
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

        /// <summary>
        /// 结束时间最小可选值
        /// </summary>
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

        /// <summary>
        /// 自定义日期是否选中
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
        /// <summary>
        /// 寄卖店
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
        /// 起始时间
        /// </summary>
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

        /// <summary>
        /// 结束时间
        /// </summary>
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

        /// <summary>
        /// 时间间隔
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
        /// 起始创建时间
        /// </summary>
        public DateTime StartCreated { get; set; }

        /// <summary>
        /// 终止创建时间
        /// </summary>
        public DateTime EndCreated { get; set; }

        public string OrderType { get; set; }
        /// <summary>
        /// 状态集合
        /// </summary>
        public List<string> StatusList
        {
            // Unlike the other properties, this setter raises no change notification. GetStatus
            // appends to the list rather than replacing it.
            get { return statusList; }
            set
            {
                statusList = value;
            }
        }


        /// <summary>
        /// 状态选择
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
        /// 进度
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

        #endregion

        /// <summary>
        /// Order matters. Hours and the default range must exist before the stored period is
        /// applied, because the 'h' branch reads ToTimeSelectIndex and the Min/Max limits that
        /// InitDateRange sets.
        /// </summary>
        public void Init()
        {
            CreateHours();
            InitDateRange();
            // Runs setProgress for whatever status is selected before the saved status is
            // restored.
            OrderStatusChangedCommand.Execute(null);

            // The stored value is empty, an 'h' followed by a total hour count for a custom
            // window, or a preset index written by SaveCommandExecute.
            var date = Utility.IniAccess.GetString(iniFilePath, "DownMatrixOrderStatus", "DatePeriodSelectedIndex", "");
            if (date.Length == 0)
            {
                // With nothing stored, the default range from InitDateRange stays and is treated
                // as custom.
                CustomDateIsChecked = true;
            }
            else if (date[0] == 'h')
            {
                #region 自定义
                CustomDateIsChecked = true;
                try
                {
                    string str = date.Substring(1);
                    int totalHours = Convert.ToInt32(str);
                    if (totalHours > 0)
                    {
                        // Rebuilds the start from the span, keeping the current end. With
                        // ToTimeSelectIndex 15 and "h50": hour 2 and days 2 give
                        // FromTimeSelectIndex 13 and FromDate two days back, which is 50 hours in
                        // total.
                        int hour = totalHours % 24;
                        int days = totalHours / 24;
                        if (hour > ToTimeSelectIndex)
                        {
                            // Wraps past midnight. With ToTimeSelectIndex 5 and "h20": 24-(20-5)
                            // gives 9.
                            FromTimeSelectIndex = 24 - (hour - ToTimeSelectIndex);
                        }
                        else
                        {
                            FromTimeSelectIndex = ToTimeSelectIndex - hour;
                        }
                        // When the start hour ends up after the end hour, the start is on an
                        // earlier day. In the "h20" case, days goes from 0 to 1, giving yesterday
                        // 09:00 to today 05:00.
                        if (FromTimeSelectIndex > ToTimeSelectIndex)
                        {
                            days++;
                        }

                        // The rebuilt start date is clamped into the selectable range. A span of
                        // zero or less, or a value that fails to parse, leaves the defaults in
                        // place.
                        FromDate = ToDate.Date.AddDays(days * -1);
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
                #endregion
            }
            else
            {
                try
                {
                    // The index is not range-checked. The final DatePeriodChangedCommand applies
                    // it, and values outside 0–5 leave FromDate as set by InitDateRange.
                    DatePeriodSelectedIndex = Convert.ToInt32(date);
                }
                catch 
                {
                    // Any value that is not a number falls back to the custom default range.
                    CustomDateIsChecked = true;
                }
            }

            // Rebuilt from its callers: with no stored status the default is empty, as for the period above.
            string orderStatus = Utility.IniAccess.GetString(iniFilePath, "DownMatrixOrderStatus", "OrderStatus", "");

            // Selects the first status whose Code matches the stored one; with no match, the
            // current selection is kept.
            for (int i = 0; i < OrderStatusBinding.OrderStatus.Count; i++)
            {
                var item = OrderStatusBinding.OrderStatus[i];
                if (item.Code == orderStatus)
                {
                    OrderStatusBinding.SelectItem = OrderStatusBinding.OrderStatus[i];
                    break;
                }
            }
            // Applies a restored preset to the dates. In both custom paths the index is still -1,
            // so this does nothing and the dates set above are kept.
            this.DatePeriodChangedCommand.Execute(null);
        }

        private void CreateHours()
        {
            // Produces "00" through "23", so an item's index is its hour of the day.
            Hours = new ObservableCollection<string>();

            int i = 0;
            while (i < 24)
            {
                if (i < 10)
                {
                    Hours.Add("0" + i);
                }
                else
                {
                    Hours.Add(i.ToString());
                }

                i++;
            }
        }

        /// <summary>
        /// 初始化查询时间段及可选范围
        /// </summary>
        private void InitDateRange()
        {
            // The defaults use SyncSession's clock, while setDateSelectedIndex and GetStatus use
            // DateTime.Now.
            DateTime now = SyncSession.GetLocalNow();
            int maxDays = 90;
            FromTimeSelectIndex = now.Hour;
            // The end hour is one past the current hour. At 23:xx this rolls over to hour 0 of the
            // next day, and ToDate moves to tomorrow's date.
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

            // Earliest selectable date is 90 days back; the default start is 7 days back.
            DateTime minDate = now.AddDays(-maxDays);
            FromDate = now.AddDays(-7);
            FromDateMinValue = minDate;
            ToDateMinValue = minDate;
            FromDateMaxValue = now;
            if (now.Hour != 23)
            {
                // The end may be picked up to the last second of today, or of tomorrow when the
                // end has already rolled over at 23:xx.
                ToDateMaxValue = now.Date.AddDays(1).AddSeconds(-1);
            }
            else
            {
                ToDateMaxValue = now.Date.AddDays(2).AddSeconds(-1);
            }
        }

        private void setDateSelectedIndex()
        {
            if (DatePeriodSelectedIndex == -1)
            {
                return;
            }

            // Choosing a preset turns custom off; the end is reset to the next hour, as in
            // InitDateRange.
            CustomDateIsChecked = false;
            DateTime now = DateTime.Now;
            if (now.Hour != 23)
            {
                ToDate = now;
                ToTimeSelectIndex = now.Hour + 1;
            }
            else
            {
                // Unlike InitDateRange, this keeps the time of day; only ToDate's date and
                // ToTimeSelectIndex 0 are used later.
                ToDate = now.AddDays(1);
                ToTimeSelectIndex = 0;
            }

            // Indices outside 0–5 keep the current FromDate. FromTimeSelectIndex is not changed by
            // any preset.
            DateTime from = FromDate;
            var state = DatePeriodSelectedIndex;
            switch (state)
            {
                case 0:
                    from = now.AddMonths(-3);
                    break;
                case 1:
                    from = now.AddMonths(-2);
                    break;
                case 2:
                    from = now.AddMonths(-1);
                    break;
                case 3:
                    //最近14天
                    from = now.AddDays(-13);
                    break;
                case 4:
                    //最近7天
                    from = now.AddDays(-6);
                    break;
                case 5:
                    from = now.AddDays(-2);
                    break;
            }

            // Clamps to the selectable range. Three months can be more than 90 days, and then the
            // start falls to FromDateMinValue.
            if (from < FromDateMinValue)
            {
                FromDate = FromDateMinValue;
            }
            else if (from > FromDateMaxValue)
            {
                FromDate = FromDateMaxValue;
            }
            else
            {
                FromDate = from;
            }
        }
        private void ClearDateSelectedIndex()
        { 
            // Marks the period as custom, so a later DatePeriodChangedCommand leaves the
            // hand-picked dates alone.
            DatePeriodSelectedIndex = -1;
        }

        /// <summary>
        /// 修改订单状态
        /// </summary>
        private void setProgress()
        {
            var selectedItem = OrderStatusBinding.SelectItem;
            if (selectedItem != null)
            {
                // Shows the entry at index 1 of the selected code's progress array; nothing
                // changes when no status is selected.
                Progress = OrderStatusBinding.DicOrderStatusProgress[selectedItem.Code][1];
            }
        }

        /// <summary>
        /// 打开备注窗口
        /// </summary>
        private void OpenNoteWindow()
        {
            Zenmetra.Views.StatusNote statusNote = new Zenmetra.Views.StatusNote();
            // Opens modally and blocks until the note window closes.
            statusNote.ShowDialog();
        }

        /// <summary>
        /// 保存查询时间段和状态
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {

            // 检查查询时间段一致性
            if (ToDate.Date < FromDate.Date || (ToDate.Date.Equals(FromDate.Date) && ToTimeSelectIndex <= FromTimeSelectIndex))
            {
                // Reached when the end date is before the start date, or both are on the same date
                // and the end hour is not after the start hour, for example 10 to 10. Nothing is
                // saved and the window stays open.
                MessageBoxHelper.ShowMessage(Zenmetra.Define.Words.BaseDataNotSendNotEntitySaveTimePeriodIncaouple);
            }
            else
            {
                // Any exception in the saving steps is logged below, and the dialog then stays
                // open with no result set.
                try
                {
                    // 选择【自定义】时，根据选择时间段设定选择index，即多少个小时
                    if (this.CustomDateIsChecked)
                    {
                        try
                        {
                            // Total span in hours is whole days times 24 plus the hour difference.
                            // Day-2 13:00 to day 15:00 gives 48 + 2 = 50, which Init turns back
                            // into the same window.
                            int hours = 0;
                            if (!ToDate.Date.Equals(FromDate.Date))
                            {
                                TimeSpan delta = ToDate.Date - FromDate.Date;
                                hours = (int)delta.TotalHours;
                            }
                            hours += ToTimeSelectIndex - FromTimeSelectIndex;

                            // The hour count is stored after an 'h' prefix, which Init reads back.
                            Utility.IniAccess.WriteString(iniFilePath, "DownMatrixOrderStatus", "DatePeriodSelectedIndex", "h" + hours);
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        // Preset periods are stored by index, so Init recomputes the dates from
                        // the current time on the next open.
                        Utility.IniAccess.WriteString(iniFilePath, "DownMatrixOrderStatus", "DatePeriodSelectedIndex", this.DatePeriodSelectedIndex.ToString());
                    }
                    // The status code is saved and passed to GetStatus; an exception here skips
                    // closing the window.
                    CodeNameListItem selectedItem = OrderStatusBinding.SelectItem;
                    curOrderStatus = selectedItem.Code;
                    Utility.IniAccess.WriteString(iniFilePath, "DownMatrixOrderStatus", "OrderStatus", curOrderStatus);
                    GetStatus(curOrderStatus);
                    // Setting DialogResult signals to the caller that StartCreated, EndCreated and
                    // StatusList are now filled.
                    win.DialogResult = true;
                    win.Close();
                }
                catch (Exception ex)
                {
                    log.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// 根据订单状态得到查询开始时间和结束时间
        /// </summary>
        /// <param name="orderStatus"></param>
        private void GetStatus(string orderStatus)
        {
            #region 时间对比
            // Joins the date part with the selected hour, e.g. "2 13:00:00" after the date, to
            // form a whole-hour start; the end is built the same way from ToDate.
            var dt = FromDate.ToString("yyyy-MM-dd") + " " + FromTimeSelectIndex.ToString() + ":00:00";
            StartCreated = DateTime.Parse(dt);

            dt = ToDate.Date.ToString("yyyy-MM-dd") + " " + ToTimeSelectIndex.ToString() + ":00:00";
            EndCreated = DateTime.Parse(dt);

            // Start is kept no earlier than 90 days back plus two hours, measured from the time of
            // saving.
            if (StartCreated < DateTime.Now.AddDays(-90).AddHours(2))
            {
                StartCreated = DateTime.Now.AddDays(-90).AddHours(2);
            }
            // An end in the future, such as the next full hour, is pulled back to one minute
            // before now.
            if (EndCreated > DateTime.Now)
            {
                EndCreated = DateTime.Now.AddSeconds(-60);
            }
            #endregion

            #region 状态对比
            // Only AC, RB, RF and EV are appended; any other code leaves StatusList unchanged.
            if (orderStatus == "AC")
            {
                StatusList.Add("AC");
            }
            else if (orderStatus == "RB")
            {
                StatusList.Add("RB");
            }
            else if (orderStatus == "RF")
            {
                StatusList.Add("RF");
            }
            else if (orderStatus == "EV")
            {
                StatusList.Add("EV");
            }
            #endregion
        }
    }
}
