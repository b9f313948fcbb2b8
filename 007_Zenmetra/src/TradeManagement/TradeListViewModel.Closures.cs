using System;
using System.Collections.Generic;
using System.Windows;
using Zenmetra;
using Zenmetra.Models;
using Zenmetra.ViewModels;

namespace TradeManagement
{
    // The compiler-generated closures whose declarations the numbered pieces of this class lost.
    partial class TradeListViewModel
    {
        private sealed class BatchSelectionState
        {
            public List<TradeInfo> tradeList;
            public TradeListViewModel Owner;
        }

        private sealed class BatchDeleteScope
        {
            public BatchSelectionState Scope;
            public int processCount;

            public void DeleteSelectedTrades()
            {
                Scope.Owner.DeleteSelectedTrades(Scope.tradeList, processCount);
            }
        }

        private sealed class FilterChangedScope
        {
            public RoutedPropertyChangedEventArgs<object> ChangedArgs;
            public TradeListViewModel Owner;

            public void OnFilterChanged()
            {
                Owner.OnFilterChanged(ChangedArgs);
            }
        }

        private sealed class DispatcherAccess
        {
            public TradeReloadProcess tradereload;

            public void OnCompleted(object sender, ComplateDropDlyNoEventArgs e)
            {
                MainWindow.GetMainWindowHandle().Dispatcher.Invoke(new Action(tradereload.Close), new object[0]);
            }
        }

        private sealed class AdvanceCheckState
        {
            public bool isNotAdvance;

            // Rebuilt from its name and caller: a shop of the checked trades whose login is not an advance login stops the shipment.
            public void CheckAdvance(int shopId)
            {
                LoginInfo login = LoginSupport.ShopLoader.LoadShopCollection().Get(shopId);
                if (login != null && !IsLoginAdvance(login)) isNotAdvance = true;
            }
        }

        private sealed class TradeListHolder
        {
            public List<TradeInfo> tradeList;

            // Rebuilt from its name and caller: a trade saved by smart shipping replaces its entry in the list read after the dialog.
            public void ApplyTradeUpdate(TradeInfo trade)
            {
                int i = tradeList.FindIndex(t => GetTradeShopId(t) == GetTradeShopId(trade) && StringEquals(GetTradeNo(t), GetTradeNo(trade)));
                if (i >= 0) tradeList[i] = trade;
            }
        }

        private sealed class ShopTradeFilter
        {
            public int shopId;
            public string tradeNo;

            public bool MatchesShopAndTradeNo(TradeInfo trade)
            {
                return GetTradeShopId(trade) == shopId && StringEquals(GetTradeNo(trade), tradeNo);
            }
        }

        private sealed class SearchDialogContext
        {
            public TradeListViewModel Page;
            public string filterCondition;

            public void LoadTrades()
            {
                Page.ReloadTrades(filterCondition);
            }
        }

        private sealed class BillContext
        {
            public BillNoBackOutJob Owner;
            public Dictionary<string, UserDlyFormsInfo> FormsByName;

            public bool IsFormWanted(UserDlyFormsInfo form)
            {
                return !FormsByName.ContainsKey((string)GetDlyFormName(form));
            }
        }

        private sealed class TradeItemHolder
        {
            public BillContext Context;
            public BillNoBackOutJob Owner;
            public TradeInfo Trade;

            public bool MatchesLogin(LoginInfo login)
            {
                return login.ShopId == GetBillNoInfoShopId(ThreePlTradeViewModel.GetTradeBillInfo(Trade));
            }
        }

        private sealed class TradeMatchContext
        {
            public BillContext Context;
            public BillNoBackOutJob Owner;
            public object BillNo;

            public bool MatchesTrade(TradeInfo trade)
            {
                return StringEquals(PrintDlyAndInvoiceViewModel.GetDlyBillNo(trade), BillNo);
            }
        }

        private sealed class SelectedBillFilter
        {
            public string itemDlyBillNo;

            public bool MatchesSelectedBill(TradeInfo stritem)
            {
                return stritem.DlyBillNo == itemDlyBillNo;
            }
        }

        private sealed class RefundTradeAction
        {
            public TradeInfo tradeInfo;
            public bool isRefund;
            public TradeListViewModel ViewModel;

            public void ExecuteAction()
            {
                ViewModel.UpsertTrade(tradeInfo, isRefund);
            }
        }
    }
}
