/*
 * Shows a bound fraction as a whole number times one hundred, using a resource format string, and
 * shows a separate resource text when the value is null.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Zenmetra.Converters
{
    public class ConvertNumber : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                double d = System.Convert.ToDouble(value);
                string fml = Resources2.ResourceLookup.GetString2(29176);
                // Multiplying by 100 and casting to int truncates toward zero, so 0.256 gives 25
                // and -0.019 gives -1.
                return string.Format(fml, (int)(d * 100));
            }
            else
            {
                return Resources2.ResourceLookup.GetString2(29168);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
