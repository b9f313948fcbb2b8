/*
 * Holds one order line as Newtonsoft.Json binds it. The keys "iid" and "bn" fill ItemId and
 * ItemCode, and the other properties bind under their own names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Zenmetra.ViewModels.Models
{
    public class FYOrderItem
    {
        [JsonProperty("iid")]
        public long ItemId { get; set; }
        [JsonProperty("bn")]
        public string ItemCode { get; set; }
        public decimal price { get; set; }
        public string name { get; set; }
        public string sku_properties { get; set; }
        public int num { get; set; }
        public decimal total_item_fee { get; set; }
        public int sendnum { get; set; }
        public string item_type { get; set; }
        public decimal sale_price { get; set; }
        public decimal discount_fee { get; set; }
        /// <summary>
        /// score is a string, unlike the decimal money fields.
        /// </summary>
        public string score { get; set; }
        public string item_status { get; set; }
    }
}
