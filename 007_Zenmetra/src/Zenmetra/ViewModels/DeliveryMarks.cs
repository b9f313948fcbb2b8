namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Explicit values 0 to 4 keep their numbers if members are reordered, and an unassigned value
    /// reads as NeedDelivery.
    /// </summary>
    public enum DeliveryMarks
    {
        /// <summary>
        /// 需要发货
        /// </summary>
        NeedDelivery = 0,
        /// <summary>
        /// 已发货
        /// </summary>
        HasDelivery = 1,
        /// <summary>
        /// 无需发货
        /// </summary>
        NotDelivery = 2,
        /// <summary>
        /// 物流公司接口异常
        /// </summary>
        DeliveryError = 3,
        /// <summary>
        /// 物流公司对接有异常
        /// </summary>
        MaybeError = 4,
    };
}
