// The string table of the obfuscated build is not in the repository: every key reads through
// Resources2.ResourceLookup and is empty.
using Resources2;

namespace Zenmetra.Localization
{
    internal sealed class ZenmetraLoclization
    {
        internal static readonly ZenmetraLoclization Instance = new ZenmetraLoclization();

        internal string this[string key]
        {
            get { return ResourceLookup.GetString(key); }
        }
    }
}
