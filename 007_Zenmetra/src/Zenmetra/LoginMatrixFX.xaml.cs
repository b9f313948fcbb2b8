/*
 * Code-behind for a login window. The constructor creates a LoginMatrixFXViewModel and makes it
 * the DataContext, so the XAML bindings resolve against it. The password-changed handler copies
 * the box's current text into the view model's PassWord property on every change.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Models;
using Zenmetra.Controls;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using Zenmetra.Views;

namespace Zenmetra
{
    /// <summary>
    /// LoginMatrixFX.xaml 的交互逻辑
    /// </summary>
    public partial class LoginMatrixFX : BaseWindow
    {
        private LoginMatrixFXViewModel viewModel;

        internal LoginMatrixFXViewModel GetViewModel()
        {
            return viewModel;
        }

        private void SetViewModel(LoginMatrixFXViewModel value)
        {
            viewModel = value;
        }

        public LoginMatrixFX()
        {
            InitializeComponent();
            // The view model must exist before DataContext is assigned, or the bindings would
            // resolve against a null field.
            SetViewModel(new LoginMatrixFXViewModel());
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
