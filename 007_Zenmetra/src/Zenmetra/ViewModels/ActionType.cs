/*
 * Six action kinds; None comes first, so it is the default value.
 */
namespace Zenmetra.ViewModels
{
    public enum ActionType
    {
        None,
        Add,
        Edit,
        Delete,
        Initialize,
        View
    }
}
