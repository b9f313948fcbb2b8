using System;
using Zenmetra.Controller.PrintController;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // The compiler-generated closures whose declarations the other pieces of this class lost;
    // their bodies are the methods this class holds for them, or those of their twins in
    // PrintDlyAndInvoiceViewModel.
    public partial class PrintDlyAndInvoiceViewModelV2
    {
        private sealed class ErrorHandlerState
        {
            public ErrorEventArgs Args;
            public PrintDlyAndInvoiceViewModelV2 ViewModel;

            public void HandleError()
            {
                ViewModel.HandleError(Args);
            }
        }

        private sealed class DocumentStatusHandler
        {
            public DocumentStatusEventArgs Args;
            public PrintDlyAndInvoiceViewModelV2 ViewModel;

            public void HandleStatus()
            {
                ViewModel.HandleStatus(Args);
            }
        }

        private sealed class PrintEventState
        {
            public CNPrintEventArgs PrintEventArgs;
            public PrintDlyAndInvoiceViewModelV2 ViewModel;

            public void RunPrintWorkflow()
            {
                ViewModel.HandlerPrintEvent(PrintEventArgs);
            }
        }

        private sealed class SendKdTextState
        {
            public object text;
            public PrintDlyAndInvoiceViewModelV2 ViewModel;

            public void ApplyText()
            {
                ViewModel.SetSendKDText(text);
            }
        }

        private sealed class BatchPrintState
        {
            public UserDlyFormsInfo userDlyForms;
            public PrintDlyAndInvoiceViewModelV2 ViewModel;
            public KDPrintTemplate Template;
            public int count;
        }

        private sealed partial class PrintContext
        {
            private sealed class AddressFilter
            {
                public PrintContext ContextObject;
                public string TradeNoValue;

                public bool MatchesTradeNo(string address)
                {
                    return PrintDlyAndInvoiceViewModelV2.MatchesTradeNo(TradeNoValue, address);
                }
            }

            private sealed class PrintMessageBuilder
            {
                public PrintContext ParentFactory;
                public TradeInfo TradeInfo;

                public void BuildMessages()
                {
                    ParentFactory.ViewModel.BuildMessages(TradeInfo);
                }
            }
        }
    }
}
