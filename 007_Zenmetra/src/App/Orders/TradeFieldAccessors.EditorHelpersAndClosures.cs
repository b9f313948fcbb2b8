/*
 * Static one-line hooks take untyped object arguments, cast each to one concrete type, and read or
 * write a single property or make a single call on it. They cover trade fields, region and
 * list-item names, order persistence, event raising, message boxes, row navigation and logger
 * creation. A cast that does not match throws InvalidCastException, and a null target throws on
 * member access. Setters cast the value with (string), so a null value is stored as null. Three
 * nested classes each keep one captured value in a public field and use it in one method:
 * reporting a trade, or matching list items by name or by value.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace App.Orders
{
    internal partial class TradeFieldAccessors : Zenmetra.ViewModels.ZenmetraViewModel
    {
        #region Method Hooks
        /// <summary>
        /// The value is cast with (string), so passing a non-string object throws instead of
        /// converting it.
        /// </summary>
        internal static void SetInvoiceContent(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).InvoiceContent = (string)d;
        }
        internal static object GetBuyerRemark(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).BuyerRemark;
        }
        internal static object GetMemo1(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).Memo1;
        }
        internal static void SetMemo1(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).Memo1 = (string)d;
        }
        internal static object GetMemo2(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).Memo2;
        }
        internal static void SetMemo2(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).Memo2 = (string)d;
        }
        internal static object GetBuyerIdent(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).BuyerIdent;
        }
        internal static void SetBuyerName(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).BuyerName = (string)d;
        }
        /// <summary>
        /// Numeric fields come back as int or double rather than object, so callers get them
        /// without unboxing.
        /// </summary>
        internal static int GetGoodsAmount(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).GoodsAmount;
        }
        internal static double GetPayFeeTotal(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).PayFeeTotal;
        }
        internal static void SetPayFeeTotal(object c, double d)
        {
            ((Zenmetra.Models.TradeInfo)c).PayFeeTotal = d;
        }
        internal static double GetPostFee(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).PostFee;
        }
        internal static double GetTotalCash(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).TotalCash;
        }
        internal static double GetSellerRecvRefund(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).SellerRecvRefund;
        }
        internal static double GetBuyerRecvRefund(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).BuyerRecvRefund;
        }
        internal static void SetBuyerRecvRefund(object c, double d)
        {
            ((Zenmetra.Models.TradeInfo)c).BuyerRecvRefund = d;
        }
        internal static object GetTransportType(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).TransportType;
        }
        internal static object GetComboInfo(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ComboInfo;
        }
        internal static void SetComboInfo(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).ComboInfo = (string)d;
        }
        internal static object GetTradeType(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).Type;
        }
        internal static object GetTradeState(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).State;
        }
        internal static object GetTradeRemark(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).TradeRemark;
        }
        internal static void SetTradeRemark(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).TradeRemark = (string)d;
        }
        internal static double GetDiscountFee(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).DiscountFee;
        }
        internal static double GetPayFeePoint(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).PayFeePoint;
        }
        internal static double GetPayFeeTicket(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).PayFeeTicket;
        }
        internal static void SetPayFeeTicket(object c, double d)
        {
            ((Zenmetra.Models.TradeInfo)c).PayFeeTicket = d;
        }
        /// <summary>
        /// A null argument throws NullReferenceException rather than returning null; for example "
        /// abc " comes back as "abc".
        /// </summary>
        internal static object TrimString(object c)
        {
            return ((string)c).Trim();
        }
        /// <summary>
        /// The region hooks read the selected state, city or district from the binding view model,
        /// and GetRegionName reads Name from a RegionInfo.
        /// </summary>
        internal static object GetSelectedState(object c)
        {
            return ((Zenmetra.ViewModels.RegionBindingViewModel)c).SelectedState;
        }
        internal static object GetRegionName(object c)
        {
            return ((Zenmetra.Models.RegionInfo)c).Name;
        }
        internal static object GetSelectedCity(object c)
        {
            return ((Zenmetra.ViewModels.RegionBindingViewModel)c).SelectedCity;
        }
        internal static object GetSelectedDistrict(object c)
        {
            return ((Zenmetra.ViewModels.RegionBindingViewModel)c).SelectedDistrict;
        }
        internal static object GetCodeItemName(object c)
        {
            return ((Zenmetra.Helper.CodeNameListItem)c).Name;
        }
        /// <summary>
        /// Hands the trade object to the trade business object's UpdateV2; nothing is returned.
        /// </summary>
        internal static void UpdateTradeV2(object c, object d)
        {
            ((Zenmetra.BLL.Trade)c).UpdateV2((Zenmetra.Models.TradeInfo)d);
        }
        /// <summary>
        /// The cast is to Collection&lt;OrderInfo&gt; exactly, so a List&lt;OrderInfo&gt; fails
        /// here; GetOrderListCount below handles lists.
        /// </summary>
        internal static int GetOrderCount(object c)
        {
            return ((System.Collections.ObjectModel.Collection<Zenmetra.Models.OrderInfo>)c).Count;
        }
        /// <summary>
        /// The cast is to List&lt;OrderInfo&gt;, which does not derive from
        /// Collection&lt;OrderInfo&gt;, so each count hook accepts only its own collection type.
        /// </summary>
        internal static int GetOrderListCount(object c)
        {
            return ((List<Zenmetra.Models.OrderInfo>)c).Count;
        }
        internal static void DeleteOrdersByTradeId(object c, int d)
        {
            ((Zenmetra.BLL.Order)c).DeleteByTradeId(d);
        }
        internal static object GetOrderNo(object c)
        {
            return ((Zenmetra.Models.OrderInfo)c).OrderNo;
        }
        /// <summary>
        /// The order number is cast with (string) and checked through Order.Exists, which returns
        /// true or false.
        /// </summary>
        internal static bool OrderExists(object c, object d)
        {
            return ((Zenmetra.BLL.Order)c).Exists((string)d);
        }
        internal static void UpdateOrder(object c, object d)
        {
            ((Zenmetra.BLL.Order)c).Update((Zenmetra.Models.OrderInfo)d);
        }
        /// <summary>
        /// Returns the int that Order.Add yields for the inserted order.
        /// </summary>
        internal static int AddOrder(object c, object d)
        {
            return ((Zenmetra.BLL.Order)c).Add((Zenmetra.Models.OrderInfo)d);
        }
        internal static void SetOrderId(object c, int d)
        {
            ((Zenmetra.Models.OrderInfo)c).OrderId = d;
        }
        /// <summary>
        /// Invoking a null handler throws, and the third argument must be an EventArgs or the cast
        /// fails.
        /// </summary>
        internal static void InvokeEventHandler(object c, object d, object e)
        {
            ((EventHandler)c).Invoke(d, (EventArgs)e);
        }
        /// <summary>
        /// Shows the text through the dialog helper and passes its MessageBoxResult back to the
        /// caller.
        /// </summary>
        internal static System.Windows.MessageBoxResult ShowMessageBox(object c)
        {
            return Dialogs.MessageBoxHelper.ShowMessage((string)c);
        }
        /// <summary>
        /// Whatever MovePrevRow returns is passed back as object; MoveNext does the same with
        /// MoveNextRow.
        /// </summary>
        internal static object MovePrevious(object c)
        {
            return ((TradeManagement.TradeListViewModel)c).MovePrevRow();
        }
        internal static object MoveNext(object c)
        {
            return ((TradeManagement.TradeListViewModel)c).MoveNextRow();
        }
        internal static int GetOrderId(object c)
        {
            return ((Zenmetra.Models.OrderInfo)c).OrderId;
        }
        /// <summary>
        /// GetCurrentMethod reports the method that calls it, so the result describes this hook
        /// itself and its declaring type is TradeFieldAccessors.
        /// </summary>
        internal static object GetCurrentMethodBase()
        {
            return MethodBase.GetCurrentMethod();
        }
        /// <summary>
        /// Reads DeclaringType from any MemberInfo, including the MethodBase returned above.
        /// </summary>
        internal static Type GetDeclaringType(object c)
        {
            return ((MemberInfo)c).DeclaringType;
        }
        /// <summary>
        /// log4net names the logger after the type's full name, so the same type always yields the
        /// same logger.
        /// </summary>
        internal static object CreateLogger(Type c)
        {
            return log4net.LogManager.GetLogger(c);
        }
        #endregion

        /// <summary>
        /// Holds one Top API trade so that Report can send a message about it later.
        /// </summary>
        private sealed class TradeNotifier
        {
            /// <summary>
            /// Must be set before Report runs, since GetTradeId reads Tid from it.
            /// </summary>
            public Top.Api.Domain.Trade trade;

            #region Lambda Bodies

            /// <summary>
            /// Sends four values through StartTradeCall: the apiSession, the trade's Tid as a
            /// decimal string (for example 123 becomes "123"), and two resource texts looked up by
            /// numeric key.
            /// </summary>
            public void Report()
            {
                SendMessage(TradeFieldAccessors.apiSession, GetTradeId(trade).ToString(), GetResourceText(222156), GetResourceText(338062));
            }

            #endregion

            #region Method Hooks
            internal static long GetTradeId(object c)
            {
                return ((Top.Api.Domain.Trade)c).Tid;
            }
            internal static object GetResourceText(int c)
            {
                return Resources2.ResourceLookup.GetString2(c);
            }
            internal static void SendMessage(object c, object d, object e, object g)
            {
                TradeSync4.TradeSyncService.StartTradeCall(c, d, e, g);
            }
            #endregion
        }

        /// <summary>
        /// Holds the text to compare against so Matches can serve as a per-item predicate over
        /// CodeNameListItem lists.
        /// </summary>
        private sealed class NameFilter
        {
            public string text;

            #region Lambda Bodies

            /// <summary>
            /// Uses the match rule of StringEquals below; for example an item named "A" matches
            /// text "A" but not "a".
            /// </summary>
            public bool Matches(Zenmetra.Helper.CodeNameListItem item)
            {
                return StringEquals(GetItemName(item), text);
            }
            #endregion

            #region Method Hooks
            internal static object GetItemName(object c)
            {
                return ((Zenmetra.Helper.CodeNameListItem)c).Name;
            }
            /// <summary>
            /// string.Equals here is ordinal and case-sensitive; a null first argument throws, and
            /// a null second argument returns false.
            /// </summary>
            internal static bool StringEquals(object c, object d)
            {
                return ((string)c).Equals((string)d);
            }
            #endregion
        }

        /// <summary>
        /// Holds the value to find so MatchesItemValue can serve as a per-item predicate over
        /// ImageComboBoxItem lists.
        /// </summary>
        private sealed class ValueFilter
        {
            public object val;

            #region Lambda Bodies

            /// <summary>
            /// object.Equals is called on the item's value, so an item whose ItemValue is null
            /// throws, while a null val gives false; boxed numbers match only when their types are
            /// equal too.
            /// </summary>
            public bool MatchesItemValue(Zenmetra.ViewModels.ImageComboBoxItem item)
            {
                return GetItemValue(item).Equals(val);
            }
            #endregion

            #region Method Hooks
            /// <summary>
            /// Casts to ValueTextItem, so the item passed in must be one or the cast throws.
            /// </summary>
            internal static object GetItemValue(object c)
            {
                return ((Zenmetra.ViewModels.ValueTextItem)c).ItemValue;
            }
            #endregion
        }
    }
}
