/*
 * Gray is 0, so it is the default; the other colours run from 100 to 104.
 */
namespace Zenmetra.ViewModels
{
    public enum FlagMarks
    {
        Gray = 0,
        Red = 100,
        Yellow = 101,
        Green = 102,
        Blue = 103,
        Purple = 104,
    };
}
