using System.Collections.Generic;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace Zenmetra.Views
{
    /// <summary>
    /// InvoiceTrades
    /// </summary>
    public partial class InvoiceTrades : Zenmetra.Controls.BaseWindow
    {
        public InvoiceTradesViewModel InvoiceTradesViewModel;

        public InvoiceTrades(List<TradeInfo> trades, LoginInfo loginInfo)
        {
            // Must run first to create the XAML elements.
            InitializeComponent();
            InvoiceTradesViewModel = new InvoiceTradesViewModel(trades, loginInfo);
            // The view model's result loop polls only while this window lives.
            Closed += InvoiceTradesViewModel.StopResultLoop;
            // Assigned last, so the window's bindings see the fully built view model.
            this.DataContext = InvoiceTradesViewModel;
        }
    }
}
