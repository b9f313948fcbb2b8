using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // The closure fields that the other pieces of this class use.
    partial class PrintDlyAndInvoiceViewModelV2
    {
        private sealed partial class PrintTradeJob
        {
            public BatchPrintState BatchState;
            public TradeInfo tradeInfo;

            public void ReportStatus() => PrintDlyAndInvoiceViewModel.ReportTradeStatus(tradeInfo);
        }
    }
}
