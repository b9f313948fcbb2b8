// More named tables of the obfuscated build's strings (message texts, format strings, file and
// config names read by key). The table is not in the repository: each reads through
// Resources2.ResourceLookup and is empty. Nothing is decoded or filled in.
using Resources2;

namespace Zenmetra.ViewModels
{
    internal static class R
    {
        internal static string String_SelectInValid_TradeNo { get { return ResourceLookup.GetString(nameof(String_SelectInValid_TradeNo)); } }
        internal static string String_DeleteSelectTradeNo { get { return ResourceLookup.GetString(nameof(String_DeleteSelectTradeNo)); } }
        internal static string String_Message { get { return ResourceLookup.GetString(nameof(String_Message)); } }
        internal static string String_AbnormalOccurrence { get { return ResourceLookup.GetString(nameof(String_AbnormalOccurrence)); } }
        internal static string String_OpenFileError { get { return ResourceLookup.GetString(nameof(String_OpenFileError)); } }
        internal static string String_ClearTradeNO { get { return ResourceLookup.GetString(nameof(String_ClearTradeNO)); } }
        internal static string String_NotHaveImport_tradeNO { get { return ResourceLookup.GetString(nameof(String_NotHaveImport_tradeNO)); } }
    }

    internal static class Resource
    {
        internal static string e0016 { get { return ResourceLookup.GetString(nameof(e0016)); } }
        internal static string r0004 { get { return ResourceLookup.GetString(nameof(r0004)); } }
        internal static string r0009 { get { return ResourceLookup.GetString(nameof(r0009)); } }
        internal static string r0010 { get { return ResourceLookup.GetString(nameof(r0010)); } }
    }

    internal static class FileNames
    {
        internal static string RemarkLog { get { return ResourceLookup.GetString(nameof(RemarkLog)); } }
    }

    internal static class GlobalConfig
    {
        internal static string MainTaoBaoShopName { get { return ResourceLookup.GetString(nameof(MainTaoBaoShopName)); } }
    }

    internal static class ResourceHelper
    {
        internal static string GetString(string name) { return ResourceLookup.GetString(name); }
    }

    internal static class ZenmetraGlobal
    {
        internal static string GetResourceString(string name) { return ResourceLookup.GetString(name); }
    }

    internal static class LocalizableProvider
    {
        internal static string GetValue(string key, object[] args) { return ResourceLookup.GetString(key); }
    }
}
