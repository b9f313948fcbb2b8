/*
 * Shows a single trade-notification popup that slides up from below the primary screen into the
 * bottom-right corner of the work area, and lets the user open the trades or change how often
 * reminders run. GetInstance holds one cached window, ShowWin fills in its text and shows or
 * focuses it, and the Loaded handler starts a timer that raises it step by step. Closing stops the
 * timer, drops the cached instance, parks the window off-screen and signals NoticeController's
 * reset event. Changing the interval rewrites the stored reminder settings and then starts or
 * stops MessageController's timer to match.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using log4net;
using Newtonsoft.Json;
using Zenmetra.Controller;
using Zenmetra.Controls;
using Zenmetra.ViewModels.Models;

namespace Zenmetra.Views
{
    /// <summary>
    ///     Interaction logic for TradeMessage.xaml
    /// </summary>
    public partial class TradeMessage : BaseWindow
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private DispatcherTimer _shouTimer;
        private double _maxHeight;
        private double _maxWeidth;
        private double _currentTop;
        private int _minWeidth;    // 窗体宽度
        private int _minHeight;     // 窗体高度
        private double _winLeft;
        private double _dw;
        private static bool _IsShown;
        private TradesMessages _message;
        private int[] _timeTicks;

        public static bool IsShown
        {
            // True only when a cached window exists and is visible, so it turns false as soon as
            // CloseWin clears the instance.
            get { return _instance != null && _instance.Visibility == Visibility.Visible; }
        }

        private static TradeMessage _instance;

        public TradeMessage()
        {
            InitializeComponent();
            _maxWeidth = SystemParameters.WorkArea.Width;
            _maxHeight = SystemParameters.WorkArea.Height;
            // The window starts at the full screen height, just below the visible area, so the
            // slide-up timer brings it into view.
            _currentTop = SystemParameters.PrimaryScreenHeight;
            _minWeidth = (int)Width;
            _minHeight = (int)Height;
            // One entry per item of timeSelected: the reminder's default interval (30 minutes), or off.
            _timeTicks = new[] { 1800000, -1 };
        }

        /// <summary>
        /// Lazily creates the single cached window, and creates a new one once CloseWin has set it
        /// to null.
        /// </summary>
        internal static TradeMessage GetInstance()
        {
            if (_instance == null)
            {
                _instance = new TradeMessage();
            }

            return _instance;
        }

        public void ShowWin(TradesMessages message)
        {
            try
            {
                if (message == null)
                {
                    return;
                }

                _message = message;
                // The text is set on this window while the visibility check and Show go to the
                // cached instance, so both are the same only when this is called on the
                // GetInstance() object.
                tradeMessage.Text = message.Message;
                if (GetInstance().Visibility == Visibility.Visible) // 提示窗口已打开
                {
                    GetInstance().Focus(); // 聚焦
                }
                else
                {
                    GetInstance().Show(); // 打开
                }
            }
            catch (Exception ex)
            {
                log.Error("提示信息发生错误" + ex.Message);
            }
        }

        private void NoticeMessage_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Aligns the window's right edge with the right edge of the work area.
            _winLeft = _maxWeidth - _minWeidth;
            _win.Left = _winLeft;
            _win.Top = _currentTop;
            _shouTimer = new DispatcherTimer();
            // Ticks every 10 ms, and each tick moves the window up by 20 pixels.
            _shouTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            _shouTimer.Tick += ShowTimer_Tick;
            _shouTimer.Start();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CloseWin();
        }

        private void CloseWin()
        {
            try
            {
                _shouTimer?.Stop();
                // Clearing the instance before Hide makes the next GetInstance build a new window.
                _instance = null;
                _win.Top = _currentTop;
                // Signals the reset event on NoticeController's side, so code waiting on it can
                // carry on after the popup closes.
                NoticeController._resetEvent.Set();
                Hide();
            }
            catch (Exception ex)
            {
                log.Error("关闭提示框发生错误" + ex.Message);
                _instance = null;
            }
        }

        private void ViewTrade_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_message == null)
                {
                    return;
                }

                // Closes first, so the popup is gone before the trade download starts.
                CloseWin();
                ShopList.DownloadTrade(_message.LoginInfo);
            }
            catch (Exception ex)
            {
                log.Error("关闭提示框发生错误" + ex.Message);
            }
        }

        private void TimeSelected_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                string jsonStr = ConfigAccess.AppConfigHelper.ReadConfigValue(Resources2.ResourceLookup.GetString2(22508));
                // With no stored settings the method returns early, so nothing is saved and no
                // timer is touched.
                if (string.IsNullOrEmpty(jsonStr))
                {
                    return;
                }

                SetTradeRemindModel remindModel = JsonConvert.DeserializeObject<SetTradeRemindModel>(jsonStr);
                remindModel.TimeTick = _timeTicks[timeSelected.SelectedIndex];
                // Choosing "off" (-1) clears IsOpen, but choosing an interval keeps whatever
                // IsOpen was already stored.
                if (_timeTicks[timeSelected.SelectedIndex] == -1)
                {
                    remindModel.IsOpen = false;
                }

                ConfigAccess.AppConfigHelper.SaveConfig(Resources2.ResourceLookup.GetString2(22508), JsonConvert.SerializeObject(remindModel));

                if (remindModel.IsOpen)
                {
                    MessageController.InitTimer();
                }
                else
                {
                    MessageController.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("时间改变时发生错误" + ex.Message);
            }
        }

        private void ShowTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The target top is the work-area height minus the window height; for example 1040
                // - 200 = 840, so a start of 1080 reaches it after 12 ticks of 20.
                _dw = _maxHeight - _minHeight;
                double top = _win.Top - 20;
                if (top < _dw)
                {
                    top = _dw;
                }

                _win.Top = top;
                if (_win.Top <= _dw && _shouTimer.IsEnabled)
                {
                    _shouTimer.Stop();
                }
            }
            catch (Exception ex)
            {
                log.Error("提示窗口滚动时发生错误" + ex.Message);
                // On error the window jumps straight to its final position rather than being left
                // partway.
                _win.Top = _dw;
            }
        }
    }
}
