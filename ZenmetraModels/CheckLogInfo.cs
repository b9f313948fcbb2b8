using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table CheckLog.
    /// </summary>
    public class CheckLogInfo
    {
        public string CheckDesc { set; get; } = "";
        public DateTime CheckTime { set; get; }
        public int CheckType { set; get; }
        public int DlyBillStatus { set; get; }
        public bool IsRead { set; get; }
        public int LogId { set; get; }
        public string OrderNo { set; get; } = "";
        public int ShipBillStatus { set; get; }
        public int ShopId { set; get; }
        public string TradeNo { set; get; } = "";
    }
}
