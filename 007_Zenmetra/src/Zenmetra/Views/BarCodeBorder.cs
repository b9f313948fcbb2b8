/*
 * Paints a Code 128 barcode as a WPF border background: the constructor picks an encoder by type
 * and renders its vector drawing into an ImageBrush once. The encoder subclasses override the
 * check-character, width and line-width math of the WPFBarCode base, and OnRender can overlay the
 * raw value as a caption.
 */
using System;
using System.Globalization;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using BarcodeLib;
using System.Drawing;

using Brushes = System.Windows.Media.Brushes;

using Image = System.Drawing.Image;

namespace Zenmetra.Views
{
    public class BarCodeBorder : Border
    {

        private string _drawValue;
        private bool _isDrawText;

        private WPFBarCode barcode;


        public BarCodeBorder(string drawValue, bool isDrawText, BarCodeType type)
        {
            _drawValue = drawValue;
            _isDrawText = isDrawText;

            // Any type other than CODE128B, including unlisted values, gets the digit-pair 128C
            // encoder.
            if (type != BarCodeType.CODE128B)
                barcode = new WPFBarCode128C();
            else
                barcode = new WPFBarCode128B();


            Background = new ImageBrush() { ImageSource = DrawingImage() };
        }


        /// <summary>
        /// Sets the encoder's value first, since the encoder draws from it, then wraps the
        /// DrawingGroup it filled from origin (0,0) in an image.
        /// </summary>
        public DrawingImage DrawingImage()
        {
            DrawingImage s;
            DrawingGroup dg = new DrawingGroup();
            barcode.Value = _drawValue;
            barcode.DrawBarCode(dg, 0, 0);
            s = new DrawingImage();
            s.Drawing = dg;
            return s;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            if (_isDrawText)
            {
                // Drawn at y = ActualHeight, so the size-10 text starts at the bottom edge of the
                // border, offset 25 left of its horizontal centre.
                dc.DrawText(new FormattedText(_drawValue, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("微软雅黑"), 10, Brushes.Black), new System.Windows.Point(ActualWidth / 2 - 25, ActualHeight));
            }
        }



    }

    public class WPFBarCode128B : WPFBarCode
    {
        protected override string GetCheckCode()
        {
            // The sum starts at 104; each character's code as a decimal string ('A' gives "65") is
            // looked up among the Bars keys, and that index is weighted by its 1-based position;
            // sum % 103 picks the check pattern.
            int sum = 104;
            string[] kyes = Bars.AllKeys;
            // 下面是计算校验码的过程
            for (int i = 0; i <= Value.Length - 1; i++)
            {
                int c = Value[i];
                sum += (i + 1) * Array.IndexOf(kyes, c.ToString());
            }
            return Bars[sum % 103];
        }

        public override int GetWidth()
        {
            // GetLineWidth below solves this same formula for LineWidth given a target width.
            int iWidth = (int)((35 + Value.Length * CharWidth) * LineWidth + 2 * MinBlankWidth);
            return iWidth;
        }

        protected override float GetLineWidth(int width)
        {
            var w = Convert.ToSingle((Convert.ToSingle(width - 2 * MinBlankWidth) / (Convert.ToSingle(Value.Length * CharWidth) + 35)));
            return w;
        }
    }

    public class WPFBarCode128C : WPFBarCode128B
    {
        /// <summary>
        /// 绘制条码的code
        /// </summary>
        protected override void DrawValue()
        {
            if (Value.Length % 2 != 0)
                throw new Exception("保存的内容不能为空");
            for (int i = 0; i < Value.Length; i += 2)
            {
                string strbarcode = null; ;
                try
                {
                    // Each pair indexes Bars as a number, e.g. "1234" draws Bars[12] then
                    // Bars[34]; a parse or lookup failure is rethrown with that pair appended.
                    strbarcode = Bars[int.Parse(Value.Substring(i, 2))];
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message + "Value[]:" + Value.Substring(i, 2));
                }
                DrawSingleBar(strbarcode);
            }
        }

        protected override string GetCheckCode()
        {
            // Same scheme starting from 105, with pair values as weights: "1234" gives 105 + 1*12
            // + 2*34 = 185, and 185 % 103 = 82, so Bars[82] is the check pattern.
            int sum = 105;
            string strBar = null;
            // 下面是计算校验码的过程
            for (int iPos = 0; iPos < Value.Length; iPos += 2)
                sum += (iPos / 2 + 1) * int.Parse(Value.Substring(iPos, 2));
            strBar = Bars[sum % 103];
            return strBar;
        }
        //获取条码的宽度属性
        public override int GetWidth()
        {
            // Counts one CharWidth per digit pair rather than per character.
            int iWidth = (int)((35 + Value.Length / 2 * CharWidth) * LineWidth + 2 * MinBlankWidth);
            return iWidth;
        }

        protected override float GetLineWidth(int width)
        {
            var w = Convert.ToSingle((Convert.ToSingle(width - 2 * MinBlankWidth) / (Convert.ToSingle(Value.Length / 2 * CharWidth) + 35)));
            return w;
        }

    }
}
