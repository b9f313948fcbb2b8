/*
 * Puts eight small drag handles and an optional toggle button around an adorned element and
 * resizes the element as the handles are dragged. Each handle is a Thumb whose horizontal and
 * vertical alignment say which edges it moves. The drag handler reads those alignments, changes
 * Width, Height and the Canvas position, and raises SizeChanged. Drag start and end raise
 * SizeChangeStarted and SizeChangeCompleted with the element's Width and Height at that moment.
 * The handles are placed against the element's RenderSize on each arrange. They are drawn and
 * hit-tested only through the Visuals collection.
 */
namespace App.Adorners
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Zenmetra.Controls;

    internal partial class ResizeAdorner : System.Windows.Documents.Adorner
    {
        /// <summary>
        /// Hides the inherited FrameworkElement.SizeChanged, so only code holding a ResizeAdorner
        /// reference gets this event; it fires on every drag step, not on layout changes.
        /// </summary>
        public new event EventHandler<SizeEventArgs> SizeChanged;
        public event EventHandler<SizeEventArgs> SizeChangeStarted;
        public event EventHandler<SizeEventArgs> SizeChangeCompleted;

        public VisualCollection Visuals { get; set; }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // k is half of the 6×6 handle, so subtracting it centres a handle on an edge; for
            // Width 100 the right handle spans x 97..103, around 100, and the left one spans
            // -3..3, around 0.
            double k = 3;
            Size size = new Size(6, 6);
            Rect rect = new Rect();
            // 构建动态并更改大小的调节点
            rect = new Rect(new Point(-(6 - k), this.AdornedElement.RenderSize.Height / 2 - k), size);
            this.leftThumb.Arrange(rect);
            rect = new Rect(new Point(this.AdornedElement.RenderSize.Width - k, this.AdornedElement.RenderSize.Height / 2 - k), size);
            this.rightThumb.Arrange(rect);
            // The top handle is placed by its own offset, spanning y -5..1.
            rect = new Rect(new Point(this.AdornedElement.RenderSize.Width / 2 - k, -5), size);
            this.topThumb.Arrange(rect);
            rect = new Rect(new Point(this.AdornedElement.RenderSize.Width - k, -(6 - k)), size);
            this.topRightThumb.Arrange(rect);

            // 构建固定大小的调节点
            if (this.hasPopupButton)
            {
                // The 10×10 toggle sits 20 units in from the right edge, left of the top-right
                // handle; for Width 100 it covers x 80..90 and y -3..7.
                rect = new Rect(new Point(this.AdornedElement.RenderSize.Width - 20, -k), new Size(10, 10));
                this.popupButton.Arrange(rect);
            }
            rect = new Rect(
                new Point(this.AdornedElement.RenderSize.Width - k, this.AdornedElement.RenderSize.Height - k),
                size);
            this.bottomRightThumb.Arrange(rect);
            // The bottom handle starts one unit above the bottom edge, spanning Height-1 to
            // Height+5.
            rect = new Rect(
                new Point(this.AdornedElement.RenderSize.Width / 2 - k, this.AdornedElement.RenderSize.Height - 1),
                size);
            this.bottomThumb.Arrange(rect);
            rect = new Rect(
                new Point(-(6 -k), -k), size);
            this.topLeftThumb.Arrange(rect);
            rect = new Rect(
                new Point(-(6-k), this.AdornedElement.RenderSize.Height - k), size);
            this.bottomLeftThumb.Arrange(rect);
            // Handle positions never change the adorner's own size; the space it was given is
            // returned unchanged.
            return finalSize;
        }

        /// <summary>
        /// Turns an auto (NaN) Width or Height into its current rendered value. Without this, NaN
        /// minus a delta stays NaN, every "&gt; 0" test below is false, and that axis would never
        /// resize.
        /// </summary>
        void ActiveAdornervisibility(FrameworkElement c)
        {
            if (double.IsNaN(c.Width))
            {
                c.Width = c.RenderSize.Width;
            }
            if (double.IsNaN(c.Height))
            {
                c.Height = c.RenderSize.Height;
            }
        }

        private ToggleButton CreateToggleButton()
        {
            var toggle = new ToggleButton()
                         {
                             BorderBrush = Brushes.Black,
                             Background = Brushes.Transparent,
                             BorderThickness = new Thickness(1),
                             Cursor = Cursors.Hand
                         };
            toggle.Template = new ControlTemplate(typeof(ToggleButton)) { VisualTree = CreatePathTemplate(Brushes.Black) };
            // The tunnelling preview event runs before the button's own click handling, so the
            // popup request is raised on press rather than on release.
            toggle.PreviewMouseLeftButtonDown += OnToggleButtonPreviewMouseLeftButtonDown;
            return toggle;
        }

        /// <summary>
        /// The alignment values are not used for placement, since ArrangeOverride gives each handle
        /// an explicit rect. They are tags for OnThumbDragDelta: Top/Bottom and Left/Right pick the
        /// moving edge, and any other value leaves that axis unchanged.
        /// </summary>
        private Thumb CreateThumb(Cursor cursor, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            Thumb t = new Thumb()
                      {
                          Background = Brushes.Transparent,
                          BorderBrush =Brushes.Transparent,
                          BorderThickness = new Thickness(0, 0, 0, 0),
                          Width = 6,
                          Height = 6,
                          HorizontalAlignment = horizontalAlignment,
                          VerticalAlignment = verticalAlignment,
                          Cursor = cursor
                      };
            t.Template = new ControlTemplate(typeof (Thumb)) {VisualTree = CreateHandleTemplate(new SolidColorBrush(Colors.White))};

            t.DragStarted += new DragStartedEventHandler(this.OnThumbDragStarted);

            // The lambda captures the typed Thumb, so the delta handler can read its alignments
            // without casting the sender.
            t.DragDelta += (sender, args) => this.OnThumbDragDelta(t, args);

            t.DragCompleted += new DragCompletedEventHandler(this.OnThumbDragCompleted);

            return t;
        }

        /// <summary>
        /// Builds a 1-unit black outline the size of the element's RenderSize at call time;
        /// Stretch.Fill scales it to whatever area it paints.
        /// </summary>
        private Brush CreateOutlineBrush()
        {
            RectangleGeometry r = new RectangleGeometry(
                new Rect(0, 0,
                    this.AdornedElement.RenderSize.Width,
                    this.AdornedElement.RenderSize.Height));

            // 需Using System.Windows.Media;
            DrawingBrush h = new DrawingBrush(new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.Black, 1), r));
            h.Stretch = Stretch.Fill;
            return h;
        }

        /// <summary>
        /// Handle look: a 6×6 rectangle matching the thumb size, with a steel-blue 1-unit stroke
        /// and the given fill.
        /// </summary>
        public FrameworkElementFactory CreateHandleTemplate(Brush fill)
        {
            // 框架元素工厂
            FrameworkElementFactory elementFactory = null;
            // 矩形几何
            RectangleGeometry geometry = null;
            // 构建矩形
            geometry = new RectangleGeometry(new Rect(0, 0, 6, 6));
            elementFactory = new FrameworkElementFactory(typeof(Path));
            elementFactory.SetValue(Path.DataProperty, geometry);
            elementFactory.SetValue(Shape.FillProperty, fill);
            elementFactory.SetValue(Shape.StrokeThicknessProperty, 1d);
            elementFactory.SetValue(Shape.StrokeProperty, Brushes.SteelBlue);
            return elementFactory;
        }

        /// <summary>
        /// The path string is parsed through the Geometry TypeConverter, which accepts WPF path
        /// markup; the same brush is used for stroke and fill, so the shape is drawn solid.
        /// </summary>
        public FrameworkElementFactory CreatePathTemplate(Brush stroke)
        {
            // 字符串参数
            string geometricString = null;
            FrameworkElementFactory elementFactory = null;
            System.ComponentModel.TypeConverter converter = null;
            Geometry geometry = null;
            geometricString = ("M0,9 L18,9 19,7 21,7 22,9 24,9 24,7 26,7 26,9 28,9 28,7 30,7 30,9 33,9 33, 7 34,7 34, 9 37, 9 37, 10 " +
                "33,10 33,8 32,8 32,11 27,11 27,8 26,8 26,11 22,11 22,8 21,8 21,11 17,11 17,10 16,9 M36,12 L36,13 12,13 11,14 9,14 8,13 6,13 " +
                "7,12 7,10 6,9 0,9 0,8 7,8 7,6 9,6 10,7 12,7 13,6 20,6 20, 7 21,7 21,5 24,5 24,7 26,7 26,5 29,5 29,7 30,7 30,8 37,8 37,12");

            // 转换类
            converter = TypeDescriptor.GetConverter(
                typeof (Geometry));
            // 使用指定的类型转换器关系将Object 转换为指定的类型
            geometry = (Geometry) converter.ConvertFrom(geometricString);
            // 创建默认构造函数的新实例
            elementFactory = new FrameworkElementFactory(
                typeof (Path));
            //为目标元素的依赖属性设置
            elementFactory.SetValue(
                Shape.StrokeThicknessProperty,
                1d);
            // 为目标元素的依赖属性设置
            elementFactory.SetValue(
                Path.DataProperty,
                geometry);
            elementFactory.SetValue(
                Shape.StrokeProperty,
                stroke);
            elementFactory.SetValue(
                Shape.FillProperty,
                stroke);
            return elementFactory;
        }

        /// <summary>
        /// Visuals must be filled with the handles (and toggle) before layout, because indices and
        /// the child count come straight from it.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return this.Visuals[index];
        }

        protected override int VisualChildrenCount => this.Visuals.Count;

        private void OnToggleButtonPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The sender passed on is popupSender, not the toggle button.
            if (this.popupRequested != null)
            {
                this.popupRequested(this.popupSender, new EventArgs());
            }
        }

        /// <summary>
        /// Worked example with a top handle: Height 50, Top 20 and VerticalChange -10 give Height
        /// 60 and Top 10, so the bottom stays at 70. A step that would make the size zero or
        /// negative is dropped whole, not clamped.
        /// </summary>
        private void OnThumbDragDelta(Thumb thumb, DragDeltaEventArgs e)
        {
            FrameworkElement d = this.AdornedElement as FrameworkElement;
            if (d == null)
            {
                return;
            }

            // Marks that at least one resize step has run.
            this.isResized = true;
            this.ActiveAdornervisibility(d);

            switch (thumb.VerticalAlignment)
            {
                case VerticalAlignment.Top:
                    // A top handle reverses the sign, since dragging down shrinks the element; the
                    // Top shift keeps the bottom edge still.
                    if (d.Height - e.VerticalChange > 0)
                    {
                        d.Height = d.Height - e.VerticalChange;
                        Canvas.SetTop(d, Canvas.GetTop(d) + e.VerticalChange);
                    }
                    break;
                case VerticalAlignment.Bottom:
                    // Bottom handles change only Height; the top stays where it is.
                    if (d.Height + e.VerticalChange > 0)
                    {
                        d.Height = d.Height + e.VerticalChange;
                    }
                    break;
            }

            switch (thumb.HorizontalAlignment)
            {
                case HorizontalAlignment.Left:
                    // Here a Line also moves its end point. X2 changes by the same amount as Width,
                    // so the drawn line lengthens with its box. For the left edge, Left also
                    // shifts so the right end stays fixed.
                    if (d is Line)
                    {
                        Line line = d as Line;
                        // The test uses X2, not Width, so a line can shrink only while X2 stays
                        // positive.
                        if (line.X2 - e.HorizontalChange > 0)
                        {
                            line.X2 = line.X2 - e.HorizontalChange;
                            d.Width = d.Width - e.HorizontalChange;
                            Canvas.SetLeft(d, Canvas.GetLeft(d) + e.HorizontalChange);
                        }
                    }
                    else if (d.Width - e.HorizontalChange > 0)
                    {
                        d.Width = d.Width - e.HorizontalChange;
                        Canvas.SetLeft(d, Canvas.GetLeft(d) + e.HorizontalChange);
                    }
                    break;
                case HorizontalAlignment.Right:
                    if (d is Line)
                    {
                        Line line = d as Line;
                        if (line.X2 + e.HorizontalChange > 0)
                        {
                            line.X2 = line.X2 + e.HorizontalChange;
                            d.Width = d.Width + e.HorizontalChange;
                        }
                    }
                    else if (d.Width + e.HorizontalChange > 0)
                    {
                        d.Width = d.Width + e.HorizontalChange;
                    }
                    break;
            }

            // Raised after every delta with the adorned element as sender, even if both size
            // checks rejected the step.
            if (this.SizeChanged != null)
            {
                SizeEventArgs args = new SizeEventArgs();
                args.ElementSize = new Size(d.Width, d.Height);
                this.SizeChanged(d, args);
            }
            // Marks the drag delta as handled so it is not passed on to other listeners.
            e.Handled = true;
        }

        /// <summary>
        /// Width and Height become explicit only in OnThumbDragDelta, so a click with no drag can
        /// report NaN for an auto-sized element.
        /// </summary>
        private void OnThumbDragCompleted(object sender, DragCompletedEventArgs args)
        {
            FrameworkElement d = this.AdornedElement as FrameworkElement;
            {
                if (d != null)
                {
                    SizeEventArgs e = new SizeEventArgs();
                    {
                        // The size is read after the final delta, so listeners get the finished
                        // size.
                        e.ElementSize = new Size(d.Width, d.Height);
                    };
                    ;
                    if (this.SizeChangeCompleted != null)
                    {
                        this.SizeChangeCompleted(d, e);
                    }
                }
            }
        }

        /// <summary>
        /// Runs before any delta, so for an auto-sized element the reported size is NaN; listeners
        /// get the pre-drag Width and Height.
        /// </summary>
        private void OnThumbDragStarted(object sender, DragStartedEventArgs args)
        {
            FrameworkElement d = this.AdornedElement as FrameworkElement;
            {
                if (d != null)
                {
                    SizeEventArgs e = new SizeEventArgs();
                    {
                        e.ElementSize = new Size(d.Width, d.Height);
                    };
                    ;
                    if (this.SizeChangeStarted != null)
                    {
                        this.SizeChangeStarted(d, e);
                    }
                }
            }
        }
    }
}
