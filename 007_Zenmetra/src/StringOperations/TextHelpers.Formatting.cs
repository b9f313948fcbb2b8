namespace StringOperations;

// Small text helpers that view models of several folders call.
internal partial class TextHelpers
{
    internal static object ComputeMd5Hash(object text) => Zenmetra.Utility.Security.GetMD5String((string)text);
    internal static object ReplaceByRegex(object regex, object input, object replacement) => ((global::System.Text.RegularExpressions.Regex)regex).Replace((string)input, (string)replacement);
    internal static int ParseInt32(object text) => int.Parse((string)text);
    internal static object FormatStringWithTwoArgs(object format, object c, object d) => string.Format((string)format, c, d);
    internal static object FormatStringWithArray(object format, object[] args) => string.Format((string)format, args);
    internal static object FormatStringWithArg(object format, object arg) => string.Format((string)format, arg);
}
