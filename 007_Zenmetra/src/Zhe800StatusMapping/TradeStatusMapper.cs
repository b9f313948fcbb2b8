/*
 * Translates a numeric order status into either a display message or a TradeStatus value, and both
 * mappings handle the same five codes, 1 to 5.
 */
using Zenmetra.ViewModels.Models.Zhe800Models;
using Zenmetra.Models;
using Resources2;

namespace Zhe800StatusMapping
{
    class TradeStatusMapper
    {
        internal static string GetStatusMessage(int? status)
        {
            if (!status.HasValue)
            {
                return "";
            }

            string message = "";
            // Codes outside 1 to 5 match no case and return the empty string, the same result as a
            // null status.
            switch (status.Value)
            {
                case 1:
                    message = ResourceLookup.GetString2(190138);
                    break;
                case 2:
                    message = ResourceLookup.GetString2(190152);
                    break;
                case 3:
                    message = ResourceLookup.GetString2(190166);
                    break;
                case 4:
                    message = ResourceLookup.GetString2(82914);
                    break;
                case 5:
                    message = ResourceLookup.GetString2(82870);
                    break;
            }
            return message;
        }

        internal static TradeStatus ToTradeStatus(int? status)
        {
            if (!status.HasValue)
            {
                return TradeStatus.Unknown;
            }

            // For example, status 3 gives WaitBuyerConfirmGoods; null or any code other than 1 to
            // 5 gives Unknown.
            switch (status.Value)
            {
                case 1:
                    return TradeStatus.WaitBuyerPay;
                case 2:
                    return TradeStatus.WaitSellerSendGoods;
                case 3:
                    return TradeStatus.WaitBuyerConfirmGoods;
                case 4:
                    return TradeStatus.TradeFinished;
                case 5:
                    return TradeStatus.TradeClosed;
            }
            return TradeStatus.Unknown;
        }

        internal static TradeStatus GetOrderTradeStatus(object order)
        {
            if (order != null)
            {
                // A non-null argument that is not an Order throws InvalidCastException; a null
                // argument yields Unknown.
                return ToTradeStatus(((Order)order).status);
            }
            return TradeStatus.Unknown;
        }
    }
}
