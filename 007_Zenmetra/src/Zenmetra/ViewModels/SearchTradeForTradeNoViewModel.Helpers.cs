using Zenmetra.Models;

namespace Zenmetra.ViewModels
{
    // One-line wrappers that the other pieces of this class use.
    partial class SearchTradeForTradeNoViewModel
    {
        internal static void SetTradeRegionId(object c, long d) => ((TradeInfo)c).RegionId = d;
        internal static int GetTradeRefundStatus(object c) => ((TradeInfo)c).RefundStatus;
        internal static void SetTradeRefundStatus(object c, int d) => ((TradeInfo)c).RefundStatus = d;
        internal static void SetTradeGoodsAmount(object c, int d) => ((TradeInfo)c).GoodsAmount = d;
        internal static void SetTradeDiscountFee(object c, double d) => ((TradeInfo)c).DiscountFee = d;
        internal static string GetTradeGoodsTitle(object c) => ((TradeInfo)c).GoodsTitle;
        internal static string GetTradeSellerRemark(object c) => ((TradeInfo)c).SellerRemark;
        internal static void SetTradeOrderTaker(object c, object d) => ((TradeInfo)c).OrderTaker = (string)d;
        internal static string GetTradeOrderTaker(object c) => ((TradeInfo)c).OrderTaker;
        internal static long GetRawTradeSellerFlag(object c) => ((Top.Api.Domain.Trade)c).SellerFlag;
        internal static void SetTradeComboInfo(object c, object d) => ((TradeInfo)c).ComboInfo = (string)d;
        internal static string GetRawTradePromotion(object c) => ((Top.Api.Domain.Trade)c).Promotion;
        internal static void SetTradeDlyCorp(object c, string d) => ((TradeInfo)c).DlyCorp = d;
        internal static void SetTradeDlyBillNo(object c, string d) => ((TradeInfo)c).DlyBillNo = d;
        internal static void SetTradeDlyBillStatus(object c, int d) => ((TradeInfo)c).DlyBillStatus = d;
        internal static void SetTradeShipBillStatus(object c, int d) => ((TradeInfo)c).ShipBillStatus = d;
        internal static void SetTradeShipStatus(object c, int d) => ((TradeInfo)c).ShipStatus = d;
        internal static string GetPromotionDetailGiftItemName(object c) => ((Top.Api.Domain.PromotionDetail)c).GiftItemName;
        internal static string GetPromotionDetailPromotionName(object c) => ((Top.Api.Domain.PromotionDetail)c).PromotionName;
        internal static void SetOrderOrderNo(object c, object d) => ((OrderInfo)c).OrderNo = (string)d;
        internal static string GetPromotionId(object c) => ((Top.Api.Domain.PromotionDetail)c).PromotionId;
        internal static void SetItemSellerGetFields(object c, string d) => ((Top.Api.Request.ItemSellerGetRequest)c).Fields = d;
        internal static string GetOrderInfoOrderNo(object c) => ((OrderInfo)c).OrderNo;
        internal static void SetOrderInfoOrderId(object c, int d) => ((OrderInfo)c).OrderId = d;
        internal static int GetOrderInfoOrderId(object c) => ((OrderInfo)c).OrderId;
        internal static MySql.Data.MySqlClient.MySqlConnection GetTransactionConnection(object c) => ((MySql.Data.MySqlClient.MySqlTransaction)c).Connection;
        internal static byte GetTradeIssueStatus(object c) => ((TradeInfo)c).IssueStatus;
        internal static object CreateDbTransaction() => Zenmetra.BLL.DbAccess.GetDbTransaction();
        internal static void CommitTransaction(object c) => ((MySql.Data.MySqlClient.MySqlTransaction)c).Commit();
        internal static void CloseConnection(object c) => ((MySql.Data.MySqlClient.MySqlConnection)c).Close();
        internal static int AddTrade(object c, object trade, object trans) => ((Zenmetra.BLL.Trade)c).Add((TradeInfo)trade, (MySql.Data.MySqlClient.MySqlTransaction)trans);
        internal static void UpdateTrade(object c, object trade, object trans) => ((Zenmetra.BLL.Trade)c).Update((TradeInfo)trade, (MySql.Data.MySqlClient.MySqlTransaction)trans);
        internal static object GetOrderByKey(object c, long tradeId, object orderNo, object trans) => ((Zenmetra.BLL.Order)c).GetBy(tradeId, (string)orderNo, (MySql.Data.MySqlClient.MySqlTransaction)trans);
        internal static void AddOrder(object c, object order, object trans) => ((Zenmetra.BLL.Order)c).Add((OrderInfo)order, (MySql.Data.MySqlClient.MySqlTransaction)trans);
        internal static void UpdateOrder(object c, object order, object trans) => ((Zenmetra.BLL.Order)c).Update((OrderInfo)order, (MySql.Data.MySqlClient.MySqlTransaction)trans);
        internal static void SetTradeTraceStatus(object trade, EnumsHelper.TradeTraceStatus status) => TradeTraceQueue.TradeSyncWorker.EnqueueTradeTrace(trade, status);
    }
}
