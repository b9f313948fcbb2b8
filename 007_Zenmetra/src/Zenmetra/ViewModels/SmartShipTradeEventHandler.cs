/*
 * Public callback taking one TradeInfo; a delegate type with a matching signature elsewhere won't
 * convert to it implicitly.
 */
using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    public delegate void SmartShipTradeEventHandler(TradeInfo trade);
}
