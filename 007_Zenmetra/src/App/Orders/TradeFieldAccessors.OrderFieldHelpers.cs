/*
 * Provides the trade-detail view model's stepping between trades, plus many small static helpers.
 * Most helpers cast their object arguments to a concrete type and then read or write one property
 * or make one call. Getters read from Top API order and trade objects and from TradeInfo, ShopInfo
 * and LoginInfo records. Setters write onto the app's OrderInfo and TradeInfo models, so moving a
 * value across takes a getter and then the matching setter. ParseDouble, ParseLongValue and
 * IsNullOrEmptyString turn string input into the numeric types some setters take. A static
 * constructor creates a logger and two business-logic objects that all instances share.
 */
namespace App.Orders
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Printing;
    using System.Windows;
    using DevExpress.Mvvm;
    using Zenmetra.Common.Models;
    using Zenmetra.Models;
    using Zenmetra.ViewModels;
    using Top.Api;
    using Top.Api.Response;
    using Zenmetra.Utility;
    using System.Windows.Controls;
    using log4net;

    internal partial class TradeFieldAccessors : ZenmetraViewModel
    {
        /// <summary>
        /// Steps the detail view back to the previous trade in the list, then reloads the order
        /// lines. If tradeListViewModel is null, the current trade is left as it is, but the order lines
        /// are still reloaded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowPreviousTrade()
        {
            if (this.tradeListViewModel != null)
            {
                // The as-cast yields null rather than throwing when tradeListViewModel is not a
                // TradeListViewModel. The (TradeInfo) cast lets a null result through, but throws
                // InvalidCastException for any other non-TradeInfo result.
                SetCurrentTrade((TradeInfo)MovePrevious(this.tradeListViewModel as TradeManagement.TradeListViewModel));
            }
            LoadOrderDetails();
        }
        /// <summary>
        /// Mirror of ShowPreviousTrade that steps forward with MoveNext instead. Keep the two in
        /// step when changing either one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowNextTrade()
        {
            // The guard keeps MoveNext from running when no list is attached. A list of some other
            // type still reaches MoveNext, but as null, because of the as-cast.
            if (this.tradeListViewModel != null)
            {
                SetCurrentTrade((TradeInfo)MoveNext(this.tradeListViewModel as TradeManagement.TradeListViewModel));
            }
            LoadOrderDetails();
        }
        /// <summary>
        /// Returns true exactly when GetOrderId reports 0 for the given object, and false for every
        /// other id, negative ones included.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsCodeZero(object c)
        {
            // The comparison is numeric, so whatever GetOrderId returns for a missing order
            // decides whether this reports true.
            return GetOrderId(c) == 0;
        }
        /// <summary>
        /// The runtime runs this once, before the type's first static member access or instance
        /// construction. If any of these three assignments throws, every later use of
        /// TradeFieldAccessors fails with TypeInitializationException rather than retrying.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static TradeFieldAccessors()
        {
            TradeFieldAccessors.logger = CreateLogger(GetDeclaringType(GetCurrentMethodBase()));
            // The Trade and Order business objects are created once and held in static fields, so
            // every instance and every thread works with the same two objects.
            TradeFieldAccessors.orderBusiness = new Zenmetra.BLL.Trade();
            TradeFieldAccessors.orderBll = new Zenmetra.BLL.Order();
        }
        /// <summary>
        /// Delegate.Combine appends the invocation list of the second delegate to the first. A null
        /// on either side returns the other unchanged, and two nulls give null. Arguments that are
        /// not delegates throw InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CombineHandlers(object c, object d)
        {
            return System.Delegate.Combine((System.Delegate)c, (System.Delegate)d);
        }
        /// <summary>
        /// Delegate.Remove takes out the last occurrence of the second delegate's invocation list
        /// from the first. It returns the first unchanged if there is no match, and null when
        /// nothing is left. For example, removing a handler from a list holding only that handler
        /// yields null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object RemoveHandler(object c, object d)
        {
            return System.Delegate.Remove((System.Delegate)c, (System.Delegate)d);
        }
        /// <summary>
        /// Looks up a string in ResourceLookup by the integer key alone. No cast is involved, so
        /// the result depends only on which keys GetString2 accepts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToDisplayValue(int c)
        {
            return Resources2.ResourceLookup.GetString2(c);
        }
        /// <summary>
        /// Raises change notification for the named property on the given BindableBase, so bindings
        /// to that property read it again. The name is passed through as it stands.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RaisePropertyChangedByName(object c, object d)
        {
            ((BindableBase)c).RaisePropertyChanged((string)d);
        }
        /// <summary>
        /// Uses the string inequality operator, which compares characters ordinally. Two nulls
        /// count as equal, and null differs from the empty string. Either argument being a
        /// non-string throws InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsDifferent(object c, object d)
        {
            return (string)c != (string)d;
        }
        /// <summary>
        /// Returns the view's static CurrentInstance rather than constructing a page. Repeated
        /// calls give whatever instance is current at that moment, possibly null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateOrderPage()
        {
            return Zenmetra.Views.OrderPageView.CurrentInstance;
        }
        /// <summary>
        /// Casts to OrderPageView and returns its ViewModel. A page of any other type throws
        /// InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPageContext(object c)
        {
            return ((Zenmetra.Views.OrderPageView)c).ViewModel;
        }
        /// <summary>
        /// A DispatcherObject's Dispatcher belongs to the thread that created the object. Pairing
        /// this with InvokeOnDispatcher runs work on that object's UI thread.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDispatcher(object c)
        {
            return ((System.Windows.Threading.DispatcherObject)c).Dispatcher;
        }
        /// <summary>
        /// Dispatcher.Invoke is synchronous. The caller blocks until the delegate has run on the
        /// dispatcher's thread, and gets back the delegate's return value. Exceptions thrown by the
        /// delegate surface in the caller. Called on the dispatcher's own thread, it runs the
        /// delegate directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object InvokeOnDispatcher(object c, object d, object e)
        {
            return ((System.Windows.Threading.Dispatcher)c).Invoke((System.Delegate)d, (object[])e);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetShopType(object c)
        {
            return ((TradeInfo)c).ShopType;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeShopIdent(object c)
        {
            return ((TradeInfo)c).ShopIdent;
        }
        /// <summary>
        /// Despite the name, this returns the shop collection produced by
        /// ShopLoader.LoadShopCollection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSessionUser()
        {
            return LoginSupport.ShopLoader.LoadShopCollection();
        }
        /// <summary>
        /// Casts the first argument to LoginInfoCollection and calls Get with the other two as
        /// strings. Non-string keys throw InvalidCastException, while null keys pass through to
        /// Get.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLoginInfo(object c, object d, object e)
        {
            return ((LoginInfoCollection)c).Get((string)d, (string)e);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsTaobaoShop(object c)
        {
            return ((ShopInfo)c).IsTaoBao;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsLoggedIn(object c)
        {
            return ((LoginInfo)c).IsOnline;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetShopIdent(object c)
        {
            return ((ShopInfo)c).ShopIdent;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ShouldFilterOrderTaker(object c)
        {
            return ((ShopInfo)c).FilterOrderTaker;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderTakerPrefix(object c)
        {
            return ((ShopInfo)c).OrderTakerPrefix;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderTakerSuffix(object c)
        {
            return ((ShopInfo)c).OrderTakerSuffix;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFilterWords(object c)
        {
            return ((ShopInfo)c).FilterWords;
        }
        /// <summary>
        /// string.Split keeps empty entries, so "a,,b" split on ',' gives "a", "", "b". A null or
        /// empty separator array splits on whitespace instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object SplitString(object c, object d)
        {
            return ((string)c).Split((char[])d);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetToken(object c)
        {
            return ((LoginInfo)c).Token;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeNo(object c)
        {
            return ((TradeInfo)c).TradeNo;
        }
        /// <summary>
        /// long.Parse uses the current culture. It throws ArgumentNullException for null,
        /// FormatException for text such as "" or "12a", and OverflowException above long.MaxValue.
        /// So "123" gives 123, but "9223372036854775808" throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long ParseLongValue(object c)
        {
            return long.Parse((string)c);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCreateTimeText(object c)
        {
            return ((TradeInfo)c).CreateTimeText;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSubUserNick(object c)
        {
            return ((LoginInfo)c).SubTaobaoUserNick;
        }
        /// <summary>
        /// The cast names the exact generic type ApiResult&lt;TradeFullinfoGetResponse&gt;. An
        /// ApiResult built for any other response type throws InvalidCastException here, and also
        /// in GetApiResultMessage.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool GetApiResultSuccess(object c)
        {
            return ((ApiResult<TradeFullinfoGetResponse>)c).result;
        }
        /// <summary>
        /// Hands both arguments on to ShowCaptionMessage and returns the button result from it
        /// unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static MessageBoxResult ShowMessageBox(object c, object d)
        {
            return Dialogs.MessageBoxHelper.ShowCaptionMessage(c, d);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetApiResultMessage(object c)
        {
            return ((ApiResult<TradeFullinfoGetResponse>)c).msg;
        }
        /// <summary>
        /// Casts the first argument to a log4net ILog and logs the second at Error level. log4net
        /// formats the message object itself, so it does not have to be a string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LogError(object c, object d)
        {
            ((ILog)c).Error(d);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeFromResponse(object c)
        {
            return ((TradeFullinfoGetResponse)c).Trade;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSessionKey(object c)
        {
            return ((LoginInfo)c).SessionKey;
        }
        /// <summary>
        /// Passes both arguments unchanged to ReceiverDataDecryptor.DecryptTradeReceiver and
        /// returns its result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CombineLookup(object c, object d)
        {
            return TradeDecryption.ReceiverDataDecryptor.DecryptTradeReceiver(c, d);
        }
        /// <summary>
        /// The cast accepts any Collection&lt;OrderInfo&gt;, including
        /// ObservableCollection&lt;OrderInfo&gt;. For that observable type, Clear raises a single
        /// Reset notification instead of one removal per item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ClearOrders(object c)
        {
            ((Collection<OrderInfo>)c).Clear();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderTitle(object c)
        {
            return ((Top.Api.Domain.Order)c).Title;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetTradeId(object c)
        {
            return ((TradeInfo)c).TradeId;
        }
        /// <summary>
        /// Task.Factory is the shared default TaskFactory. StartTask queues an action on it and
        /// returns the Task without waiting for it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTaskFactory()
        {
            return Task.Factory;
        }
        /// <summary>
        /// StartNew returns at once. Exceptions thrown inside the action are stored on the returned
        /// Task, not thrown to this caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object StartTask(object c, object d)
        {
            return ((TaskFactory)c).StartNew((Action)d);
        }
        /// <summary>
        /// string.Concat treats a null argument as empty, so ConcatStrings(null, "x") returns "x".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object c, object d)
        {
            return string.Concat((string)c, (string)d);
        }
        /// <summary>
        /// Writes the int trade id onto an order model; GetTradeId supplies an int of the same
        /// type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderTradeId(object c, int d)
        {
            ((OrderInfo)c).TradeId = d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderOriginalName(object c, object d)
        {
            ((OrderInfo)c).OriginalName = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderItemName(object c, object d)
        {
            ((OrderInfo)c).ItemName = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderPrice(object c)
        {
            return ((Top.Api.Domain.Order)c).Price;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyString(object c)
        {
            return string.IsNullOrEmpty((string)c);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static double ParseDouble(object c)
        {
            return Convert.ToDouble((string)c);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderDealPrice(object c, double d)
        {
            ((OrderInfo)c).DealPrice = d;
        }
        /// <summary>
        /// Num is a long, but SetOrderDealCount accepts an int, so moving a count across needs a
        /// narrowing conversion. An unchecked conversion wraps values above int.MaxValue, for
        /// example 2147483648 becomes -2147483648.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetOrderNum(object c)
        {
            return ((Top.Api.Domain.Order)c).Num;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderDealCount(object c, int d)
        {
            ((OrderInfo)c).DealCount = d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderOuterSkuId(object c)
        {
            return ((Top.Api.Domain.Order)c).OuterSkuId;
        }
        /// <summary>
        /// Ordinal string equality: null equals null but not the empty string, and letter case
        /// matters, so "A" and "a" are different.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEqualStrings(object c, object d)
        {
            return (string)c == (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderOuterIid(object c)
        {
            return ((Top.Api.Domain.Order)c).OuterIid;
        }
        /// <summary>
        /// The StockCode setter and the GetOrderStockCode getter that follows let a value written
        /// here be read back from the same OrderInfo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderStockCode(object c, object d)
        {
            ((OrderInfo)c).StockCode = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderStockCode(object c)
        {
            return ((OrderInfo)c).StockCode;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderSellCode(object c, object d)
        {
            ((OrderInfo)c).SellCode = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderSkuPropertiesName(object c)
        {
            return ((Top.Api.Domain.Order)c).SkuPropertiesName;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderStockAttr(object c, object d)
        {
            ((OrderInfo)c).StockAttr = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderItemMealName(object c)
        {
            return ((Top.Api.Domain.Order)c).ItemMealName;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderItemMeal(object c, object d)
        {
            ((OrderInfo)c).ItemMeal = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderStatus(object c)
        {
            return ((Top.Api.Domain.Order)c).Status;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderStatus(object c, object d)
        {
            ((OrderInfo)c).Status = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetOrderNumIid(object c)
        {
            return ((Top.Api.Domain.Order)c).NumIid;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderItemCode(object c, object d)
        {
            ((OrderInfo)c).ItemCode = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static long GetOrderOid(object c)
        {
            return ((Top.Api.Domain.Order)c).Oid;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderNo(object c, object d)
        {
            ((OrderInfo)c).OrderNo = (string)d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderRefundStatus(object c)
        {
            return ((Top.Api.Domain.Order)c).RefundStatus;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderRefundState(object c, object d)
        {
            ((OrderInfo)c).RefundState = (string)d;
        }
        /// <summary>
        /// Returns the API discount as a boxed object, while SetOrderDiscountFee takes a double, so
        /// a conversion is needed between the two. The same holds for AdjustFee with
        /// SetOrderAdjustPrice.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderDiscountFee(object c)
        {
            return ((Top.Api.Domain.Order)c).DiscountFee;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderDiscountFee(object c, double d)
        {
            ((OrderInfo)c).DiscountFee = d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderAdjustFee(object c)
        {
            return ((Top.Api.Domain.Order)c).AdjustFee;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderAdjustPrice(object c, double d)
        {
            ((OrderInfo)c).AdjustPrice = d;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetOrderPicPath(object c)
        {
            return ((Top.Api.Domain.Order)c).PicPath;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetOrderGoodsPicUrl(object c, object d)
        {
            ((OrderInfo)c).GoodsPicUrl = (string)d;
        }
        /// <summary>
        /// Reads from the Top API Trade object, not from the app's TradeInfo. Passing a TradeInfo
        /// here throws InvalidCastException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTradeStatus(object c) {
return ((Top.Api.Domain.Trade)c).Status;
}
/// <summary>
/// Unlike GetTradeTid further down, this reads MergedId from the app's TradeInfo model, not from
/// the Top API trade.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static long GetTradeMergedId(object c) {
return ((TradeInfo)c).MergedId;
}
/// <summary>
/// Calls Delete on the given Zenmetra.BLL.Trade with the int id and returns its int result
/// unchanged.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static int DeleteTrade(object c,int d) {
return ((Zenmetra.BLL.Trade)c).Delete(d);
}
/// <summary>
/// Only sets the model's Visible flag. Nothing is removed from any list or store by this call.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradeVisible(object c,bool d) {
((TradeInfo)c).Visible = d;
}
/// <summary>
/// Tid is a long on the API trade, while SetTradeNo takes a string, so a trade number copied
/// between them has to be converted to text.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static long GetTradeTid(object c) {
return ((Top.Api.Domain.Trade)c).Tid;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradeNo(object c,object d) {
((TradeInfo)c).TradeNo = (string)d;
}
/// <summary>
/// Reads BuyerNick from the API trade, and SetTradeBuyerIdent writes a string onto the model, so
/// this nick can be carried across.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTradeBuyerNick(object c) {
return ((Top.Api.Domain.Trade)c).BuyerNick;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradeBuyerIdent(object c,object d) {
((TradeInfo)c).BuyerIdent = (string)d;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTradeTotalFee(object c) {
return ((Top.Api.Domain.Trade)c).TotalFee;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradeGoodsMoney(object c,double d) {
((TradeInfo)c).GoodsMoney = d;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTradePostFee(object c) {
return ((Top.Api.Domain.Trade)c).PostFee;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradePostFee(object c,double d) {
((TradeInfo)c).PostFee = d;
}
/// <summary>
/// RealPointFee and PointFee come back as long, whereas SetTradePayFeePoint takes a double. Both
/// values widen to double without any loss up to 2^53.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static long GetTradeRealPointFee(object c) {
return ((Top.Api.Domain.Trade)c).RealPointFee;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static long GetTradePointFee(object c) {
return ((Top.Api.Domain.Trade)c).PointFee;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradePayFeePoint(object c,double d) {
((TradeInfo)c).PayFeePoint = d;
}
/// <summary>
/// Returns Payment boxed as object, while SetTradeTotalCash and SetTradeSellerRecvRefund take
/// doubles, so a conversion is needed before either can take it.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTradePayment(object c) {
return ((Top.Api.Domain.Trade)c).Payment;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradeTotalCash(object c,double d) {
((TradeInfo)c).TotalCash = d;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradeSellerRecvRefund(object c,double d) {
((TradeInfo)c).SellerRecvRefund = d;
}
/// <summary>
/// State and StateDesc are separate string fields on the model. Setting one leaves the other as it
/// was.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradeState(object c,object d) {
((TradeInfo)c).State = (string)d;
}
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static void SetTradeStateDesc(object c,object d) {
((TradeInfo)c).StateDesc = (string)d;
}
/// <summary>
/// Reads the buyer's message from the API trade and returns it as object.
/// </summary>
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
internal static object GetTradeBuyerMessage(object c) {
return ((Top.Api.Domain.Trade)c).BuyerMessage;
}
}
}
