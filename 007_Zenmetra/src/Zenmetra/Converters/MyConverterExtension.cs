/*
 * A markup extension that is also its own converter. XAML uses it inline, ProvideValue hands back
 * one shared instance, and Convert colours an integer value green or red.
 */
using System;
using System.Windows.Markup;
using System.Windows.Data;

namespace Zenmetra.Converters
{
    public class MyConverterExtension : MarkupExtension, IValueConverter
    {
        private static MyConverterExtension converter;

        public MyConverterExtension() { }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The instance is created lazily and kept in a static field, so every XAML usage
            // shares it.
            if (converter == null) converter = new MyConverterExtension();
            return converter;
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object brush = null;
            if (value != null)
            {
                // The value must be a boxed int. 0, 1 or any negative number gives green, 2 and
                // above give red, and null gives no brush.
                bool stockStatus = (int)value <= 1;
                if (stockStatus)
                    brush = System.Windows.Media.Brushes.Green;
                else
                    brush = System.Windows.Media.Brushes.Red;
            }
            return brush;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
