using System.Collections.Generic;

namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// The order lines of a MatrixTradesV2 record, as MatrixTradeSync.MatrixTradeSyncJob reads them.
    /// </summary>
    public class MatrixOrdersV2
    {
        public List<MatrixOrderV2> order { get; set; }
    }

    public class MatrixOrderV2
    {
        public long oid { get; set; }
        public long iid { get; set; }
        public string title { get; set; }
        public double price { get; set; }
        public int items_num { get; set; }
        public double discount_fee { get; set; }
        public OrderItemsV2 order_items { get; set; }
    }

    public class OrderItemsV2
    {
        public List<OrderItemV2> order_item { get; set; }
    }

    public class OrderItemV2
    {
        public string sku_id { get; set; }
        public string bn { get; set; }
        public string status { get; set; }
        public dynamic sku_properties { get; set; }
    }
}
