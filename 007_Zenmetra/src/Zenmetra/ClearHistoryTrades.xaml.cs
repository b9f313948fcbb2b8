/*
 * Code-behind for a window that creates its view model, calls Init on it, and then sets it as the
 * DataContext, so the XAML bindings resolve against that object.
 */
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.Common.Models;
using Zenmetra.BLL;


namespace Zenmetra
{
    /// <summary>
    /// ClearHistoryTrades.xaml 的交互逻辑
    /// </summary>
    public partial class ClearHistoryTrades : Zenmetra.Controls.BaseWindow
    {
        public ClearHistoryTrades()
        {
            InitializeComponent();

            var viewModel = new ClearHistoryTradesViewModel();
            // Init runs before the DataContext is assigned, so the bindings first see an already
            // initialized view model.
            viewModel.Init();
            this.DataContext = viewModel;
        }
    }
}
