using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table tdAuth.
    /// </summary>
    public class TdAuthInfo
    {
        public int DuoPaiNum { set; get; }
        public int DuoTaoNum { set; get; }
        public int ID { set; get; }
        public string LicId { set; get; } = "";
        public string Mac { set; get; } = "";
        public string NodeId { set; get; } = "";
        public double OnlineTime { set; get; }
        public double Serial { set; get; }
        public int TaoPaiNum { set; get; }
        public string Token { set; get; } = "";
    }
}
