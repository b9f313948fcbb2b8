/*
 * Horizontal text alignment: Left is 0, Right is 1 and Center is 2; Left is the default.
 */
using System.Runtime;

namespace Zenmetra.ViewModels
{
    public enum TextAlign
    {
        Left,
        Right,
        Center
    }
}
