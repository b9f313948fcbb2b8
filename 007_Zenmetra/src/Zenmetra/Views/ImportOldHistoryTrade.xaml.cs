/*
 * Code-behind for the old trade history import window; the constructor loads the XAML and hands
 * the window itself to a new TradeImportViewModel, which becomes the data context.
 */
using System.Windows;
using System.Windows.Controls;
using Zenmetra.Controls;
using Zenmetra.Common.Models;
using System.Windows.Threading;
using Zenmetra.BLL;
using Zenmetra.ViewModels;
using ViewModelBase = DevExpress.Mvvm.ViewModelBase;
namespace Zenmetra.Views
{
    /// <summary>
    /// ImportOldHistoryTrade.xaml 的交互逻辑
    /// </summary>
    public partial class ImportOldHistoryTrade : BaseWindow
    {
        public ImportOldHistoryTrade()
        {
            InitializeComponent();
            // Built after InitializeComponent, so the named controls already exist when the view
            // model receives the window.
            DataContext = new TradeImport.TradeImportViewModel(this);
        }

    }
}
