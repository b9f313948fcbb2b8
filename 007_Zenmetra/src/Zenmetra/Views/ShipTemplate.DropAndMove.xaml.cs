/*
 * Lets the user drop print-template items onto a canvas and then select and move the placed
 * elements with the mouse. OnDrop reads the dragged ShipPrintItem's Field string, and CreateShip
 * uses that string to pick which element to build at the drop point. SelectElement, DragElement
 * and ReleaseDrag share isDragging, mouseDownPoint and currentElement. Selecting sets the flag and
 * the mouse anchor, each move shifts the element by the mouse delta and resets the anchor, and
 * release clears the flag. GetTextPath turns a string into a Geometry for a given font and size.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Zenmetra.Models;
using System.Windows.Markup;
using Microsoft.Win32;
using Zenmetra.Controls;

namespace Zenmetra.Views
{
    /// <summary>
    /// ShipTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class ShipTemplate : Zenmetra.Controls.BasicWindow
    {
        /// <summary>
        /// Each case passes the drop point on, so the new element is anchored where the mouse was
        /// released. A string that matches no case creates nothing.
        /// </summary>
        private void CreateShip(string str, Point point)
        {
            switch (str)
            {
                case "物品名称":
                    // The four DrawGuideLine cases differ only in the dash array (null or {2, 1})
                    // and the third argument (1 or 3); all of them pass 100 last.
                    DrawGuideLine(point, null, 1, 100);
                    break;
                case "数量":
                    DrawGuideLine(point, new DoubleCollection() { 2, 1 }, 1, 100);
                    break;
                case "请输入重量":
                    DrawGuideLine(point, null, 3, 100);
                    break;
                case "金额":
                    DrawGuideLine(point, new DoubleCollection() { 2, 1 }, 3, 100);
                    break;
                case "日期":
                    RebuildShipColumns(point);
                    break;
                case "退货单号":
                    CreateOrdersTable(point);
                    break;
                case "换货单号":
                    // The three barcode cases share the 100 by 30 size and differ only in the text
                    // argument.
                    CreateBarCode(point, new System.Drawing.Size(100, 30), "物品标志");
                    break;
                case "出货单号":
                    CreateBarCode(point, new System.Drawing.Size(100, 30), "签名标志文字");
                    break;
                case "内单号":
                    CreateBarCode(point, new System.Drawing.Size(100, 30), "其他标志");
                    break;
                case "CODE":
                    CreateQRCode(point, new System.Drawing.Size(100, 100));
                    break;
                case "备注":
                    CreateCustomerElement(point);
                    break;
                case "平台":
                    // A file is chosen first, and the image is added only when ShowDialog returns
                    // true. Cancelling leaves the canvas unchanged.
                    var dialog = new OpenFileDialog();
                    if (dialog.ShowDialog() == true)
                    {
                        AddImageAt(point, dialog.FileName, new System.Drawing.Size(100, 100));
                    }
                    break;
                case "studentId":
                    CreateHotFieldLabel(point, null);
                    break;
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                // With no document loaded, the drop is refused and nothing is built.
                if (document == null)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                // A payload carrying a Border is refused, so only item payloads create new
                // elements.
                if (e.Data.GetData(typeof(Border)) is Border)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }

                e.Effects = DragDropEffects.Copy;


                var name = e.Data.GetData(typeof(ShipPrintItem)) as ShipPrintItem;

                // The position is taken relative to Canvas, the same space that Canvas.SetLeft and
                // Canvas.SetTop use when elements are placed.
                var point = e.GetPosition(Canvas);

                CreateShip(name.Field, point);
            }
            catch(Exception ex)
            {
                MessageBox.Show("拖动物品标签到纸上时发生了未知异常，请联系客服。");
                logger.Error("拖动物品标签到纸上时发生了未知异常", ex);
            }
        }

        /// <summary>
        /// Puts the image's top-left corner at the point and registers element events so it can be
        /// selected and dragged like other elements.
        /// </summary>
        private void AddImageAt(Point point, string fileName, System.Drawing.Size size)
        {
            ImageBorder image = new ImageBorder(fileName);
            image.Width = size.Width;
            image.Height = size.Height;
            Canvas.SetLeft(image, point.X);
            Canvas.SetTop(image, point.Y);
            Canvas.Children.Add(image);
            RegisterElementEvents(image);
        }

        /// <summary>
        /// 获取字符串的 Geometry 对象
        /// </summary>
        /// <param name="word">字符串</param>
        /// <param name="fontFamily">字体名称</param>    
        /// <param name="fontSize">字体大小</param>   
        public Geometry GetTextPath(string word, string fontFamily, int fontSize)
        {
            var typeface = new Typeface(new FontFamily(fontFamily), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);
            Geometry geometry = GetTextPath(word, typeface, fontSize);
            return geometry;
        }

        /// <summary>
        /// 获取字符串的 Geometry 对象
        /// </summary>
        /// <param name="word">字符串</param>
        /// <param name="typeface">字体样式</param>   
        /// <param name="fontSize">字体大小</param>   
        public Geometry GetTextPath(string word, Typeface typeface, int fontSize)
        {
            var formText = new FormattedText(word, new System.Globalization.CultureInfo("zh-cn"), FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black);
            // BuildHighlightGeometry returns the text's highlight area at origin (0,0) rather than
            // glyph outlines. The culture is fixed to zh-cn whatever the UI culture is.
            Geometry geometry = formText.BuildHighlightGeometry(new Point(0, 0));
            return geometry;
        }

        private void SelectElement(object sender, MouseButtonEventArgs e)
        {
            var ele = sender as FrameworkElement;

            if (ele == null)
            {
                return;
            }

            isDragging = true;
            // GetPosition(null) is also used in DragElement, so both measure in the same reference
            // frame and their difference is a true mouse delta.
            mouseDownPoint = e.GetPosition(null);

            if (currentElement != null && currentElement != ele)
            {
                // Barcode, QR-code and image borders keep their own background. Other elements are
                // reset to white when deselected and turned light gray when selected.
                if (!(currentElement is BarCodeBorder || currentElement is QrCodeBorder || currentElement is ImageBorder))
                {
                    currentElement.SetValue(Control.BackgroundProperty, new System.Windows.Media.SolidColorBrush(Colors.White));
                }
                Popup.IsOpen = false;
                CustomerPopup.IsOpen = false;
                currentElement.RemoveAdorner();
            }

            currentElement = ele;

            if (!(currentElement is BarCodeBorder || currentElement is QrCodeBorder || currentElement is ImageBorder))
            {
                currentElement.SetValue(Control.BackgroundProperty, new System.Windows.Media.SolidColorBrush(Colors.LightGray));
            }

            // The font size is truncated to an integer before the toolbar combo box is set from
            // it.
            SelectValue(ComboBoxFontSize, Convert.ToInt32(currentElement.GetValue(Control.FontSizeProperty)));
            SelectValue(ComboBoxFontFamliy, currentElement.GetValue(Control.FontFamilyProperty).ToString());
            CheckBoxBlod.IsChecked = (FontWeight)currentElement.GetValue(Control.FontWeightProperty) == FontWeights.Bold;
            CheckBoxItaly.IsChecked = (FontStyle)currentElement.GetValue(Control.FontStyleProperty) == FontStyles.Italic;
            currentElement.AddAdorner(Popup);
            // Mouse capture starts here and is paired with ReleaseMouseLock in ReleaseDrag.
            CaptureMouseInput(currentElement);
            currentElement.Cursor = Cursors.SizeAll;

            e.Handled = true;
        }

        private void DragElement(object sender, MouseEventArgs e)
        {
            if (!isDragging)
            {
                return;
            }

            FrameworkElement element = sender as FrameworkElement;

            // The new left is the current left plus the horizontal mouse movement since the last
            // event. For example, left 50 with the mouse moving from x 200 to 215 gives 65.
            var toleft = e.GetPosition(null).X - mouseDownPoint.X + (double)element.GetValue(Canvas.LeftProperty);

            var toTop = e.GetPosition(null).Y - mouseDownPoint.Y + (double)element.GetValue(Canvas.TopProperty);

            if (toleft <= 0)
            {
                toleft = 0;
            }
            if (toTop <= 0)
            {
                toTop = 0;
            }

            var szie = Canvas.RenderSize;

            // The element is clamped so it stays fully inside the canvas. On a 400-wide canvas a
            // 100-wide element has a maximum left of 300, so 320 becomes 300.
            if (toleft >= szie.Width - element.ActualWidth)
            {
                toleft = szie.Width - element.ActualWidth;
            }
            if (toTop >= szie.Height - element.ActualHeight)
            {
                toTop = szie.Height - element.ActualHeight;
            }

            element.SetValue(Canvas.LeftProperty, toleft);
            element.SetValue(Canvas.TopProperty, toTop);

            // Resetting the anchor makes the next event add only the movement since this one;
            // without it, the offset would be counted again on every move.
            mouseDownPoint = e.GetPosition(null);
        }

        private void ReleaseDrag(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement element = sender as FrameworkElement;
            // Mouse release only ends the drag if one is in progress, so a stray button-up does
            // not release the mouse lock.
            if (isDragging)
            {
                this.isDragging = false;
                ReleaseMouseLock(element);
            }
        }
    }
}
