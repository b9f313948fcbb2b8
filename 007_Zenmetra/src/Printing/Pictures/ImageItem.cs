/*
 * Places a bitmap on a print page and draws, drags and resizes it within a page size passed in by
 * the caller. Setting ImagePath loads the bitmap at once, and Paint reloads it when it is missing.
 * Paint enforces the minimum size and mirrors the rectangle into Bounds. It draws the picture
 * stretched to _rect, or at its own size with _rect taken from the image. It then adds a selection
 * frame and a corner resize handle. MoveTo, Move and ResizeTo all edit the same _rect and clamp it
 * to the page size they receive.
 */
using System.Drawing;
using System.IO;
using Zenmetra.Controls;
using Zenmetra.Utility;

namespace Printing.Pictures
{
    internal class ImageItem : PrintItem
    {
        private int _minWidth;
        private int _minHeight;
        private object _imagePath;
        private bool _originalSize;
        private string _caption;
        private Bitmap _img;
        // Where the template keeps the picture (its copy under Data\templates, or the online path);
        // the template file records this path.
        private string _savedPath;

        /// <summary>
        /// When true, the image is drawn at its own pixel size, and both the resize handle and
        /// ResizeTo are disabled.
        /// </summary>
        public bool OriginalSize
        {
            get
            {
                return _originalSize;
            }
            set
            {
                _originalSize = value;
            }
        }

        public string GetSavedPath()
        {
            return _savedPath;
        }

        public void SetSavedPath(string value)
        {
            _savedPath = value;
        }

        public string GetCaption()
        {
            return _caption;
        }

        public void SetCaption(string value)
        {
            _caption = value;
        }

        /// <summary>
        /// The getter casts the object field back to string; the setter loads the bitmap
        /// immediately.
        /// </summary>
        public string ImagePath
        {
            get
            {
                return (string)_imagePath;
            }
            set
            {
                _imagePath = value;
                Img = ImageStamp.TextImageBuilder.LoadImage((string)_imagePath, true);
            }
        }

        public Bitmap Img
        {
            get
            {
                return _img;
            }
            private set
            {
                _img = value;
            }
        }

        internal override void Paint(Graphics c)
        {
            if (_rect.Width < _minWidth)
            {
                _rect.Width = _minWidth;
            }

            if (_rect.Height < _minHeight)
            {
                _rect.Height = _minHeight;
            }

            // The inherited Rect is filled from X, Y, Width and Height only while it is still
            // empty.
            if (Rect == Rectangle.Empty)
            {
                Rect = new Rectangle(X, Y, Width, Height);
            }

            Bounds = Rect;

            if (Img == null)
            {
                Img = ImageStamp.TextImageBuilder.LoadImage((string)_imagePath, true);
            }

            // A path starting with the looked-up prefix keeps only its file name and is loaded
            // from SysConfig.PicPath; this reload happens on every paint.
            if (_imagePath != null && ((string)_imagePath).StartsWith(Resources2.ResourceLookup.GetString2(25452)))
            {
                string text = Path.Combine(SysConfig.PicPath, Path.GetFileName((string)_imagePath));
                Img = ImageStamp.TextImageBuilder.LoadImage(text, true);
            }

            if (!OriginalSize)
            {
                c.DrawImage(Img, _rect);
            }
            else
            {
                c.DrawImage(Img, _rect.Location);
                // At original size the rectangle follows the drawn image, so a 120x80 picture in a
                // 200x150 rectangle leaves _rect at 120x80.
                if (_rect.Width != Img.Width)
                {
                    _rect.Width = Img.Width;
                }

                if (_rect.Height != Img.Height)
                {
                    _rect.Height = Img.Height;
                }
            }

            // An unselected item gets an invisible frame; a selected one gets a red frame 2 pixels
            // wide.
            Pen pen;
            if (!IsSelected)
            {
                pen = new Pen(Color.Transparent, 1f);
            }
            else
            {
                pen = new Pen(Color.Red, 2f);
            }

            c.DrawRectangle(pen, _rect.X, _rect.Y, _rect.Width, _rect.Height);

            if (OriginalSize)
            {
                return;
            }

            // The resize handle is a right triangle in the bottom-right corner with legs _resizeL
            // long: for (10,10,100,50) and _resizeL 8 the points are (110,52), (102,60) and
            // (110,60).
            Point[] array = new Point[3];
            array[0] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height - _resizeL);
            array[1] = new Point(_rect.X + _rect.Width - _resizeL, _rect.Y + _rect.Height);
            array[2] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height);

            if (!IsSelected)
            {
                c.FillPolygon(Brushes.Black, array);
            }
            else
            {
                c.FillPolygon(Brushes.Red, array);
            }
        }

        /// <summary>
        /// While moving, the top-left corner goes to the pointer minus the grab offset. Page 800
        /// wide, width 100, pointer X 780, OffsetX 20 gives X 760; Right 860 exceeds 800, so X
        /// becomes 700.
        /// </summary>
        public override void MoveTo(Point P_0, Size P_1)
        {
            if (IsMoving)
            {
                _rect.Location = new Point(P_0.X - OffsetX, P_0.Y - OffsetY);
            }

            // Left and top are clamped before right and bottom here; Move uses the reverse order.
            if (_rect.X < 0)
            {
                _rect.X = 0;
            }

            if (_rect.Y < 0)
            {
                _rect.Y = 0;
            }

            if (_rect.Right > P_1.Width)
            {
                _rect.X = P_1.Width - _rect.Width;
            }

            if (_rect.Bottom > P_1.Height)
            {
                _rect.Y = P_1.Height - _rect.Height;
            }
        }

        /// <summary>
        /// Shifts by P_0 and P_1 and clamps last to the left and top, so X 5 moved by -10 ends at
        /// 0.
        /// </summary>
        public override void Move(int P_0, int P_1, Size P_2)
        {
            _rect.X += P_0;
            _rect.Y += P_1;

            if (_rect.Right > P_2.Width)
            {
                _rect.X = P_2.Width - _rect.Width;
            }

            if (_rect.Bottom > P_2.Height)
            {
                _rect.Y = P_2.Height - _rect.Height;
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

        /// <summary>
        /// Moves the bottom-right corner to P_0, keeping the height when IsFixHeight is set.
        /// </summary>
        public override void ResizeTo(Point P_0, Size P_1)
        {
            if (!IsResizing || OriginalSize)
            {
                return;
            }

            _rect.Width = P_0.X - _rect.X;
            if (!IsFixHeight)
            {
                _rect.Height = P_0.Y - _rect.Y;
            }

            if (_rect.Width < _minWidth)
            {
                _rect.Width = _minWidth;
            }

            if (_rect.Height < _minHeight)
            {
                _rect.Height = _minHeight;
            }

            // The page clamp runs after the minimum, so the page wins: X 50, pointer X 300 and
            // page width 250 give width 200.
            if (_rect.Right > P_1.Width)
            {
                _rect.Width = P_1.Width - _rect.X;
            }

            if (_rect.Bottom > P_1.Height)
            {
                _rect.Height = P_1.Height - _rect.Y;
            }
        }

        internal static void Initialize()
        {
            Startup.Initializer.Warmup();
        }
    }
}
