using System.Collections.Generic;

namespace Zenmetra.ViewModels.Models.Zhe800Models
{
    /// <summary>
    /// Property names mirror the JSON keys, so Newtonsoft.Json binds them by name, and a renamed
    /// one silently stays at its default. Money fields are strings except goods_price, which is a
    /// double, so sums need parsing first. A missing deliver_time_limit deserializes to null.
    /// </summary>
    public class Order
    {

        /// <summary>
        /// 订单号
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 团发订单的地址
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 商家名字
        /// </summary>
        public string seller_nickname { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public string discount_price { get; set; }
        /// <summary>
        /// 订单金额=商品成本+邮费
        /// </summary>
        public string order_price { get; set; }
        /// <summary>
        /// 商品成本
        /// </summary>
        public double goods_price { get; set; }
        /// <summary>
        /// 优惠券的优惠数额
        /// </summary>
        public string coupon { get; set; }
        /// <summary>
        /// 运费
        /// </summary>
        public string postage { get; set; }
        /// <summary>
        /// 订单的类型 1代表自营 2代表团发 3品牌悦购 4专柜直供
        /// </summary>
        public int oos { get; set; }
        /// <summary>
        /// 历史订单状态 
        /// 1等待支付一次
        /// 2等待支付二次
        /// 5已超时关闭
        /// 6已支付
        /// 7已收货
        /// 8已发货
        /// 100订单已关闭，且不能退款
        /// 101订单已关闭，但是可以退款
        /// 9订单已退货（退货退款完成）
        /// 
        /// 10已提交退货（退货退款，已发起退款申请）
        /// 11已收到退货（暂时没用）
        /// 12拒绝退货（商家不同意退货）
        /// 
        /// 15确认收货
        /// </summary>
        public int status { get; set; }
        /// <summary>
        /// 仅当订单状态为6状态时有值，表示最后取货期限的时间戳
        /// </summary>
        public int? deliver_time_limit { get; set; }
        /// <summary>
        /// 商家备注
        /// </summary>
        public string seller_comment { get; set; }
        /// <summary>
        /// 买家备注
        /// </summary>
        public string buyer_comment { get; set; }
        /// <summary>
        /// 订单创建时间
        /// </summary>
        public string created_at { get; set; }
        /// <summary>
        /// 订单关闭时间
        /// </summary>
        public string close_time { get; set; }
        /// <summary>
        /// 订单修改时间
        /// </summary>
        public string updated_at { get; set; }
        /// <summary>
        /// 发货时间
        /// </summary>
        public string express_time { get; set; }
        /// <summary>
        /// 关闭原因
        /// </summary>
        public string close_reason { get; set; }
        /// <summary>
        /// 支付时间
        /// </summary>
        public string pay_time { get; set; }
        /// <summary>
        /// 快递单号
        /// </summary>
        public string express_no { get; set; }
        /// <summary>
        /// 快递物流
        /// </summary>
        public string express_company { get; set; }
        /// <summary>
        /// 用户昵称
        /// </summary>
        public string nickname { get; set; }
        /// <summary>
        /// 发票的相关信息，不需要开发票话每个部分为空
        /// </summary>
        public Invoice invoice { get; set; }
        /// <summary>
        /// 订单的收货信息
        /// </summary>
        public AddressInfo address { get; set; }
        /// <summary>
        /// 退货的相关信息
        /// </summary>
        public Refund refund { get; set; }
        /// <summary>
        /// 订单的商品信息
        /// </summary>
        public List<Product> products { get; set; }

    }


    /// <summary>
    /// One page of orders from an order-list reply.
    /// </summary>
    public class TradesResult
    {
        /// <summary>
        /// Total across all pages, so it can exceed orders.Count; at 20 per page, 45 orders means 3
        /// pages.
        /// </summary>
        public long total_num { get; set; }
        /// <summary>
        /// Stays null when the JSON has no orders key, so check before iterating.
        /// </summary>
        public List<Order> orders { get; set; }
    }
}
