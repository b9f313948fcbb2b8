using System.Windows;
using System.Windows.Controls;

using Zenmetra.Models;
using Zenmetra.Controls;
using DevExpress.Data;
using Zenmetra.ViewModels;
using DevExpress.Xpf.Editors;
using Zenmetra.Common.Models;

namespace Zenmetra
{
    /// <summary>
    /// DownA1688Order.xaml 的交互逻辑
    /// </summary>
    public partial class DownA1688Order : BaseWindow
    {
        public DownA1688Order(LoginInfo login)
        {
            InitializeComponent();
            ViewModel = new DownA1688OrderViewModel(login);
            DataContext = ViewModel;
            ViewModel.Init();
        }
        /// <summary>
        /// Public setter lets outside code replace the view model the constructor builds.
        /// </summary>
        public DownA1688OrderViewModel ViewModel { set; get; }
    }
}
