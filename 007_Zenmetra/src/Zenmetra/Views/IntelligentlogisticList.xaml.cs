/*
 * Window that passes its login info, trades and itself to a ShipmentTrackingViewModel and binds
 * that model as DataContext. The model sits in a private field, reached through GetViewModel and
 * SetViewModel.
 */
using System.Collections.Generic;
using System.Windows;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using System.Printing;
using System.Windows.Controls;
using Zenmetra.Controls;
using DevExpress.Xpf.Printing;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using ShipmentTracking;

namespace Zenmetra.Views
{
    /// <summary>
    /// IntelligentlogisticList.xaml 的交互逻辑
    /// </summary>
    public partial class IntelligentlogisticList : BaseWindow
    {
        private ShipmentTrackingViewModel viewModel;

        /// <summary>
        /// Internal, so other code in the assembly can reach the window's model.
        /// </summary>
        internal ShipmentTrackingViewModel GetViewModel()
        {
            return viewModel;
        }

        private void SetViewModel(ShipmentTrackingViewModel value)
        {
            viewModel = value;
        }

        public IntelligentlogisticList(LoginInfo loginInfo, List<TradeInfo> tradeInfos)
        {
            InitializeComponent();
            // Stored before the DataContext line, so the binding gets the new model rather than
            // null.
            SetViewModel(new ShipmentTrackingViewModel(tradeInfos, loginInfo, this));
            this.DataContext = GetViewModel();
        }
    }
}
