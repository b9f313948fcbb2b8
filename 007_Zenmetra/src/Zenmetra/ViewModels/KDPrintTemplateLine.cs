using System.Drawing.Drawing2D;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 打印模板中的线条
    /// </summary>
    public class KDPrintTemplateLine
    {
        public int X1 { get; set; }
        public int Y1 { get; set; }
        public int X2 { get; set; }
        public int Y2 { get; set; }

        public float Weight { get; set; }

        public DashStyle Style { get; set; }
    }
}
