/*
 * Converts a WPF BitmapSource into a GDI+ System.Drawing.Bitmap by encoding it as a BMP into a
 * memory stream and loading that stream.
 */
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using BitmapConversion;
using System.Windows.Media; 

namespace BitmapConversion
{
    class BitmapSourceConverter
    {
        /// <summary>
        /// BitmapSource 转 Bitmap 
        /// </summary>
        /// <param name="bitmapSource"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap ConvertToBitmap(object bitmapSource)
        {
            System.Drawing.Bitmap bitmap;
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                // The cast throws InvalidCastException if the argument is not a BitmapSource;
                // BitmapFrame.Create wraps it as the encoder's single frame.
                enc.Frames.Add(BitmapFrame.Create((BitmapSource)bitmapSource));
                enc.Save(outStream);
                using (System.Drawing.Bitmap streamBitmap = new System.Drawing.Bitmap(outStream))
                {
                    // The copy detaches the returned bitmap from the memory stream, because a GDI+
                    // bitmap loaded from a stream needs that stream kept open, and this one is
                    // disposed when the using block ends.
                    bitmap = new System.Drawing.Bitmap(streamBitmap);
                }
                return bitmap;

            }
        }

    }
}
