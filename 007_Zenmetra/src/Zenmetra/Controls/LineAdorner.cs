/*
 * Shows two square drag handles on a WPF Line shape and turns handle drags into changes of the
 * line's X2 and canvas position. The constructor builds both thumbs through CreateThumb and
 * registers them in VisCollec, so GetVisualChild and VisualChildrenCount expose them to layout and
 * rendering; it also forwards drag start and end as events. ArrangeOverride places the left handle
 * just before the line's origin and the right handle at its end point. Each DragDelta edits the
 * line directly, then raises DragDeltaForPointEvent with the new end point.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Zenmetra.Controls
{
    public partial class LineAdorner:Adorner
    {
        /// <summary>
        /// Holds the handle thumbs; anything added here becomes a visual child of the adorner,
        /// which is how the thumbs get drawn and receive mouse input.
        /// </summary>
        public VisualCollection VisCollec { get; set; }
        public event EventHandler<SizeEventArgs> DragDeltaEvent;
        /// <summary>
        /// Raised on every drag step of either handle, with the line as sender and its current X2,
        /// Y2 as the point.
        /// </summary>
        public event EventHandler<PointEventArgs> DragDeltaForPointEvent;
        public event EventHandler<SizeEventArgs> DragStartEvent;
        public event EventHandler<SizeEventArgs> DragEndEvent;

        public LineAdorner(Shape adornedElement) : base(adornedElement)
        {
            // The collection must exist before the thumbs are added, since VisualChildrenCount and
            // GetVisualChild read it.
            VisCollec = new VisualCollection(this);
            leftThumb = CreateThumb(Cursors.SizeWE, HorizontalAlignment.Left, VerticalAlignment.Center);
            rightThumb = CreateThumb(Cursors.SizeWE, HorizontalAlignment.Right, VerticalAlignment.Center);
            foreach (Thumb t in new[] { leftThumb, rightThumb })
            {
                // As with the resize adorner, the adorned line is the sender of the start and end events.
                t.DragStarted += (s, e) => DragStartEvent?.Invoke(AdornedElement, new SizeEventArgs());
                t.DragCompleted += (s, e) => DragEndEvent?.Invoke(AdornedElement, new SizeEventArgs());
                VisCollec.Add(t);
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return VisCollec[index];
        }

        protected override int VisualChildrenCount => VisCollec.Count;
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Matches the 60 by 60 thumb size and rectangle geometry, so the arranged slot fits
            // each thumb exactly.
            Size desiredDeltaSize = new Size(60,60);//手动拖动坐标点的DeltaSize,可以修改

            #region 改变虚线左边的控制点的位置

            Line leftline = this.AdornedElement as Line;

            // Starting at x = -60 puts the handle's right edge on x = 0, the line's local start,
            // with the handle's top edge at Y1.
            Rect adornedElementRect = new Rect(new Point(-60, leftline.Y1), desiredDeltaSize);

            //Arrange the Adorners
            this.leftThumb.Arrange(adornedElementRect);

            #endregion

            #region 改变虚线右边的控制点的位置

            // The right handle's top-left corner sits on the end point (X2, Y2), so the handle
            // hangs to the right of and below the line's end.
            adornedElementRect = new Rect(new Point(leftline.X2, leftline.Y2), desiredDeltaSize);

            //Arrange the Adorners
            this.rightThumb.Arrange(adornedElementRect);
            #endregion

            return finalSize;
        }

        /// <summary>
        /// 得到默认可拖动点的视觉样式
        /// </summary>
        public FrameworkElementFactory GetRectFactory(Brush back)
        {
            RectangleGeometry rect = new RectangleGeometry(new Rect(0, 0, 60, 60));

            FrameworkElementFactory path = new FrameworkElementFactory(typeof(Path));
            path.SetValue(Path.DataProperty, rect);

            path.SetValue(Shape.FillProperty, back);

            path.SetValue(Shape.StrokeProperty, Brushes.SteelBlue);
            path.SetValue(Shape.StrokeThicknessProperty, 1d);
            return path;
        }


        /// <summary>
        /// 移动拖动点在虚线两端时时间处理
        /// </summary>
        private Thumb CreateThumb(Cursor cursor, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            var t = new Thumb()
                    {
                        Background = Brushes.Transparent,
                        BorderBrush = Brushes.Transparent,
                        BorderThickness = new Thickness(0, 0, 0, 0),
                        Width = 60,
                        Height = 60,
                        HorizontalAlignment = horizontalAlignment,
                        VerticalAlignment = verticalAlignment,
                        Cursor = cursor
                    };
            // Replacing the template drops the default thumb chrome, so only the square path is
            // visible while the transparent Thumb still catches the drag.
            var controlTemplate = new ControlTemplate(typeof(Thumb));

            controlTemplate.VisualTree = this.GetRectFactory(new SolidColorBrush(Colors.White));
            t.Template = controlTemplate;
            // The lambda reads this thumb's alignments on each drag, which is how one shared
            // handler body tells the left handle from the right.
            Thumb thumb = t;
            var hDragDelta = new DragDeltaEventHandler((s, e) =>
                {
                    var l = this.AdornedElement as Line;
                    if (l == null)
                    {
                        return;
                    }

                    double top;
                    double left;

                    // Both thumbs in this class are created with VerticalAlignment.Center, so this
                    // switch leaves Y2 and Canvas.Top untouched; the Top and Bottom branches would
                    // move the top edge or the bottom end while keeping Y2 above zero.
                    switch (thumb.VerticalAlignment)
                    {
                        case VerticalAlignment.Top:
                            if (l.Y2 - e.VerticalChange <= 0)
                            {
                                break;
                            }
                            l.Y2 -= e.VerticalChange;
                            top = (double)l.GetValue(Canvas.TopProperty) + e.VerticalChange;
                            l.SetValue(Canvas.TopProperty, top);
                            break;

                        case VerticalAlignment.Center:
                            break;

                        case VerticalAlignment.Bottom:
                            if (l.Y2 + e.VerticalChange <= 0)
                            {
                                break;
                            }
                            l.Y2 += e.VerticalChange;
                            break;
                    }

                    switch (thumb.HorizontalAlignment)
                    {
                        case HorizontalAlignment.Right:
                            // A step that would make X2 zero or negative is dropped whole, not
                            // clamped: X2 = 100 with a change of -120 stays 100, while a change of
                            // +15 gives 115.
                            if (l.X2 + e.HorizontalChange <= 0)
                            {
                                break;
                            }
                            l.X2 += e.HorizontalChange;
                            break;

                        case HorizontalAlignment.Center:
                            break;

                        case HorizontalAlignment.Left:
                            // Example: dragging 10 to the right turns X2 = 100 into 90 and
                            // Canvas.Left = 20 into 30, so Left + X2 stays 120.
                            if (l.X2 - e.HorizontalChange <= 0)
                            {
                                break;
                            }
                            l.X2 -= e.HorizontalChange;
                            left = (double)l.GetValue(Canvas.LeftProperty) + e.HorizontalChange;
                            l.SetValue(Canvas.LeftProperty, left);
                            break;
                    }

                    // This runs even when a guard rejected the step, so listeners then get the
                    // unchanged end point.
                    if (this.DragDeltaForPointEvent != null)
                    {
                        var pointFile = new PointEventArgs();
                        pointFile.Point = new Point(l.X2, l.Y2);
                        this.DragDeltaForPointEvent(l, pointFile);
                    }

                    // Marks the drag step handled so the routed DragDelta event goes no further.
                    e.Handled = true;
                }
            );

            t.DragDelta += hDragDelta;
            return t;
        }


        /// <summary>
        /// 左边的可拖动点
        /// </summary>
        private Thumb leftThumb;
        /// <summary>
        /// 右边的可拖动点
        /// </summary>
        private Thumb rightThumb;

    }
}
