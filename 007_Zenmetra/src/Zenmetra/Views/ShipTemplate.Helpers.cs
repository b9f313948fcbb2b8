namespace Zenmetra.Views
{
    // The one-line wrappers that the other pieces of this class call.
    partial class ShipTemplate
    {
        internal static void CaptureMouseInput(object c) => ((global::System.Windows.UIElement)c).CaptureMouse();
        internal static void ExpandTreeNodes(object c) { foreach (var i in ((global::System.Windows.Controls.TreeView)c).Items) if (((global::System.Windows.Controls.TreeView)c).ItemContainerGenerator.ContainerFromItem(i) is global::System.Windows.Controls.TreeViewItem t) t.IsExpanded = true; }
        internal static void ReleaseMouseLock(object c) => ((global::System.Windows.UIElement)c).ReleaseMouseCapture();
        internal static void SelectValue(object c, object d) => ((global::System.Windows.Controls.Primitives.Selector)c).SelectedValue = d;
        internal static void SetPrintNo(object c, object d) => ((global::Zenmetra.Models.TradeInfo)c).PrintNo = (string)d;
        internal static object GetMemberName(object c) => ((global::System.Reflection.MemberInfo)c).Name;
        internal static object GetPrinterName(object c) => ((global::Zenmetra.ViewModels.HotPrintSetting)c).PrinterName;
        internal static global::System.Windows.Visibility GetColumnVisibility(object c) => ((global::System.Windows.Controls.DataGridColumn)c).Visibility;
        internal static int GetColumnDisplayIndex(object c) => ((global::System.Windows.Controls.DataGridColumn)c).DisplayIndex;
    }
}
