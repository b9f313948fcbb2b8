namespace Zenmetra.Models
{
    /// <summary>
    /// Trade.RefundStatus as the order downloads map a platform's refund code (0 no refund,
    /// 1 refund). Each mapping names the values its own way; a blank code maps to RefundOnly, so
    /// that name is 0.
    /// </summary>
    public enum RefundType
    {
        None = 0, RefundOnly = None,
        Refund = 1, ReturnAndRefund = Refund
    }
}
