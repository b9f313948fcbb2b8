using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// BLL-only DTO.
    /// </summary>
    public class HisMemberSendSMSInfo
    {
        public int Index { set; get; }
        public string Message { set; get; } = "";
        public string Phone { set; get; } = "";
        public DateTime SendTime { set; get; }
    }
}
