namespace Zenmetra.ViewModels
{
    /// <summary>
    /// ECShop channel login. Its window and AuthClient use only what the generic matrix login
    /// offers (its auth-link flow and LoginInfo), so it is that view model under the ECShop name.
    /// </summary>
    public class LoginMatrixEcshopViewModel : LoginMatrixViewModel
    {
        // The platform code is the one AuthClient dispatches to this window.
        public LoginMatrixEcshopViewModel() : base(Resources2.ResourceLookup.GetString2(152838), null)
        {
        }
    }
}
