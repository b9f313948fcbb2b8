/*
 * Window that builds its view model from a file path at construction but defers the model's Init
 * until the window has loaded.
 */
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    public partial class CustomTradeTemplate : BaseWindow
    {
        public CustomTradeTemplateViewModel ViewModel { get; set; }

        public CustomTradeTemplate(string filePath)
        {
            InitializeComponent();
            ViewModel = new CustomTradeTemplateViewModel(filePath);
            DataContext = ViewModel;
            // Init waits for Loaded rather than running in the constructor.
            Loaded += Window_Loaded;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.Init();
        }
    }
}
