/*
 * Window code-behind that builds its XAML content, then gives the window a new
 * WaybillQuery.WaybillQueryViewModel as its DataContext, so the XAML bindings resolve against that
 * view model.
 */
namespace Zenmetra.Views
{
    using DevExpress.Xpf.Grid;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using Zenmetra.Utility;
    using Zenmetra.Common.Models;
    using DevExpress.Mvvm;
    using Zenmetra.ViewModels;
    using Zenmetra.Controls;

    public partial class DzmdSearch : BaseWindow
    {
        public DzmdSearch()
        {
            InitializeComponent();
            DataContext = new WaybillQuery.WaybillQueryViewModel();
        }
    }
}
