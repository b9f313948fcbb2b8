namespace Zenmetra.ViewModels.Models
{
    public class MatrixTrades
    {
		/// <summary>
		///卖家邮箱
		/// </summary>
		public string seller_email{get;set;}
        /// <summary>
		///买家昵称
		/// </summary>
		public string buyer_name{get;set;}
        /// <summary>
		///是否货到付款订单（1：是 ；0：否）
		/// </summary>
		public string is_cod{get;set;}
        /// <summary>
		///订单发货时间
		/// </summary>
		public string consign_time{get;set;}
        /// <summary>
		///收货人邮箱
		/// </summary>
		public string receiver_email{get;set;}
        /// <summary>
		///总快递费（10.00：代表每单收取10.00元快递费）
		/// </summary>
		public string point_fee{get;set;}
        /// <summary>
		///支付宝外卡汇率（结算时需要的字段）
		/// </summary>
		public string currency_rate{get;set;}
        /// <summary>
		///卖家昵称
		/// </summary>
		public string seller_name{get;set;}
		/// <summary>
		///交易来源   tbtop,taobaoapi（淘宝API），paipaiapi （拍拍API），paiapiitem,paiapitrade,alitrip（去啊订酒店交易API），fenxiao（淘宝副业API），fenxiaoitem,fenxiaotrade
		/// </summary>
		public string trade_from{get;set;}
        /// <summary>
		///交易货币代码（CNY、USD等，用于支持外卖交易，货币值为ISO 4217标准）
		/// </summary>
		public string currency{get;set;}
        /// <summary>
		///子交易的阶段状态：定金已付FRONT_PAID_FINAL_NOPAID，定金结束期未付尾款，关闭FRONT_PAID_FINAL_NOPAID_FAIL，定金已付尾款结束期已付FRONT_PAID_FINAL_PAID ，定金已付尾款结束期未付 FRONT_PAID_FINAL_PAID_FAIL。 （， IN_STEP_FINAL ， WAIT_PAY_STEP_FINAL ， SUCCESS ， CLOSE_FRONT_UNPAID ）
		/// </summary>
		public string step_trade_status{get;set;}
        /// <summary>
		///订单总重量（已下架的宝贝不会产生重量）
		/// </summary>
		public string total_weight{get;set;}
        /// <summary>
		///买家付款时间 格式:yyyy-MM-dd HH:mm:ss
		/// </summary>
		public string pay_time{get;set;}
        /// <summary>
		///交易外币总费用
		/// </summary>
		public string total_currency_fee{get;set;}
        /// <summary>
		///物流类型（ems、express、post、自己联系（free）等，虚拟物品为VIRTUAL，无实物如电子券等为No shipping required）
		/// </summary>
		public string shipping_type{get;set;}
        /// <summary>
		///收货人的详细地址
		/// </summary>
		public string receiver_address{get;set;}
        /// <summary>
		///是否有发票
		/// </summary>
		public string has_invoice{get;set;}
        /// <summary>
		///收货方式（送货上门TRUE或自己联系快递取货FALSE）
		/// </summary>
		public string is_delivery{get;set;}
        /// <summary>
		///交易中的商品订单
		/// </summary>
        public MatrixOrders orders { get; set; }
		/// <summary>
		///交易备注
		/// </summary>
		public string trade_memo{get;set;}
        /// <summary>
		///卖家支付宝号
		/// </summary>
		public string seller_alipay_no{get;set;}
        /// <summary>
		///交易外币获取积分费用
		/// </summary>
		public string pay_cost{get;set;}
        /// <summary>
		///订单发票详细
		/// </summary>
		public string invoice_desc{get;set;}
        /// <summary>
		///物流方式选择官方还是第三方
		/// </summary>
		public string is_force_wlb{get;set;}
        /// <summary>
		///收货人的区
		/// </summary>
		public string receiver_district{get;set;}
        /// <summary>
		///收货人的所在城市
		/// </summary>
		public string receiver_city{get;set;}
		/// <summary>
		///交易标题，以当前值为准就可以了
		/// </summary>
		public string title{get;set;}
		/// <summary>
		///买家留言
		/// </summary>
		public string buyer_message{get;set;}
        /// <summary>
		///订单打折金额，精确到2位小数，单位：元。如：200.07，表示：200元7分
		/// </summary>
		public string orders_discount_fee{get;set;}
		/// <summary>
		///买家留言备注
		/// </summary>
		public string buyer_memo{get;set;}
		/// <summary>
		///发票抬头
		/// </summary>
		public string invoice_title{get;set;}
		/// <summary>
		///发布类型 - fenxiao 淘宝分销的交易, taobao 普通宝贝发布
		/// </summary>
		public string from_type{get;set;}
		/// <summary>
		///交易创建时间，格式详见“.2格式说明”
		/// </summary>
		public string created{get;set;}
        /// <summary>
		///卖家固定电话，包含区号
		/// </summary>
		public string seller_phone{get;set;}
        /// <summary>
		///是否包含只能工具服务（只有购买了安心购物服务，如运费险，退货险后，才会返回true）
		/// </summary>
		public string is_protect{get;set;}
        /// <summary>
		///品牌特卖的交易是true
		/// </summary>
		public string is_brand_sale{get;set;}
        /// <summary>
		///收货时间
		/// </summary>
		public string receiver_time{get;set;}
		/// <summary>
		///卖家备注
		/// </summary>
		public string seller_memo{get;set;}
        /// <summary>
		///收货人的所在省份
		/// </summary>
		public string receiver_state{get;set;}
        /// <summary>
		///交易使用安心购金额
		/// </summary>
		public string protect_fee{get;set;}
		/// <summary>
		///卖家昵称
		/// </summary>
		public string seller_uname{get;set;}
        /// <summary>
		///查询淘宝账户交易状态 -- LS 账号异常 | OA 无收货地址 | AJ 身份信息未被确认 | CC 交易关闭(超时自动关闭) | GS 卖家发货 | CREATED_PAID_SHIP_OFFLINE 订单创建_付款成功_线下发货 | CREATED_WAIT_BUYER_PAY 订单创建_无需付款 | CREATED_WAIT_OFFLINE_SHIP 订单创建_等待线下发货 | CREATED_WAIT_PAY 订单创建_等待付款 | LP视频认证要求，无法下单选购 |LX 卡单 | LZ 无法选购商品 | PAID_WAIT_OFFLINE_SHIP 付款成功_等待线下发货 | PAY_BANK_ERROR 无法使用银行支付——卖家支持范围之外 | RR 审查拒绝 | TBBC 淘宝币交易成功 | TBO2O_PAID_NO_TAKED_GOODS 门店订单：已付款未消费 | TBO2O_PAID_TAKED_GOODS 门店订单：已付款已消费未确认 | TEMPORDER 产生临时订单
		/// </summary>
		public string pay_status{get;set;}
        /// <summary>
		///支付类型，目前支持：guarantee_trade（担保交易）
		/// </summary>
		public string payment_type{get;set;}
        /// <summary>
		///交易状态: - TRADE_NO_CREATE_PAY ( 没有创建支付宝交易 ) - WAIT_BUYER_PAY ( 等待买家付款 ) - SELLER_CONSIGNED_PART ( 卖家部分发货 ) - WAIT_SELLER_SEND_GOODS ( 等待卖家发货,即:买家已付款 ) - WAIT_BUYER_CONFIRM_GOODS ( 等待买家确认收货,即:卖家已发货 ) - TRADE_BUYER_SIGNED ( 买家已签收,货到付款专用 ) - TRADE_FINISHED ( 交易成功 ) - TRADE_CLOSED ( 付款前，卖家或买家主动关闭交易 ) - TRADE_CLOSED_BY_TAOBAO ( 付款以后，用户退款成功，交易自动关闭 ) - TRADE_CLOSED_BY_SYSTEM ( 以下三种情况，系统关闭交易： 1 拍下未付款 ，超时关闭。 2 交易发起款到第三方，但是超过 10 天This tradewas closed becauseof overdue payment (for buyer) orbuyer refused to pay 3. 订单分阶段付款，到了尾款阶段，买家超时未付款
		/// </summary>
		public string status{get;set;}
        /// <summary>
		///订单列表中的子订单数量
		/// </summary>
		public int orders_number{get;set;}
        /// <summary>
		///卖家实际收到的支付宝打款金额（由于子订单可以部分确认发货，因此这个金额有可能是总金额的一部分。如果这笔交易还没有确认收货，这个金额可能会随着子订单的确认发货而变化。） - 交易外币总费用
		/// </summary>
		public string total_trade_fee{get;set;}
        /// <summary>
		///交易状态备注：红（3）、黄（2）、绿（1）
		/// </summary>
		public string buyer_flag{get;set;}
        /// <summary>
		///当前交易类型列表，目前值只有一个。当前支持所有的类型是：fixed（一口价）、auction（拍卖）、shopex（变种登录）、independent_simple_trade（COD）、independent_shop_trade（BSH）、auto_delivery（自动发货）、ec（经销分销）、cod（货到付款）、game_equipment（游戏装备）、ExChange_Trade（自动发货，已废弃）、SCT（Special Concern Trade特别关注交易）
		/// </summary>
		public string trade_type{get;set;}
        /// <summary>
		///买家昵称
		/// </summary>
		public string buyer_uname{get;set;}
        /// <summary>
		///交易佣金（如：0.05）外卡交易才有
		/// </summary>
		public string commission_fee{get;set;}
        /// <summary>
		///卖家订单备注的标记：红（3）、黄（2）、绿（1）
		/// </summary>
		public string seller_flag{get;set;}
        /// <summary>
		///该订单是否为假订单，由于之前可能存在作弊用户恶意修改交易状态，从而生成大量错误交易
		/// </summary>
		public bool is_errortrade{get;set;}
        /// <summary>
		///买家邮箱
		/// </summary>
		public string buyer_email{get;set;}
        /// <summary>
		///交易的优惠金额，精确到2位小数；单位：元。如：200.07，表示：200元7分
		/// </summary>
		public string trade_discount_fee{get;set;}
        /// <summary>
		///交易外币获得发票的费用
		/// </summary>
		public string invoice_fee{get;set;}
        /// <summary>
		///交易号，通常用于订单表与支付宝交易表关联
		/// </summary>
		public string tid{get;set;}
        /// <summary>
		///买家支付宝账号
		/// </summary>
		public string buyer_alipay_no{get;set;}
        /// <summary>
		///买家是否已经评价
		/// </summary>
		public bool buyer_rate{get;set;}
        /// <summary>
		///收货人的手机号码
		/// </summary>
		public string receiver_mobile{get;set;}
        /// <summary>
		///交易的确认时间
		/// </summary>
		public string confirm_time{get;set;}
        /// <summary>
		///交易优惠金额
		/// </summary>
		public string goods_discount_fee{get;set;}
		/// <summary>
		///卖家手机，如：13900000000
		/// </summary>
		public string seller_mobile{get;set;}
		/// <summary>
		///交易备注旗帜的标记：红（3）、黄（2）、绿（1）、蓝（4）、紫（5）删除特殊备注：0（去除旗帜）买家和卖家均使用这个字段。
		/// </summary>
		public string mark_desc{get;set;}
		/// <summary>
		///卖家是否已经评价
		/// </summary>
		public string seller_rate{get;set;}
		/// <summary>
		///物流宝交易号
		/// </summary>
		public string shipping_tid{get;set;}
		/// <summary>
		///订单超时操作执行时间，格式：yyyy-MM-dd HH:mm:ss 超时操作有：超时未确认付款--既超时未付款，交易自动关闭；超时未发货--既超时未发货，交易自动退款；超时未确认收货--既超时未确认收货，交易自动确认收货；
		/// </summary>
		public string timeout_action_time{get;set;}
        /// <summary>
		///交易商品总价徐（如果是货到付款交易，那么交易总金额 ＝ 商品总金额+邮费+货到付款服务费；如果是非货到付款交易，那么交易总金额 = 商品总金额 + 邮费）
		/// </summary>
		public string total_goods_fee{get;set;}
        /// <summary>
		///货到付款物流宝的状态（查看物流宝接口文档）
		/// </summary>
		public string cod_status{get;set;}
        /// <summary>
		///优惠金额
		/// </summary>
		public string discount_fee{get;set;}
        /// <summary>
		///固定电话
		/// </summary>
		public string receiver_phone{get;set;}
        /// <summary>
		///交易已付金额
		/// </summary>
		public string step_paid_fee{get;set;}
		/// <summary>
		///物流类型
		/// </summary>
		public string is_lgtype{get;set;}
        /// <summary>
		///交易修改时间(更新物流信息、交易状态、备注等都会更新此字段)
		/// </summary>
		public string modified{get;set;}
        /// <summary>
		///查询淘宝账户使用平台情况 -- CP 使用物流宝 | CPENCRYPT 使用物流宝,且商家订单信息加密
		/// </summary>
		public string ship_status{get;set;}
        /// <summary>
		///买家获取外部积分费用
		/// </summary>
		public string buyer_obtain_point_fee{get;set;}
        /// <summary>
		///交易结束时间
		/// </summary>
		public string end_time{get;set;}
        /// <summary>
		///订单已付款金额
		/// </summary>
		public string payed_fee{get;set;}
        /// <summary>
		///支付单号，淘宝账单查询中的账单ID（tbv_财付通交易流水号，支付宝交易流水号）
		/// </summary>
		public string payment_tid{get;set;}
		/// <summary>
		///收货人姓名
		/// </summary>
		public string receiver_name{get;set;}
        /// <summary>
		///运费
		/// </summary>
		public string shipping_fee{get;set;}
        /// <summary>
		///支付宝交易号
		/// </summary>
		public string alipay_no{get;set;}
        /// <summary>
		///收货人的邮编
		/// </summary>
		public string receiver_zip{get;set;}
    }
}
