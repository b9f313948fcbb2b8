using System;
using System.Collections.Generic;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // The compiler-generated closures whose declarations the other pieces of this class lost;
    // their bodies are the methods this class holds under the same names.
    public partial class JDPrintDlyAndInvoiceViewModel
    {
        private sealed class SendKDWorker
        {
            public TradeInfo row;
            public JDPrintDlyAndInvoiceViewModel Owner;

            public void ProcessTrade()
            {
                Owner.ProcessTrade(row);
            }
        }

        private sealed class SendErrorHandler
        {
            public SendKDWorker Step;
            public Exception Error2;

            public void HandleSendFailure()
            {
                Step.Owner.HandleSendFailure(Error2);
            }
        }

        private sealed class PrintContext
        {
            public string key;
            public List<TradeInfo> tmp;
            public ShopInfo shopInfo;
        }

        private sealed class BillReportStep
        {
            public PrintContext Group;
            public JDPrintDlyAndInvoiceViewModel OwnerViewModel;
            public KeyValuePair<string, List<TradeInfo>> templist;

            public void OpenBillReport()
            {
                OwnerViewModel.OpenBillReport(templist);
            }
        }
    }
}
