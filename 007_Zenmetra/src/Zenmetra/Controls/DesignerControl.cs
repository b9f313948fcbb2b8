/*
 * A WinForms design surface that lets the user place, select, drag, resize, nudge and delete
 * PrintItem objects on a page with optional rulers, grid, background image, watermark and range
 * lines. Mouse handlers hooked up in the Load handler run the work. MouseDown starts a resize, a
 * drag or a rubber-band selection. MouseMove carries it on and sets the cursor and tooltip.
 * MouseUp ends it. Mouse points are shifted into design coordinates by the ruler offset before hit
 * tests, and OnPaint applies the same offset as a transform, so items, the selection box and hit
 * tests share one coordinate space. Selection lives on each item's IsSelected flag, and
 * SelectedItems rebuilds the list from it on every read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Media.Imaging;
using Point = System.Drawing.Point;

namespace Zenmetra.Controls
{
    public class DesignerControl : UserControl
    {
        #region 变量

        /// <summary>
        /// 是否正在框选
        /// </summary>
        private bool isSelecting = false;

        /// <summary>
        /// 用于框选的矩形
        /// </summary>
        private Rectangle rect = Rectangle.Empty;

        /// <summary>
        /// 鼠标按下时标记点
        /// </summary>
        private Point mousedownpoint = Point.Empty;
        /// <summary>
        /// Static, so every instance shares one resource manager, created by the first control that
        /// loads.
        /// </summary>
        private static ResourceManager _resManager;
        /// <summary>
        /// 设计图原点偏移量（标尺所占位置）
        /// </summary>
        private Point originOffset = Point.Empty;
        /// <summary>
        /// 当前被改变大小的打印项
        /// </summary>
        private PrintItem resizeitem = null;
        /// <summary>
        /// 气泡尖
        /// </summary>
        public ToolTip _toolTip = null;
        /// <summary>
        /// Disposed in Dispose when not null; nothing in this class assigns it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// 当前ToolTip值
        /// </summary>
        private PrintItem _tooltipLabel = null;
        /// <summary>
        /// 打印项列表
        /// </summary>
        private List<PrintItem> _labelItems = new List<PrintItem>();
        #endregion

        #region 事件处理函数
        /// <summary>
        /// 打印项被删除时发生
        /// </summary>
        public event DeletingHandler Deleting;
        /// <summary>
        /// 打印项被选中时发生
        /// </summary>
        public event SelectedChangedHandler SelectedChanged;

        #endregion
        #region 构造 析构
        public DesignerControl()
        {
            // Property setters here only store values and do not invalidate, so setting them
            // before InitializeComponent causes no repaint.
            this.IsPrintWatermark = false;
            InitializeComponent();
            this.IsDrawRuler = true;
        }
        #endregion
        #region 初始化

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // DesignerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Name = "DesignerControl";
            this.Load += new System.EventHandler(this.DesignerControl_Load);
            this.ResumeLayout(false);

        }

        private void DesignerControl_Load(object c, EventArgs d)
        {
            if (_resManager == null)
            {
                // Resources are looked up in this assembly by the full name of its generated
                // Properties.Resources class.
                _resManager = new ResourceManager("Zenmetra.Properties.Resources", Assembly.GetExecutingAssembly());
            }
            // Mouse handlers are attached in Load rather than in the constructor, so the surface
            // takes no mouse input until the control has loaded.
            this.MouseDown += new MouseEventHandler(DesignerControl_MouseDown);
            this.MouseUp += new MouseEventHandler(DesignerControl_MouseUp);
            this.MouseMove += new MouseEventHandler(DesignerControl_MouseMove);
            // Double buffering together with all painting in WM_PAINT stops the full white fill at
            // the start of OnPaint from flickering.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            BitmapImage verticalSource = new BitmapImage(new Uri(Resources2.ResourceLookup.GetString2(25464)));
            BitmapImage horizontalSource = new BitmapImage(new Uri(Resources2.ResourceLookup.GetString2(25538)));
            Bitmap verticalRuler = BitmapConversion.BitmapSourceConverter.ConvertToBitmap(verticalSource);
            Bitmap horizontalRuler = BitmapConversion.BitmapSourceConverter.ConvertToBitmap(horizontalSource);
            // The design origin sits just right of the vertical ruler and just below the
            // horizontal one. For example, a ruler image 20 pixels wide and one 30 pixels tall
            // give an offset of (20, 30).
            this.originOffset = new Point(verticalRuler.Width, horizontalRuler.Height);
        }
        #endregion
        #region 重载虚方法

        protected override void OnPaint(PaintEventArgs e)
        {
            // All later drawing goes through this Graphics, including item painting through
            // e.Graphics, so the ruler transform below applies to every layer after the rulers.
            Graphics g = e.Graphics;

            // Covers the full control surface, rulers included, before anything else is drawn.
            g.FillRectangle(Brushes.White, new Rectangle(0, 0, this.Width, this.Height));

            //画标尺
            if (this.IsDrawRuler)
            {
                BitmapImage verticalSource = new BitmapImage(new Uri(Resources2.ResourceLookup.GetString2(25464)));
                BitmapImage horizontalSource = new BitmapImage(new Uri(Resources2.ResourceLookup.GetString2(25538)));
                Bitmap verticalRuler = BitmapConversion.BitmapSourceConverter.ConvertToBitmap(verticalSource);
                Bitmap horizontalRuler = BitmapConversion.BitmapSourceConverter.ConvertToBitmap(horizontalSource);
                // The vertical ruler starts below the horizontal one and the horizontal ruler
                // starts right of the vertical one, so the two do not overlap.
                g.DrawImage(verticalRuler, new Point(0, this.originOffset.Y));
                g.DrawImage(horizontalRuler, new Point(this.originOffset.X, 0));
                // From here on, point (0, 0) is the design origin, matching
                // TranslatePointToCoordinate, so items and the selection rectangle can be drawn in
                // design coordinates.
                g.TranslateTransform(verticalRuler.Width, horizontalRuler.Height);
            }

            //画背景图片
            if (this.IsShowBackPicture)
            {
                if ((!string.IsNullOrEmpty(this.BackPictureFile)) && System.IO.File.Exists(this.BackPictureFile))
                {
                    // The file is read from disk again on every paint, and the using block
                    // releases the bitmap once it has been drawn.
                    using (Bitmap img = new Bitmap(this.BackPictureFile))
                    {

                        if (img.HorizontalResolution != 96 || img.VerticalResolution != 96)
                        {
                            // DrawImage at a point scales by the image's DPI, so forcing 96 makes
                            // the image draw at its pixel size on a 96 DPI surface.
                            img.SetResolution(96, 96);
                        }
                        g.DrawImage(img, new Point(0, 0));
                    }
                }
            }

            if (IsShowGrid)
            {
                //画方格
                float step = Units.UnitConverter.ScaleFromMillimeters(96f, 5);
                float x = 0;
                float i = 0;
                Pen pen = Pens.LightGray;
                while (i < this.Height)
                {
                    // The counter is advanced before drawing, so the first line is one step from
                    // the origin, and the last line can fall up to one step past the control
                    // height.
                    i += step;
                    g.DrawLine(pen, 0, i, this.Width, i);
                }
                while (x < this.Width)
                {
                    x += step;
                    g.DrawLine(pen, x, 0, x, this.Height);
                }
            }
            foreach (PrintItem item in this.LabelItems)
            {
                // Items are painted in list order, so later items cover earlier ones, which
                // matches the reverse-order hit tests.
                item.Paint(e.Graphics);
            }
            //选择框
            if (this.isSelecting)
            {
                // rect is in design coordinates, which is correct here because the ruler transform
                // is still in effect.
                ControlPaint.DrawFocusRectangle(g, rect);
            }

            //水印
            if (this.IsPrintWatermark && !string.IsNullOrEmpty(WatermarkText))
            {
                // The constructor turns the watermark off, so it shows only after IsPrintWatermark
                // is set and WatermarkText is not empty.
                Font _font = new Font("Microsoft YaHei", 9f);
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Near;
                // The text position comes from Units.UnitConverter.ScaleToInt with 96 and the
                // values 13 and 5.
                g.DrawString(WatermarkText, _font, System.Drawing.Brushes.DimGray, new PointF(Units.UnitConverter.ScaleToInt(96f, 13), Units.UnitConverter.ScaleToInt(96f, 5)), format);
            }

            if (this.IsRangeLine)
            {
                int y = this.RangeLineLocation.Y;
                int x = this.RangeLineLocation.X;
                Pen pen1 = new Pen(Color.Blue);
                pen1.Width = 1;
                // Two blue lines cross at RangeLineLocation, and each runs from the design edge to
                // 40 pixels past the crossing point. For a location of (100, 60), the horizontal
                // line runs from (0, 60) to (140, 60) and the vertical line from (100, 0) to (100,
                // 100).
                g.DrawLine(pen1, 0, y, x + 40, y);
                g.DrawLine(pen1, x, 0, x, y + 40);
            }
        }
        /// <summary>
        /// 释放时应释放工具提示对象
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            if (this._toolTip != null)
            {
                // The tooltip is created lazily by GetTooltip, so it may still be null when the
                // handle is destroyed.
                this._toolTip.Dispose();
            }
            base.OnHandleDestroyed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region 鼠标方法
        private void DesignerControl_MouseMove(object c, MouseEventArgs d)
        {
            // Everything below works in design coordinates; with the ruler shown and an offset of
            // (20, 30), a mouse at (100, 50) becomes (80, 20).
            Point pt = TranslatePointToCoordinate(d.Location);
            bool needRedraw = false;
            Cursor cursor = this.Cursor;
            if (d.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // A resize started in MouseDown takes priority over dragging for as long as the
                // left button stays down.
                PrintItem resizing = this.LabelItems.Find((PrintItem item) => { return item.IsResizing; });
                if (resizing != null)
                {
                    #region 调整打印项大小
                    // ViewSize is passed so the item can limit its new size to the design area.
                    resizing.ResizeTo(pt, this.ViewSize);
                    needRedraw = true;
                    #endregion
                }
                else
                {
                    #region 拖动打印项
                    // SelectedItems builds a new list on each read, so a selection changed by an
                    // earlier handler is seen here.
                    List<PrintItem> items = this.SelectedItems;
                    if (items.Count > 0)
                    {
                        cursor = Cursors.SizeAll;
                        foreach (PrintItem item in items)
                        {
                            // Only items that StartDrag put into moving mode follow the cursor;
                            // selected items that were not started stay where they are.
                            if (item.IsMoving)
                            {
                                item.MoveTo(pt, this.ViewSize);
                            }
                        }
                        needRedraw = true;
                    }
                    #endregion
                }

                if (this.isSelecting)
                {
                    #region 框选
                    //获取光标当前位置和鼠标按下位置的水平差值。
                    this.rect.Width = Math.Abs(pt.X - this.mousedownpoint.X);
                    //获取光标当前位置和鼠标按下位置的垂直差值。
                    this.rect.Height = Math.Abs(pt.Y - this.mousedownpoint.Y);
                    // Width and height are absolute distances, and X and Y take the smaller of the
                    // cursor and press coordinates. Example: press at (50, 50), move
                    // to (20, 80) gives X 20, Y 50, width 30, height 30.
                    this.rect.X = Math.Min(pt.X, this.mousedownpoint.X);
                    this.rect.Y = Math.Min(pt.Y, this.mousedownpoint.Y);
                    needRedraw = true;
                    #endregion
                }
            }
            else if (d.Button == System.Windows.Forms.MouseButtons.None && this.IsShowTooltip)
            {
                PrintItem item = HitTest(pt);
                if (item != null)
                {
                    // The item's own Title wins, and the control-wide TooltipText is the fallback
                    // when the title is null or empty.
                    string text = string.IsNullOrEmpty(item.Title) ? this.TooltipText : item.Title;
                    if (!string.IsNullOrEmpty(text))
                    {
                        ToolTip tip = GetTooltip();
                        if (_tooltipLabel != null)
                        {
                            if (_tooltipLabel != item)
                            {
                                _tooltipLabel = item;
                                // Hiding first makes the tooltip appear again at the new position
                                // with the new text instead of keeping the old balloon.
                                tip.Hide(this);
                                tip.Show(text, this);
                            }
                        }
                        else
                        {
                            _tooltipLabel = item;
                            tip.Show(text, this);
                        }
                    }
                }
            }

            bool isResizeCursor = false;
            // Runs for every mouse move with or without a button held, which keeps resizeitem up
            // to date for the next MouseDown.
            this.resizeitem = HitResizeTest(pt);
            // The resize cursor is offered only when zero or one item is selected, matching
            // MouseDown, which starts resizing only in that case.
            if (this.resizeitem != null && this.SelectedItems.Count < 2)
            {
                cursor = Cursors.SizeNWSE;
                isResizeCursor = true;
            }
            // Puts back the default cursor once the pointer leaves a resize handle; other cursors,
            // such as the move cursor, are left alone.
            if (!isResizeCursor && cursor == Cursors.SizeNWSE)
            {
                cursor = Cursors.Default;
            }
            // The cursor is assigned only when it changes, which avoids setting it again on every
            // mouse move.
            if (this.Cursor != cursor)
            {
                this.Cursor = cursor;
            }
            if (needRedraw)
            {
                this.Invalidate();
            }
        }

        private void DesignerControl_MouseDown(object c, MouseEventArgs d)
        {
            // Right and middle clicks do not change the selection or start any drag.
            if (d.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
            //获取标记点
            Point pt = TranslatePointToCoordinate(d.Location);
            List<PrintItem> items = this.SelectedItems;
            // With two or more items selected, clicking one of them must keep the group so all can
            // be dragged together, so clearing the selection happens only for zero or one selected
            // item.
            if (items.Count < 2)
            {
                #region 取消所有打印项的选中状态
                foreach (PrintItem item in items)
                {
                    item.IsSelected = false;
                    // Each repaint area is moved back to control coordinates and grown by one
                    // pixel so the selection border drawn around the item is also cleared.
                    this.Invalidate(Rectangle.Inflate(TranslateRectToControl(item.Bounds), 1, 1));
                }
                #endregion
                if (this.resizeitem != null)
                {
                    this.resizeitem.StopDrag();
                }
                this.resizeitem = HitResizeTest(pt);
                if (this.resizeitem != null)
                {
                    #region 调整打印项大小
                    this.resizeitem.IsSelected = true;
                    this.Cursor = Cursors.SizeNWSE;
                    this.resizeitem.StartResize(pt);
                    // The selection event fires unless the resized item was already the only
                    // selected item, since in that case the selection has not really changed.
                    if (items.Count != 1 || items[0] != this.resizeitem)
                    {
                        FireSelectedChanged();
                    }
                    return;
                    #endregion
                }
            }

            bool changed = false;
            // HitTest returns null when the control is read-only, so a read-only control always
            // takes the empty-space branch below.
            PrintItem found = HitTest(pt);
            if (found == null)
            {
                #region 准备框选
                foreach (PrintItem item in items)
                {
                    item.IsSelected = false;
                    this.Invalidate(Rectangle.Inflate(TranslateRectToControl(item.Bounds), 1, 1));
                    changed = true;
                }
                if (!this.IsReadOnly)
                {
                    // The rubber band starts with zero size at the press point and grows only in
                    // MouseMove; a read-only control clears the selection but never starts one.
                    this.mousedownpoint = pt;
                    this.rect.Location = pt;
                    this.isSelecting = true;
                }
                #endregion
            }
            else
            {
                #region 拖动打印项
                if (!found.IsSelected)
                {
                    foreach (PrintItem item in items)
                    {
                        item.IsSelected = false;
                    }
                    // items is a copy made by SelectedItems, so Clear and Add here only reshape
                    // the local list passed to StartDrag below; the real selection is the
                    // IsSelected flags set around it.
                    items.Clear();
                    items.Add(found);
                    found.IsSelected = true;
                    changed = true;
                    this.Invalidate();
                }
                this.Cursor = Cursors.SizeAll;
                foreach (PrintItem item in items)
                {
                    // Every selected item records the same press point, so a group keeps its
                    // layout as MouseMove moves each item.
                    item.StartDrag(pt);
                }
                #endregion
            }
            if (changed)
            {
                FireSelectedChanged();
            }
        }

        private void DesignerControl_MouseUp(object c, MouseEventArgs d)
        {
            if (d.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Walks from the topmost item down, so for a resize or drag the first item found
                // in that mode is the one that gets stopped.
                for (int i = LabelItems.Count - 1; i >= 0; i--)
                {
                    PrintItem item = LabelItems[i];
                    if (this.isSelecting)
                    {
                        #region 框选，选择对象选中
                        // A press and release without any mouse movement leaves the rubber band
                        // with zero size, so it selects nothing.
                        if (this.rect.Size != Size.Empty)
                        {
                            Rectangle itemRect = item.Rect;
                            // The test uses strict comparisons, so an item that only touches the
                            // band's edge still counts as inside. For example, a band at x 10 to
                            // 50 selects an item whose right edge is 10, but not one whose right
                            // edge is 9.
                            bool outside = itemRect.Right < this.rect.Left || itemRect.Bottom < this.rect.Top
                                || itemRect.Left > this.rect.Right || itemRect.Top > this.rect.Bottom;
                            if (!outside)
                            {
                                item.IsSelected = true;
                            }
                            FireSelectedChanged();
                        }
                        #endregion
                    }
                    else if (item.IsResizing)
                    {
                        item.StopResize();
                        this.Cursor = Cursors.Default;
                        break;
                    }
                    else if (item.IsMoving)
                    {
                        item.StopDrag();
                        this.Cursor = Cursors.Default;
                        break;
                    }
                }
            }
            // Runs for any button, so the rubber band is always cleared and repainted away once a
            // button is released.
            if (this.isSelecting)
            {
                this.rect.Size = Size.Empty;
                this.isSelecting = false;
                this.Invalidate();
            }
            // resizeitem is cleared so a stale handle hit does not carry over; the next MouseMove
            // will hit-test again.
            this.resizeitem = null;
        }


        /// <summary>
        /// 命令热键
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool handled = false;
            switch (keyData)
            {
                case Keys.Delete:
                    // Delete goes through DeleteSelectedItems, so a Deleting subscriber can still
                    // cancel it.
                    DeleteSelectedItems();
                    handled = true;
                    break;
                case Keys.Left | Keys.Control:
                    HandleArrowKey(Keys.Left, true);
                    handled = true;
                    break;
                case Keys.Up | Keys.Control:
                    HandleArrowKey(Keys.Up, true);
                    handled = true;
                    break;
                case Keys.Right | Keys.Control:
                    HandleArrowKey(Keys.Right, true);
                    handled = true;
                    break;
                case Keys.Down | Keys.Control:
                    HandleArrowKey(Keys.Down, true);
                    handled = true;
                    break;
                case Keys.A | Keys.Control:
                    //选中所有的对象
                    if (!this.IsReadOnly)
                    {
                        foreach (PrintItem item in LabelItems)
                        {
                            if (!item.IsReadOnly)
                            {
                                // Read-only items are skipped, matching the hit tests, which never
                                // return them.
                                item.IsSelected = true;
                            }
                        }
                        FireSelectedChanged();
                        this.Invalidate();
                    }
                    handled = true;
                    break;
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    {
                        HandleArrowKey(keyData, false);
                        handled = true;
                    }
                    break;
                default:
                    // Any other key goes to the base class, so normal command keys such as Tab
                    // still work.
                    handled = base.ProcessCmdKey(ref msg, keyData);
                    break;
            }
            return handled;
        }
        #endregion

        #region 键盘
        /// <summary>
        /// 处理方向键
        /// </summary>
        /// <param name="keyData"></param>
        /// <param name="SpecialKey">是否是Ctl+方向键</param>
        private void HandleArrowKey(Keys keyData, bool SpecialKey)
        {
            List<PrintItem> items = this.SelectedItems;
            // With nothing selected, arrow keys do nothing but still count as handled in
            // ProcessCmdKey.
            if (items.Count == 0)
            {
                return;
            }
            int offset;
            if (SpecialKey)
            {
                // Ctrl with an arrow moves 5 units per press and a plain arrow moves 1. For
                // example, Ctrl+Left calls Move(-5, 0, ViewSize) on every selected item.
                offset = 5;
            }
            else
            {
                offset = 1;
            }
            switch (keyData)
            {
                case Keys.Left:
                    //左移动
                    foreach (PrintItem item in items)
                    {
                        item.Move(-1 * offset, 0, this.ViewSize);
                    }
                    break;
                case Keys.Up:
                    //上移动
                    foreach (PrintItem item in items)
                    {
                        item.Move(0, -1 * offset, this.ViewSize);
                    }
                    break;
                case Keys.Right:
                    //右移动
                    foreach (PrintItem item in items)
                    {
                        item.Move(offset, 0, this.ViewSize);
                    }
                    break;
                case Keys.Down:
                    //下移动
                    foreach (PrintItem item in items)
                    {
                        item.Move(0, 1 * offset, this.ViewSize);
                    }
                    break;
            }
            // One full repaint covers both the old and new positions of all moved items.
            this.Invalidate();
        }

        #endregion

        #region 删除
        /// <summary>
        /// 删除选中的项
        /// </summary>
        public void DeleteSelectedItems()
        {
            bool doDelete = true;
            // With no subscriber the deletion goes ahead; a subscriber can stop it by setting
            // Cancel on the event arguments.
            if (Deleting != null)
            {
                DeletingEventArgs args = new DeletingEventArgs(this.SelectedItems);
                Deleting(args);
                if (args.Cancel)
                {
                    doDelete = false;
                }
            }
            if (!doDelete)
            {
                return;
            }
            // The selection is read again after the event, so any change a subscriber made to
            // IsSelected decides what is removed.
            List<PrintItem> items = this.SelectedItems;
            foreach (PrintItem item in items)
            {
                LabelItems.Remove(item);
                // The old bounds are invalidated after each removal so the space the item used is
                // repainted empty.
                this.Invalidate(Rectangle.Inflate(TranslateRectToControl(item.Bounds), 1, 1));
            }
            // Fires even when nothing was deleted, so listeners should be ready for an empty
            // selection.
            FireSelectedChanged();
        }
        #endregion

        #region 触发选中事件
        /// <summary>
        /// 触发选中事件
        /// </summary>
        public void FireSelectedChanged()
        {
            // Each call passes a new snapshot list built by SelectedItems.
            if (SelectedChanged != null)
                SelectedChanged(new SelectedChangedEventArgs(this.SelectedItems));
        }
        #endregion

        #region 找到打印项
        /// <summary>
        /// 查找鼠标位置处缩放测试
        /// </summary>
        /// <param name="ptLoc"></param>
        /// <returns></returns>
        public PrintItem HitResizeTest(Point ptLoc)
        {
            if (this.IsReadOnly)
            {
                return null;
            }
            // Searches from the last item, which is painted on top, so where items overlap the
            // visible one wins.
            for (int i = LabelItems.Count - 1; i >= 0; i--)
            {
                PrintItem item = LabelItems[i];
                // Read-only items never respond, so they can be neither resized nor selected by
                // clicking.
                if (item.IsReadOnly == false && item.HitResizeTest(ptLoc) == true)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 查找鼠标位置处的打印项
        /// </summary>
        /// <param name="ptLoc"></param>
        /// <returns></returns>
        public PrintItem HitTest(Point ptLoc)
        {
            if (this.IsReadOnly)
            {
                return null;
            }
            // Uses the same top-down order as HitResizeTest, so a click and the handle under it
            // refer to the same item.
            for (int i = LabelItems.Count - 1; i >= 0; i--)
            {
                PrintItem item = LabelItems[i];
                if (item.IsReadOnly == false && item.HitTest(ptLoc) == true)
                {
                    return item;
                }
            }
            return null;
        }
        #endregion

        #region 坐标转换
        /// <summary>
        /// 转换鼠标位置到设计坐标
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public Point TranslatePointToCoordinate(Point pt)
        {
            // The offset is taken away only while the ruler is drawn, matching the transform that
            // OnPaint applies only in that case.
            if (this.IsDrawRuler)
            {
                pt.X -= this.originOffset.X;
                pt.Y -= this.originOffset.Y;
            }

            return pt;
        }
        /// <summary>
        /// 设计项位置转换为控件位置
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        public Rectangle TranslateRectToControl(Rectangle rect)
        {
            Rectangle result = rect;
            if (this.IsDrawRuler)
            {
                // Reverses TranslatePointToCoordinate for a rectangle, for example turning design
                // bounds (10, 10, 50, 20) with offset (20, 30) into control bounds (30, 40, 50,
                // 20), as Invalidate expects.
                result = new Rectangle(rect.X + this.originOffset.X, rect.Y + this.originOffset.Y, rect.Width, rect.Height);
            }

            return result;
        }


        #endregion

        #region GetToolTip
        /// <summary>
        /// 返回单排气泡尖
        /// </summary>
        /// <returns></returns>
        public ToolTip GetTooltip()
        {
            ToolTip result;
            // Created on first use and then reused; OnHandleDestroyed disposes it.
            if (this._toolTip == null)
            {
                this._toolTip = new ToolTip();
                // Times are in milliseconds: the tip stays for 5 seconds and appears after half a
                // second both the first time and when moving between items.
                this._toolTip.AutoPopDelay = 5000;
                this._toolTip.InitialDelay = 500;
                this._toolTip.ReshowDelay = 500;
                this._toolTip.IsBalloon = false;
            }
            result = this._toolTip;
            return result;
        }
        #endregion

        #region 标签项 所有打印项

        /// <summary>
        /// 标签项  所有打印项
        /// </summary>
        public List<PrintItem> LabelItems
        {
            get
            {
                // Returns the live list, so callers add or remove items directly and must call
                // Invalidate themselves to see the change.
                return _labelItems;
            }
        }
        /// <summary>
        /// 被选中的项
        /// </summary>
        public List<PrintItem> SelectedItems
        {
            get
            {
                // Builds a new list each time; changing the returned list does not change the
                // selection, only setting IsSelected on an item does.
                return LabelItems.FindAll((PrintItem item) => { return item.IsSelected; });
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// 显示方格
        /// </summary>
        public bool IsShowGrid
        {
            get
            {
                return this.isShowGrid;
            }
            set
            {
                // Repaints only when the value really changes.
                if (this.isShowGrid != value)
                {
                    this.isShowGrid = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// 显示背景图片
        /// </summary>

        public bool IsShowBackPicture
        {
            get
            {
                return isShowBackPicture;
            }
            set
            {
                this.isShowBackPicture = value;

                // Always repaints, even when the value is unchanged.
                this.Invalidate();
            }
        }


        /// <summary>
        /// 只读属性
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                // Setting this does not repaint and does not change selections already made; it
                // only affects later hit tests, key handling and rubber-band selection.
                this.isReadOnly = value;
            }
        }


        /// <summary>
        /// 设计背景图片
        /// 最好是96分辨率的图片
        /// </summary>
        public string BackPictureFile
        {
            get
            {
                return this.backPictureFile;
            }
            set
            {
                this.backPictureFile = value;
                // A new file name causes a repaint only when the background picture is shown;
                // otherwise it is drawn the next time showing is turned on.
                if (this.IsShowBackPicture)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// 背景图片位置
        /// </summary>
        public Point BackPicLocation
        {
            get
            {
                return backPicLocation;
            }
            set
            {
                this.backPicLocation = value;
            }
        }

        private Size ViewSize
        {
            get
            {
                // This size is what ResizeTo, MoveTo and Move get as the limit for items.
                return this.BoundsAvailable.Size;
            }
        }
        /// <summary>
        /// 可用(设计)范围
        /// </summary>
        public Rectangle BoundsAvailable
        {
            get
            {
                Rectangle rect;
                if (this.IsDrawRuler)
                {
                    //考虑设计偏移量
                    rect = new Rectangle(this.originOffset, new Size(this.Size.Width - this.originOffset.X, this.Size.Height - this.originOffset.Y));
                }
                else
                {
                    // Without the ruler this is the control's Bounds, so the size is the full
                    // control size and the location is the control's position in its parent.
                    rect = this.Bounds;
                }
                return rect;
            }
        }

        /// <summary>
        /// 是否绘制标尺
        /// </summary>
        public bool IsDrawRuler
        {
            get
            {
                return isDrawRuler;
            }
            set
            {
                // Changing this does not repaint, and originOffset keeps the value measured at
                // Load whatever this flag is.
                this.isDrawRuler = value;
            }
        }


        /// <summary>
        /// 打印水印效果
        /// </summary>
        public bool IsPrintWatermark
        {
            get
            {
                return isPrintWatermark;
            }
            set
            {
                // Read only in OnPaint, and setting it does not repaint.
                this.isPrintWatermark = value;
            }
        }

        /// <summary>
        /// 水印广告文字,最新版本中已经不再显示水印
        /// </summary>
        [Description("水印广告文字，最新版本中已经不再显示水印")]
        public string WatermarkText
        {
            get
            {
                return watermarkText;
            }
            set
            {
                // Used only when IsPrintWatermark is true; an empty or null value draws nothing.
                this.watermarkText = value;
            }
        }


        /// <summary>
        /// 是否显示气泡提示文字
        /// </summary>
        public bool IsShowTooltip
        {
            get
            {
                return isShowTooltip;
            }
            set
            {
                // When false, MouseMove skips hit-testing for tooltips altogether.
                this.isShowTooltip = value;
            }
        }

        /// <summary>
        /// 气泡提示文字,鼠标移动到打印项上时显示
        /// </summary>
        [Description("提示文字，鼠标移动到打印项上时显示")]
        public string TooltipText
        {
            get
            {
                return tooltipText;
            }
            set
            {
                // Shown only for items whose own Title is null or empty.
                this.tooltipText = value;
            }
        }


        /// <summary>
        /// 是否打印范围线
        /// </summary>
        public bool IsRangeLine
        {
            get
            {
                return isRangeLine;
            }
            set
            {
                // Setting this does not repaint; the lines show up at the next paint.
                this.isRangeLine = value;
            }
        }

        /// <summary>
        /// 范围线位置
        /// </summary>
        public Point RangeLineLocation
        {
            get
            {
                return rangeLineLocation;
            }
            set
            {
                // In design coordinates when the ruler is drawn, because OnPaint draws the lines
                // after the ruler transform.
                this.rangeLineLocation = value;
            }
        }
        #endregion

        #region 属性字段
        /// <summary>
        /// The grid is shown by default.
        /// </summary>
        private bool isShowGrid = true;
        /// <summary>
        /// The background picture is shown by default, but only draws once BackPictureFile names a
        /// file that exists.
        /// </summary>
        private bool isShowBackPicture = true;
        private string backPictureFile = string.Empty;
        private Point backPicLocation = Point.Empty;
        private bool isReadOnly;
        /// <summary>
        /// 是否绘制标尺
        /// </summary>
        private bool isDrawRuler;
        /// <summary>
        /// The constructor sets this to false, so the watermark starts hidden.
        /// </summary>
        private bool isPrintWatermark;
        private string watermarkText;
        private bool isShowTooltip;
        private string tooltipText;
        private bool isRangeLine;
        /// <summary>
        /// Defaults to (0, 0), so without a location set the range lines run along the design
        /// edges.
        /// </summary>
        private Point rangeLineLocation;
        #endregion
    }
}
