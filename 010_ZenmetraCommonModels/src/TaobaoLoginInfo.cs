namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 淘宝下载授权链接包装类
    /// </summary>
    public class TaobaoLoginInfo
    {
        /// <summary>
        /// 包装Token对象
        /// </summary>
        public string Token { get; set; }
        /// <summary>
        /// 包装的自动登录地址
        /// </summary>
        public string LoginUrl { get; set; }
    }
}
