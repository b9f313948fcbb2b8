/*
 * Multi-binding converter that passes the incoming values array through unchanged as the bound
 * value. ConvertBack throws, so only one-way bindings can use it.
 */
using System;
using System.Windows.Data;


namespace ValueConverters
{
    class MultiValueArrayConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shared by every instance. It is null until the first Convert call, then each call
        /// replaces it.
        /// </summary>
        public static Object LastConvertedValues;

        

        public System.Object Convert(System.Object[] values, System.Type targetType, System.Object parameter, System.Globalization.CultureInfo culture)
        {
            Object result = values;
            LastConvertedValues = result;
            return LastConvertedValues;
        }

        

        public System.Object[] ConvertBack(System.Object value, System.Type[] targetTypes, System.Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

    }

}
