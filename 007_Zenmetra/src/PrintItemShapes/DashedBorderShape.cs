/*
 * Draws a rectangular border with a chosen dash style and line weight, and handles the hit
 * testing, moving and resizing the base line item expects. Paint enforces the minimum size, copies
 * Rect into Bounds and draws a filled triangle in the bottom-right corner as a resize handle,
 * which HitResizeTest matches with a square of the same side. Move, MoveTo and ResizeTo edit the
 * backing rectangle directly and keep it inside the container size they are given.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using Printing.Lines;

namespace PrintItemShapes
{
    internal sealed partial class DashedBorderShape : LineItem
    {
        /// <summary>
        /// These are the lower limits for width and height, applied in Paint and again in ResizeTo.
        /// </summary>
        private int _minWidth;
        private int _minHeight;
        public DashedBorderShape()
            : this(10, 10, 100, 100, 1, DashStyle.Solid)// //设定默认大小
        {

        }

        public DashedBorderShape(int x, int y, int width, int height, float weight, DashStyle style)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Weight = weight;
            Style = style;
        }
        internal override void Paint(Graphics g)
        {
            Pen pen;
            Point[] tr;
            bool isWidthDirection = (Width >= this._minWidth);
            if (!isWidthDirection)
            {
                Width = this._minWidth;
            }
            bool isHeightDirection = (Height >= this._minHeight);
            if (!isHeightDirection)
            {
                Height = this._minHeight;
            }
            // Rect is built from X, Y, Width and Height only while it is still empty, so later
            // moves and resizes are not overwritten here.
            if (Rect == Rectangle.Empty)
            {
                Rect = new Rectangle(X, Y, Width, Height);
            }
            Bounds = Rect;
            // Selected items are outlined in red and others in black, both with the same weight
            // and dash style.
            if (IsSelected)
            {
                pen = new Pen(Color.Red, Weight);
                pen.DashStyle = Style;
            }
            else 
            {
                pen = new Pen(Color.Black, Weight);
                pen.DashStyle = Style;
            }
            g.DrawRectangle(pen, _rect.X, _rect.Y, _rect.Width, _rect.Height);
            pen.Dispose();
            // The legs of this right triangle are _resizeL long, at the bottom-right corner: for a
            // rectangle at (10,10) sized 100x100 with _resizeL 8, the points are (110,102),
            // (102,110) and (110,110).
            tr = new Point[3];
            tr[0] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height - _resizeL);
            tr[1] = new Point(_rect.X + _rect.Width - _resizeL, _rect.Y + _rect.Height);
            tr[2] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height);
            if (IsSelected)
            {
                g.FillPolygon(Brushes.Red, tr);
            }
            else
            {
                g.FillPolygon(Brushes.Black, tr);
            }
        }
        public override bool HitTest(Point p)
        {
            bool result = Bounds.Contains(p);  //判断HitTest是否
            return result;
        }
        public override bool HitResizeTest(Point p)
        {
            System.Drawing.Rectangle rectT = new System.Drawing.Rectangle(Bounds.X + Bounds.Width - _resizeL, Bounds.Y + Bounds.Height - _resizeL, _resizeL, _resizeL);
            bool result = rectT.Contains(p);
            return result;
        }
        //将控件移至参数所在点
        public override void MoveTo(Point location, Size containerSize)
        {
            if (IsMoving)
            {
                _rect.Location = new Point(location.X - OffsetX, location.Y - OffsetY);
            }
            // Clamping runs whether or not IsMoving is set; left and top come first, so for a
            // rectangle wider than the container the right-edge rule wins and X ends up negative.
            bool isLeftWidth        = (_rect.X >= 0);
            if (!isLeftWidth)
            {
                _rect.X = 0;
            }
            bool isAboveHeight      = (_rect.Y >= 0);
            if (!isAboveHeight)
            {
                _rect.Y = 0;
            }
            bool isRightWidth       = (_rect.Right <= containerSize.Width);
            if (!isRightWidth)
            {
                _rect.X = containerSize.Width - _rect.Width;
            }
            bool isBelowHeight      = (_rect.Bottom <= containerSize.Height);
            if (!isBelowHeight)
            {
                _rect.Y = containerSize.Height - _rect.Height;
            }
        }
        public override void Move(int dx, int dy, Size containerSize)
        {
            _rect.X += dx;   //移动高度数值
            _rect.Y += dy;   //移动宽度数值
            // Right and bottom are clamped before left and top, the reverse of MoveTo, so an
            // oversized rectangle is pinned at 0. Example: container width 200, width 50, X 170
            // plus dx 30 gives Right 250, so X becomes 150.
            bool isRightWidth = (_rect.Right <= containerSize.Width);
            if (!isRightWidth)
            {	//标签结束位置大于标签右侧位置
                _rect.X = containerSize.Width - _rect.Width;
            }
            bool isBelowHeight = (_rect.Bottom <= containerSize.Height);
            if (!isBelowHeight)
            {
                _rect.Y = containerSize.Height - _rect.Height;
            }
            bool isLeftWidth = (_rect.X >= 0);
            if (!isLeftWidth)
            {
                _rect.X = 0;
            }
            bool isAboveHeight = (_rect.Y >= 0);
            if (!isAboveHeight)
            {
                _rect.Y = 0;
            }
        }
        public override void ResizeTo(System.Drawing.Point p, Size containerSize)
        {
            bool isResizable = IsResizing;
            if (!isResizable)
            {
                return;
            }
            // Size runs from the fixed top-left corner to the pointer, and with IsFixHeight only
            // the width follows it.
            _rect.Width = p.X - _rect.X;
            bool isFixHeight = IsFixHeight;
            if (!isFixHeight)
            {
                _rect.Height = p.Y - _rect.Y;
            }
            bool isThan = _rect.Width >= this._minWidth;
            if (!isThan)
            {
                _rect.Width = this._minWidth;
            }
            bool isGreater = _rect.Height >= this._minHeight;
            if (!isGreater)
            {
                _rect.Height = this._minHeight;
            }
            // The container limit comes after the minimum, so it wins: X 120, pointer X 300 and
            // container width 250 give Width 180 and Right 300, so Width becomes 130.
            bool isWidthContaien = _rect.Right <= containerSize.Width;
            if (!isWidthContaien)
            {
                _rect.Width = containerSize.Width - _rect.X;
            }
            bool isLegalityHeight = _rect.Bottom <= containerSize.Height;
            if (!isLegalityHeight)
            {
                _rect.Height = containerSize.Height - _rect.Y;
            }
        }
    }
}
