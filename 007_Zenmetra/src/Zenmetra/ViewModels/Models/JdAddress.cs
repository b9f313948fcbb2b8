/*
 * Serializable wrapper that reads the JdSdk consignee object from the "jd_address" JSON key.
 */
using JdSdk.Domain.Order;
using Newtonsoft.Json;
using System;

namespace Zenmetra.ViewModels.Models
{
    [Serializable]
    public class JdAddress
    {
        [JsonProperty("jd_address")]
        public JdPopUserInfo ConsigneeInfo { get; set; }
    }
}
