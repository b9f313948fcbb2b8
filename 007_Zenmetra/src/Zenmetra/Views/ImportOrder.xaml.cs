/*
 * Code-behind for the order import window: the constructor creates an ImportOrderViewModel, makes
 * it the data context and then initialises it, while the closing handler keeps the window open as
 * long as the view model reports it is still processing.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.ViewModels;
using Dialogs;
using ViewModelBase = DevExpress.Mvvm.ViewModelBase;
namespace Zenmetra.Views
{
    /// <summary>
    /// ImportOrder.xaml 的交互逻辑
    /// </summary>
    public partial class ImportOrder : BaseWindow
    {
        public ImportOrderViewModel ViewModel { get; set; }
        public ImportOrder()
        {
            InitializeComponent();
            ViewModel = new ImportOrderViewModel();
            DataContext = ViewModel;
            // Init runs after DataContext is assigned, so the controls are already bound when it
            // runs.
            ViewModel.Init();
        }
        private void _win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (ViewModel.IsProcessing)
            {
                // Setting Cancel keeps the window open and a warning asks the user to wait; the
                // processing itself is left running.
                e.Cancel = true;
                MessageBoxHelper.ShowMessage("正在处理中，请稍后再关闭该窗体", "", MessageBoxButton.OK, MessageBoxImage.Exclamation); 
            }
        }
    }
}
