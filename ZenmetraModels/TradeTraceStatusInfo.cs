using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table TradeTraceStatus.
    /// </summary>
    public class TradeTraceStatusInfo
    {
        public DateTime CreateTime { set; get; }
        public int ID { set; get; }
        public int Status { set; get; }
        public int TradeID { set; get; }
        public string TradeNo { set; get; } = "";
    }
}
