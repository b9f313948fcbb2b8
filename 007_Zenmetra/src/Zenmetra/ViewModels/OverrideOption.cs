/*
 * Skip or override choices, each with an All variant, valued 0 to 3.
 */
namespace Zenmetra.ViewModels
{
    public enum OverrideOption
    {        
        Skip,
        SkipAll,
        Override,
        OverrideAll
    }

}
