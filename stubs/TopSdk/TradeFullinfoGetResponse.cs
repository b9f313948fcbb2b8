// Stand-in for Taobao's TOP SDK (TopSdk.dll), which no registry serves: only the members the project calls.
using Top.Api.Domain;

namespace Top.Api.Response
{
    public class TradeFullinfoGetResponse : TopResponse
    {
        public Trade Trade { get; set; }
    }
}
