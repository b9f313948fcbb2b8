using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Common;
using Zenmetra.Controls;

namespace Zenmetra
{
    /// <summary>
    /// 在线登录界面
    /// </summary>
    public partial class LoginMatrixWHD : BaseWindow
    {
        private LoginWHDViewModel viewModel;

        /// <summary>
        /// Internal, so only this assembly can read the view model; returns null until
        /// SetLoginViewModel runs.
        /// </summary>
        internal LoginWHDViewModel GetLoginViewModel()
        {
            return viewModel;
        }

        /// <summary>
        /// Private, so only this class can replace the view model.
        /// </summary>
        private void SetLoginViewModel(LoginWHDViewModel value)
        {
            viewModel = value;
        }
    }
}
