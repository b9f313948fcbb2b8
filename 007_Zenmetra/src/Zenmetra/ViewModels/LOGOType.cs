/*
 * Three logo kinds, valued 0, 1 and 2 in declared order.
 */
namespace Zenmetra.ViewModels
{
    public enum LOGOType
    {
        SFLOGO,
        YTOLOGO,
        ZJSLOGO
    }
}
