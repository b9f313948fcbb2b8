namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// Plain data holder for one trade with no logic of its own, so nothing here checks or converts
    /// values. Most fields are strings, including amounts, times and yes/no flags, and callers must
    /// parse them. Only is_errortrade and buyer_rate are bool and only orders_number is int. An
    /// unset string is null rather than empty, an unset bool is false and an unset int is 0.
    /// orders_number is a separate property from orders, and nothing here keeps the two in step.
    /// </summary>
    public class MatrixEcshopTrades
    {
        /// <summary>
        /// 标记需要修复的交易
        /// 是否标记交易有误,以交易不是被自动确认的交易
        /// </summary>
        public bool is_errortrade { get; set; }

        /// <summary>
        /// (是否属于dot-taobao类型的交易) 新的交易dot-taobao类型的交易都为True
        /// </summary>
        public string from_type { set; get; }
        /// <summary>
        /// (卖家账号) 卖家会员名
        /// </summary>
        public string seller_email { set; get; }
        /// <summary>
        /// (买家收货地址街道地址) 邮寄地址-街道地址
        /// </summary>
        public string receiver_address { set; get; }
        /// <summary>
        /// A yes/no value held as text, like the other is_ fields, so it can be null or any string.
        /// Any test on it has to match the exact text stored, including letter case.
        /// </summary>
        public string is_brand_sale { get; set; }
        /// <summary>
        /// (真实邮费) 真实邮费(店铺实付给物流公司的哪部分邮费)
        /// </summary>
        public string shipping_fee { set; get; }


        /// <summary>
        /// (买家姓) 买家姓 可根据收货地址生成买家姓名
        /// </summary>
        public string buyer_name { set; get; }

        /// <summary>
        /// (交易佣金) 总佣金支出+退款佣金，宝贝实际在淘宝产生的交易佣金。
        /// </summary>
        public string commission_fee { get; set; }


        /// <summary>
        /// (宝贝标题) 交易中第一个产品的标题 如果结果中有title字段(v2.goods.coditemspassedgetv2,taobao.items.custom.wlb.get无此字段),则返回该title，否则，调用taobao.item.get接口，尝试取回标题
        /// </summary>
        public string title { get; set; }

        /// <summary>
        /// (换货单标识) 换货单标识
        /// </summary>
        public string shipping_tid { get; set; }

        /// <summary>
        /// (是否COD交易) 该笔订单是否CASH ON Delivery，代收货款。
        /// </summary>
        public string is_cod { set; get; }
        /// <summary>
        /// (卖家姓) 卖家姓
        /// </summary>
        public string seller_name { set; get; }
        /// <summary>
        /// (买家留言) 买家留言
        /// </summary>
        public string buyer_message { get; set; }
        /// <summary>
        /// (交易确定时间) 交易确定时间
        /// </summary>
        public string confirm_time { set; get; }

        /// <summary>
        /// (买家是否已评价) 是否已评价
        /// </summary>
        public bool buyer_rate { set; get; }

        /// <summary>
        /// (交易来源地) 交易来源地，包括以下三种：TAOBAO、JHS（聚划算平台）、TOP（开放平台）
        /// </summary>
        public string trade_from { set; get; }
        /// <summary>
        /// (买家国标码） 国标码，请参考国家标准批准发布的《中华人民共和国行政区划代码》
        /// </summary>
        public string receiver_state { get; set; }
        /// <summary>
        /// (货币code) 货币code
        /// </summary>
        public string currency { set; get; }
        /// <summary>
        /// (卖家备注) 卖家备注页面上的备注
        /// </summary>
        public string seller_memo { set; get; }
        /// <summary>
        /// (交易完成时间) 交易完成时间
        /// </summary>
        public string end_time { set; get; }
        /// <summary>
        /// (卖家昵称) 卖家昵称
        /// </summary>
        public string seller_uname { set; get; }
        /// <summary>
        /// (买家旺旺) 买家旺旺
        /// </summary>
        public string buyer_uname { get; set; }
        /// <summary>
        /// (后续交易状态) 后续交易状态，取alipay.trades.list.get时有效，支持以下几种： 交易取消:TradeClosed 交易成功并结束:TradeSuccess 等待付款:WaitBuyerPay 等待发货:WaitSellerSend 等待收货:WaitBuyerConfirmGoods 货到付款交易等待发货确认:WaitSellerConfirmGoods 交易关闭:TradeClosedByTaobao
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// (积分获得数) 专享积分。买家交易成功后获得的专享积分数。
        /// </summary>
        public string buyer_obtain_point_fee { get; set; }
        /// <summary>
        /// (卖家备注旗帜) 卖家备注旗帜
        /// </summary>
        public string seller_flag { get; set; }
        /// <summary>
        /// (支付宝交易号) 支付宝交易号(如果有的话)
        /// </summary>
        public string alipay_no { get; set; }
        /// <summary>
        /// (邮政编码) 邮政编码
        /// </summary>
        public string receiver_zip { get; set; }
        /// <summary>
        /// (买家手机号) 买家手机，买家没有手机号的时候取固定电话
        /// </summary>
        public string receiver_mobile { get; set; }
        /// <summary>
        /// (买家备注) 买家备注
        /// </summary>
        public string buyer_memo { get; set; }
        /// <summary>
        /// (买家支付积分) 买家使用积分。(返回的是整数,积分到分的转换率见(taobao.vip.grow.shop.get))
        /// </summary>
        public string point_fee { get; set; }
        /// <summary>
        /// (是否保价) 是否保价，保价费计算规则参见wiki
        /// </summary>
        public string is_protect { get; set; }
        /// <summary>
        /// (交易总金额) 交易中的商品总价(不包含优惠和运费)。 total_goods_fee = payment + 买家补贴 + 返点 + 积分返现 + 折扣 + 手工调整 -运费 - 买家无线优惠红包 + 银行转账附加费。
        /// </summary>
        public string total_currency_fee { set; get; }
        /// <summary>
        /// (子订单) 交易包含的子订单
        /// </summary>
        public MatrixEcshopOrders orders { set; get; }
        /// <summary>
        /// (交易开始时间) 交易开始时间
        /// </summary>
        public string created { set; get; }
        /// <summary>
        /// (本币对外币的贬值或溢价) 本币对外币的贬值或溢价(卖家的结算货币为本币，买家结算货币为外币)。该汇率在使用自有账户的时候才会起作用
        /// </summary>
        public string currency_rate { set; get; }
        /// <summary>
        /// (支付完成时间) 交易付款时间
        /// </summary>
        public string pay_time { get; set; }
        /// <summary>
        /// (次后续交易状态) 次后续交易状态，取alipay.trades.list.get时有效。 T:交易成功，如果超出成功期限交易将自动关闭 C:关闭 P:未结束
        /// </summary>
        public string step_trade_status { get; set; }
        /// <summary>
        /// (固定电话) 固定电话
        /// </summary>
        public string receiver_phone { get; set; }
        /// <summary>
        /// (买家email) 买家email
        /// </summary>
        public string buyer_email { get; set; }
        /// <summary>
        /// (市) 市(海外地址特别注意，可能获取不到)
        /// </summary>
        public string receiver_city { get; set; }
        /// <summary>
        /// (是否含发票) 有无发票标记（有发票为true，反之为false）
        /// </summary>
        public string has_invoice { get; set; }
        /// <summary>
        /// (交易总折扣费用) 交易中的特定订单总优惠金额(不包含明免类型的优惠金额) trade_discount_fee=customization_discount_fee+adjust_fee+cod_fee+coupon_fee。
        /// </summary>
        public string trade_discount_fee { get; set; }
        /// <summary>
        /// (发票抬头) 发票抬头
        /// </summary>
        public string invoice_title { get; set; }
        /// <summary>
        /// (流转类型) 指该交易的流转类型 (供分销采购使用) 取值：NULL/BUY/SELL/REDISTRIBUTION/SHOPPING/RESALE/REISSUE
        /// </summary>
        public string trade_type { get; set; }
        /// <summary>
        /// (用户输入ID支付宝账号) 买家支付宝账号
        /// </summary>
        public string buyer_alipay_no { get; set; }
        /// <summary>
        /// (超时处理时间) 超时处理时间
        /// </summary>
        public string timeout_action_time { set; get; }
        /// <summary>
        /// (发货时间) 发货时间 卖家发货时间。如："2010-10-03 16:38:12"
        /// </summary>
        public string consign_time { set; get; }
        /// <summary>
        /// (邮寄方式) 卖家和买家选定的最终邮寄方式 快递，平邮，EMS
        /// </summary>
        public string shipping_type { get; set; }
        /// <summary>
        /// (商品折扣) 交易中的商品优惠金额，此处包括打折优惠，满立减优惠和单品优惠的总和
        /// </summary>
        public string goods_discount_fee { get; set; }


        /// <summary>
        /// Held as text rather than bool, so a missing value stays null instead of becoming false.
        /// Callers must treat null apart from an explicit no.
        /// </summary>
        public string is_force_wlb { get; set; }
        /// <summary>
        /// Free text with no length or format rule enforced here.
        /// </summary>
        public string mark_desc { get; set; }
        /// <summary>
        /// (卖家支付宝用户号) 卖家支付宝账号对应的支付宝唯一用户号（以2088开头的纯16位数字）
        /// </summary>
        public string seller_alipay_no { get; set; }
        /// <summary>
        /// (卖家评价) 卖家是否已评价
        /// </summary>
        public string seller_rate { get; set; }
        /// <summary>
        /// (交易订单卖家实收金额) 订单的总金额，由买家确认收货后，卖家实际收到的金额。
        /// </summary>
        public string payed_fee { set; get; }
        /// <summary>
        /// (支付宝支付单号) 全额退款，部分发货需要填写，其他情况忽略
        /// </summary>
        public string payment_tid { set; get; }
        /// <summary>
        /// (特殊打印的发票内容) 特殊打印的发票内容
        /// </summary>
        public string invoice_desc { set; get; }
        /// <summary>
        /// (发票金额) 发票金额
        /// </summary>
        public string invoice_fee { set; get; }
        /// <summary>
        /// (店铺优惠) 交易中的单笔订单优惠金额（促销价、打折等优惠的总额）
        /// </summary>
        public string discount_fee { get; set; }

        /// <summary>
        /// (交易编号) 交易编号
        /// </summary>
        public string tid { get; set; }
        /// <summary>
        /// (收货人地区简码） 地区的国标，加在一起一定形成省＋市＋区，这三级在表里肯定是有的
        /// </summary>
        public string receiver_district { set; get; }
        /// <summary>
        /// (收货人姓名，带不同类型地址标签) 收货人姓名，带不同类型地址标签
        /// </summary>
        public string receiver_name { get; set; }
        /// <summary>
        /// (付款状态) WaitBuyerPay:等待买家付款 PaySuccess:款到担保交易 ConfirmGoodsSuccess:买家确认收货，
        /// 待卖家确认打款 PayConfirmSuccess:卖家打款到支付宝账户 PayConfirmFailed:更正打款失败 PayEntAcctFailed:打款到银行失败 PayReturnFailed:退款失败 PayEntFailed:银行退款失败
        /// </summary>
        public string pay_status { get; set; }

        /// <summary>
        /// (收货人email) 收货人email
        /// </summary>
        public string receiver_email { get; set; }
        /// <summary>
        /// (总重量) 交易商品总重量
        /// </summary>
        public string total_weight { get; set; }
        /// <summary>
        /// (是否发货) 是否发货
        /// </summary>
        public string is_delivery { get; set; }
        /// <summary>
        /// (交易备注) 交易备注
        /// </summary>
        public string trade_memo { get; set; }
        /// <summary>
        /// (支付手续费) 支付手续费
        /// </summary>
        public string pay_cost { get; set; }
        /// <summary>
        /// (子订单优惠) 子订单优惠金额
        /// </summary>
        public string orders_discount_fee { get; set; }
        /// <summary>
        /// (卖家电话) 卖家电话
        /// </summary>
        public string seller_phone { get; set; }
        /// <summary>
        /// (收货时间) 收货时间
        /// </summary>
        public string receiver_time { get; set; }
        /// <summary>
        /// (保价费) 保价费
        /// </summary>
        public string protect_fee { get; set; }
        /// <summary>
        /// (支付方式) 支付方式
        /// </summary>
        public string payment_type { get; set; }
        /// <summary>
        /// (子订单数) 子订单数量
        /// </summary>
        public int orders_number { get; set; }
        /// <summary>
        /// (交易总额) 交易总额
        /// </summary>
        public string total_trade_fee { get; set; }
        /// <summary>
        /// (买家备注旗帜) 买家备注旗帜
        /// </summary>
        public string buyer_flag { get; set; }
        /// <summary>
        /// (卖家手机) 卖家手机
        /// </summary>
        public string seller_mobile { get; set; }
        /// <summary>
        /// (商品总价) 商品总价
        /// </summary>
        public string total_goods_fee { get; set; }
        /// <summary>
        /// (货到付款状态) 货到付款状态
        /// </summary>
        public string cod_status { get; set; }
        /// <summary>
        /// (分阶段已付金额) 分阶段已付金额
        /// </summary>
        public string step_paid_fee { get; set; }
        /// <summary>
        /// Another flag stored as a string. Like is_brand_sale and is_force_wlb, it carries no
        /// default beyond null.
        /// </summary>
        public string is_lgtype { get; set; }
        /// <summary>
        /// (修改时间) 交易修改时间
        /// </summary>
        public string modified { get; set; }
        /// <summary>
        /// (发货状态) 发货状态
        /// </summary>
        public string ship_status { get; set; }
    }
}
