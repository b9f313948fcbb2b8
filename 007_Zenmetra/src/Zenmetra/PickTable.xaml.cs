/*
 * Shows a given trade list: after the markup loads, a new view model receives the list, becomes
 * the data context, then refreshes its data.
 */
using System.Collections.Generic;
using Zenmetra.Models;
using TradeExport;

namespace Zenmetra
{
    public partial class PickTable
    {
        public PickTable()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so every PickTable window shares this one view model reference.
        /// </summary>
        private static TradeExportViewModel _viewModel;

        public PickTable(List<TradeInfo> list) : this()
        {
            _viewModel = new TradeExportViewModel();
            _viewModel.TradeList = list;
            this.DataContext = _viewModel;
            _viewModel.RefreshData();
        }
    }
}
