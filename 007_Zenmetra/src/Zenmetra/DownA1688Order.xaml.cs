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
        /// <summary>
        /// Public setter lets outside code supply the view model; it stays null until assigned.
        /// </summary>
        public DownA1688OrderViewModel ViewModel { set; get; }
    }
}
