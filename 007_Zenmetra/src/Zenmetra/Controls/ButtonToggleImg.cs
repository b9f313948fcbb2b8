/*
 * A Button subclass with two image dependency properties, HoverImage and DefaultImage, that a
 * template can switch between. Both default to null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zenmetra.Controls
{
    public class ButtonToggleImg : Button
    {
        static ButtonToggleImg()
        {
            // Overriding the default style key makes WPF look for a theme style keyed by
            // ButtonToggleImg instead of using the plain Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonToggleImg), new FrameworkPropertyMetadata(typeof(ButtonToggleImg)));
        }

        public ButtonToggleImg()
        {
        }

        #region 可以扩展的图片配置属性
        //鼠标悬浮时的图片
        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register("HoverImage", typeof(ImageSource), typeof(ButtonToggleImg), new PropertyMetadata(null));
        /// <summary>
        /// The CLR wrapper only forwards to GetValue and SetValue. Logic placed here is skipped
        /// when XAML, bindings or styles set the value.
        /// </summary>
        public ImageSource HoverImage
        {
            get { return (ImageSource)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }


        public static readonly DependencyProperty DefaultImageProperty = DependencyProperty.Register("DefaultImage", typeof(ImageSource), typeof(ButtonToggleImg), new PropertyMetadata(null));
        public ImageSource DefaultImage
        {
            get { return (ImageSource)GetValue(DefaultImageProperty); }
            set { SetValue(DefaultImageProperty, value); }
        }
        #endregion
    }
}
