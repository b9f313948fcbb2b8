// Stands for WPF's PresentationFramework, for the tests under Mono only (Mono has no WPF): the
// window (with the dialog result a view model sets), the combo box and text box it names, and a message box that writes its text to the console and
// answers OK, or No to a yes/no question (the tests decline to reopen the program); the element and
// control bases, pages, tree views, toggle buttons and the multi-selector the grid stand-in derives
// from (items follow ItemsSource; nothing is drawn), a LoadComponent that loads nothing, and the layout
// types the main window's named controls hold (declarations), and a save dialog that accepts the suggested
// file name. Built into the test output only.
using System.Collections;
using System.Reflection;
using System.Windows.Threading;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class FrameworkElement : UIElement
    {
        public string Name { get; set; } = "";
        protected internal static readonly DependencyProperty DefaultStyleKeyProperty = DependencyProperty.Register("DefaultStyleKey", typeof(object), typeof(FrameworkElement));

        public object DataContext { get; set; }
        public object Tag { get; set; }
        public virtual void BeginInit() { }
        public virtual void EndInit() { }
        public event RoutedEventHandler Loaded;
        public double Height { get; set; }
        public double Width { get; set; }
    }

    [Flags]
    public enum FrameworkPropertyMetadataOptions { None = 0, BindsTwoWayByDefault = 256 }

    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata() { }
        public FrameworkPropertyMetadata(object defaultValue) : base(defaultValue) { }
        public FrameworkPropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) : base(defaultValue, propertyChangedCallback) { }
        public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags) : base(defaultValue) { }
        public FrameworkPropertyMetadata(object defaultValue, FrameworkPropertyMetadataOptions flags, PropertyChangedCallback propertyChangedCallback) : base(defaultValue, propertyChangedCallback) { }
    }

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; }
        public T NewValue { get; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class Application : DispatcherObject
    {
        // The one application of the program: made on the thread whose dispatcher it keeps, with the
        // main window the code reads.
        public Application() { Current = this; }
        public static Application Current { get; private set; }
        public Window MainWindow { get; set; }

        // The views' generated InitializeComponent loads their XAML through this; nothing is loaded here.
        public static void LoadComponent(object component, Uri resourceLocator) { }
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public struct Thickness
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute { get { return GridUnitType == GridUnitType.Pixel; } }
    }

    public abstract class FrameworkTemplate : DispatcherObject
    {
    }

    public class DataTemplate : FrameworkTemplate
    {
    }

    public class FrameworkContentElement : ContentElement
    {
        public object DataContext { get; set; }
        public object Tag { get; set; }
    }

    public class Window : Controls.ContentControl
    {
        // Nothing is drawn: a window shown goes on at once, and a dialog gives the result its code has set
        // (none when nothing has). A test may stand for the user: Answer is handed each dialog as it is shown.
        public static Action<object> Answer;
        public void Show() { }
        public bool? ShowDialog() { Answer?.Invoke(this); return DialogResult; }
        public Window Owner { get; set; }
        public WindowStartupLocation WindowStartupLocation { get; set; }
        public void Close() { }
        public bool? DialogResult { get; set; }
        public SizeToContent SizeToContent { get; set; }
        public WindowStyle WindowStyle { get; set; }
        public bool ShowInTaskbar { get; set; }
        public Media.ImageSource Icon { get; set; }
        protected virtual void OnClosed(EventArgs e) { }
        public event EventHandler Closed { add { } remove { } }
        public event EventHandler SourceInitialized { add { } remove { } }
    }

    public enum WindowStartupLocation { Manual, CenterScreen, CenterOwner }

    public enum WindowStyle { None, SingleBorderWindow, ThreeDBorderWindow, ToolWindow }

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
    public class ItemCollection : Data.CollectionView
    {
    }

    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }

    public class Control : FrameworkElement
    {
        protected virtual void OnMouseDoubleClick(Input.MouseButtonEventArgs e) { }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class Page : FrameworkElement
    {
    }

    public class ItemsControl : Control
    {
        IEnumerable itemsSource;

        public ItemCollection Items { get; } = new ItemCollection();

        // The items are those of the source when it is set.
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set { itemsSource = value; Items.Clear(); if (value != null) foreach (object item in value) Items.Add(item); }
        }
    }

    public class TreeView : ItemsControl
    {
        public object SelectedItem { get; set; }
        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
        public int SelectionStart { get; set; }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class ComboBox : Primitives.Selector
    {
    }

    public class DatePicker : Control
    {
        public DateTime? SelectedDate { get; set; }
    }

    public class ListBox : Primitives.Selector
    {
        public IList SelectedItems { get; } = new ArrayList();
    }

    public class ListView : ListBox
    {
    }

    public class UserControl : ContentControl
    {
    }

    public class TabControl : Primitives.Selector
    {
    }

    public class HeaderedContentControl : ContentControl
    {
    }

    public class TabItem : HeaderedContentControl
    {
    }

    public class Button : Primitives.ButtonBase
    {
    }

    public class CheckBox : Primitives.ToggleButton
    {
    }

    public abstract class Panel : FrameworkElement
    {
    }

    public class WrapPanel : Panel
    {
    }

    public class Grid : Panel
    {
    }

    public class Image : FrameworkElement
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}

namespace System.Windows.Data
{
    public class CollectionView : ArrayList
    {
        public virtual void Refresh() { }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
    }

    public class ToggleButton : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;
    }

    public class Popup : FrameworkElement
    {
    }

    public abstract class MultiSelector : Selector
    {
        public IList SelectedItems { get; } = new ArrayList();
        protected bool CanSelectMultipleItems { get; set; }
    }

    public class Selector : ItemsControl
    {
        public object SelectedItem { get; set; }
        public event SelectionChangedEventHandler SelectionChanged;
        public int SelectedIndex { get { return Items.IndexOf(SelectedItem); } set { SelectedItem = value < 0 ? null : Items[value]; } }
    }
}

namespace Microsoft.Win32
{
    public abstract class CommonDialog
    {
        // The dialog answers as if the user accepted the file name the program suggests. A test may stand
        // for the user: Answer is handed each dialog as it is shown (to pick a file, set its FileName).
        public static System.Action<object> Answer;
        public bool? ShowDialog() { Answer?.Invoke(this); return true; }
    }

    public abstract class FileDialog : CommonDialog
    {
        public string FileName { get; set; } = "";
        public string Filter { get; set; }
        public string Title { get; set; }
        public bool ValidateNames { get; set; }
        public string InitialDirectory { get; set; }
        public int FilterIndex { get; set; }
        public bool RestoreDirectory { get; set; }
    }

    public sealed class SaveFileDialog : FileDialog
    {
    }

    public sealed class OpenFileDialog : FileDialog
    {
        public bool Multiselect { get; set; }
    }
}

namespace System.Windows.Documents
{
    public class TextElement : FrameworkContentElement
    {
    }

    public class Inline : TextElement
    {
    }

    public class Span : Inline
    {
    }

    public class Hyperlink : Span
    {
    }
}
