namespace Zenmetra.ViewModels
{
    /// <summary>
    /// ECShop channel login. Its window and AuthClient use only what the generic matrix login
    /// offers (its auth-link flow and LoginInfo), so it is that view model under the ECShop name.
    /// </summary>
    public class LoginMatrixEcshopViewModel : LoginMatrixViewModel
    {
    }
}
