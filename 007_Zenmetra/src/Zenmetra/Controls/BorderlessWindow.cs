/*
 * Gives a window without a standard frame its own title-bar dragging, double-click maximize or
 * restore, and edge resizing. The mouse overrides read the cursor position with GetCursorPos and
 * test it against Left, Top, ActualWidth and ActualHeight. A band 3 units wide along each edge
 * drives resizing, and a strip from 3 to 32 units below the top, inset 3 from each side, acts as
 * the title bar. Resizing and maximize or restore work by sending WM_SYSCOMMAND through the handle
 * source stored when SourceInitialized fires, so those paths need that event to have run first.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Zenmetra.Controls
{
    /// <summary>
    /// 无边框的窗体
    /// 窗体大小可以改变
    /// </summary>
    public class BorderlessWindow : BasicWindow
    {
        #region 变量

        /// <summary>
        /// 句柄源
        /// </summary>
        private HwndSource m_hWndSource;

        /// <summary>
        /// 系统命令消息
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;

        /// <summary>
        /// Command values passed as the wParam of WM_SYSCOMMAND; ChangeCursor picks one of the
        /// eight sizing values from the edge or corner under the cursor, and MaxOrRestore uses the
        /// last two.
        /// </summary>
        private const int SC_SIZE_LEFT = 0xF001;
        private const int SC_SIZE_RIGHT = 0xF002;
        private const int SC_SIZE_TOP = 0xF003;
        private const int SC_SIZE_TOPLEFT = 0xF004;
        private const int SC_SIZE_TOPRIGHT = 0xF005;
        private const int SC_SIZE_BOTTOM = 0xF006;
        private const int SC_SIZE_BOTTOMLEFT = 0xF007;
        private const int SC_SIZE_BOTTOMRIGHT = 0xF008;
        private const int SC_MAXIMIZE = 0xF030;
        private const int SC_RESTORE = 0xF120;

        #endregion //变量

        public BorderlessWindow()
        {
            // The handle source can only be obtained once the window's HWND exists, which is when
            // this event fires.
            this.SourceInitialized += OnWindowSourceInitialized;
        }

        #region 函数

        /// <summary>
        /// 按下鼠标按键
        /// </summary>
        /// <param name="e">事件数据</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Dragging and edge resizing apply only in the Normal state; a maximized window just
            // passes the click on to the base class.
            if (WindowState == WindowState.Normal)
            {
                Win32.POINT pt;
                if (!Win32.GetCursorPos(out pt))
                    return;
                // Title-bar test. With Left 100 and ActualWidth 400, x must lie strictly between
                // 103 and 497, and y strictly between Top+3 and Top+32. This keeps the 3-unit
                // resize borders out of the drag area.
                if (Left + 3 < pt.x && Left + ActualWidth - 3 > pt.x &&
                    Top + 3 < pt.y && Top + 35 - 3 > pt.y)
                {//鼠标指向标题栏
                    this.DragMove();
                }
                else
                {//改变窗体大小
                    // The left button is down here, so if the cursor is on a border ChangeCursor
                    // also sends the matching sizing command.
                    ChangeCursor(e);
                }
            }
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="e">事件数据</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Updates the cursor shape on every move; while the left button is held on a border,
            // this call also starts a resize.
            ChangeCursor(e);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// 鼠标双击
        /// </summary>
        /// <param name="e">事件数据</param>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            // Fixed-size windows skip the maximize toggle and get only the base handling.
            if (!IsSizeFixed)
            {
                Win32.POINT pt;
                if (!Win32.GetCursorPos(out pt))
                    return;
                if (WindowState == WindowState.Maximized)
                {//最大化时窗体位于屏幕左上角
                    // Same title strip as in the Normal case, but measured from coordinate 0
                    // instead of Left and Top.
                    if (3 < pt.x && ActualWidth - 3 > pt.x &&
                        3 < pt.y && 35 - 3 > pt.y)
                    {
                        MaxOrRestore();
                    }
                }
                else if (WindowState == WindowState.Normal)
                {
                    if (Left + 3 < pt.x && Left + ActualWidth - 3 > pt.x &&
                        Top + 3 < pt.y && Top + 35 - 3 > pt.y)
                    {
                        MaxOrRestore();
                    }
                }
            }
            base.OnMouseDoubleClick(e);
        }

        
        /// <summary>
        /// 最大化或者正常化
        /// </summary>
        private void MaxOrRestore()
        {
            // Releases any mouse capture first, then toggles: any state other than Normal,
            // including Minimized, is restored, and Normal is maximized.
            Win32.ReleaseCapture();
            if (WindowState != WindowState.Normal)
            {
                Win32.SendMessage(m_hWndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_RESTORE, IntPtr.Zero);
            }
            else
            {
                Win32.SendMessage(m_hWndSource.Handle, WM_SYSCOMMAND, (IntPtr)SC_MAXIMIZE, IntPtr.Zero);
            }
        }

        /// <summary>
        /// 发送调整大小的系统命令
        /// </summary>
        /// <param name="command">命令</param>
        private void SendSizeCommand(int command)
        {
            // Needs m_hWndSource, which is set only after SourceInitialized.
            Win32.SendMessage(m_hWndSource.Handle, WM_SYSCOMMAND, (IntPtr)command, IntPtr.Zero);
        }

        /// <summary>
        /// 改变光标的状态
        /// </summary>
        /// <param name="e"></param>
        private void ChangeCursor(MouseEventArgs e)
        {
            if (IsSizeFixed)
                return;

            // A maximized window cannot be resized by its edges, so the arrow is forced back.
            if (WindowState == WindowState.Maximized)
            {
                ChangeCursor(Cursors.Arrow);
                return;
            }

            Win32.POINT pt;
            if (!Win32.GetCursorPos(out pt))
                return;

            // Each flag marks an inclusive 3-unit band just inside a window edge. On a window
            // narrower than 6 units, atLeft and atRight can both be true, and the left checks win
            // by their order.
            bool atLeft = Left <= pt.x && Left + 3 >= pt.x;
            bool atRight = Left + ActualWidth - 3 <= pt.x && Left + ActualWidth >= pt.x;
            bool atTop = Top <= pt.y && Top + 3 >= pt.y;
            bool atBottom = Top + ActualHeight - 3 <= pt.y && Top + ActualHeight >= pt.y;
            bool pressed = e.LeftButton == MouseButtonState.Pressed;

            // Corners are tested before single edges. A point in two bands, such as (Left+1,
            // Top+2), therefore gets SizeNWSE and SC_SIZE_TOPLEFT rather than only the top-edge
            // command.
            if (atLeft && atTop)
            {//左上角
                ChangeCursor(Cursors.SizeNWSE);
                if (pressed)
                    SendSizeCommand(SC_SIZE_TOPLEFT);
            }
            else if (atLeft && atBottom)
            {//左下角
                ChangeCursor(Cursors.SizeNESW);
                if (pressed)
                    SendSizeCommand(SC_SIZE_BOTTOMLEFT);
            }
            else if (atRight && atTop)
            {//右上角
                ChangeCursor(Cursors.SizeNESW);
                if (pressed)
                    SendSizeCommand(SC_SIZE_TOPRIGHT);
            }
            else if (atRight && atBottom)
            {//右下角
                ChangeCursor(Cursors.SizeNWSE);
                if (pressed)
                    SendSizeCommand(SC_SIZE_BOTTOMRIGHT);
            }
            else if (atTop)
            {//上边
                ChangeCursor(Cursors.SizeNS);
                if (pressed)
                    SendSizeCommand(SC_SIZE_TOP);
            }
            else if (atLeft)
            {//左边
                ChangeCursor(Cursors.SizeWE);
                if (pressed)
                    SendSizeCommand(SC_SIZE_LEFT);
            }
            else if (atBottom)
            {//下边
                ChangeCursor(Cursors.SizeNS);
                if (pressed)
                    SendSizeCommand(SC_SIZE_BOTTOM);
            }
            else if (atRight)
            {//右边
                ChangeCursor(Cursors.SizeWE);
                if (pressed)
                    SendSizeCommand(SC_SIZE_RIGHT);
            }
            else
            {
                // Outside every band the arrow comes back, clearing a resize cursor left by an
                // earlier move.
                ChangeCursor(Cursors.Arrow);
            }
        }

        /// <summary>
        /// 改变光标
        /// </summary>
        /// <param name="c">指定光标</param>
        private void ChangeCursor(Cursor c)
        {
            // Assigns only when the shape differs, so repeated moves over the same area do not
            // reset the property.
            if (this.Cursor != c)
                Cursor = c;
        }

        /// <summary>
        /// 是否不可以使用拖动调整大小
        /// </summary>
        private bool IsSizeFixed
        {
            get
            {
                // With NoResize and CanMinimize, edge resizing and double-click maximize are off;
                // CanResize and CanResizeWithGrip leave them on.
                return this.ResizeMode == ResizeMode.NoResize || this.ResizeMode == ResizeMode.CanMinimize;
            }
        }

        #endregion //函数

        #region 消息循环

        /// <summary>
        /// 设置窗体句柄源
        /// </summary>
        /// <param name="c">主窗体</param>
        /// <param name="d">未使用</param>
        private void OnWindowSourceInitialized(object c, EventArgs d)
        {
            // The sender is this window; its HwndSource is the handle that MaxOrRestore and
            // SendSizeCommand send messages through.
            this.m_hWndSource = PresentationSource.FromVisual((System.Windows.Media.Visual)c) as HwndSource;
            // Adds Win32.WindowProc as a hook, so it receives this window's messages before WPF
            // processes them.
            this.m_hWndSource.AddHook(new HwndSourceHook(Win32.WindowProc));
        }

        #endregion //消息循环

    }
}
