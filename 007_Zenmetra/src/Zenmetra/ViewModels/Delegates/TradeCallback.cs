/*
 * Internal callback type that takes one ShopLoginEventArgs and returns nothing.
 */
using ShopSessions;

namespace Zenmetra.ViewModels.Delegates
{
    internal delegate void TradeCallback(ShopLoginEventArgs e);
}
