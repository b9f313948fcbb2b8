/*
 * Login window code-behind that creates one LoginCloudViewModel, keeps it in a private field and
 * makes it the DataContext, while a handler copies the password box's text into the view model.
 */
namespace Zenmetra.Views
{
    using DevExpress.Xpf.Grid;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using Zenmetra.Utility;
    using Zenmetra.Common.Models;
    using DevExpress.Mvvm;
    using Zenmetra.ViewModels;
    using Zenmetra.Controls;

    public partial class LoginCloud : BaseWindow
    {
        public LoginCloud()
        {
            InitializeComponent();
            SetViewModel(new Zenmetra.ViewModels.LoginCloudViewModel());
            // Reads the field back, so SetViewModel must run first or DataContext would be null.
            DataContext = GetViewModel();
        }

        /// <summary>
        /// A PasswordBox cannot be bound, so its text is handed to the view model here.
        /// </summary>
        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Each change overwrites PassWord with the box's full current text; the cast assumes
            // only a PasswordBox raises this.
            GetViewModel().PassWord = ((PasswordBox)sender).Password;
        }

        private Zenmetra.ViewModels.LoginCloudViewModel viewModel;

        internal Zenmetra.ViewModels.LoginCloudViewModel GetViewModel()
        {
            return this.viewModel;
        }

        private void SetViewModel(Zenmetra.ViewModels.LoginCloudViewModel value)
        {
            this.viewModel = value;
        }
    }
}
