/*
 * Code-behind for a login window that builds a ShopAuthViewModel from the login details and shop
 * type, binds it as the data context and requests an authorization code right away.
 */
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Views;
using Zenmetra.ViewModels;
using ShopAuth.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// LoginZhe800V2.xaml 的交互逻辑
    /// </summary>
    public partial class LoginZhe800V2 : BaseWindow
    {
        #region 构造
        private ShopAuthViewModel viewModel;

        public LoginZhe800V2(LoginInfo loginInfo, string shopType)
        {
            InitializeComponent();
            // The object initializer sets ShopType before RequestAuthCode runs, so the request
            // sees the shop type.
            SetViewModel(new ShopAuthViewModel(loginInfo) { ShopType = shopType });
            DataContext = viewModel;
            viewModel.RequestAuthCode();
        }

        internal ShopAuthViewModel GetViewModel()
        {
            return viewModel;
        }

        private void SetViewModel(ShopAuthViewModel value)
        {
            viewModel = value;
        }
        #endregion
    }
}
