/*
 * Draws a rectangular text field on a GDI+ surface and lets it be dragged, nudged and resized
 * inside a canvas of a given size. Paint fixes up the size, font size and rectangle, then draws a
 * translucent box, an optional image, a corner resize marker and the Label-then-Caption text.
 * Paint copies Rect into Bounds, and the two hit tests read Bounds, so they use the area from the
 * last paint. MoveTo, Move and ResizeTo change _rect and clamp it to the canvas size.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Zenmetra.ViewModels;

namespace Zenmetra.Controls
{
    /// <summary>
    /// 文本域
    /// </summary>
    public class FieldItem : FieldLabelItemBase
    {
        /// <summary>
        /// Passes fixed starting geometry values to the base constructor.
        /// </summary>
        public FieldItem() : base(10, 10, 150, 20) { }

        private string _name;
        /// <summary>
        /// 域名
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }

        private string _caption;
        /// <summary>
        /// Text is Label followed by Caption; a null part adds nothing to the concatenation, so if
        /// both are null nothing is drawn.
        /// </summary>
        private string _label;
        /// <summary>
        /// 标题
        /// </summary>
        public string Caption { get { return _caption; } set { _caption = value; } }

        /// <summary>
        /// 标签
        /// </summary>
        public string Label { get { return _label; } set { _label = value; } }

        /// <summary>
        /// 文本
        /// </summary>
        private string Text { get { return Label + Caption; } }

        private string _imagePath;
        /// <summary>
        /// 图片地址
        /// </summary>
        public string ImagePath { get { return _imagePath; } set { _imagePath = value; } }

        /// <summary>
        /// When true, Paint loads ImagePath from disk on every paint.
        /// </summary>
        private bool _isDrawing;
        /// <summary>
        /// 绘制图片标记
        /// </summary>
        public bool IsDrawing { get { return _isDrawing; } set { _isDrawing = value; } }

        /// <summary>
        /// 绘制
        /// </summary>
        internal override void Paint(Graphics g)
        {
            // These steps enforce the minimum size and a default font size of 10 when none was
            // set.
            if (Width < _minWidth) Width = _minWidth;
            if (Height < _minHeight) Height = _minHeight;
            if (FontSize.Equals(0f)) FontSize = 10f;
            // Rect is built from X, Y, Width and Height only while it is empty, so later changes
            // to X or Y do not move an existing rectangle.
            if (Rect == Rectangle.Empty) Rect = new Rectangle(X, Y, Width, Height);
            Bounds = Rect;

            Pen p;
            SolidBrush b;
            if (IsSelected)
                p = new Pen(Color.Red, 2);
            else
                p = new Pen(Color.Black, 1);
            // The fill uses alpha 100 of 255, so content under the box still shows through.
            b = new SolidBrush(Color.FromArgb(100, Color.LightBlue));
            g.FillRectangle(b, _rect);
            g.DrawRectangle(p, _rect);
            p.Dispose();
            b.Dispose();

            if (IsDrawing)
            {
                // The bitmap is created and disposed on each paint and stretched over Bounds. It
                // is drawn after the box and before the marker and text, which appear on top of
                // it.
                Image img = new Bitmap(ImagePath);
                g.DrawImage(img, Bounds);
                img.Dispose();
            }

            // A right triangle in the bottom-right corner serves as the resize marker. With the
            // corner at (160,30) and _resizeL at 8, the points are (160,22), (152,30) and
            // (160,30).
            Point[] ps = new Point[3];
            ps[0] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height - _resizeL);
            ps[1] = new Point(_rect.X + _rect.Width - _resizeL, _rect.Y + _rect.Height);
            ps[2] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height);
            if (IsSelected)
                g.FillPolygon(Brushes.Red, ps);
            else
                g.FillPolygon(Brushes.Black, ps);

            SmoothingMode mode = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.Default;

            FontStyle style = FontStyle.Regular;
            if (IsItalic) style |= FontStyle.Italic;
            if (IsBold) style |= FontStyle.Bold;
            if (IsUnderLine) style |= FontStyle.Underline;

            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;//string垂直居中
            format.Alignment = StringAlignment.Center;
            // Center is set first, so any Align value other than the three cases keeps the text
            // centred.
            var a = Align;
            switch (a)
            {
                case TextAlign.Left:
                    format.Alignment = StringAlignment.Near;
                    break;
                case TextAlign.Right:
                    format.Alignment = StringAlignment.Far;//string水平居右
                    break;
                case TextAlign.Center:
                    format.Alignment = StringAlignment.Center;//string水平居中
                    break;
            }

            Font f = new Font(FontFamily, FontSize, style);

            // With letter spacing, each character is drawn separately from the top-left corner and
            // the alignment format is not used. The text is then not clipped to the box.
            if (FontSpace > 0)
            {
                String text = Text;
                float sp = 2.835f;
                // FontSpace is divided by 2.835 to get the pixel gap added after each glyph.
                float fspace = FontSpace / sp;
                float x = _rect.X;
                float y = _rect.Y;
                for (int i = 0; i < text.Length; i++)
                {
                    g.DrawString(text[i].ToString(), f, Brushes.Black, x, y);
                    SizeF sizeF = g.MeasureString(text[i].ToString(), f);
                    float w = sizeF.Width;
                    // For a glyph measured 12 wide and a FontSpace of 5.67, the gap is 2, so x
                    // advances by 14.
                    x = x + w + fspace;
                }
            }
            else
            {
                RectangleF rect = new RectangleF(_rect.X, _rect.Y, _rect.Width, _rect.Height);
                g.DrawString(Text, f, Brushes.Black, rect, format);
            }
            // The font and format are created on each paint and released here.
            f.Dispose();
            format.Dispose();
        }

        /// <summary>
        /// 命中测试
        /// </summary>
        /// <remarks>
        /// 判断鼠标是否在节点矩形框内
        /// </remarks>
        public override bool HitTest(Point pt)
        {
            // Bounds is assigned in this class only in Paint, so a move or resize is not
            // hit-tested until the next paint.
            return Bounds.Contains(pt);
        }

        /// <summary>
        /// 命中缩放标记测试
        /// </summary>
        public override bool HitResizeTest(Point pt)
        {
            // The tested area is a square of side _resizeL in the bottom-right corner. It covers
            // the triangle drawn by Paint.
            return new Rectangle(Bounds.X + Bounds.Width - _resizeL, Bounds.Y + Bounds.Height - _resizeL, _resizeL, _resizeL).Contains(pt);
        }

        /// <summary>
        /// 节点移动
        /// </summary>
        public override void MoveTo(Point pt, Size size)
        {
            // Each single-pass while(true) block acts as an if statement. The left and top clamps
            // run before the right and bottom clamps, so if the rectangle is larger than the
            // canvas it keeps its right or bottom edge and X or Y can go negative.
            while (true)
            {
                // The grab offsets keep the point under the mouse fixed. With pt (50,40) and
                // offsets (5,5), the location becomes (45,35). When IsMoving is false, only the
                // clamping happens.
                if (IsMoving) _rect.Location = new Point(pt.X - OffsetX, pt.Y - OffsetY);
                while (true)
                {
                    bool flag = _rect.X >= 0;
                    if (flag) break;
                    _rect.X = 0;
                    break;
                }
                while (true)
                {
                    bool flag = _rect.Y >= 0;
                    if (flag) break;
                    _rect.Y = 0;
                    break;
                }
                while (true)
                {
                    bool flag = _rect.Right <= size.Width;
                    if (flag) break;
                    _rect.X = size.Width - _rect.Width;
                    break;
                }
                while (true)
                {
                    bool flag = _rect.Bottom <= size.Height;
                    if (flag) break;
                    _rect.Y = size.Height - _rect.Height;
                    break;
                }
                break;
            }
        }
        /// <summary>
        /// 节点移动
        /// </summary>
        public override void Move(int offsetX, int offsetY, Size size)
        {
            // The clamps run in the opposite order from MoveTo: right and bottom come first, so an
            // oversized rectangle ends with X and Y at 0.
            _rect.X += offsetX;
            _rect.Y += offsetY;
            while (true)
            {
                bool flag = _rect.Right <= size.Width;
                if (flag) break;
                _rect.X = size.Width - _rect.Width;
                break;
            }
            while (true)
            {
                bool flag = _rect.Bottom <= size.Height;
                if (flag) break;
                _rect.Y = size.Height - _rect.Height;
                break;
            }
            while (true)
            {
                bool flag = _rect.X >= 0;
                if (flag) break;
                _rect.X = 0;
                break;
            }
            while (true)
            {
                bool flag = _rect.Y >= 0;
                if (flag) break;
                _rect.Y = 0;
                break;
            }
        }
        /// <summary>
        /// 节点缩放
        /// </summary>
        public override void ResizeTo(Point pt, Size size)
        {
            while (true)
            {
                bool flag = IsResizing;
                // This return leaves the whole method, so the canvas clamps below run only while
                // resizing.
                if (!flag) return;
                // The width follows the pointer from the fixed top-left. With X at 10 and pt.X at
                // 100, the width is 90.
                _rect.Width = pt.X - _rect.X;
                while (true)
                {
                    // When IsFixHeight is set, only the width follows the pointer.
                    bool flag1 = IsFixHeight;
                    if (flag1) break;
                    _rect.Height = pt.Y - _rect.Y;
                    break;
                }
                while (true)
                {
                    bool flag1 = _rect.Width >= _minWidth;
                    if (flag1) break;
                    _rect.Width = _minWidth;
                    break;
                }
                while (true)
                {
                    bool flag1 = _rect.Height >= _minHeight;
                    if (flag1) break;
                    _rect.Height = _minHeight;
                    break;
                }
                break;
            }
            // The canvas limit is applied after the minimum-size checks, so it can shrink the box
            // below the minimum. With X at 10, a width of 90 and a canvas 80 wide, the width
            // becomes 70.
            while (true)
            {
                bool flag = _rect.Right <= size.Width;
                if (flag) break;
                _rect.Width = size.Width - _rect.X;
                break;
            }
            while (true)
            {
                bool flag = _rect.Bottom <= size.Height;
                if (flag) break;
                _rect.Height = size.Height - _rect.Y;
                break;
            }
        }
    }
}
