/*
 * Login window built like the authorization window beside it, but it uses a publicly exposed
 * LoginTaoBaoV2ViewModel and finishes construction with Init.
 */
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// LoginTaoBaoV2.xaml 的交互逻辑
    /// </summary>
    public partial class LoginTaoBaoV2 : BaseWindow
    {
        public LoginTaoBaoV2ViewModel ViewModel
        {
            get; private set;
        }
        private LoginInfo ShopInfo;
        private string shopType;

        public LoginTaoBaoV2(LoginInfo loginInfo, string shopType)
        {
            InitializeComponent();
            this.ShopInfo = loginInfo;
            this.shopType = shopType;
            this.ViewModel = new LoginTaoBaoV2ViewModel(this.ShopInfo) { ShopType = shopType };
            this.ViewModel.Title = string.Format("登录{0}({1})", ShopTypeInfo.ShopType2Cn(this.shopType), this.ShopInfo?.ShopIdent);
            this.DataContext = this.ViewModel;
            // Init runs last, after Title and DataContext are set, so the view model is already
            // bound to this window when it starts.
            this.ViewModel.Init();
        }
    }
}
