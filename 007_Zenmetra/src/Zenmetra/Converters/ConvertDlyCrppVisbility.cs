/*
 * Shows an element only for UserDlyFormsInfo items whose MdType is 1 or 3, and collapses it for
 * any other type or any other kind of value; the conversion is one-way.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows;

namespace Zenmetra.Converters
{
    public class ConvertDlyCrppVisbility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {

            object rst = Visibility.Collapsed;
            // The type test also rejects null, because null is not an instance of the model, so a
            // missing item yields Collapsed rather than an exception.
            if (!(value is Zenmetra.Models.UserDlyFormsInfo))
                return Visibility.Collapsed; ;

            var mode = value as Zenmetra.Models.UserDlyFormsInfo;
            // Any other MdType, such as 2, leaves rst at its Collapsed starting value.
            if (mode.MdType == 1)
                rst = Visibility.Visible;

            if (mode.MdType == 3)
                rst = Visibility.Visible;

            return rst;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
