using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// AnalysePeriod.xaml 的交互逻辑
    /// </summary>
    public partial class AnalysePeriod : BaseWindow
    {
        public AnalysePeriod(int shopId)
        {
            InitializeComponent();
            var viewModel = new TradeStatistics.TradeStatisticsViewModel(shopId);
            DataContext = viewModel;
            viewModel.LoadDefaultFilters();
        }
    }
}
