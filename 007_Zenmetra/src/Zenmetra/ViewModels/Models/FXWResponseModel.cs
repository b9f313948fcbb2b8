using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenmetra.ViewModels.Models
{
    #region FxwShop
    /// <summary>
    /// Reply to a shop-info request. msg, info and the fields named as they stand bind to the same
    /// JSON keys. Renaming msg_code, result or shopex_time changes the key they read unless a
    /// JsonProperty attribute is added. shopex_time is read as int here but as long in
    /// FXWErrorResponse. Info expects a JSON object, whereas FXWErrorResponse reads info as a
    /// string.
    /// </summary>
    public class FXWShopInfoResult
    {
        /// <summary>
        /// 返回提示
        /// </summary>
        [JsonProperty("msg")]
        public string Message { get; set; }

        /// <summary>
        /// 返回提示代码
        /// </summary>
        public string msg_code { get; set; }

        /// <summary>
        /// 返回结果
        /// </summary>
        public string result { get; set; }

        /// <summary>
        /// 网店信息
        /// </summary>
        [JsonProperty("info")]
        public FXWShopInfoData Info { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        public int shopex_time { get; set; }
    }

    /// <summary>
    /// Wrapper for the info object. The shop details sit one level deeper, under data. Payload
    /// stays null when the reply has no data member.
    /// </summary>
    public class FXWShopInfoData
    {
        /// <summary>
        /// 网店信息
        /// </summary>
        [JsonProperty("data")]
        public FXWShopInfo Payload { get; set; }
    }

    /// <summary>
    /// Area is mapped from area. store_name and address bind by their own names, so renaming them
    /// needs a JsonProperty attribute to keep reading the same keys.
    /// </summary>
    public class FXWShopInfo
    {
        /// <summary>
        /// 网店名称
        /// </summary>
        public string store_name { get; set; }

        /// <summary>
        /// 发货地区
        /// </summary>
        [JsonProperty("area")]
        public string Area { get; set; }

        /// <summary>
        /// 发货详细地址
        /// </summary>
        public string address { get; set; }
    }
    #endregion

    #region FxwOrder
    /// <summary>
    /// 分销王下载订单错误响应Model
    /// </summary>
    public class FXWErrorResponse
    {
        /// <summary>
        /// 返回结果
        /// </summary>
        public string result { get; set; }

        /// <summary>
        /// 返回提示代码
        /// </summary>
        public string msg_code { get; set; }

        /// <summary>
        /// 返回提示
        /// </summary>
        [JsonProperty("msg")]
        public string Message { get; set; }

        /// <summary>
        /// 返回提示
        /// </summary>
        [JsonProperty("info")]
        public string Info { get; set; }

        /// <summary>
        /// 时间戳
        /// </summary>
        public long shopex_time { get; set; }
    }

    /// <summary>
    /// 分销王订单子项
    /// </summary>
    public class FXWOrderItem
    {
        /// <summary>
        /// OMS订单子订单号
        /// </summary>
        [JsonProperty("iid")]
        public string ItemId { get; set; }

        /// <summary>
        /// 库存SKU_NO
        /// </summary>
        [JsonProperty("bn")]
        public string BatchNo { get; set; }

        /// <summary>
        /// 商品单价
        /// </summary>
        public string price { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 商品重量
        /// </summary>
        public string weight { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        [JsonProperty("num")]
        public int Quantity { get; set; }

        /// <summary>
        /// 商品总金额
        /// </summary>
        public decimal total_item_fee { get; set; }

        /// <summary>
        /// 网店SKU属性
        /// </summary>
        public string sku_properties { get; set; }

        /// <summary>
        /// 发货数量
        /// </summary>
        public int sendnum { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public string item_type { get; set; }

        /// <summary>
        /// 商品降后价格
        /// </summary>
        public decimal sale_price { get; set; }

        /// <summary>
        /// 商品优惠的单价
        /// </summary>
        public decimal discount_fee { get; set; }

        /// <summary>
        /// 订单子项可获得积分
        /// </summary>
        public string score { get; set; }

        /// <summary>
        /// 订单子项状态(ACTIVE是正常的 ，CLOSED 是关闭的）
        /// </summary>
        public string item_status { get; set; }
    }

    /// <summary>
    /// 分销王订单列表
    /// </summary>
    public class FXWOrderItems
    {
        /// <summary>
        /// 分销王订单子项
        /// </summary>
        [JsonProperty("item")]
        public List<FXWOrderItem> Items { get; set; }
    }
    #endregion
}
