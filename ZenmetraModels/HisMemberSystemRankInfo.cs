using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table HisMemberSystemRank.
    /// </summary>
    public class HisMemberSystemRankInfo
    {
        public int IsDefault { set; get; }
        public double MonetaryMaxValue { set; get; }
        public double MonetaryMinValue { set; get; }
        public int RankId { set; get; }
        public string RankName { set; get; } = "";
        public DateTime RecencyFrom { set; get; }
        public int ShopId { set; get; }
    }
}
