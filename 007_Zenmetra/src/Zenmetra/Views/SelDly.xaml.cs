/*
 * Window that creates a SelDlyViewModel, sets it as DataContext, then initializes it with the
 * window and three integers. Binding of the forms waits for the Loaded event.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Helper;
using Zenmetra.ViewModels;
using Zenmetra.BLL;

namespace Zenmetra.Views
{
    /// <summary>
    /// SelDly.xaml 的交互逻辑
    /// </summary>
    public partial class SelDly : BaseWindow
    {
        public SelDly(int num, int undefinedNum, int type)
        {
            InitializeComponent();
            ViewModel = new SelDlyViewModel();
            DataContext = ViewModel;
            ViewModel.Init(this, num, undefinedNum, type);
            Loaded += _win_Loaded;
        }
        public SelDlyViewModel ViewModel {get;set;}
        private void _win_Loaded(object sender, RoutedEventArgs e)
        {
            // BindDlyForms runs on Loaded rather than in the constructor, after Init has already
            // run.
            ViewModel.BindDlyForms(this);
        }
    }
}
