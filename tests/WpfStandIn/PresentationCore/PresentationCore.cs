// Stands for WPF's PresentationCore, for the tests under Mono only (Mono has no WPF): the base of the
// windows and controls, the click handler's argument type, and Visibility, which view models hold in
// fields. Built into the test output only; on Windows the real assembly loads from the GAC first.
using System.Reflection;
using System.Windows.Threading;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class Visual : DependencyObject
    {
    }

    public class UIElement : Visual
    {
        public bool Focus() { return true; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum Visibility { Visible, Hidden, Collapsed }
}
