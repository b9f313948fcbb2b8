using ShopSessionStartup;

namespace Zenmetra.ViewModels.OrderDelegates
{
    /// <summary>
    /// Internal delegate taking a single ShopSessionInitializer.
    /// </summary>
    internal delegate void OrderHandler(ShopSessionInitializer e);
}
