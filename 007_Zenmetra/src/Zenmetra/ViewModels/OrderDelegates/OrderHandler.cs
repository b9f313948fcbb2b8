using ShopSessions;

namespace Zenmetra.ViewModels.OrderDelegates
{
    /// <summary>
    /// Internal delegate taking a single ShopLoginEventArgs.
    /// </summary>
    internal delegate void OrderHandler(ShopLoginEventArgs e);
}
