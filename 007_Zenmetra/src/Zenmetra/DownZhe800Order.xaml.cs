/*
 * Opens an order-download window whose view model is built from the login info, bound as the data
 * context, then initialised; it has no closing guard.
 */
namespace Zenmetra
{
    using System.Windows;
    using System.Windows.Controls;

    using Models;

    using DevExpress.Xpf.Core;

    using DevExpress.Xpf.Grid;

    using Zenmetra.Properties;

    using ViewModels;

    /// <summary>
    /// DownZhe800Order.xaml 的交互逻辑
    /// </summary>
    public partial class DownZhe800Order : Zenmetra.Controls.BaseWindow
    {
        public DownZhe800Order(LoginInfo login)
        {
            this.InitializeComponent();
            // The login info is passed to the view model's constructor here, not assigned as a
            // property afterwards.
            this.ViewModel = new DownZhe800OrderViewModel(login);
            this.DataContext = this.ViewModel;
            this.ViewModel.Init();
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public DownZhe800OrderViewModel ViewModel { get; set; }
    }
}
