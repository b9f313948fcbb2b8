/*
 * Hosts a delivery window that builds its view model from the login info, binds it as the data
 * context and initialises it, and blocks closing while that view model is processing. Both
 * constructors end with the main window as owner.
 */
namespace Zenmetra
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    using Microsoft.Win32;

    using Dialogs;

    using Models;
    using DevExpress.Xpf.Core;

    using DevExpress.Xpf.Grid;

    using ViewModels;

    using Zenmetra.Properties;

    /// <summary>
    /// DeliveryZhe800.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryZhe800 : Zenmetra.Controls.BaseWindow
    {
        public DeliveryZhe800()
        {
            this.InitializeComponent();

            // This runs after InitializeComponent, and the login-info constructor chains here, so
            // that window also gets the main window as owner.
            this.Owner = this.GetTopLevelParent();
        }

        // The program's main window, the top-level parent of every dialog.
        private Window GetTopLevelParent() => MainWindow.GetInstance();

        public DeliveryZhe800(LoginInfo loginInfo) : this()
        {
            this.ViewModel = new DeliveryZhe800ViewModel();
            this.ViewModel.LoginInfo = loginInfo;
            this.DataContext = this.ViewModel;
            // Init runs last, after LoginInfo is assigned and the view model is already the
            // DataContext.
            this.ViewModel.Init();
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public DeliveryZhe800ViewModel ViewModel { get; set; }

        /// <summary>
        /// 关闭事件
        /// </summary>
        private void _win_Closing(object sender, CancelEventArgs e)
        {
            if (this.ViewModel.IsProcessing)
            {
                MessageBoxHelper.ShowMessage("notice.confirm_leave", "notice",
                    MessageBoxButton.OK, MessageBoxImage.Question);
                // Cancelling keeps the window open, and the prompt offers only OK, so closing
                // stays blocked until IsProcessing turns false.
                e.Cancel = true;
            }
        }
    }
}
