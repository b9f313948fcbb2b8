// Stands for WPF's PresentationCore, for the tests under Mono only (Mono has no WPF): the base of the
// windows and controls, the click handler's argument type, and Visibility, which view models hold in
// fields. Built into the test output only; on Windows the real assembly loads from the GAC first.
using System.Reflection;
using System.Windows.Threading;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class UIElement : DispatcherObject
    {
        public bool Focus() { return true; }
        protected virtual void OnKeyDown(Input.KeyEventArgs e) { }
        protected virtual void OnMouseLeftButtonDown(Input.MouseButtonEventArgs e) { }
        protected virtual void OnMouseMove(Input.MouseEventArgs e) { }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum Visibility { Visible, Hidden, Collapsed }
}

namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Interop
{
    public class HwndSource
    {
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public class KeyEventArgs : RoutedEventArgs
    {
    }
}
