// Replacement for BarcodeLib's Code 128 renderer: draws through this stand-in's BarCode (ZXing.Net's
// Code 128 encoding). Only the members the project calls.
using System.Drawing;

namespace BarcodeLib
{
    public class Code128Rendering
    {
        public string Value { get; set; }

        /// <summary>Bars fill the bounds; with showText the value is written under them.</summary>
        public void DrawBarcode(Graphics graphics, Rectangle bounds, bool showText)
        {
            BarCode barCode = BarCode.GetBarCode(BarCodeType.CODE128);
            barCode.Value = Value;
            barCode.ShowText = showText;
            barCode.DrawBarCode(graphics, bounds);
        }
    }
}
