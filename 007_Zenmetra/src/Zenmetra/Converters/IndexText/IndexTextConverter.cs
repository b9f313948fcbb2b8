/*
 * Maps an integer code to a word for one-way bindings. Codes 1 to 5 give fixed words, any other
 * code gets a string from the resource lookup, and converting back throws.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Zenmetra.Converters.IndexText
{
    class IndexTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String word = String.Empty;
            // Convert.ToInt32 accepts boxed numbers and numeric strings, so 4 or "4" gives
            // "FilterExclude". Null becomes 0 and takes the default branch, while a non-numeric
            // string throws FormatException.
            switch (System.Convert.ToInt32(value))
            {
                case 1:
                    word = "FilterAuto";
                    break;
                case 2:
                    word = "FilterAll";
                    break;
                case 3:
                    word = "FilterOnly";
                    break;
                case 4:
                    word = "FilterExclude";
                    break;
                case 5:
                    word = "FilterClip";
                    break;
                default:
                    word = Resources2.ResourceLookup.GetString2(29548);
                    break;
            }
            return word;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
