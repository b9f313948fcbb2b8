using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views {
    /// <summary>
    /// ImportDlyBillNo.xaml 的交互逻辑
    /// </summary>
    public partial class ImportDlyBillNo : BaseWindow {
    }
}
