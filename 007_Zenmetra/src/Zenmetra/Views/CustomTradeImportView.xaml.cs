using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// Used by the custom-order import only to report its result (ShowMessage, ShowError); it is
    /// never shown itself.
    /// </summary>
    public partial class CustomTradeImportView : BaseWindow
    {
        public CustomTradeImportView()
        {
            InitializeComponent();
        }

        public void ShowMessage(string message)
        {
            Dialogs.MessageBoxHelper.ShowMessage(message);
        }

        public void ShowError(string message)
        {
            Dialogs.MessageBoxHelper.ShowMessage(message, Resources2.ResourceLookup.GetString2(732), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }
}
