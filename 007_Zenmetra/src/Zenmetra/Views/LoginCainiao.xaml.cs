using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Cainiao authorisation: opens or copies the authorisation link, then fetches the session and
    /// stores the shop.
    /// </summary>
    public partial class LoginCainiao : BaseWindow
    {
        public LoginCaiNiaoViewModel ViewModel { get; private set; }

        public LoginCainiao(LoginInfo loginInfo, string shopType)
        {
            InitializeComponent();
            ViewModel = new LoginCaiNiaoViewModel(loginInfo, shopType);
            DataContext = ViewModel;
            ViewModel.Init();
        }
    }
}
