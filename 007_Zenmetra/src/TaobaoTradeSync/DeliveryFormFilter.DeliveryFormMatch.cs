/*
 * Decides whether a delivery form matches a trade by comparing the form's DlyCorpTBCode with the
 * trade's DeliveryCps.
 */
using System.Runtime.CompilerServices;
using BindingBase;
using Zenmetra.Models;
namespace TaobaoTradeSync
{
    internal partial class DeliveryFormFilter : ShopSyncBase
    {
        private sealed partial class AttrContext
        {
            /// <summary>
            /// Must be set before MatchesDeliveryForm runs, or reading it there throws a
            /// NullReferenceException.
            /// </summary>
            public Zenmetra.Models.TradeAttrInfo tradeAttr;
            /// <summary>
            /// NoInlining keeps this method as its own call frame.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool MatchesDeliveryForm(UserDlyFormsInfo t)
            {
                bool c = t.DlyCorpTBCode == tradeAttr.DeliveryCps;
                return c;
            }
        }
    }
}
