/*
 * Wraps a single trade in a response object nested under a result root.
 */
using Newtonsoft.Json;

namespace Zenmetra.Services.YouZan
{
    public class YZTradeResponse
    {
        public YZTrade trade { get; set; }
    }
    public class YZResult
    {
        public YZTradeResponse response { get; set; }
    }
}
