/*
 * Two table parts: Header is 0 and Orders is 1.
 */
namespace Zenmetra.ViewModels
{
    public enum TableType
    {
        Header,
        Orders
    }
}
