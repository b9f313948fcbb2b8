using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// DownOrderWindows.xaml 的交互逻辑
    /// 下载小店订单窗体
    /// </summary>
    public partial class DownXiaoDianOrder
    {
        /// <summary>
        /// Only this window pairs the start and end dates with time pickers.
        /// </summary>
        public DownXiaoDianOrder(LoginInfo login)
        {
            // Controls named in the XAML are null until this call creates them.
            InitializeComponent();
            ViewModel = new DownXiaoDianOrderViewModel(login);
            DataContext = ViewModel;
            ViewModel.Init();
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public DownXiaoDianOrderViewModel ViewModel { get; set; }
    }

    /// <summary>
    /// 下载有赞订单窗体
    /// </summary>
    public partial class DownYZOrder
    {
        public DownYZOrder(LoginInfo login)
        {
            InitializeComponent();
            ViewModel = new DownYZOrderViewModel(login);
            DataContext = ViewModel;
            ViewModel.Init();
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public DownYZOrderViewModel ViewModel { get; set; }
    }


    /// <summary>
    /// 下载拼多多订单窗体
    /// </summary>
    public partial class DownPDDOrder
    {
        /// <summary>
        /// Unlike the other two windows, this layout has no force-update option.
        /// </summary>
        public DownPDDOrder(LoginInfo login)
        {
            InitializeComponent();
            ViewModel = new DownPDDOrderViewModel(login);
            DataContext = ViewModel;
            ViewModel.Init();
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public DownPDDOrderViewModel ViewModel { get; set; }
    }
}
