/*
 * Converts a Visibility into a bool and a bool back into a Visibility. The round trip is not
 * symmetric: Collapsed becomes false, which converts back to Hidden.
 */
using System;
using System.Windows.Data;
using System.Windows;
using Zenmetra.BLL;
using Zenmetra.Models;

namespace Zenmetra.Converters
{
   public class ConvertToVisiblity : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible gives true. Both Hidden and Collapsed give false.
            Visibility visibility = (Visibility)value;
            return visibility == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visibility;
            object ret;
            // Unboxing requires a boxed bool. Null or another type throws.
            visibility = (bool)value;
            if (visibility)
            {
                ret = Visibility.Visible;
            }
            else
            {
                // A false value always maps to Hidden and never to Collapsed.
                ret = Visibility.Hidden;
            }

            return ret;
        }

        public ConvertToVisiblity()
        { }
    }
}
