using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenmetra.Services.YouZan
{
    /// <summary>
    /// 有赞订单对象
    /// </summary>
    public class YZTrade
    {
        /// <summary>
        /// 15位交易编号
        /// </summary>
        public string tid { get; set; }
        /// <summary>
        /// 购买商品数量
        /// </summary>
        public int num { get; set; }
        /// <summary>
        /// 商品种类数量
        /// </summary>
        public int goods_kind { get; set; }
        /// <summary>
        /// 货品id，与货品编码互斥，只有两个至少传入一个
        /// </summary>
        public string item_id { get; set; }
        /// <summary>
        /// 商品价格，单位为元，精确到分 
        /// </summary>
        public string price { get; set; }
        /// <summary>
        /// 商品大图片 
        /// </summary>
        public string pic_path { get; set; }
        /// <summary>
        /// 商品小图片 
        /// </summary>
        public string pic_thumb_path { get; set; }
        /// <summary>
        /// 交易标题（一口价交易存有商品标题，拍卖交易则没有这个值）
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 交易类型 
        /// 
        /// 枚举值：
        /// YZ_BUYER_PAY（一口价），
        /// YZ_BUYER_PAY_MANUAL_OFFLINE（ 人工收款），
        /// YZ_BUYER_PAY_MANUAL_WECHAT（代付方式：赞助微商），
        /// YZ_BUYER_PAY_MANUAL_X（代付方式：线下充值）
        /// 
        /// 默认值：YZ_BUYER_PAY
        /// 
        /// </summary>
        public string type { get; set; }
        /// <summary>
        /// 总折扣优惠 （使用订单改价后变化）
        /// </summary>
        public string discount_fee { get; set; }
        /// <summary>
        /// 订单业务类型 
        /// 枚举值：NORMAL_TRADE（一般交易），DISTRIBUTION_TRADE（分销交易）
        /// 默认值：NORMAL_TRADE
        /// </summary>
        public string order_type { get; set; }
        /// <summary>
        /// 交易状态 
        /// 
        /// 
        /// ORDER_REFUNDING退款处理中
        /// ORDER_REFUNDED退款完成 
        /// TRADE_NO_CREATE_PAY没有创建支付交易
        /// TRADE_CLOSED交易关闭，此状态会关闭交易接口的相关API
        /// WAIT_BUYER_PAY等待买家付款 
        /// WAIT_SELLER_SEND_GOODS等待卖家发货，即：买家已付款
        /// WAIT_BUYER_CONFIRM_GOODS等待买家确认收货，即：卖家已发货
        /// TRADE_BUYER_SIGNED确认收货/签收（此状态已经交易成功，买家可以评价） 
        /// TRADE_CLOSED_BY_USER付款以前，卖家或买家主动关闭交易 
        /// TRADE_CLOSED_REFUNDED退款关闭:
        /// TRADE_CLOSED:交易关闭，此状态会关闭交易接口的相关API
        /// WAIT_SELLER_AGREE:待卖家处理订单，选择接单或传送装
        /// SELLER_REFUSE_BUYER:卖家拒绝接单，如被禁售 或库存不足等
        /// WAIT_BUYER_PAY_HUODAO: 货到付款，待卖家发货
        /// WAIT_GROUP: 待成团
        /// GROUP_FAIL: 拼团失败
        /// ORDER_COD_APPROVE: 已接货
        /// ORDER_COD_REJECT: 拒收 
        /// ORDER_WAIT_SCAN_SENDING: 待扫码送货
        /// ORDER_SENDING: 商品正在配送 
        /// ORDER_CLOSE_PICK_UP: 自提关闭订单（商家关闭自提，以下单退款关闭
        /// ORDER_DELIVERIES_SUCCESS: 骑手已取货（达达渠道等渠道）
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 交易状态格式化显示 
        /// 
        /// 待确认
        /// 待付款
        /// 已付款
        /// 已确认
        /// 已发货
        /// 已签收
        /// 交易关闭
        /// 交易成功
        /// 退款中
        /// 已关闭
        /// </summary>
        public string status_str { get; set; }

        /// <summary>
        /// 退款状态,
        ///REFUND_NONE(无退款在处理)
        ///REFUND_PART(部分退款尚未成功)
        ///REFUND_ALL(全部退款尚未成功)
        ///REFUND_PART_SUCCESS(部分退款成功)
        ///REFUND_ALL_SUCCESS(全部退款成功)
        ///REFUND_CLOSED(退款关闭)
        /// </summary>
        public string refund_state { get; set; }

        /// <summary>
        /// 配送方式 
        /// 
        /// 物流配送
        /// 客户自提
        /// 第三方配送
        /// 
        /// </summary>
        public string shipping_type { get; set; }
        /// <summary>
        /// 交易邮费  
        /// </summary>		
        public double post_fee { get; set; }
        /// <summary>
        /// 交易金额（打折前总价）						
        /// </summary>
        public double total_fee { get; set; }
        /// <summary>
        /// 订单退款金额
        /// </summary>
        public double refunded_fee { get; set; }
        /// <summary>
        /// 买家实际付款金额 
        /// </summary>
        public double payment { get; set; }
        /// <summary>
        /// 交易创建时间 
        /// </summary>
        public string created { get; set; }
        /// <summary>
        /// 交易最近更新时间
        /// </summary>
        public string update_time { get; set; }
        /// <summary>
        /// 订单接单时间 
        /// </summary>
        public string confirm_time { get; set; }

        /// <summary>
        /// 付款时间 
        /// </summary>
        public string pay_time { get; set; }
        /// <summary>
        /// 支付方式 
        /// 枚举值：
        /// wx（微信支付），
        /// ali_qrcode（支付宝支付）
        /// yz（有赞余额支付），
        /// noneedpay（无需付款，没有实际支付金额）
        /// 默认值：wx
        /// </summary>
        public string pay_type { get; set; }
        /// <summary>
        /// 发货时间
        /// </summary>
        public string consign_time { get; set; }
        /// <summary>
        /// 确认收货/签收时间 （此状态已经交易成功，买家可以评价）
        /// </summary>
        public string sign_time { get; set; }
        /// <summary>
        /// 交易关闭时间 
        /// </summary>
        public string close_time { get; set; }
        /// <summary>
        /// 买家地址(省市区) 
        /// </summary>
        public string buyer_area { get; set; }
        /// <summary>
        /// 卖家标记
        /// </summary>
        public int seller_flag { get; set; }

        /// <summary>
        /// 买家收货人留言 
        /// </summary>
        public string buyer_message { get; set; }

        /// <summary>
        /// 子订单列表 
        /// </summary>
        public List<YZOrder> orders { get; set; }

        /// <summary>
        /// 抓取信息描述
        /// </summary>
        public object fetch_detail { get; set; }

        /// <summary>
        /// 订单包含的优惠券信息(json数组)
        /// </summary>
        public List<UmpTradeCoupon> coupon_details { get; set; }
        /// <summary>
        /// 订单改价信息
        /// </summary>
        public AdjustFee adjust_fee { get; set; }
        /// <summary>
        /// 当前订单支持的按钮操作列表
        /// </summary>
        public List<ButtonList> button_list { get; set; }
        /// <summary>
        /// 预发送普通留言的数量
        /// </summary>
        public int feedback_num { get; set; }

        /// <summary>
        /// 订单留言/备注
        /// </summary>
        public string trade_memo { get; set; }
        /// <summary>
        /// 粉丝信息
        /// </summary>
        public FansInfo fans_info { get; set; }
        /// <summary>
        /// 下单方式字段，为枚举 behavior-十元抽红包 chain-付费内容分享 pay-有赞支付 normal-普通商品（实物商品） video-视频商品 distritbution-三级分销商品 label-标签交易卡片 package_course-有赞教育寄送课 ai_accompany_reading-AI早教课程 offline_course-有赞教育线下课 live-直播商品 sale_course-笔记权益课 column-专栏课权益 tuangou-团购商品 topic_fee-话题报名费 domestic_goods-保税区商品 bargain-砍价商品 hotel-酒店住宿审核 expert-专家咨询商品 scheduler-预约排班商品 paid_member_card-有赞付费会员 course_gift-赠礼课程权益商品 fx-美业分销商品 free-有赞预约商品(免费) good_on_sale_membership-美业付费会员 privilege-美业付费会员权益 vip_course-vip课程权益商品 good_community-社群课程权益商品
        /// </summary>
        public string buy_way_str { get; set; }
        /// <summary>
        /// 下单方式字段，为枚举 createOrder-创建商品 fromCopy-复制商品 mall-有赞商城上架 erp-微小上架 ztc-推广通上架 ztcMarketing-视频营销上架 tmc-视频营销上架 extension-推客中心上架 buyBack-分销商城回购(一键铺货上架) microMall-H5下单 channel-手机分销商城下单 retail-零售小店直接下单 retailStaff-导购下单 staffPc-导购宝后台下单 merchantAssistant-掌柜助手下单 microPayAssistant-微收银下单 payChannel-有赞收银下单 kdtPos-智能POS下单 webPos-网页版POS下单 shopAssistant-拼团管家下单 admAssistant-报名小助手下单 knowledge-知识商店下单
        /// </summary>
        public string pf_buy_way_str { get; set; }

        /// <summary>
        /// 预发送物流编号的数量
        /// </summary>
        public int send_num { get; set; }
        /// <summary>
        /// 订单分类;
        /// </summary>
        public int kind { get; set; }
        /// <summary>
        /// 订单关系类型
        /// </summary>
        public string relation_type { get; set; }
        /// <summary>
        /// 成团编号
        /// </summary>
        public string group_no { get; set; }
        /// <summary>
        /// 粉丝Id
        /// </summary>
        public string outer_user_id { get; set; }
        /// <summary>
        /// 送货门店id
        /// </summary>
        public long shop_id { get; set; }
        /// <summary>
        /// 线下订单id
        /// </summary>
        public string offline_id { get; set; }
        /// <summary>
        /// 店铺类型
        /// </summary>
        public string shop_type { get; set; }
        /// <summary>
        /// 积分价格 
        /// </summary>
        public int points_price { get; set; }
        /// <summary>
        /// 送货时间 开始
        /// </summary>
        public int delivery_start_time { get; set; }
        /// <summary>
        /// 送货时间 结束
        /// </summary>
        public int delivery_end_time { get; set; }
        /// <summary>
        /// 团单号
        /// </summary>
        public string tuan_no { get; set; }
        /// <summary>
        /// 是否是团长
        /// </summary>
        public int is_tuan_head { get; set; }
        /// <summary>
        /// 送货时间显示
        /// </summary>
        public string delivery_time_display { get; set; }
        /// <summary>
        /// 酒店信息
        /// </summary>
        public string hotel_info { get; set; }
        /// <summary>
        /// 订单加工备注
        /// </summary>
        public string order_mark { get; set; }
        /// <summary>
        /// 收货码id
        /// </summary>
        public int qr_id { get; set; }
        /// <summary>
        /// 支付纬度 
        /// </summary>
        public string lat { get; set; }
        /// <summary>
        /// 支付经度 
        /// </summary>
        public string lng { get; set; }
        /// <summary>
        /// 加工费 
        /// </summary>
        public string box_price { get; set; }
        /// <summary>
        /// 发票抬头 
        /// </summary>
        public string invoice_title { get; set; }
        /// <summary>
        /// 身份证号
        /// </summary>
        public string id_card_number { get; set; }
        /// <summary>
        /// 订单来源
        /// </summary>
        public OrderSource order_source { get; set; }
        /// <summary>
        /// 原邮费
        /// </summary>
        public string original_post_fee { get; set; }
        /// <summary>
        /// 收货人城市
        /// </summary>
        public string receiver_city { get; set; }
        /// <summary>
        /// 收货人区域
        /// </summary>
        public string receiver_district { get; set; }
        /// <summary>
        /// 收货人姓名
        /// </summary>
        public string receiver_name { get; set; }

        /// <summary>
        /// 收货人省份	
        /// </summary>
        public string receiver_state { get; set; }

        /// <summary>
        /// 收货人详细地址
        /// </summary>
        public string receiver_address { get; set; }
        /// <summary>
        /// 收货人邮编
        /// </summary>
        public string receiver_zip { get; set; }
        /// <summary>
        /// 收货人手机号
        /// </summary>
        public string receiver_mobile { get; set; }
        /// <summary>
        /// 交易是否被评价。枚举值： 未评价（-1），我已评价（1），客户已评价（2，卖家已评价的情况下进入回评阶段），双方已评价 （3）。 可作为是否可以评价的依据
        /// 数值范围： -1～3，默认值：-1
        /// </summary>
        public int feedback { get; set; }
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string outer_tid { get; set; }
        /// <summary>
        /// 单品下单真实订单号
        /// </summary>
        public string transaction_tid { get; set; }
        /// <summary>
        /// 周期购详情
        /// </summary>
        public object period_order_detail { get; set; }

        /// <summary>
        /// 无接口需支持三方配送
        /// </summary>
        public bool delivery_third_party_supported { get; set; }
        /// <summary>
        /// 发货物流列表
        /// </summary>

        public List<object> delivery_list { get; set; }
        /// <summary>
        /// 门店电话
        /// </summary>
        public string service_phone { get; set; }


    }
}
