/*
 * Gives code that holds values as plain objects typed access to trade-sync data by casting each
 * argument to a concrete type. Each helper then reads one property, sets one property, or forwards
 * to a string, logging, threading or static service call. The helpers keep no state, so they can
 * be called in any order. Read helpers mostly pull from API trades and responses (Trade,
 * TradesSoldGetResponse, TopResponse, LoginInfo, ShopInfo); write helpers fill local TradeInfo
 * records, request objects and TopUseLogParams. A wrong argument type throws InvalidCastException,
 * and a null target throws NullReferenceException on member access.
 */
using Top.Api;
using Top.Api.Domain;
using Top.Api.Request;
using Top.Api.Response;
using System;
using Zenmetra.ViewModels;
using System.Collections.Generic;
using Zenmetra.Models;
using System.Threading;
using log4net;
using Zenmetra.Utility;

namespace TaobaoTradeSync
{
    internal partial class DeliveryFormFilter : BindingBase.ShopSyncBase
    {
        /// <summary>
        /// The status string goes onto the sold-trades request unchanged; a null d passes through
        /// the string cast and is assigned as null.
        /// </summary>
        internal static void SetTradesRequestStatus(object c, object d)
        {
            ((TradesSoldGetRequest)c).Status = (string)d;
        }
        /// <summary>
        /// Returned boxed as object, so callers must cast the nick back to string themselves.
        /// </summary>
        internal static object GetSubTaobaoUserNick(object c)
        {
            return ((LoginInfo)c).SubTaobaoUserNick;
        }
        internal static void SetLogUserId(object c, object d)
        {
            ((TopUseLogParams)c).UserID = (string)d;
        }
        /// <summary>
        /// Takes no arguments and returns whatever the static Clock.SyncSession.FetchResponseBody
        /// call yields, so each call goes back to that shared session.
        /// </summary>
        internal static object ResolveDefaultValue()
        {
            return Clock.SyncSession.FetchResponseBody();
        }
        internal static void SetLogUserIp(object c, object d)
        {
            ((TopUseLogParams)c).UserIP = (string)d;
        }
        /// <summary>
        /// Reads a static service rather than an argument, so it returns the same session key that
        /// TradeSyncService holds at the moment of the call.
        /// </summary>
        internal static object GetSharedInstance()
        {
            return TradeSync4.TradeSyncService.GetSessionKey();
        }
        internal static void SetLogAti(object c, object d)
        {
            ((TopUseLogParams)c).Ati = (string)d;
        }
        /// <summary>
        /// Returns the SharedStore object of AppState.ShopSyncService as held at call time; nothing
        /// is cached here.
        /// </summary>
        internal static object GetDefaultProvider()
        {
            return AppState.ShopSyncService.SharedStore;
        }
        internal static object GetSessionKey(object c)
        {
            return ((LoginInfo)c).SessionKey;
        }
        /// <summary>
        /// The API response types report failure through IsError instead of throwing, so callers
        /// must test this before reading result fields. The error-code and message helpers below
        /// read the details when it is true.
        /// </summary>
        internal static bool IsResponseError(object c)
        {
            return ((TopResponse)c).IsError;
        }
        internal static object GetErrorCode(object c)
        {
            return ((TopResponse)c).ErrCode;
        }
        internal static object GetErrorMessage(object c)
        {
            return ((TopResponse)c).ErrMsg;
        }
        internal static object GetSubErrorCode(object c)
        {
            return ((TopResponse)c).SubErrCode;
        }
        internal static object GetSubErrorMessage(object c)
        {
            return ((TopResponse)c).SubErrMsg;
        }
        /// <summary>
        /// Casting d to string means a null search text reaches IndexOf and throws
        /// ArgumentNullException. The result is -1 when the text is absent, e.g. IndexOfText("abc",
        /// "x", StringComparison.Ordinal) returns -1.
        /// </summary>
        internal static int IndexOfText(object c, object d, StringComparison e)
        {
            return ((string)c).IndexOf((string)d, e);
        }
        internal static int GetAppKey(object c)
        {
            return ((LoginInfo)c).AppKey;
        }
        internal static object GetShopIdent(object c)
        {
            return ((ShopInfo)c).ShopIdent;
        }
        /// <summary>
        /// The argument must really be an object[], not a string[] passed in as object; the
        /// object[] overload of Concat turns null elements into empty text.
        /// </summary>
        internal static object ConcatObjects(object c)
        {
            return string.Concat((object[])c);
        }
        internal static void SetSessionKey(object c, object d)
        {
            ((LoginInfo)c).SessionKey = (string)d;
        }
        internal static int GetTextLength(object c)
        {
            return ((string)c).Length;
        }
        /// <summary>
        /// Null parts join as empty strings, e.g. ConcatTwoStrings("a", null) returns "a".
        /// </summary>
        internal static object ConcatTwoStrings(object c, object d)
        {
            return string.Concat((string)c, (string)d);
        }
        /// <summary>
        /// d is the start index and e the length; for "abcdef" with d=2, e=3 the result is "cde". A
        /// d+e past the string length throws ArgumentOutOfRangeException.
        /// </summary>
        internal static object SubstringOf(object c, int d, int e)
        {
            return ((string)c).Substring(d, e);
        }
        internal static object ConcatFourStrings(object c, object d, object e, object g)
        {
            return string.Concat((string)c, (string)d, (string)e, (string)g);
        }
        /// <summary>
        /// TotalResults is a long count across all pages of the query, not the size of the page
        /// just fetched.
        /// </summary>
        internal static long GetTotalResults(object c)
        {
            return ((TradesSoldGetResponse)c).TotalResults;
        }
        /// <summary>
        /// Logs at error level through the log4net ILog passed in; d is logged as given, so it may
        /// be a string or any object.
        /// </summary>
        internal static void LogError(object c, object d)
        {
            ((ILog)c).Error(d);
        }
        internal static object GetExceptionMessage(object c)
        {
            return ((Exception)c).Message;
        }
        /// <summary>
        /// Unlike ConcatObjects, this expects a string[] and casts to it directly.
        /// </summary>
        internal static object ConcatStrings(object c)
        {
            return string.Concat((string[])c);
        }
        internal static void LogWarning(object c, object d)
        {
            ((ILog)c).Warn(d);
        }
        /// <summary>
        /// The list holds the unqualified Trade type, which is distinct from Zenmetra.BLL.Trade.
        /// These methods always name the data-layer type in full.
        /// </summary>
        internal static int GetTradeCount(object c)
        {
            return ((List<Trade>)c).Count;
        }
        internal static bool CheckJustSubscribed(object c)
        {
            return ((LoginInfo)c).IsJustSubscribed;
        }
        internal static int GetShopId(object c)
        {
            return ((ShopInfo)c).ShopId;
        }
        /// <summary>
        /// Tid is the long platform trade id; the local TradeInfo has a separate int TradeId read
        /// by GetLocalTradeId.
        /// </summary>
        internal static long GetTradeId(object c)
        {
            return ((Trade)c).Tid;
        }
        /// <summary>
        /// Looks a trade up by its trade-number text within the int scope d, using the
        /// business-layer Trade object passed as c.
        /// </summary>
        internal static object FindTradeByNo(object c, int d, object e)
        {
            return ((Zenmetra.BLL.Trade)c).GetByTradeNo(d, (string)e);
        }
        internal static object GetTradeStatus(object c)
        {
            return ((Trade)c).Status;
        }
        internal static long GetMergedId(object c)
        {
            return ((TradeInfo)c).MergedId;
        }
        internal static int GetLocalTradeId(object c)
        {
            return ((TradeInfo)c).TradeId;
        }
        internal static object GetTradeNo(object c)
        {
            return ((TradeInfo)c).TradeNo;
        }
        /// <summary>
        /// Returns the int from the business-layer Delete for local id d; this helper does not
        /// check that value.
        /// </summary>
        internal static int DeleteTrade(object c, int d)
        {
            return ((Zenmetra.BLL.Trade)c).Delete(d);
        }
        /// <summary>
        /// DateTime equality compares ticks only and ignores Kind, so a local and a UTC value with
        /// the same ticks count as equal.
        /// </summary>
        internal static bool AreDatesEqual(DateTime c, DateTime d)
        {
            return c == d;
        }
        internal static object GetCreatedTime(object c)
        {
            return ((Trade)c).Created;
        }
        /// <summary>
        /// Set returns true when the wait handle was signalled, letting threads blocked on it
        /// continue.
        /// </summary>
        internal static bool SignalWaitHandle(object c)
        {
            return ((EventWaitHandle)c).Set();
        }
        /// <summary>
        /// Empties the list in place, so every holder of the same List&lt;long&gt; sees it cleared.
        /// </summary>
        internal static void ClearIds(object c)
        {
            ((List<long>)c).Clear();
        }
        internal static int GetIdCount(object c)
        {
            return ((List<long>)c).Count;
        }
        /// <summary>
        /// ToArray copies the ids, so later changes to the list, such as a ClearIds call, do not
        /// affect the returned array.
        /// </summary>
        internal static object ToIdArray(object c)
        {
            return ((List<long>)c).ToArray();
        }
        /// <summary>
        /// HasNext tells a paging loop whether to request another page after this response.
        /// </summary>
        internal static bool HasMorePages(object c)
        {
            return ((TradesSoldGetResponse)c).HasNext;
        }
        /// <summary>
        /// Blocks the calling thread for c milliseconds; zero only gives up the rest of the time
        /// slice.
        /// </summary>
        internal static void SleepMilliseconds(int c)
        {
            Thread.Sleep(c);
        }
        /// <summary>
        /// Fills placeholders {0} and {1} from d and e, e.g. "{0}-{1}" with 5 and "x" gives "5-x".
        /// A template that uses {2} throws FormatException.
        /// </summary>
        internal static object FormatTemplate(object c, object d, object e)
        {
            return string.Format((string)c, d, e);
        }
        internal static object GetShopType(object c)
        {
            return ((ShopInfo)c).ShopType;
        }
        internal static void SetTradeShopType(object c, object d)
        {
            ((TradeInfo)c).ShopType = (string)d;
        }
        internal static void SetShopIdent(object c, object d)
        {
            ((TradeInfo)c).ShopIdent = (string)d;
        }
        internal static object GetModifiedTime(object c)
        {
            return ((Trade)c).Modified;
        }
        internal static DateTime GetLastUpdateTime(object c)
        {
            return ((TradeInfo)c).LastUpdateTime;
        }
        internal static bool CheckVisible(object c)
        {
            return ((TradeInfo)c).Visible;
        }
        internal static void SetVisible(object c, bool d)
        {
            ((TradeInfo)c).Visible = d;
        }
        /// <summary>
        /// Writes the filled TradeInfo back through the business-layer Trade object; any field not
        /// set before the call is saved as it stands.
        /// </summary>
        internal static void UpdateTrade(object c, object d)
        {
            ((Zenmetra.BLL.Trade)c).Update((TradeInfo)d);
        }
        internal static void SetRequestFields2(object c, object d)
        {
            ((TradeFullinfoGetRequest)c).Fields = (string)d;
        }
        /// <summary>
        /// Single-argument form of FormatTemplate; only {0} may appear in the template.
        /// </summary>
        internal static object FormatOneArg(object c, object d)
        {
            return string.Format((string)c, d);
        }
        internal static object GetFullTrade(object c)
        {
            return ((TradeFullinfoGetResponse)c).Trade;
        }
        /// <summary>
        /// Passes both arguments to the static ReceiverDataDecryptor.DecryptTradeReceiver and
        /// returns its result untouched.
        /// </summary>
        internal static object InvokeSharedOperation(object c, object d)
        {
            return TradeDecryption.ReceiverDataDecryptor.DecryptTradeReceiver(c, d);
        }
        /// <summary>
        /// Replaces the trade held by the full-info response, so later reads of that response see
        /// the replacement object.
        /// </summary>
        internal static void SetFullTrade(object c, object d)
        {
            ((TradeFullinfoGetResponse)c).Trade = (Trade)d;
        }
        internal static void SetShopId(object c, int d)
        {
            ((TradeInfo)c).ShopId = d;
        }
        /// <summary>
        /// Gives the answer of TradeMerger.IsSameReceiver for the two objects; argument order is
        /// passed through as given.
        /// </summary>
        internal static bool CompareValues(object c, object d)
        {
            return Filtering.TradeMerger.IsSameReceiver(c, d);
        }
        internal static void SetNewAddrFlag(object c, bool d)
        {
            ((TradeInfo)c).IsNewAddr = d;
        }
        /// <summary>
        /// Passes the two long ids and the third object straight to PackageCatalog.DeleteOrder.
        /// </summary>
        internal static void RecordTradeEvent(long c, long d, object e)
        {
            Packages.PackageCatalog.DeleteOrder(c, d, e);
        }
        internal static void SetTradeNo(object c, object d)
        {
            ((TradeInfo)c).TradeNo = (string)d;
        }
        internal static object GetBuyerNick(object c)
        {
            return ((Trade)c).BuyerNick;
        }
        internal static void SetBuyerIdent(object c, object d)
        {
            ((TradeInfo)c).BuyerIdent = (string)d;
        }
        internal static object GetTotalFee(object c)
        {
            return ((Trade)c).TotalFee;
        }
        /// <summary>
        /// Money fields on TradeInfo are doubles, while the matching Trade getters return objects,
        /// so callers must convert between them.
        /// </summary>
        internal static void SetGoodsMoney(object c, double d)
        {
            ((TradeInfo)c).GoodsMoney = d;
        }
        internal static object GetPostFee(object c)
        {
            return ((Trade)c).PostFee;
        }
        internal static void SetPostFee(object c, double d)
        {
            ((TradeInfo)c).PostFee = d;
        }
        /// <summary>
        /// The point fees are longs on the API trade, while TradeInfo stores the point payment as a
        /// double through SetPayFeePoint.
        /// </summary>
        internal static long GetRealPointFee(object c)
        {
            return ((Trade)c).RealPointFee;
        }
        internal static long GetPointFee(object c)
        {
            return ((Trade)c).PointFee;
        }
        internal static void SetPayFeePoint(object c, double d)
        {
            ((TradeInfo)c).PayFeePoint = d;
        }
        internal static object GetPayment(object c)
        {
            return ((Trade)c).Payment;
        }
        internal static void SetTotalCash(object c, double d)
        {
            ((TradeInfo)c).TotalCash = d;
        }
        internal static void SetPayFeeTotal(object c, double d)
        {
            ((TradeInfo)c).PayFeeTotal = d;
        }
        internal static object GetTradeType2(object c)
        {
            return ((Trade)c).Type;
        }
        internal static object GetStepPaidFee(object c)
        {
            return ((Trade)c).StepPaidFee;
        }
        internal static void SetSellerRecvRefund(object c, double d)
        {
            ((TradeInfo)c).SellerRecvRefund = d;
        }
        internal static double GetSellerRecvRefund(object c)
        {
            return ((TradeInfo)c).SellerRecvRefund;
        }
        /// <summary>
        /// Maps the given object to a StepTradeStatus through the static StatusResolver; the result
        /// is an enum, not text.
        /// </summary>
        internal static StepTradeStatus ResolveStepStatus(object c)
        {
            return ObjectUtils.StatusResolver.ResolveStepTradeStatus(c);
        }
        /// <summary>
        /// StepStatus is stored as a byte, so a status value wider than 0–255 must be narrowed by
        /// the caller.
        /// </summary>
        internal static void SetStepStatus(object c, byte d)
        {
            ((TradeInfo)c).StepStatus = d;
        }
        internal static void SetState(object c, object d)
        {
            ((TradeInfo)c).State = (string)d;
        }
        internal static void SetStateDescription(object c, object d)
        {
            ((TradeInfo)c).StateDesc = (string)d;
        }
        /// <summary>
        /// Returns the TradeStatus value that StatusResolver gives for the argument; SetState,
        /// SetStateDescription and SetStateInt store the local forms of a status.
        /// </summary>
        internal static TradeStatus ResolveTradeStatus(object c)
        {
            return ObjectUtils.StatusResolver.ResolveTradeStatus(c);
        }
        internal static void SetStateInt(object c, int d)
        {
            ((TradeInfo)c).StateInt = d;
        }
        internal static object GetBuyerMessage(object c)
        {
            return ((Trade)c).BuyerMessage;
        }
        internal static object GetBuyerMemo(object c)
        {
            return ((Trade)c).BuyerMemo;
        }
        internal static object ConcatThreeStrings(object c, object d, object e)
        {
            return string.Concat((string)c, (string)d, (string)e);
        }
        /// <summary>
        /// Hands the text, the int d and the flag e to TextHelpers.TruncateText and returns its
        /// result unchanged.
        /// </summary>
        internal static object InvokeFormatter(object c, int d, bool e)
        {
            return StringOperations.TextHelpers.TruncateText(c, d, e);
        }
        /// <summary>
        /// String.Replace throws ArgumentNullException when d is null and ArgumentException when d
        /// is empty; a null e removes every match.
        /// </summary>
        internal static object ReplaceText(object c, object d, object e)
        {
            return ((string)c).Replace((string)d, (string)e);
        }
        internal static void SetBuyerRemark(object c, object d)
        {
            ((TradeInfo)c).BuyerRemark = (string)d;
        }
        internal static object GetReceiverName(object c)
        {
            return ((Trade)c).ReceiverName;
        }
        internal static void SetReceiverName(object c, object d)
        {
            ((TradeInfo)c).ReceiverName = (string)d;
        }
        internal static object GetShippingType(object c)
        {
            return ((Trade)c).ShippingType;
        }
        internal static void SetTransportType(object c, object d)
        {
            ((TradeInfo)c).TransportType = (string)d;
        }
        internal static object GetReceiverPhone(object c)
        {
            return ((Trade)c).ReceiverPhone;
        }
        internal static void SetReceiverPhone(object c, object d)
        {
            ((TradeInfo)c).ReceiverPhone = (string)d;
        }
        internal static object GetReceiverMobile(object c)
        {
            return ((Trade)c).ReceiverMobile;
        }
        internal static void SetReceiverMobile(object c, object d)
        {
            ((TradeInfo)c).ReceiverMobile = (string)d;
        }
        /// <summary>
        /// The DateTime setters take unboxed values, while the Trade time getters return object, so
        /// callers must convert those values before storing them here.
        /// </summary>
        internal static void SetCreateTime(object c, DateTime d)
        {
            ((TradeInfo)c).CreateTime = d;
        }
        internal static object GetPayTime(object c)
        {
            return ((Trade)c).PayTime;
        }
        internal static void SetPayTime(object c, DateTime d)
        {
            ((TradeInfo)c).PayTime = d;
        }
        internal static object GetEndTime(object c)
        {
            return ((Trade)c).EndTime;
        }
        internal static void SetEndTime(object c, DateTime d)
        {
            ((TradeInfo)c).EndTime = d;
        }
        internal static object GetConsignTime(object c)
        {
            return ((Trade)c).ConsignTime;
        }
        internal static void SetConsignTime(object c, DateTime d)
        {
            ((TradeInfo)c).ConsignTime = d;
        }
        internal static object GetTitle(object c)
        {
            return ((Trade)c).Title;
        }
        /// <summary>
        /// Stores the title text on TradeInfo.GoodsTitle; this helper applies no length limit, so
        /// any shortening must happen before the call.
        /// </summary>
        internal static void SetGoodsTitle(object c, object d)
        {
            ((TradeInfo)c).GoodsTitle = (string)d;
        }
    }
}
