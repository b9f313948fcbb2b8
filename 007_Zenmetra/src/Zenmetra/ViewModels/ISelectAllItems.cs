namespace Zenmetra.ViewModels
{
    /// <summary>
    /// A view model whose grid offers a "select all" tick.
    /// </summary>
    public interface ISelectAllItems
    {
        bool IsSelectAllItems { get; set; }
    }
}
