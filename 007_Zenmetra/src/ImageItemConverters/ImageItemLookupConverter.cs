/*
 * Maps a raw bound value to the matching ImageComboBoxItem in a collection passed as the converter
 * parameter, and maps a selected item back to its value through ItemSourceFactory.
 */
using System;

using System.Windows.Data;
using Zenmetra.ViewModels;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Windows;
using ComboBoxSources;
namespace ImageItemConverters
{
    /// <summary>
    /// 图片下拉项查找转换类
    /// </summary>
    class ImageItemLookupConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ObservableCollection<ImageComboBoxItem> items = null;
            // If the parameter is not that collection type, items is null and is passed to
            // FindItemByValue as null.
            items = parameter as ObservableCollection<ImageComboBoxItem>;
            ImageComboBoxItem item = ItemSourceFactory.FindItemByValue<object>(items, value);
            // With no matching item, the original value is returned instead of null.
            return item == null ? value : item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not an ImageComboBoxItem reaches ReadNonEmptyItemValue as null.
            return ItemSourceFactory.ReadNonEmptyItemValue(value as ImageComboBoxItem);
        }
    }
}
