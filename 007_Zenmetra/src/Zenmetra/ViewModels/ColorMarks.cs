/*
 * Explicit values run from 200 to 206; none is zero, so default(ColorMarks) matches no member.
 */
namespace Zenmetra.ViewModels
{
    /// <summary>
    /// 异常的类型
    /// </summary>
    public enum ColorMarks
    {
        White = 200,
        Red = 201,
        Yellow = 202,
        Orange = 203,
        Blue = 204,
        Green = 205,
        Purple = 206,
    };
}
