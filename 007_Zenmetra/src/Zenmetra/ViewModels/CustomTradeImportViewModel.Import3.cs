using System;

namespace Zenmetra.ViewModels
{
    // What the fallback import (ImportTrades3) calls under the names of another variant of the
    // program: its busy flag and status text are this class's import state and status, its string
    // table (Languag) is absent like the other hidden tables and reads as empty, and its small
    // text helpers are the framework's own conversions.
    partial class CustomTradeImportViewModel
    {
        private bool IsBusy { set { SetImportState(value ? 1 : 0); } }

        private string StatusMSG { set { SetStatusT(value); } }

        private static class Languag
        {
            internal static string IDST_String133 => Resources2.ResourceLookup.GetString(nameof(IDST_String133));
            internal static string IDST_String362 => Resources2.ResourceLookup.GetString(nameof(IDST_String362));
            internal static string IDST_String363 => Resources2.ResourceLookup.GetString(nameof(IDST_String363));
            internal static string IDST_String364 => Resources2.ResourceLookup.GetString(nameof(IDST_String364));
            internal static string IDST_String365 => Resources2.ResourceLookup.GetString(nameof(IDST_String365));
            internal static string IDST_String366 => Resources2.ResourceLookup.GetString(nameof(IDST_String366));
            internal static string IDST_String368 => Resources2.ResourceLookup.GetString(nameof(IDST_String368));
            internal static string IDST_String369 => Resources2.ResourceLookup.GetString(nameof(IDST_String369));
            internal static string IDST_String370 => Resources2.ResourceLookup.GetString(nameof(IDST_String370));
        }

        private static class Normal
        {
            internal static string FormatString(string format, params object[] args) => string.Format(format, args);
            internal static string GetErrorMsg(Exception ex) => ex.Message;
        }

        private static class StringUtils
        {
            internal static bool IsNullOrEmpty(string text) => string.IsNullOrEmpty(text);
            internal static int ToInt(string text) => Convert.ToInt32(text);
        }

        private static class TypeConvert
        {
            internal static double StringToDouble(string text) => Convert.ToDouble(text);
        }

        private static class Debug
        {
            internal static readonly log4net.ILog Log = log4net.LogManager.GetLogger(typeof(CustomTradeImportViewModel));
        }
    }
}
