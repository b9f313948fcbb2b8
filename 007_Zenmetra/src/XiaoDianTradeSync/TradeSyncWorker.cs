/*
 * Downloads shop orders for a date window from a remote API and stores them as trade and order
 * rows in a MySQL-backed store. OnStarting acts as the producer: it runs one paged fetch per
 * pending status value, or a single fetch with no status, and pushes each returned trade onto a
 * concurrent queue. OnStopping acts as the consumer: it drains that queue, reports progress, and
 * hands each trade to SaveTrade until fetching has finished and the queue is empty. SaveTrade maps
 * the fields, then writes the trade and its line items (via SaveOrder) in one transaction,
 * retrying failures by calling itself.
 */
using log4net;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using BindingBase;
using PddServices;
using RegionLookup;
using Resources2;
using Serialization;
using ShopSessions;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Services.MGJ;
using Zenmetra.Utilities.Lookup;
using Zenmetra.ViewModels;
using Zenmetra.ViewModels.Models;
using StringOperations;

namespace XiaoDianTradeSync
{
  internal class TradeSyncWorker : ShopSyncBase
  {
    private static readonly ILog Log = LogManager.GetLogger(typeof (TradeSyncWorker));
    /// <summary>
    /// Shared hand-off between the fetching side (Enqueue) and the saving side (TryDequeue), so it
    /// must stay a concurrent collection.
    /// </summary>
    private ConcurrentQueue<XiaoDianTrade> _tradeQueue;
    private int _pageSize;
    private int _reservedCounter;
    /// <summary>
    /// Total number of trades enqueued, counted by the fetcher and read by the saver for progress
    /// and summary text.
    /// </summary>
    private long _fetchedCount;
    /// <summary>
    /// Set only after OnStarting has processed every status; the saving loop keeps waiting for
    /// queued trades until this is true.
    /// </summary>
    private bool _isFetchComplete;
    private Zenmetra.BLL.Trade _tradeBll;
    private Zenmetra.BLL.Order _orderBll;
    private List<string> _pendingItemIds;
    private int _skippedCount;
    private bool _reservedFlag;
    private int _saveRetryCount;
    private int _maxRetries;
    private Dictionary<string, string> _codeMap;
    private bool _isActive;
    /// <summary>
    /// 1-based cursor into the pending status list, advanced by OnStarting and read by OnStopping
    /// for progress and its loop condition.
    /// </summary>
    private int _statusIndex;
    private int _lastCheckedIndex;
    private bool _isForceUpdate;

    internal TradeSyncWorker()
    {
      this._tradeQueue = new ConcurrentQueue<XiaoDianTrade>();
      this._pageSize = 50;
      this._tradeBll = new Zenmetra.BLL.Trade();
      this._orderBll = new Zenmetra.BLL.Order();
      this._codeMap = new Dictionary<string, string>();
      this._statusIndex = 1;
    }

    internal List<string> GetPendingItemIds() => this._pendingItemIds;

    internal void SetPendingItemIds(List<string> d) => this._pendingItemIds = d;

    internal bool IsForceUpdate
    {
      get => this._isForceUpdate;
      set => this._isForceUpdate = value;
    }

    protected override void OnStarting()
    {
      // Each pending id is passed on as a status filter; with none, one unfiltered fetch is made.
      if (this.GetPendingItemIds().Count != 0)
      {
        // Because the cursor is 1-based, element _statusIndex - 1 is fetched, and the loop ends
        // with _statusIndex equal to Count + 1, which OnStopping relies on to stop waiting.
        while (this._statusIndex <= this.GetPendingItemIds().Count)
        {
          this.FetchRange(this.GetPendingItemIds()[this._statusIndex - 1]);
          ++this._statusIndex;
        }
      }
      else
      {
        this.FetchRange(null);
      }
      this._isFetchComplete = true;
    }

    private void FetchRange(string status)
    {
      // Clamps the window: FromDate is kept no earlier than 90 days minus 5 minutes before now,
      // and ToDate no later than 3 minutes before now. The adjusted values are stored through the
      // setters and then read back for the fetch.
      if (this.FromDate < DateTime.Now.AddDays(-90.0).AddMinutes(5.0))
        this.SetFromDate(DateTime.Now.AddDays(-90.0).AddMinutes(5.0));
      if (this.ToDate > DateTime.Now.AddMinutes(-3.0))
        this.SetToDate(DateTime.Now.AddMinutes(-3.0));
      this.FetchTrades(status, this.FromDate, this.ToDate);
    }

    private void FetchTrades(string status, DateTime from, DateTime to)
    {
      bool hasMore = true;
      ApiResult<string> response;
      XiaoDianTradeResult result;
      try
      {
        // Probe request for page 1 with a page size of 1, used only to learn whether any trades
        // exist and to catch API or session errors before paging starts.
        response = ZenmetraApiService.SendRangeRecord(this.Login.ShopIdent, from, to, status, 1, 1, this.Login.SessionKey);
        if (!response.result)
        {
          this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, string.Format(GetMessageById(101980), response.msg)));
          return;
        }
        if (string.IsNullOrWhiteSpace(response.data))
        {
          this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetMessageById(102000)));
          return;
        }
        result = PayloadDecoder.DeserializePayload<XiaoDianTradeResult>(response.data);
        // A specific status code or message in the decoded payload ends the fetch for this status
        // with a user-facing notice instead of paging.
        if (result.status.code.Equals(GetMessageById(102026)) || result.status.msg.Equals(GetMessageById(102044)))
        {
          this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetMessageById(102090)));
          return;
        }
        this._lastCheckedIndex = this._statusIndex;
        XiaoDianTradeSoldData probeData = result.result.data;
        // A missing data block or a totalNum of zero skips the paging loop entirely.
        hasMore = probeData != null && probeData.totalNum != 0;
      }
      catch (Exception ex)
      {
        Log.Error(GetMessageById(102140) + ex);
        this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetMessageById(88880) + ex.Message));
        return;
      }
      int page = 1;
      int retries = 0;
      // Pages are requested with _pageSize; page is only incremented after success, so a failed
      // page is retried with the same number.
      while (hasMore)
      {
        try
        {
          response = ZenmetraApiService.SendRangeRecord(this.Login.ShopIdent, from, to, status, page, this._pageSize, this.Login.SessionKey);
          if (!response.result)
            throw new Exception(string.Format(GetMessageById(102222), response.msg));
          if (string.IsNullOrWhiteSpace(response.data))
          {
            this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetMessageById(102000)));
            return;
          }
          result = PayloadDecoder.DeserializePayload<XiaoDianTradeResult>(response.data);
          XiaoDianTradeSoldData soldData = result.result.data;
          // Every returned trade is counted and queued here; saving happens later, on the consumer
          // side.
          foreach (XiaoDianTrade xiaoDianTrade in soldData.openApiOrderDetailResDtos)
          {
            ++this._fetchedCount;
            this._tradeQueue.Enqueue(xiaoDianTrade);
          }
          // Stops when the list is null, totalNum is not positive, or the pages so far cover
          // totalNum. Example with a page size of 50 and totalNum 120: after page 1, 50 < 120;
          // after page 2, 100 < 120; after page 3, 150 >= 120, so three pages are read.
          hasMore = !(soldData.openApiOrderDetailResDtos == null || soldData.totalNum <= 0 || page * this._pageSize >= soldData.totalNum);
          ++page;
        }
        catch (Exception ex)
        {
          Log.Error(GetMessageById(102140) + ex);
          this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, string.Format(GetMessageById(102270), page)));
          // Failures are counted across the whole paging run, not per page; once the count passes
          // _maxRetries, the fetch for this status is abandoned with an error notice, otherwise it
          // sleeps 2 seconds and retries.
          if (++retries > this._maxRetries)
          {
            this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetMessageById(88880) + ex.Message));
            return;
          }
          Thread.Sleep(2000);
        }
      }
    }

    protected override void OnStopping()
    {
      int processed = 0;
      try
      {
        // Keeps consuming while fetching is still running, trades are still queued, or statuses
        // remain to be fetched.
        while (!this._isFetchComplete || this._tradeQueue.Count != 0 || this._statusIndex <= this.GetPendingItemIds().Count)
        {
          // Nothing to save yet, so it posts a waiting message and polls again after 1.5 seconds.
          if (this._fetchedCount == 0L || this._tradeQueue.Count == 0)
          {
            this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, GetMessageById(85884)));
            Thread.Sleep(1500);
            continue;
          }
          string progress = "";
          // Status progress is shown only when more than one status is being fetched; once the
          // cursor has passed the end, it is shown as the last index instead.
          if (this.GetPendingItemIds().Count > 1)
            progress += string.Format(GetMessageById(102296), (this._statusIndex <= this.GetPendingItemIds().Count ? this._statusIndex : this._statusIndex - 1), this.GetPendingItemIds().Count);
          progress += string.Format(GetMessageById(85950), (processed + 1), this._fetchedCount);
          this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, GetMessageById(85980) + progress));
          this.Login.TradeCount = (int) this._fetchedCount;
          this.Login.Value = processed + 1;
          XiaoDianTrade trade;
          // A failed dequeue just loops back to re-evaluate the wait conditions.
          if (!this._tradeQueue.TryDequeue(out trade))
            continue;
          // The retry counter is per trade and is reset before each save, because SaveTrade
          // retries by recursion using this field.
          this._saveRetryCount = 0;
          this.SaveTrade(trade);
          ++processed;
        }
        this._isActive = false;
        string summary = "";
        // The summary depends on whether anything was fetched and whether any trades were skipped;
        // both progress values are set to the fetched total when done.
        if (this._fetchedCount <= 0L)
        {
          summary = GetMessageById(85844);
        }
        else
        {
          if (this._skippedCount <= 0)
            summary = string.Format(GetMessageById(85806), this._fetchedCount);
          else
            summary = string.Format(GetMessageById(85738), this._fetchedCount, this._skippedCount);
          this.Login.TradeCount = (int) this._fetchedCount;
          this.Login.Value = (int) this._fetchedCount;
        }
        this.InvokeShopChanged(new ShopLoginEventArgs(this.Login, summary));
      }
      catch (Exception ex)
      {
        this.InvokeTradeListHandler(new ShopLoginEventArgs(this.Login, GetMessageById(85998)));
        Log.Error(GetMessageById(102328) + ex);
      }
    }

    private void SaveTrade(XiaoDianTrade source)
    {
      // A null trade is ignored; a trade without an order number is logged and dropped.
      if (source == null)
        return;
      bool isNew = false;
      try
      {
        string tradeNo = source.shopOrderId.ToString();
        if (string.IsNullOrEmpty(tradeNo))
        {
          Log.Error(GetMessageById(102390));
          return;
        }
        TradeInfo trade = this._tradeBll.GetByTradeNo(this.Login.ShopId, tradeNo);
        // Trades in either of two statuses are counted as skipped, and any stored copy is deleted
        // instead of being updated.
        if (source.orderStatus == GetMessageById(102460) || source.orderStatus == GetMessageById(102494))
        {
          ++this._skippedCount;
          if (trade != null)
            this._tradeBll.Delete(trade.TradeId);
          return;
        }
        // Trades carrying a particular tag are dropped without being counted as skipped.
        if (source.orderTags != null && source.orderTags.Count > 0 && source.orderTags.Contains(GetMessageById(102522)))
          return;
        if (trade == null)
        {
          isNew = true;
          trade = new TradeInfo();
          trade.ShopType = this.Login.ShopType;
          trade.ShopIdent = this.Login.ShopIdent;
          trade.ShopId = this.Login.ShopId;
        }
        else
        {
          // Without IsForceUpdate, an existing trade is only re-marked visible (and written only
          // if it was hidden); its other fields are left unchanged.
          if (!this.IsForceUpdate)
          {
            if (!trade.Visible)
            {
              trade.Visible = true;
              this._tradeBll.Update(trade);
            }
            return;
          }
          isNew = false;
        }
        trade.Visible = true;
        trade.TradeNo = tradeNo;
        trade.WuliuId = source.shipExpressId ?? "";
        trade.BuyerIdent = source.buyerAccountId ?? "";
        trade.BuyerName = source.buyerName ?? "";
        trade.BuyerEmail = "";
        trade.Type = source.shopOrderType;
        trade.TypeDesc = TradeLookups.ResolveStatusName(source.shopOrderType);
        trade.PostFee = 0.0;
        trade.PayFeePoint = 0.0;
        // API amounts are divided by 100. Example: an order price of 9000 plus 500 shop promotion
        // plus 300 platform promotion gives TotalCash 98.0, while PayFeeTotal is 90.0.
        trade.TotalCash = (source.shopOrderPrice + source.shopPromotionAmount + source.platformPromotionAmount) / 100.0;
        trade.PayFeeTotal = source.shopOrderPrice / 100.0;
        trade.State = source.orderStatus ?? "";
        trade.StateInt = (int) TradeLookups.MapTradeStatus(source);
        trade.StateDesc = TradeLookups.ResolveRegionName(source.orderStatus);
        trade.BuyerRemark = TextHelpers.TruncateText(source.buyerComment ?? "", 255, true).Replace(GetMessageById(60364), "").Replace(GetMessageById(60370), "");
        trade.ReceiverName = source.receiverName ?? "";
        trade.ReceiverPhone = source.receiverPhone ?? "";
        trade.ReceiverMobile = source.receiverMobile ?? "";
        // Empty time strings become ConstInfo.MySqlMaxDate; non-empty strings go through
        // DateTime.Parse, so an unparsable value throws and takes the retry path.
        trade.CreateTime = string.IsNullOrEmpty(source.createdStr) ? ConstInfo.MySqlMaxDate : DateTime.Parse(source.createdStr);
        trade.PayTime = string.IsNullOrEmpty(source.payTimeStr) ? ConstInfo.MySqlMaxDate : DateTime.Parse(source.payTimeStr);
        trade.EndTime = string.IsNullOrEmpty(source.shipTimeStr) ? ConstInfo.MySqlMaxDate : DateTime.Parse(source.shipTimeStr);
        trade.ConsignTime = string.IsNullOrEmpty(source.shipTimeStr) ? ConstInfo.MySqlMaxDate : DateTime.Parse(source.shipTimeStr);
        trade.SellerRemark = TextHelpers.TruncateText(source.sellerComment, 255, true).Replace(GetMessageById(60364), "").Replace(GetMessageById(60370), "");
        trade.SellerRemark = this.CleanRemark(trade.SellerRemark);
        trade.TransportType = TradeLookups.DescribeCode(source.shipType);
        trade.InvoiceTitle = "";
        trade.InvoiceContent = "";
        trade.ReceiverZip = source.receiverZip ?? "";
        // A resource string is removed from the province before normalization, and the normalized
        // value feeds the RegionId lookup further down.
        trade.ReceiverState = RegionResolver.NormalizeRegionCode((source.receiverProvince ?? "").Replace(GetMessageById(19482), ""));
        trade.ReceiverCity = source.receiverCity ?? "";
        trade.ReceiverDistrict = source.receiverArea ?? "";
        trade.ReceiverAddress = this.CleanRemark(source.receiverAddress ?? "");
        trade.CodFee = 0.0;
        trade.LastUpdateTime = string.IsNullOrEmpty(source.shipTimeStr) ? ConstInfo.MySqlMaxDate : DateTime.Parse(source.shipTimeStr);
        trade.CodStatus = "";
        trade.RegionId = RegionResolver.ResolveRegionId(trade.ReceiverState, trade.ReceiverCity, trade.ReceiverDistrict);
        trade.RefundStatus = 0;
        string goodsTitle = "";
        int goodsAmount = 0;
        double discount = 0.0;
        double goodsMoney = 0.0;
        // Aggregates over the line items. Example: an item with price 2000, current price 1500 and
        // number 2 adds 40.0 to goods money and 10.0 to discount.
        foreach (ItemOrderInfoV2 item in source.itemOrderInfos)
        {
          goodsTitle += item.title + GetMessageById(74548);
          goodsAmount += item.number;
          discount += (item.price - item.nowPrice) / 100.0 * item.number;
          goodsMoney += item.price / 100.0 * item.number;
        }
        trade.GoodsMoney = goodsMoney;
        // Removes the last character of the concatenated title string.
        if (goodsTitle.Length > 0)
          goodsTitle = goodsTitle.Substring(0, goodsTitle.Length - 1);
        trade.GoodsAmount = goodsAmount;
        trade.DiscountFee = discount;
        trade.GoodsTitle = TextHelpers.TruncateText(goodsTitle, 255, true);
        // When filtering is on, OrderTaker is the text of the seller remark between the first
        // prefix and the last suffix. Example: remark "ab#Li$cd" with prefix "#" and suffix "$"
        // gives start 3 and end 5, so OrderTaker is "Li". A missing marker or a start that is not
        // before the end yields an empty string.
        if (this.IsOrderTakerFiltered && (this.OrderPrefix.Length > 0 || this.OrderSuffix.Length > 0))
        {
          int start = 0;
          int end = trade.SellerRemark.Length;
          if (this.OrderPrefix.Length > 0)
          {
            start = trade.SellerRemark.IndexOf(this.OrderPrefix);
            if (start > -1)
              start += this.OrderPrefix.Length;
          }
          if (this.OrderSuffix.Length > 0)
            end = trade.SellerRemark.LastIndexOf(this.OrderSuffix);
          if (start > -1 && end > -1 && start < end)
          {
            trade.OrderTaker = trade.SellerRemark.Substring(start, end - start);
            if (!string.IsNullOrEmpty(trade.OrderTaker))
              trade.OrderTaker = TextHelpers.TruncateText(trade.OrderTaker, 50, true);
          }
          else
          {
            trade.OrderTaker = "";
          }
        }
        string billNo = source.shipExpressId ?? "";
        string deliveryCorp = TradeLookups.GetDlyCorp(source.shipExpressName ?? "");
        int sellerFlag = 206;
        trade.ComboInfo = "";
        // When the item type tag matches the resource value, the tag is merged into the existing
        // DataJson instead of replacing it; any other non-empty tag sets a different MGJType.
        if (source.processResponseDTO != null && !string.IsNullOrWhiteSpace(source.processResponseDTO.itemTypeTag))
        {
          if (source.processResponseDTO.itemTypeTag.ToUpper().Equals(GetMessageById(29280)))
          {
            TradeDataJsonModel dataJson;
            if (string.IsNullOrWhiteSpace(trade.DataJson))
              dataJson = new TradeDataJsonModel();
            else
              dataJson = JsonConvert.DeserializeObject<TradeDataJsonModel>(trade.DataJson);
            dataJson.MogujieItemTypeTag = GetMessageById(29280);
            trade.DataJson = JsonConvert.SerializeObject(dataJson);
            trade.MGJType = GetMessageById(29302);
          }
          else
          {
            trade.MGJType = GetMessageById(29268);
          }
        }
        // The trade and all its order rows are written in one transaction. The connection is
        // closed and the transaction disposed whether or not the commit is reached.
        MySqlTransaction transaction = Zenmetra.BLL.DbAccess.GetDbTransaction();
        try
        {
          try
          {
            if (isNew)
            {
              // Delivery fields are written when at least one of the bill number or the carrier is
              // non-empty.
              if (!(string.IsNullOrEmpty(billNo) && string.IsNullOrEmpty(deliveryCorp)))
              {
                trade.DlyCorp = deliveryCorp;
                trade.DlyBillNo = billNo;
              }
              // Three status values mark a new trade as already shipped (statuses 2, 2, 1);
              // anything else starts them at 0.
              if (trade.State == GetMessageById(102546) || source.orderStatus == GetMessageById(102576) || source.orderStatus == GetMessageById(102608))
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
              // The new TradeId returned by Add is needed before the order rows can be linked to
              // the trade below.
              trade.TradeId = this._tradeBll.Add(trade, transaction);
            }
            else
            {
              trade.SellerFlag = sellerFlag == 0 ? trade.SellerFlag : sellerFlag;
              if (!(string.IsNullOrEmpty(billNo) && string.IsNullOrEmpty(deliveryCorp)))
              {
                trade.DlyCorp = deliveryCorp;
                trade.DlyBillNo = billNo;
              }
              this._tradeBll.Update(trade, transaction);
            }
            foreach (ItemOrderInfoV2 item in source.itemOrderInfos)
              this.SaveOrder(item, trade.TradeId, transaction);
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
            transaction.Dispose();
        }
      }
      catch (Exception ex)
      {
        // Retries by calling SaveTrade again after 2 seconds, until _saveRetryCount passes
        // _maxRetries; then it reports the failure and resets the counter. The error is logged on
        // every attempt.
        ++this._saveRetryCount;
        if (this._saveRetryCount > this._maxRetries)
        {
          this._saveRetryCount = 0;
          this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, string.Format(GetMessageById(86286), source.shopOrderId, ex.Message)));
        }
        else
        {
          Thread.Sleep(2000);
          this.InvokeLoginCallback(new ShopLoginEventArgs(this.Login, string.Format(GetMessageById(86326), source.shopOrderId, this._saveRetryCount)));
          this.SaveTrade(source);
        }
        Log.Error(GetMessageById(102642) + ex.ToString());
      }
    }

    /// <summary>
    /// Builds an order row from one line item and upserts it by trade id and order number inside
    /// the caller's transaction, so a re-synced trade updates its existing rows.
    /// </summary>
    private void SaveOrder(ItemOrderInfoV2 item, int tradeId, MySqlTransaction transaction)
    {
      OrderInfo order = new OrderInfo();
      order.TradeId = tradeId;
      order.OriginalName = item.title ?? "";
      order.ItemName = item.title ?? "";
      order.DealPrice = item.nowPrice / 100.0;
      order.DealCount = item.number;
      order.StockCode = item.itemCode ?? "";
      order.SellCode = order.StockCode ?? "";
      if (item.skuAttributes != null && item.skuAttributes.Count > 0)
      {
        string stockAttr = "";
        // Each SKU attribute is parsed as a JSON object, and two of its fields are formatted and
        // concatenated into StockAttr.
        foreach (object attributeJson in item.skuAttributes)
        {
          JObject attribute = (JObject) JsonConvert.DeserializeObject<object>(attributeJson.ToString());
          stockAttr += string.Format(GetMessageById(42562), attribute[GetMessageById(102702)], attribute[GetMessageById(24788)]);
        }
        order.StockAttr = stockAttr;
      }
      order.ItemCode = item.itemId ?? "";
      order.OrderNo = item.itemOrderId.ToString();
      order.DiscountFee = (item.price - item.nowPrice) / 100.0 * order.DealCount;
      OrderInfo existing = this._orderBll.GetBy(tradeId, order.OrderNo, transaction);
      if (existing != null)
      {
        order.OrderId = existing.OrderId;
        this._orderBll.Update(order, transaction);
      }
      else
      {
        this._orderBll.Add(order, transaction);
      }
    }

    /// <summary>
    /// Returns "" for null; otherwise replaces two resource strings with a third.
    /// </summary>
    private string CleanRemark(string text)
    {
      if (text == null)
        return "";
      return text.Replace(GetMessageById(102712), GetMessageById(74936)).Replace(GetMessageById(102720), GetMessageById(74936));
    }

    /// <summary>
    /// Every message text and every literal compared against API values above comes from this
    /// resource lookup by numeric id.
    /// </summary>
    private static string GetMessageById(int id) => ResourceLookup.GetString2(id);
  }
}
