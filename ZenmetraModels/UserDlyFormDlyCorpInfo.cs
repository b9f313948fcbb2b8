using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table UserDlyForms JOIN DlyCorp.
    /// </summary>
    public class UserDlyFormDlyCorpInfo
    {
        public int DlyCorpId { set; get; }
        public string FormName { set; get; } = "";
        public bool IsOfflineTB { set; get; }
        public bool IsOnlineTB { set; get; }
        public int MdType { set; get; }
        public string Name { set; get; } = "";
        public string PPCode { set; get; } = "";
        public string PrinterName { set; get; } = "";
        public string TBCode { set; get; } = "";
        public long TbId { set; get; }
        public int UserFormId { set; get; }
    }
}
