using System.Collections.ObjectModel;
using System.Windows;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// Shows the custom fields the hot-print designer is about to place; confirming returns true
    /// from ShowDialog, cancelling false.
    /// </summary>
    public partial class SelectShipFieldTemplate : Zenmetra.Controls.BaseWindow
    {
        public SelectShipFieldTemplate(ObservableCollection<TextBlockField> fields)
        {
            this.InitializeComponent();
            FieldList.ItemsSource = fields;
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
