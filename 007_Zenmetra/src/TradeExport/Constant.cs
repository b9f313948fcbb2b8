namespace TradeExport
{
    /// <summary>
    /// Config keys under which the export view keeps its last choices. The class holding them is
    /// not in the repository; each key is its own name, written and read by the same view model.
    /// </summary>
    internal static class Constant
    {
        internal const string ORDERBY_SELECTEDINDEX = "ORDERBY_SELECTEDINDEX";
        internal const string INPUT_NUM = "INPUT_NUM";
    }
}
