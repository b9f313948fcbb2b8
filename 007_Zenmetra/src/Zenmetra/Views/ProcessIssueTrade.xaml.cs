/*
 * Creates a package view model from a merged code and a trade at construction, but sets it as data
 * context and loads its packages only in the window's Loaded handler.
 */
using System.Windows;
using PackageManagement;

namespace Zenmetra.Views
{
    public partial class ProcessIssueTrade
    {
        private PackageManagerViewModel _viewModel;

        public ProcessIssueTrade(string mergedCode, Zenmetra.Models.TradeInfo trade)
        {
            InitializeComponent();
            _viewModel = new PackageManagerViewModel(mergedCode, trade);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = _viewModel;
            _viewModel.LoadPackages();
        }
    }
}
