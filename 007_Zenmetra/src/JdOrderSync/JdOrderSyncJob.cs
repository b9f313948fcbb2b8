/*
 * Pulls one shop's orders from the JD order search API over a date range and writes them into the
 * local trade and order-line tables. OnStarting joins the configured order states into one query
 * string. SearchOrders splits the range into windows of at most 30 days, and SearchOrder pages
 * through each window, queues the filtered orders and adds each window's reported total to
 * totalOrderSize. OnStopping polls the shared queue until searchFinished is set and the queue is
 * empty, and hands each order to HandleOrder. HandleOrder inserts, refreshes, marks or deletes the
 * trade, then rewrites its line items inside one MySQL transaction. Ware short names and SKU title
 * and attribute data are cached per job to cut repeated lookups.
 */
namespace JdOrderSync
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text;
    using System.Threading;

    using App.JdApi;
    using AppConfigProvider;
    using BindingBase;
    using JdSdk;
    using JdSdk.Domain.Order;
    using JdSdk.Domain.Ware;
    using JdSdk.Request.Order;
    using JdSdk.Response.Order;
    using log4net;
    using MySql.Data.MySqlClient;
    using Newtonsoft.Json;
    using OrderStatusMapping;
    using RegionLookup;
    using Resources2;
    using ShopSessions;
    using Zenmetra.Models;
    using StringOperations;

    /// <summary>
    /// 获取京东订单信息.
    /// </summary>
    internal class JdOrderSyncJob : ShopSyncBase
    {
        /// <summary>
        /// Logger对象.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 订单信息队列.
        /// </summary>
        private ConcurrentQueue<JdPopOrderSearchInfo> searchInfos;

        /// <summary>
        /// 商品信息缓存
        /// </summary>
        private ConcurrentDictionary<string, string> wareCacheDic;

        /// <summary>
        /// 交易扩展信息业务对象.
        /// </summary>
        private readonly Zenmetra.BLL.TradeExpand tradeExpandBll;

        /// <summary>
        /// 每页记录数.
        /// </summary>
        private int pageSize;

        /// <summary>
        /// 订单总数.
        /// </summary>
        private long totalOrderSize;

        /// <summary>
        /// 是否已完成订单查询.
        /// </summary>
        private bool searchFinished;

        /// <summary>
        /// 交易业务对象.
        /// </summary>
        private Zenmetra.BLL.Trade tradeBll;

        /// <summary>
        /// 订单明细业务对象.
        /// </summary>
        private Zenmetra.BLL.Order tradeDetailBLL;

        /// <summary>
        /// 订单状态列表.
        /// </summary>
        private List<string> orderStates;

        /// <summary>
        /// 跳过或移除的订单数.
        /// </summary>
        private int skippedCount;

        /// <summary>
        /// 尝试次数.
        /// </summary>
        private int times;

        /// <summary>
        /// 最大尝试次数.
        /// </summary>
        private int maxTimes;

        /// <summary>
        /// 是否正在处理.
        /// </summary>
        private bool isProcessing;

        /// <summary>
        /// 存放当前请求过的数据.
        /// </summary>
        private ConcurrentDictionary<long, Tuple<string, string, string>> skuColorSizeDic;

        /// <summary>
        /// 查询轮次.
        /// </summary>
        private int searchRound;

        /// <summary>
        /// 已统计订单总数的轮次.
        /// </summary>
        private int countedRound;

        /// <summary>
        /// Sets the page size of 40 used by every paged request after the first, and starts
        /// searchRound at 1. orderStates is not created here, so SetMessages must supply the list
        /// before OnStarting runs.
        /// </summary>
        internal JdOrderSyncJob()
        {
            this.searchInfos = new ConcurrentQueue<JdPopOrderSearchInfo>();
            this.wareCacheDic = new ConcurrentDictionary<string, string>();
            this.tradeExpandBll = new Zenmetra.BLL.TradeExpand();
            this.pageSize = 40;
            this.tradeBll = new Zenmetra.BLL.Trade();
            this.tradeDetailBLL = new Zenmetra.BLL.Order();
            this.skuColorSizeDic = new ConcurrentDictionary<long, Tuple<string, string, string>>();
            this.searchRound = 1;
        }

        /// <summary>
        /// When true, HandleOrder rewrites an existing trade even if its stored LastUpdateTime
        /// matches the order's Modified time.
        /// </summary>
        internal bool IsForceUpdate { get; set; }

        /// <summary>
        /// When false, SearchOrder drops orders whose StoreOrder equals resource string 174166.
        /// </summary>
        internal bool IsJingCang { get; set; }

        /// <summary>
        /// When true, line items take SellCode straight from OuterSkuId instead of the produce
        /// number found in the print data.
        /// </summary>
        internal bool AttrIsChecked { get; set; }

        /// <summary>
        /// When false, SearchOrder drops orders whose PayType text before the first '-' equals
        /// resource string 20740.
        /// </summary>
        internal bool IsCashOnDelivery { get; set; }

        /// <summary>
        /// Returns the live list, not a copy. OnStarting clears and refills it, and OnStopping
        /// reads its Count to decide whether more rounds remain.
        /// </summary>
        internal List<string> GetMessages()
        {
            return this.orderStates;
        }

        internal void SetMessages(List<string> value)
        {
            this.orderStates = value;
        }

        /// <summary>
        /// Every message, separator and status value in this class is looked up here by numeric id.
        /// </summary>
        internal static string GetResourceString(int id)
        {
            return ResourceLookup.GetString2(id);
        }

        /// <summary>
        /// 按订单状态查询订单.
        /// </summary>
        protected override void OnStarting()
        {
            // Cleared so that SKU data cached by an earlier run is not reused.
            this.skuColorSizeDic.Clear();

            DateTime currentTime = this.FromDate;
            DateTime endTime = this.ToDate;
            StringBuilder orderStates = new StringBuilder();

            // Each state is followed by resource string 20680, which acts as the separator.
            foreach (string ct in this.GetMessages())
            {
                orderStates.Append(ct);
                orderStates.Append(GetResourceString(20680));
            }

            // Trims one character from the end. This strips the trailing separator only when
            // resource 20680 is one character long.
            if (orderStates.Length > 0)
            {
                orderStates.Remove(orderStates.Length - 1, 1);
            }

            // Collapses the list to a single entry holding the joined states. After this,
            // GetMessages().Count is 1, and OnStopping's round check compares against that count.
            this.GetMessages().Clear();
            this.GetMessages().Add(orderStates.ToString());

            this.SearchOrders(orderStates.ToString(), currentTime, endTime);

            // searchRound becomes 2 while the list holds one entry, so OnStopping's searchRound <=
            // Count test turns false. searchFinished is set last, so the consumer cannot stop
            // before every page has been queued.
            this.searchRound++;
            this.searchFinished = true;
        }

        /// <summary>
        /// 分段查询单据信息，每段最长30天.
        /// </summary>
        /// <param name="orderStates">订单状态</param>
        /// <param name="currentTime">数据更新开始时间</param>
        /// <param name="endTime">数据更新结束时间</param>
        private void SearchOrders(string orderStates, DateTime currentTime, DateTime endTime)
        {
            // Stores the requested range in FromDate and ToDate. The window loop below moves both,
            // so after this method they no longer hold the original range.
            this.SetFromDate(currentTime);
            this.SetToDate(endTime);

            // ts.Days counts whole days only, so a span of 29 days and 23 hours still goes out as
            // a single request.
            TimeSpan ts = this.ToDate.Subtract(this.FromDate);
            if (ts.Days < 30)
            {
                this.SearchOrder(orderStates);
                return;
            }

            //控制更新区间
            bool hasMore;
            // Example: for a 75-day range starting at day 0, the windows are 0–30, 30–60 and
            // 60–75, with the last one clipped to endTime. FromDate then reaches endTime and the
            // loop ends. Adjacent windows share their boundary instant.
            do
            {
                this.SetToDate(this.FromDate.AddDays(30));
                if (this.ToDate > endTime)
                {
                    this.SetToDate(endTime);
                }

                this.SearchOrder(orderStates);

                this.SetFromDate(this.ToDate);
                hasMore = this.FromDate < endTime;
            }
            while (hasMore);
        }

        /// <summary>
        /// 查询单据信息.
        /// </summary>
        /// <param name="orderStates">订单状态</param>
        private void SearchOrder(string orderStates)
        {
            bool hasMore = true;

            //定义请求对象.
            JdPopOrderSearchRequest request = null;
            JdPopOrderSearchResponse response = null;

            // 第一次请求 保存订单总数
            try
            {
                // This first request only reads the window's order total. Its page fields use
                // resource 20740, and its order list is not queued.
                request = new JdPopOrderSearchRequest();
                request.OptionalFields = GetResourceString(173292);
                request.PageSize = GetResourceString(20740);
                request.Page = GetResourceString(20740);
                request.StartDate = this.FromDate.ToString("yyyy-MM-dd HH:mm:ss");
                request.EndDate = this.ToDate.ToString("yyyy-MM-dd HH:mm:ss");
                request.OrderState = orderStates;
                request.DateType = GetResourceString(20740);

                response = JdAuthHelper.GetJdClient().Execute(request, this.Login.SessionKey);

                // An error response here ends the window without paging and without retrying. The
                // message goes to the trade-list handler.
                if (response.IsError)
                {
                    this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetResourceString(88880) + response.ErrCode + response.ErrMsg));
                    return;
                }

                if (this.countedRound != this.searchRound)
                {
                    this.countedRound = this.searchRound;
                }

                // Totals add up across windows and rounds and are not reset here. They include
                // orders that the pay-type and store filters later drop, so the progress count can
                // stay below totalOrderSize.
                this.totalOrderSize += response.OrderListResult.OrderTotal ?? 0;

                // A zero or missing total skips the paging loop entirely.
                if ((response.OrderListResult.OrderTotal ?? 0) == 0)
                {
                    hasMore = false;
                }
            }
            catch (Exception ex)
            {
                // Any exception in the count request, including a null OrderListResult, abandons
                // this window only.
                Logger.Error(GetResourceString(173310) + ex);
                this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetResourceString(88880) + ex.Message));
                return;
            }

            // page advances only after a page succeeds, so the retry path below requests the same
            // page again.
            int page = 1;
            int retryCount = 0;

            // 如果还有未处理的订单，则继续加载订单.
            while (hasMore)
            {
                try
                {
                    request = new JdPopOrderSearchRequest();
                    request.OptionalFields = GetResourceString(173378);
                    request.PageSize = this.pageSize.ToString();
                    request.Page = page.ToString();
                    request.StartDate = this.FromDate.ToString("yyyy-MM-dd HH:mm:ss");
                    request.EndDate = this.ToDate.ToString("yyyy-MM-dd HH:mm:ss");
                    request.OrderState = orderStates;
                    request.DateType = GetResourceString(20740);

                    response = JdAuthHelper.GetJdClient().Execute(request, this.Login.SessionKey);

                    // An error response is turned into an exception so that it takes the same
                    // retry path as transport failures.
                    if (response.IsError)
                    {
                        Logger.Warn(GetResourceString(174056) + response.ErrCode + response.ErrMsg);
                        throw new Exception(response.ErrCode + response.ErrMsg);
                    }

                    //将购物单信息添加到队列中.
                    foreach (JdPopOrderSearchInfo info in response.OrderListResult.OrderInfoList)
                    {
                        // When PayType has no '-', Split yields the whole string. A null PayType
                        // throws and sends the page into the retry path.
                        if (!IsCashOnDelivery && info.PayType.Split('-')[0].Equals(GetResourceString(20740)))
                        {
                            continue;
                        }

                        if (!IsJingCang && info.StoreOrder.Equals(GetResourceString(174166)))
                        {
                            continue;
                        }

                        this.searchInfos.Enqueue(info);
                    }

                    // Example with pageSize 40 and a total of 95: after page 1, 40 < 95, so it
                    // continues; after page 2, 80 < 95, so it continues; after page 3, 120 is not
                    // below 95, so it stops. A null total makes the lifted comparison false, which
                    // also stops paging.
                    int? orderTotal = response.OrderListResult.OrderTotal;
                    hasMore = orderTotal > page * this.pageSize;

                    page++;
                }
                catch (Exception ex)
                {
                    Logger.Error(GetResourceString(173310) + ex);

                    // Reports the failing page number before any retry.
                    this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, string.Format(GetResourceString(102270), page)));

                    // retryCount is reset only when it runs out, so it counts failures across the
                    // whole window, not per page. Once it exceeds maxTimes, the remaining pages
                    // are skipped, and SearchOrders still goes on to the next window.
                    if (++retryCount > this.maxTimes)
                    {
                        this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetResourceString(88880) + ex.Message));
                        retryCount = 0;
                        return;
                    }

                    // Waits two seconds before asking for the same page again.
                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// 处理队列中的订单信息.
        /// </summary>
        protected override void OnStopping()
        {
            // Counts every order dequeued and passed to HandleOrder, including those HandleOrder
            // skips or fails on.
            int handledCount = 0;

            try
            {
                while (true)
                {
                    // Keeps looping while the search is still running, items remain queued, or
                    // searchRound has not passed the number of state entries. After OnStarting
                    // finishes, the last condition is false, so only the first two matter.
                    bool pending = !this.searchFinished
                        || this.searchInfos.Count != 0
                        || this.searchRound <= this.GetMessages().Count;

                    if (!pending)
                    {
                        break;
                    }

                    // With a zero total or an empty queue, this waits 1.5 seconds and polls again.
                    // If the search has ended, the pending check above exits first.
                    if (this.totalOrderSize != 0 && this.searchInfos.Count != 0)
                    {
                        string msg = "";

                        // The round prefix is shown only when there is more than one state entry,
                        // and the round number shown is capped at the entry count.
                        if (this.GetMessages().Count > 1)
                        {
                            msg += string.Format(GetResourceString(102296), this.searchRound <= this.GetMessages().Count ? this.searchRound : this.searchRound - 1, this.GetMessages().Count);
                        }

                        // Shows the position of the order about to be handled, handledCount + 1,
                        // against totalOrderSize.
                        msg += string.Format(GetResourceString(85950), handledCount + 1, this.totalOrderSize);

                        this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, GetResourceString(85980) + msg));

                        JdPopOrderSearchInfo info;
                        // TryDequeue fails only if the queue was emptied in the meantime. The loop
                        // then re-checks its conditions.
                        if (!this.searchInfos.TryDequeue(out info))
                        {
                            continue;
                        }

                        // Resets the shared retry counter so each order gets its own retry budget
                        // inside HandleOrder.
                        this.times = 0;
                        this.HandleOrder(info);
                        handledCount++;
                    }
                    else
                    {
                        this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, GetResourceString(85884)));
                        Thread.Sleep(1500);
                    }
                }

                this.isProcessing = false;

                string message;
                // Picks the final message: a nothing-found message when the total is 0 or less,
                // the total alone when nothing was skipped, otherwise the total together with
                // skippedCount.
                if (this.totalOrderSize <= 0)
                {
                    message = GetResourceString(85844);
                }
                else if (this.skippedCount <= 0)
                {
                    message = string.Format(GetResourceString(85806), this.totalOrderSize);
                }
                else
                {
                    message = string.Format(GetResourceString(85738), this.totalOrderSize, this.skippedCount);
                }

                this.InvokeShopChanged(new ShopLoginEventArgs(this.Login, message));

                this.skuColorSizeDic.Clear();
            }
            catch (Exception ex)
            {
                // An exception that escapes the loop stops processing of any orders still queued.
                // The completion message and the cache clear are then skipped.
                this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetResourceString(85998)));
                Logger.Error(GetResourceString(173310) + ex);
            }
        }

        /// <summary>
        /// 处理订单.
        /// </summary>
        /// <param name="info">订单对象.</param>
        private void HandleOrder(JdPopOrderSearchInfo info)
        {
            if (info == null)
            {
                return;
            }

            Zenmetra.ViewModels.Models.JdAddress addressInfo = null;

            TradeExpandInfo tradeExpandInfo = null;

            bool mayoorJingdong = false;

            try
            {
                string orderId = info.OrderId;

                // Orders without an id are logged with their start time and dropped. They are not
                // counted in skippedCount.
                if (string.IsNullOrEmpty(orderId))
                {
                    Logger.Error(string.Format(GetResourceString(174178), info.OrderStartTime));
                    return;
                }

                // 初始化交易信息.
                TradeInfo trade =
                        this.tradeBll.GetByTradeNo(
                        this.Login.ShopId,
                        orderId);

                // No stored trade exists for this shop and order id, so a new one is built.
                // mayoorJingdong set to true later selects Add and the initial shipping-status
                // values.
                if (trade == null)
                {
                    mayoorJingdong = true;
                    trade = new TradeInfo
                    {
                        ShopType = this.Login.ShopType,
                        ShopIdent = this.Login.ShopIdent,
                        ShopId = this.Login.ShopId
                    };

                    // New orders already in state 174260 or 174292 are counted as skipped and
                    // never stored.
                    if (info.OrderState == GetResourceString(174260)
                        || info.OrderState == GetResourceString(174292))
                    {
                        // 订单处理过程中，已经取消或者退单的跳过
                        this.skippedCount++;
                        return;
                    }
                }
                else
                {
                    // For an existing trade, RefundStatus is cleared first. Only the 174292 branch
                    // below sets it back to 1.
                    trade.RefundStatus = 0;

                    // 已经存在的交易订单，先检查交易是否是最新的.
                    if (info.OrderState == GetResourceString(174260))
                    {
                        // 以取消的交易，从数据库中移除.
                        this.skippedCount++;
                        // An existing trade in state 174260 is deleted outright and counted as
                        // skipped.
                        this.tradeBll.Delete(trade.TradeId);
                        return;
                    }

                    // State 174292 updates only the state fields, LastUpdateTime and RefundStatus.
                    // It fetches no print data and leaves line items untouched.
                    if (info.OrderState == GetResourceString(174292))
                    {
                        trade.State = info.OrderState;
                        trade.StateInt = (int)TradeStatusResolver.GetPopOrderTradeStatus(info);
                        trade.StateDesc = TradeStatusResolver.LookupStatusName(info.OrderState);
                        // An empty Modified value, or one equal to resource 158332, maps to
                        // ConstInfo.MySqlMaxDate. Any other text DateTime.Parse cannot read throws
                        // into the retry path.
                        trade.LastUpdateTime = string.IsNullOrEmpty(info.Modified) || GetResourceString(158332).Equals(info.Modified) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(info.Modified);
                        trade.RefundStatus = 1;
                        this.tradeBll.Update(trade);
                        return;
                    }

                    // A matching LastUpdateTime means the stored trade is treated as current. Only
                    // Visible is restored, and no API calls are made.
                    if (!IsForceUpdate)
                    {
                        // 判断订单是否已经被修改，保证订单信息的实时性.
                        DateTime dt = string.IsNullOrEmpty(info.Modified) || GetResourceString(158332).Equals(info.Modified) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(info.Modified);
                        if (trade.LastUpdateTime.Equals(dt))
                        {
                            if (!trade.Visible)
                            {
                                trade.Visible = true;
                                this.tradeBll.Update(trade);
                            }

                            return;
                        }
                    }

                    // An existing trade that gets this far is fully refreshed through Update
                    // rather than Add.
                    mayoorJingdong = false;
                }

                //通过订单编号获取订单信息
                JdSdk.Domain.Order.OrderPrintData orderPrintData = JdApiGateway.GetOrderPrintData(info.OrderId, this.Login.SessionKey);

                // Missing print data throws, so the retry path at the end repeats the whole order.
                if (orderPrintData == null)
                {
                    throw new Exception(string.Format(GetResourceString(174308), info.OrderId));
                }

                //设置TRADE对象
                trade.Visible = true;
                trade.TradeNo = orderId;
                trade.WuliuId = info.LogisticsId;
                trade.BuyerIdent = info.Pin ?? "";
                trade.BuyerName = "";
                // Empty numeric fields become 0. Non-numeric text makes Convert throw into the
                // retry path.
                trade.PostFee = string.IsNullOrEmpty(orderPrintData.Freight) ? 0 : Convert.ToDouble(orderPrintData.Freight);
                trade.TotalCash = string.IsNullOrEmpty(info.OrderTotalPrice) ? 0 : Convert.ToDouble(info.OrderTotalPrice);
                trade.PayFeeTotal = string.IsNullOrEmpty(info.OrderPayment) ? 0 : Convert.ToDouble(info.OrderPayment);
                // State 174362 is stored as the text of resource 82882, and every other state is
                // stored unchanged. StateInt and StateDesc are both derived from the raw API
                // state.
                trade.State = info.OrderState == GetResourceString(174362) ? GetResourceString(82882) : info.OrderState;
                trade.StateInt = (int)TradeStatusResolver.GetPopOrderTradeStatus(info);
                trade.StateDesc = TradeStatusResolver.LookupStatusName(info.OrderState);
                // Remarks are cut to 255 characters before two resource substrings are removed, so
                // the stored text can end up shorter.
                trade.BuyerRemark = TextHelpers.TruncateText(info.OrderRemark ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");

                // Saves the consignee data as JSON in the trade-expand table keyed by order id,
                // choosing update or insert via Exists. Failures here are only logged, so the
                // trade itself still saves.
                try
                {
                    if (info.ConsigneeInfo != null)
                    {
                        addressInfo = new Zenmetra.ViewModels.Models.JdAddress();
                        addressInfo.ConsigneeInfo = info.ConsigneeInfo;
                        tradeExpandInfo = new TradeExpandInfo();
                        tradeExpandInfo.TradeNo = orderId;
                        tradeExpandInfo.Content = JsonConvert.SerializeObject(addressInfo);
                        if (this.tradeExpandBll.Exists(orderId))
                        {
                            this.tradeExpandBll.Update(tradeExpandInfo);
                        }
                        else
                        {
                            this.tradeExpandBll.Add(tradeExpandInfo);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat(GetResourceString(174386), ex);
                }

                //设置收货人信息
                trade.ReceiverName = info.ConsigneeInfo.Fullname;
                trade.ReceiverPhone = info.ConsigneeInfo.Telephone;
                trade.ReceiverMobile = info.ConsigneeInfo.Mobile;

                // The same empty-or-resource-158332 rule maps each of these four timestamps to
                // MySqlMaxDate.
                trade.CreateTime = string.IsNullOrEmpty(info.OrderStartTime) || GetResourceString(158332).Equals(info.OrderStartTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(info.OrderStartTime);
                trade.PayTime = string.IsNullOrEmpty(info.PaymentConfirmTime) || GetResourceString(158332).Equals(info.PaymentConfirmTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(info.PaymentConfirmTime);
                trade.EndTime = string.IsNullOrEmpty(info.OrderEndTime) || GetResourceString(158332).Equals(info.OrderEndTime) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(info.OrderEndTime);
                trade.ConsignTime = string.IsNullOrEmpty(orderPrintData.OutBoundDate) || GetResourceString(158332).Equals(orderPrintData.OutBoundDate) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(orderPrintData.OutBoundDate);

                trade.SellerRemark = TextHelpers.TruncateText(info.VenderRemark ?? "", 255, true).Replace(GetResourceString(60364), "").Replace(GetResourceString(60370), "");

                //订单扩展信息
                trade.TransportType = orderPrintData.CodTimeName;
                trade.InvoiceTitle = orderPrintData.InvoiceTitle;
                trade.InvoiceContent = orderPrintData.InvoiceContent;
                trade.BuyerTaxNo = info.InvoiceCode ?? "";
                trade.ReceiverState = RegionResolver.NormalizeName(info.ConsigneeInfo.Province);
                trade.ReceiverCity = info.ConsigneeInfo.City;
                trade.ReceiverDistrict = info.ConsigneeInfo.County;

                // Builds the province, city and county prefix with format resource 91074 and
                // removes it wherever it appears in the full address, which normally leaves only
                // the street part.
                string regionPrefix = string.Format(GetResourceString(91074), info.ConsigneeInfo.Province, info.ConsigneeInfo.City, info.ConsigneeInfo.County);
                trade.ReceiverAddress = info.ConsigneeInfo.FullAddress.Replace(regionPrefix, "");

                // Type keeps the PayType text before the first '-', and TypeDesc keeps the whole
                // string.
                trade.Type = !string.IsNullOrEmpty(info.PayType) ? info.PayType.Split('-')[0] : "";
                trade.TypeDesc = info.PayType ?? "";
                trade.CodFee = 0;
                trade.LastUpdateTime = string.IsNullOrEmpty(info.Modified) || GetResourceString(158332).Equals(info.Modified) ? Zenmetra.Models.ConstInfo.MySqlMaxDate : DateTime.Parse(info.Modified);
                trade.CodStatus = "";
                // RegionId is resolved from the normalized province name together with the raw
                // city and district.
                trade.RegionId = RegionResolver.ResolveRegionId(trade.ReceiverState, trade.ReceiverCity, trade.ReceiverDistrict);

                // The waybill overwrites DlyBillNo only when present, so a number already stored
                // stays when the API sends none.
                if (!string.IsNullOrEmpty(info.Waybill))
                {
                    trade.DlyBillNo = info.Waybill;
                }

                // Builds the line summary from the print data. Example: wares of 2 × 10.5 and 1 ×
                // 30 give amount 3 and originFee 51, and the title joins two names with resource
                // 74548.
                string wareDetails = "";
                int amount = 0;
                double originFee = 0;
                foreach (OrderPrintDataWare ware in orderPrintData.WList)
                {
                    if (wareDetails.Length > 0)
                    {
                        wareDetails += GetResourceString(74548);
                    }

                    // Uses the shop's short name from the goods table when one exists, otherwise
                    // the ware name up to the first '+'.
                    string wareDetail = GetStockNo(ware.WareId) == string.Empty ? ware.WareName.Split('+')[0] : GetStockNo(ware.WareId);
                    wareDetails += wareDetail;

                    int wareCount = string.IsNullOrEmpty(ware.Num) ? 0 : Convert.ToInt32(ware.Num);
                    amount = amount + wareCount;

                    double wareMoney = string.IsNullOrEmpty(ware.JdPrice) ? 0 : Convert.ToDouble(ware.JdPrice);
                    originFee = originFee + wareMoney * wareCount;
                }

                trade.GoodsMoney = originFee;
                trade.SellerRecvRefund = string.IsNullOrEmpty(info.OrderPayment) ? 0 : Convert.ToDouble(info.OrderPayment);
                trade.GoodsTitle = wareDetails;
                trade.GoodsAmount = amount;

                trade.DiscountFee = string.IsNullOrEmpty(info.SellerDiscount) ? 0 : Convert.ToDouble(info.SellerDiscount);

                // The title is cut to 255 characters only after all the names have been joined.
                trade.GoodsTitle = TextHelpers.TruncateText(trade.GoodsTitle, 255, true);

                // sellerFlag is 206 when there is no remark or its flag is null or not positive,
                // otherwise 200 + flag; a flag of 3 gives 203.
                int sellerFlag = 206;
                JdSdk.Response.Sku.VenderRemark venderRemark = JdApiGateway.GetOrderVenderRemark(long.Parse(info.OrderId), this.Login.SessionKey);
                if (venderRemark != null)
                {
                    sellerFlag = venderRemark.Flag ?? 0;
                    sellerFlag = sellerFlag <= 0 ? 206 : 200 + sellerFlag;
                }

                trade.ComboInfo = "";

                // The trade row and all of its line rows go through this one transaction, which is
                // committed only after the last line succeeds.
                MySqlTransaction transaction = Zenmetra.BLL.DbAccess.GetDbTransaction();

                try
                {
                    if (mayoorJingdong)
                    {
                        // A new trade whose state is one of resources 174414, 174260, 174292 or
                        // 174362 starts with delivery-bill and ship-bill status 2 and ship status
                        // 1. Any other state starts all three at 0.
                        List<string> statusList = new List<string>() { GetResourceString(174414), GetResourceString(174260), GetResourceString(174292), GetResourceString(174362) };

                        if (statusList.Contains(info.OrderState))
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
                        // Add returns the new TradeId, which the line items below need. For an
                        // update, TradeId is the one already loaded from the database row.
                        trade.TradeId = this.tradeBll.Add(trade, transaction);
                    }
                    else
                    {
                        trade.SellerFlag = sellerFlag == 0 ? trade.SellerFlag : sellerFlag;
                        this.tradeBll.Update(trade, transaction);
                    }

                    // 获取交易详细信息.
                    int j = 0;
                    // j supplies the zero-based index that becomes each line's two-digit suffix.
                    foreach (JdPopItemInfo orderItem in info.ItemInfoList)
                    {
                        this.HandlerOrderItemBetter(info, orderItem, orderPrintData.WList, trade.TradeId, transaction, j++, trade.TradeNo);
                    }

                    transaction.Commit();
                    transaction.Connection.Close();
                }
                finally
                {
                    // Runs on both success and failure. It disposes the transaction and closes its
                    // connection, so a failure before Commit leaves the trade and its lines
                    // uncommitted.
                    if (transaction != null)
                    {
                        MySqlConnection connection = transaction.Connection;
                        transaction.Dispose();
                        if (connection != null)
                        {
                            connection.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Retries by calling HandleOrder again after a two-second pause, up to maxTimes
                // times. Each attempt logs its error only after the nested retry returns, so one
                // failing order can be logged several times.
                this.times++;
                if (this.times > this.maxTimes)
                {
                    this.times = 0;
                    this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, string.Format(GetResourceString(86286), info.OrderId, e.Message)));
                }
                else
                {
                    Thread.Sleep(2000);
                    this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, string.Format(GetResourceString(86326), info.OrderId, this.times)));
                    this.HandleOrder(info);
                }

                Logger.Error(GetResourceString(174470) + e.ToString());
            }
        }

        /// <summary>
        /// 处理订单明细
        /// </summary>
        /// <param name="info">订单信息</param>
        /// <param name="orderItem">订单商品</param>
        /// <param name="wlists">打印数据中的商品列表</param>
        /// <param name="tradeId">交易ID</param>
        /// <param name="transaction">数据库事务</param>
        /// <param name="count">明细序号</param>
        /// <param name="tradeNo">交易编号</param>
        private void HandlerOrderItemBetter(JdPopOrderSearchInfo info, JdPopItemInfo orderItem, List<OrderPrintDataWare> wlists, int tradeId, MySqlTransaction transaction, int count, string tradeNo)
        {
            // The line number is tradeNo plus a two-digit index: tradeNo "5001" with index 3 gives
            // "500103", and index 12 gives "500112".
            string orderNo = tradeNo + count.ToString().PadLeft(2, '0');
            Zenmetra.Models.OrderInfo existing = this.tradeDetailBLL.GetBy(tradeId, orderNo, transaction);

            // If the stored line has the same ware, every row for that trade and ware id is
            // deleted and a fresh row is inserted. A line with a different ware keeps its OrderId
            // and is updated in place.
            if (existing != null)
            {
                if (existing.TradeId == tradeId && existing.ItemCode.Equals(orderItem.WareId) && existing.OrderNo.Equals(orderNo))
                {
                    this.tradeDetailBLL.DeleteBy(tradeId, orderItem.WareId, transaction);
                    existing = null;
                }
            }

            Zenmetra.Models.OrderInfo deta = new Zenmetra.Models.OrderInfo();

            deta.TradeId = tradeId;
            // SkuId is parsed as a long. Non-numeric text throws and fails the whole order's
            // transaction.
            Tuple<string, string, string> skuInfo = GetSkuColorSize(long.Parse(orderItem.SkuId), orderItem.WareId, wlists);

            string stockNo = GetStockNo(orderItem.WareId);

            // When the SKU is found, OriginalName takes the ware title, ItemName prefers the short
            // name, and StockAttr takes the color and size text.
            if (skuInfo != null)//找到了
            {
                deta.OriginalName = skuInfo.Item1;
                deta.ItemName = string.IsNullOrEmpty(stockNo) ? skuInfo.Item1 : stockNo;
                deta.StockAttr = skuInfo.Item2;

                if (AttrIsChecked)
                {
                    deta.SellCode = orderItem.OuterSkuId;
                }
                else
                {
                    // Uses the produce number from the print data when it is not blank, otherwise
                    // OuterSkuId.
                    deta.SellCode = string.IsNullOrWhiteSpace(skuInfo.Item3) ? orderItem.OuterSkuId : skuInfo.Item3;
                }
            }
            else //找不到
            {
                // Without SKU data, both names fall back to SkuName, and StockAttr and SellCode
                // stay unset.
                deta.OriginalName = orderItem.SkuName;
                deta.ItemName = string.IsNullOrEmpty(stockNo) ? orderItem.SkuName : stockNo;
            }

            deta.DealPrice = string.IsNullOrEmpty(orderItem.JdPrice) ? 0d : Convert.ToDouble(orderItem.JdPrice);
            deta.DealCount = string.IsNullOrEmpty(orderItem.ItemTotal) ? 0 : Convert.ToInt32(orderItem.ItemTotal);

            deta.ItemCode = orderItem.WareId;
            deta.OrderNo = orderNo;

            if (info.CouponDetailList != null)
            {
                // Only the first coupon whose SkuId text matches this item sets the discount.
                CouponDetail cd = info.CouponDetailList.Find(o => o.SkuId == orderItem.SkuId.ToString());
                if (cd != null)
                {
                    deta.DiscountFee = string.IsNullOrEmpty(cd.CouponPrice) ? 0d : Convert.ToDouble(cd.CouponPrice);
                }
            }

            if (existing == null)
            {
                this.tradeDetailBLL.Add(deta, transaction);
            }
            else
            {
                deta.OrderId = existing.OrderId;
                this.tradeDetailBLL.Update(deta, transaction);
            }
        }

        /// <summary>
        /// 获取到SKU相关的颜色和尺寸信息.
        /// </summary>
        /// <param name="skuId">
        ///     SKUId.
        /// </param>
        /// <param name="wareId">
        ///     商品ID.
        /// </param>
        /// <param name="wlists">
        ///     打印数据中的商品列表.
        /// </param>
        /// <returns>
        ///     返回Item.
        /// </returns>
        private Tuple<string, string, string> GetSkuColorSize(long skuId, string wareId, List<OrderPrintDataWare> wlists)
        {
            Tuple<string, string, string> item = null;

            // A cache hit returns before the print data is read, so the produce number from a
            // SKU's first lookup is reused for later orders in the same run.
            skuColorSizeDic.TryGetValue(skuId, out item);

            if (item != null)
            {
                return item;
            }

            string produceNo = "";

            // The produce number comes from the print-data entry whose WareId equals this SKU id
            // as text.
            if (wlists != null && wlists.Count > 0)
            {
                foreach (OrderPrintDataWare ware in wlists)
                {
                    if (ware.WareId.Equals(skuId.ToString()))
                    {
                        produceNo = (ware.ProduceNo ?? "").Trim();
                        break;
                    }
                }
            }

            // Makes up to four calls, one plus three retries while the result is null, with no
            // pause between them.
            JdSdk.Domain.Ware.Ware resWare = JdApiGateway.GetWareInfo(wareId, this.Login.SessionKey, ResourceLookup.GetString2(174528));

            int m = 0;
            while (resWare == null && m < 3)
            {
                resWare = JdApiGateway.GetWareInfo(wareId, this.Login.SessionKey, ResourceLookup.GetString2(174528));
                m++;
            }

            if (resWare == null)
            {
                return null;
            }

            // Only a SKU found in the ware is cached. Null results are not cached, so the next
            // line with the same SKU repeats the API calls.
            foreach (Sku subItem in resWare.Skus)
            {
                if (subItem.SkuId == skuId)
                {
                    item = new Tuple<string, string, string>(resWare.Title, GetSkuInfo(subItem), produceNo);
                    skuColorSizeDic.TryAdd(skuId, item);
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// 获取商品简称.
        /// </summary>
        /// <param name="wareId">商品ID.</param>
        /// <returns>商品简称.</returns>
        private string GetStockNo(string wareId)
        {
            // Only found short names are cached. A missing goods row returns string.Empty and
            // queries the database again on the next call.
            if (!this.wareCacheDic.ContainsKey(wareId))
            {
                Zenmetra.BLL.Goods goodsBLL = new Zenmetra.BLL.Goods();
                Zenmetra.Models.GoodsInfo goodsInfo = goodsBLL.GetModel(this.Login.ShopId, wareId);

                if (goodsInfo == null)
                {
                    return string.Empty;
                }

                // TryAdd leaves the value in place if the same ware id was added in the meantime.
                this.wareCacheDic.TryAdd(wareId, goodsInfo.ShortName);

                return goodsInfo.ShortName;
            }

            return this.wareCacheDic[wareId];
        }

        /// <summary>
        /// 获取SKU信息通过拼接颜色和款式.
        /// </summary>
        /// <param name="sku">
        ///     Sku from DB.
        /// </param>
        /// <returns>
        ///     sku infor.
        /// </returns>
        private string GetSkuInfo(Sku sku)
        {
            StringBuilder sb = new StringBuilder();

            // Color alone gives just the color, size alone gives just the size, and both give
            // color + resource 1140 + size. Blank values for both give an empty string.
            if (!string.IsNullOrWhiteSpace(sku.ColorValue))
            {
                sb.Append(sku.ColorValue);
            }

            if (!string.IsNullOrWhiteSpace(sku.SizeValue))
            {
                if (sb.Length > 0)
                {
                    sb.Append(GetResourceString(1140));
                }

                sb.Append(sku.SizeValue);
            }

            return sb.ToString();
        }
    }
}
