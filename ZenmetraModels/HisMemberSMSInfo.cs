using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table HisMemberSMS.
    /// </summary>
    public class HisMemberSMSInfo
    {
        public int ID { set; get; }
        public int MemberID { set; get; }
        public string MemberMobile { set; get; } = "";
        public int SmsID { set; get; }
    }
}
