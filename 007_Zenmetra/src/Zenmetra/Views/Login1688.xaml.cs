using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// 1688 shop authorisation: opens or copies the authorisation link, then fetches the seller
    /// session and stores the shop.
    /// </summary>
    public partial class Login1688 : BaseWindow
    {
        public Login1688ViewModel ViewModel { get; private set; }

        public Login1688(LoginInfo loginInfo, string shopType)
        {
            InitializeComponent();
            ViewModel = new Login1688ViewModel(loginInfo, shopType);
            DataContext = ViewModel;
            ViewModel.Init();
        }
    }
}
