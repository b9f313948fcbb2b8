/*
 * Maps integer values of the flag-mark enum to the Chinese flag names the grid shows. Six flag
 * colours are named, and any other value gives an empty string.
 */
using DevExpress.Xpf.Grid;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 绑定Grid旗帜标识列表源
    /// </summary>
    public class FlagMarksHelper : IEnumNameHelper
    {
        public string GetName(int enumValue)
        {
            // The cast does not check that the value is defined. The switch's default case turns
            // unknown integers into an empty label.
            FlagMarks opr = (FlagMarks)enumValue;
            string name = "";
            switch (opr)
            {
                case FlagMarks.Red:
                    name = "红色旗";
                    break;
                case FlagMarks.Purple:
                    name = "紫色旗";
                    break;
                case FlagMarks.Blue:
                    name = "蓝色旗";
                    break;
                case FlagMarks.Green:
                    name = "绿色旗";
                    break;
                case FlagMarks.Yellow:
                    name = "黄色旗";
                    break;
                case FlagMarks.Gray:
                    name = "灰色旗";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }
    }
}
