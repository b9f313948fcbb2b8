/*
 * Holds one order as Newtonsoft.Json binds it. The "iid", "bn" and "oid" keys fill the renamed
 * properties, and the other properties bind under their own snake_case names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace Zenmetra.ViewModels.Models
{
    public class FYOrder
    {
        [JsonProperty("iid")]
        public long InternalId { get; set; }
        public string title { get; set; }
        [JsonProperty("bn")]
        public string OrderCode { get; set; }
        public string orders_bn { get; set; }
        public int items_num { get; set; }
        public decimal total_order_fee { get; set; }
        [JsonProperty("oid")]
        public long OrderId { get; set; }
        public string status { get; set; }
        public decimal sale_price { get; set; }
        public decimal discount_fee { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Line items sit inside an FYOrderItems wrapper, so they are read from order_items.item,
        /// not from a list directly.
        /// </summary>
        public FYOrderItems order_items { get; set; }
    }
}
