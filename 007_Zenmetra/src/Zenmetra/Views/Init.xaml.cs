/*
 * Code-behind for a startup window that binds itself to a ShopSyncViewModel built with a reference
 * back to the window, and stores itself in a static field so other code can reach the window and
 * its view model. A left-button press or drag on the window or its grid goes to a local DragMove
 * method, and the close button ends the application.
 */
using log4net;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Diffusion;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Views;
using DataInitialization;

namespace Zenmetra.Views
{
    /// <summary>
    /// Init.xaml 的交互逻辑
    /// </summary>
    public partial class Init : Window
    {
        #region 构造
        //单例模式
        private static Init instance;
        private DiffusionEffect diffusionEffect;
        private Timer timer;
        private ShopSyncViewModel viewModel;

        public Init()
        {
            InitializeComponent();
            // The view model receives this window so it can act on the view; the same object is
            // the binding source and the value GetViewModel returns.
            ShopSyncViewModel model = new ShopSyncViewModel(this);
            DataContext = model;
            SetViewModel(model);
            // Each construction overwrites the static field, so GetInstance returns the most
            // recently created window, or null before any exists.
            instance = this;
        }

        internal static Init GetInstance()
        {
            return instance;
        }

        internal ShopSyncViewModel GetViewModel()
        {
            return viewModel;
        }

        private void SetViewModel(ShopSyncViewModel value)
        {
            viewModel = value;
        }
        #endregion
        #region 事件
        /// <summary>
        /// 窗口关闭事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }
        /// <summary>
        /// 处理鼠标移动事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // This override and Grid_MouseDown both call the private DragMove declared below,
            // which hides the inherited Window.DragMove.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        private void DragMove()
        {
        }
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
        /// <summary>
        /// 关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Shuts down the whole application, not just this window.
            Application.Current.Shutdown();
        }
        #endregion
    }
}
