/*
 * Two nested import contexts share one flow: each sends a snapshot of one of the owner's trade
 * lists to TradeBll.Add, shows a message in its progress window, and writes the list count and
 * both result values into a status. It then waits two seconds, sets the import state to 3 and
 * closes the window. The two contexts differ only in which list, status setter and state setter
 * they use.
 */
using System.Linq;
using System.Threading;
using Zenmetra.Models;
using Zenmetra.Views;

namespace Zenmetra.ViewModels
{
	public partial class CustomTradeImportViewModel : ZenmetraViewModel
	{
		private sealed partial class TemplateImportContext
		{
			private sealed partial class TradeNoCapture
			{
				/// <summary>
				/// Usable as a predicate to find the trade whose TradeNo equals the captured
				/// number.
				/// </summary>
				public bool MatchesTradeNo(TradeInfo c)
				{
					return c.TradeNo.Equals(tradeNo);
				}
			}
		}

		private sealed class ImportProgressContext
		{
			public ProgressWindow waitWin;

			public CustomTradeImportViewModel Owner;

			public void RunImport()
			{
				var result = TradeBll.Add(Owner.TradeList.ToList());
				waitWin.ViewModel.SetMsg(global::Resources2.ResourceLookup.GetString2(338232));
				Owner.SetStatus(string.Format(global::Resources2.ResourceLookup.GetString2(338250),
					Owner.TradeList.Count,
					result.Item1,
					result.Item2));
				// Blocks the current thread for two seconds before the state changes and the
				// window closes.
				Thread.Sleep(2000);
				Owner.UpdateImportState(3);
				waitWin.CloseWin();
			}
		}

		private sealed class ImportContext
		{
			public ProgressWindow waitWin;

			public CustomTradeImportViewModel Owner;

			public void RunTListImport()
			{
				var result = TradeBll.Add(Owner.TradeTList.ToList());
				waitWin.ViewModel.SetMsg(global::Resources2.ResourceLookup.GetString2(338232));
				Owner.SetStatusT(string.Format(global::Resources2.ResourceLookup.GetString2(338250),
					Owner.TradeTList.Count,
					result.Item1,
					result.Item2));
				Thread.Sleep(2000);
				Owner.SetImportState(3);
				waitWin.CloseWin();
			}
		}
	}
}
