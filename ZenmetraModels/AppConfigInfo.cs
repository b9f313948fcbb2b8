using System;

namespace Zenmetra.Models
{
    /// <summary>
    /// Row of table AppConfig.
    /// </summary>
    public class AppConfigInfo
    {
        public string CKey { set; get; } = "";
        public string CValue { set; get; } = "";
        public int ConfigId { set; get; }
        public int ShopId { set; get; }
    }
}
