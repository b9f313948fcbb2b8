/*
 * Holds a fixed set of delivery service options as string properties, each given a default value
 * by the constructor. The class only stores values and has no other behavior.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Zenmetra.Common.Models;
using Zenmetra.Utility;

namespace Zenmetra.ViewModels
{
   /// <summary>
   /// 京东物流
   /// </summary>
    public class ExpressService
    {
        /// <summary>
        /// 配送时效类型
        /// </summary>
        public string TIMEDDELIVERY { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public string PAYMENT_TYPE { get; set; }
        /// <summary>
        /// 代收货款服务
        /// </summary>
        public string SVC_COD { get; set; }
        /// <summary>
        /// 重货服务
        /// </summary>
        public string DELIVERY_HEAVY { get; set; }
        /// <summary>
        /// 优先配送服务
        /// </summary>
        public string SVC_PRIOR_DELIVERY { get; set; }
        /// <summary>
        /// VIP服务
        /// </summary>
        public string SVC_VIP { get; set; }
        /// <summary>
        /// 收方付总运费服务
        /// </summary>
        public string SVC_RECEIVER_PAY { get; set; }
        /// <summary>
        /// Fills in every option, so a newly created instance carries a complete set of values even
        /// when callers assign none.
        /// </summary>
        public ExpressService()
        {
            // Every option except PAYMENT_TYPE starts at "0".
            this.TIMEDDELIVERY = "0";
            // PAYMENT_TYPE is the only option whose default is "1" rather than "0".
            this.PAYMENT_TYPE = "1";
            this.SVC_COD = "0";
            this.DELIVERY_HEAVY = "0";
            this.SVC_PRIOR_DELIVERY = "0";
            this.SVC_VIP = "0";
            this.SVC_RECEIVER_PAY = "0";
        }
    }
}
