/*
 * Code-behind for a filter window for the list named by a ListIdent; the constructor builds a
 * ListFilterViewModel from that value, makes it the data context, then initialises it.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
namespace Zenmetra.Views
{
    /// <summary>
    /// ListFilter.xaml 的交互逻辑
    /// </summary>
    public partial class ListFilter : BaseWindow
    {
        public ListFilterViewModel ViewModel { get; set; }
        public ListFilter(ListIdent listIdent)
        {
            InitializeComponent();
            ViewModel = new ListFilterViewModel(listIdent);
            DataContext = ViewModel;
            // Init follows the DataContext assignment, so the controls are already bound when it
            // runs.
            ViewModel.Init();
        }
    }
}
