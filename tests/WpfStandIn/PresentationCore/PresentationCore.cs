// Stands for WPF's PresentationCore, for the tests under Mono only (Mono has no WPF): the base of the
// windows and controls, the click handler's argument type, and Visibility, which view models hold in
// fields; ContentElement, ImageSource, HwndSource and the input events that windows
// hold or override (declarations). Built into the test output only; on Windows the real assembly loads from the GAC first.
using System.Reflection;
using System.Windows.Threading;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class UIElement : DependencyObject
    {
        public bool Focus() { return true; }
        protected virtual void OnKeyDown(Input.KeyEventArgs e) { }
        protected virtual void OnMouseLeftButtonDown(Input.MouseButtonEventArgs e) { }
        protected virtual void OnMouseMove(Input.MouseEventArgs e) { }
    }

    public class ContentElement : DependencyObject
    {
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public enum Visibility { Visible, Hidden, Collapsed }
}

namespace System.Windows.Media
{
    public abstract class ImageSource : DependencyObject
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
    public class InputEventArgs : RoutedEventArgs
    {
    }

    public class KeyEventArgs : InputEventArgs
    {
    }

    public class MouseEventArgs : InputEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }
}
