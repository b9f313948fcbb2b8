/*
 * Has the same window-and-payload shape, keyed by a Ver string instead of an account or seller.
 * The DateTime fields read as MinValue until set.
 */
using System;

namespace Zenmetra.Common.Models
{
    [Serializable]
    public class NoticeVer
    {
        public long MsgId { set; get; }
        public String Ver { set; get; }
        public String MsgJson { set; get; }
        public DateTime InsertTime { set; get; }
        public DateTime StartTime { set; get; }
        public DateTime ExpireTime { set; get; }
        public bool IsEnable { set; get; }
    }
}
