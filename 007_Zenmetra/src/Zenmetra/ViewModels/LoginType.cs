/*
 * Login modes; Original is value 0 and therefore the default.
 */
namespace Zenmetra.ViewModels
{
    public enum LoginType
    {
        Original,
        TaoBaoXiang
    }
}
