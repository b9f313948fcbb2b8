/*
 * Trade filter menu actions valued 0 to 2 in declared order.
 */
namespace Zenmetra.ViewModels
{
    public enum TradeFilterMenu
    {
        AddChildrenItem,
        DeleteItem,      
        CheckTheCondition        
    }
}
