/*
 * Maps Taobao delivery-type enum values to the labels the grid's combo box shows. Unmatched
 * integers give an empty string.
 */
using DevExpress.Xpf.Grid;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 绑定Grid淘宝快递类型Combox列表源
    /// </summary>
    public class TBDeliveryTypeHelper : IEnumNameHelper
    {
        public string GetName(int enumValue)
        {
            TBDeliveryType opr = (TBDeliveryType)enumValue;
            string name = "";
            switch (opr)
            {
                case TBDeliveryType.PlainPost:
                    name = "普通";
                    break;
                case TBDeliveryType.Dly:
                    name = "实时";
                    break;
                // EMS is the only label kept as its Latin abbreviation rather than a Chinese word.
                case TBDeliveryType.EMS:
                    name = "EMS";
                    break;
                case TBDeliveryType.SellerPayPost:
                    name = "卖家包邮";
                    break;
                // NoPost covers orders that need no logistics at all.
                case TBDeliveryType.NoPost:
                    name = "无需物流";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;

        }
    }
}
