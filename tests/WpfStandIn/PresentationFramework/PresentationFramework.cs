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

    public class Application
    {
        // The views' generated InitializeComponent loads their XAML through this; nothing is loaded here.
        public static void LoadComponent(object component, Uri resourceLocator) { }
    }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Pixel) { }
        public GridLength(double value, GridUnitType type) { Value = value; GridUnitType = type; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute { get { return GridUnitType == GridUnitType.Pixel; } }
    }

    public class FrameworkTemplate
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
        public void Show() { }
        public bool? ShowDialog() { return DialogResult; }
        public Window Owner { get; set; }
        public WindowStartupLocation WindowStartupLocation { get; set; }
        public void Close() { }
        public bool? DialogResult { get; set; }
        public Media.ImageSource Icon { get; set; }
    }

    public enum WindowStartupLocation { Manual, CenterScreen, CenterOwner }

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
    public class ItemCollection : Data.CollectionView
    {
    }

    public class Control : FrameworkElement
    {
        protected virtual void OnMouseDoubleClick(Input.MouseButtonEventArgs e) { }
    }

    public class ContentControl : Control
    {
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

    public class ComboBox : Primitives.Selector
    {
    }

    public class ListBox : Primitives.Selector
    {
    }

    public class ListView : ListBox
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

    public class MultiSelector : Selector
    {
        public IList SelectedItems { get; } = new ArrayList();
        protected bool CanSelectMultipleItems { get; set; }
    }

    public class Selector : ItemsControl
    {
        public object SelectedItem { get; set; }
        public int SelectedIndex { get { return Items.IndexOf(SelectedItem); } set { SelectedItem = value < 0 ? null : Items[value]; } }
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
