using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// YouLiang account login: user name and password, checked by LoginYLViewModel.
    /// </summary>
    public partial class LoginYL : BaseWindow
    {
        private LoginYLViewModel viewModel;

        internal LoginYLViewModel GetViewModel()
        {
            return viewModel;
        }

        public LoginYL()
        {
            InitializeComponent();
            viewModel = new LoginYLViewModel();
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
