/*
 * Shows an item-printing window. It builds a PrintItemsViewModel from the showLabel flag, calls
 * Init, binds it as DataContext and exposes it through a read-only ViewModel.
 */
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// PrintItems.xaml 的交互逻辑
    /// </summary>
    public partial class PrintItems : Zenmetra.Controls.BaseWindow
    {
        public PrintItems(bool showLabel)
        {
            InitializeComponent();
            var viewModel = new PrintItemsViewModel(showLabel);
            viewModel.Init();
            DataContext = viewModel;
            ViewModel = viewModel;
        }

        public PrintItemsViewModel ViewModel { get; private set; }
    }
}
