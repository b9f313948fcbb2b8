namespace Zenmetra.ViewModels.Models
{
    /// <summary>
    /// One SKU entry of a Matrix order line (order_items); sku_properties is a string or a list of pairs.
    /// </summary>
    public class MatrixOrderItem
    {
        public string sku_id { get; set; }
        public string bn { get; set; }
        public dynamic sku_properties { get; set; }
    }
}
