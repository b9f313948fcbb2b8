/*
 * Turns a number into one of three fixed text keys. The value 0 gives "MultiSelectedAll", 1 gives
 * "MultiSelectedPart", and any other integer gives "MultiSelectedNone". A null value gives "未知".
 */
using System;
using System.Windows.Data;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;

namespace Zenmetra.Converters
{
    public class ConverterRule : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int selected;
            object str;
            if (value != null)
            {
                // System.Convert.ToInt32 accepts any convertible value. For example, the string
                // "1" and a long 1 both select "MultiSelectedPart". A value that cannot be
                // converted throws.
                selected = System.Convert.ToInt32(value);
                switch (selected)
                {
                    case 0:
                        str = "MultiSelectedAll";
                        break;
                    case 1:
                        str = "MultiSelectedPart";
                        break;
                    // Every other integer maps here, including negatives and anything 2 or above.
                    default:
                        str = "MultiSelectedNone";
                        break;
                }

            }
            else
            {
                // Null yields "未知" instead of one of the three keys.
                str = "未知";
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding a value back is not supported and throws.
            throw new NotSupportedException();
        }

        public ConverterRule()
        {
        }
    }
}
