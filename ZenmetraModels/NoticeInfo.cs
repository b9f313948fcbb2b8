using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table notice.
    /// </summary>
    public class NoticeInfo
    {
        public string Account { set; get; } = "";
        public DateTime ExpireTime { set; get; }
        public bool IsReader { set; get; }
        public long MsgId { set; get; }
        public string MsgJson { set; get; } = "";
        public string NoticeType { set; get; } = "";
    }
}
