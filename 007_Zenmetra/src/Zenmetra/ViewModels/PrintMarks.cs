/*
 * Print states valued 0 (NeedPrint) through 4 (MaybeError); NeedPrint is the default.
 */
namespace Zenmetra.ViewModels
{
    public enum PrintMarks
    {
        NeedPrint,
        HasPrint,
        NotPrint,
        PrintError,
        MaybeError
    }
}
