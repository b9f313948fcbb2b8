/*
 * Window that creates its own view model, passing itself in, and binds to it; it refuses to close
 * while the model reports an import in progress, and warns the user instead.
 */
using System.ComponentModel;
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    public partial class CustomTradeImport : BaseWindow
    {
        public CustomTradeImportViewModel ViewModel { get; set; }

        public CustomTradeImport()
        {
            InitializeComponent();
            ViewModel = new CustomTradeImportViewModel(this);
            // Bindings in the XAML resolve against this view model.
            DataContext = ViewModel;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (ViewModel.IsImporting)
            {
                Dialogs.MessageBoxHelper.ShowMessage(
                    Resources2.ResourceLookup.GetString2(252128),
                    Resources2.ResourceLookup.GetString2(110746),
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                // Cancelling keeps the window open until IsImporting becomes false.
                e.Cancel = true;
            }
        }
    }
}
