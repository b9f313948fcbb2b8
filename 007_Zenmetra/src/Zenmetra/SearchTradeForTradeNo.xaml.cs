/*
 * Code-behind for a trade-number search window that builds a SearchTradeForTradeNoViewModel,
 * handing it this window, and exposes it both through the public ViewModel property and as the
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Controls;
using DevExpress.Xpf.Grid;

namespace Zenmetra
{
    /// <summary>
    /// SearchTradeForTradeNo.xaml 的交互逻辑
    /// </summary>
    public partial class SearchTradeForTradeNo : BaseWindow
    {
        public SearchTradeForTradeNoViewModel ViewModel { get; set; }

        public SearchTradeForTradeNo()
        {
            InitializeComponent();
            ViewModel = new SearchTradeForTradeNoViewModel(this);
            DataContext = ViewModel;
        }
    }
}
