/*
 * Nested data shapes for order details. An order record holds a consignee address, sender and
 * product data and a list of package items, and each package item holds its own list of logistics
 * service entries, giving three levels of nesting when serialized.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// Same fields as Address except division_id.
    /// </summary>
    public class Addressi
    {
        public string province { get; set; }
        public string city { get; set; }
        public string area { get; set; }
        public string town { get; set; }
        public string address_detail { get; set; }
    }


    public class TradeOrderInfoColsi
    {
        public Addressi consignee_address { get; set; }
        public string consignee_name { get; set; }
        public string consignee_phone { get; set; }
        public string order_channels_type { get; set; }
        public List<WlbPackageItem> package_items { get; set; }
        public string product_type { get; set; }
        public string send_name { get; set; }
        public string send_phone { get; set; }
        public List<string> trade_order_list { get; set; }
        public long real_user_id { get; set; }
        public long weight { get; set; }
        public long valume { get; set; }
    }

    public class WlbPackageItem
    {
        public int count { get; set; }
        public string item_name { get; set; }
        public List<LogisticsService> logistics_service_list { get; set; }
    }

    public class LogisticsService
    {
        public string service_code { get; set; }
        /// <summary>
        /// Declared as a string, so any JSON placed here is serialized as quoted text, not as a
        /// nested object.
        /// </summary>
        public string service_value4_json { get; set; }
    }
}
