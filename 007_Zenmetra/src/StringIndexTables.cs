using System.Collections.Generic;

/// <summary>
/// Shared string-to-index tables of the code's string switches. Each starts null; its caller builds
/// it on first use and reads it afterwards.
/// </summary>
internal static class StringIndexTables
{
    internal static Dictionary<string, int> KdTypeIndex;
    internal static Dictionary<string, int> LabelIndex;
    internal static Dictionary<string, int> StatusTextIndex;
    internal static Dictionary<string, int> PayStatusIndex;
    internal static Dictionary<string, int> RefundReasonIndex;
    internal static Dictionary<string, int> CodTradeStatusIndex;
    internal static Dictionary<string, int> TradeStatusIndex;
    internal static Dictionary<string, int> StatusNameIndex;
    internal static Dictionary<string, int> DlyCorpIndex;
    internal static Dictionary<string, int> ItemTitleIndex;
}
