/*
 * Shows a print-test window. Its view model is created without any Init call, bound as DataContext
 * and exposed through a settable ViewModel property.
 */
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// PrintTest.xaml 的交互逻辑
    /// </summary>
    public partial class PrintTest : Zenmetra.Controls.BaseWindow
    {
        public PrintTest()
        {
            InitializeComponent();
            var viewModel = new PrintTestViewModel();
            DataContext = viewModel;
            ViewModel = viewModel;
        }

        public PrintTestViewModel ViewModel { get; set; }
    }
}
