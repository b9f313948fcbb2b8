/*
 * Holds one page of trades under a result root, with the trades list, the total result count, and
 * whether another page follows.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Zenmetra.Services.YouZan
{
    public class YZTradesResult
    {
        public YZTradesResponse response { get; set; }
    }
    public class YZTradesResponse
    {
            public List<YZTrade> trades { get; set; }
            public int total_results { get; set; }
            public bool has_next { get; set; }
        }
}
