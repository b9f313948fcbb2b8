/*
 * Listener contract notified of left navigation item changes and of shop list changes.
 */
namespace Zenmetra.ViewModels.NavigationEvents
{
    internal interface INavigationListener
    {
        void LeftNavItemChange();
        void ShopListChange();
    }
}
