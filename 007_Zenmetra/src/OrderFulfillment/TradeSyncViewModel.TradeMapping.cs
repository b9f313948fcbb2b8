/*
 * Copies one fetched platform trade into the given TradeInfo and returns that same object, or
 * returns null after removing the stored record when the trade's status matches either of two
 * resource strings. In the normal path, scalar fields are copied first. The order lines then build
 * the goods title and quantity and can mark the record as refunded. When filterOrderTaker is set,
 * an order taker is cut from the seller remark. For three other statuses, the logistics bill
 * number and carrier are fetched remotely using the token from SessionKey.
 */
using System;
using Zenmetra.Models;

namespace OrderFulfillment
{
   internal partial class TradeSyncViewModel : Zenmetra.ViewModels.ZenmetraViewModel
    {
      private TradeInfo FillTradeInfo(Top.Api.Domain.Trade trade,TradeInfo tradeInfo)
        {
	int goodsAmount=0;
	string goodsTitle="";
	string itemTitle;
	int startIndex, endIndex;
	string dlyBillNo="", dlyCorp="";
	Zenmetra.Common.Models.ApiResult<string> apiResult;
	Zenmetra.Models.LogisticsOrders logisticsOrders;
	int sellerFlag;
	long tid;

	// A trade in either of these two statuses is not kept: the stored record is deleted and the
	// caller gets null instead of a filled record.
	if (AreStringsEqual(App.Orders.TradeFieldAccessors.GetTradeStatus(trade), GetResourceString(82842))
	    || AreStringsEqual(App.Orders.TradeFieldAccessors.GetTradeStatus(trade), GetResourceString(135370)))
	{
		// A null tradeInfo means there is no stored record to clean up, so nothing is deleted.
		if (tradeInfo == null)
			return null;
		// Only records with a positive merged id save a package item, and the empty final argument
		// covers the whole trade rather than one order line.
		if (GetTradeInfoMergedId(tradeInfo) > 0L)
			Packages.PackageCatalog.SavePackageItem(GetTradeInfoMergedId(tradeInfo), GetTradeId(tradeInfo), GetTradeNo(tradeInfo), "");
		App.Orders.TradeFieldAccessors.DeleteTrade(deleteTradeService, GetTradeId(tradeInfo));
		return null;
	}

	SetTradeInfoVisible(tradeInfo, true);
	tid = App.Orders.TradeFieldAccessors.GetTradeTid(trade);
	SetTradeInfoTradeNo(tradeInfo, tid.ToString());
	SetTradeInfoBuyerIdent(tradeInfo, App.Orders.TradeFieldAccessors.GetTradeBuyerNick(trade));
	// Empty fee strings become 0 instead of being parsed, and the same rule is used for every
	// money field below.
	SetTradeInfoGoodsMoney(tradeInfo, IsNullOrEmptyString(App.Orders.TradeFieldAccessors.GetTradeTotalFee(trade)) ? 0d : ParseDouble(App.Orders.TradeFieldAccessors.GetTradeTotalFee(trade)));
	SetTradeInfoPostFee(tradeInfo, IsNullOrEmptyString(App.Orders.TradeFieldAccessors.GetTradePostFee(trade)) ? 0d : ParseDouble(App.Orders.TradeFieldAccessors.GetTradePostFee(trade)));
	// The real point fee is used unless it is zero, and then the plain point fee is used instead.
	// The long result is cast to int.
	SetTradeInfoPayFeePoint(tradeInfo, (int)(App.Orders.TradeFieldAccessors.GetTradeRealPointFee(trade) == 0L ? App.Orders.TradeFieldAccessors.GetTradePointFee(trade) : App.Orders.TradeFieldAccessors.GetTradeRealPointFee(trade)));
	SetTradeInfoTotalCash(tradeInfo, IsNullOrEmptyString(App.Orders.TradeFieldAccessors.GetTradePayment(trade)) ? 0d : ParseDouble(App.Orders.TradeFieldAccessors.GetTradePayment(trade)));
	// The refund-received field is filled from the same payment string as the total cash.
	SetTradeInfoSellerRecvRefund(tradeInfo, IsNullOrEmptyString(App.Orders.TradeFieldAccessors.GetTradePayment(trade)) ? 0d : ParseDouble(App.Orders.TradeFieldAccessors.GetTradePayment(trade)));
	SetTradeInfoState(tradeInfo, App.Orders.TradeFieldAccessors.GetTradeStatus(trade));
	SetTradeInfoStateDesc(tradeInfo, ObjectUtils.StatusResolver.GetTradeStatusKey(trade, null));
	// The buyer message and the buyer memo are joined with a separator resource string and passed
	// through InvokeFormatter with length 255. Two resource strings are then removed from the
	// result.
	SetTradeInfoBuyerRemark(tradeInfo, TradeManagement.TradeListViewModel.ReplaceText(TradeManagement.TradeListViewModel.ReplaceText(TaobaoTradeSync.DeliveryFormFilter.InvokeFormatter(JoinThreeStrings(App.Orders.TradeFieldAccessors.GetTradeBuyerMessage(trade), GetResourceString(1140), GetTradeBuyerMemo(trade)), 255, true), GetResourceString(60364), ""), GetResourceString(60370), ""));
	SetTradeInfoReceiverName(tradeInfo, TradeDecryption.ReceiverDataDecryptor.GetTradeReceiverName(trade));
	SetTradeInfoTransportType(tradeInfo, GetTradeShippingType(trade));
	SetTradeInfoReceiverPhone(tradeInfo, TradeDecryption.ReceiverDataDecryptor.GetTradeReceiverPhone(trade));
	SetTradeInfoReceiverMobile(tradeInfo, TradeDecryption.ReceiverDataDecryptor.GetTradeReceiverMobile(trade));
	// A missing create time or modified time becomes DateTime.MaxValue, while a missing pay time
	// becomes DateTime.MinValue.
	SetTradeInfoCreateTime(tradeInfo, IsNullOrEmptyString(GetTradeCreated(trade)) ? DateTime.MaxValue : ParseDateString(GetTradeCreated(trade)));
	SetTradeInfoPayTime(tradeInfo, IsNullOrEmptyString(GetTradePayTime(trade)) ? DateTime.MinValue : ParseDateString(GetTradePayTime(trade)));
	// This title is temporary, because the title built from the order lines replaces it further
	// down.
	SetTradeInfoGoodsTitle(tradeInfo, GetTradeTitle(trade));
	SetTradeInfoSellerRemark(tradeInfo, TradeManagement.TradeListViewModel.ReplaceText(TradeManagement.TradeListViewModel.ReplaceText(TaobaoTradeSync.DeliveryFormFilter.InvokeFormatter(GetTradeSellerMemo(trade), 255, true), GetResourceString(60364), ""), GetResourceString(60370), ""));
	SetTradeInfoInvoiceTitle(tradeInfo, GetTradeInvoiceName(trade));
	SetTradeInfoReceiverZip(tradeInfo, GetTradeReceiverZip(trade));
	SetTradeInfoReceiverState(tradeInfo, GetTradeReceiverState(trade));
	SetTradeInfoReceiverCity(tradeInfo, GetTradeReceiverCity(trade));
	SetTradeInfoReceiverDistrict(tradeInfo, GetTradeReceiverDistrict(trade));
	SetTradeInfoReceiverAddress(tradeInfo, TradeDecryption.ReceiverDataDecryptor.GetTradeReceiverAddress(trade));
	SetTradeInfoType(tradeInfo, Zenmetra.ViewModels.SearchTradeForTradeNoViewModel.GetTradeType(trade));
	SetTradeInfoTypeDesc(tradeInfo, Zenmetra.ViewModels.SearchTradeForTradeNoViewModel.ResolveTradeCategory(Zenmetra.ViewModels.SearchTradeForTradeNoViewModel.GetTradeType(trade)));
	SetTradeInfoCodFee(tradeInfo, IsNullOrEmptyString(GetTradeCodFee(trade)) ? 0d : ParseDouble(GetTradeCodFee(trade)));
	SetTradeInfoLastUpdateTime(tradeInfo, IsNullOrEmptyString(GetTradeModified(trade)) ? DateTime.MaxValue : ParseDateString(GetTradeModified(trade)));
	SetTradeInfoCodStatus(tradeInfo, GetTradeCodStatus(trade));
	// When the trade has no area id, the region is resolved from the receiver's state, city and
	// district.
	SetTradeInfoRegionId(tradeInfo, IsNullOrEmptyString(GetTradeAreaId(trade))
		? TradeManagement.TradeListViewModel.ResolveRegionId(GetTradeReceiverState(trade), GetTradeReceiverCity(trade), GetTradeReceiverDistrict(trade))
		: ParseLong(GetTradeAreaId(trade)));

	goodsTitle = "";
	goodsAmount = 0;
	foreach (Top.Api.Domain.Order order in trade.Orders)
	{
		// An order line with this status key is left out of the title and the quantity. For a
		// merged record, it is saved as a package item under its own oid.
		if (AreStringsEqual(ObjectUtils.StatusResolver.GetTradeStatusKey(trade, order), GetResourceString(82870)))
		{
			if (GetTradeInfoMergedId(tradeInfo) > 0L)
				Packages.PackageCatalog.SavePackageItem(GetTradeInfoMergedId(tradeInfo), GetTradeId(tradeInfo), GetTradeNo(tradeInfo), GetOid(order).ToString());
			continue;
		}

		// Any of three refund statuses sets RefundStatus to 1. ApplyOrderAttributes runs only on
		// the change to 1, so when orders A and B both match, only A's oid is passed. If the
		// record was already 1, nothing is applied.
		if (AreStringsEqual(GetRefundStatus(order), GetResourceString(120670))
		    || AreStringsEqual(GetRefundStatus(order), GetResourceString(157898))
		    || AreStringsEqual(GetRefundStatus(order), GetResourceString(157948)))
		{
			if (TaobaoTradeSync.DeliveryFormFilter.GetTradeInfoRefundStatus(tradeInfo) != 1)
			{
				TaobaoTradeSync.DeliveryFormFilter.SetTradeInfoRefundStatus(tradeInfo, 1);
				if (GetTradeInfoMergedId(tradeInfo) > 0L)
					TaobaoTradeSync.DeliveryFormFilter.ApplyOrderAttributes(GetTradeInfoMergedId(tradeInfo), GetTradeId(tradeInfo), GetTradeNo(tradeInfo), GetOid(order).ToString());
			}
		}

		// Order lines with a refund status are still counted here. Each counted line appends its
		// title plus a separator, and its quantity is added to goodsAmount.
		itemTitle = (string)GetOrderTitle(order);
		goodsTitle = (string)JoinThreeStrings(goodsTitle, itemTitle, GetResourceString(74548));
		goodsAmount += (int)GetNum(order);
	}

	// Drops the last character, which removes the trailing separator only when that separator is
	// one character long.
	if (TaobaoTradeSync.DeliveryFormFilter.GetTextLength(goodsTitle) > 0)
		goodsTitle = (string)GetTextSubstring(goodsTitle, 0, TaobaoTradeSync.DeliveryFormFilter.GetTextLength(goodsTitle) - 1);
	SetTradeInfoGoodsTitle(tradeInfo, goodsTitle);
	SetTradeInfoGoodsAmount(tradeInfo, goodsAmount);
	// The final title is capped at 255 through the same formatter used for the remarks.
	SetTradeInfoGoodsTitle(tradeInfo, TaobaoTradeSync.DeliveryFormFilter.InvokeFormatter(GetTradeInfoGoodsTitle(tradeInfo), 255, true));

	// The handler name is the seller-remark text between the end of the first orderTakerPrefix match and the
	// last orderTakerSuffix match. An empty orderTakerPrefix starts at 0 and an empty orderTakerSuffix ends at the
	// remark's end. For example, with orderTakerPrefix "[" and orderTakerSuffix "]", the remark "a[Li]b" gives
	// start 2 and end 4, so the name is "Li".
	if (filterOrderTaker && (TradeManagement.TradeListViewModel.GetTextLength(orderTakerPrefix) > 0 || TradeManagement.TradeListViewModel.GetTextLength(orderTakerSuffix) > 0))
	{
		startIndex = 0;
		endIndex = TradeManagement.TradeListViewModel.GetTextLength(GetTradeInfoSellerRemark(tradeInfo));
		if (TradeManagement.TradeListViewModel.GetTextLength(orderTakerPrefix) > 0)
		{
			startIndex = App.Orders.TradeFieldAccessors.FindTextIndex(GetTradeInfoSellerRemark(tradeInfo), orderTakerPrefix);
			if (startIndex > -1)
				startIndex += TradeManagement.TradeListViewModel.GetTextLength(orderTakerPrefix);
		}
		if (TradeManagement.TradeListViewModel.GetTextLength(orderTakerSuffix) > 0)
			endIndex = FindTextLastIndex(GetTradeInfoSellerRemark(tradeInfo), orderTakerSuffix);

		// A prefix that is not found gives a start of -1, and a suffix that occurs only before the
		// prefix gives an end at or below the start. For example, with prefix "[" and suffix "]",
		// the remark "a]b[c" gives start 4 and end 1, so the taker is cleared.
		if (startIndex <= -1 || endIndex <= -1 || startIndex >= endIndex)
		{
			SetTradeInfoOrderTaker(tradeInfo, "");
		}
		else
		{
			// A non-empty taker is then capped at 50 through the formatter.
			SetTradeInfoOrderTaker(tradeInfo, GetTextSubstring(GetTradeInfoSellerRemark(tradeInfo), startIndex, endIndex - startIndex));
			if (!IsNullOrEmptyString(GetTradeInfoOrderTaker(tradeInfo)))
				SetTradeInfoOrderTaker(tradeInfo, TaobaoTradeSync.DeliveryFormFilter.InvokeFormatter(GetTradeInfoOrderTaker(tradeInfo), 50, true));
		}
	}

	// These start empty so that the write near the end is skipped unless the lookup below finds
	// something.
	dlyBillNo = "";
	dlyCorp = "";
	// Only these three statuses trigger the remote logistics lookup.
	if (AreStringsEqual(App.Orders.TradeFieldAccessors.GetTradeStatus(trade), GetResourceString(82882))
	    || AreStringsEqual(App.Orders.TradeFieldAccessors.GetTradeStatus(trade), GetResourceString(103162))
	    || AreStringsEqual(App.Orders.TradeFieldAccessors.GetTradeStatus(trade), GetResourceString(106236)))
	{
		tid = App.Orders.TradeFieldAccessors.GetTradeTid(trade);
		apiResult = PddServices.ZenmetraApiService.GetSubItemList(tid.ToString(), GetToken(SessionKey));
		// On failure, the code and message are logged and both bill values stay empty, so the
		// record keeps its existing carrier and bill number.
		if (!SellerSessionSync.SellerSessionRefresher.IsSuccess(apiResult))
		{
			LogError(logger, App.Orders.TradeFieldAccessors.FormatText(GetResourceString(229714), App.Dashboard.MainWindowViewModel.GetApiResultCode(apiResult), App.Orders.TradeFieldAccessors.GetApiResultMessage(apiResult)));
		}
		else if (!App.Orders.TradeFieldAccessors.IsBlankText(apiResult.data))
		{
			logisticsOrders = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Models.LogisticsOrders>(apiResult.data);
			if (logisticsOrders != null)
			{
				// A null sid or company name becomes an empty string, so the check near the end
				// treats it as missing.
				dlyBillNo = (string)(TaobaoTradeSync.DeliveryFormFilter.GetLogisticsSid(logisticsOrders) ?? "");
				dlyCorp = (string)(TaobaoTradeSync.DeliveryFormFilter.GetLogisticsCompanyName(logisticsOrders) ?? "");
			}
		}
	}

	// A positive seller flag is offset by 200, so flag 3 becomes 203. Zero or a negative value
	// gives 0, and the record then keeps its current seller flag.
	sellerFlag = (int)(TaobaoTradeSync.DeliveryFormFilter.GetTradeSellerFlag(trade) > 0L ? 200L + TaobaoTradeSync.DeliveryFormFilter.GetTradeSellerFlag(trade) : 0L);
	SetTradeInfoDiscountFee(tradeInfo, IsNullOrEmptyString(TaobaoTradeSync.DeliveryFormFilter.GetTradeDiscountFee(trade)) ? 0d : ParseDouble(TaobaoTradeSync.DeliveryFormFilter.GetTradeDiscountFee(trade)));
	SetTradeInfoDlyBillStatus(tradeInfo, GetTradeInfoDlyBillStatus(tradeInfo));
	SetTradeInfoShipBillStatus(tradeInfo, GetTradeInfoShipBillStatus(tradeInfo));
	SetTradeInfoShipStatus(tradeInfo, GetTradeInfoShipStatus(tradeInfo));
	SetTradeInfoSellerFlag(tradeInfo, sellerFlag == 0 ? TaobaoTradeSync.DeliveryFormFilter.GetTradeInfoSellerFlag(tradeInfo) : sellerFlag);

	// The carrier and bill number are written only when at least one of them is non-empty. If only
	// one is filled, the other is overwritten with an empty string.
	if (!(IsNullOrEmptyString(dlyBillNo) && IsNullOrEmptyString(dlyCorp)))
	{
		SetTradeInfoDlyCorp(tradeInfo, dlyCorp);
		SetTradeInfoDlyBillNo(tradeInfo, dlyBillNo);
	}
	return tradeInfo;
}
}
}
