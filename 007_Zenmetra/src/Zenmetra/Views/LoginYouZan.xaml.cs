using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Youzan shop authorisation: opens or copies the authorisation link, then fetches the seller
    /// session and stores the shop.
    /// </summary>
    public partial class LoginYouZan : BaseWindow
    {
        public LoginYouZanViewModel ViewModel { get; private set; }

        public LoginYouZan(LoginInfo loginInfo, string shopType)
        {
            InitializeComponent();
            ViewModel = new LoginYouZanViewModel(loginInfo, shopType);
            DataContext = ViewModel;
            ViewModel.Init();
        }
    }
}
