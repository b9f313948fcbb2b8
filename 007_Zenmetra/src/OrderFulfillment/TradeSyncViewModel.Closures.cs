using Zenmetra.Helper;

namespace OrderFulfillment
{
    // The compiler-generated closures whose declarations the numbered pieces of this class lost.
    partial class TradeSyncViewModel
    {
        private sealed class TradeFetchContext
        {
            public Top.Api.Domain.Trade trade;

            // Rebuilt from its name and caller, as DeliveryFormFilter.BuildTradeLog: reports the fetched trade for the current login.
            public void SendTradeLog() => TradeSync4.TradeSyncService.StartTradeCall(SessionKey, trade.Tid.ToString(), "", "");
        }

        private sealed class NameFilter
        {
            public string text;

            public bool MatchesSearchText(CodeNameListItem item)
            {
                return item.Name == text;
            }
        }
    }
}
