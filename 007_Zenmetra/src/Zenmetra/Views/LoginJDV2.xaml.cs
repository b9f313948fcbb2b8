/*
 * Shop authorization window whose constructor keeps the login info and shop type, builds a
 * ShopAuthorizationViewModel from them, sets its title, binds it as the data context and then
 * calls GenerateAuthUrl.
 */
using JdAuthorization;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// LoginJDV2.xaml 的交互逻辑
    /// </summary>
    public partial class LoginJDV2 : BaseWindow
    {
        internal ShopAuthorizationViewModel ViewModel
        {
            get; private set;
        }

        private LoginInfo ShopInfo;
        private string shopType;

        public LoginJDV2(LoginInfo loginInfo, string shopType)
        {
            InitializeComponent();
            this.ShopInfo = loginInfo;
            this.shopType = shopType;
            this.ViewModel = new ShopAuthorizationViewModel(this.ShopInfo) { ShopType = shopType };
            // If loginInfo is null, the null-conditional leaves the parentheses in the title empty
            // instead of throwing.
            this.ViewModel.Title = string.Format("登录{0}({1})", ShopTypeInfo.ShopType2Cn(this.shopType), this.ShopInfo?.ShopIdent);
            this.DataContext = this.ViewModel;
            this.ViewModel.GenerateAuthUrl();
        }
    }
}
