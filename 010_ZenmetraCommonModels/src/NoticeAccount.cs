/*
 * Pairs a message id and its JSON payload with an AccountId, a start-to-expire window and an
 * enable flag. Nothing checks that StartTime comes before ExpireTime.
 */
using System;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 数据消息
    /// </summary>
    [Serializable]
    public class NoticeAccount
    {
        public long MsgId { set; get; }
        public long AccountId { set; get; }
        public String MsgJson { set; get; }
        public DateTime InsertTime { set; get; }
        public DateTime StartTime { set; get; }
        public DateTime ExpireTime { set; get; }
        public bool IsEnable { set; get; }
    }
}
