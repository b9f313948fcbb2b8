namespace TaobaoTradeSync
{
    // The compiler-generated closure whose declaration the other pieces of this class lost,
    // and the field AttrContext lost.
    internal partial class DeliveryFormFilter
    {
        private sealed class SyncContext
        {
            public DeliveryFormFilter Owner;
            public Zenmetra.Models.TradeInfo tradeInfo;

            public void ReportTradeStatus()
            {
                Owner.ReportTradeStatus(tradeInfo);
            }
        }

        private sealed partial class AttrContext
        {
            public SyncContext ReportContext;
        }
    }
}
