namespace Zenmetra.Common.Models
{
    /// <summary>
    /// Same four fields as MsgDetail's title, picture, content and link, without the Msg prefix.
    /// </summary>
    public class NoticeBase
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 图片
        /// </summary>  
        public string PicUrl { get; set; }
        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 链接Url
        /// </summary>
        public string LinkUrl { get; set; }
    }
}
