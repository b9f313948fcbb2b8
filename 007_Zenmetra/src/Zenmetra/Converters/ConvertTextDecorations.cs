/*
 * Turns a flag into an underline: a value whose string form is exactly "1" gets
 * TextDecorations.Underline, and any other value, including null, gets no decoration.
 */
using System;

using System.Windows.Data;
using System.Windows;
namespace Zenmetra.Converters
{
    //下划线处理
    public class ConvertTextDecorations : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object tds = null;
           // The test uses ToString(), so both int 1 and string "1" match, while " 1", "01" or
           // "true" do not.
           if (value != null && value.ToString().Equals("1"))
                {
                    tds = System.Windows.TextDecorations.Underline;
                }
                else
                {
                    tds = null;
                }
            return tds;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
