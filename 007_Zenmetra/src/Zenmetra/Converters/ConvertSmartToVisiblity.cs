/*
 * Converts a bool into a text value for a binding: true yields the fixed string
 * "CloudOperationTabItem" and false yields an empty string. The reverse direction turns a bool
 * into Visibility.Visible or Visibility.Hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zenmetra.Converters
{
    public class ConvertSmartToVisiblity : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visibility;
            object ret;
            // Unboxing requires a boxed bool, so null or any other type throws.
            visibility = (bool)value;
            // The polarity is the opposite of the invoice converter: true gives
            // "CloudOperationTabItem", false gives "".
            if (visibility)
            {
                ret = "CloudOperationTabItem";
            }
            else
            {
                ret = "";
            }

            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visibility;
            object ret;
            visibility = (bool)value;
            if (visibility)
            {
                ret = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the element's layout space, unlike Collapsed.
                ret = Visibility.Hidden;
            }

            return ret;
        }

        public ConvertSmartToVisiblity()
        { }
    }
}
