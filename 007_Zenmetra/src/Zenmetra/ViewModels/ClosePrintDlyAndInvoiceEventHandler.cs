/*
 * Delegate type taking a list of TradeInfo rows and an integer type code.
 */
using System.Collections.Generic;
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    public delegate void ClosePrintDlyAndInvoiceEventHandler(List<TradeInfo> rows, int type);

}
