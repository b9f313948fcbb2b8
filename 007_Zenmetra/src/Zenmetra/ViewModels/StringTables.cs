// The string table of the obfuscated build is not in the repository: these named strings read
// through Resources2.ResourceLookup and are empty.
using Resources2;

namespace Extra
{
    internal static class ResStaticText
    {
        internal static string ACTION_LOGIN_CAPTION { get { return ResourceLookup.GetString(nameof(ACTION_LOGIN_CAPTION)); } }
        internal static string ERROR_LOGIN_NETWORK { get { return ResourceLookup.GetString(nameof(ERROR_LOGIN_NETWORK)); } }
        internal static string LOG_LOGIN_FAILED_TEMPLATE { get { return ResourceLookup.GetString(nameof(LOG_LOGIN_FAILED_TEMPLATE)); } }
        internal static string ERROR_LOGIN_CONTENT { get { return ResourceLookup.GetString(nameof(ERROR_LOGIN_CONTENT)); } }
        internal static string ERROR_NOT_FOUND { get { return ResourceLookup.GetString(nameof(ERROR_NOT_FOUND)); } }
        internal static string ERROR_NOT_MATCH { get { return ResourceLookup.GetString(nameof(ERROR_NOT_MATCH)); } }
        internal static string ERROR_LOGIN_UNKNOWN { get { return ResourceLookup.GetString(nameof(ERROR_LOGIN_UNKNOWN)); } }
        internal static string ERROR_LOGIN_RESOVER { get { return ResourceLookup.GetString(nameof(ERROR_LOGIN_RESOVER)); } }
    }
}

namespace Zenmetra.Define
{
    internal static class Words
    {
        internal static string BaseDataNotSendNotEntitySaveTimePeriodIncaouple { get { return ResourceLookup.GetString(nameof(BaseDataNotSendNotEntitySaveTimePeriodIncaouple)); } }
    }
}
