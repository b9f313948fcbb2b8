/*
 * Listener contract with a single method for the main-window-shown event.
 */
namespace Zenmetra.ViewModels.MainWindowEvents
{
    internal interface IMainWindowListener
    {
        void OnMainWinShown();
    }
}
