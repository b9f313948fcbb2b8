using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table packagereachable.
    /// </summary>
    public class PackageReachableInfo
    {
        public int CorpId { set; get; }
        public string ErrorCode { set; get; } = "";
        public long PartnerId { set; get; }
        public int Reachable { set; get; }
        public int ReachableId { set; get; }
        public long ServiceType { set; get; }
        public long SourceId { set; get; }
        public long TargetId { set; get; }
        public DateTime UpdateTime { set; get; }
    }
}
