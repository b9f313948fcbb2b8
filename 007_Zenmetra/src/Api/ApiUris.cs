// The endpoint paths of Api.ApiRequests2 are named strings of the obfuscated build's table, which
// is not in the repository: they read through Resources2.ResourceLookup and are empty.
using Resources2;

namespace Api
{
    internal static class ApiUris
    {
        internal static string queryinformationCount { get { return ResourceLookup.GetString(nameof(queryinformationCount)); } }
        internal static string information { get { return ResourceLookup.GetString(nameof(information)); } }
        internal static string informationRead { get { return ResourceLookup.GetString(nameof(informationRead)); } }
    }
}
