using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table DzmdDlyBillNo.
    /// </summary>
    public class DzmdDlyBillNoInfo
    {
        public DateTime CreateTime { set; get; }
        public string DlyBillNo { set; get; } = "";
        public int ID { set; get; }
        public bool IsShipped { set; get; }
        public int ShopId { set; get; }
        public string TBCode { set; get; } = "";
    }
}
