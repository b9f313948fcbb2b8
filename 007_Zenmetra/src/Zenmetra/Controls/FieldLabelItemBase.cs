using System.Drawing;
using Zenmetra.ViewModels;

namespace Zenmetra.Controls
{
    /// <summary>
    /// Base of the text items on the designer surface (FieldItem, LabelItem): position and size
    /// in Rect, and the text style they paint with.
    /// </summary>
    public abstract class FieldLabelItemBase : PrintItem
    {
        protected int _minWidth;
        protected int _minHeight;

        protected FieldLabelItemBase(int x, int y, int width, int height)
        {
            _rect = new Rectangle(x, y, width, height);
        }

        public string FontFamily { get; set; }

        public float FontSize { get; set; }

        /// <summary>
        /// 字体间距
        /// </summary>
        public float FontSpace { get; set; }

        public bool IsBold { get; set; }

        public bool IsItalic { get; set; }

        public bool IsUnderLine { get; set; }

        public TextAlign Align { get; set; }

        public int Left { get { return X; } set { X = value; } }

        public Rectangle GetBounds()
        {
            return Rect;
        }
    }
}
