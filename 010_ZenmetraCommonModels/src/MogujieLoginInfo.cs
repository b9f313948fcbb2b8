namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 蘑菇街下载授权链接包装类
    /// </summary>
    public class MogujieLoginInfo
    {
        /// <summary>
        /// 蘑菇街授权应用Key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 蘑菇街授权应用Secret
        /// </summary>
        public string Secret { get; set; }
        /// <summary>
        /// 蘑菇街授权登录Url
        /// </summary>
        public string LoginUrl { get; set; }
    }
}
