// The string table of the obfuscated build is not in the repository: these named strings read
// through Resources2.ResourceLookup and are empty.
using Resources2;

namespace Zenmetra.Constant
{
    internal static class Strings
    {
        internal static string HOUR { get { return ResourceLookup.GetString(nameof(HOUR)); } }
        internal static string HOURS { get { return ResourceLookup.GetString(nameof(HOURS)); } }
        internal static string VIEW_ORDERS_PROGRESS { get { return ResourceLookup.GetString(nameof(VIEW_ORDERS_PROGRESS)); } }
        internal static string DATE_INFO { get { return ResourceLookup.GetString(nameof(DATE_INFO)); } }
        internal static string DATE_TO_STRING { get { return ResourceLookup.GetString(nameof(DATE_TO_STRING)); } }
        internal static string CUSTOM_DATE { get { return ResourceLookup.GetString(nameof(CUSTOM_DATE)); } }
        internal static string ERROR { get { return ResourceLookup.GetString(nameof(ERROR)); } }
        internal static string NotFountSendMyDlyNo { get { return ResourceLookup.GetString(nameof(NotFountSendMyDlyNo)); } }
        internal static string ErrorInPrint { get { return ResourceLookup.GetString(nameof(ErrorInPrint)); } }
    }
}
