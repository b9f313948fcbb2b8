/*
 * Login window whose view model receives the login details and shop type, is bound as data
 * context, then initialised.
 */
namespace Zenmetra.Views
{
    using Zenmetra.Controls;
    using Zenmetra.Models;
    using Zenmetra.ViewModels;

    public partial class LoginPDDV2 : BaseWindow
    {
        #region ViewModel

        /// <summary>
        /// Private setter: only the constructor assigns it.
        /// </summary>
        public LoginPDDV2ViewModel ViewModel { get; private set; }

        public LoginPDDV2(LoginInfo loginInfo, string shopType)
        {
            InitializeComponent();
            ViewModel = new LoginPDDV2ViewModel(loginInfo, shopType);
            DataContext = ViewModel;
            ViewModel.Init();
        }

        #endregion
    }
}
