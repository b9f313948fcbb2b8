// The string table of the obfuscated build is not in the repository: these named strings read
// through Resources2.ResourceLookup and are empty.
using Resources2;

namespace Zenmetra.Properties
{
    internal static class TemplateRes
    {
        internal static string WAIT_SELLER_STOCK_OUT { get { return ResourceLookup.GetString(nameof(WAIT_SELLER_STOCK_OUT)); } }
        internal static string WAIT_SELLER_SEND_GOODS { get { return ResourceLookup.GetString(nameof(WAIT_SELLER_SEND_GOODS)); } }
        internal static string WAIT_GOODS_RECEIVE_CONFIRM { get { return ResourceLookup.GetString(nameof(WAIT_GOODS_RECEIVE_CONFIRM)); } }
        internal static string WAIT_BUYER_CONFIRM_GOODS { get { return ResourceLookup.GetString(nameof(WAIT_BUYER_CONFIRM_GOODS)); } }
        internal static string SELLER_CONSIGNED_PART { get { return ResourceLookup.GetString(nameof(SELLER_CONSIGNED_PART)); } }
        internal static string SEND_TO_DISTRIBUTION_CENTER { get { return ResourceLookup.GetString(nameof(SEND_TO_DISTRIBUTION_CENTER)); } }
        internal static string TRADE_FINISHED { get { return ResourceLookup.GetString(nameof(TRADE_FINISHED)); } }
        internal static string TRADE_CLOSED { get { return ResourceLookup.GetString(nameof(TRADE_CLOSED)); } }
        internal static string TRADE_CLOSED_BY_TAOBAO { get { return ResourceLookup.GetString(nameof(TRADE_CLOSED_BY_TAOBAO)); } }
        internal static string OrderStatusProgress { get { return ResourceLookup.GetString(nameof(OrderStatusProgress)); } }
        internal static string TimeError { get { return ResourceLookup.GetString(nameof(TimeError)); } }
        internal static string SaveFileError { get { return ResourceLookup.GetString(nameof(SaveFileError)); } }
    }
}
