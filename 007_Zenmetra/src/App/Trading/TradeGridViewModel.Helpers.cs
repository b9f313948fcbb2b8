namespace App.Trading
{
    // The one-line wrappers that the numbered pieces of this class call.
    partial class TradeGridViewModel
    {
        internal static void AddStartSortingHandler(object c, global::System.Windows.RoutedEventHandler d) => ((global::DevExpress.Xpf.Grid.GridControl)c).StartSorting += d;
        internal static bool DispatcherCheckAccess(object c) => ((global::System.Windows.Threading.DispatcherObject)c).Dispatcher.CheckAccess();
        internal static bool GetCheckBoxChecked(object c) => ((global::Zenmetra.ViewModels.Models.CheckBoxData)c).IsChecked;
        internal static bool IsShopIdentDifferent(object c, object d) => (string)c != (string)d;
        internal static bool IsShopTypeEqual(object c, object d) => (string)c == (string)d;
        internal static global::DevExpress.Xpf.Grid.GridSortInfoCollection GetGridSortInfo(object c) => ((global::DevExpress.Xpf.Grid.GridControl)c).SortInfo;
        internal static global::System.ComponentModel.ListSortDirection GetGridSortOrder(object c) => ((global::DevExpress.Xpf.Grid.GridSortInfo)c).SortOrder;
        internal static global::System.Windows.MessageBoxResult MessageBox_Show(object c, object d, global::System.Windows.MessageBoxButton e, global::System.Windows.MessageBoxImage f) => global::System.Windows.MessageBox.Show((string)c, (string)d, e, f);
        internal static int GetFocusedRowHandle(object c) => ((global::DevExpress.Xpf.Grid.TableView)c).FocusedRowHandle;
        internal static int GetGridSortInfoCount(object c) => ((global::DevExpress.Xpf.Grid.GridSortInfoCollection)c).Count;
        internal static int GetRowEventHandle(object c) => ((global::DevExpress.Xpf.Grid.CellValueChangedEventArgs)c).RowHandle;
        internal static int GetTradeDlyBillStatus(object c) => ((global::Zenmetra.Models.TradeInfo)c).DlyBillStatus;
        internal static int GetTradeShipBillStatus(object c) => ((global::Zenmetra.Models.TradeInfo)c).ShipBillStatus;
        internal static int GetTradeShipStatus(object c) => ((global::Zenmetra.Models.TradeInfo)c).ShipStatus;
        internal static int GetTradeStateInt(object c) => ((global::Zenmetra.Models.TradeInfo)c).StateInt;
        internal static string GetGridSortFieldName(object c) => ((global::DevExpress.Xpf.Grid.GridSortInfo)c).FieldName;
        internal static string GetImageItemImage(object c) => ((global::Zenmetra.ViewModels.ImageComboBoxItem)c).ItemImage;
        internal static string GetShopInfoIdent(object c) => ((global::Zenmetra.Models.ShopInfo)c).ShopIdent;
        internal static string GetTradeBuyerIdent(object c) => ((global::Zenmetra.Models.TradeInfo)c).BuyerIdent;
        internal static string GetTradeDlyCorp(object c) => ((global::Zenmetra.Models.TradeInfo)c).DlyCorp;
        internal static string GetTradeDlyForm(object c) => ((global::Zenmetra.Models.TradeInfo)c).DlyForm;
        internal static string GetTradeShopType(object c) => ((global::Zenmetra.Models.TradeInfo)c).ShopType;
        internal static string GetTradeStateDesc(object c) => ((global::Zenmetra.Models.TradeInfo)c).StateDesc;
        internal static string GetTradeTransportType(object c) => ((global::Zenmetra.Models.TradeInfo)c).TransportType;
        internal static string TStr(string key) => (string)global::System.Windows.Application.Current.TryFindResource(key);
        internal static void ClearStringList(object c) => ((global::System.Collections.Generic.List<string>)c).Clear();
        internal static void ClearValueTextItems(object c) => ((global::System.Collections.ObjectModel.ObservableCollection<global::Zenmetra.ViewModels.ValueTextItem>)c).Clear();
        internal static void MoveNextGridRow(object c) => ((global::DevExpress.Xpf.Grid.TableView)c).MoveNextRow();
        internal static void MovePrevGridRow(object c) => ((global::DevExpress.Xpf.Grid.TableView)c).MovePrevRow();
        internal static void SelectGridItem(object c, object d) => ((global::DevExpress.Xpf.Grid.GridControl)c).SelectItem((int)d);
        internal static void SetNavItemTradeCount(object c, int d) => ((global::Zenmetra.Models.MainLeftNavItem)c).TradeCount = d;
        internal static void SetNavItemTradeCountText(object c, object d) => ((global::Zenmetra.Models.MainLeftNavItem)c).TradeCountText = (string)d;
        internal static void SetTradeRefundStatus(object c, int d) => ((global::Zenmetra.Models.TradeInfo)c).RefundStatus = d;
        internal static void UnselectGridItem(object c, object d) => ((global::DevExpress.Xpf.Grid.GridControl)c).UnselectItem((int)d);
        internal static bool IsValidRowHandle(object c, int d) => ((global::DevExpress.Xpf.Grid.GridControl)c).IsValidRowHandle(d);
        internal static int GetTradeCountBySms(object c, object d, bool e, global::Zenmetra.Models.SMSType f) => ((global::Zenmetra.BLL.Trade)c).GetTradeCount((string)d, e, f);
        internal static object ConcatStrings(object c, object d) => string.Concat(c, d);
        internal static global::System.Windows.MessageBoxResult ShowMessageBox(object c) => global::System.Windows.MessageBox.Show((string)c);

        // Rebuilt from its name and callers: the trade's process step is written to its operation log.
        private static class TradeHelper
        {
            internal static bool UpdateToOrderProcessStatus(long tradeId, object text) => global::OpLogging.OpLogFacade.LogPrimaryOp(tradeId, (string)text);
        }
    }
}
