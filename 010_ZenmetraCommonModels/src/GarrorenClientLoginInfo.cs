/*
 * Carries three login strings from a client, Mobile, ShopexId and Version, with no validation.
 */
using System;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 客户端登陆授权实体类
    /// </summary>
    public class GarrorenClientLoginInfo
    {
        public string Mobile { get; set; }
        public string ShopexId { get; set; }
        public string Version { get; set; }
    }
}
