/*
 * Draws a one-dimensional bar code as black rectangles added to a caller's DrawingGroup.
 * DrawBarCode sets the start point and target group, then draws a start pattern, one pattern per
 * character of Value, the pattern from GetCheckCode and a stop pattern, all taken from Bars. Each
 * pattern is a digit string read in pairs: bar width, then gap width, both scaled by LineWidth.
 * Left is shared state that every DrawSingleBar call advances. Bars is not filled in this class,
 * so it must be set before drawing.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Media;
using System.Windows;

namespace Zenmetra.Views
{
    public class WPFBarCode
    {
        public short Direction;
        public short Height;
        public float LineWidth;
        public bool ShowText;
        public string Value;
        protected short BarHeight;
        protected NameValueCollection Bars;
        protected short CharWidth;
        protected DrawingGroup g;

        protected float Left;
        protected short MinBlankWidth;
        protected float Top;
        public Color BackColor;


        public WPFBarCode()
        {
            Left = 0;
            Top = 0;
            Direction = 0;
            CharWidth = 11;
            g = null;
            MinBlankWidth = 0;
            Height = 60;
            BarHeight = 60;
            LineWidth = 1;
            ShowText = true;
            BackColor = Colors.White;
        }

        /// <summary>
        /// Nothing is drawn when Value is null. Left starts after a blank margin of MinBlankWidth.
        /// BarHeight copies Height here, so a later change to Height only takes effect on the next
        /// call. The draw order matters because each pattern starts where the previous one left
        /// Left.
        /// </summary>
        public virtual void DrawBarCode(DrawingGroup g, int x, int y)
        {
            if (Value == null)
            {
                return;
            }
            Left = x + MinBlankWidth;
            this.Top = y;
            this.g = g;
            BarHeight = Height;
            DrawSingleBar(Bars[Resources2.ResourceLookup.GetString2(305464)]);
            DrawValue();
            // GetCheckCode returns null in this class, and DrawSingleBar draws nothing for null,
            // so no check pattern appears unless a derived type overrides it.
            DrawSingleBar(GetCheckCode());
            DrawSingleBar(Bars[Resources2.ResourceLookup.GetString2(305478)]);
        }

        /// <summary>
        /// 获取线宽 
        /// </summary> 
        /// 
        protected virtual float GetLineWidth(int width)
        {
            // Divides the width left after both blank margins by the units needed: CharWidth per
            // pair of characters plus 35 fixed units. Value.Length / 2 is integer division.
            // Example: width 200, MinBlankWidth 0, Value of 4 characters, CharWidth 11 gives 200 /
            // (2*11 + 35) = 200 / 57, about 3.51.
            float lw = Convert.ToSingle(Convert.ToSingle((width - 2 * MinBlankWidth)) /
                                        (Convert.ToSingle(Convert.ToSingle(Value.Length / 2)*CharWidth) + 35f));  // 取最大线宽
            return lw;
        }

        /// <summary>
        /// 绘制条码 
        /// </summary> 
        /// 
        protected virtual void DrawSingleBar(string bar)
        {
            System.Windows.Media.GeometryDrawing drawing;
            bool isEmpty;
            int index;
            char chr;
            float barWidth;
            // A null or empty pattern skips the loop and leaves Left unchanged.
            isEmpty = bar == null || bar.Length == 0;
            index = 0;
            while (!isEmpty && index < bar.Length)
            {
                chr = bar[index];
                // Every character must be a digit, or Int32.Parse throws. Example: "2131" with
                // LineWidth 1 draws a bar 2 wide, skips 1, draws a bar 3 wide, skips 1, and moves
                // Left by 7 in total.
                barWidth = Int32.Parse(chr.ToString()) * LineWidth;
                drawing = new GeometryDrawing();
                drawing.Brush = new SolidColorBrush(Colors.Black);
                drawing.Geometry = new RectangleGeometry(new Rect(new Point(Left, Top), new Size(barWidth, BarHeight)));
                g.Children.Add(drawing);
                Left += barWidth;
                // With an odd length, the last digit is a bar with no gap after it.
                if (index + 1 < bar.Length)
                {
                    chr = bar[index + 1];
                    Left += Int32.Parse(chr.ToString()) * LineWidth;
                }
                index += 2;
            }
        }

        /// <summary>
        /// 绘制数据 
        /// </summary> 
        /// 
        protected virtual void DrawValue()
        {
            string bar = null;
            string v; // value
            int index;
            char chr;
            int vi; // value index

            v = Value;
            index = 0;
            while (index <= v.Length - 1)
            {
                chr = v[index];
                // The lookup key is the character's numeric code as text, so 'A' is looked up as
                // "65".
                vi = chr;
                bar = Bars[vi.ToString()];
                if (bar == null)
                {
                    // A character with no pattern stops drawing with an exception that ends with
                    // that character. Rectangles already added stay in the group.
                    throw new Exception(string.Concat(Resources2.ResourceLookup.GetString2(305490), chr));
                }
                DrawSingleBar(bar);
                index++;
            }
        }

        /// <summary>
        /// 释放资源 
        /// </summary>  
        /// 
        public void Dispose()
        {
            // After this call Bars is null, so a later DrawBarCode with a non-null Value fails on
            // the lookup.
            if (Bars != null)
            {
                Bars.Clear();
                Bars = null;
            }
        }


        protected virtual string GetCheckCode()
        {
            return null;
        }

        public virtual int GetWidth()
        {
            // Returns 200 whatever Value holds.
            const int s = 200;
            return s;
        }
    }
}
