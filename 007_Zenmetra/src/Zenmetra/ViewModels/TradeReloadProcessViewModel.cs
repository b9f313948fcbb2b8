/*
 * Re-fetches each given stored trade from the remote trade API on a background task, decrypts its
 * receiver data, maps it onto the stored TradeInfo, saves it and then stores its order lines.
 * Progress is exposed through bindable properties: ValueChange counts processed trades up to
 * MaxNumber, TextMsg carries status text, IsEnable is false while the task runs, and OrderList
 * shows the lines of the last saved trade. Closed trades are deleted rather than saved. A failed
 * fetch or exception stops the run early without raising ComplatedChangeEvent. The work starts
 * inside the constructor, so a handler attached afterwards only sees completion if it attaches
 * before the task finishes.
 */
using DevExpress.Mvvm;
using Zenmetra.BLL;
using Zenmetra.Common.Models;
using Zenmetra.Models;
using Zenmetra.Views;
using log4net;
using PddServices;
using Packages;
using ObjectUtils;
using RegionLookup;
using TradeDecryption;
using Serialization;
using StringOperations;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
    public class TradeReloadProcessViewModel : ZenmetraViewModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so one Trade and one Order instance are shared by every instance of this view
        /// model and by concurrent runs.
        /// </summary>
        private static readonly Trade _tradeBll = new Trade();

        private static readonly Order _orderBll = new Order();

        public event EventHandler<DropDlyNoEventArgs> ComplateingChangeEvent;

        public event EventHandler<ComplateDropDlyNoEventArgs> ComplatedChangeEvent;

        private LoginInfo _loginInfo;

        private ObservableCollection<OrderInfo> _orderList;

        private string _textMsg;

        private int _valueChange;

        private bool _isEnable;

        /// <summary>
        /// Holds trades whose UpdateTrade call returned false; adding to it raises no notification,
        /// only replacing the list does.
        /// </summary>
        private List<TradeInfo> _errorTradeList;

        /// <summary>
        /// Set to the number of trades passed in; ValueChange reaches it once the last trade has
        /// been handled.
        /// </summary>
        private int _maxNumber;

        /// <summary>
        /// These setters notify only when the value actually changes, and most are assigned from
        /// the worker task as well as from the UI thread.
        /// </summary>
        public ObservableCollection<OrderInfo> OrderList
        {
            get { return _orderList; }
            set
            {
                if (_orderList != value)
                {
                    _orderList = value;
                    RaisePropertyChanged("OrderList");
                }
            }
        }

        public string TextMsg
        {
            get { return _textMsg; }
            set
            {
                if (_textMsg != value)
                {
                    _textMsg = value;
                    RaisePropertyChanged("TextMsg");
                }
            }
        }

        public int ValueChange
        {
            get { return _valueChange; }
            set
            {
                if (_valueChange != value)
                {
                    _valueChange = value;
                    RaisePropertyChanged("ValueChange");
                }
            }
        }

        public bool IsEnable
        {
            get { return _isEnable; }
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    RaisePropertyChanged("IsEnable");
                }
            }
        }

        public List<TradeInfo> ErrorTradeList
        {
            get { return _errorTradeList; }
            set
            {
                if (_errorTradeList != value)
                {
                    _errorTradeList = value;
                    RaisePropertyChanged("ErrorTradeList");
                }
            }
        }

        public int MaxNumber
        {
            get { return _maxNumber; }
            set
            {
                if (_maxNumber != value)
                {
                    _maxNumber = value;
                    RaisePropertyChanged("MaxNumber");
                }
            }
        }

        /// <summary>
        /// The login info must be stored before ReloadTaobaoOrder runs, because the background task
        /// reads its token, session key and sub-account nick; tradeList must not be null.
        /// </summary>
        public TradeReloadProcessViewModel(List<TradeInfo> tradeList, LoginInfo shopInfo)
        {
            IsEnable = true;
            MaxNumber = tradeList.Count;

            _loginInfo = shopInfo;

            ReloadTaobaoOrder(tradeList);
        }

        private void OncomplateingChange(DropDlyNoEventArgs c)
        {
            if (ComplateingChangeEvent != null)
            {
                ComplateingChangeEvent(this, c);
            }
        }

        /// <summary>
        /// Called from the worker task, so handlers run on that thread, not the UI thread.
        /// </summary>
        private void OncomplatedChange(ComplateDropDlyNoEventArgs c)
        {
            if (ComplatedChangeEvent != null)
            {
                ComplatedChangeEvent(this, c);
            }
        }

        /// <summary>
        /// Closes the dialog with a true result.
        /// </summary>
        protected override void SaveCommandExecute(Window win)
        {
            win.DialogResult = true;
        }

        /// <summary>
        /// Returns null for a closed trade after removing its stored row; otherwise overwrites and
        /// returns the same tradeInfo it was given, which must then be non-null.
        /// </summary>
        private TradeInfo ConvereTaradeInfo(Top.Api.Domain.Trade trade, TradeInfo tradeInfo)
        {
            // A merged trade first records the package item with an empty line number, then the
            // stored trade is deleted.
            if (trade.Status == "TRADE_CLOSED" || trade.Status == "TRADE_CLOSED_BY_TAOBAO")
            {
                if (tradeInfo != null)
                {
                    if (tradeInfo.MergedId > 0)
                        PackageCatalog.SavePackageItem(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo, "");
                    _tradeBll.Delete(tradeInfo.TradeId);
                }
                return null;
            }

            tradeInfo.Visible = true;
            tradeInfo.TradeNo = trade.Tid.ToString();
            tradeInfo.BuyerIdent = trade.BuyerNick;
            tradeInfo.GoodsMoney = string.IsNullOrEmpty(trade.TotalFee) ? 0.0 : Convert.ToDouble(trade.TotalFee);
            tradeInfo.PostFee = string.IsNullOrEmpty(trade.PostFee) ? 0.0 : Convert.ToDouble(trade.PostFee);
            // The real point fee is used unless it is zero, in which case the plain point fee is
            // taken.
            tradeInfo.PayFeePoint = (int)(trade.RealPointFee == 0 ? trade.PointFee : trade.RealPointFee);
            tradeInfo.TotalCash = string.IsNullOrEmpty(trade.Payment) ? 0.0 : Convert.ToDouble(trade.Payment);
            tradeInfo.SellerRecvRefund = string.IsNullOrEmpty(trade.Payment) ? 0.0 : Convert.ToDouble(trade.Payment);
            tradeInfo.State = trade.Status;
            tradeInfo.StateDesc = StatusResolver.GetTradeStatusKey(trade, null);
            // Message and memo are joined with a space and truncated to 255 characters before line
            // breaks are removed, so the result can be shorter than 255.
            tradeInfo.BuyerRemark = TextHelpers.TruncateText(trade.BuyerMessage + " " + trade.BuyerMemo, 255, true).Replace(Environment.NewLine, "").Replace("\r\n", "");
            tradeInfo.ReceiverName = trade.ReceiverName;
            tradeInfo.TransportType = trade.ShippingType;
            tradeInfo.ReceiverPhone = trade.ReceiverPhone;
            tradeInfo.ReceiverMobile = trade.ReceiverMobile;
            // Missing timestamps become DateTime.MaxValue; DateTime.Parse throws on text it cannot
            // read.
            tradeInfo.CreateTime = string.IsNullOrEmpty(trade.Created) ? DateTime.MaxValue : DateTime.Parse(trade.Created);
            tradeInfo.PayTime = string.IsNullOrEmpty(trade.PayTime) ? DateTime.MaxValue : DateTime.Parse(trade.PayTime);
            tradeInfo.GoodsTitle = trade.Title;
            tradeInfo.SellerRemark = TextHelpers.TruncateText(trade.SellerMemo, 255, true).Replace(Environment.NewLine, "").Replace("\r\n", "");
            tradeInfo.InvoiceTitle = trade.InvoiceName;
            tradeInfo.ReceiverZip = trade.ReceiverZip;
            tradeInfo.ReceiverState = trade.ReceiverState;
            tradeInfo.ReceiverCity = trade.ReceiverCity;
            tradeInfo.ReceiverDistrict = trade.ReceiverDistrict;
            tradeInfo.ReceiverAddress = trade.ReceiverAddress;
            tradeInfo.Type = trade.Type;
            tradeInfo.TypeDesc = StatusResolver.MapStatusCodeText(trade.Type);
            tradeInfo.CodFee = string.IsNullOrEmpty(trade.CodFee) ? 0.0 : Convert.ToDouble(trade.CodFee);
            tradeInfo.LastUpdateTime = string.IsNullOrEmpty(trade.Modified) ? DateTime.MaxValue : DateTime.Parse(trade.Modified);
            tradeInfo.CodStatus = trade.CodStatus;
            // AreaId is used when present; otherwise the region is resolved from the province,
            // city and district names.
            tradeInfo.RegionId = string.IsNullOrEmpty(trade.AreaId) ? RegionResolver.ResolveRegionId(trade.ReceiverState, trade.ReceiverCity, trade.ReceiverDistrict) : long.Parse(trade.AreaId);

            // The title assigned above is replaced by the comma-joined titles of the lines that
            // are not closed, together with their total quantity.
            string goodsTitle = "";
            int goodsAmount = 0;
            foreach (Top.Api.Domain.Order order in trade.Orders)
            {
                // Lines with this status key are excluded from title and count; for a merged trade
                // each is recorded by its line number.
                if (StatusResolver.GetTradeStatusKey(trade, order) == "交易关闭")
                {
                    if (tradeInfo.MergedId > 0)
                        PackageCatalog.SavePackageItem(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo, order.Oid.ToString());
                    continue;
                }

                // Any line awaiting seller agreement, buyer return or seller confirmation flags
                // the trade as refunding; because of the check below, SaveOrder runs only for the
                // first such line, and not at all if the flag was already 1.
                if (order.RefundStatus == "WAIT_SELLER_AGREE" || order.RefundStatus == "WAIT_BUYER_RETURN_GOODS" || order.RefundStatus == "WAIT_SELLER_CONFIRM_GOODS")
                {
                    if (tradeInfo.RefundStatus != 1)
                    {
                        tradeInfo.RefundStatus = 1;
                        if (tradeInfo.MergedId > 0)
                            PackageCatalog.SaveOrder(tradeInfo.MergedId, tradeInfo.TradeId, tradeInfo.TradeNo, order.Oid.ToString());
                    }
                }

                goodsTitle = goodsTitle + order.Title + ",";
                goodsAmount += (int)order.Num;
            }

            // Drops the trailing comma, e.g. "A,B," becomes "A,B"; if every line was closed the
            // title stays empty and the amount 0.
            if (goodsTitle.Length > 0)
                goodsTitle = goodsTitle.Substring(0, goodsTitle.Length - 1);
            tradeInfo.GoodsTitle = goodsTitle;
            tradeInfo.GoodsAmount = goodsAmount;
            tradeInfo.GoodsTitle = TextHelpers.TruncateText(tradeInfo.GoodsTitle, 255, true);

            string dlyBillNo = "";
            string dlyCorp = "";
            // Logistics are looked up only once the trade has shipped or finished; a failed lookup
            // is logged and the trade is still saved without them.
            if (trade.Status == "WAIT_BUYER_CONFIRM_GOODS" || trade.Status == "TRADE_BUYER_SIGNED" || trade.Status == "TRADE_FINISHED")
            {
                var subResult = ZenmetraApiService.GetSubItemList(trade.Tid.ToString(), _loginInfo.Token);
                if (subResult.result)
                {
                    if (!string.IsNullOrWhiteSpace(subResult.data))
                    {
                        LogisticsOrders logistics = PayloadDecoder.DeserializePayload<LogisticsOrders>(subResult.data);
                        if (logistics != null)
                        {
                            dlyBillNo = logistics.Sid ?? "";
                            dlyCorp = logistics.CompanyName ?? "";
                        }
                    }
                }
                else
                {
                    log.Error(string.Format("获取物流信息失败，错误码：{0}，错误信息：{1}", subResult.code, subResult.msg));
                }
            }

            // A positive seller flag is offset by 200, e.g. 3 becomes 203; a zero flag keeps the
            // stored value.
            int sellerFlag = (int)(trade.SellerFlag > 0 ? 200 + trade.SellerFlag : 0L);
            tradeInfo.DiscountFee = string.IsNullOrEmpty(trade.DiscountFee) ? 0.0 : Convert.ToDouble(trade.DiscountFee);
            tradeInfo.DlyBillStatus = tradeInfo.DlyBillStatus;
            tradeInfo.ShipBillStatus = tradeInfo.ShipBillStatus;
            tradeInfo.ShipStatus = tradeInfo.ShipStatus;
            tradeInfo.SellerFlag = sellerFlag == 0 ? tradeInfo.SellerFlag : sellerFlag;
            // Stored carrier and waybill are overwritten only when the lookup returned at least
            // one non-empty value.
            if (!string.IsNullOrEmpty(dlyBillNo) || !string.IsNullOrEmpty(dlyCorp))
            {
                tradeInfo.DlyCorp = dlyCorp;
                tradeInfo.DlyBillNo = dlyBillNo;
            }

            return tradeInfo;
        }

        /// <summary>
        /// Builds a new line record; OrderId is left unset so the caller can copy it from an
        /// existing row before updating.
        /// </summary>
        private OrderInfo ConvereOrderInfo(Top.Api.Domain.Order order, int tradeId, string itemMeal)
        {
            OrderInfo orderInfo = new OrderInfo();
            orderInfo.TradeId = tradeId;
            orderInfo.OriginalName = order.Title;
            orderInfo.ItemName = itemMeal;
            orderInfo.DealPrice = string.IsNullOrEmpty(order.Price) ? 0.0 : Convert.ToDouble(order.Price);
            orderInfo.DealCount = (int)order.Num;
            // The SKU outer id is the stock code unless it is empty or "0", in which case the
            // item's outer id is used.
            orderInfo.StockCode = string.IsNullOrEmpty(order.OuterSkuId) || order.OuterSkuId == "0" ? order.OuterIid : order.OuterSkuId;
            orderInfo.SellCode = orderInfo.StockCode;
            orderInfo.StockAttr = order.SkuPropertiesName;
            orderInfo.ItemMeal = order.ItemMealName;
            orderInfo.Status = order.Status;
            orderInfo.ItemCode = order.NumIid.ToString();
            orderInfo.OrderNo = order.Oid.ToString();
            orderInfo.RefundState = order.RefundStatus;
            if (!string.IsNullOrEmpty(order.DiscountFee))
                orderInfo.DiscountFee = Convert.ToDouble(order.DiscountFee);
            if (!string.IsNullOrEmpty(order.AdjustFee))
                orderInfo.AdjustPrice = Convert.ToDouble(order.AdjustFee);
            // The picture path gets an 80x80 thumbnail suffix; a missing path gives an empty URL.
            orderInfo.GoodsPicUrl = string.IsNullOrEmpty(order.PicPath) ? "" : order.PicPath + "_80x80.jpg";
            orderInfo.OrderNo = order.Oid.ToString();

            return orderInfo;
        }

        /// <summary>
        /// Returns immediately; all fetching, saving and property updates happen on a task started
        /// here.
        /// </summary>
        private void ReloadTaobaoOrder(List<TradeInfo> tradeList)
        {
            ErrorTradeList = new List<TradeInfo>();
            IsEnable = false;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    List<string> _skunos = new List<string>();

                    for (int i = 0; i < tradeList.Count; i++)
                    {
                        // A failed fetch or missing trade ends the whole run: later trades are
                        // skipped, no completion event is raised and ValueChange stays at the
                        // count reached so far.
                        var result = ZenmetraApiService.GetTradeFullInfo(_loginInfo.Token, long.Parse(tradeList[i].TradeNo), tradeList[i].CreateTimeText, _loginInfo.SubTaobaoUserNick);
                        if (!result.result)
                        {
                            TextMsg = string.Format("【{0}】处理失败。", tradeList[i].TradeNo);
                            log.Error(result.msg);
                            IsEnable = true;
                            return;
                        }
                        Top.Api.Domain.Trade trade = result.data.Trade;
                        if (trade == null)
                        {
                            TextMsg = string.Format("【{0}】处理失败。", tradeList[i].TradeNo);
                            IsEnable = true;
                            return;
                        }
                        // Receiver fields are decrypted with the session key before mapping, so
                        // the stored record holds the decrypted values.
                        trade = ReceiverDataDecryptor.DecryptTradeReceiver(trade, _loginInfo.SessionKey);
                        TradeInfo tradeInfo = ConvereTaradeInfo(trade, tradeList[i]);

                        // Null means the trade was closed and deleted; it is not added to
                        // ErrorTradeList and is counted as a success.
                        if (tradeInfo != null)
                        {
                            if (_tradeBll.UpdateTrade(tradeInfo))
                            {
                                TextMsg = string.Format("交易编号【{0}】处理成功。", tradeList[i].TradeNo);

                                // OrderList is cleared for every saved trade, so it only ever
                                // shows the lines of the most recent one.
                                if (OrderList == null)
                                    OrderList = new ObservableCollection<OrderInfo>();

                                OrderList.Clear();
                                string _itemMeal = string.Empty;
                                foreach (Top.Api.Domain.Order item in trade.Orders)
                                {
                                    // Each line's item meal is taken from its own title.
                                    _itemMeal = item.Title;
                                    OrderInfo orderInfo = ConvereOrderInfo(item, tradeList[i].TradeId, _itemMeal);
                                    // Each line is stored as the download jobs store it: the row with
                                    // the same order number is updated, otherwise one is added.
                                    OrderInfo stored = _orderBll.GetBy(tradeList[i].TradeId, orderInfo.OrderNo);
                                    if (stored == null)
                                        _orderBll.Add(orderInfo);
                                    else
                                    {
                                        orderInfo.OrderId = stored.OrderId;
                                        _orderBll.Update(orderInfo);
                                    }
                                    OrderList.Add(orderInfo);
                                }
                            }
                            else
                                ErrorTradeList.Add(tradeList[i]);
                        }

                        // A 200 ms pause separates trades; progress is reported after the pause.
                        Thread.Sleep(200);
                        ValueChange = i + 1;
                    }

                    // Successes are total minus update failures, e.g. 10 trades with 2 failed
                    // updates reports 8 and 2.
                    TextMsg = string.Format("全部处理完成。此次成功处理（{0}）张单，失败（{1}）张。", tradeList.Count - ErrorTradeList.Count, ErrorTradeList.Count);
                    IsEnable = true;
                    OncomplatedChange(new ComplateDropDlyNoEventArgs(_skunos));
                }
                catch (Exception ex)
                {
                    TextMsg = "处理失败！";
                    log.ErrorFormat("重新抓取订单信息失败", ex);
                    IsEnable = true;
                }
            });
        }
    }
}
