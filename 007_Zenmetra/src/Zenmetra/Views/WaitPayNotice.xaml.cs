/*
 * Notice window that shows the given trades by wrapping them in an OrderListViewModel and binding
 * to it.
 */
using System.Collections.Generic;
using System.Windows;
using Zenmetra.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Orders;
using System.Windows.Controls;
namespace Zenmetra.Views
{
    /// <summary>
    /// Interaction logic for WaitPayNotice.xaml
    /// </summary>
    public partial class WaitPayNotice : BaseWindow
    {
        public WaitPayNotice(List<TradeInfo> tradelist)
        {
            InitializeComponent();
            var tradelIstH = new OrderListViewModel(tradelist);
            // Init runs before the view model becomes the DataContext, so bindings first see it
            // already initialised.
            tradelIstH.Init();
            this.DataContext = tradelIstH;
        }
    }
}
