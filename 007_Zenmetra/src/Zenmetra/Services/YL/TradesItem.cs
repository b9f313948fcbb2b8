/*
 * Describes one trade and links it to its refund, payments, order items, receiver and shipping
 * records. items_num is the only value-type property, so it defaults to 0. Every other property
 * defaults to null until it is assigned.
 */
namespace Zenmetra.Services.YL
{
    using System.Collections.Generic;

    public class TradesItem
    {
        public Refund refund { get; set; }
        /// <summary>
        /// payments and shippings are lists, so one trade can carry several payments and several
        /// shipments.
        /// </summary>
        public List<Payment> payments { get; set; }
        public string buyer_memo { get; set; }
        public string close_time { get; set; }
        public string consign_time { get; set; }
        public string created { get; set; }
        public string end_time { get; set; }
        public string has_refund { get; set; }
        public int items_num { get; set; }
        public string modified { get; set; }
        public List<Order_itemsItem> order_items { get; set; }
        public string pic_path { get; set; }
        public Receiver receiver { get; set; }
        public string shipping_fee { get; set; }
        public List<ShippingsItem> shippings { get; set; }
        public string status { get; set; }
        public string supplier_memo { get; set; }
        public string tid { get; set; }
        public string title { get; set; }
        /// <summary>
        /// The fee totals are plain strings set from outside, and this class never derives them
        /// from order_items.
        /// </summary>
        public string total_goods_fee { get; set; }
        public string total_items_fee { get; set; }
        public string total_trade_fee { get; set; }
        public string trade_adjust_price { get; set; }
        public string trade_type { get; set; }
    }
}
