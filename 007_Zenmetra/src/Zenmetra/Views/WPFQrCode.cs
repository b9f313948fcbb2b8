/*
 * Makes a QR code picture for WPF from text with ZXing. The content is encoded as UTF-8 at the
 * requested pixel size with no margin into a GDI+ Bitmap. That bitmap goes through an HBITMAP
 * handle into a WPF BitmapSource, and the handle is then freed. The loop body runs once and leaves
 * at break.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Windows.Media;
using System.Windows;
using ZXing;
using ZXing.QrCode;
using System.Runtime.InteropServices;
using ZXing.Common;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Zenmetra.Views
{
    public class WPFQrCode
    {
        // 内存泄漏处理
        [DllImport("gdi32")]
        static extern int DeleteObject(IntPtr o);

        /// <summary>
        /// 方法2：直接转换成bitmapsource类型，而不是转换成路径
        /// </summary>
        /// <param name="content">二维码内容</param>
        /// <param name="width">二维码宽度</param>
        /// <param name="height">二维码高度</param>
        /// <returns>ImageSource</returns>
        public ImageSource createQRCode(string content, int width, int height)
        {
            
            EncodingOptions options = null;
            BarcodeWriter barcodeWriter = null;
            Bitmap bitmap = null;
            IntPtr ptr = IntPtr.Zero;
            BitmapSource bitmapSource = null;
            ImageSource imgSource = null;
            while (true)
            {
                barcodeWriter = new BarcodeWriter();
                var option = new QrCodeEncodingOptions();
                option.CharacterSet = "UTF-8";
                // With ECI disabled, no charset marker is written into the symbol, even though the
                // text is encoded as UTF-8.
                option.DisableECI = true;
                // A margin of 0 drops the blank border, so the modules reach the edges of the
                // image.
                option.Margin = 0;
                //生成条码的宽（像素单位）  
                option.Width = width;
                //生成条码的高（像素单位）  
                option.Height = height;
                options = option;
                //设置编码格式  
                barcodeWriter.Format = BarcodeFormat.QR_CODE;
                barcodeWriter.Options = options;
                //二维码绘制  
                bitmap = barcodeWriter.Write(content);
                // GetHbitmap creates a new GDI bitmap that the garbage collector does not track.
                // Without the DeleteObject call below, each call would leak one GDI object.
                ptr = bitmap.GetHbitmap();

                //转换类型  
                bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ptr, IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                //内存泄漏处理
                DeleteObject(ptr);
                
                imgSource = bitmapSource;
                break;
            }
            
            return imgSource;
        }
    }
}
