// The string table of the obfuscated build is not in the repository: these named strings read
// through Resources2.ResourceLookup and are empty.
using Resources2;

namespace Zenmetra.ViewModels
{
    internal static class FxResources
    {
        internal static string Information { get { return ResourceLookup.GetString(nameof(Information)); } }
    }
}
