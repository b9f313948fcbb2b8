/*
 * Window with no logic of its own: the constructor builds the markup and wires up a view model
 * that receives this window.
 */
namespace Zenmetra
{
    using Zenmetra.Controls;
    using Zenmetra.Models;
    using Zenmetra.ViewModels;

    /// <summary>
    /// Interaction logic for SearchTradeForPDDTradeNo.xaml
    /// </summary>
    public partial class SearchTradeForPDDTradeNo : BaseWindow
    {
        public SearchTradeForPDDTradeNo()
        {
            InitializeComponent();
            ViewModel = new SearchTradeForPDDTradeNoViewModel(this);
            // Set last, so bindings resolve against the new view model.
            DataContext = ViewModel;
        }

        #region ViewModel

        public SearchTradeForPDDTradeNoViewModel ViewModel { get; set; }

        #endregion
    }
}
