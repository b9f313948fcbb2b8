using Zenmetra.Helper;

namespace OrderFulfillment
{
    // The compiler-generated closures whose declarations the numbered pieces of this class lost.
    partial class TradeSyncViewModel
    {
        private sealed class TradeFetchContext
        {
            public Top.Api.Domain.Trade trade;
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
