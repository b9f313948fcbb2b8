/*
 * Names the operations offered in the grid's summary-row combo box for selecting rows that share a
 * value. GetName casts the integer to SelSameType and returns its Chinese label, or an empty
 * string when no case matches.
 */
using DevExpress.Xpf.Grid;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 绑定Grid横向总结下的操作Combox列表源
    /// </summary>
    public class SelSameTypeHelper : IEnumNameHelper
    {
        public string GetName(int enumValue)
        {
            SelSameType opr = (SelSameType)enumValue;
            string name = "";
            switch (opr)
            {
                case SelSameType.SameFlag:
                    name = "相同旗帜";
                    break;
                case SelSameType.SameDelivery:
                    name = "相同已打快递单";
                    break;
                case SelSameType.SameDlyBillStatus:
                    name = "相同快递单状态";
                    break;
                case SelSameType.SameDeliveryStatus:
                    name = "相同物流状态";
                    break;
                case SelSameType.SameCarrier:
                    name = "相同物流公司";
                    break;
                case SelSameType.SameDeliveryBillStatus:
                    name = "相同打印物流单状态";
                    break;
                case SelSameType.SameMD:
                    name = "相同运单省份";
                    break;
                // CancelAll shows the same label as CancelAll in SelectTypesHelper, so both combo
                // boxes use matching text.
                case SelSameType.CancelAll:
                    name = "清单明细";
                    break;
                // SameNone is the explicit no-operation entry. Unlike the default case, it returns
                // a visible label instead of an empty string.
                case SelSameType.SameNone:
                    name = "无";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }
    }
}
