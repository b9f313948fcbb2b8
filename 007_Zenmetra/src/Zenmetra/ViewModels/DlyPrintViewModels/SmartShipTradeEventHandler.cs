using Zenmetra.Models;

namespace Zenmetra.ViewModels.DlyPrintViewModels
{
    /// <summary>
    /// Same signature as Zenmetra.ViewModels.SmartShipTradeEventHandler, but it is a separate type.
    /// </summary>
    public delegate void SmartShipTradeEventHandler(TradeInfo trade);
}
