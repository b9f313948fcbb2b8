/*
 * Flag colors with explicit consecutive values, from 0xc9 (RED) through 0xce (UN_LABEL).
 */
namespace Zenmetra.ViewModels
{
    public enum Flags
    {
        RED = 0xc9,
        YELLOW = 0xca,
        GREEN = 0xcb,
        BLUE = 0xcc,
        PINK = 0xcd,
        UN_LABEL = 0xce,
    }
}
