/*
 * Requests, updates, checks, searches, cancels and queries waybills through the Top API client for
 * trades, and returns an empty string on success or a readable message on failure. Each call gets
 * a login (the current one from ShopLoader, or one passed in) and builds a typed request from the
 * trade, its merged trades and their order lines. It runs the request with
 * ShopSyncService.CreateClient().ExecuteWithSession and the login's session key. Successful apply
 * and update calls parse the returned print JSON and write the waybill number and routing fields
 * back onto the passed TradeInfo. The two apply methods share the instance field retryCount to
 * limit their recursive retries, and the print check starts a background usage-log post before its
 * own API call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using log4net;
using Newtonsoft.Json;
using Zenmetra.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
using Top.Api;
using Top.Api.Request;
using Top.Api.Response;
using Top.Api.Util;
using AppState;
using Clock;
using ConfigAccess;
using LoginSupport;
using Resources2;
using StringOperations;
using TimeAndSigning;
using TradeSync4;

namespace CainiaoWaybillApi {
	/// <summary>
	/// Holds no per-trade state; the only instance field is retryCount, so one instance reused
	/// across trades carries that counter from one apply call into the next.
	/// </summary>
	class WaybillPrinter {
		/// <summary>
		/// One logger for the type, used by both the static and the instance methods.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Loads order lines for the merged trades by a formatted condition string; it is static,
		/// so all instances share it.
		/// </summary>
		private static readonly Zenmetra.BLL.Order orderBll = new Zenmetra.BLL.Order();
		internal static readonly string LogLabel = ResourceLookup.GetString2(218304);
		internal static readonly string Company = ResourceLookup.GetString2(218376);
		/// <summary>
		/// Counts consecutive retryable error responses across ApplyCainiaoWaybill and
		/// ApplyCainiaoWaybillByForm. Starting from 0: the first matching error makes it 1 and
		/// retries, the second makes it 2 and retries, and the third makes it 3, which is above 2,
		/// so it goes back to 0 and the message is returned. The code resets it only at that point.
		/// </summary>
		private int retryCount;

		/// <summary>
		/// 物流宝打印校验
		/// </summary>
		/// <param name="trade">订单实体</param>
		/// <param name="dlyForm">面单模板</param>
		/// <param name="realUserId">申请面单时对应的real_user_id</param>
		/// <returns></returns>
		internal bool PrintWlbWaybill(TradeInfo trade, UserDlyFormsInfo dlyForm, long realUserId) {
			// Starts as true and is set false by an error response or an exception.
			bool succeeded = true;
			// The whole check runs inside this try, so any exception, including a null login, ends
			// as a logged error and a false result.
			try {
				// The result is not checked for null here; a null login makes the next line throw,
				// and the catch below turns that into false.
				LoginInfo loginInfo = ShopLoader.GetLoginInfo();
				TopUseLogParams topUseLogParams = new TopUseLogParams { UserID = loginInfo.SubTaobaoUserNick, UserIP = SyncSession.FetchResponseBody(), Ati = TradeSyncService.GetAti() };
				WlbWaybillIPrintRequest req = new WlbWaybillIPrintRequest();

				//云打印模板
				WlbWayBillPrintInfo printInfo = new WlbWayBillPrintInfo();
				// The carrier code comes from the form template, not from the trade.
				printInfo.cp_code = dlyForm.DlyCorpTBCode;

				//获取申请面单信息
				PrintCheckInfoColsi printCheckInfoCols = new PrintCheckInfoColsi();
				// realUserId must be the id that was used when the waybill number was applied for;
				// GetRealUserId can supply it from a detail query.
				printCheckInfoCols.real_user_id = realUserId;
				printCheckInfoCols.waybill_code = trade.DlyBillNo;
				printCheckInfoCols.consignee_name = trade.ReceiverName;
				// Prefers the mobile number and falls back to the landline when the mobile is null
				// or empty; the same rule is used for every contact phone in this class.
				printCheckInfoCols.consignee_phone = String.IsNullOrEmpty(trade.ReceiverMobile) ? trade.ReceiverPhone : trade.ReceiverMobile;
				// MailnoPosition is filled by the apply and update methods from the sortation name
				// in the returned print data, so the print check needs one of those to have run
				// first.
				printCheckInfoCols.short_address = trade.MailnoPosition;

				//收件人地址
				Addressi consignee_address = new Addressi();
				consignee_address.province = trade.ReceiverState;
				consignee_address.city = trade.ReceiverCity;
				consignee_address.area = trade.ReceiverDistrict;
				consignee_address.address_detail = trade.ReceiverAddress;

				//发件人地址
				Addressi sendAddress = new Addressi();
				// The sender is always the shop address from the login, whatever the trade holds.
				sendAddress.province = loginInfo.ShopState;
				sendAddress.city = loginInfo.ShopCity;
				sendAddress.area = loginInfo.ShopDistrict;
				sendAddress.address_detail = loginInfo.ShopAddress;

				printCheckInfoCols.send_name = loginInfo.SenderName;
				printCheckInfoCols.send_phone = String.IsNullOrEmpty(loginInfo.SenderMobile) ? loginInfo.SenderPhone : loginInfo.SenderMobile;
				printCheckInfoCols.shipping_address = sendAddress;
				printCheckInfoCols.consignee_address = consignee_address;
				printInfo.print_check_info_cols = printCheckInfoCols;

				// The nested print-info object is sent as one JSON string in a single request
				// parameter, not as separate fields.
				string waybillApplyPrintCheckRequest = JsonConvert.SerializeObject(printInfo);
				req.WaybillApplyPrintCheckRequest = waybillApplyPrintCheckRequest;

				// Builds a query string from all of the request's parameters, including that JSON,
				// and formats it into a resource template to record what was sent.
				string encodeResult = String.Format(ResourceLookup.GetString2(216062), Top.Api.Util.WebUtils.BuildQuery(req.GetParameters()));
				// URL-encodes the whole formatted string as UTF-8, so it can travel as one value
				// in the usage-log post.
				encodeResult = HttpUtility.UrlEncode(encodeResult, Encoding.UTF8);
				// Runs before the API call, and its post runs on a background task, so the log
				// entry does not wait for, or depend on, the print-check result.
				PostPrintUseLog(topUseLogParams, trade, encodeResult);

				// Passing topUseLogParams attaches the same user, IP and ati values that the usage
				// log uses.
				var response = ShopSyncService.CreateClient().ExecuteWithSession<WlbWaybillIPrintResponse>(req, loginInfo.SessionKey, topUseLogParams);

				// Only an error response flips the result; a response without an error leaves it
				// true.
				if (response.IsError) {
					succeeded = false;
					log.Error(string.Format(ResourceLookup.GetString2(216098), trade.TradeNo, response.SubErrMsg, response.ErrMsg));
				}
			} catch (Exception ex) {
				succeeded = false;
				// The exception text is logged, not returned, so callers see only false.
				log.Error(ResourceLookup.GetString2(216212) + ex.Message);
			}
			return succeeded;
		}

		/// <summary>
		/// 申请菜鸟电子面单
		/// </summary>
		/// <param name="trade">订单实体</param>
		/// <param name="mergedTrades">合并的订单</param>
		/// <param name="template">面单模板</param>
		/// <returns></returns>
		internal string ApplyCainiaoWaybill(TradeInfo trade, List<TradeInfo> mergedTrades, CNTemplate template) {
			// Every path returns a string: empty on success, and otherwise a resource message, the
			// API error text or an exception message.
			try {
				var loginInfo = ShopLoader.GetLoginInfo();
				// With no login the method returns a message at once, before any request is built.
				if (loginInfo == null) {
					return ResourceLookup.GetString2(86968);
				}

				//菜鸟
				var shopTypeCode = ShopTypeInfo.ShopTypeCode(trade.ShopType);

				// Built before the field checks, so SyncSession and TradeSyncService are queried
				// even when validation later fails.
				var topUseLogParams = new TopUseLogParams {
					UserID = loginInfo.SubTaobaoUserNick,
					UserIP = SyncSession.FetchResponseBody(),
					Ati = TradeSyncService.GetAti()
				};

				// The checks run in a fixed order and the first failure decides the returned
				// message. For example, a trade with no province and no phone returns the province
				// message.
				if (String.IsNullOrWhiteSpace(trade.ReceiverState)) {
					return ResourceLookup.GetString2(87010);
				}

				// Fails only when both the mobile and the landline are missing; either one is
				// enough.
				if (String.IsNullOrEmpty(trade.ReceiverMobile) && String.IsNullOrEmpty(trade.ReceiverPhone)) {
					return ResourceLookup.GetString2(87058);
				}
				if (String.IsNullOrEmpty(trade.ReceiverName)) {
					return ResourceLookup.GetString2(87090);
				}
				if (String.IsNullOrEmpty(trade.ReceiverAddress)) {
					return ResourceLookup.GetString2(87114);
				}

				//发件人地址
				CainiaoWaybillIiGetRequest.AddressDtoDomain senderAddress = new CainiaoWaybillIiGetRequest.AddressDtoDomain {
					Province = loginInfo.ShopState,
					City = loginInfo.ShopCity,
					District = loginInfo.ShopDistrict,
					Detail = loginInfo.ShopAddress,
					Town = string.Empty
				};

				//收件人地址
				CainiaoWaybillIiGetRequest.AddressDtoDomain recipientAddress = new CainiaoWaybillIiGetRequest.AddressDtoDomain {
					Province = trade.ReceiverState,
					City = trade.ReceiverCity,
					District = string.IsNullOrWhiteSpace(trade.ReceiverDistrict) ? trade.ReceiverCity : trade.ReceiverDistrict,
					Detail = trade.ReceiverAddress,
					Town = string.Empty
				};

				// The request object is filled in step by step below and sent once.
				CainiaoWaybillIiGetRequest req = new CainiaoWaybillIiGetRequest();

				CainiaoWaybillIiGetRequest.WaybillCloudPrintApplyNewRequestDomain waybillCloudPrintApplyNewRequestObj =
					new CainiaoWaybillIiGetRequest.WaybillCloudPrintApplyNewRequestDomain();
				//订单信息
				waybillCloudPrintApplyNewRequestObj.CpCode = template.CpCode;
				// The product code is a fixed resource value; the form-based apply sets none.
				waybillCloudPrintApplyNewRequestObj.ProductCode = ResourceLookup.GetString2(216278);

				// Mobile falls back to the landline, while Phone always carries the raw landline
				// value, which may be empty.
				CainiaoWaybillIiGetRequest.UserInfoDtoDomain sender = new CainiaoWaybillIiGetRequest.UserInfoDtoDomain {
					Address = senderAddress,
					Mobile = String.IsNullOrEmpty(loginInfo.SenderMobile) ? loginInfo.SenderPhone : loginInfo.SenderMobile,
					Name = loginInfo.SenderName,
					Phone = loginInfo.SenderPhone
				};
				waybillCloudPrintApplyNewRequestObj.Sender = sender;

				var tradeOrderInfoDtos = new List<CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain>();
				// The single trade entry is added to the list before it is filled; the list holds
				// a reference, so the later property assignments still reach the request.
				CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain tradeOrderInfoDtosObj = new CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain();
				tradeOrderInfoDtos.Add(tradeOrderInfoDtosObj);
				tradeOrderInfoDtosObj.LogisticsServices = "";
				// Joins PrintNo with the current tick count, so two calls for the same print
				// number send different object ids.
				tradeOrderInfoDtosObj.ObjectId = trade.PrintNo + DateTime.Now.Ticks;
				//订单内容信息
				CainiaoWaybillIiGetRequest.OrderInfoDtoDomain orderInfoObj = new CainiaoWaybillIiGetRequest.OrderInfoDtoDomain();
				orderInfoObj.OrderChannelsType = shopTypeCode;
				string tradeNoText = string.Empty;
				//订单渠道
				orderInfoObj.TradeOrderList = trade.TradeNo.Split(new Char[] { '#' }).ToList();
				// Each merged trade adds a separator followed by its id, so the text begins with a
				// separator.
				foreach (TradeInfo item in mergedTrades) {
					tradeNoText += ResourceLookup.GetString2(20680) + item.TradeId;
				}
				tradeOrderInfoDtosObj.OrderInfo = orderInfoObj;


				CainiaoWaybillIiGetRequest.PackageInfoDtoDomain package = new CainiaoWaybillIiGetRequest.PackageInfoDtoDomain();
				// Substring(1) drops the first character of the built text. With an empty
				// mergedTrades the text is empty and Substring(1) throws; the catch then returns
				// the exception message.
				List<OrderInfo> lstOrder = orderBll.GetModelList(string.Format(ResourceLookup.GetString2(87142), tradeNoText.Substring(1)));
				List<CainiaoWaybillIiGetRequest.ItemDomain> lstItems = new List<CainiaoWaybillIiGetRequest.ItemDomain>();
				int itemFlag = 1;
				// Groups order lines into at most 8 package items keyed by the name after
				// truncation to 40 characters; a line whose name is already present only adds its
				// DealCount to that item.
				foreach (var o in lstOrder) {
					var tempGoodsName = TextHelpers.TruncateText(o.ItemName, 40, true);
					var tempGoodsCount = o.DealCount;
					// Matching is exact string equality on the truncated name, so two names that
					// differ only after the 40th character merge into one item.
					var curItem = lstItems.FirstOrDefault(o1 => o1.Name.Equals(tempGoodsName));
					if (curItem != null) {
						curItem.Count += tempGoodsCount;
						continue;
					}
					// itemFlag starts at 1 and is 9 after eight items are added, so a ninth
					// distinct name ends the loop. Lines after that point are not read at all,
					// even ones whose name matches an existing item.
					if (itemFlag > 8) {
						break;
					}
					var item = new CainiaoWaybillIiGetRequest.ItemDomain { Name = tempGoodsName, Count = tempGoodsCount };
					lstItems.Add(item);
					itemFlag++;
				}
				package.Items = lstItems;
				tradeOrderInfoDtosObj.PackageInfo = package;

				// 收件人信息
				CainiaoWaybillIiGetRequest.UserInfoDtoDomain recipient = new CainiaoWaybillIiGetRequest.UserInfoDtoDomain {
					Address = recipientAddress,
					Mobile = trade.ReceiverMobile,
					Name = trade.ReceiverName,
					Phone = String.IsNullOrEmpty(trade.ReceiverMobile) ? trade.ReceiverPhone : trade.ReceiverMobile
				};
				tradeOrderInfoDtosObj.Recipient = recipient;
				// The template URL and carrier code both come from the CNTemplate here; the
				// form-based variant uses a fixed resource URL.
				tradeOrderInfoDtosObj.TemplateUrl = template.TemplateUrl;
				tradeOrderInfoDtosObj.UserId = loginInfo.SellerId;
				waybillCloudPrintApplyNewRequestObj.TradeOrderInfoDtos = tradeOrderInfoDtos;
				req.ParamWaybillCloudPrintApplyNewRequest_ = waybillCloudPrintApplyNewRequestObj;

				// The call runs synchronously on the calling thread.
				var response = ShopSyncService.CreateClient().ExecuteWithSession<CainiaoWaybillIiGetResponse>(req, loginInfo.SessionKey, topUseLogParams);

				if (!response.IsError) {
					// Only the first module is read; the request carries one trade entry.
					trade.DlyBillNo = response.Modules[0].WaybillCode;
					string printData = response.Modules[0].PrintData;

					// PrintData is a JSON string; its routing block supplies the fields copied
					// onto the trade below.
					DillData dillData = JsonConvert.DeserializeObject<DillData>(printData);
					string positionText = dillData.Data.routingInfo.sortation.name;
					if (!String.IsNullOrEmpty(positionText)) {
						// Each routing field is written only when non-empty; an empty value is
						// logged and the trade keeps whatever it held before, unlike the
						// form-based apply, which clears it.
						trade.MailnoPosition = positionText;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(87528), trade.TradeNo));
					}

					string packCenterCode = dillData.Data.routingInfo.consolidation.code;
					if (!String.IsNullOrEmpty(packCenterCode)) {
						log.Info(String.Format(ResourceLookup.GetString2(87686), packCenterCode, trade.DlyBillNo));
						trade.PackageCenterCode = packCenterCode;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(87788), trade.TradeNo));
					}

					string packCenterName = dillData.Data.routingInfo.consolidation.name;
					if (!String.IsNullOrEmpty(packCenterName)) {
						trade.PackageCenterName = packCenterName;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(87888), trade.TradeNo));
					}

					string shippingBranchName = dillData.Data.routingInfo.origin.name;

					if (!String.IsNullOrEmpty(shippingBranchName)) {
						trade.ShippingBranchName = shippingBranchName;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(87988), trade.TradeNo));
					}

					string routeCode = dillData.Data.routingInfo.routeCode;
					if (!String.IsNullOrEmpty(routeCode)) {
						trade.RouteCode = routeCode;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(88078), trade.TradeNo));
					}

					// The carrier code is stored on the trade only after a successful apply.
					trade.DlyCorpCode = template.CpCode;

					return "";
				} else
				{
					string msg = String.Format(ResourceLookup.GetString2(88274), trade.TradeNo, response.SubErrMsg, response.ErrMsg);
					// The retry applies only when the formatted message contains a given resource
					// substring, compared ordinally; other errors return at once without touching
					// retryCount.
					if (msg.IndexOf(ResourceLookup.GetString2(88324), System.StringComparison.Ordinal) >= 0)
					{
						retryCount++;
						log.ErrorFormat(ResourceLookup.GetString2(216314), retryCount, msg);
						if (retryCount > 2)
						{
							retryCount = 0;
						}
						else {
							// Retries by calling the whole method again, which rebuilds the
							// request with a fresh ObjectId and runs the same validation.
							return ApplyCainiaoWaybill(trade, mergedTrades, template);
						}
					}
					// Also reached after the third retry, once retryCount has gone back to 0.
					return msg;
				}
			} catch (Exception ex) {
				log.Error(ResourceLookup.GetString2(216344) + ex.Message);
				// The exception message is returned as the failure text, so the caller sees it as
				// an error string.
				return ex.Message;
			}
		}

		/// <summary>
		/// 按面单模板申请菜鸟电子面单
		/// </summary>
		/// <param name="trade">订单实体</param>
		/// <param name="mergedTrades">合并的订单</param>
		/// <param name="dlyForm">面单模板</param>
		/// <param name="threePlTiming">时效标记</param>
		/// <returns></returns>
		internal string ApplyCainiaoWaybillByForm(TradeInfo trade, List<TradeInfo> mergedTrades, UserDlyFormsInfo dlyForm, bool threePlTiming) {
			// Follows the same steps as ApplyCainiaoWaybill but takes its carrier from the form,
			// adds value-added services from configuration, and blanks routing fields that are
			// missing.
			try {
				var loginInfo = ShopLoader.GetLoginInfo();
				if (loginInfo == null) {
					return ResourceLookup.GetString2(86968);
				}

				//菜鸟
				var shopTypeCode = ShopTypeInfo.ShopTypeCode(trade.ShopType);

				var topUseLogParams = new TopUseLogParams {
					UserID = loginInfo.SubTaobaoUserNick,
					UserIP = SyncSession.FetchResponseBody(),
					Ati = TradeSyncService.GetAti()
				};

				if (String.IsNullOrWhiteSpace(trade.ReceiverState)) {
					return ResourceLookup.GetString2(87010);
				}

				if (String.IsNullOrEmpty(trade.ReceiverMobile) && String.IsNullOrEmpty(trade.ReceiverPhone)) {
					return ResourceLookup.GetString2(87058);
				}
				if (String.IsNullOrEmpty(trade.ReceiverName)) {
					return ResourceLookup.GetString2(87090);
				}
				if (String.IsNullOrEmpty(trade.ReceiverAddress)) {
					return ResourceLookup.GetString2(87114);
				}

				//发件人地址
				CainiaoWaybillIiGetRequest.AddressDtoDomain senderAddress = new CainiaoWaybillIiGetRequest.AddressDtoDomain {
					Province = loginInfo.ShopState,
					City = loginInfo.ShopCity,
					District = loginInfo.ShopDistrict,
					Detail = loginInfo.ShopAddress,
					Town = string.Empty
				};

				//收件人地址
				CainiaoWaybillIiGetRequest.AddressDtoDomain recipientAddress =
					new CainiaoWaybillIiGetRequest.AddressDtoDomain {
						Province = trade.ReceiverState,
						City = trade.ReceiverCity,
						District = String.IsNullOrWhiteSpace(trade.ReceiverDistrict) ? trade.ReceiverCity : trade.ReceiverDistrict,
						Detail = trade.ReceiverAddress,
						Town = string.Empty
					};

				CainiaoWaybillIiGetRequest req = new CainiaoWaybillIiGetRequest();

				CainiaoWaybillIiGetRequest.WaybillCloudPrintApplyNewRequestDomain waybillCloudPrintApplyNewRequestObj =
					new CainiaoWaybillIiGetRequest.WaybillCloudPrintApplyNewRequestDomain();
				// The carrier code comes from the form's code; no product code is set in this
				// variant.
				waybillCloudPrintApplyNewRequestObj.CpCode = dlyForm.DlyCorpTBCode;

				CainiaoWaybillIiGetRequest.UserInfoDtoDomain sender = new CainiaoWaybillIiGetRequest.UserInfoDtoDomain {
					Address = senderAddress,
					Mobile = String.IsNullOrEmpty(loginInfo.SenderMobile) ? loginInfo.SenderPhone : loginInfo.SenderMobile,
					Name = loginInfo.SenderName,
					Phone = loginInfo.SenderPhone
				};
				waybillCloudPrintApplyNewRequestObj.Sender = sender;
				// The timing flag from the caller is passed through unchanged.
				waybillCloudPrintApplyNewRequestObj.ThreePlTiming = threePlTiming;

				var tradeOrderInfoDtos = new List<CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain>();
				CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain tradeOrderInfoDtosObj = new CainiaoWaybillIiGetRequest.TradeOrderInfoDtoDomain();
				tradeOrderInfoDtos.Add(tradeOrderInfoDtosObj);
				// Splits the merged trade number on '#' in the same way as the template-based
				// apply.
				List<string> tradeOrderList = trade.TradeNo.Split(new Char[] { '#' }).ToList();
				tradeOrderInfoDtosObj.ObjectId = trade.PrintNo + DateTime.Now.Ticks;
				//订单内容信息
				CainiaoWaybillIiGetRequest.OrderInfoDtoDomain orderInfoObj = new CainiaoWaybillIiGetRequest.OrderInfoDtoDomain();
				orderInfoObj.OrderChannelsType = shopTypeCode;
				string tradeNoText = string.Empty;
				orderInfoObj.TradeOrderList = tradeOrderList;
				// Sums SellerRecvRefund over all merged trades. The total is written into the
				// cash-on-delivery and receiver-pay service entries; for example, 10.5 and 4 give
				// 14.5.
				double refundTotal = 0d;
				foreach (TradeInfo item in mergedTrades) {
					tradeNoText += ResourceLookup.GetString2(20680) + item.TradeId;
					refundTotal += item.SellerRecvRefund;
				}
				tradeOrderInfoDtosObj.OrderInfo = orderInfoObj;

				// 物流服务信息
				string expressServiceText = AppConfigHelper.ReadConfigValue(string.Format(ResourceLookup.GetString2(20654), dlyForm.UserFormId));
				if (!String.IsNullOrEmpty(expressServiceText)) {
					// When the key is missing or empty, or the JSON yields null, LogisticsServices
					// is left unset for this request.
					ExpressService expressService = JsonConvert.DeserializeObject<ExpressService>(expressServiceText);
					if (expressService != null) {
						List<string> logisticsServices = new List<string>();
						if (!String.IsNullOrEmpty(expressService.PAYMENT_TYPE)) {
							// Each enabled service adds one fragment of a prefix, the value and a
							// shared suffix; the fragments are joined below.
							logisticsServices.Add(ResourceLookup.GetString2(216410) + expressService.PAYMENT_TYPE + ResourceLookup.GetString2(216468));
						}
						// Timed delivery is added for any non-empty value except one resource
						// value, and the value is written into the fragment.
						if (!String.IsNullOrEmpty(expressService.TIMEDDELIVERY) && !expressService.TIMEDDELIVERY.Equals(ResourceLookup.GetString2(20724))) {
							logisticsServices.Add(ResourceLookup.GetString2(216478) + expressService.TIMEDDELIVERY + ResourceLookup.GetString2(216468));
						}
						// The flag-style services are added only when their setting equals one
						// specific resource value; any other value omits them.
						if (!String.IsNullOrEmpty(expressService.SVC_COD) && expressService.SVC_COD.Equals(ResourceLookup.GetString2(20740))) {
							logisticsServices.Add(ResourceLookup.GetString2(216540) + refundTotal + ResourceLookup.GetString2(216468));
						}
						if (!String.IsNullOrEmpty(expressService.DELIVERY_HEAVY) && expressService.DELIVERY_HEAVY.Equals(ResourceLookup.GetString2(20740))) {
							logisticsServices.Add(ResourceLookup.GetString2(216588));
						}
						if (!String.IsNullOrEmpty(expressService.SVC_PRIOR_DELIVERY) && expressService.SVC_PRIOR_DELIVERY.Equals(ResourceLookup.GetString2(20740))) {
							logisticsServices.Add(ResourceLookup.GetString2(216632));
						}
						if (!String.IsNullOrEmpty(expressService.SVC_VIP) && expressService.SVC_VIP.Equals(ResourceLookup.GetString2(20740))) {
							logisticsServices.Add(ResourceLookup.GetString2(216684));
						}
						if (!String.IsNullOrEmpty(expressService.SVC_RECEIVER_PAY) && expressService.SVC_RECEIVER_PAY.Equals(ResourceLookup.GetString2(20740))) {
							// Receiver-pay uses the same refund total as cash on delivery.
							logisticsServices.Add(ResourceLookup.GetString2(216714) + refundTotal + ResourceLookup.GetString2(216468));
						}
						// Wraps the joined fragments in a resource prefix and suffix; with no
						// enabled services the result is the prefix and suffix with nothing
						// between them.
						tradeOrderInfoDtosObj.LogisticsServices = ResourceLookup.GetString2(216780) + String.Join(ResourceLookup.GetString2(20680), logisticsServices) + ResourceLookup.GetString2(216786);
					}
				}

				CainiaoWaybillIiGetRequest.PackageInfoDtoDomain package = new CainiaoWaybillIiGetRequest.PackageInfoDtoDomain();
				List<OrderInfo> lstOrder = orderBll.GetModelList(string.Format(ResourceLookup.GetString2(87142), tradeNoText.Substring(1)));
				List<CainiaoWaybillIiGetRequest.ItemDomain> lstItems = new List<CainiaoWaybillIiGetRequest.ItemDomain>();
				int itemFlag = 1;
				foreach (var o in lstOrder) {
					var tempGoodsName = TextHelpers.TruncateText(o.ItemName, 40, true);
					var tempGoodsCount = o.DealCount;
					var curItem = lstItems.FirstOrDefault(o1 => o1.Name.Equals(tempGoodsName));
					if (curItem != null) {
						curItem.Count += tempGoodsCount;
						continue;
					}
					if (itemFlag > 8) {
						break;
					}
					var item = new CainiaoWaybillIiGetRequest.ItemDomain { Name = tempGoodsName, Count = tempGoodsCount };
					lstItems.Add(item);
					itemFlag++;
				}
				package.Items = lstItems;
				tradeOrderInfoDtosObj.PackageInfo = package;

				// 收件人信息
				CainiaoWaybillIiGetRequest.UserInfoDtoDomain recipient =
					new CainiaoWaybillIiGetRequest.UserInfoDtoDomain {
						Address = recipientAddress,
						Mobile = trade.ReceiverMobile,
						Name = trade.ReceiverName,
						Phone = (String.IsNullOrEmpty(trade.ReceiverMobile) ? trade.ReceiverPhone : trade.ReceiverMobile)
					};
				tradeOrderInfoDtosObj.Recipient = recipient;
				// The template URL is a fixed resource value, not taken from the form.
				tradeOrderInfoDtosObj.TemplateUrl = ResourceLookup.GetString2(87178);
				tradeOrderInfoDtosObj.UserId = loginInfo.SellerId;
				waybillCloudPrintApplyNewRequestObj.TradeOrderInfoDtos = tradeOrderInfoDtos;
				req.ParamWaybillCloudPrintApplyNewRequest_ = waybillCloudPrintApplyNewRequestObj;

				var response = ShopSyncService.CreateClient().ExecuteWithSession<CainiaoWaybillIiGetResponse>(req, loginInfo.SessionKey, topUseLogParams);

				if (!response.IsError) {
					trade.DlyBillNo = response.Modules[0].WaybillCode;
					string printData = response.Modules[0].PrintData;

					DillData dillData = JsonConvert.DeserializeObject<DillData>(printData);
					// The shipping-option block can be absent; when it is, CodeValue, CodeTitle
					// and the service fields on the trade are left as they were.
					if (dillData.Data.shippingOption != null) {
						//阿里菜鸟官方数据
						trade.CodeValue = dillData.Data.shippingOption.code;
						trade.CodeTitle = dillData.Data.shippingOption.title;
						var services = dillData.Data.shippingOption.services;
						if (services != null) {
							// The else-if means SVC_COD is set only when the promise-delivery
							// entry is absent; PROMISED_DELIVERY is read on its own either way.
							if (services.SVCPROMISEDELIVERY != null) {
								trade.SVCPROMISEDELIVERY = services.SVCPROMISEDELIVERY.promise_type;
							} else if (services.CashOnDelivery != null) {
								trade.SVC_COD = services.CashOnDelivery.value;
							}
							if (services.PROMISED_DELIVERY != null) {
								trade.PROMISEDELIVERY = services.PROMISED_DELIVERY.value;
							}
						}
					}
					string positionText = dillData.Data.routingInfo.sortation.name;
					if (!String.IsNullOrEmpty(positionText)) {
						trade.MailnoPosition = positionText;
					} else
					{
						// Missing routing fields are cleared to empty strings here, so data from
						// an earlier waybill cannot stay on the trade.
						trade.MailnoPosition = "";
						log.Info(String.Format(ResourceLookup.GetString2(87528), trade.TradeNo));
					}
					string packCenterCode = dillData.Data.routingInfo.consolidation.code;
					if (!String.IsNullOrEmpty(packCenterCode)) {
						// A code that fails the resource pattern is only logged; it is still
						// stored on the next lines.
						if (!Regex.IsMatch(packCenterCode, ResourceLookup.GetString2(87624))) {
							log.Info(String.Format(ResourceLookup.GetString2(87644), packCenterCode));
						}
						log.Info(String.Format(ResourceLookup.GetString2(87686), packCenterCode, trade.DlyBillNo));
						trade.PackageCenterCode = packCenterCode;
					} else
					{
						trade.PackageCenterCode = "";
						log.Info(String.Format(ResourceLookup.GetString2(87788), trade.TradeNo));
					}

					string packCenterName = dillData.Data.routingInfo.consolidation.name;
					if (!String.IsNullOrEmpty(packCenterName)) {
						trade.PackageCenterName = packCenterName;
					} else
					{
						trade.PackageCenterName = "";
						log.Info(String.Format(ResourceLookup.GetString2(87888), trade.TradeNo));
					}

					string shippingBranchName = dillData.Data.routingInfo.origin.name;
					string shippingBranchCode = dillData.Data.routingInfo.origin.code;

					if (!String.IsNullOrEmpty(shippingBranchName)) {
						trade.ShippingBranchName = shippingBranchName;
						// The branch code is stored only when the branch name is present, and a
						// null code becomes an empty string.
						trade.ShippingBranchCode = shippingBranchCode ?? "";
					} else
					{
						trade.ShippingBranchName = "";
						trade.ShippingBranchCode = "";
						log.Info(String.Format(ResourceLookup.GetString2(87988), trade.TradeNo));
					}

					string routeCode = dillData.Data.routingInfo.routeCode;
					if (!String.IsNullOrEmpty(routeCode)) {
						trade.RouteCode = routeCode;
					} else
					{
						trade.RouteCode = "";
						log.Info(String.Format(ResourceLookup.GetString2(88078), trade.TradeNo));
					}

					// The carrier code is recorded only on success.
					trade.DlyCorpCode = dlyForm.DlyCorpTBCode;
					log.InfoFormat(ResourceLookup.GetString2(88164), trade.TradeNo, trade.DlyBillNo);

					return "";
				}
				else {
					string msg = String.Format(ResourceLookup.GetString2(88274), trade.TradeNo, response.SubErrMsg, response.ErrMsg);
					// Uses the same retry rule as ApplyCainiaoWaybill and shares its counter, so
					// retries already counted by one method reduce those left for the other.
					if (msg.IndexOf(ResourceLookup.GetString2(88324), System.StringComparison.Ordinal) >= 0)
					{
						retryCount++;
						log.ErrorFormat(ResourceLookup.GetString2(88342), retryCount, msg);
						if (retryCount > 2)
						{
							retryCount = 0;
						}
						else {
							// Recurses with the same arguments, including the timing flag.
							return ApplyCainiaoWaybillByForm(trade, mergedTrades, dlyForm, threePlTiming);
						}
					}
					return msg;
				}
			} catch (Exception ex) {
				log.Error(ResourceLookup.GetString2(88432) + ex.Message);
				return ex.Message;
			}
		}

		/// <summary>
		/// 用于修改地址
		/// </summary>
		/// <param name="trade">订单实体</param>
		/// <param name="mergedTrades">合并的订单</param>
		/// <param name="dlyForm">面单模板</param>
		/// <returns></returns>
		internal string UpdateCainiaoWaybill(TradeInfo trade, List<TradeInfo> mergedTrades, UserDlyFormsInfo dlyForm) {
			// Sends a change for an existing waybill number built from the trade's current
			// recipient and order lines. It returns an empty string on success and otherwise the
			// error text.
			try {
				var loginInfo = ShopLoader.GetLoginInfo();
				if (loginInfo == null) {
					return ResourceLookup.GetString2(86968);
				}

				//菜鸟
				var topUseLogParams = new TopUseLogParams {
					UserID = loginInfo.SubTaobaoUserNick,
					UserIP = SyncSession.FetchResponseBody(),
					Ati = TradeSyncService.GetAti()
				};

				//收件人地址
				CainiaoWaybillIiUpdateRequest.AddressDtoDomain recipientAddress =
					new CainiaoWaybillIiUpdateRequest.AddressDtoDomain {
						Province = trade.ReceiverState,
						City = trade.ReceiverCity,
						District = String.IsNullOrWhiteSpace(trade.ReceiverDistrict) ? trade.ReceiverCity : trade.ReceiverDistrict,
						Detail = trade.ReceiverAddress,
						Town = string.Empty
					};
				// This is the only field check in the update path; the address object above is
				// built before it, and the phone, name and detail are not checked.
				if (String.IsNullOrWhiteSpace(trade.ReceiverState)) {
					return ResourceLookup.GetString2(87010);
				}
				CainiaoWaybillIiUpdateRequest req = new CainiaoWaybillIiUpdateRequest();

				CainiaoWaybillIiUpdateRequest.WaybillCloudPrintUpdateRequestDomain waybillCloudPrintUpdateRequestObj =
					new CainiaoWaybillIiUpdateRequest.WaybillCloudPrintUpdateRequestDomain();
				// The carrier code comes from the form, and services are sent as an empty string.
				waybillCloudPrintUpdateRequestObj.CpCode = dlyForm.DlyCorpTBCode;
				waybillCloudPrintUpdateRequestObj.LogisticsServices = "";

				CainiaoWaybillIiUpdateRequest.PackageInfoDtoDomain package =
					new CainiaoWaybillIiUpdateRequest.PackageInfoDtoDomain();
				List<CainiaoWaybillIiUpdateRequest.ItemDomain> lstItems =
					new List<CainiaoWaybillIiUpdateRequest.ItemDomain>();
				// Builds the same separator-led id list as the apply methods; an empty
				// mergedTrades throws at Substring(1) and the exception message is returned.
				string tradeNoText = string.Empty;
				foreach (TradeInfo item in mergedTrades) {
					tradeNoText += ResourceLookup.GetString2(20680) + item.TradeId;
				}
				List<OrderInfo> lstOrder = orderBll.GetModelList(string.Format(ResourceLookup.GetString2(87142), tradeNoText.Substring(1)));
				int itemFlag = 1;
				foreach (var o in lstOrder) {
					var tempGoodsName = TextHelpers.TruncateText(o.ItemName, 40, true);
					var tempGoodsCount = o.DealCount;
					var curItem = lstItems.FirstOrDefault(o1 => o1.Name.Equals(tempGoodsName));
					if (curItem != null) {
						curItem.Count += tempGoodsCount;
						continue;
					}
					if (itemFlag > 8) {
						break;
					}
					var item = new CainiaoWaybillIiUpdateRequest.ItemDomain { Name = tempGoodsName, Count = tempGoodsCount };
					lstItems.Add(item);
					itemFlag++;
				}
				package.Items = lstItems;
				waybillCloudPrintUpdateRequestObj.PackageInfo = package;
				// 收件人信息
				CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain recipient =
					new CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain {
						Address = recipientAddress,
						Mobile = trade.ReceiverMobile,
						Name = trade.ReceiverName,
						Phone = (String.IsNullOrEmpty(trade.ReceiverMobile) ? trade.ReceiverPhone : trade.ReceiverMobile)
					};
				waybillCloudPrintUpdateRequestObj.Recipient = recipient;

				//发件人信息
				CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain sender =
					new CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain {
						Mobile = loginInfo.SenderMobile,
						Name = loginInfo.SenderName,
						Phone = loginInfo.SenderPhone
					};
				waybillCloudPrintUpdateRequestObj.Sender = sender;
				waybillCloudPrintUpdateRequestObj.TemplateUrl = ResourceLookup.GetString2(87178);
				// The existing waybill number on the trade identifies which waybill the service
				// updates.
				waybillCloudPrintUpdateRequestObj.WaybillCode = trade.DlyBillNo;
				// The object id is built from TradeNo, not PrintNo as in the apply methods, plus
				// the tick count.
				waybillCloudPrintUpdateRequestObj.ObjectId = trade.TradeNo + DateTime.Now.Ticks;
				req.ParamWaybillCloudPrintUpdateRequest_ = waybillCloudPrintUpdateRequestObj;

				var response = ShopSyncService.CreateClient().ExecuteWithSession<CainiaoWaybillIiUpdateResponse>(req, loginInfo.SessionKey, topUseLogParams);

				if (!response.IsError) {
					// The update response carries the waybill code and print data at its top
					// level, not in a module list.
					trade.DlyBillNo = response.WaybillCode;
					string printData = response.PrintData;

					DillData dillData = JsonConvert.DeserializeObject<DillData>(printData);
					string positionText = dillData.Data.routingInfo.sortation.name;
					// Only the shipping code and title are copied; service entries are not read on
					// update.
					if (dillData.Data.shippingOption != null) {
						//阿里菜鸟官方数据
						trade.CodeValue = dillData.Data.shippingOption.code;
						trade.CodeTitle = dillData.Data.shippingOption.title;
					}
					// Empty routing values are logged and the trade's previous values are kept.
					if (!String.IsNullOrEmpty(positionText)) {
						trade.MailnoPosition = positionText;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(216792), trade.TradeNo));
					}
					string packCenterCode = dillData.Data.routingInfo.consolidation.code;
					if (!String.IsNullOrEmpty(packCenterCode)) {
						if (!Regex.IsMatch(packCenterCode, ResourceLookup.GetString2(87624))) {
							log.Info(String.Format(ResourceLookup.GetString2(216894), packCenterCode));
						}
						log.Info(String.Format(ResourceLookup.GetString2(217002), packCenterCode, trade.DlyBillNo));
						trade.PackageCenterCode = packCenterCode;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(217110), trade.TradeNo));
					}

					string packCenterName = dillData.Data.routingInfo.consolidation.name;
					if (!String.IsNullOrEmpty(packCenterName)) {
						trade.PackageCenterName = packCenterName;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(217216), trade.TradeNo));
					}

					string shippingBranchName = dillData.Data.routingInfo.origin.name;

					if (!String.IsNullOrEmpty(shippingBranchName)) {
						trade.ShippingBranchName = shippingBranchName;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(217322), trade.TradeNo));
					}

					string routeCode = dillData.Data.routingInfo.routeCode;
					if (!String.IsNullOrEmpty(routeCode)) {
						trade.RouteCode = routeCode;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(217418), trade.TradeNo));
					}

					return "";
				}
				else {
					string erroinfo = String.Format(ResourceLookup.GetString2(217510), trade.TradeNo, response.SubErrMsg, response.ErrMsg);
					log.Error(erroinfo);
					// Only SubErrMsg is returned, with no retry; the full formatted text goes to
					// the log.
					return response.SubErrMsg;
				}
			} catch (Exception ex) {
				log.Error(ResourceLookup.GetString2(217626) + ex.Message);
				return ex.Message;
			}
		}

		/// <summary>
		/// 用于修改地址
		/// </summary>
		/// <param name="trade">订单实体</param>
		/// <param name="mergedTrades">合并的订单</param>
		/// <param name="template">面单模板</param>
		/// <returns></returns>
		internal string UpdateCainiaoWaybillByTemplate(TradeInfo trade, List<TradeInfo> mergedTrades, CNTemplate template) {
			// Matches UpdateCainiaoWaybill except that the carrier code and template URL come from
			// the CNTemplate, and the error log line has an extra prefix.
			try {
				var loginInfo = ShopLoader.GetLoginInfo();
				if (loginInfo == null) {
					return ResourceLookup.GetString2(86968);
				}

				//菜鸟
				var topUseLogParams = new TopUseLogParams {
					UserID = loginInfo.SubTaobaoUserNick,
					UserIP = SyncSession.FetchResponseBody(),
					Ati = TradeSyncService.GetAti()
				};

				//收件人地址
				CainiaoWaybillIiUpdateRequest.AddressDtoDomain recipientAddress =
					new CainiaoWaybillIiUpdateRequest.AddressDtoDomain {
						Province = trade.ReceiverState,
						City = trade.ReceiverCity,
						District = String.IsNullOrWhiteSpace(trade.ReceiverDistrict) ? trade.ReceiverCity : trade.ReceiverDistrict,
						Detail = trade.ReceiverAddress,
						Town = string.Empty
					};
				if (String.IsNullOrWhiteSpace(trade.ReceiverState)) {
					return ResourceLookup.GetString2(87010);
				}
				CainiaoWaybillIiUpdateRequest req = new CainiaoWaybillIiUpdateRequest();

				CainiaoWaybillIiUpdateRequest.WaybillCloudPrintUpdateRequestDomain waybillCloudPrintUpdateRequestObj =
					new CainiaoWaybillIiUpdateRequest.WaybillCloudPrintUpdateRequestDomain();
				// The template supplies the carrier code here.
				waybillCloudPrintUpdateRequestObj.CpCode = template.CpCode;
				waybillCloudPrintUpdateRequestObj.LogisticsServices = "";

				CainiaoWaybillIiUpdateRequest.PackageInfoDtoDomain package =
					new CainiaoWaybillIiUpdateRequest.PackageInfoDtoDomain();
				List<CainiaoWaybillIiUpdateRequest.ItemDomain> lstItems =
					new List<CainiaoWaybillIiUpdateRequest.ItemDomain>();
				string tradeNoText = string.Empty;
				foreach (TradeInfo item in mergedTrades) {
					tradeNoText += ResourceLookup.GetString2(20680) + item.TradeId;
				}
				List<OrderInfo> lstOrder = orderBll.GetModelList(string.Format(ResourceLookup.GetString2(87142), tradeNoText.Substring(1)));
				int itemFlag = 1;
				foreach (var o in lstOrder) {
					var tempGoodsName = TextHelpers.TruncateText(o.ItemName, 40, true);
					var tempGoodsCount = o.DealCount;
					var curItem = lstItems.FirstOrDefault(o1 => o1.Name.Equals(tempGoodsName));
					if (curItem != null) {
						curItem.Count += tempGoodsCount;
						continue;
					}
					if (itemFlag > 8) {
						break;
					}
					var item = new CainiaoWaybillIiUpdateRequest.ItemDomain { Name = tempGoodsName, Count = tempGoodsCount };
					lstItems.Add(item);
					itemFlag++;
				}
				package.Items = lstItems;
				waybillCloudPrintUpdateRequestObj.PackageInfo = package;

				// 收件人信息
				CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain recipient =
					new CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain {
						Address = recipientAddress,
						Mobile = trade.ReceiverMobile,
						Name = trade.ReceiverName,
						Phone = (String.IsNullOrEmpty(trade.ReceiverMobile) ? trade.ReceiverPhone : trade.ReceiverMobile)
					};
				waybillCloudPrintUpdateRequestObj.Recipient = recipient;

				//发件人信息
				CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain sender =
					new CainiaoWaybillIiUpdateRequest.UserInfoDtoDomain {
						Mobile = loginInfo.SenderMobile,
						Name = loginInfo.SenderName,
						Phone = loginInfo.SenderPhone
					};
				waybillCloudPrintUpdateRequestObj.Sender = sender;
				// The template URL comes from the template here, not from a resource value.
				waybillCloudPrintUpdateRequestObj.TemplateUrl = template.TemplateUrl;
				waybillCloudPrintUpdateRequestObj.WaybillCode = trade.DlyBillNo;
				waybillCloudPrintUpdateRequestObj.ObjectId = trade.TradeNo + DateTime.Now.Ticks;
				req.ParamWaybillCloudPrintUpdateRequest_ = waybillCloudPrintUpdateRequestObj;


				var response = ShopSyncService.CreateClient().ExecuteWithSession<CainiaoWaybillIiUpdateResponse>(req, loginInfo.SessionKey, topUseLogParams);

				if (!response.IsError) {
					trade.DlyBillNo = response.WaybillCode;
					string printData = response.PrintData;

					DillData dillData = JsonConvert.DeserializeObject<DillData>(printData);
					string positionText = dillData.Data.routingInfo.sortation.name;
					if (dillData.Data.shippingOption != null) {
						//阿里菜鸟官方数据
						trade.CodeValue = dillData.Data.shippingOption.code;
						trade.CodeTitle = dillData.Data.shippingOption.title;
					}
					if (!String.IsNullOrEmpty(positionText)) {
						trade.MailnoPosition = positionText;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(216792), trade.TradeNo));
					}

					string packCenterCode = dillData.Data.routingInfo.consolidation.code;
					if (!String.IsNullOrEmpty(packCenterCode)) {
						if (!Regex.IsMatch(packCenterCode, ResourceLookup.GetString2(87624))) {
							log.Info(String.Format(ResourceLookup.GetString2(216894), packCenterCode));
						}
						log.Info(String.Format(ResourceLookup.GetString2(217002), packCenterCode, trade.DlyBillNo));
						trade.PackageCenterCode = packCenterCode;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(217110), trade.TradeNo));
					}

					string packCenterName = dillData.Data.routingInfo.consolidation.name;
					if (!String.IsNullOrEmpty(packCenterName)) {
						trade.PackageCenterName = packCenterName;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(217216), trade.TradeNo));
					}

					string shippingBranchName = dillData.Data.routingInfo.origin.name;

					if (!String.IsNullOrEmpty(shippingBranchName)) {
						trade.ShippingBranchName = shippingBranchName;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(217322), trade.TradeNo));
					}

					string routeCode = dillData.Data.routingInfo.routeCode;
					if (!String.IsNullOrEmpty(routeCode)) {
						trade.RouteCode = routeCode;
					} else
					{
						log.Info(String.Format(ResourceLookup.GetString2(217418), trade.TradeNo));
					}

					return "";
				}
				else {
					string erroinfo = String.Format(ResourceLookup.GetString2(217734), trade.TradeNo, response.SubErrMsg, response.ErrMsg);

					// The prefix and the formatted error are logged together; the caller gets only
					// SubErrMsg.
					log.Error(ResourceLookup.GetString2(217784) + erroinfo);
					return response.SubErrMsg;
				}
			} catch (Exception ex) {
				log.Error(ResourceLookup.GetString2(217854) + ex.Message);
				return ex.Message;
			}
		}

		/// <summary>
		/// Lists the waybill subscriptions for a carrier code under the current login. An error
		/// response is logged and thrown as an Exception carrying the formatted message, since
		/// there is no catch here.
		/// </summary>
		internal List<CainiaoWaybillIiSearchResponse.WaybillApplySubscriptionInfoDomain> GetWaybillSubscriptions(string cpCode) {
			LoginInfo loginInfo = ShopLoader.GetLoginInfo();
			var topUseLogParams = new TopUseLogParams {
				UserID = loginInfo.SubTaobaoUserNick,
				UserIP = SyncSession.FetchResponseBody(),
				Ati = TradeSyncService.GetAti()
			};
			CainiaoWaybillIiSearchRequest request = new CainiaoWaybillIiSearchRequest();
			request.CpCode = cpCode;
			// A null login from ShopLoader fails before this call, when the log parameters are
			// built.
			var response = ShopSyncService.CreateClient().ExecuteWithSession<CainiaoWaybillIiSearchResponse>(request, loginInfo.SessionKey, topUseLogParams);
			if (!response.IsError) {
				return response.WaybillApplySubscriptionCols;
			} else
			{
				string msg = string.Format(ResourceLookup.GetString2(88528), response.SubErrMsg, response.ErrMsg);
				log.Error(msg);
				// The thrown exception carries both the sub-error and the error text.
				throw new Exception(msg);
			}
		}

		/// <summary>
		/// Same as GetWaybillSubscriptions, but it takes the login from the caller instead of
		/// reading the current one.
		/// </summary>
		internal List<CainiaoWaybillIiSearchResponse.WaybillApplySubscriptionInfoDomain> GetWaybillSubscriptionsForLogin(string cpCode, LoginInfo loginInfo) {
			var topUseLogParams = new TopUseLogParams {
				UserID = loginInfo.SubTaobaoUserNick,
				UserIP = SyncSession.FetchResponseBody(),
				Ati = TradeSyncService.GetAti()
			};
			CainiaoWaybillIiSearchRequest request = new CainiaoWaybillIiSearchRequest();
			request.CpCode = cpCode;
			var response = ShopSyncService.CreateClient().ExecuteWithSession<CainiaoWaybillIiSearchResponse>(request, loginInfo.SessionKey, topUseLogParams);
			if (!response.IsError) {
				return response.WaybillApplySubscriptionCols;
			} else
			{
				string msg = string.Format(ResourceLookup.GetString2(88528), response.SubErrMsg, response.ErrMsg);
				log.Error(msg);
				throw new Exception(msg);
			}
		}

		/// <summary>
		/// Cancels one waybill number for a carrier under the given login. It returns an empty
		/// string when the service reports success, or the logged message when it does not or when
		/// an exception occurs.
		/// </summary>
		internal string CancelCainiaoWaybill(string waybillCode, List<string> waybillCodes, string cpCode, LoginInfo loginInfo) {
			string str = @"";
			try {
				// Only the single waybillCode is placed in the request.
				CainiaoWaybillIiCancelRequest req = new CainiaoWaybillIiCancelRequest { CpCode = cpCode, WaybillCode = waybillCode };
				var topUseLogParams = new TopUseLogParams {
					UserID = loginInfo.SubTaobaoUserNick,
					UserIP = SyncSession.FetchResponseBody(),
					Ati = TradeSyncService.GetAti()
				};

				var response = ShopSyncService.CreateClient().ExecuteWithSession<CainiaoWaybillIiCancelResponse>(req, loginInfo.SessionKey, topUseLogParams);
				// Success is decided by CancelResult alone; the message includes the error and
				// sub-error codes and texts.
				if (!response.CancelResult) {
					string msg = String.Format(ResourceLookup.GetString2(217926), waybillCode, response.ErrCode, response.ErrMsg,
					response.SubErrCode, response.SubErrMsg);
					log.Error(msg);
					str = msg;
				}
			}
			catch (Exception ex) {
				log.Error(ResourceLookup.GetString2(218056) + ex.Message);
				str = ex.Message;
			}
			return str;

		}

		/// <summary>
		/// 菜鸟查询物流信息
		/// </summary>
		internal static WlbWaybillIQuerydetailResponse QueryWaybillDetail(object waybillCode, object cpCode, object login) {
			// The arguments arrive as object and are cast inside the try, so a wrong type fails as
			// an exception that is logged and thrown again.
			try {
				WaybillQueryDetailInfo waybillQueryDetailInfo = new WaybillQueryDetailInfo();
				// The query mode is a fixed value; the waybill is looked up by the single code
				// below.
				waybillQueryDetailInfo.query_by = 0;
				waybillQueryDetailInfo.cp_code = (string)cpCode;
				waybillQueryDetailInfo.waybill_codes = new List<string> { (string)waybillCode };
				WlbWaybillIQuerydetailRequest req = new WlbWaybillIQuerydetailRequest();
				String str = JsonConvert.SerializeObject(waybillQueryDetailInfo);
				req.WaybillDetailQueryRequest = str;

				LoginInfo loginInfo = (LoginInfo)login;
				// Unlike the other calls, no usage-log parameters are passed.
				WlbWaybillIQuerydetailResponse wlbResponse = ShopSyncService.CreateClient().ExecuteWithSession<WlbWaybillIQuerydetailResponse>(req, loginInfo.SessionKey, null);
				return wlbResponse;
			}
			catch (Exception ex) {
				log.Error(ResourceLookup.GetString2(218128) + ex.Message);
				// Rethrows after logging, so callers such as GetRealUserId must handle the
				// failure.
				throw ex;
			}
		}

		///<summary>
		///先通过接口获取到取电子面单号时对应的real_user_id，后期此处可以删掉
		///</summary>
		///<returns></returns>
		[Obsolete("先通过接口获取到取电子面单号时对应的real_user_id，后期此处可以删掉", false)]
		internal static long GetRealUserId(object waybillCode, object cpCode, object login) {
			// Stays 0 when the query errors, reports no success, or throws.
			long realUserId = 0L;
			try {
				WlbWaybillIQuerydetailResponse wlbResponse = QueryWaybillDetail(waybillCode, cpCode, login);
				if (!wlbResponse.IsError && wlbResponse.QuerySuccess) {
					// Reads only the first detail entry, matching the single code that was
					// queried.
					realUserId = wlbResponse.WaybillDetails[0].RealUserId;
				}
			}
			catch (Exception ex)
			{
				// The failure is logged with the waybill code, and 0 is returned instead of
				// throwing.
				log.Error(string.Format(ResourceLookup.GetString2(218176), waybillCode, ex.Message));
			}
			return realUserId;
		}

		/// <summary>
		/// 记录面单打印使用日志
		/// </summary>
		private static void PostPrintUseLog(object logParams, object trade, object url) {
			// The arguments are cast back to their concrete types; a wrong type throws here, on
			// the caller's thread, before any task starts.
			var topUseLogParams = (TopUseLogParams)logParams;
			var tradeInfo = (TradeInfo)trade;
			var requestUrl = (string)url;
			// Only one shop type, compared against a resource value, is logged at all.
			if (!tradeInfo.ShopType.Equals(ResourceLookup.GetString2(92730))) {
				return;
			}
			var nowTime = SyncSession.GetLocalNow();
			// Returns unless the local month is 12 and the day is outside 11 to 13. For example,
			// month 12 day 5 goes on, month 12 day 12 returns, and month 6 returns.
			if (nowTime.Month != 12 || (nowTime.Day >= 11 && nowTime.Day <= 13)) {
				return;
			}
			// The post runs on a background task that the caller does not wait for, so its outcome
			// never reaches PrintWlbWaybill.
			Task.Factory.StartNew(() => {
				// Skips the post when any identifying value is null or empty; UserID also counts
				// as missing when it is whitespace.
				if (topUseLogParams == null
					|| String.IsNullOrEmpty(topUseLogParams.Ati)
					|| String.IsNullOrEmpty(topUseLogParams.UserIP)
					|| String.IsNullOrWhiteSpace(topUseLogParams.UserID)) {
					return;
				}
				try {
					var client = new WebUtils();
					// The request id is the current local time in Unix milliseconds, written as
					// text.
					long timestamp = SignatureHelper.ToUnixTimestampMillis(SyncSession.GetLocalNow());
					var requestID = timestamp.ToString();
					// Entries are added in a fixed order, and both of two keys receive the same
					// encoded request URL.
					TopDictionary mobileLoginInfo = new TopDictionary();
					mobileLoginInfo.Add(ResourceLookup.GetString2(187574), topUseLogParams.UserID);
					mobileLoginInfo.Add(ResourceLookup.GetString2(187590), topUseLogParams.UserIP);
					mobileLoginInfo.Add(ResourceLookup.GetString2(187606), topUseLogParams.Ati);
					mobileLoginInfo.Add(ResourceLookup.GetString2(187616), ResourceLookup.GetString2(97286));
					mobileLoginInfo.Add(ResourceLookup.GetString2(187674), ResourceLookup.GetString2(187692));
					mobileLoginInfo.Add(ResourceLookup.GetString2(329850), requestUrl);
					mobileLoginInfo.Add(ResourceLookup.GetString2(337014), tradeInfo.TradeNo);
					mobileLoginInfo.Add(ResourceLookup.GetString2(337856), requestUrl);
					mobileLoginInfo.Add(ResourceLookup.GetString2(186914), requestID);
					mobileLoginInfo.Add(ResourceLookup.GetString2(187638), ResourceLookup.GetString2(187654));
					// The signature is computed over the entries added so far and is added last,
					// so it covers every other field but not itself; adding entries after this
					// line would leave them unsigned.
					mobileLoginInfo.Add(ResourceLookup.GetString2(187010), SignatureHelper.ComputeSignature(mobileLoginInfo));
					// The response is not read; only an exception matters.
					string response = client.DoPost(ResourceLookup.GetString2(337872), mobileLoginInfo);
				}
				catch (Exception ex) {
					// Failures are logged as warnings and go no further, because nothing waits on
					// the task.
					log.Warn(string.Format(ResourceLookup.GetString2(337956), ex.Message));
				}
			});
		}
	}
}
