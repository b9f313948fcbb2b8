/*
 * Packages the grid's trade list into merge packages and defines row predicates that match trades
 * on shop type, shop ident and buyer ident. ProcessPackaging first selects similar trades on the
 * grid owner, then groups the list by MD5 and hands the groups to the package service. Each trade
 * left with a positive MergedId is then removed from the grid, logged and queued for a trace.
 * Finally the selection and count are refreshed, the wait window is closed and a summary message
 * is shown. The small predicate classes each capture one row and test other trades against it, for
 * use in LINQ filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DevExpress.Mvvm;

using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.ViewModels;

using System.Windows;

using Drawing = System.Drawing;
using Zenmetra.Utility;
using Zenmetra.Views;

using Zenmetra.Common.Models;


using Filtering;
using Dialogs;
using OpLogging;
using Resources2;
using TradeTraceQueue;
using Zenmetra.ViewModels.ButtonCommands;
using Zenmetra.ViewModels.MainWindowEvents;
using Zenmetra.ViewModels.NavigationEvents;
using Zenmetra.ViewModels.TradeEditing;

namespace App.Trading {
  internal partial class TradeGridViewModel : ZenmetraViewModel,
                                        IButtonMenuHandler,
                                        IMainWindowListener,
                                        INavigationListener,
                                        ITradeEditor {

    private sealed partial class PackageJob {

      public void ProcessPackaging() {
        Dictionary<int, List<TradeInfo>> tradeIds;
        int totalNum = 0;

        Owner.Owner.SelectSimilarTrades(Owner.tradeList);

        // GroupTradesByMd5 returns the group list and fills tradeIds through its out parameter,
        // and CreatePackage receives both.
        List<Tuple<string, TradeInfo>> grpInfo = TradeMerger.GroupTradesByMd5(Owner.tradeList, out tradeIds);
        int _pkCount = ((Package)packageService).CreatePackage(grpInfo, tradeIds);

        // Only trades with a positive MergedId after CreatePackage are counted, removed, logged
        // and traced. For example, if three of five trades qualify, totalNum ends at 3.
        foreach (TradeInfo trade in Owner.tradeList.Where(HasMergedId)) {
          totalNum++;
          Owner.Owner.TradeList.Remove(trade);
          OpLogFacade.LogPrimaryOp(trade.TradeId, ResourceLookup.GetString2(338470));
          TradeSyncWorker.EnqueueTradeTrace(trade, Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus.验证商品);
        }

        // Runs after the removals, so the selection handler and trade count see the shortened
        // list.
        Owner.Owner.SelectedTradeChangedCommand.Execute(null);
        Owner.Owner.RefreshTradeCount();

        // The wait window is closed before the modal message box opens.
        waitWin.CloseWin();
        MessageBoxHelper.ShowMessage(Zenmetra.MainWindow.GetCurrentWindow(), string.Format(ResourceLookup.GetString2(338496), totalNum, _pkCount), ResourceLookup.GetString2(732), MessageBoxButton.OK, MessageBoxImage.Asterisk);
      }

      /// <summary>
      /// The test is strictly positive, so a MergedId of zero or below counts as unmerged.
      /// </summary>
      private static bool HasMergedId(TradeInfo o) {
        return o.MergedId > 0L;
      }
    }

    private sealed class RowCheckContext {
      public TradeInfo row;

      /// <summary>
      /// A null or empty receiver name fails the match even when all three keys are equal.
      /// </summary>
      public bool MatchesShopAndBuyer(TradeInfo o) {
        return o.ShopType == row.ShopType && o.ShopIdent == row.ShopIdent && o.BuyerIdent == row.BuyerIdent
               && !string.IsNullOrEmpty(o.ReceiverName);
      }

      /// <summary>
      /// Uses the same three keys as MatchesShopAndBuyer but requires a non-empty receiver address
      /// instead of a name.
      /// </summary>
      public bool MatchesShopTypeAndAddress(TradeInfo o) {
        return o.ShopType == row.ShopType && o.ShopIdent == row.ShopIdent && o.BuyerIdent == row.BuyerIdent
               && !string.IsNullOrEmpty(o.ReceiverAddress);
      }
    }

    private sealed class TradeHolder {
      public TradeInfo trade;

      /// <summary>
      /// Persists the captured trade through tradeService.
      /// </summary>
      public void UpdateTrade() {
        tradeService.Update(trade);
      }
    }

    private sealed class RowSelection {
      public TradeHolder owner;
      public TradeInfo row;

      public bool MatchesShopGroup(TradeInfo o) {
        return o.ShopType == row.ShopType && o.ShopIdent == row.ShopIdent && o.BuyerIdent == row.BuyerIdent
               && !string.IsNullOrEmpty(o.ReceiverName);
      }
    }

    private sealed class ReceiverAddressPredicate {
      public TradeHolder owner;
      public TradeInfo row;

      public bool MatchesReceiverAddress(TradeInfo o) {
        return o.ShopType == row.ShopType && o.ShopIdent == row.ShopIdent && o.BuyerIdent == row.BuyerIdent
               && !string.IsNullOrEmpty(o.ReceiverAddress);
      }
    }

    private sealed partial class TradeInfoAccessors {
      public TradeInfo trade;

      /// <summary>
      /// Reads every field through the accessor methods. A match also needs IsShopIdentDifferent to
      /// hold for the two trade numbers, and trades whose ship status is 3 never match.
      /// </summary>
      public bool MatchesTradeStatus(TradeInfo o) {
        return IsShopTypeEqual(Orders.TradeFieldAccessors.GetShopType(o), Orders.TradeFieldAccessors.GetShopType(trade))
               && IsShopTypeEqual(Dashboard.MainWindowViewModel.GetShopIdent(o), Dashboard.MainWindowViewModel.GetShopIdent(trade))
               && IsShopTypeEqual(Orders.TradeFieldAccessors.GetBuyerIdent(o), Orders.TradeFieldAccessors.GetBuyerIdent(trade))
               && IsShopIdentDifferent(GetTradeNo(o), GetTradeNo(trade))
               && !(TradeManagement.TradeListViewModel.GetShipStatus(o) == 3);
      }
    }
  }
}
