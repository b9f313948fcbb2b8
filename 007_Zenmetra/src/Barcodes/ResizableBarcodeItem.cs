/*
 * Draws a resizable barcode item on a design canvas and keeps its size between 120×28 and 800×150.
 * Paint clamps the rectangle, builds or rebuilds the barcode, draws it, then draws a red outline
 * and a corner resize handle when selected. ResizeTo sizes the rectangle from the pointer and the
 * canvas size, and StopResize only runs once Paint has built a barcode.
 */
using BarcodeLib;
using Designer.Printing;
using DesignerXml;
using System.Drawing;

namespace Barcodes
{
    class ResizableBarcodeItem : CaptionedPrintItem
    {
        /// <summary>
        /// Null until the first Paint, which StopResize relies on; held as object and cast to
        /// BarCode wherever its value is set.
        /// </summary>
        object barCode;

        BarCodeType type;

        /// <summary>
        /// 条形码类型
        /// </summary>
        public BarCodeType GetSymbology()
        {
            return type;
        }

        public void SetSymbology(BarCodeType value)
        {
            type = value;
        }


        internal override void Paint(Graphics graph)
        {
            //宽度小于最小宽度时，等于最小宽度；超过最大宽度时，等于最大宽度
            if (_rect.Width < 120) _rect.Width = 120;
            else if (_rect.Width > 800) _rect.Width = 800;

            //高度小于最小高度时，等于最小高度；超过最大高度时，等于最大高度
            if (_rect.Height < 28) _rect.Height = 28;
            else if (_rect.Height > 150) _rect.Height = 150;

            // The first paint always builds a barcode; later paints rebuild it only when the
            // caption is non-blank, using the caption if GetFlag() is true and "123456" otherwise,
            // so a blank caption keeps the previous barcode.
            if (barCode == null)
            {
                barCode = BarCode.GetBarCode(GetSymbology());
                if (GetFlag() && !string.IsNullOrWhiteSpace(GetCaption()))
                    ((BarCode)barCode).Value = GetCaption();
                else
                    ((BarCode)barCode).Value = "123456";
            }
            else if (GetFlag() && !string.IsNullOrWhiteSpace(GetCaption()))
            {
                barCode = BarCode.GetBarCode(GetSymbology());
                ((BarCode)barCode).Value = GetCaption();
            }
            else if (!GetFlag() && !string.IsNullOrWhiteSpace(GetCaption()))
            {
                barCode = BarCode.GetBarCode(GetSymbology());
                ((BarCode)barCode).Value = "123456";
            }

            DesignerItemRenderer.DrawBarCodeItem(graph, barCode, _rect);

            Bounds = Rect;

            Pen pen = IsSelected ? new Pen(Color.Red, 2f) : new Pen(Color.Transparent, 1f);

            graph.DrawRectangle(pen, _rect.X, _rect.Y, _rect.Width, _rect.Height);

            // Triangle with its right angle at the bottom-right corner and legs _resizeL long,
            // serving as the resize grip.
            Point[] points = new Point[3];

            points[0] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height - _resizeL);
            points[1] = new Point(_rect.X + _rect.Width - _resizeL, _rect.Y + _rect.Height);
            points[2] = new Point(_rect.X + _rect.Width, _rect.Y + _rect.Height);

            graph.FillPolygon(IsSelected ? Brushes.Red : Brushes.Transparent, points);
        }

        public override void ResizeTo(Point p, Size s)
        {
            if (IsResizing == false)
                return;

            // Example: X 100 and pointer X 1000 give width 900, clamped to 800.
            _rect.Width = p.X - _rect.X;

            //非固定高度时，高度跟随鼠标
            if (IsFixHeight == false) _rect.Height = p.Y - _rect.Y;

            //最大宽度
            if (_rect.Width > 800) _rect.Width = 800;

            //宽度小于最小宽度时，最小宽度为
            if (_rect.Width < 120) _rect.Width = 120;

            //最大高度
            if (_rect.Height > 150) _rect.Height = 150;

            //高度小于最小高度时，等于最小高度
            if (_rect.Height < 28) _rect.Height = 28;

            //右侧超出画布
            if (_rect.Right > s.Width) _rect.Width = s.Width - _rect.X;

            //底侧超出画布
            if (_rect.Bottom > s.Height) _rect.Height = s.Height - _rect.Y;
        }

        public override void StopResize()
        {
            // Before the first Paint the base StopResize is skipped.
            if (barCode != null)
            {
                base.StopResize();
            }
        }

    }
}
