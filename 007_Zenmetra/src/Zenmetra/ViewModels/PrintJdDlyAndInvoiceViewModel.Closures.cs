using System;

namespace Zenmetra.ViewModels
{
    // The lambda bodies that these compiler-generated closures lost; each is the code this class
    // holds for the same job (WebSender_PrintDocumentStatusHandle, SetSendKDText, ReadyToPrint).
    public partial class PrintJdDlyAndInvoiceViewModel
    {
        private sealed partial class DocumentStatusClosure
        {
            public void ProcessDocumentStatus()
            {
                Owner.WebSender_PrintDocumentStatusHandle(Owner, Args);
            }
        }

        private sealed partial class SendKdTextContext
        {
            public void InvokeSendKdText()
            {
                Owner.SetSendKDText(text);
            }
        }

        private sealed partial class PrintQueueContext
        {
            public void PrintTradeAndRecord()
            {
                try
                {
                    string itemDlyBillNo = BatchContext.Owner.GetDzmdDlyBillNo(tradeInfo);
                    // Orders that already have a waybill number are not printed again; they are
                    // reported through the print event handler.
                    if (!string.IsNullOrEmpty(itemDlyBillNo))
                    {
                        Zenmetra.Controller.PrintController.CNPrintEventArgs de = new Zenmetra.Controller.PrintController.CNPrintEventArgs();
                        Zenmetra.Controller.PrintController.PrintResponse pr = new Zenmetra.Controller.PrintController.PrintResponse();
                        pr.requestID = tradeInfo.TradeNo;
                        pr.cmd = Constant.Strings.NotFountSendMyDlyNo;
                        pr.Status = itemDlyBillNo;
                        de.PrintResponse = pr;
                        BatchContext.Owner.printResults.TryAdd(tradeInfo.TradeNo, itemDlyBillNo);
                        BatchContext.Owner.OnPrintEvent(de.PrintResponse.cmd, de);
                    }
                    else
                    {
                        BatchContext.Owner.printSocket.Print(tradeInfo, BatchContext.Template, false, BatchContext.userDlyForms, false);
                        if (!BatchContext.Owner.tradesByKey.ContainsKey(tradeInfo.TradeNo))
                        {
                            BatchContext.Owner.tradesByKey.TryAdd(tradeInfo.TradeNo, tradeInfo);
                            BatchContext.count++;
                        }
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorFormat(Constant.Strings.ErrorInPrint, ex);
                }
            }
        }
    }
}
