/*
 * A WPF user control that pairs an image button, which runs a bound command, with a drop-down
 * arrow that opens the control's own ContextMenu under the button. EndInit decides whether the
 * arrow is shown from whether a ContextMenu was set, and caches two border styles from resources
 * into static fields shared by every instance. Pressing any mouse button on the control switches
 * the border to the pressed style, and leaving the control or closing the menu puts back the
 * normal style. The image, text, command and command parameter are dependency properties, so
 * markup can bind them.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interactivity;

namespace Zenmetra.Controls
{
    /// <summary>
    /// ButtonMenu.xaml 的交互逻辑
    /// </summary>
    public partial class ButtonMenu : System.Windows.Controls.UserControl
    {
        ///<summary>
        /// 按钮鼠标点击样式
        /// </summary>
        private static System.Windows.Style BtnMouseDownStyle = null;

        ///<summary>
        /// 按钮边框样式
        /// </summary>
        private static System.Windows.Style MyBtnBorder = null;


        public ButtonMenu()
        {
            InitializeComponent();
        }



        /// <summary>
        /// 开始InitializeComponent编译后执行
        /// </summary>
        public override void EndInit()
        {
            // The menu must already be assigned when EndInit runs, as it is when set in markup. A
            // menu assigned later leaves the arrow collapsed and its Closed event unhooked.
            if (this.ContextMenu != null)
            {
                this.btnDropMenu.Visibility = Visibility.Visible;
                this.ContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
            }
            else
            {
                this.btnDropMenu.Visibility = Visibility.Collapsed;
            }


            ///样式设定
            if (MyBtnBorder == null)
            {
                MyBtnBorder = this.FindResource("MyBtnBorder") as System.Windows.Style;
                BtnMouseDownStyle = this.FindResource("BtnMouseDownStyle") as System.Windows.Style;
            }


            base.EndInit();
        }

        #region 依赖属性

        /// <summary>
        /// 类型：ImageSource
        /// </summary>
        public System.Windows.Media.ImageSource ImgSource
        {
            get
            {
                return (System.Windows.Media.ImageSource)this.GetValue(ButtonMenu.ImgSourceProperty);
            }
            set
            {
                this.SetValue(ButtonMenu.ImgSourceProperty, value);
            }
        }
        /// <summary>
        /// Registered with a null default, so the image shows nothing until a source is set or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty ImgSourceProperty =
            DependencyProperty.Register("ImgSource", typeof(System.Windows.Media.ImageSource), typeof(ButtonMenu), new PropertyMetadata(null));


        /// <summary>
        /// 文字
        /// </summary>
        public string Text
        {
            get
            {
                return (string)this.GetValue(ButtonMenu.TextProperty);
            }
            set
            {
                this.SetValue(ButtonMenu.TextProperty, value);
            }
        }
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ButtonMenu), new PropertyMetadata(null));

        //命令
        public System.Windows.Input.ICommand Command
        {
            get
            {
                return (System.Windows.Input.ICommand)this.GetValue(ButtonMenu.CommandProperty);
            }
            set
            {
                this.SetValue(ButtonMenu.CommandProperty, value);
            }
        }
        /// <summary>
        /// Null by default, in which case a click on the image does nothing.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(System.Windows.Input.ICommand), typeof(ButtonMenu), new PropertyMetadata(null));



        //参数
        public object CommandParameter
        {
            get
            {
                return this.GetValue(ButtonMenu.CommandParameterProperty);
            }
            set
            {
                this.SetValue(ButtonMenu.CommandParameterProperty, value);
            }
        }
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonMenu), new PropertyMetadata(null));




        #endregion


        #region 事件

        /// <summary>
        /// 按钮后面下拉菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.ContextMenu != null)
            {
                // An existing menu DataContext is kept. Only an empty one is filled from btnMenu,
                // so that menu bindings resolve against the same data as the button.
                if (this.ContextMenu.DataContext == null)
                {
                    this.ContextMenu.DataContext = this.btnMenu.DataContext;
                }
                // The point is relative to this control. The offsets remove the click's X and add
                // the distance from the click down to btnMenu's bottom edge. For example, with
                // btnMenu 30 high and a click at (12, 10), HorizontalOffset is -12 and
                // VerticalOffset is 20.
                System.Windows.Point p = e.GetPosition(this);
                this.ContextMenu.HorizontalOffset = -1 * p.X;
                this.ContextMenu.VerticalOffset = this.btnMenu.ActualHeight - p.Y;
                this.ContextMenu.IsOpen = true;
                return;
            }

        }

        /// <summary>
        /// 图标按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void btnImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.Command != null)
            {
                // The parameter is passed as it is, so it is null unless CommandParameter was set.
                this.Command.Execute(this.CommandParameter);
                return;
            }
        }

        /// <summary>
        /// 按钮菜单下拉关闭事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // The normal style is put back when the menu closes, because the mouse-down handler
            // left the pressed style in place while the menu was open.
            if (this.btnBorder.Style == MyBtnBorder) return;
            this.btnBorder.Style = MyBtnBorder;
        }



        /// <summary>
        /// 鼠标按下事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // This runs for any mouse button anywhere in the control. The pressed style stays
            // until the pointer leaves or the drop-down menu closes.
            this.btnBorder.Style = BtnMouseDownStyle;
            base.OnMouseDown(e);
        }


        /// <summary>
        /// 鼠标移出时，恢复默认按钮样式
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // The check skips reassigning a style that is already applied.
            if (this.btnBorder.Style != MyBtnBorder)
            {
                this.btnBorder.Style = MyBtnBorder;
            }
            base.OnMouseLeave(e);
        }




        #endregion


    }
}
