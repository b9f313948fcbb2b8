using System;
using System.Security.Authentication;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace Zenmetra.Services.MGJ
{
    /// <summary>
    /// Order tags, all kept as strings even where the values are numeric codes, so compare against
    /// "1" rather than 1. Tags the response leaves out stay null.
    /// </summary>
    public class ProcessResponseDTOV2
    {

        /// <summary>
        /// 录入人，走商家此标不返回
        /// </summary>
        public String inputTag { get; set; }
        /// <summary>
        /// 小二标
        /// </summary>
        public String itemTag { get; set; }
        /// <summary>
        /// 商品类型标，0-普通；1-天猫；2-淘宝；4—京东；
        /// </summary>
        public String itemTypeTag { get; set; }
        /// <summary>
        /// 市场标
        /// </summary>
        public String marketTag { get; set; }
        /// <summary>
        /// 商家旗帜
        /// </summary>
        public String sellerTag { get; set; }
        /// <summary>
        /// 客服标，0-未点开，1-已点开，走商家此标不返回
        /// </summary>
        public String userTag { get; set; }
    }
}
