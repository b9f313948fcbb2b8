/*
 * Converts a bool into a text value for a binding: false yields the fixed string
 * "InvoiceDataTabItem" and true yields an empty string. The reverse direction does not produce a
 * bool; it turns a bool into Visibility.Visible or Visibility.Hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zenmetra.Converters
{
    public class ConvertInvoiceToVisiblity : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visibility;
            object ret;
            // Unboxing requires a boxed bool, so null or a value of any other type throws here.
            visibility = (bool)value;
            // The test is negated, so the name comes back only for false: false gives
            // "InvoiceDataTabItem", true gives "".
            if (!visibility)
            {
                ret = "InvoiceDataTabItem";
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
                // Hidden rather than Collapsed, so an element given false still keeps its space in
                // the layout.
                ret = Visibility.Hidden;
            }

            return ret;
        }

        public ConvertInvoiceToVisiblity()
        { }
    }
}
