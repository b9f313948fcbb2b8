/*
 * Delivery window that refuses to close while its DeliveryJDViewModelV2 reports IsProcessing. The
 * constructor only loads the XAML, so the caller must assign ViewModel before the window is
 * closed.
 */
namespace Zenmetra
{
    using System.Windows;
    using System.Windows.Controls;
    using Zenmetra.Models;
    using Zenmetra.ViewModels;

    /// <summary>
    /// Interaction logic for DeliveryJDV2.xaml
    /// </summary>
    public partial class DeliveryJDV2 : Zenmetra.Controls.BaseWindow
    {
        public DeliveryJDViewModelV2 ViewModel { get; set; }

        public DeliveryJDV2()
        {
            InitializeComponent();
        }

        void _win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var haveOpen = ViewModel.IsProcessing;
            if (haveOpen)
            {
                System.Windows.MessageBox.Show("还有尚未完成的订单，无法退出。","提示",MessageBoxButton.OK,MessageBoxImage.Question);
                // Setting Cancel keeps the window open after the notice.
                e.Cancel = true;
            }
        }
    }
}
