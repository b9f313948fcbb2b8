/*
 * Backs a dialog that deletes stored trade history older than a chosen cutoff, or postpones the
 * reminder to do so. The constructor wires three commands and fills two fixed option lists. Init
 * then loads a remote notice, sets the prompt and reads the current record count. Cancel turns the
 * chosen reminder code into a future timestamp and saves it in the INI file. Clear turns the
 * chosen month code into a cutoff date, checks the oldest stored record against it, and runs the
 * deletion on a background task behind progress windows; the link command opens the notice title
 * as a web address when the notice is usable.
 */
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Helper;
using Zenmetra.Views;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra.Utility;
using ConfigModels;
using RemoteConfig;
using Dialogs;
using App.ProcessLauncher;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 清空历史交易数据视图模型
    /// </summary>
    public class ClearHistoryTradesViewModel : ZenmetraViewModel
    {
        #region Fields

        private string _selectedMonth;
        /// <summary>
        /// Remote notice read by Init and reused by OKLink; while it is null the link command does
        /// nothing.
        /// </summary>
        private ConfigPayload _notice;
        /// <summary>
        /// Static, so one instance is shared by every view model of this type; it is used for
        /// counting, finding the oldest record and deleting.
        /// </summary>
        private static readonly TradeHistory TradeHisBLL=new TradeHistory();
        private ObservableCollection<CodeNameListItem> _clearMonth;
        private ObservableCollection<CodeNameListItem> _remindTime;
        private CodeNameListItem _clearMonthSelectedItem;
        private int _clearMonthSelectedIndex;
        private CodeNameListItem _remindTimeSelectedItem;
        private int _remindTimeSelectedIndex;
        private string _msg;
        private string _linkMsg;
        private Visibility _linkMsgVisibility;
        private int _hisTradeCount;

        #endregion
        #region Commands

        /// <summary>
        /// 取消清空命令
        /// </summary>
        public DelegateCommand<Window> CancelCommand { get; set; }
        /// <summary>
        /// 清空命令
        /// </summary>
        public DelegateCommand<Window> ClearCommand { get; set; }
        /// <summary>
        /// 查看提示信息命令
        /// </summary>
        public DelegateCommand LinkCommand { get; set; }

        #endregion

        #region  Properties

        /// <summary>
        /// 要清除的月份集合源
        /// </summary>
        public ObservableCollection<CodeNameListItem> ClearMonth
        {
            // Every setter in this class stores the value and raises a change only when the new
            // value differs from the current one, so assigning the same value twice notifies
            // bindings once.
            get { return _clearMonth; }
            set
            {
                if (_clearMonth != value)
                {
                    _clearMonth = value;
                    RaisePropertyChanged(() => ClearMonth);
                }
            }
        }
        /// <summary>
        /// 倒计时时间集合源
        /// </summary>
        public ObservableCollection<CodeNameListItem> RemindTime
        {
            get { return _remindTime; }
            set
            {
                if (_remindTime != value)
                {
                    _remindTime = value;
                    RaisePropertyChanged(() => RemindTime);
                }
            }
        }
        /// <summary>
        /// 下拉框选中的清除月份对象
        /// </summary>
        public CodeNameListItem ClearMonthSelectedItem
        {
            get { return _clearMonthSelectedItem; }
            set
            {
                if (_clearMonthSelectedItem != value)
                {
                    _clearMonthSelectedItem = value;
                    RaisePropertyChanged("ClearMonthSelectedItem");
                }
            }
        }
        /// <summary>
        /// 下拉框选中的清除月份项
        /// </summary>
        public int ClearMonthSelectedIndex
        {
            get { return _clearMonthSelectedIndex; }
            set
            {
                if (_clearMonthSelectedIndex != value)
                {
                    _clearMonthSelectedIndex = value;
                    RaisePropertyChanged("ClearMonthSelectedIndex");
                }
            }
        }
        /// <summary>
        /// 下拉框选中的倒计时对象
        /// </summary>
        public CodeNameListItem RemindTimeSelectedItem
        {
            get { return _remindTimeSelectedItem; }
            set
            {
                if (_remindTimeSelectedItem != value)
                {
                    _remindTimeSelectedItem = value;
                    RaisePropertyChanged("RemindTimeSelectedItem");
                }
            }
        }
        /// <summary>
        /// 下拉框选中的倒计时项
        /// </summary>
        public int RemindTimeSelectedIndex
        {
            get { return _remindTimeSelectedIndex; }
            set
            {
                if (_remindTimeSelectedIndex != value)
                {
                    _remindTimeSelectedIndex = value;
                    RaisePropertyChanged("RemindTimeSelectedIndex");
                }
            }
        }
        /// <summary>
        /// 提示信息
        /// </summary>
        public string Msg
        {
            get { return _msg; }
            set
            {
                if (_msg != value)
                {
                    _msg = value;
                    RaisePropertyChanged("Msg");
                }
            }
        }
        /// <summary>
        /// 连接信息，有效时显示连接按钮
        /// </summary>
        public string LinkMsg
        {
            get { return _linkMsg; }
            set
            {
                if (_linkMsg != value)
                {
                    _linkMsg = value;
                    RaisePropertyChanged("LinkMsg");
                }
            }
        }
        /// <summary>
        /// 连接按钮的显示隐藏属性
        /// </summary>
        public Visibility LinkMsgVisibility 
        {
            get { return _linkMsgVisibility; }
            set
            {
                if (_linkMsgVisibility != value)
                {
                    _linkMsgVisibility = value;
                    RaisePropertyChanged("LinkMsgVisibility");
                }
            }
        }
        /// <summary>
        /// 当前的历史交易数据条数
        /// </summary>
        public int HisTradeCount
        {
            get { return _hisTradeCount; }
            set
            {
                if (_hisTradeCount != value)
                {
                    _hisTradeCount = value;
                    RaisePropertyChanged("HisTradeCount");
                }
            }
        }
      
        #endregion

        /// <summary>
        /// Init is not called here, so the notice, the prompt text and the record count stay unset
        /// until it is called separately.
        /// </summary>
        public ClearHistoryTradesViewModel()
        {
            CancelCommand = new DelegateCommand<Window>(CancelClear);
            ClearCommand = new DelegateCommand<Window>(Clear);
            LinkCommand = new DelegateCommand(OKLink);
            InitDataSource();
        }

        /// <summary>
        /// 初始化清除月份和倒计时数据源
        /// </summary>
        private void InitDataSource()
        {
            // Clear parses these codes: 0 and positive values are months back, while -7 and -15
            // are days back and are handled as special cases.
            ClearMonth = new ObservableCollection<CodeNameListItem>();
            ClearMonth.Add(new CodeNameListItem("0", "全  部"));
            ClearMonth.Add(new CodeNameListItem("-7", "一星期之前"));
            ClearMonth.Add(new CodeNameListItem("-15", "半  月之前"));
            ClearMonth.Add(new CodeNameListItem("1", "一个月之前"));
            ClearMonth.Add(new CodeNameListItem("2", "二个月之前"));
            ClearMonth.Add(new CodeNameListItem("3", "三个月之前"));
            ClearMonth.Add(new CodeNameListItem("6", "六个月之前"));
            ClearMonth.Add(new CodeNameListItem("12", "一年之前"));

            // CancelClear adds these codes as days, except 30, which it treats as one calendar
            // month.
            RemindTime = new ObservableCollection<CodeNameListItem>();
            RemindTime.Add(new CodeNameListItem("5", "5天后提醒"));
            RemindTime.Add(new CodeNameListItem("10", "10天后提醒"));
            RemindTime.Add(new CodeNameListItem("15", "15天后提醒"));
            RemindTime.Add(new CodeNameListItem("20", "20天后提醒"));
            RemindTime.Add(new CodeNameListItem("30", "一个月后提醒"));
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            //取出提示信息
            var notice = ConfigDownloader.FetchConfig("ClearHistoryTrades");
            if (notice == null)
            {
                _notice = null;
            }
            else
            {
                _notice = notice;
            }
            // A notice counts only if it exists and has non-empty content; the link text shows
            // that content.
            bool hasHisData = _notice != null && !string.IsNullOrEmpty(_notice.content);
            if (hasHisData)
            {
                LinkMsg = _notice.content;
            }
            else
            {
                // Only this branch touches visibility; otherwise the field keeps its default,
                // which for Visibility is Visible.
                LinkMsgVisibility = Visibility.Hidden;
            }
            Msg = "请选择要清除的数据：";
            //初始化数据
            RemindTimeSelectedIndex = 0;
            // The count is read synchronously, once per Init call, and is read again after a
            // successful clear.
            HisTradeCount = TradeHisBLL.GetTradeHistoryCount();
        }

        /// <summary>
        /// 确定连接信息命令执行逻辑
        /// </summary>
        private void OKLink()
        {
            // Same test as in Init, but the address comes from the notice title rather than the
            // content that Init displays.
            bool isEnable = _notice != null && !string.IsNullOrEmpty(_notice.content);
            if (isEnable)
            {
                Uri link;
                // Nothing opens when the title is not an absolute http or https address.
                if (TryGetWebLink(_notice.GetTitle(), out link))
                {
                    ShellLauncher.TryStartProcess(link.AbsoluteUri);
                }
            }
        }
        /// <summary>
        /// 仅接受 http/https 绝对地址作为连接
        /// </summary>
        private static bool TryGetWebLink(string value, out Uri link)
        {
            return Uri.TryCreate(value, UriKind.Absolute, out link)
                && (link.Scheme == Uri.UriSchemeHttp || link.Scheme == Uri.UriSchemeHttps);
        }
        /// <summary>
        /// 取消清空逻辑
        /// </summary>
        /// <param name="win"></param>
        private void CancelClear(Window win)
        {
            //读取倒计时时间
            var countDown = Convert.ToInt32(RemindTimeSelectedItem.Code);
            //记录当前时间，取倒计时时间后写入文件
            DateTime nowTime = DateTime.Now;
            // RemindTimeSelectedItem must be set and its code numeric, which holds for the fixed
            // list built in InitDataSource. Example: code 5 at 10:00 stores 10:00 five days later.
            // Code 30 uses AddMonths, so from the 31st of a month it lands on the last day of the
            // next month when that month is shorter.
            if (countDown == 30)
            {
                nowTime = nowTime.AddMonths(1);
            }
            else
            {
                nowTime = nowTime.AddDays(countDown);
            }
            //写入INI文件
            IniAccess.WriteString(SysConfig.FXConfigFile, "Clear", "DateTime", nowTime.ToString("yyyy-MM-dd HH:mm:ss"));
            //关闭窗口
            win.Close();
        }
        /// <summary>
        /// 清空逻辑
        /// </summary>
        /// <param name="win"></param>
        private void Clear(Window win)
        {
            //获取月份
            var month = Convert.ToInt32(ClearMonthSelectedItem.Code);
            //取上面月份之前的数据
            DateTime endTime = DateTime.Now.AddMonths(-1 * month);
            //最大日期
            if (month == -7)
            {
                // For code -7 the general line above yields seven months ahead; this replaces it
                // with seven days back, and likewise for -15. Code 3 keeps the cutoff three months
                // before now, and code 0 keeps the current time, so every record up to the present
                // qualifies.
                endTime = DateTime.Now.AddDays(-7);
            }
            else if (month == -15)
            {
                endTime = DateTime.Now.AddDays(-15);
            }

            //将配置信息写入到配置文件
            IniAccess.WriteInt(SysConfig.FXConfigFile, "Clear", "ClearMonth", ClearMonthSelectedIndex);
            // The month index was saved before this block, so it persists even when nothing gets
            // deleted. This catch covers reading and parsing the oldest date and opening the
            // windows. Errors thrown inside the task are handled by the task's own catch, because
            // Start returns before the work runs.
            try
            {
                //取数据库中的最小日期
                var minTime = TradeHisBLL.GetMinCreateDateTime();
                // An empty result means no stored records; the dialog stays open so another choice
                // can be made.
                if (string.IsNullOrEmpty(minTime))
                {
                    MessageBoxHelper.ShowMessage("没有数据被清除", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                //记录开始时间
                var startTime = Convert.ToDateTime(minTime);
                // If the oldest record is newer than the cutoff, the range from start to end is
                // empty and there is nothing to delete.
                if (startTime > endTime)
                {
                    MessageBoxHelper.ShowMessage("没有数据被清除", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                //关闭窗口
                win.Close();
                //进度条窗口
                var processWin = new ClearHisTradesProgress(startTime, endTime);
                //显示进度页面
                processWin.Show();
                // Both windows are shown before the task starts; the task closes the wait window
                // on both success and failure.
                ProgressWindow wait = new ProgressWindow("正在清空所有未完成数据,请稍后...");
                wait.Show();
                // The task is created unstarted and runs on the thread pool once Start is called,
                // so Clear returns while the deletion is still in progress.
                var task = new Task(() =>
                {
                    try
                    {
                        //删除数据
                        TradeHisBLL.ClearHistoryTrades(startTime, endTime);
                    }
                    catch (Exception taskExp)
                    {
                        //关闭进度窗口
                        wait.CloseWin();
                        MessageBoxHelper.ShowMessage(win, taskExp.Message, "警告", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    //关闭进度窗口
                    wait.CloseWin();
                    // The count is refreshed only after a successful deletion, because the failure
                    // path returns before reaching this line.
                    HisTradeCount = TradeHisBLL.GetTradeHistoryCount();
                    MessageBoxHelper.ShowMessage(win, "数据清空完成", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
                });

                //开启任务
                task.Start();
            }
            catch (Exception exp)
            {
                MessageBoxHelper.ShowMessage(win, exp.Message, "警告", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
