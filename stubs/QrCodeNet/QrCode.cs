// Replacement for QrCode.Net (Gma.QrCodeNet): encoding is handed on to ZXing.Net, so the codes are real;
// the renderers draw the module matrix with System.Drawing or WPF. Only the members the project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    public class QrCode
    {
        /// <summary>One entry per module, no quiet zone; null when encoding failed.</summary>
        public BitMatrix Matrix { get; internal set; }
    }

    public class QrEncoder
    {
        readonly ErrorCorrectionLevel level;

        public QrEncoder(ErrorCorrectionLevel errorCorrectionLevel) { level = errorCorrectionLevel; }

        public bool TryEncode(string content, out QrCode qrCode)
        {
            qrCode = new QrCode();
            if (string.IsNullOrEmpty(content)) return false;
            var ec = level == ErrorCorrectionLevel.L ? ZXing.QrCode.Internal.ErrorCorrectionLevel.L : level == ErrorCorrectionLevel.M ? ZXing.QrCode.Internal.ErrorCorrectionLevel.M
                : level == ErrorCorrectionLevel.Q ? ZXing.QrCode.Internal.ErrorCorrectionLevel.Q : ZXing.QrCode.Internal.ErrorCorrectionLevel.H;
            var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.ERROR_CORRECTION, ec }, { EncodeHintType.MARGIN, 0 }, { EncodeHintType.CHARACTER_SET, "UTF-8" } };
            try { qrCode.Matrix = new QRCodeWriter().encode(content, BarcodeFormat.QR_CODE, 0, 0, hints); }
            catch (WriterException) { return false; }
            return true;
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules { Zero = 0, Two = 2, Four = 4 }
    public enum ImageFormatEnum { BMP, PNG, JPEG, GIF, TIFF }

    /// <summary>How big a module is drawn.</summary>
    public abstract class SizeCalculation
    {
        protected SizeCalculation(QuietZoneModules quietZone) { QuietZone = (int)quietZone; }
        public int QuietZone { get; }
        public abstract double ModuleSize(int modules);
        public double CodeSize(int modules) { return ModuleSize(modules) * (modules + 2 * QuietZone); }
    }

    /// <summary>The whole code, quiet zone included, is codeWidth wide.</summary>
    public class FixedCodeSize : SizeCalculation
    {
        readonly int codeWidth;
        public FixedCodeSize(int codeWidth, QuietZoneModules quietZone) : base(quietZone) { this.codeWidth = codeWidth; }
        public override double ModuleSize(int modules) { return (double)codeWidth / (modules + 2 * QuietZone); }
    }

    /// <summary>Every module is moduleSize wide.</summary>
    public class FixedModuleSize : SizeCalculation
    {
        readonly int moduleSize;
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZone) : base(quietZone) { this.moduleSize = moduleSize; }
        public override double ModuleSize(int modules) { return moduleSize; }
    }

    public class GraphicsRenderer
    {
        readonly SizeCalculation size;
        public GraphicsRenderer(SizeCalculation sizeCalculation) { size = sizeCalculation; }

        public void Draw(System.Drawing.Graphics graphics, BitMatrix matrix, System.Drawing.Point offset)
        {
            if (matrix == null) return;
            float m = (float)size.ModuleSize(matrix.Width), side = (float)size.CodeSize(matrix.Width), q = m * size.QuietZone;
            graphics.FillRectangle(System.Drawing.Brushes.White, offset.X, offset.Y, side, side);
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    if (matrix[x, y]) graphics.FillRectangle(System.Drawing.Brushes.Black, offset.X + q + x * m, offset.Y + q + y * m, m, m);
        }
    }

    public class DrawingBrushRenderer
    {
        readonly SizeCalculation size;
        readonly Brush dark, light;

        public DrawingBrushRenderer(SizeCalculation sizeCalculation, Brush darkBrush, Brush lightBrush) { size = sizeCalculation; dark = darkBrush; light = lightBrush; }

        Drawing Draw(BitMatrix matrix)
        {
            var group = new DrawingGroup();
            if (matrix == null) return group;
            double m = size.ModuleSize(matrix.Width), side = size.CodeSize(matrix.Width), q = m * size.QuietZone;
            group.Children.Add(new GeometryDrawing(light, null, new RectangleGeometry(new Rect(0, 0, side, side))));
            var modules = new GeometryGroup();
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    if (matrix[x, y]) modules.Children.Add(new RectangleGeometry(new Rect(q + x * m, q + y * m, m, m)));
            group.Children.Add(new GeometryDrawing(dark, null, modules));
            return group;
        }

        public Brush DrawBrush(BitMatrix matrix) { return new DrawingBrush(Draw(matrix)); }

        /// <summary>dpi: horizontal and vertical resolution.</summary>
        public BitmapSource WriteToBitmapSource(BitMatrix matrix, Point dpi)
        {
            double side = matrix == null ? 1 : size.CodeSize(matrix.Width);
            var visual = new DrawingVisual();
            using (var dc = visual.RenderOpen()) dc.DrawDrawing(Draw(matrix));
            var bmp = new RenderTargetBitmap(Math.Max(1, (int)Math.Ceiling(side * dpi.X / 96)), Math.Max(1, (int)Math.Ceiling(side * dpi.Y / 96)), dpi.X, dpi.Y, PixelFormats.Pbgra32);
            bmp.Render(visual);
            return bmp;
        }

        public void WriteToStream(BitMatrix matrix, ImageFormatEnum format, Stream stream, Point dpi)
        {
            BitmapEncoder encoder = format == ImageFormatEnum.PNG ? new PngBitmapEncoder() : format == ImageFormatEnum.JPEG ? new JpegBitmapEncoder()
                : format == ImageFormatEnum.GIF ? new GifBitmapEncoder() : format == ImageFormatEnum.TIFF ? new TiffBitmapEncoder() : new BmpBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(WriteToBitmapSource(matrix, dpi)));
            encoder.Save(stream);
        }
    }
}
