/*
 * Opens a buyer analysis window for one shop by binding a view model as data context, then having
 * it load its default range.
 */
using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    ///     AnalyseBuyer.xaml 的交互逻辑
    /// </summary>
    public partial class AnalyseBuyer : BaseWindow
    {
        public AnalyseBuyer(int shopId)
        {
            InitializeComponent();
            var viewModel = new TradeAnalysis.BuyerAnalysisViewModel(shopId);
            DataContext = viewModel;
            viewModel.LoadDefaultRange();
        }
    }
}
