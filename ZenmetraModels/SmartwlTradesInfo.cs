using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table smartwltrades.
    /// </summary>
    public class SmartwlTradesInfo
    {
        public bool IsSubmit { set; get; }
        public DateTime SmartwlTime { set; get; }
        public string TradeNo { set; get; } = "";
    }
}
