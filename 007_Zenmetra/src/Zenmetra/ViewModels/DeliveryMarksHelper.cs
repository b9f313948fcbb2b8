/*
 * Supplies the grid's combo box with display names for logistics-bill print marks. GetName casts
 * the integer to DeliveryMarks and returns a Chinese label for each state.
 */
using DevExpress.Xpf.Grid;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 绑定Grid物流单打印标志Combox列表源
    /// </summary>
    public class DeliveryMarksHelper : IEnumNameHelper
    {
        public string GetName(int enumValue)
        {
            DeliveryMarks opr = (DeliveryMarks)enumValue;
            string name = "";
            switch (opr)
            {
                case DeliveryMarks.NeedDelivery:
                    name = "需要打印物流单";
                    break;
                case DeliveryMarks.HasDelivery:
                    name = "已打印物流单";
                    break;
                case DeliveryMarks.NotDelivery:
                    name = "不需打印物流单";
                    break;
                case DeliveryMarks.DeliveryError:
                    name = "物流单打印出错";
                    break;
                // MaybeError's label is a question, flagging that a new logistics bill may already
                // have been printed.
                case DeliveryMarks.MaybeError:
                    name = "物流单新单已打印？";
                    break;
                // Unmatched integers return an empty string.
                default:
                    name = "";
                    break;
            }
            return name;
        }
    }
}
