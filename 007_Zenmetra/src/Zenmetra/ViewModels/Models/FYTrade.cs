namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// Plain data holder for one order, with no logic of its own: every property is an independent
    /// auto-property, so nothing here checks or derives one value from another. The doc comments
    /// describe total_trade_fee as total_goods_fee plus shipping, but the setters never enforce it.
    /// With goods 100.00 and shipping 10.00, total_trade_fee keeps whatever value was assigned, not
    /// 110.00. Times such as created, pay_time, consign_time and end_time are held as text, so no
    /// date parsing or time-zone handling happens here. step_paid_fee is also text, unlike the
    /// decimal amounts. orders is a single string, so any sub-order structure stays unparsed. On an
    /// unset record the amounts are 0, the flags false and the strings null. Code that reads these
    /// values must therefore treat 0 and null as "not provided" rather than as real data.
    /// </summary>
    public class FYTrade
    {
        /// <summary>
        /// 交易Id
        /// </summary>
        public long tid { get; set; }
        /// <summary>
        /// 客户端购买者等级
        /// </summary>
        public string rights_level { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string created { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public string modified { get; set; }
        /// <summary>
        /// 付款时间
        /// </summary>
        public string pay_time { get; set; }
        /// <summary>
        /// 交易状态
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 付款状态
        /// </summary>
        public string pay_status { get; set; }
        /// <summary>
        /// 发货状态
        /// </summary>
        public string ship_status { get; set; }
        /// <summary>
        /// 实付款
        /// </summary>
        public decimal payed_fee { get; set; }
        /// <summary>
        /// 订单总金额，不含运费
        /// </summary>
        public decimal total_goods_fee { get; set; }
        /// <summary>
        /// 订单总金额，含运费
        /// </summary>
        public decimal total_trade_fee { get; set; }
        /// <summary>
        /// 货币类型
        /// </summary>
        public string currency { get; set; }
        /// <summary>
        /// 货币与人民币的兑换比率
        /// </summary>
        public decimal currency_rate { get; set; }
        /// <summary>
        /// 买家获得返点子交易的积分
        /// </summary>
        public decimal buyer_obtain_point_fee { get; set; }
        /// <summary>
        /// 是否商城保
        /// </summary>
        public bool is_protect { get; set; }
        /// <summary>
        /// 商城保费
        /// </summary>
        public decimal protect_fee { get; set; }
        /// <summary>
        /// 交易级优惠金额
        /// </summary>
        public decimal discount_fee { get; set; }
        /// <summary>
        /// 是否是货到付款
        /// </summary>
        public bool is_cod { get; set; }
        /// <summary>
        /// 第三方交易渠道的交易单号
        /// </summary>
        public string payment_tid { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public string payment_type { get; set; }
        /// <summary>
        /// 包含的子订单数量
        /// </summary>
        public int orders_number { get; set; }
        /// <summary>
        /// 买家账号
        /// </summary>
        public string buyer_uname { get; set; }
        /// <summary>
        /// 买家姓名
        /// </summary>
        public string buyer_name { get; set; }
        /// <summary>
        /// 买家手机
        /// </summary>
        public string buyer_mobile { get; set; }
        /// <summary>
        /// 买家省份
        /// </summary>
        public string buyer_state { get; set; }
        /// <summary>
        /// 收件人姓名
        /// </summary>
        public string receiver_name { get; set; }
        /// <summary>
        /// 收件人固定电话
        /// </summary>
        public string receiver_phone { get; set; }
        /// <summary>
        /// 买家手机号
        /// </summary>
        public string receiver_mobile { get; set; }
        /// <summary>
        /// 收件人省份
        /// </summary>
        public string receiver_state { get; set; }
        /// <summary>
        /// 收货人城市
        /// </summary>
        public string receiver_city { get; set; }
        /// <summary>
        /// 收货人地区
        /// </summary>
        public string receiver_district { get; set; }
        /// <summary>
        /// 收货人地址
        /// </summary>
        public string receiver_address { get; set; }
        /// <summary>
        /// 收货人邮编
        /// </summary>
        public string receiver_zip { get; set; }
        /// <summary>
        /// 订单集合
        /// </summary>
        public string orders { get; set; }
        /// <summary>
        /// 订单级优惠金额
        /// </summary>
        public decimal orders_discount_fee { get; set; }
        /// <summary>
        /// 商品优惠金额
        /// </summary>
        public decimal goods_discount_fee { get; set; }
        /// <summary>
        /// 退款状态
        /// </summary>
        public string refund_status { get; set; }
        /// <summary>
        /// 分销订单时，交易映射到各级分销商的交易单号结合
        /// </summary>
        public string shipping_tid { get; set; }
        /// <summary>
        /// 配送方式
        /// </summary>
        public string shipping_type { get; set; }
        /// <summary>
        /// 交易邮资
        /// </summary>
        public decimal shipping_fee { get; set; }
        /// <summary>
        /// 是否开发票
        /// </summary>
        public bool has_invoice { get; set; }
        /// <summary>
        /// 发票抬头
        /// </summary>
        public string invoice_title { get; set; }
        /// <summary>
        /// 发票金额
        /// </summary>
        public decimal invoice_fee { get; set; }
        /// <summary>
        /// 交易对应的支付手续费
        /// </summary>
        public decimal pay_cost { get; set; }
        /// <summary>
        /// 买家留言备注
        /// </summary>
        public string buyer_memo { get; set; }
        /// <summary>
        /// 卖家给买家的交易备注
        /// </summary>
        public string trade_memo { get; set; }
        /// <summary>
        /// 客户端ios&amp;android版本
        /// </summary>
        public string channel_ver { get; set; }
        /// <summary>
        /// 卖家发货时间
        /// </summary>
        public string consign_time { get; set; }
        /// <summary>
        /// 分阶段付款的流程状态
        /// </summary>
        public string step_trade_status { get; set; }
        /// <summary>
        /// 交易类型
        /// </summary>
        public string trade_type { get; set; }
        /// <summary>
        /// 买家邮箱
        /// </summary>
        public string buyer_email { get; set; }
        /// <summary>
        /// cod状态
        /// </summary>
        public string cod_status { get; set; }
        /// <summary>
        /// 分阶段付款的已付金额
        /// </summary>
        public string step_paid_fee { get; set; }
        /// <summary>
        /// 交易完成时间
        /// </summary>
        public string end_time { get; set; }
        /// <summary>
        /// 交易来源渠道
        /// </summary>
        public string channel { get; set; }
        /// <summary>
        /// 订单来源途径
        /// </summary>
        public string order_source { get; set; }
        /// <summary>
        /// 物流订单号
        /// </summary>
        public string logistics_no { get; set; }


    }
}
