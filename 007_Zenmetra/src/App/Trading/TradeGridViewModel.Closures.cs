using System.Collections.Generic;
using Zenmetra.Models;

namespace App.Trading
{
    // The compiler-generated closures whose declarations (or fields) the numbered pieces of this
    // class lost.
    internal partial class TradeGridViewModel
    {
        private sealed class SearchState
        {
            public TradeGridViewModel Owner;
            public string filterCondition;

            public void LoadTrades()
            {
                Owner.LoadTrades(filterCondition);
            }
        }

        private sealed class PackageSelection
        {
            public TradeGridViewModel Owner;
            public List<TradeInfo> tradeList;
        }

        private sealed partial class PackageJob
        {
            public PackageSelection Owner;
            public Zenmetra.Views.ProgressWindow waitWin;
        }
    }
}
