/*
 * Shows a delivery company's name for a code. The bound value's string form is looked up through
 * DlyCorp.GetByTBCode, and that entry's Name is returned. The fixed text "未知" comes back when the
 * value is null or no entry is found.
 */
using System;
using System.Windows.Data;
using System.Windows;

using Zenmetra.BLL;
using Zenmetra.Models;

namespace Zenmetra.Converters
{
    public class ConverterCpCode : IValueConverter
    {
        /// <summary>
        /// A single DlyCorp instance is created in the constructor and reused for every lookup made
        /// by this converter.
        /// </summary>
        private Zenmetra.BLL.DlyCorp DlyCorp;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string code = value.ToString();
                DlyCorpInfo info = this.DlyCorp.GetByTBCode(code);
                if (info != null)
                {
                    return info.Name;
                }
                else
                {
                    // A code with no matching entry yields the same text as a null value.
                    return "未知";
                }
            }
            return "未知";

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only. Binding a value back throws NotSupportedException.
            throw new NotSupportedException();
        }

        public ConverterCpCode()
        {
            this.DlyCorp = new Zenmetra.BLL.DlyCorp();
        }
    }
}
