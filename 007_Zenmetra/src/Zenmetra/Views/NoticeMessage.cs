/*
 * Shows a notice as a single popup window that slides up into the bottom-right corner of the work
 * area. ShowWin stores the notice in static fields and shows the shared instance. Its Loaded
 * handler then fills in the text and starts a 10 ms timer that moves the window up until it rests
 * above the bottom of the work area. Clicking the button or the text opens the notice link and
 * closes the window. Closing stops the timer, clears the shared state and signals NoticeController
 * through its reset event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using App.ProcessLauncher;
using Clock;
using log4net;
using PddServices;
using Zenmetra.Common.Models;
using Zenmetra.Controller;
using Zenmetra.Controls;
using StringOperations;

namespace Zenmetra.Views
{
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    /// <summary>
    /// NoticeMessage.xaml 的交互逻辑
    /// </summary>
    public partial class NoticeMessage : BaseWindow
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private DispatcherTimer timer;
        private Double screenWidth;
        private Double screenHeight;
        private double startTop;
        private int winWidth;
        private int winHeight;
        private double nextMoveLeftPos;
        private double nextMoveTopPos;
        /// <summary>
        /// Static fields shared by every instance: ShowWin sets them, and the Loaded and timer
        /// handlers read them. CloseWin clears the notice.
        /// </summary>
        private static Notice NewestNotice;
        private static bool isServerNotice;
        private static NoticeMessage _instance;

        /// <summary>
        /// True only when an instance exists and is visible. It is false after CloseWin, because
        /// CloseWin sets _instance to null.
        /// </summary>
        public static bool IsShown
        {
            get
            {
                return _instance != null && _instance.Visibility == Visibility.Visible;
            }
        }

        public NoticeMessage()
        {
            InitializeComponent();
            // The work area excludes the taskbar, so the window comes to rest above it. startTop
            // uses the full primary screen height, so the window begins just below the visible
            // bottom edge.
            screenWidth = SystemParameters.WorkArea.Width;
            screenHeight = SystemParameters.WorkArea.Height;
            startTop = SystemParameters.PrimaryScreenHeight;
            winWidth = (int)Width;
            winHeight = (int)Height;
        }

        /// <summary>
        /// Creates the instance on the first call, and again after CloseWin has cleared it.
        /// </summary>
        internal static NoticeMessage GetInstance()
        {
            if (_instance==null)
            {
                _instance=new NoticeMessage();
            }
            return _instance;
        }

        public void ShowWin(Notice notice)
        {
            // A notice with a link shows its text in blue to mark it as clickable. Without a link
            // the text is black.
            _content.Foreground=(string.IsNullOrWhiteSpace(notice.Link) ? Brushes.Black : Brushes.Blue);
            isServerNotice = notice.IsServerNotice;
            if(!notice.IsShowImg)
                Height= 210;
            else
            {
                Image.Visibility=notice.IsShowImg ? Visibility.Visible : Visibility.Collapsed;
                Height= 230;
            }

            if (isServerNotice)
            {
                btnClick.Visibility=Visibility.Visible;
            }
            else
            {
                btnClick.Visibility=Visibility.Collapsed;
            }
            // Stored before Show, because the Loaded handler reads it to fill in the window.
            NewestNotice = notice;

            // If a notice is already on screen, only the stored notice changes and the window gets
            // focus. Loaded does not run again, so the text shown is not refreshed.
            if (GetInstance().Visibility == Visibility.Visible)
            {
                GetInstance().Focus();
                return;
            }
            GetInstance().Show();
        }

        private void NoticeMessage_OnClosed(object sender, EventArgs e)
        {
            CloseWin();
        }

        private void NoticeMessage_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Keeps the window flush against the right edge of the work area, starting below the
            // screen.
            nextMoveLeftPos = screenWidth - winWidth;
            _win.Left = nextMoveLeftPos;
            _win.Top = startTop;
            // With no stored notice the window is left empty and no timer starts.
            if (NewestNotice==null)
            {
                return;
            }

            // Picks a font size from the summary length. For example, length 15 gives 16, 16
            // through 50 give 15, 51 through 100 give 14, and 101 or more give 12.
            if (NewestNotice.Summary.Length <= 100)
            {
                if (NewestNotice.Summary.Length <= 50)
                {
                    if (NewestNotice.Summary.Length <= 15)
                    {
                        _content.FontSize=16;
                    }
                    else
                    {
                        _content.FontSize=15;
                    }
                }
                else
                {
                    _content.FontSize=14;
                }
            }
            else
            {
                _content.FontSize=12;
            }
            Title = TextHelpers.TruncateText(NewestNotice.Title, 17, true);
            // The sixteen leading spaces indent the first line of the summary.
            _content.Text="                " + NewestNotice.Summary;
            _url.Text=NewestNotice.Link;

            // Each Loaded call creates a new timer. TimerOut moves the window up 20 units every 10
            // ms.
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            timer.Tick+=TimerOut;
            timer.Start();
        }

        private void FastTimerOut(object sender, EventArgs e)
        {
            try
            {
                nextMoveTopPos = screenHeight - winHeight;
                double newPos = _win.Top - 50;
                if (newPos < nextMoveTopPos)
                {
                    newPos = nextMoveTopPos;
                }
                _win.Top = newPos;
                if (_win.Top <= nextMoveTopPos)
                {
                    if (timer.IsEnabled)
                    {
                        timer.Stop();
                    }
                    if (isServerNotice)
                    {
                        var apiRst = ZenmetraApiService.GetItemsByPage(SyncSession.Token, NewestNotice.NoticeId);
                        if (!apiRst.result)
                        {
                            Log.Error("*打烊：" + apiRst.msg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("*打烊：" + ex.Message);
                _win.Top = nextMoveTopPos;
            }
        }

        /// <summary>
        /// timeout to move
        /// </summary>
        private void TimerOut(object sender, EventArgs e)
        {
            try
            {
                // Target top is work-area height minus window height. For example, with a work
                // area of 1040, a window of 210 and a start of 1080, the target is 830. The window
                // then moves 1060, 1040 … 840, and on the 13th tick it is clamped to 830.
                nextMoveTopPos = screenHeight - winHeight;
                double newPos = _win.Top - 20;
                if (newPos < nextMoveTopPos)
                {
                    newPos = nextMoveTopPos;
                }
                _win.Top = newPos;
                // Once the target is reached, the timer stops. For a server notice, GetItemsByPage
                // is called with the session token and the notice id, and a false result logs its
                // message.
                if (_win.Top <= nextMoveTopPos)
                {
                    if (timer.IsEnabled)
                    {
                        timer.Stop();
                    }
                    if (isServerNotice)
                    {
                        var apiRst = ZenmetraApiService.GetItemsByPage(SyncSession.Token, NewestNotice.NoticeId);
                        if (!apiRst.result)
                        {
                            Log.Error("*打烊：" + apiRst.msg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On any exception the error is logged and the window snaps straight to its
                // resting position.
                Log.Error("*打烊：" + ex.Message);
                _win.Top = nextMoveTopPos;
            }
        }

        private void CloseWin()
        {
            // Assumes Loaded has already created the timer.
            if (timer.IsEnabled)
            {
                timer.Stop();
            }
            NewestNotice = null;
            _instance=null;
            _win.Top = startTop;
            // The event is signalled only after the notice and instance have been cleared.
            NoticeController._resetEvent.Set();
            Hide();
        }

        /// <summary>
        /// 点击链接
        /// </summary>
        private void BtnClick_OnClick(object sender, RoutedEventArgs e)
        {
            Click();
        }
        /// <summary>
        /// 文字中嵌入链接
        /// </summary>
        private void Content_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Click();
        }
        /// <summary>
        /// 点击连接
        /// </summary>
        private void Click()
        {
            // Only the trimmed text counts. A blank link does nothing and leaves the window open.
            var url = _url.Text.Trim();

            if (!string.IsNullOrWhiteSpace(url))
            {
                // For server notices only absolute http or https links are launched. Anything else
                // is logged, and the window stays open.
                if (isServerNotice && !IsWebLink(url))
                {
                    Log.Error("*打烊：" + url);
                    return;
                }
                ShellLauncher.TryStartProcess(url);
                CloseWin();
            }
        }

        private static bool IsWebLink(string url)
        {
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                   && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
