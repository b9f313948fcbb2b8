/*
 * Window whose overloaded constructors first run the parameterless one to load the XAML, then wrap
 * the given trade list in a TradeImportViewModel and make it the data context for bindings.
 */
using System.Collections.Generic;
using Zenmetra.Models;
using TradeCopying;

namespace Zenmetra
{
    /// <summary>
    /// TradeImportProcess.xaml 的交互逻辑
    /// </summary>
    public partial class TradeImportProcess : Zenmetra.Controls.BaseWindow
    {
        public TradeImportProcess()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 视图模型
        /// </summary>
        private TradeImportViewModel viewModel;

        /// <summary>
        /// The times value is passed unchanged to the view model, and this class never reads it.
        /// </summary>
        public TradeImportProcess(List<TradeInfo> tradeList, int times):this()
        {
            viewModel = new TradeImportViewModel(tradeList,times);
            this.DataContext = viewModel;
        }

        public TradeImportProcess(List<TradeHistoryInfo> tradeList) : this()
        {
            viewModel = new TradeImportViewModel(tradeList);
            this.DataContext = viewModel;
        }


    }
}
