using Printing.Lines;

namespace Printing.Shapes
{
    /// <summary>
    /// A designer line given by its two end points (Left/Top to Right/Bottom), with the weight and
    /// dash style of a LineItem.
    /// </summary>
    internal class StyledBorderItem : LineItem
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }
    }
}
