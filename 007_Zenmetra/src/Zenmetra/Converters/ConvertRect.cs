/*
 * Turns a bound percentage into a Rect at the origin that is 60 units high and narrows from 60
 * wide as the percentage grows, for one-way display binding.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Zenmetra.Converters
{
    public class ConvertRect : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            double d;
            if (value != null)
            {
                d = System.Convert.ToDouble(value);
                // Values are clamped before use: negatives become 1 and anything above 100 becomes
                // 100, which keeps the width between 0 and 60.
                if (d < 0)
                    d = 1;

                if (d > 100)
                    d = 100;
            }
            else
            {
                return 0.6;

            }

            // The width is 60 - d * 0.6, so 0 gives 60, 50 gives 30, 100 gives 0 and a clamped
            // negative gives 59.4.
            object rst = new Rect(0, 0, 60 - d * 0.6, 60);
            return rst;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
