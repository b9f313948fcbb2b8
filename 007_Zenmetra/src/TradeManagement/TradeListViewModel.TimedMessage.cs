/*
 * Shows text in a progress window owned by the main window and closes it five seconds later
 * without blocking the caller.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Zenmetra.ViewModels;
using Zenmetra.Views;

namespace TradeManagement
{
    internal partial class TradeListViewModel : Zenmetra.ViewModels.ZenmetraViewModel,
        Zenmetra.ViewModels.ButtonCommands.IButtonMenuHandler, Zenmetra.ViewModels.MainWindowEvents.IMainWindowListener,
        Zenmetra.ViewModels.NavigationEvents.INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor,
        ReportExport.IReportExporter
    {
        private void ShowTimedMessage(string txt)
        {
            var win = new ProgressWindow(ProgressType.NoneProgress);
            (win.ViewModel as ProgressWindowViewModel).SetMsg(txt);
            // In WPF, an owned window stays above its owner.
            win.Owner = Application.Current.MainWindow;
            win.Show();
            // Waiting on a separate task lets this method return right after Show.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(1000 * 5);
                win.CloseWin();
            });
        }
    }
}
