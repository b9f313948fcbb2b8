using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra
{
    /// <summary>
    /// LoginMatrix485.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMatrix485 : BaseWindow
    {
        internal LoginMatrix485ViewModel ViewModel
        {
            get; private set;
        }

        public LoginMatrix485()
        {
            InitializeComponent();
            this.ViewModel = new LoginMatrix485ViewModel();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            this.DataContext = this.ViewModel;
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its text is handed to the view model here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ViewModel.PassWord = ((PasswordBox)sender).Password;
        }
	}
}
