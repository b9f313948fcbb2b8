// The string table of the obfuscated build is not in the repository. Every lookup here, by id or
// by name, gives what the absent table gives: an empty string. Nothing is decoded or filled in.
namespace Resources2
{
    /// <summary>
    /// The build's hidden strings and named resources. The other string-table names of the code
    /// (Strings, TemplateRes, FxResources, CMLanguageHelper, ZenmetraLoclization) read through here.
    /// </summary>
    internal static class ResourceLookup
    {
        /// <summary>
        /// The table is absent, so every id gives string.Empty.
        /// </summary>
        internal static string GetString2(int id)
        {
            return string.Empty;
        }

        /// <summary>
        /// Named resources come from the same absent table: every name gives string.Empty.
        /// </summary>
        internal static string GetString(string name)
        {
            return string.Empty;
        }
    }
}
