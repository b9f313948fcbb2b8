namespace TaobaoTradeSync
{
    // The one-line wrappers that the other pieces of this class call.
    partial class DeliveryFormFilter
    {
        internal static bool IsNotEqualString(object c, object d) => (string)c != (string)d;
        internal static int CompareStringsOrdinal(object c, object d) => string.CompareOrdinal((string)c, (string)d);
        internal static int GetPromotionDetailCount(object c) => ((global::System.Collections.Generic.List<Top.Api.Domain.PromotionDetail>)c).Count;
        internal static object GetGoodsModel(object c, int d, string e) => ((global::Zenmetra.BLL.Goods)c).GetModel(d, e);
        internal static object GetItemOuterId(object c) => ((global::Top.Api.Domain.Item)c).OuterId;
        internal static object GetResponseItem(object c) => ((global::Top.Api.Response.ItemSellerGetResponse)c).Item;
        internal static object GetSkuId(object c) => ((global::Top.Api.Domain.Order)c).SkuId;
        internal static object GetTbSkuInfo(object c, long d) => ((global::Zenmetra.DAL.TbSku)c).GeTbSkuInfo(d);
        internal static string GetAdjustFee(object c) => ((global::Top.Api.Domain.Order)c).AdjustFee;
        internal static string GetGiftItemId(object c) => ((global::Top.Api.Domain.PromotionDetail)c).GiftItemId;
        internal static string GetGiftItemNum(object c) => ((global::Top.Api.Domain.PromotionDetail)c).GiftItemNum;
        internal static string GetGoodsShortName(object c) => ((global::Zenmetra.Models.GoodsInfo)c).ShortName;
        internal static string GetPicPath(object c) => ((global::Top.Api.Domain.Order)c).PicPath;
        internal static string GetPromotionDiscountFee(object c) => ((global::Top.Api.Domain.PromotionDetail)c).DiscountFee;
        internal static string GetPromotionId(object c) => ((global::Top.Api.Domain.PromotionDetail)c).PromotionId;
        internal static string GetStockAttr(object c) => ((global::Zenmetra.Models.OrderInfo)c).StockAttr;
        internal static void AddTbSku(object c, object d) => ((global::Zenmetra.DAL.TbSku)c).Add((global::Zenmetra.Models.TbSkuInfo)d);
        internal static void SetAdjustPrice(object c, double d) => ((global::Zenmetra.Models.OrderInfo)c).AdjustPrice = d;
        internal static void SetGoodsPicUrl(object c, object d) => ((global::Zenmetra.Models.OrderInfo)c).GoodsPicUrl = (string)d;
        internal static void SetLoginTradeCount(object c, int d) => ((global::Zenmetra.ViewModels.LoginInfo)c).TradeCount = d;
        internal static void SetLoginValue(object c, int d) => ((global::Zenmetra.ViewModels.LoginInfo)c).Value = d;
        internal static void SetRequestFields(object c, object d) => ((global::Top.Api.Request.ItemSellerGetRequest)c).Fields = (string)d;
        internal static void SetTbSkuCreateTime(object c, System.DateTime d) => ((global::Zenmetra.Models.TbSkuInfo)c).CreateTime = d;
        internal static void SetTbSkuId(object c, long d) => ((global::Zenmetra.Models.TbSkuInfo)c).SkuId = d;
        internal static void SetTbSkuOid(object c, long d) => ((global::Zenmetra.Models.TbSkuInfo)c).Oid = d;
        internal static void UpdateTbSku(object c, object d) => ((global::Zenmetra.DAL.TbSku)c).Update((global::Zenmetra.Models.TbSkuInfo)d);
        internal static void SetDiscountFee2(object c, double d) => ((global::Zenmetra.Models.OrderInfo)c).DiscountFee = d;
        internal static object GetOrderByKey(object c, long d, object e) => ((global::Zenmetra.BLL.Order)c).GetBy(d, (string)e);
        internal static void DeleteOrderBy(object c, long d, object e) => ((global::Zenmetra.BLL.Order)c).DeleteBy(d, (string)e);
        internal static int GetIssueStatus(object c) => ((global::Zenmetra.Models.TradeInfo)c).IssueStatus;
        internal static bool WaitForSignal(object c, int d, bool e) => ((global::System.Threading.WaitHandle)c).WaitOne(d, e);
        internal static object ConcatObjects(object c, object d) => string.Concat(c, d);
    }
}
