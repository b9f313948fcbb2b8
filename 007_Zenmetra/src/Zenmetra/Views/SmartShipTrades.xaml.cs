/*
 * Code-behind that creates a SmartShipTradesViewModel from the given trades, the regenerate flag
 * and the tradeDetail control, then binds the window to it.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Zenmetra.Utility;
using Zenmetra.ViewModels.DlyPrintViewModels;

namespace Zenmetra.Views
{
	public partial class SmartShipTrades : BaseWindow
	{
		public SmartShipTradesViewModel SmartShipTradesViewModel;
		public SmartShipTrades(List<TradeInfo> trades, bool isReGenerateOld)
		{
			this.InitializeComponent();
			// InitializeComponent must run first so that tradeDetail exists when it is passed.
			this.SmartShipTradesViewModel = new SmartShipTradesViewModel(trades, isReGenerateOld, this.tradeDetail);
			this.DataContext = this.SmartShipTradesViewModel;
		}
	}
}
