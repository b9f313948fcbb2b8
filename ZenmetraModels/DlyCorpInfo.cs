using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table DlyCorp.
    /// </summary>
    public class DlyCorpInfo
    {
        public string CheckUrl { set; get; } = "";
        public int CorpId { set; get; }
        public bool IsOfflineTB { set; get; }
        public bool IsOnlineTB { set; get; }
        public bool IsReadOnly { set; get; }
        public bool IsRecommendedTB { set; get; }
        public string Name { set; get; } = "";
        public string PPCode { set; get; } = "";
        public string RegDlyNo { set; get; } = "";
        public string TBCode { set; get; } = "";
        public long TbId { set; get; }
        public string Website { set; get; } = "";
    }
}
