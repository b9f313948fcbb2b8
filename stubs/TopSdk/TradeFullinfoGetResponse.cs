// Stand-in for Taobao's TOP SDK (TopSdk.dll), which no registry serves: only the members the project calls.
namespace Top.Api.Response
{
    public class TradeFullinfoGetResponse : TopResponse
    {
    }
}

namespace Top.Api
{
    public abstract class TopResponse
    {
        public string ErrCode { get; set; }
        public string ErrMsg { get; set; }
        public string SubErrCode { get; set; }
        public string SubErrMsg { get; set; }
        public string Body { get; set; }
        public bool IsError { get { return !string.IsNullOrEmpty(ErrCode) || !string.IsNullOrEmpty(SubErrCode); } }
    }
}
