using System.Collections.Generic;

/// <summary>
/// Shared string-to-index tables of the code's string switches. Each starts null; its caller builds
/// it on first use and reads it afterwards.
/// </summary>
internal static class StringIndexTables
{
    internal static Dictionary<string, int> LookupTable04;
    internal static Dictionary<string, int> LookupTable10;
    internal static Dictionary<string, int> LookupTable16;
    internal static Dictionary<string, int> LookupTable17;
    internal static Dictionary<string, int> LookupTable20;
    internal static Dictionary<string, int> LookupTable21;
    internal static Dictionary<string, int> LookupTable22;
    internal static Dictionary<string, int> LookupTable29;
    internal static Dictionary<string, int> LookupTable36;
    internal static Dictionary<string, int> LookupTable46;
}
