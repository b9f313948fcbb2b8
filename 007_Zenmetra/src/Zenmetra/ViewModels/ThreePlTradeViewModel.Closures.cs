using System;
using System.Collections.Generic;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // The compiler-generated closures whose declarations the other pieces of this class lost,
    // written after their twins in PrintDlyAndInvoiceViewModel and TradeListViewModel.
    public partial class ThreePlTradeViewModel
    {
        private sealed class SelectionState
        {
            public ThreePlTradeViewModel owner;
            public List<TradeInfo> tradeList;
        }

        private sealed class BillNoFilter
        {
            public string itemDlyBillNo;

            public bool MatchesItemBillNo(TradeInfo stritem)
            {
                return stritem.DlyBillNo == itemDlyBillNo;
            }
        }

        private sealed class PrintPreviewRunner
        {
            public Zenmetra.Controller.PrintController.CNPrintEventArgs PrintEventArgs;

            public void RunPrintPreview()
            {
                try
                {
                    string previewUrl = PrintEventArgs.PrintResponse.PreviewURL;
                    // A null or empty preview URL gets a message instead of a launch attempt.
                    if (!string.IsNullOrEmpty(previewUrl))
                    {
                        global::App.ProcessLauncher.ShellLauncher.TryStartProcess(previewUrl);
                    }
                    else
                    {
                        Dialogs.MessageBoxHelper.ShowMessage(Resources2.ResourceLookup.GetString2(335806));
                    }
                }
                catch (Exception ex)
                {
                    Dialogs.MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }
    }
}
