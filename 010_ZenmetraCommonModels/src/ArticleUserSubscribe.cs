/*
 * A list wrapper of subscription entries, each a Deadline and an ItemCode kept as strings, so no
 * dates are parsed here.
 */
using System.Collections.Generic;

namespace Zenmetra.Common.Models
{
    public class ArticleUserSubscribes
    {
        public List<ArticleUserSubscribe> Article_User_Subscribes { get; set; }
    }

    public class ArticleUserSubscribe
    {
        /// <summary>
        /// 到期时间
        /// </summary>
        public string Deadline { set; get; }
        /// <summary>
        /// 软件类型
        /// </summary>
        public string ItemCode { set; get; }
    }
}
