/*
 * Carries one ordered item's values in plain settable properties: identifiers as strings, and the
 * order id, prices and number as long.
 */
using System.Collections.Generic;

namespace Zenmetra.Services.MGJ
{
    public class ItemOrderInfo
    {

        public string img { get; set; }

        public string imgUrl { get; set; }

        public string itemCode { get; set; }

        public string itemId { get; set; }

        public long itemOrderId { get; set; }

        public long nowPrice { get; set; }

        public long number { get; set; }

        public long price { get; set; }

        public string refundStatus { get; set; }

        /// <summary>
        /// Entries are untyped objects, and the list stays null until it is set.
        /// </summary>
        public List<object> skuAttributes { get; set; }

        public string skuCode { get; set; }

        public string skuId { get; set; }

        public string title { get; set; }
    }
}
