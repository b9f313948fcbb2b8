/*
 * Reads a size from the bound value's text, then passes it with a factor of 96 to the unit
 * converter and returns the integer result, for one-way display binding.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Zenmetra.Converters
{
    public class ConvertDlySize : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {

            string temp = value.ToString().Trim();
            // Surrounding spaces are trimmed before parsing, and the cast drops the fraction, so "
            // 12.7 " reaches ScaleToInt as 12.
            double trr = Double.Parse(temp);
            object rst = Units.UnitConverter.ScaleToInt(96f, (int)trr);
            return rst;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
