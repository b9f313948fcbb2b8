/*
 * Delegate type taking one TradeInfo and an integer type code.
 */
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    public delegate void ClosePrintDlyAndInvoiceV2EventHandler(TradeInfo rows, int type);

}
