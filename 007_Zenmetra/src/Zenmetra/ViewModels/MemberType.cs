/*
 * Member categories: Default is zero, BlackList is one and VIP is two.
 */
namespace Zenmetra.ViewModels
{
    public enum MemberType
    {
        Default,
        BlackList,
        VIP
    }
}
