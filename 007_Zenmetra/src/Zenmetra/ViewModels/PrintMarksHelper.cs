/*
 * Gives the grid display names for express-waybill print marks. GetName casts the integer to
 * PrintMarks and returns one of five Chinese labels, or an empty string for any other value.
 */
using DevExpress.Xpf.Grid;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 绑定Grid快递单打印标志列表源
    /// </summary>
    public class PrintMarksHelper : IEnumNameHelper
    {
        public string GetName(int enumValue)
        {
            PrintMarks opr = (PrintMarks)enumValue;
            string name = "";
            switch (opr)
            {
                case PrintMarks.NotPrint:
                    name = "不需打印";
                    break;
                case PrintMarks.PrintError:
                    name = "快递单打印出错";
                    break;
                case PrintMarks.NeedPrint:
                    name = "需要打印";
                    break;
                // MaybeError's label is a question, marking a waybill whose new copy may already
                // have been printed.
                case PrintMarks.MaybeError:
                    name = "快递单新单已打印？";
                    break;
                case PrintMarks.HasPrint:
                    name = "已打印";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }
    }
}
