/*
 * A print item that stores a line's weight and its dash style, with no checks on either value;
 * each new item first runs the shared startup warmup through Initialize.
 */
using System.Drawing.Drawing2D;
using Zenmetra.Controls;

namespace Printing.Lines
{
    internal class LineItem : PrintItem
    {
        private float _weight;
        private DashStyle _style;

        public float Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
            }
        }

        public DashStyle Style
        {
            get
            {
                return _style;
            }
            set
            {
                _style = value;
            }
        }

        public LineItem()
        {
            Initialize();
        }

        /// <summary>
        /// Static, so the warmup can be run without creating an item.
        /// </summary>
        internal static void Initialize()
        {
            Startup.Initializer.Warmup();
        }
    }
}
