// Stands for WPF's PresentationCore, for the BackupDb tests under Mono only (Mono has no WPF): the base
// of the window and its controls, and the click handler's argument type. Built into the test output only.
using System.Reflection;
using System.Windows.Threading;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class UIElement : DispatcherObject
    {
        public bool Focus() { return true; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
