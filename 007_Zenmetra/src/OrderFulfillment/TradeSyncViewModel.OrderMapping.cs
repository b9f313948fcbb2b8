/*
 * Builds one OrderInfo from a platform Order, taking d as the trade id and e as the item name.
 * Every value is read and written through accessor helpers. Empty price or fee strings are handled
 * before parsing, so ParseDouble never sees them.
 */
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Top.Api.Domain;

namespace OrderFulfillment
{
    partial class TradeSyncViewModel : ZenmetraViewModel
    {
        private OrderInfo BuildOrderInfo(Order c, int d, string e)
        {
            var i = new OrderInfo();
            SetOrderTradeId(i, d);
            SetOriginalName(i, GetOrderTitle(c));
            SetItemName(i, e);
            // An empty price string becomes 0 instead of being parsed.
            SetDealPrice(i, IsNullOrEmptyString(GetPrice(c)) ? 0d : ParseDouble(GetPrice(c)));
            SetDealCount(i, (int)GetNum(c));
            // Uses the outer SKU id unless it is empty or equals resource string 158332, in which
            // case the outer item id is used.
            SetStockCode(i, IsNullOrEmptyString(GetOuterSkuId(c)) || AreStringsEqual(GetOuterSkuId(c), GetResourceString(158332))
                ? GetOuterIid(c)
                : GetOuterSkuId(c));
            // Copies the stock code chosen above, so it must run after that step.
            SetSellCode(i, GetStockCode(i));
            SetStockAttr(i, GetSkuPropertiesName(c));
            SetItemMeal(i, GetItemMealName(c));
            SetStatus(i, GetStatus(c));
            SetItemCode(i, GetNumIid(c).ToString());
            SetOrderNo(i, GetOid(c).ToString());
            SetRefundState(i, GetRefundStatus(c));
            // Empty fee strings leave the discount and adjust values unset.
            if (!IsNullOrEmptyString(App.Orders.TradeFieldAccessors.GetOrderDiscountFee(c)))
            {
                SetOrderInfoDiscountFee(i, ParseDouble(App.Orders.TradeFieldAccessors.GetOrderDiscountFee(c)));
            }
            if (!IsNullOrEmptyString(App.Orders.TradeFieldAccessors.GetOrderAdjustFee(c)))
            {
                SetOrderInfoAdjustPrice(i, ParseDouble(App.Orders.TradeFieldAccessors.GetOrderAdjustFee(c)));
            }
            // Without a picture path the URL is empty. Otherwise resource string 158524 is
            // appended to the path.
            SetOrderInfoGoodsPicUrl(i, IsNullOrEmptyString(App.Orders.TradeFieldAccessors.GetOrderPicPath(c))
                ? ""
                : JoinTwoStrings(App.Orders.TradeFieldAccessors.GetOrderPicPath(c), GetResourceString(158524)));
            SetOrderNo(i, GetOid(c).ToString());
            return i;
        }
    }
}
