/*
 * Static accessors that each cast an untyped object argument to one concrete type and read or
 * write one of its members, or pass the call on to a library or business-layer method. Values are
 * read from Top API Trade, Order and PromotionDetail objects, from TradeAttrModel,
 * UserDlyFormsInfo, LogisticsOrders, LoginInfo and ApiResult<string>. They are written into
 * TradeInfo, TradeAttrInfo and OrderInfo. The class keeps no state here, so the methods can be
 * called in any order. A caller copies a field by pairing a getter with the setter for the target
 * member.
 */
using System;
using System.Text.RegularExpressions;
using Zenmetra.Models;

namespace TaobaoTradeSync
{
    internal partial class DeliveryFormFilter : BindingBase.ShopSyncBase
    {
        /// <summary>
        /// The cast throws InvalidCastException when the argument is not a Top API Trade, and a
        /// null argument gives a NullReferenceException. The same holds for every trade, order and
        /// info accessor in this class.
        /// </summary>
        internal static object GetSellerMemo(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).SellerMemo;
        }

        /// <summary>
        /// A null value casts to a null string without error, but a non-string value throws
        /// InvalidCastException. This holds for each string setter in this class.
        /// </summary>
        internal static void SetSellerRemark(object info, object value)
        {
            ((TradeInfo)info).SellerRemark = (string)value;
        }

        /// <summary>
        /// The trade's InvoiceName pairs with SetInvoiceTitle below, which stores it under a
        /// different member name on TradeInfo.
        /// </summary>
        internal static object GetInvoiceName(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).InvoiceName;
        }

        internal static void SetInvoiceTitle(object info, object value)
        {
            ((TradeInfo)info).InvoiceTitle = (string)value;
        }

        /// <summary>
        /// Each receiver getter, from ReceiverZip through ReceiverAddress, returns the raw field as
        /// object. Each has a setter of the same name that writes it into TradeInfo.
        /// </summary>
        internal static object GetReceiverZip(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).ReceiverZip;
        }

        internal static void SetReceiverZip(object info, object value)
        {
            ((TradeInfo)info).ReceiverZip = (string)value;
        }

        internal static object GetReceiverState(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).ReceiverState;
        }

        internal static void SetReceiverState(object info, object value)
        {
            ((TradeInfo)info).ReceiverState = (string)value;
        }

        internal static object GetReceiverCity(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).ReceiverCity;
        }

        internal static void SetReceiverCity(object info, object value)
        {
            ((TradeInfo)info).ReceiverCity = (string)value;
        }

        internal static object GetReceiverDistrict(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).ReceiverDistrict;
        }

        internal static void SetReceiverDistrict(object info, object value)
        {
            ((TradeInfo)info).ReceiverDistrict = (string)value;
        }

        internal static object GetReceiverAddress(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).ReceiverAddress;
        }

        internal static void SetReceiverAddress(object info, object value)
        {
            ((TradeInfo)info).ReceiverAddress = (string)value;
        }

        /// <summary>
        /// Stores the string as given in TradeInfo.Type, with no mapping.
        /// </summary>
        internal static void SetType2(object info, object value)
        {
            ((TradeInfo)info).Type = (string)value;
        }

        /// <summary>
        /// Takes the value itself, not a trade, and returns whatever MapStatusCodeText produces for
        /// it. Being static with one parameter, it overloads the instance object.GetType() rather
        /// than replacing it.
        /// </summary>
        internal static object GetType(object type)
        {
            return ObjectUtils.StatusResolver.MapStatusCodeText(type);
        }

        internal static void SetTypeDesc(object info, object value)
        {
            ((TradeInfo)info).TypeDesc = (string)value;
        }

        /// <summary>
        /// CodFee comes back as object, but SetCodFee takes a double, so the caller converts
        /// between the two.
        /// </summary>
        internal static object GetCodFee(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).CodFee;
        }

        internal static void SetCodFee(object info, double value)
        {
            ((TradeInfo)info).CodFee = value;
        }

        /// <summary>
        /// LastUpdateTime is copied as given, including its DateTime Kind.
        /// </summary>
        internal static void SetLastUpdateTime(object info, DateTime value)
        {
            ((TradeInfo)info).LastUpdateTime = value;
        }

        internal static object GetCodStatus(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).CodStatus;
        }

        internal static void SetCodStatus(object info, object value)
        {
            ((TradeInfo)info).CodStatus = (string)value;
        }

        /// <summary>
        /// AreaId is returned as object; ParseInt64 below can turn its string form into a long.
        /// </summary>
        internal static object GetAreaId(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).AreaId;
        }

        /// <summary>
        /// Uses long.Parse with the current culture and default integer style. For example, "12345"
        /// gives 12345 and " 42 " gives 42, because surrounding white space is allowed. Null throws
        /// ArgumentNullException, text that is not a number throws FormatException, and a value
        /// beyond the long range throws OverflowException.
        /// </summary>
        internal static long ParseInt64(object text)
        {
            return long.Parse((string)text);
        }

        /// <summary>
        /// Passes the three parts unchanged to RegionResolver.ResolveRegionId, and its long result
        /// has the type SetRegionId takes.
        /// </summary>
        internal static long ResolveRegionId(object state, object city, object district)
        {
            return RegionLookup.RegionResolver.ResolveRegionId(state, city, district);
        }

        internal static void SetRegionId(object info, long value)
        {
            ((TradeInfo)info).RegionId = value;
        }

        /// <summary>
        /// Oid, NumIid and Num come back as long, while RefundStatus, Title and DiscountFee come
        /// back as object.
        /// </summary>
        internal static long GetOrderOid(object order)
        {
            return ((Top.Api.Domain.Order)order).Oid;
        }

        internal static object GetOrderRefundStatus(object order)
        {
            return ((Top.Api.Domain.Order)order).RefundStatus;
        }

        /// <summary>
        /// TradeInfo.RefundStatus is read and written as an int, unlike the order's RefundStatus,
        /// which this class returns as object.
        /// </summary>
        internal static int GetTradeInfoRefundStatus(object info)
        {
            return ((TradeInfo)info).RefundStatus;
        }

        internal static void SetTradeInfoRefundStatus(object info, int value)
        {
            ((TradeInfo)info).RefundStatus = value;
        }

        /// <summary>
        /// Passes all four arguments, in the same order, to PackageCatalog.SaveOrder and returns
        /// nothing, so any result or failure belongs to SaveOrder.
        /// </summary>
        internal static void ApplyOrderAttributes(long first, long second, object third, object fourth)
        {
            Packages.PackageCatalog.SaveOrder(first, second, third, fourth);
        }

        internal static long GetOrderNumIid(object order)
        {
            return ((Top.Api.Domain.Order)order).NumIid;
        }

        internal static object GetOrderTitle(object order)
        {
            return ((Top.Api.Domain.Order)order).Title;
        }

        internal static long GetOrderNum(object order)
        {
            return ((Top.Api.Domain.Order)order).Num;
        }

        internal static object GetOrderDiscountFee(object order)
        {
            return ((Top.Api.Domain.Order)order).DiscountFee;
        }

        /// <summary>
        /// The trade's AdjustFee, the order's DiscountFee and the trade's DiscountFee
        /// (GetTradeDiscountFee) are all returned as object.
        /// </summary>
        internal static object GetTradeAdjustFee(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).AdjustFee;
        }

        /// <summary>
        /// GoodsAmount is an int and DiscountFee a double, so fee values read as object must be
        /// converted before these setters take them.
        /// </summary>
        internal static void SetGoodsAmount(object info, int value)
        {
            ((TradeInfo)info).GoodsAmount = value;
        }

        internal static void SetDiscountFee(object info, double value)
        {
            ((TradeInfo)info).DiscountFee = value;
        }

        internal static object GetGoodsTitle(object info)
        {
            return ((TradeInfo)info).GoodsTitle;
        }

        internal static object GetSellerRemark(object info)
        {
            return ((TradeInfo)info).SellerRemark;
        }

        /// <summary>
        /// Uses the culture-sensitive string.IndexOf. It returns -1 when value is absent and 0 when
        /// value is empty. For example, "abcabc" with "bc" gives 1.
        /// </summary>
        internal static int IndexOfText(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        /// <summary>
        /// Finds the last occurrence instead, so "abcabc" with "bc" gives 4 here, against 1 from
        /// IndexOfText.
        /// </summary>
        internal static int LastIndexOfText(object text, object value)
        {
            return ((string)text).LastIndexOf((string)value);
        }

        internal static void SetOrderTaker(object info, object value)
        {
            ((TradeInfo)info).OrderTaker = (string)value;
        }

        /// <summary>
        /// Reads back the same OrderTaker member that SetOrderTaker writes.
        /// </summary>
        internal static object GetOrderTaker(object info)
        {
            return ((TradeInfo)info).OrderTaker;
        }

        /// <summary>
        /// Reads Token from a LoginInfo view model; any other argument type fails the cast.
        /// </summary>
        internal static object GetLoginToken(object login)
        {
            return ((Zenmetra.ViewModels.LoginInfo)login).Token;
        }

        /// <summary>
        /// These three readers cast to exactly ApiResult&lt;string&gt;, so an ApiResult with a
        /// different type argument throws InvalidCastException. The result flag, code and msg are
        /// read separately.
        /// </summary>
        internal static bool GetResultSucceeded(object result)
        {
            return ((Zenmetra.Common.Models.ApiResult<string>)result).result;
        }

        internal static int GetApiResultCode(object result)
        {
            return ((Zenmetra.Common.Models.ApiResult<string>)result).code;
        }

        internal static object GetApiResultMessage(object result)
        {
            return ((Zenmetra.Common.Models.ApiResult<string>)result).msg;
        }

        /// <summary>
        /// Sid and CompanyName are read from a LogisticsOrders object and returned as object.
        /// </summary>
        internal static object GetLogisticsSid(object logistics)
        {
            return ((LogisticsOrders)logistics).Sid;
        }

        internal static object GetLogisticsCompanyName(object logistics)
        {
            return ((LogisticsOrders)logistics).CompanyName;
        }

        /// <summary>
        /// The Top trade's SellerFlag is a long, while SetTradeSellerFlag and
        /// GetTradeInfoSellerFlag on TradeInfo use int, so the caller converts between them.
        /// </summary>
        internal static long GetTradeSellerFlag(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).SellerFlag;
        }

        internal static object GetTradePromotion(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).Promotion;
        }

        internal static void SetComboInfo(object info, object value)
        {
            ((TradeInfo)info).ComboInfo = (string)value;
        }

        /// <summary>
        /// StateInt is read as an int, while GetTradeState further down returns the State member as
        /// object.
        /// </summary>
        internal static int GetStateInt(object info)
        {
            return ((TradeInfo)info).StateInt;
        }

        /// <summary>
        /// Each attribute getter below reads from a TradeAttrModel, and each SetAttrInfo setter
        /// writes the member of the same name into a TradeAttrInfo. A field is therefore copied by
        /// calling GetAttrX and then SetAttrInfoX.
        /// </summary>
        internal static object GetTradeAttr(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).TradeAttr;
        }

        internal static bool GetAttrThreePlTiming(object attr)
        {
            return ((TradeAttrModel)attr).ThreePlTiming;
        }

        /// <summary>
        /// TradeNo on the attribute info is a long and is read back by GetAttrInfoTradeNo, so it is
        /// the key used with TradeAttrExists.
        /// </summary>
        internal static void SetAttrInfoTradeNo(object attrInfo, long value)
        {
            ((TradeAttrInfo)attrInfo).TradeNo = value;
        }

        /// <summary>
        /// CutoffMinutes passes through as a long on both sides.
        /// </summary>
        internal static long GetAttrCutoffMinutes(object attr)
        {
            return ((TradeAttrModel)attr).CutoffMinutes;
        }

        internal static void SetAttrInfoCutoffMinutes(object attrInfo, long value)
        {
            ((TradeAttrInfo)attrInfo).CutoffMinutes = value;
        }

        internal static void SetAttrInfoThreePlTiming(object attrInfo, bool value)
        {
            ((TradeAttrInfo)attrInfo).ThreePlTiming = value;
        }

        /// <summary>
        /// DateTime values such as CollectTime are copied as given, so default(DateTime) passes
        /// through unchanged.
        /// </summary>
        internal static DateTime GetAttrCollectTime(object attr)
        {
            return ((TradeAttrModel)attr).CollectTime;
        }

        internal static void SetAttrInfoCollectTime(object attrInfo, DateTime value)
        {
            ((TradeAttrInfo)attrInfo).CollectTime = value;
        }

        internal static DateTime GetAttrEsDate(object attr)
        {
            return ((TradeAttrModel)attr).EsDate;
        }

        internal static void SetAttrInfoEsDate(object attrInfo, DateTime value)
        {
            ((TradeAttrInfo)attrInfo).EsDate = value;
        }

        /// <summary>
        /// DeliveryCps is returned as object and stored through a string cast, so a non-string
        /// value fails in the setter.
        /// </summary>
        internal static object GetAttrDeliveryCps(object attr)
        {
            return ((TradeAttrModel)attr).DeliveryCps;
        }

        internal static void SetAttrInfoDeliveryCps(object attrInfo, object value)
        {
            ((TradeAttrInfo)attrInfo).DeliveryCps = (string)value;
        }

        internal static DateTime GetAttrDeliveryTime(object attr)
        {
            return ((TradeAttrModel)attr).DeliveryTime;
        }

        internal static void SetAttrInfoDeliveryTime(object attrInfo, DateTime value)
        {
            ((TradeAttrInfo)attrInfo).DeliveryTime = value;
        }

        internal static DateTime GetAttrSignTime(object attr)
        {
            return ((TradeAttrModel)attr).SignTime;
        }

        internal static void SetAttrInfoSignTime(object attrInfo, DateTime value)
        {
            ((TradeAttrInfo)attrInfo).SignTime = value;
        }

        /// <summary>
        /// ErpHold passes through as object and is stored as a string.
        /// </summary>
        internal static object GetAttrErpHold(object attr)
        {
            return ((TradeAttrModel)attr).ErpHold;
        }

        internal static void SetAttrInfoErpHold(object attrInfo, object value)
        {
            ((TradeAttrInfo)attrInfo).ErpHold = (string)value;
        }

        /// <summary>
        /// TmallDelivery is a bool on both the model and the info.
        /// </summary>
        internal static bool GetAttrTmallDelivery(object attr)
        {
            return ((TradeAttrModel)attr).TmallDelivery;
        }

        internal static void SetAttrInfoTmallDelivery(object attrInfo, bool value)
        {
            ((TradeAttrInfo)attrInfo).TmallDelivery = value;
        }

        /// <summary>
        /// EsTime is an int, separate from the DateTime EsDate above.
        /// </summary>
        internal static int GetAttrEsTime(object attr)
        {
            return ((TradeAttrModel)attr).EsTime;
        }

        internal static void SetAttrInfoEsTime(object attrInfo, int value)
        {
            ((TradeAttrInfo)attrInfo).EsTime = value;
        }

        /// <summary>
        /// CnService is stored as a string on the info.
        /// </summary>
        internal static object GetAttrCnService(object attr)
        {
            return ((TradeAttrModel)attr).CnService;
        }

        internal static void SetAttrInfoCnService(object attrInfo, object value)
        {
            ((TradeAttrInfo)attrInfo).CnService = (string)value;
        }

        internal static DateTime GetAttrSendTime(object attr)
        {
            return ((TradeAttrModel)attr).SendTime;
        }

        internal static void SetAttrInfoSendTime(object attrInfo, DateTime value)
        {
            ((TradeAttrInfo)attrInfo).SendTime = value;
        }

        /// <summary>
        /// FormName and DlyCorpName are read from a UserDlyFormsInfo; SetDlyForm and SetDlyCorp
        /// store such values on TradeInfo.
        /// </summary>
        internal static object GetDlyFormName(object form)
        {
            return ((UserDlyFormsInfo)form).FormName;
        }

        internal static void SetDlyForm(object info, object value)
        {
            ((TradeInfo)info).DlyForm = (string)value;
        }

        /// <summary>
        /// Reads DeliveryCps back from the TradeAttrInfo, not from the TradeAttrModel.
        /// </summary>
        internal static object GetAttrInfoDeliveryCps(object attrInfo)
        {
            return ((TradeAttrInfo)attrInfo).DeliveryCps;
        }

        /// <summary>
        /// Stores DlyCorpCode as a string on TradeInfo.
        /// </summary>
        internal static void SetDlyCorpCode(object info, object value)
        {
            ((TradeInfo)info).DlyCorpCode = (string)value;
        }

        internal static object GetDlyCorpName(object form)
        {
            return ((UserDlyFormsInfo)form).DlyCorpName;
        }

        internal static void SetDlyCorp(object info, object value)
        {
            ((TradeInfo)info).DlyCorp = (string)value;
        }

        internal static void SetBuyerTaxNo(object info, object value)
        {
            ((TradeInfo)info).BuyerTaxNo = (string)value;
        }

        /// <summary>
        /// Reads back the TradeNo set by SetAttrInfoTradeNo, which gives a caller the key to pass
        /// to TradeAttrExists.
        /// </summary>
        internal static long GetAttrInfoTradeNo(object attrInfo)
        {
            return ((TradeAttrInfo)attrInfo).TradeNo;
        }

        /// <summary>
        /// Exists takes only the trade number, while Update and Add take the whole TradeAttrInfo.
        /// All three return the business layer's bool unchanged.
        /// </summary>
        internal static bool TradeAttrExists(object tradeAttrBll, long tradeNo)
        {
            return ((Zenmetra.BLL.TradeAttr)tradeAttrBll).Exists(tradeNo);
        }

        internal static bool UpdateTradeAttr(object tradeAttrBll, object attrInfo)
        {
            return ((Zenmetra.BLL.TradeAttr)tradeAttrBll).Update((TradeAttrInfo)attrInfo);
        }

        internal static bool AddTradeAttr(object tradeAttrBll, object attrInfo)
        {
            return ((Zenmetra.BLL.TradeAttr)tradeAttrBll).Add((TradeAttrInfo)attrInfo);
        }

        /// <summary>
        /// BuyerTaxNo from the model has the matching setter SetBuyerTaxNo on TradeInfo.
        /// </summary>
        internal static object GetAttrBuyerTaxNo(object attr)
        {
            return ((TradeAttrModel)attr).BuyerTaxNo;
        }

        /// <summary>
        /// DlyBillNo is stored as a string.
        /// </summary>
        internal static void SetDlyBillNo(object info, object value)
        {
            ((TradeInfo)info).DlyBillNo = (string)value;
        }

        internal static object GetTradeState(object info)
        {
            return ((TradeInfo)info).State;
        }

        /// <summary>
        /// DlyBillStatus, ShipBillStatus and ShipStatus are plain int setters with no range check
        /// here.
        /// </summary>
        internal static void SetDlyBillStatus(object info, int value)
        {
            ((TradeInfo)info).DlyBillStatus = value;
        }

        internal static void SetShipBillStatus(object info, int value)
        {
            ((TradeInfo)info).ShipBillStatus = value;
        }

        internal static void SetShipStatus(object info, int value)
        {
            ((TradeInfo)info).ShipStatus = value;
        }

        internal static void SetTradeSellerFlag(object info, int value)
        {
            ((TradeInfo)info).SellerFlag = value;
        }

        /// <summary>
        /// Returns the int from the trade business layer's Add. That is the type SetTradeId and
        /// SetOrderInfoTradeId take.
        /// </summary>
        internal static int AddTrade(object tradeBll, object info)
        {
            return ((Zenmetra.BLL.Trade)tradeBll).Add((TradeInfo)info);
        }

        internal static void SetTradeId(object info, int value)
        {
            ((TradeInfo)info).TradeId = value;
        }

        internal static int GetTradeInfoSellerFlag(object info)
        {
            return ((TradeInfo)info).SellerFlag;
        }

        /// <summary>
        /// GiftItemName and PromotionName are read from a Top API PromotionDetail.
        /// </summary>
        internal static object GetPromotionGiftItemName(object detail)
        {
            return ((Top.Api.Domain.PromotionDetail)detail).GiftItemName;
        }

        /// <summary>
        /// Returns the string[] from string.Split as object. For example, "a,,b" split on ',' gives
        /// three items with StringSplitOptions.None and two with RemoveEmptyEntries. A null
        /// separators array splits on white space.
        /// </summary>
        internal static object SplitText(object text, object separators, StringSplitOptions options)
        {
            return ((string)text).Split((char[])separators, options);
        }

        /// <summary>
        /// The check is ordinal and case-sensitive, an empty value always gives true, and a null
        /// value throws ArgumentNullException.
        /// </summary>
        internal static bool ContainsText(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }

        /// <summary>
        /// The pattern is unanchored unless it contains ^ or $, so "abc123" matches "\d+". An
        /// invalid pattern throws ArgumentException, and a null text or pattern throws
        /// ArgumentNullException.
        /// </summary>
        internal static bool MatchesPattern(object text, object pattern)
        {
            return Regex.IsMatch((string)text, (string)pattern);
        }

        internal static object GetTradeDiscountFee(object trade)
        {
            return ((Top.Api.Domain.Trade)trade).DiscountFee;
        }

        /// <summary>
        /// OrderInfo.TradeId is an int, like the value AddTrade returns.
        /// </summary>
        internal static void SetOrderInfoTradeId(object orderInfo, int value)
        {
            ((OrderInfo)orderInfo).TradeId = value;
        }

        internal static object GetPromotionName(object detail)
        {
            return ((Top.Api.Domain.PromotionDetail)detail).PromotionName;
        }

        /// <summary>
        /// ItemName is stored as a string on OrderInfo.
        /// </summary>
        internal static void SetOrderInfoItemName(object orderInfo, object value)
        {
            ((OrderInfo)orderInfo).ItemName = (string)value;
        }
    }
}
