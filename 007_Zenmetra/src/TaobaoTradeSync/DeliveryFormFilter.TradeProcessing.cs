/*
 * Maps one remote trade record onto a local trade row. The row is created when the cache has no
 * trade with that number for the current shop, and updated otherwise. ProcessTrade copies money,
 * status, receiver and time fields, and totals counts and discounts over the orders. It may take
 * an order taker from the seller remark and a logistics bill from an external API, and it stores
 * optional trade attributes. Then it saves the trade, its orders and any gift lines built from
 * promotions, and starts an asynchronous status report. On failure it waits and calls itself
 * again, sharing retryCount across those calls.
 */
namespace TaobaoTradeSync
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	internal partial class DeliveryFormFilter : BindingBase.ShopSyncBase
	{
		/// <summary>
		/// Shared by every instance. It is built once from HasSingleResult on first use and only
		/// filters the delivery forms when the trade attribute's three-PL timing flag is set.
		/// </summary>
		private static Func<Zenmetra.Models.UserDlyFormsInfo, bool> userFormFilter;
		/// <summary>
		/// A null trade is ignored. The trade is looked up by shop id and the remote trade id as
		/// text. isNew records a miss and later chooses insert or update, the initial ship
		/// statuses, and whether merged-package bookkeeping runs.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ProcessTrade(Top.Api.Domain.Trade c)
		{
			if (c == null)
			{
				return;
			}
			bool isNew = false;
			try
			{
				SyncContext context = new SyncContext();
				context.Owner = this;
				context.tradeInfo = (Zenmetra.Models.TradeInfo)FindTradeByNo(cache, GetShopId(Login), GetTradeId(c).ToString());
				if (context.tradeInfo == null)
				{
					isNew = true;
					context.tradeInfo = new Zenmetra.Models.TradeInfo();
					// Shop type, ident and id come from Login only when the row is created; an
					// existing row keeps its own.
					SetTradeShopType(context.tradeInfo, GetShopType(Login));
					SetShopIdent(context.tradeInfo, GetShopIdent(Login));
					SetShopId(context.tradeInfo, GetShopId(Login));
				}
				else if (!CompareValues(context.tradeInfo, c))
				{
					// When the receiver of an existing trade has changed, the address flag is
					// raised, and a merged trade also gets an event recorded.
					SetNewAddrFlag(context.tradeInfo, true);
					// RecordTradeEvent runs only for a positive merged id.
					if (GetMergedId(context.tradeInfo) > 0L)
					{
						RecordTradeEvent(GetMergedId(context.tradeInfo), GetLocalTradeId(context.tradeInfo), GetTradeNo(context.tradeInfo));
					}
				}
				SetVisible(context.tradeInfo, true);
				SetTradeNo(context.tradeInfo, GetTradeId(c).ToString());
				SetBuyerIdent(context.tradeInfo, GetBuyerNick(c));
				double totalFee;
				// TryParse leaves 0 when the text cannot be parsed, and empty text also gives 0,
				// so "12.50" stores 12.5 and "abc" stores 0.
				double.TryParse((string)GetTotalFee(c), out totalFee);
				SetGoodsMoney(context.tradeInfo, IsEmptyString(GetTotalFee(c)) ? 0d : totalFee);
				double postFee;
				double.TryParse((string)GetPostFee(c), out postFee);
				SetPostFee(context.tradeInfo, IsEmptyString(GetPostFee(c)) ? 0d : postFee);
				// The real point fee wins unless it is zero: real 0 and point fee 30 gives 30. The
				// value is cast to int.
				SetPayFeePoint(context.tradeInfo, (int)(GetRealPointFee(c) == 0L ? GetPointFee(c) : GetRealPointFee(c)));
				double payment;
				double.TryParse((string)GetPayment(c), out payment);
				// The parsed payment feeds both TotalCash and PayFeeTotal.
				SetTotalCash(context.tradeInfo, IsEmptyString(GetPayment(c)) ? 0d : payment);
				SetPayFeeTotal(context.tradeInfo, IsEmptyString(GetPayment(c)) ? 0d : payment);
				// Only for the trade type equal to this resource string does the seller-receive
				// amount come from the step paid fee, and the step status is stored.
				if (AreEqual(GetTradeType2(c), GetResourceString41(91062)))
				{
					double stepPaidFee;
					double.TryParse((string)GetStepPaidFee(c), out stepPaidFee);
					SetSellerRecvRefund(context.tradeInfo, IsEmptyString(GetStepPaidFee(c)) ? 0d : stepPaidFee);
					// An empty or zero step paid fee becomes 0 here and is replaced by the full
					// payment; for example a payment of 88 stores 88.
					if (GetSellerRecvRefund(context.tradeInfo).Equals(0d))
					{
						SetSellerRecvRefund(context.tradeInfo, payment);
					}
					SetStepStatus(context.tradeInfo, (byte)(int)ResolveStepStatus(c));
				}
				else
				{
					SetSellerRecvRefund(context.tradeInfo, IsEmptyString(GetPayment(c)) ? 0d : payment);
				}
				SetState(context.tradeInfo, GetTradeStatus(c));
				SetStateDescription(context.tradeInfo, ObjectUtils.StatusResolver.GetTradeStatusKey(c, null));
				SetStateInt(context.tradeInfo, (int)ResolveTradeStatus(c));
				// Buyer message, a separator and buyer memo are joined and formatted to 255 with
				// the flag true, then two resource strings are removed from the result.
				SetBuyerRemark(context.tradeInfo, ReplaceText(ReplaceText(InvokeFormatter(ConcatThreeStrings(GetBuyerMessage(c), GetResourceString41(1140), GetBuyerMemo(c)), 255, true), GetResourceString41(60364), ""), GetResourceString41(60370), ""));
				SetReceiverName(context.tradeInfo, GetReceiverName(c));
				SetTransportType(context.tradeInfo, GetShippingType(c));
				SetReceiverPhone(context.tradeInfo, GetReceiverPhone(c));
				SetReceiverMobile(context.tradeInfo, GetReceiverMobile(c));
				// Empty timestamps are stored as MySqlMaxDate rather than left unset; the same
				// rule holds for the next three times and the modified time.
				SetCreateTime(context.tradeInfo, IsEmptyString(GetCreatedTime(c)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetCreatedTime(c)));
				SetPayTime(context.tradeInfo, IsEmptyString(GetPayTime(c)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetPayTime(c)));
				SetEndTime(context.tradeInfo, IsEmptyString(GetEndTime(c)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetEndTime(c)));
				SetConsignTime(context.tradeInfo, IsEmptyString(GetConsignTime(c)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetConsignTime(c)));
				// This title is replaced later by the joined order titles.
				SetGoodsTitle(context.tradeInfo, GetTitle(c));
				SetSellerRemark(context.tradeInfo, ReplaceText(ReplaceText(InvokeFormatter(GetSellerMemo(c), 255, true), GetResourceString41(60364), ""), GetResourceString41(60370), ""));
				SetInvoiceTitle(context.tradeInfo, GetInvoiceName(c) ?? "");
				SetReceiverZip(context.tradeInfo, GetReceiverZip(c));
				SetReceiverState(context.tradeInfo, ReplaceText(GetReceiverState(c), GetResourceString41(19482), ""));
				SetReceiverCity(context.tradeInfo, GetReceiverCity(c));
				SetReceiverDistrict(context.tradeInfo, GetReceiverDistrict(c));
				SetReceiverAddress(context.tradeInfo, ReplaceText(TrimString(GetReceiverAddress(c) ?? ""), GetResourceString41(157886), ""));
				SetType2(context.tradeInfo, GetTradeType2(c));
				SetTypeDesc(context.tradeInfo, GetType(GetTradeType2(c)));
				double codFee;
				double.TryParse((string)GetCodFee(c), out codFee);
				SetCodFee(context.tradeInfo, IsEmptyString(GetCodFee(c)) ? 0d : codFee);
				SetLastUpdateTime(context.tradeInfo, IsEmptyString(GetModifiedTime(c)) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : ParseDateTime(GetModifiedTime(c)));
				SetCodStatus(context.tradeInfo, GetCodStatus(c));
				// A non-empty AreaId is parsed directly; otherwise the region is resolved from the
				// state, city and district names.
				SetRegionId(context.tradeInfo, IsEmptyString(GetAreaId(c)) ? ResolveRegionId(GetReceiverState(c), GetReceiverCity(c), GetReceiverDistrict(c)) : ParseInt64(GetAreaId(c)));
				string titles = "";
				int goodsAmount = 0;
				double discountTotal = 0d;
				// Gathers titles, item counts and discounts over the orders that are not skipped.
				foreach (Top.Api.Domain.Order order in c.Orders)
				{
					// Orders whose status key equals this value count toward none of the totals.
					// For an existing merged trade their oid is saved as a package item.
					if (AreEqual(ObjectUtils.StatusResolver.GetTradeStatusKey(c, order), GetResourceString41(82870)))
					{
						if (!isNew && GetMergedId(context.tradeInfo) > 0L)
						{
							Packages.PackageCatalog.SavePackageItem(GetMergedId(context.tradeInfo), GetLocalTradeId(context.tradeInfo), GetTradeNo(context.tradeInfo), GetOrderOid(order).ToString());
						}
						continue;
					}
					// Any of three refund statuses sets the trade's refund status to 1.
					// ApplyOrderAttributes runs only for the first such order of an existing
					// merged trade, because later orders find the status already at 1.
					if (AreEqual(GetOrderRefundStatus(order), GetResourceString41(120670))
						|| AreEqual(GetOrderRefundStatus(order), GetResourceString41(157898))
						|| AreEqual(GetOrderRefundStatus(order), GetResourceString41(157948)))
					{
						if (GetTradeInfoRefundStatus(context.tradeInfo) != 1)
						{
							SetTradeInfoRefundStatus(context.tradeInfo, 1);
							if (!isNew && GetMergedId(context.tradeInfo) > 0L)
							{
								ApplyOrderAttributes(GetMergedId(context.tradeInfo), GetLocalTradeId(context.tradeInfo), GetTradeNo(context.tradeInfo), GetOrderOid(order).ToString());
							}
						}
					}
					string title;
					// The local goods name looked up by num iid wins; an empty name falls back to
					// the order's own title.
					if (AreEqual(GetGoodsName(GetOrderNumIid(order).ToString()), string.Empty))
					{
						title = (string)GetOrderTitle(order);
					}
					else
					{
						title = GetGoodsName(GetOrderNumIid(order).ToString());
					}
					// Each title is followed by a separator, so the joined text ends with one.
					titles = (string)ConcatThreeStrings(titles, title, GetResourceString41(74548));
					goodsAmount += (int)GetOrderNum(order);
					double orderDiscount;
					double.TryParse((string)GetOrderDiscountFee(order), out orderDiscount);
					discountTotal += orderDiscount;
				}
				double adjustFee;
				double.TryParse((string)GetTradeAdjustFee(c), out adjustFee);
				// The trade-level adjust fee is subtracted once per trade. With item discounts 3
				// and 2 and an adjust fee of 5, the total is 3 + 2 - 5 = 0.
				discountTotal += -1d * adjustFee;
				if (GetTextLength(titles) > 0)
				{
					// Cuts the last character, the end of the separator added after the final
					// title.
					titles = (string)SubstringOf(titles, 0, GetTextLength(titles) - 1);
				}
				SetGoodsTitle(context.tradeInfo, titles);
				SetGoodsAmount(context.tradeInfo, goodsAmount);
				SetDiscountFee(context.tradeInfo, discountTotal);
				// The joined title is then limited to 255 by the same formatter used for remarks.
				SetGoodsTitle(context.tradeInfo, InvokeFormatter(GetGoodsTitle(context.tradeInfo), 255, true));
				// The order taker is the seller-remark text between the first prefix and the last
				// suffix. With remark "ab[Tom]c", prefix "[" and suffix "]", the start is 2+1=3
				// and the end is 6, giving "Tom". A prefix not found gives -1 and clears the
				// taker. With no prefix configured the start is 0, and with no suffix the end is
				// the remark length.
				if (IsOrderTakerFiltered && (GetTextLength(OrderPrefix) > 0 || GetTextLength(OrderSuffix) > 0))
				{
					int startIndex = 0;
					int endIndex = GetTextLength(GetSellerRemark(context.tradeInfo));
					if (GetTextLength(OrderPrefix) > 0)
					{
						startIndex = IndexOfText(GetSellerRemark(context.tradeInfo), OrderPrefix);
						if (startIndex > -1)
						{
							startIndex += GetTextLength(OrderPrefix);
						}
					}
					if (GetTextLength(OrderSuffix) > 0)
					{
						endIndex = LastIndexOfText(GetSellerRemark(context.tradeInfo), OrderSuffix);
					}
					if (startIndex > -1 && endIndex > -1 && startIndex < endIndex)
					{
						SetOrderTaker(context.tradeInfo, SubstringOf(GetSellerRemark(context.tradeInfo), startIndex, endIndex - startIndex));
						if (!IsEmptyString(GetOrderTaker(context.tradeInfo)))
						{
							// A found taker is limited to 50.
							SetOrderTaker(context.tradeInfo, InvokeFormatter(GetOrderTaker(context.tradeInfo), 50, true));
						}
					}
					else
					{
						SetOrderTaker(context.tradeInfo, "");
					}
				}
				// These log parameters go with the gift item lookups made during promotion
				// handling.
				Zenmetra.Utility.TopUseLogParams log = new Zenmetra.Utility.TopUseLogParams();
				SetLogUserId(log, GetSubTaobaoUserNick(Login));
				SetLogUserIp(log, ResolveDefaultValue());
				SetLogAti(log, GetSharedInstance());
				Zenmetra.Utility.TopUseLogParams loginfo = log;
				string dlyBillNo = "";
				string dlyCorp = "";
				// The logistics bill is fetched only for three trade statuses or one cod status. A
				// failed call or an exception is only logged, leaving bill number and company
				// empty.
				if (AreEqual(GetTradeStatus(c), GetResourceString41(82882))
					|| AreEqual(GetTradeStatus(c), GetResourceString41(103162))
					|| AreEqual(GetTradeStatus(c), GetResourceString41(106236))
					|| AreEqual(GetCodStatus(c), GetResourceString41(158002)))
				{
					try
					{
						Zenmetra.Common.Models.ApiResult<string> result = PddServices.ZenmetraApiService.GetSubItemList(GetTradeId(c).ToString(), GetLoginToken(Login));
						if (GetResultSucceeded(result))
						{
							if (!IsBlank(result.data))
							{
								// A null payload result leaves both values empty.
								Zenmetra.Models.LogisticsOrders logInfo = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Models.LogisticsOrders>(result.data);
								if (logInfo != null)
								{
									dlyBillNo = (string)(GetLogisticsSid(logInfo) ?? "");
									dlyCorp = (string)(GetLogisticsCompanyName(logInfo) ?? "");
								}
							}
						}
						else
						{
							LogError(Logger, FormatTemplate(GetResourceString41(209916), GetApiResultCode(result), GetApiResultMessage(result)));
						}
					}
					catch (Exception ex)
					{
						LogError(Logger, FormatOneArg(GetResourceString41(210018), GetExceptionMessage(ex)));
					}
				}
				// A seller flag at or below zero maps to 206; otherwise it is 200 plus the flag,
				// so flag 3 gives 203.
				int status = (int)(GetTradeSellerFlag(c) <= 0L ? 206L : 200L + GetTradeSellerFlag(c));
				SetComboInfo(context.tradeInfo, GetTradePromotion(c));
				// The attribute JSON is read with Newtonsoft.Json. A set three-PL timing flag
				// builds and stores a TradeAttrInfo; otherwise only the buyer tax number is taken
				// from the model.
				if (!IsEmptyString(GetTradeAttr(c)))
				{
					Zenmetra.Models.TradeAttrModel taxmodel = Newtonsoft.Json.JsonConvert.DeserializeObject<Zenmetra.Models.TradeAttrModel>((string)GetTradeAttr(c));
					if (taxmodel != null)
					{
						if (GetAttrThreePlTiming(taxmodel))
						{
							AttrContext attrContext = new AttrContext();
							attrContext.ReportContext = context;
							List<Zenmetra.Models.UserDlyFormsInfo> forms = ((Zenmetra.BLL.UserDlyForms)userFormsCache).GetList();
							if (userFormFilter == null)
							{
								userFormFilter = new Func<Zenmetra.Models.UserDlyFormsInfo, bool>(HasSingleResult);
							}
							IEnumerable<Zenmetra.Models.UserDlyFormsInfo> list = forms.Where(userFormFilter);
							Zenmetra.Models.TradeAttrInfo tradeAttr = new Zenmetra.Models.TradeAttrInfo();
							SetAttrInfoTradeNo(tradeAttr, ParseInt64(GetTradeNo(context.tradeInfo)));
							SetAttrInfoCutoffMinutes(tradeAttr, GetAttrCutoffMinutes(taxmodel));
							SetAttrInfoThreePlTiming(tradeAttr, GetAttrThreePlTiming(taxmodel));
							SetAttrInfoCollectTime(tradeAttr, GetAttrCollectTime(taxmodel));
							SetAttrInfoEsDate(tradeAttr, GetAttrEsDate(taxmodel));
							SetAttrInfoDeliveryCps(tradeAttr, GetAttrDeliveryCps(taxmodel) ?? "");
							SetAttrInfoDeliveryTime(tradeAttr, GetAttrDeliveryTime(taxmodel));
							SetAttrInfoSignTime(tradeAttr, GetAttrSignTime(taxmodel));
							SetAttrInfoErpHold(tradeAttr, GetAttrErpHold(taxmodel) ?? "");
							SetAttrInfoTmallDelivery(tradeAttr, GetAttrTmallDelivery(taxmodel));
							SetAttrInfoEsTime(tradeAttr, GetAttrEsTime(taxmodel));
							SetAttrInfoCnService(tradeAttr, GetAttrCnService(taxmodel) ?? "");
							SetAttrInfoSendTime(tradeAttr, GetAttrSendTime(taxmodel));
							attrContext.tradeAttr = tradeAttr;
							// The first filtered form accepted by MatchesDeliveryForm supplies the
							// form name and corp name, and the corp code comes from DeliveryCps.
							// No match leaves those fields unchanged.
							Zenmetra.Models.UserDlyFormsInfo formsInfo = list.FirstOrDefault(new Func<Zenmetra.Models.UserDlyFormsInfo, bool>(attrContext.MatchesDeliveryForm));
							if (formsInfo != null)
							{
								SetDlyForm(context.tradeInfo, GetDlyFormName(formsInfo));
								SetDlyCorpCode(context.tradeInfo, GetAttrInfoDeliveryCps(attrContext.tradeAttr));
								SetDlyCorp(context.tradeInfo, GetDlyCorpName(formsInfo));
							}
							SetBuyerTaxNo(context.tradeInfo, GetResourceString41(210144));
							// Upsert keyed by the trade number parsed as a long.
							if (TradeAttrExists(tradeCache, GetAttrInfoTradeNo(attrContext.tradeAttr)))
							{
								UpdateTradeAttr(tradeCache, attrContext.tradeAttr);
							}
							else
							{
								AddTradeAttr(tradeCache, attrContext.tradeAttr);
							}
						}
						else
						{
							SetBuyerTaxNo(context.tradeInfo, GetAttrBuyerTaxNo(taxmodel) ?? "");
						}
					}
				}
				if (isNew)
				{
					// Bill number and company are written when at least one is non-empty; when
					// both are empty any stored values stay.
					if (!(IsEmptyString(dlyBillNo) && IsEmptyString(dlyCorp)))
					{
						SetDlyCorp(context.tradeInfo, dlyCorp);
						SetDlyBillNo(context.tradeInfo, dlyBillNo);
					}
					// Trades created in either of these two states start with bill statuses 2 and
					// ship status 1; all others start at 0.
					if (AreEqual(GetTradeState(context.tradeInfo), GetResourceString41(82882))
						|| AreEqual(GetTradeState(context.tradeInfo), GetResourceString41(103162)))
					{
						SetDlyBillStatus(context.tradeInfo, 2);
						SetShipBillStatus(context.tradeInfo, 2);
						SetShipStatus(context.tradeInfo, 1);
					}
					else
					{
						SetDlyBillStatus(context.tradeInfo, 0);
						SetShipBillStatus(context.tradeInfo, 0);
						SetShipStatus(context.tradeInfo, 0);
					}
					SetTradeSellerFlag(context.tradeInfo, status);
					// AddTrade returns the new id. Only a positive id puts the trade in Trades.
					int insertid = AddTrade(cache, context.tradeInfo);
					SetTradeId(context.tradeInfo, insertid);
					if (GetLocalTradeId(context.tradeInfo) > 0)
					{
						Trades.Add(context.tradeInfo);
					}
				}
				else
				{
					SetTradeSellerFlag(context.tradeInfo, status == 0 ? GetTradeInfoSellerFlag(context.tradeInfo) : status);
					// Same rule as for new trades: when both logistics values are empty, the
					// stored ones remain.
					if (!(IsEmptyString(dlyBillNo) && IsEmptyString(dlyCorp)))
					{
						SetDlyCorp(context.tradeInfo, dlyCorp);
						SetDlyBillNo(context.tradeInfo, dlyBillNo);
					}
					UpdateTrade(cache, context.tradeInfo);
				}
				// Orders are filled after the save, so a new trade already carries its local id.
				foreach (Top.Api.Domain.Order supply in c.Orders)
				{
					FillOrderInfo(c, supply, context.tradeInfo);
				}
				// Gift lines are built only when IsDownloadMJS is set and promotion details exist;
				// promotions without a gift item name are skipped.
				if (IsDownloadMJS && c.PromotionDetails != null)
				{
					int promotionIndex = 0;
					foreach (Top.Api.Domain.PromotionDetail promotion in c.PromotionDetails)
					{
						if (IsEmptyString(GetPromotionGiftItemName(promotion)))
						{
							continue;
						}
						string text = (string)GetPromotionGiftItemName(promotion);
						// Splits on the ASCII space and the ideographic space U+3000, dropping
						// empty pieces.
						string[] valpara = (string[])SplitText(text, new char[] { ' ', '\u3000' }, StringSplitOptions.RemoveEmptyEntries);
						if (valpara.Length > 0)
						{
							foreach (string item in valpara)
							{
								bool isp = false;
								// A token containing any clientState string is removed from the
								// text. Otherwise it is removed only if it matches either of two
								// patterns. ReplaceText removes every occurrence of the token.
								foreach (string ts in (string[])clientState)
								{
									if (ContainsText(item, ts))
									{
										text = (string)ReplaceText(text, item, "");
										isp = true;
										break;
									}
								}
								if (!isp)
								{
									if (MatchesPattern(item, GetResourceString41(158244)) || MatchesPattern(item, GetResourceString41(158270)))
									{
										text = (string)ReplaceText(text, item, "");
									}
								}
							}
						}
						text = (string)TrimString(text);
						// Text that is empty after trimming produces no gift line.
						if (GetTextLength(text) > 0)
						{
							double promotionDiscount;
							// The stored discount is the promotion's own discount fee, or zero when
							// it is empty.
							double.TryParse((string)GetPromotionDiscountFee(promotion), out promotionDiscount);
							Zenmetra.Models.OrderInfo orderinfo = new Zenmetra.Models.OrderInfo();
							SetOrderInfoTradeId(orderinfo, GetLocalTradeId(context.tradeInfo));
							// The name is the kept gift text, a resource string, the promotion
							// name and another resource string; the original name is set to the
							// same value.
							SetOrderInfoItemName(orderinfo, ConcatFourStrings(text, GetResourceString41(158284), GetPromotionName(promotion), GetResourceString41(158290)));
							OrderFulfillment.TradeSyncViewModel.SetOriginalName(orderinfo, ConcatFourStrings(text, GetResourceString41(158284), GetPromotionName(promotion), GetResourceString41(158290)));
							OrderFulfillment.TradeSyncViewModel.SetDealPrice(orderinfo, 0d);
							// An empty gift count stores 1.
							OrderFulfillment.TradeSyncViewModel.SetDealCount(orderinfo, IsEmptyString(GetGiftItemNum(promotion)) ? 1 : global::StringOperations.TextHelpers.ParseInt32(TrimString(GetGiftItemNum(promotion))));
							OrderFulfillment.TradeSyncViewModel.SetItemCode(orderinfo, IsEmptyString(GetGiftItemId(promotion)) ? "" : GetGiftItemId(promotion));
							SetDiscountFee2(orderinfo, IsEmptyString(GetPromotionDiscountFee(promotion)) ? 0d : promotionDiscount);
							// The first gift line kept uses the promotion id as its order number.
							// Later ones use an MD5 hash of the raw gift item name, so repeated
							// syncs find the same key at the lookup below.
							if (promotionIndex == 0)
							{
								App.Orders.TradeFieldAccessors.SetOrderNo(orderinfo, GetPromotionId(promotion));
							}
							else
							{
								App.Orders.TradeFieldAccessors.SetOrderNo(orderinfo, global::StringOperations.TextHelpers.ComputeMd5Hash(GetPromotionGiftItemName(promotion)));
							}
							promotionIndex++;
							// Any failure in the item lookup is swallowed, and the stock and sell
							// codes stay unset.
							try
							{
								if (!IsEmptyString(GetGiftItemId(promotion)))
								{
									Top.Api.Request.ItemSellerGetRequest request = new Top.Api.Request.ItemSellerGetRequest();
									SetRequestFields(request, GetResourceString41(158296));
									request.NumIid = new long?(ParseInt64(GetGiftItemId(promotion)));
									Top.Api.Response.ItemSellerGetResponse itmdetail = ((Gateway.TopGatewayClient)GetDefaultProvider()).ExecuteWithSession<Top.Api.Response.ItemSellerGetResponse>(request, (string)GetSessionKey(Login), loginfo);
									if (!IsResponseError(itmdetail))
									{
										string errorText = BuildPageUrl((string)GetErrorCode(itmdetail), (string)GetErrorMessage(itmdetail), (string)GetSubErrorCode(itmdetail), (string)GetSubErrorMessage(itmdetail));
										// When the combined error text contains this resource
										// string, Login's session key is cleared.
										if (IndexOfText(errorText, GetResourceString41(81142), StringComparison.Ordinal) >= 0)
										{
											SetSessionKey(Login, string.Empty);
										}
										// The outer id becomes the stock code unless it is empty
										// or equals a resource string, and the sell code copies
										// it.
										OrderFulfillment.TradeSyncViewModel.SetStockCode(orderinfo, IsEmptyString(GetItemOuterId(GetResponseItem(itmdetail))) || AreEqual(GetItemOuterId(GetResponseItem(itmdetail)), GetResourceString41(158332)) ? "" : GetItemOuterId(GetResponseItem(itmdetail)));
										OrderFulfillment.TradeSyncViewModel.SetSellCode(orderinfo, OrderFulfillment.TradeSyncViewModel.GetStockCode(orderinfo));
									}
								}
							}
							catch
							{
							}
							// Upsert by local trade id and order number; an update reuses the
							// stored order id.
							Zenmetra.Models.OrderInfo info = (Zenmetra.Models.OrderInfo)GetOrderByKey(errorState, GetLocalTradeId(context.tradeInfo), App.Orders.TradeFieldAccessors.GetOrderNo(orderinfo));
							if (info == null)
							{
								App.Orders.TradeFieldAccessors.AddOrder(errorState, orderinfo);
							}
							else
							{
								App.Orders.TradeFieldAccessors.SetOrderId(orderinfo, App.Orders.TradeFieldAccessors.GetOrderId(info));
								App.Orders.TradeFieldAccessors.UpdateOrder(errorState, orderinfo);
							}
						}
					}
				}
				// The status report is queued through BeginInvokeAction and is not waited on here.
				Action action = new Action(context.ReportTradeStatus);
				Zenmetra.ViewModels.PrintDlyAndInvoiceViewModel.BeginInvokeAction(action, null, null);
				// One trade state or one trade type resets the trace status to the enum's default.
				if (AreEqual(GetTradeState(context.tradeInfo), GetResourceString41(103246))
					|| AreEqual(App.Orders.TradeFieldAccessors.GetTradeType(context.tradeInfo), GetResourceString41(119760)))
				{
					Zenmetra.ViewModels.SearchTradeForTradeNoViewModel.SetTradeTraceStatus(context.tradeInfo, default(Zenmetra.ViewModels.EnumsHelper.TradeTraceStatus));
				}
				// Only newly inserted trades with issue status 1 are passed to MatchLongKey.
				if (isNew && GetIssueStatus(context.tradeInfo) == 1)
				{
					Zenmetra.ViewModels.ThreePlTradeViewModel.MatchLongKey(GetLocalTradeId(context.tradeInfo), GetResourceString41(158344));
				}
			}
			catch (Exception ex)
			{
				// retryCount lives outside the call. With maxRetries 3 and the count starting at
				// 0, failures one to three each wait a second, report progress and call
				// ProcessTrade again. The fourth failure resets the count and reports a final
				// message. Each failure is logged once its retry call has returned.
				retryCount++;
				if (retryCount > maxRetries)
				{
					retryCount = 0;
					InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, (string)FormatTemplate(GetResourceString41(86286), GetTradeId(c), GetExceptionMessage(ex))));
				}
				else
				{
					SleepMilliseconds(1000);
					InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, (string)FormatTemplate(GetResourceString41(210154), GetTradeId(c), retryCount)));
					ProcessTrade(c);
				}
				LogError(Logger, ConcatObjects(GetResourceString41(210210), ex));
			}
		}
	}
}
