using System;
using System.Collections.Generic;

namespace Zenmetra.ViewModels
{
    /// <summary>
    /// The goods short names uploaded to / fetched from the seller service as JSON.
    /// </summary>
    public class ItemShorts
    {
        public List<SingleItemShort> Items { get; set; } = new List<SingleItemShort>();
        public DateTime UpdateTime { get; set; }
    }

    public class SingleItemShort
    {
        public string ItemCode { get; set; }
        public string ShortName { get; set; }
    }

    /// <summary>
    /// A page of the PDD goods list (JSON names as the platform sends them).
    /// </summary>
    public class PddResponse
    {
        public PddGoodsList goods_basic_detail_list_get_response { get; set; }
    }

    public class PddGoodsList
    {
        public List<PddGoods> goods_list { get; set; }
        public int total_count { get; set; }
    }

    public class PddGoods
    {
        public long goods_id { get; set; }
        public string goods_name { get; set; }
        public int is_onsale { get; set; }
        public string image_url { get; set; }
    }
}
