/*
 * Code-behind for a trade-deletion window: the constructor loads the XAML, creates a fresh
 * DeleteTradesViewModel and makes it the data context, so bindings resolve against it.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using log4net;
using Zenmetra.Common.Models;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using ListBox = System.Windows.Controls.ListBox;
using Zenmetra.ViewModels;
using System.Windows.Controls.Primitives;
using Zenmetra.DAL;
using DevExpress.Xpf.Printing;
using System.Net.Http;
using log4net.Appender;

namespace Zenmetra
{
    /// <summary>
    /// DeleteTrades.xaml 的交互逻辑
    /// </summary>
    public partial class DeleteTrades : BaseWindow
    {
        public DeleteTrades()
        {
            InitializeComponent();
            ViewModel = new DeleteTradesViewModel();
            // Assigning the view model as DataContext lets the XAML bindings resolve against this
            // instance.
            DataContext = ViewModel;
        }

        public DeleteTradesViewModel ViewModel { get; set; } 
    }
}
