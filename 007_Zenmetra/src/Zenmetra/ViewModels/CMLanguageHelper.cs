// The string table of the obfuscated build is not in the repository: every key reads through
// Resources2.ResourceLookup and is empty.
using Resources2;

namespace Zenmetra.ViewModels
{
    internal static class CMLanguageHelper
    {
        internal static string GetValue(string key)
        {
            return ResourceLookup.GetString(key);
        }
    }
}
