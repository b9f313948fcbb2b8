namespace Zenmetra.ViewModels
{
    /// <summary>
    /// A value/text pair of a picture drop-down, with the path of its picture.
    /// </summary>
    public class ImageComboBoxItem : ValueTextItem
    {
        private string _itemImage;

        public string ItemImage
        {
            get { return _itemImage; }
            set { if (_itemImage != value) { _itemImage = value; RaisePropertyChanged("ItemImage"); } }
        }

        public ImageComboBoxItem(string itemText, object itemValue, string itemImage)
            : base(itemValue, itemText)
        {
            ItemImage = itemImage;
        }
    }
}
