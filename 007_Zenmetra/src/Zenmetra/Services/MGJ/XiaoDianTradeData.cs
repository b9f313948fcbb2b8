/*
 * Wraps one XiaoDianTradeSoldData payload under a single data property.
 */
using Newtonsoft.Json;

namespace Zenmetra.Services.MGJ
{
    public class XiaoDianTradeData
    {
        public XiaoDianTradeSoldData data {
            get;
            set;
        }
    }
}
