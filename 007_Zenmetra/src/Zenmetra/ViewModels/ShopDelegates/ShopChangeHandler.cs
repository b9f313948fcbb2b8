using ShopSessionVariants;

namespace Zenmetra.ViewModels.ShopDelegates
{
    /// <summary>
    /// Internal delegate taking a single ShopSessionHelper.
    /// </summary>
    internal delegate void ShopChangeHandler(ShopSessionHelper e);
}
