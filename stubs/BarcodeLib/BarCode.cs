// Replacement for BarcodeLib: Code 128 barcodes encoded by ZXing.Net, so the codes are real, drawn with
// System.Drawing. Only the members the project calls.
using System.Collections.Generic;
using System.Drawing;
using ZXing;
using ZXing.OneD;

namespace BarcodeLib
{
    /// <summary>CODE128 lets the encoder pick the code sets; CODE128B keeps to code set B.</summary>
    public enum BarCodeType { CODE128, CODE128B }

    public class BarCode
    {
        readonly BarCodeType type;

        BarCode(BarCodeType type) { this.type = type; }

        public static BarCode GetBarCode(BarCodeType type) { return new BarCode(type); }

        public string Value { get; set; }
        public bool ShowText { get; set; }
        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 9f);

        /// <summary>Bars fill the bounds' width; with ShowText the value is written under them.</summary>
        public void DrawBarCode(Graphics graphics, Rectangle bounds)
        {
            if (string.IsNullOrEmpty(Value)) return;
            var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.MARGIN, 0 } };
            if (type == BarCodeType.CODE128B) hints[EncodeHintType.CODE128_FORCE_CODESET_B] = true;
            var row = new Code128Writer().encode(Value, BarcodeFormat.CODE_128, 0, 1, hints);
            float barHeight = bounds.Height, module = (float)bounds.Width / row.Width;
            if (ShowText) barHeight -= Font.GetHeight(graphics);
            for (int x = 0; x < row.Width; x++)
                if (row[x, 0]) graphics.FillRectangle(Brushes.Black, bounds.X + x * module, bounds.Y, module, barHeight);
            if (ShowText)
                using (var format = new StringFormat { Alignment = StringAlignment.Center })
                    graphics.DrawString(Value, Font, Brushes.Black, new RectangleF(bounds.X, bounds.Y + barHeight, bounds.Width, bounds.Height - barHeight), format);
        }
    }
}
