/*
 * Passes the bound value's text to the carrier cache lookup and shows the company name it finds;
 * the binding is one-way, so ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Zenmetra.Converters
{
    public class ConvertDlyCodeToName : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {

            string trr = value.ToString();
            // The lookup result is returned unchanged as the displayed value.
            object rst = global::Logistics.Carriers.CarrierCache.FindCorpName(trr);
            return rst;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
