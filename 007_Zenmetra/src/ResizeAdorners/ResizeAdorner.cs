/*
 * Lets the user drag the two ends of a Line on a Canvas to change its horizontal extent. The
 * constructor builds two edge thumbs and gives each its own ThumbContext, whose ResizeByDrag
 * handles that thumb's DragDelta. The thumbs sit in a VisualCollection that WPF reads through
 * VisualChildrenCount and GetVisualChild, and ArrangeOverride places them at the line's ends. A
 * drag on the left thumb shifts Canvas.Left and shrinks X2, and a drag on the right thumb changes
 * only X2. Helpers also build a move thumb drawn as a translucent ellipse that shifts the
 * element's Canvas position.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ResizeAdorners
{
    internal partial class ResizeAdorner : Adorner
    {
        // The corner thumbs and the visual children that ArrangeOverride and GetVisualChild use.
        private Thumb leftThumb, rightThumb;
        private VisualCollection visuals;

        public ResizeAdorner(UIElement adornedElement) : base(adornedElement)
        {
            // The collection must exist before any thumb is added, because AddVisualChild adds
            // into it.
            visuals = new VisualCollection(this);
            leftThumb = CreateResizeThumb((Cursor)GetSizeWECursor(), HorizontalAlignment.Left, VerticalAlignment.Center);
            rightThumb = CreateResizeThumb((Cursor)GetSizeWECursor(), HorizontalAlignment.Right, VerticalAlignment.Center);
            AddVisualChild(visuals, leftThumb);
            AddVisualChild(visuals, rightThumb);
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Each 6x6 rectangle starts 6 units up and left of its point, so its bottom-right
            // corner touches that point. The left thumb is tied to the element's origin and does
            // not use X1 or Y1.
            double offset = 6d;
            Size thumbSize = new Size(6, 6);

            leftThumb.Arrange(new Rect(new Point(-offset, -offset), thumbSize));

            Line line = AdornedElement as Line;
            rightThumb.Arrange(new Rect(new Point(line.X2 - offset, line.Y2 - offset), thumbSize));

            return finalSize;
        }

        /// <summary>
        /// Width and Height are NaN when they are left automatic, and subtracting from NaN still
        /// gives NaN. Copying RenderSize first gives the resize code real numbers to change.
        /// </summary>
        private void EnsureElementSize(FrameworkElement element)
        {
            if (double.IsNaN(element.Width))
            {
                element.Width = element.RenderSize.Width;
            }

            if (double.IsNaN(element.Height))
            {
                element.Height = element.RenderSize.Height;
            }
        }

        private Thumb CreateMoveThumb()
        {
            Thumb moveThumb = new Thumb();
            moveThumb.Width = 6;
            moveThumb.Height = 6;
            moveThumb.Cursor = Cursors.SizeAll;

            // The template replaces the Thumb's default look with the ellipse, which is filled
            // with the translucent brush.
            ControlTemplate template = new ControlTemplate(typeof(Thumb));
            template.VisualTree = CreateEllipseFactory(CreateMoveBrush());
            moveThumb.Template = template;

            moveThumb.DragDelta += MoveThumb_DragDelta;

            return moveThumb;
        }

        private Thumb CreateResizeThumb(Cursor cursor, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            // A separate context per thumb lets the shared handler read that thumb's alignments
            // and so decide which edge moves.
            ThumbContext context = new ThumbContext();
            context.adorner = this;

            Thumb resizeThumb = new Thumb();
            resizeThumb.Background = Brushes.Transparent;
            resizeThumb.BorderBrush = Brushes.Transparent;
            resizeThumb.BorderThickness = new Thickness(0, 0, 0, 0);
            resizeThumb.Width = 6;
            resizeThumb.Height = 6;
            resizeThumb.HorizontalAlignment = horizontalAlignment;
            resizeThumb.VerticalAlignment = verticalAlignment;
            resizeThumb.Cursor = cursor;
            context.thumb = resizeThumb;

            context.thumb.DragDelta += context.ResizeByDrag;

            return context.thumb;
        }

        private Brush CreateMoveBrush()
        {
            // The text is parsed by the same Geometry converter that XAML uses for path markup.
            string geometryText = Resources2.ResourceLookup.GetString2(27214);
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Geometry));
            Geometry geometry = (Geometry)converter.ConvertFrom(geometryText);

            // The shape is outlined by a 1-unit gray pen with a transparent fill, and Stretch.Fill
            // scales it to the brush's area.
            TileBrush brush = new DrawingBrush(new GeometryDrawing(Brushes.Transparent, new Pen(Brushes.Gray, 1), geometry));
            brush.Stretch = Stretch.Fill;

            return brush;
        }

        private FrameworkElementFactory CreateEllipseFactory(Brush fill)
        {
            // This changes the brush that is passed in, so that brush must not be frozen.
            fill.Opacity = 0.6;

            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Ellipse));
            factory.SetValue(Shape.FillProperty, fill);
            factory.SetValue(Shape.StrokeProperty, Brushes.White);
            factory.SetValue(Shape.StrokeThicknessProperty, 1d);

            return factory;
        }

        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return visuals.Count;
            }
        }

        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement element = AdornedElement as FrameworkElement;
            if (element != null)
            {
                // An unset Canvas position reads as NaN, so it counts as 0. For example, with Left
                // unset and a 15-unit drag, Left becomes 15.
                Canvas.SetLeft(element, (double.IsNaN(Canvas.GetLeft(element)) ? 0d : Canvas.GetLeft(element)) + e.HorizontalChange);
                Canvas.SetTop(element, (double.IsNaN(Canvas.GetTop(element)) ? 0d : Canvas.GetTop(element)) + e.VerticalChange);
            }
        }

        internal static object GetSizeWECursor()
        {
            return Cursors.SizeWE;
        }

        internal static int AddVisualChild(object visuals, object visual)
        {
            // Casts both arguments and throws if they are not a VisualCollection and a Visual. It
            // returns the index that Add gives the new child.
            return ((VisualCollection)visuals).Add((Visual)visual);
        }

        private sealed partial class ThumbContext
        {
            public ResizeAdorner adorner;
            public Thumb thumb;
            public void ResizeByDrag(object sender, DragDeltaEventArgs e)
            {
                FrameworkElement element = adorner.AdornedElement as FrameworkElement;
                if (element == null)
                {
                    return;
                }

                adorner.EnsureElementSize(element);

                // Only Top and Bottom thumbs change the height. A Center thumb matches neither
                // case. Each change is kept only if the height stays above 20.
                switch (thumb.VerticalAlignment)
                {
                    case VerticalAlignment.Top:
                        // For example, with Height 50 and a drag of 10, the height becomes 40 and
                        // Top moves down 10, so the bottom edge stays where it was.
                        if (element.Height - e.VerticalChange > 20)
                        {
                            element.Height -= e.VerticalChange;
                            Canvas.SetTop(element, Canvas.GetTop(element) + e.VerticalChange);
                        }
                        break;
                    case VerticalAlignment.Bottom:
                        if (element.Height + e.VerticalChange > 20)
                        {
                            element.Height += e.VerticalChange;
                        }
                        break;
                }

                // The cast gives null when the adorned element is not a Line.
                Line line = element as Line;

                switch (thumb.HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        // The line moves by the drag and X2 shrinks by it, so the left end follows
                        // the drag and the right end stays put, while X2 would stay above 20.
                        if (line.X2 - e.HorizontalChange > 20)
                        {
                            line.X2 -= e.HorizontalChange;
                            Canvas.SetLeft(element, (double.IsNaN(Canvas.GetLeft(element)) ? 0d : Canvas.GetLeft(element)) + e.HorizontalChange);
                        }
                        break;
                    case HorizontalAlignment.Right:
                        // For example, with X2 at 25 and a drag of -10, X2 would become 15, which
                        // is not above 20, so the drag is ignored.
                        if (line.X2 + e.HorizontalChange > 20)
                        {
                            line.X2 += e.HorizontalChange;
                        }
                        break;
                }

                // Marking the event handled keeps it from bubbling up to the Thumb's ancestors.
                e.Handled = true;
            }
        }
    }
}
