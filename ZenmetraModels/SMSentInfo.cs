using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table SMSent.
    /// </summary>
    public class SMSentInfo
    {
        public string Content { set; get; } = "";
        public long GroupLogId { set; get; }
        public string RecMobile { set; get; } = "";
        public string RecName { set; get; } = "";
        public int SMSTemplateId { set; get; }
        public int SendId { set; get; }
        public DateTime SendTime { set; get; }
        public string ShopIdent { set; get; } = "";
        public int Type { set; get; }
    }
}
