/*
 * Turns a bound value into a font weight for one-way bindings. It is bold only when its text
 * equals a string fetched from the resource lookup, and normal otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Zenmetra.Converters
{
    public class ConvertFontWeight : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FontWeight result;
            bool hasValue = value != null;
            // The resource lookup runs on every call with a non-null value. A null value skips it
            // and yields normal weight.
            if (hasValue && (value.ToString()).Equals(Resources2.ResourceLookup.GetString2(29492)))
            {
                result = FontWeights.Bold;
            }
            else
            {
                result = FontWeights.Normal;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
