/*
 * Requests electronic waybill numbers and print routing data for trades from a remote logistics
 * gateway, looks up a carrier's service subscriptions, and cancels issued waybills. PrintWaybill
 * checks the receiver fields, builds the sender from the current login and the receiver from the
 * trade, gathers goods lines from the stored orders of the merged trades, sends one waybill
 * request and copies the waybill code and routing fields from the returned print JSON onto the
 * TradeInfo it was given. PrintWaybill and DiscardWaybill return an empty string on success and a
 * message on failure, while both subscription queries throw instead. The repeatCount field carries
 * retry state across recursive PrintWaybill calls on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Pac.Api;
using Zenmetra.BLL;
using Zenmetra.Models;
using Pac.Api.Dataobject.Request.TMS_WAYBILL_GET;
using Pac.Api.Dataobject.Response.TMS_WAYBILL_GET;
using Zenmetra.ViewModels;
using Pac.Api.Dataobject.Request.TMS_WAYBILL_SUBSCRIPTION_QUERY;
using Pac.Api.Dataobject.Response.TMS_WAYBILL_SUBSCRIPTION_QUERY;
using Pac.Api.Dataobject.Request.TMS_WAYBILL_DISCARD;
using Pac.Api.Dataobject.Response.TMS_WAYBILL_DISCARD;
using System.Text.RegularExpressions;
using Zenmetra.ViewModels.Models;
using Newtonsoft.Json;
using System.Reflection;
using LoginSupport;
using StringOperations;

namespace WaybillPrinting
{
    /// <summary>
    /// 邮政快递类
    /// </summary>
    class WaybillPrinter
    {
        /// <summary>
        /// Retry counter for PrintWaybill; it lives on the instance, so it is shared by every call
        /// made on one WaybillPrinter object.
        /// </summary>
        int repeatCount = 0;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 获取运单号码和子母件单号
        /// </summary>
        /// <param name="tradeInfo"></param>
        /// <param name="tradeInfoList"></param>
        internal string PrintWaybill(TradeInfo tradeInfo, List<TradeInfo> tradeInfoList, UserDlyFormsInfo userDlyFormsInfo)
        {
            string msg;
            try
            {
                // Without a login there is no session key for the gateway call, so the method
                // stops before any request is built.
                LoginInfo loginInfo = ShopLoader.GetLoginInfo();
                if (loginInfo == null)
                {
                    return "SessionKey已经失效，请重新登录！";
                }
                // The shop type code is sent as the order channel type in the request's order
                // info.
                string shopTypeCode = ShopTypeInfo.ShopTypeCode(tradeInfo.ShopType);//获取店铺类型的值
                if (string.IsNullOrWhiteSpace(tradeInfo.ReceiverState))
                {
                    return "收件人省份信息非法，请检查省份信息是否正确！";
                }
                // Either number is enough; a missing one is sent as an empty string in the
                // receiver DTO.
                if (string.IsNullOrEmpty(tradeInfo.ReceiverMobile) && string.IsNullOrEmpty(tradeInfo.ReceiverPhone))
                {
                    return "没有有效的收件人电话！";
                }
                if (string.IsNullOrEmpty(tradeInfo.ReceiverName))
                {
                    return "收件人姓名不能为空！";
                }
                if (string.IsNullOrEmpty(tradeInfo.ReceiverAddress))
                {
                    return "收件人地址不能为空！";
                }
                // Sender details come from the logged-in shop, not from the trade; null mobile,
                // phone and district are turned into empty strings.
                UserInfoDto sender = new UserInfoDto
                {
                    name = loginInfo.SenderName,
                    mobile = loginInfo.SenderMobile ?? "",
                    phone = loginInfo.SenderPhone ?? "",
                    address = new AddressDto
                    {
                        province = loginInfo.ShopState,
                        city = loginInfo.ShopCity,
                        district = loginInfo.ShopDistrict ??"",
                        town = string.Empty,
                        detail = loginInfo.ShopAddress
                    }

                };
                UserInfoDto receiver = new UserInfoDto//收件人信息
                {
                    name = tradeInfo.ReceiverName,
                    mobile = tradeInfo.ReceiverMobile ?? "",
                    phone = tradeInfo.ReceiverPhone ?? "",
                    address = new AddressDto
                    {
                        province = tradeInfo.ReceiverState,
                        city = tradeInfo.ReceiverCity,
                        district = string.IsNullOrWhiteSpace(tradeInfo.ReceiverDistrict) ? tradeInfo.ReceiverCity : tradeInfo.ReceiverDistrict,
                        town = string.Empty,
                        detail = tradeInfo.ReceiverAddress
                    }
                };

                // Merged trade numbers are joined with '#'; "A#B" becomes the list ["A","B"],
                // while objectId below keeps the whole "A#B" string.
                List<string> tradeNoList = tradeInfo.TradeNo.Split('#').ToList();//处理便利店订单的情况
                string tradeIds = string.Empty;
                double sellerRecvRefund = 0;
                // Builds a comma-led id list: trades 5 and 7 give ",5,7", and Substring(1) below
                // drops the first comma to give "5,7". An empty tradeInfoList leaves an empty
                // string, Substring(1) then throws, and the catch block returns that exception's
                // message.
                foreach (var item in tradeInfoList)
                {
                    tradeIds += "," + item.TradeId;
                    sellerRecvRefund += item.SellerRecvRefund;//允许补差价的订单对应的子订单的买家应付金额之和
                }


                //生成货物信息
                List<OrderInfo> orderInfols = new Zenmetra.BLL.Order().GetModelList(string.Format(@" tradeId in({0})", tradeIds.Substring(1)));
                List<Item> itemsList = new List<Item>{ };

                int itemLineNum = 1;
                foreach (var item in orderInfols)//订单名称
                {

                    // Names are truncated to 40 characters before grouping, so two names that
                    // differ only after that point are merged into one line.
                    string tempGoodsName = TextHelpers.TruncateText(item.ItemName, 40, true);
                    int tempCount = item.DealCount;//总数量

                    // Lines are grouped by truncated name: orders "Tea"×2 and "Tea"×3 become one
                    // item with count 5.
                    Item tempItem = itemsList.FirstOrDefault(o => o.name.Equals(tempGoodsName));//之前是否添加过相同的订单名称
                    if (tempItem != null)//如果添加过相同的订单名称
                    {
                        tempItem.count += tempCount;//该名称数量加上此时的订单数量
                        continue;
                    }
                    else
                    {
                        // itemLineNum starts at 1 and rises after each new line, so it reaches 9
                        // after eight distinct names; the next new name ends the loop, and later
                        // orders are skipped even if their names match an existing line.
                        if (itemLineNum > 8)//经测试，物料信息最多能写8行；
                        {
                            break;
                        }
                        Item orderItem = new Item()
                        {
                            name = tempGoodsName,//订单名称
                            count = tempCount
                        };
                        itemsList.Add(orderItem);
                        itemLineNum++;
                    }
                }

                PackageInfoDto packageInfoDto = new PackageInfoDto
                {
                    items = itemsList,
                };


                TradeOrderInfoDto tradeOrderInfoDto = new TradeOrderInfoDto()
                {
                    objectId = tradeInfo.TradeNo,
                    orderInfo = new OrderInfoDto
                    {
                        orderChannelsType = shopTypeCode,
                        tradeOrderList = tradeNoList
                    },
                    packageInfo = packageInfoDto,
                    recipient = receiver,
                    logisticsServices = "",
                    templateUrl = "http://cloudprint.cainiao.com/template/standard/216153"
                };

                // One request carries a single TradeOrderInfoDto, so the response list is read
                // only at index 0 below.
                TmsWaybillGetRequest request = new TmsWaybillGetRequest
                {
                    cpCode = userDlyFormsInfo.DlyCorpTBCode,
                    sender = sender,
                    tradeOrderInfoDtos = new List<TradeOrderInfoDto> { tradeOrderInfoDto },
                    dmsSorting = false//不需要分拣信息
                };

                // constructs the client instance
                IPacClient client = new DefaultPacClient("https://link.cainiao.com/gateway/link.do", "YOUR_APP_KEY", "YOUR_APP_SECRET");
                //use the client instance to send request
                TmsWaybillGetResponse response = client.Send(request, loginInfo.SessionKey);
                // Only an explicit true counts as success; anything else falls through to the
                // error handling below.
                if (response.Success == true)
                {
                    WaybillCloudPrintResponse UseWaybillint = response.waybillCloudPrintResponseList[0];
                    tradeInfo.DlyBillNo = UseWaybillint.waybillCode;//云打印运单号
                    tradeInfo.DlyCorpCode = userDlyFormsInfo.DlyCorpTBCode;//邮政公司代码
                    // printData is a JSON string inside the response; it is parsed into DillData
                    // to read the shipping option and routing info.
                    string printData = UseWaybillint.printData;
                    DillData dillData = JsonConvert.DeserializeObject<DillData>(printData);
                    // shippingOption can be absent, and then CodeValue, CodeTitle and the service
                    // fields keep their prior values.
                    if (dillData.Data.shippingOption !=null)//顺丰没有这个结果
                    {
                        tradeInfo.CodeValue = dillData.Data.shippingOption.code;
                        tradeInfo.CodeTitle = dillData.Data.shippingOption.title;
                        if (dillData.Data.shippingOption.services!=null)
                        {
                            // The two services are checked with else-if, so when the
                            // promise-delivery service is present the cash-on-delivery value is
                            // not read.
                            if (dillData.Data.shippingOption.services.SVCPROMISEDELIVERY!=null)
                            {
                                tradeInfo.SVCPROMISEDELIVERY = dillData.Data.shippingOption.services.SVCPROMISEDELIVERY.promise_type;//中通有这个结果
                            }
                            else if (dillData.Data.shippingOption.services.CashOnDelivery!=null)
                            {
                                tradeInfo.SVC_COD = dillData.Data.shippingOption.services.CashOnDelivery.value;//圆通
                            }
                        }

                    }
                    //no_mailno_position
                    var no_mailno_position = dillData.Data.routingInfo.sortation.name;
                    // Each routing field below follows one pattern: a non-empty value is copied
                    // onto the trade, otherwise the trade field is set to "" and the gap is
                    // logged.
                    if (!string.IsNullOrEmpty(no_mailno_position))
                    {
                        tradeInfo.MailnoPosition = no_mailno_position;
                    }
                    else
                    {//若有的话，就一定有值，否则连面单也不会出来

                        tradeInfo.MailnoPosition = "";
                        log.Info(string.Format("{0}:运单的快递单号位置信息为空！", tradeInfo.TradeNo));
                    }
                    //package_center_code
                    var package_center_code = dillData.Data.routingInfo.consolidation.code;//包裹中转中心类型是字符串值！
                    if (!string.IsNullOrEmpty(package_center_code))
                    {
                        // The pattern accepts only positive integers without a leading zero, e.g.
                        // "12" matches but "012" or "A1" do not; a mismatch is only logged and the
                        // code is still stored.
                        if (!Regex.IsMatch(package_center_code, @"^[1-9]\d*$"))
                        {
                            log.Info(string.Format("{0}:运单的中转中心类型为非数字：{1}！", tradeInfo.TradeNo, package_center_code));
                        }
                        log.Info(string.Format("{0}:运单的中转中心类型为:{1}，对应的订单号：{2}！", tradeInfo.DlyBillNo, package_center_code, tradeInfo.TradeNo));
                        tradeInfo.PackageCenterCode = package_center_code;
                    }
                    else
                    {
                        tradeInfo.PackageCenterCode = "";
                        log.Info(string.Format("{0}:运单的中转中心类型信息为空！", tradeInfo.TradeNo));
                    }
                    //package_center_name  
                    var package_center_name = dillData.Data.routingInfo.consolidation.name;//中文名称
                    if (!string.IsNullOrEmpty(package_center_name))
                    {
                        tradeInfo.PackageCenterName = package_center_name;
                    }
                    else
                    {
                        tradeInfo.PackageCenterName = "";
                        log.Info(string.Format("{0}:运单的中转中心类型名称信息为空！", tradeInfo.TradeNo));
                    }
                    //origin.name comfrom
                    var shipping_branch_name = dillData.Data.routingInfo.origin.name;
                    var shipping_branch_code = dillData.Data.routingInfo.origin.code;
                    // The branch code is kept only when the branch name is present; with no name
                    // both fields become "".
                    if (!string.IsNullOrEmpty(shipping_branch_name))
                    {
                        tradeInfo.ShippingBranchName = shipping_branch_name;
                        tradeInfo.ShippingBranchCode = shipping_branch_code ?? "";
                    }
                    else
                    {
                        tradeInfo.ShippingBranchName = "";
                        tradeInfo.ShippingBranchCode = "";
                        log.Info(string.Format("{0}:运单的发件城市名称信息为空！", tradeInfo.TradeNo));
                    }
                    //to_destcode
                    var route_code = dillData.Data.routingInfo.routeCode;
                    if (!string.IsNullOrEmpty(route_code))
                    {
                        tradeInfo.RouteCode = route_code;
                    }
                    else
                    {
                        tradeInfo.RouteCode = "";
                        log.Info(string.Format("{0}:运单的目的地中转地代码信息为空！", tradeInfo.TradeNo));
                    }
                    tradeInfo.DlyCorpCode = userDlyFormsInfo.DlyCorpTBCode;//邮政公司代码
                    log.InfoFormat("订单{0}节点面单{1}的打印路由信息获取成功", tradeInfo.TradeNo, tradeInfo.DlyBillNo);
                    // An empty string signals success to the caller; all routing results have
                    // already been written onto tradeInfo.
                    return "";
                }

                // The gateway error code and message are folded into a single string, which is
                // both checked for the retry case and returned.
                string errorMsg = string.Format("订单{0}节点面单打印的路由信息获取失败，错误信息如下：错误码为:{1},错误信息为:{2}", tradeInfo.TradeNo, response.ErrorCode, response.ErrorMsg);
                // Only errors whose text contains this backend-error phrase are retried; every
                // other failure is returned at once.
                if (errorMsg.IndexOf("后台系统错误, 请稍后重试！") >= 0)//遇到该错误时，再次调用
                {
                    repeatCount++;
                    log.ErrorFormat("{0}次尝试获取面单打印数据信息！错误信息:{1}", repeatCount, errorMsg);
                    // Starting from zero, repeated failures give counts 1 and 2, which recurse,
                    // then 3, which resets the counter and returns the error, so at most three
                    // requests are made in a row.
                    if (repeatCount > 2)
                    {
                        repeatCount = 0;//任然不能获取数据，则直接返回返回值
                    }
                    else
                    {
                        return PrintWaybill(tradeInfo, tradeInfoList, userDlyFormsInfo);//重新进入
                    }

                }
                return errorMsg;
            }
            catch (Exception ex)
            {
                log.Error("运单合成出现未知的错误，错误信息：" + ex.Message);
                // Any exception, including one from the order lookup or the JSON parse, is logged
                // and returned as the message instead of being thrown.
                return ex.Message;
            }

        }

        /// <summary>
        /// 获取服务套餐
        /// </summary>
        /// <param name="cpCode"></param>
        /// <returns></returns>
        internal List<WaybillApplySubscriptionInfo> QuerySubscriptions(string cpCode)
        {      
            // The session key comes from the current login; this overload does not check for a
            // null login before using it.
            LoginInfo loginInfo = ShopLoader.GetLoginInfo();
            TmsWaybillSubscriptionQueryRequest request = new TmsWaybillSubscriptionQueryRequest
            {
                cpCode = cpCode
            };
            IPacClient client = new DefaultPacClient("https://link.cainiao.com/gateway/link.do", "YOUR_APP_KEY", "YOUR_APP_SECRET");
            TmsWaybillSubscriptionQueryResponse response = client.Send(request, loginInfo.SessionKey);
            // On success the gateway's subscription list is returned as is; failures are logged
            // and thrown for the caller to catch.
            if (response.Success == true)
            {
                return response.waybillApplySubscriptionCols;
            }
            else
            {
                string errorMsg = string.Format("邮政公司服务套餐获取失败，错误信息如下：错误码为:{0},错误信息为:{1}",response.ErrorCode, response.ErrorMsg);
                log.Error(errorMsg);
                throw new Exception(errorMsg);//由外层捕获
            }
        }

        /// <summary>
        /// 获取服务套餐
        /// </summary>
        /// <param name="cpCode"></param>
        /// <param name="loginInfo"></param>
        /// <returns></returns>
        internal List<WaybillApplySubscriptionInfo> QuerySubscriptionsForLogin(string cpCode,LoginInfo loginInfo)
        {
            TmsWaybillSubscriptionQueryRequest request = new TmsWaybillSubscriptionQueryRequest
            {
                cpCode = cpCode
            };
            IPacClient client = new DefaultPacClient("https://link.cainiao.com/gateway/link.do", "YOUR_APP_KEY", "YOUR_APP_SECRET");
            TmsWaybillSubscriptionQueryResponse response = client.Send(request, loginInfo.SessionKey);
            if (response.Success == true)
            {
                return response.waybillApplySubscriptionCols;
            }
            else
            {
                string errorMsg = string.Format("邮政公司服务套餐获取失败，错误信息如下：错误码为:{0},错误信息为:{1}", response.ErrorCode, response.ErrorMsg);
                log.Error(errorMsg);
                throw new Exception(errorMsg);//由外层捕获
            }
        }

        /// <summary>
        /// 撤销图文面单
        /// </summary>
        /// <param name="cpCode"></param>
        /// <param name="waybillCode"></param>
        /// <param name="sessionKey"></param>
        /// <returns></returns>
        public string DiscardWaybill(string cpCode, string waybillCode, string sessionKey)
        {
            try
            {
                // A blank waybill code returns "" without calling the gateway, which looks the
                // same to the caller as a successful discard.
                if (string.IsNullOrWhiteSpace(waybillCode))
                {
                    return "";
                }
                TmsWaybillDiscardRequest request = new TmsWaybillDiscardRequest();
                request.cpCode = cpCode;
                request.waybillCode = waybillCode;

                IPacClient client = new DefaultPacClient("https://link.cainiao.com/gateway/link.do", "YOUR_APP_KEY", "YOUR_APP_SECRET");

                TmsWaybillDiscardResponse response = client.Send(request, sessionKey);

                bool? isSuccess = response.Success;

                // Success is nullable here; a null result is treated as failure and reported with
                // the gateway's error code and message.
                if (isSuccess != null && isSuccess.Value == true)
                {
                    return "";
                }
                else
                {
                    return string.Format("订单{0}的运单撤销失败,错误信息如下：错误码为:{1},错误信息为:{2}", waybillCode, response.ErrorCode, response.ErrorMsg);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the waybill code and full exception, and only the
                // message text is returned.
                log.ErrorFormat("{0}撤销菜鸟面单时出错，错误信息：{1}", waybillCode, ex);
                return ex.Message;
            }
        }
    }
}
