using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // One-line wrappers that the other pieces of this class use.
    partial class PrintDlyAndInvoiceViewModel
    {
        internal static void ReportTradeStatus(TradeInfo tradeInfo)
        {
            PrintLoopState state = new PrintLoopState();
            state.tradeInfo = tradeInfo;
            state.ReportTradeStatus();
        }
    }
}
