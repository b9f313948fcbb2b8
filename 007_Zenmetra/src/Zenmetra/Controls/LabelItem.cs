/*
 * Provides a rectangular text label for a design surface: it paints itself, answers hit tests on
 * its body and on its bottom-right resize corner, and moves or resizes while staying inside a
 * given container size. Paint derives Rect from the X, Y, Width and Height values when Rect is
 * empty, copies it into Bounds, then draws from _rect. HitTest and HitResizeTest read Bounds, so
 * their results follow the last Paint, while MoveTo, Move and ResizeTo change _rect directly.
 */
using System;
using System.Linq;
using System.Drawing;
using Zenmetra.ViewModels;
using System.Drawing.Drawing2D;
using Zenmetra.BLL;

namespace Zenmetra.Controls
{
    public class LabelItem:FieldLabelItemBase
    {
        /// <summary>
        /// Lower limits applied to Width and Height in Paint and to _rect in ResizeTo.
        /// </summary>
        private int _minWidth;
        private int _minHeight;

        public LabelItem() : base(10,10,150,20)
        { 
            
        }

        public string Content { get; set; }

        internal override void Paint(Graphics g)
        {            
            Pen pen; 
            SolidBrush brush;
            Point[] pts;
            FontStyle fs;
            StringFormat sf;
            string content;
            Font font;
            float charWidth, gapX, startX, startY;
            int charCount;
            RectangleF rectf;

            // Clamping comes before Rect is derived, so a newly built Rect is never below the
            // minimum size.
            if (this.Width < _minWidth)
            {
                this.Width = _minWidth;
            }

            if (this.Height < _minHeight)
            {
                this.Height = _minHeight;
            }

            // A zero size is replaced before the Font is created, because the Font constructor
            // rejects a size of zero.
            if (this.FontSize == 0f)
            {
                this.FontSize = 10f;
            }

            // Rect is built only while it is empty, so later changes to X, Y, Width or Height do
            // not reach it here.
            if (Rect == Rectangle.Empty)
            {
                Rect = new Rectangle(this.X, this.Y, this.Width, this.Height);
            }

            this.Bounds = Rect;

            if (IsSelected)
            {
                pen = new Pen(Color.Red, 2);
            }
            else
            {
                pen = new Pen(Color.Black, 1);
            }

            // Alpha 100 out of 255 gives a translucent fill.
            brush = new SolidBrush(Color.FromArgb(100, Color.LightBlue));
            g.FillRectangle(brush, _rect);
            brush.Dispose();

            g.DrawRectangle(pen, _rect.X,_rect.Y,_rect.Width,_rect.Height);
            pen.Dispose();

            // This is the resize grip, a right triangle in the bottom-right corner: for _rect
            // (10,10,150,20) and _resizeL 8, the points are (160,22), (152,30) and (160,30).
            pts = new Point[3];
            pts[0] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height - _resizeL);
            pts[1] = new Point(_rect.X + _rect.Width - _resizeL, _rect.Y + _rect.Height);
            pts[2] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height);

            if (IsSelected)
            {
                g.FillPolygon(Brushes.Red, pts);
            }
            else
            {
                g.FillPolygon(Brushes.Black, pts);
            }

            g.SmoothingMode = SmoothingMode.Default;

            fs = FontStyle.Regular;
            if (IsUnderLine)
            {
                fs |= FontStyle.Underline;
            }

            if (IsBold)
            {
                fs |= FontStyle.Bold;
            }

            if (IsItalic)
            {
                fs |= FontStyle.Italic;
            }

            sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Center;
            // Alignment starts as Center, so any Align value not listed stays centered.
            switch (Align)
            {
                case Zenmetra.ViewModels.TextAlign.Left:
                    sf.Alignment = StringAlignment.Near;
                    break;
                case Zenmetra.ViewModels.TextAlign.Right:
                    sf.Alignment = StringAlignment.Far;
                    break;
                case TextAlign.Center:
                    sf.Alignment = StringAlignment.Center;
                    break;
            }

            content = Content ?? string.Empty;
            font = new Font(this.FontFamily, this.FontSize, fs);

            // With no positive spacing, the whole string is laid out in the rectangle by sf; the
            // spaced branch ignores sf and draws each character from the top edge.
            if (FontSpace <= 0)
            {
                rectf = new RectangleF(_rect.X, _rect.Y, _rect.Width, _rect.Height);
                g.DrawString(content, font, Brushes.Black, rectf, sf);
            }
            else
            {
                // The gap is FontSpace divided by 2.835, so a FontSpace of 5.67 gives a gap of 2.
                gapX = this.FontSpace / 2.835f;
                startX = _rect.X;
                startY = _rect.Y;
                charWidth = 0f;
                charCount = 0;
                while (charCount < content.Length)
                {
                    // The first character starts at the item's X, and each later one starts after
                    // the previous character's measured width plus the gap: with X 10, widths of 7
                    // and a gap of 2, the characters start at 10, 19 and 28.
                    if (charCount == 0)
                    {
                        startX = this.X;
                    }
                    else
                    {
                        startX = startX + charWidth + gapX;
                    }

                    // The width is measured after the position is set, so it moves the next
                    // character, not this one.
                    charWidth = g.MeasureString(content[charCount].ToString(), font).Width;
                    g.DrawString(content[charCount].ToString(), font, Brushes.Black, startX, startY);
                    charCount ++;                    
                }
            }

            font.Dispose();
            sf.Dispose();
        }

        public override bool HitTest(Point pt)
        {
            Rectangle rect =this.Bounds;

            return rect.Contains(pt);
        }

        /// <summary>
        /// A square of side _resizeL at the bottom-right of Bounds, covering the painted grip
        /// triangle.
        /// </summary>
        public override bool HitResizeTest(Point pt)
        {
            Rectangle rect = new Rectangle(this.Bounds.X + this.Bounds.Width - this._resizeL,
            this.Bounds.Y + this.Bounds.Height - this._resizeL, _resizeL, _resizeL);

            return rect.Contains(pt);
        }

        public override void MoveTo(Point pt, System.Drawing.Size size)
        {
            if (IsMoving)
            {
                // OffsetX and OffsetY keep the point where the item was grabbed under the pointer.
                this._rect.Location = new System.Drawing.Point(pt.X - this.OffsetX, pt.Y - this.OffsetY);
            }
            // The left edge is clamped before the right edge, so an item wider than the container
            // ends with a negative X: width 150 in width 100 gives X -50. Move clamps in the other
            // order and gives X 0.
            if (_rect.X < 0)
            {
                _rect.X = 0;
            }
            if (_rect.X + _rect.Width > size.Width)
            {
                _rect.X = size.Width - _rect.Width;
                
            }
            if (_rect.Y < 0)
            {
                _rect.Y = 0;
            }

            if (_rect.Y + _rect.Height > size.Height)
            {
                _rect.Y = size.Height - _rect.Height;                
            }
    
        }

        public override void Move(int offsetX, int offsetY, System.Drawing.Size size)
        {
           
                this._rect.X += offsetX;
                this._rect.Y += offsetY;
                
                if (_rect.X + _rect.Width > size.Width)
                {
                    _rect.X = size.Width - _rect.Width;
                    
                }

                if (_rect.Y + _rect.Height > size.Height)
                {
                    _rect.Y = size.Height - _rect.Height;

                }

                if (_rect.X < 0)
                {
                    _rect.X = 0; 
                }

                if (_rect.Y < 0)
                {
                    _rect.Y = 0;
                    
                }

        }

        public override void ResizeTo(Point pt, Size size)
        {
            // Only a resize in progress changes the size.
            if (!IsResizing)
            {
                return;
            }

                // The width is measured from the left edge to the pointer; a pointer left of the
                // edge gives a negative width, which the minimum clamp then raises.
                this._rect.Width = pt.X - this._rect.X;

                if (!IsFixHeight)
                {
                    this._rect.Height = pt.Y - this._rect.Y;
                }

                if (_rect.Width < _minWidth)
                {
                    _rect.Width = _minWidth;
                }

                if (_rect.Height < _minHeight)
                {
                    _rect.Height = _minHeight;
                }

                // The container trim runs after the minimum clamp, so the container limit wins
                // when the two conflict.
                if (_rect.X + _rect.Width > size.Width)
                {
                    _rect.Width = size.Width - _rect.X;
                    
                }

                if (_rect.Y + _rect.Height > size.Height)
                {
                    _rect.Height = size.Height - _rect.Y;
                    
                }
        }

    }
}
