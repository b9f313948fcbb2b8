namespace Zenmetra.Models
{
    /// <summary>
    /// A presale order's step (stored as a byte in trade.StepStatus). The resolvers map the same
    /// three step codes to the names of each row, so the names of one row are one value.
    /// </summary>
    public enum StepTradeStatus
    {
        Normal = 0, FrontNoPaid = 0, FRONT_NOPAID_FINAL_NOPAID = 0,
        Presale = 1, FrontPaid = 1, FRONT_PAID_FINAL_NOPAID = 1,
        Final = 2, FinalPaid = 2, FRONT_PAID_FINAL_PAID = 2
    }
}
