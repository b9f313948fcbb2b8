/*
 * Code-behind for a login window that builds an AuthCodeLoginViewModel from the login details and
 * shop type, binds it as the data context and asks it for an authorization code at once.
 */
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Views;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// LoginMgjView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMgjView : BaseWindow
    {
        #region 构造
        private AuthCodeLoginViewModel viewModel;

        public LoginMgjView(LoginInfo loginInfo, string shopType)
        {
            InitializeComponent();
            SetViewModel(new AuthCodeLoginViewModel(loginInfo) { ShopType = shopType });
            DataContext = viewModel;
            // The code request starts during construction, before the window is shown.
            viewModel.RequestAuthCode();
        }

        internal AuthCodeLoginViewModel GetViewModel()
        {
            return viewModel;
        }

        private void SetViewModel(AuthCodeLoginViewModel value)
        {
            viewModel = value;
        }
        #endregion

    }
}
