/*
 * Describes a straight line as a field item by its two end points, with a WPF dash pattern and a
 * stroke thickness.
 */
using System.Windows.Media;

namespace Zenmetra.ViewModels
{
    public class HotLine : HotFieldItem
    {
        public HotLine()
        {

        }
        public float X1 { get; set; }
        public float Y1 { get; set; }
        public float X2 { get; set; }
        public float Y2 { get; set; }

        public DoubleCollection DashArray { get; set; }

        public double StrokeThickness { get; set; }

    }
}
