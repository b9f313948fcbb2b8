namespace Zenmetra.Services.PDD
{
    /// <summary>
    /// One goods line of a downloaded order (PDDTrade.item_list); names as in the JSON.
    /// </summary>
    public class PDDOrder
    {
        public string goods_id { get; set; }
        public string goods_name { get; set; }
        public int goods_count { get; set; }
        public double goods_price { get; set; }
        public string sku_id { get; set; }
        public string goods_spec { get; set; }
        public string outer_id { get; set; }
        public string outer_goods_id { get; set; }
    }
}
