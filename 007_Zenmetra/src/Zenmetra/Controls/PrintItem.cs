/*
 * Abstract base for items on a print designer surface. It holds each item's rectangle, a separate
 * Bounds rectangle used for hit testing, and flags for selection, dragging and resizing. A drag
 * runs StartDrag, then repeated MoveTo calls, then StopDrag; StartDrag records where inside the
 * rectangle the pointer grabbed it, so subclasses can place the item relative to the pointer.
 * MoveTo, Move, ResizeTo and Paint do nothing here and are left to subclasses, while the hit tests
 * read Bounds, which no code here keeps in step with Rect.
 */
using BarcodeLib;
using DevExpress.XtraPrinting;
using System;
using System.Drawing;

namespace Zenmetra.Controls
{
    [Serializable]
    public abstract class PrintItem
    {
        /// <summary>
        /// Position and size changed by the moving code. X, Y, Width and Height write straight into
        /// this field because Rectangle is a struct, and the Rect getter hands out a copy.
        /// </summary>
        protected Rectangle _rect;
        protected int _resizeL = 7;//控制点有效范围为7个像素
        private Rectangle _bounds;//控件的边界区域:包括控点
        private DesignerItemType _itemType;//项的类型
        private bool _isSelected;//是否选择
        private bool _isMoving = false;//是否正在移动
        private bool _isResizing = false;//是否正在缩放
        /// <summary>
        /// 是否固定高度
        /// </summary>
        bool _isFixHeight = false;
        /// <summary>
        /// true:表示设置的文本不可编辑。false:表示设置的文本可编辑
        /// </summary>
        bool _isReadOnly = false;
        /// <summary>
        /// 标题
        /// </summary>
        string _title;
        /// <summary>
        /// 移动时的偏移量
        /// </summary>
        int _offsetX = 0;
        int _offsetY = 0;

        public PrintItem()
        {
            IsReadOnly = false;
        }
        /// <summary>
        /// Stored apart from _rect; HitTest and HitResizeTest read it through this virtual
        /// property, so an override changes what counts as a hit.
        /// </summary>
        public virtual Rectangle Bounds
        {
            get { return _bounds; }
            set { _bounds = value; }
        }
        public DesignerItemType ItemType
        {
            get { return _itemType; }
            protected set { _itemType = value; }
        }
        public Rectangle Rect
        {
            get { return _rect; }
            set { _rect = value; }
        }

        public virtual int X
        {
            get { return _rect.X; }
            set { _rect.X = value; }
        }
        public virtual int Y
        {
            get { return _rect.Y; }
            set { _rect.Y = value; }
        }
        public virtual int Width
        {
            get { return _rect.Width; }
            set { _rect.Width = value; }
        }
        public virtual int Height
        {
            get { return _rect.Height; }
            set { _rect.Height = value; }
        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; }
        }
        public bool IsMoving
        {
            get { return _isMoving; }
            // The protected setter means code outside the class hierarchy can change this only
            // through StartDrag and StopDrag.
            protected set { _isMoving = value; }
        }
        public bool IsResizing
        {
            get { return _isResizing; }
            protected set { _isResizing = value; }
        }
        public bool IsFixHeight { get => _isFixHeight; set => _isFixHeight = value; }
        public bool IsReadOnly { get => _isReadOnly; set => _isReadOnly = value; }
        public virtual string Title { get => _title; set => _title = value; }
        protected int OffsetX
        {
            get { return _offsetX; }
            set { _offsetX = value; }
        }
        protected int OffsetY
        {
            get { return _offsetY; }
            set { _offsetY = value; }
        }
        //////公用方法/////
        /// <summary>
        /// 考察给定的点是否该项中
        /// </summary>
        public virtual bool HitTest(Point pt)
        {
            return Bounds.Contains(pt);
        }
        /// <summary>
        /// 考察鼠标Click对象是不是该控件的占位符
        /// </summary>
        public virtual bool HitResizeTest(Point pt)
        {
            // Rectangle.Contains leaves out the right and bottom edges, so the handle covers
            // exactly _resizeL by _resizeL pixels and ends at the last pixel inside Bounds.
            Rectangle rcResize = new Rectangle(Bounds.X + Bounds.Width - _resizeL,
                                               Bounds.Y + Bounds.Height - _resizeL,
                                               _resizeL,
                                               _resizeL);
            return rcResize.Contains(pt);
        }
        /// <summary>
        /// 移动到
        /// </summary>
        public virtual void MoveTo(Point pt, Size size)
        {
        }

        /// <summary>
        /// 偏移量进行移动
        /// </summary>
        public virtual void Move(int offsetX, int offsetY, Size size)
        {
        }


        /// <summary>
        /// 开始移动
        /// </summary>
        public virtual void StartDrag(Point pt)
        {
            IsMoving = true;
            // The offsets are measured from Rect, not Bounds, so a subclass's MoveTo can subtract
            // them from later pointer positions to keep the grab point fixed.
            OffsetX = pt.X - Rect.X;
            OffsetY = pt.Y - Rect.Y;
        }
        /// <summary>
        /// 停止移动
        /// </summary>
        public void StopDrag()
        {
            IsMoving = false;
        }
        public virtual void ResizeTo(Point pt, Size size)
        {
        }
        /// <summary>
        /// 开始调整大小
        /// </summary>
        public void StartResize(Point pt)
        {
            // Only the flag is set; the point is not stored, so ResizeTo overrides get no starting
            // position from here.
            IsResizing = true;
        }
        /// <summary>
        /// 停止调整大小
        /// </summary>
        public virtual void StopResize()
        {
            IsResizing = false;
        }


        /// <summary>
        /// Does nothing unless a subclass overrides it; being internal, it is visible only within
        /// its own assembly.
        /// </summary>
        internal virtual void Paint(Graphics g)
        {
        }
    }
}
