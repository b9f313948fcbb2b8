using System.Windows;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.BLL;
using Zenmetra.Views;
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

        /// <summary>
        /// Stays null until SetViewModel is called; only this window can set it, as the setter is
        /// private.
        /// </summary>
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
