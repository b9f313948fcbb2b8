/*
 * Turns an order status number into one of two fixed text keys. Zero gives "OrderStatus0", every
 * other integer gives "OrderStatus1", and null gives "未知".
 */
using System;
using System.Windows.Data;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;

namespace Zenmetra.Converters
{
    public class ConverterStatus : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int status;
            object str;
            if (value != null)
            {
                // System.Convert.ToInt32 also accepts strings and other numeric types. A value it
                // cannot convert throws.
                status = System.Convert.ToInt32(value);
                // Only exactly 0 selects the first key. For example, 0 gives "OrderStatus0", while
                // 5 or -1 gives "OrderStatus1".
                if (status == 0)
                {
                    str = "OrderStatus0";
                }
                else
                {
                    str = "OrderStatus1";
                }
            }
            else
            {
                str = "未知";
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only. Converting back throws NotSupportedException.
            throw new NotSupportedException();
        }

        public ConverterStatus()
        {
        }
    }
}
