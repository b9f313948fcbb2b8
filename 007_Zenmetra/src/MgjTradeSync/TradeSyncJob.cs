/*
 * Pulls one shop's orders from a paged remote query and saves them as local trade and order-line
 * records. OnStarting is the producer: for each entry in ShopIdents, or once with a null filter,
 * it clamps the date window, checks the total, then walks the pages and pushes every returned
 * order onto tradeNoQueue. OnStopping is the consumer: it polls the queue, hands each order to
 * StoreSyncKnowledge and reports progress through Login, until syncOver is set, the queue is empty
 * and lastPage has passed the last entry. StoreSyncKnowledge deletes closed orders, skips
 * seller-cancelled ones, and otherwise inserts or, only with IsForceUpdate, rewrites the trade and
 * its order lines in one MySQL transaction.
 */
using BindingBase;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using PddServices;
using RegionLookup;
using Serialization;
using ShopSessions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Services.MGJ;
using Zenmetra.Utilities.Lookup;
using Zenmetra.ViewModels.Models;
using StringOperations;

namespace MgjTradeSync
{
    /// <summary>
    /// Producer and consumer share tradeNoQueue, syncTradeCount, syncOver and lastPage, so one job
    /// instance covers a single run.
    /// </summary>
    internal class TradeSyncJob : ShopSyncBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A decoded response whose status code equals StopStatusCode, or whose message equals
        /// StopStatusMessage, ends the query for the current filter.
        /// </summary>
        private const string StopStatusCode = "STOP_CODE";
        private const string StopStatusMessage = "STOP_MESSAGE";

        /// <summary>
        /// 待同步的订单号队列
        /// </summary>
        private ConcurrentQueue<XiaoDianTrade> tradeNoQueue = new ConcurrentQueue<XiaoDianTrade>();

        /// <summary>
        /// Page size for the real page loop; the first probe request always asks for one record.
        /// </summary>
        private int pageSize = 100;

        /// <summary>
        /// 累计同步交易量
        /// </summary>
        private long syncTradeCount = 0;

        /// <summary>
        /// 是否结束的标记
        /// </summary>
        private bool syncOver = false;

        private Trade tradeBll = new Trade();
        private Zenmetra.BLL.Order orderBll = new Zenmetra.BLL.Order();
        /// <summary>
        /// Backs ShopIdents; each entry is passed as the order-status argument of the remote query.
        /// </summary>
        private List<string> orderStatus;
        /// <summary>
        /// Counts orders that arrived as TRADE_CLOSED, whether or not a local copy existed; it is
        /// shown in the final summary only when above zero.
        /// </summary>
        private int deleteCount;
        /// <summary>
        /// Failed attempts for the trade now being stored; OnStopping resets it to zero before each
        /// dequeued trade.
        /// </summary>
        private int asyncCount;
        /// <summary>
        /// Retry limit shared by the page loop and by StoreSyncKnowledge; a counter must go above
        /// it, so the 31st failure gives up.
        /// </summary>
        private int trySyncCount = 30;
        /// <summary>
        /// One-based position in ShopIdents; after OnStarting's loop it is Count + 1, which the
        /// completion check in OnStopping relies on.
        /// </summary>
        private int lastPage = 1;
        private bool isForceUpdate = false;

        internal List<string> ShopIdents { get => orderStatus; set => orderStatus = value; }

        /// <summary>
        /// 是否强制更新，是否无论是否存在，均更新为拉取最新信息
        /// </summary>
        internal bool IsForceUpdate { get => isForceUpdate; set => isForceUpdate = value; }

        /// <summary>
        /// 执行同步数据
        /// </summary>
        protected override void OnStarting()
        {
            // An empty list still runs one query, with a null status, so the job never does
            // nothing.
            if (ShopIdents.Count == 0)
            {
                SyncTradeByOrderStatus(null);
            }
            else
            {
                for(;lastPage <= ShopIdents.Count; lastPage++)
                {
                    SyncTradeByOrderStatus(ShopIdents[lastPage -1]);
                }
            }
            // Set only after every filter has been paged, so OnStopping cannot finish while pages
            // are still being enqueued.
            syncOver = true;
        }

        private void SyncTradeByOrderStatus(string orderStatus)
        {
            // The window is clamped to start no earlier than 90 days ago plus 5 minutes and to end
            // no later than 3 minutes ago. At 12:00 that is from 12:05 ninety days back up to
            // 11:57 today. The clamp is stored through FromDate/ToDate, so later keys reuse
            // it.
            if (FromDate < DateTime.Now.AddDays(-90).AddMinutes(5))
            {
                FromDate = DateTime.Now.AddDays(-90).AddMinutes(5);
            }
            if (ToDate > DateTime.Now.AddMinutes(-3))
            {
                ToDate = DateTime.Now.AddMinutes(-3);
            }
            SyncTradeByTimeAndOrderStatus(orderStatus, FromDate, ToDate);
        }

        /// <summary>
        /// Queries one page of size 1 first, to learn whether any orders exist, then pages through
        /// them at pageSize and enqueues each order for OnStopping.
        /// </summary>
        private void SyncTradeByTimeAndOrderStatus(string orderStatus, DateTime start, DateTime end)
        {
            var isNext = true;
            ApiResult<string> xiaoDianTradeV2PnResult;
            XiaoDianTradeResult xiaoDianTradeV2Pn = null;
            try
            {
                // Probe request: page 1 with size 1 only reads totalNum; its orders are not
                // enqueued.
                xiaoDianTradeV2PnResult = ZenmetraApiService.SendTimedRecord(Login.ShopIdent, start, end, orderStatus, 1, 1, Login.SessionKey);
                var isSuccess = xiaoDianTradeV2PnResult.result;
                if (!isSuccess)
                {
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, string.Format("查询蘑菇街交易失败：原因{0}", xiaoDianTradeV2PnResult.msg)));
                    return;
                }
                if (string.IsNullOrWhiteSpace(xiaoDianTradeV2PnResult.data))
                {
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, "对应订单列表为空-0成功"));
                    return;
                }
                xiaoDianTradeV2Pn = PayloadDecoder.DeserializePayload<XiaoDianTradeResult>(xiaoDianTradeV2PnResult.data);
                if (xiaoDianTradeV2Pn.status.code.Equals(StopStatusCode) || xiaoDianTradeV2Pn.status.msg.Equals(StopStatusMessage))
                {
                    InvokeTradeListHandler(new ShopLoginEventArgs(Login, "查询蘑菇街交易失败"));
                    return;
                }
                // A total of zero skips the page loop but still counts as a normal finish for this
                // filter.
                if (xiaoDianTradeV2Pn.result.data == null || xiaoDianTradeV2Pn.result.data.totalNum == 0)
                {
                    isNext = false;
                }
            }
            catch (Exception e)
            {
                log.Error("查询蘑菇街交易异常：" + e);
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, "同步交易错误超过30次，出队抛弃当前：" + e.Message));
                return;
            }

            var page = 1;
            var errorCount = 0;
            // Stop rule example with totalNum 250 and pageSize 100: after page 1 (100 < 250) and
            // page 2 (200 < 250) it continues, and after page 3 (300 >= 250) isNext becomes false.
            while (isNext)
            {
                try
                {
                    xiaoDianTradeV2PnResult = ZenmetraApiService.SendTimedRecord(Login.ShopIdent, start, end, orderStatus, page, pageSize, Login.SessionKey);
                    var isSuccess = xiaoDianTradeV2PnResult.result;
                    if (!isSuccess)
                    {
                        var msg = string.Format("查询蘑菇街交易失败：{0}", xiaoDianTradeV2PnResult.msg);
                        // Thrown so that the failure goes through the shared retry path below.
                        throw new Exception(msg);
                    }
                    if(string.IsNullOrWhiteSpace(xiaoDianTradeV2PnResult.data))
                    {
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, "对应订单列表为空-0成功"));
                        return;
                    }
                    xiaoDianTradeV2Pn = PayloadDecoder.DeserializePayload<XiaoDianTradeResult>(xiaoDianTradeV2PnResult.data);
                    if (xiaoDianTradeV2Pn.result.data.openApiOrderDetailResDtos != null)
                    {
                        foreach (var trade in xiaoDianTradeV2Pn.result.data.openApiOrderDetailResDtos)
                        {
                            syncTradeCount++;
                            tradeNoQueue.Enqueue(trade);
                        }
                    }
                    // Also stops when a page returns no order list, even if totalNum says more
                    // remain.
                    isNext = !(xiaoDianTradeV2Pn.result.data.openApiOrderDetailResDtos == null || xiaoDianTradeV2Pn.result.data.totalNum <= 0 || page * pageSize >= xiaoDianTradeV2Pn.result.data.totalNum);
                    // Advanced only on success; a failed request leaves page unchanged, so the
                    // same page is asked for again.
                    page++;
                }
                catch (Exception ex)
                {
                    log.Error("查询蘑菇街交易异常：" + ex);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format("同步交易失败{0}", page)));

                    // errorCount is never reset on success, so the 31 allowed failures add up
                    // across all pages of this filter.
                    errorCount++;
                    if(errorCount > trySyncCount)
                    {
                        InvokeTradeListHandler(new ShopLoginEventArgs(Login, "同步交易错误超过30次，出队抛弃当前：" + ex.Message));
                        errorCount = 0;
                        return;
                    }
                    // Two-second pause before asking for the same page again.
                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// 同步交易
        /// </summary>
        protected override void OnStopping()
        {
            string content = "";
            XiaoDianTrade trade;
            var index = 0;
            try
            {
                // Polls until the producer is done; it never blocks on the queue and instead
                // sleeps 1.5 seconds while nothing is waiting.
                while (true)
                {
                    // All three conditions are needed: syncOver alone could leave queued trades,
                    // and an empty queue alone could just mean the producer has not enqueued yet.
                    if (syncOver && tradeNoQueue.Count == 0 && lastPage > ShopIdents.Count)
                    {
                        string message = "";
                        if (syncTradeCount <= 0)
                        {
                            message = "本次同步结束 -- 总量：0";
                        }
                        else
                        {
                            if (deleteCount <= 0)
                                message = string.Format("本次同步结束 -- 总量：{0}", syncTradeCount);
                            else
                                message = string.Format("本次同步结束 -- 总量：{0} -- {1}", syncTradeCount, deleteCount);
                            // Casts to int for the Login counters; the summary text itself uses
                            // the long value.
                            Login.TradeCount = (int)syncTradeCount;
                            Login.Value = (int)syncTradeCount;
                        }
                        InvokeShopChanged(new ShopLoginEventArgs(Login, message));
                        return;
                    }

                    // syncTradeCount of zero means nothing has been enqueued yet, so it only
                    // reports and waits.
                    if (syncTradeCount == 0 || tradeNoQueue.Count == 0)
                    {
                        InvokeLoginCallback(new ShopLoginEventArgs(Login, "同步中"));
                        Thread.Sleep(1500);
                        continue;
                    }

                    content = "";
                    if (ShopIdents.Count > 1)
                    {
                        // Shows the current filter position. After the producer finishes, lastPage
                        // is Count + 1, so with 3 entries it shows 3/3 rather than 4/3.
                        content = content + string.Format("正在同步：{0}/{1} ", lastPage <= ShopIdents.Count ? lastPage : lastPage - 1, ShopIdents.Count);
                    }
                    content = content + string.Format("{0}/{1}", index + 1, syncTradeCount);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, "同步中：" + content));
                    Login.TradeCount = (int)syncTradeCount;
                    Login.Value = index + 1;

                    // If TryDequeue fails, the loop goes round again and re-checks the exit
                    // conditions.
                    if (!tradeNoQueue.TryDequeue(out trade)) continue;

                    // Gives each trade its own retry budget in StoreSyncKnowledge.
                    asyncCount = 0;
                    StoreSyncKnowledge(trade);
                    // index counts trades handed to StoreSyncKnowledge, including closed, skipped
                    // and abandoned ones, and drives the "index+1 of syncTradeCount" progress.
                    index++;
                }
            }
            catch (Exception ex)
            {
                InvokeTradeListHandler(new ShopLoginEventArgs(Login, "同步交易时出错,请检查是否已连接服务器。"));
                log.Error("同步交易错" + ex);
            }
        }

        /// <summary>
        /// 同步
        /// </summary>
        /// <param name="trade"></param>
        private void StoreSyncKnowledge(XiaoDianTrade trade)
        {
            // Maps one remote order onto a TradeInfo and saves it with its order lines. On any
            // exception it sleeps 2 seconds and calls itself again, up to 30 retries (31 attempts
            // in all) per trade.
            if (trade == null) return;

            TradeInfo tradeInfo;
            var isNew = false;
            try
            {
                var tradeNo = trade.shopOrderId.ToString();
                if(string.IsNullOrEmpty(tradeNo))
                {
                    log.Error("订单号为空");
                    return;
                }

                tradeInfo = tradeBll.GetByTradeNo(Login.ShopId, tradeNo);
                // This status removes the local copy. deleteCount goes up even when nothing was
                // stored locally.
                if(trade.orderStatus == "TRADE_CLOSED" )
                {
                    deleteCount++;
                    if (tradeInfo != null)
                        tradeBll.Delete(tradeInfo.TradeId);
                    return;
                }

                // Seller-cancelled orders are neither saved nor counted in deleteCount, and an
                // existing local copy is left as it is.
                if(trade.orderTags != null && trade.orderTags.Count > 0 && trade.orderTags.Contains("sellerCanceled"))
                {
                    return;
                }

                if (tradeInfo == null)
                {
                    isNew = true;
                    tradeInfo = new TradeInfo();
                    tradeInfo.ShopType = Login.ShopType;
                    tradeInfo.ShopIdent = Login.ShopIdent;
                    tradeInfo.ShopId = Login.ShopId;
                }
                else
                {
                    // Without IsForceUpdate an existing trade is never refreshed; at most it is
                    // made visible again.
                    if (!isForceUpdate)
                    {
                        if (!tradeInfo.Visible)
                        {
                            tradeInfo.Visible = true;
                            tradeBll.Update(tradeInfo);
                        }
                        return;
                    }
                    else
                    {
                        isNew = false;
                    }
                }
                tradeInfo.Visible = true;

                tradeInfo.TradeNo = tradeNo;
                tradeInfo.WuliuId = trade.shipExpressId ?? "";
                tradeInfo.BuyerIdent = trade.buyerAccountId ?? "";
                tradeInfo.BuyerName = trade.buyerName ?? "";
                tradeInfo.BuyerEmail = "";
                
                tradeInfo.Type = trade.shopOrderType;
                tradeInfo.TypeDesc = TradeLookups.ResolveStatusName(trade.shopOrderType);

                tradeInfo.PostFee = 0;

                tradeInfo.PayFeePoint = 0;

                // Remote amounts are divided by 100. Example: shopOrderPrice 9000 with promotions
                // 500 and 500 gives TotalCash 100.0 and PayFeeTotal 90.0.
                tradeInfo.TotalCash = (Convert.ToDouble(trade.shopOrderPrice) + Convert.ToDouble(trade.shopPromotionAmount) + Convert.ToDouble(trade.platformPromotionAmount)) / 100;

                tradeInfo.PayFeeTotal = Convert.ToDouble(trade.shopOrderPrice) / 100;

                tradeInfo.State = trade.orderStatus ?? "";
                tradeInfo.StateInt = (int)TradeLookups.MapTradeStatus(trade);

                tradeInfo.StateDesc = TradeLookups.ResolveRegionName(trade.orderStatus);

                //同步备注
                tradeInfo.BuyerRemark = TextHelpers.TruncateText(trade.buyerComment ?? "", 255, true).Replace("cs_flag:1", "").Replace("cs_flag:2", "");
                tradeInfo.ReceiverName = trade.receiverName ?? "";
                tradeInfo.ReceiverPhone = trade.receiverPhone ?? "";
                tradeInfo.ReceiverMobile = trade.receiverMobile ?? "";
                // An empty time string becomes ConstInfo.MySqlMaxDate; a string DateTime.Parse
                // cannot read throws, and the trade goes to the retry path.
                tradeInfo.CreateTime = string.IsNullOrEmpty(trade.createdStr) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.createdStr);
                tradeInfo.PayTime = string.IsNullOrEmpty(trade.payTimeStr) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.payTimeStr);
                // EndTime, ConsignTime and LastUpdateTime all come from shipTimeStr.
                tradeInfo.EndTime = string.IsNullOrEmpty(trade.shipTimeStr) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.shipTimeStr);
                tradeInfo.ConsignTime = string.IsNullOrEmpty(trade.shipTimeStr) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.shipTimeStr);

                tradeInfo.SellerRemark = TextHelpers.TruncateText(trade.sellerComment, 255, true).Replace("cs_flag:1", "").Replace("cs_flag:2", "");
                // Line breaks in the remark become spaces, so the remark stays on one line before
                // OrderTaker is taken from it.
                tradeInfo.SellerRemark = ToCHNSellerRemark(tradeInfo.SellerRemark);

                tradeInfo.TransportType = TradeLookups.DescribeCode(trade.shipType);

                tradeInfo.InvoiceTitle = "";
                tradeInfo.InvoiceContent = "";

                tradeInfo.ReceiverZip = trade.receiverZip ?? "";

                // The province has "省" removed before it is normalized, and RegionId is later
                // resolved from this normalized value.
                tradeInfo.ReceiverState = RegionResolver.NormalizeRegionCode((trade.receiverProvince ?? "").Replace("省", ""));
                tradeInfo.ReceiverCity = trade.receiverCity ?? "";
                tradeInfo.ReceiverDistrict = trade.receiverArea ?? "";

                tradeInfo.ReceiverAddress = ToCHNSellerRemark(trade.receiverAddress ?? "");
                tradeInfo.CodFee = 0;
                tradeInfo.LastUpdateTime = string.IsNullOrEmpty(trade.shipTimeStr) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(trade.shipTimeStr);
                tradeInfo.CodStatus = "";
                tradeInfo.RegionId = RegionResolver.ResolveRegionId(tradeInfo.ReceiverState, tradeInfo.ReceiverCity, tradeInfo.ReceiverDistrict);
                tradeInfo.RefundStatus = 0;


                var goods = "";
                var goodsAmount = 0;
                double discountFee = 0;
                double goodsMoney = 0;
                // Builds the item summary. Titles "A" and "B" give "A*B*", trimmed to "A*B"; price
                // 5000, nowPrice 4000 and number 2 add 20.0 to discountFee and 100.0 to
                // goodsMoney.
                foreach (var item in trade.itemOrderInfos)
                {
                    goods = goods + item.title + "*";
                    goodsAmount += Convert.ToInt32(item.number);
                    discountFee += Convert.ToDouble(item.price - item.nowPrice) / 100 * item.number;
                    goodsMoney += Convert.ToDouble(item.price) / 100 * item.number;
                }
                tradeInfo.GoodsMoney = goodsMoney;
                if (goods.Length > 0)
                    goods = goods.Substring(0, goods.Length - 1);
                tradeInfo.GoodsAmount = goodsAmount;
                tradeInfo.DiscountFee = discountFee;
                tradeInfo.GoodsTitle = TextHelpers.TruncateText(goods, 255, true);

                // Takes the order taker from the seller remark. With the remark "aa[Tom]bb",
                // prefix "[" and suffix "]", startIndex is 3 and endIndex is 6, which gives "Tom".
                // With no prefix set, the text starts at 0; with no suffix set, it runs to the
                // end. When the prefix or suffix is missing, or they are out of order, OrderTaker
                // becomes "".
                if (IsOrderTakerFiltered && (OrderPrefix.Length > 0 || OrderSuffix.Length > 0))
                {
                    var startIndex = 0;
                    var endIndex = tradeInfo.SellerRemark.Length;
                    if (OrderPrefix.Length > 0)
                    {
                        startIndex = tradeInfo.SellerRemark.IndexOf(OrderPrefix);
                        if (startIndex > -1)
                            startIndex += OrderPrefix.Length;
                    }
                    if (OrderSuffix.Length > 0)
                    {
                        endIndex = tradeInfo.SellerRemark.LastIndexOf(OrderSuffix);
                    }
                    if (startIndex > -1 && endIndex > -1 && startIndex < endIndex)
                    {
                        tradeInfo.OrderTaker = tradeInfo.SellerRemark.Substring(startIndex, endIndex - startIndex);
                        if (!string.IsNullOrEmpty(tradeInfo.OrderTaker))
                            tradeInfo.OrderTaker = TextHelpers.TruncateText(tradeInfo.OrderTaker, 50, true);
                    }
                    else
                        tradeInfo.OrderTaker = "";
                }

                var dlyBillNo = trade.shipExpressId ?? "";
                var dlyCorp = TradeLookups.GetDlyCorp(trade.shipExpressName ?? "");
                // The same value is written to new trades and, through the check further down, to
                // existing ones too.
                var sellerFlag = 206;
                tradeInfo.ComboInfo = ""; //组合字段

                // Without an itemTypeTag, MGJType keeps whatever the record already had.
                if (trade.processResponseDTO != null && !string.IsNullOrWhiteSpace(trade.processResponseDTO.itemTypeTag))
                {
                    if (trade.processResponseDTO.itemTypeTag.ToUpper().Equals("BOND"))
                    {
                        TradeDataJsonModel model = null;
                        // Keeps the other fields of an existing DataJson and only sets
                        // MogujieItemTypeTag.
                        if (string.IsNullOrWhiteSpace(tradeInfo.DataJson))
                        {
                            model = new TradeDataJsonModel();
                        }
                        else
                        {
                            model = JsonConvert.DeserializeObject<TradeDataJsonModel>(tradeInfo.DataJson);
                        }

                        model.MogujieItemTypeTag = "BOND";
                        tradeInfo.DataJson = JsonConvert.SerializeObject(model);
                        tradeInfo.MGJType = "跨境";
                    }
                    else
                        tradeInfo.MGJType = "蘑菇";
                }

                // The trade row and all of its order lines are written in one transaction. An
                // exception before Commit leaves them uncommitted, and the finally block still
                // closes the connection.
                using (var conn = Zenmetra.BLL.DbAccess.GetDbTransaction() as MySql.Data.MySqlClient.MySqlTransaction)
                {
                    try
                    {
                        if (isNew)
                        {
                            // Delivery fields are written only when at least one of them is
                            // non-empty, so a stored carrier or bill number is never blanked.
                            if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                            {
                                tradeInfo.DlyCorp = dlyCorp;
                                tradeInfo.DlyBillNo = dlyBillNo;
                            }

                            // New trades already waiting for receipt, finished, or waiting for
                            // pickup start as shipped; updates never change these three status
                            // fields.
                            if (tradeInfo.State == "WAIT_ACCEPT_GOODS" || trade.orderStatus == "TRADE_FINISHED" || trade.orderStatus == "WAIT_PICKUP")
                            {
                                tradeInfo.DlyBillStatus = 2;
                                tradeInfo.ShipBillStatus = 2;
                                tradeInfo.ShipStatus = 1;
                            }
                            else
                            {
                                tradeInfo.DlyBillStatus = 0;
                                tradeInfo.ShipBillStatus = 0;
                                tradeInfo.ShipStatus = 0;
                            }

                            tradeInfo.SellerFlag = sellerFlag;

                            var id = tradeBll.Add(tradeInfo, conn);

                            // The new id is needed so that SyncOrderInfo can link the order lines
                            // to this trade.
                            tradeInfo.TradeId = id;
                        }
                        else
                        {
                            tradeInfo.SellerFlag = sellerFlag == 0 ? tradeInfo.SellerFlag : sellerFlag;
                            if (!(string.IsNullOrEmpty(dlyBillNo) && string.IsNullOrEmpty(dlyCorp)))
                            {
                                tradeInfo.DlyCorp = dlyCorp;
                                tradeInfo.DlyBillNo = dlyBillNo;
                            }

                            tradeBll.Update(tradeInfo, conn);
                        }

                        foreach(var item in trade.itemOrderInfos)
                        {
                            SyncOrderInfo(item, tradeInfo.TradeId, conn);
                        }
                       
                        conn.Commit();
                    }
                    finally
                    {
                        conn.Connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The retry happens inside the catch, so nested calls log their errors before the
                // outer call logs its own.
                asyncCount++;
                if (asyncCount > trySyncCount)
                {
                    asyncCount = 0;
                    //如果出错30次，仍然抛弃当前，只保留错误信息
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format("同步{0}错误超过30次，出队抛弃当前。{1}", trade.shopOrderId, ex.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopLoginEventArgs(Login, string.Format("同步{0}出错，重试第{1}次。", trade.shopOrderId, asyncCount)));
                    StoreSyncKnowledge(trade);
                }
                log.Error("同步交易出错：" + ex.ToString());
            }

            return;
        }

        /// <summary>
        /// Writes one order line inside the caller's transaction, updating the row that matches
        /// tradeId and OrderNo, or adding one if there is none.
        /// </summary>
        private void SyncOrderInfo(ItemOrderInfoV2 item, int tradeId, MySqlTransaction tran)
        {
            var orderInfoModel = new OrderInfo();
            orderInfoModel.TradeId = tradeId;
            orderInfoModel.OriginalName = item.title ?? "";
            orderInfoModel.ItemName = item.title ?? "";
            orderInfoModel.DealPrice = ((double)item.nowPrice) / 100;
            orderInfoModel.DealCount = Convert.ToInt32(item.number);
            orderInfoModel.StockCode = item.itemCode ?? "";
            orderInfoModel.SellCode = orderInfoModel.StockCode??"";

            var itemName = "";
            var skuAttributes = item.skuAttributes;
            if (skuAttributes != null && skuAttributes.Count > 0)
            {
                foreach (var skuAttribute in skuAttributes)
                {
                    // Each SKU attribute is parsed as JSON with name and value fields and added
                    // with a leading space. Example: color red and size M give " color:red
                    // size:M".
                    itemName = itemName + " " + Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(skuAttribute.ToString()).name + ":" + Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(skuAttribute.ToString()).value;
                }
                orderInfoModel.StockAttr = itemName;
            }

            orderInfoModel.ItemCode = item.itemId ?? "";
            orderInfoModel.OrderNo = Convert.ToString(item.itemOrderId);
            // nowPrice is the price actually paid. Example: price 5000, nowPrice 4000 and
            // DealCount 2 give 20.0.
            orderInfoModel.DiscountFee = (item.price - item.nowPrice) / 100d * orderInfoModel.DealCount;

            var existOrder = orderBll.GetBy(tradeId, orderInfoModel.OrderNo, tran);
            if (existOrder != null)
            {
                orderInfoModel.OrderId = existOrder.OrderId;
                orderBll.Update(orderInfoModel, tran);
            }
            else
            {
                orderBll.Add(orderInfoModel, tran);
            }
        }

        /// <summary>
        /// Turns each carriage return and line feed into one space, so "a\r\nb" becomes "a  b";
        /// null becomes "".
        /// </summary>
        private string ToCHNSellerRemark(string remark)
        {
            if (remark == null)
            {
                return "";
            }
            return remark.Replace("\r", " ").Replace("\n", " ");
        }
    }
}
