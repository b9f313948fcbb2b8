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
        /// Only this window pairs the start and end dates with time pickers. ViewModel stays null
        /// until the caller sets it.
        /// </summary>
        public DownXiaoDianOrder()
        {
            // Controls named in the XAML are null until this call creates them.
            InitializeComponent();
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
        public DownYZOrder()
        {
            InitializeComponent();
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
        public DownPDDOrder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ViewModel
        /// </summary>
        public DownPDDOrderViewModel ViewModel { get; set; }
    }
}
