/*
 * Gives the trade grid view model small static helpers that cast loosely typed object arguments to
 * grid columns, cell events, data rows, trades, shops or the main window view model and read or
 * set one member each. It also holds private logic that reloads trades, widens a selection to
 * merged groups and flags receiver mismatches. LoadTrades drives the reload: it clears TradeList
 * and OrderList, builds a query string and fetches trades through tradeService. It then passes
 * them to PrepareTradeList, copies NoFilterTradeList, marks errors on the copy with
 * MarkTradeErrors and hands it to FilterTrades.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Data;
using System.Reflection;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using App.Dashboard;
using Filtering;
using Resources2;

namespace App.Trading
{
    /// <summary>
    /// 订单列表页面业务逻辑类
    /// </summary>
    internal partial class TradeGridViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, Zenmetra.ViewModels.TradeEditing.ITradeEditor
    {

        #region Public-Fun

        /// <summary>
        /// Each helper in this region casts its argument without checking it, so an argument of
        /// another type throws InvalidCastException, and a null target throws
        /// NullReferenceException when a member is read from it.
        /// </summary>
        internal static object GetColumnFieldName(object column)
        {
            return ((ColumnBase)column).FieldName;
        }

        internal static object GetCellValue(object args)
        {
            return ((CellValueEventArgs)args).Value;
        }

        /// <summary>
        /// string.Concat with object arguments treats null as empty, so ConcatStrings(null, "a",
        /// null) returns "a".
        /// </summary>
        internal static object ConcatStrings(object first, object second, object third)
        {
            return string.Concat(first, second, third);
        }

        internal static object GetGridRow(object grid, int rowHandle)
        {
            return ((DataControlBase)grid).GetRow(rowHandle);
        }

        internal static bool IsRowSelected(object item)
        {
            return ((Selectable)item).IsSelected;
        }

        internal static bool IsColumnReadOnly(object column)
        {
            return ((ColumnBase)column).ReadOnly;
        }

        /// <summary>
        /// DefaultBoolean has a third value, Default, besides True and False, so callers cannot
        /// treat the result as a plain bool.
        /// </summary>
        internal static DefaultBoolean GetColumnAllowEditing(object column)
        {
            return ((ColumnBase)column).AllowEditing;
        }

        internal static object GetReceiverName(object trade)
        {
            return ((TradeInfo)trade).ReceiverName;
        }

        /// <summary>
        /// A null argument casts to string without error, so both null and "" return true; only a
        /// non-string argument throws.
        /// </summary>
        internal static bool IsNullOrEmptyText(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }

        internal static void SetErrorTagC(object trade, bool value)
        {
            ((TradeInfo)trade).IsErroTagC = value;
        }

        internal static object GetReceiverAddress(object trade)
        {
            return ((TradeInfo)trade).ReceiverAddress;
        }

        internal static void SetErrorTagA(object trade, bool value)
        {
            ((TradeInfo)trade).IsErroTagA = value;
        }

        internal static object GetDeliveryCorpCode(object trade)
        {
            return ((TradeInfo)trade).DlyCorpCode;
        }

        internal static void SetColorMark(object trade, int colorMark)
        {
            ((TradeInfo)trade).ColorMark = colorMark;
        }

        internal static double GetTotalPostFee(object trade)
        {
            return ((TradeInfo)trade).TotalPostFee;
        }

        internal static object GetReceiverState(object trade)
        {
            return ((TradeInfo)trade).ReceiverState;
        }

        internal static object GetReceiverCity(object trade)
        {
            return ((TradeInfo)trade).ReceiverCity;
        }

        internal static object GetReceiverDistrict(object trade)
        {
            return ((TradeInfo)trade).ReceiverDistrict;
        }

        internal static object GetReceiverMobile(object trade)
        {
            return ((TradeInfo)trade).ReceiverMobile;
        }

        internal static object GetReceiverPhone(object trade)
        {
            return ((TradeInfo)trade).ReceiverPhone;
        }

        internal static object GetDeliveryBillNo(object trade)
        {
            return ((TradeInfo)trade).DlyBillNo;
        }

        /// <summary>
        /// The DataRow indexer throws ArgumentException when no column has this name, and it
        /// returns DBNull.Value rather than null for an empty field.
        /// </summary>
        internal static object GetRowValue(object row, object columnName)
        {
            return ((DataRow)row)[(string)columnName];
        }

        /// <summary>
        /// The separators must be a string array; with RemoveEmptyEntries, "a,,b" split on ","
        /// gives "a" and "b" instead of "a", "" and "b".
        /// </summary>
        internal static object SplitText(object text, object separators, StringSplitOptions options)
        {
            return ((string)text).Split((string[])separators, options);
        }

        internal static object TrimText(object text)
        {
            // Unlike IsNullOrEmptyText, this throws on a null argument, so callers must rule out
            // null first.
            return ((string)text).Trim();
        }

        internal static object GetRowString(object row, object columnName)
        {
            return MySqlHelperUtil.GetString((DataRow)row, (string)columnName);
        }

        internal static void SetDeliveryForm(object trade, object form)
        {
            ((TradeInfo)trade).DlyForm = (string)form;
        }

        internal static void ClearTradeCollection(object trades)
        {
            ((Collection<TradeInfo>)trades).Clear();
        }

        internal static void ClearOrderCollection(object orders)
        {
            ((Collection<OrderInfo>)orders).Clear();
        }

        internal static int GetShopInfoId(object shop)
        {
            return ((ShopInfo)shop).ShopId;
        }

        internal static void SetTotalTradeCountText(object mainWindow, object text)
        {
            ((MainWindowViewModel)mainWindow).TotalTradeCountText = (string)text;
        }

        internal static object GetLeftNav(object mainWindow)
        {
            return ((MainWindowViewModel)mainWindow).LeftNav;
        }

        internal static void SetTotalTradeCount(object mainWindow, int count)
        {
            ((MainWindowViewModel)mainWindow).TotalTradeCount = count;
        }

        internal static object GetMatchKeyword(object form)
        {
            return ((UserDlyFormsInfo)form).MatchKeyword;
        }

        /// <summary>
        /// The method whose info is returned is declared in this class, so passing the result
        /// through GetDeclaringType and GetLogger yields the log4net logger for TradeGridViewModel.
        /// </summary>
        internal static object GetCurrentMethodInfo()
        {
            return MethodBase.GetCurrentMethod();
        }

        internal static Type GetDeclaringType(object member)
        {
            return ((MemberInfo)member).DeclaringType;
        }

        internal static object GetLogger(Type type)
        {
            return LogManager.GetLogger(type);
        }

        #endregion


        #region Private-Fun

        /// <summary>
        /// 同组合并且订单号不同的订单
        /// </summary>
        private static bool Matches(TradeInfo trade, TradeInfo selected)
        {
            // A trade never matches itself: trades T1 and T2 with equal group keys match each
            // other in both directions, but T1 compared with T1 fails on TradeNo.
            string groupKey = TradeMerger.BuildGroupKey(trade);
            return groupKey.Equals(TradeMerger.BuildGroupKey(selected)) && trade.TradeNo != selected.TradeNo;
        }

        /// <summary>
        /// 店铺和订单号都相同的订单
        /// </summary>
        private static bool MatchesShopAndTrade(TradeInfo trade, int shopId, string tradeNo)
        {
            return trade.ShopId == shopId && trade.TradeNo == tradeNo;
        }

        // Rebuilt from its name and callers: the trades of the same group (Matches) join the selection.
        private void SelectSimilarTrades(List<TradeInfo> tradeList)
        {
            // The loop runs over a snapshot because AddRange on the list being enumerated would
            // throw InvalidOperationException. Trades added here are not expanded again. Each
            // Where result is materialized before AddRange, so Contains sees the list as it stood
            // before that add. Example: selection [A] with group {A, B, C} becomes [A, B, C].
            foreach (TradeInfo selected in tradeList.ToList())
                tradeList.AddRange(TradeList.Where(t => Matches(t, selected) && !tradeList.Contains(t)).ToList());
        }

        // Rebuilt from its name and callers: flags receiver names/addresses that differ within one buyer's trades, as the cell edit does.
        private void MarkTradeErrors(ObservableCollection<TradeInfo> trades)
        {
            foreach (TradeInfo trade in trades)
            {
                // A fresh context per trade holds that trade as the row the two predicates compare
                // against.
                RowCheckContext ctx = new RowCheckContext();
                ctx.row = trade;
                List<TradeInfo> sameName = trades.Where(ctx.MatchesShopAndBuyer).ToList();
                // Each trade is compared with the first group member in collection order. Tags are
                // written only when GetListCount reports more than one; otherwise the trade keeps
                // whatever tag value it already had.
                if (GetListCount(sameName) > 1)
                    SetErrorTagC(trade, IsStringNotEqual(GetReceiverName(trade), GetReceiverName(sameName[0])));
                List<TradeInfo> sameAddress = trades.Where(ctx.MatchesShopTypeAndAddress).ToList();
                if (GetListCount(sameAddress) > 1)
                    SetErrorTagA(trade, IsStringNotEqual(GetReceiverAddress(trade), GetReceiverAddress(sameAddress[0])));
            }
        }

        /// <summary>
        /// 按当前店铺和筛选条件重新加载订单
        /// </summary>
        private void LoadTrades(string filterCondition)
        {
            try
            {
                MainWindowViewModel mainWindow = Zenmetra.MainWindow.GetCurrentViewModel();
                // The wait message set here is cleared both after a successful load and in the
                // catch block, so it does not stay on screen after a failure.
                mainWindow.SetWaitMessage(ResourceLookup.GetString2(249860));

                // Both lists are emptied before the query runs, so a failed query leaves the grid
                // empty rather than showing stale rows.
                if (TradeList != null)
                {
                    TradeList.Clear();
                }
                if (OrderList != null)
                {
                    OrderList.Clear();
                }

                // The query is built in a fixed order: the shop fragment (only when a shop is
                // selected), then the caller's filterCondition verbatim, then one of two fragments
                // chosen by IsDeletedFilterOn. filterCondition must therefore fit between the
                // other two fragments.
                string sql = string.Empty;
                LoginInfo selectedShop = mainWindow.ShopsBinding.ShoplistSelectedItem;
                if (selectedShop != null)
                {
                    sql += string.Format(ResourceLookup.GetString2(163880), selectedShop.ShopId);
                }
                sql += filterCondition;

                if (IsDeletedFilterOn())
                {
                    sql += ResourceLookup.GetString2(163016);
                }
                else
                {
                    sql += ResourceLookup.GetString2(163044);
                }

                List<TradeInfo> tradeList = tradeService.GetModelList(sql, false, "", default(SMSType));
                PrepareTradeList(tradeList);

                // The copy is taken from NoFilterTradeList after PrepareTradeList has run.
                // MarkTradeErrors runs before FilterTrades, so a trade's group mates are counted
                // even if the filter later hides them.
                ObservableCollection<TradeInfo> trades = new ObservableCollection<TradeInfo>(NoFilterTradeList);
                MarkTradeErrors(trades);
                FilterTrades(trades);

                mainWindow.SetWaitMessage("");
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so the caller gets no signal that
                // loading failed.
                Zenmetra.MainWindow.GetCurrentViewModel().SetWaitMessage("");
                logger.Error(ResourceLookup.GetString2(338394), e);
            }
        }

        #endregion
    }
}
