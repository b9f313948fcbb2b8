/*
 * View-model part that exposes bound properties for a percent text, paging-button states and save
 * visibility, each raising a change notification only when its value actually changes. The
 * previous/next commands queue trade navigation onto the window's dispatcher. LoadOrderDetails
 * sets the section enable flags before loading data. BuildOrderInfo maps one API order into an
 * OrderInfo, choosing fallbacks for empty prices, codes and picture paths.
 */
using System;

namespace App.Orders
{
    using Zenmetra.ViewModels;

    partial class TradeFieldAccessors :
    ZenmetraViewModel
    {
        public System.String Precent
        {
            get { return (System.String)precentValue; }
            set
            {
                // The value is stored and the notification raised only when IsDifferent reports a
                // change, so assigning the same text again refreshes no bindings.
                if (IsDifferent(precentValue, value))
                {

                    precentValue = value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282740));
                }
            }
        }

        public System.Windows.Visibility PrecentVisibility
        {
            get { return precentVisibilityValue; }
            set
            {
                // Visibility is an enum, so Equals compares values, and an unchanged assignment
                // raises nothing.
                if (!precentVisibilityValue.Equals(value))
                {
                    precentVisibilityValue = value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282758));
                }
            }
        }

        public System.Boolean PrevIsEnabled
        {
            get { return prevIsEnabled; }
            set
            {
                // This is a plain boolean comparison, and setting the current value again sends no
                // notification.
                if (prevIsEnabled != value)
                {
                    prevIsEnabled = value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282796));
                }
            }
        }

        public System.Boolean NextIsEnabled
        {
            get { return nextIsEnabled; }
            set
            {
                if (nextIsEnabled != value)
                {
                    nextIsEnabled = value;
                    RaisePropertyChangedByName(this, ToDisplayValue(282826));
                }
            }
        }

        public System.Windows.Visibility SaveVisibility
        {
            get { return saveVisibility; }
            set
            {
                if (!saveVisibility.Equals(value))
                {
                    saveVisibility = value;
                    RaisePropertyChangedByName(this, ToDisplayValue(191870));
                }
            }
        }
        public void LoadOrderDetails()
        {
            // tradeListViewModel is replaced only when CreateOrderPage returns a page; otherwise
            // it keeps its earlier value.
            if (null != CreateOrderPage())
            {
                tradeListViewModel = GetPageContext(CreateOrderPage());
            }
            TradeDetailIsEnabled = true;
            LogisticsInfoIsEnabled = true;
            // The order-details section follows the shop sync flag, while the other two sections
            // are always enabled before LoadOrderData runs.
            OrderDetailsIsEnabled = AppState.ShopSyncService.isSyncEnabled;
            LoadOrderData();
        }
           private void PrevCommandExecute(System.Windows.Window window)
        {
            // Runs ShowPreviousTrade through the window's dispatcher with no arguments.
            System.Threading.ThreadStart action = ShowPreviousTrade;
            InvokeOnDispatcher(GetDispatcher(window), action, new object[0]);
        }
        private void NextCommandExecute(System.Windows.Window window)
        {
            // The same pattern applies here, so ShowNextTrade runs on the window's dispatcher
            // thread rather than the caller's.
            System.Threading.ThreadStart action = ShowNextTrade;
            InvokeOnDispatcher(GetDispatcher(window), action, new object[0]);
        }
        protected override void SaveCommandExecute(System.Windows.Window c)
        {
            // The window argument is ignored; saving goes straight to SaveTrade.
            SaveTrade();
        }
        private Zenmetra.Models.OrderInfo BuildOrderInfo
            (Top.Api.Domain.Order order, int tradeId, System.String itemName)
        {
            // tradeId and itemName come from the caller, and every other field is read from the
            // API order.
            Zenmetra.Models.OrderInfo info = new Zenmetra.Models.OrderInfo();
            SetOrderTradeId(info, tradeId);
            SetOrderOriginalName(info, GetOrderTitle(order));
            SetOrderItemName(info, itemName);

            // A null or empty price becomes 0; otherwise it is parsed, so "12.50" gives 12.5.
            SetOrderDealPrice(info, IsNullOrEmptyString(GetOrderPrice(order))
                ? 0d : ParseDouble(GetOrderPrice(order)));
            SetOrderDealCount(info, (int)GetOrderNum(order));

            // The outer SKU id is used unless it is empty or equals a fixed display value, in
            // which case the outer item id is used instead.
            SetOrderStockCode
                (info, IsNullOrEmptyString(GetOrderOuterSkuId(order)) || IsEqualStrings(GetOrderOuterSkuId(order), ToDisplayValue(158332))
                     ? GetOrderOuterIid(order) : GetOrderOuterSkuId(order));
            // The sell code copies the stock code just chosen, so this line must follow the stock
            // code assignment.
            SetOrderSellCode(info, GetOrderStockCode(info));
            SetOrderStockAttr(info, GetOrderSkuPropertiesName(order));
            SetOrderItemMeal(info, GetOrderItemMealName(order));
            SetOrderStatus(info, GetOrderStatus(order));
            SetOrderItemCode(info, GetOrderNumIid(order).ToString());
            SetOrderNo(info, GetOrderOid(order).ToString());
            SetOrderRefundState(info, GetOrderRefundStatus(order));

            // The discount and adjust fees are set only when present, so missing ones keep
            // OrderInfo's defaults.
            if (!IsNullOrEmptyString(GetOrderDiscountFee(order)))
            {
                SetOrderDiscountFee(info, ParseDouble(GetOrderDiscountFee(order)));
            }

            if (!IsNullOrEmptyString(GetOrderAdjustFee(order)))
            {
                SetOrderAdjustPrice(info, ParseDouble(GetOrderAdjustFee(order)));
            }

            // With no picture path the URL is an empty string; otherwise a fixed suffix is
            // appended to the path.
            SetOrderGoodsPicUrl
                (info, IsNullOrEmptyString(GetOrderPicPath(order))
                     ? "" : ConcatStrings(GetOrderPicPath(order), ToDisplayValue(158524)));

            SetOrderNo(info, GetOrderOid(order).ToString());
            return info;
        }
    }
}
