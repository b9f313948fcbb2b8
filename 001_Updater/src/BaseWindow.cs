namespace Updater
{
    using System.Windows;

    /// <summary>
    /// Root of the Updater's windows (MainWindow, UpdateDetails); each sets its own style in XAML.
    /// </summary>
    public class BaseWindow : Window
    {
    }
}
