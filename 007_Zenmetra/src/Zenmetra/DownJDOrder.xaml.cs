using System.Windows;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using System.Runtime.Serialization.Json;
using DevExpress.Xpf.Grid;
using System.Windows.Controls;
using Zenmetra.Utility;

namespace Zenmetra
{
    /// <summary>
    /// DownJDOrder.xaml의 상호 작용 논리
    /// </summary>
    public partial class DownJDOrder : BaseWindow
    {
        public DownJDOrder(LoginInfo login)
        {
            InitializeComponent();
            ViewModel = new DownJDOrderViewModel(login);
            DataContext = ViewModel;
            ViewModel.Init();
        }
        #region View Model

        /// <summary>
        /// Built by the constructor; typed DownJDOrderViewModel, so the Matrix window's
        /// view model cannot be reused here.
        /// </summary>
        public DownJDOrderViewModel ViewModel { get; set; }

        #endregion
    }
}
