/*
 * Turns a bound value into a font style for one-way bindings: italic when its text is exactly
 * "ItemTitle", normal otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace Zenmetra.Converters
{
    public class ConvertFontStyle : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            FontStyle result;
            bool is_null = value != null;
            // The null test comes first, so ToString is never called on null. The comparison is
            // ordinal and case-sensitive, so "itemtitle" stays normal.
            if (is_null && (value.ToString()).Equals("ItemTitle"))
            {
                result = FontStyles.Italic;
            }
            else
            {
                result = FontStyles.Normal;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
