using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // One-line wrappers that the other pieces of this class use.
    partial class PrintJdDlyAndInvoiceViewModel
    {
        internal static string GetErrorMessage(object c) => ((System.Exception)c).Message;
        internal static object LookupText(int id) => Resources2.ResourceLookup.GetString2(id);
        internal static int CountGroups(object c) => ((System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<TradeInfo>>)c).Count;
        internal static int CountQueue(object c) => ((System.Collections.Concurrent.ConcurrentQueue<TradeInfo>)c).Count;
        internal static void SetBackground(object c, bool d) => ((System.Threading.Thread)c).IsBackground = d;
        internal static bool ExistsBillNo(object c, object where) => ((Zenmetra.BLL.Trade)c).ExistsDlyBillNo((string)where);
        internal static void CloseWindow(object c) => ((System.Windows.Window)c).Close();
    }
}
