namespace Zenmetra.Services.MGJ
{
    /// <summary>
    /// 状态类
    /// </summary>
    public class Status
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 状态信息
        /// </summary>
        public string msg { get; set; }
    }

    /// <summary>
    /// 交易返回结果
    /// </summary>
    public class XiaoDianTradeResult
    {
        /// <summary>
        /// 返回结果数据
        /// </summary>
        public XiaoDianTradeData result { get; set; }

        /// <summary>
        /// 返回的状态信息
        /// </summary>
        public Status status { get; set; }
    }

    /// <summary>
    /// 蘑菇街推送返回数据
    /// </summary>
    public class MogujieSendData
    {
        /// <summary>
        /// 操作成功
        /// </summary>
        public bool data { get; set; }
    }
    /// <summary>
    /// 蘑菇街推送结果
    /// </summary>
    public class MogujieSendResult
    {
       /// <summary>
       /// 返回结果
       /// </summary>
        public MogujieSendData result { get; set; }

        /// <summary>
        /// 返回的状态信息
        /// </summary>
        public Status status { get; set; }
    }
}
