/*
 * A mutable data holder with no logic or defaults, grouping plain values with one nested Refund
 * and a list of Sku name-value pairs.
 */
using System;
using System.Collections.Generic;

namespace Zenmetra.ViewModels.Models.Zhe800Models
{
    public class Product
    {
        public String id { get; set; }
        public int count { get; set; }
        public String name { get; set; }
        public String price { get; set; }
        public Refund refund { get; set; }
        public String num { get; set; }
        public String seller_no { get; set; }
        public String shelf { get; set; }
        public String image { get; set; }
        public String url { get; set; }
        /// <summary>
        /// Starts null, not empty, so the list must be created before adding entries.
        /// </summary>
        public List<Sku> sku { get; set; }
        public String sku_num { get; set; }
        public double goods_price { get; set; }
        public double discount_price { get; set; }
    }
}
