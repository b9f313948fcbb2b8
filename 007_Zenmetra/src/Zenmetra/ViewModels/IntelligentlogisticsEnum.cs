/*
 * Two logistics modes: Normal, which is value 0 and the default, and CaiNiao.
 */
namespace Zenmetra.ViewModels
{
    public enum IntelligentlogisticsEnum
    {
        Normal,
        CaiNiao
    }
}
