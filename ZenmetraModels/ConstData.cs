namespace Zenmetra.Models
{
    /// <summary>
    /// Codes of the Zhe800 order-status choices. Their original values are not in the repository;
    /// each holds its own name, which keeps the switches over them apart. What is sent to the
    /// platform is the numeric status the download code maps each one to.
    /// </summary>
    public static class ConstData
    {
        public const string ZHE800_ORDER_STATUS_ALL = "ZHE800_ORDER_STATUS_ALL";
        public const string ZHE800_ORDER_STATUS_WAIT_SEND = "ZHE800_ORDER_STATUS_WAIT_SEND";
        public const string ZHE800_ORDER_STATUS_CLOSED = "ZHE800_ORDER_STATUS_CLOSED";
        public const string ZHE800_ORDER_STATUS_UNUSED = "ZHE800_ORDER_STATUS_UNUSED";
        public const string ZHE800_ORDER_STATUS_REFUNDING = "ZHE800_ORDER_STATUS_REFUNDING";
        public const string ZHE800_ORDER_STATUS_REFUND_REJECT = "ZHE800_ORDER_STATUS_REFUND_REJECT";
        public const string ZHE800_ORDER_STATUS_USED = "ZHE800_ORDER_STATUS_USED";
        public const string ZHE800_ORDER_STATUS_REFUNDED = "ZHE800_ORDER_STATUS_REFUNDED";
        public const string ZHE800_ORDER_STATUS_COMPLETE_REFUNDED = "ZHE800_ORDER_STATUS_COMPLETE_REFUNDED";
    }
}
