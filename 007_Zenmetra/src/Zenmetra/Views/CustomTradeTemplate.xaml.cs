using System.Windows;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    public partial class CustomTradeTemplate : BaseWindow
    {
        public CustomTradeTemplateViewModel ViewModel { get; set; }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ViewModel must already be assigned when this handler runs.
            ViewModel.Init();
        }
    }
}
