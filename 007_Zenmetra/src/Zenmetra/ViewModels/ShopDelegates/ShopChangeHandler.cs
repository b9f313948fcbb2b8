using ShopSessions;

namespace Zenmetra.ViewModels.ShopDelegates
{
    /// <summary>
    /// Internal delegate taking a single ShopLoginEventArgs.
    /// </summary>
    internal delegate void ShopChangeHandler(ShopLoginEventArgs e);
}
