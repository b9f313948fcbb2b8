/*
 * Hosts the delivery resend view model, which is created and bound at once in the constructor. The
 * window refuses to close while that view model reports it is processing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using Dialogs;

namespace Zenmetra.Views
{
    /// <summary>
    /// DeliveryResend.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryResend : BaseWindow
    {
        public DeliveryResend()
        {
            InitializeComponent();
            ViewModel = new DeliveryResendViewModel();
            DataContext = ViewModel;
        }

        public DeliveryResendViewModel ViewModel { get; set; }

        private void _win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ViewModel.IsProcessing)
            {
                MessageBoxHelper.ShowMessage("正在进行数据处理,请稍后...", string.Empty, MessageBoxButton.OK, MessageBoxImage.Question);
                // Setting Cancel keeps the window open. It can be closed once IsProcessing turns
                // false.
                e.Cancel = true;
            }
        }
    }
}
