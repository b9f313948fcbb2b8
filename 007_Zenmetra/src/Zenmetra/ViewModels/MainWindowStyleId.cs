/*
 * Thirteen style identifiers valued 0 (Trade) to 12 (Label); inserting one shifts the values after
 * it.
 */
namespace Zenmetra.ViewModels
{
    public enum MainWindowStyleId
    {
        Trade,
        Package,
        Order,
        Flow,
        Goods,
        Member,
        OrderHistory,
        Question,
        BatchEvaluate,
        SetParams,
        Spread,      // 推广中心
        Guide,
        Label
    }
}
