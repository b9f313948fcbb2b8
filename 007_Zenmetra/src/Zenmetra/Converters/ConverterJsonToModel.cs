/*
 * Parses the bound string as a TradeDataJsonModel and picks one of two resource texts, depending
 * on whether a tag field equals a third resource string; the conversion is one-way.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Zenmetra.Converters
{
    internal class ConverterJsonToModel : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {

            object rst;
            bool isFlag = false;
            // Null and empty strings both skip parsing and return the default resource text, the
            // same one used when the tag does not match.
            if (value != null)
            {
                isFlag = !string.IsNullOrEmpty(value.ToString());
            } else
                isFlag = false;

            if (!isFlag)
                return Resources2.ResourceLookup.GetString2(29268);

            try
            {
                var trade = Newtonsoft.Json.JsonConvert.DeserializeObject
                    <ViewModels.Models.TradeDataJsonModel>(value.ToString());

                // Equals is called on the tag itself, so a record without the tag throws here and
                // ends up in the catch.
                if (trade.MogujieItemTypeTag.Equals(Resources2.ResourceLookup.GetString2(29280)))
                    rst = Resources2.ResourceLookup.GetString2(29302);
                else
                    rst = Resources2.ResourceLookup.GetString2(29268);
            }
            catch (Exception)
            {
                // Any failure, such as malformed JSON, a missing tag or JSON that is just null,
                // gives an empty string instead of either resource text.
                rst = "";
            }
            return rst;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
