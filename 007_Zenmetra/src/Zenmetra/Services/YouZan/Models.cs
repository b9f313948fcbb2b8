using System;
using System.Collections.Generic;
using Newtonsoft.Json;
namespace Zenmetra.Services.YouZan
{
    /// <summary>
    /// Line item of an order as the shop platform sends it. Property names stay in snake_case
    /// because Newtonsoft binds JSON fields to them by name, and no JsonProperty attributes exist
    /// here, so renaming a property silently leaves it unfilled. Money is mixed: price, total_fee,
    /// payment and discount_fee are double, while fenxiao_price, fenxiao_payment and refunded_fee
    /// are strings that must be parsed before any arithmetic. Yes/no flags are Int32 0/1 rather
    /// than bool, and a field absent from the JSON stays 0 or null. buyer_messages and
    /// order_promotion_details are typed as Object, so their elements come back as untyped JSON
    /// tokens.
    /// </summary>
    public class YZOrder
    {

        /// <summary>
        /// 序号
        /// </summary>
        public string alias { get; set; }

        /// <summary>
        /// 有赞内部单号
        /// </summary>
        public string oid { get; set; }

        /// <summary>
        /// 新订单号
        /// </summary>
        public string new_oid { get; set; }

        /// <summary>
        /// 商品SKU编码
        /// </summary>
        public string outer_sku_id { get; set; }

        /// <summary>
        /// 自定义商品编码
        /// </summary>
        public string outer_item_id { get; set; }

        /// <summary>
        /// 商品名
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public string seller_nick { get; set; }

        /// <summary>
        /// 分销价
        /// </summary>
        public string fenxiao_price { get; set; }

        /// <summary>
        /// 分销总额
        /// </summary>
        public string fenxiao_payment { get; set; }

        /// <summary>
        /// 商品单价
        /// </summary>
        public double price { get; set; }

        /// <summary>
        /// 商品总价(传入商品的标价和数量的乘积，不考虑立减、优惠、满减等)
        /// </summary>
        public double total_fee { get; set; }

        /// <summary>
        /// 子单实付价格(保留小数点后两位，以分摊后价格为准，退款后禁止修改)
        /// </summary>
        public double payment { get; set; }

        /// <summary>
        /// 子单非实付价格(保留小数点后两位)
        /// </summary>
        public double discount_fee { get; set; }

        /// <summary>
        /// 商品sku_id
        /// </summary>
        public string sku_id { get; set; }

        /// <summary>
        /// 商品sku编码
        /// </summary>
        public string sku_unique_code { get; set; }

        /// <summary>
        /// 商品规格名称
        /// </summary>
        public string sku_properties_name { get; set; }

        /// <summary>
        /// 图片url
        /// </summary>
        public string pic_path { get; set; }

        /// <summary>
        /// 图片缩略图url
        /// </summary>
        public string pic_thumb_path { get; set; }

        /// <summary>
        /// 特性
        /// 0	默认类型
        /// 1	线上衍生类型商品
        /// 2	线上赠品
        /// </summary>
        public Int32 item_type { get; set; }

        /// <summary>
        /// 买家留言
        /// </summary>
        public List<Object> buyer_messages { get; set; }

        /// <summary>
        /// 子订单对应的优惠方案及内容
        /// </summary>
        public List<Object> order_promotion_details { get; set; }

        /// <summary>
        /// 业务类型+物流状态（枚举项）
        /// </summary>
        public string state_str { get; set; }

        /// <summary>
        /// 是否允许发货 0 表示未申请发货或者申请之后禁止发货，1 表示已申请发货 目前仅支持有赞物流订单。
        /// </summary>
        public Int32 allow_send { get; set; }

        /// <summary>
        /// 是否已发货 0 表示未发货，1 表示已发货 目前仅支持有赞物流订单。
        /// </summary>
        public Int32 is_send { get; set; }

        /// <summary>
        /// 子单退款状态 nosales表示无退款 processing表示退款中 success表示退款成功
        /// </summary>
        public string item_refund_state { get; set; }

        /// <summary>
        /// 是否是虚拟交易品 0表示非虚拟交易品 1表示虚拟交易品
        /// </summary>
        public Int32 is_virtual { get; set; }

        /// <summary>
        /// 是否是赠品 0表示非赠品 1表示赠品
        /// </summary>
        public Int32 is_present { get; set; }

        /// <summary>
        /// 退款金额
        /// </summary>
        public string refunded_fee { get; set; }

        /// <summary>
        /// 退款单号
        /// </summary>
        public string refund_id { get; set; }

        /// <summary>
        /// 商品单位
        /// </summary>
        public string unit { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public string item_id { get; set; }

        /// <summary>
        /// 购买数量
        /// </summary>
        public Int32 num { get; set; }

    }

    /// <summary>
    /// Price-change amounts for an order. All three are strings, so they must be parsed before they
    /// are compared or added. As with the other records, the property names are the JSON field
    /// names.
    /// </summary>
    public class AdjustFee
    {
        /// <summary>
        /// 需要改价的金额
        /// </summary>
        public string change { get; set; }

        /// <summary>
        /// 订单修改后，需要实际付款的金额
        /// </summary>
        public string pay_change { get; set; }

        /// <summary>
        /// 改价后订单的总金额
        /// </summary>
        public string post_change { get; set; }
    }

    /// <summary>
    /// Toolbar button definition. Every field, including create_time, is held as a string, and no
    /// value is checked or converted here.
    /// </summary>
    public class ButtonList
    {
        /// <summary>
        /// 工具图标
        /// </summary>
        public string tool_icon { get; set; }

        /// <summary>
        /// 工具标题
        /// </summary>
        public string tool_title { get; set; }

        /// <summary>
        /// 工具值
        /// </summary>
        public string tool_value { get; set; }

        /// <summary>
        /// 工具类型
        /// </summary>
        public string tool_type { get; set; }

        /// <summary>
        /// 工具参数
        /// </summary>
        public string tool_parameter { get; set; }

        /// <summary>
        /// 按钮标签
        /// </summary>
        public string new_sign { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public string create_time { get; set; }
    }

}
