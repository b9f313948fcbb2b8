using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// JX channel login: user name and password, checked by LoginMatrixJxViewModel.
    /// </summary>
    public partial class LoginMatrixJx : BaseWindow
    {
        private LoginMatrixJxViewModel viewModel;

        internal LoginMatrixJxViewModel GetViewModel()
        {
            return viewModel;
        }

        public LoginMatrixJx()
        {
            InitializeComponent();
            viewModel = new LoginMatrixJxViewModel();
            DataContext = viewModel;
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its text is handed to the view model here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            viewModel.PassWord = ((PasswordBox)sender).Password;
        }
    }
}
