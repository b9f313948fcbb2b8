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
    /// <summary>
    /// Setters have no equality check, so assigning an unchanged value still notifies listeners.
    /// </summary>
    public class HotPrintSetting : BaseNotification
    {
        private float _PaperWidth;
        private float _PaperHeight;
        private string _PrinterName;

        public float PaperWidth
        {
            get { return _PaperWidth; }
            set { _PaperWidth = value;
            FirePropertyChanged("PaperWidth"); }
        }

        public float PaperHeight
        {
            get { return _PaperHeight; }
            set { _PaperHeight = value;
            FirePropertyChanged("PaperHeight"); }
        }

        public string PrinterName
        {
            get { return _PrinterName; }
            set { _PrinterName = value;
            FirePropertyChanged("PrinterName"); }
        }
    }

    public enum TableType
    {
        Normal,
        Detail
    }

    /// <summary>
    /// Shared position and font settings for every placed item. Each event string must match its
    /// property name exactly, or bound views miss the update.
    /// </summary>
    public class FieldItemBase : BaseNotification
    {
        private System.Drawing.Rectangle _Position;
        private string _FontFamliy;
        private System.Drawing.FontStyle _FontStyle;
        private FontWeight _FontWeight;
        private int _FontSize;
        private string _Align;
        private string _PropertyName;

        /// <summary>
        /// Rectangle is a struct, so callers must assign a whole new value. Changing X or Width on
        /// the returned copy does not compile and raises no event.
        /// </summary>
        public System.Drawing.Rectangle Position
        {
            get { return _Position; }
            set { _Position = value;FirePropertyChanged("Position"); }
        }

        /// <summary>
        /// Bindings must use the spelling FontFamliy as it stands.
        /// </summary>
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

        /// <summary>
        /// The property is FontWeights while the field is _FontWeight, so the event uses the
        /// property name. This is a WPF FontWeight, while FontStyle is a System.Drawing type.
        /// </summary>
        public FontWeight FontWeights
        {
            get { return _FontWeight; }
            set { _FontWeight = value;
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

    public class HotFieldItem : FieldItemBase
    {
        private string _Text;
        private string _Value;
        private string _FieldType;

        public string Text
        {
            get { return _Text; }
            set { _Text = value;
            FirePropertyChanged("Text"); }
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value;
            FirePropertyChanged("Value");}
        }

        public string FieldType
        {
            get { return _FieldType; }
            set { _FieldType = value;
            FirePropertyChanged("FieldType"); }
        }
    }

    public class HotColumn : BaseNotification
    {
        private int _DisplayIndex;

        public int DisplayIndex
        {
            get { return _DisplayIndex; }
            set { _DisplayIndex = value;
            FirePropertyChanged("DisplayIndex"); }
        }
    }

    public class HotTable : BaseNotification
    {
        private TableType _TableType;

        public TableType TableType
        {
            get { return _TableType; }
            set { _TableType = value;
            FirePropertyChanged("TableType"); }
        }
    }

    public class HotBarCode : FieldItemBase
    {
        private BarCodeType _BarCodeType;

        public BarCodeType BarCodeType
        {
            get { return _BarCodeType; }
            set { _BarCodeType = value;
            FirePropertyChanged("BarCodeType"); }
        }
    }

    /// <summary>
    /// Adds no members; the type alone marks an item as a QR code.
    /// </summary>
    public class HotQrCode : FieldItemBase
    {
    }

    public class HotImage : FieldItemBase
    {
        private string _Path;

        public string Path
        {
            get { return _Path; }
            set { _Path = value;
            FirePropertyChanged("Path"); }
        }
    }
}
