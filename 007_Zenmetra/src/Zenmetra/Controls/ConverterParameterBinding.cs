/*
 * Lets a converter parameter come from a binding: the markup extension combines Value and
 * ConverterParameter into a MultiBinding whose adapter calls the single-value Converter with the
 * second bound value as its parameter. The adapter keeps the last parameter and last result so
 * ConvertBack can reuse them.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows.Markup;

namespace Zenmetra.Controls
{
    public class ConverterParameterBinding : MarkupExtension
    {
        public Binding Value { get; set; }
        public IValueConverter Converter { get; set; }
        public Binding ConverterParameter { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            MultiBinding b = new MultiBinding();
            // The order fixes the indexes the adapter reads: the value at 0 and the parameter at
            // 1.
            b.Bindings.Add(Value);
            b.Bindings.Add(ConverterParameter);

            var a = new ConverterParameterBindingAdapter();
            a.Converter = Converter;            
            b.Converter = a;
            return b.ProvideValue(serviceProvider);
        }
    }

    public class ConverterParameterBindingAdapter : System.Windows.Data.IMultiValueConverter
    {
        private object parameter;
        private object instance;
        public IValueConverter Converter { get; set; }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter,
        System.Globalization.CultureInfo culture)
        {
            if (Converter != null)
            {
                if (values.Length > 1)
                {
                    // Without a second value, the previous parameter is kept, which is null at
                    // first.
                    this.parameter = values[1];
                }
                instance = Converter.Convert(values[0], targetType, this.parameter, culture);
                return instance;
            }
            // With no converter, the bound value passes through unchanged.
            return values[0];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            object[] values = new object[1] { value };
            if (Converter != null)
            {
                // A null target value is replaced by the last forward result before converting
                // back.
                if (value == null)
                {
                    value = instance;
                }
                values[0] = Converter.ConvertBack(value, targetTypes[0], this.parameter, culture);
            }
            return values;
        }

        #endregion
    }
}
