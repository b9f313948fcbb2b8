/*
 * Encodes a text as a QR code and saves it as an interlaced PNG file whose path is built from a
 * resource format string and the shop's key. It returns false for blank text, and also on any
 * exception, which is shown to the user in a message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using Point = System.Windows.Point;
using Resources2;
using LoginSupport;
using Dialogs;
using QrCodeExport;

namespace QrCodeExport
{
    class QrCodeExporter
    {
        internal static bool TryExportQrCode(object content, object shop)
        {
            // This cast runs outside the try block, so non-string content throws to the caller;
            // null, empty or whitespace-only text returns false without writing a file.
            if (string.IsNullOrWhiteSpace((string)content))
            {
                return false;
            }
            try
            {
                // Level M error correction lets the code still be read with roughly 15% of its
                // modules damaged.
                var qrEncoder = new QrEncoder(global::Gma.QrCodeNet.Encoding.ErrorCorrectionLevel.M);
                QrCode qrCode;
                qrEncoder.TryEncode((string)content, out qrCode);
                // Each module is drawn 2 units square, black on white, with no quiet zone around
                // the code.
                var render = new DrawingBrushRenderer(new FixedModuleSize(2, QuietZoneModules.Zero), System.Windows.Media.Brushes.Black, System.Windows.Media.Brushes.White);
                var drawingBrush = (DrawingBrush)render.DrawBrush(qrCode.Matrix);          //Converting the QR Code to Drawing Brush and then converting that to an Image Source
                var rect = new Rectangle();
                rect.Width = 150;
                rect.Height = 150;
                rect.Fill = drawingBrush;
                using (var stream = new MemoryStream())
                {
                    render.WriteToStream(qrCode.Matrix, global::Gma.QrCodeNet.Encoding.Windows.Render.ImageFormatEnum.JPEG, stream, new Point(96, 96));
                    string pathway = string.Format(ResourceLookup.GetString2(75284), ShopLoader.GetShopKey(shop));
                    // File.Create overwrites any existing file at this path.
                    using (var fileStream = File.Create(pathway))
                    {
                        // The saved PNG is rendered from the matrix at 96 by 96 DPI.
                        var bitmapSource = render.WriteToBitmapSource(qrCode.Matrix, new Point(96, 96));
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Interlace = PngInterlaceOption.On;
                        encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                        encoder.Save(fileStream);
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowCaptionMessage(String.Concat("生成二维码出现错误,错误信息是：", ex.Message), "提示");
                return false;
            }
        }
    }
}
