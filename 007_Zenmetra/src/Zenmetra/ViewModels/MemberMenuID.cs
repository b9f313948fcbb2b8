/*
 * Member menu actions valued 0 to 3 in declared order.
 */
namespace Zenmetra.ViewModels
{
    public enum MemberMenuID
    {
        AddChildrenItem,
        DeleteItem,
        GroupSMSSend,
        CheckTheCondition
    }
}
