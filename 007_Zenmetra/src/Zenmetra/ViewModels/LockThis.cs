namespace Zenmetra.ViewModels
{
    /// <summary>
    /// A private object the view models lock on.
    /// </summary>
    public class LockThis
    {
    }
}
