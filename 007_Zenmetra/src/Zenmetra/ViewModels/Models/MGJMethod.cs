/*
 * Holds three dotted API method names as public static strings, which the static constructor sets
 * before the class is first used.
 */
using Newtonsoft.Json;

namespace Zenmetra.ViewModels.Models
{
    public static class MGJMethod
    {
        public static string youdian_trade_sold_get;
        public static string youdian_trade_get;
        
        public static string youdian_logistics_send;
        /// <summary>
        /// Runs once, before any field is first read, so callers never see these fields as null.
        /// </summary>
        static MGJMethod()
        {
            youdian_logistics_send = "mogujie.youdian.logistics.send";
            youdian_trade_sold_get = "mogujie.youdian.trade.sold.get";
            youdian_trade_get = "mogujie.youdian.trade.get";
        }
    }
}
