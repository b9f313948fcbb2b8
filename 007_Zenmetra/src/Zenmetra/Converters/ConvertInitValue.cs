/*
 * Appends a fixed resource string to the bound value for display; the conversion is one-way.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Zenmetra.Converters
{
    public class ConvertInitValue : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {

            // Adding an object to a string treats null as empty, so null shows only the suffix,
            // while 5 shows "5" followed by the suffix.
            object rtn = value + Resources2.ResourceLookup.GetString2(29162);
            return rtn;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
