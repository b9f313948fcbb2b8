using System;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// A serializable notice record whose times are strings, so CreateTime, NoticeTime and
    /// ExpiredTime are not parsed or ordered here. The two flags default to false.
    /// </summary>
    [Serializable]
    public class Notice
    {
        public Notice()
        { }
        public long NoticeId { set; get; }
        public string Title { set; get; }
        public string Summary { set; get; }
        public string CreateTime { set; get; }
        public string NoticeTime { set; get; }
        public string ExpiredTime { set; get; }
        public string Link { set; get; }
        public bool IsServerNotice { set; get; }
        public bool IsShowImg { set; get; }
    }
}
