/*
 * Contract that maps an enum's integer value to its name string.
 */
namespace Zenmetra.ViewModels
{
    public interface IEnumNameHelper
    {
        string GetName(int enumValue);
    }
}
