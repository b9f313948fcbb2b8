/*
 * Static pass-through helpers that each take untyped object arguments, cast them to one concrete
 * type, and do a single member access or library call. Most pair a read of a property on
 * Top.Api.Domain.Trade with a write of the matching property on Zenmetra.Models.TradeInfo, so a
 * caller can copy an order field by field. Other helpers wrap string operations, API result
 * fields, region selection, DataTable row enumeration and delivery company lookups. No fields are
 * kept, so no state is shared between calls. Only the enumerator helpers depend on call order:
 * get, then advance, then read current, then dispose.
 */
using System;
using Zenmetra.Helper;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Top.Api.Util;

namespace App.Orders
{
    internal partial class TradeFieldAccessors: ZenmetraViewModel
    {
        /// <summary>
        /// Casts c to Top.Api.Domain.Trade and returns BuyerMemo boxed as object. A c of another
        /// type throws InvalidCastException, and a null c throws NullReferenceException. Each
        /// ReadTrade helper below follows this pattern for one property.
        /// </summary>
        internal static object ReadTradeBuyerMemo(object c)
        {
            return ((Top.Api.Domain.Trade)c).BuyerMemo;
        }

        /// <summary>
        /// string.Concat treats null parts as empty, so ("a", null, "c") yields "ac". A non-string
        /// argument throws InvalidCastException at the cast.
        /// </summary>
        internal static object ConcatStrings(object c, object d, object e)
        {
            return string.Concat((string)c, (string)d, (string)e);
        }

        /// <summary>
        /// Forwards c, the length d and the flag e unchanged to
        /// StringOperations.TextHelpers.TruncateText and returns its result untyped.
        /// </summary>
        internal static object ConvertValue(object c, int d, bool e)
        {
            return StringOperations.TextHelpers.TruncateText(c, d, e);
        }

        /// <summary>
        /// Uses string.Replace with ordinal matching. A null d throws ArgumentNullException and an
        /// empty d throws ArgumentException. A null e removes every occurrence of d: ("a-b", "-",
        /// null) gives "ab".
        /// </summary>
        internal static object ReplaceText(object c, object d, object e)
        {
            return ((string)c).Replace((string)d, (string)e);
        }

        /// <summary>
        /// Casts c to TradeInfo and d to string before assigning. A null d is stored as null, and a
        /// d that is not a string throws InvalidCastException. Each WriteInfo helper taking an
        /// object value works this way.
        /// </summary>
        internal static void WriteInfoBuyerRemark(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).BuyerRemark = (string)d;
        }

        internal static object ReadTradeReceiverName(object c)
        {
            return ((Top.Api.Domain.Trade)c).ReceiverName;
        }

        internal static void WriteInfoReceiverName(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).ReceiverName = (string)d;
        }

        internal static object ReadTradeShippingType(object c)
        {
            return ((Top.Api.Domain.Trade)c).ShippingType;
        }

        internal static void WriteInfoTransportType(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).TransportType = (string)d;
        }

        internal static object ReadTradeReceiverPhone(object c)
        {
            return ((Top.Api.Domain.Trade)c).ReceiverPhone;
        }

        internal static void WriteInfoReceiverPhone(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).ReceiverPhone = (string)d;
        }

        internal static object ReadTradeReceiverMobile(object c)
        {
            return ((Top.Api.Domain.Trade)c).ReceiverMobile;
        }

        internal static void WriteInfoReceiverMobile(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).ReceiverMobile = (string)d;
        }

        /// <summary>
        /// Returns Created untyped. WriteInfoCreateTime needs a DateTime, so text values have to go
        /// through ParseDateTime first.
        /// </summary>
        internal static object ReadTradeCreated(object c)
        {
            return ((Top.Api.Domain.Trade)c).Created;
        }

        /// <summary>
        /// DateTime.Parse reads c using the current culture. A null c throws ArgumentNullException,
        /// and text it cannot read throws FormatException.
        /// </summary>
        internal static System.DateTime ParseDateTime(object c)
        {
            return System.DateTime.Parse((string)c);
        }

        internal static void WriteInfoCreateTime(object c, System.DateTime d)
        {
            ((Zenmetra.Models.TradeInfo)c).CreateTime = d;
        }

        /// <summary>
        /// Returns PayTime untyped. WriteInfoPayTime takes a DateTime, so the caller converts the
        /// value first, as ParseDateTime does for strings.
        /// </summary>
        internal static object ReadTradePayTime(object c)
        {
            return ((Top.Api.Domain.Trade)c).PayTime;
        }

        internal static void WriteInfoPayTime(object c, System.DateTime d)
        {
            ((Zenmetra.Models.TradeInfo)c).PayTime = d;
        }

        internal static object ReadTradeTitle(object c)
        {
            return ((Top.Api.Domain.Trade)c).Title;
        }

        internal static void WriteInfoGoodsTitle(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).GoodsTitle = (string)d;
        }

        internal static object ReadTradeSellerMemo(object c)
        {
            return ((Top.Api.Domain.Trade)c).SellerMemo;
        }

        internal static void WriteInfoSellerRemark(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).SellerRemark = (string)d;
        }

        internal static object ReadTradeInvoiceName(object c)
        {
            return ((Top.Api.Domain.Trade)c).InvoiceName;
        }

        internal static void WriteInfoInvoiceTitle(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).InvoiceTitle = (string)d;
        }

        internal static object ReadTradeReceiverZip(object c)
        {
            return ((Top.Api.Domain.Trade)c).ReceiverZip;
        }

        internal static void WriteInfoReceiverZip(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).ReceiverZip = (string)d;
        }

        internal static object ReadTradeReceiverState(object c)
        {
            return ((Top.Api.Domain.Trade)c).ReceiverState;
        }

        internal static void WriteInfoReceiverState(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).ReceiverState = (string)d;
        }

        internal static object ReadTradeReceiverCity(object c)
        {
            return ((Top.Api.Domain.Trade)c).ReceiverCity;
        }

        internal static void WriteInfoReceiverCity(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).ReceiverCity = (string)d;
        }

        internal static object ReadTradeReceiverDistrict(object c)
        {
            return ((Top.Api.Domain.Trade)c).ReceiverDistrict;
        }

        internal static void WriteInfoReceiverDistrict(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).ReceiverDistrict = (string)d;
        }

        internal static object ReadTradeReceiverAddress(object c)
        {
            return ((Top.Api.Domain.Trade)c).ReceiverAddress;
        }

        internal static void WriteInfoReceiverAddress(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).ReceiverAddress = (string)d;
        }

        /// <summary>
        /// Returns Type untyped. It is stored through WriteInfoType, and ConvertTypeDesc can also
        /// take it to produce TypeDesc.
        /// </summary>
        internal static object ReadTradeType(object c)
        {
            return ((Top.Api.Domain.Trade)c).Type;
        }

        internal static void WriteInfoType(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).Type = (string)d;
        }

        /// <summary>
        /// Forwards c to ObjectUtils.StatusResolver.MapStatusCodeText. WriteInfoTypeDesc casts its
        /// value to string, so storing this result needs it to be a string or null.
        /// </summary>
        internal static object ConvertTypeDesc(object c)
        {
            return ObjectUtils.StatusResolver.MapStatusCodeText(c);
        }

        internal static void WriteInfoTypeDesc(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).TypeDesc = (string)d;
        }

        /// <summary>
        /// Returns CodFee untyped. WriteInfoCodFee accepts only a double, so the caller converts
        /// the value between the two calls.
        /// </summary>
        internal static object ReadTradeCodFee(object c)
        {
            return ((Top.Api.Domain.Trade)c).CodFee;
        }

        internal static void WriteInfoCodFee(object c, double d)
        {
            ((Zenmetra.Models.TradeInfo)c).CodFee = d;
        }

        /// <summary>
        /// Returns Modified untyped. The DateTime setter WriteInfoLastUpdateTime needs it converted
        /// first.
        /// </summary>
        internal static object ReadTradeModified(object c)
        {
            return ((Top.Api.Domain.Trade)c).Modified;
        }

        internal static void WriteInfoLastUpdateTime(object c, System.DateTime d)
        {
            ((Zenmetra.Models.TradeInfo)c).LastUpdateTime = d;
        }

        internal static object ReadTradeCodStatus(object c)
        {
            return ((Top.Api.Domain.Trade)c).CodStatus;
        }

        internal static void WriteInfoCodStatus(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).CodStatus = (string)d;
        }

        /// <summary>
        /// Returns AreaId untyped. ComputeRegionId takes object arguments, so it can receive the
        /// value unconverted.
        /// </summary>
        internal static object ReadTradeAreaId(object c)
        {
            return ((Top.Api.Domain.Trade)c).AreaId;
        }

        /// <summary>
        /// Forwards its three arguments to RegionLookup.RegionResolver.ResolveRegionId and returns
        /// the resulting long. WriteInfoRegionId takes that long without conversion.
        /// </summary>
        internal static long ComputeRegionId(object c, object d, object e)
        {
            return RegionLookup.RegionResolver.ResolveRegionId(c, d, e);
        }

        internal static void WriteInfoRegionId(object c, long d)
        {
            ((Zenmetra.Models.TradeInfo)c).RegionId = d;
        }

        /// <summary>
        /// RefundStatus is read and written as int, so a value taken from ReadInfoRefundStatus can
        /// go straight back into WriteInfoRefundStatus.
        /// </summary>
        internal static int ReadInfoRefundStatus(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).RefundStatus;
        }

        internal static void WriteInfoRefundStatus(object c, int d)
        {
            ((Zenmetra.Models.TradeInfo)c).RefundStatus = d;
        }

        /// <summary>
        /// Passes c, d, e and g in the same order to Packages.PackageCatalog.SaveOrder and returns
        /// nothing.
        /// </summary>
        internal static void PublishEvent(long c, long d, object e, object g)
        {
            Packages.PackageCatalog.SaveOrder(c, d, e, g);
        }

        /// <summary>
        /// A null c passes the string cast and then throws NullReferenceException on Length.
        /// </summary>
        internal static int MeasureText(object c)
        {
            return ((string)c).Length;
        }

        /// <summary>
        /// Returns e characters starting at index d: ("abcdef", 2, 3) gives "cde". Substring throws
        /// ArgumentOutOfRangeException if d or e is negative or d + e exceeds the length.
        /// </summary>
        internal static object SubstringText(object c, int d, int e)
        {
            return ((string)c).Substring(d, e);
        }

        internal static void WriteInfoGoodsAmount(object c, int d)
        {
            ((Zenmetra.Models.TradeInfo)c).GoodsAmount = d;
        }

        internal static object ReadInfoGoodsTitle(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).GoodsTitle;
        }

        internal static object ReadInfoSellerRemark(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).SellerRemark;
        }

        /// <summary>
        /// IndexOf(string) compares with the current culture and returns -1 when d is absent:
        /// ("a-b-c", "-") gives 1. A null d throws ArgumentNullException.
        /// </summary>
        internal static int FindTextIndex(object c, object d)
        {
            return ((string)c).IndexOf((string)d);
        }

        /// <summary>
        /// Same comparison, but searching from the end: ("a-b-c", "-") gives 3. It returns -1 when
        /// d is absent.
        /// </summary>
        internal static int FindLastTextIndex(object c, object d)
        {
            return ((string)c).LastIndexOf((string)d);
        }

        internal static void WriteInfoOrderTaker(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).OrderTaker = (string)d;
        }

        internal static object ReadInfoOrderTaker(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).OrderTaker;
        }

        /// <summary>
        /// Casts c to ApiResult&lt;string&gt; and returns its result flag. ReadApiCode and
        /// ReadApiMessage read the code and msg fields of the same object.
        /// </summary>
        internal static bool ReadApiSuccess(object c)
        {
            return ((Zenmetra.Common.Models.ApiResult<string>)c).result;
        }

        internal static int ReadApiCode(object c)
        {
            return ((Zenmetra.Common.Models.ApiResult<string>)c).code;
        }

        internal static object ReadApiMessage(object c)
        {
            return ((Zenmetra.Common.Models.ApiResult<string>)c).msg;
        }

        /// <summary>
        /// Only placeholders {0} and {1} can be filled: d fills {0} and e fills {1}. A {2} in c
        /// throws FormatException, and a null c throws ArgumentNullException.
        /// </summary>
        internal static object FormatText(object c, object d, object e)
        {
            return string.Format((string)c, d, e);
        }

        /// <summary>
        /// Returns true for null, an empty string, or text made only of white space, such as "  ".
        /// </summary>
        internal static bool IsBlankText(object c)
        {
            return string.IsNullOrWhiteSpace((string)c);
        }

        /// <summary>
        /// Casts c to LogisticsOrders and returns Sid. ReadLogisticsCompanyName reads CompanyName
        /// from the same type.
        /// </summary>
        internal static object ReadLogisticsSid(object c)
        {
            return ((Zenmetra.Models.LogisticsOrders)c).Sid;
        }

        internal static object ReadLogisticsCompanyName(object c)
        {
            return ((Zenmetra.Models.LogisticsOrders)c).CompanyName;
        }

        /// <summary>
        /// Returns the flag as long, while TradeInfo.SellerFlag is an int. Callers narrow the value
        /// before WriteInfoSellerFlag.
        /// </summary>
        internal static long ReadTradeSellerFlag(object c)
        {
            return ((Top.Api.Domain.Trade)c).SellerFlag;
        }

        /// <summary>
        /// Returns DiscountFee untyped. WriteInfoDiscountFee needs it converted to double.
        /// </summary>
        internal static object ReadTradeDiscountFee(object c)
        {
            return ((Top.Api.Domain.Trade)c).DiscountFee;
        }

        internal static void WriteInfoDiscountFee(object c, double d)
        {
            ((Zenmetra.Models.TradeInfo)c).DiscountFee = d;
        }

        /// <summary>
        /// DlyBillStatus, ShipBillStatus and ShipStatus below each have an int getter and setter
        /// with matching types.
        /// </summary>
        internal static int ReadInfoDlyBillStatus(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).DlyBillStatus;
        }

        internal static void WriteInfoDlyBillStatus(object c, int d)
        {
            ((Zenmetra.Models.TradeInfo)c).DlyBillStatus = d;
        }

        internal static int ReadInfoShipBillStatus(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ShipBillStatus;
        }

        internal static void WriteInfoShipBillStatus(object c, int d)
        {
            ((Zenmetra.Models.TradeInfo)c).ShipBillStatus = d;
        }

        internal static int ReadInfoShipStatus(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ShipStatus;
        }

        internal static void WriteInfoShipStatus(object c, int d)
        {
            ((Zenmetra.Models.TradeInfo)c).ShipStatus = d;
        }

        internal static int ReadInfoSellerFlag(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).SellerFlag;
        }

        internal static void WriteInfoSellerFlag(object c, int d)
        {
            ((Zenmetra.Models.TradeInfo)c).SellerFlag = d;
        }

        /// <summary>
        /// DlyCorp and DlyBillNo take string values. Their getters, further down, return them
        /// untyped.
        /// </summary>
        internal static void WriteInfoDlyCorp(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).DlyCorp = (string)d;
        }

        internal static void WriteInfoDlyBillNo(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).DlyBillNo = (string)d;
        }

        /// <summary>
        /// Window.Close is a WPF call and must run on the thread that owns the window. From another
        /// thread it throws InvalidOperationException.
        /// </summary>
        internal static void CloseWindow(object c)
        {
            ((System.Windows.Window)c).Close();
        }

        internal static object ReadInfoReceiverState(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverState;
        }

        /// <summary>
        /// Casts c to RegionBindingViewModel and passes d as a string to SelectState.
        /// SelectRegionCity and SelectRegionDistrict do the same with SelectCity and
        /// SelectDistrict.
        /// </summary>
        internal static void SelectRegionState(object c, object d)
        {
            ((Zenmetra.ViewModels.RegionBindingViewModel)c).SelectState((string)d);
        }

        internal static object ReadInfoReceiverCity(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverCity;
        }

        internal static void SelectRegionCity(object c, object d)
        {
            ((Zenmetra.ViewModels.RegionBindingViewModel)c).SelectCity((string)d);
        }

        internal static object ReadInfoReceiverDistrict(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverDistrict;
        }

        internal static void SelectRegionDistrict(object c, object d)
        {
            ((Zenmetra.ViewModels.RegionBindingViewModel)c).SelectDistrict((string)d);
        }

        /// <summary>
        /// Casts c to UserDlyForms and calls GetList with the flag d. The list comes back untyped
        /// for the caller to cast.
        /// </summary>
        internal static object LoadDeliveryForms(object c, bool d)
        {
            return ((Zenmetra.BLL.UserDlyForms)c).GetList(d);
        }

        /// <summary>
        /// Returns the table's DataRowCollection untyped. CountDataItems and GetDataEnumerator
        /// accept it because DataRowCollection derives from InternalDataCollectionBase.
        /// </summary>
        internal static object ReadTableRows(object c)
        {
            return ((System.Data.DataTable)c).Rows;
        }

        /// <summary>
        /// Reads Count through the InternalDataCollectionBase base type, so any collection deriving
        /// from it works, not only row collections.
        /// </summary>
        internal static int CountDataItems(object c)
        {
            return ((System.Data.InternalDataCollectionBase)c).Count;
        }

        /// <summary>
        /// Empties a Collection&lt;CodeNameListItem&gt; in place. Bound views that observe the
        /// collection see the removal.
        /// </summary>
        internal static void ClearCodeNameItems(object c)
        {
            ((System.Collections.ObjectModel.Collection<Zenmetra.Helper.CodeNameListItem>)c).Clear();
        }

        /// <summary>
        /// Starts a walk over the collection. Call AdvanceEnumerator before the first
        /// ReadEnumeratorCurrent and stop when it returns false.
        /// </summary>
        internal static object GetDataEnumerator(object c)
        {
            return ((System.Data.InternalDataCollectionBase)c).GetEnumerator();
        }

        /// <summary>
        /// Current is only meaningful after AdvanceEnumerator has returned true.
        /// </summary>
        internal static object ReadEnumeratorCurrent(object c)
        {
            return ((System.Collections.IEnumerator)c).Current;
        }

        /// <summary>
        /// Indexes the row by column ordinal: 0 is the first column. An index outside the columns
        /// throws IndexOutOfRangeException, and an empty cell comes back as DBNull.Value, not null.
        /// </summary>
        internal static object ReadRowValue(object c, int d)
        {
            return ((System.Data.DataRow)c)[d];
        }

        /// <summary>
        /// Returns false once the rows are exhausted. For a row collection, changing it during the
        /// walk can make MoveNext throw InvalidOperationException.
        /// </summary>
        internal static bool AdvanceEnumerator(object c)
        {
            return ((System.Collections.IEnumerator)c).MoveNext();
        }

        /// <summary>
        /// Throws InvalidCastException if c does not implement IDisposable, so it should only
        /// receive disposable values.
        /// </summary>
        internal static void DisposeObject(object c)
        {
            ((System.IDisposable)c).Dispose();
        }

        /// <summary>
        /// Counts a List&lt;DlyCorpInfo&gt;. Indexes run from 0 to the count minus one.
        /// </summary>
        internal static int CountDlyCorps(object c)
        {
            return ((System.Collections.Generic.List<Zenmetra.Models.DlyCorpInfo>)c).Count;
        }

        /// <summary>
        /// Returns the company's numeric CorpId. ReadDlyCorpName reads the display Name from the
        /// same type.
        /// </summary>
        internal static int ReadDlyCorpId(object c)
        {
            return ((Zenmetra.Models.DlyCorpInfo)c).CorpId;
        }

        internal static object ReadDlyCorpName(object c)
        {
            return ((Zenmetra.Models.DlyCorpInfo)c).Name;
        }

        /// <summary>
        /// Each ReadInfo helper casts c to TradeInfo and returns one property untyped, the reverse
        /// of the matching WriteInfo helper.
        /// </summary>
        internal static object ReadInfoReceiverName(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverName;
        }

        internal static object ReadInfoReceiverMobile(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverMobile;
        }

        internal static object ReadInfoReceiverPhone(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverPhone;
        }

        internal static object ReadInfoReceiverAddress(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverAddress;
        }

        internal static object ReadInfoReceiverZip(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).ReceiverZip;
        }

        /// <summary>
        /// PrintNo is read and written as a string through this getter and WriteInfoPrintNo.
        /// </summary>
        internal static object ReadInfoPrintNo(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).PrintNo;
        }

        internal static void WriteInfoPrintNo(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).PrintNo = (string)d;
        }

        /// <summary>
        /// DlyForm has the same string getter and setter pair as PrintNo.
        /// </summary>
        internal static object ReadInfoDlyForm(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).DlyForm;
        }

        internal static void WriteInfoDlyForm(object c, object d)
        {
            ((Zenmetra.Models.TradeInfo)c).DlyForm = (string)d;
        }

        internal static object ReadInfoDlyBillNo(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).DlyBillNo;
        }

        internal static object ReadInfoDlyCorp(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).DlyCorp;
        }

        internal static object ReadInfoInvoiceTitle(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).InvoiceTitle;
        }

        /// <summary>
        /// InvoiceContent is only read here. No setter for it appears among these helpers.
        /// </summary>
        internal static object ReadInfoInvoiceContent(object c)
        {
            return ((Zenmetra.Models.TradeInfo)c).InvoiceContent;
        }
    }
}
