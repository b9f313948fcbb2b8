/*
 * Copies one platform trade into the local trade store, creating a new TradeInfo row or updating
 * the one found by selected shop id and trade tid. The trade-level fields are mapped first. The
 * order list is then folded into a goods title, an item count and a discount total, and an order
 * taker is cut out of the seller remark when that filter is on. For certain statuses the logistics
 * number and company are fetched before the receiver data is decrypted. The trade row, every order
 * row and the gift rows built from promotion details are then written in one MySQL transaction,
 * using the shared currentTrade, currentOrder, SelectShopItem and selectedItems state.
 */
using System;
using System.Windows;

using Zenmetra.BLL;
using Zenmetra.DAL;
using Zenmetra.Models;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Domain;
using Zenmetra.Utility;
using Zenmetra.Common.Models;
using Newtonsoft.Json;
using MySql.Data.MySqlClient;

namespace Zenmetra.ViewModels
{
    public partial class SearchTradeForTradeNoViewModel : ZenmetraViewModel
    {
        /// <summary>
        /// 获取淘宝开放平台交易信息并保存到数据库
        /// </summary>
        /// <param name="trade">交易信息</param>
        private void SyncTradeInfo(Top.Api.Domain.Trade trade)
        {
            // A null trade returns at once, with no lookup, logging or database work.
            if (trade == null)
            {
                return;
            }
            // IsNew is true only when no stored row matched. It later picks insert versus update,
            // turns off the merged-trade follow-ups, and gates the issue-status step after the
            // commit.
            bool IsNew = false;
            // These are declared before the outer try so the logistics call and the gift item
            // lookup further down can assign them from inner blocks.
            ApiResult<string> apiResult = null;
            Zenmetra.Models.LogisticsOrders logisticOrder = null;
            ItemSellerGetRequest req = null;
            ItemSellerGetResponse rsp = null;
            try
            {
                #region 获取交易单基本信息
                // The lookup key is the selected shop's id plus the trade tid as text, so the same
                // tid under another shop yields a separate row.
                var tradeInfo = (Zenmetra.Models.TradeInfo)FindTradeByNumber(currentTrade, GetShopId(SelectShopItem), GetTradeTid(trade).ToString());
                if (tradeInfo == null)
                {
                    // Only a new row gets shop type, ident and id from the selected shop; an
                    // existing row keeps the values it was stored with.
                    IsNew = true;
                    tradeInfo = new Zenmetra.Models.TradeInfo();
                    SetTradeShopType(tradeInfo, GetShopType(SelectShopItem));
                    SetTradeShopIdent(tradeInfo, GetShopIdent(SelectShopItem));
                    SetTradeShopId(tradeInfo, GetShopId(SelectShopItem));
                }
                else
                {
                    // When the receiver has changed, the address flag is set. A merged trade
                    // (merged id above 0) is also forwarded before its fields are overwritten.
                    if (!AreEqualObjects(tradeInfo, trade))
                    {
                        SetTradeIsNewAddr(tradeInfo, true);
                        if (GetTradeMergedId(tradeInfo) > 0L)
                        {
                            ForwardTradeCall(GetTradeMergedId(tradeInfo), GetTradeId(tradeInfo), GetTradeNo(tradeInfo));
                        }
                    }
                }
                // The row is marked visible on every sync, whether it is new or existing.
                SetTradeVisible(tradeInfo, true);
                SetTradeNo(tradeInfo, GetTradeTid(trade).ToString());
                SetBuyerIdent(tradeInfo, GetBuyerNick(trade));
                // Empty fee strings map to 0 and only non-empty ones go through ParseDouble; the
                // same pattern is used for post fee, payment, step paid fee, COD fee and the order
                // and gift fees.
                SetGoodsMoney(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetTotalFee(trade)) ? 0d : ParseDouble(GetTotalFee(trade)));
                SetTradePostFee(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetPostFee(trade)) ? 0d : ParseDouble(GetPostFee(trade)));
                // The real point fee wins unless it is 0, in which case the point fee is used. For
                // example, real 0 and point 150 store 150, while real 80 stores 80. The result is
                // cast to int.
                SetPayFeePoint(tradeInfo, (int)(GetRealPointFee(trade) == 0L ? GetPointFee(trade) : GetRealPointFee(trade)));
                SetTotalCash(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetPayment(trade)) ? 0d : ParseDouble(GetPayment(trade)));
                // Total cash and the pay fee total both come from the payment, and an empty payment
                // gives 0.
                SetPayFeeTotal(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetPayment(trade)) ? 0d : ParseDouble(GetPayment(trade)));
                // Only trades whose type equals this resource value take the step-payment branch
                // for the seller-received amount.
                if (AreStringsEqual(GetTradeType(trade), GetResourceString(91062)))
                {
                    // The step paid fee is tried first. If it yields exactly 0, whether empty or
                    // parsed as 0, the payment is used instead. For example, step paid "" with
                    // payment "59.00" stores 59.
                    SetSellerRecvRefund(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetStepPaidFee(trade)) ? 0d : ParseDouble(GetStepPaidFee(trade)));
                    double disTotal = GetSellerRecvRefund(tradeInfo);
                    if (disTotal.Equals(0d))
                    {
                        SetSellerRecvRefund(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetPayment(trade)) ? 0d : ParseDouble(GetPayment(trade)));
                    }
                    // The step trade status is cast through int to byte, so it must fit in 0 to
                    // 255 to be stored unchanged.
                    SetStepStatus(tradeInfo, (byte)(int)GetStepTradeStatus(trade));
                }
                else
                {
                    // Every other trade type takes the seller-received amount straight from the
                    // payment.
                    SetSellerRecvRefund(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetPayment(trade)) ? 0d : ParseDouble(GetPayment(trade)));
                }
                SetTradeState(tradeInfo, GetTradeStatus(trade));
                // Passing a null order asks the resolver for the trade-level status key; the order
                // loop below passes each order to get a per-order key.
                SetTradeStateDesc(tradeInfo, ObjectUtils.StatusResolver.GetTradeStatusKey(trade, null));
                SetTradeStateInt(tradeInfo, (int)ConvertToTradeStatus(trade));
                // Buyer message, a separator resource and buyer memo are joined, passed through
                // InvokeWithFlag with 255 and true, and then stripped of two resource strings. The
                // seller remark at the next such call uses the same treatment.
                SetBuyerRemark(tradeInfo, ReplaceText(ReplaceText(InvokeWithFlag(ConcatStrings(GetBuyerMessage(trade), GetResourceString(1140), GetBuyerMemo(trade)), 255, true), GetResourceString(60364), ""), GetResourceString(60370), ""));
                SetTradeReceiverName(tradeInfo, GetReceiverName(trade));
                SetTransportType(tradeInfo, GetShippingType(trade));
                SetReceiverPhone(tradeInfo, GetReceiverPhone(trade));
                SetReceiverMobile(tradeInfo, GetReceiverMobile(trade));
                // An empty time string stores ConstInfo.MySqlMaxDate instead of being parsed. The
                // created, pay, end, consign and modified times all follow this rule.
                SetCreateTime(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetCreated(trade)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetCreated(trade)));
                SetPayTime(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetPayTime(trade)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetPayTime(trade)));
                SetEndTime(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetEndTime(trade)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetEndTime(trade)));
                SetConsignTime(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetConsignTime(trade)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetConsignTime(trade)));
                SetGoodsTitle(tradeInfo, GetGoodsTitle(trade));
                SetSellerRemark(tradeInfo, ReplaceText(ReplaceText(InvokeWithFlag(GetSellerMemo(trade), 255, true), GetResourceString(60364), ""), GetResourceString(60370), ""));
                SetInvoiceTitle(tradeInfo, GetInvoiceName(trade));
                SetReceiverZip(tradeInfo, GetReceiverZip(trade));
                SetReceiverState(tradeInfo, GetReceiverState(trade));
                SetReceiverCity(tradeInfo, GetReceiverCity(trade));
                SetReceiverDistrict(tradeInfo, GetReceiverDistrict(trade));
                // A null address becomes "" before trimming, so the trim and the resource-string
                // removal never see null.
                SetReceiverAddress(tradeInfo, ReplaceText(StringOperations.TextHelpers.TrimString(GetReceiverAddress(trade) ?? ""), GetResourceString(157886), ""));
                SetTradeType(tradeInfo, GetTradeType(trade));
                SetTradeTypeDesc(tradeInfo, ResolveTradeCategory(GetTradeType(trade)));
                SetCodFee(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetCodFee(trade)) ? 0d : ParseDouble(GetCodFee(trade)));
                SetLastUpdateTime(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetModified(trade)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetModified(trade)));
                SetCodStatus(tradeInfo, GetCodStatus(trade));
                // A non-empty area id is parsed as the region id. Otherwise the region is resolved
                // from receiver state, city and district.
                SetTradeRegionId(tradeInfo, GoodsShortNameViewModel.IsNullOrEmptyString(GetAreaId(trade)) ? TaobaoTradeSync.DeliveryFormFilter.ResolveRegionId(GetReceiverState(trade), GetReceiverCity(trade), GetReceiverDistrict(trade)) : DeliveryTBAdvanceViewModel.ParseToLong(GetAreaId(trade)));

                // These three values are accumulated over the orders below and written to the row
                // after the loop.
                string goodsTitle = "";
                int goodsCount = 0;
                double discountFee = 0d;
                foreach (Top.Api.Domain.Order order in trade.Orders)
                {
                    // Orders whose per-order status key equals this resource value are skipped
                    // entirely and add nothing to title, count or discount. For an existing merged
                    // trade, the order id is still passed to SavePackageItem with the merged id.
                    if (AreStringsEqual(ObjectUtils.StatusResolver.GetTradeStatusKey(trade, order), GetResourceString(82870)))
                    {
                        if (!IsNew && GetTradeMergedId(tradeInfo) > 0L)
                        {
                            Packages.PackageCatalog.SavePackageItem(GetTradeMergedId(tradeInfo), GetTradeId(tradeInfo), GetTradeNo(tradeInfo), global::App.Orders.TradeFieldAccessors.GetOrderOid(order).ToString());
                        }
                        continue;
                    }
                    // Any of the three refund values marks the trade refund status as 1. Only the
                    // first matching order does this while the status is not yet 1, so
                    // ApplyOrderAttributes for an existing merged trade runs at most once per
                    // sync, and not at all if the stored status was already 1.
                    if (AreStringsEqual(global::App.Orders.TradeFieldAccessors.GetOrderRefundStatus(order), GetResourceString(120670))
                        || AreStringsEqual(global::App.Orders.TradeFieldAccessors.GetOrderRefundStatus(order), GetResourceString(157898))
                        || AreStringsEqual(global::App.Orders.TradeFieldAccessors.GetOrderRefundStatus(order), GetResourceString(157948)))
                    {
                        if (GetTradeRefundStatus(tradeInfo) != 1)
                        {
                            SetTradeRefundStatus(tradeInfo, 1);
                            if (!IsNew && GetTradeMergedId(tradeInfo) > 0L)
                            {
                                TaobaoTradeSync.DeliveryFormFilter.ApplyOrderAttributes(GetTradeMergedId(tradeInfo), GetTradeId(tradeInfo), GetTradeNo(tradeInfo), global::App.Orders.TradeFieldAccessors.GetOrderOid(order).ToString());
                            }
                        }
                    }
                    string goodsName;
                    // The cached goods field for the item's num iid is preferred. An empty cache
                    // entry falls back to the order's own title.
                    if (AreStringsEqual(ResolveCachedGoodsField(global::App.Orders.TradeFieldAccessors.GetOrderNumIid(order).ToString()), string.Empty))
                    {
                        goodsName = (string)global::App.Orders.TradeFieldAccessors.GetOrderTitle(order);
                    }
                    else
                    {
                        goodsName = ResolveCachedGoodsField(global::App.Orders.TradeFieldAccessors.GetOrderNumIid(order).ToString());
                    }
                    // The separator is appended after every name, so the joined title always ends
                    // with one.
                    goodsTitle = ConcatStrings(goodsTitle, goodsName, GetResourceString(74548));
                    goodsCount += (int)global::App.Orders.TradeFieldAccessors.GetOrderNum(order);
                    if (!GoodsShortNameViewModel.IsNullOrEmptyString(global::App.Orders.TradeFieldAccessors.GetOrderDiscountFee(order)))
                    {
                        // The discount total adds each order's discount fee and subtracts its
                        // adjust fee. For example, discount 5.00 and adjust 2.00 give 3.00 for
                        // that order.
                        discountFee += ParseDouble(global::App.Orders.TradeFieldAccessors.GetOrderDiscountFee(order));
                    }
                    if (!GoodsShortNameViewModel.IsNullOrEmptyString(global::App.Orders.TradeFieldAccessors.GetOrderAdjustFee(order)))
                    {
                        discountFee += -1d * ParseDouble(global::App.Orders.TradeFieldAccessors.GetOrderAdjustFee(order));
                    }
                }
                // Only the last character is cut, so this removes the trailing separator exactly
                // when the separator is one character long. An empty title, when all orders were
                // skipped, is left empty.
                if (StringOperations.TextHelpers.GetStringLength(goodsTitle) > 0)
                {
                    goodsTitle = (string)StringOperations.TextHelpers.SubstringOf(goodsTitle, 0, StringOperations.TextHelpers.GetStringLength(goodsTitle) - 1);
                }
                SetGoodsTitle(tradeInfo, goodsTitle);
                SetTradeGoodsAmount(tradeInfo, goodsCount);
                SetTradeDiscountFee(tradeInfo, discountFee);
                // The finished title is read back from the row and passed through InvokeWithFlag
                // with 255 and true, like the remarks.
                SetGoodsTitle(tradeInfo, InvokeWithFlag(GetTradeGoodsTitle(tradeInfo), 255, true));

                // Order taker extraction runs only when the filter is on and at least one of
                // prefix or suffix is non-empty. Otherwise the row's order taker is left
                // untouched.
                if (filter_order_taker && (StringOperations.TextHelpers.GetStringLength(order_taker_prefix) > 0 || StringOperations.TextHelpers.GetStringLength(order_taker_suffix) > 0))
                {
                    // The defaults mean that a missing prefix starts at the remark's beginning and
                    // a missing suffix ends at the remark's length.
                    int BIndex = 0;
                    int EIndex = StringOperations.TextHelpers.GetStringLength(GetTradeSellerRemark(tradeInfo));
                    if (StringOperations.TextHelpers.GetStringLength(order_taker_prefix) > 0)
                    {
                        // When the prefix is found, the start moves just past it. When it is not
                        // found, the -1 stays and the check below clears the order taker.
                        BIndex = FindSubstringIndex(GetTradeSellerRemark(tradeInfo), order_taker_prefix);
                        if (BIndex > -1)
                        {
                            BIndex = BIndex + StringOperations.TextHelpers.GetStringLength(order_taker_prefix);
                        }
                    }
                    if (StringOperations.TextHelpers.GetStringLength(order_taker_suffix) > 0)
                    {
                        // The suffix position comes from LastIndexOfText, so the last occurrence
                        // of the suffix bounds the taker text.
                        EIndex = TaobaoTradeSync.DeliveryFormFilter.LastIndexOfText(GetTradeSellerRemark(tradeInfo), order_taker_suffix);
                    }
                    // Start must lie before end. For example, with the prefix found at 3 and one
                    // character long, BIndex is 4, and a suffix at 7 takes the 3 characters from
                    // 4. A prefix after the last suffix, or either one missing, clears the taker.
                    if (BIndex > -1 && EIndex > -1 && BIndex < EIndex)
                    {
                        SetTradeOrderTaker(tradeInfo, StringOperations.TextHelpers.SubstringOf(GetTradeSellerRemark(tradeInfo), BIndex, EIndex - BIndex));
                        if (!GoodsShortNameViewModel.IsNullOrEmptyString(GetTradeOrderTaker(tradeInfo)))
                        {
                            // A non-empty taker goes through InvokeWithFlag with 50 and true
                            // rather than the 255 used for remarks and title.
                            SetTradeOrderTaker(tradeInfo, InvokeWithFlag(GetTradeOrderTaker(tradeInfo), 50, true));
                        }
                    }
                    else
                    {
                        SetTradeOrderTaker(tradeInfo, "");
                    }
                }
                // These log parameters carry the sub-account nick, a default IP and a shared
                // instance. They are passed with each gift item lookup below.
                var setting = new TopUseLogParams();
                TaobaoTradeSync.DeliveryFormFilter.SetLogUserId(setting, TaobaoTradeSync.DeliveryFormFilter.GetSubTaobaoUserNick(SelectShopItem));
                TaobaoTradeSync.DeliveryFormFilter.SetLogUserIp(setting, TaobaoTradeSync.DeliveryFormFilter.ResolveDefaultValue());
                TaobaoTradeSync.DeliveryFormFilter.SetLogAti(setting, TaobaoTradeSync.DeliveryFormFilter.GetSharedInstance());
                string logisticsNo = "";
                string logisticsCompany = "";
                // The logistics fetch runs only when the trade status equals one of three resource
                // values or the COD status equals a fourth.
                if (AreStringsEqual(GetTradeStatus(trade), GetResourceString(82882))
                    || AreStringsEqual(GetTradeStatus(trade), GetResourceString(103162))
                    || AreStringsEqual(GetTradeStatus(trade), GetResourceString(106236))
                    || AreStringsEqual(GetCodStatus(trade), GetResourceString(158002)))
                {
                    try
                    {
                        // The tid and the shop's login token are sent. A successful, non-blank
                        // result is deserialized into LogisticsOrders, and a null sid or company
                        // becomes "".
                        apiResult = PddServices.ZenmetraApiService.GetSubItemList(GetTradeTid(trade).ToString(), AppState.ShopSyncService.GetLoginToken(SelectShopItem));
                        if (GoodsShortNameViewModel.GetApiResultSuccess(apiResult))
                        {
                            if (!TradeStatusLookup.TradeStatusResolver.IsBlankString(apiResult.data))
                            {
                                logisticOrder = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Models.LogisticsOrders>(apiResult.data);
                                if (logisticOrder != null)
                                {
                                    logisticsNo = (string)(TaobaoTradeSync.DeliveryFormFilter.GetLogisticsSid(logisticOrder) ?? "");
                                    logisticsCompany = (string)(TaobaoTradeSync.DeliveryFormFilter.GetLogisticsCompanyName(logisticOrder) ?? "");
                                }
                            }
                        }
                        else
                        {
                            // An unsuccessful result logs its code and message; the logistics
                            // values stay empty and the sync goes on.
                            GoodsShortNameViewModel.LogError(logger, global::StringOperations.TextHelpers.FormatStringWithTwoArgs(GetResourceString(158044), TaobaoTradeSync.DeliveryFormFilter.GetApiResultCode(apiResult), global::App.Dashboard.MainWindowViewModel.GetApiResultMessage(apiResult)));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the fetch or deserialization is logged here, and the
                        // trade is still saved without logistics data.
                        GoodsShortNameViewModel.LogError(logger, FormatText(GetResourceString(158148), GetExceptionMessage(ex)));
                    }
                }
                // A raw seller flag of 0 or below maps to 206, and a positive one to 200 plus the
                // flag. For example, raw 3 gives 203.
                int sellerFlag = (int)(GetRawTradeSellerFlag(trade) <= 0L ? 206L : 200L + GetRawTradeSellerFlag(trade));
                SetTradeComboInfo(tradeInfo, GetRawTradePromotion(trade));
                #endregion

                #region 保存交易基本信息
                // Receiver fields are decrypted with the shop session key before any write, and
                // the returned object replaces tradeInfo for the rest of the method.
                tradeInfo = TradeDecryption.ReceiverDataDecryptor.DecryptTradeInfoReceiver(tradeInfo, AppState.ShopSyncService.GetSessionKey(SelectShopItem));
                // The trade row, order rows and gift rows are written in one transaction. An
                // exception before the commit skips it and the finally block closes the
                // connection and disposes the transaction, so partial rows are not kept.
                MySqlTransaction transaction = (MySqlTransaction)CreateDbTransaction();
                try
                {
                    if (IsNew)
                    {
                        // Logistics are copied onto a new trade when either the number or the
                        // company is non-empty.
                        if (!(GoodsShortNameViewModel.IsNullOrEmptyString(logisticsNo) && GoodsShortNameViewModel.IsNullOrEmptyString(logisticsCompany)))
                        {
                            SetTradeDlyCorp(tradeInfo, logisticsCompany);
                            SetTradeDlyBillNo(tradeInfo, logisticsNo);
                        }
                        // A new trade whose state equals either of these two values starts with
                        // both bill statuses at 2 and ship status 1. Every other new trade starts
                        // at 0 for all three.
                        if (AreStringsEqual(global::App.Orders.TradeFieldAccessors.GetTradeState(tradeInfo), GetResourceString(82882))
                            || AreStringsEqual(global::App.Orders.TradeFieldAccessors.GetTradeState(tradeInfo), GetResourceString(103162)))
                        {
                            SetTradeDlyBillStatus(tradeInfo, 2);
                            SetTradeShipBillStatus(tradeInfo, 2);
                            SetTradeShipStatus(tradeInfo, 1);
                        }
                        else
                        {
                            SetTradeDlyBillStatus(tradeInfo, 0);
                            SetTradeShipBillStatus(tradeInfo, 0);
                            SetTradeShipStatus(tradeInfo, 0);
                        }
                        TaobaoTradeSync.DeliveryFormFilter.SetTradeSellerFlag(tradeInfo, sellerFlag);
                        // AddTrade returns the new row id, which is stored on tradeInfo so that
                        // the order rows, gift rows and issue-status step refer to it.
                        int tradeId = AddTrade(currentTrade, tradeInfo, transaction);
                        TaobaoTradeSync.DeliveryFormFilter.SetTradeId(tradeInfo, tradeId);
                    }
                    else
                    {
                        // An existing trade takes the computed seller flag. The stored flag is
                        // kept only when the computed value is 0.
                        TaobaoTradeSync.DeliveryFormFilter.SetTradeSellerFlag(tradeInfo, sellerFlag == 0 ? TaobaoTradeSync.DeliveryFormFilter.GetTradeInfoSellerFlag(tradeInfo) : sellerFlag);
                        // For an existing trade, fetched logistics reset both bill statuses to 0
                        // and overwrite company and number. The ship status is not touched here.
                        if (!(GoodsShortNameViewModel.IsNullOrEmptyString(logisticsNo) && GoodsShortNameViewModel.IsNullOrEmptyString(logisticsCompany)))
                        {
                            SetTradeDlyBillStatus(tradeInfo, 0);
                            SetTradeShipBillStatus(tradeInfo, 0);
                            SetTradeDlyCorp(tradeInfo, logisticsCompany);
                            SetTradeDlyBillNo(tradeInfo, logisticsNo);
                        }
                        UpdateTrade(currentTrade, tradeInfo, transaction);
                    }
                    #endregion

                    #region 处理并保存交易子订单信息从Order
                    // Every order goes to SaveOrderDetails, including those the summary loop
                    // skipped by status, all inside the same transaction.
                    foreach (Top.Api.Domain.Order order in trade.Orders)
                    {
                        SaveOrderDetails(trade, order, tradeInfo, transaction);
                    }
                    #endregion

                    #region 处理赠品信息
                    // Gift rows come only from promotion details with a non-empty gift item name.
                    // A trade without promotion details writes no gift rows.
                    if (trade.PromotionDetails != null)
                    {
                        // The flag counts the gift rows built for this trade. The first uses the
                        // promotion id as its order number, and later ones use an MD5 of the gift
                        // item name.
                        var flag = 0;
                        foreach (var current in trade.PromotionDetails)
                        {
                            if (GoodsShortNameViewModel.IsNullOrEmptyString(GetPromotionDetailGiftItemName(current)))
                            {
                                continue;
                            }
                            string giftStr = GetPromotionDetailGiftItemName(current);
                            // The gift name is split on ASCII spaces and the ideographic space
                            // U+3000, with empty parts dropped.
                            string[] arrayStr = (string[])TaobaoTradeSync.DeliveryFormFilter.SplitText(giftStr, new char[] { ' ', '\u3000' }, StringSplitOptions.RemoveEmptyEntries);
                            if (arrayStr.Length > 0)
                            {
                                foreach (string itemName in arrayStr)
                                {
                                    bool excludeFlag = false;
                                    // A word containing any entry of selectedItems is removed from
                                    // the gift string. Only words not removed that way are then
                                    // tested against the two resource patterns.
                                    foreach (string str in selectedItems)
                                    {
                                        if (GoodsShortNameViewModel.StringContains(itemName, str))
                                        {
                                            giftStr = ReplaceText(giftStr, itemName, "");
                                            excludeFlag = true;
                                            break;
                                        }
                                    }
                                    if (!excludeFlag)
                                    {
                                        if (TaobaoTradeSync.DeliveryFormFilter.MatchesPattern(itemName, GetResourceString(158244)) || TaobaoTradeSync.DeliveryFormFilter.MatchesPattern(itemName, GetResourceString(158270)))
                                        {
                                            giftStr = ReplaceText(giftStr, itemName, "");
                                        }
                                    }
                                }
                            }
                            // The gift string is trimmed after the removals. If nothing is left,
                            // no row is built and the flag does not advance.
                            giftStr = (string)StringOperations.TextHelpers.TrimString(giftStr);
                            if (StringOperations.TextHelpers.GetStringLength(giftStr) > 0)
                            {
                                var giftModel = new Zenmetra.Models.OrderInfo();
                                TaobaoTradeSync.DeliveryFormFilter.SetOrderInfoTradeId(giftModel, GetTradeId(tradeInfo));
                                // The item name and original name both join the gift text, a
                                // resource string, the promotion name and another resource string.
                                global::App.Orders.TradeFieldAccessors.SetOrderItemName(giftModel, TaobaoTradeSync.DeliveryFormFilter.ConcatFourStrings(giftStr, GetResourceString(158284), GetPromotionDetailPromotionName(current), GetResourceString(158290)));
                                global::App.Orders.TradeFieldAccessors.SetOrderOriginalName(giftModel, TaobaoTradeSync.DeliveryFormFilter.ConcatFourStrings(giftStr, GetResourceString(158284), GetPromotionDetailPromotionName(current), GetResourceString(158290)));
                                global::App.Orders.TradeFieldAccessors.SetOrderDealPrice(giftModel, 0d);
                                // The deal count is the trimmed gift item count, or 1 when that is
                                // empty. The deal price is always 0.
                                global::App.Orders.TradeFieldAccessors.SetOrderDealCount(giftModel, GoodsShortNameViewModel.IsNullOrEmptyString(TaobaoTradeSync.DeliveryFormFilter.GetGiftItemNum(current)) ? 1 : DocumentFormatting.ValueFormatter.ConvertToInt(StringOperations.TextHelpers.TrimString(TaobaoTradeSync.DeliveryFormFilter.GetGiftItemNum(current))));
                                global::App.Orders.TradeFieldAccessors.SetOrderItemCode(giftModel, GoodsShortNameViewModel.IsNullOrEmptyString(TaobaoTradeSync.DeliveryFormFilter.GetGiftItemId(current)) ? "" : TaobaoTradeSync.DeliveryFormFilter.GetGiftItemId(current));
                                global::App.Orders.TradeFieldAccessors.SetOrderDiscountFee(giftModel, GoodsShortNameViewModel.IsNullOrEmptyString(TaobaoTradeSync.DeliveryFormFilter.GetPromotionDiscountFee(current)) ? 0d : ParseDouble(StringOperations.TextHelpers.TrimString(TaobaoTradeSync.DeliveryFormFilter.GetPromotionDiscountFee(current))));
                                if (flag == 0)
                                {
                                    SetOrderOrderNo(giftModel, GetPromotionId(current));
                                }
                                else
                                {
                                    SetOrderOrderNo(giftModel, global::StringOperations.TextHelpers.ComputeMd5Hash(GetPromotionDetailGiftItemName(current)));
                                }
                                flag++;
                                // The stock code lookup runs only for gifts with an item id. Any
                                // exception inside it is swallowed, so the gift row is still
                                // saved, just without a stock or sell code.
                                try
                                {
                                    if (!GoodsShortNameViewModel.IsNullOrEmptyString(TaobaoTradeSync.DeliveryFormFilter.GetGiftItemId(current)))
                                    {
                                        req = new ItemSellerGetRequest();
                                        SetItemSellerGetFields(req, GetResourceString(158296));
                                        req.NumIid = DocumentFormatting.ValueFormatter.ConvertToLong(TaobaoTradeSync.DeliveryFormFilter.GetGiftItemId(current));
                                        rsp = ((Gateway.TopGatewayClient)TaobaoTradeSync.DeliveryFormFilter.GetDefaultProvider()).ExecuteWithSession<ItemSellerGetResponse>(req, (string)AppState.ShopSyncService.GetSessionKey(SelectShopItem), setting);
                                        if (!IsTopResponseError(rsp))
                                        {
                                            // An empty outer id, or one equal to this resource
                                            // value, stores an empty stock code. The sell code
                                            // then copies whatever stock code was set.
                                            global::App.Orders.TradeFieldAccessors.SetOrderStockCode(giftModel, GoodsShortNameViewModel.IsNullOrEmptyString(TaobaoTradeSync.DeliveryFormFilter.GetItemOuterId(TaobaoTradeSync.DeliveryFormFilter.GetResponseItem(rsp))) || AreStringsEqual(TaobaoTradeSync.DeliveryFormFilter.GetItemOuterId(TaobaoTradeSync.DeliveryFormFilter.GetResponseItem(rsp)), GetResourceString(158332)) ? "" : TaobaoTradeSync.DeliveryFormFilter.GetItemOuterId(TaobaoTradeSync.DeliveryFormFilter.GetResponseItem(rsp)));
                                            global::App.Orders.TradeFieldAccessors.SetOrderSellCode(giftModel, global::App.Orders.TradeFieldAccessors.GetOrderStockCode(giftModel));
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                // The existing gift row is looked up by trade id and order number
                                // inside the same transaction. When one is found, its order id is
                                // copied so the update targets that row, and a rerun with the same
                                // order number updates instead of inserting.
                                var orderModel = (Zenmetra.Models.OrderInfo)GetOrderByKey(currentOrder, GetTradeId(tradeInfo), GetOrderInfoOrderNo(giftModel), transaction);
                                if (orderModel == null)
                                {
                                    AddOrder(currentOrder, giftModel, transaction);
                                }
                                else
                                {
                                    SetOrderInfoOrderId(giftModel, GetOrderInfoOrderId(orderModel));
                                    UpdateOrder(currentOrder, giftModel, transaction);
                                }
                            }
                        }
                    }
                    #endregion

                    // The commit comes only after the trade, the order rows and the gift rows have
                    // all been written without an exception.
                    CommitTransaction(transaction);
                    // After the commit, the in-memory row's trace status is reset to the enum
                    // default when its state or type matches these resource values.
                    if (AreStringsEqual(global::App.Orders.TradeFieldAccessors.GetTradeState(tradeInfo), GetResourceString(103246))
                        || AreStringsEqual(global::App.Orders.TradeFieldAccessors.GetTradeType(tradeInfo), GetResourceString(119760)))
                    {
                        SetTradeTraceStatus(tradeInfo, default(Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus));
                    }
                }
                finally
                {
                    // The finally block runs on success or exception. It closes the connection
                    // taken from the transaction and then disposes the transaction.
                    if (transaction != null)
                    {
                        CloseConnection(GetTransactionConnection(transaction));
                        PrintDlyAndInvoiceViewModel.DisposeObject(transaction);
                    }
                }
                // This runs only after the transaction block, and only for new trades with issue
                // status 1. It receives the id that AddTrade returned.
                if (IsNew && GetTradeIssueStatus(tradeInfo) == 1)
                {
                    global::App.Trading.TradeGridViewModel.MatchesLongValue(GetTradeId(tradeInfo), GetResourceString(158344));
                }
            }
            catch (Exception ex)
            {
                // Any exception from the whole sync is logged with the full exception text and not
                // rethrown, so the caller carries on with its next trade.
                GoodsShortNameViewModel.LogError(logger, ThreePlTradeViewModel.ConcatTwo(GetResourceString(158370), ex.ToString()));
            }
        }
    }
}
