namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 调用淘宝后第三方服务器返回的自定义state
    /// </summary>
    public class TopCallbackState
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public string StateCode { get; set; }
        /// <summary>
        /// 大V助手Account表主键
        /// </summary>
        public long AccountId { get; set; }
        /// <summary>
        /// 唯一识别码（请求时必须传递）
        /// </summary>
        public string UniquelyIdentified { get; set; }
        /// <summary>
        /// 授权时间
        /// </summary>
        public long AuthTime { get; set; }
    }
}
