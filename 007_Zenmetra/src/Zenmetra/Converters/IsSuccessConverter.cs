/*
 * Picks one of two image key strings from a boolean-like value: "ChangeImg" when it converts to
 * true, "AddImg" otherwise.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Zenmetra.Converters
{
    public class IsSuccessConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToBoolean maps null to false and non-zero numbers to true. So null or 0 give
            // "AddImg", and 1 gives "ChangeImg".
            bool success = System.Convert.ToBoolean(value);
            object result;
            if (!success)
            {
               result = "AddImg";
            }
            else
            {

               result = "ChangeImg";
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
