/*
 * List identifier whose only member is 1, so default(ListIdent) has no named member.
 */
namespace Zenmetra.ViewModels
{
    public enum ListIdent
    {
        MainTradeList = 1
    }
}
