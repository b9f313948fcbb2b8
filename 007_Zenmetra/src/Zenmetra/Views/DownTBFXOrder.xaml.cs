/*
 * Window code-behind that builds a view model from the login info, binds it as the data context
 * and then runs its Init.
 */
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using DevExpress.Xpf.Printing;
using System.Windows;
using System.Windows.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// DownTBFXOrder.xaml 的交互逻辑
    /// </summary>
    public partial class DownTBFXOrder : BaseWindow
    {
        public DownTBFXOrder(LoginInfo login)
        {
            InitializeComponent();
            ViewModel = new DownTBFXOrderViewModel(login);
            DataContext = ViewModel;
            ViewModel.Init();
        }

        /// <summary>
        /// Outside code can read the view model but cannot replace it; only this class assigns it,
        /// in the constructor.
        /// </summary>
        public DownTBFXOrderViewModel ViewModel { get; private set; }
    }
}
