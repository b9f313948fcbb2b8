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
    /// DownMatrixOrder.xaml의 상호 작용 논리
    /// </summary>
    public partial class DownMatrixOrder : BaseWindow
    {
        public DownMatrixOrder(LoginInfo login)
        {
            InitializeComponent();
            ViewModel = new DownMatrixOrderViewModel(login);
            DataContext = ViewModel;
            ViewModel.Init();
        }
        #region View Model

        /// <summary>
        /// Built by the constructor; typed DownMatrixOrderViewModel, so a
        /// DownJDOrderViewModel cannot be passed here despite the matching layout.
        /// </summary>
        public DownMatrixOrderViewModel ViewModel { get; set; }

        #endregion
    }
}
