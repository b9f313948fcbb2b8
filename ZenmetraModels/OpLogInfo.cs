using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table oplog.
    /// </summary>
    public class OpLogInfo
    {
        public DateTime CreateTime { set; get; }
        public string OpDesc { set; get; } = "";
        public long OpId { set; get; }
        public long OpLogId { set; get; }
        public byte OpType { set; get; }
    }
}
