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

        public LoginMatrixWHD()
        {
            InitializeComponent();
            SetLoginViewModel(new LoginWHDViewModel());
            DataContext = viewModel;
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its text is handed to the view model here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            viewModel.PassWord = ((PasswordBox)sender).Password;
        }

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
