/*
 * Three modes with implicit values; Add is 0, so it is the default.
 */
namespace Zenmetra.ViewModels
{
    public enum AddNewGroupType
    {
        Add,
        Lock,
        Search
    }
}
