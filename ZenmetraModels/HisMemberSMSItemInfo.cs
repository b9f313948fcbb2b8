using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table SMS.
    /// </summary>
    public class HisMemberSMSItemInfo
    {
        public int SendNum { set; get; }
        public int ShopID { set; get; }
        public string SmsContent { set; get; } = "";
        public int SmsID { set; get; }
        public DateTime SmsSendTime { set; get; }
        public int SmsType { set; get; }
    }
}
