/*
 * Edit window for one trade: after building its XAML content, it wraps the passed trade in a view
 * model, binds that as data context, then has it load order details.
 */
namespace Zenmetra.Views
{
    using System.Windows;
    using Zenmetra.Controls;
    using Zenmetra.ViewModels;
    
    
    /// <summary>
    /// EditTrade
    /// </summary>
    public partial class EditTrade : Zenmetra.Controls.BaseWindow, System.Windows.Markup.IComponentConnector
    {
        internal global::App.Orders.TradeFieldAccessors ViewModel { get; set; }

        public EditTrade(Zenmetra.Models.TradeInfo trade)
        {
            InitializeComponent();
            ViewModel = new global::App.Orders.TradeFieldAccessors(trade);
            DataContext = ViewModel;
            ViewModel.LoadOrderDetails();
        }
    }
}
