/*
 * Formats a bound DateTime for display: a value with a non-midnight time shows date and time, a
 * midnight value shows only the date, and anything that is not a DateTime yields null. ConvertBack
 * hands the value back untouched.
 */
using System;

using System.Windows.Data;
using DevExpress.Xpf.Grid;
using System.Windows.Controls;

using Zenmetra.ViewModels;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Windows;
namespace DateTimeValueConverters
{
    /// <summary>
    /// 日期时间格式转换类
    /// </summary>
    class DateTimeFormatConverter : IValueConverter
    {
        /// <summary>
        /// 正向转换
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            if (value is DateTime)
            {
                DateTime dateTime = (DateTime)value;
                // Only hour, minute and second are checked, so 09:30:00 gives "yyyy-MM-dd
                // HH:mm:ss", while 00:00:00.500 counts as midnight and gives the date only.
                if (0 != dateTime.Hour || 0 != dateTime.Minute || 0 != dateTime.Second)
                {
                    result = dateTime.ToString("yyyy-MM-dd HH:mm:ss");
                }
                else
                {
                    result = dateTime.ToString("yyyy-MM-dd");
                }
            }
            return result;
        }

        /// <summary>
        /// 反向转换
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No parsing back to DateTime happens; the edited text is returned as is.
            return value;
        }
    }
}
