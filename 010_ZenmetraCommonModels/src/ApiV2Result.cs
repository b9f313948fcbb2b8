namespace Zenmetra.Common.Models
{
    /// <summary>
    /// Pascal-case counterpart of ApiResult: no bool flag, Res is an int, and Time is long instead
    /// of int.
    /// </summary>
    public class ApiV2Result<T>
    {
        /// <summary>
        /// 请求返回结果
        /// </summary>
        public int Res { get; set; }

        /// <summary>
        /// 请求返回信息
        /// </summary>
        public string Rsp { get; set; }

        /// <summary>
        /// 请求时间
        /// </summary>
        public long Time { get; set; }

        /// <summary>
        /// 请求服务器
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// 请求数据
        /// </summary>
        public T Data { get; set; }
    }
}
