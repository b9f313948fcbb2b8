/*
 * Scales an image to a given width and height through Image.GetThumbnailImage, which returns a new
 * Image.
 */
using System;
using System.Drawing;

namespace Zenmetra.ViewModels
{
    public class ThumbnailImage
    {
        /// <summary>
        /// GetThumbnailImage requires this abort callback; returning false never aborts.
        /// </summary>
        private static bool ThumbnailCallback()
        {

            bool result = false;

            return result;
        }

        public Image ResizePic(Image oldImg, int ThumbnailImageWidth, int ThumbnailImageHeight)
        {

            Image image = oldImg.GetThumbnailImage(ThumbnailImageWidth, ThumbnailImageHeight, ThumbnailCallback, IntPtr.Zero);

            Image result = image;

            return result;
        }
    }
}
