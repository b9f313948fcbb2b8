/*
 * Four kinds with explicit values 0 to 3; Default is zero.
 */
namespace Zenmetra.ViewModels
{
    public enum MdType
    {
        Default = 0,
        DzMd = 1,
        CNDzMd = 2,
        JdDzmd = 3
    }
}
