/*
 * Turns a zero-based int row index into a one-based number for display; a negative index or a
 * non-int value yields -1.
 */
using System;

using System.Windows.Data;
using System.Windows;
namespace Zenmetra.Converters
{
    public class GridControlRowIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //处理绑定
            //获取行索引
            int idx;
            if (value is int)
            {
                idx = (int)value;
                // The body returns on its first pass, so this loop acts as an if: 0 gives 1, 4
                // gives 5, and -2 skips to -1.
                for (; idx >= 0; )
                {
                    return idx + 1;
                }
                return -1;
            }
            return -1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
