/*
 * Rebuilds the trade list on demand. It clears the current trade, order and print-record
 * collections and builds a query condition from the caller's filter plus a deleted-orders clause.
 * It then fetches matching trades, passes them through LoadTrades, and wraps NoFilterTradeList in
 * a new collection that is enriched and filtered before it replaces TradeList. A wait message
 * covers the whole reload, and any exception is logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using Zenmetra.Utility;
using Zenmetra.Models;
using Zenmetra.DAL;
using Zenmetra.Common.Models;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;
using ReportExport;
using Resources2;
using System.Windows.Threading;
using Zenmetra.BLL;

namespace TradeManagement
{
    internal partial class TradeListViewModel : ZenmetraViewModel, IButtonMenuHandler, IMainWindowListener, INavigationListener, ITradeEditor, IReportExporter
    {
        public void ReloadTrades(string filterCondition)
        {
            try
            {
                Zenmetra.MainWindow.GetViewModel().SetWaitMessage("正在加载数据......");
                // A collection that is null is skipped rather than cleared.
                if (TradeList != null)
                {
                    TradeList.Clear();
                }
                if (OrderList != null)
                {
                    OrderList.Clear();
                }
                if (TradePrintRecordList != null)
                {
                    TradePrintRecordList.Clear();
                }
                // The filter's clauses each start with " AND ", so they follow a condition that
                // always holds; the deleted-orders clause is appended directly after it.
                string condition = "1=1";
                condition = (condition + filterCondition);
                // ResolveDeletedChecked picks which of two resource clauses is appended; for
                // example, a filter " AND X" gives "1=1 AND X" followed by that clause.
                if (ResolveDeletedChecked())
                {
                    condition = (condition + ResourceLookup.GetString2(163016));
                }
                else
                {
                    condition = (condition + ResourceLookup.GetString2(163044));
                }
                List<TradeInfo> noFilter = tradeService.GetModelList(condition, false, "", SMSType.无SMS);
                LoadTrades(noFilter);
                // The collection is built from NoFilterTradeList rather than noFilter, so it holds
                // whatever LoadTrades left there.
                ObservableCollection<TradeInfo> tradeList = new ObservableCollection<TradeInfo>(NoFilterTradeList);
                EnrichTradesWithGoodsAttributes(tradeList);
                ApplyFilters(tradeList);
                // TradeList is replaced only after enrichment and filtering succeed; if either
                // throws, TradeList stays as the cleared collection.
                TradeList = tradeList;
                Zenmetra.MainWindow.GetViewModel().SetWaitMessage("");
            }
            catch (Exception ex)
            {
                // The wait message is cleared here too, so a failed load does not leave it
                // showing.
                Zenmetra.MainWindow.GetViewModel().SetWaitMessage("");
                logger.Error("重新", ex);
            }
        }
    }
}
