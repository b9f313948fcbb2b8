/*
 * Supplies the grid with display names for the order colour-mark enum. GetName casts the incoming
 * integer to ColorMarks and returns the matching Chinese label.
 */
using DevExpress.Xpf.Grid;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 订单颜色标识列表源
    /// </summary>
    public class ColorMarksHelper : IEnumNameHelper
    {
        public string GetName(int enumValue)
        {
            // The cast never fails. An integer with no matching case, such as one outside the
            // enum, falls to default and yields an empty string.
            ColorMarks color = (ColorMarks)enumValue;
            string name = "";
            switch (color)
            {
                // White is shown with the no-colour label rather than as a colour name.
                case ColorMarks.White:
                    name = "无色";
                    break;
                case ColorMarks.Red:
                    name = "红色";
                    break;
                case ColorMarks.Yellow:
                    name = "黄色";
                    break;
                case ColorMarks.Orange:
                    name = "橙色";
                    break;
                case ColorMarks.Blue:
                    name = "蓝色";
                    break;
                case ColorMarks.Green:
                    name = "绿色";
                    break;
                case ColorMarks.Purple:
                    name = "紫色";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }
    }
}
