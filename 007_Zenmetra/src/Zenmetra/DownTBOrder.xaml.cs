/*
 * Window that builds its view model from the login, binds and initializes it, then hides the
 * force-update control when shop sync is off.
 */
using System.Windows;
using System.Windows.Controls;
using AppState;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// DownTBOrder.xaml 的交互逻辑
    /// </summary>
    public partial class DownTBOrder : BaseWindow
    {
        public DownTBOrder(LoginInfo login)
        {
            InitializeComponent();
            ViewModel = new DownTBOrderViewModel(login);
            DataContext = ViewModel;
            // Init runs after DataContext is assigned, so bindings already target this view model.
            ViewModel.Init();
            HiddenForceUpdate();
        }

        public DownTBOrderViewModel ViewModel
        {
            get;
            set;
        }

        private void HiddenForceUpdate()
        {
            if (!ShopSyncService.isSyncEnabled)
            {
                DownTBOrder win = this._win;
                // Hidden still reserves layout space, so the height is shrunk by ForceUpdate's
                // height.
                win.Height = win.Height - ForceUpdate.Height;
                ForceUpdate.Visibility = Visibility.Hidden;
            }
        }
    }
}
