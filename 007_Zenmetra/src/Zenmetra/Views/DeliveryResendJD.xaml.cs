/*
 * Hosts a resend-delivery window: the login-info constructor builds and binds the view model, then
 * initialises it, and the closing handler cancels the close while that view model is processing.
 * No owner window is set here.
 */
namespace Zenmetra.Views
{
using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;

    using Dialogs;

    using Zenmetra.ViewModels;

    /// <summary>
    /// DeliveryResendJD.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryResendJD : Zenmetra.Controls.BaseWindow
    {
        /// <summary>
        /// init control
        /// </summary>
        public DeliveryResendJD()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML components exist before the view
        /// model is bound.
        /// </summary>
        public DeliveryResendJD(LoginInfo loginInfo) : this()
        {
            this.ViewModel = new DeliveryResendJDViewModel();
            this.ViewModel.LoginInfo = loginInfo;
            this.DataContext = this.ViewModel;
            this.ViewModel.Init();
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public DeliveryResendJDViewModel ViewModel { get; set; }

        /// <summary>
        /// 关闭事件
        /// </summary>
        private void _win_Closing(object sender, CancelEventArgs e)
        {
            if (this.ViewModel.IsProcessing)
            {
                MessageBoxHelper.ShowMessage("confirm_leave", "notice",
                    MessageBoxButton.OK, MessageBoxImage.Question);
                // Cancelling keeps the window open, and the prompt has only an OK button, so
                // leaving is refused rather than confirmed.
                e.Cancel = true;
            }
        }
    }
}
