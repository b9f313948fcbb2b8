/*
 * Deletes every trade in the view model's trade list with one business-layer call, then removes
 * each trade from the owner's list and reports success or failure in a message box; a second
 * nested class only declares fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Zenmetra.Models;
using Zenmetra.Views;
using Dialogs;

namespace Zenmetra.ViewModels {
	public partial class ThreePlTradeViewModel : ZenmetraViewModel {

		private sealed partial class ProcessScope {
			public void DeleteSelectedTrades() {
				int[] ids = new int[ViewModel.tradeList.Count];
				for (int i = 0; i < ViewModel.tradeList.Count; i++) {
					ids[i] = ViewModel.tradeList[i].TradeId;
				}
				// If the delete fails, nothing is removed from the owner's list and an error box
				// is shown instead.
				if (!bllTrade.Delete(ids)) {
					// The wait message is cleared only when processCount is over 100.
					if (processCount > 100) {
						MainWindow.GetViewModel().SetWaitMessage("");
					}
					MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), Resources2.ResourceLookup.GetString2(335870), Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				foreach (TradeInfo trade in ViewModel.tradeList) {
					ViewModel.owner.TradeList.Remove(trade);
					// This command runs once for each removed trade, not once overall.
					ViewModel.owner.SelectedTradeChangedCommand.Execute(null);
				}
				if (processCount > 100) {
					MainWindow.GetViewModel().SetWaitMessage("");
				}
				MessageBoxHelper.ShowMessage(MainWindow.GetInstance(), Resources2.ResourceLookup.GetString2(335848), Resources2.ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		private sealed partial class PrintJobContext {
			public List<TradeInfo> selectedItems;
			public string msg;
			public ProgressWindow waitWin;
			public ThreePlTradeViewModel ViewModel;
			private static Func<TradeInfo, string> billNoSelector;
		}
	}
}
