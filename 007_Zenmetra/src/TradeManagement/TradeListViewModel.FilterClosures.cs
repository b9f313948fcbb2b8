/*
 * Filters the trade grid from a tree of saved filters and provides small state holders and
 * predicates used on trade lists. FilterState expands one selected filter node into
 * LabelFitlerInfo, clears the owner's trade, order and print-record lists, reloads trades from the
 * service, then enriches and filters a fresh copy before assigning it to TradeList. TradeEditState
 * sends a single trade or a trade list to tradeService.Update. The matcher classes expose
 * predicates that compare candidate trades with one stored trade by shop type, shop ident and
 * buyer ident.
 */
using DevExpress.Xpf.Grid;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using App.Dashboard;
using Zenmetra;
using Zenmetra.BLL;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;

namespace TradeManagement
{
    internal partial class TradeListViewModel
    {
        private sealed partial class FilterState
        {
            /// <summary>
            /// View model whose lists this state clears and refills; it must be set before
            /// LoadFilteredTrades runs.
            /// </summary>
            public TradeListViewModel Owner;
            public TradeFilterInfo filtertrade;
            public void LoadFilteredTrades()
            {
                try
                {
                    LabelFitlerInfo labelFitlerInfo = null;
                    // Only leaf nodes below the root level hold a filter; any other node returns
                    // without touching the lists.
                    bool flag = this.filtertrade.IsLeafNode && this.filtertrade.Level != 0;
                    if (!flag)
                    {
                        return;
                    }
                    bool flag2 = string.IsNullOrEmpty(this.filtertrade.FilterSql);
                    if (!flag2)
                    {
                        // FilterSql holds compressed text, which is unzipped and then read as
                        // JSON; an empty value leaves labelFitlerInfo null and ends the method at
                        // the next check.
                        string filterInfo = UtilHelper.StringUnZip(this.filtertrade.FilterSql);
                        labelFitlerInfo = JsonConvert.DeserializeObject<LabelFitlerInfo>(filterInfo);
                    }
                    bool flag3 = labelFitlerInfo != null;
                    if (!flag3)
                    {
                        return;
                    }
                    // The wait message is set only after the node and its filter have passed both
                    // checks.
                    MainWindow.GetViewModel().SetWaitMessage("数据加载中..");
                    bool flag4 = this.Owner.TradeList != null;
                    if (flag4)
                    {
                        this.Owner.TradeList.Clear();
                    }
                    bool flag5 = this.Owner.OrderList != null;
                    if (flag5)
                    {
                        this.Owner.OrderList.Clear();
                    }
                    bool flag6 = this.Owner.TradePrintRecordList != null;
                    if (flag6)
                    {
                        this.Owner.TradePrintRecordList.Clear();
                    }
                    // The description built from the filter is passed as the first argument of
                    // GetModelList.
                    string shopIdent = this.Owner.BuildFilterDescription(labelFitlerInfo);
                    List<TradeInfo> tradeList = TradeListViewModel.tradeService.GetModelList(shopIdent, false, "", default(SMSType));
                    this.Owner.LoadTrades(tradeList);
                    // The copy is taken from NoFilterTradeList after LoadTrades, then enriched and
                    // filtered, so TradeList is replaced once with the finished collection.
                    ObservableCollection<TradeInfo> newObj = new ObservableCollection<TradeInfo>(this.Owner.NoFilterTradeList);
                    this.Owner.EnrichTradesWithGoodsAttributes(newObj);
                    this.Owner.ApplyFilters(newObj);
                    this.Owner.TradeList = newObj;
                    MainWindow.GetViewModel().SetWaitMessage("数据加载完毕");
                }
                catch (Exception ex)
                {
                    // Failures are not rethrown: the user sees an error message and only the
                    // exception message is logged, so the lists may already be cleared.
                    MainWindow.GetViewModel().SetWaitMessage("筛选出错!");
                    TradeListViewModel.logger.ErrorFormat("TradeList_Filter Error:{0}", ex.Message);
                }
            }
        }

        private sealed class TradeEditState
        {
            public TradeInfo trade;

            public List<TradeInfo> tradeList;

            /// <summary>
            /// Sends the whole list to the service in one Update call; PersistTradeList makes the
            /// same call.
            /// </summary>
            public void UpdateTradeList()
            {
                TradeListViewModel.tradeService.Update(this.tradeList);
            }

            public void PersistTradeList()
            {
                TradeListViewModel.tradeService.Update(this.tradeList);
            }

            public void UpdateTrade()
            {
                TradeListViewModel.tradeService.Update(this.trade);
            }
        }

        private sealed class ShopBuyerMatcher
        {
            public TradeListViewModel.TradeEditState TradeListContext;

            public TradeInfo row;

            /// <summary>
            /// A trade counts only if shop type, shop ident and buyer ident all match row and it
            /// has a receiver name; row itself qualifies when its own name is non-empty.
            /// </summary>
            public bool IsSameShopBuyer(TradeInfo o)
            {
                bool flag = o.ShopType == this.row.ShopType && o.ShopIdent == this.row.ShopIdent && o.BuyerIdent == this.row.BuyerIdent;
                bool result;
                if (flag)
                {
                    result = !string.IsNullOrEmpty(o.ReceiverName);
                }
                else
                {
                    result = false;
                }
                return result;
            }
        }

        private sealed class ShopBuyerAddressMatcher
        {
            public TradeListViewModel.TradeEditState TradeListContext;

            public TradeInfo row;

            /// <summary>
            /// Same shop and buyer test as IsSameShopBuyer, but requires a non-empty receiver
            /// address instead of a name.
            /// </summary>
            public bool MatchesShopBuyerAddress(TradeInfo o)
            {
                bool flag = o.ShopType == this.row.ShopType && o.ShopIdent == this.row.ShopIdent && o.BuyerIdent == this.row.BuyerIdent;
                bool result;
                if (flag)
                {
                    result = !string.IsNullOrEmpty(o.ReceiverAddress);
                }
                else
                {
                    result = false;
                }
                return result;
            }
        }

        private sealed class TradeRuleMatcher
        {
            public TradeInfo trade;

            public bool MatchesTradeRule(TradeInfo o)
            {
                // The TradeNo comparison excludes the stored trade itself, so only other trades of
                // the same buyer in the same shop are considered, and those with ShipStatus 3 are
                // dropped.
                bool flag = o.ShopType == this.trade.ShopType && o.ShopIdent == this.trade.ShopIdent && o.BuyerIdent == this.trade.BuyerIdent && o.TradeNo != this.trade.TradeNo;
                bool result;
                if (flag)
                {
                    result = o.ShipStatus != 3;
                }
                else
                {
                    result = false;
                }
                return result;
            }
        }

        private sealed class BuyerGroup
        {
            public string buyer;

            public bool IsBuyerMatch(TradeInfo o)
            {
                // Uses string equality, so a null buyer matches only trades whose BuyerIdent is
                // also null.
                return o.BuyerIdent == this.buyer;
            }
        }
    }
}
