/*
 * Shows a picture as the fill of a Border: the constructor stores the path and at once loads it
 * into an ImageBrush set as Background. Setting Path alone does not change the picture; DrawImage
 * must be called again to reload it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Zenmetra.Views
{
    /// <summary>
    /// 基本单位： 图片 单位
    /// </summary>
    public class ImageBorder : Border
    {
        public ImageBorder(string path)
        {
            // 修改属性
            Path = path;
            // 生成图像
            DrawImage();
        }


        /// <summary>
        /// 当前图片访问路径
        /// </summary>

        private string _path;

        public string Path
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                string result;
                result = _path;
                return result;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _path = value;
            }
        }

        /// <summary>
        /// 生成图像
        /// </summary>
        /// 
        public void DrawImage()
        {
            // The path must form an absolute URI, because System.Uri throws on a relative string,
            // and the constructor then fails before the border is usable.
            Background = new ImageBrush(new BitmapImage(new System.Uri(Path)));
        }
    }
}
