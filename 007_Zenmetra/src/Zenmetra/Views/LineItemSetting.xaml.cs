using Printing.Lines;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// 线条设置: the weight and dash style of one designer line.
    /// </summary>
    public partial class LineItemSetting : BaseWindow
    {
        internal LineItemSettingViewModel ViewModel { get; private set; }

        internal LineItemSetting(LineItem item)
        {
            InitializeComponent();
            ViewModel = new LineItemSettingViewModel(item);
            DataContext = ViewModel;
        }
    }
}
