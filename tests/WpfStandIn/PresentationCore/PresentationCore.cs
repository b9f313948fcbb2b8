// Stands for WPF's PresentationCore, for the tests under Mono only (Mono has no WPF): the base of the
// windows and controls, the click handler's argument type, and Visibility, which view models hold in
// fields; the input and drag event types, ImageSource, HwndSource and the input events that view models and windows name or override (declarations). Built into the test output only; on Windows the real assembly loads from the GAC first.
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
        public static readonly RoutedEvent PreviewKeyDownEvent = new RoutedEvent();

        public bool Focus() { return true; }
        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo) { }
        public event DragEventHandler Drop;
        public event Input.MouseButtonEventHandler PreviewMouseRightButtonDown;
        public event Input.KeyEventHandler KeyUp;
        protected virtual void OnKeyDown(Input.KeyEventArgs e) { }
        protected virtual void OnMouseLeftButtonDown(Input.MouseButtonEventArgs e) { }
        protected virtual void OnMouseMove(Input.MouseEventArgs e) { }
    }

    public sealed class RoutedEvent
    {
    }

    public class DragEventArgs : RoutedEventArgs
    {
    }

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public class ContentElement : DependencyObject
    {
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}

namespace System.Windows.Input
{
    public class InputEventArgs : RoutedEventArgs
    {
    }

    public class KeyboardEventArgs : InputEventArgs
    {
    }

    public class KeyEventArgs : KeyboardEventArgs
    {
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public class MouseEventArgs : InputEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
}

namespace System.Windows
{

    public enum Visibility { Visible, Hidden, Collapsed }

    public enum SizeToContent { Manual, Width, Height, WidthAndHeight }
}

namespace System.Windows.Media
{
    public abstract class ImageSource : DependencyObject
    {
    }

    public class ImageSourceConverter : System.ComponentModel.TypeConverter
    {
        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) { return null; }
    }
}

namespace System.Windows.Interop
{
    public class HwndSource
    {
    }
}
