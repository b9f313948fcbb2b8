/*
 * Classes that Newtonsoft.Json maps to: a shipping line item whose short JSON keys bind to clearer
 * property names, and a page of trades with paging fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenmetra.Services.YL
{
    public class shipping_item
    {
        [JsonProperty("num")]
        public string Quantity { get; set; }

        [JsonProperty("oid")]
        public string OrderId { get; set; }

        /// <summary>
        /// Without a JsonProperty attribute, this binds by its own name.
        /// </summary>
        public string shipping_id { get; set; }

        [JsonProperty("sku_id")]
        public string SkuId { get; set; }

    }




    public class Data
    {
        public bool has_next { get; set; }

        public int total_results { get; set; }

        public List<TradesItem> trades { get; set; }
    }

}
