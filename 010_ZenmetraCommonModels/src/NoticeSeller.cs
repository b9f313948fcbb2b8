/*
 * Has the same shape as NoticeAccount but is keyed by an int SellerType and a SellerNick. Read as
 * the SellerType enum, 4 would be Mogujie. MsgJson is not parsed here.
 */
using System;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 数据消息
    /// </summary>
    [Serializable]
    public class NoticeSeller
    {
        public long MsgId { set; get; }
        public int SellerType { set; get; }
        public String SellerNick { set; get; }
        public String MsgJson { set; get; }
        public DateTime InsertTime { set; get; }
        public DateTime StartTime { set; get; }
        public DateTime ExpireTime { set; get; }
        public bool IsEnable { set; get; }
    }
}
