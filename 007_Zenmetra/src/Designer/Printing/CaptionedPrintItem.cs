/*
 * Designer print item that keeps a text value and a boolean beside its inherited geometry, and
 * holds its rectangle inside a given canvas size. MoveTo follows the pointer only between
 * StartDrag and StopDrag, using the grab offsets that StartDrag records, and then clamps. Move
 * shifts by a delta and then clamps.
 */
using BarcodeLib;
using System;
using System.Drawing;
using System.Linq;
using Zenmetra.Controls;

namespace Designer.Printing
{
    internal class CaptionedPrintItem : PrintItem
    {
        /// <summary>
        /// Backing field, read and written only through GetCaption and SetCaption; nothing checks
        /// the value, so null is stored as given.
        /// </summary>
        string _textCode;
        bool _isQRCode = false;
        public string GetCaption()
        {
            return _textCode;
        }

        public void SetCaption(string value)
        {
            _textCode = value;
        }

        public bool GetFlag()
        {
            return _isQRCode;
        }

        public void SetFlag(bool value)
        {
            _isQRCode = value;
        }

        /// <summary>
        /// 考察给定的点是否该项中
        /// </summary>
        public override bool HitTest(Point pt)
        {
            return Bounds.Contains(pt);
        }
        /// <summary>
        /// 考察鼠标Click对象是不是该控件的占位符
        /// </summary>
        public override bool HitResizeTest(Point pt)
        {
            // The resize handle is a _resizeL square in the bottom-right corner of Bounds: Bounds
            // (10,20,100,50) with _resizeL 7 gives (103,63,7,7), so points with x 103..109 and y
            // 63..69 hit.
            Rectangle rcResize = new Rectangle(Bounds.X + Bounds.Width - _resizeL,
                                               Bounds.Y + Bounds.Height - _resizeL,
                                               _resizeL,
                                               _resizeL);
            return rcResize.Contains(pt);
        }
        /// <summary>
        /// 移动到
        /// </summary>
        public override void MoveTo(Point pt, Size size)
        {
            if (IsMoving)
            {
                // Subtracting the offsets keeps the grabbed point under the pointer: Rect at
                // (40,30) grabbed at (50,35) gives offsets (10,5), so a pointer at (80,60) places
                // it at (70,55).
                _rect.Location = new Point(pt.X - OffsetX, pt.Y - OffsetY);
            }
            //边界处理
            if (_rect.X < 0)
            {
                _rect.X = 0;
            }
            if (_rect.Y < 0)
            {
                _rect.Y = 0;
            }
            // Right and bottom are checked after left and top here, so an item wider than size
            // ends at a negative X; Move checks them first and ends at 0 instead.
            if (_rect.Right > size.Width)
            {
                // Pulls the item back flush with the edge: size width 200 and a 50-wide item at X
                // 180 gives Right 230, so X becomes 150.
                _rect.X = size.Width - _rect.Width;
            }
            if (_rect.Bottom > size.Height)
            {
                _rect.Y = size.Height - _rect.Height;
            }
        }

        /// <summary>
        /// 偏移量进行移动
        /// </summary>
        public override void Move(int offsetX, int offsetY, Size size)
        {
            _rect.X += offsetX;
            _rect.Y += offsetY;
            //边界处理
            if (_rect.Right > size.Width)
            {
                _rect.X = size.Width - _rect.Width;
            }
            if (_rect.Bottom > size.Height)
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
    }
}
