/*
 * Shows a message window bound to a view model built from the message text, and can also serve as
 * a DevExpress splash screen. As a splash screen, a close request plays the "board" storyboard,
 * and its Completed handler closes the window. CloseWin closes the window at once, moving the call
 * onto the window's own thread when needed. Progress and progress-state calls do nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// ProgressWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ProgressWindow : Window, DevExpress.Xpf.Core.ISplashScreen
    {
        private ProgressWindowViewModel viewModel;

        // The closing storyboard kept in the window's resources under the key "board".
        private System.Windows.Media.Animation.Storyboard board => (System.Windows.Media.Animation.Storyboard)this.Resources["board"];

        public ProgressWindowViewModel ViewModel
        {
            get { return viewModel; }
            set { viewModel = value; }
        }

        public ProgressWindow(string msg)
        {
            this.InitializeComponent();

            this.ViewModel = new ProgressWindowViewModel(msg);
            this.DataContext = this.ViewModel;
            // The resource key "board" must exist, or this subscription fails.
            board.Completed += board_Completed;
        }


        // Rebuilt from its caller (ShowTimedMessage): a message-only window, without the progress ring.
        public ProgressWindow(ProgressType type) : this("")
        {
            // With Progress the ring stays visible; either way the message starts empty.
            if (type == ProgressType.NoneProgress) Ring.Visibility = Visibility.Collapsed;
        }

        #region ISplashScreen 成员

        void DevExpress.Xpf.Core.ISplashScreen.CloseSplashScreen()
        {
            // This only starts the animation; the window closes later, in board_Completed.
            this.board.Begin(this);
        }

        void DevExpress.Xpf.Core.ISplashScreen.Progress(double value)
        {
        }

        void DevExpress.Xpf.Core.ISplashScreen.SetProgressState(bool isIndeterminate)
        {
        }

        #endregion

        private void board_Completed(object sender, EventArgs e)
        {
            // Unhooking before Close keeps this handler from running again if the storyboard is
            // replayed.
            board.Completed -= board_Completed;
            this.Close();
        }

        public void CloseWin()
        {
            if (!this.CheckAccess())
            {
                Action fun = new Action(CloseWin);
                // Invoke is synchronous, so the calling thread waits until the re-entered CloseWin
                // has closed the window on its own thread.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, fun);
                return;
            }
            else
            {
                this.Close();
            }
        }
    }

    // Rebuilt from its caller: whether a ProgressWindow shows its progress ring.
    public enum ProgressType { Progress, NoneProgress }
}
