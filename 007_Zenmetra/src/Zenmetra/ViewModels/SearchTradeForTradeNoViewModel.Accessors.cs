/*
 * Static helpers that let the rest of the partial view model work with loosely typed object
 * values. Most of them cast their argument to one concrete type, such as a platform trade, a local
 * TradeInfo, a ShopInfo, a BackgroundWorker or a string, and then read, write or call a single
 * member. The rest pass their arguments on unchanged to a helper in another class. The platform
 * trade getters return money and time values as strings, while the matching TradeInfo setters take
 * double and DateTime, so ParseDouble and ParseDateTime fit between them. An argument of the wrong
 * runtime type makes the cast throw InvalidCastException rather than return a default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Threading;
using Top.Api;
using Top.Api.Response;
using Zenmetra.Models;
using Zenmetra.Common.Models;
using TopTrade = Top.Api.Domain.Trade;

namespace Zenmetra.ViewModels
{
    public partial class SearchTradeForTradeNoViewModel : ZenmetraViewModel
    {
        #region 查询结果

        /// <summary>
        /// Reads the success flag of a batch call result; the argument must be an
        /// ApiResult&lt;BatchFullInfo&gt;, and a result with another generic argument fails the
        /// cast.
        /// </summary>
        internal static bool GetBatchResultSucceeded(object result)
        {
            return ((ApiResult<BatchFullInfo>)result).result;
        }

        /// <summary>
        /// Companion to GetBatchResultSucceeded; it returns the message field as stored, which may
        /// be null or empty when the call succeeded.
        /// </summary>
        internal static string GetBatchResultMessage(object result)
        {
            return ((ApiResult<BatchFullInfo>)result).msg;
        }

        /// <summary>
        /// The cast is to the concrete List&lt;TopTrade&gt;, so an array or another collection of
        /// trades throws InvalidCastException even though it has a count.
        /// </summary>
        internal static int CountTrades(object trades)
        {
            return ((List<TopTrade>)trades).Count;
        }

        /// <summary>
        /// Counts full-info responses the same way as CountTrades; a null list makes the Count
        /// access throw NullReferenceException.
        /// </summary>
        internal static int CountFullInfoTrades(object responses)
        {
            return ((List<TradeFullinfoGetResponse>)responses).Count;
        }

        /// <summary>
        /// Casts to the TopResponse base type, so any response object derived from it is accepted.
        /// </summary>
        internal static bool IsTopResponseError(object response)
        {
            return ((TopResponse)response).IsError;
        }

        /// <summary>
        /// Reads ErrMsg from the same base type that IsTopResponseError checks, so the two are
        /// meant to be used on the same response object.
        /// </summary>
        internal static string GetTopErrorMessage(object response)
        {
            return ((TopResponse)response).ErrMsg;
        }

        /// <summary>
        /// Reads the paging flag of a sold-trades response; a caller that pages through results
        /// would keep requesting while this returns true.
        /// </summary>
        internal static bool HasMoreTradesSold(object response)
        {
            return ((TradesSoldGetResponse)response).HasNext;
        }

        /// <summary>
        /// Accepts any Exception subclass and returns only its top-level Message; inner exceptions
        /// are not included.
        /// </summary>
        internal static string GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

        #endregion

        #region 文本处理

        /// <summary>
        /// Uses culture-sensitive string.IndexOf(string). For example, text "TB123" and value "123"
        /// give 2, an absent value gives -1, an empty value gives 0, and a null value throws
        /// ArgumentNullException.
        /// </summary>
        internal static int FindSubstringIndex(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        /// <summary>
        /// Passes a single argument, so only the {0} placeholder can be filled. A format with {1}
        /// throws FormatException, and a null format throws ArgumentNullException.
        /// </summary>
        internal static string FormatText(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        /// <summary>
        /// Uses the string == operator, which compares ordinally and case-sensitively. Two nulls
        /// are equal, and null compared with "" is not.
        /// </summary>
        internal static bool AreStringsEqual(object first, object second)
        {
            return (string)first == (string)second;
        }

        /// <summary>
        /// string.Concat treats null parts as empty, so ("a", null, "c") gives "ac".
        /// </summary>
        internal static string ConcatStrings(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        /// <summary>
        /// Passes the text, length and flag unchanged to TextHelpers.TruncateText and returns
        /// whatever it returns, typed as object.
        /// </summary>
        internal static object InvokeWithFlag(object text, int length, bool flag)
        {
            return StringOperations.TextHelpers.TruncateText(text, length, flag);
        }

        /// <summary>
        /// Replaces every occurrence, not just the first. A null or empty oldValue throws, and a
        /// null newValue removes the matches, so ("a-b-c", "-", null) gives "abc".
        /// </summary>
        internal static string ReplaceText(object text, object oldValue, object newValue)
        {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        internal static double ParseDouble(object value)
        {
            return Convert.ToDouble((string)value);
        }

        internal static DateTime ParseDateTime(object value)
        {
            // DateTime.Parse uses the current culture. Unlike ParseDouble, a null string here
            // throws ArgumentNullException instead of returning a default value.
            return DateTime.Parse((string)value);
        }

        #endregion

        #region 后台进程

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException if the worker is already busy, so a
        /// second start before the first run ends fails.
        /// </summary>
        internal static void StartBackgroundWork(object worker)
        {
            ((BackgroundWorker)worker).RunWorkerAsync();
        }

        /// <summary>
        /// Only works when the worker's WorkerReportsProgress is true; otherwise ReportProgress
        /// throws InvalidOperationException.
        /// </summary>
        internal static void ReportWorkerProgress(object worker, int percentProgress, object userState)
        {
            ((BackgroundWorker)worker).ReportProgress(percentProgress, userState);
        }

        /// <summary>
        /// Returns the dispatcher that owns the object, which is the thread whose dispatcher
        /// InvokeOnDispatcher will marshal calls onto.
        /// </summary>
        internal static Dispatcher GetDispatcher(object dispatcherObject)
        {
            return ((DispatcherObject)dispatcherObject).Dispatcher;
        }

        /// <summary>
        /// Runs the delegate synchronously on the dispatcher's thread and blocks the caller until
        /// it finishes. The object[] is passed as the params array itself, so each element becomes
        /// one delegate argument.
        /// </summary>
        internal static object InvokeOnDispatcher(object dispatcher, object method, object args)
        {
            return ((Dispatcher)dispatcher).Invoke((Delegate)method, (object[])args);
        }

        internal static TaskFactory GetTaskFactory()
        {
            // Task.Factory is shared, and tasks it starts run on the current task scheduler, which
            // outside another task is the thread-pool scheduler.
            return Task.Factory;
        }

        internal static Task StartTaskFactoryAction(object factory, object action)
        {
            // StartNew schedules the action at once and returns the running task, so the caller
            // must keep it to wait on it with WaitForTasks.
            return ((TaskFactory)factory).StartNew((Action)action);
        }

        internal static void WaitForTasks(object tasks)
        {
            // Blocks until every task finishes. If any task faulted, an AggregateException is
            // thrown after all tasks complete; an empty array returns immediately.
            Task.WaitAll((Task[])tasks);
        }

        #endregion

        #region 店铺信息

        /// <summary>
        /// The shop getters below read one ShopInfo property each; a null shop throws
        /// NullReferenceException on access.
        /// </summary>
        internal static bool IsOrderTakerFilterEnabled(object shop)
        {
            return ((ShopInfo)shop).FilterOrderTaker;
        }

        internal static string GetOrderTakerPrefix(object shop)
        {
            return ((ShopInfo)shop).OrderTakerPrefix;
        }

        internal static string GetOrderTakerSuffix(object shop)
        {
            return ((ShopInfo)shop).OrderTakerSuffix;
        }

        /// <summary>
        /// The shop id returned here is an int, the same type FindTradeByNumber and SetTradeShopId
        /// take.
        /// </summary>
        internal static int GetShopId(object shop)
        {
            return ((ShopInfo)shop).ShopId;
        }

        internal static string GetShopType(object shop)
        {
            return ((ShopInfo)shop).ShopType;
        }

        internal static string GetShopIdent(object shop)
        {
            return ((ShopInfo)shop).ShopIdent;
        }

        #endregion

        #region 本地订单

        /// <summary>
        /// Passes the shop id and trade number unchanged to GetByTradeNo on the given
        /// Zenmetra.BLL.Trade instance and returns its result as object.
        /// </summary>
        internal static object FindTradeByNumber(object tradeOperation, int shopId, object tradeNo)
        {
            return ((Zenmetra.BLL.Trade)tradeOperation).GetByTradeNo(shopId, (string)tradeNo);
        }

        /// <summary>
        /// The three shop setters copy the shop's type, ident and id onto a local trade; each
        /// writes one property.
        /// </summary>
        internal static void SetTradeShopType(object trade, object shopType)
        {
            ((TradeInfo)trade).ShopType = (string)shopType;
        }

        internal static void SetTradeShopIdent(object trade, object shopIdent)
        {
            ((TradeInfo)trade).ShopIdent = (string)shopIdent;
        }

        internal static void SetTradeShopId(object trade, int shopId)
        {
            ((TradeInfo)trade).ShopId = shopId;
        }

        /// <summary>
        /// Passes both objects unchanged to TradeMerger.IsSameReceiver and returns its result.
        /// </summary>
        internal static bool AreEqualObjects(object first, object second)
        {
            return Filtering.TradeMerger.IsSameReceiver(first, second);
        }

        internal static void SetTradeIsNewAddr(object trade, bool isNewAddr)
        {
            ((TradeInfo)trade).IsNewAddr = isNewAddr;
        }

        /// <summary>
        /// MergedId is a long while TradeId is an int, which matches the two long parameters of
        /// ForwardTradeCall.
        /// </summary>
        internal static long GetTradeMergedId(object trade)
        {
            return ((TradeInfo)trade).MergedId;
        }

        internal static int GetTradeId(object trade)
        {
            return ((TradeInfo)trade).TradeId;
        }

        internal static string GetTradeNo(object trade)
        {
            return ((TradeInfo)trade).TradeNo;
        }

        /// <summary>
        /// Passes both long values and the object, in the same order, to
        /// PackageCatalog.DeleteOrder.
        /// </summary>
        internal static void ForwardTradeCall(long first, long second, object value)
        {
            Packages.PackageCatalog.DeleteOrder(first, second, value);
        }

        internal static void SetTradeVisible(object trade, bool visible)
        {
            ((TradeInfo)trade).Visible = visible;
        }

        internal static void SetTradeNo(object trade, object tradeNo)
        {
            ((TradeInfo)trade).TradeNo = (string)tradeNo;
        }

        internal static void SetBuyerIdent(object trade, object buyerIdent)
        {
            ((TradeInfo)trade).BuyerIdent = (string)buyerIdent;
        }

        /// <summary>
        /// The money setters take double, so platform values that arrive as strings need
        /// ParseDouble before they reach these.
        /// </summary>
        internal static void SetGoodsMoney(object trade, double goodsMoney)
        {
            ((TradeInfo)trade).GoodsMoney = goodsMoney;
        }

        internal static void SetTradePostFee(object trade, double postFee)
        {
            ((TradeInfo)trade).PostFee = postFee;
        }

        internal static void SetPayFeePoint(object trade, double payFeePoint)
        {
            ((TradeInfo)trade).PayFeePoint = payFeePoint;
        }

        internal static void SetTotalCash(object trade, double totalCash)
        {
            ((TradeInfo)trade).TotalCash = totalCash;
        }

        internal static void SetPayFeeTotal(object trade, double payFeeTotal)
        {
            ((TradeInfo)trade).PayFeeTotal = payFeeTotal;
        }

        internal static void SetSellerRecvRefund(object trade, double sellerRecvRefund)
        {
            ((TradeInfo)trade).SellerRecvRefund = sellerRecvRefund;
        }

        internal static double GetSellerRecvRefund(object trade)
        {
            return ((TradeInfo)trade).SellerRecvRefund;
        }

        /// <summary>
        /// Passes the value to StatusResolver.ResolveStepTradeStatus and returns its result.
        /// </summary>
        internal static StepTradeStatus GetStepTradeStatus(object value)
        {
            return ObjectUtils.StatusResolver.ResolveStepTradeStatus(value);
        }

        /// <summary>
        /// StepStatus is stored as a byte, so only values 0 to 255 fit. A StepTradeStatus value
        /// needs an explicit cast before it reaches this setter.
        /// </summary>
        internal static void SetStepStatus(object trade, byte stepStatus)
        {
            ((TradeInfo)trade).StepStatus = stepStatus;
        }

        internal static void SetTradeState(object trade, object state)
        {
            ((TradeInfo)trade).State = (string)state;
        }

        internal static void SetTradeStateDesc(object trade, object stateDesc)
        {
            ((TradeInfo)trade).StateDesc = (string)stateDesc;
        }

        /// <summary>
        /// Passes the value to StatusResolver.ResolveTradeStatus and returns the TradeStatus it
        /// produces.
        /// </summary>
        internal static TradeStatus ConvertToTradeStatus(object value)
        {
            return ObjectUtils.StatusResolver.ResolveTradeStatus(value);
        }

        internal static void SetTradeStateInt(object trade, int stateInt)
        {
            ((TradeInfo)trade).StateInt = stateInt;
        }

        internal static void SetBuyerRemark(object trade, object buyerRemark)
        {
            ((TradeInfo)trade).BuyerRemark = (string)buyerRemark;
        }

        internal static void SetTradeReceiverName(object trade, object receiverName)
        {
            ((TradeInfo)trade).ReceiverName = (string)receiverName;
        }

        internal static void SetTransportType(object trade, object transportType)
        {
            ((TradeInfo)trade).TransportType = (string)transportType;
        }

        internal static void SetReceiverPhone(object trade, object receiverPhone)
        {
            ((TradeInfo)trade).ReceiverPhone = (string)receiverPhone;
        }

        internal static void SetReceiverMobile(object trade, object receiverMobile)
        {
            ((TradeInfo)trade).ReceiverMobile = (string)receiverMobile;
        }

        /// <summary>
        /// The time setters take DateTime, while the platform getters return the same times as
        /// strings, so ParseDateTime is used between them.
        /// </summary>
        internal static void SetCreateTime(object trade, DateTime createTime)
        {
            ((TradeInfo)trade).CreateTime = createTime;
        }

        internal static void SetPayTime(object trade, DateTime payTime)
        {
            ((TradeInfo)trade).PayTime = payTime;
        }

        internal static void SetEndTime(object trade, DateTime endTime)
        {
            ((TradeInfo)trade).EndTime = endTime;
        }

        internal static void SetConsignTime(object trade, DateTime consignTime)
        {
            ((TradeInfo)trade).ConsignTime = consignTime;
        }

        internal static void SetGoodsTitle(object trade, object goodsTitle)
        {
            ((TradeInfo)trade).GoodsTitle = (string)goodsTitle;
        }

        internal static void SetSellerRemark(object trade, object sellerRemark)
        {
            ((TradeInfo)trade).SellerRemark = (string)sellerRemark;
        }

        internal static void SetInvoiceTitle(object trade, object invoiceTitle)
        {
            ((TradeInfo)trade).InvoiceTitle = (string)invoiceTitle;
        }

        internal static void SetReceiverZip(object trade, object receiverZip)
        {
            ((TradeInfo)trade).ReceiverZip = (string)receiverZip;
        }

        internal static void SetReceiverState(object trade, object receiverState)
        {
            ((TradeInfo)trade).ReceiverState = (string)receiverState;
        }

        internal static void SetReceiverCity(object trade, object receiverCity)
        {
            ((TradeInfo)trade).ReceiverCity = (string)receiverCity;
        }

        internal static void SetReceiverDistrict(object trade, object receiverDistrict)
        {
            ((TradeInfo)trade).ReceiverDistrict = (string)receiverDistrict;
        }

        internal static void SetReceiverAddress(object trade, object receiverAddress)
        {
            ((TradeInfo)trade).ReceiverAddress = (string)receiverAddress;
        }

        internal static void SetTradeType(object trade, object type)
        {
            ((TradeInfo)trade).Type = (string)type;
        }

        /// <summary>
        /// Passes the value to StatusResolver.MapStatusCodeText and returns its result untyped.
        /// </summary>
        internal static object ResolveTradeCategory(object value)
        {
            return ObjectUtils.StatusResolver.MapStatusCodeText(value);
        }

        internal static void SetTradeTypeDesc(object trade, object typeDesc)
        {
            ((TradeInfo)trade).TypeDesc = (string)typeDesc;
        }

        internal static void SetCodFee(object trade, double codFee)
        {
            ((TradeInfo)trade).CodFee = codFee;
        }

        internal static void SetLastUpdateTime(object trade, DateTime lastUpdateTime)
        {
            ((TradeInfo)trade).LastUpdateTime = lastUpdateTime;
        }

        internal static void SetCodStatus(object trade, object codStatus)
        {
            ((TradeInfo)trade).CodStatus = (string)codStatus;
        }

        #endregion

        #region 平台订单

        /// <summary>
        /// Tid is a long, unlike the local trade number, which is a string, so a conversion is
        /// needed to compare or store it as TradeNo.
        /// </summary>
        internal static long GetTradeTid(object trade)
        {
            return ((TopTrade)trade).Tid;
        }

        internal static string GetBuyerNick(object trade)
        {
            return ((TopTrade)trade).BuyerNick;
        }

        /// <summary>
        /// Platform money fields come back as strings, and null is possible when the field was not
        /// returned.
        /// </summary>
        internal static string GetTotalFee(object trade)
        {
            return ((TopTrade)trade).TotalFee;
        }

        internal static string GetPostFee(object trade)
        {
            return ((TopTrade)trade).PostFee;
        }

        /// <summary>
        /// The two point fees are long values, unlike the other money fields, which are strings.
        /// </summary>
        internal static long GetRealPointFee(object trade)
        {
            return ((TopTrade)trade).RealPointFee;
        }

        internal static long GetPointFee(object trade)
        {
            return ((TopTrade)trade).PointFee;
        }

        internal static string GetPayment(object trade)
        {
            return ((TopTrade)trade).Payment;
        }

        internal static string GetTradeType(object trade)
        {
            return ((TopTrade)trade).Type;
        }

        internal static string GetStepPaidFee(object trade)
        {
            return ((TopTrade)trade).StepPaidFee;
        }

        internal static string GetTradeStatus(object trade)
        {
            return ((TopTrade)trade).Status;
        }

        internal static string GetBuyerMessage(object trade)
        {
            return ((TopTrade)trade).BuyerMessage;
        }

        internal static string GetBuyerMemo(object trade)
        {
            return ((TopTrade)trade).BuyerMemo;
        }

        internal static string GetReceiverName(object trade)
        {
            return ((TopTrade)trade).ReceiverName;
        }

        internal static string GetShippingType(object trade)
        {
            return ((TopTrade)trade).ShippingType;
        }

        internal static string GetReceiverPhone(object trade)
        {
            return ((TopTrade)trade).ReceiverPhone;
        }

        internal static string GetReceiverMobile(object trade)
        {
            return ((TopTrade)trade).ReceiverMobile;
        }

        /// <summary>
        /// Created, PayTime, EndTime, ConsignTime and Modified are all strings and need
        /// ParseDateTime; an unset value that comes back null makes that parse throw.
        /// </summary>
        internal static string GetCreated(object trade)
        {
            return ((TopTrade)trade).Created;
        }

        internal static string GetPayTime(object trade)
        {
            return ((TopTrade)trade).PayTime;
        }

        internal static string GetEndTime(object trade)
        {
            return ((TopTrade)trade).EndTime;
        }

        internal static string GetConsignTime(object trade)
        {
            return ((TopTrade)trade).ConsignTime;
        }

        internal static string GetGoodsTitle(object trade)
        {
            return ((TopTrade)trade).Title;
        }

        internal static string GetSellerMemo(object trade)
        {
            return ((TopTrade)trade).SellerMemo;
        }

        internal static string GetInvoiceName(object trade)
        {
            return ((TopTrade)trade).InvoiceName;
        }

        internal static string GetReceiverZip(object trade)
        {
            return ((TopTrade)trade).ReceiverZip;
        }

        internal static string GetReceiverState(object trade)
        {
            return ((TopTrade)trade).ReceiverState;
        }

        internal static string GetReceiverCity(object trade)
        {
            return ((TopTrade)trade).ReceiverCity;
        }

        internal static string GetReceiverDistrict(object trade)
        {
            return ((TopTrade)trade).ReceiverDistrict;
        }

        internal static string GetReceiverAddress(object trade)
        {
            return ((TopTrade)trade).ReceiverAddress;
        }

        internal static string GetCodFee(object trade)
        {
            return ((TopTrade)trade).CodFee;
        }

        internal static string GetModified(object trade)
        {
            return ((TopTrade)trade).Modified;
        }

        internal static string GetCodStatus(object trade)
        {
            return ((TopTrade)trade).CodStatus;
        }

        /// <summary>
        /// The area id is read as a string, and no TradeInfo setter in this class takes it.
        /// </summary>
        internal static string GetAreaId(object trade)
        {
            return ((TopTrade)trade).AreaId;
        }

        #endregion
    }
}
