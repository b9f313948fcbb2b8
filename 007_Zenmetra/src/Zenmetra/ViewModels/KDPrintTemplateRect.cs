using System.Drawing.Drawing2D;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 打印模板中的矩形框
    /// </summary>
    public class KDPrintTemplateRect
    {
        public float Weight { get; set; }

        public DashStyle Style { get; set; }

        public System.Drawing.Rectangle position { get; set; }
    }
}
