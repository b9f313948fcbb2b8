/*
 * Pulls seller orders from a remote order API and stores them as local trade and order rows, split
 * into a producer and a consumer that share a queue. OnStarting is the producer: it walks the
 * status list set through SetTradeNos, pages through the order list for each status and enqueues
 * every summary it gets. OnStopping is the consumer: it dequeues each summary, requests the full
 * order by its id and passes it to SaveSellerOrder, which inserts or updates the trade and its
 * items in one transaction. The two sides share orderQueue, totalRecords and producerDone; the
 * consumer stops only once producerDone is set and the queue is empty.
 */
namespace OrderSync
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using log4net;
    using MySql.Data.MySqlClient;
    using Zenmetra.Utility;
    using Resources2;
    using BindingBase;

    // Rule:  Worker(Producter/Consumer)
    // 1. Producter: Download seller orders.
    // 2. Consumer: Update to database.
    internal class SellerOrderSyncJob : ShopSyncBase
    {
        /// <summary>
        /// Number of orders requested per page; also the divisor when turning a record count into a
        /// page count.
        /// </summary>
        private const int PageSize = 20;
        private static readonly ILog Log;
        /// <summary>
        /// Sort key delegate used to pick the latest trade term, created on first use and then
        /// reused.
        /// </summary>
        private static Func<Zenmetra.Services._1688.TradeTerm, string> termPayTimeSelector;
        /// <summary>
        /// Hands order summaries from the paging producer to the saving consumer.
        /// </summary>
        private readonly ConcurrentQueue<Zenmetra.Services._1688.SellerOrders> orderQueue;
        private int pageRetryCount;
        /// <summary>
        /// Sum of totalRecord over all statuses; it is the denominator of the consumer's progress
        /// message and picks the final summary.
        /// </summary>
        private long totalRecords;
        /// <summary>
        /// Set only after every status has been paged; the consumer loop keeps running until this
        /// is true and the queue is empty.
        /// </summary>
        private bool producerDone;
        private Zenmetra.BLL.Trade tradeBll;
        private Zenmetra.BLL.Order orderBll;
        private int cancelledCount;
        /// <summary>
        /// Counts recursive save attempts for the current order; the consumer resets it before each
        /// dequeued order.
        /// </summary>
        private int saveRetryCount;
        /// <summary>
        /// One-based cursor into the status list, read as tradeNoIndex - 1.
        /// </summary>
        private int tradeNoIndex;
        private int maxRetries;
        /// <summary>
        /// When nonzero, the consumer tries to dequeue even while the queue reports zero items,
        /// instead of waiting.
        /// </summary>
        private int pollFlag;
        private bool isSyncing;
        private List<string> tradeNos;
        /// <summary>
        /// When true, an existing trade is rewritten even if its stored update time matches the
        /// order's modifyTime.
        /// </summary>
        private bool isForceUpdate;

        /// <summary>
        /// tradeNoIndex starts at 1 because OnStarting treats it as a one-based position.
        /// </summary>
        internal SellerOrderSyncJob()
        {
            this.orderQueue = new ConcurrentQueue<Zenmetra.Services._1688.SellerOrders>();
            this.tradeBll = new Zenmetra.BLL.Trade();
            this.orderBll = new Zenmetra.BLL.Order();
            this.tradeNoIndex = 1;
        }

        /// <summary>
        /// Runs the application warmup before the logger is obtained for this type.
        /// </summary>
        static SellerOrderSyncJob()
        {
            Startup.Initializer.Warmup();
            Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        internal List<string> GetTradeNos()
        {
            return this.tradeNos;
        }

        /// <summary>
        /// Each entry is used as a status filter for one paging pass; the list must be set before
        /// OnStarting, which reads its Count.
        /// </summary>
        internal void SetTradeNos(List<string> value)
        {
            this.tradeNos = value;
        }

        internal bool IsForceUpdate
        {
            get
            {
                return this.isForceUpdate;
            }
            set
            {
                this.isForceUpdate = value;
            }
        }

        /// <summary>
        /// totalRecords is reset before paging so progress and summary cover only this run;
        /// producerDone is set last, after every status, so the consumer does not finish while
        /// pages are still being fetched.
        /// </summary>
        protected override void OnStarting()
        {
            this.totalRecords = 0L;
            while (this.tradeNoIndex <= GetTradeNos().Count)
            {
                this.SyncSellerOrders(GetTradeNos()[this.tradeNoIndex - 1]);
                this.tradeNoIndex++;
            }
            this.producerDone = true;
        }

        /// <summary>
        /// Pages through one status: a probe request of size 1 reads the total, then pages of
        /// PageSize are fetched and each order summary is enqueued. On failure the error and the
        /// page being fetched are logged and reported, and once attempts exceeds maxRetries the
        /// failure also goes to the trade list handler.
        /// </summary>
        private void SyncSellerOrders(string status)
        {
            int page = 1;
            int attempts = 0;
            Action<Zenmetra.Services._1688.SellerOrders> enqueue = null;
            try
            {
                // Page 1 with size 1 is enough to learn totalRecord without downloading a full
                // page.
                Zenmetra.Common.Models.ApiResult<string> response = Zenmetra.Services._1688.AliApiService.GetOrderList(GetSessionKey(Login), FromDate.Ext_ToTimestamp(), ToDate.Ext_ToTimestamp(), status.ToLower(), 1, 1);
                if (!response.result)
                {
                    throw new Exception(string.Format(GetResourceString(85522), response.msg));
                }
                Zenmetra.Services._1688.SellerOrdersResult result = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Services._1688.SellerOrdersResult>(response.data);
                if (result.totalRecord == 0)
                {
                    return;
                }
                // Rounds up to whole pages, e.g. 41 records give (41 + 19) / 20 = 3 pages.
                int pageCount = (result.totalRecord + PageSize - 1) / PageSize;
                // The total is added before the pages are fetched, so the consumer's progress
                // denominator already counts orders not yet queued.
                this.totalRecords += result.totalRecord;
                for (int current = 1; current <= pageCount; current++)
                {
                    this.InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(85562), current)));
                    // Kept outside the loop so the catch block can report which page failed.
                    page = current;
                    response = Zenmetra.Services._1688.AliApiService.GetOrderList(GetSessionKey(Login), FromDate.Ext_ToTimestamp(), ToDate.Ext_ToTimestamp(), status.ToLower(), current, PageSize);
                    if (!response.result)
                    {
                        throw new Exception(string.Format(GetResourceString(85522), response.msg));
                    }
                    result = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Services._1688.SellerOrdersResult>(response.data);
                    // An empty page ends this status early, even if fewer than pageCount pages
                    // were read.
                    if (result.totalRecord == 0 || result.result.Count == 0)
                    {
                        return;
                    }
                    // The enqueue delegate is built once and reused for every page of this call.
                    if (enqueue == null)
                    {
                        enqueue = new Action<Zenmetra.Services._1688.SellerOrders>(this.EnqueueSellerOrders);
                    }
                    result.result.ForEach(enqueue);
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Concat(GetResourceString(85588), ex));
                this.InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(85662), page, ex.Message)));
                if (++attempts > this.maxRetries)
                {
                    this.InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(85690), page, attempts)));
                    this.InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, ex.Message));
                    return;
                }
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Consumer loop: saves queued orders one at a time and reports progress as processed of
        /// totalRecords, then reports a summary. Any exception, including a failed detail request,
        /// ends the loop and is reported through the trade list handler and the log.
        /// </summary>
        protected override void OnStopping()
        {
            string summary;
            Zenmetra.Services._1688.SellerOrders orders;
            int processed = 1;
            try
            {
                // Keeps going while the producer is still running or orders remain queued.
                while (!this.producerDone || this.orderQueue.Count != 0)
                {
                    // With nothing queued and pollFlag zero, the else branch reports a waiting
                    // message and sleeps 1.5 seconds before checking again.
                    if (this.orderQueue.Count != 0 || this.pollFlag != 0)
                    {
                        // Dequeue can still fail here, for example when pollFlag forced entry on
                        // an empty queue; continue re-checks the loop condition.
                        if (!this.orderQueue.TryDequeue(out orders))
                        {
                            continue;
                        }
                        // Resets the shared retry counter so retries used by the previous order do
                        // not count against this one.
                        this.saveRetryCount = 0;
                        // The summary's baseInfo.Id is used to request the single full order,
                        // whose result is what gets saved.
                        Zenmetra.Common.Models.ApiResult<string> response = Zenmetra.Services._1688.AliApiService.GetSiteItem(GetSessionKey(Login), orders.baseInfo.Id.ToString());
                        if (!response.result)
                        {
                            throw new Exception(string.Format(GetResourceString(85906), response.msg));
                        }
                        Zenmetra.Services._1688.SellerOrderResult result = Serialization.PayloadDecoder.DeserializePayload<Zenmetra.Services._1688.SellerOrderResult>(response.data);
                        this.SaveSellerOrder(result.result);
                        string progress = string.Format(GetResourceString(85950), processed, this.totalRecords);
                        this.InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(85980) + progress));
                        // processed starts at 1, so the message shows the position of the order
                        // just saved, e.g. 1 of 50 after the first.
                        processed++;
                    }
                    else
                    {
                        this.InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(85884)));
                        Thread.Sleep(1500);
                    }
                }
                // Three summaries: none found when totalRecords is 0, a plain count when nothing
                // was cancelled, otherwise count plus cancellations, e.g. 50 records with 3
                // cancelled uses the third message with 50 and 3.
                if (this.totalRecords <= 0L)
                {
                    summary = GetResourceString(85844);
                }
                else if (this.cancelledCount <= 0)
                {
                    summary = string.Format(GetResourceString(85806), this.totalRecords);
                }
                else
                {
                    summary = string.Format(GetResourceString(85738), this.totalRecords, this.cancelledCount);
                }
                this.InvokeShopChanged(new ShopSessions.ShopLoginEventArgs(Login, summary));
            }
            catch (Exception ex)
            {
                this.InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, GetResourceString(85998)));
                Log.Error(string.Concat(GetResourceString(86016), ex));
            }
        }

        /// <summary>
        /// Maps one full order onto a TradeInfo and writes it with its items. Orders whose status
        /// matches resource 83406 are counted and their stored trade deleted; unchanged trades are
        /// only made visible again unless IsForceUpdate is set; everything else is inserted or
        /// updated in one transaction. On an exception it sleeps two seconds and calls itself again
        /// until saveRetryCount exceeds maxRetries.
        /// </summary>
        private void SaveSellerOrder(Zenmetra.Services._1688.SellerOrder order)
        {
            if (order == null)
            {
                return;
            }
            try
            {
                if (order.baseInfo == null)
                {
                    Log.Error(string.Format(GetResourceString(86082), new object[0]));
                    return;
                }
                bool isNew;
                string tradeNo = order.baseInfo.Id.ToString();
                if (string.IsNullOrEmpty(tradeNo))
                {
                    Log.Error(string.Format(GetResourceString(86168), order.baseInfo.status));
                    return;
                }
                // The existing trade is looked up by shop id and trade number, which decides
                // insert versus update below.
                Zenmetra.Models.TradeInfo trade = this.tradeBll.GetByTradeNo(GetShopId(Login), tradeNo);
                // A matching status only counts the order and removes any stored trade; nothing
                // else is written.
                if (order.baseInfo.status == GetResourceString(83406))
                {
                    this.cancelledCount++;
                    if (trade != null)
                    {
                        this.tradeBll.Delete(trade.TradeId);
                    }
                    return;
                }
                if (trade == null)
                {
                    isNew = true;
                    Zenmetra.Models.TradeInfo created = new Zenmetra.Models.TradeInfo();
                    created.ShopType = GetShopType(Login);
                    created.ShopIdent = GetShopIdent(Login);
                    created.ShopId = GetShopId(Login);
                    trade = created;
                }
                else
                {
                    if (!this.IsForceUpdate)
                    {
                        // A missing modifyTime maps to MySqlMaxDate, so it matches a stored trade
                        // that also had no modifyTime.
                        DateTime modifyTime = string.IsNullOrEmpty(order.baseInfo.modifyTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : OrderStatusMapper.ParseCompactDate(order.baseInfo.modifyTime);
                        // Equal times mean the order has not changed since the last save, so only
                        // a hidden trade is made visible again.
                        if (trade.LastUpdateTime.Equals(modifyTime))
                        {
                            if (!trade.Visible)
                            {
                                trade.Visible = true;
                                this.tradeBll.Update(trade);
                            }
                            return;
                        }
                    }
                    isNew = false;
                }
                // Set from baseInfo first; when trade terms exist, the later block replaces it
                // with the latest term's payTime.
                trade.PayTime = string.IsNullOrEmpty(order.baseInfo.payTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : OrderStatusMapper.ParseCompactDate(order.baseInfo.payTime);
                trade.Visible = true;
                trade.TradeNo = tradeNo;
                trade.BuyerIdent = order.baseInfo.buyerContact.imInPlatform ?? "";
                trade.BuyerName = order.baseInfo.buyerContact.name ?? "";
                trade.Type = order.baseInfo.businessType ?? GetResourceString(82338);
                trade.TypeDesc = OrderStatusMapper.LookupStatusText(trade.Type);
                trade.PostFee = order.baseInfo.shippingFee;
                trade.PayFeePoint = 0d;
                trade.TotalCash = order.baseInfo.totalAmount;
                trade.PayFeeTotal = order.baseInfo.totalAmount;
                trade.SellerRecvRefund = order.baseInfo.refund;
                trade.State = order.baseInfo.status;
                trade.StateInt = (int)OrderStatusMapper.MapTradeStatus(order);
                trade.StateDesc = OrderStatusMapper.DescribeBaseInfoStatus(order);
                // The remark is cut to 255 characters, then two resource strings are removed from
                // it.
                trade.BuyerRemark = StringOperations.TextHelpers.TruncateText(order.baseInfo.remark ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");
                trade.ReceiverName = order.nativeLogistics.contactPerson ?? "";
                trade.ReceiverPhone = order.nativeLogistics.telephone ?? "";
                trade.ReceiverMobile = order.nativeLogistics.mobile;
                trade.CreateTime = string.IsNullOrEmpty(order.baseInfo.createTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : OrderStatusMapper.ParseCompactDate(order.baseInfo.createTime);
                if (order.tradeTerms != null && order.tradeTerms.Count > 0)
                {
                    if (termPayTimeSelector == null)
                    {
                        termPayTimeSelector = new Func<Zenmetra.Services._1688.TradeTerm, string>(GetTermPayTimeKey);
                    }
                    // Terms are sorted by their payTime text in descending order, so the term with
                    // the greatest payTime string wins.
                    Zenmetra.Services._1688.TradeTerm latestTerm = order.tradeTerms.OrderByDescending(termPayTimeSelector).First();
                    trade.PayTime = string.IsNullOrEmpty(latestTerm.payTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : OrderStatusMapper.ParseCompactDate(latestTerm.payTime);
                }
                trade.EndTime = string.IsNullOrEmpty(order.baseInfo.completeTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : OrderStatusMapper.ParseCompactDate(order.baseInfo.completeTime);
                trade.ConsignTime = string.IsNullOrEmpty(order.baseInfo.allDeliveredTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : OrderStatusMapper.ParseCompactDate(order.baseInfo.allDeliveredTime);
                trade.SellerRemark = order.baseInfo.sellerMemo ?? "";
                trade.TransportType = "";
                trade.InvoiceTitle = "";
                trade.InvoiceContent = "";
                trade.ReceiverZip = order.nativeLogistics.PostalCode ?? "";
                trade.ReceiverState = RegionLookup.RegionResolver.NormalizeRegionCode(order.nativeLogistics.province ?? "");
                trade.ReceiverCity = order.nativeLogistics.City ?? "";
                trade.ReceiverDistrict = order.nativeLogistics.District ?? "";
                trade.ReceiverAddress = order.nativeLogistics.address ?? "";
                trade.CodFee = 0d;
                // Stored so the next sync's equality check can skip this order if it is unchanged.
                trade.LastUpdateTime = string.IsNullOrEmpty(order.baseInfo.modifyTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : OrderStatusMapper.ParseCompactDate(order.baseInfo.modifyTime);
                trade.CodStatus = "";
                trade.RegionId = RegionLookup.RegionResolver.ResolveRegionId(trade.ReceiverState, trade.ReceiverCity, trade.ReceiverDistrict);
                // Only a non-blank refundStatus equal to resource 86252 gives 1; anything else,
                // including null, gives 0.
                if (!string.IsNullOrWhiteSpace(order.baseInfo.refundStatus) && order.baseInfo.refundStatus.Equals(GetResourceString(86252)))
                {
                    trade.RefundStatus = 1;
                }
                else
                {
                    trade.RefundStatus = 0;
                }
                string title = "";
                int amount = 0;
                double money = 0d;
                double discount = 0d;
                // Builds the title and item totals, e.g. items of 2 at 10.0 and 1 at 5.0 give
                // amount 3 and money 25.0.
                foreach (Zenmetra.Services._1688.ProductItem item in order.productItems)
                {
                    title = string.Concat(title, string.Concat(item.name, GetResourceString(74548)));
                    amount += item.quantity;
                    money += item.price * item.quantity;
                    discount += item.entryDiscount;
                }
                trade.GoodsMoney = money;
                if (title.Length > 0)
                {
                    // Drops one trailing character left by the separator appended after the final
                    // item.
                    title = title.Substring(0, title.Length - 1);
                }
                trade.GoodsAmount = amount;
                trade.DiscountFee = discount;
                trade.GoodsTitle = StringOperations.TextHelpers.TruncateText(title, 255, true);
                trade.OrderTaker = "";
                int sellerFlag;
                // A numeric icon is offset by 200, e.g. "3" becomes 203; a non-numeric or missing
                // icon gives 206.
                if (int.TryParse(order.baseInfo.sellerRemarkIcon, out sellerFlag))
                {
                    sellerFlag += 200;
                }
                else
                {
                    sellerFlag = 206;
                }
                trade.ComboInfo = "";
                // The trade row and all its item rows are written under this one transaction and
                // committed together; the connection is closed before the transaction is disposed.
                MySqlTransaction transaction = Zenmetra.BLL.DbAccess.GetDbTransaction();
                try
                {
                    try
                    {
                        if (isNew)
                        {
                            // Only new trades get shipping states: status matching 83422 or 83440
                            // sets 2, 2 and 1, any other status 0; updates keep whatever the
                            // stored trade already has.
                            if (trade.State == GetResourceString(83422) || GetResourceString(83440).Equals(trade.State))
                            {
                                trade.DlyBillStatus = 2;
                                trade.ShipBillStatus = 2;
                                trade.ShipStatus = 1;
                            }
                            else
                            {
                                trade.DlyBillStatus = 0;
                                trade.ShipBillStatus = 0;
                                trade.ShipStatus = 0;
                            }
                            trade.SellerFlag = sellerFlag;
                            // The id returned by Add is stored on the trade because the item rows
                            // below need it.
                            int tradeId = this.tradeBll.Add(trade, transaction);
                            trade.TradeId = tradeId;
                        }
                        else
                        {
                            // The stored flag is kept only when sellerFlag is 0, which happens
                            // only for a parsed icon of -200.
                            trade.SellerFlag = sellerFlag == 0 ? trade.SellerFlag : sellerFlag;
                            this.tradeBll.Update(trade, transaction);
                        }
                        foreach (Zenmetra.Services._1688.ProductItem item in order.productItems)
                        {
                            this.SaveOrderItem(item, trade.TradeId, transaction);
                        }
                        transaction.Commit();
                    }
                    finally
                    {
                        transaction.Connection.Close();
                    }
                }
                finally
                {
                    if (transaction != null)
                    {
                        transaction.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Because the retry is a recursive call, the log line below is written after the
                // nested attempt returns, once per failed attempt.
                this.saveRetryCount++;
                if (this.saveRetryCount > this.maxRetries)
                {
                    this.saveRetryCount = 0;
                    this.InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(86286), order.baseInfo.Id, ex.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    this.InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(GetResourceString(86326), order.baseInfo.Id, this.saveRetryCount)));
                    this.SaveSellerOrder(order);
                }
                Log.Error(string.Concat(GetResourceString(86382), ex.ToString()));
            }
        }

        /// <summary>
        /// Builds an OrderInfo from one product item and upserts it under the trade: the key is
        /// tradeId plus OrderNo, formatted from cargoNumber and subItemID, so repeated syncs update
        /// the same row. SellCode falls back to productCargoNumber when cargoNumber is blank, and
        /// StockAttr concatenates one formatted name and value pair per sku.
        /// </summary>
        private void SaveOrderItem(Zenmetra.Services._1688.ProductItem item, int tradeId, MySqlTransaction transaction)
        {
            Zenmetra.Models.OrderInfo orderInfo = new Zenmetra.Models.OrderInfo();
            orderInfo.TradeId = tradeId;
            orderInfo.OriginalName = item.name ?? "";
            orderInfo.ItemName = item.name ?? "";
            orderInfo.DealPrice = item.price;
            orderInfo.DealCount = item.quantity;
            orderInfo.StockCode = item.skuID.ToString();
            orderInfo.SellCode = string.IsNullOrWhiteSpace(item.cargoNumber) ? item.productCargoNumber : item.cargoNumber;
            if (item.skuInfos != null)
            {
                foreach (Zenmetra.Services._1688.SkuInfo sku in item.skuInfos)
                {
                    orderInfo.StockAttr = string.Concat(orderInfo.StockAttr, string.Format(GetResourceString(42562), sku.Name, sku.value));
                }
            }
            orderInfo.ItemCode = item.subItemID.ToString();
            orderInfo.OrderNo = string.Format(GetResourceString(86446), item.cargoNumber, item.subItemID);
            orderInfo.DiscountFee = item.entryDiscount;
            // The lookup runs inside the caller's transaction so it sees rows written earlier in
            // the same save.
            Zenmetra.Models.OrderInfo existing = this.orderBll.GetBy(tradeId, orderInfo.OrderNo, transaction);
            if (existing != null)
            {
                orderInfo.OrderId = existing.OrderId;
                this.orderBll.Update(orderInfo, transaction);
            }
            else
            {
                this.orderBll.Add(orderInfo, transaction);
            }
        }

        /// <summary>
        /// Producer side of the queue; called once for each summary on a fetched page.
        /// </summary>
        private void EnqueueSellerOrders(Zenmetra.Services._1688.SellerOrders orders)
        {
            this.orderQueue.Enqueue(orders);
        }

        private static string GetTermPayTimeKey(Zenmetra.Services._1688.TradeTerm term)
        {
            string payTime = term.payTime;
            return payTime;
        }

        /// <summary>
        /// Resolves a localized text by its numeric id.
        /// </summary>
        private static string GetResourceString(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// Casts the login object to LoginInfo to read the API session key used on every request.
        /// </summary>
        private static string GetSessionKey(object login)
        {
            return ((Zenmetra.ViewModels.LoginInfo)login).SessionKey;
        }

        /// <summary>
        /// Casts the same Login object to ShopInfo; the id scopes trade lookups and new trades to
        /// this shop.
        /// </summary>
        private static int GetShopId(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopId;
        }

        private static string GetShopType(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopType;
        }

        private static string GetShopIdent(object shop)
        {
            return ((Zenmetra.Models.ShopInfo)shop).ShopIdent;
        }
    }
}
