/*
 * Supplies display names for the grid's selection-command combo box. GetName casts the integer to
 * SelectTypes and returns one of seven Chinese labels, or an empty string for unmatched values.
 */
using DevExpress.Xpf.Grid;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 绑定Grid选中命令下的操作Combox列表
    /// </summary>
    public class SelectTypesHelper : IEnumNameHelper
    {
        public string  GetName(int enumValue)
        {
            SelectTypes opr = (SelectTypes)enumValue;
            string name = "";
            switch (opr)
            {
                // SelNone and UnSelAll are separate members with different labels, so both appear
                // as distinct entries.
                case SelectTypes.SelNone:
                    name = "全无";
                    break;
                case SelectTypes.SelAll:
                    name = "全部";
                    break;
                case SelectTypes.CancelAll:
                    name = "清单明细";
                    break;
                case SelectTypes.UnSelAll:
                    name = "全不选";
                    break;
                case SelectTypes.Sel:
                    name = "选择";
                    break;
                case SelectTypes.Cancel:
                    name = "取消";
                    break;
                // UnSel is labelled as inverting the selection, not as deselecting.
                case SelectTypes.UnSel:
                    name = "反选";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }
    }
}
