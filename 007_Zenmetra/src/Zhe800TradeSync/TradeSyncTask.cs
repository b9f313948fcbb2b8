/*
 * Downloads orders for one shop login from a remote order service and stores them as local trades
 * and their line orders. OnStarting is the producer: for each status in the filter, or once with
 * no status, it splits the date range into windows of at most 30 days. For each window it reads
 * the total count, then pages through the orders and enqueues them. OnStopping is the consumer: it
 * drains the queue through UpdateWeLocal, reports progress, and ends with a summary. The two share
 * the queue, m_IsCollectFinished, m_StatusIndex and m_TotalCount, and CollectByStatus rewrites the
 * base FromDate and ToDate that CollectOrders reads.
 */
using System;
using System.Reflection;
using Zenmetra.Common.Models;
using Zenmetra.Utility;
using Zenmetra.ViewModels.Models.Zhe800Models;
using Zenmetra.Models;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using log4net;

namespace Zhe800TradeSync
{
    internal partial class TradeSyncTask : BindingBase.ShopSyncBase
    {

        private static readonly ILog m_Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Hand-off between CollectOrders, which enqueues, and OnStopping, which dequeues; a
        /// ConcurrentQueue lets the consumer loop drain it while collection may still be adding to
        /// it.
        /// </summary>
        ConcurrentQueue<Order> m_OrderQueue;

        /// <summary>
        /// 每页记录订单个数
        /// </summary>
        int m_PageSize;

        /// <summary>
        /// Sum of total_num over every status and every date window, so it is the denominator of
        /// the progress message and the count in the final summary.
        /// </summary>
        long m_TotalCount;

        /// <summary>
        /// Set only after OnStarting has walked every status; OnStopping keeps looping until this
        /// is true and the queue is empty.
        /// </summary>
        bool m_IsCollectFinished;

        object m_TradeBll;

        object m_OrderBll;

        /// <summary>
        /// Optional trade status codes to collect; an empty list means one pass with no status.
        /// OnStopping reads Count, so the list is expected to be set before it runs.
        /// </summary>
        List<int?> m_StatusFilter;

        /// <summary>
        /// Counts trades whose transaction committed; closed-order deletes and unchanged skips are
        /// not counted.
        /// </summary>
        int m_UpdatedCount;

        bool m_IsUpdating;

        /// <summary>
        /// Per-order retry counter for UpdateWeLocal; OnStopping resets it before each dequeued
        /// order.
        /// </summary>
        int m_RetryCount;
        int m_MaxErrorCount;
        Dictionary<string, string> m_ShortNameCache;

        bool m_IsFirstRound;

        /// <summary>
        /// 1-based position in the status filter. OnStarting advances it past the last entry when
        /// it finishes, and OnStopping reads it both for its loop condition and for the progress
        /// text.
        /// </summary>
        int m_StatusIndex;

        int m_LastStatusIndex;

        internal TradeSyncTask()
        {
            m_OrderQueue = new ConcurrentQueue<Order>();
            // Each page request after the count query asks for this many orders, and the paging
            // stop test multiplies by it.
            m_PageSize = 20;
            m_TradeBll = new Zenmetra.BLL.Trade();
            m_OrderBll = new Zenmetra.BLL.Order();
            m_ShortNameCache = new Dictionary<string, string>();
            m_StatusIndex = 1;
        }

        internal List<int?> GetStatusFilter() { var result = m_StatusFilter; return result; }

        internal void SetStatusFilter(List<int?> value) { m_StatusFilter = value; }

        /// <summary>
        /// When true, UpdateWeLocal rewrites an existing trade even if its stored LastUpdateTime
        /// equals the order's updated_at.
        /// </summary>
        internal bool IsForceUpdate
        {
            get
            {
                return m_IsForceUpdate;
            }
        set { m_IsForceUpdate = value; }
        }

        bool m_IsForceUpdate;

        /// <summary>
        /// The requested range is captured first because CollectByStatus overwrites FromDate and
        /// ToDate while windowing, and each status must restart from the original range.
        /// </summary>
        protected override void OnStarting()
        {
            DateTime startDateTime = FromDate, endDateTime = ToDate;
            if (GetStatusFilter().Count != 0)
            {
                while (m_StatusIndex <= GetStatusFilter().Count)
                {
                    CollectByStatus(GetStatusFilter()[m_StatusIndex - 1], startDateTime, endDateTime);
                    m_StatusIndex++;
                }
            }
            else
                CollectByStatus(null, startDateTime, endDateTime);
            // Set even when collection returned early on an error, so the consumer loop can still
            // end.
            m_IsCollectFinished = true;
        }

        /// <summary>
        /// With a span of at least 30 days, it moves a window forward: for a span of 68 days the
        /// windows are days 0–30, 30–60 and 60–68. Each window starts where the last ended, and the
        /// last is clipped to e. Shorter spans are fetched in one call.
        /// </summary>
        void CollectByStatus(int? c, DateTime d, DateTime e)
        {
            FromDate = d; ToDate = e; var currentTime = ToDate;
            TimeSpan ts = currentTime.Subtract(FromDate);
            if (ts.Days >= 30)
            {
                do
                {
                    currentTime = FromDate;
                    // The window end is set on the shared ToDate, because CollectOrders takes its
                    // range from FromDate/ToDate rather than parameters.
                    ToDate = currentTime.AddDays(30d);
                    if (ToDate > e)
                        ToDate = e;
                    CollectOrders(c);
                    FromDate = ToDate;
                }
                while (FromDate < e);
            }
            else
                CollectOrders(c);
        }
        /// <summary>
        /// 检查订单
        /// </summary>
        void CollectOrders(int? c)
        {
            // Stays true only if the count query succeeds and reports at least one order;
            // otherwise the paging loop below never runs.
            bool flag = true;
            try
            {
                // Asks for page 1 with size 1 only to learn total_num for this window and status;
                // the orders in this response are not enqueued.
                ApiResult<string> resultTaobao = DlyPairSync.DlyPairService.QueryDlyPairData(Login.SessionKey, FromDate, ToDate, c, 1, 1);
                //检验是否请求获得数据
                if (!resultTaobao.result)
                {
                    InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, string.Format(Resources2.ResourceLookup.GetString2(189768), resultTaobao.msg)));
                    return;
                }
                if (string.IsNullOrWhiteSpace(resultTaobao.data))
                {
                    InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, string.Format(Resources2.ResourceLookup.GetString2(189788), new object[0])));
                    return;
                }
                TradesResult trades = Serialization.PayloadDecoder.DeserializePayload<TradesResult>(resultTaobao.data);
                if (m_LastStatusIndex != m_StatusIndex)
                {
                    m_LastStatusIndex = m_StatusIndex;
                }
                // Added before paging, so the total shown in OnStopping grows as each window is
                // counted.
                m_TotalCount += trades.total_num;
                if (trades.total_num == 0)
                    flag = false;
            }
            catch (Exception ex)
            {
                m_Log.Error(Resources2.ResourceLookup.GetString2(189802) + ex);
                InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, Resources2.ResourceLookup.GetString2(88880) + ex.Message));
                return;
            }
            // num is the 1-based page number; errorNum counts consecutive failures for this
            // window.
            int num = 1, errorNum = 0;
            while (flag)
            {
                try
                {
                    ApiResult<string> result = DlyPairSync.DlyPairService.QueryDlyPairData(Login.SessionKey, FromDate, ToDate, c, num, m_PageSize);
                    if (!result.result)
                        throw new Exception(string.Format(Resources2.ResourceLookup.GetString2(189768), result.msg));
                    if (string.IsNullOrWhiteSpace(result.data))
                    {
                        InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, string.Format(Resources2.ResourceLookup.GetString2(189788), new object[0])));
                        return;
                    }
                    TradesResult trades = Serialization.PayloadDecoder.DeserializePayload<TradesResult>(result.data);
                    foreach (Order item in trades.orders)
                    {
                        m_OrderQueue.Enqueue(item);
                    }
                    // Continues while more orders remain beyond the pages read: with total_num 45
                    // and page size 20, page 1 gives 45>20, page 2 gives 45>40 and page 3 gives
                    // 45>60, so three pages are fetched.
                    flag = trades.total_num > num * m_PageSize;
                    num++;
                }
                catch (Exception ex)
                {
                    m_Log.Error(Resources2.ResourceLookup.GetString2(189802) + ex);
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(Resources2.ResourceLookup.GetString2(102270), num)));
                   // Past the error limit the whole window is abandoned. Otherwise the same page
                   // number is retried after the pause, because num was not incremented on
                   // failure.
                   if (++errorNum > m_MaxErrorCount)
                    {
                        InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, Resources2.ResourceLookup.GetString2(88880) + ex.Message));
                        errorNum = 0;
                        return;
                    }
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// Consumer loop: each pass either handles one queued order with a progress message, or
        /// reports waiting and sleeps 1.5 seconds when nothing is counted yet or the queue is
        /// empty.
        /// </summary>
        protected override void OnStopping()
        {
            string sFlag, sLog;
            Order item;
            int index = 0;
            try
            {
                // Runs until collection has finished, every queued order is handled and the status
                // index has moved past the filter, so it can start before OnStarting is done.
                while (!m_IsCollectFinished || m_OrderQueue.Count != 0 || m_StatusIndex <= GetStatusFilter().Count)
                {
                    if (m_TotalCount != 0 && m_OrderQueue.Count != 0)
                    {
                        sLog = "";
                        if (GetStatusFilter().Count > 1)
                        {
                            // The shown status position is clamped: with 3 statuses, an index of 4
                            // after collection ends displays as 3 of 3.
                            sLog += string.Format(Resources2.ResourceLookup.GetString2(102296), (m_StatusIndex <= GetStatusFilter().Count ? m_StatusIndex : m_StatusIndex - 1), GetStatusFilter().Count);
                        }
                        sLog += string.Format(Resources2.ResourceLookup.GetString2(85950), index + 1, m_TotalCount);
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, Resources2.ResourceLookup.GetString2(85980) + sLog));
                        // index counts only orders actually dequeued, so the progress text shows
                        // index + 1 as the order being handled.
                        if (m_OrderQueue.TryDequeue(out item))
                        {
                            m_RetryCount = 0;
                            UpdateWeLocal(item);
                            index++;
                        }
                    }
                    else
                    {
                        InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, Resources2.ResourceLookup.GetString2(85884)));
                        Thread.Sleep(1500);
                    }
                }
                m_IsFirstRound = false;
                sFlag = "";
                // The summary picks one of three messages: nothing found, found but none written,
                // or found with the written count.
                if (m_TotalCount <= 0)
                {
                    sFlag = Resources2.ResourceLookup.GetString2(85844);
                }
                else if (m_UpdatedCount <= 0)
                {
                    sFlag = string.Format(Resources2.ResourceLookup.GetString2(85806), m_TotalCount);
                }
                else
                {
                    sFlag = string.Format(Resources2.ResourceLookup.GetString2(85738), m_TotalCount, m_UpdatedCount);
                }
                InvokeShopChanged(new ShopSessions.ShopLoginEventArgs(Login, sFlag));
            }
            catch (Exception ex)
            {
                InvokeTradeListHandler(new ShopSessions.ShopLoginEventArgs(Login, Resources2.ResourceLookup.GetString2(85998)));
                m_Log.Error(Resources2.ResourceLookup.GetString2(189880) + ex);
                return;
            }
        }

        // Rebuilt from its name and caller, after the other shops' sync jobs (FenXiaoWangTradeSync DownloadTrade, PddTradeSyncWorker
        // DoInsertDb): a closed order removes its local trade; any other order is written to the local trade, and its
        // products to its orders, in one transaction; a failure retries the order up to m_MaxErrorCount times.
        void UpdateWeLocal(Order o)
        {
            // A closed order deletes any stored trade and stops. A stored trade with the same
            // update time is skipped unless IsForceUpdate is set. Everything else is rebuilt from
            // the order and saved.
            if (o == null)
                return;
            try
            {
                var tradeBll = (Zenmetra.BLL.Trade)m_TradeBll;
                var shop = (ShopInfo)Login;
                DateTime updated = ParseTime(o.updated_at);
                TradeInfo info = tradeBll.GetByTradeNo(shop.ShopId, o.id);
                var status = Zhe800StatusMapping.TradeStatusMapper.ToTradeStatus(o.status);
                if (status == TradeStatus.TradeClosed)
                {
                    if (info != null)
                        tradeBll.Delete(info.TradeId);
                    return;
                }
                bool isNew = info == null;
                if (isNew)
                    info = new TradeInfo { ShopType = shop.ShopType, ShopIdent = shop.ShopIdent, ShopId = shop.ShopId };
                else if (!IsForceUpdate && info.LastUpdateTime.Equals(updated))
                    return;
                info.Visible = true;
                info.TradeNo = o.id;
                info.BuyerIdent = info.BuyerName = o.nickname ?? "";
                info.State = info.StateDesc = Zhe800StatusMapping.TradeStatusMapper.GetStatusMessage(o.status);
                info.StateInt = (int)status;
                info.CreateTime = ParseTime(o.created_at);
                info.PayTime = ParseTime(o.pay_time);
                info.LastUpdateTime = updated;
                info.PostFee = ToDouble(o.postage);
                info.DiscountFee = ToDouble(o.discount_price);
                info.GoodsMoney = o.goods_price;
                info.TotalCash = info.PayFeeTotal = info.SellerRecvRefund = ToDouble(o.order_price);
                // Any non-null refund object marks the trade as refunded successfully; the
                // refund's content is not inspected.
                info.RefundStatus = (int)(o.refund == null ? RefundStatus.UNREFUND : RefundStatus.REFUND_SUCCSESS);
                info.SellerRemark = o.seller_comment ?? "";
                info.BuyerRemark = o.buyer_comment ?? "";
                info.DlyBillNo = o.express_no ?? "";
                info.DlyCorp = o.express_company ?? "";
                if (o.address != null)
                {
                    info.ReceiverName = o.address.name ?? ""; info.ReceiverState = o.address.province ?? "";
                    info.ReceiverCity = o.address.city ?? ""; info.ReceiverDistrict = o.address.county ?? "";
                    info.ReceiverAddress = o.address.address ?? ""; info.ReceiverMobile = o.address.phone ?? "";
                    info.ReceiverPhone = o.address.tel ?? ""; info.ReceiverZip = o.address.postcode ?? "";
                }
                // Resolved even without an address, in which case it uses whatever receiver fields
                // the trade already holds, such as the empty defaults of a new TradeInfo.
                info.RegionId = RegionLookup.RegionResolver.ResolveRegionId(info.ReceiverState, info.ReceiverCity, info.ReceiverDistrict);
                // OrderTaker is the text of the seller remark between the shop's prefix and suffix.
                if (IsOrderTakerFiltered && (OrderPrefix.Length > 0 || OrderSuffix.Length > 0))
                {
                    // Example: remark "ab[Tom]cd", prefix "[", suffix "]": start is 2+1=3, end is
                    // the last "]" at 6, giving "Tom". A missing prefix or suffix yields -1 and an
                    // empty OrderTaker; an empty prefix starts at 0, and an empty suffix ends at
                    // the remark's length.
                    int start = OrderPrefix.Length > 0 ? info.SellerRemark.IndexOf(OrderPrefix) : 0;
                    if (start > -1 && OrderPrefix.Length > 0)
                        start += OrderPrefix.Length;
                    int end = OrderSuffix.Length > 0 ? info.SellerRemark.LastIndexOf(OrderSuffix) : info.SellerRemark.Length;
                    info.OrderTaker = start > -1 && end > -1 && start < end ? StringOperations.TextHelpers.TruncateText(info.SellerRemark.Substring(start, end - start), 50, true) : "";
                }
                // A null product list is treated as empty, which leaves GoodsAmount 0 and
                // GoodsTitle empty and saves no order rows.
                var products = o.products ?? new List<Product>();
                info.GoodsAmount = 0;
                info.GoodsTitle = "";
                foreach (Product p in products)
                {
                    info.GoodsAmount += p.count;
                    string name = string.IsNullOrEmpty(p.num) ? "" : GetGoodsShortName(p.num.Trim());
                    // Titles are joined with single spaces, using the local short name when the
                    // product's num matches a goods record, else the product's own name.
                    info.GoodsTitle += (info.GoodsTitle.Length > 0 ? " " : "") + (string.IsNullOrEmpty(name) ? p.name : name);
                }
                // The trade row and all its order rows share one transaction, so a failure in any
                // SaveOrder leaves the commit unreached and nothing counted.
                var trans = Zenmetra.BLL.DbAccess.GetDbTransaction();
                var connection = trans.Connection;
                try
                {
                    if (isNew) info.TradeId = tradeBll.Add(info, trans);
                    else tradeBll.Update(info, trans);
                    foreach (Product p in products)
                        SaveOrder(o, p, info.TradeId, trans);
                    trans.Commit();
                    m_UpdatedCount++;
                }
                finally
                {
                    // Runs whether or not Commit was reached, releasing the connection taken from
                    // the transaction.
                    connection.Close();
                    trans.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Failures, including a non-numeric product price in SaveOrder, are retried by
                // calling UpdateWeLocal again after 2 seconds. Once m_RetryCount exceeds
                // m_MaxErrorCount the order is reported and dropped, and each failed attempt is
                // logged as the recursion unwinds.
                if (++m_RetryCount > m_MaxErrorCount)
                {
                    m_RetryCount = 0;
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(Resources2.ResourceLookup.GetString2(86286), o.id, ex.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    InvokeLoginCallback(new ShopSessions.ShopLoginEventArgs(Login, string.Format(Resources2.ResourceLookup.GetString2(86326), o.id, m_RetryCount)));
                    UpdateWeLocal(o);
                }
                m_Log.Error(Resources2.ResourceLookup.GetString2(89052) + ex);
            }
        }

        /// <summary>
        /// Missing or unparsable times become ConstInfo.MySqlMaxDate rather than throwing.
        /// </summary>
        static DateTime ParseTime(string text) => DateTime.TryParse(text, out DateTime t) ? t : ConstInfo.MySqlMaxDate;

        static double ToDouble(string text) => double.TryParse(text, out double d) ? d : 0.0;

        /// <summary>
        /// 订单信息更新
        /// </summary>
        void SaveOrder(Order o, Product p, int tradeId, MySql.Data.MySqlClient.MySqlTransaction transaction)
        {
            // Builds one OrderInfo per product and matches it to an existing row of the trade,
            // first by the MD5 of product id plus sku_num and then by the raw product id. A match
            // is updated under its OrderId; otherwise a new row is added, all inside the caller's
            // transaction.
            OrderInfo orderSendInfo;
            string productname = string.Empty;
            // The trimmed stock code also serves as SellCode when seller_no is blank.
            string stockCode = (p.num ?? "").Trim();
            //订单信息更新
            orderSendInfo = new OrderInfo()
            {
                OrderNo = Zenmetra.Utility.Security.GetMD5String(p.id + p.sku_num),
                ItemCode = p.id,
                OriginalName = p.name,
                ItemName = p.name,
                DiscountFee = p.discount_price,
                DealPrice = string.IsNullOrEmpty(p.price) ? 0.0 : Convert.ToDouble(p.price),
                DealCount = p.count,
                StockCode = stockCode,
                TradeId = tradeId,
                SellCode = string.IsNullOrWhiteSpace(p.seller_no) ? stockCode : p.seller_no.Trim()
            };
            // StockAttr is every sku name/value pair formatted and joined with a separator; a null
            // sku list gives an empty string and an empty one also ends empty.
            if (p.sku == null)
                orderSendInfo.StockAttr = "";
            else
            {
                productname = "";
                foreach (Sku s in p.sku)
                {
                    if (productname.Length > 0) productname += Resources2.ResourceLookup.GetString2(190106);
                    productname += string.Format(Resources2.ResourceLookup.GetString2(42562), s.name, s.value);
                }
                orderSendInfo.StockAttr = productname;
            }
            var orderBll = (Zenmetra.BLL.Order)m_OrderBll;
            // The second lookup by p.id finds rows stored under the raw product id instead of the
            // hashed key; a row found either way is then rewritten with the hashed OrderNo.
            var result = orderBll.GetBy(tradeId, orderSendInfo.OrderNo, transaction);
            if (result == null)
                result = orderBll.GetBy(tradeId, p.id, transaction);
            if (result != null)
                orderSendInfo.OrderId = result.OrderId;
            if (result == null)
                orderBll.Add(orderSendInfo, transaction);
            else
                orderBll.Update(orderSendInfo, transaction);
        }

        /// <summary>
        /// Looks up a local goods short name by stock code, caching only hits; a code with no goods
        /// record is queried again every time it appears.
        /// </summary>
        private string GetGoodsShortName(string num)
        {
            var productname = string.Empty;
            if (!m_ShortNameCache.ContainsKey(num))
            {
                var goods = new Zenmetra.BLL.Goods();
                // The code is escaped before being placed between the two fixed resource texts
                // that form the goods query condition.
                var goodslist = goods.GetModelList(Resources2.ResourceLookup.GetString2(190112) + EscapeSqlValue(num) + Resources2.ResourceLookup.GetString2(74514));
                if ((goodslist != null) && (goodslist.Count > 0))
                {
                    AddShortName(num, goodslist[0].ShortName);
                    productname = goodslist[0].ShortName;
                }
                else
                    productname = string.Empty;
            }
            else
                productname = m_ShortNameCache[num].ToString();
            return productname;
        }

        private static string EscapeSqlValue(string value)
        {
            if (value == null)
                return string.Empty;
            // Backslashes are doubled first so the doubling of quotes is not itself escaped: O'B\x
            // becomes O''B\\x.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key; the only caller adds a key just after finding
        /// it absent.
        /// </summary>
        private void AddShortName(string num, string ShortName)
        {
            m_ShortNameCache.Add(num, ShortName);
        }
    }
}
