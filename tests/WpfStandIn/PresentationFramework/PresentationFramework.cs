// Stands for WPF's PresentationFramework, for the tests under Mono only (Mono has no WPF): the
// window (with the dialog result a view model sets), the combo box and text box it names, and a message box that writes its text to the console and
// answers OK, or No to a yes/no question (the tests decline to reopen the program); the control, selector
// and layout types that the DevExpress stand-in's grid and the main window's named controls derive from or
// hold (declarations). Built into the test output only.
using System.Collections;
using System.Reflection;
using System.Windows.Threading;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public object DataContext { get; set; }
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public class FrameworkContentElement : ContentElement
    {
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public struct Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public struct GridLength
    {
        public bool IsAbsolute { get; }
        public double Value { get; }
    }

    public abstract class FrameworkTemplate : DispatcherObject
    {
    }

    public class DataTemplate : FrameworkTemplate
    {
    }

    public class Window : Controls.Control
    {
        public void Close() { }
        public bool? DialogResult { get; set; }
        public WindowStartupLocation WindowStartupLocation { get; set; }
        // A window can't be shown here: a test that reaches one fails there.
        public void Show() { throw new NotSupportedException("no WPF window under Mono"); }
        public bool? ShowDialog() { throw new NotSupportedException("no WPF window under Mono"); }
        protected virtual void OnClosed(EventArgs e) { }
        public event EventHandler Closed { add { } remove { } }
    }

    public enum WindowStartupLocation { Manual, CenterScreen, CenterOwner }

    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }
    public enum MessageBoxImage { None = 0, Error = 16, Question = 32, Warning = 48, Information = 64 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) { return Show(messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None); }
        public static MessageBoxResult Show(string messageBoxText, string caption) { return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None); }
        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) { return Show(messageBoxText, caption, button, icon); }
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.WriteLine(messageBoxText);
            return button == MessageBoxButton.YesNo ? MessageBoxResult.No : MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Controls
{
    public class ItemCollection : ArrayList
    {
    }

    public class Control : FrameworkElement
    {
        protected virtual void OnMouseDoubleClick(Input.MouseButtonEventArgs e) { }
    }

    public class ItemsControl : Control
    {
        public ItemCollection Items { get; } = new ItemCollection();
        public IEnumerable ItemsSource { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public int SelectionStart { get; set; }
    }

    public class ComboBox : Primitives.Selector
    {
    }

    public class ListBox : Primitives.Selector
    {
    }

    public class ListView : ListBox
    {
    }

    public class Page : FrameworkElement
    {
    }

    public class TreeView : ItemsControl
    {
    }

    public abstract class Panel : FrameworkElement
    {
    }

    public class WrapPanel : Panel
    {
    }

    public class ContentControl : Control
    {
    }

    public class Button : Primitives.ButtonBase
    {
    }

    public class CheckBox : Primitives.ToggleButton
    {
    }

    public class Image : FrameworkElement
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}

namespace System.Windows.Controls.Primitives
{
    public class Selector : ItemsControl
    {
        public object SelectedItem { get; set; }
        public int SelectedIndex { get { return Items.IndexOf(SelectedItem); } set { SelectedItem = value < 0 ? null : Items[value]; } }
        public event SelectionChangedEventHandler SelectionChanged;
    }

    public abstract class ButtonBase : ContentControl
    {
    }

    public class ToggleButton : ButtonBase
    {
    }

    public class Popup : FrameworkElement
    {
    }

    public abstract class MultiSelector : Selector
    {
        protected bool CanSelectMultipleItems { get; set; }
        public IList SelectedItems { get; } = new ArrayList();
    }
}
