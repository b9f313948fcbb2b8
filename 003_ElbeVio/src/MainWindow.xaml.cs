/*
 * Hosts the main window and binds it to a new MainWindowViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using ElbeVio.ViewModels;
using ElbeVio.Controller;
using ElbeVio.Services;
using ElbeVio.Helpers;

namespace ElbeVio
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            var viewModel = new MainWindowViewModel();
            this.DataContext = viewModel;
            ViewModel = viewModel;
            // Init runs after the view model is set as DataContext, so the window's bindings
            // already point at it while it initialises.
            viewModel.Init();
            
        }
        MainWindowViewModel ViewModel { get; set; }
    }
}
