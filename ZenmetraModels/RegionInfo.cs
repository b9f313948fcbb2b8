using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table Region.
    /// </summary>
    public class RegionInfo
    {
        public string Name { set; get; } = "";
        public long ParentId { set; get; }
        public long RegionId { set; get; }
        public int Type { set; get; }
        public string ZipCode { set; get; } = "";
    }
}
