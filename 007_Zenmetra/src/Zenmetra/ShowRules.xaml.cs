/*
 * Rules window whose ShowRulesViewModel is given the gcRules grid, initialized, bound as
 * DataContext, told when the window loads, and asked to save columns on close.
 */
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using DevExpress.Xpf.Grid;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Zenmetra
{
    public partial class ShowRules : BaseWindow
    {
        public ShowRules()
        {
            InitializeComponent();         
            ViewModel = new ShowRulesViewModel();
            ViewModel.GcRules = this.gcRules;
            ViewModel.Init();
            this.DataContext = ViewModel;
            this.Loaded +=new RoutedEventHandler((c, d)=> ViewModel.Loaded(this));
        }        

        public ShowRulesViewModel ViewModel { get; set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Columns are saved before base.OnClosing runs, so they are saved even if a Closing
            // handler then cancels the close.
            ViewModel.SaveColumns();
            base.OnClosing(e);
        }
    }
}
