/*
 * Code-behind for a window that lists Taobao authorization logins. It builds a TaobaoAuthViewModel
 * from the login info and binds it. It syncs the logs once the window has loaded, and shows rows
 * flagged as local in bold red.
 */
#pragma warning disable CS1591

namespace Zenmetra.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Zenmetra.Common.Models;
    using TaobaoAuthSync;
    
    
    /// <summary>
    /// AuthLog
    /// </summary>
    public partial class AuthLog : Zenmetra.Controls.BaseWindow {

        private TaobaoAuthViewModel vm;

        public AuthLog(Zenmetra.ViewModels.LoginInfo loginInfo) {
            InitializeComponent();
            vm = new TaobaoAuthViewModel(loginInfo);
            DataContext = vm;
        }

        /// <summary>
        /// The sync is deferred to the Loaded event, so it runs after the constructor has set the
        /// data context.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            vm.SyncAuthLogs();
        }

        /// <summary>
        /// Rows whose item is not a TaobaoAuthLogin, such as a placeholder row, are left unstyled.
        /// </summary>
        private void gridProducts_LoadingRow(object sender, DataGridRowEventArgs e) {
            var row = e.Row.DataContext as TaobaoAuthLogin;
            if (row == null) return;
            var isLocal = row.IsLocal;
            if (!isLocal) return;
            e.Row.Foreground = Brushes.Red;
            e.Row.FontWeight = FontWeights.Bold;
        }
    }
}

#pragma warning restore CS1591
