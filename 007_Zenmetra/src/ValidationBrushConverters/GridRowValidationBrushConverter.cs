/*
 * Picks a brush for a grid row validation error from its ErrorType, using four brush properties
 * that must be set from outside. A brush left unset gives null for that error type. The conversion
 * is one-way, and ConvertBack throws.
 */
using System;

using System.Windows.Data;
using DevExpress.Xpf.Grid;
using System.Windows.Controls;

using Zenmetra.ViewModels;
using System.Windows.Media;
using DevExpress.Xpf.Editors.Validation;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Windows;
namespace ValidationBrushConverters
{
    /// <summary>
    /// 行验证错误画刷转换类
    /// </summary>
    class GridRowValidationBrushConverter : IValueConverter
    {
        //严重错误画刷
        public SolidColorBrush ErrorBrush { get; set; }

        //警告画刷
        public SolidColorBrush WarningBrush { get; set; }

        //信息画刷
        public SolidColorBrush InformationBrush { get; set; }

        //默认错误画刷
        public SolidColorBrush CriticalBrush { get; set; }


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            GridRowValidationError error;
            object result = null;
            // This is a direct cast, so a value of another type throws InvalidCastException. A
            // null value passes the cast but then throws NullReferenceException on
            // error.ErrorType.
            error = (GridRowValidationError)value;
            if (error.ErrorType == ErrorType.Critical)
            {
                result = this.ErrorBrush;
            }
            else if (error.ErrorType == ErrorType.Warning)
            {
                result = this.WarningBrush;
            }
            else if (error.ErrorType == ErrorType.Information)
            {
                result = this.InformationBrush;
            }
            else if (error.ErrorType == ErrorType.Default)
            {
                // The names cross over: ErrorType.Default gets CriticalBrush, while
                // ErrorType.Critical gets ErrorBrush above.
                result = this.CriticalBrush;
            }
            else
            {
                // Any ErrorType not listed above returns the error object itself, not a brush.
                result = value;
            }
            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
