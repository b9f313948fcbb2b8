/*
 * Pairs an object value with display text for data binding, raising PropertyChanged through
 * BindableBase whenever either property gets a new value.
 */
using DevExpress.Mvvm;

namespace Zenmetra.ViewModels
{
    public class ValueTextItem : BindableBase
    {
        private string _itemText;

        public string ItemText
        {
            get { return _itemText; }
            set { if (_itemText != value) { _itemText = value; RaisePropertyChanged("ItemText"); } }
        }

        private object _itemValue;

        public object ItemValue
        {
            get { return _itemValue; }
            // On object, != compares references, so a boxed number equal to the current one but a
            // new instance still counts as a change and raises the event.
            set { if (_itemValue != value) { _itemValue = value; RaisePropertyChanged("ItemValue"); } }
        }

        public ValueTextItem()
        { 
        
        }

        public ValueTextItem(object itemValue, string itemText)
        {
            ItemValue = itemValue;
            ItemText = itemText;
        }
    }
}
