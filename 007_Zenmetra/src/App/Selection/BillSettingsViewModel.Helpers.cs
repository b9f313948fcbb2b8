namespace App.Selection
{
    // The one-line wrappers that the numbered pieces of this class call.
    partial class BillSettingsViewModel
    {
        internal static bool GetCheckBoxIsChecked(object c) => ((global::Zenmetra.ViewModels.Models.CheckBoxData)c).IsChecked;
        internal static global::System.Drawing.Rectangle GetPrintItemRect(object c) => ((global::Zenmetra.Controls.FieldItem)c).Rect;
        internal static object GetCheckBoxTag(object c) => ((global::Zenmetra.ViewModels.Models.CheckBoxData)c).Tag;
        internal static string GetFieldCaption(object c) => ((global::Zenmetra.Controls.FieldItem)c).Caption;
        internal static void InvalidateControl(object c) => ((global::System.Windows.UIElement)c).InvalidateVisual();
        internal static void SetColumnVisible(object c, object d) => ((global::DevExpress.Xpf.Grid.GridColumn)c).Visible = (bool)d;
        internal static void SetColumnVisibleIndex(object c, int d) => ((global::DevExpress.Xpf.Grid.GridColumn)c).VisibleIndex = d;
        internal static void SetColumnWidth(object c, object d) => ((global::DevExpress.Xpf.Grid.GridColumn)c).Width = (global::System.Windows.GridLength)d;
        internal static void SetFieldCaption(object c, object d) => ((global::Zenmetra.Controls.FieldItem)c).Caption = (string)d;
        internal static void SetFieldImagePath(object c, string d) => ((global::Zenmetra.Controls.FieldItem)c).ImagePath = d;
        internal static void SetFieldIsDrawing(object c, bool d) => ((global::Zenmetra.Controls.FieldItem)c).IsDrawing = d;
        internal static void SetPrintItemFixHeight(object c, bool d) => ((global::Zenmetra.Controls.FieldItem)c).IsFixHeight = d;
        internal static void SetPrintItemRect(object c, global::System.Drawing.Rectangle d) => ((global::Zenmetra.Controls.FieldItem)c).Rect = d;
        internal static void SetShippingSettingShopId(object c, int d) => ((global::Zenmetra.Models.ShippingSettingInfo)c).ShopId = d;
        internal static object SelectSingleNode(object c, object d) => ((global::System.Xml.XmlNode)c).SelectSingleNode((string)d);
        internal static void SetShippingSettingProductUrl(object c, bool d) => ((global::Zenmetra.Models.ShippingSettingInfo)c).ProductURL = d;
        internal static void SetBillMarginLeft(object c, object d) => ((global::Zenmetra.Models.DeliveryBillSettingInfo)c).MarginLeft = (string)d;
        internal static void SetBillMarginTop(object c, object d) => ((global::Zenmetra.Models.DeliveryBillSettingInfo)c).MarginTop = (string)d;
        internal static void SetBillPageWidth(object c, object d) => ((global::Zenmetra.Models.DeliveryBillSettingInfo)c).PageWidth = (string)d;
        internal static void SetBillPageHeight(object c, object d) => ((global::Zenmetra.Models.DeliveryBillSettingInfo)c).PageHeight = (string)d;
        internal static object CreateTextFile(object c) => global::System.IO.File.CreateText((string)c);
        internal static void InvalidateControlRect(object c, global::System.Drawing.Rectangle d) => ((global::System.Windows.Forms.Control)c).Invalidate(d);
        internal static global::System.Drawing.Rectangle InflateRectangle(global::System.Drawing.Rectangle c, int d, int e) => global::System.Drawing.Rectangle.Inflate(c, d, e);
    }
}
