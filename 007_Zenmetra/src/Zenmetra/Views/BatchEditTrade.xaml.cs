/*
 * Opens a window that syncs a batch of trades. The constructor builds a TradeSyncViewModel for
 * this window, hands it the trade list, binds it as DataContext and starts syncing at once.
 */
using DevExpress.Xpf.Grid;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using OrderFulfillment;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.Views {
    /// <summary>
    /// BatchEditTrade.xaml 的交互逻辑
    /// </summary>
    public partial class BatchEditTrade : BaseWindow
    {
        private TradeSyncViewModel vm { get; set; }

        public BatchEditTrade(List<TradeInfo> tradeList)
        {
            InitializeComponent();
            var vm = new TradeSyncViewModel(this);
            vm.SetTrades(tradeList);
            this.DataContext = vm;
            this.vm = vm;
            // Sync starts only after the trades are set and the view model is bound, so it runs on
            // the passed list.
            vm.BeginSync();
        }
    }
}
