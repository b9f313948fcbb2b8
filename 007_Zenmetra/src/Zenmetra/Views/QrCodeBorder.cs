/*
 * Paints a QR code as a border background, generated once in the constructor from the value at the
 * given pixel size, with a fixed fallback text when the value is null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


using Brushes = System.Windows.Media.Brushes;
using BarcodeLib;

namespace Zenmetra.Views
{
    public class QrCodeBorder : Border
    {

        private string _drawValue;
        private bool _isDrawText;      

        private WPFBarCode qrbarcode;

        public QrCodeBorder(string drawValue, System.Drawing.Size size)
        {              
            _drawValue = drawValue;

            Background = new ImageBrush() { ImageSource = new WPFQrCode().createQRCode(_drawValue ?? "FERROO", size.Width, size.Height) };
        }
    }

}
