/*
 * Grid context menu actions, numbered implicitly from zero in declared order.
 */
namespace Zenmetra.ViewModels
{
    public enum GridViewMenuId
    {
        SelectAll,
        UnSelectAll,
        SelectHighlight,
        UnSelectHighlight,
        AntielectionhHighlighted,
        DeleteProduct
    }
}
