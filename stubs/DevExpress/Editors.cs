// Stand-in for DevExpress's WPF editors (DevExpress.Xpf.Editors): each editor is the nearest WPF control,
// with DevExpress's edit value and change events where the project uses them.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using DevExpress.XtraEditors.DXErrorProvider;

namespace DevExpress.Xpf.Editors
{
    public interface IBaseEdit
    {
        bool IsReadOnly { get; set; }
    }

    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object oldValue, object newValue) { OldValue = oldValue; NewValue = newValue; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);

    // The text editors' edit value is their text.
    public abstract class TextEditBase : TextBox, IBaseEdit
    {
        string oldText = string.Empty;
        public event EditValueChangedEventHandler EditValueChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            var old = oldText;
            oldText = Text;
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(old, Text));
        }
    }

    public class TextEdit : TextEditBase
    {
    }

    public class ButtonEdit : TextEdit
    {
    }

    public class PasswordBoxEdit : TextEditBase
    {
    }

    public class SpinEdit : TextEdit
    {
        public decimal Value
        {
            get { decimal value; return decimal.TryParse(Text, out value) ? value : 0m; }
            set { Text = value.ToString(); }
        }
    }

    public class DateEdit : DatePicker
    {
    }

    public class CheckEdit : CheckBox
    {
    }

    // The combo box's edit value is its selected item.
    public class ComboBoxEdit : ComboBox, IBaseEdit
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register("EditValue", typeof(object), typeof(ComboBoxEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ComboBoxEdit)d).OnEditValueChanged(e.OldValue, e.NewValue)));
        public static readonly RoutedEvent SelectedIndexChangedEvent = EventManager.RegisterRoutedEvent("SelectedIndexChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComboBoxEdit));

        public object EditValue { get { return GetValue(EditValueProperty); } set { SetValue(EditValueProperty, value); } }
        public bool IsTextEditable { get { return IsEditable; } set { IsEditable = value; } }
        public event EditValueChangedEventHandler EditValueChanged;
        public event RoutedEventHandler SelectedIndexChanged { add { AddHandler(SelectedIndexChangedEvent, value); } remove { RemoveHandler(SelectedIndexChangedEvent, value); } }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            EditValue = SelectedItem;
            RaiseEvent(new RoutedEventArgs(SelectedIndexChangedEvent, this));
        }

        void OnEditValueChanged(object oldValue, object newValue)
        {
            SelectedItem = newValue;
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(oldValue, newValue));
        }
    }

    public class FontEdit : ComboBoxEdit
    {
    }

    // Items added through the DevExpress collection are shown by the list box.
    public class ListItemCollection : CollectionBase
    {
        readonly ItemCollection target;
        public ListItemCollection(ItemCollection target) { this.target = target; }
        public object this[int index] { get { return List[index]; } }
        public int Add(object item) { return List.Add(item); }
        public bool Contains(object item) { return List.Contains(item); }
        public void Remove(object item) { List.Remove(item); }
        protected override void OnInsertComplete(int index, object value) { target.Insert(index, value); }
        protected override void OnRemoveComplete(int index, object value) { target.RemoveAt(index); }
        protected override void OnClearComplete() { target.Clear(); }
    }

    public class ListBoxEdit : ListBox
    {
        public ListBoxEdit() { Items = new ListItemCollection(base.Items); }
        public new ListItemCollection Items { get; private set; }
        public bool ShowBorder { get; set; } = true;
    }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public abstract class BaseEditSettings : DependencyObject
    {
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public Thickness Margin { get; set; }
    }

    public class TextEditSettings : BaseEditSettings
    {
        public bool IsTextEditable { get; set; } = true;
        public TextWrapping TextWrapping { get; set; }
    }

    public class DateEditSettings : BaseEditSettings
    {
        public string DisplayFormat { get; set; }
    }
}

namespace DevExpress.Xpf.Editors.Validation
{
    public class BaseValidationError
    {
        public ErrorType ErrorType { get; set; }
    }
}
