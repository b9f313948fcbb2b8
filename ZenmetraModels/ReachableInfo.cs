using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table Reachable.
    /// </summary>
    public class ReachableInfo
    {
        public string AccountNo { set; get; } = "";
        public string CompanyCode { set; get; } = "";
        public long CompanyId { set; get; }
        public string CompanyName { set; get; } = "";
        public string CoverRemark { set; get; } = "";
        public string FullName { set; get; } = "";
        public long ReachableId { set; get; }
        public string RegMailNo { set; get; } = "";
        public long SourceId { set; get; }
        public long TargetId { set; get; }
        public string UncoverRemark { set; get; } = "";
        public DateTime UpdateTime { set; get; }
        public string WangwangId { set; get; } = "";
        public string FormName { set; get; } = "";
        public bool IsReachable { set; get; }
    }
}
