using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table DzmdDlyBillNoGuid.
    /// </summary>
    public class DzmdDlyBillNoGuidInfo
    {
        public DateTime CreateTime { set; get; }
        public string DlyBillNo { set; get; } = "";
        public string DlyBillNoGuid { set; get; } = "";
        public string DlyCorp { set; get; } = "";
        public int ID { set; get; }
        public int ShopId { set; get; }
        public string ShopName { set; get; } = "";
        public string TBCode { set; get; } = "";
    }
}
