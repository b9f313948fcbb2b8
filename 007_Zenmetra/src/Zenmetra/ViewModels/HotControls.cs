/*
 * Holds the layout and font settings of one field as bindable properties. Each setter stores its
 * value and then raises a change notification, without checking equality, so bound views refresh
 * even when the same value is assigned again.
 */
using BarcodeLib;
using Microsoft.Win32;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Zenmetra.Common.Models;

namespace Zenmetra.ViewModels
{
    public class FieldItemBase : BaseNotification
    {
        /// <summary>
        /// A System.Drawing rectangle, so position and size are whole-number coordinates rather
        /// than WPF doubles.
        /// </summary>
        private System.Drawing.Rectangle _Position;
        private string _FontFamliy;
        /// <summary>
        /// Font style comes from System.Drawing, while the weight below is the WPF FontWeight type.
        /// </summary>
        private System.Drawing.FontStyle _FontStyle;
        private FontWeight _FontWeight;
        private int _FontSize;
        private string _Align;
        private string _PropertyName;

        public System.Drawing.Rectangle Position
        {
            get { return _Position; }
            set { _Position = value;FirePropertyChanged("Position"); }
        }

        public string FontFamliy
        {
            get { return _FontFamliy; }
            set { _FontFamliy = value;
            FirePropertyChanged("FontFamliy"); }
        }

        public System.Drawing.FontStyle FontStyle
        {
            get { return _FontStyle; }
            set { _FontStyle = value;
            FirePropertyChanged("FontStyle"); }
        }

        public FontWeight FontWeights
        {
            get { return _FontWeight; }
            set { _FontWeight = value;
            // The notification string must match the property name FontWeights, not the field
            // name, or bindings to this property will not refresh.
            FirePropertyChanged("FontWeights"); }
        }

        public int FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value;
            FirePropertyChanged("FontSize"); }
        }

        public string Align
        {
            get { return _Align; }
            set { _Align = value;
            FirePropertyChanged("Align"); }
        }

        public string PropertyName
        {
            get { return _PropertyName; }
            set { _PropertyName = value;
            FirePropertyChanged("PropertyName"); }
        }
    }
}
