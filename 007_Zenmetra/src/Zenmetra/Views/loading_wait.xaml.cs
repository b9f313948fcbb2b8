/*
 * Shows a wait window with an optional message and a ring of nine dots that spins. When the canvas
 * loads, the dots are placed on a circle. While the canvas is visible, a dispatcher timer rotates
 * the ring. Hiding or unloading the canvas stops the timer. CloseWin queues Close on the window's
 * dispatcher, so it can be called from another thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Zenmetra.Views
{
    /// <summary>
    /// 请等待...
    /// 项目中使用示例：
    /// LoadingWait w = new LoadingWait();
    /// w.CloseWin(); 需单独开启线程来执行，再进行关闭操作；
    /// </summary>
    public partial class LoadingWait : Window, IDisposable
    {
        #region 变量和属性
        readonly DispatcherTimer timer;
        #endregion

        public LoadingWait()
        {
            this.InitializeComponent();

            // ContextIdle ticks run after higher-priority dispatcher work such as layout and
            // input, so the spinner yields to other UI work.
            timer = new DispatcherTimer(DispatcherPriority.ContextIdle, this.Dispatcher);
            timer.Interval = new TimeSpan(0, 0, 0, 0, 90);
        }

        public LoadingWait(string msg) : this()
        {
            TxtMsg.Text = msg;
        }

        void StartSpin()
        {
            // StartSpin and StopSpin pair the handler add and remove, so a visible/hidden cycle
            // leaves at most one subscription.
            timer.Tick += new EventHandler(t_Tick);
            timer.Start();
        }

        void StopSpin()
        {
            timer.Stop();
            timer.Tick -= new EventHandler(t_Tick);
        }

        /// <summary>
        /// 关闭Window
        /// </summary>
        public void CloseWin()
        {
            Action action = () => Close();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, action);
        }

        void t_Tick(object sender, EventArgs e)
        {
            // The modulo keeps the angle in [0, 360); for example, 324 + 36 wraps to 0. Ten ticks
            // of 90 ms make one turn in 0.9 s.
            SpinTransform.Angle = (SpinTransform.Angle + 36) % 360;
        }

        private void canvas_Loaded(object sender, RoutedEventArgs e)
        {
            Step(Dot8, Math.PI, 8, Math.PI / 5);
            Step(Dot7, Math.PI, 7, Math.PI / 5);
            Step(Dot6, Math.PI, 6, Math.PI / 5);
            Step(Dot5, Math.PI, 5, Math.PI / 5);
            Step(Dot4, Math.PI, 4, Math.PI / 5);
            Step(Dot3, Math.PI, 3, Math.PI / 5);
            Step(Dot2, Math.PI, 2, Math.PI / 5);
            Step(Dot1, Math.PI, 1, Math.PI / 5);
            Step(Dot0, Math.PI, 0, Math.PI / 5);
        }

        /// <summary>
        /// Puts a dot on a circle of radius 50 centred at (50, 50), at angle b + e*g. For example,
        /// Dot0 gets sin(pi) = 0 and cos(pi) = -1, so Left is 50 and Top is 0.
        /// </summary>
        void Step(Ellipse c, double b, double e, double g)
        {
            c.SetValue(Canvas.LeftProperty, 50 + Math.Sin(b + e * g) * 50);
            c.SetValue(Canvas.TopProperty, 50 + Math.Cos(b + e * g) * 50);
        }
        private void canvas_Unloaded(object sender, RoutedEventArgs e)
        {
            StopSpin();
        }

        private void canvas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Becoming visible starts the spin, and becoming hidden stops it.
            bool isshow = (bool)e.NewValue;
            bool newValue = !isshow;
            if (newValue)
            {
                StopSpin();
            }
            else
            {
                StartSpin();
            }
        }

        #region IDisposable 成员

        void IDisposable.Dispose()
        {
            this.Close();
        }

        #endregion
    }
}
