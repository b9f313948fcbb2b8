namespace Zenmetra.Utility
{
    /// <summary>
    /// 淘宝开放平台接口调用日志的上报参数：用户、用户 IP 和 ati。
    /// </summary>
    public class TopUseLogParams
    {
        public string UserID { get; set; }
        public string UserIP { get; set; }
        public string Ati { get; set; }
    }
}
