/*
 * Maps a bound value to Visible when it converts to true and Collapsed otherwise, one way only.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;

namespace Zenmetra.Converters
{
    public class VipVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
        object parameter, CultureInfo culture)
        {
            // A null value converts to false and so collapses. A string must parse as a Boolean,
            // otherwise this throws.
            var visible = System.Convert.ToBoolean(value);
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType,
        object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
