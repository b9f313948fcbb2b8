/*
 * Sets up a delivery window. The constructor creates a DeliveryJDViewModel, gives it the login
 * info, binds it as DataContext and then calls Init. While the view model reports IsProcessing,
 * closing the window is refused with a notice.
 */
using System.Windows;
using System.ComponentModel;
using Dialogs;

namespace Zenmetra
{
    /// <summary>
    /// DeliveryJD.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryJD:Controls.BaseWindow
    {
        public DeliveryJD(ViewModels.LoginInfo loginInfo)
        {
            InitializeComponent();
            ViewModel = new ViewModels.DeliveryJDViewModel();
            ViewModel.LoginInfo = loginInfo;
            DataContext = ViewModel;
            // Init runs last, after LoginInfo is set and the view model is bound.
            ViewModel.Init();
        }
        public ViewModels.DeliveryJDViewModel ViewModel { get; set; }

        private void _win_Closing(object sender, CancelEventArgs e)
        {
            if (ViewModel.IsProcessing)
            {
                MessageBoxHelper.ShowMessage("订单处理中，请耐心等待...", "提示", MessageBoxButton.OK, MessageBoxImage.Question);
                // Cancelling keeps the window open, so the user must close it again once
                // processing ends.
                e.Cancel = true;
            }
        }
    }
}
