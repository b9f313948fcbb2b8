/*
 * Plain classes that Newtonsoft.Json fills from JSON responses, one per object shape: order line
 * items with their SKU properties, receiver details, and shipments with the items they cover.
 * Order_itemsItem, Receiver and ShippingsItem each carry a TradeId read from the "tid" key, which
 * is the shared value that ties records of one trade together. Most properties keep the JSON key
 * as their name, and only the short keys "iid", "oid" and "tid" are remapped by attribute.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenmetra.Services.YL
{
    public class Sku_propertiesItem
    {
        public string label { get; set; }
        public string name { get; set; }
    }

    public class Order_itemsItem
    {
        /// <summary>
        /// Prices stay as strings, so deserialization does no numeric conversion and keeps the text
        /// in whatever format the JSON sent.
        /// </summary>
        public string adjust_price { get; set; }
        [JsonProperty("iid")]
        public string ItemId { get; set; }
        public int num { get; set; }
        [JsonProperty("oid")]
        public string OrderId { get; set; }
        public string pic_path { get; set; }
        public string price { get; set; }
        public string refund_status { get; set; }
        public string sale_price { get; set; }
        public int sent_num { get; set; }
        public string sku_code { get; set; }
        public string sku_id { get; set; }
        public List<Sku_propertiesItem> sku_properties { get; set; }
        [JsonProperty("tid")]
        public string TradeId { get; set; }
        public string title { get; set; }
        public int weight { get; set; }
    }

    public class Receiver
    {
        public string receiver_address { get; set; }
        public string receiver_city { get; set; }
        public string receiver_district { get; set; }
        public string receiver_mobile { get; set; }
        public string receiver_name { get; set; }
        public string receiver_phone { get; set; }
        public string receiver_state { get; set; }
        public string receiver_zip { get; set; }
        [JsonProperty("tid")]
        public string TradeId { get; set; }
    }

    public class Item_listItem
    {
        public string trade_fulfill_id { get; set; }
        public string trade_item_id { get; set; }
        public string sku_id { get; set; }
        public int quantity { get; set; }
        /// <summary>
        /// By default Newtonsoft matches property names without regard to case when reading, so a
        /// lowercase key still binds here despite the capital I.
        /// </summary>
        public int Is_supplied { get; set; }
    }

    public class ShippingsItem
    {
        public string company_code { get; set; }
        public string company_name { get; set; }
        /// <summary>
        /// Timestamps are also kept as strings, so no date parsing happens here.
        /// </summary>
        public string created { get; set; }
        public string is_no_express { get; set; }
        public List<Item_listItem> item_list { get; set; }
        public string logistics_no { get; set; }
        public string modified { get; set; }
        public string shipping_id { get; set; }
        [JsonProperty("tid")]
        public string TradeId { get; set; }
    }
}
