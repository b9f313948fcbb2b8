/*
 * Drives a small floating ball window: the user can drag it, it pins at the screen's right, left
 * or top edge and slides partly off-screen there, and it slides back when the cursor enters. The
 * mouse handlers on the Border and on the window share mouserIsDown, mouserIsMove, mouseDownPoint
 * and isHide. A drag therefore depends on the sequence of press, move, release, enter and leave to
 * pin, hide and reveal the ball. A DispatcherTimer ticks every 30 minutes and fetches recent
 * trades for the first queued login on a pool thread, keeping only those not yet stored locally.
 * Their count goes to DisPlayValue and ToolTip. Commands step Opacity within 0.3 to 1, and a left
 * double-click swaps the ball for the main window.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;

namespace Zenmetra.ViewModels
{
    public class FloatBallViewModel : ZenmetraViewModel
    {
        #region
        /// <summary>
        /// Static and shared by every instance; it is used on the UI thread and also inside
        /// GetTradeList's worker task.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so every instance and every worker task in GetTradeList uses this one object to
        /// look up stored trades.
        /// </summary>
        private static BLL.Trade getTradeBll = new BLL.Trade();
        #endregion

        #region MyRegion

        /// <summary>
        /// 调整过透明度
        /// </summary>
        bool isOpacityChanged;

        /// <summary>
        /// 贴边隐藏
        /// </summary>
        bool isHide;

        /// <summary>
        /// 已显示
        /// </summary>
        bool isShow;

        /// <summary>
        /// 主窗口
        /// </summary>
        Window mainWindow;

        /// <summary>
        /// 透明值
        /// </summary>
        float opacityValue = 1f;
        /// <summary>
        /// 透明
        /// </summary>
        public float Opacity
        {
            get { return opacityValue; }
            set
            {
                // Notifies only on a real change, and the float is compared exactly, so setting
                // the same value again raises nothing.
                if (opacityValue != value)
                {
                    opacityValue = value;
                    this.RaisePropertyChanged("Opacity");
                }
            }
        }

        public Rect _rectValue;
        public Rect RectValue
        {
            get { return _rectValue; }
            set
            {
                if (_rectValue != value)
                {
                    _rectValue = value;
                    this.RaisePropertyChanged("");
                }
            }
        }

        public string _disPlayValue;
        /// <summary>
        /// 显示文字
        /// </summary>
        public string DisPlayValue
        {
            get { return _disPlayValue; }
            set
            {
                if (_disPlayValue != value)
                {
                    _disPlayValue = value;
                    this.RaisePropertyChanged("DisPlayValue");
                }
            }
        }
        public string _toolTip;
        /// <summary>
        /// 小球提示
        /// </summary>
        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                if (_toolTip != value)
                {
                    _toolTip = value;
                    this.RaisePropertyChanged("ToolTip");
                }
            }
        }


        public int _value;
        /// <summary>
        /// 默认可拖动
        /// </summary>
        public int Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    this.RaisePropertyChanged("Value");
                }
            }
        }

        public System.Windows.Visibility _lVisibility;
        /// <summary>
        /// 获取左边隐藏
        /// </summary>
        public System.Windows.Visibility LVisibility
        {
            get { return _lVisibility; }
            set
            {
                if (_lVisibility != value)
                {
                    _lVisibility = value;
                    this.RaisePropertyChanged("");
                }
            }
        }



        public System.Windows.Visibility _tVisibility;
        /// <summary>
        /// 获取右边隐藏
        /// </summary>
        public System.Windows.Visibility TVisibility
        {
            get { return _tVisibility; }
            set
            {
                if (_tVisibility != value)
                {
                    _tVisibility = value;
                    this.RaisePropertyChanged("TVisibility");
                }
            }
        }

        public bool _isOpen;
        /// <summary>
        /// 菜单是否打开
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                if (_isOpen != value)
                {
                    _isOpen = value;
                    this.RaisePropertyChanged("IsOpen");
                }
            }
        }

        /// <summary>
        /// The ball's Border; the constructor hooks its mouse events, and item_MouseLeftButtonDown
        /// starts a drag only when a Border raised the press.
        /// </summary>
        Border item;

        /// <summary>
        /// Logins that pass IsTbFenXiao, filled once in the constructor. Statistics only peeks at
        /// the head and never dequeues, so each tick queries the same first login.
        /// </summary>
        ConcurrentQueue<LoginInfo> logLoginInfoCollection = new ConcurrentQueue<LoginInfo>();

        /// <summary>
        /// Created and started by InitStatisticsTimer, and stopped only in CloseCommandExecute.
        /// </summary>
        DispatcherTimer statisticsTimer;

        /// <summary>
        /// Drag and hover handlers go on the Border, but double-click and location tracking go on
        /// the window, so mainWindow_LocationChanged keeps isHide current for every move, including
        /// the ones the animations make. The login queue is loaded only here, so logins added later
        /// are not seen by Statistics.
        /// </summary>
        public FloatBallViewModel(Window window, Border border)
        {
            mainWindow = window;
            item = border;
            item.MouseEnter += item_MouseEnter;
            item.MouseLeave += item_MouseLeave;
            item.MouseRightButtonDown += item_MouseRightButtonDown;
            item.MouseUp += item_MouseUp;
            item.MouseLeftButtonDown += item_MouseLeftButtonDown;
            item.MouseMove += item_MouseMove;
            // A Border has no double-click event, so the window's is used.
            mainWindow.MouseDoubleClick += item_MouseDoubleClick;
            mainWindow.LocationChanged += mainWindow_LocationChanged;
            // ClickCommand runs item_MouseLeftButtonUp; OpacityCommand passes its string parameter
            // to item_Click, which acts on Half or Full.
            ClickCommand = new DevExpress.Mvvm.DelegateCommand(item_MouseLeftButtonUp);
            OpacityCommand = new DevExpress.Mvvm.DelegateCommand<string>(item_Click);
            foreach (LoginInfo login in LoginSupport.ShopLoader.LoadShopCollection().List.Where(IsTbFenXiao))
                logLoginInfoCollection.Enqueue(login);
            // Started last, after the queue is filled; the first tick comes 30 minutes after
            // construction, not at once.
            InitStatisticsTimer();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitStatisticsTimer()
        {
            statisticsTimer = new System.Windows.Threading.DispatcherTimer();
            statisticsTimer.Tick += new EventHandler(Statistics);
            // The interval matches the 30-minute StartCreated window in GetTradeList, so
            // successive ticks cover roughly back-to-back periods of creation time.
            statisticsTimer.Interval = TimeSpan.FromMinutes(30);
            statisticsTimer.Start();
        }

        /// <summary>
        /// Timer handler on the UI thread. It does nothing when the queue is empty or the first
        /// login is offline. Otherwise GetTradeList runs on a pool thread, and after the await
        /// execution resumes on the UI thread, where the bound values are set. The outer catch logs
        /// any failure so it does not leave this async void method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void Statistics(object sender, EventArgs e)
        {
            try
            {
                if (logLoginInfoCollection.Count>0)
                {
                    LoginInfo loginInfo;
                    // TryPeek leaves the login in the queue, so the same login is read again next
                    // tick.
                    if (logLoginInfoCollection.TryPeek(out loginInfo))
                    {
                        if (loginInfo.IsOnline)
                        {
                            List<Trade> list = await Task.Run(() => GetTradeList(loginInfo));
                            // Null means some page reported IsError; then DisPlayValue and ToolTip
                            // keep their previous text.
                            if (list != null)
                            {
                                // Set even for zero: three new trades show 3, none shows 0.
                                DisPlayValue = list.Count.ToString();
                                // ToolTip changes only when at least one trade came back; at zero
                                // the previous tooltip text remains.
                                if (list.Count > 0)
                                {
                                    try
                                    {
                                        ToolTip = string.Format("您有{0}个待付款订单.", list.Count);
                                    }
                                    catch (Exception)
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                (log).ErrorFormat("统计UI初始化==》{0}", ex);
            }
        }
        /// <summary>
        /// Runs the paging loop on a worker task, and Task.WaitAll blocks the calling thread until
        /// it ends; Statistics calls it on a pool thread, so the UI thread does not wait. Returns
        /// null if any page reports IsError, which drops trades gathered from earlier pages; if a
        /// call throws, the trades gathered so far are returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static List<Trade> GetTradeList(object c)
        {
            // StartNew puts the paging loop on a pool thread; the login arrives as object and is
            // cast back to LoginInfo inside.
            var task = Task<List<Trade>>.Factory.StartNew(() =>
            {
                LoginInfo loginInfo = (LoginInfo)c;
                List<Trade> finaltradeList = new List<Trade>();
                bool isHasNext = true;

                // PageNo = page++ sends 1 with the first request, 2 with the next, and so on.
                int page = 1;
                while (isHasNext)
                {
                    try
                    {
                        // Asks for sold trades created from 30 minutes ago until now with status
                        // WAIT_SELLER_SEND_GOODS, 150 per page. DateTime.Now is read again for
                        // each page, so later pages use a slightly later window.
                        TradesSoldGetRequest req = new TradesSoldGetRequest()
                        {
                            Fields = "tid,type,created,shipping_type,orders,buyer_nick,receiver_state,receiver_city,receiver_district,receiver_name,receiver_address,receiver_zip,receiver_mobile,receiver_phone,post_fee,service_orders.oid,service_orders.status",
                            PageSize = 150,
                            PageNo = page++,
                            StartCreated = DateTime.Now.AddMinutes(-30),
                            EndCreated = DateTime.Now.AddMinutes(0),
                            Type = null,
                            Status = "WAIT_SELLER_SEND_GOODS",
                            UseHasNext = true
                        };
                        Zenmetra.Utility.TopUseLogParams logParams = new Zenmetra.Utility.TopUseLogParams()
                        {
                            UserID = loginInfo.SubTaobaoUserNick,
                            UserIP = Clock.SyncSession.FetchResponseBody(),
                            Ati = TradeSync4.TradeSyncService.GetAti()
                        };
                        // Runs the call synchronously with this login's SessionKey; a new client
                        // is created for each page.
                        TradesSoldGetResponse result = AppState.ShopSyncService.CreateClient().ExecuteWithSession<TradesSoldGetResponse>(req, loginInfo.SessionKey, logParams);
                        if (result.IsError)
                        {
                            isHasNext = false;
                            return null;
                        }
                        else
                        {
                            // A returned trade is kept only if the local store has no trade with
                            // that Tid for this ShopId, so the final count covers trades not yet
                            // stored.
                            foreach (var item in result.Trades)
                            {
                                Zenmetra.Models.TradeInfo tradeInfo = getTradeBll.GetByTradeNo(loginInfo.ShopId, item.Tid.ToString());
                                if (tradeInfo == null)
                                {
                                    finaltradeList.Add(item);
                                }
                            }
                            // HasNext from the response decides whether another page is requested.
                            isHasNext = result.HasNext;
                        }
                    }
                    catch (Exception ex)
                    {
                        isHasNext = false;
                        (log).Error(ex.Message);
                    }
                }
                return finaltradeList;
            });
            Task.WaitAll(task);
            return task.Result;
        }

        #region 命令

        public DevExpress.Mvvm.DelegateCommand ClickCommand
        {
            get;
            set;
        }

        public DevExpress.Mvvm.DelegateCommand<string> OpacityCommand { get; set; }

        public DevExpress.Mvvm.DelegateCommand PreviewMenuCommand { get; set; }

        #endregion

        #region 鼠标进入离开

        /// <summary>
        /// 鼠标进入时，贴边隐藏的小球弹出
        /// </summary>
        /// <param name="scvb"></param>
        /// <param name="ef"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void item_MouseEnter(object scvb, MouseEventArgs ef)
        {
            // Only a ball that mainWindow_LocationChanged marked as hidden slides back; otherwise
            // entering changes nothing.
            if (!isHide)
            {
                return;
            }

            DoubleAnimation db;
            // Edges are tested right, then left, then top, so a ball in the top-right corner is
            // handled as right-edge. With a 1920-wide screen, a ball tucked at Left 1885 passes
            // 1885 >= 1840 and slides 45 to 1840.
            if (mainWindow.Left >= SystemParameters.PrimaryScreenWidth - 80)
            {
                db = new DoubleAnimation();
                db.From = mainWindow.Left;
                db.To = mainWindow.Left - 45;
                // The base value is set to the target before the animation starts.
                // FillBehavior.Stop drops the animated value when it ends, and the window then
                // stays at the target instead of snapping back to From.
                mainWindow.Left = db.To.Value;
                db.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                db.FillBehavior = FillBehavior.Stop;//FillBehavior.Stop停止后回到动画之前位置，FillBehavior.HoldEnd保持在停止的位置
                mainWindow.BeginAnimation(Window.LeftProperty, db);
            }
            else if (mainWindow.Left <= -10)
            {
                // Left edge: a ball tucked at -50 passes -50 <= -10 and returns to -10; the top
                // edge below works the same way on Top.
                db = new DoubleAnimation();
                db.From = mainWindow.Left;
                db.To = mainWindow.Left + 40;
                mainWindow.Left = db.To.Value;
                db.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                db.FillBehavior = FillBehavior.Stop;
                mainWindow.BeginAnimation(Window.LeftProperty, db);
            }
            else if (mainWindow.Top <= -10)
            {
                db = new DoubleAnimation();
                db.From = mainWindow.Top;
                db.To = mainWindow.Top + 40;
                mainWindow.Top = db.To.Value;
                db.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                db.FillBehavior = FillBehavior.Stop;
                mainWindow.BeginAnimation(Window.TopProperty, db);
            }
            // mouserIsMove is set so the next MouseLeave slides the ball back out; isHide is
            // cleared at once rather than waiting for LocationChanged.
            mouserIsMove = true;
            mouserIsDown = false;
            isHide = false;
            isShow = true;
        }



        private void item_MouseLeave(object vbf, MouseEventArgs b)
        {
            // A leave during a drag, or after a drag that never reached an edge, keeps the ball in
            // place. Capturing the mouse keeps routing mouse events to the window, so moves and
            // the later MouseUp still arrive.
            if (!mouserIsMove || mouserIsDown)
            {
                mainWindow.CaptureMouse();
                return;
            }

            DoubleAnimation db;
            // Reverses item_MouseEnter's step per edge: +45 at the right, -40 at the left or top.
            // For example, 1840 goes back to 1885 and -10 to -50.
            if (mainWindow.Left >= SystemParameters.PrimaryScreenWidth - 80)
            {
                db = new DoubleAnimation();
                db.From = mainWindow.Left;
                db.To = mainWindow.Left + 45;
                mainWindow.Left = db.To.Value;
                db.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                db.FillBehavior = FillBehavior.Stop;
                mainWindow.BeginAnimation(Window.LeftProperty, db);
            }
            else if (mainWindow.Left <= -10)
            {
                db = new DoubleAnimation();
                db.From = mainWindow.Left;
                db.To = mainWindow.Left - 40;
                mainWindow.Left = db.To.Value;
                db.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                db.FillBehavior = FillBehavior.Stop;
                mainWindow.BeginAnimation(Window.LeftProperty, db);
            }
            else if (mainWindow.Top <= -10)
            {
                db = new DoubleAnimation();
                db.From = mainWindow.Top;
                db.To = mainWindow.Top - 40;
                mainWindow.Top = db.To.Value;
                db.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                db.FillBehavior = FillBehavior.Stop;
                mainWindow.BeginAnimation(Window.TopProperty, db);
            }
            // Cleared so that a second leave without a new enter does not push the ball further
            // off-screen.
            mouserIsMove = false;
            mainWindow.CaptureMouse();
        }

        #endregion
        #endregion

        private void item_MouseLeftButtonUp()
        {

        }

        #region 鼠标右键

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void item_MouseRightButtonDown(object vb, MouseButtonEventArgs scvb)
        {
            // Only a double right-click opens the menu; a single right-click is ignored.
            if (scvb.ClickCount > 1)
            {
                IsOpen = true;
            }
        }

        #endregion

        #region 鼠标抬起
        /// <summary>
        /// 鼠标抬起，贴边时隐藏并释放鼠标
        /// </summary>
        /// <param name="qvb"></param>
        /// <param name="sacx"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void item_MouseUp(object qvb, MouseButtonEventArgs sacx)
        {
            // mouserIsMove is true only when the drag was clamped at an edge, or after a reveal;
            // then the release tucks the ball partly off-screen. With a 1920-wide screen, a drag
            // clamped at Left 1840 ends at 1885, and one clamped at Left -10 ends at -50.
            if (mouserIsMove)
            {
                DoubleAnimation db;
                if (mainWindow.Left >= SystemParameters.PrimaryScreenWidth - 80)
                {
                    db = new DoubleAnimation();
                    db.From = mainWindow.Left;
                    db.To = mainWindow.Left + 45;
                    mainWindow.Left = db.To.Value;
                    db.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                    db.FillBehavior = FillBehavior.Stop;
                    mainWindow.BeginAnimation(Window.LeftProperty, db);
                }
                else if (mainWindow.Left <= -10)
                {
                    db = new DoubleAnimation();
                    db.From = mainWindow.Left;
                    db.To = mainWindow.Left - 40;
                    mainWindow.Left = db.To.Value;
                    db.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                    db.FillBehavior = FillBehavior.Stop;
                    mainWindow.BeginAnimation(Window.LeftProperty, db);
                }
                else if (mainWindow.Top <= -10)
                {
                    db = new DoubleAnimation();
                    db.From = mainWindow.Top;
                    db.To = mainWindow.Top - 40;
                    mainWindow.Top = db.To.Value;
                    db.Duration = new Duration(TimeSpan.FromMilliseconds(300));
                    db.FillBehavior = FillBehavior.Stop;
                    mainWindow.BeginAnimation(Window.TopProperty, db);
                }
                mouserIsMove = false;
            }
            // Ends the drag in every case, so later moves no longer reposition the window.
            mouserIsDown = false;
            mainWindow.ReleaseMouseCapture();
        }
        #endregion

        /// <summary>
        /// 窗口位置改变，判断是否贴边隐藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mainWindow_LocationChanged(object sender, EventArgs e)
        {
            // The 45 threshold falls between the on-screen edge positions and the tucked ones.
            // 1885 >= 1875 counts as hidden and 1840 does not; -50 <= -45 counts and -10 does not.
            isHide = mainWindow.Left >= SystemParameters.PrimaryScreenWidth - 45
                || mainWindow.Left <= -45
                || mainWindow.Top <= -45;
        }

        #region 以下是鼠标移动判断，还有鼠标按下状态判断，都为了独立使用
        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="a"></param>
        /// <param name="m"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void item_MouseLeftButtonDown(object a, MouseButtonEventArgs m)
        {
            // Only presses raised by a Border start a drag.
            if (!(a is Border))
            {
                return;
            }
            if (m.ButtonState == MouseButtonState.Pressed)
            {
                // The press point is taken relative to the window and item_MouseMove measures
                // later points against it. Capture keeps move events coming when the cursor
                // outruns the window, Handled stops further routing, and the menu closes.
                mouseDownPoint = m.GetPosition(null);
                mouserIsDown = true;
                mainWindow.CaptureMouse();
                m.Handled = true;
                IsOpen = false;
            }
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="de"></param>
        /// <param name="wwwe"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void item_MouseMove(object de, MouseEventArgs wwwe)
        {
            double left = 0, top = 0;
            if (!mouserIsDown)
            {
                return;
            }

            // The new position is the window position plus the cursor's offset from the press
            // point. If the press was at (20, 20) and the cursor is now at (25, 22) in window
            // terms, the window moves 5 right and 2 down, which restores the original offset.
            Point point = wwwe.GetPosition(null);
            left = point.X - mouseDownPoint.X + (double)mainWindow.GetValue(Window.LeftProperty);
            top = point.Y - mouseDownPoint.Y + (double)mainWindow.GetValue(Window.TopProperty);

            // Top is clamped to -10 through screen height minus 120, and Left to -10 through
            // screen width minus 80; a 1920 by 1080 screen allows Left up to 1840 and Top up to
            // 960. Each clamp sets mouserIsMove, which makes MouseUp tuck the ball. item_MouseUp
            // tucks only at the right, left or top, so a ball clamped at the bottom stays where it
            // is.
            if (top <= -10)
            {
                top = -10;
                mouserIsMove = true;
            }
            if (top >= SystemParameters.PrimaryScreenHeight - 120)
            {
                top = SystemParameters.PrimaryScreenHeight - 120;
                mouserIsMove = true;
            }
            if (left <= -10)
            {
                left = -10;
                mouserIsMove = true;
            }
            if (left >= SystemParameters.PrimaryScreenWidth - 80)
            {
                left = SystemParameters.PrimaryScreenWidth - 80;
                mouserIsMove = true;
            }

            // Setting the dependency properties moves the window and raises LocationChanged, which
            // updates isHide.
            mainWindow.SetValue(Window.LeftProperty, left);
            mainWindow.SetValue(Window.TopProperty, top);
        }
        #endregion

        /// <summary>
        /// 鼠标是否左键按下状态
        /// </summary>
        private bool mouserIsDown = false;
        /// <summary>
        /// 鼠标是否移动
        /// </summary>
        private bool mouserIsMove = false;
        /// <summary>
        /// 鼠标左键按下坐标
        /// </summary>
        Point mouseDownPoint;

        /// <summary>
        /// 看完动画之后，把鼠标拖动去掉
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginStoryboard_Completed()
        {
            mainWindow.ReleaseMouseCapture();
        }

        /// <summary>
        /// 右键点击关闭程序代码处理 
        /// </summary>
        /// <param name="win"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CloseCommandExecute(Window win)
        {
            // Returns unless the user answers Yes.
            bool isCanClose = Dialogs.MessageBoxHelper.ShowMessage("确认退出？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes;
            if (!isCanClose)
            {
                return;
            }
            // Only this process is killed, when it runs under this name; another instance with
            // the same name is left alone. If none is found, this step is skipped.
            Process[] exiOwnProcess = Process.GetProcessesByName(@"Zenmetra").Where(p => p.Id == Process.GetCurrentProcess().Id).ToArray();
            if (exiOwnProcess.Length > 0)
            {
                exiOwnProcess[0].Kill();
            }
            statisticsTimer.Stop();
            Application.Current.Shutdown();
        }

        private void item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The window raises MouseDoubleClick for any button, so double-clicks with another
            // button are ignored.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // After any opacity command, isOpacityChanged stays set and a double-click no longer
            // switches windows.
            if (isOpacityChanged)
            {
                return;
            }
            // Shows the shared MainWindow instance and hides the ball; the drag flag and the menu
            // are reset so the hidden ball keeps no drag state.
            MainWindow mainWin = MainWindow.GetInstance();
            mainWin.Show();
            mainWindow.Hide();
            e.Handled = true;
            mouserIsDown = false;
            IsOpen = false;
        }

        // The values OpacityCommand's parameter takes.
        private static class OpacityEnum
        {
            /// <summary>
            /// item_Click compares with ==, so only these exact strings, in this case, take effect.
            /// </summary>
            internal const string Half = "Half";
            internal const string Full = "Full";
        }

        /// <summary>
        /// Steps Opacity by 0.05 per call and clamps it to the range 0.3 to 1. From 1.0, fourteen
        /// Half calls reach about 0.3, and further calls stay there. Any other value, null
        /// included, leaves Opacity unchanged apart from the clamp but still sets isOpacityChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void item_Click(string c)
        {
            string param = c;
            if (param != null)
            {
                if (param == OpacityEnum.Half)
                {
                    Opacity -= 0.05f;
                }
                else if (param == OpacityEnum.Full)
                {
                    Opacity += 0.05f;
                }
            }
            if (Opacity < 0.3f)
            {
                Opacity = 0.3f;
            }
            if (Opacity > 1f)
            {
                Opacity = 1f;
            }
            isOpacityChanged = true;
        }
        /// <summary>
        /// Predicate for the constructor's Where: true when the login has IsTaoBao or IsTBFX set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsTbFenXiao(object cszb)
        {
            // The argument must be a LoginInfo. Otherwise the as cast yields
            // null and a NullReferenceException follows.
            return (cszb as LoginInfo).IsTaoBao || (cszb as LoginInfo).IsTBFX;
        }

    }
}
