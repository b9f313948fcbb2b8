/*
 * Maps a fetched platform trade and its order lines onto an existing local trade record, inside a
 * partial view model. ApplyTradeDetails first checks the trade status against two values. If the
 * status matches either one, the record is passed to DeleteTrade, with a package entry saved first
 * for merged trades, and null is returned. Otherwise the method copies the money, buyer, receiver,
 * time and remark fields, builds the goods title and count from the order lines, and takes an
 * order taker from the seller remark. For three statuses it also fetches logistics data from an
 * API. The other two methods save and close a window, and switch off detail editing.
 */
using System;
using System.Windows;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.ViewModels;
using Top.Api.Domain;

namespace App.Orders
{
    partial class TradeFieldAccessors : ZenmetraViewModel
    {
        /// <summary>
        /// Updates d in place and returns it. It returns null when the status hides the trade,
        /// whether or not d was null, so callers must handle a null result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private TradeInfo ApplyTradeDetails(Trade c, TradeInfo d)
        {
            bool visible = !IsEqualStrings(GetTradeStatus(c), ToDisplayValue(82842))
                && !IsEqualStrings(GetTradeStatus(c), ToDisplayValue(135370));
            if (!visible)
            {
                // A hidden trade with no local record has nothing to delete.
                if (d == null)
                {
                    return null;
                }
                if (GetTradeMergedId(d) > 0L)
                {
                    // An empty order id is passed here, while the per-order loop below passes each
                    // order's oid.
                    Packages.PackageCatalog.SavePackageItem(GetTradeMergedId(d), GetTradeId(d), GetTradeNo(d), "");
                }
                DeleteTrade(orderBusiness, GetTradeId(d));
                return null;
            }

            SetTradeVisible(d, true);
            long tid = GetTradeTid(c);
            SetTradeNo(d, tid.ToString());
            SetTradeBuyerIdent(d, GetTradeBuyerNick(c));
            // Empty fee strings become 0 instead of being parsed; the same pattern repeats for the
            // payment, COD and discount fields.
            SetTradeGoodsMoney(d, IsNullOrEmptyString(GetTradeTotalFee(c)) ? 0d : ParseDouble(GetTradeTotalFee(c)));
            SetTradePostFee(d, IsNullOrEmptyString(GetTradePostFee(c)) ? 0d : ParseDouble(GetTradePostFee(c)));
            // Real point fee wins unless it is exactly zero, e.g. real 0 and point 120 gives 120,
            // while real 80 and point 120 gives 80.
            SetTradePayFeePoint(d, (int)(GetTradeRealPointFee(c) == 0L ? GetTradePointFee(c) : GetTradeRealPointFee(c)));
            SetTradeTotalCash(d, IsNullOrEmptyString(GetTradePayment(c)) ? 0d : ParseDouble(GetTradePayment(c)));
            SetTradeSellerRecvRefund(d, IsNullOrEmptyString(GetTradePayment(c)) ? 0d : ParseDouble(GetTradePayment(c)));
            SetTradeState(d, GetTradeStatus(c));
            SetTradeStateDesc(d, ObjectUtils.StatusResolver.GetTradeStatusKey(c, null));
            // Buyer message and memo are joined with a separator and run through ConvertValue
            // before the two replacements strip their display strings; the seller remark uses the
            // same steps.
            WriteInfoBuyerRemark(d, ReplaceText(ReplaceText(ConvertValue(ConcatStrings(GetTradeBuyerMessage(c), ToDisplayValue(1140), ReadTradeBuyerMemo(c)), 255, true), ToDisplayValue(60364), ""), ToDisplayValue(60370), ""));
            WriteInfoReceiverName(d, ReadTradeReceiverName(c));
            WriteInfoTransportType(d, ReadTradeShippingType(c));
            WriteInfoReceiverPhone(d, ReadTradeReceiverPhone(c));
            WriteInfoReceiverMobile(d, ReadTradeReceiverMobile(c));
            // A missing time becomes DateTime.MaxValue, so it compares later than any real time.
            WriteInfoCreateTime(d, IsNullOrEmptyString(ReadTradeCreated(c)) ? System.DateTime.MaxValue : ParseDateTime(ReadTradeCreated(c)));
            WriteInfoPayTime(d, IsNullOrEmptyString(ReadTradePayTime(c)) ? System.DateTime.MaxValue : ParseDateTime(ReadTradePayTime(c)));
            // This title is temporary: it is overwritten by the order-line title built below.
            WriteInfoGoodsTitle(d, ReadTradeTitle(c));
            WriteInfoSellerRemark(d, ReplaceText(ReplaceText(ConvertValue(ReadTradeSellerMemo(c), 255, true), ToDisplayValue(60364), ""), ToDisplayValue(60370), ""));
            WriteInfoInvoiceTitle(d, ReadTradeInvoiceName(c));
            WriteInfoReceiverZip(d, ReadTradeReceiverZip(c));
            WriteInfoReceiverState(d, ReadTradeReceiverState(c));
            WriteInfoReceiverCity(d, ReadTradeReceiverCity(c));
            WriteInfoReceiverDistrict(d, ReadTradeReceiverDistrict(c));
            WriteInfoReceiverAddress(d, ReadTradeReceiverAddress(c));
            WriteInfoType(d, ReadTradeType(c));
            WriteInfoTypeDesc(d, ConvertTypeDesc(ReadTradeType(c)));
            WriteInfoCodFee(d, IsNullOrEmptyString(ReadTradeCodFee(c)) ? 0d : ParseDouble(ReadTradeCodFee(c)));
            WriteInfoLastUpdateTime(d, IsNullOrEmptyString(ReadTradeModified(c)) ? System.DateTime.MaxValue : ParseDateTime(ReadTradeModified(c)));
            WriteInfoCodStatus(d, ReadTradeCodStatus(c));
            // A non-empty area id is parsed directly; only when it is empty is the region computed
            // from the state, city and district.
            WriteInfoRegionId(d, IsNullOrEmptyString(ReadTradeAreaId(c)) ? ComputeRegionId(ReadTradeReceiverState(c), ReadTradeReceiverCity(c), ReadTradeReceiverDistrict(c)) : ParseLongValue(ReadTradeAreaId(c)));

            string goodsTitle = "";
            int goodsCount = 0;
            foreach (Order order in c.Orders)
            {
                // Order lines whose status key matches this value add nothing to the title or
                // count; for merged trades they are recorded as package items under their own oid.
                if (IsEqualStrings(ObjectUtils.StatusResolver.GetTradeStatusKey(c, order), ToDisplayValue(82870)))
                {
                    if (GetTradeMergedId(d) > 0L)
                    {
                        long orderOid = GetOrderOid(order);
                        Packages.PackageCatalog.SavePackageItem(GetTradeMergedId(d), GetTradeId(d), GetTradeNo(d), orderOid.ToString());
                    }
                    continue;
                }
                bool refunded = IsEqualStrings(GetOrderRefundStatus(order), ToDisplayValue(120670))
                    || IsEqualStrings(GetOrderRefundStatus(order), ToDisplayValue(157898))
                    || IsEqualStrings(GetOrderRefundStatus(order), ToDisplayValue(157948));
                // The refund flag is only ever set here, never cleared, and is skipped when it is
                // already 1. Refunded items still count toward the title and amount.
                if (refunded && ReadInfoRefundStatus(d) != 1)
                {
                    WriteInfoRefundStatus(d, 1);
                    if (GetTradeMergedId(d) > 0L)
                    {
                        long orderOid = GetOrderOid(order);
                        PublishEvent(GetTradeMergedId(d), GetTradeId(d), GetTradeNo(d), orderOid.ToString());
                    }
                }
                string title = (string)GetOrderTitle(order);
                // Each title is appended together with a trailing separator, e.g. titles A and B
                // give A, sep, B, sep.
                goodsTitle = (string)ConcatStrings(goodsTitle, title, ToDisplayValue(74548));
                goodsCount += (int)GetOrderNum(order);
            }
            // Guards the trim, since with no contributing lines the title is empty and length
            // minus one would be -1.
            if (MeasureText(goodsTitle) > 0)
            {
                // Drops exactly one final character to cut the trailing separator.
                goodsTitle = (string)SubstringText(goodsTitle, 0, MeasureText(goodsTitle) - 1);
            }
            WriteInfoGoodsTitle(d, goodsTitle);
            WriteInfoGoodsAmount(d, goodsCount);
            // The combined title goes through ConvertValue with 255, like the remarks above.
            WriteInfoGoodsTitle(d, ConvertValue(ReadInfoGoodsTitle(d), 255, true));

            // The order taker is read only when the order-taker filter is on and at least one marker text is set.
            // Otherwise the existing value stays.
            bool skipTaker = !filterOrderTaker || (MeasureText(orderTakerPrefix) <= 0 && MeasureText(orderTakerSuffix) <= 0);
            if (!skipTaker)
            {
                // Defaults make a missing marker an open bound, so the whole remark is the range.
                // For example, with prefix "[", suffix "]" and remark "ab[cd]e", start becomes 3,
                // end becomes 5, and the result is "cd".
                int start = 0;
                int end = MeasureText(ReadInfoSellerRemark(d));
                if (MeasureText(orderTakerPrefix) > 0)
                {
                    start = FindTextIndex(ReadInfoSellerRemark(d), orderTakerPrefix);
                    // Prefix not found leaves start at -1, which clears the taker below.
                    if (start > -1)
                    {
                        start += MeasureText(orderTakerPrefix);
                    }
                }
                if (MeasureText(orderTakerSuffix) > 0)
                {
                    // The suffix uses its last occurrence, while the prefix uses its first.
                    end = FindLastTextIndex(ReadInfoSellerRemark(d), orderTakerSuffix);
                }
                // This also covers a suffix found before the prefix and empty text between them;
                // each case writes an empty taker instead of keeping the old one.
                if (start <= -1 || end <= -1 || start >= end)
                {
                    WriteInfoOrderTaker(d, "");
                }
                else
                {
                    WriteInfoOrderTaker(d, SubstringText(ReadInfoSellerRemark(d), start, end - start));
                    if (!IsNullOrEmptyString(ReadInfoOrderTaker(d)))
                    {
                        // The extracted taker is passed through ConvertValue with 50.
                        WriteInfoOrderTaker(d, ConvertValue(ReadInfoOrderTaker(d), 50, true));
                    }
                }
            }

            string billNo = "";
            string corpName = "";
            bool needsLogistics = IsEqualStrings(GetTradeStatus(c), ToDisplayValue(82882))
                || IsEqualStrings(GetTradeStatus(c), ToDisplayValue(103162))
                || IsEqualStrings(GetTradeStatus(c), ToDisplayValue(106236));
            if (needsLogistics)
            {
                long tradeTid = GetTradeTid(c);
                // A failed call is only logged. The bill number and company stay empty, so the
                // delivery fields on d keep their earlier values.
                ApiResult<string> result = PddServices.ZenmetraApiService.GetSubItemList(tradeTid.ToString(), GetToken(apiSession));
                if (!ReadApiSuccess(result))
                {
                    LogError(logger, FormatText(ToDisplayValue(229714), ReadApiCode(result), ReadApiMessage(result)));
                }
                else if (!IsBlankText(result.data))
                {
                    // A null result, like blank data, leaves both logistics values empty.
                    LogisticsOrders logistics = Serialization.PayloadDecoder.DeserializePayload<LogisticsOrders>(result.data);
                    if (logistics != null)
                    {
                        // Null logistics fields become empty strings, so the check below works on
                        // strings only.
                        billNo = (string)(ReadLogisticsSid(logistics) ?? "");
                        corpName = (string)(ReadLogisticsCompanyName(logistics) ?? "");
                    }
                }
            }

            // A positive platform flag is offset by 200, e.g. 3 gives 203; zero or negative leaves
            // the stored flag unchanged.
            int sellerFlag = ReadTradeSellerFlag(c) > 0L ? (int)(200L + ReadTradeSellerFlag(c)) : 0;
            WriteInfoDiscountFee(d, IsNullOrEmptyString(ReadTradeDiscountFee(c)) ? 0d : ParseDouble(ReadTradeDiscountFee(c)));
            WriteInfoDlyBillStatus(d, ReadInfoDlyBillStatus(d));
            WriteInfoShipBillStatus(d, ReadInfoShipBillStatus(d));
            WriteInfoShipStatus(d, ReadInfoShipStatus(d));
            WriteInfoSellerFlag(d, sellerFlag == 0 ? ReadInfoSellerFlag(d) : sellerFlag);
            // The company and bill number are written together when either is present, so one of
            // them can be set to empty.
            if (!IsNullOrEmptyString(billNo) || !IsNullOrEmptyString(corpName))
            {
                WriteInfoDlyCorp(d, corpName);
                WriteInfoDlyBillNo(d, billNo);
            }
            return d;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OKCommandExecute(System.Windows.Window c)
        {
            SaveTrade();
            CloseWindow(c);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DisableDetailEditing(){TradeDetailIsEnabled=false;}
    }
}
