using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table tradefilter.
    /// </summary>
    public class TradeFilterInfo
    {
        public string Desc { set; get; } = "";
        public string FilterSql { set; get; } = "";
        public int GroupId { set; get; }
        public string GroupName { set; get; } = "";
        public bool IsLeafNode { set; get; }
        public bool IsReadOnly { set; get; }
        public int Level { set; get; }
        public int ParentId { set; get; }
        public int ShopId { set; get; }
    }
}
