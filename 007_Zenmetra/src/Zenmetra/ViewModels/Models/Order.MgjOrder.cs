/*
 * Describes one order line as settable properties with no logic.
 */
using System;
namespace Zenmetra.ViewModels.Models
{
  public class Order
  {
    public string oid { get; set; }
    public string iid { get; set; }
    public string iurl { get; set; }
    public string title { get; set; }
    public string image { get; set; }
    public string sku_id { get; set; }
    public string sku_bn { get; set; }
    public string sku_properties { get; set; }
    /// <summary>
    /// Quantity and total fee are strings while discount_fee is an int, so arithmetic across them
    /// needs parsing first.
    /// </summary>
    public string items_num { get; set; }
    public string total_order_fee { get; set; }
    public int discount_fee { get; set; }
    /// <summary>
    /// Unlike the other numeric fields, sale_price can be null when never set.
    /// </summary>
    public Nullable<double> sale_price { get; set; }
    public bool is_oversold { get; set; }
  }
}
