/*
 * A WPF Button subclass that adds an ImgSource image dependency property, null by default, for its
 * style to bind to.
 */
using System.Windows;
using System.Windows.Media;

namespace Zenmetra.Controls
{
	public class ButtonImage : System.Windows.Controls.Button
	{
		#region  依赖属性

		/// <summary>
		/// 图片源
		/// </summary>
		public ImageSource ImgSource
		{
			get { return (ImageSource)GetValue(ImgSourceProperty); }
			set { SetValue(ImgSourceProperty, value); }
		}

		public static readonly DependencyProperty ImgSourceProperty =
			DependencyProperty.Register("ImgSource", typeof(ImageSource), typeof(Controls.ButtonImage), new PropertyMetadata(null));

		#endregion

		#region 构造函数
		static ButtonImage()
		{
			// Without this override the control would pick up the plain Button style instead of
			// one keyed to ButtonImage.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Controls.ButtonImage), new FrameworkPropertyMetadata(typeof(Controls.ButtonImage)));
		}
		#endregion
	}
}
