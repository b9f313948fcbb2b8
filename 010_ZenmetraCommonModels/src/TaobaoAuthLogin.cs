using System;
using System.Collections.Generic;

namespace Zenmetra.Common.Models
{
    /// <summary>
    /// 淘宝授权登陆
    /// </summary>
    public class TaobaoAuthLogin
    {
        /// <summary>
        /// SellerSession表主键
        /// </summary>
        public long SessionId { get; set; }
        /// <summary>
        /// 淘宝会员标识
        /// </summary>
        public long SellerId { get; set; }
        /// <summary>
        /// 淘宝账号名称
        /// </summary>
        public string TaobaoUserNick { get; set; }
        /// <summary>
        /// 淘宝session是否过期（区分绝对过期或活性过期，如果true则需要重新获取）
        /// </summary>
        public string IsExpired { get; set; }
        /// <summary>
        /// 授权时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 用户登陆IP
        /// </summary>
        public string IPAddress { get; set; }
        /// <summary>
        /// 是否是本地授权
        /// </summary>
        public bool IsLocal { get; set; }
        /// <summary>
        ///  索引
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// Wrapper whose property serializes under the key TaobaoAuthLogin; renaming it changes that
    /// key.
    /// </summary>
    public class TaobaoAuthLogins
    {
        /// <summary>
        /// No initializer, so this list is null until assigned; check before enumerating.
        /// </summary>
        public List<TaobaoAuthLogin> TaobaoAuthLogin { get; set; }
    }
}
