/*
 * Draws a print item with a translucent blue fill, a QR code, a red border when selected and a
 * triangular grip at its lower-right corner, and resizes it as a square by dragging. Paint and
 * ResizeTo share the _rect field, and both clamp its side between _minSize and _maxSize; Paint
 * also copies Rect into Bounds. ResizeTo changes nothing unless IsResizing is set.
 */
using Zenmetra.Controls;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Designer.Printing;
using DesignerXml;
using Resources2;

namespace PrintItemResizing
{
internal class ResizeHandles: CaptionedPrintItem
    {
        private int _minSize;
        private int _maxSize;

        internal override void Paint(Graphics g)
        {
            Pen p;

            // Only the width is checked, but both sides are set, so an out-of-range item snaps to
            // a square of the limit size.
            if (_rect.Width < _minSize)
            {
                _rect.Width = _rect.Height = _minSize;
            }
            else if (_rect.Width > _maxSize)
            {
                _rect.Width = _rect.Height = _maxSize;
            }

            if (Rect == Rectangle.Empty)
            {
                Rect = new Rectangle(X, Y, Width, Height);
            }
            Bounds = Rect;

            if (IsSelected)
            {
                p = new Pen(Color.Red, 2);
            }
            else
            {
                p = new Pen(Color.Transparent, 1);
            }
            g.FillRectangle(new SolidBrush(Color.FromArgb(100, Color.LightBlue)), _rect);
            g.DrawRectangle(p, _rect.X, _rect.Y, _rect.Width, _rect.Height);
            DesignerItemRenderer.DrawQrCode(g, ResourceLookup.GetString2(25646), _rect.Width, _rect.Location);

            // The grip is the bottom-right corner plus the points _resizeL above it and _resizeL
            // to its left.
            Point[] point = new Point[3];
            point[0] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height - _resizeL);
            point[1] = new Point(_rect.X + _rect.Width - _resizeL, _rect.Y + _rect.Height);
            point[2] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height);
            g.FillPolygon(IsSelected ? Brushes.Red : Brushes.Black, point);
        }

        public override void ResizeTo(Point p, Size s)
        {
            if (!IsResizing)
            {
                return;
            }

            // The side follows the pointer's X only; with the pointer at X 150 and _rect.X at 100,
            // the square is 50 by 50 before clamping.
            _rect.Width = p.X - _rect.X;
            _rect.Height = _rect.Width;

            if (_rect.Width < _minSize)
            {
                _rect.Width = _rect.Height = _minSize;
            }
            else if (_rect.Width > _maxSize)
            {
                _rect.Width = _rect.Height = _maxSize;
            }

            // This trim to the area size s runs after the clamp, so near an edge the item can end
            // smaller than _minSize and no longer square.
            if (_rect.Right > s.Width)
            {
                _rect.Width = s.Width - _rect.X;
            }
            if (_rect.Bottom > s.Height)
            {
                _rect.Height = s.Height - _rect.Y;
            }
        }
    }
}
