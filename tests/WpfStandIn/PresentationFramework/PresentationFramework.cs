// Stands for WPF's PresentationFramework, for the tests under Mono only (Mono has no WPF): the
// window (with the dialog result a view model sets), the combo box and text box it names, and a message box that writes its text to the console and
// answers OK, or No to a yes/no question (the tests decline to reopen the program). Built into the test
// output only.
using System.Collections;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public class Window : Controls.ContentControl
    {
        public void Close() { }
        public void Show() { }
        public bool? ShowDialog() { return DialogResult; }
        public bool? DialogResult { get; set; }
    }

    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }
    public enum MessageBoxImage { None = 0, Error = 16, Question = 32, Warning = 48, Information = 64 }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) { return Show(messageBoxText, "", MessageBoxButton.OK, MessageBoxImage.None); }
        public static MessageBoxResult Show(string messageBoxText, string caption) { return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None); }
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

    public class ContentControl : Control
    {
    }

    public class ItemsControl : Control
    {
        public ItemCollection Items { get; } = new ItemCollection();
    }

    public class TextBox : UIElement
    {
        public string Text { get; set; } = "";
        public int SelectionStart { get; set; }
    }

    public class ComboBox : Primitives.Selector
    {
    }

    public class TreeView : ItemsControl
    {
    }

    public class TextBlock : FrameworkElement
    {
    }

    public abstract class Panel : FrameworkElement
    {
    }

    public class WrapPanel : Panel
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Selector : ItemsControl
    {
        public object SelectedItem { get; set; }
        public int SelectedIndex { get { return Items.IndexOf(SelectedItem); } set { SelectedItem = value < 0 ? null : Items[value]; } }
    }

    public abstract class MultiSelector : Selector
    {
    }
}
