/*
 * Shows a notice popup that slides up from below the bottom of the primary screen near its right
 * edge. One shared window is kept in a static field. ShowWin stores the notice in a static view
 * model, then shows or focuses that window. The Loaded handler places the window off screen, fills
 * its text and image, and starts a 10 ms timer that raises it until its top reaches a fixed stop
 * line. Closing the window or clicking its link clears the shared window and signals
 * NoticeV4Controller through ResetEvent and UpReader before hiding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Zenmetra.Controls;
using Zenmetra.Controller;
using System.Web;
using Zenmetra.ViewModels;
using System.Windows.Threading;
using System.Collections.Concurrent;
using System.Reflection;
using Zenmetra.Common.Models;
using App.ProcessLauncher;
using LoginSupport;
using StringOperations;

namespace Zenmetra.Views {
    /// <summary>
    /// NoticeV4Message.xaml 的交互逻辑
    /// </summary>
    public partial class NoticeV4Message : BaseWindow {
        static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        DispatcherTimer timer;

        /// <summary>
        /// 工作区的宽度
        /// </summary>
        double RightMarginTop = 0;
        /// <summary>
        /// 屏幕的底部位置
        /// </summary>
        double BottomSite = 0;
        /// <summary>
        /// 当前的位置
        /// </summary>
        double CurrentSite = 0;
        /// <summary>
        /// 开始消失的位置
        /// </summary>
        double DisappearBottomSite = 0;
        /// <summary>
        /// 窗口距屏幕右边缘的偏移
        /// </summary>
        int RightOffset = 0;
        /// <summary>
        /// 一开始的位置
        /// </summary>
        int StartBottomSite = 0;
        /// <summary>
        /// 系统托盘左边的离屏幕边缘的大小
        /// </summary>
        double ToWidth = 0;

        /// <summary>
        /// 是否正在显示
        /// </summary>
        public static bool IsShown {
            get {
                return current != null && current.Visibility == Visibility.Visible;
            }
        }

        static Common.Models.NoticeBase viewModel;

        static readonly ConcurrentQueue<LoginInfo> loginInfoQueue;

        /// <summary>
        /// Runs once per type load, so the shop list reflects what ShopLoader returned at that
        /// time; only entries with IsTBFX, IsTaoBao or IsJD set are queued.
        /// </summary>
        static NoticeV4Message() {
            loginInfoQueue =
                new ConcurrentQueue<LoginInfo>(
                    ShopLoader.LoadShopCollection().List.Where(v => v.IsTBFX || v.IsTaoBao || v.IsJD)
                );
        }

        static NoticeV4Message current = null;

        /// <summary>
        /// Lazily creates the shared window; ResetWindow and Link_Click set current back to null so
        /// the next call builds a fresh window.
        /// </summary>
        internal static NoticeV4Message GetOrCreateInstance() {
            if (current == null)
                current = new NoticeV4Message();
            return current;
        }

        public NoticeV4Message() {
            InitializeComponent();
            RightMarginTop = System.Windows.SystemParameters.WorkArea.Width;//任务栏左
            BottomSite = System.Windows.SystemParameters.WorkArea.Height;//任务栏
            CurrentSite = System.Windows.SystemParameters.PrimaryScreenHeight;
            // Vertical space outside the work area. With a 1080 px screen and a 1040 px work area
            // this is 40.
            StartBottomSite = (int)(CurrentSite - BottomSite);
            // Fixed horizontal offset: Left becomes work area width minus 197, so on a 1920 px
            // wide work area the window starts at x = 1723.
            RightOffset = 197;
            Closed += NoticeV4Message_Closed;
        }

        /// <summary>
        /// 显示窗口
        /// </summary>
        public void ShowWin(Common.Models.NoticeBase notice) {
            // The link and picture controls are collapsed when their URLs are blank; Loaded later
            // reads _priUrl's visibility to choose the text cutoff.
            _url.Visibility = string.IsNullOrWhiteSpace(notice.LinkUrl) ? Visibility.Collapsed : Visibility.Visible;
            _priUrl.Visibility = string.IsNullOrWhiteSpace(notice.PicUrl) ? Visibility.Collapsed : Visibility.Visible;
            viewModel = notice;
            // An already visible window is only focused, so Loaded does not rerun and its text
            // stays as first shown.
            if (GetOrCreateInstance().Visibility == Visibility.Visible) {
                GetOrCreateInstance().Focus();
            } else {
                GetOrCreateInstance().Show();
            }
        }

        private void NoticeV4Message_Closed(object sender, EventArgs e) {
            ResetWindow();
        }

        //弹窗
        private void NoticeMessage_OnLoaded(object sender, RoutedEventArgs e) {
            ToWidth = RightMarginTop - RightOffset;
            _win.Left = ToWidth;
            // Starting Top at the full screen height puts the window just below the visible screen
            // before the timer raises it.
            _win.Top = CurrentSite;

            if (viewModel == null) return;
            // Font size by length: up to 15 chars gives 14, 16 to 50 gives 13, and anything longer
            // gives 12.
            if (viewModel.Content.Length <= 50) {
                if (viewModel.Content.Length <= 15) {
                    _content.FontSize = 14d;
                } else
                    _content.FontSize = 13d;
            } else {
                _content.FontSize = 12d;
            }

            this.Title = TextHelpers.TruncateText(viewModel.Title, 16, true);

            // With a picture the body is cut to 60 characters, otherwise to 85, and "..." is
            // appended; a 100-char notice with a picture shows 60 chars plus the ellipsis.
            var weight = _priUrl.Visibility == Visibility.Visible ? 60 : 85;
            string content = viewModel.Content.Length > weight
                ? (viewModel.Content.Substring(0, weight) + "...")
                : viewModel.Content;

            /*
             Content部分的Label
             */
            _content.Text = content;

            /*
             Title部分的 Label
             */
            _title.Text = (viewModel.Title);

            /*
             ToolTip部分来实现
             */
            _title.ToolTip = viewModel.Title;

            if (!string.IsNullOrEmpty(viewModel.PicUrl)) {
                _priUrl.Source = new BitmapImage(new Uri(viewModel.PicUrl));
            }

            // A new timer is made on every load; ResetWindow stops whichever one is stored here.
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object c, EventArgs d) {
            double m = 0;
            try {
                // Stop line is work area height minus the outside space: 1040 - 40 = 1000 in the
                // example. Starting at 1080, ticks give 1060, 1040, 1020, 1000, so the timer stops
                // after four ticks.
                DisappearBottomSite = BottomSite - StartBottomSite;
                m = _win.Top - 20;
                // Clamping keeps the last step from overshooting the stop line.
                if (m < DisappearBottomSite) m = DisappearBottomSite;
                _win.Top = (m);
                if (_win.Top <= DisappearBottomSite) {
                    if (timer.IsEnabled) {
                        timer.Stop();
                    }
                }
            }
            catch (Exception ex) {
                // On any error the window jumps straight to its final position.
                logger.Error("NoticeV4Controller:Timer_Tick" + ex.Message);
                _win.Top = (DisappearBottomSite);
            }
        }


        private void FastTimer_Tick(object c, EventArgs d) {
            double m = 0;
            try {
                DisappearBottomSite = BottomSite - StartBottomSite;
                // Same motion as Timer_Tick but 50 px per tick, so 1080 reaches 1000 in two ticks
                // (1030, then clamped to 1000).
                m = _win.Top - 50;
                if (m < DisappearBottomSite) m = DisappearBottomSite;
                _win.Top = (m);
                if (_win.Top <= DisappearBottomSite) {
                    if (timer.IsEnabled) {
                        timer.Stop();
                    }
                }
            }
            catch (Exception ex) {
                logger.Error("NoticeV4Controller:FastTimer_Tick" + ex.Message);
                _win.Top = (DisappearBottomSite);
            }
        }

        void ResetWindow() {
            // The timer may still be running if the window closes mid-slide; the null check covers
            // a window that never loaded.
            timer?.Stop();
            viewModel = null;
            current = null;
            _win.Top = CurrentSite;
            // The controller is signalled before hiding so it can move to its next notice.
            NoticeV4Controller.ResetEvent.Set();
            NoticeV4Controller.UpReader();
            Hide();
        }

        private void Link_Click(object c, RoutedEventArgs d) {
            try {
                List<object> l = new List<object>();
                foreach (var item in loginInfoQueue) {
                    dynamic pair = new IdNamePair<int, string>(
                        Convert.ToInt32(Converters.ConvertSellerType.ConvertShopTypeToSellerType(item.ShopType)),
                        HttpUtility.UrlEncode(item.ShopIdent, Encoding.UTF8));
                    l.Add(pair);
                }
                // The shop pairs above are built before this check, so a blank link still walks
                // the whole queue.
                if (string.IsNullOrWhiteSpace(viewModel.LinkUrl)) return;
                Uri link;
                // Only absolute http or https URLs are launched; anything else is logged and the
                // window stays open.
                if (!Uri.TryCreate(viewModel.LinkUrl.Trim(), UriKind.Absolute, out link)
                    || (link.Scheme != Uri.UriSchemeHttp && link.Scheme != Uri.UriSchemeHttps)) {
                    logger.Error("NoticeV4Message: unsupported link " + viewModel.LinkUrl);
                    return;
                }
                ShellLauncher.TryStartProcess(link.AbsoluteUri);
                // Hide does not raise Closed, so current is cleared here (the next notice gets a
                // new window that loads and slides in) and the controller is notified directly.
                current = null;
                NoticeV4Controller.UpReader();
                NoticeV4Controller.ResetEvent.Set();
                Hide();

            }
            catch (Exception ex) {
                // Any failure in building pairs or launching is logged, and the window is left as
                // it was.
                logger.ErrorFormat("NoticeOnLoaded", ex);
            }
        }
    }
}
