/*
 * Maps an integer code to a display string for one-way WPF bindings. Codes 1 to 5 map to fixed
 * words, any other code falls back to a resource lookup, and reverse conversion is rejected.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace Zenmetra.Converters.CodeText
{
    class CodeTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            String word = String.Empty;
            // Convert.ToInt32 accepts boxed numbers and numeric strings, so "3" yields
            // "EditValue". A null value converts to 0 and takes the default branch.
            switch (System.Convert.ToInt32(value))
            {
                case 1:
                    word = "AutoIncrement";
                    break;
                case 2:
                    word = "AutoIncrement";
                    break;
                case 3:
                    word = "EditValue";
                    break;
                case 4:
                    word = "EditorButton";
                    break;
                case 5:
                    word = "EditButtonClip";
                    break;
                default:
                    word = Resources2.ResourceLookup.GetString2(29600);
                    break;
            }

            return word;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
