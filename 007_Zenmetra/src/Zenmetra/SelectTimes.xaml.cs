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
    /// SelectTimes.xaml 的交互逻辑
    /// </summary>
    public partial class SelectTimes : BaseWindow
    {
        /// <summary>
        /// Public setter lets outside code supply the model; it stays null until assigned.
        /// </summary>
        public SelectTimesModel ViewModel { set; get; }
    }
}
