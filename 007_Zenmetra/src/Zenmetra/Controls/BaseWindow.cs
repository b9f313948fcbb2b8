/*
 * Makes any window built on it transparent and chrome-less, and sets title-bar button visibility
 * from the window's XAML settings. The four Visibility dependency properties all default to
 * Visible and are bound by the default style chosen in the static constructor. Order matters:
 * BeginInit runs before XAML attributes are applied and sets defaults they may override. EndInit
 * runs after them, so it reads the final WindowStyle and ResizeMode, forces WindowStyle.None,
 * enables transparency and collapses buttons the resize mode does not allow.
 */
using System.Windows;
using System.Windows.Controls;


namespace Zenmetra.Controls
{
    public class BaseWindow : BorderlessWindow
    {
        public BaseWindow()
            :base() { }


        #region dependency

        /// <summary>
        /// Every button property starts as Visible, and EndInit is the only code here that
        /// collapses any of them, so it can overwrite a value given in XAML.
        /// </summary>
        public static readonly DependencyProperty WinBtnVisibilityProperty = DependencyProperty.Register("WinBtnVisibility", typeof(Visibility), typeof(BaseWindow), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty WinBtnColseVisibilityProperty = DependencyProperty.Register("WinBtnColseVisibility", typeof(Visibility), typeof(BaseWindow), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty WinBtnMinVisibilityProperty = DependencyProperty.Register("WinBtnMinVisibility", typeof(Visibility), typeof(BaseWindow), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty WinBtnMaxVisibilityProperty = DependencyProperty.Register("WinBtnMaxVisibility", typeof(Visibility), typeof(BaseWindow), new PropertyMetadata(Visibility.Visible));


        public Visibility WinBtnVisibility
        {
            get { return (Visibility)GetValue(WinBtnVisibilityProperty); }
            set { SetValue(WinBtnVisibilityProperty, value); }
        }


        /// <summary>
        /// 控件右键关闭按钮的显示隐藏属性 
        /// </summary>
        public Visibility WinBtnColseVisibility
        {
            get { return (Visibility)GetValue(WinBtnColseVisibilityProperty); }
            set { SetValue(WinBtnColseVisibilityProperty, value); }
        }


        /// <summary>
        /// 控件最小化按钮的显示隐藏属性
        /// </summary>
        public Visibility WinBtnMinVisibility
        {
            get { return (Visibility)GetValue(WinBtnMinVisibilityProperty); }
            set { SetValue(WinBtnMinVisibilityProperty, value); }
        }


        /// <summary>
        /// 控件最大化按钮的显示隐藏属性
        /// </summary>
        public Visibility WinBtnMaxVisibility
        {
            get { return (Visibility)GetValue(WinBtnMaxVisibilityProperty); }
            set { SetValue(WinBtnMaxVisibilityProperty, value); }
        }


        #endregion


        static BaseWindow()
        {
            // Makes WPF look up the theme style keyed by BaseWindow rather than Window, so derived
            // windows get that template unless they override the key again.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseWindow), new FrameworkPropertyMetadata(typeof(BaseWindow)));
        }

        public override void BeginInit()
        {
            base.BeginInit();
            // Set before XAML attributes are applied, so a window's XAML can still turn EscExit
            // off.
            this.EscExit = true;
            this.Loaded += new RoutedEventHandler(BaseWindow_Loaded);
        }

        public override void EndInit()
        {

            // A window whose XAML kept a non-None style is switched to None, while one that
            // already declared None gets WinBtnVisibility collapsed instead.
            if (this.WindowStyle != WindowStyle.None)
            {
                this.WindowStyle = System.Windows.WindowStyle.None;
            }

            else
            {

                WinBtnVisibility = Visibility.Collapsed;

            }

            // WPF refuses AllowsTransparency true unless WindowStyle is None, which is why the
            // style is forced above first.
            this.AllowsTransparency = true;

            // For example, NoResize collapses both the minimize and maximize buttons and
            // CanMinimize collapses only maximize, while both resizable modes keep every button.
            switch (this.ResizeMode)
            {
                case System.Windows.ResizeMode.NoResize:
                    WinBtnMaxVisibility = Visibility.Collapsed;
                    WinBtnMinVisibility = Visibility.Collapsed;
                    break;
                case System.Windows.ResizeMode.CanMinimize:
                    WinBtnMaxVisibility = Visibility.Collapsed;
                    break;
                case System.Windows.ResizeMode.CanResize:
                    break;
                case System.Windows.ResizeMode.CanResizeWithGrip:
                    break;
                default:
                    break;
            }

            base.EndInit();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
