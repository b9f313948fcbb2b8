/*
 * Shows two measurement tooltips, one along the bottom and one along the right side of an element,
 * while it is being resized or while a line shape's point is dragged. AddAdorner and
 * AddLineAdorner attach an adorner and wire its drag-start, drag and drag-end events to shared
 * static handlers. Start calls Show, each drag step rewrites the tooltips' text, width and offset,
 * and end calls Close. Because the tooltips, popup and adorners are static, only one element is
 * measured at a time.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Shapes;
using App.Adorners;
using Zenmetra.Utility;
using Units;

namespace Zenmetra.Controls
{
    public static partial class FrameworkElementAdorner
    {
        /// <summary>
        /// Shared by every element; each Show repositions these same two tooltips.
        /// </summary>
        private static ToolTip _verticalToolTip;
        private static ToolTip _horizontalToolTip;
        /// <summary>
        /// Set by the latest AddAdorner call and opened by popup_Opened.
        /// </summary>
        private static Popup _popup;
        // The one resize adorner and the one line adorner that are shown at a time.
        private static ResizeAdorner Adorner;
        private static LineAdorner LineAdorner;
        /// <summary>
        /// Reads the "OraTableHeaderStyle" resource, so Application.Current must exist when the
        /// class is first used; if the resource is not a Style, the tooltips get a null style.
        /// </summary>
        static FrameworkElementAdorner()
        {
            var style = Application.Current.Resources["OraTableHeaderStyle"] as Style;
            _verticalToolTip = new ToolTip() { Style = style };
            _horizontalToolTip = new ToolTip() { Style = style };
        }

        /// <summary>
        /// ÏÔʾ±ê³ß
        /// </summary>
        public static void Show(FrameworkElement element)
        {
            FontFamily fontFamily = new FontFamily("Î¢ÈíÑźÚ");
            _verticalToolTip.Foreground = Brushes.Black;
            _verticalToolTip.FontFamily = fontFamily;
            _verticalToolTip.FontSize = 10;
            _verticalToolTip.FontStyle = FontStyles.Normal;
            _verticalToolTip.FontWeight = FontWeights.Normal;
            _verticalToolTip.IsOpen = true;
            _verticalToolTip.Placement = PlacementMode.Relative;
            _verticalToolTip.PlacementTarget = element;

            // Width and offset are in element units. For a 200x100 element this tooltip is 200
            // wide and sits 105 below the element's top.
            _verticalToolTip.Width = element.Width;
            _verticalToolTip.VerticalOffset = element.Height + 5;
            _horizontalToolTip.Foreground = Brushes.Black;
            _horizontalToolTip.FontFamily = fontFamily;
            _horizontalToolTip.FontSize = 10;
            _horizontalToolTip.FontStyle = FontStyles.Normal;
            _horizontalToolTip.FontWeight = FontWeights.Normal;
            _horizontalToolTip.Placement = PlacementMode.Relative;
            _horizontalToolTip.PlacementTarget = element;
            // For the same 200x100 element this tooltip is 100 wide at horizontal offset 220; the
            // 90-degree rotation below turns it to run down the right edge.
            _horizontalToolTip.Width = element.Height;
            _horizontalToolTip.HorizontalOffset = element.Width + 20;
            _horizontalToolTip.IsOpen = true;
            _horizontalToolTip.LayoutTransform = new RotateTransform(90, _horizontalToolTip.ActualWidth / 2, _horizontalToolTip.ActualHeight / 2);
        }

        /// <summary>
        ///  ¹Ø±Õ±ê³ß
        /// </summary>
        public static void Close()
        {
            _verticalToolTip.IsOpen = false;
            _horizontalToolTip.IsOpen = false;
        }

        /// <summary>
        /// ÔŚÔªËØÖĐĚíźÓAdorner
        /// </summary>
        public static void AddAdorner(this FrameworkElement element,Popup popup)
        {
            // Any earlier resize adorner is removed from this element's layer before the new one
            // is made, keeping a single resize adorner in use.
            AdornerLayer l = AdornerLayer.GetAdornerLayer(element);
            if (Adorner != null)
            {
                l.Remove(Adorner);
            }
            // The second argument is true only when the element is a DataGrid.
            Adorner = new ResizeAdorner(element, element is DataGrid);
            Adorner.AddSizeChangeStarted(DragStartEvent);
            Adorner.AddSizeChanged(SizeAdoner_SizeChanged);
            Adorner.AddSizeChangeCompleted(DragEndEvent);
            _popup = popup;
            Adorner.AddPopupRequested(popup_Opened);
            l.Add(Adorner);
        }

        public static void AddLineAdorner(this FrameworkElement shape)
        {
            AdornerLayer l = AdornerLayer.GetAdornerLayer(shape);
            if (LineAdorner != null)
            {
                l.Remove(LineAdorner);
            }
            // The `as` cast yields null when the element is not a Shape.
            LineAdorner = new LineAdorner(shape as Shape);
            LineAdorner.DragStartEvent += DragStartEvent;
            LineAdorner.DragDeltaForPointEvent += DragEventHandler;
            LineAdorner.DragEndEvent += DragEndEvent;
            l.Add(LineAdorner);
        }

        /// <summary>
        /// Î˘µ÷ĎßşÍVerticalToolTiphÍHorizontalToolTipµÄ´óĐˇ
        /// </summary>
        private static void DragEventHandler(object c, object d)
        {
            // The point's coordinates are truncated to int before conversion and the result is
            // rounded to one decimal, so X = 150.7 is converted as 150.
            _verticalToolTip.Content = Math.Round(UnitConverter.ToMillimeters(96f, (int)((PointEventArgs)d).Point.X), 1);
            _horizontalToolTip.Content = Math.Round(UnitConverter.ToMillimeters(96f, (int)((PointEventArgs)d).Point.Y), 1);

            // This mirrors Show, using the dragged point in place of the element's size.
            _verticalToolTip.Width = ((PointEventArgs)d).Point.X;
            _horizontalToolTip.Width = ((PointEventArgs)d).Point.Y;
            _verticalToolTip.VerticalOffset = ((PointEventArgs)d).Point.Y + 5;
            _horizontalToolTip.HorizontalOffset = ((PointEventArgs)d).Point.X + 20;
        }

        private static void DragEndEvent(object c, object d)
        {
            Close();
        }

        private static void DragStartEvent(object c, object d)
        {
            // The event sender is cast directly, so whatever raises the start event must pass a
            // FrameworkElement as sender.
            var element = (FrameworkElement)c;
            Show(element);
        }

        private static void SizeAdoner_SizeChanged(object c, object d)
        {
            // This is the same conversion as DragEventHandler, applied to the new element width
            // and height instead of a point.
            _verticalToolTip.Content = Math.Round(UnitConverter.ToMillimeters(96f, (int)((SizeEventArgs)d).ElementSize.Width), 1);
            _horizontalToolTip.Content = Math.Round(UnitConverter.ToMillimeters(96f, (int)((SizeEventArgs)d).ElementSize.Height), 1);


            _verticalToolTip.Width = ((SizeEventArgs)d).ElementSize.Width;
            _verticalToolTip.VerticalOffset = ((SizeEventArgs)d).ElementSize.Height + 5;

            _horizontalToolTip.HorizontalOffset = ((SizeEventArgs)d).ElementSize.Width + 20;
            _horizontalToolTip.Width =((SizeEventArgs)d).ElementSize.Height;
        }

        public static void RemoveLineAdorner(this FrameworkElement element)
        {
            
        }

        //ŇĆłýAdorner
        public static void RemoveAdorner(this FrameworkElement element)
        {
            // Only the adorner's visual list is cleared; the adorner stays in its layer and the
            // field stays set, so a later AddAdorner still removes it.
            if (Adorner != null)
            {
                Adorner.GetVisuals().Clear();
            }
        }

        private static void popup_Opened(object sender, EventArgs e)
        {
            // Opens whichever popup the most recent AddAdorner call stored, whichever adorner
            // raised the request.
            _popup.IsOpen = true;
        }
    }
}
